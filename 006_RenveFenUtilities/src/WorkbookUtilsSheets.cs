using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet;
using SG = SpreadsheetGear;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Hidden-sheet rows the client writes and reads (groupings, attachments, mapping delete flags, tab descriptions), cell
    /// comments, work on protected sheets and the index sheet. A grouping row holds its name in column A and links to its
    /// opening and closing cells in B and C, its status flag in D; a mapping row holds its status flag in column C; an
    /// attachment row links to its cell in A, holds the attachment id in B and the file name in C; a tabs row holds a sheet
    /// name in A and its description in B.
    /// </summary>
    public static partial class WorkbookUtils
    {
        private const int MAPPING_STATUS_COL = 2;
        private const int GROUPING_STATUS_COL = 3;

        /// <summary>The recon (target) cell address recorded on a recon sheet (row 2 of the hidden control column AZ).</summary>
        public static string GetReconCellAddress(Worksheet reconSheet)
        {
            return Convert.ToString(reconSheet.Cells[RECON_ADDRESS_ROW, HIDDEN_CONTROL_COL].Value) ?? string.Empty;
        }

        /// <summary>Adds the text as a line of the cell's comment (creating the comment when the cell has none).</summary>
        public static void AddCommentText(string text, CellRange targetCell)
        {
            var comment = targetCell.Worksheet.Comments.GetComments(targetCell).FirstOrDefault();
            if (comment == null)
                targetCell.Worksheet.Comments.Add(targetCell, string.Empty, text);
            else if (!comment.Text.Split('\n').Contains(text))
                comment.Text = comment.Text.Length == 0 ? text : comment.Text + "\n" + text;
        }

        /// <summary>Removes the text's line from the cell's comment; a comment left empty is removed.</summary>
        public static void RemoveTextFromComment(string text, CellRange targetCell)
        {
            var comment = targetCell.Worksheet.Comments.GetComments(targetCell).FirstOrDefault();
            if (comment == null) return;
            comment.Text = string.Join("\n", comment.Text.Split('\n').Where(line => line != text));
            if (comment.Text.Length == 0) targetCell.Worksheet.Comments.Remove(comment);
        }

        /// <summary>Runs the work with the sheet unprotected, protecting it again afterwards when it was protected.</summary>
        public static void DoWorkOnPossiblyProtectedSheet(Worksheet worksheet, Action work)
        {
            var wasProtected = worksheet.IsProtected;
            if (wasProtected) worksheet.TryUnprotectSheet();
            try
            {
                work();
            }
            finally
            {
                if (wasProtected) ProtectSheet(worksheet);
            }
        }

        /// <summary>Removes the attachment's row (matched on its id) from the attachments sheet.</summary>
        public static void RemoveAttachmentFromAttachmentSheet(IWorkbook workbook, string id, string targetWorksheet, string cellAddress)
        {
            var sheet = GetAttachmentWorksheet(workbook);
            var target = (targetWorksheet.AddQuotes() + "!" + cellAddress).Replace("$", "");
            var used = sheet.GetUsedRange();
            for (var row = used.BottomRowIndex; row >= used.TopRowIndex; row--)
            {
                if (sheet.Cells[row, 1].DisplayText != id) continue;
                var linked = (sheet.Cells[row, 0].Formula ?? string.Empty).TrimStart('=').Replace("$", "");
                if (linked.Length == 0 || string.Equals(linked.RemoveQuotesFromSheet(), target.RemoveQuotesFromSheet(), StringComparison.OrdinalIgnoreCase))
                    DoWorkOnPossiblyProtectedSheet(sheet, () => sheet.Rows[row].Delete());
            }
        }

        private static string RemoveQuotesFromSheet(this string location) => location.Replace("'", "");

        /// <summary>Adds a grouping row: its name, and links to its opening and closing cells.</summary>
        public static void AddGrouping(Worksheet groupingSheet, string groupingName, string openingCell, string closingCell)
        {
            var used = groupingSheet.GetUsedRange();
            var row = groupingSheet.Cells[0, 0].Value.IsEmpty ? 0 : used.BottomRowIndex + 1;
            groupingSheet.Cells[row, 0].Value = groupingName;
            groupingSheet.Cells[row, 1].Formula = "=" + openingCell.TrimStart('=');
            groupingSheet.Cells[row, 2].Formula = "=" + closingCell.TrimStart('=');
        }

        /// <summary>The grouping's row (columns A to D), or null when no row has that name.</summary>
        public static CellRange FindGroupingRow(Worksheet groupingSheet, string groupingName)
        {
            var used = groupingSheet.GetUsedRange();
            for (var row = used.TopRowIndex; row <= used.BottomRowIndex; row++)
                if (groupingSheet.Cells[row, 0].DisplayText == groupingName)
                    return groupingSheet.Range.FromLTRB(0, row, GROUPING_STATUS_COL, row);
            return null;
        }

        /// <summary>
        /// The used row of the hidden mapping sheet whose linked location (column A without its "=", as GetMappingInfo reads
        /// it) is the given sheet location, compared without case and '$' signs; rows disabled with "EMPTY" are skipped.
        /// Null when no mapping links there.
        /// </summary>
        public static CellRange FindMappingRow(Worksheet mappingWorksheet, string sheetLocation)
        {
            string Normalise(string location) => (location ?? string.Empty).TrimStart('=').Replace("$", string.Empty);
            var wanted = Normalise(sheetLocation);
            return mappingWorksheet.GetUsedRows()
                .Where(row => !row.IsSpecialRowEmpty())
                .FirstOrDefault(row => string.Equals(Normalise(row.GetMappingInfo().Item5), wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a grouping row: its name, and links to its opening and closing cells.</summary>
        public static void AddGrouping(SG.IWorksheet groupingSheet, string groupingName, string openingCell, string closingCell)
        {
            var row = NextFreeRow(groupingSheet);
            groupingSheet.Cells[row, 0].Value = groupingName;
            groupingSheet.Cells[row, 1].Formula = "=" + openingCell.TrimStart('=');
            groupingSheet.Cells[row, 2].Formula = "=" + closingCell.TrimStart('=');
        }

        /// <summary>The grouping's row (columns A to D), or null when no row has that name.</summary>
        public static SG.IRange FindGroupingRow(SG.IWorksheet groupingSheet, string groupingName)
        {
            var used = groupingSheet.UsedRange;
            for (var row = used.Row; row < used.Row + used.RowCount; row++)
                if (groupingSheet.Cells[row, 0].Text == groupingName)
                    return groupingSheet.Cells[row, 0, row, GROUPING_STATUS_COL];
            return null;
        }

        /// <summary>Names of the workbook's sheets the user works in (the hidden RenveFen sheets left out).</summary>
        public static List<string> GetSheetNames(SG.IWorkbook workbook)
        {
            return workbook.Worksheets.Select(s => s.Name).Where(n => !HiddenSheetNames.Contains(n)).ToList();
        }

        /// <summary>Clears the delete flag of the mapping on the given row of the hidden mapping sheet.</summary>
        public static void ClearMappingDeleteFlag(SG.IWorkbook workbook, int mappingRow)
        {
            var mappingSheet = GetMappingWorksheet(workbook);
            var status = mappingSheet.Cells[mappingRow, MAPPING_STATUS_COL];
            if (status.Text != RENVEFEN_CELL_FLAG_FOR_DELETE) return;
            DoWorkOnPossiblyProtectedSheet(mappingSheet, () => status.Value = null);
            workbook.IsModified = true;
        }

        /// <summary>
        /// True for the names of the hidden RenveFen sheets; with includeInteractiveSheets also for the trial balance
        /// filter sheets RenveFen creates.
        /// </summary>
        public static bool isNameAHiddenRenveFenSheet(string sheetName, bool includeInteractiveSheets)
        {
            var name = sheetName.RemoveQuotes();
            return HiddenSheetNames.Contains(name)
                   || includeInteractiveSheets && (name == TB_ROW_FILTER_SHEET_NAME || name == TB_COLUMN_FILTER_SHEET_NAME);
        }

        /// <summary>
        /// A sheet location made usable inside a defined name: quotes and '$' dropped, '!' and ':' and any other character
        /// that a name cannot hold turned into '_'.
        /// </summary>
        public static string CleanDefinedName(string location)
        {
            var text = location.Replace("'", "").Replace("$", "");
            var name = new StringBuilder(text.Length);
            foreach (var c in text)
                name.Append(char.IsLetterOrDigit(c) || c == '_' || c == '.' ? c : '_');
            return name.ToString();
        }

        /// <summary>The sheet descriptions kept on the hidden tabs sheet, by sheet name.</summary>
        public static Dictionary<string, string> GetTabDescriptions(this IWorkbook workbook)
        {
            var descriptions = new Dictionary<string, string>();
            var tabs = workbook.Worksheets.FirstOrDefault(s => s.Name == TABS_SHEET_NAME);
            if (tabs == null) return descriptions;
            var used = tabs.GetUsedRange();
            for (var row = used.TopRowIndex; row <= used.BottomRowIndex; row++)
            {
                var name = tabs.Cells[row, 0].DisplayText;
                if (!string.IsNullOrEmpty(name)) descriptions[name] = tabs.Cells[row, 1].DisplayText;
            }
            return descriptions;
        }

        /// <summary>Writes the sheet descriptions to the hidden tabs sheet (replacing what it held).</summary>
        public static void WriteTabDescriptions(this IWorkbook workbook, Dictionary<string, string> tabDescriptions)
        {
            var tabs = FindOrAddHiddenSheet(workbook, TABS_SHEET_NAME);
            DoWorkOnPossiblyProtectedSheet(tabs, () =>
            {
                tabs.GetUsedRange().ClearContents();
                var row = 0;
                foreach (var description in tabDescriptions ?? new Dictionary<string, string>())
                {
                    tabs.Cells[row, 0].Value = description.Key;
                    tabs.Cells[row, 1].Value = description.Value;
                    row++;
                }
            });
        }

        /// <summary>
        /// Rebuilds the index sheet (made the first sheet): title, the period end date, and one numbered row per listed
        /// sheet with a link to it and its description (the given ones, else those kept on the tabs sheet); protected
        /// again when asked.
        /// </summary>
        public static void CreateIndexSheet(this IWorkbook workbook, DateTime calculationDate, bool protect, Dictionary<string, string> tabDescriptions = null)
        {
            var descriptions = tabDescriptions ?? workbook.GetTabDescriptions();
            var index = workbook.Worksheets.FirstOrDefault(s => s.Name == INDEX_SHEET_NAME) ?? workbook.Worksheets.Add(INDEX_SHEET_NAME);
            if (index != workbook.Worksheets[0]) index.MoveBefore(workbook.Worksheets[0].Name);
            index.TryUnprotectSheet();
            index.GetUsedRange().ClearContents();
            index.Cells[0, 0].Value = "Index of Sheets";
            index.Cells[0, 0].Font.Bold = true;
            index.Cells[0, 4].Value = calculationDate.ToString("dd MMM yyyy", CultureInfo.CurrentCulture);
            index.Cells[0, 4].Font.Bold = true;
            index.Cells[2, 0].Value = "Number";
            index.Cells[2, 1].Value = "Sheet Name";
            index.Cells[2, 2].Value = "Description";
            var row = 3;
            var number = 0;
            foreach (var sheet in workbook.Worksheets.ToList())
            {
                if (sheet == index || HiddenSheetNames.Contains(sheet.Name)) continue;
                number++;
                index.Cells[row, 0].Value = number + ".";
                index.Cells[row, 1].Value = sheet.Name;
                index.Hyperlinks.Add(index.Cells[row, 1], AbsoluteAddressWithSheetDevX(sheet.Cells["$A$1"]), false, sheet.Name);
                index.Cells[row, 2].Value = descriptions.TryGetValue(sheet.Name, out var description) ? description : string.Empty;
                index.Cells[row, 2].Protection.Locked = false;
                row++;
            }
            if (protect) ProtectSheet(index);
        }

        /// <summary>Adds an attachment row: a link to the cell (column A), the attachment id (B) and the file name (C).</summary>
        public static void AddAttachmentToAttachmentSheet(SG.IWorkbook workbook, SG.IRange targetCell, int id, string filename)
        {
            var sheet = GetAttachmentWorksheet(workbook);
            DoWorkOnPossiblyProtectedSheet(sheet, () =>
            {
                var row = NextFreeRow(sheet);
                sheet.Cells[row, 0].Formula = "=" + AbsoluteAddressWithSheet(targetCell);
                sheet.Cells[row, 1].Value = (double)id;
                sheet.Cells[row, 2].Value = filename;
            });
        }

        /// <summary>Removes the attachment rows that link to the cell (sheet name and address, with or without '$').</summary>
        public static void RemoveAttachmentFromAttachmentSheet(SG.IWorkbook workbook, string targetWorksheet, string cellAddress)
        {
            var sheet = GetAttachmentWorksheet(workbook);
            var target = (targetWorksheet + "!" + cellAddress).Replace("$", "").Replace("'", "");
            DoWorkOnPossiblyProtectedSheet(sheet, () =>
            {
                var used = sheet.UsedRange;
                for (var row = used.Row + used.RowCount - 1; row >= used.Row; row--)
                {
                    var linked = sheet.Cells[row, 0].Formula.TrimStart('=').Replace("$", "").Replace("'", "");
                    if (linked.Length > 0 && string.Equals(linked, target, StringComparison.OrdinalIgnoreCase))
                        sheet.Cells[row, 0].EntireRow.Delete(SG.DeleteShiftDirection.Up);
                }
            });
        }

        /// <summary>Replaces the temporary id of an attachment row (before the attachment was saved) by its saved id.</summary>
        public static void UpdateAttachmentSheetId(SG.IWorkbook workbook, int temporaryId, int id)
        {
            var sheet = GetAttachmentWorksheet(workbook);
            DoWorkOnPossiblyProtectedSheet(sheet, () =>
            {
                foreach (var row in sheet.GetUsedRows())
                    if (row[0, 1].Value is double value && (int)value == temporaryId)
                        row[0, 1].Value = (double)id;
            });
        }

        /// <summary>Adds the text as a line of the cell's note (creating the note when the cell has none).</summary>
        public static void AddCommentText(string text, SG.IRange targetCell)
        {
            var comment = targetCell.Comment;
            if (comment == null)
                targetCell.AddComment(text);
            else if (!comment.Text.Split('\n').Contains(text))
                comment.Text = comment.Text.Length == 0 ? text : comment.Text + "\n" + text;
        }

        /// <summary>Removes the text's line from the cell's note; a note left empty is removed.</summary>
        public static void RemoveTextFromComment(string text, SG.IRange targetCell)
        {
            var comment = targetCell.Comment;
            if (comment == null) return;
            comment.Text = string.Join("\n", comment.Text.Split('\n').Where(line => line != text));
            if (comment.Text.Length == 0) comment.Delete();
        }

        /// <summary>Runs the work with the sheet unprotected, protecting it again afterwards when it was protected.</summary>
        public static void DoWorkOnPossiblyProtectedSheet(SG.IWorksheet worksheet, Action work)
        {
            var wasProtected = UnprotectSheet(worksheet);
            try
            {
                work();
            }
            finally
            {
                if (wasProtected) ProtectSheet(worksheet);
            }
        }
    }
}
