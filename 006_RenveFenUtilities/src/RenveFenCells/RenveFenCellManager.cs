/*
 * Builds a single dictionary from workbook cells to anchor objects. It walks the hidden mapping,
 * grouping and comment worksheets and a caller-supplied list of recon source cells, and attaches
 * each role it finds to the target cell's anchor. ExtractRenveFenCells runs these passes in a
 * fixed order on one shared dictionary. GetOrAddRenveFenCellAnchor makes sure a cell that appears
 * in several passes gets one anchor, which is also stored on the cell's Tag. The count dictionary
 * passed in is kept in a static field that GetMappedCellCounts reads, so it is shared by every
 * caller of this class.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Utilities.Comments;
using static RenveFen.Utilities.WorkbookUtils;

namespace RenveFen.Utilities.RenveFenCells
{

	/// <summary>
	/// Class that make Custom RenveFenCells object in each chlid class
	/// </summary>
	public static class RenveFenCellManager
    {
        //used to pass the group of cells in the forme of mapping AS dictionary
        private static Dictionary<string, int> MappedCellCounts = new Dictionary<string, int>();

		/// <summary>
		/// Main extraction method: gets all RenveFenCells from various mappings and collections.
		/// </summary>
		/// <param name="workbook">The document workbook to extract the set of named cells</param>
		/// <param name="mappedCellCounts"></param>
		/// <param name="sheetInfo"></param>
		public static Dictionary<Cell, RenveFenCellAnchor> ExtractRenveFenCells(this IWorkbook workbook, Dictionary<string, int> mappedCellCounts, List<ReconCellInfo> sheetInfo, List<CommentItemDto> comments)
        {
            var result = new Dictionary<Cell, RenveFenCellAnchor>();
            // This must be set before ExtractMappingCells runs, because that pass reads counts
            // through GetMappedCellCounts(i); calling ExtractMappingCells directly uses whatever
            // dictionary was stored last.
            MappedCellCounts = mappedCellCounts;
            workbook.ExtractMappingCells(result);
            workbook.ExtractBalanceGroupingCells(result);
            workbook.ExtractReconSheetSourceCells(result, sheetInfo);
            // A null comment list skips only the comment pass; the anchors from the earlier passes
            // are still returned.
            if (comments != null)
                workbook.ExtractCommentCells(result, comments);
            return result;
        }

        /// <summary>
        /// Gets or adds a RenveFenCellAnchor for the given cell (to ensure a one-to-one mapping across all lists).
        /// </summary>
        /// <param name="forCell"></param>
        /// <param name="inDictionary"></param>
        /// <returns></returns>
        private static RenveFenCellAnchor GetOrAddRenveFenCellAnchor(this Cell forCell, Dictionary<Cell, RenveFenCellAnchor> inDictionary)
        {
            if (forCell == null)
                return null;
            // Returning the existing anchor lets a cell collect mapping, balance, recon and
            // comment roles from different passes on one object.
            if (inDictionary.ContainsKey(forCell))
                return inDictionary[forCell];
            var newItem = new RenveFenCellAnchor(forCell);
            inDictionary.Add(forCell, newItem);
            // Storing the anchor on the cell's Tag makes it reachable from the cell itself, not
            // just through the dictionary.
            forCell.Tag = newItem;
            return newItem;
        }

        /// <summary>
        /// Retrieves the hidden "Mapping" sheet and processes each row to extract formulas, expected/actual values, etc.
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Dictionary<Cell, RenveFenCellAnchor> ExtractMappingCells(this IWorkbook workbook, Dictionary<Cell, RenveFenCellAnchor> result)
        {
            // Each row holds the mapping formula in column 0, the expected value in column 1 and
            // comments in column 2; the row index i serves as the mapping's id.
            CellRange dataRange = workbook.GetHiddenMappingWorksheet().GetDataRange();

            for (int i = 0; i < dataRange.RowCount; i++)
            {
                string formula = dataRange[i, 0].Formula;
                string expectedValue = dataRange[i, 1].DisplayText;
                string comments = dataRange[i, 2].DisplayText;
                string linkedComment = expectedValue;
                bool isSumIf = false;
                string SumIFSLookup = "";
                // Rows are skipped when the formula is the literal "EMPTY", contains "REF"
                // anywhere (such as a #REF! error), or is empty.
                if (formula != "EMPTY" && !formula.Contains("REF") && formula.Length > 0)
                {
                    var cell = dataRange[i, 0];
                    // Only formulas that point at another cell are processed; a constant formula
                    // has no precedent and yields no anchor.
                    if (cell != null && cell.DirectPrecedents.Count > 0)
                    {
                        CellRange linkedCell = null;
                        // "SUMIF" also matches SUMIFS; for these, the anchor goes on the cell that
                        // LookupLinkedCellFromDatasheet resolves rather than on the summed range.
                        if (formula.Contains("SUMIF"))
                        {
                            SumIfFormulaParts sumIfForumlaParts = new SumIfFormulaParts(formula, "ExtractMappingCells");
                            SumIFSLookup = sumIfForumlaParts.KeyToLookup;
                            string keyForHover = sumIfForumlaParts.KeyToLookup;
                            if (keyForHover.Length == 0)
                                keyForHover = "Total";
                            linkedComment = linkedComment + ", Lookup[" + sumIfForumlaParts.ValueLookupColumnName + " = " + keyForHover + "]";
                            formula = formula.LookupLinkedCellFromDatasheet(workbook);
                            isSumIf = true;
                            // The lookup result is treated as an address once its "=" is removed.
                            linkedCell = workbook.GetCell(formula.Replace("=", ""));
                        }
                        else
                            linkedCell = cell.DirectPrecedents[0];

                        // Only the first existing cell of the resolved range receives the anchor,
                        // so a multi-cell range is represented by its top-left existing cell.
                        if (linkedCell != null && linkedCell.ExistingCells != null && linkedCell.ExistingCells.Count() > 0)
                        {
                            // The mapped count is looked up by the row index as text, for example
                            // row 3 uses key "3".
                            linkedCell.ExistingCells.First().GetOrAddRenveFenCellAnchor(result)
                                .AddOrUpdateMappingCell(i, expectedValue, GetMappedCellCounts(i), isSumIf, SumIFSLookup, comments);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Processes the hidden Groups sheet to extract opening and closing cell mappings.
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static Dictionary<Cell, RenveFenCellAnchor> ExtractBalanceGroupingCells(this IWorkbook workbook, Dictionary<Cell, RenveFenCellAnchor> result)
        {
            var wb = workbook;
            // Each row holds a link name in column 0 (apostrophes removed), the opening and
            // closing cell formulas in columns 1 and 2, and a comment in column 3.
            CellRange usedCells = wb.GetHiddenGroupingWorksheet().GetUsedRange();

            for (int i = 0; i < usedCells.RowCount; i++)
            {
                string linkName = usedCells[i, 0].DisplayText.Replace("'", "");
                string openingCell = usedCells[i, 1].Formula;
                string closingCell = usedCells[i, 2].Formula;
                string comment = usedCells[i, 3].DisplayText;

                // Opening and closing cells are handled independently, so one row can add an
                // opening balance to one cell and a closing balance to another; this pass skips
                // only on "REF!", not on the bare "REF" used elsewhere.
                if (openingCell != "EMPTY" && !openingCell.Contains("REF!") && linkName != "EMPTY")
                {
                    // The formula with "=" removed is resolved as a cell address.
                    var openingEntire = wb.GetCell(openingCell.Replace("=", ""));
                    if (openingEntire != null && openingEntire.ExistingCells != null && openingEntire.ExistingCells.Count() > 0)
                    {
                        openingEntire.ExistingCells.First()
                            .GetOrAddRenveFenCellAnchor(result)
                            .AddOrUpdateOpeningBalanceCell(i, linkName, string.Empty, comment);
                    }
                }
                if (closingCell != "EMPTY" && !closingCell.Contains("REF!") && linkName != "EMPTY")
                {
                    var closingEntire = wb.GetCell(closingCell.Replace("=", ""));
                    if (closingEntire != null && closingEntire.ExistingCells != null && closingEntire.ExistingCells.Count() > 0)
                    {

                        closingEntire.ExistingCells.First()
                            .GetOrAddRenveFenCellAnchor(result)
                            .AddOrUpdateClosingBalanceCell(i, linkName, string.Empty, comment);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Processes recon source cells.
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="result"></param>
        /// <param name="reconCells"></param>
        public static void ExtractReconSheetSourceCells(this IWorkbook workbook, Dictionary<Cell, RenveFenCellAnchor> result, List<ReconCellInfo> reconCells)
        {
            foreach (var sheet in reconCells)
            {
                // The try block is per entry, so one bad entry is logged and the remaining recon
                // cells are still processed.
                try
                {
                    string cellAddress = sheet.cellAddress;
                    if (cellAddress == "EMPTY" || cellAddress.Contains("REF") || cellAddress.Length == 0)
                        continue;

                    CellRange cellEntry = workbook.GetCell(cellAddress.Replace("=", ""));
                    var sheetName = sheet.worksheet.Name;
                    // A recon cell counts as balanced only when it is flagged balanced and has no
                    // reference error.
                    bool balanced = sheet.balanced && !sheet.hasRefError;
                    if (cellEntry != null && cellEntry.ExistingCells != null && cellEntry.ExistingCells.Count() > 0)
                    {

                        // -1 is passed as the row index because these entries come from the
                        // supplied list, not from a hidden-sheet row.
                        cellEntry.ExistingCells.First()
                            .GetOrAddRenveFenCellAnchor(result)
                            .AddOrUpdateReconSourceCell(-1, sheetName, balanced, sheet.isLegacy, $"Recon Source Cell: {sheetName}", sheet.worksheetTitle);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading recon cell in highlight code: " + ex.Message);
                }
            }
        }

		/// <summary>
		/// Processes comment cells from the hidden comment worksheet (comment names and addresses).
		/// </summary>
		/// <param name="workbook"></param>
		/// <param name="result"></param>
		/// <param name="comments"></param>
		public static void ExtractCommentCells(this IWorkbook workbook, Dictionary<Cell, RenveFenCellAnchor> result, List<CommentItemDto> comments)
        {
            // Column 0 holds the comment item name and column 1 the formula giving the target cell
            // address.
            var commentSheetRange = workbook.GetHiddenCommentWorkSheet().GetDataRange();

            List<CommentItemDto> tempWorksheetComments = comments;
            for (int i = 0; i < commentSheetRange.RowCount; i++)
            {
                string cellAddress = commentSheetRange[i, 1].Formula;
                string linkName = commentSheetRange[i, 0].DisplayText;
                if (cellAddress != "EMPTY" && !cellAddress.Contains("REF") && cellAddress.Length > 0)
                {
                    var cellEntry = workbook.GetCell(cellAddress.Replace("=", ""));
                    if (cellEntry != null && cellEntry.ExistingCells != null)
                    {
                        // An address with no existing cell gets a single space written into it so
                        // the cell exists and can carry an anchor; this changes the workbook's
                        // contents.
                        if (cellEntry.ExistingCells.Count() == 0)
                            cellEntry.SetValueFromText(" ");

                        if (cellEntry.ExistingCells.Count() > 0)
                        {
                            // The anchor is created before the comments are filtered, so a row
                            // whose name matches no comment still adds an anchor with no comment
                            // attached.
                            var renveFenCell = cellEntry.ExistingCells.First().GetOrAddRenveFenCellAnchor(result);
                            // Every comment whose ItemName equals the row's link name is attached,
                            // so several comments can share one cell.
                            var tempCommentItems = tempWorksheetComments.Where(x => x.ItemName == linkName).ToList();
                            foreach (var commentItem in tempCommentItems)
                                renveFenCell.AddOrUpdateCommentCell(i, commentItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the mapped cell count for the sheet-qualified address of the given cell.
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static int GetMappedCellCounts(CellRange cell)
        {
            // The key is the sheet name without apostrophes, "!", and the address without "$", so
            // sheet 'My Sheet' cell $B$5 gives "My Sheet!B5".
            string address = cell.Worksheet.Name.Replace("'", "") + "!" + WorkbookUtils.RelativeAddressDevX(cell).Replace("$", "");
            // A key that is not in the dictionary yields a count of 0.
            int counts = 0;
            if (MappedCellCounts.ContainsKey(address))
                counts = MappedCellCounts[address.Replace("'", "")];
            return counts;
        }

        /// <summary>
        /// Looks up the row index as a decimal string in the same static dictionary the address
        /// overload uses; for example, RowID 7 reads key "7", and a missing key returns 0.
        /// </summary>
        public static int GetMappedCellCounts(int RowID)
        {
            int counts = 0;
            if (MappedCellCounts.ContainsKey(RowID.ToString()))
                counts = MappedCellCounts[RowID.ToString()];
            return counts;
        }
    }
}
