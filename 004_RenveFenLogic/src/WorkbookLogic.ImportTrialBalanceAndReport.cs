/*
 * Imports an uploaded report into a calculation's workbook by merging its rows, matched on the
 * sixth field of each row, into a row-filter sheet and optionally a column-filter sheet.
 * ImportTrialBalance takes the lock, runs ImportMergedReport, recalculates the workbook, stores
 * the trial balance and refreshes every mapping. ImportMergedReport loads the saved report and the
 * cached workbook, picks the working rows on each side, and chooses one of two merge paths for
 * each sheet. It reports seven progress steps to a wait-operation channel. Both methods hold any
 * exception until their cleanup has run, then rethrow it.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DevExpress.XtraSpreadsheet.Model;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using LockInfo = RenveFen.Data.LockInfo;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

#endregion

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region Public Methods

        public static async Task ImportTrialBalance(IRenveFenDbContext db, int companyID,
            string calculationType, int calculationID, string rowFilterSheetName,
            string colFilterSheetName,
            TrialBalance newTrialBalance, string newSelectedRows, List<string[]> leftFileLines,
            List<string[]> rightFileLines, List<string> deletedKeysToKeep,
            Dictionary<string, int> classifierAllocation, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so a failure here skips both the import and
            // the once-off lock removal below.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            object caughtException = null;
            try
            {
                // Passing -1 as the version makes version.HasValue true, so ImportMergedReport
                // reads the latest saved trial balance rather than a worksheet report.
                RenderedWorkbookContainer renderedWorkbookContainer = await ImportMergedReport(db, calculationType,
                    calculationID,
                    -1, null,
                    rowFilterSheetName, colFilterSheetName, newTrialBalance, newSelectedRows, leftFileLines,
                    rightFileLines, deletedKeysToKeep);

                // The workbook is recalculated so its formulas reflect the merged rows before the
                // container is handed to SetTrialBalance.
                renderedWorkbookContainer.RenderedWorkbook.Calculate();

                await SetTrialBalance(db, companyID, calculationType, calculationID, newTrialBalance,
                    renderedWorkbookContainer, classifierAllocation, lockInfo);

                await UpdateAllMappingsAndRecalculate(db, calculationType, calculationID, lockInfo);
            }
            catch (Exception e)
            {
                caughtException = e;
            }

            // A once-off screen lock is released whether the import succeeded or failed, and
            // before any stored exception is rethrown.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (caughtException != null)
            {
                if (caughtException is Exception exception)
                {
                    // Rethrowing through ExceptionDispatchInfo keeps the original stack trace
                    // instead of starting a new one here.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                else
                {
                    throw (Exception)caughtException;
                }
            }
        }

        public static async Task<RenderedWorkbookContainer> ImportMergedReport(IRenveFenDbContext db,
            string calculationType, int calculationId, int? version, int? worksheetRow, string rowFilterSheetName,
            string colFilterSheetName,
            RenveFen.Data.MergedReport newMergedReport, string newSelectedRows,
            List<string[]> leftFileLines, List<string[]> rightFileLines, List<string> deletedKeysToKeep)
        {
            var operation = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The root task is sized for seven steps, and each UpdateTask call below reports one
            // of them, numbered 1 to 7.
            var operationRoot = WaitOperationUpdateChannel.CreateMeasuredTask(
                "Importing merged report...",
                7);

            await operation.SendUpdateAsync(operationRoot);

            object caughtException = null;
            RenderedWorkbookContainer renderedWorkbookContainer = null;

            try
            {
                // Progress from nested calls attaches under this root until the cleanup after the
                // catch steps up or clears the ambient parent.
                WaitOperationUpdateChannel.SetAmbientParentTask(operationRoot);

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Loading existing report metadata...", 1));

                // With neither a version nor a worksheet row, an empty report is used, so its
                // MergedReportID stays at or below zero and the change path below is never taken.
                MergedReport existingMergedReport = new MergedReport();
                if (version.HasValue)
                {
                    existingMergedReport =
                        await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, calculationType,
                            calculationId);
                }
                else if (worksheetRow.HasValue)
                {
                    existingMergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(
                        db, calculationType, calculationId, worksheetRow.Value);
                }

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Loading workbook snapshot...", 2));

                RenderedWorkbookContainer oldRenderedWorkbookContainer =
                    await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType,
                        calculationId);

                // A saved column selection wins over the one on the new report.
                var columnSelection = existingMergedReport.SelectedColumns ?? newMergedReport.SelectedColumns;
                var newColumnSelection = columnSelection;
                var originalSelectedRows = new List<int>();
                if (existingMergedReport.SelectedRows != null)
                {
                    originalSelectedRows = MiscUtils.ParseIntSequenceString(existingMergedReport.SelectedRows);
                }

                var originalSelectedColumnList = MiscUtils.ParseIntSequenceString(newColumnSelection);
                // Gives -1 when the key column is not among the selected columns; in that case
                // rowFilterResultsInChange is false, so this index is only used when it is valid.
                var keyColumnIndexInMergedReport = originalSelectedColumnList.IndexOf(newMergedReport.KeyColumn);
                // The change path needs a saved report, imported right-hand rows and a selected
                // key column; for example, a report with ID 12 and columns "1,3,5" with key column
                // 3 qualifies, while an unsaved report with ID 0 does not.
                bool rowFilterResultsInChange =
                    existingMergedReport.MergedReportID > 0 && rightFileLines != null &&
                    originalSelectedColumnList.Contains(newMergedReport.KeyColumn);

                var mergedReportPreview = await GetMergedReportPreview(db, calculationType, calculationId, version,
                    worksheetRow, rowFilterSheetName, newMergedReport, rightFileLines,
                    deletedKeysToKeep, true, false);

                var originalSelectedRowSet = new HashSet<int>(originalSelectedRows);

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Filtering existing workbook rows...", 3));

                // On the change path the preview's left lines are used as they stand; otherwise
                // only the left lines whose positions were in the saved row selection are kept.
                var preWorkingLeftFileLines = rowFilterResultsInChange
                    ? mergedReportPreview.LeftFileLines
                    : leftFileLines.Where((line, index) => originalSelectedRowSet.Contains(index)).ToList();

                var newSelectedRowList = MiscUtils.ParseIntSequenceString(newSelectedRows);

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Filtering imported report rows...", 4));

                var newSelectedRowSet = new HashSet<int>(newSelectedRowList);

                // Right-hand rows are kept by their position in rightFileLines when it appears in
                // the new row selection.
                var newWorkingRightFileLines =
                    rightFileLines.Where((line, index) => newSelectedRowSet.Contains(index)).ToList();

                HashSet<string> rowFilterHighlights = null;
                if (rowFilterResultsInChange)
                {
                    // The old row-filter sheet is read back from the cached workbook, with quotes
                    // stripped from the sheet name, so that rows already marked Changed keep that
                    // highlight.
                    var projectedRows = BuildWorksheetProjectedRows(
                        oldRenderedWorkbookContainer.RenderedWorkbook.Worksheets[
                            WorkbookUtils.RemoveQuotes(rowFilterSheetName)],
                        originalSelectedColumnList.Count, keyColumnIndexInMergedReport);
                    rowFilterHighlights =
                        GetWorksheetProjectedKeysWithHighlight(
                            projectedRows,
                            keyColumnIndexInMergedReport,
                            MergedReportRowHighlight.Changed);
                }

                // Deleted keys are upper-cased with the invariant culture, and null keys become
                // empty strings; a null list stays null.
                var deletedKeysUpper = deletedKeysToKeep?
                    .Select(key => (key ?? string.Empty).ToUpperInvariant())
                    .ToList();

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Rebuilding row-filter sheet...", 5));

                if (rowFilterResultsInChange)
                {
                    // This plan merges the working left lines against every right-hand line, not
                    // only the selected ones, using the sixth field of each line as the key.
                    var keyFieldRowFilterMergePlan = new Merger<string[], string>(
                            preWorkingLeftFileLines,
                            rightFileLines,
                            line => line[5]
                            , string.IsNullOrEmpty)
                        .BuildMergePlan(deletedKeysUpper, line => line);

                    // Here the new row selection indexes rows of the merge plan, and indexes
                    // outside it are dropped; with four plan rows and selection "0,2,7", rows 0
                    // and 2 are kept.
                    var rowFilterMergePlan = newSelectedRowList
                        .Where(i => i >= 0 && i < keyFieldRowFilterMergePlan.Rows.Count)
                        .Select(i => keyFieldRowFilterMergePlan.Rows[i])
                        .ToList();

                    // The highlighted keys go to deletedButKeptKeys, the slot the preview (WorkbookLogic.GetMergedReportPreview.cs) also hands its
                    // highlight set.
                    MergeWorkbook(newMergedReport, preWorkingLeftFileLines, rowFilterMergePlan, rowFilterSheetName,
                        newColumnSelection,
                        oldRenderedWorkbookContainer, deletedButKeptKeys: rowFilterHighlights);
                }
                else
                {
                    // Without the change path, the filtered left lines are merged against only the
                    // selected right-hand lines, and the deleted keys are passed on to
                    // MergeWorkbook.
                    var newMerger = new Merger<string[], string>(
                        preWorkingLeftFileLines,
                        newWorkingRightFileLines,
                        line => line[5]
                        , string.IsNullOrEmpty);
                    MergeWorkbook(newMergedReport, newMerger, deletedKeysUpper, line => line, rowFilterSheetName,
                        newColumnSelection,
                        oldRenderedWorkbookContainer);
                }

                // The column-filter sheet is rebuilt only when its name is given; otherwise step 6
                // is still reported so the step count stays consistent.
                if (!string.IsNullOrEmpty(colFilterSheetName))
                {
                    // By default the column-filter sheet starts from all left lines, not the
                    // subset chosen by the saved row selection.
                    var colFilterLeftFileLines = leftFileLines;
                    HashSet<string> colFilterHighlights = null;

                    if (rowFilterResultsInChange)
                    {
                        var colFilterProjectedRows = BuildWorksheetProjectedRows(
                            oldRenderedWorkbookContainer.RenderedWorkbook.Worksheets[
                                WorkbookUtils.RemoveQuotes(colFilterSheetName)],
                            originalSelectedColumnList.Count, keyColumnIndexInMergedReport);
                        // On the change path the left lines are rebuilt from the old column-filter
                        // sheet, using the saved column list to place each value.
                        colFilterLeftFileLines = RebuildLeftFileLinesFromProjectedRows(colFilterProjectedRows,
                            originalSelectedColumnList);
                        colFilterHighlights = GetWorksheetProjectedKeysWithHighlight(
                            colFilterProjectedRows,
                            keyColumnIndexInMergedReport,
                            MergedReportRowHighlight.Changed);
                    }

                    // The column-filter merge always uses only the selected right-hand lines,
                    // whichever path was taken for the row-filter sheet.
                    Merger<string[], string> colMerger = new Merger<string[], string>(
                            colFilterLeftFileLines,
                            newWorkingRightFileLines,
                            line => line[5]
                            , string.IsNullOrEmpty);

                    await operation.SendUpdateAsync(
                        operationRoot.UpdateTask("Rebuilding column-filter sheet...", 6));

                    // The highlighted keys go to deletedButKeptKeys, the slot the preview (WorkbookLogic.GetMergedReportPreview.cs) also hands its
                    // highlight set.
                    MergeWorkbook(newMergedReport, colMerger, deletedKeysUpper,
                        line => line, colFilterSheetName, newColumnSelection,
                        oldRenderedWorkbookContainer, deletedButKeptKeys: colFilterHighlights);
                }
                else
                {
                    await operation.SendUpdateAsync(
                        operationRoot.UpdateTask("Skipping column-filter rebuild...", 6));
                }

                await operation.SendUpdateAsync(
                    operationRoot.UpdateTask("Merged report workbook ready...", 7));

                // No new container is built: the one fetched from the cache and passed to each
                // MergeWorkbook call is returned.
                renderedWorkbookContainer = oldRenderedWorkbookContainer;
            }
            catch (Exception e)
            {
                caughtException = e;
            }

            // When the root task has a parent, the ambient parent steps back up to it; otherwise
            // the ambient parent is cleared, so later progress does not attach to this finished
            // task.
            if (operationRoot.ParentTask != null)
            {
                WaitOperationUpdateChannel.StepUpAmbientParentTask();
            }
            else
            {
                WaitOperationUpdateChannel.ClearAmbientParentTask();
            }

            // The progress task is cleared even after a failure, so no stale entry stays on the
            // channel.
            await operation.ClearTaskAsync(operationRoot);

            if (caughtException != null)
            {
                if (caughtException is Exception exception)
                {
                    // The stored exception is rethrown only after the ambient task and the
                    // progress entry have been cleaned up, and its original stack trace is kept.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                else
                {
                    throw (Exception)caughtException;
                }
            }

            return renderedWorkbookContainer;
        }

        #endregion
    }
}
