/*
 * Extension methods on IRenveFenDbContext that read MergedReport, TRRTCHeader and RTCHeader rows,
 * each wrapping one LINQ query in the same tracing envelope. Each method packs its parameter names
 * and values and asks DatabaseSelectorTracer.ShouldTrace whether to log entry. It then runs the
 * query inside try/catch and, on either exit, asks ShouldTrace again before calling TraceLeave
 * with start and end timestamps and the result or exception. Single-row lookups return a new blank
 * entity instead of null when nothing matches, while list methods return a possibly empty list.
 * Select methods query with AsNoTracking, whereas Track methods keep the context's change
 * tracking, so rows they return are tracked by the passed context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Returns the MergedReport row for one calculation type, ID and exact version whose
        /// WorksheetRow is null. If no row matches it returns a new, unsaved MergedReport. If more
        /// than one matches, SingleOrDefault throws, and that exception goes through the exception
        /// trace and is rethrown.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.MergedReport TrackTrialBalanceByCalculationTypeIDAndVersion(this IRenveFenDbContext db, string calculationType, int calculationID, int version)
        {
            // Signature text identifying this method to the tracer; it is a plain string, so it
            // has to be edited by hand whenever the parameter list changes.
            const string methodInfo = "TrackTrialBalanceByCalculationTypeIDAndVersion(IRenveFenDbContext, String, Int32, Int32)";
            // Trace settings passed unchanged to every ShouldTrace, TraceEnter and TraceLeave call
            // in this method; the array is rebuilt on every call.
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // Names line up by index with paramValues below, so both arrays must be changed
            // together when a parameter is added, removed or reordered.
            var paramNames = new[] { "db", "calculationType", "calculationID", "version" };
            var paramValues = new object[] { db, calculationType, calculationID, version };
            // Stays 0 unless entry tracing was accepted, so TraceLeave receives 0 as its start
            // timestamp whenever the entry check declined but an exit check accepts.
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                // The timestamp is taken after TraceEnter returns, so time spent logging the entry
                // is not counted in the measured span.
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.MergedReport result;
            try
            {
                // Matching all three keys plus WorksheetRow == null leaves only rows without a
                // worksheet row. The ?? replaces a missing row with a blank entity, so callers
                // cannot test for null and must inspect its fields instead. Because AsNoTracking
                // is not used, a found row is tracked by db.
                result = db.MergedReport.SingleOrDefault(
                    x => x.CalculationType == calculationType &&
                    x.CalculationID == calculationID &&
                    x.Version == version &&
                    x.WorksheetRow == null) ?? new MergedReport();
            }
            catch (Exception ex)
            {
                // The exception is reported under the fixed name "$exception", while a normal exit
                // passes a null name, so the tracer receives different names for the two exits.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the original exception with its stack trace intact after
                // tracing, so callers see the same failure as they would without the trace code.
                throw;
            }
            // A single null name marks the lone value as the return value rather than a named
            // parameter.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            // ShouldTrace is asked again with the result, so the exit can be logged or skipped
            // independently of the entry decision.
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Picks the row with the highest non-null Version among rows for the calculation type and
        /// ID that have no WorksheetRow; for stored versions 1, 2 and 5 it returns version 5. Rows
        /// with a null Version are excluded, and when none remain a new blank MergedReport is
        /// returned.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.MergedReport TrackLatestTrialBalanceByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            const string methodInfo = "TrackLatestTrialBalanceByCalculationTypeAndID(IRenveFenDbContext, String, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "calculationType", "calculationID" };
            var paramValues = new object[] { db, calculationType, calculationID };
            long startTicks = 0;
            // Same gating as the other methods: entry is traced, and the start time recorded, only
            // when ShouldTrace accepts these parameters.
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.MergedReport result;
            try
            {
                // Sorting descending and taking FirstOrDefault yields the maximum version without
                // SingleOrDefault's uniqueness check. Rows sharing the top version are not ordered
                // any further. The entity found is tracked by db.
                result = db.MergedReport
                    .Where(x => x.CalculationType == calculationType &&
                                x.CalculationID == calculationID &&
                                x.WorksheetRow == null &&
                                x.Version != null)
                        .OrderByDescending(x => x.Version)
                        .FirstOrDefault() ?? new MergedReport();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    // Traces the failure with whatever startTicks holds, which is 0 if entry was
                    // not traced, then falls through to the rethrow.
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            // Tracing the exit happens only on success; a thrown exception leaves through the
            // catch block above and never reaches this point.
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Returns every row for the calculation type and ID with no WorksheetRow and a non-null
        /// Version, in ascending version order; stored versions 5, 1, 2 come back as 1, 2, 5.
        /// ToList runs the query immediately and yields an empty list, never null, when nothing
        /// matches, unlike the single-row lookups that return a blank entity.
        /// </summary>
        public static List<RenveFen.Framework.Model.Entities.MergedReport> TrackTrialBalancesByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            const string methodInfo = "TrackTrialBalancesByCalculationTypeAndID(IRenveFenDbContext, String, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "calculationType", "calculationID" };
            var paramValues = new object[] { db, calculationType, calculationID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<RenveFen.Framework.Model.Entities.MergedReport> result;
            try
            {
                // Uses the same filter as TrackLatestTrialBalanceByCalculationTypeAndID, so when
                // versions are distinct the last element here is the row that method returns. The
                // rows are tracked by db.
                result = db.MergedReport.Where(x => x.CalculationType == calculationType &&
                                x.CalculationID == calculationID &&
                                x.WorksheetRow == null &&
                                x.Version != null)
                        .OrderBy(x => x.Version).ToList();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            // The whole list is passed to the tracer as one value under a null name.
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Loads the full TRRTCHeader table into memory with no filter. AsNoTracking means the
        /// returned entities are not tracked by db, so edits to them are not saved unless they are
        /// attached again.
        /// </summary>
        public static List<RenveFen.Framework.Model.Entities.TRRTCHeader> SelectAllTRRTCHeaders(this IRenveFenDbContext db)
        {
            const string methodInfo = "SelectAllTRRTCHeaders(IRenveFenDbContext)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db" };
            var paramValues = new object[] { db };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<RenveFen.Framework.Model.Entities.TRRTCHeader> result;
            try
            {
                // ToList runs the query inside the try, so database errors surface here and are
                // traced before being rethrown.
                result = db.TRRTCHeader.AsNoTracking().ToList();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Looks up one TRRTCHeader by TRRTCHeaderID without tracking and returns a new blank
        /// TRRTCHeader when the ID is absent. For a read, modify and save flow, TrackTRRTCHeader
        /// returns the same row tracked instead.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRRTCHeader SelectTRRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            const string methodInfo = "SelectTRRTCHeader(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "rtcHeaderID" };
            var paramValues = new object[] { db, rtcHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.TRRTCHeader result;
            try
            {
                // SingleOrDefault throws if more than one row carries the ID; that exception is
                // traced and rethrown like any query failure.
                result = db.TRRTCHeader.AsNoTracking().SingleOrDefault(x => x.TRRTCHeaderID == rtcHeaderID) ?? new TRRTCHeader();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Finds the TRRTCHeader for a TRYearID, untracked. SingleOrDefault allows at most one
        /// header per year, so a second header for the same year makes this call throw rather than
        /// pick one.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRRTCHeader SelectTRRTCHeaderByTRYear(this IRenveFenDbContext db, int trYearID)
        {
            const string methodInfo = "SelectTRRTCHeaderByTRYear(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "trYearID" };
            var paramValues = new object[] { db, trYearID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.TRRTCHeader result;
            try
            {
                // The outer parentheses do not change the result; the ?? fallback gives a blank
                // TRRTCHeader when the year has no header.
                result = (db.TRRTCHeader.AsNoTracking().SingleOrDefault(x => x.TRYearID == trYearID) ?? new TRRTCHeader());
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as SelectTRRTCHeader but without AsNoTracking, so a found header is tracked
        /// by db and changes to it can be saved through that context. The blank fallback is never
        /// added to the context, so SaveChanges after a miss does not insert it unless it is added
        /// explicitly.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRRTCHeader TrackTRRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            const string methodInfo = "TrackTRRTCHeader(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "rtcHeaderID" };
            var paramValues = new object[] { db, rtcHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.TRRTCHeader result;
            try
            {
                // A tracking query returns the instance db already holds for a row loaded earlier
                // in the same context, so earlier unsaved edits to that instance are visible in
                // the result.
                result = db.TRRTCHeader.SingleOrDefault(x => x.TRRTCHeaderID == rtcHeaderID) ?? new TRRTCHeader();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Tracked counterpart of SelectTRRTCHeaderByTRYear, with the same
        /// at-most-one-header-per-year rule and the same blank, unattached fallback.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRRTCHeader TrackTRRTCHeaderByTRYear(this IRenveFenDbContext db, int trYearID)
        {
            const string methodInfo = "TrackTRRTCHeaderByTRYear(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "trYearID" };
            var paramValues = new object[] { db, trYearID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.TRRTCHeader result;
            try
            {
                // Without AsNoTracking the header found is tracked by db, so edits to it are
                // picked up by a later save on that context.
                result = (db.TRRTCHeader.SingleOrDefault(x => x.TRYearID == trYearID) ?? new TRRTCHeader());
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Loads every RTCHeader row untracked; the list is empty, not null, when the table has no
        /// rows.
        /// </summary>
        public static List<RenveFen.Framework.Model.Entities.RTCHeader> SelectAllRTCHeaders(this IRenveFenDbContext db)
        {
            const string methodInfo = "SelectAllRTCHeaders(IRenveFenDbContext)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db" };
            var paramValues = new object[] { db };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            List<RenveFen.Framework.Model.Entities.RTCHeader> result;
            try
            {
                // The whole table is read in one round trip with no paging, so the list size grows
                // with the table.
                result = db.RTCHeader.AsNoTracking().ToList();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Untracked lookup of one RTCHeader by RTCHeaderID, returning a new blank RTCHeader when
        /// the ID is absent and throwing through SingleOrDefault if the ID appears on more than one
        /// row.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTCHeader SelectRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            const string methodInfo = "SelectRTCHeader(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "rtcHeaderID" };
            var paramValues = new object[] { db, rtcHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.RTCHeader result;
            try
            {
                // Because the fallback is a fresh object, two misses return two distinct
                // instances, so callers comparing results by reference will see them as different.
                result = db.RTCHeader.AsNoTracking().SingleOrDefault(x => x.RTCHeaderID == rtcHeaderID) ?? new RTCHeader();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Finds the RTCHeader linked to a CalcHeaderID, untracked. SingleOrDefault means a
        /// CalcHeaderID shared by two RTCHeader rows throws instead of returning either, and no
        /// match yields a blank RTCHeader.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTCHeader SelectRTCHeaderByCalcHeader(this IRenveFenDbContext db, int calcHeaderID)
        {
            const string methodInfo = "SelectRTCHeaderByCalcHeader(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "calcHeaderID" };
            var paramValues = new object[] { db, calcHeaderID };
            long startTicks = 0;
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, paramNames, paramValues))
            {
                DatabaseSelectorTracer.TraceEnter(methodInfo, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            RenveFen.Framework.Model.Entities.RTCHeader result;
            try
            {
                // The filter is on CalcHeaderID rather than the RTCHeader key, so the same
                // CalcHeaderID always resolves to the same single header while that one-to-one
                // relationship holds in the data.
                result = db.RTCHeader.AsNoTracking().SingleOrDefault(x => x.CalcHeaderID == calcHeaderID) ?? new RTCHeader();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, exceptionNames, exceptionValues))
                {
                    DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (DatabaseSelectorTracer.ShouldTrace(methodInfo, traceConfig, resultNames, resultValues))
            {
                DatabaseSelectorTracer.TraceLeave(methodInfo, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            // The object returned is the same one handed to TraceLeave, so any tracer inspection
            // has finished before the caller receives it.
            return result;
        }
    }
}
