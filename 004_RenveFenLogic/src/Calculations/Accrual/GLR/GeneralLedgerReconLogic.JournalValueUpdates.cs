/*
 * Applies values pasted into a data grid to GLR journal and item records, one tracked record per
 * cell, and then recalculates a GLR header. All three public methods follow the same order: take
 * the lock with AccessLogic.GetLockOrFail, track each record by the cell's CalculationItemID,
 * change and save it, and then call CalculationLogic.CalculateGLR. Once the lock is taken, a
 * once-off lock is removed whether the work finishes or throws. Trace enter and leave calls wrap
 * each method with a pair of Stopwatch timestamps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
	public static partial class GeneralLedgerReconLogic
	{
		/// <summary>
		/// This one logger is shared by the trace calls of every method here.
		/// </summary>
		private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(GeneralLedgerReconLogic));

		public static async System.Threading.Tasks.Task UpdateGLRJournalCR(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			long startTicks = Stopwatch.GetTimestamp();
			_logger.TraceEnter("UpdateGLRJournalCR(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "cellValues", "lockInfo" }, new object[] { db, cellValues, lockInfo });
			try
			{
				// The loop replaces this object for each cell. With an empty list nothing is
				// saved, and CalculateGLR receives the GLRHeaderID of this newly constructed
				// journal.
				GLRJournal glrJournal = new GLRJournal();

				// The lock is taken outside the inner try, so a failure to get it skips the
				// lock-release handler below.
				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					foreach (XmlDataGridMultiplePaste cell in cellValues)
					{
						glrJournal = DatabaseSelector.TrackGLRJournal(db, cell.CalculationItemID);

						// The change is made inside the LogChange callback, so both amount fields
						// are set within the same logged change.
						LogLogic.LogChange(db.TransactionID, glrJournal.GLRJournalID, lockInfo.UserID, glrJournal, (a) =>
						{
							a.PassthroughCRAmount = cell.CellValue;
							// The flag is 0 when the cell has no value and 1 otherwise. For
							// example, HasNoValue true gives 0.
							a.CompressedPassthroughCRAmount = (cell.HasNoValue) ? (byte)0 : (byte)1;
						});
						// Saving inside the loop writes each cell's change before the next record
						// is tracked.
						await db.SaveChangesAsync();
					}
					// Only the header of the last journal in the loop is recalculated.
					await CalculationLogic.CalculateGLR(db, glrJournal.GLRHeaderID, lockInfo);
				}
				catch(Exception)
				{
					// A once-off lock is released before the rethrow. The bare throw keeps the
					// original stack trace.
					if (lockInfo.OnceOff)
					{
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
					}
					throw;
				}

				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception ex)
			{
				// The failure is traced with its exception and rethrown unchanged to the caller.
				_logger.TraceLeave("UpdateGLRJournalCR(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				throw;
			}

			_logger.TraceLeave("UpdateGLRJournalCR(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
		}

		public static async System.Threading.Tasks.Task UpdateGLRJournalValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			long startTicks = Stopwatch.GetTimestamp();
			_logger.TraceEnter("UpdateGLRJournalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "cellValues", "lockInfo" }, new object[] { db, cellValues, lockInfo });
			try
			{
				GLRJournal glrJournal = new GLRJournal();

				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					foreach (XmlDataGridMultiplePaste cell in cellValues)
					{
						glrJournal = DatabaseSelector.TrackGLRJournal(db, cell.CalculationItemID);

						LogLogic.LogChange(db.TransactionID, glrJournal.GLRJournalID, lockInfo.UserID, glrJournal, (a) =>
						{
							// Unlike the CR update, only Value is set here, with no companion
							// flag.
							a.Value = cell.CellValue;
						});
						await db.SaveChangesAsync();
					}
					await CalculationLogic.CalculateGLR(db, glrJournal.GLRHeaderID, lockInfo);
				}
				catch (Exception)
				{
					if (lockInfo.OnceOff)
					{
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
					}
					throw;
				}

				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception ex)
			{
				_logger.TraceLeave("UpdateGLRJournalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				throw;
			}
			_logger.TraceLeave("UpdateGLRJournalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
		}

		public static async System.Threading.Tasks.Task UpdateGLROriginalValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			long startTicks = Stopwatch.GetTimestamp();
			_logger.TraceEnter("UpdateGLROriginalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, new[] { "db", "cellValues", "lockInfo" }, new object[] { db, cellValues, lockInfo });
			try
			{
				GLRItem glrItem = new GLRItem();

				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					foreach (XmlDataGridMultiplePaste cell in cellValues)
					{
						glrItem = DatabaseSelector.TrackGLRItem(db, cell.CalculationItemID);
						// The rounded value is written back into the cell, so later comparisons
						// and the update use it. With 2 decimal places, 10.456 becomes 10.46. The
						// decimal places are fetched again for every cell.
						cell.CellValue = Math.Round(cell.CellValue, await GlobalLogic.GetDecimalPlaces(db));
						// Unchanged values are skipped without a save. For a non-FC cell, an
						// OriginalAmount of 100.00 and a rounded cell of 100.00 means the cell is
						// skipped. A skipped cell still replaces glrItem, so its header can be the
						// one recalculated.
						if (cell.IsFC && glrItem.FCOriginalAmount == cell.CellValue) continue;
						else if (!cell.IsFC && glrItem.OriginalAmount == cell.CellValue) continue;

						var glrHeader = DatabaseSelector.SelectGLRHeader(db, glrItem.GLRHeaderID);
						// Excel metas are fetched for the header's tax period under "TP", then
						// narrowed to type "GLR" and to this cell's item.
						var excelMetaList = EnumerableFilter.FilterByItem(
								EnumerableFilter.FilterByItemType(
									DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", glrHeader.TaxPeriodID),
									"GLR"),
								cell.CalculationItemID);
						// The helper receives the tracked item, the filtered metas, the FC flag
						// and the rounded value.
						UpdateGLROriginalValuePassthrough(db, glrItem, excelMetaList, cell.IsFC, cell.CellValue, lockInfo);
						await db.SaveChangesAsync();
					}
					await CalculationLogic.CalculateGLR(db, glrItem.GLRHeaderID, lockInfo);
				}
				catch (Exception)
				{
					if (lockInfo.OnceOff)
					{
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
					}
					throw;
				}

				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception ex)
			{
				_logger.TraceLeave("UpdateGLROriginalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				throw;
			}
			_logger.TraceLeave("UpdateGLROriginalValue(IRenveFenDbContext, List`1, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
		}
	}
}
