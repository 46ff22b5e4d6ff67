/*
 * Six extension methods on IRenveFenDbContext that each delete one kind of row belonging to a
 * single company id. GroupCompanyOrder, CTLOBHeader and CTLHeader rows are filtered on their own
 * CompanyID. GLRJournal, GLRMapping and CTLOBItem rows are found by an inner join to their header
 * table and filtered on the header's CompanyID. Each query and its set go to RemoveRange, and
 * every method wraps that call in the same pattern: trace on entry, trace on exit or failure, then
 * rethrow. The join-based deletes match only rows whose header still exists with that CompanyID,
 * so a caller must run DeleteCTLOBItemsByCompany while the CTLOBHeader rows it relies on are still
 * in the store.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using RenveFen.Framework.Model.Entities;

    public static partial class ModifyHelper
    {
        /// <summary>
        /// Deletes journals whose GLRHeader has the given CompanyID; the journal rows themselves
        /// are never tested for a company.
        /// </summary>
        public static void DeleteGLRJournalsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // The tracer identifies the method by this signature text, so keep it in step with the
            // real signature if parameters change.
            const string methodName = "DeleteGLRJournalsByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            // The single traceLevel pair of "1" is passed to every ShouldTrace call in this
            // method, which decides from it, the method name and the values whether to trace.
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            // Stays 0 when entry tracing is skipped; the exit check is made separately, so
            // TraceLeave can still receive a start of 0.
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                // Taken after TraceEnter so the tracer's own work is not timed; elapsed seconds
                // are (end - start) / Stopwatch.Frequency, e.g. 5,000,000 ticks at 10,000,000 per
                // second is 0.5 s.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Inner join on GLRHeaderID, filter on the header side, then keep only the
                // journal. For example, with header 7 in company 3, every journal pointing at
                // header 7 is removed when companyId is 3, and journals whose header id matches no
                // header are not selected.
                RemoveRange<GLRJournal>(db, db.GLRJournal.Join(db.GLRHeader, glrj => glrj.GLRHeaderID, glrh => glrh.GLRHeaderID, (glrj, glrh) => new { glrj, glrh }).Where(h => h.glrh.CompanyID == companyId).Select(h => h.glrj), db.GLRJournal);
            }
            catch (Exception ex)
            {
                // "$exception" labels the caught exception for the tracer in place of the
                // parameter list.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                // Rebuilt with the same content as on entry, so exit tracing uses the same level.
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the original exception with its stack trace once it has
                // been traced.
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            // Null names and values tell the tracer that the method returned normally rather than
            // failing.
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Deletes GLRMapping rows through their GLRHeader's CompanyID, in the same way as the
        /// journal delete.
        /// </summary>
        public static void DeleteGLRMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteGLRMappingsByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // In the Where clause, h is the joined pair and h.h is the header. The Select
                // keeps only the mapping, so the set passed last is the one the rows are removed
                // from.
                RemoveRange<GLRMapping>(db, db.GLRMapping.Join(db.GLRHeader, m => m.GLRHeaderID, h => h.GLRHeaderID, (m, h) => new { m, h }).Where(h => h.h.CompanyID == companyId).Select(m => m.m), db.GLRMapping);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Deletes GroupCompanyOrder rows directly by their own CompanyID; no join is needed.
        /// </summary>
        public static void DeleteGroupCompanyOrderByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteGroupCompanyOrderByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Matches nothing when the company has no orders; what RemoveRange does with an
                // empty query is decided there.
                RemoveRange<GroupCompanyOrder>(db, db.GroupCompanyOrder.Where(gco => gco.CompanyID == companyId), db.GroupCompanyOrder);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Deletes CTLOBHeader rows by their own CompanyID. CTLOBItem rows that point at these
        /// headers are located only through them, so items for this company should be deleted
        /// first.
        /// </summary>
        public static void DeleteCTLOBHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteCTLOBHeadersByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // A direct CompanyID filter on the header table.
                RemoveRange<CTLOBHeader>(db, db.CTLOBHeader.Where(itlh => itlh.CompanyID == companyId), db.CTLOBHeader);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Deletes CTLOBItem rows whose CTLOBHeader has the given CompanyID.
        /// </summary>
        public static void DeleteCTLOBItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteCTLOBItemsByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Joins on CTLOBHeaderID and filters on the header's CompanyID. Items whose header
                // was already removed, or never existed, are not matched and stay in place.
                RemoveRange<CTLOBItem>(db, db.CTLOBItem.Join(db.CTLOBHeader, itli => itli.CTLOBHeaderID, itlh => itlh.CTLOBHeaderID, (itli, itlh) => new { itli, itlh }).Where(h => h.itlh.CompanyID == companyId).Select(h => h.itli), db.CTLOBItem);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Deletes CTLHeader rows by their own CompanyID. Nothing in these methods joins to
        /// CTLHeader, so no other delete shown here depends on its rows.
        /// </summary>
        public static void DeleteCTLHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteCTLHeadersByCompany(IRenveFenDbContext, Int32)";
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            var configuration = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, configuration, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Filters CTLHeader on its own CompanyID and removes the matches from
                // db.CTLHeader.
                RemoveRange<CTLHeader>(db, db.CTLHeader.Where(itlh => itlh.CompanyID == companyId), db.CTLHeader);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                configuration = new[] { Tuple.Create("traceLevel", "1") };
                if (ModifyHelperTracer.ShouldTrace(methodName, configuration, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            configuration = new[] { Tuple.Create("traceLevel", "1") };
            if (ModifyHelperTracer.ShouldTrace(methodName, configuration, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, configuration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
