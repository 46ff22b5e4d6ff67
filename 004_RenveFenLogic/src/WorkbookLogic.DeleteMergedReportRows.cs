/*
 * Removes chosen rows from a merged report. It rebuilds the stored CSV without those lines,
 * deletes the matching rows from the rendered workbook's report sheet and, when the report has no
 * WorksheetRow, from the RenveFen_TB_ColumnFilter sheet, then remaps the stored selected-row
 * range. Sheets are unprotected before the edits and re-protected before the workbook is saved.
 * The report record is then changed through LogLogic.LogChange and saved, after which
 * UpdateWorkbook and RemoveReferences run. Progress is reported as a four-step wait operation.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Framework.Model.DatabaseSelector;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

namespace RenveFen.Logic;

public static partial class WorkbookLogic {
    public static async Task DeleteMergedReportRows(IRenveFenDbContext db, int mergedReportId, string sheetName, List<int> rowsToDelete, LockInfo lockInfo) {
        var waitOpUpdateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
        // The step count of 4 matches the four UpdateTask calls below, numbered 1 to 4.
        var waitOp = WaitOperationUpdateChannel.CreateMeasuredTask("Deleting merged report rows...", 4);
        await waitOpUpdateChannel.SendUpdateAsync(waitOp);

        try {
            await waitOpUpdateChannel.SendUpdateAsync(waitOp.UpdateTask("Loading merged report and workbook...", 1));

            var existingReport = db.TrackMergedReport(mergedReportId);

            var rendered = (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, existingReport.CalculationType, existingReport.CalculationID, lockInfo.UserID));
            var wb = rendered.RenderedWorkbook;

            var reportLines = FileUtils.ParseCsv(existingReport.OriginalFile.ToArray());

            var newLines = new List<string[]>();
            var deletedSet = new HashSet<int>(rowsToDelete);
            for (var i = 0; i < reportLines.Count; i++) {
                if (!deletedSet.Contains(i)) {
                    newLines.Add(reportLines[i]);
                }
            }

            var newReportFile = FileUtils.WriteCSV(newLines);

            var sheets = wb.Sheets.Select(s => s.Name).ToList();

            // This early return happens before any sheet is unprotected or anything is saved, so
            // the rebuilt CSV is discarded.
            if (!sheets.Contains(sheetName) || (!existingReport.WorksheetRow.HasValue && !sheets.Contains("RenveFen_TB_ColumnFilter"))) {
                return;
            } else {
                var sheet = wb.Worksheets[sheetName];
                Worksheet headerSheet = null;
                if (!existingReport.WorksheetRow.HasValue) {
                    headerSheet = wb.Worksheets["RenveFen_TB_ColumnFilter"];
                }

                WorkbookUtils.UnprotectSheet(sheet);
                if (!existingReport.WorksheetRow.HasValue) {
                    WorkbookUtils.UnprotectSheet(headerSheet);
                }

                var selectedRows = existingReport.SelectedRows.ParseIntSequenceString();
                var selectedColumns = existingReport.SelectedColumns.ParseIntSequenceString();
                // This is the key column's position within the selected columns, or -1 if the key
                // column was not selected.
                var keyColumnIdx = selectedColumns.IndexOf(existingReport.KeyColumn);

                // Keys are read from the original lines before anything is deleted. Out-of-range
                // indexes are skipped and blank keys are dropped.
                var keysBeingDeleted = rowsToDelete
                        .Where(r => r < reportLines.Count)
                        .Select(r => reportLines[r].ElementAtOrDefault(existingReport.KeyColumn)?.Trim() ?? "")
                        .Where(key => !string.IsNullOrWhiteSpace(key))
                        .ToHashSet();

                // Delete from bottom to top so row numbers don't shift
                rowsToDelete = rowsToDelete.OrderByDescending(r => r).ToList();

                await waitOpUpdateChannel.SendUpdateAsync(waitOp.UpdateTask("Removing deleted rows from workbook sheets...", 2));
                foreach (var row in rowsToDelete) {
                    // First, delete the actual row out of the worksheet
                    if (!existingReport.WorksheetRow.HasValue) {
                        // In the column-filter sheet, the CSV line index is used directly as the
                        // worksheet row.
                        headerSheet.Cells[row, 0].Delete(DeleteMode.EntireRow);
                    }
                    // In the report sheet, the row is the position of the CSV index within
                    // selectedRows. That list is not changed in this loop, so working bottom-up
                    // keeps the lower positions valid.
                    var idxOfSelectedRow = selectedRows.IndexOf(row);
                    if (idxOfSelectedRow != -1) {
                        sheet.Cells[idxOfSelectedRow, 0].Delete(DeleteMode.EntireRow);
                    }
                }

                // Highlight clearing runs only when the deleted rows carried at least one
                // non-blank key.
                if (keysBeingDeleted.Count > 0) {
                    ClearDuplicateHighlightForNowUniqueKeys(sheet, keyColumnIdx, selectedColumns.Count, keysBeingDeleted);
                    if (headerSheet != null) {
                        ClearDuplicateHighlightForNowUniqueKeys(headerSheet, keyColumnIdx, selectedColumns.Count, keysBeingDeleted);
                    }
                }
                // Drops deleted rows from the selection; the survivors are renumbered below.
                var newSelectedRows = new List<int>();
                for (var i = 0; i < selectedRows.Count; i++) {
                    if (!deletedSet.Contains(selectedRows[i])) {
                        newSelectedRows.Add(selectedRows[i]);
                    }
                }
                // Each survivor shifts down once per deleted row below it, and this relies on the
                // descending order. Example: selected 2..6 with rows 5 and 3 deleted leaves 2,4,6.
                // Row 5 turns 6 into 5, then row 3 turns 4 into 3 and 5 into 4, giving 2,3,4. In
                // ascending order the result would be 2,3,5.
                for (var i = 0; i < rowsToDelete.Count; i++) {
                    var deletedRow = rowsToDelete[i];
                    for (var j = 0; j < newSelectedRows.Count; j++) {
                        var og = newSelectedRows[j];
                        if (og > deletedRow) {
                            newSelectedRows[j] = og - 1;
                        }
                    }
                }

                // Only the endpoints are written: "first:last", a single number for one row, or
                // empty when none remain. For example, 2,3,4 gives "2:4".
                var selectedRowsString = new StringBuilder().AppendWhen(() => newSelectedRows.Count > 0,
                        n => n.Append($"{newSelectedRows.First()}" + (newSelectedRows.Count > 1 ? $":{newSelectedRows.Last()}" : "")))
                    .ToString();

                await waitOpUpdateChannel.SendUpdateAsync(waitOp.UpdateTask("Saving merged report updates...", 3));

                // Re-protection allows selecting both locked and unlocked cells.
                WorkbookUtils.ProtectSheet(sheet, WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells);
                if (!existingReport.WorksheetRow.HasValue) {
                    WorkbookUtils.ProtectSheet(headerSheet, WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells);
                }

                // The workbook is saved before the report record is changed.
                await WorkbookCacheHelper.SaveUpdatedRenderedWorkbookAsync(db, rendered, lockInfo.UserID);

                // The record edits are passed to LogChange as a callback. DateModified uses local
                // time.
                LogLogic.LogChange<MergedReport>(db.TransactionID, existingReport.MergedReportID, lockInfo.UserID, existingReport, EditedReport => {
                    EditedReport.OriginalFile = newReportFile;
                    EditedReport.SelectedRows = selectedRowsString;
                    EditedReport.DateModified = DateTime.Now;
                    EditedReport.ModifiedByUserID = lockInfo.UserID;
                });
                await db.SaveChangesAsync();

                await waitOpUpdateChannel.SendUpdateAsync(waitOp.UpdateTask("Repairing workbook references...", 4));
            
                // Workbook repair runs only after the database save has completed.
                await UpdateWorkbook(db, existingReport.CalculationType, existingReport.CalculationID, rendered, false, lockInfo);
                await RemoveReferences(db, existingReport.CalculationType, existingReport.CalculationID, lockInfo.UserID);
            }
        } finally {
            // Runs whether the method returns early, completes or throws, so the progress task is
            // cleared.
            await waitOpUpdateChannel.ClearTaskAsync(waitOp);
        }
    }
}
