using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SG = SpreadsheetGear;

namespace RenveFen.Utilities
{
    /// <summary>
    /// The workbook helpers on SpreadsheetGear workbooks, as the client's workbook control (SpreadsheetGear WorkbookView)
    /// calls them: the same hidden sheets, sheet passwords, mapping rows and recon sheets as the DevExpress helpers.
    /// A recon sheet: A1 its title, AZ1 the recon marker, AZ2 the recon (target) cell address, AZ3 the number of recon rows;
    /// B2 the target value, B3 the reconciled total; row 4 the headings; the recon rows from row 5, the amount in column M,
    /// the type in N, the deductible and not-deductible parts in O and P, the attachment in Q.
    /// </summary>
    public static partial class WorkbookUtils
    {
        private const int RECON_ADDRESS_ROW = 1;
        private const int RECON_COUNT_ROW = 2;
        private const int RECON_HEADER_ROW = 3;
        private const int RECON_FIRST_ROW = 4;

        public static SG.IWorksheet GetMappingWorksheet(SG.IWorkbook workbook) => FindOrAddHiddenSheet(workbook, MAPPING_SHEET_NAME);

        public static SG.IWorksheet GetGroupingWorksheet(SG.IWorkbook workbook) => FindOrAddHiddenSheet(workbook, GROUPING_SHEET_NAME);

        public static SG.IWorksheet GetCommentWorkSheet(SG.IWorkbook workbook) => FindOrAddHiddenSheet(workbook, COMMENT_SHEET_NAME);

        public static SG.IWorksheet GetAttachmentWorksheet(SG.IWorkbook workbook) => FindOrAddHiddenSheet(workbook, ATTACHMENT_SHEET_NAME);

        public static SG.IWorksheet GetHiddenReportWorksheet(this SG.IWorkbook workbook) => FindOrAddHiddenSheet(workbook, REPORT_SHEET_NAME);

        /// <summary>The named hidden sheet, added (hidden, after the others) when missing; the active sheet stays active.</summary>
        private static SG.IWorksheet FindOrAddHiddenSheet(SG.IWorkbook workbook, string sheetName)
        {
            if (workbook == null) return null;
            var sheet = workbook.Worksheets[sheetName];
            if (sheet == null)
            {
                var active = workbook.ActiveWorksheet;
                sheet = workbook.Worksheets.Add(sheetName);
                sheet.Visible = SG.SheetVisibility.Hidden;
                active?.Select();
            }
            return sheet;
        }

        /// <summary>The range's address with its quoted sheet name and without '$', e.g. 'Sheet 1'!B5.</summary>
        public static string RelativeAddressWithSheet(SG.IRange range)
        {
            return range.Worksheet.Name.AddQuotes() + "!" + range.Address.Replace("$", "");
        }

        /// <summary>The range's absolute address with its quoted sheet name, e.g. 'Sheet 1'!$B$5.</summary>
        public static string AbsoluteAddressWithSheet(SG.IRange range)
        {
            return range.Worksheet.Name.AddQuotes() + "!" + range.Address;
        }

        /// <summary>
        /// Resolves a SUMIF or SUMIFS mapping formula to the datasheet cell it sums: the cell of the sum column in the first
        /// row whose criteria columns hold the criteria values ("='Sheet'!C5"); the formula unchanged when it is not a
        /// SUMIF, and an empty string when the sheet or a matching row is not found.
        /// </summary>
        public static string LookupLinkedCellFromDatasheet(string formula, SG.IWorkbook workbook)
        {
            if (string.IsNullOrEmpty(formula) || !formula.Contains("SUMIF"))
                return formula;

            var parts = new SumIfFormulaParts(formula, nameof(LookupLinkedCellFromDatasheet));
            var sheet = workbook.Worksheets[parts.ValueLookupSheetName];
            if (sheet == null || parts.CriteriaColumnNamesWithValues.Count == 0)
                return string.Empty;

            var criteria = parts.CriteriaColumnNamesWithValues.Select(c => Tuple.Create(ParseColumnReference(c.Item1), c.Item2)).ToList();
            var valueColumn = ParseColumnReference(parts.ValueLookupColumnName).Item1;
            var firstRow = criteria.Select(c => c.Item1.Item2 ?? 0).Min();
            var usedRange = sheet.UsedRange;
            for (var row = firstRow; row < usedRange.Row + usedRange.RowCount; row++)
            {
                if (criteria.All(c => string.Equals(sheet.Cells[row, c.Item1.Item1].Text.Trim(), c.Item2.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return "=" + sheet.Name.AddQuotes() + "!" + GetColNameFromIndex(valueColumn) + (row + 1);
            }
            return string.Empty;
        }

        /// <summary>True when the cell at the address (on the range's sheet, e.g. "B5") lies inside the range.</summary>
        public static bool RangeContains(SG.IRange range, string cellAddress)
        {
            var cell = range.Worksheet.Cells[cellAddress.Replace("$", "")];
            return cell.Row >= range.Row && cell.Row < range.Row + range.RowCount
                   && cell.Column >= range.Column && cell.Column < range.Column + range.ColumnCount;
        }

        /// <summary>The cell at a sheet location such as 'Sheet 1'!B5 (or Sheet1!B5).</summary>
        public static SG.IRange GetCell(this SG.IWorkbook workbook, string sheetLocation)
        {
            var (sheet, cell) = GetSheetAndCell(sheetLocation.TrimStart('='));
            return workbook.Worksheets[sheet]?.Cells[cell];
        }

        /// <summary>The sheet name a SUMIF or SUMIFS mapping formula sums from; empty when there is none.</summary>
        public static string GetWorksheetNameToLookupFromSumIFFormula(string formula)
        {
            if (string.IsNullOrEmpty(formula) || !formula.Contains("SUMIF"))
                return string.Empty;
            return new SumIfFormulaParts(formula, nameof(GetWorksheetNameToLookupFromSumIFFormula)).ValueLookupSheetName ?? string.Empty;
        }

        /// <summary>
        /// Reads one hidden mapping row: its row index (the mapping's id), whether the link is broken (#REF!), the linked
        /// cell's value, the mapping name (column B) and the linked location (the formula in column A without its "=").
        /// </summary>
        public static Tuple<int, bool, double, string, string> GetMappingInfo(SG.IRange row)
        {
            var linkCell = row[0, 0];
            var formula = linkCell.Formula ?? string.Empty;
            var isInvalid = formula.Contains("#REF!");
            var numericValue = linkCell.Value is double d ? d : 0d;
            var sheetLocation = formula.StartsWith("=") ? formula.Substring(1) : formula;
            return Tuple.Create(row.Row, isInvalid, numericValue, row[0, 1].Text, sheetLocation);
        }

        /// <summary>One range per row of the sheet's used range, each from column A to the last used column.</summary>
        public static List<SG.IRange> GetUsedRows(this SG.IWorksheet worksheet)
        {
            var rows = new List<SG.IRange>();
            if (worksheet == null) return rows;
            var used = worksheet.UsedRange;
            for (var row = used.Row; row < used.Row + used.RowCount; row++)
                rows.Add(worksheet.Cells[row, 0, row, used.Column + used.ColumnCount - 1]);
            return rows;
        }

        /// <summary>True for a hidden-sheet row that holds nothing: its first cell is blank or was disabled with "EMPTY".</summary>
        public static bool IsSpecialRowEmpty(this SG.IRange row)
        {
            var first = row[0, 0];
            return string.IsNullOrEmpty(first.Formula) || first.Formula == "EMPTY" || first.Text == "EMPTY";
        }

        /// <summary>The first row of the sheet whose column A is empty.</summary>
        private static int NextFreeRow(SG.IWorksheet sheet)
        {
            var used = sheet.UsedRange;
            int row = used.Row + used.RowCount;
            while (row > 0 && string.IsNullOrEmpty(sheet.Cells[row - 1, 0].Formula)) row--;
            return row;
        }

        /// <summary>Adds a mapping row: column A links to the mapped cell, column B holds the mapping name.</summary>
        public static void AddMappableCell(SG.IWorkbook workbook, string sheetLocation, string locationName)
        {
            var mappingSheet = GetMappingWorksheet(workbook);
            int row = NextFreeRow(mappingSheet);
            mappingSheet.Cells[row, 0].Formula = "=" + sheetLocation.TrimStart('=');
            mappingSheet.Cells[row, 1].Value = locationName;
        }

        /// <summary>
        /// Adds a datasheet mapping row: column A sums the value column over the rows whose header column holds the key
        /// (=SUMIF(header column, key, value column)), column B holds the mapping name.
        /// </summary>
        public static void AddMappableDatasheetCell(SG.IWorkbook workbook, string headerRangeSheetLocation, string headerRangeLocationName,
            string rangeLocationName, string locationName)
        {
            var mappingSheet = GetMappingWorksheet(workbook);
            int row = NextFreeRow(mappingSheet);
            mappingSheet.Cells[row, 0].Formula = "=SUMIF(" + headerRangeSheetLocation + "," + headerRangeLocationName + "," + rangeLocationName + ")";
            mappingSheet.Cells[row, 1].Value = locationName;
        }

        /// <summary>Protects the sheet (its contents) unless it already is.</summary>
        public static void ProtectSheet(this SG.IWorksheet worksheet)
        {
            if (worksheet != null) worksheet.ProtectContents = true;
        }

        /// <summary>Removes the sheet's protection; true when it was protected (so the caller protects it again).</summary>
        public static bool UnprotectSheet(this SG.IWorksheet worksheet)
        {
            if (worksheet == null || !worksheet.ProtectContents) return false;
            worksheet.ProtectContents = false;
            return true;
        }

        public static bool IsReconSheet(this SG.IWorksheet sheet)
        {
            return Convert.ToString(sheet.Cells[SENTINEL_ROW, HIDDEN_CONTROL_COL].Value) == RECON_SHEET_SENTINEL;
        }

        /// <summary>True when a (legacy) recon sheet's recon cell was deleted: its recorded address became #REF.</summary>
        public static bool DoesLegacyReconSheetHaveSourceCellError(this SG.IWorksheet reconSheet)
        {
            return GetReconCellAddress(reconSheet).Contains("#REF");
        }

        /// <summary>True when a recon datasheet's target value (B2, beside "Target Recon Value:") links to a deleted cell.</summary>
        public static bool DoesDataReconSheetHaveSourceCellError(this SG.IWorksheet reconDataSheet)
        {
            return reconDataSheet.Cells[1, 1].Formula.Contains("#REF!");
        }

        /// <summary>The recon (target) cell address recorded on a recon sheet, e.g. 'Sheet 1'!B5.</summary>
        public static string GetReconCellAddress(SG.IWorksheet reconSheet)
        {
            return Convert.ToString(reconSheet.Cells[RECON_ADDRESS_ROW, HIDDEN_CONTROL_COL].Value) ?? string.Empty;
        }

        /// <summary>Records the cell the recon sheet reconciles and links its target value (B2) to it.</summary>
        public static void SetReconCellAddress(SG.IWorksheet reconSheet, SG.IRange reconCell)
        {
            var address = RelativeAddressWithSheet(reconCell);
            reconSheet.Cells[RECON_ADDRESS_ROW, HIDDEN_CONTROL_COL].Value = address;
            reconSheet.Cells[1, 1].Formula = "=" + address;
            reconSheet.Workbook.IsModified = true;
        }

        private static int ReconRowCount(SG.IWorksheet reconSheet)
        {
            return Convert.ToInt32(reconSheet.Cells[RECON_COUNT_ROW, HIDDEN_CONTROL_COL].Value ?? 0d, CultureInfo.InvariantCulture);
        }

        /// <summary>Title, recon cell address and sheet of every recon sheet of the workbook.</summary>
        public static List<Tuple<string, string, SG.IWorksheet>> GetReconSheetCells(this SG.IWorksheets worksheets)
        {
            return worksheets.Where(IsReconSheet)
                .Select(s => Tuple.Create(s.Cells[0, 0].Text, GetReconCellAddress(s), s))
                .ToList();
        }

        /// <summary>
        /// Adds a recon sheet reconciling the value cell: after the value's sheet, named after the title (made unique), with
        /// its headings, one recon row and the recon buttons; then protects it and selects it.
        /// </summary>
        public static SG.IWorksheet CreateReconSheet(SG.IWorksheets worksheets, SG.IRange valueRange, string title)
        {
            string name = title;
            for (int n = 2; worksheets[name] != null; n++) name = title + " (" + n + ")";
            var sheet = worksheets.AddAfter(valueRange.Worksheet);
            sheet.Name = name;
            sheet.Cells[0, 0].Value = title;
            sheet.Cells[0, 0].Font.Bold = true;
            sheet.Cells[SENTINEL_ROW, HIDDEN_CONTROL_COL].Value = RECON_SHEET_SENTINEL;
            sheet.Cells[RECON_COUNT_ROW, HIDDEN_CONTROL_COL].Value = 0d;
            sheet.Cells[1, 0].Value = "Target value:";
            sheet.Cells[2, 0].Value = "Reconciled total:";
            sheet.Cells[RECON_HEADER_ROW, 0].Value = "Description";
            sheet.Cells[RECON_HEADER_ROW, AMOUNT_COL].Value = "Amount";
            sheet.Cells[RECON_HEADER_ROW, DROPDOWN_COL].Value = "Type";
            sheet.Cells[RECON_HEADER_ROW, DEDUCTIBLE_COL].Value = "Deductible";
            sheet.Cells[RECON_HEADER_ROW, NOT_DEDUCTIBLE_COL].Value = "Not deductible";
            sheet.Cells[RECON_HEADER_ROW, ATTACHMENT_COL].Value = "Attachment";
            SetReconCellAddress(sheet, valueRange);
            AddReconRow(sheet);
            ResizeReconColumns(sheet);
            ProtectSheet(sheet);
            sheet.Select();
            return sheet;
        }

        /// <summary>Writes the reconciled total (B3) as the sum of the recon rows' amounts.</summary>
        private static void WriteReconTotal(SG.IWorksheet reconSheet)
        {
            int count = ReconRowCount(reconSheet);
            string amountColumn = GetColNameFromIndex(AMOUNT_COL);
            reconSheet.Cells[2, 1].Formula = count == 0
                ? "=0"
                : "=SUM(" + amountColumn + (RECON_FIRST_ROW + 1) + ":" + amountColumn + (RECON_FIRST_ROW + count) + ")";
        }

        /// <summary>Adds a recon row after the last one.</summary>
        public static void AddReconRow(SG.IWorksheet reconSheet)
        {
            int count = ReconRowCount(reconSheet);
            var row = reconSheet.Cells[RECON_FIRST_ROW + count, 0, RECON_FIRST_ROW + count, ATTACHMENT_COL];
            row.Locked = false;
            reconSheet.Cells[RECON_FIRST_ROW + count, AMOUNT_COL].NumberFormat = "#,##0.00";
            reconSheet.Cells[RECON_COUNT_ROW, HIDDEN_CONTROL_COL].Value = (double)(count + 1);
            WriteReconTotal(reconSheet);
            RedrawReconSheetButtons(reconSheet);
        }

        /// <summary>Deletes the last recon row; the first one always stays.</summary>
        public static void DeleteReconRow(SG.IWorksheet reconSheet)
        {
            int count = ReconRowCount(reconSheet);
            if (count <= 1) return;
            reconSheet.Cells[RECON_FIRST_ROW + count - 1, 0].EntireRow.Delete(SG.DeleteShiftDirection.Up);
            reconSheet.Cells[RECON_COUNT_ROW, HIDDEN_CONTROL_COL].Value = (double)(count - 1);
            WriteReconTotal(reconSheet);
            RedrawReconSheetButtons(reconSheet);
        }

        /// <summary>
        /// Shows the recon buttons in the cells beside the title: "Add row" always, "Delete row" only while there is more
        /// than one recon row.
        /// </summary>
        public static void RedrawReconSheetButtons(SG.IWorksheet reconSheet)
        {
            reconSheet.Cells[0, AMOUNT_COL].Value = "[ Add row ]";
            reconSheet.Cells[0, DROPDOWN_COL].Value = ReconRowCount(reconSheet) > 1 ? "[ Delete row ]" : null;
        }

        /// <summary>Fits the recon columns to their contents.</summary>
        public static void ResizeReconColumns(this SG.IWorksheet reconSheet)
        {
            reconSheet.Cells[0, 0, RECON_FIRST_ROW + ReconRowCount(reconSheet), ATTACHMENT_COL].Columns.AutoFit();
        }

        /// <summary>True when the recon rows' amounts add up to the recon cell's value (to the cent).</summary>
        public static bool IsReconSheetReady(SG.IWorksheet reconSheet)
        {
            var (sheetName, cellAddress) = GetSheetAndCell(GetReconCellAddress(reconSheet));
            var target = reconSheet.Workbook.Worksheets[sheetName]?.Cells[cellAddress].Value;
            if (!(target is double targetValue)) return false;
            double total = 0;
            for (int i = 0; i < ReconRowCount(reconSheet); i++)
                if (reconSheet.Cells[RECON_FIRST_ROW + i, AMOUNT_COL].Value is double amount)
                    total += amount;
            return Math.Abs(total - targetValue) < 0.005;
        }

        /// <summary>True when an attachment can be added to the cell's row: a recon row of a recon sheet.</summary>
        public static bool CanAttachToRow(SG.IRange cell)
        {
            var sheet = cell.Worksheet;
            return IsReconSheet(sheet) && cell.Row >= RECON_FIRST_ROW && cell.Row < RECON_FIRST_ROW + ReconRowCount(sheet);
        }

        /// <summary>
        /// Before a sheet is deleted: recon sheets reconciling a cell on it lose that link (the address becomes #REF).
        /// </summary>
        public static void RemoveAttachedReconFormulas(SG.IWorksheet sheet)
        {
            foreach (var reconSheet in sheet.Workbook.Worksheets.Where(IsReconSheet).ToList())
            {
                var address = GetReconCellAddress(reconSheet);
                if (address.Length == 0 || GetSheetAndCell(address).Item1 != sheet.Name) continue;
                DoWorkOnPossiblyProtectedSheet(reconSheet, () =>
                {
                    reconSheet.Cells[RECON_ADDRESS_ROW, HIDDEN_CONTROL_COL].Value = "#REF!#REF";
                    reconSheet.Cells[1, 1].Formula = "=#REF!";
                });
            }
        }

        /// <summary>Copies the named sheets (values, formulas and number formats) into the target workbook, under unique names.</summary>
        public static void CopySheets(SG.IWorkbook source, List<string> sheetNames, SG.IWorkbook target)
        {
            foreach (var sheetName in sheetNames)
            {
                var sourceSheet = source.Worksheets[sheetName];
                if (sourceSheet == null) continue;
                string name = sheetName;
                for (int n = 2; target.Worksheets[name] != null; n++) name = sheetName + " (" + n + ")";
                var targetSheet = target.Worksheets.Add(name);
                foreach (var cell in sourceSheet.UsedRange)
                {
                    var targetCell = targetSheet.Cells[cell.Row, cell.Column];
                    if (cell.Formula.StartsWith("=")) targetCell.Formula = cell.Formula;
                    else targetCell.Value = cell.Value;
                    targetCell.NumberFormat = cell.NumberFormat;
                }
            }
            target.IsModified = true;
        }

        /// <summary>
        /// Rebuilds the index sheet (made the first sheet): title, the period end date, and one numbered row per listed
        /// sheet with its name and description (kept from the tabs sheet); protected again unless asked not to.
        /// </summary>
        public static void CreateIndexSheet(SG.IWorkbook workbook, DateTime calculationDate, bool protect = true)
        {
            var index = workbook.Worksheets[INDEX_SHEET_NAME] ?? workbook.Worksheets.Add(INDEX_SHEET_NAME);
            if (index != workbook.Worksheets[0]) index.MoveBefore(workbook.Worksheets[0]);
            UnprotectSheet(index);

            var descriptions = new Dictionary<string, string>();
            var tabs = workbook.Worksheets[TABS_SHEET_NAME];
            if (tabs != null)
                foreach (var row in tabs.UsedRange.Rows)
                    if (row[0, 0].Text.Length > 0) descriptions[row[0, 0].Text] = row[0, 1].Text;

            index.UsedRange.Clear(SG.RangeClearOptions.Formulas);
            index.Cells[0, 0].Value = "Index of Sheets";
            index.Cells[0, 0].Font.Bold = true;
            index.Cells[0, 4].Value = calculationDate.ToString("dd MMM yyyy", CultureInfo.CurrentCulture);
            index.Cells[0, 4].Font.Bold = true;
            index.Cells[2, 0].Value = "Number";
            index.Cells[2, 1].Value = "Sheet Name";
            index.Cells[2, 2].Value = "Description";
            int row0 = 3, number = 0;
            foreach (var sheet in workbook.Worksheets)
            {
                if (sheet == index || HiddenSheetNames.Contains(sheet.Name)) continue;
                number++;
                index.Cells[row0, 0].Value = (double)number;
                index.Cells[row0, 1].Value = sheet.Name;
                index.Cells[row0, 2].Value = descriptions.TryGetValue(sheet.Name, out var description) ? description : null;
                index.Cells[row0, 2].Locked = false;
                row0++;
            }
            if (protect) ProtectSheet(index);
            workbook.IsModified = true;
        }
    }
}
