using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic
{
	public static partial class ManagerLogic
	{
#if OTHER_VERSION // the same field is built from ManagerLogic.UpdateRatesAndReferenceType.cs
		private readonly static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ManagerLogic));
#endif

		public static async Task<IEnumerable<AuditLogEntry>> SearchAuditLogEntries(IRenveFenDbContext db, AuditLogSearchParameters searchParameters)
		{
			Logger.TraceEnter(System.Tuple.Create("traceLevel", "1"));
			try
			{
				// Ensure safe search parameters
				if (searchParameters == null) searchParameters = new AuditLogSearchParameters(null, null, null, null, null);

				// Make the basic query
				String query = @"SELECT AuditLog.AuditId
,AuditLog.EntityType
,AuditLog.AuditData
,AuditLog.AuditDate
,AuditLog.UserData
,AuditLog.TablePK
,ISNULL(AuditLog.TransactionId, '') as TransactionId
,AuditLog.Description
,UserDataUser.FirstName + ' ' + UserDataUser.LastName as ResolvedUserData

FROM AuditLog
LEFT OUTER JOIN tbl_User UserDataUser ON AuditLog.UserData = UserDataUser.UserID
";

				// Create the parameters
				List<SqlParameter> parameters = new List<SqlParameter>();
				List<SqlParameter> countParameters = new List<SqlParameter>();

				// Create a list for our where clauses
				List<String> whereClauses = new List<String>();

				{ // Scope for variables
					var auditLogs = db.Set<AuditLog>();

					// Start date
					if (searchParameters.StartDate != null)
					{
						whereClauses.Add("AuditLog.AuditDate >= @startDate");
						parameters.Add(new SqlParameter("startDate", searchParameters.StartDate));
						countParameters.Add(new SqlParameter("startDate", searchParameters.StartDate));
					}

					// End date
					if (searchParameters.EndDate != null)
					{
						whereClauses.Add("AuditLog.AuditDate <= @endDate");
						parameters.Add(new SqlParameter("endDate", searchParameters.EndDate));
						countParameters.Add(new SqlParameter("endDate", searchParameters.EndDate));
					}

					// Entity type inclusion
					if (searchParameters.IncludeEntities.Any())
					{
						var entityParameterNames = new List<String>();
						foreach (var entity in searchParameters.IncludeEntities)
						{
							// Names are numbered from the list size, e.g. three entities give
							// @entityType0, @entityType1, @entityType2, so each name stays unique
							// within the command.
							var parameterName = $"entityType{entityParameterNames.Count}";
							entityParameterNames.Add("@" + parameterName);
							// A null entity type is sent as an empty string, so it matches rows
							// with an empty EntityType, not rows where it is NULL.
							parameters.Add(new SqlParameter(parameterName, (object)entity ?? String.Empty));
							countParameters.Add(new SqlParameter(parameterName, (object)entity ?? String.Empty));
						}
						whereClauses.Add($"AuditLog.EntityType IN ({String.Join(", ", entityParameterNames)})");
					}

					// Users
					if (searchParameters.IncludeUsers.Any())
					{
						var userParameterNames = new List<String>();
						foreach (var user in searchParameters.IncludeUsers)
						{
							var parameterName = $"userData{userParameterNames.Count}";
							userParameterNames.Add("@" + parameterName);
							// A null user is sent as DBNull, and IN never matches NULL, so a null
							// in the list matches no rows.
							parameters.Add(new SqlParameter(parameterName, (object)user ?? DBNull.Value));
							countParameters.Add(new SqlParameter(parameterName, (object)user ?? DBNull.Value));
						}
						whereClauses.Add($"AuditLog.UserData IN ({String.Join(", ", userParameterNames)})");
					}

					// Primary Keys
					if (searchParameters.PrimaryKeyValues.Any())
					{
						int primaryKeyIndex = 0;
						var primaryKeyParameterNames = new List<String>();
						foreach(var value in searchParameters.PrimaryKeyValues)
						{
							var parameterName = $"primaryKeyValue{primaryKeyIndex++}";
							// All key values go into one IN clause, so a row matching any of them
							// is returned.
							primaryKeyParameterNames.Add("@" + parameterName);
							parameters.Add(new SqlParameter(parameterName, value.Value));
							countParameters.Add(new SqlParameter(parameterName, value.Value));
						}
						whereClauses.Add($"AuditLog.TablePK IN ({String.Join(", ", primaryKeyParameterNames)})");
					}
				}

				// Add our where clauses if we have any
				var countQuery = $@"SELECT Count(*) FROM AuditLog";
				var fullQuery = query;
				if (whereClauses.Any())
				{
					// The count query has no user join, so the where clauses may only use AuditLog
					// columns to keep both queries matching the same rows.
					countQuery += $@"
WHERE 
{string.Join("\r\nAND ", whereClauses)}";
					fullQuery += $@"
WHERE 
{string.Join("\r\nAND ", whereClauses)}";
				}

				String limitCountString = $@"
ORDER BY AuditLog.AuditDate";
				fullQuery += limitCountString;

				// The count runs first with its own parameter list, because a SqlParameter cannot
				// belong to two commands. Above 500 matches no rows are read at all.
				var expectedCount = await db.Database.SqlQuery<Int32>(countQuery, countParameters.Cast<object>().ToArray()).FirstOrDefaultAsync();
				if (expectedCount != null && expectedCount > 500)
				{
					// The caller gets a single placeholder entry instead of rows: EntityType
					// "Count" with the match count in AuditData, e.g. 742 matches returns one
					// entry whose AuditData is "742".
					return new List<AuditLogEntry> 
					{ 
						new AuditLogEntry(Guid.Empty, String.Empty, "Count", expectedCount.ToString(), DateTime.Now, String.Empty, String.Empty, null, String.Empty)
					};
				}

				return db.Database.SqlQuery<AuditLogQueryResult>(fullQuery, parameters.Cast<object>().ToArray())
					.Select(x => {
						return new AuditLogEntry(x.AuditId,
							x.TransactionId,
							x.EntityType,
							x.AuditData,
							x.AuditDate,
							x.TablePK,
							x.UserData,
							new Dictionary<string, String>()
							{
								{ "UserName", x.ResolvedUserData }
							},
							x.Description);
					})
					.ToList();
			}
			catch (Exception exc)
			{
				Logger.TraceLeave($@"{exc.Message}
{exc.StackTrace}");
				throw;
			}
			finally
			{
				Logger.TraceLeave();
			}
		}

		public static async Task SetOverviewDisplayMode(IRenveFenDbContext db, Int32 userId, String displayMode, LockInfo lockInfo)
		{
			Logger.TraceEnter(System.Tuple.Create("traceLevel", "1"));
			try
			{
				await AccessLogic.GetLockOrFail(db, lockInfo);

				try
				{
					var userSetting = Framework.Model.DatabaseSelector.TrackUserSettingByUser(db, userId);
					// A CreatedByUserID of 0 is taken to mean no stored setting exists yet, so a
					// new one is created instead of changing the returned one.
					if (userSetting.CreatedByUserID == 0)
					{
						userSetting = db.UserSetting.Create();
						db.UserSetting.Add(userSetting);
					
						// No reason to update if the setting is the same as what we have currently (i.e. default settings)
					} else if (displayMode == userSetting.CalculationDisplayMode) {
						// Returning here still passes through the finally, so a once-off lock is
						// released even when nothing is saved.
						return;
					}

					// The change goes through the change log so the audit entry and the new value
					// are recorded together.
					LogLogic.LogChange(db.TransactionID, userSetting.UserSettingID, lockInfo.UserID, userSetting, x => { x.UserID = userId; x.CalculationDisplayMode = displayMode; });

					await db.SaveChangesAsync();
				}
				finally
				{
					// Once-off locks are released whether or not the save succeeded; other locks
					// stay with the caller.
					if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception exc)
			{
				Logger.TraceLeave($@"{exc.Message}
{exc.StackTrace}");
				throw;
			}
			finally
			{
				Logger.TraceLeave();
			}
		}

		public static async Task SwapAverageCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
		{
			Logger.TraceEnter(Tuple.Create("traceLevel", "1"));
			try
			{
				await AccessLogic.GetLockOrFail(db, lockInfo);

				try
				{
					var erItem = DatabaseSelector.TrackERItem(db, erItemID);
					var recalculateList = new List<ERItem>();

					LogLogic.LogChange(db.TransactionID, erItem.ERItemID, lockInfo.UserID, erItem, x => x.SwapAverage = !x.SwapAverage);
					recalculateList.Add(erItem);

					// The toggle is saved before recalculation so the recalculation reads the new
					// average-rate flag.
					await db.SaveChangesAsync();

					await ManagerLogic.Recalculate(db, new List<ERItem>(), recalculateList, lockInfo);
				}
				finally
				{
					if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception exc)
			{
				Logger.TraceLeave($@"{exc.Message}
{exc.StackTrace}");
				throw;
			}
			finally
			{
				Logger.TraceLeave();
			}
		}

#if NOT_YET_COMPILING // another version: DatabaseSelector.EntityObjectCloner/VerifyReviewModifications, ERDetailTypes and Exception.GetDebugInfo exist nowhere; no other copy
		public static async Task VerifyReview(IRenveFenDbContext db, Int32 erHeaderID, LockInfo lockInfo)
		{
			Logger.TraceEnter(Tuple.Create("traceLevel", "1"));
			try
			{
				await AccessLogic.GetLockOrFail(db, lockInfo);
				
				try
				{
					var erHeader = await DatabaseSelector.TrackERHeader(db, erHeaderID);
					var erHeaderID2 = erHeader.ERHeaderID;
					// The tracked header is dropped here; only its ID is passed to the clone
					// chain, which loads the header again through its own selector.
					erHeader = null;

					String cloneResult = null;
					cloneResult = DatabaseSelector.EntityObjectCloner.CloneChain(db,
						x => DatabaseSelector.TrackERHeader(x, erHeaderID2),
						new List<ERDetailTypes>(Enum.GetValues(typeof(ERDetailTypes)).Cast<ERDetailTypes>()),
						DatabaseSelector.VerifyReviewModifications);
					// A non-empty message from the clone chain counts as failure and is thrown, so
					// the save below is skipped.
					if (!String.IsNullOrWhiteSpace(cloneResult)) throw new ArgumentException(cloneResult);

					await db.SaveChangesAsync();
				}
				catch (Exception exc)
				{
					Logger.Debug($@"{exc.GetDebugInfo()}");
					throw;
				}
				finally
				{
					if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception exc)
			{
				Logger.TraceLeave($@"{exc.Message}
{exc.StackTrace}");
				throw;
			}
			finally
			{
				Logger.TraceLeave();
			}
		}
#endif
	}
}
