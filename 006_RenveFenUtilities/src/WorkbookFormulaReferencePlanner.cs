/*
 * Decides whether a cell formula points at rows on one sheet that a row reorder moves or drops,
 * and rewrites those references to the rows' new positions. Each public entry first walks the
 * DevExpress parsed expression and falls back to a regex scan of the formula text when there is no
 * parsed form or it throws. Row maps are keyed by one-based original row numbers, so the
 * zero-based indexes from the expression API are shifted by one on the way in and out. Sheet names
 * are compared after stripping formula quoting, case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Formulas;

namespace RenveFen.Utilities
{
    public static class WorkbookFormulaReferencePlanner
    {
        /// <summary>
        /// Returns true when any reference to the target sheet covers a row that is missing from
        /// the map or maps to a different number. sortedOriginalRows must be ascending and free of
        /// repeats, because RangeContainsAffectedRows counts its entries by binary search; when it
        /// is null or empty, only the text scan runs.
        /// </summary>
        public static bool FormulaReferencesAffectedRows(
            Cell cell,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            IReadOnlyList<int> sortedOriginalRows,
            Regex cellAddressRegex
        )
        {
            if (cell == null || !cell.HasFormula)
                return false;

            // Any exception from the parsed path is swallowed, so the text scan below still gives
            // an answer.
            try
            {
                if (sortedOriginalRows != null && sortedOriginalRows.Count > 0)
                {
                    var parsedExpression = cell.ParsedExpression;
                    if (parsedExpression != null)
                    {
                        foreach (var range in parsedExpression.GetRanges())
                        {
                            // Ranges with no worksheet or on another sheet cannot touch the
                            // reordered rows.
                            if (range == null || range.Worksheet == null ||
                                !SheetNamesEqual(range.Worksheet.Name, targetSheetName))
                                continue;

                            // GetRanges reports zero-based row indexes, while the map and the
                            // sorted list use one-based rows.
                            int rangeStart = range.TopRowIndex + 1;
                            int rangeEnd = range.BottomRowIndex + 1;

                            if (RangeContainsAffectedRows(rangeStart, rangeEnd, originalRowToNewRow, sortedOriginalRows))
                                return true;
                        }

                        // ParsedExpression is authoritative. It also covers whole-column and whole-row references
                        // such as A:A, $1:$2, and SUM(A:C).
                        return false;
                    }
                }
            }
            catch
            {
                // If the formula cannot be parsed for this row operation, fall back to the text formula.
            }

            // Reached when the sorted list is null or empty, the parsed expression is null, or
            // parsing threw.
            return FormulaReferencesAffectedRows(cell.Formula, targetSheetName, originalRowToNewRow, cellAddressRegex);
        }

        /// <summary>
        /// Group 1 of each match is read as the sheet name and group 3 as the row token. With the
        /// map {4→4}, a reference to row 4 is unaffected, while row 6 (unmapped) or a row mapped
        /// elsewhere makes the result true.
        /// </summary>
        public static bool FormulaReferencesAffectedRows(
            string formula,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            Regex cellAddressRegex
        )
        {
            return cellAddressRegex.Matches(formula)
                .Cast<Match>()
                .Where(match => SheetNamesEqual(match.Groups[1].Value, targetSheetName))
                .Select(match => ParseRowNumber(match.Groups[3].Value))
                .Any(originalRow => !originalRowToNewRow.TryGetValue(originalRow, out int newRow) || newRow != originalRow);
        }

        /// <summary>
        /// A null cell yields an empty string, and a cell without a formula yields its Formula as
        /// is. Otherwise the text comes from the modified expression tree, or from the text rewrite
        /// when there is no tree or the tree path throws.
        /// </summary>
        public static string RewriteFormulaReferences(
            Cell cell,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            Regex cellAddressRegex,
            string rewrittenSheetName
        )
        {
            if (cell == null || !cell.HasFormula)
                return cell == null ? string.Empty : cell.Formula;

            try
            {
                var parsedExpression = cell.ParsedExpression;
                if (parsedExpression == null || parsedExpression.Expression == null)
                    return RewriteFormulaReferences(cell.Formula, targetSheetName, originalRowToNewRow, cellAddressRegex, rewrittenSheetName);

                // The result is assigned back because a cell reference node can be replaced by a
                // new object, such as a #REF error expression.
                parsedExpression.Expression = RewriteExpression(
                    parsedExpression.Expression,
                    cell.Worksheet.Workbook,
                    targetSheetName,
                    originalRowToNewRow,
                    rewrittenSheetName
                );

                return parsedExpression.ToString();
            }
            catch
            {
                return RewriteFormulaReferences(cell.Formula, targetSheetName, originalRowToNewRow, cellAddressRegex, rewrittenSheetName);
            }
        }

        /// <summary>
        /// Counts the sorted rows inside [startRow, endRow]. Example: with rows [2,3,4,5], range
        /// 3..4 gives first=1, last=3, count 2, which equals the 2 expected rows, so each row's
        /// mapping is then checked. Range 1..4 gives a count of 3 against 4 expected and returns
        /// true at once.
        /// </summary>
        private static bool RangeContainsAffectedRows(
            int startRow,
            int endRow,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            IReadOnlyList<int> sortedOriginalRows
        )
        {
            // An inverted range holds no rows.
            if (endRow < startRow)
                return false;

            int first = LowerBound(sortedOriginalRows, startRow);
            int last = UpperBound(sortedOriginalRows, endRow);
            int count = last - first;
            int expectedCount = endRow - startRow + 1;

            // A partial whole-column/whole-row overlap still must be planned so it can be refreshed after sorting.
            if (count != expectedCount)
                return true;

            for (int i = first; i < last; i++)
            {
                int originalRow = sortedOriginalRows[i];
                if (!originalRowToNewRow.TryGetValue(originalRow, out int newRow) || newRow != originalRow)
                    return true;
            }

            return false;
        }

        private static bool SheetNamesEqual(string left, string right)
        {
            return string.Equals(NormalizeSheetName(left), NormalizeSheetName(right), StringComparison.Ordinal);
        }

        /// <summary>
        /// Matches are replaced from the rightmost one leftward, so a replacement of a different
        /// length never shifts the index of a match that is still pending.
        /// </summary>
        private static string RewriteFormulaReferences(
            string formula,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            Regex cellAddressRegex,
            string rewrittenSheetName
        )
        {
            foreach (Match match in cellAddressRegex.Matches(formula).Cast<Match>().OrderByDescending(m => m.Index).ToList())
            {
                if (!SheetNamesEqual(match.Groups[1].Value, targetSheetName))
                    continue;

                string rowToken = match.Groups[3].Value;
                bool rowAbsolute = rowToken.StartsWith("$", StringComparison.Ordinal);
                int originalRow = ParseRowNumber(rowToken);

                string replacement;
                // Example: with target Data, rewrittenSheetName Sorted and the map {5→2},
                // "Data!B$5" becomes "Sorted!B$2". The column text and the row's $ are kept.
                if (originalRowToNewRow.TryGetValue(originalRow, out int newRow))
                {
                    replacement = $"{rewrittenSheetName}!{match.Groups[2].Value}{(rowAbsolute ? "$" : string.Empty)}{newRow}";
                }
                else
                {
                    // A row with no entry in the map no longer exists after the reorder, so the
                    // whole match becomes an error literal.
                    replacement = "#REF!";
                }

                var group = match.Groups[0];
                formula = formula
                    .Remove(group.Index, group.Length)
                    .Insert(group.Index, replacement);
            }

            return formula;
        }

        /// <summary>
        /// Recurses through operators and function arguments, changing those nodes in place. Any
        /// other node type is returned unchanged.
        /// </summary>
        private static IExpression RewriteExpression(
            IExpression expression,
            IWorkbook workbook,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            string rewrittenSheetName
        )
        {
            if (expression == null)
                return null;

            if (expression is CellReferenceExpression cellReference)
                return RewriteCellReferenceExpression(cellReference, workbook, targetSheetName, originalRowToNewRow, rewrittenSheetName);

            if (expression is BinaryOperatorExpression binary)
            {
                binary.LeftExpression = RewriteExpression(binary.LeftExpression, workbook, targetSheetName, originalRowToNewRow, rewrittenSheetName);
                binary.RightExpression = RewriteExpression(binary.RightExpression, workbook, targetSheetName, originalRowToNewRow, rewrittenSheetName);
                return binary;
            }

            if (expression is UnaryOperatorExpression unary)
            {
                unary.InnerExpression = RewriteExpression(unary.InnerExpression, workbook, targetSheetName, originalRowToNewRow, rewrittenSheetName);
                return unary;
            }

            if (expression is FunctionExpressionBase function)
            {
                for (int i = 0; i < function.InnerExpressions.Count; i++)
                    function.InnerExpressions[i] = RewriteExpression(function.InnerExpressions[i], workbook, targetSheetName, originalRowToNewRow, rewrittenSheetName);
                return function;
            }

            return expression;
        }

        private static IExpression RewriteCellReferenceExpression(
            CellReferenceExpression expression,
            IWorkbook workbook,
            string targetSheetName,
            IReadOnlyDictionary<int, int> originalRowToNewRow,
            string rewrittenSheetName
        )
        {
            // References without an explicit sheet reference are never changed.
            if (!SheetReferenceMatchesTarget(expression.SheetReference, targetSheetName))
                return expression;

            var area = expression.CellArea;
            if (area == null)
                return expression;

            int areaTop = area.TopRowIndex + 1;
            int areaBottom = area.BottomRowIndex + 1;
            // Example: area rows 3..5 that map to 7, 2 and 9 become rows 2..9. The new span can
            // therefore include rows that were outside the original area. Columns stay the same.
            var rewrittenRows = GetRewrittenRowsInRange(areaTop, areaBottom, originalRowToNewRow);

            // If no row of the area survives the reorder, the whole reference becomes #REF.
            if (rewrittenRows.Count == 0)
                return new CellErrorReferenceExpression();

            int newTopRowIndex = rewrittenRows.Min() - 1;
            int newBottomRowIndex = rewrittenRows.Max() - 1;

            // The sheet reference and the expression are cloned, so the original node is not
            // changed by the rename below.
            var sheetReference = expression.SheetReference == null
                ? new SheetReference(workbook, rewrittenSheetName)
                : expression.SheetReference.Clone();

            if (SheetNamesEqual(sheetReference.StartSheetName, targetSheetName))
                sheetReference.StartSheetName = rewrittenSheetName;
            // For a reference over a range of sheets, only the endpoint naming the target is
            // renamed.
            if (!string.IsNullOrEmpty(sheetReference.EndSheetName) && SheetNamesEqual(sheetReference.EndSheetName, targetSheetName))
                sheetReference.EndSheetName = rewrittenSheetName;

            var rewritten = expression.Clone() as CellReferenceExpression;
            rewritten.CellArea = new CellArea(
                area.LeftColumnIndex,
                newTopRowIndex,
                area.RightColumnIndex,
                newBottomRowIndex
            );
            rewritten.SheetReference = sheetReference;

            return rewritten;
        }

        /// <summary>
        /// Same-sheet and current-sheet references are treated as not naming the target, even when
        /// the formula lives on it.
        /// </summary>
        private static bool SheetReferenceMatchesTarget(SheetReference sheetReference, string targetSheetName)
        {
            if (sheetReference == null)
                return false;

            if (sheetReference.Type == SheetReferenceType.SameSheet || sheetReference.Type == SheetReferenceType.CurrentSheet)
                return false;

            if (SheetNamesEqual(sheetReference.StartSheetName, targetSheetName))
                return true;

            return !string.IsNullOrEmpty(sheetReference.EndSheetName) && SheetNamesEqual(sheetReference.EndSheetName, targetSheetName);
        }

        /// <summary>
        /// The loop runs once per row in the range, so a whole-column reference walks every row of
        /// the sheet.
        /// </summary>
        private static List<int> GetRewrittenRowsInRange(
            int startRow,
            int endRow,
            IReadOnlyDictionary<int, int> originalRowToNewRow
        )
        {
            var rewrittenRows = new List<int>();
            for (int originalRow = startRow; originalRow <= endRow; originalRow++)
            {
                if (originalRowToNewRow.TryGetValue(originalRow, out int newRow))
                    rewrittenRows.Add(newRow);
            }
            return rewrittenRows;
        }

        /// <summary>
        /// "'My ''Data'''" becomes "My 'Data'". The length check stops a lone quote from being
        /// stripped to an empty name.
        /// </summary>
        private static string NormalizeSheetName(string sheetName)
        {
            if (sheetName.Length >= 2 && sheetName.StartsWith("'", StringComparison.Ordinal) && sheetName.EndsWith("'", StringComparison.Ordinal))
                return sheetName.Substring(1, sheetName.Length - 2).Replace("''", "'");

            return sheetName;
        }

        /// <summary>
        /// "$12" becomes 12. int.Parse throws on non-digits or on overflow.
        /// </summary>
        private static int ParseRowNumber(string rowToken)
        {
            return int.Parse(rowToken.TrimStart('$'));
        }

        /// <summary>
        /// Returns the first index whose value is at least target, or Count if there is none. For
        /// [2,3,3,5] and target 3 it returns 1.
        /// </summary>
        private static int LowerBound(IReadOnlyList<int> values, int target)
        {
            int low = 0;
            int high = values.Count;
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (values[mid] < target)
                    low = mid + 1;
                else
                    high = mid;
            }
            return low;
        }

        /// <summary>
        /// Returns the first index whose value is greater than target. For [2,3,3,5] and target 3
        /// it returns 3, so UpperBound minus LowerBound counts the values equal to target.
        /// </summary>
        private static int UpperBound(IReadOnlyList<int> values, int target)
        {
            int low = 0;
            int high = values.Count;
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (values[mid] <= target)
                    low = mid + 1;
                else
                    high = mid;
            }
            return low;
        }
    }
}
