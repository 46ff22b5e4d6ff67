using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using DevExpress.Spreadsheet;

using Newtonsoft.Json;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Extensions;

using Z.EntityFramework.Plus;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Adds each cell's stored comments as replies under one threaded comment on that cell.
        /// Cells on protected sheets are skipped and reported back instead of failing the export.
        /// </summary>
        private static ReadOnlyCollection<ExportProtectionIssue> AddCommentsToWorkbookAsThreadedComments(
            IReadOnlyDictionary<Cell, ReadOnlyCollection<CommentStoreItems>> comments,
            Dictionary<int, string> usersList)
        {
            var paramNames = new[] { "comments", "usersList" };
            var paramValues = new object[] { comments, usersList };
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long tracerTimestamp = 0;
            if (WorkbookLogicTracer.ShouldTrace("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, paramNames, paramValues);
                tracerTimestamp = Stopwatch.GetTimestamp();
            }
            ReadOnlyCollection<ExportProtectionIssue> result;
            try
            {
                var exceptions = new List<ExportProtectionIssue>();
                foreach (var kvp in comments)
                {
                    Cell location = kvp.Key;
                    // A protected sheet cannot take new comments, so the cell is reported with its
                    // comment count and the loop moves on.
                    if (location.Worksheet.IsProtected)
                    {
                        exceptions.Add(new ExportProtectionIssue(ExportProtectionIssue.Type.Comment, location, $"Unable to add {kvp.Value.Count} comment(s) to cell {location.AbsoluteAddressWithSheet()}."));
                        continue;
                    }
                    // An existing thread on the cell is reused so the replies stay under one
                    // heading. A header comment is created only when none exists.
                    var existingComment = location.Worksheet.ThreadedComments.FirstOrDefault(x => x.Reference == location)
                        ?? location.Worksheet.ThreadedComments.Add(location, "RenveFen", "Comments on item:");
                    foreach (var comment in kvp.Value)
                    {
                        // Every CreatedByUserID must be present in usersList, or the dictionary
                        // indexer throws and the whole export stops.
                        existingComment.Reply(usersList[comment.CreatedByUserID], comment.Comment);
                    }
                }
                result = exceptions.AsReadOnly();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("AddCommentsToWorkbookAsThreadedComments(IReadOnlyDictionary`2, Dictionary`2)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.AddAttachmentAndStyles.cs
        /// <summary>
        /// Creates one workbook style for each stored spreadsheet style. Each is named Style.id so
        /// that stored styles with the same name do not collide.
        /// </summary>
        private static async Task AddRenveFenStylesToWorkbook(IRenveFenDbContext db, IWorkbook workbook)
        {
            var paramNames = new[] { "db", "workbook" };
            var paramValues = new object[] { db, workbook };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (WorkbookLogicTracer.ShouldTrace("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, paramNames, paramValues);
            }
            try
            {
                var createStyles = await db.SpreadsheetStyles.AsQueryable()
                    .ExecuteAsync();

                foreach (var entity in createStyles)
                {
                    var sheetStyle = entity.ToDevExpressModel();
                    var dae = entity.InnerWorkbookSpreadsheetStylesToDevExpressStyles(sheetStyle);
                    // Styles.Add fails if the name already exists in the workbook, so this should
                    // run once for each workbook.
                    var excelStyle = workbook.Styles.Add(entity.Style + "." + entity.spreadsheetStylesID.ToSafeString());
                    excelStyle.Alignment.Assign(dae);
                    excelStyle.Borders.Assign(dae);
                    excelStyle.Fill.Assign(dae);
                    excelStyle.Font.Assign(dae);
                    // The merge flag is set separately, because the Assign calls above cover only
                    // alignment, borders, fill and font.
                    if (dae.MergeCells)
                    {
                        excelStyle.Alignment.MergeCells = DxDefaultBoolean.True;
                    }
                    // Only a non-empty Item array is written back to the entity, as JSON. Nothing
                    // here saves that change to the database.
                    if (sheetStyle.Item.Length > 0)
                    {
                        entity.Item = Newtonsoft.Json.JsonConvert.SerializeObject(sheetStyle.Item, RenveFen.Utilities.JsonUtility.DefaultJsonConfig());
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("AddRenveFenStylesToWorkbook(IRenveFenDbContext, IWorkbook)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

        /// <summary>
        /// Get string for tooltip.
        /// </summary>
        private static string GetToolTipText(this CommentStoreItems item, Dictionary<int, string> usersList)
        {
            var paramNames = new[] { "item", "usersList" };
            var paramValues = new object[] { item, usersList };
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long tracerTimestamp = 0;
            if (WorkbookLogicTracer.ShouldTrace("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, paramNames, paramValues);
                tracerTimestamp = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                string toolTipText = string.Empty;

                // The creator's id must be a key in usersList, or the indexer throws.
                toolTipText += "Created By: " + usersList[item.CreatedByUserID] + Environment.NewLine;
                toolTipText += string.Format("Created On: {0:dd/MMM/yy}{1}", item.DateCreated, Environment.NewLine);

                // A null or empty workflow log gives no status line. Status reads Validated only
                // when every checklist item is validated.
                var stuff = string.IsNullOrEmpty(item.WorkflowLog) ? null : JsonConvert.DeserializeObject<List<CommentItemDto.CheckListItemDef>>(item.WorkflowLog);
                if (stuff != null)
                {
                    // All() is true for an empty list, so the count check is what keeps an empty
                    // checklist from showing as validated.
                    var exists = stuff.Count > 0;
                    var completed = stuff.All(x => x.Validated);
                    if (exists)
                    {
                        toolTipText += (completed ? "Status: Validated" : "Status: Requires Validation") + Environment.NewLine;
                    }
                }

                toolTipText += "Details:" + Environment.NewLine;
                toolTipText +=
                    item.Comment.StripRichTextFormat();

                result = toolTipText;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("GetToolTipText(CommentStoreItems, Dictionary`2)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.RemoveMissingReportsAndNames.cs (this one is written for the MySQL attachment tables workbook_attachment_new/WorkbookAttachmentMaps_New)
        /// <summary>
        /// Removes worksheet mappings for a calculation, together with their attachment maps and
        /// links, and then clears attachment and cached data that nothing refers to.
        /// </summary>
        public static async Task RemoveReferences(
            IRenveFenDbContext db,
            string calculationType,
            int calculationId,
            int userId,
            List<WorksheetMapping> mappingsToRemove = null)
        {
            var paramNames = new[] { "db", "calculationType", "calculationId", "userId", "mappingsToRemove" };
            var paramValues = new object[] { db, calculationType, calculationId, userId, mappingsToRemove };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, paramNames, paramValues);
            }
            try
            {
                // A null list means every mapping of this calculation. An empty list passed in
                // means nothing is removed.
                if (mappingsToRemove == null)
                {
                    mappingsToRemove = await (from wm in db.WorksheetMapping
                                              where wm.CalculationType == calculationType &&
                                                    wm.CalculationID == calculationId
                                              select wm).ToListAsyncSafe();
                }

                /*
                 * Remove all the Attachment Mappings.  This WILL cascade delete anything associated.
                 */
                if (mappingsToRemove.Count.ToSafeArrayLength() > 0)
                {
                    // These are the attachment ids of the mappings being removed, used to find the
                    // workbook links that point at them.
                    var wamtw_new_ids = mappingsToRemove.Select(wm => wm.WorkbookAttachment_NewId);

                    var wamtw_new_to_remove = await (from wm in db.WorkbookAttachmentMapToWorkbooks
                                                     where wamtw_new_ids.Contains((int)wm.WorkbookAttachment_NewId)
                                                     select wm).ToListAsyncSafe();

                    // The links are removed before the maps and the mappings, and everything is
                    // saved in one commit before the raw SQL below runs on the committed state.
                    db.WorkbookAttachmentMapToWorkbooks_New.RemoveRange(wamtw_new_to_remove);

                    var wam_new_ids = wamtw_new_to_remove.Select(wamtw => wamtw.WorkbookAttachment_NewId);
                    var wam_new_to_remove = await (from wam in db.WorkbookAttachmentMaps_New
                                                   where wam_new_ids.Contains(wam.Id)
                                                   select wam).ToListAsyncSafe();

                    db.WorkbookAttachmentMaps_New.RemoveRange(wam_new_to_remove);

                    db.WorksheetMapping.RemoveRange(mappingsToRemove);

                    await db.CommitChangesAsync();

                    /*
                     * Remove orphaned Attachments that are left over from the WorkbookAttachmentMapping operation.
                     */
                    await db.ExecuteAsync(
                        ("DELETE wa FROM workbook_attachment_new wa "
                        + "WHERE wa.id NOT IN (SELECT workbook_attachment_new_ID from worksheet_mapping)"));

                    // The semicolon is stripped because the text is inlined as a subquery inside
                    // the next statement.
                    string workbook_attachment_ids_to_clean = "select workbook_attachment_new_id from workbook_attachment_map_to_workbook;".Replace(";", string.Empty);
                    // Cached data is kept only for ids that still appear in the workbook link
                    // table, so content shared by another workbook survives.
                    await db.Database.ExecuteSqlCommandAsync("DELETE `workbook_attachment_cached_data` FROM `workbook_attachment_cached_data` WHERE `id` not in (" + workbook_attachment_ids_to_clean + ")");

                    /*
                     * Now remove the Attachment as well because no one uses it.
                     */
                    var wamtw_ids = mappingsToRemove.Select(mapping => mapping.WorkbookAttachment_NewId).ToList();
                    var all_workbook_attachments_to_remove = (from wa in db.WorkbookAttachments_New
                                                              where wamtw_ids.Contains(wa.Id) && !db.WorksheetMapping.Any(wm => wm.WorkbookAttachment_NewId == wa.Id)
                                                              select wa).ToList();

                    if (all_workbook_attachments_to_remove.Any())
                    {
                        db.WorkbookAttachments_New.RemoveRange(all_workbook_attachments_to_remove);
                        await db.CommitChangesAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("RemoveReferences(IRenveFenDbContext, String, Int32, Int32, List`1)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.RemoveMissingMappings.cs
        /// <summary>
        /// Remove all the mapping that were mapping to a data point, to which are no longer mapped to any data point.
        /// </summary>
        private static async Task RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID)
        {
            var paramNames = new[] { "db", "calculationType", "calculationID", "userID" };
            var paramValues = new object[] { db, calculationType, calculationID, userID };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (WorkbookLogicTracer.ShouldTrace("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, paramNames, paramValues);
            }
            try
            {
                DbContextTransaction transaction = null;
                try
                {
                    await DataLogic.BeginTransactionAsync(db);
                    transaction = db.Database.CurrentTransaction;
                    await DataLogic.RemoveMissingMergedReportClassifiers(db, calculationType, calculationID);
                    transaction?.Commit();
                    transaction?.Dispose();
                    transaction = null;
                }
                catch
                {
                    transaction?.Rollback();
                    transaction?.Dispose();
                    throw;
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("RemoveMissingMergedReportClassifiersPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

        /// <summary>
        /// Creates a report classifier and records the field changes through LogLogic under the
        /// context's transaction id. The entity is not saved here.
        /// </summary>
        public static MergedReportClassifier AddMergedReportClassifierPassthrough(
            IRenveFenDbContext db,
            int companyID,
            int mergedReportID,
            int classifierID,
            string key,
            LockInfo lockInfo)
        {
            var paramNames = new[] { "db", "companyID", "mergedReportID", "classifierID", "key", "lockInfo" };
            var paramValues = new object[] { db, companyID, mergedReportID, classifierID, key, lockInfo };
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long tracerTimestamp = 0;
            if (WorkbookLogicTracer.ShouldTrace("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, paramNames, paramValues);
                tracerTimestamp = Stopwatch.GetTimestamp();
            }
            MergedReportClassifier result;
            try
            {
                var mergedReportClassifier = db.MergedReportClassifier.Create();
                // The logged key is the hash of the classifier id, read before any fields are set.
                LogLogic.LogChange(db.TransactionID, mergedReportClassifier.MergedReportClassifierID.GetHashCode(), lockInfo.UserID, mergedReportClassifier, m =>
                {
                    m.CompanyID = companyID;
                    m.MergedReportID = mergedReportID;
                    m.ClassifierID = classifierID;
                    m.KeyValue = key;
                });
                result = mergedReportClassifier;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("AddMergedReportClassifierPassthrough(IRenveFenDbContext, Int32, Int32, Int32, String, LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.RemoveMissingReportsAndNames.cs (this one calls DataLogic, which exists nowhere)
        /// <summary>
        /// Starts a transaction on db and removes names that are missing for the calculation,
        /// rethrowing on failure.
        /// </summary>
        private static async Task RemoveMissingNamesPassthrough(IRenveFenDbContext db, string calculationType, int calculationID, int userID)
        {
            var paramNames = new[] { "db", "calculationType", "calculationID", "userID" };
            var paramValues = new object[] { db, calculationType, calculationID, userID };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (WorkbookLogicTracer.ShouldTrace("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, paramNames, paramValues);
            }
            try
            {
                DbContextTransaction transaction = null;
                try
                {
                    await DataLogic.BeginTransactionAsync(db);
                    transaction = db.Database.CurrentTransaction;
                    await DataLogic.RemoveMissingNames(db, calculationType, calculationID, userID);
                    transaction?.Commit();
                    transaction?.Dispose();
                    transaction = null;
                }
                catch
                {
                    transaction?.Rollback();
                    transaction?.Dispose();
                    throw;
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("RemoveMissingNamesPassthrough(IRenveFenDbContext, String, Int32, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

        /// <summary>
        /// Creates a worksheet attachment holding the raw bytes and logs the change. Saving is left
        /// to the caller.
        /// </summary>
        public static WorksheetAttachment AddWorksheetAttachmentPassthrough(
            IRenveFenDbContext db,
            string calculationType,
            int calculationID,
            string definedName,
            string fileName,
            int sequence,
            byte[] attachment,
            LockInfo lockInfo)
        {
            var paramNames = new[] { "db", "calculationType", "calculationID", "definedName", "fileName", "sequence", "attachment", "lockInfo" };
            var paramValues = new object[] { db, calculationType, calculationID, definedName, fileName, sequence, attachment, lockInfo };
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long tracerTimestamp = 0;
            if (WorkbookLogicTracer.ShouldTrace("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, paramNames, paramValues);
                tracerTimestamp = Stopwatch.GetTimestamp();
            }
            WorksheetAttachment result;
            try
            {
                var worksheetAttachment = db.WorksheetAttachment.Create();
                db.WorksheetAttachment.Add(worksheetAttachment);
                LogLogic.LogChange(db.TransactionID, worksheetAttachment.WorksheetAttachmentID, lockInfo.UserID, worksheetAttachment, w =>
                {
                    w.CalculationType = calculationType;
                    w.CalculationID = calculationID;
                    w.DefinedName = definedName;
                    w.FileName = fileName;
                    w.Sequence = sequence;
                    w.Attachment = attachment;
                });
                result = worksheetAttachment;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("AddWorksheetAttachmentPassthrough(IRenveFenDbContext, String, Int32, String, String, Int32, Byte[], LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.AddAttachmentAndStyles.cs
        /// <summary>
        /// Links a file to a cell for a calculation and returns the new attachment record's id. The
        /// caller must have an open transaction on db.
        /// </summary>
        public static async Task<long> AddAttachment(
           IRenveFenDbContext db,
           string calculationType,
           int calculationID,
           string cellName,
           string address,
           string fileName,
           string[] document,
           LockInfo lockInfo)
        {
            var paramNames = new[] { "db", "calculationType", "calculationID", "cellName", "address", "fileName", "document", "lockInfo" };
            var paramValues = new object[] { db, calculationType, calculationID, cellName, address, fileName, document, lockInfo };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, paramNames, paramValues);
            }
            long result;
            try
            {
                #region Old Code
                // All the commits below rely on the caller's open transaction, so one failing step
                // can be rolled back with the rest. Without a transaction the call is refused
                // before any write.
                if (db == null || db.Database.CurrentTransaction == null)
                {
                    throw new Exception("Attachment Add operation outside of transaction.");
                }

                /*
                * The purpose of the blob is really to show all WorkbookAttachemnts that are related to each other,
                * and to provide the location of the file.
                *
                *  The name of the Attachment is really the revision of the ofnormation.  All of the mappings with
                * the same name are what is displayed in the user grid for use, however the workbook attachment that
                * is associated to each one may be different.
                *
                * WorkbookAttachmentBlob -> [WorkbookAttachment(Name)] -> [WorkbookAttachmentToWorkbook]<- WorkbookAttachmentToWorkbook_Address
                */
                var worksheetMapping = await db.WorksheetMapping.SingleOrDefaultAsync(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorkbookAttachment.CellName == cellName && x.WorkbookAttachment.Address == address);
                if (worksheetMapping == null)
                {
                    throw new Exception("Could not find worksheet mapping to add attachment.");
                }

                // Every mapping of this calculation that shares the same attachment and file name
                // gets its own workbook link below, one per sheet.
                var worksheetMappings = await db.WorksheetMapping
                    .Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID && x.WorkbookAttachmentId == worksheetMapping.WorkbookAttachmentId && x.WorkbookAttachment.FileName == worksheetMapping.WorkbookAttachment.FileName)
                    .ToListAsyncSafe();
                if (worksheetMappings.Count() <= 0)
                {
                    throw new Exception("Could not find worksheet mappings to add attachment.");
                }

                var attachmentMap = db.WorkbookAttachmentMaps_New.Create();
                LogLogic.LogChange(db.TransactionID, attachmentMap.Id, lockInfo.UserID, attachmentMap, m => { m.Id = worksheetMapping.WorkbookAttachmentMapID; });

                // Make sure file does not have any ; or , in other words, SqlUtils.ArgumentChar.
                if (fileName.Contains(';') || fileName.Contains(','))
                {
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Invalid file characters in the file name: {0}, please rename the file and try again.", fileName));
                }

                var mappedWorkbooks = new List<WorkbookAttachmentsToWorkbook_New>();
                foreach (var mapping in worksheetMappings)
                {
                    // The other sheets that are mapped to this same attachment.
                    var otherSheetName = mapping.SheetName;
                    if (otherSheetName == null)
                    {
                        otherSheetName = string.Empty;
                    }
                    var otherAddress = mapping.WorkbookAttachment.Address;
                    if (otherAddress == null)
                    {
                        otherAddress = string.Empty;
                    }

                    // Check the validity of the Href name.
                    if (!(Regex.IsMatch(otherSheetName, "^[a-zA-Z_][a-zA-Z_\\d\\s]*$")))
                    {
                        otherSheetName = "'" + otherSheetName + "'";
                    }
                    var hrefCellName = cellName;
                    if (!(Regex.IsMatch(hrefCellName, "^[a-zA-Z_][a-zA-Z_\\d\\s]*$")))
                    {
                        hrefCellName = "'" + hrefCellName + "'";
                    }
                    // Href takes the form sheet!address,cellName; for example, Sheet1!B4,Total.
                    var href = otherSheetName + "!" + otherAddress + "," + hrefCellName;
                    // DateTime.Now is formatted with the current culture, so the note text depends
                    // on the server's regional settings.
                    var usageNotes = "Attachment Added - Imported on " + DateTime.Now + ". Address is " + href;

                    var tw = db.WorkbookAttachmentsToWorkbook_New.Create();
                    RenveFen.Logic.LogLogic.LogChange(db.TransactionID, tw.Id, lockInfo.UserID, tw, w =>
                    {
                        w.WorkbookId = mapping.WorkbookId;
                        w.WorkbookAttachment_NewId = mapping.WorkbookAttachment_NewId;
                        w.Href = href;
                        w.UsageNotes = usageNotes;
                        w.Active = true;
                    });
                    mappedWorkbooks.Add(tw);
                }
                // The links are committed before the duplicate check, so the lookup that follows
                // already sees them in the database.
                await db.CommitChangesAsync();

                /*
                * Want to check if there is an existing attachment equal to this one, because there is
                * no point storing duplicate blobs.  The reason why there is a grouped query and then
                * a filtered query based on blob id AND boolean in memory check of the blob itself is
                * because of the mysql performance issue with good old BLOB comparisons.  Specifically
                * a blob larger than 1 KB throw the string checklimit exceeded error.  Doing the where
                * condition first and then the filter limited the size of the blob that has to be checked
                * to a trivial amount.
                */
                var existingWorkbookAttachment = await (from wam in db.WorkbookAttachmentMaps_New
                                                        join wamtw in db.WorkbookAttachmentMapToWorkbooks_New on wam.Id equals wamtw.WorkbookAttachment_NewId
                                                        join wa in db.WorkbookAttachments_New on wam.WorkbookAttachment_NewId equals wa.Id
                                                        where wam.WorkbookAttachment_NewId != worksheetMapping.WorkbookAttachment_NewId
                                                              && wam.WorkbookId == worksheetMapping.WorkbookId
                                                              && wa.ChecksumMD5 == document.CalculateMD5Checksum()
                                                        select wam).Distinct().ToListAsyncSafe();

                var addingNewAttachment = true;

                // A non-empty match list means these bytes are already stored for this workbook,
                // so the duplicate attachments are merged and only a new name record is added.
                if (existingWorkbookAttachment.Count > 0)
                {
                    // The first id in the distinct list is kept and the rest are folded into it,
                    // so the returned id is the one the worksheet mapping is looked up by.
                    var _DeduplicatedId = DedeuplicateAttachments(db, existingWorkbookAttachment.Select(wam => wam.WorkbookAttachment_NewId).Distinct().ToList());
                    // The mapping is fetched again against the kept id and the new file name.
                    // SingleOrDefault throws if more than one mapping matches, and the mapping
                    // found above is kept if none does.
                    worksheetMapping = await db.WorksheetMapping
                        .Where(wm => wm.CalculationType == calculationType && wm.CalculationID == calculationID && wm.WorkbookAttachment_NewId == _DeduplicatedId && wm.WorkbookAttachment.FileName == fileName)
                        .SingleOrDefaultAsyncSafe() ?? worksheetMapping;
                    addingNewAttachment = false;
                }

                /*
                * We want to "attempt" to add the names of all the uploaded files to the existing list here on the server.
                */
                if (addingNewAttachment == true)
                {
                    var workbook_attachment_new = db.WorkbookAttachments_New.Add(WorkbookAttachments_New.Create());
                    LogLogic.LogChange(db.TransactionID, workbook_attachment_new.Id, lockInfo.UserID, workbook_attachment_new, w =>
                    {
                        w.FileName = fileName;
                        w.ChecksumMD5 = document.CalculateMD5Checksum();
                        /* Make sure user didn't sneak in a bad file name. */
                        if (w.FileName.Contains(';') || w.FileName.Contains(','))
                        {
                            throw new Exception(string.Format(CultureInfo.InvariantCulture, "Invalid file characters in the file name: {0}, please rename the file and try again.", w.FileName));
                        }
                    });

                    // The compressed content goes into a separate cached-data row. Its Id is the
                    // key used for the service post below.
                    var cached_data_new = db.WorkbookAttachmentCachedData.Add(WorkbookAttachmentCachedData.Create());
                    LogLogic.LogChange(db.TransactionID, cached_data_new.Id, lockInfo.UserID, cached_data_new, w =>
                    {
                        w.Data = document.CompressTo();
                    });

                    var wam = db.WorkbookAttachmentMaps_New.Add(WorkbookAttachmentMaps_New.Create());
                    LogLogic.LogChange(db.TransactionID, wam.Id, lockInfo.UserID, wam, w =>
                    {
                        w.WorkbookId = worksheetMapping.WorkbookId;
                        w.WorkbookAttachment_NewId = workbook_attachment_new.Id;
                        w.Active = true;
                    });

                    await db.CommitChangesAsync();

                    // The content is posted only after the commit, because the cached-data Id it
                    // is keyed by is not known until the row has been saved.
                    PostFileBlobOnDataAnalytics(document, cached_data_new.Id);

                    // Once the blob has been submitted to the DataAnalyticsService, the CompressTo is not used on fetching from data Analytics.
                    workbook_attachment_new.AttachmentBlob = null;

                    result = workbook_attachment_new.Id;
                }
                else
                {
                    // The file already exists in the database. But it does not exist for the calc requested.
                    var workbook_attachment_new = db.WorkbookAttachments_New.Add(WorkbookAttachments_New.Create());
                    LogLogic.LogChange(db.TransactionID, workbook_attachment_new.Id, lockInfo.UserID, workbook_attachment_new, w =>
                    {
                        w.FileName = fileName;
                        w.ChecksumMD5 = document.CalculateMD5Checksum();
                    });

                    var wamtw = db.WorkbookAttachmentMaps_New.Add(WorkbookAttachmentMaps_New.Create());
                    LogLogic.LogChange(db.TransactionID, wamtw.Id, lockInfo.UserID, wamtw, w =>
                    {
                        w.WorkbookId = worksheetMapping.WorkbookId;
                        w.WorkbookAttachment_NewId = workbook_attachment_new.Id;
                        w.Active = true;
                    });

                    await db.CommitChangesAsync();
                    result = workbook_attachment_new.Id;
                }
                #endregion Old Code
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("AddAttachment(IRenveFenDbContext, String, Int32, String, String, String, String[], LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteAttachmentsAndCells.cs
        /// <summary>
        /// Remove the attachment and all the data associated with it.
        /// </summary>
        public static async Task DeleteAttachment_New(IRenveFenDbContext db, string worksheetAttachmentId, int workbookId)
        {
            var paramNames = new[] { "db", "worksheetAttachmentId", "workbookId" };
            var paramValues = new object[] { db, worksheetAttachmentId, workbookId };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, paramNames, paramValues);
            }
            try
            {
                var mapped_worksheet = await db.WorkbookAttachmentMaps_New.AsQueryable().Where(x => x.WorkbookAttachment_NewId.ToString() == worksheetAttachmentId && x.WorkbookId == workbookId).ToListAsyncSafe();
                // Finding no map is an error rather than a no-op, so a repeated delete throws.
                if (mapped_worksheet.Count <= 0)
                {
                    throw new Exception("Unable to remove attachment from this worksheet.");
                }
                foreach (var mw in mapped_worksheet)
                {
                    db.WorkbookAttachmentMaps_New.Remove(mw);
                }

                await db.CommitChangesAsync();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("DeleteAttachment_New(IRenveFenDbContext, String, Int32)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.DeleteAttachmentsAndCells.cs
        /// <summary>
        /// Remove the attachment and all the data associated with it.
        /// </summary>
        public static async Task DeleteAttachment(IRenveFenDbContext db, long worksheetAttachmentID, LockInfo lockInfo)
        {
            var paramNames = new[] { "db", "worksheetAttachmentID", "lockInfo" };
            var paramValues = new object[] { db, worksheetAttachmentID, lockInfo };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, paramNames, paramValues);
            }
            try
            {
                var worksheetAttachment = await db.WorksheetAttachment.Where(x => x.WorksheetAttachmentID == worksheetAttachmentID).SingleOrDefaultAsyncSafe();
                if (worksheetAttachment == null)
                {
                    throw new Exception("Unable to remove attachment from this worksheet.");
                }

                var worksheetMappings = await db.WorksheetMapping
                    .Where(x => x.CalculationType == worksheetAttachment.CalculationType && x.CalculationID == worksheetAttachment.CalculationID && x.SheetName == worksheetAttachment.DefinedName && x.WorkbookAttachment.FileName == worksheetAttachment.FileName)
                    .ToListAsyncSafe();
                if (worksheetMappings.Count <= 0)
                {
                    throw new Exception("Unable to remove attachment from this worksheet.");
                }

                // DeleteAsync from Entity Framework Plus runs straight against the database, so
                // the change tracker is not used; the commit that follows saves any other pending
                // changes.
                await db.WorkbookAttachmentMaps.Where(x => x.WorkbookAttachmentMapID == worksheetMappings.FirstOrDefault().WorkbookAttachmentMapID).DeleteAsync();

                await db.CommitChangesAsync();
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { null };
            if (WorkbookLogicTracer.ShouldTrace("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("DeleteAttachment(IRenveFenDbContext, Int64, LockInfo)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.GetWorkbooksAndAttachments.cs
        /// <summary>
        /// Return the contents of an individual attachment blob.
        /// </summary>
        public static async Task<string[]> GetAttachment(IRenveFenDbContext db, long worksheetAttachmentId)
        {
            var paramNames = new[] { "db", "worksheetAttachmentId" };
            var paramValues = new object[] { db, worksheetAttachmentId };
            long tracerTimestamp = Stopwatch.GetTimestamp();
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, paramNames, paramValues);
            }
            string[] result;
            try
            {
                string[] workbook_attachements = await (from wa in db.WorkbookAttachments_New
                                                        where wa.Id == worksheetAttachmentId
                                                        select wa.AttachmentBlob).FirstOrDefaultAsync();
                // A null blob means the content was handed to the data analytics service after
                // upload, so it is fetched from there by the same id.
                if (workbook_attachements == null) // If AttachmentBlob is null, it means it is to be downloaded from DataAnalytics
                {
                    workbook_attachements = GetFileBlobFromDataAnalytics(worksheetAttachmentId);
                }
                else // If the blob does not exist in DataAnalytics, then it needs to be uploaded
                {
                    // We get the GUID attribute. We simply need to make sure if there is a GUID attribute in the blob, it is sent to DataAnalytics
                    var guid_attribute = await (from wa in db.WorkbookAttachmentCachedData
                                                where wa.Id == worksheetAttachmentId
                                                select wa.DA_GuidId).FirstOrDefaultAsync();
                    if (guid_attribute == null)
                    {
                        PostFileBlobOnDataAnalytics(workbook_attachements, worksheetAttachmentId);
                    }
                }

                result = workbook_attachements;
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("GetAttachment(IRenveFenDbContext, Int64)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }
#endif

        /// <summary>
        /// Remove all the AttachmentBlobs but the first one. Can be done on a sorted list of IDs.
        /// </summary>
        private static int DedeuplicateAttachments(IRenveFenDbContext db, IReadOnlyList<int> ids)
        {
            var paramNames = new[] { "db", "ids" };
            var paramValues = new object[] { db, ids };
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long tracerTimestamp = 0;
            if (WorkbookLogicTracer.ShouldTrace("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, paramNames, paramValues))
            {
                WorkbookLogicTracer.TraceEnter("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, paramNames, paramValues);
                tracerTimestamp = Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
                #region Old Code
                // The first id is kept. First() throws on an empty list, so callers must pass at
                // least one id; with one id nothing is re-pointed or removed.
                var retainedId = ids.First();

                // Every link that pointed at a discarded id is moved to the kept id before the
                // rows are removed, so no link is left pointing at a deleted attachment.
                foreach (var id in ids.Skip(1))
                {
                    var mappingsFromWorkbooksToWorkbookAttachments = db.WorkbookAttachmentToWorkbook
                        .Where(x => x.WorkbookAttachment_NewId == id)
                        .ToList();
                    foreach (var mapping in mappingsFromWorkbooksToWorkbookAttachments)
                    {
                        mapping.WorkbookAttachment_NewId = retainedId;
                    }
                }
                // The discarded rows are loaded so the context tracks their removal. Nothing is
                // committed here, so the removals and the re-pointed links are saved by the
                // caller's next CommitChangesAsync.
                db.WorkbookAttachments_New.RemoveRange(db.WorkbookAttachments_New.Where(x => ids.Contains(x.Id) && x.Id != retainedId).ToList());

                result = retainedId;
                #endregion Old Code
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (WorkbookLogicTracer.ShouldTrace("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (WorkbookLogicTracer.ShouldTrace("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, returnNames, returnValues))
            {
                WorkbookLogicTracer.TraceLeave("DedeuplicateAttachments(IRenveFenDbContext, IReadOnlyList`1)", traceConfig, tracerTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }
    }
}
