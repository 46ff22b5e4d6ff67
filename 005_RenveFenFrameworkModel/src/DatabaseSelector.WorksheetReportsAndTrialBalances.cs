using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region RTLOBHeader

        public static RTLOBHeader TrackRTLOBHeaderByCompany(this IRenveFenDbContext db, int companyID)
        {
            // The row is tracked, so edits are saved by the context. When no header exists, a new
            // unattached RTLOBHeader is returned instead of null; it is not added to the context.
            return TraceSelectorQuery("TrackRTLOBHeaderByCompany(IRenveFenDbContext, Int32)",
new string[2] { "db", "companyID" }, new object[2] { db, companyID },
                () => db.RTLOBHeader.SingleOrDefault(x => x.CompanyID == companyID) ?? new RTLOBHeader());
        }
        #endregion

        #region MergedReport

        /// <summary>
        /// Worksheet report rows are MergedReport rows with a WorksheetRow and no Version. An ID
        /// that belongs to a trial balance returns an empty MergedReport, not that row.
        /// </summary>
        public static MergedReport SelectWorksheetReport(this IRenveFenDbContext db, int mergedReportID)
        {
            return TraceSelectorQuery("SelectWorksheetReport(IRenveFenDbContext, Int32)",
new string[2] { "db", "mergedReportID" }, new object[2] { db, mergedReportID },
                () => db.MergedReport.AsNoTracking().SingleOrDefault(x => x.MergedReportID == mergedReportID && x.WorksheetRow != null && x.Version == null) ?? new MergedReport());
        }
        public static async Task<MergedReport> SelectWorksheetReportByCalculationTypeIDAndRow(this IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow)
        {
            return await TraceSelectorQueryAsync("SelectWorksheetReportByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)",
new string[4] { "db", "calculationType", "calculationID", "worksheetRow" }, new object[4] { db, calculationType, calculationID, worksheetRow },
                async () => await db.MergedReport.AsNoTracking().SingleOrDefaultAsync(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow == worksheetRow && x.Version == null) ?? new MergedReport());
        }
        public static async Task<List<MergedReport>> SelectWorksheetReportsByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            return await TraceSelectorQueryAsync("SelectWorksheetReportsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
new string[3] { "db", "calculationType", "calculationID" }, new object[3] { db, calculationType, calculationID },
                () => db.MergedReport.AsNoTracking().Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow != null && x.Version == null).OrderBy(x => x.WorksheetRow).ToListAsync());
        }
        /// <summary>
        /// Tracked variant of SelectWorksheetReport: the returned row is attached to the context.
        /// The empty fallback object is not attached.
        /// </summary>
        public static MergedReport TrackWorksheetReport(this IRenveFenDbContext db, int mergedReportID)
        {
            return TraceSelectorQuery("TrackWorksheetReport(IRenveFenDbContext, Int32)",
new string[2] { "db", "mergedReportID" }, new object[2] { db, mergedReportID },
                () => db.MergedReport.SingleOrDefault(x => x.MergedReportID == mergedReportID && x.WorksheetRow != null && x.Version == null) ?? new MergedReport());
        }
        public static MergedReport TrackWorksheetReportByCalculationTypeIDAndRow(this IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow)
        {
            return TraceSelectorQuery("TrackWorksheetReportByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)",
new string[4] { "db", "calculationType", "calculationID", "worksheetRow" }, new object[4] { db, calculationType, calculationID, worksheetRow },
                () => db.MergedReport.SingleOrDefault(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow == worksheetRow && x.Version == null) ?? new MergedReport());
        }
        public static List<MergedReport> TrackWorksheetReportsByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            return TraceSelectorQuery("TrackWorksheetReportsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
new string[3] { "db", "calculationType", "calculationID" }, new object[3] { db, calculationType, calculationID },
                () => db.MergedReport.Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow != null && x.Version == null).OrderBy(x => x.WorksheetRow).ToList());
        }
        #endregion

        #region TrialBalance

        /// <summary>
        /// Trial balances are the MergedReport rows with no WorksheetRow and a non-null Version.
        /// Worksheet rows are the reverse, so the two filters never select the same row.
        /// </summary>
        public static MergedReport SelectTrialBalance(this IRenveFenDbContext db, int mergedReportID)
        {
            return TraceSelectorQuery("SelectTrialBalance(IRenveFenDbContext, Int32)",
new string[2] { "db", "mergedReportID" }, new object[2] { db, mergedReportID },
                () => db.MergedReport.AsNoTracking().SingleOrDefault(x => x.MergedReportID == mergedReportID && x.WorksheetRow == null && x.Version != null) ?? new MergedReport());
        }
        public static MergedReport SelectTrialBalanceByCalculationTypeIDAndVersion(this IRenveFenDbContext db, string calculationType, int calculationID, int version)
        {
            return TraceSelectorQuery("SelectTrialBalanceByCalculationTypeIDAndVersion(IRenveFenDbContext, String, Int32, Int32)",
new string[4] { "db", "calculationType", "calculationID", "version" }, new object[4] { db, calculationType, calculationID, version },
                () => db.MergedReport.AsNoTracking().SingleOrDefault(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.Version == version && x.WorksheetRow == null) ?? new MergedReport());
        }
        public static List<MergedReport> SelectTrialBalancesByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            return TraceSelectorQuery("SelectTrialBalancesByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
new string[3] { "db", "calculationType", "calculationID" }, new object[3] { db, calculationType, calculationID },
                () => db.MergedReport.AsNoTracking().Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow == null && x.Version != null).OrderBy(x => x.Version).ToList());
        }
#if OTHER_VERSION // the copy built is DatabaseSelector.AsyncERHeaderAndLockSelects.cs (empty MergedReport when none, as its callers read CreatedByUserID/MergedReportID without a null check)
        public static async Task<MergedReport> SelectLatestTrialBalanceByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            // Unlike the other lookups, an absent trial balance yields null rather than an empty
            // MergedReport, because FirstOrDefaultAsync has no fallback here. Callers must check
            // for null.
            return await TraceSelectorQueryAsync("SelectLatestTrialBalanceByCalculationTypeAndID(IRenveFenDbContext, String, Int32)",
new string[3] { "db", "calculationType", "calculationID" }, new object[3] { db, calculationType, calculationID },
                () => db.MergedReport.AsNoTracking().Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorksheetRow == null && x.Version != null).OrderByDescending(x => x.Version).FirstOrDefaultAsync());
        }
#endif
        public static MergedReport TrackTrialBalance(this IRenveFenDbContext db, int mergedReportID)
        {
            return TraceSelectorQuery("TrackTrialBalance(IRenveFenDbContext, Int32)",
new string[2] { "db", "mergedReportID" }, new object[2] { db, mergedReportID },
                () => db.MergedReport.SingleOrDefault(x => x.MergedReportID == mergedReportID && x.WorksheetRow == null && x.Version != null) ?? new MergedReport());
        }
        #endregion

        #region Tracing

        private static T TraceSelectorQuery<T>(string methodName, string[] parameterNames, object[] parameterValues, Func<T> query)
        {
            // Every selector traces at level 1.
            Tuple<string, string>[] config = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
            long start = 0;
            // start stays 0 when entry is not traced. The leave trace then receives a zero start
            // timestamp, so the elapsed time is meaningful only when entry was traced.
            if (DatabaseSelectorTracer.ShouldTrace(methodName, config, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, config, parameterNames, parameterValues);
                start = Stopwatch.GetTimestamp();
            }
            T result;
            try
            {
                // The query runs on every call; tracing only decides whether it is logged.
                result = query();
            }
            catch (Exception ex)
            {
                // Failures are logged under the name "$exception" and rethrown with throw; so the
                // original stack trace is kept.
                TraceSelectorLeave(methodName, start, new string[1] { "$exception" }, new object[1] { ex });
                throw;
            }
            // A successful result is logged with a null name, which marks it as the return value.
            TraceSelectorLeave(methodName, start, new string[1] { null }, new object[1] { result });
            return result;
        }

        private static async Task<T> TraceSelectorQueryAsync<T>(string methodName, string[] parameterNames, object[] parameterValues, Func<Task<T>> query)
        {
            // Unlike the synchronous version, the timestamp is taken before the ShouldTrace check,
            // so start is always set.
            long start = Stopwatch.GetTimestamp();
            Tuple<string, string>[] config = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
            if (DatabaseSelectorTracer.ShouldTrace(methodName, config, parameterNames, parameterValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodName, config, parameterNames, parameterValues);
            }
            T result;
            try
            {
                // The awaited task is inside the try, so both synchronous and asynchronous
                // failures of the query reach the exception trace.
                result = await query();
            }
            catch (Exception ex)
            {
                TraceSelectorLeave(methodName, start, new string[1] { "$exception" }, new object[1] { ex });
                throw;
            }
            TraceSelectorLeave(methodName, start, new string[1] { null }, new object[1] { result });
            return result;
        }

        private static void TraceSelectorLeave(string methodName, long start, string[] names, object[] values)
        {
            Tuple<string, string>[] config = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "1") };
            // ShouldTrace is checked again on leave with the result or exception as values, so the
            // decision may differ from the one made on entry.
            if (DatabaseSelectorTracer.ShouldTrace(methodName, config, names, values))
            {
                DatabaseSelectorTracer.TraceLeave(methodName, config, start, Stopwatch.GetTimestamp(), names, values);
            }
        }
        #endregion
    }
}
