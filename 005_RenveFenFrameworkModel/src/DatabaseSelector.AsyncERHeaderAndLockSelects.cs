using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		/// <summary>
		/// One logger is shared by every method of this partial class, including parts in other
		/// files.
		/// </summary>
		private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));

#if OTHER_VERSION // other version of SelectDTCItems; the copy built is the extension method in DatabaseSelector.DISBSAndDTCItems.cs
		/// <summary>
		/// Returns all deferred tax items of one calculation header, possibly an empty list.
		/// </summary>
		public static async Task<List<DTCItem>> SelectDTCItems(this IRenveFenDbContext db, int calcHeaderID)
		{
			// Taken before TraceEnter so the logged duration also covers the enter trace itself;
			// every method here follows this same pattern.
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectDTCItems(IRenveFenDbContext, Int32)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "calcHeaderID"},
			                  new object[] {db, calcHeaderID});
			try
			{
				// AsNoTracking means changes to the returned items are not saved by this context;
				// attach them first if they must be updated.
				List<DTCItem> dtcItems = await db.DTCItem
				                                 .AsNoTracking()
				                                 .Where(x => x.CalcHeaderID == calcHeaderID)
				                                 .ToListAsync();
				// The null name in the leave trace stands for the return value, while the
				// exception branch uses "$exception"; keep the method signature string identical
				// to the one in TraceEnter so the enter and leave entries pair up.
				Logger.TraceLeave("SelectDTCItems(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {dtcItems});
				return dtcItems;
			}
			catch (Exception e)
			{
				// On failure the exception is logged as the result under the name "$exception" and
				// rethrown with "throw;" so the original stack trace is kept.
				Logger.TraceLeave("SelectDTCItems(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}
#endif

		/// <summary>
		///     Retrieves an ERHeader entity with a specific ERHeaderID from a database context based on a specific equality
		///     comparison.
		/// </summary>
		/// <param name="db">The database context from which the entity will be retrieved.</param>
		/// <param name="erHeaderID">The ERHeaderID value of the ERHeader entity to retrieve.</param>
		/// <returns>
		///     An <see cref="ERHeader" /> entity whose ERHeaderID property equals the provided
		///     erHeaderID value. If no such entity exists, the method returns a new instance of the ERHeader class.
		/// </returns>
		public static async Task<ERHeader> SelectERHeader(this IRenveFenDbContext db, int erHeaderID)
		{
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectERHeader(IRenveFenDbContext, Int32)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "erHeaderID"},
			                  new object[] {db, erHeaderID});
			try
			{
				// SingleOrDefaultAsync throws InvalidOperationException if more than one row
				// shares the id; a missing id gives an empty ERHeader instead of null. Unlike the
				// list queries, this one is tracked by the context.
				ERHeader erHeader = await db.ERHeader
				                            .Where(x => x.ERHeaderID == erHeaderID)
				                            .SingleOrDefaultAsync() ?? new ERHeader();
				Logger.TraceLeave("SelectERHeader(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {erHeader});
				return erHeader;
			}
			catch (Exception e)
			{
				Logger.TraceLeave("SelectERHeader(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}

		public static async Task<ERHeader> SelectERHeaderByCurrencies(this IRenveFenDbContext db,
		                                                              int originCurrencyID,
		                                                              int destinationCurrencyID)
		{
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectERHeaderByCurrencies(IRenveFenDbContext, Int32, Int32)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "originCurrencyID", "destinationCurrencyID"},
			                  new object[] {db, originCurrencyID, destinationCurrencyID});
			try
			{
				// Equal currencies need no stored rate, so a synthetic header is returned without
				// querying; ERHeaderID -1 marks it as not coming from the database.
				if (originCurrencyID == destinationCurrencyID)
				{
					ERHeader identity = new ERHeader
					                    {
						                    OriginCurrencyID = originCurrencyID,
						                    DestinationCurrencyID = destinationCurrencyID,
						                    ERHeaderID = -1
					                    };
					Logger.TraceLeave("SelectERHeaderByCurrencies(IRenveFenDbContext, Int32, Int32)",
					                  new[] {Tuple.Create("traceLevel", "1")},
					                  startTicks, Stopwatch.GetTimestamp(),
					                  new string[] {null}, new object[] {identity});
					return identity;
				}
				// Matches the pair in either direction, so a request for 2→5 also finds a row
				// stored as 5→2. SingleOrDefaultAsync throws if both directions are stored, or if
				// a direction appears more than once.
				ERHeader erHeader = await db.ERHeader
				                            .Where(x => x.OriginCurrencyID == originCurrencyID && x.DestinationCurrencyID == destinationCurrencyID ||
				                                        x.OriginCurrencyID == destinationCurrencyID && x.DestinationCurrencyID == originCurrencyID)
				                            .SingleOrDefaultAsync() ?? new ERHeader();
				Logger.TraceLeave("SelectERHeaderByCurrencies(IRenveFenDbContext, Int32, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {erHeader});
				return erHeader;
			}
			catch (Exception e)
			{
				Logger.TraceLeave("SelectERHeaderByCurrencies(IRenveFenDbContext, Int32, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}

		public static async Task<List<ERHeader>> SelectERHeadersByCurrency(
		this                                                               IRenveFenDbContext db,
		int                                                                currencyID)
		{
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectERHeadersByCurrency(IRenveFenDbContext, Int32)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "currencyID"},
			                  new object[] {db, currencyID});
			try
			{
				// Returns every header where the currency is on either side, so one currency can
				// appear both as origin and destination across results. The list is empty, not
				// null, when nothing matches.
				List<ERHeader> ermFX = await db.ERHeader
				                               .Where(x => x.OriginCurrencyID == currencyID || x.DestinationCurrencyID == currencyID)
				                               .ToListAsync();
				Logger.TraceLeave("SelectERHeadersByCurrency(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {ermFX});
				return ermFX;
			}
			catch (Exception e)
			{
				Logger.TraceLeave("SelectERHeadersByCurrency(IRenveFenDbContext, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}
		
		/// <summary>
		/// calculationType is compared by exact equality in the database query; a null type matches
		/// no rows unless Entity Framework's null comparison rules apply to the column.
		/// </summary>
		public static async Task<MergedReport> SelectLatestTrialBalanceByCalculationTypeAndID(
			this IRenveFenDbContext db,
			string calculationType,
			int calculationID)
		{
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectLatestTrialBalanceByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "calculationType", "calculationID"},
			                  new object[] {db, calculationType, calculationID});
			try
			{
				// Rows with a null WorksheetRow are the ones treated as the trial balance, and
				// rows without a Version are skipped so the descending sort picks the highest real
				// version. FirstOrDefaultAsync tolerates several rows per version; with none, an
				// empty MergedReport is returned.
				MergedReport mergedReport = await db.MergedReport
				                                    .AsNoTracking()
				                                    .Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID &&
				                                                x.WorksheetRow == null && x.Version != null)
				                                    .OrderByDescending(x => x.Version)
				                                    .FirstOrDefaultAsync() ?? new MergedReport();
				Logger.TraceLeave("SelectLatestTrialBalanceByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {mergedReport});
				return mergedReport;
			}
			catch (Exception e)
			{
				Logger.TraceLeave("SelectLatestTrialBalanceByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}
		
		/// <summary>
		///     Selects a Lock instance with a matching LockID from the database asynchronously.
		/// </summary>
		/// <param name="db">The database context from which to select the Lock instance.</param>
		/// <param name="lockID">The unique identifier of the Lock instance to select.</param>
		/// <returns>
		///     A task representing the asynchronous operation. The task result is a Lock instance with a LockID that matches
		///     the input LockID. If no such instance exists, a new instance is returned.
		/// </returns>
		public static async Task<Lock> SelectLock(this IRenveFenDbContext db, Guid lockID)
		{
			long startTicks = Stopwatch.GetTimestamp();
			Logger.TraceEnter("SelectLock(IRenveFenDbContext, Guid)",
			                  new[] {Tuple.Create("traceLevel", "1")},
			                  new[] {"db", "lockID"},
			                  new object[] {db, lockID});
			try
			{
				// Lock is written fully qualified; keep it that way if other Lock types come into
				// scope. A missing LockID gives an empty Lock, not null, so a default Guid on the
				// result signals "not found" only as long as stored locks never use Guid.Empty.
				RenveFen.Framework.Model.Entities.Lock lockInstance = await db.Lock
				                                                             .SingleOrDefaultAsync(x => x.LockID == lockID) ??
				                                                     new RenveFen.Framework.Model.Entities.Lock();
				Logger.TraceLeave("SelectLock(IRenveFenDbContext, Guid)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new string[] {null}, new object[] {lockInstance});
				return lockInstance;
			}
			catch (Exception e)
			{
				Logger.TraceLeave("SelectLock(IRenveFenDbContext, Guid)",
				                  new[] {Tuple.Create("traceLevel", "1")},
				                  startTicks, Stopwatch.GetTimestamp(),
				                  new[] {"$exception"}, new object[] {e});
				throw;
			}
		}
	}
}
