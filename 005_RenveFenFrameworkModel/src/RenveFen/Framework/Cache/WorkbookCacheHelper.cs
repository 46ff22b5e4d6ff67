/*
 * Extension methods on IRenveFenDbContext that read, store and delete spreadsheet workbook rows
 * while keeping db.WorkbookCache in step with the Workbook table. Reads of a rendered workbook go
 * through the cache's GetOrAddWorkbook. Saves serialize the rendered DevExpress document back into
 * the entity's OriginalFile. Deletes take each workbook out of the cache before removing the
 * entity and committing. Every method brackets its work with TraceEnter/TraceLeave, logs any
 * exception under "$exception" and rethrows it; the synchronous methods first ask ShouldTrace and
 * take their start timestamp only when tracing is on.
 */
using DevExpress.Spreadsheet;
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Framework.Cache
{
    public static class WorkbookCacheHelper
    {
        /// <summary>
        /// One logger shared by all methods in the class; each call passes its own method signature
        /// string so trace entries can be told apart.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(WorkbookCacheHelper));

        /// <summary>
        /// The cache alone supplies the result: GetOrAddWorkbook is keyed only by calculationType
        /// and calculationId. userId, default 0, only appears in the traced parameters.
        /// </summary>
        public static async Task<RenderedWorkbookContainer> GetRenderedWorkbookByCalculationTypeAndIdAsync(this IRenveFenDbContext db, string calculationType, int calculationId, int userId = 0)
        {
            const string method = "GetRenderedWorkbookByCalculationTypeAndIdAsync(IRenveFenDbContext, String, Int32, Int32)";
            var paramNames = new[] { "db", "calculationType", "calculationId", "userId" };
            var paramValues = new object[] { db, calculationType, calculationId, userId };
            long startTicks = Stopwatch.GetTimestamp();
            // Every trace call in this file tags itself with the same traceLevel "1" attribute.
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            RenderedWorkbookContainer result;
            try
            {
                result = await db.WorkbookCache.GetOrAddWorkbook(calculationType, calculationId);
            }
            catch (Exception exception)
            {
                // The failure path records the exception as the leave value, and the bare throw
                // keeps its original stack trace.
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            // The result is logged under a null name, the same convention the other
            // value-returning methods use for return values.
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes the in-memory rendered document back into its database row; the container's
        /// WorkbookId picks the row.
        /// </summary>
        public static async Task SaveUpdatedRenderedWorkbookAsync(this IRenveFenDbContext db, RenderedWorkbookContainer workbookContainer, int userId)
        {
            const string method = "SaveUpdatedRenderedWorkbookAsync(IRenveFenDbContext, RenderedWorkbookContainer, Int32)";
            var paramNames = new[] { "db", "workbookContainer", "userId" };
            var paramValues = new object[] { db, workbookContainer, userId };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            try
            {
                // Single runs synchronously here and throws InvalidOperationException when no row,
                // or more than one row, has this WorkbookID.
                var workbook = db.Workbook.Single(x => x.WorkbookID == workbookContainer.WorkbookId);
                // The document is saved as OpenXml bytes, replacing the stored OriginalFile
                // completely; the cache entry is left as is.
                workbook.OriginalFile = await workbookContainer.RenderedWorkbook.SaveDocumentAsync(DevExpress.Spreadsheet.DocumentFormat.OpenXml);
                workbook.ModifiedByUserID = userId;
                // DateTime.Now is local server time, not UTC.
                workbook.DateModified = DateTime.Now;
                // One commit persists the file, the modifying user and the date together; if it
                // fails, none of them are written.
                await db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// SingleOrDefaultAsync returns null when no row matches the pair, so a missing workbook
        /// makes this a no-op; two matching rows raise InvalidOperationException.
        /// </summary>
        public static async Task DeleteWorkbookAsync(this IRenveFenDbContext db, string calculationType, int calculationId)
        {
            const string method = "DeleteWorkbookAsync(IRenveFenDbContext, String, Int32)";
            var paramNames = new[] { "db", "calculationType", "calculationId" };
            var paramValues = new object[] { db, calculationType, calculationId };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            try
            {
                var workbook = await db.Workbook.SingleOrDefaultAsync(x => x.CalculationID == calculationId && x.CalculationType == calculationType);
                if (workbook != null)
                {
                    // The cache entry is dropped before the commit, so it stays removed even if
                    // SaveChangesAsync then throws.
                    db.WorkbookCache.RemoveWorkbookFromCache(workbook);
                    db.Workbook.Remove(workbook);
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// A null container makes this a no-op. Otherwise the row is found by the container's
        /// WorkbookId, and SingleAsync throws if that row is gone.
        /// </summary>
        public static async Task DeleteWorkbookAsync(this IRenveFenDbContext db, RenderedWorkbookContainer workbookContainer)
        {
            const string method = "DeleteWorkbookAsync(IRenveFenDbContext, RenderedWorkbookContainer)";
            var paramNames = new[] { "db", "workbookContainer" };
            var paramValues = new object[] { db, workbookContainer };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            try
            {
                if (workbookContainer != null)
                {
                    // The tracked entity, not the container, is what both the cache removal and
                    // the context removal receive.
                    var workbook = await db.Workbook.SingleAsync(x => x.WorkbookID == workbookContainer.WorkbookId);
                    db.WorkbookCache.RemoveWorkbookFromCache(workbook);
                    db.Workbook.Remove(workbook);
                    await db.SaveChangesAsync();
                    // clear the reference
                    workbookContainer = null;
                }
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Unlike the calculation-based overload, a missing id throws from SingleAsync instead of
        /// being ignored.
        /// </summary>
        public static async Task DeleteWorkbookAsync(this IRenveFenDbContext db, int workbookId)
        {
            const string method = "DeleteWorkbookAsync(IRenveFenDbContext, Int32)";
            var paramNames = new[] { "db", "workbookId" };
            var paramValues = new object[] { db, workbookId };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            try
            {
                // This loads the full entity just so it can be passed to the cache and marked
                // deleted.
                var workbook = await db.Workbook.SingleAsync(x => x.WorkbookID == workbookId);
                db.WorkbookCache.RemoveWorkbookFromCache(workbook);
                db.Workbook.Remove(workbook);
                await db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Deletes a batch of workbooks without loading them. It accepts the tuple list that
        /// GetWorkbookIdsByCompanyId returns.
        /// </summary>
        public static void DeleteWorkbooksByIds(this IRenveFenDbContext db, System.Collections.Generic.List<(int WorkbookID, int CalculationID, string CalculationType)> workbookIds)
        {
            const string method = "DeleteWorkbooksByIds(IRenveFenDbContext, List`1)";
            var paramNames = new[] { "db", "workbookIds" };
            var paramValues = new object[] { db, workbookIds };
            // startTicks stays 0 unless TraceEnter ran, and it is taken after TraceEnter so the
            // timing excludes the enter call itself.
            long startTicks = 0;
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues))
            {
                log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // Each tuple becomes a stub entity carrying only the key and calculation fields,
                // and those stubs are what the cache removal receives. ToList builds all stubs
                // before any is attached.
                foreach (var workbook in workbookIds.Select(x => new Workbook { WorkbookID = x.WorkbookID, CalculationType = x.CalculationType, CalculationID = x.CalculationID }).ToList())
                {
                    // Attach lets EF mark a stub as deleted without a query. A duplicate
                    // WorkbookID in the list makes the second Attach throw, because the context
                    // already tracks that key.
                    db.Workbook.Attach(workbook);
                    db.Workbook.Remove(workbook);
                    // remove from cache
                    db.WorkbookCache.RemoveWorkbookFromCache(workbook);
                }
                // One SaveChanges issues every delete together. A stub whose row does not exist
                // yields zero affected rows, which EF reports as a DbUpdateConcurrencyException,
                // and none of the deletes commit.
                db.SaveChanges();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The workbooks are passed straight to RemoveRange, so they should be entities the context
        /// tracks or can track, normally rows loaded through this same db.
        /// </summary>
        public static void DeleteWorkbooks(this IRenveFenDbContext db, System.Collections.Generic.List<Workbook> workbooks)
        {
            const string method = "DeleteWorkbooks(IRenveFenDbContext, List`1)";
            var paramNames = new[] { "db", "workbooks" };
            var paramValues = new object[] { db, workbooks };
            long startTicks = 0;
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues))
            {
                log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            try
            {
                // All cache entries are removed first. If RemoveRange or SaveChanges throws
                // afterwards, those entries are still gone.
                foreach (var workbook in workbooks)
                {
                    // remove from cache
                    db.WorkbookCache.RemoveWorkbookFromCache(workbook);
                }
                db.Workbook.RemoveRange(workbooks);
                // A single SaveChanges commits the whole range, so an empty list commits nothing
                // and leaves the cache untouched.
                db.SaveChanges();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns every workbook key for one company, or an empty list if there are none. The
        /// tuple shape matches the input of DeleteWorkbooksByIds.
        /// </summary>
        public static System.Collections.Generic.List<(int WorkbookID, int CalculationID, string CalculationType)> GetWorkbookIdsByCompanyId(this IRenveFenDbContext db, int companyId)
        {
            const string method = "GetWorkbookIdsByCompanyId(IRenveFenDbContext, Int32)";
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues))
            {
                log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            System.Collections.Generic.List<(int WorkbookID, int CalculationID, string CalculationType)> result;
            try
            {
                // The anonymous projection runs in SQL, so only the three columns are fetched.
                // AsEnumerable then switches to in-memory LINQ, because an expression tree cannot
                // contain a tuple literal.
                result = db.Workbook.Where(x => x.CompanyID == companyId).Select(x => new { x.WorkbookID, x.CalculationID, x.CalculationType }).AsEnumerable().Select(x => (x.WorkbookID, x.CalculationID, x.CalculationType)).ToList();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            // Unlike the async methods, leave tracing here is gated by ShouldTrace for the result
            // values.
            if (log.ShouldTrace(method, new[] { Tuple.Create("traceLevel", "1") }, resultNames, resultValues))
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// SingleAsync throws InvalidOperationException when no workbook has this id; otherwise
        /// only its CalculationID is returned.
        /// </summary>
        public static async Task<int> GetWorkbookCalculationIdByWorkbookIdAsync(this IRenveFenDbContext db, int workbookId)
        {
            const string method = "GetWorkbookCalculationIdByWorkbookIdAsync(IRenveFenDbContext, Int32)";
            var paramNames = new[] { "db", "workbookId" };
            var paramValues = new object[] { db, workbookId };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            int result;
            try
            {
                // The whole entity is materialized, and just one property is read from it.
                result = (await db.Workbook.SingleAsync(x => x.WorkbookID == workbookId)).CalculationID;
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Inserts a new Workbook row and commits it at once. The cache is not updated here, unlike
        /// the delete paths.
        /// </summary>
        public static async Task SaveWorkbookToDatabaseAsync(this IRenveFenDbContext db, Workbook workbook)
        {
            const string method = "SaveWorkbookToDatabaseAsync(IRenveFenDbContext, Workbook)";
            var paramNames = new[] { "db", "workbook" };
            var paramValues = new object[] { db, workbook };
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter(method, new[] { Tuple.Create("traceLevel", "1") }, paramNames, paramValues);
            try
            {
                db.Workbook.Add(workbook);
                // Database-generated values such as the key are available on the passed workbook
                // once this commit finishes.
                await db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            log.TraceLeave(method, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
