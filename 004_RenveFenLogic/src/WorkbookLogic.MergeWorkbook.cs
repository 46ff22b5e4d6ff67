using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Logic.Imports;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        [TraceLogger]
        private static void MergeWorkbook(MergedReport mergedReport,
            List<string[]> leftSourceRows,
            List<Merger<string[], string>.MergePlanRow> mergePlanRows,
            string sheetName,
            string originalSelectedColumns,
            RenderedWorkbookContainer workbook,
            ISet<string> deletedButKeptKeys = null)
        {
            var workBook = workbook.RenderedWorkbook;
            var waitOperationUpdateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            string safeSheetName = sheetName.RemoveQuotes();
            var mergeTask = WaitOperationUpdateChannel.CreateMeasuredTask($"Merging sheet '{safeSheetName}'...", 8);
            waitOperationUpdateChannel.SendUpdateAsync(mergeTask).GetAwaiter().GetResult();
            // BeginUpdate batches all the sheet edits, and the finally block always calls
            // EndUpdate, even if the merge throws.
            workBook.BeginUpdate();
            try
            {
                Worksheet workSheet;

                const string statusPreparingWorksheet = "Preparing worksheet...";
                const string statusAligningColumns = "Aligning worksheet columns...";
                const string statusCollectingReferences = "Collecting references and merge plan...";
                const string statusMovingExistingRows = "Moving existing row blocks to scratch space...";
                const string statusMovingRowsIntoPlace = "Moving existing row blocks into place...";
                const string statusWritingRows = "Rewriting inserted and changed rows...";
                const string statusCleaningRows = "Cleaning rows and applying rebuilt data...";
                const string statusFinalFormatting = "Applying final formatting and protection...";

                // The merge task becomes the ambient parent so nested progress updates attach
                // under it. The finally block steps back to the outer parent, or clears the
                // ambient task when there is none.
                WaitOperationUpdateChannel.SetAmbientParentTask(mergeTask);
                var coreMergeTask = mergeTask.UpdateTask(statusPreparingWorksheet, 1);
                waitOperationUpdateChannel.SendUpdateAsync(coreMergeTask).GetAwaiter().GetResult();

                sheetName = safeSheetName;
                var sheetNames = workBook.Sheets.Select(s => s.Name).ToList();

                if (sheetNames.Contains(sheetName))
                {
                    workSheet = workBook.Worksheets[sheetName];
                }
                else
                {
                    // The column-filter sheet goes just before _Index_, then before RenveFen_TB,
                    // then at the front. RenveFen_TB goes at the column filter's index, so the two
                    // sheets stay next to each other near the start. Any other sheet goes next to
                    // the last existing sheet.
                    if (sheetName == "RenveFen_TB_ColumnFilter")
                    {
                        if (sheetNames.Contains("_Index_"))
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets["_Index_"].Index);
                        }
                        else if (sheetNames.Contains("RenveFen_TB"))
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets["RenveFen_TB"].Index);
                        }
                        else
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets[0].Index);
                        }
                    }
                    else if (sheetName == "RenveFen_TB")
                    {
                        if (sheetNames.Contains("RenveFen_TB_ColumnFilter"))
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets["RenveFen_TB_ColumnFilter"].Index);
                        }
                        else if (sheetNames.Contains("_Index_"))
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets["_Index_"].Index);
                        }
                        else
                        {
                            workSheet = workBook.Worksheets.Insert(workBook.Worksheets[0].Index);
                        }
                    }
                    else
                    {
                        workSheet = workBook.Worksheets.Insert(workBook.Worksheets.Count - 1);
                    }
                    workSheet.Name = sheetName;
                }

                // The sheet must be unprotected before columns and rows are edited. It is
                // protected again at the end with the listed permissions.
                workSheet.UnprotectSheet();
                workSheet.OptimiseWorksheetIfPossible();

                var selectedColumns = mergedReport.SelectedColumns.ParseIntSequenceString();
                var oldSelectedColumns = new HashSet<int>(selectedColumns);
                var sheetColumns = originalSelectedColumns.ParseIntSequenceString();
                var oldSheetColumns = new HashSet<int>(sheetColumns);
                // A row is only left unrewritten when the sheet already shows the selected columns.
                bool sameColumns = sheetColumns.SequenceEqual(selectedColumns);
                var columnTypes = mergedReport.ColumnTypes.Split(',');

                // keyColIdx is the key column's position among the selected columns, which is the
                // same as its sheet column after alignment. When the key column is not selected it
                // is -1 and key formatting is skipped.
                int keyColIdx = selectedColumns.IndexOf(mergedReport.KeyColumn);

                // With no plan rows, column alignment is skipped entirely and the sheet's columns
                // stay as they are.
                int outputColumnCount = 
                    mergePlanRows.Count == 0
                        ? 0
                        : mergePlanRows.Max(row => row.Item?.Length ?? 0);

                if (outputColumnCount > 0)
                {
                    var columnAlignmentTask = mergeTask.UpdateTask(statusAligningColumns, 2);
                    waitOperationUpdateChannel.SendUpdateAsync(columnAlignmentTask).GetAwaiter().GetResult();

                    int worksheetColumnCount = sheetColumns.Count;
                    // The loop covers the wider of the merged output and the current sheet
                    // columns, so columns that are only on the sheet still reach the delete case.
                    int columnCount = Math.Max(outputColumnCount, worksheetColumnCount);

                    // Find where the selected columns are located on the worksheet.
                    // Two cases need work:
                    // 1. Selected, absent: the column needs to be added.
                    // 2. Not selected, present: the column needs to be removed.
                    for (int sheetColumnIndex = 0; sheetColumnIndex < columnCount; sheetColumnIndex++)
                    {
                        // If nothing needs to be done, continue.
                        if (oldSelectedColumns.Contains(sheetColumnIndex) &&
                            oldSheetColumns.Contains(sheetColumnIndex))
                        {
                            continue;
                        }

                        if (oldSelectedColumns.Contains(sheetColumnIndex))
                        {
                            // Case 1: Column needs to be added.
                            // Insert a column at the right position and update
                            // the sheetColumns list.
                            int insertIndex = sheetColumns.Find(c => c > sheetColumnIndex);
                            insertIndex = insertIndex > 0 ? sheetColumns.IndexOf(insertIndex) : sheetColumns.Count;
                            workSheet.Cells[0, insertIndex].Insert(InsertCellsMode.EntireColumn);
                            // The list is re-sorted after each change so that later Find and
                            // IndexOf calls still map source columns to sheet positions in order.
                            sheetColumns.Add(sheetColumnIndex);
                            sheetColumns.Sort();
                            oldSheetColumns.Add(sheetColumnIndex);
                        }
                        else if (oldSheetColumns.Contains(sheetColumnIndex))
                        {
                            // Case 2: Column is present but shouldn't be.
                            int deleteIndex = sheetColumns.IndexOf(sheetColumnIndex);
                            // The delete position is the sheet position found by IndexOf, so
                            // sheetColumns must be updated straight away or the later indices
                            // would be off by one.
                            workSheet.Cells[0, deleteIndex].Delete(DeleteMode.EntireColumn);
                            sheetColumns.Remove(sheetColumnIndex);
                            oldSheetColumns.Remove(sheetColumnIndex);
                            sheetColumns.Sort();
                        }
                    }
                }

                var collectReferencesTask = mergeTask.UpdateTask(statusCollectingReferences, 3);
                waitOperationUpdateChannel.SendUpdateAsync(collectReferencesTask).GetAwaiter().GetResult();
                var rowHighlights = BuildMergeRowHighlights(mergePlanRows, mergedReport.KeyColumn, deletedButKeptKeys);
                // OriginalRowIndex is the one-based left row (plan index + 1); a row can be left in
                // place unrewritten when WorkbookMergeRowPlanner finds it may be copied as is.
                var copyRuns = WorkbookMergeRowPlanner.BuildCopyRuns(leftSourceRows,
                    mergePlanRows.Select((row, mergedIndex) => new WorkbookMergeRowPlanner.RowWriteState(row.Item, row.OriginalIndex, rowHighlights[mergedIndex] != MergedReportRowHighlight.None)).ToList(),
                    selectedColumns, mergedReport.KeyColumn);
                var copyableRows = new HashSet<int>(copyRuns.SelectMany(run => Enumerable.Range(run.DestinationStartIndex, run.RowCount)));
                var rowStates = mergePlanRows.Select((row, mergedIndex) => new MergeWorkbookRowState(
                    row.Item, rowHighlights[mergedIndex], row.OriginalIndex + 1, copyableRows.Contains(mergedIndex))).ToList();

                int oldMaxRow = workSheet.GetUsedRange().BottomRowIndex;
                // The width covers at least the selected columns even when the used range is
                // narrower, so highlight clearing and trailing cleanup reach every column that is
                // written. Max(...,0) keeps an empty selection from giving -1.
                int oldMaxColumn = Math.Max(workSheet.GetUsedRange().RightColumnIndex, Math.Max(selectedColumns.Count - 1, 0));

                // An empty sheet gives negative bounds, and FromLTRB would then build an invalid
                // range.
                if (oldMaxRow >= 0 && oldMaxColumn >= 0)
                {
                    ClearImportHighlights(workSheet.Range.FromLTRB(0, 0, oldMaxColumn, oldMaxRow));
                }

                // A run is a block of merged rows whose source rows are consecutive on the old
                // sheet and stay consecutive after the merge. Source rows 4,5,6 landing at merged
                // 10,11,12 form one run (SourceStart 3, MergedStart 10, Length 3), so the block
                // moves with one call instead of three.
                var existingRowRuns = new List<(int SourceStart, int MergedStart, int Length)>();
                int? currentSourceRunStart = null;
                int currentMergedIndex = 0;
                int currentRunLength = 0;
                int? previousSourceRowIndex = null;

                for (int mergedIndex = 0; mergedIndex < rowStates.Count; mergedIndex++)
                {
                    var rowState = rowStates[mergedIndex];
                    if (!rowState.OriginalRowIndex.HasValue)
                    {
                        if (currentSourceRunStart.HasValue)
                        {
                            existingRowRuns.Add((currentSourceRunStart.Value, currentMergedIndex, currentRunLength));
                            currentSourceRunStart = null;
                            currentRunLength = 0;
                        }

                        // An inserted row breaks adjacency, so the next matched row always opens a
                        // fresh run even when its source index follows the previous one.
                        previousSourceRowIndex = null;
                        continue;
                    }

                    // OriginalRowIndex is one-based and sheet rows are zero-based, so source row 5
                    // is sheet row 4.
                    int currentSourceRowIndex = rowState.OriginalRowIndex.Value - 1;
                    // A new run starts on the first matched row, after an inserted row, or when
                    // the source index jumps. Sheet rows 3,4,7 give a run of 2 and then a run of
                    // 1.
                    if (!currentSourceRunStart.HasValue ||
                        !previousSourceRowIndex.HasValue ||
                        previousSourceRowIndex.Value + 1 != currentSourceRowIndex)
                    {
                        if (currentSourceRunStart.HasValue)
                        {
                            existingRowRuns.Add((currentSourceRunStart.Value, currentMergedIndex, currentRunLength));
                        }

                        currentSourceRunStart = currentSourceRowIndex;
                        currentMergedIndex = mergedIndex;
                        currentRunLength = 1;
                    }
                    else
                    {
                        currentRunLength++;
                    }

                    previousSourceRowIndex = currentSourceRowIndex;
                }

                // The loop only closes a run when it hits a break, so the last open run has to be
                // added here.
                if (currentSourceRunStart.HasValue)
                {
                    existingRowRuns.Add((currentSourceRunStart.Value, currentMergedIndex, currentRunLength));
                }

                // Scratch space starts below both the old used range and the final row count, so
                // parking a run there never overwrites a row that is still waiting to move or a
                // slot that a run will later land in.
                int scratchRow = Math.Max(oldMaxRow + 1, rowStates.Count);
                var movedRunLocations = new List<(int TargetRow, int MergedIndex, int Length)>(existingRowRuns.Count);

                var moveToScratchTask = mergeTask.UpdateTask(statusMovingExistingRows, 4);
                waitOperationUpdateChannel.SendUpdateAsync(moveToScratchTask).GetAwaiter().GetResult();
                // All runs are moved out to scratch first, then into place. Moving them straight
                // to their targets could overwrite source rows of runs that have not moved yet,
                // because the targets overlap the old sheet area.
                foreach (var run in existingRowRuns)
                {
                    MoveWorkbookRowRun(workBook, workSheet, run.SourceStart, scratchRow, run.Length);
                    movedRunLocations.Add((scratchRow, run.MergedStart, run.Length));
                    scratchRow += run.Length;
                }

                var moveToPlaceTask = mergeTask.UpdateTask(statusMovingRowsIntoPlace, 5);
                waitOperationUpdateChannel.SendUpdateAsync(moveToPlaceTask).GetAwaiter().GetResult();
                // Placing runs in merged order fills the top of the sheet from row 0 downward.
                // Scratch rows are never a target because targets are all below rowStates.Count.
                foreach (var run in movedRunLocations.OrderBy(run => run.MergedIndex))
                {
                    MoveWorkbookRowRun(workBook, workSheet, run.TargetRow, run.MergedIndex, run.Length);
                }

                var actualChangedRows = new List<int>();
                var writeRowsTask = mergeTask.UpdateTask(statusWritingRows, 6);
                waitOperationUpdateChannel.SendUpdateAsync(writeRowsTask).GetAwaiter().GetResult();
                for (int mergedIndex = 0; mergedIndex < rowStates.Count; mergedIndex++)
                {
                    var rowState = rowStates[mergedIndex];
                    // Unchanged rows were already moved into place with their content, so only
                    // changed or inserted rows are rewritten. Only these rows are later
                    // row-autofitted.
                    bool rowIsUnchanged = sameColumns && rowState.CanCopySourceRow;
                    if (!rowIsUnchanged)
                    {
                        var currentRow = workSheet.Rows[mergedIndex];

                        // Erase any existing content in inserted/unmatched rows.
                        if (!rowState.OriginalRowIndex.HasValue)
                        {
                            currentRow.Clear();
                        }

                        actualChangedRows.Add(mergedIndex);
                        WriteMergeWorkbookRow(currentRow, rowState.Fields, selectedColumns, mergedReport.KeyColumn);
                    }
                }

                var cleanupTask = mergeTask.UpdateTask(statusCleaningRows, 7);
                waitOperationUpdateChannel.SendUpdateAsync(cleanupTask).GetAwaiter().GetResult();
                if (rowStates.Count > 0)
                {
                    // Highlights are cleared again because moved rows carry their old fills with
                    // them, and each row then gets only its newly computed color.
                    ClearImportHighlights(workSheet.Range.FromLTRB(0, 0, oldMaxColumn, rowStates.Count - 1));
                    for (int mergedIndex = 0; mergedIndex < rowStates.Count; mergedIndex++)
                    {
                        var rowState = rowStates[mergedIndex];
                        ApplyImportHighlightColor(workSheet, mergedIndex, rowState.FillColor);
                    }

                    foreach (var autoFitRange in WorkbookAutoFitPlanner.BuildRowRanges(rowStates.Count, actualChangedRows))
                    {
                        workSheet.Rows.AutoFit(autoFitRange.StartIndex, autoFitRange.EndIndex);
                    }
                }

                // Everything from the end of the merged rows down to the bottom of the old sheet
                // or the scratch area is stale. It is cleared of values and formats so that no
                // removed or parked rows are left behind.
                int clearStartRow = rowStates.Count;
                int clearEndRow = Math.Max(oldMaxRow, scratchRow - 1);
                if (clearStartRow <= clearEndRow)
                {
                    var clearRange = workSheet.Range.FromLTRB(0, clearStartRow, oldMaxColumn, clearEndRow);
                    clearRange.ClearContents();
                    clearRange.ClearFormats();
                }

                var finalFormattingTask = mergeTask.UpdateTask(statusFinalFormatting, 8);
                waitOperationUpdateChannel.SendUpdateAsync(finalFormattingTask).GetAwaiter().GetResult();
                if (selectedColumns.Count > 0)
                {
                    for (int i = 0; i < selectedColumns.Count; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                    }
                }

                if (keyColIdx >= 0)
                {
                    // The key column is formatted as text so keys that look numeric keep their
                    // leading zeros and exact form.
                    workSheet.Columns[keyColIdx].NumberFormat = "@";
                    workSheet.Columns[keyColIdx].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                }

                workSheet.ProtectSheet(
                    WorksheetProtectionPermissions.SelectLockedCells
                    | WorksheetProtectionPermissions.SelectUnlockedCells
                    | WorksheetProtectionPermissions.FormatColumns
                    | WorksheetProtectionPermissions.AutoFilter
                );
                workSheet.Workbook.Worksheets.ActiveWorksheet = workSheet;
            }
            finally
            {
                if (mergeTask.ParentTask is not null)
                {
                    WaitOperationUpdateChannel.StepUpAmbientParentTask();
                }
                else
                {
                    WaitOperationUpdateChannel.ClearAmbientParentTask();
                }

                waitOperationUpdateChannel.ClearTaskAsync(mergeTask).GetAwaiter().GetResult();
                workBook.EndUpdate();
            }
        }

        /// <summary>
        /// Moves a run of whole sheet rows (values and formats) from sourceStart to targetStart and
        /// clears the rows it left; MergeWorkbook never lets the two ranges overlap.
        /// </summary>
        private static void MoveWorkbookRowRun(DevExpress.Spreadsheet.Workbook workBook, Worksheet workSheet, int sourceStart, int targetStart, int length)
        {
            if (length <= 0 || sourceStart == targetStart)
                return;
            int lastColumn = workSheet.GetUsedRange().RightColumnIndex;
            var source = workSheet.Range.FromLTRB(0, sourceStart, lastColumn, sourceStart + length - 1);
            workSheet.Range.FromLTRB(0, targetStart, lastColumn, targetStart + length - 1).CopyFrom(source);
            source.ClearContents();
            source.ClearFormats();
        }

        /// <summary>
        /// Writes a merged line into a sheet row: sheet column i takes the line's value at the i-th
        /// selected column (the inverse of RebuildLeftFileLinesFromProjectedRows), set from text as
        /// the other merged-report row writes do.
        /// </summary>
        private static void WriteMergeWorkbookRow(Row currentRow, string[] fields, List<int> selectedColumns, int keyColumn)
        {
            for (int i = 0; i < selectedColumns.Count; i++)
            {
                var column = selectedColumns[i];
                var text = fields != null && column < fields.Length ? fields[column] ?? string.Empty : string.Empty;
                // The key column keeps its text (leading zeros), as the sheet formats it as text.
                if (column == keyColumn) currentRow[0, i].Value = text;
                else currentRow[0, i].SetValueFromText(text);
            }
        }

        /// <summary>
        /// Fills a merged row with its highlight colour; a row without highlight (transparent) keeps
        /// the cleared fill.
        /// </summary>
        private static void ApplyImportHighlightColor(Worksheet workSheet, int rowIndex, System.Drawing.Color fillColor)
        {
            if (fillColor == System.Drawing.Color.Transparent)
                return;
            workSheet.Range.FromLTRB(0, rowIndex, workSheet.GetUsedRange().RightColumnIndex, rowIndex).FillColor = fillColor;
        }

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.TrialBalanceQueries.cs
        [TraceLogger]
        public static async Task<string> GetUniqueWorkbookSheetName
        (
            IRenveFenDbContext db
            , string calculationType
            , int calculationId
            , string proposedName
        )
        {
            // A name counts as taken when it matches either a workbook name or a sheet name among
            // active, undeleted workbooks of the same calculation.
            bool isTakenName = db.Workbook.Any(w => w.CalculationType == calculationType
                && w.Active
                && !w.Deleted
                && w.CalculationID == calculationId
                && (w.WorkbookName == proposedName ||
                    w.SheetName   == proposedName));

            if (isTakenName)
            {
                // Only a trailing number of up to 9 digits is parsed, which fits int.Parse.
                // "Sheet3" becomes "Sheet4", and "Sheet" becomes "Sheet1". The call recurses until
                // a free name is found.
                string numbering = proposedName.PiecewiseEndNumber();
                int number = 0;
                if (numbering.Length > 0 && numbering.Length <= 9)
                {
                    number = int.Parse(numbering);
                }
                proposedName = await GetUniqueWorkbookSheetName(db, calculationType, calculationId, proposedName.RemoveEnd(numbering) + $"{number + 1}");
            }

            return proposedName;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.UpdateLockFromWorkbookModified.cs
        [TraceLogger]
        public static async Task UpdateLockFromWorkbookModified(IRenveFenDbContext db, LockInfo lockInfo)
        {
            if (lockInfo.Identifier is null) throw new ArgumentNullException(nameof(lockInfo.Identifier));

            // Only one of the two maximum returns is kept. A positive federal value clears the
            // state value, otherwise a positive state value clears the federal one.
            if (lockInfo.MaximumTaxReturn.ToUsd() > 0) lockInfo.MaximumStateTaxReturn = (ReturnAmount)null;
            else if (lockInfo.MaximumStateTaxReturn.ToUsd() > 0) lockInfo.MaximumTaxReturn = (ReturnAmount)null;
            
            await LockLogic.UpdateLock(db, lockInfo);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.async.cs (this thin one sets GridResult.data/success, which exist nowhere)
        [TraceLogger]
        internal static async Task<GridResult> CreateWorkbookXML
        (
            IRenveFenDbContext db
            , string calculationType
            , int calculationId
            , LockInfo lockInfo
        )
        {
            var returnStr = await GetWorkbookXML(db, calculationType, calculationId, lockInfo);

            var gridResult = new GridResult();

            gridResult.data = returnStr;
            gridResult.success = true;

            return gridResult;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookAndReportXml.cs
        [TraceLogger]
        public static async Task<string> GetWorkbookXML
        (
            IRenveFenDbContext db
            , string calculationType
            , int calculationID
            , LockInfo lockInfo
        )
        {
            return await Task.Run(async () =>
            {
                var wbs = await db.Workbook.Where(w => w.CalculationType == calculationType
                                                   && w.Active == true
                                                   && w.Deleted == false
                                                   && w.CalculationID == calculationID).ToListAsync();
                var channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
                var loadTask = WaitOperationUpdateChannel.CreateMeasuredTask("Loading workbook(s)...", wbs.Count);
                await channel.SendUpdateAsync(loadTask);
                var workbooks = new List<RenveFen.Data.Workbook>();
                // Each workbook is loaded again with its FaceAccounts included, because the first
                // query did not load them.
                foreach (var it in Enumerable.Range(0, wbs.Count))
                {
                    await channel.SendUpdateAsync(loadTask.UpdateTask("Loading workbook " + wbs[it].WorkbookName, it + 1));
                    int workbookId = wbs[it].WorkbookID;
                    var subWorkbook = db.Workbook.
                        Include(w => w.FaceAccounts).
                        SingleOrDefault(w => w.WorkbookID == workbookId);
                    workbooks.Add(subWorkbook);
                }
                
                var latestReport = GetLatestGridResult(db, calculationType, calculationID);

                var workbookSheets = db.Workbook.Where(w => w.CalculationType == calculationType
                    && w.Active == true
                    && w.Deleted == false
                    && w.CalculationID == calculationID)
                    .Select(w => w.SheetName).ToArray();

                // When rendering is ignored the array stays filled with default entries whose
                // Value is null, so the merge loop below skips them all.
                var cachedWorkbooks = new KeyValuePair<int, RenderedWorkbookContainer>[workbooks.Count];

                if (!RenderingTask.Ignored)
                {
                    cachedWorkbooks = await Utility.GetMergedWorkbook
                    (
                        calculationType,
                        calculationID,
                        workbooks,
                        workbookSheets,
                        latestReport,
                        lockInfo
                    );
                }
                var mergedReport = (ReportTemplate.Unwrap(latestReport) as MergedReport);
                var oldMergedReport = mergedReport;

                Utility.CacheReport(CurrentUser.SessionID, mergedReport, Constants.LatestReportNameString);

                if (!RenderingTask.Ignored)
                {
                    Utility.CacheWorkbook(CurrentUser.SessionID, oldMergedReport, Constants.LatestReportNameString);

                    // This only checks whether a filter operator set already exists for the sheet.
                    // When none exists, each merged workbook saves its table filter.
                    var opSet = db.FilterOperatorSets.SingleOrDefault(ss => ss.SheetID == mergedReport.WorkbookID) is not null;
                    await db.SaveChangesAsync();

                    var mergeTask = WaitOperationUpdateChannel.CreateMeasuredTask("Merging workbooks", cachedWorkbooks.Length);
                    await channel.SendUpdateAsync(mergeTask);

                    Merger<string[], string> merger = new Merger<string[], string>();
                    var leftSourceRows = new List<string[]>();
                    int step = 0;

                    foreach (var wb in cachedWorkbooks)
                    {
                        var workbookContainer = wb.Value;

                        await channel.SendUpdateAsync(mergeTask.UpdateTask($"Sheet {wb.Key}...", ++step));
                        if (workbookContainer is not null)
                        {
                            var mergePlanRows = PrepareMergingPlan(merger, leftSourceRows, workbookContainer.RenderedWorkbook);
                            MergeWorkbook(mergedReport, leftSourceRows, mergePlanRows, GetAddedSheetName(mergedReport.SheetName, mergedReport.WorkbookID), mergedReport.OriginalSelectedColumns, workbookContainer);
                            if (!opSet) workbookContainer.RenderedWorkbook.Tables[0].SaveFilter(mergedReport.CalculationType);
                        }
                    }
                }
                // Deleted-but-kept row indices are cleared before serializing, so they are not
                // sent back with the report.
                if (mergedReport.DeletedButKeptRowIndices is not null) mergedReport.DeletedButKeptRowIndices.Clear();
                return Utility.CompressString(JsonConvert.SerializeObject(mergedReport, Utility.CreateDefaultJsonSerializer()));
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookDownloadAndLog.cs
        [TraceLogger]
        public static async Task<RenveFen.Data.Workbook> GetWorkbookForDownload(IRenveFenDbContext db, string calculationType, int calculationId)
        {
            var wbook = await db.Workbook.FirstOrDefaultAsync(w => w.CalculationType == calculationType
                                                                && w.Active
                                                                && !w.Deleted
                                                                && w.CalculationID == calculationId);
            if (wbook is null) return null;
            await wbook.CompleteImport(calculationType, calculationId);
            var sheet = Utility.CreateReportFromString<string[][]>(wbook.Worksheet);
            // get merged data for sheet
            MergedReport mergedReportResult = await Utility.GetMergedSheetData
            (
                calculationType,
                calculationId,
                wbook.WorkbookID,
                wbook.SheetName,
                sheet,
                null,
                false
            );

            await MergeDataToeWorkbook(mergedReportResult, wbook);

            return wbook;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.ReportRowsAndWorkbookLookup.cs
        [TraceLogger]
        public static async Task<Dictionary<int, string>> GetAllWorkbooksForCompany(IRenveFenDbContext db, int companyId)
        { 
            //Gets only one for each calculation type, because normally that will only be one at the moment.
            RenveFen.Data.Workbook wbook = await db.Workbook.OrderBy(w => w.WorkbookID)
                .FirstOrDefaultAsync(w => w.CalculationType == Constants.ACCRUAL_ENTRY_CODE
                                       && w.CalculationID == companyId
                                       && w.Active
                                       && !w.Deleted);
            RenveFen.Data.Workbook prov_wbook = await db.Workbook.OrderBy(w => w.WorkbookID)
                .FirstOrDefaultAsync(w => w.CalculationType == Constants.PROVISIONAL_CALCULATION_CODE
                                       && w.CalculationID == companyId
                                       && w.Active
                                       && !w.Deleted);
            RenveFen.Data.Workbook taxreturn_wbook = await db.Workbook.OrderBy(w => w.WorkbookID)
                .FirstOrDefaultAsync(w => w.CalculationType == Constants.TAX_RETURN_CALCULATION_CODE
                                       && w.CalculationID == companyId
                                       && w.Active
                                       && !w.Deleted);

            Dictionary<int, string> xml_workbooks = new Dictionary<int, string>();
            if (wbook is not null)
            {
                await wbook.CompleteImport(Constants.ACCRUAL_ENTRY_CODE, companyId);
                xml_workbooks.Add(1, wbook.Worksheet);
            }
            if (prov_wbook is not null)
            {
                await prov_wbook.CompleteImport(Constants.PROVISIONAL_CALCULATION_CODE, companyId);
                xml_workbooks.Add(2, prov_wbook.Worksheet);
            }
            if (taxreturn_wbook is not null)
            {
                await taxreturn_wbook.CompleteImport(Constants.TAX_RETURN_CALCULATION_CODE, companyId);
                xml_workbooks.Add(3, taxreturn_wbook.Worksheet);
            }

            return xml_workbooks;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.GetWorkbooksAndAttachments.cs
        [TraceLogger]
        public static async Task<Dictionary<int, string>> GetAllWorkbooksForCompanyWithDatasheets(IRenveFenDbContext db, int CompanyID)
        {
            var workbooks = await db.Workbook.Where(w => w.CompanyID == CompanyID && w.Active && !w.Deleted).ToListAsync();

            if (workbooks is null)
            {
                return null;
            }
            // x is decremented after RemoveAt so the element that shifts into the removed slot is
            // not skipped. Workbooks whose import does not complete are dropped unless they are
            // locked.
            for (int x = 0; x < workbooks.Count; x++)
            {
                if (!await workbooks[x].CompleteImport(workbooks[x].CalculationType, workbooks[x].CalculationID) && !workbooks[x].Locked)
                {
                    workbooks.RemoveAt(x--);
                }
            }

            Dictionary<int, string> xml_workbooks = new Dictionary<int, string>();
            if (workbooks is not null)
            {
                foreach (var sheet in workbooks)
                {
                    var sheet2 = Utility.CreateReportFromString<string[][]>(sheet.Worksheet);
                    var reportTemplate = Utility.CreateReportFromString<ReportTemplate.RepType>(sheet.ColumnDefinition.GetMergedReportXML());

                    var mergedSheet = reportTemplate.PadRows(sheet2, ReportTemplate.PadType.Bottom, 0);

                    if (mergedSheet.data is not null) sheet.Worksheet = Utility.SerializeObject(Utility.GetBytes(mergedSheet.data));
                    if (mergedSheet.totalCount is not null) sheet.WorksheetRowCount = mergedSheet.totalCount.GetValueOrDefault(0);
                    if (mergedSheet.error is not null) sheet.WorksheetErrorText = mergedSheet.error;
                }

                xml_workbooks.Add(1, JsonConvert.SerializeObject(workbooks));
            }

            return xml_workbooks;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookDownloadAndLog.cs
        [TraceLogger]
        public static async Task<Dictionary<int, string>> GetWorkbookLogHistory(IRenveFenDbContext db, int workbookID)
        {
            Dictionary<int, string> logDictionary = new Dictionary<int, string>();

            List<RenveFen.Data.WorkbookLog> logs;

            var workbook = await db.Workbook.FirstOrDefaultAsync(wb => wb.WorkbookID == workbookID);

            if (workbook is not null)
            {
                // Grab the last 100 logs
                logs = await db.WorkbookLog.AsNoTracking().Where(wl => wl.WorkbookID == workbook.WorkbookID).OrderByDescending(wl => wl.WorkbookLogID).Take(100).ToListAsync();

                foreach (var item in logs)
                {
                    var diffSheet = item.ChangeSheetBlock is not null ? JsonConvert.DeserializeObject<string[][]>(item.ChangeSheetBlock) : null;

                    // Fields are pipe-separated in a fixed order, so a reader splits on "|" by
                    // position. A pipe inside a value would shift every field after it.
                    logDictionary.Add(item.WorkbookLogID,
                        item.ChangedColumn + (string.IsNullOrWhiteSpace(item.ChangedValue) ? "" : ":" + item.ChangedValue)
                        + "|" + item.DateChanged.ToString()
                        + "|" + item.ChangedBy
                        + "|" + item.LogType
                        + "|" + (diffSheet is null ? 0 : diffSheet.Length - 1)
                        + "|" + CompressionLogic.GetStringFromBytes(CompressionLogic.CompressionType.Streamed, CompressionLogic.CompressionMode.Compress, Utility.GetBytes(diffSheet))
                        + "|" + item.StatusID
                    );
                }

            }

            return logDictionary;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from WorkbookLogic.WorkbookDownloadAndLog.cs
        [TraceLogger]
        public static async Task<string> GetWorkbookLogBlock(IRenveFenDbContext db, int blockID)
        {
            var log = await db.WorkbookLog
                .FirstOrDefaultAsync(c => c.WorkbookLogID == blockID);
            if (log?.ChangeSheetBlock is null) return null;
            return await log.ChangeSheetBlock.Decompress();
        }
#endif

        [TraceLogger]
        private static string GetCalculationTypeNameFromCode(string code)
        {
            return code switch
            {
                CALCULATION_TYPE_TAXRETURN => "Tax Return",
                CALCULATION_TYPE_ACCRUAL => "Accrual", 
                CALCULATION_TYPE_PROVISIONAL => "Provisional",
                _ => code
            };
        }
    }
}
