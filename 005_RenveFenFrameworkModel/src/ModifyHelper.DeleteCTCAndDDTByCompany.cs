/*
 * Deletes one company's rows from several entity sets through extension methods on
 * IRenveFenDbContext. Each method builds a LINQ query that picks the company's rows and passes it,
 * together with the full set, to the shared RemoveRange helper. Rows are matched in one of three
 * ways: by their own CompanyID column, by navigating through DDTView to DDTHeader, or by joining
 * against CalcHeader. Every method wraps that call in the same tracing pattern. ShouldTrace
 * decides whether TraceEnter runs and a start timestamp is taken. TraceLeave then reports either
 * the caught exception, which is rethrown, or a normal exit.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        #region CICRate

        /// <summary>
        /// CICRate has no company column in this query, so a rate is selected when its TaxPeriodID
        /// equals the TaxPeriodId of any CalcHeader whose CompanyId is companyId.
        /// </summary>
        public static void DeleteCICRatesByCompany(this IRenveFenDbContext db, int companyId)
        {
            // The same signature string goes to every ShouldTrace, TraceEnter and TraceLeave call
            // in this method, so the entry and exit records share one key.
            const string methodSignature = "DeleteCICRatesByCompany(IRenveFenDbContext, Int32)";
            // paramNames and paramValues are parallel arrays: index 0 pairs "db" with the context
            // and index 1 pairs "companyId" with its boxed value.
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            // The trace configuration is a single key/value pair, traceLevel "1", and is rebuilt
            // before each later ShouldTrace check.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            // startTimestamp stays 0 when the entry check returns false; that 0 is the start value
            // TraceLeave receives if an exit check later passes.
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                // The timestamp is taken after TraceEnter, so the elapsed ticks measured at exit
                // exclude the entry trace itself; dividing the difference by Stopwatch.Frequency
                // gives seconds.
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The lambdas below capture this local copy, not the parameter itself.
                int param_companyId = companyId;

                // The join emits one pair per matching CalcHeader. For example, if two company-5
                // headers both have TaxPeriodId 7, a rate with TaxPeriodID 7 appears twice in the
                // selection. A rate is also chosen when some company-5 header shares its period,
                // even if other companies' headers share it too.
                RemoveRange<Entities.CICRate>(db,
                db.CICRate.Join(db.CalcHeader, cicr => cicr.TaxPeriodID, ch => ch.TaxPeriodId, (cicr, ch) => new { cicr, ch })
                          .Where(h => h.ch.CompanyId == param_companyId)
                          .Select(c => c.cicr),
                db.CICRate);
            }
            catch(Exception ex)
            {
                // On failure the argument arrays are replaced, so the leave trace reports the
                // exception under "$exception" instead of the original inputs.
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                // The bare throw rethrows the same exception with its original stack trace, and
                // the normal-exit trace below is never reached.
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // Null names and values are passed because a void method has no result to report on
            // normal exit.
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region CompanyJournal

        /// <summary>
        /// Selects company journals directly by their CompanyID column; no join is involved, so
        /// each matching row appears once.
        /// </summary>
        public static void DeleteCompanyJournalsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteCompanyJournalsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // The filtered query and the whole CompanyJournal set are handed to RemoveRange as
                // separate arguments.
                RemoveRange<Entities.CompanyJournal>(db,
                db.CompanyJournal.Where(cj => cj.CompanyID == param_companyId), db.CompanyJournal);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region CompanyUserGroup

        /// <summary>
        /// Follows the same trace-enter, remove, trace-leave sequence as the other methods,
        /// filtering CompanyUserGroup rows on their own CompanyID.
        /// </summary>
        public static void DeleteCompanyUserGroupsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteCompanyUserGroupsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // A companyId with no matching rows yields an empty query, and that empty query is
                // still passed to RemoveRange.
                RemoveRange<Entities.CompanyUserGroup>(db,
                db.CompanyUserGroup.Where(cug => cug.CompanyID == param_companyId), db.CompanyUserGroup);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region CTCItem

        /// <summary>
        /// CTC items carry no company column in this query; they belong to a company through the
        /// CalcHeader they reference by CalcHeaderID.
        /// </summary>
        public static void DeleteCTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteCTCItemsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // The join matches CalcHeaderID to CalcHeader.Id. An item with CalcHeaderID 12 is
                // selected when header 12 has CompanyId equal to companyId. When Id is unique,
                // each item appears at most once, unlike the tax-period join used for CICRate.
                RemoveRange<Entities.CTCItem>(db,
                db.CTCItem.Join(db.CalcHeader, c => c.CalcHeaderID, h => h.Id, (c, h) => new { c, h })
                        .Where(h => h.h.CompanyId == param_companyId)
                        .Select(c => c.c),
                db.CTCItem);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region DDTHeader

        /// <summary>
        /// DDT headers are filtered on their own CompanyID. The DDTItem, DDTView and DDTMapping
        /// queries find their rows through DDTHeader.CompanyID, so they select rows only while the
        /// linked header still exists when those queries run.
        /// </summary>
        public static void DeleteDDTHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteDDTHeadersByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // The parameter name c is reused here for a DDTHeader row, not a CTC item.
                RemoveRange<Entities.DDTHeader>(db,
                db.DDTHeader.Where(c => c.CompanyID == param_companyId), db.DDTHeader);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region DDTItem

        /// <summary>
        /// Items reach their company in two hops, from DDTItem through DDTView to DDTHeader. The
        /// LINQ provider turns these navigations into joins inside the single query.
        /// </summary>
        public static void DeleteDDTItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteDDTItemsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // For example, an item whose view belongs to a header with CompanyID 5 is selected
                // when companyId is 5.
                RemoveRange<Entities.DDTItem>(db,
                db.DDTItem.Where(x => x.DDTView.DDTHeader.CompanyID == param_companyId), db.DDTItem);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region DDTView

        /// <summary>
        /// Views are one hop from the header, so this query selects views whose own DDTHeader has
        /// the given CompanyID.
        /// </summary>
        public static void DeleteDDTViewsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteDDTViewsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // An exception from building or running this query inside RemoveRange lands in the
                // catch block below, is traced, and is rethrown.
                RemoveRange<Entities.DDTView>(db,
                db.DDTView.Where(x => x.DDTHeader.CompanyID == param_companyId), db.DDTView);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region DDTMapping

        /// <summary>
        /// Mappings use the same two-hop path as DDT items, from DDTMapping through DDTView to
        /// DDTHeader.CompanyID.
        /// </summary>
        public static void DeleteDDTMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteDDTMappingsByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // Because the filter depends on the view and header rows, running this query after
                // those rows are gone selects nothing for them.
                RemoveRange<Entities.DDTMapping>(db,
                db.DDTMapping.Where(x => x.DDTView.DDTHeader.CompanyID == param_companyId), db.DDTMapping);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion

        #region DISBSHeader

        /// <summary>
        /// DISBS headers are filtered directly on their own CompanyID, like company journals and
        /// DDT headers.
        /// </summary>
        public static void DeleteDISBSHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "DeleteDISBSHeadersByCompany(IRenveFenDbContext, Int32)";
            string[] paramNames = { "db", "companyId" };
            object[] paramValues = { db, companyId };
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(methodSignature, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                int param_companyId = companyId;

                // The query is deferred and is not run here; it is evaluated only when RemoveRange
                // enumerates it.
                RemoveRange<Entities.DISBSHeader>(db,
                db.DISBSHeader.Where(dh => dh.CompanyID == param_companyId), db.DISBSHeader);
            }
            catch(Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, paramNames, paramValues))
                {
                    ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }

            // A fresh configuration array is built for the exit check, as in every method here,
            // rather than reusing the entry array.
            traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if(ModifyHelperTracer.ShouldTrace(methodSignature, traceConfig, null, null))
            {
                // This normal-exit trace runs only when RemoveRange returned without throwing.
                ModifyHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion
    }
}
