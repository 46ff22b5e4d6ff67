using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Spreadsheet-binding-agnostic part of autofit: only row indexes
    /// that lie within the populated row count are kept, so rows past
    /// the last content row are never measured.
    /// </summary>
    public static class WorkbookAutoFitPlanner
    {
        static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(WorkbookAutoFitPlanner));

        /// <summary>
        /// Filter a stream of row indexes down to content rows and
        /// group contiguous indexes into (startIndex, endIndex)
        /// pairs. An empty list means no captured row lies within
        /// the content and the caller can skip the autofit pass
        /// entirely.
        /// </summary>
        /// <param name="totalRowCount">
        /// How many rows the content spans.
        /// </param>
        /// <param name="rowIndexesNeedingAutoFit">
        /// 0-based row indexes to autofit.
        /// </param>
        public static List<RowRange> BuildRowRanges(
            int                  totalRowCount,
            IEnumerable<int>     rowIndexesNeedingAutoFit)
        {
            // Out-of-range, negative and duplicate indexes are dropped and the rest sorted, so the
            // loop below sees a strictly increasing list.
            var validIndexes = rowIndexesNeedingAutoFit
                .Where(index => index >= 0 && index < totalRowCount)
                .Distinct()
                .OrderBy(index => index)
                .ToList();

            var ranges = new List<RowRange>();

            // Empty or entirely out-of-range input yields an empty list, never null.
            if (validIndexes.Count == 0)
                return ranges;

            var rangeStart    = validIndexes[0];
            var rangeEnd      = rangeStart;

            for (var i = 1; i < validIndexes.Count; i++)
            {
                var current = validIndexes[i];

                // Only an index exactly one past the current end extends the range; any gap closes
                // it. For 2,3,4,7,8 the result is (2,4) and (7,8).
                if (current == rangeEnd + 1)
                {
                    rangeEnd = current;

                    continue;
                }

                ranges.Add(new RowRange(rangeStart, rangeEnd));

                rangeStart = current;
                rangeEnd   = current;
            }

            // The range still open when the loop ends is added here; without this the last group
            // would be lost.
            ranges.Add(new RowRange(rangeStart, rangeEnd));

            return ranges;
        }

        /// <summary>
        /// StartIndex and EndIndex are both inclusive, so a single row has equal values.
        /// </summary>
        public sealed class RowRange
        {
            public RowRange(int startIndex, int endIndex)
            {
                StartIndex = startIndex;
                EndIndex   = endIndex;
            }

            public int StartIndex { get; }

            public int EndIndex   { get; }
        }
    }
}
