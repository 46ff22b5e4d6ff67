/*
 * Deletes worksheet attachments and mapping cells for a calculation, changing both the database
 * records and the cached rendered workbook. The two lock-taking methods call
 * AccessLogic.GetLockOrFail before doing anything, and their finally blocks release a once-off
 * screen lock whether the work succeeds or not. DeleteAttachment_New works only on the link and
 * attachment tables and takes no lock. Every public method is bracketed by logTraceEnter and
 * logTraceLeave, which share GetTraceConfiguration to decide the trace level.
 */
namespace RenveFen.Logic
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using DevExpress.Spreadsheet;
    using RenveFen.Data;
    using RenveFen.Framework.Cache;
    using RenveFen.Framework.Model;
    using RenveFen.Utilities;
    using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
    using WorkbookAttachments = RenveFen.Framework.Model.Entities.WorkbookAttachments;
    using WorkbookAttachmentsLink = RenveFen.Framework.Model.Entities.WorkbookAttachmentsLink;

    /// <summary>
    /// Workbook Logic
    /// </summary>
    public static partial class WorkbookLogic
    {
        [Obsolete]
        public static async Task DeleteAttachment(IRenveFenDbContext db, long worksheetAttachmentID, LockInfo lockInfo)
        {
            logTraceEnter(new { traceLevel = "1" }, new[] { nameof(db), nameof(worksheetAttachmentID), nameof(lockInfo) });
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                WorksheetAttachment worksheetAttachment = DatabaseSelector.TrackWorksheetAttachment(db, worksheetAttachmentID);

                // The query leaves out the attachment being deleted, so Any() below is false only
                // when no other attachment belongs to the same calculation.
                IOrderedEnumerable<WorksheetAttachment> attachmentsForThisTransfer = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, worksheetAttachment.CalculationType, worksheetAttachment.CalculationID).Where(w => w.WorksheetAttachmentID != worksheetAttachmentID).OrderBy(w => w.Sequence);
                db.WorksheetAttachment.Remove(worksheetAttachment);
                // The workbook cell and its defined name are cleared only when the last attachment
                // of the calculation goes.
                if (!attachmentsForThisTransfer.Any())
                {
                    RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, worksheetAttachment.CalculationType, worksheetAttachment.CalculationID, lockInfo.UserID);
                    // The attachment's defined name refers to the cell that marks it.
                    DefinedName everythingUsingAttachment = renderedWorkbook.RenderedWorkbook.DefinedNames.First(x => x.Name.Equals(worksheetAttachment.DefinedName));
                    // RefersTo begins with "=", which is stripped before the address is passed to
                    // GetCell, so "=Sheet1!$B$4" becomes "Sheet1!$B$4". First throws
                    // InvalidOperationException if no defined name matches.
                    WorkbookHelper.ClearAttachmentCell(renderedWorkbook.RenderedWorkbook.GetCell(everythingUsingAttachment.RefersTo.Replace("=", string.Empty)));
                    renderedWorkbook.RenderedWorkbook.DefinedNames.Remove(everythingUsingAttachment);
                    await UpdateWorkbook(db, worksheetAttachment.CalculationType, worksheetAttachment.CalculationID, renderedWorkbook, false, lockInfo);
                }

            }
            finally
            {
                // The lock is released before the final save.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                // SaveChangesAsync is in the finally block, so the pending removal of the
                // attachment row is saved even when a later step throws.
                await db.SaveChangesAsync();
            }
            logTraceLeave(stopwatch);
        }

        /// <summary>
        /// Performs no lock check; the removals are saved before it returns.
        /// </summary>
        public static async Task DeleteAttachment_New(IRenveFenDbContext db, string worksheetAttachmentId, int workbookId)
        {
            logTraceEnter(new { traceLevel = "1" }, new[] { nameof(db), nameof(worksheetAttachmentId), nameof(workbookId) });
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // A link is matched on both attachment and workbook, so only this workbook's link is
            // removed and links from other workbooks remain.
            WorkbookAttachmentsLink link = await db.WorkbookAttachmentsLink.FirstOrDefaultAsync(x => x.AttachmentID == worksheetAttachmentId && x.WorkbookID == workbookId);
            if (link != null)
            {
                // Saving here commits the removal before the count below runs against the
                // database.
                db.WorkbookAttachmentsLink.Remove(link);
                await db.SaveChangesAsync();
            }

            // Runs against the database after the removal is saved, so the attachment goes with
            // its last link.
            if (db.WorkbookAttachmentsLink.Count(x => x.AttachmentID == worksheetAttachmentId) == 0)
            {
                WorkbookAttachments att = db.WorkbookAttachments.FirstOrDefault(x => x.ID == worksheetAttachmentId);
                if (att != null)
                {
                    db.WorkbookAttachments.Remove(att);
                }

            }
            // This save commits only the attachment removal, because the link removal was saved
            // above.
            await db.SaveChangesAsync();
            logTraceLeave(stopwatch);
        }

        /// <summary>
        /// Deletes the mappable cell.
        /// </summary>
        /// <param name="db">RenveFenDb</param>
        /// <param name="calculationType">Type of the transfer.</param>
        /// <param name="calculationID">The transfer identifier.</param>
        /// <param name="sheetLocation">The cell name.</param>
        /// <param name="lockInfo">The lock info.</param>
        /// <returns>The error message, or an empty string if successful.</returns>
        /// <exception cref="AppLockException">Current lock could not be verified.</exception>
        public static async Task<string> DeleteMappableCell(IRenveFenDbContext db, string calculationType, int calculationID, string sheetLocation, LockInfo lockInfo)
        {
            logTraceEnter(new { traceLevel = "1" }, new[] { nameof(db), nameof(calculationType), nameof(calculationID), nameof(sheetLocation), nameof(lockInfo) });
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            string error = null;
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);
                Worksheet mappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbook.RenderedWorkbook);
                // A null row means the location has no mapping. The method then returns an empty
                // string, the same value it returns on success.
                CellRange mappingRow = WorkbookUtils.FindMappingRow(mappingWorksheet, sheetLocation);
                if (mappingRow == null)
                {
                    error = string.Empty;
                    return error;
                }
                int mappingRowIndex = mappingRow.TopRowIndex;
                // A mapping whose CreatedByUserID is not 0 is left unchanged, and the message is
                // returned instead.
                bool isSystemCell = (DatabaseSelector.SelectWorksheetMappingByCalculationTypeIDAndRow(db, calculationType, calculationID, mappingRowIndex)).CreatedByUserID != 0;
                if (isSystemCell)
                {
                    error = "The mapping cannot be disabled as it is referenced in RenveFen.";
                    return error;
                }
                // The hidden sheet must be unprotected before its cells can be written, and it is
                // protected again with default permissions afterwards.
                WorkbookUtils.UnprotectSheet(mappingWorksheet);
                // Writing "EMPTY" to the first two cells of the row clears the mapping, and the
                // row itself is kept.
                mappingRow[0, 0].Value = "EMPTY";
                mappingRow[0, 1].Value = "EMPTY";
                WorkbookUtils.ProtectSheet(mappingWorksheet, WorksheetProtectionPermissions.Default);
                // The updated workbook is saved to the cache and the database before
                // RemoveReferences runs for the same calculation.
                await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, renderedWorkbook, lockInfo.UserID);
                await db.SaveChangesAsync();
                await WorkbookLogic.RemoveReferences(db, calculationType, calculationID, lockInfo.UserID);
                error = string.Empty;
            }
            finally
            {
                // Because this runs in finally, the lock is also released on the early returns
                // above.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            logTraceLeave(error, stopwatch);
            return error;
        }

        /// <summary>
        /// Traces entry to the calling member at the trace level given as traceLevel in
        /// traceParams (for example new { traceLevel = "1" }), listing its parameter names.
        /// </summary>
        private static void logTraceEnter(object traceParams, string[] paramNames, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
        {
            // GetTraceConfiguration reads the level from traceParams, or uses "1" when it has
            // none.
            Tuple<string, string>[] configuration = GetTraceConfiguration(traceParams);
            // The values array has one slot per parameter name, so names and values line up by
            // index.
            object[] paramValues = new object[paramNames.Length];
            // memberName is filled in by CallerMemberName, so a call from DeleteMappableCell
            // traces under "DeleteMappableCell".
            if (WorkbookLogicTracer.ShouldTrace(memberName, configuration, paramNames, paramValues))
                WorkbookLogicTracer.TraceEnter(memberName, configuration, paramNames, paramValues);
        }

        /// <summary>
        /// Traces leaving the calling member, timed by the stopwatch started on entry.
        /// </summary>
        private static void logTraceLeave(System.Diagnostics.Stopwatch stopwatch, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
        {
            // The caller's memberName is passed on explicitly, because otherwise CallerMemberName
            // in the other overload would record "logTraceLeave".
            logTraceLeave(null, stopwatch, memberName);
        }

        /// <summary>
        /// Traces leaving the calling member with its result, timed by the stopwatch started on entry.
        /// </summary>
        private static void logTraceLeave(object result, System.Diagnostics.Stopwatch stopwatch, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
        {
            // No trace parameters are given here, so the level is always "1".
            Tuple<string, string>[] configuration = GetTraceConfiguration(null);
            // A single unnamed entry carries the result, which is null for methods that return
            // nothing.
            string[] names = { null };
            object[] values = { result };
            // The start time is found by working back from the end: Stopwatch ticks share units
            // with GetTimestamp, so if endTicks is 5000 and ElapsedTicks is 1200, the start passed
            // to TraceLeave is 3800.
            long endTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            if (WorkbookLogicTracer.ShouldTrace(memberName, configuration, names, values))
                WorkbookLogicTracer.TraceLeave(memberName, configuration, endTicks - stopwatch.ElapsedTicks, endTicks, names, values);
        }

        /// <summary>
        /// Reads the traceLevel property of an anonymous trace-parameter object; level "1" when none is given.
        /// </summary>
        private static Tuple<string, string>[] GetTraceConfiguration(object traceParams)
        {
            // Reflection looks up a "traceLevel" property. A null object, a missing property or a
            // null value all give null.
            object level = traceParams?.GetType().GetProperty("traceLevel")?.GetValue(traceParams);
            // A non-string level is turned into a string, so new { traceLevel = 2 } gives
            // ("traceLevel", "2"), and a null level gives "1".
            return new[] { Tuple.Create("traceLevel", Convert.ToString(level ?? "1")) };
        }
    }
}
