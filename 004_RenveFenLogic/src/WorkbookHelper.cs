/*
 * Maintains a report index sheet whose rows each point, through a formula in column A, at cell A1
 * of a source sheet, with a report name in column B. It also holds helpers for attachment marker
 * cells and for rolling balances forward from a grouping sheet. AddReport appends an entry at the
 * first row whose column A is blank. The finders parse those formulas back into sheet names and
 * match them case-insensitively, and the cleanup blanks all but the topmost entry per sheet.
 * Attachment helpers unprotect the sheet around edits and restore protection only when it was on
 * before, while RollBalancesForward copies column C balances into the cells named by column B
 * formulas and then deletes rows with no usable reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using static RenveFen.Utilities.WorkbookUtils;

namespace RenveFen.Logic
{
    public static class WorkbookHelper
    {
        /// <summary>
        /// Gets the report worksheet, creating it if it doesn't exist.
        /// </summary>
        /// <param name="workbook">The workbook.</param>
        /// <returns></returns>
        public static Worksheet GetReportWorksheet(IWorkbook workbook)
        {
            // Looks the index sheet up by this fixed name, or adds it through
            // FindOrAddHiddenSheet, so repeated calls reach the same sheet.
            return FindOrAddHiddenSheet(workbook, "#####REPORTS#####");
        }
        /// <summary>
        /// Finds the first report row on a source sheet.
        /// </summary>
        /// <param name="reportSheet">The report sheet.</param>
        /// <param name="sheet">The sheet.</param>
        /// <returns></returns>
        public static CellRange FindReportRow(Worksheet reportSheet, string sheet)
        {
            // FindReportRows already yields at most the topmost match, so ordering again keeps
            // that row; the result is null when the sheet has no entry.
            CellRange result = FindReportRows(reportSheet, sheet).OrderBy(row => row.TopRowIndex).FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Finds all report rows on a source sheet ordered by their current location.
        /// </summary>
        /// <param name="reportSheet">The report sheet.</param>
        /// <param name="sheet">The sheet.</param>
        /// <returns></returns>
        public static List<CellRange> FindReportRows(Worksheet reportSheet, string sheet)
        {
            // Only the topmost matching row is kept, so the list holds zero or one entry even when
            // several rows reference the same sheet.
            CellRange existingRow = FindAllReportRows(reportSheet, sheet)
                .OrderBy(row => row.TopRowIndex)
                .FirstOrDefault();
            return existingRow == null ? new List<CellRange>() : new List<CellRange> { existingRow };
        }

        /// <summary>
        /// Removes duplicate report rows that point to the same source sheet.
        /// </summary>
        public static int CleanupDuplicateReportRows(Worksheet reportSheet, string sheet)
        {
            // Sorting by row index makes the entry nearest the top the one that survives; with
            // zero or one match nothing is changed and 0 is returned.
            List<CellRange> rows = FindAllReportRows(reportSheet, sheet).OrderBy(row => row.TopRowIndex).ToList();
            if (rows.Count <= 1)
            {
                return 0;
            }

            int deletedRows = 0;
            foreach (CellRange row in rows.Skip(1))
            {
                // Rows are blanked rather than deleted: column A is set to EMPTY with its formula
                // cleared and column B set to EMPTY, so GetReferencedReportSheet returns empty for
                // them and no finder matches them again. For example, matches at rows 3, 7 and 9
                // keep row 3 and return 2.
                row[0, 0].Value = "EMPTY";
                row[0, 0].Formula = string.Empty;
                row[0, 1].Value = "EMPTY";
                deletedRows++;
            }

            return deletedRows;
        }

        /// <summary>
        /// Gets one report row per unique source sheet.
        /// </summary>
        public static List<CellRange> GetUniqueReportRows(Worksheet reportSheet)
        {
            List<CellRange> uniqueRows = new List<CellRange>();
            if (reportSheet == null)
            {
                return uniqueRows;
            }

            CellRange dataRange = reportSheet.GetDataRange();
            if (dataRange == null)
            {
                return uniqueRows;
            }

            // Case-insensitive set, so the first row for a sheet wins and entries for Sales and
            // SALES yield one row; rows whose column A has no formula give an empty name and are
            // skipped.
            HashSet<string> seenSheets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int rowIndex = dataRange.TopRowIndex; rowIndex <= dataRange.BottomRowIndex; rowIndex++)
            {
                CellRange row = reportSheet.Cells[rowIndex, 0];
                string referencedSheet = GetReferencedReportSheet(row);
                if (string.IsNullOrWhiteSpace(referencedSheet) || !seenSheets.Add(referencedSheet))
                {
                    continue;
                }

                uniqueRows.Add(row);
            }

            return uniqueRows;
        }

        /// <summary>
        /// The index of the first row whose first cell holds neither a value nor a formula (0 on an empty sheet),
        /// where AddReport writes the next report entry; blanked ("EMPTY") rows count as used.
        /// </summary>
        private static int GetFirstUnusedRow(Worksheet reportSheet)
        {
            int rowIndex = 0;
            // Scans from row 0 with no upper bound and stops at the first cell with neither value
            // nor formula: entries in rows 0 and 1 give 2, and a blank row 1 above an entry in row
            // 2 gives 1, so gaps are filled first.
            while (!reportSheet.Cells[rowIndex, 0].Value.IsEmpty || !string.IsNullOrEmpty(reportSheet.Cells[rowIndex, 0].Formula))
            {
                rowIndex++;
            }

            return rowIndex;
        }

        /// <summary>
        /// Whether no cell of the row range holds a value or a formula.
        /// </summary>
        private static bool IsRowEmpty(CellRange row)
        {
            // One value or formula in any column makes the row non-empty; a range with zero
            // columns counts as empty.
            for (int columnIndex = 0; columnIndex < row.ColumnCount; columnIndex++)
            {
                if (!row[0, columnIndex].Value.IsEmpty || !string.IsNullOrEmpty(row[0, columnIndex].Formula))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects every column-A cell in the data range whose formula resolves to the given
        /// sheet, in sheet order; a null sheet or a blank name gives an empty list.
        /// </summary>
        private static List<CellRange> FindAllReportRows(Worksheet reportSheet, string sheet)
        {
            List<CellRange> matches = new List<CellRange>();
            if (reportSheet == null || string.IsNullOrWhiteSpace(sheet))
            {
                return matches;
            }

            // Quotes are stripped so that a quoted name such as 'Sheet 1' compares equal to the
            // unquoted name parsed from each formula.
            string normalizedSheetName = RenveFen.Utilities.WorkbookUtils.RemoveQuotes(sheet);
            CellRange dataRange = reportSheet.GetDataRange();
            if (dataRange == null)
            {
                return matches;
            }

            for (int rowIndex = dataRange.TopRowIndex; rowIndex <= dataRange.BottomRowIndex; rowIndex++)
            {
                CellRange row = reportSheet.Cells[rowIndex, 0];
                if (string.Equals(GetReferencedReportSheet(row), normalizedSheetName, StringComparison.OrdinalIgnoreCase))
                {
                    matches.Add(row);
                }
            }

            return matches;
        }

        /// <summary>
        /// Turns a column-A formula back into the sheet name it references, or an empty string when
        /// the cell is null, has no formula, or GetSheetAndCell returns null.
        /// </summary>
        private static string GetReferencedReportSheet(CellRange row)
        {
            if (row == null || string.IsNullOrWhiteSpace(row.Formula))
            {
                return string.Empty;
            }

            // Remove(0, 1) drops the leading equals sign that AddReport writes; the first item of
            // the parsed pair, with quotes removed, is taken as the sheet name.
            var sheetAndCell = WorkbookUtils.GetSheetAndCell(row.Formula.Remove(0, 1));
            return (sheetAndCell != null ? WorkbookUtils.RemoveQuotes(sheetAndCell.Item1) : null) ?? string.Empty;
        }

        /// <summary>
        /// Adds report to the report tab.
        /// </summary>
        /// <param name="reportSheet">The report sheet.</param>
        /// <param name="sheet">The sheet.</param>
        /// <param name="reportName">Name of the report.</param>
        /// <returns></returns>
        public static int AddReport(Worksheet reportSheet, string sheet, string reportName)
        {
            // The name is unquoted before the Worksheets lookup; the entry formula is the absolute
            // address, with sheet name, of A1 on that sheet, which is the form
            // GetReferencedReportSheet later parses.
            string normalizedSheetName = RenveFen.Utilities.WorkbookUtils.RemoveQuotes(sheet);
            int firstUnused = GetFirstUnusedRow(reportSheet);

            var reportSource = WorkbookUtils.AbsoluteAddressWithSheetDevX(reportSheet.Workbook.Worksheets[normalizedSheetName].Cells[0, 0]);
            reportSheet.Cells[firstUnused, 0].Formula = "=" + reportSource;
            reportSheet.Cells[firstUnused, 1].Value = "'" + reportName;

            return firstUnused;
        }

        /// <summary>
        /// Adds the attachment cell.
        /// </summary>
        /// <param name="cellLocation">The cell location.</param>
        /// <param name="comment">The comment.</param>
        /// <param name="workbook">The workbook.</param>
        public static void AddAttachmentCell(string cellLocation, string comment, IWorkbook workbook)
        {
            // Protection state is read before unprotecting so it can be restored afterwards; a
            // sheet that was unprotected stays unprotected.
            var sheetIsProtected = workbook.Worksheets.ActiveWorksheet.IsProtected;
            Cell cell = WorkbookUtils.GetCell(workbook, cellLocation);

            CellValue value = cell.Value;

            // A cell whose value converts to a non-empty string is refused with ServerException,
            // so the marker never overwrites existing content.
            if (value != null && !string.IsNullOrEmpty(Convert.ToString(value)))
                throw new ServerException("Attempt to add attachment to a cell that already contains a value");

            WorkbookUtils.UnprotectSheet(workbook.Worksheets.ActiveWorksheet);
            // The @ marker is written while the cell is unlocked and the cell is locked again, so
            // once protection returns the marker cannot be edited.
            cell.Protection.Locked = false;
            cell.Value = "@";
            cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            cell.Protection.Locked = true;
            if (sheetIsProtected)
                WorkbookUtils.ProtectSheet(workbook.Worksheets.ActiveWorksheet);
        }

        public static void ClearAttachmentCell(CellRange cell)
        {
            var sheetIsProtected = cell.Worksheet.IsProtected;
            WorkbookUtils.UnprotectSheet(cell.Worksheet);
            // Value and comments are cleared under temporary unprotection, and protection is
            // restored only if the sheet had it.
            cell.Value = null;
            cell.ClearComments();
            if (sheetIsProtected)
                WorkbookUtils.ProtectSheet(cell.Worksheet);
        }

        /// <summary>
        /// Each used row of the grouping sheet carries in column B a formula pointing at a source
        /// cell and in column C a balance; balances are written into those source cells and rows
        /// without a usable reference are removed.
        /// </summary>
        public static void RollBalancesForward(IWorkbook workbook)
        {
            var worksheet = WorkbookUtils.GetHiddenGroupingWorksheet(workbook);

            if (worksheet == null)
                return;

            var range = worksheet.GetDataRange();

            var rowsWithData = WorkbookUtils.GetUsedRows(worksheet);

            if (rowsWithData.Count == 0)
                return;

            var emptyRows = new List<CellRange>();

            var sourceAndValue = new Dictionary<string, double>();

            foreach (var row in rowsWithData)
            {
                //check add row as empty if whole row is empty
                if (IsRowEmpty(row))
                {
                    emptyRows.Add(row);
                    continue;
                }

                // Remove(0, 1) drops the equals sign so the key is the bare address, e.g.
                // =Sheet1!$C$5 gives Sheet1!$C$5; a later row with the same address overwrites the
                // earlier balance.
                string referencedCell = Convert.ToString(row[0, 1].Formula).Remove(0, 1);

                if (referencedCell.Contains("#REF") || referencedCell == "EMPTY")
                {
                    emptyRows.Add(row);
                    continue;
                }

                // The numeric value of column C is the balance, e.g. 120 stored under Sheet1!$C$5.
                double balance = row[0, 2].Value.NumericValue;

                sourceAndValue[referencedCell] = balance;
            }
            // Used rows are fetched again for the write pass, which sends each stored balance to
            // its address, e.g. 120 into Sheet1!C5, and lists rows lacking a usable formula as
            // empty unless already listed.
            rowsWithData = WorkbookUtils.GetUsedRows(worksheet);

            if (rowsWithData.Count == 0)
                return;

            foreach (var row in rowsWithData)
            {
                // save this row's balance forward

                if (!string.IsNullOrWhiteSpace(row[0, 1].Formula) && row[0, 1].Formula != "EMPTY" && !row[0, 1].Formula.Contains("#REF"))
                {
                    string referencedCell = Convert.ToString(row[0, 1].Formula).Remove(0, 1);
                    WorkbookUtils.GetCell(workbook, referencedCell).Value = sourceAndValue[referencedCell];
                }
                else
                {
                    if (emptyRows.Contains(row))
                        continue;

                    emptyRows.Add(row);
                }
            }

            if (emptyRows.Count > 0)
            {
                // Reversing the collected order deletes lower rows first when rows were gathered
                // top to bottom, so ShiftCellsUp does not move the ranges still waiting to be
                // deleted.
                emptyRows.Reverse();
                WorkbookUtils.UnprotectSheet(worksheet);
                foreach (var emptyRow in emptyRows)
                {
                    emptyRow.Delete(DeleteMode.ShiftCellsUp);
                }
                WorkbookUtils.UnprotectSheet(worksheet);
            }
        }
    }
}
