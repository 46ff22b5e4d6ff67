/*
 * Extension methods on IRenveFenDbContext that read TRDTCHistory rows for one TRYear, TRDTCItem
 * rows for one company, and three sets of TRJournalItem rows for deferred tax calculations, each
 * returned as a fully loaded list. Every method wraps its query in the same tracing pattern. It
 * asks FetchHelperTracer.ShouldTrace before calling TraceEnter with the arguments. It then runs
 * the query inside try, traces a leave carrying the exception and rethrows on failure, and on
 * success traces a leave carrying the result. The methods share no state, so they can be called in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns every history row whose parent TRDTCItem has the given trYearID, or an empty
        /// list when none match. AsNoTracking leaves the rows detached, so edits to them are not
        /// saved by SaveChanges unless the caller attaches them; TrackTRDTCHistoryByTaxReturn is
        /// the tracked twin.
        /// </summary>
        public static List<TRDTCHistory> SelectTRDTCHistoryByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            // paramsNames and paramValues are parallel arrays, so the name at each index labels
            // the value at the same index for the tracer.
            string[] paramsNames = { "db", "trYearID" };
            object[] paramValues = { db, trYearID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            // Stays 0 when the entry trace is skipped, and that 0 is what TraceLeave then receives
            // as the start timestamp.
            long traceStartTimestamp = default(long);
            // Entry and leave each call ShouldTrace with their own arguments, so one can be traced
            // while the other is not.
            if (FetchHelperTracer.ShouldTrace("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRDTCHistory> returnValue;
            try {
                // The join keeps only history rows whose item belongs to trYearID, and ToList runs
                // the query inside try so database errors reach the catch. Example: items 5 and 3
                // in year 10 with history (item 5, seq 2), (3, 1), (5, 1) come back as (3, 1), (5,
                // 1), (5, 2).
                returnValue = (from dth in db.TRDTCHistory.AsNoTracking()
            join dti in db.TRDTCItem.AsNoTracking() on dth.TRDTCItemID equals dti.TRDTCItemID where (dti.TRYearID == trYearID)
            orderby dth.TRDTCItemID, dth.Sequence
            select dth
                ).ToList();
            } catch (Exception caughtException) {
                // The exception is boxed so it fits the object array, and the name "$exception"
                // marks it for the tracer as a failure rather than an argument.
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the database error itself after tracing.
                throw;
            }
            // A null name marks the single traced value as the return value rather than a named
            // argument.
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("SelectTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            // The list is materialized, so the context may be disposed after this returns without
            // affecting the rows.
            return returnValue;
        }
        /// <summary>
        /// Same filter and ordering as SelectTRDTCHistoryByTaxReturn but with tracking. The context
        /// attaches the returned rows, SaveChanges writes edits made to them, and rows already
        /// loaded come back as the context's existing instances.
        /// </summary>
        public static List<TRDTCHistory> TrackTRDTCHistoryByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            string[] paramsNames = { "db", "trYearID" };
            object[] paramValues = { db, trYearID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            long traceStartTimestamp = default(long);
            if (FetchHelperTracer.ShouldTrace("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRDTCHistory> returnValue;
            try {
                // Without AsNoTracking on either set, the TRDTCItem side is queried with tracking
                // too, but only history rows are selected and returned.
                returnValue = (from dth in db.TRDTCHistory
            join dti in db.TRDTCItem on dth.TRDTCItemID equals dti.TRDTCItemID where (dti.TRYearID == trYearID)
            orderby dth.TRDTCItemID, dth.Sequence
            select dth
                ).ToList();
            } catch (Exception caughtException) {
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                throw;
            }
            // The leave trace after success is built the same way as in the no-tracking version,
            // so trace output for the two methods differs only in the method name.
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("TrackTRDTCHistoryByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the TRDTCItem rows of every TRYear whose CompanyID equals companyID, or an empty
        /// list when the company has none; rows are detached because both sets use AsNoTracking.
        /// </summary>
        public static List<TRDTCItem> FetchTRDTCItemsByCompany(this IRenveFenDbContext db, int companyID)
        {
            string[] paramsNames = { "db", "companyID" };
            object[] paramValues = { db, companyID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            long traceStartTimestamp = default(long);
            if (FetchHelperTracer.ShouldTrace("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRDTCItem> returnValue;
            try {
                // The join on TRYearID picks items by their year's company. Distinct drops rows
                // repeated by the join, which happens only if several TRYear rows share one
                // TRYearID. No orderby is applied, so callers must not rely on the order of the
                // list.
                returnValue = (from trdtci in db.TRDTCItem.AsNoTracking()
            join txry in db.TRYear.AsNoTracking() on trdtci.TRYearID equals txry.TRYearID where (txry.CompanyID == companyID)
            select trdtci
                ).Distinct().ToList();
            } catch (Exception caughtException) {
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                // Rethrown after the leave trace, so a failed fetch is traced once on leave and
                // never returns a partial list.
                throw;
            }
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("FetchTRDTCItemsByCompany(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            // The result holds each distinct item once, and every item in it belongs to some year
            // of the given company.
            return returnValue;
        }

        /// <summary>
        /// Return transactions used in deferred tax movements calcs
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsForDTMovementsByTaxReturn(this IRenveFenDbContext db, int trYearID) {
            // Tracing mirrors the LINQ methods, but here the work is a raw SQL query rather than a
            // composed LINQ query.
            string[] paramsNames = { "db", "trYearID" };
            object[] paramValues = { db, trYearID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            long traceStartTimestamp = default(long);
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRJournalItem> returnValue;
            try {
                // Database.SqlQuery runs the SQL text held in
                // TRJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TRYEAR and passes trYearID as its single
                // positional parameter. Result columns map to TRJournalItem properties by name,
                // and the rows are never tracked by the context. Any filtering or ordering comes
                // only from that SQL text.
                returnValue = db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TRYEAR, trYearID).ToList();
            } catch (Exception caughtException) {
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                // Errors from bad SQL text or from columns that cannot map onto TRJournalItem
                // surface here, after the leave trace.
                throw;
            }
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTMovementsByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            // Rows come back in whatever order the SQL text sets, since no ordering is added here.
            return returnValue;
        }

        /// <summary>
        /// Return rate change transactions used in deferred tax calcs
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsForDTRateChangeByTaxReturn(this IRenveFenDbContext db, int trYearID) {
            // Argument names must stay in step with the parameters, because the tracer shows them
            // by position beside the values.
            string[] paramsNames = { "db", "trYearID" };
            object[] paramValues = { db, trYearID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            long traceStartTimestamp = default(long);
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRJournalItem> returnValue;
            try {
                // Runs TRJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TRYEAR with trYearID as its only
                // parameter. It shares the mapping and no-tracking behaviour of the movements
                // query and differs only in the SQL text used.
                returnValue = db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TRYEAR, trYearID).ToList();
            } catch (Exception caughtException) {
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                // The rethrow keeps the caller's error handling the same as for the other fetches
                // in this class.
                throw;
            }
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTRateChangeByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            return returnValue;
        }

        /// <summary>
        /// Return prior year adjustment transactions used in deferred tax calcs
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsForDTPYAByTaxReturn(this IRenveFenDbContext db, int trYearID) {
            // Tracing arguments are captured before the query runs, so an entry trace is written
            // even when the query later fails.
            string[] paramsNames = { "db", "trYearID" };
            object[] paramValues = { db, trYearID };
            Tuple<string, string> [] traceTags = { Tuple.Create<string, string>("traceLevel", "1") };
            long traceStartTimestamp = default(long);
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceEnter("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues);
                traceStartTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            List<TRJournalItem> returnValue;
            try {
                // Runs TRJOURNALITEMS_SELECT_DTC_PYA_BY_TRYEAR with trYearID as its only
                // parameter. It is the third of the three raw SQL fetches, and all three return
                // untracked TRJournalItem lists for one TRYear.
                returnValue = db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_DTC_PYA_BY_TRYEAR, trYearID).ToList();
            } catch (Exception caughtException) {
                object exceptionAsObject = caughtException;
                paramsNames = new string [] { "$exception" };
                paramValues = new object [] { exceptionAsObject };
                traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                    FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
                }
                throw;
            }
            paramsNames = new string [] { null };
            paramValues = new object [] { returnValue };
            traceTags = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, paramsNames, paramValues)) {
                FetchHelperTracer.TraceLeave("SelectTRJournalItemsForDTPYAByTaxReturn(IRenveFenDbContext, Int32)", traceTags, traceStartTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramsNames, paramValues);
            }
            // An empty list, not null, is returned when the SQL yields no rows.
            return returnValue;
        }

    }
}
