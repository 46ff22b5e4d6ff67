/*
 * Extension helpers over a DevExpress spreadsheet workbook resolve sheet-qualified cell addresses
 * into cells, pull a sheet reference out of a formatted name's last bracketed group, and classify
 * sheets by marker cells. That classification feeds password choice: TryUnprotectSheet first tries
 * the password picked by GetPasswordForSheet, which checks the fixed helper sheet names and then
 * the recon and data markers, and falls back to a second password. OpenWorkbook loads bytes, lifts
 * workbook protection and clears custom XML parts. FindOrAddHiddenSheet creates named hidden
 * sheets while keeping the user's active sheet selected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public static partial class WorkbookUtils
    {
        private const string RECON_SHEET_SENTINEL = "#####RECON#####";
        private const string INDEX_SHEET_NAME = "_Index_";
        private const string MAPPING_SHEET_NAME = "#####MAPPINGS#####";
        private const string GROUPING_SHEET_NAME = "#####GROUPINGS#####";
        private const string ATTACHMENT_SHEET_NAME = "#####ATTACHMENTS#####";
        private const string REPORT_SHEET_NAME = "#####REPORTS#####";
        private const string TB_COLUMN_FILTER_SHEET_NAME = "RenveFen_TB_ColumnFilter";
        private const string TB_ROW_FILTER_SHEET_NAME = "RenveFen_TB";
        private const string COMMENT_SHEET_NAME = "#####COMMENTS#####";
        private const string TABS_SHEET_NAME = "#####TABS#####";

        /// <summary>
        /// Used as both row and column index, so the data-sheet check reads cell A1 and the
        /// recon-data check reads A2 (row 1, column 0).
        /// </summary>
        private const int SENTINEL_ROW = 0;
        /// <summary>
        /// Zero-based column index, so 51 is column AZ; likewise AMOUNT_COL 12 is M, DROPDOWN_COL
        /// 13 is N and ATTACHMENT_COL 16 is Q.
        /// </summary>
        private const int HIDDEN_CONTROL_COL = 51;
        private const int AMOUNT_COL = 12;
        private const int DROPDOWN_COL = 13;
        private const int DEDUCTIBLE_COL = 14;
        private const int NOT_DEDUCTIBLE_COL = 15;
        private const int ATTACHMENT_COL = 16;

        /// <summary>
        /// Matches a run of characters other than parentheses and percent signs that ends in %,
        /// e.g. "25%" taken from "(25%)"; ExtractSheetReference uses it to skip a percentage group.
        /// </summary>
        private static readonly Regex PercentageRegex = new Regex(@"[^()%]*%", RegexOptions.Compiled);

        #region LOGGER
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(WorkbookUtils));
        #endregion

        public static string AbsoluteAddressWithSheet(this CellRange cellRange)
        {
            // Respect the API behaviour of ToString and Reference for subranges in multiple areas
            var value = cellRange.GetReferenceA1(ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute | ReferenceElement.IncludeSheetName);
            return value;
        }

        public static Cell GetCell(this IWorkbook wb, string cellAddress)
        {
            // The success flag is discarded, so callers get null when the address is empty or
            // names no existing sheet.
            TryGetCell(wb, cellAddress, out var cell);
            return cell;
        }

        public static bool TryGetCell(this IWorkbook wb, string cellAddress, out Cell cell)
        {
            cell = null;

            if (string.IsNullOrEmpty(cellAddress))
                return false;

            // A malformed address comes back as empty sheet and cell parts, so only names matching
            // an existing worksheet reach the indexer below.
            var (sheet, cell1) = GetSheetAndCell(cellAddress);
            var worksheet = wb.Worksheets;
            if(worksheet.Contains(sheet))
            {
                cell = worksheet[sheet].Cells[cell1];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks s from the end, counting ')' as +1 and '(' as -1, and returns the last balanced
        /// group without its outer parentheses plus the text before it. Example: "Cash (Sheet1)"
        /// gives ("Sheet1", "Cash "). If s does not end in ')', the loop stops after one character
        /// and returns that character and the rest.
        /// </summary>
        private static Tuple<string, string> ExtractLastBracketedExp(string s)
        {
            var rev = s.Reverse().ToList();
            var bld = new StringBuilder();
            var i = 0;
            var depth = 0;
            // The do-while reads at least one character before any length check, so s must be
            // non-empty.
            do
            {
                var c = rev[i];
                if (c == ')') { depth++; }
                else if (c == '(') { depth--; }

                bld.Insert(0, c);
                i++;
            } while (depth > 0 && i < s.Length);

            // Parentheses are stripped only when the walk closed a balanced group; an unbalanced
            // tail is returned whole.
            if (depth == 0 && bld.Length > 1)
            {
                bld.Remove(bld.Length - 1, 1).Remove(0, 1);
            }

            // i counts the characters consumed from the end, so the prefix is everything before
            // them.
            return Tuple.Create(bld.ToString(), s.Substring(0, s.Length - i));
        }

        /// <summary>
        /// When the last group is a percentage, the group before it is taken instead. Example:
        /// "Total (Sheet2) (25%)" first yields "25%", the regex matches, and the second pass on
        /// "Total (Sheet2)" yields "Sheet2".
        /// </summary>
        public static string ExtractSheetReference(string formattedName)
        {
            var result = ExtractLastBracketedExp(formattedName);
            if (PercentageRegex.IsMatch(result.Item1))
            {
                // TrimEnd drops the space before the percentage group so the next walk starts on
                // ')'.
                result = ExtractLastBracketedExp(result.Item2.TrimEnd());
            }

            return result.Item1;
        }

        /// <summary>
        /// Splits the quote-stripped location on '!'. Two tokens give sheet and cell; three tokens
        /// skip the first, so "Book!Sheet!A1" gives ("Sheet", "A1"); one token or the literal "REF"
        /// gives two empty strings; four or more use the first two tokens.
        /// </summary>
        public static Tuple<string, string> GetSheetAndCell(this string sheetLocation)
        {
            if (sheetLocation == "REF")
                return new Tuple<string, string>("", "");

            var start = 0;

            var tokens = sheetLocation.RemoveQuotes().Split('!');
            if (tokens.Length == 3)
                start = 1;
            var end = start + 1;
            if (tokens.Length <= end)
                return new Tuple<string, string>("", "");

            return Tuple.Create<string, string>(tokens[start].RemoveQuotes(), tokens[end]);
        }

        /// <summary>
        /// Rebuilds the location as quoted sheet name, '!' and cell, dropping any leading third
        /// segment.
        /// </summary>
        public static string GetSheetAndCellAsString(string sheetLocation)
        {
            var (sheet, cell) = GetSheetAndCell(sheetLocation);
            return sheet.AddQuotes() + "!" + cell;
        }

        public enum UnprotectSheetResult
        {
            Successful,
            NotProtected,
            UnknownPassword,
            UnknownError
        }

        /// <summary>
        /// Any exception from Unprotect is caught and ignored, so a workbook protected with another
        /// password stays protected and the call still returns normally.
        /// </summary>
        public static void UnprotectWorkbook(IWorkbook wb)
        {
            try
            {
                // Remove protection if needed
                try
                {
                    if (wb.IsProtected)
                        wb.Unprotect(password: "RenveFen123");
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns UnknownPassword only when both the sheet-specific password and the fixed
        /// fallback fail. Errors outside those two Unprotect calls, such as reading IsProtected,
        /// propagate to the caller.
        /// </summary>
        public static UnprotectSheetResult TryUnprotectSheet(this Worksheet worksheet, bool throwUnknownError = true)
        {
            try
            {
                if(!worksheet.IsProtected)
                    return UnprotectSheetResult.NotProtected;

                try
                {
                    worksheet.Unprotect(GetPasswordForSheet(worksheet));
                }
                catch (System.Exception)
                {
                    try
                    {
                        worksheet.Unprotect(password: "RenveFen123");
                    }
                    catch (Exception)
                    {
                        return UnprotectSheetResult.UnknownPassword;
                    }
                }

                return UnprotectSheetResult.Successful;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The fixed helper sheet names decide first. Only other sheets reach the content checks,
        /// where a data or recon-data match overrides a recon match because it is checked second.
        /// When nothing matches, null is returned and TryUnprotectSheet passes it to Unprotect.
        /// </summary>
        private static string GetPasswordForSheet(Worksheet worksheet)
        {
            string password = null;

            switch(worksheet.Name)
            {
                case TB_COLUMN_FILTER_SHEET_NAME:
                case TB_ROW_FILTER_SHEET_NAME:
                    password = string.Empty;
                    break;
                case ATTACHMENT_SHEET_NAME:
                case GROUPING_SHEET_NAME:
                case INDEX_SHEET_NAME:
                case MAPPING_SHEET_NAME:
                case REPORT_SHEET_NAME:
                case TABS_SHEET_NAME:
                case COMMENT_SHEET_NAME:
                    password = "RenveFen123";
                    break;
            }

            if (password == null)
            {
                if (IsReconSheet(worksheet))
                    password = string.Empty;
                if (IsDataSheet(worksheet) || IsReconDataSheet(worksheet))
                    password = "RenveFen123";
            }

            return password;
        }

        /// <summary>
        /// A data sheet has its own name, in bold, in A1. Any exception while reading A1 is caught
        /// and yields false.
        /// </summary>
        public static bool IsDataSheet(this Worksheet worksheet)
        {
            try
            {
                try
                {
                    if (worksheet.Cells[SENTINEL_ROW, SENTINEL_ROW].Value.ToString() == worksheet.Name
                        && worksheet.Cells[SENTINEL_ROW, SENTINEL_ROW].Font.Bold)
                        return true;
                }
                catch
                {
                    // ignore
                }

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A recon data sheet is a data sheet whose A2 text is "Target Recon Value:". Unlike in
        /// IsDataSheet, an exception while reading A2 reaches the caller.
        /// </summary>
        public static bool IsReconDataSheet(this Worksheet worksheet)
        {
            try
            {
                if (IsDataSheet(worksheet)
                    && worksheet.Cells[1, SENTINEL_ROW].Value.ToString() == "Target Recon Value:")
                    return true;

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static Worksheet GetHiddenCommentWorkSheet(this IWorkbook workbook)
        {
            try
            {
                return FindOrAddHiddenSheet(workbook, COMMENT_SHEET_NAME);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up the sheet by exact name and returns null for a null workbook. A missing sheet
        /// is added hidden inside BeginUpdate/EndUpdate, and then the sheet that was active before
        /// the add is selected again.
        /// </summary>
        public static Worksheet FindOrAddHiddenSheet(IWorkbook workbook, string sheetName)
        {
            try
            {
                if (workbook == null) return null;
                // The active sheet's name is captured before Add so it can be restored afterwards.
                string workSheetName = workbook.Worksheets.ActiveWorksheet.Name;
                var sheet = workbook.Worksheets.FirstOrDefault(s => s.Name == sheetName);

                if (sheet == null)
                {
                    workbook.BeginUpdate();
                    sheet = workbook.Worksheets.Add(sheetName);
                    sheet.Visible = false;

                    workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[workSheetName];
                    workbook.EndUpdate();
                }
                return sheet;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Custom XML parts are counted to the console and then cleared, but custom document
        /// property names are only printed and stay in the workbook.
        /// </summary>
        public static IWorkbook OpenWorkbook(byte[] workbookFile)
        {
            try
            {
                var workbook = new DevExpress.Spreadsheet.Workbook();
                workbook.LoadDocument(workbookFile);
                UnprotectWorkbook(workbook);
                if (workbook.CustomXmlParts != null) Console.WriteLine("wb data " + workbook.CustomXmlParts.LongCount());
                if (workbook.CustomXmlParts != null) workbook.CustomXmlParts.Clear();


                foreach (var name in workbook.DocumentProperties.Custom.Names)
                {
                    Console.WriteLine("wb cust data " + name);
                }
                return workbook;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool IsReconSheet(this Worksheet sheet)
        {
            try
            {
                // Recon sheets carry the sentinel text in AZ1, row 0 of the hidden control column.
                bool isRecon = Convert.ToString(sheet.Cells[SENTINEL_ROW, HIDDEN_CONTROL_COL].Value) == RECON_SHEET_SENTINEL;

                return isRecon;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deleting column Q shifts the columns after it to the left, but N lies before Q, so
        /// DROPDOWN_COL still points at the same column when it is hidden.
        /// </summary>
        public static void RemoveReconFormulas(this Worksheet reconSheet)
        {
            try
            {
                reconSheet.Columns[ATTACHMENT_COL].Delete();
                reconSheet.Columns[DROPDOWN_COL].Visible = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
