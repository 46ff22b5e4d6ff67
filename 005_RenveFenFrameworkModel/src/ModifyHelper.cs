/*
 * Stages deletion of a company's rows across many tables in an Entity Framework context without
 * saving, and renumbers calculation item sequences with a save. Most delete methods filter a query
 * on the company ID, using navigation paths or joins. They pass it to the private RemoveRange,
 * which loads the rows and marks them Deleted, so nothing reaches the database until the caller
 * calls SaveChanges. The caller therefore sets the order of the staged deletes, and
 * RemoveDeletedObjectStates can drop them again. Several methods wrap their body in
 * ModifyHelperTracer calls: ShouldTrace gates an entry trace and a leave trace that carries the
 * result, nothing, or the caught exception, which is then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        /// <summary>
        /// Shared by the company delete methods: runs the query to load every matching row into the
        /// context, then marks them all Deleted in the given set. It never calls SaveChanges, so
        /// the rows go only when the caller saves, and an empty query marks nothing. Here db is
        /// used only for tracing and to allow the extension call form.
        /// </summary>
        private static void RemoveRange<TEntity>(this IRenveFenDbContext db, IQueryable<TEntity> query, DbSet<TEntity> set) where TEntity : class
        {
            // The signature text, with backtick arity marks, names this method to
            // ModifyHelperTracer; the private helpers pass trace level "2" and the public methods
            // "1".
            const string method = "RemoveRange(IRenveFenDbContext, IQueryable`1, DbSet`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var paramNames = new[] { "db", "query", "set" };
            var paramValues = new object[] { db, query, set };
            // Stays 0 unless the entry trace runs, so the start tick handed to TraceLeave is a
            // real timestamp only when entry was traced.
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // ToList runs the query now, so the rows are loaded and tracked by the context
                // before RemoveRange marks them.
                var list = query.ToList();
                set.RemoveRange(list);
            }
            catch (Exception ex)
            {
                // The caught exception goes to the tracer under the pseudo-name "$exception" so
                // the leave trace can show why the call failed.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the failure where the query or RemoveRange raised it.
                throw;
            }
            // A successful leave is traced with null name and value arrays, as this method returns
            // nothing.
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Same as RemoveRange but also returns how many rows were marked, taken from the loaded
        /// list; a query matching 3 rows marks 3 and returns 3, and an empty query returns 0.
        /// </summary>
        private static int RemoveRangeAndCount<TEntity>(this IRenveFenDbContext db, IQueryable<TEntity> query, DbSet<TEntity> set) where TEntity : class
        {
            const string method = "RemoveRangeAndCount(IRenveFenDbContext, IQueryable`1, DbSet`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var paramNames = new[] { "db", "query", "set" };
            var paramValues = new object[] { db, query, set };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            // Assigned inside try; using it after the catch compiles because every catch path
            // rethrows.
            int count;
            try
            {
                var list = query.ToList();
                set.RemoveRange(list);
                count = list.Count;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            // The return value is traced as one unnamed entry: a null name paired with the count.
            var resultNames = new string[] { null };
            var resultValues = new object[] { count };
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, resultNames, resultValues))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return count;
        }

        /// <summary>
        /// Async form of RemoveRange: the query is loaded with ToListAsync before marking, and
        /// nothing is saved. Unlike the sync helpers, it takes the start timestamp whether or not
        /// the entry is traced.
        /// </summary>
        private static async Task RemoveRangeAsync<TEntity>(this IRenveFenDbContext db, IQueryable<TEntity> query, DbSet<TEntity> set) where TEntity : class
        {
            const string method = "RemoveRangeAsync(IRenveFenDbContext, IQueryable`1, DbSet`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var paramNames = new[] { "db", "query", "set" };
            var paramValues = new object[] { db, query, set };
            long startTicks = Stopwatch.GetTimestamp();
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
            }
            try
            {
                // ToListAsync is the Entity Framework extension on IQueryable; the marking after
                // it is synchronous, as it only changes tracked state.
                var list = await query.ToListAsync();
                set.RemoveRange(list);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks every calculation group whose template belongs to the company for deletion,
        /// without saving. Groups carry no company ID, so the join to CalculationTemplate on
        /// CalculationTemplateID supplies it: with companyId 5, a group is picked when its template
        /// has CompanyID 5. The templates themselves are staged separately by
        /// DeleteCalculationTemplatesByCompany.
        /// </summary>
        public static void DeleteCalculationGroupsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string method = "DeleteCalculationGroupsByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // The join runs as one inner join in SQL, so a group whose template ID has no
                // matching template is not returned; ToList loads the groups so they are tracked
                // before RemoveRange marks them.
                var list = db.CalculationGroup
                    .Join(db.CalculationTemplate,
                        g => g.CalculationTemplateID,
                        t => t.CalculationTemplateID,
                        (g, t) => new { g, t })
                    .Where(x => x.t.CompanyID == companyId)
                    .Select(x => x.g)
                    .ToList();
                db.CalculationGroup.RemoveRange(list);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks the calculation items of the company's calculation groups for deletion without
        /// saving. Run it before DeleteCalculationGroupsByCompany, which removes those groups; the
        /// items are found the same way, through the groups' calculation templates.
        /// </summary>
        public static void DeleteCalculationItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Two inner joins, item to group and group to template, carry the company ID down to
            // the items; an item is selected only if its group and that group's template both
            // exist.
            var list = db.CalculationItem
                .Join(db.CalculationGroup, i => i.CalculationGroupID, g => g.CalculationGroupID, (i, g) => new { i, g })
                .Join(db.CalculationTemplate, x => x.g.CalculationTemplateID, t => t.CalculationTemplateID, (x, t) => new { x.i, t })
                .Where(x => x.t.CompanyID == companyId)
                .Select(x => x.i)
                .ToList();
            db.CalculationItem.RemoveRange(list);
        }

        /// <summary>
        /// Marks the company's worksheet mappings for deletion without saving: the rows keyed by one of its tax periods ("TP"), tax return years ("TR"), provisional headers ("PH") or by the company itself ("Company").
        /// </summary>
        public static void DeleteWorksheetMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // These three ID queries are not run here. They stay IQueryable and are folded into
            // the WorksheetMapping filter as subqueries, so a single SQL query finds the rows.
            // They select tax period IDs through the tax year, tax return year IDs directly, and
            // provisional header IDs through period and year.
            var taxPeriodIds = db.TaxPeriod.Where(tp => tp.TaxYear.CompanyID == companyId).Select(tp => tp.TaxPeriodID);
            var trYearIds = db.TRYear.Where(ty => ty.CompanyID == companyId).Select(ty => ty.TRYearID);
            var provHeaderIds = db.ProvHeader.Where(ph => ph.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId).Select(ph => ph.ProvHeaderID);
            // CalculationID only has meaning with CalculationType. A row with type "TR" and ID 7
            // is removed only if 7 is one of the company's TRYearID values, while a "TP" row with
            // ID 7 is checked against tax period IDs instead. A row whose type matches none of the
            // four strings is never selected.
            RemoveRange(db, db.WorksheetMapping.Where(x => (x.CalculationType == "TP" && taxPeriodIds.Contains(x.CalculationID))
                || (x.CalculationType == "TR" && trYearIds.Contains(x.CalculationID))
                || (x.CalculationType == "PH" && provHeaderIds.Contains(x.CalculationID))
                || (x.CalculationType == "Company" && x.CalculationID == companyId)), db.WorksheetMapping);
        }

        /// <summary>
        /// Marks the company's worksheet attachments for deletion without saving, found by calculation type and ID as in DeleteWorksheetMappingsByCompany.
        /// </summary>
        public static void DeleteWorksheetAttachmentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // The same three deferred ID queries as in DeleteWorksheetMappingsByCompany are
            // rebuilt here; they cost nothing until RemoveRange runs the filter below.
            var taxPeriodIds = db.TaxPeriod.Where(tp => tp.TaxYear.CompanyID == companyId).Select(tp => tp.TaxPeriodID);
            var trYearIds = db.TRYear.Where(ty => ty.CompanyID == companyId).Select(ty => ty.TRYearID);
            var provHeaderIds = db.ProvHeader.Where(ph => ph.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId).Select(ph => ph.ProvHeaderID);
            // Only the target set differs from the mapping delete; the type and ID test is the
            // same four-way condition.
            RemoveRange(db, db.WorksheetAttachment.Where(x => (x.CalculationType == "TP" && taxPeriodIds.Contains(x.CalculationID))
                || (x.CalculationType == "TR" && trYearIds.Contains(x.CalculationID))
                || (x.CalculationType == "PH" && provHeaderIds.Contains(x.CalculationID))
                || (x.CalculationType == "Company" && x.CalculationID == companyId)), db.WorksheetAttachment);
        }

        /// <summary>
        /// Marks the company's spreadsheet metadata rows for deletion without saving, found by calculation type and ID as in DeleteWorksheetMappingsByCompany.
        /// </summary>
        public static void DeleteExcelMetasByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Built the same way again; each ID query becomes a subquery of the single ExcelMeta
            // query.
            var taxPeriodIds = db.TaxPeriod.Where(tp => tp.TaxYear.CompanyID == companyId).Select(tp => tp.TaxPeriodID);
            var trYearIds = db.TRYear.Where(ty => ty.CompanyID == companyId).Select(ty => ty.TRYearID);
            var provHeaderIds = db.ProvHeader.Where(ph => ph.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId).Select(ph => ph.ProvHeaderID);
            // ExcelMeta rows are matched on CalculationType and CalculationID exactly like
            // worksheet mappings and attachments.
            RemoveRange(db, db.ExcelMeta.Where(x => (x.CalculationType == "TP" && taxPeriodIds.Contains(x.CalculationID))
                || (x.CalculationType == "TR" && trYearIds.Contains(x.CalculationID))
                || (x.CalculationType == "PH" && provHeaderIds.Contains(x.CalculationID))
                || (x.CalculationType == "Company" && x.CalculationID == companyId)), db.ExcelMeta);
        }

        /// <summary>
        /// Marks the CBCs of the company's tax periods for deletion without saving.
        /// </summary>
        public static void DeleteCBCsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // The company is reached through TaxPeriod then TaxYear; Entity Framework turns that
            // navigation path into joins inside the one query RemoveRange runs.
            RemoveRange(db, db.CBC.Where(x => x.TaxPeriod.TaxYear.CompanyID == companyId), db.CBC);
        }

        /// <summary>
        /// Marks the items of the review comments DeleteCalcReviewCommentsByCompany removes for deletion without saving; run it first.
        /// </summary>
        public static void DeleteCalcReviewCommentItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Review comments carry a TaxPeriodId but no company, so the company comes from
            // CalcHeader rows on the same TaxPeriodId.
            RemoveRange(db, from crci in db.CalcReviewCommentItem
                            join crc in db.CalcReviewComment on crci.CalcReviewCommentId equals crc.Id
                            join tch in db.CalcHeader on crc.TaxPeriodId equals tch.TaxPeriodId
                            where tch.CompanyId == companyId
                            select crci, db.CalcReviewCommentItem);
        }

        /// <summary>
        /// Marks the history rows of the company's DTC items for deletion without saving.
        /// </summary>
        public static void DeleteDTCHistoryByCompany(this IRenveFenDbContext db, int companyId)
        {
            // DTC history reaches the company through DTCItem then CalcHeader, whose property is
            // CompanyId rather than the CompanyID used on the tax entities.
            RemoveRange(db, db.DTCHistory.Where(x => x.DTCItem.CalcHeader.CompanyId == companyId), db.DTCHistory);
        }

        /// <summary>
        /// Marks the provisional CTC items under the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvCTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Like the other provisional deletes, this walks ProvHeader, ProvTaxPeriod and
            // ProvTaxYear to reach the company.
            RemoveRange(db, db.ProvCTCItem.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvCTCItem);
        }

        /// <summary>
        /// Marks the provisional CTC line modes under the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvCTCLineModesByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvCTCLineMode.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvCTCLineMode);
        }

        /// <summary>
        /// Marks the column values of the company's provisional header columns for deletion without saving.
        /// </summary>
        public static void DeleteProvHeaderColValuesByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Column values reach the company one level deeper than the other provisional rows,
            // through ProvHeaderCol and then its ProvHeader.
            RemoveRange(db, db.ProvHeaderColValue.Where(x => x.ProvHeaderCol.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvHeaderColValue);
        }

        /// <summary>
        /// Marks the columns of the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvHeaderColsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvHeaderCol.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvHeaderCol);
        }

        /// <summary>
        /// Marks the values of the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvHeaderValuesByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvHeaderValue.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvHeaderValue);
        }

        /// <summary>
        /// Marks the provisional headers of the company's provisional tax periods for deletion without saving; run it after the header's values, columns and items.
        /// </summary>
        public static void DeleteProvHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Only the headers are marked; the provisional tax periods and years above them stay
            // in place.
            RemoveRange(db, db.ProvHeader.Where(x => x.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvHeader);
        }

        /// <summary>
        /// Marks the provisional RTC global values under the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvRTCGlobalValuesByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvRTCGlobalValue.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvRTCGlobalValue);
        }

        /// <summary>
        /// Marks the provisional RTC items under the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvRTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvRTCItem.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvRTCItem);
        }

        /// <summary>
        /// Marks the provisional RTC line modes under the company's provisional headers for deletion without saving.
        /// </summary>
        public static void DeleteProvRTCLineModesByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.ProvRTCLineMode.Where(x => x.ProvHeader.ProvTaxPeriod.ProvTaxYear.CompanyID == companyId), db.ProvRTCLineMode);
        }

        /// <summary>
        /// Marks the RTC items of the company's calculations for deletion without saving.
        /// </summary>
        public static void DeleteRTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // RTC items reach the company through RTCHeader then CalcHeader; the RTC headers
            // themselves are not marked here.
            RemoveRange(db, db.RTCItem.Where(x => x.RTCHeader.CalcHeader.CompanyId == companyId), db.RTCItem);
        }

        /// <summary>
        /// Marks the history rows of the company's TRDTC items for deletion without saving.
        /// </summary>
        public static void DeleteTRDTCHistoryByCompany(this IRenveFenDbContext db, int companyId)
        {
            // History rows reach the company through their TRDTCItem and its TRYear; the TRDTC
            // items themselves stay.
            RemoveRange(db, db.TRDTCHistory.Where(x => x.TRDTCItem.TRYear.CompanyID == companyId), db.TRDTCHistory);
        }

        /// <summary>
        /// Marks the TRDTC mappings of the company's tax return years for deletion without saving.
        /// </summary>
        public static void DeleteTRDTCMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TRDTCMapping.Where(x => x.TRYear.CompanyID == companyId), db.TRDTCMapping);
        }

        /// <summary>
        /// Marks the TRRTC items of the company's tax return years for deletion without saving.
        /// </summary>
        public static void DeleteTRRTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // TRRTC items reach the company through TRRTCHeader and its TRYear; the headers stay.
            RemoveRange(db, db.TRRTCItem.Where(x => x.TRRTCHeader.TRYear.CompanyID == companyId), db.TRRTCItem);
        }

        /// <summary>
        /// Marks the items of the company's tax return review comments for deletion without saving.
        /// </summary>
        public static void DeleteTRReviewCommentItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TRReviewCommentItem.Where(x => x.TRReviewComment.TRYear.CompanyID == companyId), db.TRReviewCommentItem);
        }

        /// <summary>
        /// Marks the items of the company's tax journal headers for deletion without saving.
        /// </summary>
        public static void DeleteTaxJournalItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Journal items reach the company through TaxJournalHeader then CalcHeader.CompanyId;
            // the journal headers stay.
            RemoveRange(db, db.TaxJournalItem.Where(x => x.TaxJournalHeader.CalcHeader.CompanyId == companyId), db.TaxJournalItem);
        }

        /// <summary>
        /// Marks the exchange rates of the company's tax periods for deletion without saving.
        /// </summary>
        public static void DeleteTaxPeriodERsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Exchange rates reach the company through TaxPeriod then TaxYear, the same path as
            // the CBC delete.
            RemoveRange(db, db.TaxPeriodER.Where(x => x.TaxPeriod.TaxYear.CompanyID == companyId), db.TaxPeriodER);
        }

        /// <summary>
        /// Detaches every entry the change tracker holds as Deleted, so a failed delete is not
        /// tried again by the next SaveChanges.
        /// </summary>
        public static void RemoveDeletedObjectStates(this IRenveFenDbContext db)
        {
            // ToList copies the Deleted entries first, because changing an entry's state while
            // enumerating ChangeTracker.Entries would alter the collection being walked. Detaching
            // only ends the context's tracking: no database row is touched, and entries in other
            // states are left as they are.
            foreach (var entry in db.ChangeTracker.Entries().Where(e => e.State == EntityState.Deleted).ToList())
            {
                entry.State = EntityState.Detached;
            }
        }

        /// <summary>
        /// Gives each listed item its 1-based list position as Sequence and saves at once. Each
        /// item is reloaded by ID through DatabaseSelector.TrackCalculationItem and Sequence is set
        /// on that tracked entity, so only IDs and order are read from the list. For example, IDs
        /// 42, 17, 9 get sequences 1, 2, 3, and an ID listed twice keeps its last position. An
        /// empty list still calls SaveChanges with nothing to write.
        /// </summary>
        public static void SequenceCalculationItems(this IRenveFenDbContext db, List<CalculationItem> calculationItems)
        {
            const string method = "SequenceCalculationItems(IRenveFenDbContext, List`1)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "calculationItems" };
            var paramValues = new object[] { db, calculationItems };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                for (int i = 0; i < calculationItems.Count; i++)
                {
                    var calculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItems[i].CalculationItemID);
                    calculationItem.Sequence = i + 1;
                }
                // One SaveChanges after the loop writes every sequence update together, along with
                // any change already pending in the same context, such as deletes staged earlier.
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Renumbers the items of one calculation group 1, 2, 3 and so on, in the order
        /// DatabaseSelector.TrackCalculationItemsByGroupForTemplate returns them, then saves.
        /// Whatever gaps or repeats the stored sequences had, the result runs without gaps from 1;
        /// a group with no items changes nothing.
        /// </summary>
        public static void SequenceCalculationItemsInGroupForTemplate(this IRenveFenDbContext db, int calculationGroupId)
        {
            const string method = "SequenceCalculationItemsInGroupForTemplate(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "calculationGroupId" };
            var paramValues = new object[] { db, calculationGroupId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // ToList loads the tracked items once so the loop can index them; the Sequence
                // values set on them are what SaveChanges writes.
                var calculationItems = DatabaseSelector.TrackCalculationItemsByGroupForTemplate(db, calculationGroupId).ToList();
                for (int i = 0; i < calculationItems.Count; i++)
                {
                    var calculationItem = calculationItems[i];
                    calculationItem.Sequence = i + 1;
                }
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks the company's calculation templates for deletion through RemoveRange, without
        /// saving. The groups that join to these templates are staged by
        /// DeleteCalculationGroupsByCompany. With tracing on, this call and the inner RemoveRange
        /// each trace their own entry and leave, at levels "1" and "2".
        /// </summary>
        public static void DeleteCalculationTemplatesByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string method = "DeleteCalculationTemplatesByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                var query = db.CalculationTemplate.Where(ct => ct.CompanyID == companyId);
                // The extension call form resolves to the private RemoveRange above, which loads
                // the templates and marks them.
                db.RemoveRange(query, db.CalculationTemplate);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks the company's currency rows for deletion through RemoveRange, without saving; they
        /// are matched on their own CompanyID, with no join.
        /// </summary>
        public static void DeleteCompanyCurrencyByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string method = "DeleteCompanyCurrencyByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                var query = db.CompanyCurrency.Where(cc => cc.CompanyID == companyId);
                db.RemoveRange(query, db.CompanyCurrency);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks the company's group rows for deletion through RemoveRange, without saving, matched
        /// directly on CompanyID.
        /// </summary>
        public static void DeleteCompanyGroupsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string method = "DeleteCompanyGroupsByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                var query = db.CompanyGroup.Where(cg => cg.CompanyID == companyId);
                db.RemoveRange(query, db.CompanyGroup);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

        /// <summary>
        /// Marks the company's income category rows for deletion through RemoveRange, without
        /// saving, matched directly on CompanyID; like the other direct deletes, its trace wraps
        /// the inner RemoveRange trace.
        /// </summary>
        public static void DeleteCompanyIncomeCategoriesByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string method = "DeleteCompanyIncomeCategoriesByCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                var query = db.CompanyIncomeCategory.Where(c => c.CompanyID == companyId);
                db.RemoveRange(query, db.CompanyIncomeCategory);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(method, traceConfig, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(method, traceConfig, (string[])null, (object[])null))
            {
                ModifyHelperTracer.TraceLeave(method, traceConfig, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }
    }
}
