/*
 * Lays out a spreadsheet worksheet from an integration definition, fills it with merged import
 * data, and restyles it afterwards. DrawSheetFromIntegrationDefinition clears the sheet and draws
 * a title row, an optional recon row, a note block, a header row and one template data row, then
 * stores DataStartRow and the recon cell addresses in the definition's settings.
 * ImportDataIntoDesignedWorksheet2 reads those settings to write merge results from that row
 * onward, add SUM totals below numeric and classifier columns, and call FormatDataSheet, which
 * reapplies colours, validations, formulas and column widths row by row. Drawing therefore has to
 * run before import or formatting. IsDataSheetsReconSheetComplete separately checks a
 * SpreadsheetGear worksheet for empty picker cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.Databasing;
using RenveFen.Data.Helpers;
using RenveFen.Utilities;
using BorderLineStyle = DevExpress.Spreadsheet.BorderLineStyle;
using Color = System.Drawing.Color;

namespace RenveFen.UserControls.Base
{
    /// <summary>
    /// Holds only static members; the three cached header styles are the only state shared between
    /// calls.
    /// </summary>
    public class IntegrationDefinitionUtils
    {
        /// <summary>
        /// Prefix of the note written below the totals when an import reaches its row limit;
        /// FormatDataSheet finds the note by this prefix, so both must use the same text.
        /// </summary>
        private const string PREVIEW_ROWS_LIMITED_TEXT = "NOTE: Rows Imported for PREVIEW Limited to: ";
        /// <summary>
        /// Cached workbook styles, reassigned by InitWorkbookHeaderStyles from whichever workbook
        /// was used last; being static, a call on one workbook replaces the styles fetched for
        /// another.
        /// </summary>
        private static Style AttachmentHeaderStyle;
        private static Style NumberHeaderStyle;
        private static Style TextHeaderStyle;

        /// <summary>
        /// Rebuilds the sheet from scratch: row 0 holds the title, row 1 the recon row when
        /// IsReconSheet is set, zero-based row 3 the headers and row 4 a template data row, after
        /// which DataStartRow becomes 5. In design mode the recon target shows as its address text
        /// and data cells get colours, validations and formulas; outside design mode the target
        /// cell holds a formula pointing at that address.
        /// </summary>
        public static void DrawSheetFromIntegrationDefinition(bool designMode, Worksheet worksheet, IntegrationDefinition integrationDefinition, bool isDataRemovedDueToRedesign = false)
        {
            #region Draw Title Row (Section 1)
            // Values, formats, conditional formats, protected ranges and borders in the used range
            // are all cleared, so nothing from an earlier layout survives into the new one.
            worksheet.Clear(worksheet.GetUsedRange());
            worksheet.ClearFormats(worksheet.GetUsedRange());
            worksheet.ConditionalFormattings.Clear();
            worksheet.ProtectedRanges.Clear();
            worksheet.GetUsedRange().Borders.RemoveBorders();
            var rowIndex = 0;
            worksheet.Rows[rowIndex][0].Value = integrationDefinition.SheetName;
            worksheet.Rows[rowIndex][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            BoldFontCell(worksheet.Rows[rowIndex][0]);
            rowIndex++;
            #endregion
            #region Draw Recon Info Row (Section 2)
            // Saved so the recon labels can be realigned after autofit, in the block that runs
            // while the sheet is unprotected.
            var reconRowIndex = rowIndex;
            if (integrationDefinition.IsReconSheet)
            {
                worksheet.Rows[rowIndex][0].Value = "Target Recon Value:";
                worksheet.Rows[rowIndex][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                var cell = worksheet.Rows[rowIndex][1];
                if (designMode)
                {
                    // Design mode shows the target address as plain text instead of evaluating it,
                    // since there may be no data to point at yet.
                    cell.Value = integrationDefinition.Settings.ReconTargetAddress;
                    ItalicCell(cell);
                }
                else
                {
                    cell.Formula = "=" + integrationDefinition.Settings.ReconTargetAddress;
                    BoldFontCell(cell);
                }
                // The recon cells land at B2, D2 and F2, and their addresses are written back into
                // the definition's settings. FormatDataSheet and the import read these settings
                // later, so they must be set here first.
                integrationDefinition.Settings.ReconTargetTotalLocalAddress = worksheet.Rows[rowIndex][1].GetReferenceA1();
                worksheet.Rows[rowIndex][2].Value = "Current Total:";
                worksheet.Rows[rowIndex][2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress = worksheet.Rows[rowIndex][3].GetReferenceA1();
                worksheet.Rows[rowIndex][4].Value = "Difference:";
                worksheet.Rows[rowIndex][4].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                integrationDefinition.Settings.ReconDifferenceLocation = worksheet.Rows[rowIndex][5].GetReferenceA1();
                // The current total points at ReconCurrentTotalLocalAddress; the import later
                // moves that address to the totals cell under the recon column and rewrites both
                // formulas.
                worksheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Formula = "=" + integrationDefinition.ReconCurrentTotalLocalAddress;
                worksheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Font.Bold = true;
                worksheet.Range[integrationDefinition.Settings.ReconDifferenceLocation].Formula = integrationDefinition.ReconDifferenceFormula;
                BoldFontCell(worksheet.Rows[rowIndex][0], worksheet.Rows[rowIndex][2], worksheet.Rows[rowIndex][3], worksheet.Rows[rowIndex][4]);
            }
            #endregion
            #region Draw Data Sheet Details Notes (Section 3)
            // Design mode takes precedence over the redesign message when both flags are set.
            var note = "No data has been imported yet.";
            if (designMode)
            {
                note = "Design mode";
            }
            else if (isDataRemovedDueToRedesign)
            {
                note = "Data has been removed due to Datasheet redesign, please import data again.";
            }
            // The note occupies a merged block running from SheetDetailsLocalAddress to the end
            // address, and its text goes into the first cell of the block.
            worksheet.Range[integrationDefinition.SheetDetailsLocalAddress + ":" + integrationDefinition.SheetDetaulsLocalAddressEnd].Merge();
            var noteCell = worksheet.Cells[integrationDefinition.SheetDetailsLocalAddress];
            noteCell.Value = note;
            ItalicCell(noteCell);
            BoldFontCell(noteCell);
            #endregion
            #region Draw Data Sheet Column Names Header (Section 4)
            // Skips two rows from the recon row, so the headers sit at zero-based row 3 whether or
            // not a recon row was drawn.
            rowIndex += 2;
            var headerRowIndex = rowIndex;
            var columnNameList = new List<string>();
            // Header cells are placed by this counter rather than by the column's index, so a
            // repeated UniqueID is skipped and later headers shift left. Example: UniqueIDs A, B,
            // A, C put headers for A, B and C in columns 0, 1 and 2.
            var mergedCountColumnIndex = 0;
            for (var columnIncrement = 0; columnIncrement <= integrationDefinition.Columns.Count - 1; columnIncrement++)
            {
                if (!columnNameList.Contains(integrationDefinition.Columns[columnIncrement].UniqueID.ToString()))
                {
                    columnNameList.Add(integrationDefinition.Columns[columnIncrement].UniqueID.ToString());
                    var headerCell = worksheet.Rows[rowIndex][mergedCountColumnIndex];
                    var columnName = integrationDefinition.Columns[columnIncrement].Name;
                    if (designMode && integrationDefinition.UniqueIdentifierIntegrationColumn != null &&
                        integrationDefinition.UniqueIdentifierIntegrationColumn.UniqueID ==
                        integrationDefinition.Columns[columnIncrement].UniqueID)
                    {
                        // The key marker is added only in design mode, so imported sheets show
                        // plain column names.
                        columnName = columnName + " (Key)";
                    }
                    headerCell.Value = columnName;
                    FormatHeaderCell(headerCell);
                    mergedCountColumnIndex++;
                }
            }
            #endregion
            #region Draw Data Sheet Column Data
            // Template data row at zero-based row 4; unlike the header loop, cells here are
            // addressed by the column's own index.
            rowIndex++;
            for (var columnIncrement = 0; columnIncrement <= integrationDefinition.Columns.Count - 1; columnIncrement++)
            {
                var currentCell = worksheet.Rows[rowIndex][columnIncrement];
                currentCell.Value = CellValue.Empty;

                var associatedColumn = integrationDefinition.Columns[columnIncrement];
                if (designMode)
                {
                    HandleCellColour(integrationDefinition, currentCell, associatedColumn);
                }
                if (associatedColumn.UserEditable)
                {
                    currentCell.Protection.Locked = false;
                }
                else
                {
                    // A non-editable column becomes a protected range covering the whole column,
                    // named from the part of its reference before the colon, e.g. a reference C:C
                    // gives DataColumnCProtected.
                    var columnLocation = worksheet.Columns[integrationDefinition.Columns.IndexOf(associatedColumn)].GetReferenceA1();
                    worksheet.ProtectedRanges.Add(string.Format("DataColumn{0}Protected", columnLocation.Split(':')[0]), columnLocation);
                }
                if (designMode)
                {
                    HandleColumnSpecificFormatting(integrationDefinition, worksheet, rowIndex, currentCell, associatedColumn);
                }
            }
            rowIndex++;
            // The template row is zero-based 4, so DataStartRow holds 5, its 1-based number; the
            // import and FormatDataSheet subtract from it to get zero-based indices.
            integrationDefinition.Settings.DataStartRow = rowIndex;
            FormatDataSheet(worksheet, integrationDefinition);
            #endregion
            // Locks the title, recon, note and header rows, zero-based 0 to 3 when rowIndex is 5.
            for (var rowcoverlockingincrement = 0; rowcoverlockingincrement < rowIndex - 1; rowcoverlockingincrement++)
            {
                worksheet.Rows[rowcoverlockingincrement].Protection.Locked = true;
            }
            worksheet.Columns.AutoFit(0, worksheet.Columns.LastUsedIndex);
            // UnprotectSheet is called before the final formatting below and ProtectSheet after
            // it, so the styling happens between the two.
            WorkbookUtils.UnprotectSheet(worksheet);
            #region Formatting bit before sheet becomes read only
            worksheet.Rows[0][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            if (integrationDefinition.IsReconSheet)
            {
                worksheet.Rows[reconRowIndex][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                worksheet.Rows[reconRowIndex][2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                worksheet.Rows[reconRowIndex][4].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
            }
            // Header styles are applied again after autofit, and each column's width is clamped
            // between 500 and 1250, e.g. an autofit width of 1400 becomes 1250 and 300 becomes
            // 500.
            if (integrationDefinition.Columns.Count > 0)
            {
                columnNameList = new List<string>();
                mergedCountColumnIndex = 0;
                for (var columnIncrement = 0; columnIncrement < integrationDefinition.Columns.Count; columnIncrement++)
                {
                    if (!columnNameList.Contains(integrationDefinition.Columns[columnIncrement].UniqueID.ToString()))
                    {
                        columnNameList.Add(integrationDefinition.Columns[columnIncrement].UniqueID.ToString());
                        FormatHeaderCell(worksheet.Rows[headerRowIndex][mergedCountColumnIndex]);
                        mergedCountColumnIndex++;
                    }
                    if (integrationDefinition.Columns[columnIncrement].UserEditable)
                    {
                        // Unlocking the whole column lets users edit cells in it beyond the
                        // template row too.
                        worksheet.Columns[columnIncrement].Protection.Locked = false;
                    }
                    if (worksheet.Columns[columnIncrement].Width > 1250)
                    {
                        worksheet.Columns[columnIncrement].Width = 1250;
                    }
                    if (worksheet.Columns[columnIncrement].Width < 500)
                    {
                        worksheet.Columns[columnIncrement].Width = 500;
                    }
                }
            }
            #endregion

            WorkbookUtils.ProtectSheet(worksheet);
        }
        /// <summary>
        /// Returns the workbook's style with this name. A new style gets a bold italic font, light
        /// blue fill and a thin black bottom border; an existing style is returned with its
        /// settings untouched.
        /// </summary>
        private static Style PrepHeaderStyle(Worksheet workSheet, string Stylename)
        {
            Style res;
            Style style = null;
            if (workSheet.Workbook.Styles.Contains(Stylename) == false)
            {
                style = workSheet.Workbook.Styles.Add(Stylename);
                style.Font.Bold = true;
                style.Fill.BackgroundColor = Color.LightBlue;
                style.Font.FontStyle = SpreadsheetFontStyle.Italic;
                style.Borders.BottomBorder.Color = Color.Black;
                style.Borders.BottomBorder.LineStyle = BorderLineStyle.Thin;
            }
            else
            {
                style = workSheet.Workbook.Styles[Stylename];
            }
            res = style;
            return res;
        }
        /// <summary>
        /// Alignment is assigned on every call, including for styles that already existed, so each
        /// call resets the horizontal alignment of all three header styles.
        /// </summary>
        private static void InitWorkbookHeaderStyles(Worksheet workSheet)
        {
            AttachmentHeaderStyle = PrepHeaderStyle(workSheet, "AttachmentHeaderStyle");
            AttachmentHeaderStyle.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            NumberHeaderStyle = PrepHeaderStyle(workSheet, "NumberHeaderStyle");
            NumberHeaderStyle.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
            TextHeaderStyle = PrepHeaderStyle(workSheet, "TextHeaderStyle");
            TextHeaderStyle.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
        }

        /// <summary>
        /// Writes merge results below the header. MapVersion 1 without preview imports whole
        /// columns at once and then reformats numeric cells; other map versions, or preview, walk
        /// the records one by one, applying deletes, inserts and state colours. Both paths then
        /// clear leftover rows, add totals, may write the preview note, reformat, and for recon
        /// sheets post the definition to the server. amountOfRowsImported receives the number of
        /// records written.
        /// </summary>
        public static void ImportDataIntoDesignedWorksheet2(ImportBase currentImportDefinition, Worksheet workSheet, OrderedListMergeResult<System.Data.DataRow> mergeResult, out int amountOfRowsImported, int maxRowsToBeImported = int.MaxValue, bool previewonly = false)
        {
            #region Global style setup
            InitWorkbookHeaderStyles(workSheet);
            #endregion
            #region Add Data/Listing to WorkSheet
            var rowsImported = 0;
            // With DataStartRow 5, currentRow starts at 3, the zero-based header row; both paths
            // advance it before writing, so the first record lands on zero-based row 4.
            var currentRow = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 2; //2 Row offset for 0 index vs 1 index
            // BeginUpdate is paired with EndUpdate in the finally block, so the workbook leaves
            // update mode even when an exception escapes.
            workSheet.Workbook.BeginUpdate();
            try
            {
            if (currentImportDefinition.MapVersion == 1 && previewonly == false)
            {
                currentImportDefinition.GetMappedDataTableFromBytes(currentImportDefinition.DataTableBytes);
                foreach (var currentColumn in currentImportDefinition.IntegrationDefinition.Columns)
                {
                    var currentColumnCopy = currentColumn;
                    // Integration columns are matched to mapped columns by name; a column with no
                    // match gets no values.
                    var currentMappedColumn = currentImportDefinition.MappedColumns.FirstOrDefault(c => c.MapsToSpreadSheetColumn == currentColumnCopy.Name);
                    if (currentMappedColumn != null)
                    {
                        var currentList = new List<string>();

                        foreach (var kvp in mergeResult.FullResult)
                        {
                            currentList.Add(kvp.Item[currentMappedColumn.MapsToSpreadSheetColumn].ToString());
                        }
                        // Writes the column's values downward from zero-based row currentRow + 1,
                        // row 4 in the example, into the integration column's index.
                        workSheet.Import(currentList.ToArray(), currentRow + 1, currentImportDefinition.IntegrationDefinition.Columns.IndexOf(currentColumnCopy), true);
                    }
                }
                // Every record in FullResult is written in this path, and maxRowsToBeImported is
                // not consulted.
                currentRow += mergeResult.FullResult.Count;
                rowsImported = mergeResult.FullResult.Count;
                // Revisits every written row, from zero-based DataStartRow - 1 to currentRow; e.g.
                // 3 records leave currentRow at 6, so rows 4 to 6 are formatted.
                for (int incrementRows = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 1; incrementRows <= currentRow; incrementRows++)
                {
                    foreach (IntegrationColumn incrementColumns in currentImportDefinition.IntegrationDefinition.Columns)
                    {
                        // Key column cells get a solid gold fill on every row in this path,
                        // whatever the record's state.
                        if (incrementColumns.UniqueID == currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn.UniqueID)
                        {
                            var cellToManipulate = workSheet.Rows[incrementRows][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(incrementColumns)];
                            cellToManipulate.FillColor = Color.Gold;
                            cellToManipulate.Fill.FillType = FillType.Pattern;
                            cellToManipulate.Fill.PatternType = PatternType.Solid;
                        }
                        if (incrementColumns.Type == IntegrationColumnType.Numeric)
                        {
                            workSheet.Rows[incrementRows][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(incrementColumns)].NumberFormat = "#,##0.00_);(#,##0.00)";
                            try
                            {
                                // Re-parses the displayed text so numbers imported as text become
                                // doubles. Parsing tries the default overload, then
                                // NumberStyles.Any with the current culture, then the invariant
                                // culture. Empty text counts as 0, and when all three fail the
                                // space-stripped text is written back instead.
                                var stringValue = workSheet.Rows[incrementRows][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(incrementColumns)].DisplayText;
                                if (string.IsNullOrEmpty(stringValue)) { stringValue = "0"; }
                                stringValue = stringValue.Replace(" ", string.Empty);
                                double currentDouble = double.MinValue;
                                if (double.TryParse(stringValue, out currentDouble) == false)
                                {
                                    if (double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out currentDouble) == false)
                                    {
                                        if (double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out currentDouble) == false)
                                        {
                                            currentDouble = double.MinValue;
                                        }
                                    }
                                }
                                if (currentDouble != double.MinValue)
                                {
                                    workSheet.Rows[incrementRows][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(incrementColumns)].Value = currentDouble;
                                }
                                else
                                {
                                    workSheet.Rows[incrementRows][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(incrementColumns)].Value = stringValue;
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
            }

            // Per-record path for map versions other than 1, or for any preview.
            if ((currentImportDefinition.MapVersion != 1) | previewonly == true)
            {
                foreach (var currentRecord in mergeResult.FullResult)
                {
                    // Stops once the running count is above the limit.
                    if (rowsImported > maxRowsToBeImported)
                    {
                        break;
                    }
                    currentRow++;
                    // A deleted record removes the row at currentRow and steps back, so the next
                    // record reuses the same index; it does not add to rowsImported.
                    if (currentRecord.State == OrderedListMergeResultItemState.DeleteInTarget) //Delete
                    {
                        workSheet.Rows[currentRow].Delete(DeleteMode.EntireRow);
                        currentRow--;
                        continue;
                    }
                    if (currentRecord.State == OrderedListMergeResultItemState.AddedInSource) //Insert
                    {
                        // An added record inserts a new row at currentRow, pushing the existing
                        // rows down before values are written.
                        workSheet.Rows[currentRow].Insert(InsertCellsMode.EntireRow);
                    }
                    // The whole row is locked first, and the loop below unlocks only the cells in
                    // editable columns.
                    workSheet.Rows[currentRow].Protection.Locked = true;
                    foreach (var currentColumn in currentImportDefinition.IntegrationDefinition.Columns)
                    {
                        var currentColumnCopy = currentColumn;
                        var currentMappedColumn =
                            currentImportDefinition.MappedColumns.FirstOrDefault(
                                c => c.MapsToSpreadSheetColumn == currentColumnCopy.Name);
                        var cellToPlaceValue =
                            workSheet.Rows[currentRow][
                                currentImportDefinition.IntegrationDefinition.Columns.IndexOf(currentColumnCopy)];
                        if (currentColumn.UserEditable)
                        {
                            cellToPlaceValue.Protection.Locked = false;
                        }
                        // A column that has no mapping is left empty, which lets files with fewer
                        // columns import.
                        if (currentMappedColumn == null)
                        {
                            continue;
                        } //we will just leave the cell empty - for importing files with less columns
                        var stringValue =
                            currentRecord.Item[currentMappedColumn.MapsToSpreadSheetColumn].ToString();
                        // For ChangedOnlyInTarget records every value except the key is blanked,
                        // so only the key remains on that row.
                        if (currentRecord.State == OrderedListMergeResultItemState.ChangedOnlyInTarget &&
                            currentColumnCopy.UniqueID !=
                            currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn
                                .UniqueID)
                        {
                            stringValue = string.Empty;
                        }
                        if (currentColumnCopy.UniqueID ==
                            currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn
                                .UniqueID)
                        {
                            // Only the key cell is coloured by state: gold for added records,
                            // burlywood for ChangedOnlyInTarget, transparent for anything else.
                            switch (currentRecord.State)
                            {
                                case OrderedListMergeResultItemState.AddedInSource:
                                    cellToPlaceValue.FillColor = Color.Gold; //New
                                    cellToPlaceValue.Fill.FillType = FillType.Pattern;
                                    cellToPlaceValue.Fill.PatternType = PatternType.Solid;
                                    break;
                                case OrderedListMergeResultItemState.ChangedOnlyInTarget:
                                    cellToPlaceValue.FillColor = Color.BurlyWood; //Revised
                                    cellToPlaceValue.Fill.FillType = FillType.Pattern;
                                    cellToPlaceValue.Fill.PatternType = PatternType.Solid;
                                    break;
                                default:
                                    cellToPlaceValue.FillColor = Color.Transparent; //No Change
                                    break;
                            }
                        }
                        switch (currentColumnCopy.Type)
                        {
                            case IntegrationColumnType.Numeric:
                                if (string.IsNullOrEmpty(stringValue)) stringValue = "0";
                                stringValue = stringValue.Replace(" ", string.Empty);
                                // Same three-step parse as the double path above, but into a
                                // decimal, with decimal.MinValue marking failure and the
                                // space-stripped text written when parsing fails; an empty value
                                // becomes 0.
                                decimal currentDecimal = decimal.MinValue;
                                if (decimal.TryParse(stringValue, out currentDecimal) == false)
                                {
                                    if (decimal.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out currentDecimal) == false)
                                    {
                                        if (decimal.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out currentDecimal) == false)
                                        {
                                            currentDecimal = decimal.MinValue;
                                        }
                                    }
                                }
                                if (currentDecimal != decimal.MinValue)
                                {
                                    cellToPlaceValue.Value = currentDecimal; //This coerces to a string otherwise, which is problematic here
                                }
                                else
                                {
                                    cellToPlaceValue.Value = stringValue;
                                }
                                break;
                            case IntegrationColumnType.Text:
                                // The leading apostrophe makes the spreadsheet keep the value as
                                // text, so entries such as codes with leading zeros are not turned
                                // into numbers.
                                cellToPlaceValue.Value = "'" + stringValue.ToString();
                                break;
                            case IntegrationColumnType.FixedText:
                                cellToPlaceValue.Value = stringValue;
                                break;
                            default:
                                // Reached only for mapped columns; a mapped column of any type
                                // other than Numeric, Text or FixedText throws.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    rowsImported++;
                }
            }
            // Set before the clean-up below, so it counts records only, not the totals row or the
            // note.
            amountOfRowsImported = rowsImported;

            #region Clear any bits left after the current import... i.e. if the last file was larger then wipe the table first to make sure we don't have a mish mash of data
            // dataend is the 1-based number of the last used row. Rows from currentRow + 2, which
            // is the 1-based number of the row just below the last record, down to dataend are
            // cleared, e.g. currentRow 6 and dataend 10 clear rows 8:10.
            var dataend = workSheet.GetUsedRange().BottomRowIndex + 1;
            if (dataend >= currentRow + 2)
            {
                workSheet.Range[(currentRow + 2) + ":" + (dataend)].Clear();
            }
            #endregion
            #region Set total/percentage cells
            // Totals go on the row directly below the last record, zero-based 7 in the
            // three-record example.
            currentRow++;
            foreach (var currentColumn in currentImportDefinition.IntegrationDefinition.Columns.Where(
                c =>
                    (c.Type == IntegrationColumnType.Classifier || c.Type == IntegrationColumnType.Numeric)))
            {
                var cellToPlaceValue = workSheet.Rows[currentRow][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(currentColumn)];
                workSheet.Rows[currentRow].Protection.Locked = true;
                // When this is the recon column, its totals cell becomes the recon current total,
                // and the two recon formulas drawn in the title block are rewritten to point at
                // it.
                if (currentImportDefinition.IntegrationDefinition.IsReconSheet && currentImportDefinition.IntegrationDefinition.ReconColumn != null && currentColumn.Type == IntegrationColumnType.Numeric && currentImportDefinition.IntegrationDefinition.ReconColumn.ID == currentColumn.ID)
                {
                    string reconCurrentTotalLocalAddress = cellToPlaceValue.GetReferenceA1();
                    currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress = reconCurrentTotalLocalAddress;

                    workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Formula = "=" + currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress;
                    workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconDifferenceLocation].Formula = currentImportDefinition.IntegrationDefinition.ReconDifferenceFormula;
                }
                // The column letters of the cell are used as the column in the SUM formula.
                var cellCharacter = WorkbookUtils.GetColNameFromIndex(cellToPlaceValue.ColumnIndex);
                // With no rows imported, totals are set to 0 instead of a SUM formula. Otherwise,
                // in the example, DataStartRow 5 and currentRow 7 give =SUM(C5:C7), because
                // zero-based currentRow 7 is also the 1-based number of the last record row.
                if (rowsImported == 0)
                {
                    cellToPlaceValue.SetValue(0);
                }
                else
                {
                    cellToPlaceValue.Formula = string.Format("=SUM({0}{1}:{2}{3})", cellCharacter, currentImportDefinition.IntegrationDefinition.Settings.DataStartRow, cellCharacter, currentRow);
                }
            }
            #endregion

            // The note goes one row below the totals, and FormatDataSheet later finds it by
            // PREVIEW_ROWS_LIMITED_TEXT.
            if (rowsImported >= maxRowsToBeImported)
            {
                currentRow++;
                workSheet[currentRow, 0].Value = string.Format("{0}{1}", PREVIEW_ROWS_LIMITED_TEXT, maxRowsToBeImported);
            }

            // Colours, validations and formulas are reapplied to every data row, including rows
            // just inserted.
            FormatDataSheet(workSheet, currentImportDefinition.IntegrationDefinition);

            #region Recon calc
            if (currentImportDefinition.IntegrationDefinition.IsReconSheet)
            {
                // Recon sheets post the definition, which now carries the updated
                // ReconCurrentTotalLocalAddress, to this server endpoint; the returned bool is not
                // used.
                RenveFen.Helpers.Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", currentImportDefinition.IntegrationDefinition);
            }
            #endregion
            #endregion
            }
            finally
            {
                workSheet.Workbook.EndUpdate();
            }
        }
        /// <summary>
        /// Restyles the whole data block after a draw or an import. The recon cells get the number
        /// format, font style and left alignment; each data row is reset and recoloured and gets
        /// its per-column formulas and validations. Finally the bottom row's SUM cells are styled
        /// and the columns are autofitted and clamped to widths between 350 and 1550.
        /// </summary>
        public static void FormatDataSheet(Worksheet workSheet, IntegrationDefinition integrationDefinition)
        {
            // Cleared first because the row loop adds conditional formats to each cell again;
            // without this they would pile up on every call.
            workSheet.ConditionalFormattings.Clear();
            if (integrationDefinition.IsReconSheet)
            {
                ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconTargetTotalLocalAddress]);
                ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress]);
                ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconDifferenceLocation]);
                BoldFontCell(workSheet.Cells[integrationDefinition.Settings.ReconTargetTotalLocalAddress]);
                BoldFontCell(workSheet.Cells[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress]);
                BoldFontCell(workSheet.Cells[integrationDefinition.Settings.ReconDifferenceLocation]);
                workSheet.Range[integrationDefinition.Settings.ReconTargetTotalLocalAddress][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                workSheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                workSheet.Range[integrationDefinition.Settings.ReconDifferenceLocation][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            }

            // Zero-based header row, 3 when DataStartRow is 5; the scan starts one row below it.
            var firstDataRow = integrationDefinition.Settings.DataStartRow - 2;
            var lastRow = workSheet.GetDataRange().RowCount; //DataStartRow #, but we need to include the width of the whole sheet in case of some stubborn monkey pasting somewhere
            // rowScan is the number of bottom rows left out of the scan: 2 skips the totals row, 3
            // also skips the preview note. Example: a data range of 9 rows (0 to 8) with totals on
            // row 8 scans rows 4 to 7.
            var rowScan = 2;

            // Only column 0 of the last row is checked, since that is where the import writes the
            // note.
            if (workSheet.GetDataRange()[lastRow - 1, 0].Value.ToString().StartsWith(PREVIEW_ROWS_LIMITED_TEXT))
            {
                rowScan = 3;
            }

            for (var scanIterator = firstDataRow + 1; scanIterator <= lastRow - rowScan; scanIterator++)
            {
                foreach (var columnObject in integrationDefinition.Columns)
                {
                    var currentCell = workSheet.Rows[scanIterator][integrationDefinition.Columns.IndexOf(columnObject)];
                    ClearFormattingOfCell(currentCell);
                    HandleCellColour(integrationDefinition, currentCell, columnObject);
                    HandleColumnSpecificFormatting(integrationDefinition, workSheet, scanIterator, currentCell, columnObject);
                }
            }

            //Detect Bottom Rows & Parse For Internal Worksheet Formula
            firstDataRow = workSheet.GetDataRange().RowCount - 1;
            // firstDataRow now holds the zero-based index of the data range's bottom row, which is
            // the totals row or the note. This block runs only when that index is 5 or more.
            if (firstDataRow >= 5)  //if else we would be colouring some data point stuff in the parsing grid
            {
                var tmpcolumnCount = integrationDefinition.Columns.Count;
                for (var columnscanIterator = 0; columnscanIterator < tmpcolumnCount; columnscanIterator++) {
                    var currentCell = workSheet[firstDataRow, columnscanIterator];
                    ClearFormattingOfCell(currentCell);

                    if (currentCell.Value.IsEmpty == false)
                    {
                        // If the bottom row is the preview note, the scan steps up to the totals
                        // row above; firstDataRow stays decremented for the remaining columns.
                        if (currentCell.Value.ToString().StartsWith(PREVIEW_ROWS_LIMITED_TEXT))
                        {
                            firstDataRow--;
                            currentCell = workSheet[firstDataRow, columnscanIterator];
                            ClearFormattingOfCell(currentCell);
                        }

                        // Only cells whose formula begins with =SUM get the totals styling and
                        // number format.
                        if (currentCell.Formula.StartsWith("=SUM"))
                        {
                            FormatSumCell(currentCell);
                            ApplyNumberFormatToRange(currentCell);
                            continue;
                        }
                    }
                }
                // The autofit and width clamp also sit inside the guard, so they are skipped when
                // the bottom row is above zero-based row 5.
                workSheet.Columns.AutoFit(0, workSheet.Columns.LastUsedIndex);

                for (int tmporanotherloopness = 0; tmporanotherloopness <= workSheet.Columns.LastUsedIndex; tmporanotherloopness++)
                {
                    if (workSheet.Columns[tmporanotherloopness].Width > 1550)
                    {
                        workSheet.Columns[tmporanotherloopness].Width = 1550;
                    }
                    if (workSheet.Columns[tmporanotherloopness].Width < 350)
                    {
                        workSheet.Columns[tmporanotherloopness].Width = 350;
                    }
                }
            }
        }
        /// <summary>
        /// Sets one cell's content by column type: a number format for Numeric, list validation and
        /// a conditional fill for DerivedClassifierLabel and FixedValue, and IF or SUMIF formulas
        /// for Classifier. Other types are left unchanged. Addresses are built from rowIndex, so
        /// the same call serves the template row and every data row.
        /// </summary>
        private static void HandleColumnSpecificFormatting(IntegrationDefinition integrationDefinition, Worksheet workSheet, int rowIndex, Cell currentCell, IntegrationColumn associatedColumn)
        {
            switch (associatedColumn.Type)
            {
                case IntegrationColumnType.Numeric:
                    ApplyNumberFormatToRange(currentCell);
                    break;
                case IntegrationColumnType.DerivedClassifierLabel:
                    // The picker list holds the names of Classifier columns that share this
                    // column's source and auto-generate a picker; e.g. columns Rent and Rates give
                    // the list Rent,Rates.
                    var allClassifiers = from c in integrationDefinition.Columns
                                         where
                                             c.Type == IntegrationColumnType.Classifier &&
                                             c.SourceColumn != null && c.SourceColumn.ID == associatedColumn.SourceColumn.ID &&
                                             c.AutoGeneratesClassifierPickerColumn
                                         select c.Name;
                    workSheet.DataValidations.Add(currentCell, DataValidationType.List, string.Join(",", allClassifiers));
                    ApplyConditionalFormattingToEmptyCell(workSheet, currentCell, Color.Orange);
                    ApplyNormalTextFormatToRange(currentCell);
                    break;
                case IntegrationColumnType.Classifier:
                    if (associatedColumn.AutoGeneratesClassifierPickerColumn)
                    {
                        // Finds the DerivedClassifierLabel picker that shares this column's
                        // source, then the source column itself; First throws if either one is
                        // missing.
                        var columnItem = integrationDefinition.Columns.First(c =>
                            c.SourceColumn != null &&
                            c.SourceColumn.UniqueID ==
                            associatedColumn.SourceColumn.UniqueID &&
                            c.Type ==
                            IntegrationColumnType.DerivedClassifierLabel);
                        var derivativeColumnObject = integrationDefinition.Columns.First(c =>
                            c.UniqueID ==
                            columnItem.SourceColumn
                                .UniqueID);
                        var pickerLocation =
                            workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(columnItem)]
                                .GetReferenceA1();
                        var derivativeLocation =
                            workSheet.Rows[rowIndex][
                                integrationDefinition.Columns.IndexOf(derivativeColumnObject)].GetReferenceA1();
                        // Example: with the picker at C5, the source at B5 and this column named
                        // Rent, a numeric source gives =IF(C5="Rent",B5,0); a non-numeric source
                        // yields "" in place of 0.
                        if (derivativeColumnObject.Type == IntegrationColumnType.Numeric)
                        {
                            currentCell.FormulaInvariant = "=IF(" + pickerLocation + "=\"" + associatedColumn.Name +
                                                           "\"," + derivativeLocation + ",0)";
                            ApplyNumberFormatToRange(currentCell);
                        }
                        else
                        {
                            currentCell.FormulaInvariant = "=IF(" + pickerLocation + "=\"" + associatedColumn.Name +
                                                           "\"," + derivativeLocation + ",\"\")";
                            ApplyNormalTextFormatToRange(currentCell);
                        }
                    }
                    else
                    {
                        // Classifiers that have no picker get a formula only when a group formula
                        // is configured; otherwise the cell is left as it is.
                        if (associatedColumn.Settings.GroupFormula != null)
                        {
                            var sourceColumn =
                                integrationDefinition.Columns.First(c => c.UniqueID == associatedColumn.SourceColumn.UniqueID);
                            var groupColumn =
                                integrationDefinition.Columns.First(
                                    c => c.UniqueID == associatedColumn.Settings.GroupFormula.GroupColumnUniqueID);
                            var sourceLocation =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(sourceColumn)]
                                    .GetReferenceA1();
                            var groupLocation =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(groupColumn)].
                                    GetReferenceA1();
                            // Column letters are taken as the first character of each A1 address,
                            // e.g. source B5 and group A5 give B and A, and whole-column ranges
                            // B:B and A:A.
                            var currentColumn = string.Format("{0}", sourceLocation[0]);
                            var matchingColumn = string.Format("{0}", groupLocation[0]);
                            var currentColumnEntire = string.Format("{0}:{1}", sourceLocation[0], sourceLocation[0]);
                            var matchingColumnEntire = string.Format("{0}:{1}", groupLocation[0], groupLocation[0]);
                            // Example: at rowIndex 4, with an operator text of > and a comparison
                            // value of 100, the result is =IF(SUMIF(A:A,A5,B:B)>100,B5,0), so the
                            // row keeps its source value only when its group total passes the
                            // comparison.
                            var currentFormula =
                                "=IF(SUMIF([GroupingColumnEntire]{Separator}[GroupingColumn]{RowNumber}{Separator}[SourceColumnEntire])[CustomFormulaComparisonOperators][ComparisonValue]{Separator}[SourceColumn]{RowNumber}{Separator}0)"
                                    .Replace("{Separator}", ",")
                                    .Replace("[GroupingColumnEntire]", matchingColumnEntire)
                                    .Replace("[GroupingColumn]", matchingColumn)
                                    .Replace("{RowNumber}", (rowIndex + 1).ToString())
                                    .Replace("[SourceColumnEntire]", currentColumnEntire)
                                    .Replace("[CustomFormulaComparisonOperators]", associatedColumn.Settings.GroupFormula.ComparisonOperator.GetEnumDescription())
                                    .Replace("[ComparisonValue]", associatedColumn.Settings.GroupFormula.ComparisonValue.ToString(CultureInfo.InvariantCulture))
                                    .Replace("[SourceColumn]", currentColumn);
                            // FormulaInvariant parses the comma separators and the
                            // invariant-culture number regardless of the user's locale.
                            currentCell.FormulaInvariant = currentFormula;
                            ApplyNumberFormatToRange(currentCell);
                        }
                    }
                    break;
                case IntegrationColumnType.FixedValue:
                    // TagValues is passed directly as the source of the list validation.
                    var tagValues = associatedColumn.TagValues;
                    workSheet.DataValidations.Add(currentCell, DataValidationType.List, tagValues);
                    ApplyConditionalFormattingToEmptyCell(workSheet, currentCell, Color.Orange);
                    ApplyNormalTextFormatToRange(currentCell);
                    break;
            }
        }
        /// <summary>
        /// Adds a NotContainBlanks special conditional format on the cell and sets that format's
        /// fill background to the given colour.
        /// </summary>
        private static void ApplyConditionalFormattingToEmptyCell(Worksheet workSheet, Cell currentCell, Color colour)
        {
            ((ISupportsFormatting)(workSheet.ConditionalFormattings.AddSpecialConditionalFormatting(currentCell, ConditionalFormattingSpecialCondition.NotContainBlanks))).Formatting.Fill.BackgroundColor = colour;
        }
        /// <summary>
        /// Fills the cell by column type: dark gray for FixedValue and DerivedClassifierLabel,
        /// light gray for Classifier and yellow for DesignatedDataEntry; other types keep their
        /// fill. Cells in the key column also get a dark slate gray font.
        /// </summary>
        private static void HandleCellColour(IntegrationDefinition integrationDefinition, Cell currentCell, IntegrationColumn associatedColumn)
        {
            switch (associatedColumn.Type)
            {
                case IntegrationColumnType.FixedValue:
                case IntegrationColumnType.DerivedClassifierLabel:
                    currentCell.FillColor = Color.DarkGray;
                    break;
                case IntegrationColumnType.Classifier:
                    currentCell.FillColor = Color.LightGray;
                    break;
                case IntegrationColumnType.DesignatedDataEntry:
                    currentCell.FillColor = Color.Yellow;
                    break;
            }

            if (associatedColumn.UniqueID == integrationDefinition.UniqueIdentifierIntegrationColumn?.UniqueID)
            {
                currentCell.Font.Color = Color.DarkSlateGray;
            }
        }
        /// <summary>
        /// Resets only the font style and the borders; the fill, number format and value stay as
        /// they are.
        /// </summary>
        private static void ClearFormattingOfCell(Cell currentCell)
        {
            currentCell.Font.FontStyle = SpreadsheetFontStyle.Regular;
            currentCell.Borders.RemoveBorders();
        }
        /// <summary>
        /// Chooses a style from the cell's current value, so the header text must be set before
        /// this is called: "@" gets the centred style, numbers the right-aligned style and
        /// everything else the left-aligned style. The styles are fetched again from this cell's
        /// workbook on each call.
        /// </summary>
        private static void FormatHeaderCell(Cell cell)
        {
            InitWorkbookHeaderStyles(cell.Worksheet);
            if (cell.Value.TextValue == "@")
            {
                cell.Style = AttachmentHeaderStyle;
            }
            else if (cell.Value.IsNumeric)
            {
                cell.Style = NumberHeaderStyle;
            }
            else
            {
                cell.Style = TextHeaderStyle;
            }
        }
        /// <summary>
        /// Italic font with thin black top and bottom borders marks the totals cells.
        /// </summary>
        private static void FormatSumCell(CellRange range)
        {
            range.Font.FontStyle = SpreadsheetFontStyle.Italic;
            var borders = range.Borders;
            borders.BottomBorder.Color = Color.Black;
            borders.BottomBorder.LineStyle = BorderLineStyle.Thin;
            borders.TopBorder.Color = Color.Black;
            borders.TopBorder.LineStyle = BorderLineStyle.Thin;
        }
        /// <summary>
        /// Replaces each cell's FontStyle rather than combining with it, so the last of
        /// BoldFontCell or ItalicCell applied to a cell wins; an empty argument list changes
        /// nothing.
        /// </summary>
        public static void BoldFontCell(params Cell[] cells)
        {
            foreach (var cell in cells)
            {
                cell.Font.FontStyle = SpreadsheetFontStyle.Italic;
            }
        }
        /// <summary>
        /// Also replaces FontStyle outright. The note cell receives ItalicCell and then
        /// BoldFontCell, so the style set here is overwritten there.
        /// </summary>
        public static void ItalicCell(params Cell[] cells)
        {
            foreach (var cell in cells)
            {
                cell.Font.FontStyle = SpreadsheetFontStyle.Bold;
            }
        }
        /// <summary>
        /// Two decimals with thousands separators; negatives appear in parentheses, and the _) adds
        /// a trailing space to positives so they line up with negatives.
        /// </summary>
        private static void ApplyNumberFormatToRange(CellRange range)
        {
            range.NumberFormat = "#,##0.00_);(#,##0.00)";
            range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
        }
        /// <summary>
        /// Only the alignment changes; the number format and font are left as they are.
        /// </summary>
        private static void ApplyNormalTextFormatToRange(CellRange range)
        {
            range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
        }
        /// <summary>
        /// A missing definition and a non-recon sheet both count as complete. Otherwise, any null
        /// cell in an editable FixedValue or DerivedClassifierLabel column makes the sheet
        /// incomplete. Sequence is used as the column index, and the 1-based DataStartRow gives
        /// the first row.
        /// </summary>
        public static bool IsDataSheetsReconSheetComplete(SpreadsheetGear.IWorksheet worksheet, IntegrationDefinition integrationDefinition)
        {
            if (integrationDefinition == null)
            {
                return true;
            }
            if (!integrationDefinition.IsReconSheet)
            {
                return true;
            }
            foreach (var userDataColumn in integrationDefinition.UserEditableColumns.Where(x => x.Type == IntegrationColumnType.FixedValue || x.Type == IntegrationColumnType.DerivedClassifierLabel))
            {
                // The checked rows run from the zero-based first data row, DataStartRow - 1, down
                // to the last data row, the row above the totals row that ends the used range.
                var colRange = worksheet.Cells[integrationDefinition.Settings.DataStartRow - 1, userDataColumn.Sequence, worksheet.UsedRange.RowCount - 2, userDataColumn.Sequence];
                // Row indexes are relative to colRange, so 0 is the first data row.
                for (var rowCounter = 0; rowCounter < colRange.RowCount; rowCounter++)
                {
                    if (colRange.Cells[rowCounter, 0].Value == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
