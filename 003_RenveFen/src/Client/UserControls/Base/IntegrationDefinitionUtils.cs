/*
 * Builds a DevExpress worksheet from an integration definition and fills it with merged data rows.
 * The layout is a title row, an optional recon row, a merged placeholder note, a header row of
 * column names, and a data area with a totals row below it. DrawSheetFromIntegrationDefinition
 * clears the sheet, draws that layout, and writes the start row and recon cell addresses back into
 * the definition's Settings. ImportDataIntoDesignedWorksheet2 reads those settings to place rows,
 * then adds SUM totals and redirects the recon formulas to the recon column's total. Both hand off
 * to FormatDataSheet, which restyles cells per column type through the private helpers. Header
 * styles live in static fields that are rebound to the current workbook before each use.
 */
using DevExpress.Spreadsheet;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Data.Helpers;

using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Every member is static; the only state kept between calls is the three header style fields,
    /// which point into whichever workbook was styled most recently.
    /// </summary>
    public class IntegrationDefinitionUtils
    {
        /// <summary>
        /// Prefix of the footer note written when an import reaches its row limit. FormatDataSheet
        /// finds that footer by testing cell text with StartsWith on this same constant, so writer
        /// and reader stay in step through it.
        /// </summary>
        private const string PREVIEW_ROWS_LIMITED_TEXT = "NOTE: Rows Imported for PREVIEW Limited to: ";
        /// <summary>
        /// Set by InitWorkbookHeaderStyles from named styles in the worksheet's workbook and read
        /// by FormatHeaderCell; shared by all callers of this class.
        /// </summary>
        private static DevExpress.Spreadsheet.Style AttachmentHeaderStyle;
        private static DevExpress.Spreadsheet.Style NumberHeaderStyle;
        private static DevExpress.Spreadsheet.Style TextHeaderStyle;

        /// <summary>
        /// DesignMode shows the recon target as literal text and styles the start row by column
        /// type. CompareMode changes only the placeholder text in the shown code. RunMode is the
        /// only mode for which the import applies an auto filter.
        /// </summary>
        public enum DrawingModes
        {
            RunMode, DesignMode, CompareMode, PreviewMode
        }

        /// <summary>
        /// Redraws the whole sheet for the definition and mutates integrationDefinition.Settings:
        /// DataStartRow is always set, and the three recon addresses are set on recon sheets.
        /// SheetDetailsLocalAddress and SheetDetaulsLocalAddressEnd must form a valid range.
        /// isDataRemovedDueToRedesign only affects the placeholder text outside Design and Compare
        /// modes. The import later depends on the values written here.
        /// </summary>
        public static void DrawSheetFromIntegrationDefinition(DrawingModes designMode, Worksheet worksheet, IntegrationDefinition integrationDefinition, bool isDataRemovedDueToRedesign = false)
        {
            int currentRowIndex;
            int reconRow;
            string placeholderString;
            Cell currentCell;
            var headerRow = 0;
            var columnsWritten = new List<string>();
            var columnIndex = 0;
            Cell cell;
            string columnName;
            int integrationDefinitionColumnIndex;
            int i;
            int i11;

            try
            {
                // Values, formats, conditional formats, protected ranges and borders are all
                // removed so the redraw starts from an empty sheet. Protected ranges must go
                // because the start-row loop adds a new named range for each locked column on
                // every draw.
                worksheet.Clear(worksheet.GetUsedRange());
                worksheet.ClearFormats(worksheet.GetUsedRange());
                worksheet.ConditionalFormattings.Clear();
                worksheet.ProtectedRanges.Clear();
                worksheet.GetUsedRange().Borders.RemoveBorders();

                currentRowIndex = 0;
                // The sheet name goes into A1 as the title.
                worksheet.Rows[currentRowIndex][0].Value = integrationDefinition.SheetName;
                worksheet.Rows[currentRowIndex][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                BoldFontCell(worksheet.Rows[currentRowIndex][0]);

                currentRowIndex++;
                // Remembers row index 1 so the recon labels can be realigned after AutoFit and
                // unprotect further down.
                reconRow = currentRowIndex;

                if (integrationDefinition.IsReconSheet)
                {
                    worksheet.Rows[currentRowIndex][0].Value = "Target Recon Value:";
                    worksheet.Rows[currentRowIndex][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                    currentCell = worksheet.Rows[currentRowIndex][1];
                    // In DesignMode B2 shows the target address as plain text. Any other mode
                    // turns it into a formula "=" + address, so the cell shows the live target
                    // value.
                    if (designMode == DrawingModes.DesignMode)
                    {
                        currentCell.Value = integrationDefinition.Settings.ReconTargetAddress;
                        ItalicCell(currentCell);
                    }
                    else
                    {
                        currentCell.Formula = "=" + integrationDefinition.Settings.ReconTargetAddress;
                        BoldFontCell(currentCell);
                    }

                    // Stores the A1 addresses of B2, D2 and F2 (target, current total,
                    // difference). FormatDataSheet and the import reach these cells only through
                    // these settings.
                    integrationDefinition.Settings.ReconTargetTotalLocalAddress = worksheet.Rows[currentRowIndex][1].GetReferenceA1();
                    worksheet.Rows[currentRowIndex][2].Value = "Current Total:";
                    worksheet.Rows[currentRowIndex][2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                    integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress =
                        worksheet.Rows[currentRowIndex][3].GetReferenceA1();
                    worksheet.Rows[currentRowIndex][4].Value = "Difference:";
                    worksheet.Rows[currentRowIndex][4].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                    integrationDefinition.Settings.ReconDifferenceLocation =
                        worksheet.Rows[currentRowIndex][5].GetReferenceA1();

                    // D2 points at the definition's ReconCurrentTotalLocalAddress. The import
                    // later replaces that with the recon column's cell in the totals row and
                    // rewrites D2 and F2.
                    worksheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Formula = "=" +
                        integrationDefinition.ReconCurrentTotalLocalAddress;
                    worksheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Font.Bold = true;
                    worksheet.Range[integrationDefinition.Settings.ReconDifferenceLocation].Formula =
                        integrationDefinition.ReconDifferenceFormula;

                    BoldFontCell(worksheet.Rows[currentRowIndex][0], worksheet.Rows[currentRowIndex][2],
                        worksheet.Rows[currentRowIndex][3], worksheet.Rows[currentRowIndex][4]);
                }

                // Precedence is DesignMode, then CompareMode, then the redesign flag; any other
                // case keeps the default message.
                placeholderString = "No data has been imported yet.";
                if (designMode == DrawingModes.DesignMode)
                {
                    placeholderString = "Design mode";
                }
                else if (designMode == DrawingModes.CompareMode)
                {
                    placeholderString = "Compare Mode";
                }
                else if (isDataRemovedDueToRedesign)
                {
                    placeholderString = "Data has been removed due to Datasheet redesign, please import data again.";
                }

                // The placeholder range comes from the definition's addresses, not from
                // currentRowIndex. Only its first cell receives the text.
                worksheet.Range[integrationDefinition.SheetDetailsLocalAddress + ":" + integrationDefinition.SheetDetaulsLocalAddressEnd].Merge();
                currentCell = worksheet.Cells[integrationDefinition.SheetDetailsLocalAddress];
                currentCell.Value = placeholderString;
                // ItalicCell and then BoldFontCell are applied. Each overwrites FontStyle, so the
                // later call decides the final look.
                ItalicCell(currentCell);
                BoldFontCell(currentCell);
                // Skips the row left for the placeholder, so the header row lands at index 3 (row
                // 4 in A1 terms).
                currentRowIndex += 2;
                headerRow = currentRowIndex;

                /* write column names */
                for (i = 0; i <= integrationDefinition.Columns.Count - 1; i++)
                {
                    // A column whose UniqueID was already written gets no header, and columnIndex
                    // stays put, so headers pack to the left. For example, UniqueIDs A, B, A, C
                    // put headers A, B, C in columns 0 to 2. The start-row loop below indexes by
                    // position i, so headers and start-row cells line up only while UniqueIDs are
                    // distinct.
                    if (!columnsWritten.Contains(integrationDefinition.Columns[i].UniqueID.ToString()))
                    {
                        columnsWritten.Add(integrationDefinition.Columns[i].UniqueID.ToString());
                        cell = worksheet.Rows[currentRowIndex][columnIndex];
                        columnName = integrationDefinition.Columns[i].Name;
                        if (integrationDefinition.Columns[i].IsPartOfUniqueKey)
                        {
                            columnName += " [Key]";
                        }

                        cell.Value = columnName;
                        FormatHeaderCell(cell);
                        cell.Protection.Locked = false;
                        columnIndex += 1;
                    }
                }

                currentRowIndex += 1;


                /* Write start row - style it up */
                for (i = 0; i <= integrationDefinition.Columns.Count - 1; i++)
                {
                    cell = worksheet.Rows[currentRowIndex][i];
                    cell.Value = CellValue.Empty;
                    integrationDefinitionColumnIndex = i;

                    IntegrationColumn integrationDefinitionColumn = integrationDefinition.Columns[integrationDefinitionColumnIndex];
                    if (designMode == DrawingModes.DesignMode)
                    {
                        HandleCellColour(integrationDefinition, cell, integrationDefinitionColumn);
                    }

                    // Only editable, non-Field columns stay unlocked. Every other column is
                    // protected over its whole width, with a range name built from the column
                    // letter. For example, the reference "C:C" becomes "DataColumnCProtected".
                    if (integrationDefinitionColumn.UserEditable && integrationDefinitionColumn.Type != IntegrationColumnType.Field)
                    {
                        cell.Protection.Locked = false;
                    }
                    else
                    {
                        // IndexOf gives the first position of this column object, which equals i
                        // unless the same object appears twice in Columns.
                        var columnRange = worksheet.Columns[integrationDefinition.Columns.IndexOf(integrationDefinitionColumn)].GetReferenceA1();
                        worksheet.ProtectedRanges.Add($"DataColumn{columnRange.Split(':')[0]}Protected", columnRange);
                        cell.Protection.Locked = true;
                    }

                    if (designMode == DrawingModes.DesignMode)
                    {
                        HandleColumnSpecificFormatting(integrationDefinition, worksheet, currentRowIndex, cell, integrationDefinitionColumn);
                    }
                }

                currentRowIndex += 1;
                // DataStartRow becomes 5, the 1-based row number of the start row at index 4. The
                // import writes its first row at index DataStartRow - 1, and its SUM formulas
                // begin at row DataStartRow.
                integrationDefinition.Settings.DataStartRow = currentRowIndex;
                FormatDataSheet(designMode, worksheet, integrationDefinition);

                // Locks rows 0 through 3 (title, recon, placeholder and header). The start row at
                // index 4 keeps the per-cell locks set above.
                for (i11 = 0; i11 < currentRowIndex - 1; i11++)
                {
                    worksheet.Rows[i11].Protection.Locked = true;
                }

                // AutoFit runs first. The width clamp below then overrides whatever AutoFit
                // produced.
                worksheet.Columns.AutoFit(0, worksheet.Columns.LastUsedIndex);
                WorkbookUtils.UnprotectSheet(worksheet);

                // Alignment of the title and recon labels is set again after AutoFit and
                // unprotect.
                worksheet.Rows[0][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                if (integrationDefinition.IsReconSheet)
                {
                    worksheet.Rows[reconRow][0].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                    worksheet.Rows[reconRow][2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                    worksheet.Rows[reconRow][4].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                }

                // This second pass repeats the UniqueID dedupe to restyle each header cell. It
                // then clamps every column position up to Columns.Count to a width between 500 and
                // 1250.
                if (integrationDefinition.Columns.Count > 0)
                {
                    columnsWritten = new List<string>();
                    columnIndex = 0;
                    for (int i5 = 0; i5 < integrationDefinition.Columns.Count; i5++)
                    {
                        if (!columnsWritten.Contains(integrationDefinition.Columns[i5].UniqueID.ToString()))
                        {
                            columnsWritten.Add(integrationDefinition.Columns[i5].UniqueID.ToString());
                            FormatHeaderCell(worksheet.Rows[headerRow][columnIndex]);
                            columnIndex += 1;
                        }

                        if (worksheet.Columns[i5].Width > 1250)
                        {
                            worksheet.Columns[i5].Width = 1250;
                        }

                        if (worksheet.Columns[i5].Width < 500)
                        {
                            worksheet.Columns[i5].Width = 500;
                        }
                    }
                }

                // Outside DesignMode, the filter spans header row index 3 across as many columns
                // as distinct headers, and rows 0 to 2 get a light gray fill.
                if (designMode != DrawingModes.DesignMode && columnsWritten.Count > 0)
                {
                    var rng = worksheet.Range.FromLTRB(0, 3, columnsWritten.Count - 1, 3);
                    worksheet.AutoFilter.Apply(rng);
                    for (var i2 = 0; i2 < 3; i2++)
                    {
                        worksheet.Rows[i2].FillColor = Color.LightGray;

                    }
                }

                // Protection goes back on, still allowing cell selection, column formatting and
                // filter use.
                WorkbookUtils.ProtectSheet(worksheet,
                    WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells |
                    WorksheetProtectionPermissions.FormatColumns | WorksheetProtectionPermissions.AutoFilter);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reuses a named workbook style if one exists. Only a newly created style gets the bold,
        /// light blue, italic and bottom-border settings; an existing style is returned unchanged.
        /// </summary>
        private static DevExpress.Spreadsheet.Style PrepHeaderStyle(Worksheet workSheet, string Stylename)
        {
            DevExpress.Spreadsheet.Style newstyle;

            newstyle = null;
            if (!workSheet.Workbook.Styles.Contains(Stylename))
            {
                newstyle = workSheet.Workbook.Styles.Add(Stylename);
                newstyle.Font.Bold = true;
                newstyle.Fill.BackgroundColor = Color.LightBlue;
                newstyle.Font.FontStyle = SpreadsheetFontStyle.Italic;
                newstyle.Borders.BottomBorder.Color = Color.Black;
                newstyle.Borders.BottomBorder.LineStyle = BorderLineStyle.Thin;
            }
            else
            {
                newstyle = workSheet.Workbook.Styles[Stylename];
            }

            return newstyle;
        }

        /// <summary>
        /// Called before every header format and at the start of each import. It rebinds the static
        /// fields to the given workbook and reasserts each style's horizontal alignment, even on
        /// styles that already existed.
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
        /// Expects a sheet drawn by DrawSheetFromIntegrationDefinition, since it reads DataStartRow
        /// and the recon addresses from Settings. MapVersion 1 imports outside preview write whole
        /// columns at once and ignore merge states and maxRowsToBeImported. Every other case writes
        /// row by row according to each item's merge state. Both paths then clear leftover rows,
        /// write a totals row, add the limit note if needed, and reformat. amountOfRowsImported
        /// reports how many rows were counted.
        /// </summary>
        public static void ImportDataIntoDesignedWorksheet2(ImportBase currentImportDefinition, Worksheet workSheet, OrderedListMergeResult<DataRow> mergeResult, out int amountOfRowsImported, int maxRowsToBeImported = int.MaxValue, bool previewonly = false, DrawingModes drawMode = DrawingModes.RunMode)
        {
            // The filter is reapplied at the end only in RunMode, so any other drawMode leaves the
            // sheet unfiltered after an import.
            workSheet.AutoFilter.Clear();
            workSheet.AutoFilter.Disable();

            if (workSheet.Tables.Count > 0)
            {
                workSheet.Tables.Clear();
            }

            InitWorkbookHeaderStyles(workSheet);

            amountOfRowsImported = 0;
            // Starts at the header row index (3 in the default layout). Each write steps forward
            // first, so the first data row lands at index DataStartRow - 1, the start row.
            var rowIndex = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 2;

            // EndUpdate in the finally block closes this batch even when an exception is thrown.
            workSheet.Workbook.BeginUpdate();
            try
            {
                if (currentImportDefinition.MapVersion == 1 && !previewonly)
                {
                    currentImportDefinition.GetMappedDataTableFromBytes(currentImportDefinition.DataTableBytes);

                    foreach (var integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
                    {
                        // A definition column receives data only if some mapped column's
                        // MapsToSpreadSheetColumn equals its Name. Unmatched columns are left as
                        // they are.
                        DataImportMappedColumn dataImportColumn = currentImportDefinition.MappedColumns.FirstOrDefault(c => c.MapsToSpreadSheetColumn == integrationColumn.Name);

                        if (dataImportColumn != null)
                        {
                            var columnItem = new List<string>();

                            foreach (OrderedListMergeResultItem<DataRow> x in mergeResult.FullResult)
                            {
                                // The DataRow field is read by that same spreadsheet column name,
                                // so merged rows must carry fields named like the spreadsheet
                                // columns. Every item in FullResult is written, whatever its
                                // state.
                                columnItem.Add(x.Item[dataImportColumn.MapsToSpreadSheetColumn].ToString());
                            }

                            // Writes the values downward (the final argument true) from row index
                            // rowIndex + 1 in the column's position.
                            workSheet.Import(columnItem.ToArray(), rowIndex + 1, currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn), true);
                        }
                    }

                    // Example: DataStartRow 5 gives rowIndex 3. With 10 items, rowIndex becomes 13
                    // and the data fills indexes 4 to 13.
                    rowIndex += mergeResult.FullResult.Count;
                    amountOfRowsImported = mergeResult.FullResult.Count;

                    // Walks the written rows, from index DataStartRow - 1 through rowIndex
                    // inclusive.
                    for (var r1 = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 1; r1 <= rowIndex; r1++)
                    {
                        foreach (IntegrationColumn integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
                        {
                            if (integrationColumn.IsPartOfUniqueKey)
                            {
                                // Key cells are located by Sequence - 1 rather than IndexOf, which
                                // matches the written column only when Sequence is the column's
                                // 1-based position.
                                var cell = workSheet.Rows[r1][integrationColumn.Sequence - 1];
                                cell.FillColor = Color.Gold;
                                cell.Fill.FillType = FillType.Solid;
                                cell.Fill.PatternType = DevExpress.Spreadsheet.PatternType.Solid;
                            }

                            if (integrationColumn.Type == IntegrationColumnType.ClassifierPicker)
                            {
                                workSheet.Rows[r1][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].Protection.Locked = false;
                            }

                            if (integrationColumn.Type == IntegrationColumnType.DecimalCurrency)
                            {
                                // An accounting-style format is applied, then the cell's display
                                // text is parsed back into a decimal. Text that fails to parse
                                // becomes 0, and a successful parse with no value leaves the cell
                                // null.
                                workSheet.Rows[r1][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].NumberFormat =
                                    "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
                                try
                                {
                                    decimal? numberCurrent = null;
                                    if (workSheet.Rows[r1][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].DisplayText.CompleteTryParse(out numberCurrent))
                                    {
                                        workSheet.Rows[r1][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].Value = numberCurrent.HasValue ? (CellValue)numberCurrent.Value : null;
                                    }
                                    else
                                    {
                                        workSheet.Rows[r1][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].Value = 0;
                                    }
                                }
                                catch
                                {
                                }
                            }



                        }
                    }
                }

                // This path also serves previews of MapVersion 1 definitions.
                if (currentImportDefinition.MapVersion != 1 || previewonly)
                {
                    foreach (var rowInsert in mergeResult.FullResult)
                    {
                        // The default maxRowsToBeImported of int.MaxValue never stops the loop.
                        // Deleted items are not counted toward the limit.
                        if (amountOfRowsImported > maxRowsToBeImported)
                        {
                            break;
                        }

                        rowIndex += 1;

                        // A deleted item removes the sheet row at this index. Stepping rowIndex
                        // back lets the next item reuse the same index.
                        if (rowInsert.State == OrderedListMergeResultItemState.Deleted)
                        {
                            workSheet.Rows[rowIndex].Delete(DeleteMode.EntireRow);
                            rowIndex -= 1;
                            continue;
                        }

                        // An inserted item shifts rows down to open a fresh row. Other states
                        // overwrite the existing row in place.
                        if (rowInsert.State == OrderedListMergeResultItemState.Inserted)
                        {
                            workSheet.Rows[rowIndex].Insert(InsertCellsMode.EntireRow);
                        }

                        // The whole row is locked first, and editable non-Field cells are then
                        // unlocked one by one.
                        workSheet.Rows[rowIndex].Protection.Locked = true;

                        foreach (IntegrationColumn integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
                        {
                            DataImportMappedColumn dataImportColumn = currentImportDefinition.MappedColumns.FirstOrDefault(c => c.MapsToSpreadSheetColumn == integrationColumn.Name);

                            var currentCell = workSheet.Rows[rowIndex][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)];

                            if (integrationColumn.UserEditable && integrationColumn.Type != IntegrationColumnType.Field)
                            {
                                currentCell.Protection.Locked = false;
                            }

                            if (dataImportColumn != null)
                            {
                                var columnDisplayValue = "";
                                // If the item has no such field, only this column is skipped for
                                // this row.
                                try
                                {
                                    columnDisplayValue = rowInsert.Item[dataImportColumn.MapsToSpreadSheetColumn].ToString();
                                }
                                catch
                                {
                                    continue;
                                }

                                // Updated rows keep their key values but blank every non-key
                                // value.
                                if (rowInsert.State == OrderedListMergeResultItemState.Updated && integrationColumn.IsPartOfUniqueKey == false)
                                {
                                    columnDisplayValue = string.Empty;
                                }

                                // Key cells show the row state: gold for inserted, burlywood for
                                // updated, transparent for any other state.
                                if (integrationColumn.IsPartOfUniqueKey)
                                {
                                    if (rowInsert.State == OrderedListMergeResultItemState.Inserted)
                                    {
                                        currentCell.FillColor = Color.Gold;
                                        currentCell.Fill.FillType = FillType.Solid;
                                        currentCell.Fill.PatternType = DevExpress.Spreadsheet.PatternType.Solid;
                                    }
                                    else if (rowInsert.State == OrderedListMergeResultItemState.Updated)
                                    {
                                        currentCell.FillColor = Color.BurlyWood;
                                        currentCell.Fill.FillType = FillType.Solid;
                                        currentCell.Fill.PatternType = DevExpress.Spreadsheet.PatternType.Solid;
                                    }
                                    else
                                    {
                                        currentCell.FillColor = Color.Transparent;
                                    }
                                }

                                // Types without a case here (for example Text, Field or
                                // ClassifierPicker) throw ArgumentOutOfRangeException when they
                                // have a mapping. That aborts the import, and the finally block
                                // still ends the update.
                                switch (integrationColumn.Type)
                                {
                                    case IntegrationColumnType.HardCurrent:
                                        // for the HardCurrent column (Current Balance) we only ever want to import it in the Preview - never in an actual import
                                        break;
                                    case IntegrationColumnType.DecimalCurrency:
                                        decimal? numberResult = null;
                                        // If parsing fails, the raw text is stored instead, but
                                        // the number format is still applied.
                                        if (columnDisplayValue.CompleteTryParse(out numberResult))
                                        {
                                            currentCell.SetValue(numberResult);
                                        }
                                        else
                                        {
                                            currentCell.Value = columnDisplayValue;
                                        }

                                        currentCell.NumberFormat = RenveFen.Utilities.Extensions.StringExtensions.RenveFenNumberFormatString;
                                        break;
                                    case IntegrationColumnType.ExternalReference:
                                        // The leading apostrophe stores the value as text, so
                                        // references such as "00123" keep their leading zeros.
                                        currentCell.Value = "'" + columnDisplayValue;
                                        break;
                                    case IntegrationColumnType.Integer:
                                        currentCell.Value = columnDisplayValue;
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                        amountOfRowsImported += 1;
                    }
                }


                // Clears from the row after the last written one to the bottom of the used range.
                // The A1 row range is 1-based, so rowIndex + 2 names index rowIndex + 1. For
                // example, rowIndex 13 clears "15:N".
                var worksheetUsedRange = workSheet.GetUsedRange();
                var highestRow = worksheetUsedRange.BottomRowIndex + 1;

                if (highestRow >= rowIndex + 2)
                {
                    workSheet.Range[$"{rowIndex + 2}:{highestRow}"].Clear();
                }

                // rowIndex now points at the totals row, directly below the last data row.
                rowIndex += 1;

                // Totals are written for Field columns and for non-key DecimalCurrency columns.
                foreach (IntegrationColumn editableColumn in currentImportDefinition.IntegrationDefinition.Columns.Where(c => c.Type == IntegrationColumnType.Field || (c.Type == IntegrationColumnType.DecimalCurrency && !c.IsPartOfUniqueKey)))
                {
                    var cellWithTotal = workSheet.Rows[rowIndex][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(editableColumn)];

                    workSheet.Rows[rowIndex].Protection.Locked = true;

                    // On recon sheets, the recon column's totals cell becomes
                    // ReconCurrentTotalLocalAddress, and D2 and F2 are rewritten to follow it.
                    if (currentImportDefinition.IntegrationDefinition.IsReconSheet && currentImportDefinition.IntegrationDefinition.ReconColumn != null && (editableColumn.Type == IntegrationColumnType.DecimalCurrency &&
                           currentImportDefinition.IntegrationDefinition.ReconColumn.ID == editableColumn.ID))
                    {
                        var cellReference = cellWithTotal.GetReferenceA1();
                        currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress = cellReference;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress]
                            .Formula = "=" + currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconDifferenceLocation].Formula
                            = currentImportDefinition.IntegrationDefinition.ReconDifferenceFormula;
                    }

                    var column = WorkbookUtils.GetColNameFromIndex(cellWithTotal.ColumnIndex);

                    // With no rows imported, the total is a plain 0 rather than a formula over an
                    // empty span.
                    if (amountOfRowsImported == 0)
                    {
                        cellWithTotal.SetValue(0);
                        continue;
                    }

                    // Example: DataStartRow 5 with 10 rows puts the totals at index 14, giving
                    // =SUM(C5:C14), which covers indexes 4 to 13.
                    cellWithTotal.Formula =
                        $"=SUM({column}{currentImportDefinition.IntegrationDefinition.Settings.DataStartRow}:{column}{rowIndex})";
                }

                // The note goes one row below the totals row, in column A. FormatDataSheet detects
                // it by its prefix.
                if (amountOfRowsImported >= maxRowsToBeImported)
                {
                    rowIndex += 1;

                    workSheet[rowIndex, 0].Value = $"{PREVIEW_ROWS_LIMITED_TEXT}{maxRowsToBeImported}";
                }

                FormatDataSheet(drawMode, workSheet, currentImportDefinition.IntegrationDefinition);


                if (drawMode == DrawingModes.RunMode)
                {
                    // The filter starts at header row index 3 and runs down through
                    // amountOfRowsImported + 5, which covers the data and the totals row.
                    var rng = workSheet.Range.FromLTRB(0, 3, currentImportDefinition.IntegrationDefinition.Columns.Count - 1, amountOfRowsImported + 5);
                    workSheet.AutoFilter.Apply(rng);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                workSheet.Workbook.EndUpdate();
            }
        }

        /// <summary>
        /// All conditional formats are cleared first, and HandleColumnSpecificFormatting re-adds
        /// them cell by cell, so repeated calls do not pile them up. The method restyles recon
        /// cells, every data row and the totals row. Column widths are clamped only once the data
        /// range reaches six rows.
        /// </summary>
        public static void FormatDataSheet(DrawingModes drawMode, Worksheet workSheet, IntegrationDefinition integrationDefinition)
        {
            int dataStart;
            int dataEnd;
            int excludeFootingRows;
            int i;
            Cell currentCell;
            int lastRowIndex;
            int columnCount;
            int i4;
            Cell currentCell4;
            int i58;

            try
            {
                workSheet.ConditionalFormattings.Clear();

                if (integrationDefinition.IsReconSheet)
                {
                    ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconTargetTotalLocalAddress]);
                    ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress]);
                    ApplyNumberFormatToRange(workSheet.Range[integrationDefinition.Settings.ReconDifferenceLocation]);

                    BoldFontCell(workSheet.Cells[integrationDefinition.Settings.ReconTargetTotalLocalAddress]);
                    BoldFontCell(
                        workSheet.Cells[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress]);
                    BoldFontCell(workSheet.Cells[integrationDefinition.Settings.ReconDifferenceLocation]);

                    workSheet.Range[integrationDefinition.Settings.ReconTargetTotalLocalAddress][0].Alignment
                        .Horizontal = SpreadsheetHorizontalAlignment.Left;
                    workSheet.Range[integrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress][0].Alignment
                        .Horizontal = SpreadsheetHorizontalAlignment.Left;
                    workSheet.Range[integrationDefinition.Settings.ReconDifferenceLocation][0].Alignment.Horizontal =
                        SpreadsheetHorizontalAlignment.Left;
                }

                // dataStart is the header row index (3 by default), so styling begins on the start
                // row at dataStart + 1.
                dataStart = integrationDefinition.Settings.DataStartRow - 2;
                dataEnd = workSheet.GetDataRange().RowCount;

                excludeFootingRows = 2;
                // If column A of the last data-range row holds the limit note, a third footer row
                // is excluded. Example, assuming the data range starts at row 0: 10 data rows at
                // indexes 4 to 13 and a totals row at 14 give RowCount 15, and 15 - 2 = 13 is the
                // last row styled. Adding the note gives 16 - 3 = 13 again.
                if (workSheet.GetDataRange()[dataEnd - 1, 0].Value.ToString().StartsWith(PREVIEW_ROWS_LIMITED_TEXT))
                {
                    excludeFootingRows = 3;
                }

                for (i = dataStart + 1; i <= dataEnd - excludeFootingRows; i++)
                {
                    foreach (var integrationColumn in integrationDefinition.Columns)
                    {
                        currentCell = workSheet.Rows[i][integrationDefinition.Columns.IndexOf(integrationColumn)];
                        ClearFormattingOfCell(currentCell);
                        HandleCellColour(integrationDefinition, currentCell, integrationColumn);
                        HandleColumnSpecificFormatting(integrationDefinition, workSheet, i, currentCell, integrationColumn);
                    }
                }

                // The last row is either the totals row or the limit-note row.
                lastRowIndex = workSheet.GetDataRange().RowCount - 1;
                if (lastRowIndex >= 5) //2 normal rows, 2 sum rows + Importing rows up to _
                {
                    columnCount = integrationDefinition.Columns.Count;
                    for (i4 = 0; i4 < columnCount; i4++)
                    {
                        currentCell4 = workSheet[lastRowIndex, i4];
                        ClearFormattingOfCell(currentCell4);
                        // The note exists only in column A. When i4 is 0 it moves lastRowIndex up
                        // to the totals row, and later columns read from that row directly.
                        if (!currentCell4.Value.IsEmpty)
                        {
                            if (currentCell4.Value.ToString().StartsWith(PREVIEW_ROWS_LIMITED_TEXT))
                            {
                                lastRowIndex -= 1;
                                currentCell4 = workSheet[lastRowIndex, i4];
                                ClearFormattingOfCell(currentCell4);
                            }

                            // Only cells whose formula starts with =SUM get the italic, bordered
                            // total style and the number format.
                            if (currentCell4.Formula.StartsWith("=SUM"))
                            {
                                FormatSumCell(currentCell4);
                                ApplyNumberFormatToRange(currentCell4);
                            }
                        }
                    }


                    // Widths are autofit first, then clamped between 350 and 1550.
                    workSheet.Columns.AutoFit(0, workSheet.GetDataRange().ColumnCount);

                    for (i58 = 0; i58 <= workSheet.GetDataRange().ColumnCount; i58++)
                    {
                        if (workSheet.Columns[i58].Width > 1550)
                        {
                            workSheet.Columns[i58].Width = 1550;
                        }

                        if (workSheet.Columns[i58].Width < 350)
                        {
                            workSheet.Columns[i58].Width = 350;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies locks, validation lists, blank highlighting and cross-column formulas for one
        /// cell. rowIndex is 0-based, and formulas refer to row rowIndex + 1. Types without a case
        /// here get no changes.
        /// </summary>
        private static void HandleColumnSpecificFormatting(IntegrationDefinition integrationDefinition, Worksheet workSheet, int rowIndex, Cell currentCell, IntegrationColumn associatedColumn)
        {
            try
            {
                switch (associatedColumn.Type)
                {
                    case IntegrationColumnType.Integer:
                        if (associatedColumn.IsPartOfUniqueKey)
                        {
                            ApplyNumberFormatToRange(currentCell, associatedColumn.IsPartOfUniqueKey);
                        }
                        break;
                    case IntegrationColumnType.DecimalCurrency:
                        // Hidden takes effect only while the sheet is protected; it keeps the
                        // cell's formula out of view.
                        currentCell.Protection.Locked = true;
                        currentCell.Protection.Hidden = true;
                        ApplyNumberFormatToRange(currentCell, associatedColumn.IsPartOfUniqueKey);
                        break;
                    case IntegrationColumnType.ClassifierPicker:
                        // The dropdown lists the names of Field columns that auto-generate a
                        // picker and share this picker's SourceColumn ID. The picker itself must
                        // have a SourceColumn.
                        IEnumerable<string> classifierCSV = integrationDefinition.Columns
                            .Where(c => c.Type == IntegrationColumnType.Field &&
                                        c.SourceColumn != null &&
                                        c.SourceColumn.ID == associatedColumn.SourceColumn.ID &&
                                        c.AutoGeneratesClassifierPickerColumn)
                            .Select(c => c.Name);


                        workSheet.DataValidations.Add(currentCell, DataValidationType.List,
                            string.Join(",", classifierCSV));
                        // An orange fill marks the picker cell while it is blank.
                        ApplyConditionalFormattingToEmptyCell(workSheet, currentCell, Color.Orange);
                        ApplyNormalTextFormatToRange(currentCell);
                        break;
                    case IntegrationColumnType.Field:
                        currentCell.Protection.Locked = true;
                        // First throws when no ClassifierPicker column shares this column's
                        // source. The value column is the one whose UniqueID is the picker's
                        // source. Example: picker at B5, value at C5 and column name "Rent" give
                        // =IF(B5="Rent",C5,0) for a currency value, or "" in place of 0 otherwise.
                        if (associatedColumn.AutoGeneratesClassifierPickerColumn)
                        {
                            var columnItem =
                                integrationDefinition.Columns.First(c =>
                                    c.SourceColumn != null &&
                                    c.SourceColumn.UniqueID == associatedColumn.SourceColumn.UniqueID &&
                                    c.Type == IntegrationColumnType.ClassifierPicker);
                            var valueColumn =
                                integrationDefinition.Columns.First(c =>
                                    c.UniqueID == columnItem.SourceColumn.UniqueID);

                            string columnItemAddress =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(columnItem)]
                                    .GetReferenceA1();
                            string valueColumnAddress =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(valueColumn)]
                                    .GetReferenceA1();

                            if (valueColumn.Type == IntegrationColumnType.DecimalCurrency)
                            {
                                currentCell.FormulaInvariant = "=IF(" + columnItemAddress + "=\"" + associatedColumn.Name +
                                                               "\"," + valueColumnAddress + ",0)";
                                ApplyNumberFormatToRange(currentCell);
                            }
                            else
                            {
                                currentCell.FormulaInvariant = "=IF(" + columnItemAddress + "=\"" + associatedColumn.Name +
                                                               "\"," + valueColumnAddress + ",\"\")";
                                ApplyNormalTextFormatToRange(currentCell);
                            }
                        }
                        else if (associatedColumn.Settings.GroupFormula != null)
                        {
                            // groupingColumn is this column's source; sourceColumn is the one
                            // named by GroupColumnUniqueID.
                            var groupingColumn = integrationDefinition.Columns.First(c =>
                                c.UniqueID == associatedColumn.SourceColumn.UniqueID);

                            var sourceColumn = integrationDefinition.Columns.First(c =>
                                c.UniqueID == associatedColumn.Settings.GroupFormula.GroupColumnUniqueID);

                            string groupingColumnAddress =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(groupingColumn)]
                                    .GetReferenceA1();
                            string sourceColumnAddress =
                                workSheet.Rows[rowIndex][integrationDefinition.Columns.IndexOf(sourceColumn)]
                                    .GetReferenceA1();

                            // Each A1 address is cut to its first character, which serves as the
                            // column letter in the formula.
                            string groupingColumnCompleteRow = $"{groupingColumnAddress[0]}";
                            string sourceColumnCompleteRow = $"{sourceColumnAddress[0]}";

                            string groupingColumnCompleteColumn = $"{groupingColumnAddress[0]}:{groupingColumnAddress[0]}";
                            string sourceColumnCompleteColumn = $"{sourceColumnAddress[0]}:{sourceColumnAddress[0]}";

                            // Example: grouping column B, GroupColumnUniqueID column D, rowIndex
                            // 4, and an operator whose description is ">" with value 100 give
                            // =IF(SUMIF(D:D,D5,B:B)>100,B5,0). Column B is summed over rows whose
                            // D matches this row's D, and the cell shows B5 or 0.
                            string customFormula =
                                "=IF(SUMIF([GroupingColumnEntire]{Separator}[GroupingColumn]{RowNumber}{Separator}[SourceColumnEntire])[CustomFormulaComparisonOperators][ComparisonValue]{Separator}[SourceColumn]{RowNumber}{Separator}0)"
                                    .Replace("{Separator}", ",")
                                    .Replace("[GroupingColumnEntire]", sourceColumnCompleteColumn)
                                    .Replace("[GroupingColumn]", sourceColumnCompleteRow)
                                    .Replace("{RowNumber}", (rowIndex + 1).ToString())
                                    .Replace("[SourceColumnEntire]", groupingColumnCompleteColumn)
                                    .Replace("[CustomFormulaComparisonOperators]",
                                        associatedColumn.Settings.GroupFormula.ComparisonOperator.GetEnumDescription())
                                    .Replace("[ComparisonValue]",
                                        associatedColumn.Settings.GroupFormula.ComparisonValue.ToString(CultureInfo
                                            .InvariantCulture))
                                    .Replace("[SourceColumn]", groupingColumnCompleteRow);

                            currentCell.FormulaInvariant = customFormula;

                            ApplyNumberFormatToRange(currentCell);
                        }
                        break;
                    case IntegrationColumnType.Text:
                        // Text cells stay editable, offer a dropdown of TagValues, and turn orange
                        // while blank.
                        currentCell.Protection.Locked = false;

                        var dropdownCSV = associatedColumn.TagValues;

                        workSheet.DataValidations.Add(currentCell, DataValidationType.List, dropdownCSV);
                        ApplyConditionalFormattingToEmptyCell(workSheet, currentCell, Color.Orange);
                        ApplyNormalTextFormatToRange(currentCell);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds one blank-cell rule per call. FormatDataSheet clears all rules before it re-adds
        /// them.
        /// </summary>
        private static void ApplyConditionalFormattingToEmptyCell(Worksheet workSheet, Cell currentCell, Color colour)
        {
            try
            {
                var cellFormat =workSheet.ConditionalFormattings.AddSpecialConditionalFormatting(currentCell, ConditionalFormattingSpecialCondition.ContainBlanks);
                cellFormat.Formatting.Fill.BackgroundColor = colour;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The fill colour depends on the column type, and other types keep their fill. Key columns
        /// also get a dark slate gray font.
        /// </summary>
        private static void HandleCellColour(IntegrationDefinition integrationDefinition, Cell currentCell, IntegrationColumn associatedColumn)
        {
            try
            {
                switch (associatedColumn.Type)
                {
                    case IntegrationColumnType.Text:
                    case IntegrationColumnType.ClassifierPicker:
                        currentCell.FillColor = Color.DarkGray;
                        break;
                    case IntegrationColumnType.Field:
                        currentCell.FillColor = Color.LightGray;
                        break;
                    case IntegrationColumnType.Date:
                        currentCell.FillColor = Color.Yellow;
                        break;
                }

                if (associatedColumn.IsPartOfUniqueKey)
                {
                    currentCell.Font.Color = Color.DarkSlateGray;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets FontStyle to regular and removes borders. Fill and number format stay as they
        /// are.
        /// </summary>
        private static void ClearFormattingOfCell(Cell currentCell)
        {
            try
            {
                currentCell.Font.FontStyle = SpreadsheetFontStyle.Regular;
                currentCell.Borders.RemoveBorders();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The styles are rebound to this cell's workbook on every call. A value of "@" gets the
        /// centred style, numeric values the right-aligned style, and everything else the
        /// left-aligned style.
        /// </summary>
        private static void FormatHeaderCell(Cell cell)
        {
            try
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Italic text with thin black top and bottom borders, used for the SUM cells in the totals
        /// row.
        /// </summary>
        private static void FormatSumCell(CellRange range)
        {
            try
            {
                range.Font.FontStyle = SpreadsheetFontStyle.Italic;
                var borders = range.Borders;
                borders.BottomBorder.Color = Color.Black;
                borders.BottomBorder.LineStyle = BorderLineStyle.Thin;
                borders.TopBorder.Color = Color.Black;
                borders.TopBorder.LineStyle = BorderLineStyle.Thin;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets each given cell's FontStyle to Italic, replacing any style set earlier.
        /// </summary>
        public static void BoldFontCell(params Cell[] cells)
        {
            try
            {
                foreach (var cell in cells)
                {
                    cell.Font.FontStyle = SpreadsheetFontStyle.Italic;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets each given cell's FontStyle to Bold, replacing any style set earlier.
        /// </summary>
        public static void ItalicCell(params Cell[] cells)
        {
            try
            {
                foreach (var cell in cells)
                {
                    cell.Font.FontStyle = SpreadsheetFontStyle.Bold;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Non-key cells get a two-section format, with positives followed by a space and negatives
        /// in parentheses, and are right-aligned. Key cells have all formats cleared and are
        /// left-aligned, which also drops any fill or font colour set on them just before.
        /// </summary>
        private static void ApplyNumberFormatToRange(CellRange range, bool isKeyColumn = false)
        {
            try
            {
                if (!isKeyColumn)
                {
                    range.NumberFormat = "#,##0.00 ;(#,##0.00)";
                    range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                }
                else
                {
                    range.ClearFormats();
                    range.NumberFormat = "";
                    range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the horizontal alignment changes; the number format is left as it is.
        /// </summary>
        private static void ApplyNormalTextFormatToRange(CellRange range)
        {
            try
            {
                range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false when an editable Text or classifier cell in the recon data rows has no
        /// value. A missing definition, or one that is not a recon sheet, counts as complete.
        /// </summary>
        public static bool IsDataSheetsReconSheetComplete(Worksheet worksheet, IntegrationDefinition integrationDefinition)
        {
            if (integrationDefinition == null)
            {
                return true;
            }

            if (!integrationDefinition.IsReconSheet)
            {
                return true; // not our problem
            }

            foreach (var editableColumn in
                     integrationDefinition.UserEditableColumns.Where(x => x.Type == IntegrationColumnType.Text || x.Type == IntegrationColumnType.ClassifierPicker))
            {
                // Example: DataStartRow 5, a used range of 16 rows and Sequence 3 give
                // "R5C3:R15C3". The range starts at the start row and stops one row short of the
                // used range's row count.
                var usedRange = worksheet.GetUsedRange().RowCount;
                var searchRange = worksheet.Range[
                    "R" + integrationDefinition.Settings.DataStartRow + "C" + editableColumn.Sequence + ":R" + (usedRange - 1) + "C" + editableColumn.Sequence];

                for (var i = 0; i < searchRange.RowCount; i++)
                {
                    // The first null or empty cell makes the sheet incomplete; no further columns
                    // are checked.
                    if (searchRange[i, 0].Value == null || searchRange[i, 0].Value.IsEmpty)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
