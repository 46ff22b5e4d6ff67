using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Workbook helpers: the RenveFen hidden sheets (mappings, groupings, comments), sheet kinds,
    /// cell addresses and the datasheet lookup behind SUMIF mappings.
    /// </summary>
    public static partial class WorkbookUtils
    {
        /// <summary>
        /// Status text written to a hidden mapping or grouping row that is marked for deletion.
        /// </summary>
        public const string RENVEFEN_CELL_FLAG_FOR_DELETE = "FLAGGED_FOR_DELETE";

        /// <summary>
        /// The hidden system sheets RenveFen keeps in a workbook.
        /// </summary>
        private static readonly string[] HiddenSheetNames =
        {
            INDEX_SHEET_NAME, MAPPING_SHEET_NAME, GROUPING_SHEET_NAME, ATTACHMENT_SHEET_NAME,
            REPORT_SHEET_NAME, COMMENT_SHEET_NAME, TABS_SHEET_NAME
        };

        /// <summary>
        /// The sheet on which a recon cell lives, with the cell address recorded for it and its
        /// balance state.
        /// </summary>
        public class ReconCellInfo
        {
            public Worksheet worksheet;
            public string worksheetTitle;
            public string cellAddress;
            public bool balanced;
            /// <summary>The amount still to reconcile (the recon cell's value less the recon rows' total); 0 when balanced.</summary>
            public double balance;
            public bool hasRefError;
            public bool isLegacy;
        }

        public static Worksheet GetHiddenMappingWorksheet(this IWorkbook workbook)
        {
            return FindOrAddHiddenSheet(workbook, MAPPING_SHEET_NAME);
        }

        public static Worksheet GetHiddenGroupingWorksheet(this IWorkbook workbook)
        {
            return FindOrAddHiddenSheet(workbook, GROUPING_SHEET_NAME);
        }

        /// <summary>
        /// True for the hidden system sheets (index, mappings, groupings, attachments, reports,
        /// comments, tabs).
        /// </summary>
        public static bool IsAHiddenRenveFenSheet(Worksheet worksheet)
        {
            return worksheet != null && HiddenSheetNames.Contains(worksheet.Name);
        }

        /// <summary>
        /// True for the visible sheets RenveFen creates for the user to work in: data sheets and
        /// the trial balance filter sheets.
        /// </summary>
        public static bool IsAnInteractiveRenveFenSheet(Worksheet worksheet)
        {
            if (worksheet == null)
                return false;
            return worksheet.Name == TB_ROW_FILTER_SHEET_NAME
                   || worksheet.Name == TB_COLUMN_FILTER_SHEET_NAME
                   || IsDataSheet(worksheet);
        }

        /// <summary>
        /// The range's A1 address without sheet name and without '$', e.g. "B5" or "B5:C7".
        /// </summary>
        public static string RelativeAddressDevX(CellRange cellRange)
        {
            var start = GetColNameFromIndex(cellRange.LeftColumnIndex) + (cellRange.TopRowIndex + 1);
            if (cellRange.LeftColumnIndex == cellRange.RightColumnIndex && cellRange.TopRowIndex == cellRange.BottomRowIndex)
                return start;
            return start + ":" + GetColNameFromIndex(cellRange.RightColumnIndex) + (cellRange.BottomRowIndex + 1);
        }

        /// <summary>
        /// Column letters for a zero-based column index: 0 is "A", 25 is "Z", 26 is "AA".
        /// </summary>
        public static string GetColNameFromIndex(int columnIndex)
        {
            var name = new StringBuilder();
            for (var n = columnIndex + 1; n > 0; n = (n - 1) / 26)
                name.Insert(0, (char)('A' + (n - 1) % 26));
            return name.ToString();
        }

        /// <summary>
        /// Zero-based column index of column letters: "A" is 0, "AA" is 26.
        /// </summary>
        private static int GetColIndexFromName(string columnName)
        {
            var index = 0;
            foreach (var c in columnName.ToUpperInvariant())
                index = index * 26 + (c - 'A' + 1);
            return index - 1;
        }

        /// <summary>
        /// Splits a column reference such as "B", "B2" or "$B$2" into its zero-based column index
        /// and its zero-based row index (null when no row is given).
        /// </summary>
        private static Tuple<int, int?> ParseColumnReference(string reference)
        {
            var text = reference.Replace("$", "").Trim();
            var letters = new string(text.TakeWhile(char.IsLetter).ToArray());
            var digits = text.Substring(letters.Length);
            int? row = int.TryParse(digits, out var rowNumber) ? rowNumber - 1 : (int?)null;
            return Tuple.Create(GetColIndexFromName(letters), row);
        }

        /// <summary>
        /// Resolves a SUMIF or SUMIFS mapping formula to the datasheet cell it sums: the cell of
        /// the sum column in the first row whose criteria columns hold the criteria values.
        /// Returns the address as formula text ("='Sheet'!C5"), the formula unchanged when it is
        /// not a SUMIF, and an empty string when the sheet or a matching row is not found.
        /// </summary>
        public static string LookupLinkedCellFromDatasheet(this string formula, IWorkbook workbook)
        {
            if (string.IsNullOrEmpty(formula) || !formula.Contains("SUMIF"))
                return formula;

            var parts = new SumIfFormulaParts(formula, nameof(LookupLinkedCellFromDatasheet));
            var sheet = workbook.Worksheets.FirstOrDefault(s => s.Name == parts.ValueLookupSheetName);
            if (sheet == null || parts.CriteriaColumnNamesWithValues.Count == 0)
                return string.Empty;

            var criteria = parts.CriteriaColumnNamesWithValues
                .Select(c => Tuple.Create(ParseColumnReference(c.Item1), c.Item2))
                .ToList();
            var valueColumn = ParseColumnReference(parts.ValueLookupColumnName).Item1;
            var firstRow = criteria.Select(c => c.Item1.Item2 ?? 0).Min();
            var usedRange = sheet.GetUsedRange();
            var lastRow = usedRange.BottomRowIndex;

            for (var row = firstRow; row <= lastRow; row++)
            {
                var rowMatches = criteria.All(c =>
                    string.Equals(Convert.ToString(sheet.Cells[row, c.Item1.Item1].DisplayText).Trim(), c.Item2.Trim(), StringComparison.OrdinalIgnoreCase));
                if (rowMatches)
                    return "=" + sheet.Name.AddQuotes() + "!" + GetColNameFromIndex(valueColumn) + (row + 1);
            }

            return string.Empty;
        }

        public static Worksheet GetHiddenReportWorksheet(this IWorkbook workbook)
        {
            return FindOrAddHiddenSheet(workbook, REPORT_SHEET_NAME);
        }

        /// <summary>
        /// One range per row of the sheet's used range, each from column A to the last used column.
        /// </summary>
        public static List<CellRange> GetUsedRows(this Worksheet worksheet)
        {
            var rows = new List<CellRange>();
            if (worksheet == null)
                return rows;
            var usedRange = worksheet.GetUsedRange();
            for (var row = usedRange.TopRowIndex; row <= usedRange.BottomRowIndex; row++)
                rows.Add(worksheet.Range.FromLTRB(0, row, usedRange.RightColumnIndex, row));
            return rows;
        }

        /// <summary>
        /// True for a hidden-sheet row that holds nothing: its first cell is blank or was
        /// disabled by writing "EMPTY" into it.
        /// </summary>
        public static bool IsSpecialRowEmpty(this CellRange row)
        {
            var first = row[0, 0];
            var formula = first.Formula;
            return string.IsNullOrEmpty(formula) || formula == "EMPTY" || first.DisplayText == "EMPTY";
        }

        /// <summary>
        /// Reads one hidden mapping row: its row index (the mapping's id), whether the link is
        /// broken (#REF! or an error value), the linked cell's value, the mapping name (column B)
        /// and the linked location (the formula in column A without its "=").
        /// </summary>
        public static Tuple<int, bool, double, string, string> GetMappingInfo(this CellRange row)
        {
            var linkCell = row[0, 0];
            var formula = linkCell.Formula ?? string.Empty;
            var value = linkCell.Value;
            var isInvalid = formula.Contains("#REF!") || (value != null && value.IsError);
            var numericValue = value != null && value.IsNumeric ? value.NumericValue : 0d;
            var sheetLocation = formula.StartsWith("=") ? formula.Substring(1) : formula;
            return Tuple.Create(row.TopRowIndex, isInvalid, numericValue, row[0, 1].DisplayText, sheetLocation);
        }

        /// <summary>
        /// The mapping info of the used row at the given sheet row index; a row that is not there
        /// reads as an invalid mapping with no value.
        /// </summary>
        public static Tuple<int, bool, double, string, string> GetMappingInfo(this List<CellRange> rows, int row)
        {
            var mappingRow = rows.FirstOrDefault(r => r.TopRowIndex == row);
            return mappingRow == null
                ? Tuple.Create(row, true, 0d, string.Empty, string.Empty)
                : mappingRow.GetMappingInfo();
        }

        public static string SheetName(CellRange range)
        {
            return range.Worksheet.Name;
        }

        /// <summary>
        /// The absolute address with its sheet, e.g. 'Sheet 1'!$B$5.
        /// </summary>
        public static string AbsoluteAddressWithSheetDevX(this CellRange cellRange)
        {
            return cellRange.AbsoluteAddressWithSheet();
        }

        /// <summary>
        /// The relative address with its quoted sheet name, e.g. 'Sheet 1'!B5.
        /// </summary>
        public static string RelativeAddressWithSheetDevX(this CellRange cellRange)
        {
            return cellRange.Worksheet.Name.AddQuotes() + "!" + RelativeAddressDevX(cellRange);
        }

        /// <summary>
        /// Protects the sheet with the password chosen for its name or kind (no password for
        /// sheets that have none) and, unless given, the permissions for its kind.
        /// </summary>
        public static void ProtectSheet(this Worksheet worksheet, WorksheetProtectionPermissions? permissions = null)
        {
            if (worksheet == null || worksheet.IsProtected)
                return;
            worksheet.Protect(GetPasswordForSheet(worksheet) ?? string.Empty, permissions ?? worksheet.GetRenveFenSheetPermissions());
        }

        /// <summary>
        /// Removes protection with the sheet's own password or the shared one.
        /// </summary>
        public static UnprotectSheetResult UnprotectSheet(this Worksheet worksheet)
        {
            return worksheet.TryUnprotectSheet();
        }

        /// <summary>
        /// Takes the Excel quoting off a sheet name: surrounding single quotes are removed and
        /// doubled quotes become one.
        /// </summary>
        public static string RemoveQuotes(this string text)
        {
            if (text == null)
                return null;
            return text.Trim('\'').Replace("''", "'");
        }

        /// <summary>
        /// Quotes a sheet name for use in a reference: 'Sheet 1', with inner quotes doubled.
        /// </summary>
        public static string AddQuotes(this string text)
        {
            if (text == null)
                return null;
            return "'" + text.Replace("'", "''") + "'";
        }
    }
}
