/*
 * Builds a preview of merging a saved report's rows with new right-hand CSV lines, and can report
 * progress over a wait-operation channel in five steps. It picks the saved report by version or
 * worksheet row. It then takes the left-side rows either from the rendered saved workbook or from
 * the saved report's original file, and passes both sides to BuildMergedReportPreviewData. Any
 * exception is held until the progress task is cleared, then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using MergedReport = RenveFen.Data.MergedReport;

namespace RenveFen.Logic;

public static partial class WorkbookLogic
{
    /// <summary>
    /// Only whether version is non-null is checked, never its value, and it takes precedence over
    /// worksheetRow.
    /// </summary>
    public static async Task<MergedReportPreviewData> GetMergedReportPreview
    (
        IRenveFenDbContext db,
        string calculationType,
        int calculationId,
        int? version,
        int? worksheetRow,
        string rowFilterSheetName,
        MergedReport currentMergedReport,
        List<string[]> rightFileLines,
        List<string> deletedKeysToKeep,
        bool blankKeptDeletedRows,
        bool sendProgressUpdates = true
    )
    {
        Exception handledException = null;
        WaitOperationUpdateChannel waitOperations = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

        // Stays null when sendProgressUpdates is false, which is why every UpdateTask call below
        // sits behind the same flag.
        MeasuredWaitOperationTask mapTask = null;

        if (sendProgressUpdates)
        {
            mapTask = WaitOperationUpdateChannel.CreateMeasuredTask("Preparing merge preview...", 5);
            await waitOperations.SendUpdateAsync(mapTask);
        }

        object resultData = null;
        // Set to 1 only as the last step of the try block, after the preview has been stored in
        // resultData.
        int progressStep = 0;

        try
        {
            if (sendProgressUpdates)
            {
                await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Loading saved report metadata...", 1));
            }

            // Used as-is when neither version nor worksheetRow is given.
            RenveFen.Framework.Model.Entities.MergedReport savedMergedReport = new RenveFen.Framework.Model.Entities.MergedReport();

            if (version != null)
            {
                savedMergedReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, calculationType, calculationId);
            }
            else if (worksheetRow != null)
            {
                savedMergedReport = await DatabaseSelector.SelectWorksheetReportByCalculationTypeIDAndRow(db, calculationType, calculationId, worksheetRow.Value);
            }

            // Lines passed in by the caller win; otherwise the saved report's original file is
            // parsed when MergedReportID is positive, else an empty list is used.
            List<string[]> rightCsvLines = rightFileLines ?? (savedMergedReport.MergedReportID > 0 ? FileUtils.ParseCsv(savedMergedReport.OriginalFile) : new List<string[]>());
            List<int> savedKeepColumns = MiscUtils.ParseIntSequenceString(savedMergedReport.SelectedColumns);

            bool keyColumnIsSelected = savedKeepColumns.Contains(currentMergedReport.KeyColumn);
            // Position of the key column within the saved selected columns, or -1 if it is absent;
            // for example, saved columns 2,5,7 with key column 5 give index 1.
            int keyColumnIndex = savedKeepColumns.IndexOf(currentMergedReport.KeyColumn);

            HashSet<string> currentHighlightedKeys = null;
            List<string[]> savedCsvLines;

            // The workbook path needs all three conditions: a saved report, caller-supplied right
            // lines, and a key column that was among the saved columns.
            if (savedMergedReport.MergedReportID > 0 && rightFileLines != null && keyColumnIsSelected) 
            {
                if (sendProgressUpdates)
                {
                    await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Loading saved workbook snapshot...", 2));
                }

                RenderedWorkbookContainer savedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync
                (
                    db,
                    calculationType,
                    calculationId,
                    0
                );

                if (sendProgressUpdates)
                {
                    await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Reading existing worksheet rows...", 3));
                }

                // The sheet name has its quotes removed before it is used as the worksheet lookup
                // key.
                List<WorksheetProjectedRowData> projectedRows = BuildWorksheetProjectedRows
                (
                    savedWorkbook.RenderedWorkbook.Worksheets[WorkbookUtils.RemoveQuotes(rowFilterSheetName)],
                    savedKeepColumns.Count,
                    keyColumnIndex
                );

                savedCsvLines = RebuildLeftFileLinesFromProjectedRows(projectedRows, savedKeepColumns);

                // Collects the keys of projected rows highlighted as Critical, which are passed on
                // to the preview builder.
                currentHighlightedKeys = GetWorksheetProjectedKeysWithHighlight
                (
                    projectedRows,
                    keyColumnIndex,
                    MergedReportRowHighlight.Critical
                );

                // Drops the local reference to the rendered workbook once its rows have been
                // extracted.
                savedWorkbook = null;
            }
            else if (savedMergedReport.MergedReportID > 0)
            {
                if (sendProgressUpdates)
                {
                    await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Loading existing report rows...", 2));
                }

                // Used when no lines were passed in or the key column was not saved, so no row
                // projection is possible.
                savedCsvLines = FileUtils.ParseCsv(savedMergedReport.OriginalFile);
            }
            else
            {
                savedCsvLines = new List<string[]>();
            }

            if (sendProgressUpdates)
            {
                await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Computing merge preview...", 4));
            }

            MergedReportPreviewData mergedReportPreviewData =
                BuildMergedReportPreviewData
                (
                    savedCsvLines,
                    rightCsvLines,
                    currentMergedReport.KeyColumn,
                    deletedKeysToKeep,
                    blankKeptDeletedRows,
                    currentHighlightedKeys
                );
            
            if (sendProgressUpdates)
            {
                await waitOperations.SendUpdateAsync(mapTask.UpdateTask("Merge preview ready...", 5));
            }

            resultData = mergedReportPreviewData;

            progressStep = 1;
        }
        catch (Exception exception)
        {
            handledException = exception;
        }

        // Runs on both success and failure, because the catch block swallows the exception instead
        // of leaving the method.
        if (sendProgressUpdates)
        {
            await waitOperations.ClearTaskAsync(mapTask);
        }

        if (handledException != null)
        {
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace instead of
            // starting a new one here.
            ExceptionDispatchInfo.Capture(handledException).Throw();
        }

        return progressStep == 1 ? (MergedReportPreviewData)resultData : null;
    }
}
