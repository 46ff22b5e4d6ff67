/*
 * Groups merged output rows into runs that can be bulk-copied from the source sheet unchanged. A
 * row qualifies only if it maps to an in-range source row, has no custom fill, has a non-blank
 * key, and matches its source row in every selected column. BuildCopyRuns walks the output rows in
 * order and extends the last run while both destination and source indexes advance by one. Any row
 * that does not qualify ends the current run.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Utilities
{
    public static class WorkbookMergeRowPlanner
    {
        /// <summary>
        /// One planned output row: its final field values, the source row it came from (null if
        /// none), and whether it carries its own fill.
        /// </summary>
        public sealed class RowWriteState
        {
            public RowWriteState(string[] fields, int? originalRowIndex, bool hasCustomFill)
            {
                Fields = fields;
                OriginalRowIndex = originalRowIndex;
                HasCustomFill = hasCustomFill;
            }

            public string[] Fields { get; }

            public int? OriginalRowIndex { get; }

            public bool HasCustomFill { get; }
        }

        /// <summary>
        /// Maps RowCount consecutive destination rows onto consecutive source rows starting at
        /// SourceStartIndex; instances are immutable, so growing a run replaces it.
        /// </summary>
        public sealed class RowCopyRun
        {
            public RowCopyRun(int destinationStartIndex, int sourceStartIndex, int rowCount)
            {
                DestinationStartIndex = destinationStartIndex;
                SourceStartIndex = sourceStartIndex;
                RowCount = rowCount;
            }

            public int DestinationStartIndex { get; }

            public int SourceStartIndex { get; }

            public int RowCount { get; }
        }

        public static List<RowCopyRun> BuildCopyRuns(
            IReadOnlyList<string[]> sourceRows,
            IReadOnlyList<RowWriteState> outputRows,
            IReadOnlyList<int> selectedColumns,
            int keyColumn)
        {
            var runs = new List<RowCopyRun>();
            RowCopyRun currentRun = null;

            for (var destinationIndex = 0;destinationIndex < outputRows.Count;destinationIndex++)
            {
                var rowState = outputRows[destinationIndex];
                // A row that fails the check clears currentRun, so no run can span it.
                if (!CanCopySourceRowAsIs(sourceRows,rowState,selectedColumns,keyColumn))
                {
                    currentRun = null;
                    continue;
                }

                // OriginalRowIndex is non-null here, because CanCopySourceRowAsIs rejects null.
                var originalRowIndex = rowState.OriginalRowIndex ?? -1;
                // Example: output rows 0, 1, 2 from source rows 5, 6, 8 give run (0,5,1), which
                // grows to (0,5,2); 5+2 is 7, not 8, so row 2 starts run (2,8,1).
                if (currentRun != null &&
                    currentRun.DestinationStartIndex + currentRun.RowCount == destinationIndex &&
                    currentRun.SourceStartIndex + currentRun.RowCount == originalRowIndex)
                {
                    currentRun = new RowCopyRun(
                        currentRun.DestinationStartIndex,
                        currentRun.SourceStartIndex,
                        currentRun.RowCount + 1);
                    // The run being grown is always the last one added, so it is replaced in
                    // place.
                    runs[runs.Count - 1] = currentRun;
                    continue;
                }

                currentRun = new RowCopyRun(destinationIndex,originalRowIndex,1);
                runs.Add(currentRun);
            }

            return runs;
        }

        private static bool CanCopySourceRowAsIs(
            IReadOnlyList<string[]> sourceRows,
            RowWriteState rowState,
            IReadOnlyList<int> selectedColumns,
            int keyColumn)
        {
            // Rows with no source or with custom fill must be written cell by cell.
            if (rowState.OriginalRowIndex == null || rowState.HasCustomFill)
            {
                return false;
            }

            var sourceRowIndex = rowState.OriginalRowIndex.Value;
            if (sourceRowIndex < 0 || sourceRowIndex >= sourceRows.Count)
            {
                return false;
            }

            if (HasBlankKeyValue(rowState.Fields,keyColumn))
            {
                return false;
            }

            var sourceFields = sourceRows[sourceRowIndex];
            foreach (var columnIndex in selectedColumns)
            {
                // Null values and columns past the end of an array both compare as empty text; the
                // ordinal comparison is case-sensitive.
                var sourceValue = columnIndex < sourceFields.Length ? sourceFields[columnIndex] ?? string.Empty : string.Empty;
                var targetValue = columnIndex < rowState.Fields.Length ? rowState.Fields[columnIndex] ?? string.Empty : string.Empty;
                if (!string.Equals(sourceValue,targetValue,StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool HasBlankKeyValue(string[] fields, int keyColumn)
        {
            // A key column outside the row counts as blank, which blocks copying.
            if (keyColumn < 0 || keyColumn >= fields.Length)
            {
                return true;
            }

            return string.IsNullOrWhiteSpace(fields[keyColumn]);
        }

    }
}
