using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using Z.EntityFramework.Plus;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using System.Data.Entity;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region GetExportedWorkbook

#if NOT_YET_COMPILING // written for another program (only copy): GetRenderedWorkbook(db, type, id, out Workbook), NoWorksheetsException, GetWorksheetSelectListForWorkbook, the static WaitOperationUpdateChannel.TaskUpdate and an ExportedWorkbookData with settable Data and a Worksheets list exist nowhere (the 002 DTO takes the bytes and protected-sheet failures in its constructor); the client (CfcControl.PrintExportAndReview.cs) reads this route's reply as a bare byte[], not an ExportedWorkbookData
        public static async Task<ExportedWorkbookData> GetExportedWorkbook(
            IRenveFenDbContext db,
            string calculationType,
            int calculationId)
        {
            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.CreateMeasuredTask("Loading workbook...", 3));

            ExportedWorkbookData exportedWorkbookData = new ExportedWorkbookData();

            GetRenderedWorkbook(db, calculationType, calculationId, out Workbook workbook);

            // An export with no sheets is rejected before the document is saved.
            if (workbook.Worksheets.Count == 0)
            {
                throw new NoWorksheetsException();
            }

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Rendering formulas...", 1));

            // The bytes are taken before the sheet list is built and before disposal, so the
            // workbook is still usable here.
            exportedWorkbookData.Data = workbook.SaveDocument(DocumentFormat.Xlsx);

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Finishing render...", 2));

            // The workbook is disposed even if building the sheet list throws. The returned object
            // is already referenced by the caller, so setting the local to null does not affect
            // it.
            try
            {
                exportedWorkbookData.Worksheets = GetWorksheetSelectListForWorkbook(workbook);

                return exportedWorkbookData;
            }
            finally
            {
                workbook.Dispose();

                exportedWorkbookData = null;
            }
        }
#endif

        #endregion

        #region Merged Report Preview and Save

        public static async Task<MergedReportDuplicateCheckData> GetMergedReportDuplicateCheck(
            IRenveFenDbContext db,
            string calculationType,
            int calculationId,
            int? version,
            int? worksheetRow,
            string rowFilterSheetName,
            byte[] newFile)
        {
            WaitOperationUpdateChannel waitOperationUpdateChannel =
                WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            MeasuredWaitOperationTask waitTask =
                WaitOperationUpdateChannel.CreateMeasuredTask("Checking merge duplicates...", 5);

            await waitOperationUpdateChannel.SendUpdateAsync(waitTask);

            try
            {
                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Loading saved report metadata...",
                    1));

                MergedReport currentMergedReport = new MergedReport();

                // A version means the latest trial balance report is used; otherwise a worksheet
                // row picks a worksheet report. If neither is given, no lookup happens.
                if (version.HasValue)
                {
                    currentMergedReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(
                        db,
                        calculationType,
                        calculationId) ?? new MergedReport();
                }
                else if (worksheetRow.HasValue)
                {
                    currentMergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(
                        db,
                        calculationType,
                        calculationId,
                        worksheetRow.Value);
                }

                // ID 0 means neither lookup ran or nothing was found, since the
                // default-constructed report keeps ID 0. An empty result means there are no
                // duplicates to check.
                if (currentMergedReport.MergedReportID == 0)
                {
                    await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                        "No existing report found...",
                        5));

                    return new MergedReportDuplicateCheckData();
                }

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Loading saved workbook snapshot...",
                    2));

                RenderedWorkbookContainer renderedWorkbookContainer =
                    await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
                        db,
                        calculationType,
                        calculationId);

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Reading existing worksheet rows...",
                    3));

                // Quotes are removed from the name because sheet names in formula references may
                // be quoted while the collection key is not.
                Worksheet worksheet =
                    renderedWorkbookContainer.RenderedWorkbook.Worksheets[
                        WorkbookUtils.RemoveQuotes(rowFilterSheetName)];

                List<int> selectedColumns = MiscUtils.ParseIntSequenceString(currentMergedReport.SelectedColumns);
                List<WorksheetProjectedRowData> worksheetRows =
                    BuildWorksheetProjectedRows(worksheet, selectedColumns.Count);
                List<string[]> originalLines = RebuildLeftFileLinesFromProjectedRows(worksheetRows, selectedColumns);

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Parsing imported report rows...",
                    4));

                List<string[]> newLines = FileUtils.ParseCsv(newFile);

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Checking duplicate merge rows...",
                    5));

                return new MergedReportDuplicateCheckData()
                {
                    KeyColumn = currentMergedReport.KeyColumn,
                    OriginalLines = originalLines,
                    NewLines = newLines,
                    MergeIssues = BuildMergeIssues(
                        originalLines,
                        currentMergedReport.KeyColumn,
                        newLines,
                        currentMergedReport.KeyColumn)
                };
            }
            finally
            {
                await waitOperationUpdateChannel.ClearTaskAsync(waitTask);
            }
        }

#if OTHER_VERSION // the copy built is WorkbookLogic.GetMergedReportPreview.cs; this one (both overloads) reads MergedReportPreviewData.FinalLines/ProgressTotal/ProgressCurrent/ProgressPercentageComplete and calls GetLastRowWithData, ReportingWorksheetRow, SendProgressUpdateAsync/ProgressTask, MergeTextList, which exist nowhere
        public static async Task<MergedReportPreviewData> GetMergedReportPreview(
            IRenveFenDbContext db,
            bool sendProgressUpdates,
            string calculationType,
            int calculationId,
            int? version,
            int? worksheetRow,
            List<string[]> rightFileLines,
            RenveFen.Data.MergedReport currentMergedReport,
            string rowFilterSheetName,
            List<string> deletedKeysToKeep,
            bool blankKeptDeletedRows)
        {
            WaitOperationUpdateChannel waitOperationUpdateChannel =
                WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            MeasuredWaitOperationTask waitTask =
                WaitOperationUpdateChannel.CreateMeasuredTask("Loading merge preview...", 4);

            await waitOperationUpdateChannel.SendUpdateAsync(waitTask);

            MergedReportPreviewData mergedReportPreviewData = new MergedReportPreviewData();

            try
            {
                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Loading saved report metadata...",
                    1));

                MergedReport calculationOrWorksheetMergedReport = new MergedReport();

                if (version.HasValue)
                {
                    calculationOrWorksheetMergedReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(
                        db,
                        calculationType,
                        calculationId);
                }
                else if (worksheetRow.HasValue)
                {
                    calculationOrWorksheetMergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(
                        db,
                        calculationType,
                        calculationId,
                        worksheetRow.Value);
                }
                
                // With no saved report, there is nothing to merge, so every side of the preview is
                // the imported lines and progress is reported as complete.
                if (calculationOrWorksheetMergedReport.MergedReportID == 0)
                {
                    mergedReportPreviewData.LeftFileLines = rightFileLines;
                    mergedReportPreviewData.RightFileLines = rightFileLines;
                    mergedReportPreviewData.MergedLines = rightFileLines;
                    mergedReportPreviewData.FinalLines = rightFileLines;
                    mergedReportPreviewData.ProgressTotal = rightFileLines.Count;
                    mergedReportPreviewData.ProgressCurrent = rightFileLines.Count;
                    mergedReportPreviewData.ProgressPercentageComplete = 100;

                    return mergedReportPreviewData;
                }

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Loading saved workbook snapshot...",
                    2));

                RenderedWorkbookContainer renderedWorkbookContainer =
                    await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
                        db,
                        calculationType,
                        calculationId);

                await waitOperationUpdateChannel.SendUpdateAsync(waitTask.UpdateTask(
                    "Reading existing worksheet rows...",
                    3));

                // Unlike the duplicate check, the sheet name is used here without removing quotes.
                Worksheet worksheet = renderedWorkbookContainer.RenderedWorkbook.Worksheets[rowFilterSheetName];
                List<int> selectedColumns = MiscUtils.ParseIntSequenceString(calculationOrWorksheetMergedReport.SelectedColumns);
                int lastRowWithData = GetLastRowWithData(worksheet, selectedColumns.Count);

                List<string[]> leftFileLines = new List<string[]>();
                // The total counts one step per scanned worksheet row plus one per imported line.
                // For example, 40 sheet rows and 25 imported lines make 65 steps. The second loop
                // counts merged lines, so it reaches exactly 100% only when the merged count
                // equals the imported count.
                int totalSteps = lastRowWithData + rightFileLines.Count;
                int completedSteps = 0;
                // This set is built but not read again in this method. The raw list is what gets
                // passed to the merge.
                HashSet<string> keptDeletedRows = new HashSet<string>(
                    deletedKeysToKeep ?? new List<string>(),
                    StringComparer.OrdinalIgnoreCase);

                for (int currentRow = 1; currentRow <= lastRowWithData; currentRow++)
                {
                    ReportingWorksheetRow reportingWorksheetRow =
                        new ReportingWorksheetRow(worksheet.Cells, currentRow, selectedColumns.Count);

                    bool isCurrentLineEmpty = reportingWorksheetRow.CurrentRow.IsEmpty;
                    List<string> currentLine = new List<string>();

                    for (int i = 0; i < selectedColumns.Count; i++)
                    {
                        currentLine.Add(reportingWorksheetRow.CurrentRow[i]);
                    }

                    // Empty rows are still counted for progress but are left out of the left-hand
                    // lines.
                    if (!isCurrentLineEmpty)
                    {
                        leftFileLines.Add(currentLine.ToArray());
                    }

                    completedSteps++;

                    // When per-row updates are off, a single update is still sent if the final
                    // step is reached here.
                    if (sendProgressUpdates || completedSteps == totalSteps)
                    {
                        await waitOperationUpdateChannel.SendProgressUpdateAsync(waitTask.ProgressTask(
                            "Working...",
                            completedSteps,
                            totalSteps,
                            currentRow,
                            lastRowWithData));
                    }
                }

                // The key column comes from the caller's report, not from the saved one loaded
                // above, and it is used for both sides of the merge.
                int mergeKeyColumn = currentMergedReport.KeyColumn;
                List<string[]> mergedLines =
                    MergeTextList(
                        leftFileLines,
                        mergeKeyColumn,
                        rightFileLines,
                        mergeKeyColumn,
                        deletedKeysToKeep,
                        blankKeptDeletedRows);

                foreach (string[] line in mergedLines)
                {
                    completedSteps++;

                    if (sendProgressUpdates || completedSteps == totalSteps)
                    {
                        await waitOperationUpdateChannel.SendProgressUpdateAsync(waitTask.ProgressTask(
                            "Working...",
                            completedSteps,
                            totalSteps,
                            completedSteps,
                            totalSteps));
                    }
                }

                mergedReportPreviewData.LeftFileLines = leftFileLines;
                mergedReportPreviewData.RightFileLines = rightFileLines;
                mergedReportPreviewData.MergedLines = mergedLines;
                mergedReportPreviewData.FinalLines = mergedLines;
                mergedReportPreviewData.ProgressTotal = totalSteps;
                mergedReportPreviewData.ProgressCurrent = totalSteps;
                mergedReportPreviewData.ProgressPercentageComplete = 100;

                return mergedReportPreviewData;
            }
            finally
            {
                await waitOperationUpdateChannel.ClearTaskAsync(waitTask);
            }
        }

        /// <summary>
        /// This overload sends no per-row progress and does not blank kept deleted rows.
        /// </summary>
        public static async Task<MergedReportPreviewData> GetMergedReportPreview(
            IRenveFenDbContext db,
            string calculationType,
            int calculationId,
            int? version,
            int? worksheetRow,
            List<string[]> rightFileLines,
            RenveFen.Data.MergedReport currentMergedReport,
            string rowFilterSheetName,
            List<string> deletedKeysToKeep)
        {
            return await GetMergedReportPreview(
                db,
                false,
                calculationType,
                calculationId,
                version,
                worksheetRow,
                rightFileLines,
                currentMergedReport,
                rowFilterSheetName,
                deletedKeysToKeep,
                false);
        }

#endif

#if NOT_YET_COMPILING // written for another program (only copy; no caller): MergedReport.WorksheetOrderPosition/RowFilterSheetName/CreatedDateTime, MergedReportRow, db.GetTable/MergedReports/MergedReportRows, RenderRowFilterReplaceLines, SuppressWorksheetEvents, WorkbookCacheHelper.SetRenderedWorkbookAsync and the static WaitOperationUpdateChannel.TaskUpdate exist nowhere
        /// <summary>
        /// Returns the ID of the newly inserted report. A re-save replaces the old report and its
        /// rows rather than updating them.
        /// </summary>
        public static async Task<int> SaveMergedReportPreview(
            IRenveFenDbContext db,
            int? version,
            int? worksheetRow,
            string calculationType,
            int calculationId,
            int worksheetOrderPosition,
            int userId,
            MergedReport mergedReport,
            string rowFilterSheetName,
            List<string[]> leftFileLines,
            List<string[]> finalLines,
            List<string> deletedKeysToKeep,
            string selectedColumns,
            int keyColumn,
            bool blankKeptDeletedRows)
        {
            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.CreateMeasuredTask("Saving merge...", 5));

            RenderedWorkbookContainer currentRenderedWorkbookContainer = await
                WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
                    db,
                    calculationType,
                    calculationId);

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Fetching saved workbook..."));

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Preparing rows..."));

            // The indexer's result is checked for null below, so a missing sheet skips the
            // spreadsheet updates while the database save still goes ahead.
            Worksheet worksheetOrNull =
                currentRenderedWorkbookContainer.RenderedWorkbook.Worksheets[rowFilterSheetName];

            MergedReport mergedReportDTO = new MergedReport();

            mergedReportDTO.CalculationType = calculationType;
            mergedReportDTO.CalculationID = calculationId;
            mergedReportDTO.Version = version;
            mergedReportDTO.WorksheetOrderPosition = worksheetOrderPosition;
            mergedReportDTO.WorksheetRow = worksheetRow;
            mergedReportDTO.RowFilterSheetName = rowFilterSheetName;
            mergedReportDTO.SelectedColumns = selectedColumns;
            mergedReportDTO.KeyColumn = keyColumn;
            mergedReportDTO.CreatedByUserID = userId;
            mergedReportDTO.CreatedDateTime = DateTime.UtcNow;

            // A null report means a first save: ID 0 skips the delete step and makes the add below
            // an insert.
            if (mergedReport != null)
            {
                mergedReportDTO.MergedReportID = mergedReport.MergedReportID;
            }
            else
            {
                mergedReportDTO.MergedReportID = 0;
            }

            ObservableCollection<MergedReportRow> mergedReportCollection =
                new ObservableCollection<MergedReportRow>();

            List<string[]> rowFilterSheetReplaceLines =
                new List<string[]>();

            // This fills mergedReportDTO and mergedReportCollection from the final lines. Both are
            // used below for the database save and for rewriting the sheet.
            await RenderRowFilterReplaceLines(
                leftFileLines,
                deletedKeysToKeep,
                rowFilterSheetReplaceLines,
                keyColumn,
                finalLines,
                false,
                blankKeptDeletedRows,
                false,
                null,
                mergedReportDTO,
                mergedReportCollection);

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Processing data..."));

            List<int> selectedColumnsList =
                    MiscUtils.ParseIntSequenceString(selectedColumns);

            if (worksheetOrNull != null)
            {
                await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                    WaitOperationUpdateChannel.TaskUpdate("Clearing previous data..."));

                CellRange rowFilterSheetCellRange = worksheetOrNull.GetDataRange();

                // Removing from index 0 through RowCount - 1 clears the existing data rows,
                // counting from the top of the sheet, before the merged rows are written back in.
                // A sheet with 10 data rows loses rows 0 to 9.
                worksheetOrNull.Rows.Remove(0, rowFilterSheetCellRange.RowCount);
            }

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                    WaitOperationUpdateChannel.TaskUpdate("Clearing previous data..."));

            // The old rows are deleted before the old header so no row is left pointing at a
            // removed report. These bulk deletes run at once through Entity Framework Plus,
            // outside the SaveChangesAsync calls below.
            if (mergedReportDTO.MergedReportID != 0)
            {
                db.GetTable<MergedReportRow>().Where(
                        mergedReportRow => mergedReportRow.MergedReportID == mergedReportDTO.MergedReportID)
                    .Delete();

                db.GetTable<MergedReport>().Where(
                        existingMergedReport =>
                            existingMergedReport.MergedReportID == mergedReportDTO.MergedReportID)
                    .Delete();
            }

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Saving data to database..."));

            db.MergedReports.Add(mergedReportDTO);

            // The header is saved first so the database assigns MergedReportID, which the rows
            // then need as their foreign key.
            await db.SaveChangesAsync();

            foreach (MergedReportRow mergedReportCollectionRow in mergedReportCollection)
            {
                mergedReportCollectionRow.MergedReportID = mergedReportDTO.MergedReportID;
                // Each row's ID is reset to 0 so it is inserted as new, even if it carries an ID
                // from the deleted report.
                mergedReportCollectionRow.MergedReportRowID = 0;

                db.MergedReportRows.Add(mergedReportCollectionRow);
            }

            await db.SaveChangesAsync();

            await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                WaitOperationUpdateChannel.TaskUpdate("Applying changes to spreadsheet..."));

            int addCount = -1;

            foreach (MergedReportRow mergedReportCollectionRow in mergedReportCollection)
            {
                List<string> rowValues = new List<string>();

                foreach (string rowValue in mergedReportCollectionRow.RowValue.Split('|'))
                {
                    rowValues.Add(rowValue);
                }

                if (worksheetOrNull != null)
                {
                    // Each pass moves this index down one row, so rows are written in order from
                    // the top of the cleared sheet.
                    addCount++;

                    // Events are suppressed while cells are set one by one, so writing a row does
                    // not fire per-cell worksheet handlers during the batch.
                    SuppressWorksheetEvents(currentRenderedWorkbookContainer.RenderedWorkbook, () =>
                    {
                        for (int columnIndex = 0; columnIndex < rowValues.Count; columnIndex++)
                        {
                            worksheetOrNull.Cells[addCount, columnIndex].SetValueFromText(rowValues[columnIndex]);
                        }

                        // The new row's height is copied from row 0 so merged rows match the
                        // sheet's first row. The index is offset by the data range's top row,
                        // while the cell writes above use addCount directly.
                        worksheetOrNull.Rows[worksheetOrNull.GetDataRange().TopRowIndex + addCount].Height =
                            worksheetOrNull.Rows[0].Height;

                        if (rowValues.Count < worksheetOrNull.Columns.Count)
                        {
                            int currentRow = addCount;

                            // Columns past the imported values take their fill color from row
                            // index 2 of the same column. This keeps the sheet's banding or
                            // shading on cells that were left blank.
                            for (int i = rowValues.Count; i < worksheetOrNull.Columns.Count; i++)
                            {
                                worksheetOrNull.Cells[currentRow, i].FillColor =
                                    worksheetOrNull.Cells[2, i].FillColor;
                            }
                        }
                    });
                }
            }

            // addCount stays -1 unless the worksheet exists and at least one row was written, so
            // this message only appears when the sheet actually changed.
            if (addCount != -1)
            {
                await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                    WaitOperationUpdateChannel.TaskUpdate("Finalizing download..."));
            }

            // The modified workbook is written back to the cache so later reads see the merged
            // rows without rebuilding it.
            if (currentRenderedWorkbookContainer != null)
            {
                await WaitOperationUpdateChannel.GetWaitOperationUpdateChannel().SendUpdateAsync(
                    WaitOperationUpdateChannel.TaskUpdate("Finalizing volatile cache..."));

                await WorkbookCacheHelper.SetRenderedWorkbookAsync(
                    currentRenderedWorkbookContainer,
                    calculationType,
                    calculationId);
            }

            return mergedReportDTO.MergedReportID;
        }

#endif

        #endregion
    }
}
