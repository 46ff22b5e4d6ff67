using System;
using System.Threading;
using DevExpress.Spreadsheet;
using DevExpress.Utils;

namespace RenveFen.Logic.Imports
{
    /// <summary>
    /// Provides utilities for reducing worksheet size when generating reports.
    /// </summary>
    public static class WorksheetOptimizationExtensions
    {
        /// <summary>
        /// Optimises the worksheet by clearing unused content and formatting when appropriate.
        /// </summary>
        /// <param name="worksheet">Worksheet to optimise.</param>
        /// <returns>True when an optimisation was applied, otherwise false.</returns>
        public static bool OptimiseWorksheetIfPossible(this Worksheet worksheet)
        {
            // The analysis and the clearing are split so callers can inspect the summary first.
            // Here the summary is applied straight away only when it reports reclaimable cells.
            var summary = worksheet.AnalyzeOptimizations();
            if (!summary.HasIssues)
            {
                return false;
            }

            worksheet.ApplyOptimizations(summary);
            return true;
        }

        /// <summary>
        /// Determines which regions of the worksheet can be reclaimed.
        /// </summary>
        public static WorksheetOptimizationSummary AnalyzeOptimizations(
            this Worksheet worksheet,
            CancellationToken cancellationToken = default)
        {
            // Cancellation is checked around each range lookup, because these calls can scan the
            // whole sheet.
            cancellationToken.ThrowIfCancellationRequested();
            var usedRange = worksheet.GetUsedRange();
            cancellationToken.ThrowIfCancellationRequested();
            var dataRange = worksheet.GetDataRange();
            cancellationToken.ThrowIfCancellationRequested();

            int usedTop = usedRange.TopRowIndex;
            int usedBottom = usedRange.BottomRowIndex;
            int usedLeft = usedRange.LeftColumnIndex;
            int usedRight = usedRange.RightColumnIndex;

            int dataBottom = dataRange.BottomRowIndex;
            int dataRight = dataRange.RightColumnIndex;

            int dataTopRowIndex = dataRange.TopRowIndex;
            int dataLeftColumnIndex = dataRange.LeftColumnIndex;

            // The data range counts as empty only when it shrinks to a single cell with neither
            // display text nor a formula. A lone cell holding real content fails the text or
            // formula test and is kept.
            bool hasNoData = string.IsNullOrWhiteSpace(dataRange[0].DisplayText) &&
                             string.IsNullOrWhiteSpace(dataRange[0].FormulaInvariant) &&
                             dataTopRowIndex == dataBottom &&
                             dataLeftColumnIndex == dataRange.RightColumnIndex;

            int cellCount;
            if (hasNoData)
            {
                // Every cell in the used range counts as reclaimable. A blank sheet always reports
                // at least one cell, so it always has issues.
                cellCount = (usedBottom - usedTop + 1) * (usedRight - usedLeft + 1);
                var summaryEmpty = new WorksheetOptimizationSummary(
                    worksheet.Name,
                    cellCount,
                    usedTop,
                    usedBottom,
                    usedLeft,
                    usedRight,
                    usedTop - 1,
                    usedLeft - 1);

                return summaryEmpty;
            }
            else
            {
                // A zero or negative difference means the data reaches the used edge on that side,
                // so nothing is counted for it.
                int rowsToClear = usedBottom - dataBottom;
                int columnsToClear = usedRight - dataRight;
                cellCount = 0;
                if (rowsToClear > 0)
                {
                    // Surplus rows span the full used width.
                    cellCount += rowsToClear*(usedRight - usedLeft + 1);
                }
                if (columnsToClear > 0)
                {
                    // Surplus columns stop at dataBottom so the bottom-right corner is not counted
                    // twice. For example, with used rows 0–9 and columns 0–5, and data ending at
                    // row 6 and column 3: 3 rows × 6 = 18, plus 2 columns × 7 = 14, for a total of
                    // 32.
                    cellCount += columnsToClear*(dataBottom - usedTop + 1);
                }

                var summaryBase = new WorksheetOptimizationSummary(
                    worksheet.Name,
                    cellCount,
                    usedTop,
                    usedBottom,
                    usedLeft,
                    usedRight,
                    dataBottom,
                    dataRight);

                return summaryBase;
            }
        }

        /// <summary>
        /// Applies the recommended optimisation to the worksheet.
        /// </summary>
        public static void ApplyOptimizations(
            this Worksheet worksheet,
            WorksheetOptimizationSummary summary)
        {
            // Returns early when nothing is reclaimable, so batch mode is never entered for a
            // no-op.
            if (!summary.HasIssues)
            {
                return;
            }

            ((IBatchUpdateable)worksheet.Workbook).BeginUpdate();
            // The workbook is held in a batch update so the clears apply as one change. The
            // finally block ends the batch even when a clear throws.
            try
            {
                // This matches only the blank-sheet summary, whose meaningful indices lie before
                // the used start. The whole used range is cleared.
                if (summary.MeaningfulBottomRowIndex < summary.UsedTopRowIndex ||
                    summary.MeaningfulRightColumnIndex < summary.UsedLeftColumnIndex)
                {

                    ClearRange(worksheet.Range.FromLTRB(
                        summary.UsedLeftColumnIndex,
                        summary.UsedTopRowIndex,
                        summary.UsedRightColumnIndex,
                        summary.UsedBottomRowIndex));
                }
                else
                {
                    // Below the data, full rows are cleared across the used width, matching the
                    // row term of the cell count.
                    if (summary.UsedBottomRowIndex > summary.MeaningfulBottomRowIndex)
                    {
                        ClearRange(worksheet.Range.FromLTRB(
                            summary.UsedLeftColumnIndex,
                            summary.MeaningfulBottomRowIndex + 1,
                            summary.UsedRightColumnIndex,
                            summary.UsedBottomRowIndex));
                    }

                    if (summary.UsedRightColumnIndex > summary.MeaningfulRightColumnIndex)
                    {
                        // To the right of the data, clearing stops at the meaningful bottom row.
                        // The bottom block above already covers the rows under it.
                        ClearRange(worksheet.Range.FromLTRB(
                            summary.MeaningfulRightColumnIndex + 1,
                            summary.UsedTopRowIndex,
                            summary.UsedRightColumnIndex,
                            summary.MeaningfulBottomRowIndex));
                    }
                }
            }
            finally
            {
                ((IBatchUpdateable)worksheet.Workbook).EndUpdate();
            }
        }

        private static void ClearRange(CellRange range)
        {
            // Contents are cleared first and formats second. Clearing only the contents would
            // leave formatted cells that still extend the used range.
            DevExpress.Spreadsheet.RangeExtensions.ClearContents(range);
            DevExpress.Spreadsheet.RangeExtensions.ClearFormats(range);
        }
    }

    /// <summary>
    /// Describes where the usable worksheet content currently lives and which
    /// areas can be reclaimed by trimming the used range.
    /// </summary>
    public sealed class WorksheetOptimizationSummary
    {
        public WorksheetOptimizationSummary(
            string worksheetName,
            int optimizableCellCount,
            int usedTopRowIndex,
            int usedBottomRowIndex,
            int usedLeftColumnIndex,
            int usedRightColumnIndex,
            int meaningfulBottomRowIndex,
            int meaningfulRightColumnIndex)
        {
            WorksheetName = worksheetName;
            OptimizableCellCount = optimizableCellCount;
            UsedTopRowIndex = usedTopRowIndex;
            UsedBottomRowIndex = usedBottomRowIndex;
            UsedLeftColumnIndex = usedLeftColumnIndex;
            UsedRightColumnIndex = usedRightColumnIndex;
            MeaningfulBottomRowIndex = meaningfulBottomRowIndex;
            MeaningfulRightColumnIndex = meaningfulRightColumnIndex;
        }

        /// <summary>
        /// Name of the worksheet represented by the summary.
        /// </summary>
        public string WorksheetName { get; }

        /// <summary>
        /// Count of cells that can be reclaimed.
        /// </summary>
        public int OptimizableCellCount { get; }

        /// <summary>
        /// Index of the first row of the used range.
        /// </summary>
        public int UsedTopRowIndex { get; }

        /// <summary>
        /// Index of the last row of the used range.
        /// </summary>
        public int UsedBottomRowIndex { get; }

        /// <summary>
        /// Index of the first column of the used range.
        /// </summary>
        public int UsedLeftColumnIndex { get; }

        /// <summary>
        /// Index of the last column of the used range.
        /// </summary>
        public int UsedRightColumnIndex { get; }

        /// <summary>
        /// Index of the final row containing visible content.
        /// </summary>
        public int MeaningfulBottomRowIndex { get; }

        /// <summary>
        /// Index of the final column containing visible content.
        /// </summary>
        public int MeaningfulRightColumnIndex { get; }

        /// <summary>
        /// Determines if the worksheet exposes potential space savings.
        /// </summary>
        public bool HasIssues
        {
            get
            {
                // A count of zero means the used range ends exactly at the data.
                return OptimizableCellCount > 0;
            }
        }
    }
}
