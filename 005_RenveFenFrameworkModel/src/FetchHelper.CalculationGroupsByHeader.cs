/*
 * Four extension methods on IRenveFenDbContext each return the distinct CalculationGroup rows that
 * one kind of item table points to, filtered by a single id and sorted by Sequence. Each method
 * follows the same steps. It packs its arguments into parallel name/value arrays and asks the
 * shared FetchHelperTracer whether to trace. If so, it traces entry and takes a start timestamp.
 * It then runs the query and traces leave with either the caught exception, which is then
 * rethrown, or the result. The methods share no state except the tracer and can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using System.Linq.Expressions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns the groups referenced by TRCTCItem rows whose TRYearID equals trYearID. If no
        /// item matches, the result is an empty list.
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsCTCByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            LoggerAdapter trace = FetchHelperTracer;
            // names[i] labels values[i]. The tracer receives both arrays, so its ShouldTrace
            // decision and its entry record can see the argument values.
            string[] names = new string[2];
            object[] values = new object[2];
            names[0] = "db";
            values[0] = db;
            names[1] = "trYearID";
            values[1] = trYearID;
            // Every trace call in this file passes the same single setting, traceLevel "1", to the
            // tracer.
            Tuple<string, string>[] vars = new Tuple<string, string>[1];
            vars[0] = new Tuple<string, string>("traceLevel", "1");
            // This stays 0 when entry is not traced. A later TraceLeave then receives 0 as its
            // start timestamp.
            long ___loggingStopWatch = 0L;
            if (trace.ShouldTrace("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars, names, values))
            {
                trace.TraceEnter("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars, names, values);
                ___loggingStopWatch = Stopwatch.GetTimestamp();
            }
            List<CalculationGroup> result;
            try
            {
                // The join yields one row per matching item, so a group used by several items
                // appears several times. For example, items for year 7 pointing to groups 3, 3 and
                // 5 give three rows, and Distinct reduces them to groups 3 and 5. ToList runs the
                // query against the database and returns the groups ordered by Sequence.
                result = db.CalculationGroup.AsNoTracking().Join(db.TRCTCItem.AsNoTracking(), cg => cg.CalculationGroupID, trcti => trcti.CalculationGroupID, (cg, trcti) => new { cg, trcti }).
                    Where(h => h.trcti.TRYearID == trYearID).Select(h => h.cg).Distinct().OrderBy(cg => cg.Sequence).ToList();
            }
            catch (Exception ex)
            {
                // On failure the exception object is traced under the name "$exception" in place
                // of a result.
                string[] names1 = new string[1];
                object[] values1 = new object[1];
                names1[0] = "$exception";
                values1[0] = ex;
                Tuple<string, string>[] vars1 = new Tuple<string, string>[1];
                vars1[0] = new Tuple<string, string>("traceLevel", "1");
                // ShouldTrace is asked again with the exception values, so whether leave is traced
                // is decided separately from entry.
                if (trace.ShouldTrace("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars1, names1, values1))
                {
                    trace.TraceLeave("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars1, ___loggingStopWatch, Stopwatch.GetTimestamp(), names1, values1);
                }
                // A bare throw rethrows the same exception with its stack trace intact. The caller
                // still sees the query failure after it has been traced.
                throw;
            }
            string[] names2 = new string[1];
            object[] values2 = new object[1];
            // A null name marks this entry as the return value rather than a named argument.
            names2[0] = null;
            values2[0] = result;
            Tuple<string, string>[] vars2 = new Tuple<string, string>[1];
            vars2[0] = new Tuple<string, string>("traceLevel", "1");
            if (trace.ShouldTrace("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars2, names2, values2))
            {
                trace.TraceLeave("SelectCalculationGroupsCTCByTaxReturn(IRenveFenDbContext, Int32)", vars2, ___loggingStopWatch, Stopwatch.GetTimestamp(), names2, values2);
            }
            // ToList never yields null, so callers get either a list, possibly empty, or the
            // rethrown exception.
            return result;
        }

        /// <summary>
        /// Returns the groups referenced by TRRTCItem rows whose TRRTCHeaderID equals trrtcID. The
        /// tracing follows the same steps as the year-based lookup above.
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsTRRTCByHeader(this IRenveFenDbContext db, int trrtcID)
        {
            LoggerAdapter trace = FetchHelperTracer;
            string[] names = new string[2];
            object[] values = new object[2];
            names[0] = "db";
            values[0] = db;
            names[1] = "trrtcID";
            // The argument name recorded here is "trrtcID", matching the parameter, so traces of
            // this method can be told apart by argument name.
            values[1] = trrtcID;
            Tuple<string, string>[] vars = new Tuple<string, string>[1];
            vars[0] = new Tuple<string, string>("traceLevel", "1");
            long ___loggingStopWatch = 0L;
            if (trace.ShouldTrace("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars, names, values))
            {
                trace.TraceEnter("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars, names, values);
                ___loggingStopWatch = Stopwatch.GetTimestamp();
            }
            List<CalculationGroup> result;
            try
            {
                // Same join, Distinct and sort as the year lookup, but over TRRTCItem with the
                // header filter. A header with no items gives an empty list.
                result = db.CalculationGroup.AsNoTracking().Join(db.TRRTCItem.AsNoTracking(), cg => cg.CalculationGroupID, trrtci => trrtci.CalculationGroupID, (cg, trrtci) => new { cg, trrtci }).
                    Where(h => h.trrtci.TRRTCHeaderID == trrtcID).Select(h => h.cg).Distinct().OrderBy(cg => cg.Sequence).ToList();
            }
            catch (Exception ex)
            {
                string[] names1 = new string[1];
                object[] values1 = new object[1];
                names1[0] = "$exception";
                values1[0] = ex;
                Tuple<string, string>[] vars1 = new Tuple<string, string>[1];
                vars1[0] = new Tuple<string, string>("traceLevel", "1");
                if (trace.ShouldTrace("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars1, names1, values1))
                {
                    trace.TraceLeave("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars1, ___loggingStopWatch, Stopwatch.GetTimestamp(), names1, values1);
                }
                // Rethrows after tracing so the failure still reaches the caller.
                throw;
            }
            string[] names2 = new string[1];
            object[] values2 = new object[1];
            names2[0] = null;
            values2[0] = result;
            Tuple<string, string>[] vars2 = new Tuple<string, string>[1];
            vars2[0] = new Tuple<string, string>("traceLevel", "1");
            if (trace.ShouldTrace("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars2, names2, values2))
            {
                trace.TraceLeave("SelectCalculationGroupsTRRTCByHeader(IRenveFenDbContext, Int32)", vars2, ___loggingStopWatch, Stopwatch.GetTimestamp(), names2, values2);
            }
            // The returned entities come from AsNoTracking queries, so the context does not track
            // them and edits to them are not picked up by its change tracking.
            return result;
        }

        /// <summary>
        /// Returns the groups referenced by RTCItem rows whose RTCHeaderID equals rtcHeaderID.
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsRTCByHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            LoggerAdapter trace = FetchHelperTracer;
            string[] names = new string[2];
            object[] values = new object[2];
            names[0] = "db";
            values[0] = db;
            names[1] = "rtcHeaderID";
            values[1] = rtcHeaderID;
            Tuple<string, string>[] vars = new Tuple<string, string>[1];
            vars[0] = new Tuple<string, string>("traceLevel", "1");
            long ___loggingStopWatch = 0L;
            if (trace.ShouldTrace("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars, names, values))
            {
                trace.TraceEnter("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars, names, values);
                ___loggingStopWatch = Stopwatch.GetTimestamp();
            }
            List<CalculationGroup> result;
            try
            {
                // Both sides use AsNoTracking, so neither the groups nor the joined items are
                // added to the context's change tracker. Only the group half of each joined pair
                // is kept before Distinct.
                result = db.CalculationGroup.AsNoTracking().Join(db.RTCItem.AsNoTracking(), cg => cg.CalculationGroupID, rti => rti.CalculationGroupID, (cg, rti) => new { cg, rti }).
                    Where(h => h.rti.RTCHeaderID == rtcHeaderID).Select(h => h.cg).Distinct().OrderBy(cg => cg.Sequence).ToList();
            }
            catch (Exception ex)
            {
                string[] names1 = new string[1];
                object[] values1 = new object[1];
                names1[0] = "$exception";
                values1[0] = ex;
                Tuple<string, string>[] vars1 = new Tuple<string, string>[1];
                vars1[0] = new Tuple<string, string>("traceLevel", "1");
                if (trace.ShouldTrace("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars1, names1, values1))
                {
                    trace.TraceLeave("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars1, ___loggingStopWatch, Stopwatch.GetTimestamp(), names1, values1);
                }
                // Rethrows the original exception once the leave trace, if any, has been written.
                throw;
            }
            string[] names2 = new string[1];
            object[] values2 = new object[1];
            names2[0] = null;
            values2[0] = result;
            Tuple<string, string>[] vars2 = new Tuple<string, string>[1];
            vars2[0] = new Tuple<string, string>("traceLevel", "1");
            // The result list itself is passed as the traced value, so what gets logged for it
            // depends on the tracer.
            if (trace.ShouldTrace("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars2, names2, values2))
            {
                trace.TraceLeave("SelectCalculationGroupsRTCByHeader(IRenveFenDbContext, Int32)", vars2, ___loggingStopWatch, Stopwatch.GetTimestamp(), names2, values2);
            }
            return result;
        }

        /// <summary>
        /// Returns the groups referenced by DTCItem rows whose CalcHeaderID equals calcHeaderID.
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsDTCByHeader(this IRenveFenDbContext db, int calcHeaderID)
        {
            LoggerAdapter trace = FetchHelperTracer;
            string[] names = new string[2];
            object[] values = new object[2];
            names[0] = "db";
            values[0] = db;
            names[1] = "calcHeaderID";
            values[1] = calcHeaderID;
            Tuple<string, string>[] vars = new Tuple<string, string>[1];
            vars[0] = new Tuple<string, string>("traceLevel", "1");
            long ___loggingStopWatch = 0L;
            if (trace.ShouldTrace("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars, names, values))
            {
                trace.TraceEnter("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars, names, values);
                ___loggingStopWatch = Stopwatch.GetTimestamp();
            }
            List<CalculationGroup> result;
            try
            {
                // OrderBy is applied after Distinct because Distinct does not promise to keep an
                // earlier ordering. Sorting last ensures the returned groups follow Sequence.
                result = db.CalculationGroup.AsNoTracking().Join(db.DTCItem.AsNoTracking(), cg => cg.CalculationGroupID, dti => dti.CalculationGroupID, (cg, dti) => new { cg, dti }).
                    Where(h => h.dti.CalcHeaderID == calcHeaderID).Select(h => h.cg).Distinct().OrderBy(cg => cg.Sequence).ToList();
            }
            catch (Exception ex)
            {
                string[] names1 = new string[1];
                object[] values1 = new object[1];
                names1[0] = "$exception";
                values1[0] = ex;
                Tuple<string, string>[] vars1 = new Tuple<string, string>[1];
                vars1[0] = new Tuple<string, string>("traceLevel", "1");
                if (trace.ShouldTrace("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars1, names1, values1))
                {
                    // The elapsed time is measured from the entry timestamp to now, taken even on
                    // the failure path.
                    trace.TraceLeave("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars1, ___loggingStopWatch, Stopwatch.GetTimestamp(), names1, values1);
                }
                // Rethrows so the caller sees the query failure unchanged.
                throw;
            }
            string[] names2 = new string[1];
            object[] values2 = new object[1];
            names2[0] = null;
            values2[0] = result;
            Tuple<string, string>[] vars2 = new Tuple<string, string>[1];
            vars2[0] = new Tuple<string, string>("traceLevel", "1");
            if (trace.ShouldTrace("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars2, names2, values2))
            {
                trace.TraceLeave("SelectCalculationGroupsDTCByHeader(IRenveFenDbContext, Int32)", vars2, ___loggingStopWatch, Stopwatch.GetTimestamp(), names2, values2);
            }
            // Returns the materialized list. Each CalculationGroup appears at most once, ordered
            // by Sequence.
            return result;
        }
    }
}
