/*
 * Rebuilds integration data sheets inside a copy of a spreadsheet and returns that copy as a
 * Base64 .xlsx string. RestoreDataSheetsFromDefinitions copies the given workbook into a new
 * DevExpress workbook. For each definition, RenderSheet fetches the import mapping from the
 * server, draws the sheet layout and, when a previous data table exists, passes it to
 * DrawWorksheetFromDefs. That method writes the mapped columns from the data start row down and
 * formats key and amount cells. It then clears leftover rows below the data and writes a locked
 * totals row of SUM formulas, linking recon cells to the total on recon sheets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data.DataIntegration;
using DevExpress.Spreadsheet;
using System.Data;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using DevExpress.XtraSpreadsheet;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;
    public static class DataIntegrationHelper
    {
        static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DataIntegrationHelper));
        /// <summary>
        /// Builds a new column that selects values from an existing one: ID 0 marks it as new, the
        /// name gets a " (Selection)" suffix, and SourceColumn points back to the original, which
        /// is not modified.
        /// </summary>
        public static IntegrationColumn CopyValuesForClassifierPicker(this IntegrationColumn from)
        {
            return new IntegrationColumn()
            {
                ID = 0,
                Name = from.Name + " (Selection)",
                SourceColumn = from,
                Type = IntegrationColumnType.DataSelector
            };
        }
        public static string RestoreDataSheetsFromDefinitions(List<IntegrationDefinition> integrationDefinitions, DevExpress.Spreadsheet.Workbook wbMain)
        {

            // The work is done on a separate workbook loaded from wbMain's saved OpenXml bytes, so
            // wbMain itself is left unchanged.
            var workbook = new Workbook();

            var xlsxData = wbMain.SaveDocument(DocumentFormat.OpenXml);
            workbook.LoadDocument(xlsxData);
            var currentCulture = CultureInfo.CurrentCulture;
            // Cell display text in the copy follows the user's culture; DrawWorksheetFromDefs
            // later re-parses that text as numbers.
            workbook.Options.Culture = currentCulture;

            // Each definition is drawn onto the worksheet whose name matches its SheetName.
            foreach (var integrationDefinition in integrationDefinitions)
                RenderSheet(integrationDefinition, workbook.Worksheets[integrationDefinition.SheetName]);

            var xlsxData2 = workbook.SaveDocument(DocumentFormat.OpenXml);

            return Convert.ToBase64String(xlsxData2);

        }

        /// <summary>
        /// The same for the SpreadsheetGear workbook of the workbook screen: it is handed over as its .xlsx document.
        /// </summary>
        public static string RestoreDataSheetsFromDefinitions(List<IntegrationDefinition> integrationDefinitions, SpreadsheetGear.IWorkbook wbMain)
        {
            var workbook = new Workbook();
            // Converts the SpreadsheetGear workbook to a DevExpress one through its .xlsx bytes;
            // the other overload then makes its own working copy.
            workbook.LoadDocument(wbMain.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbook), DocumentFormat.OpenXml);
            return RestoreDataSheetsFromDefinitions(integrationDefinitions, workbook);
        }

        public static void RenderSheet(IntegrationDefinition definition, Worksheet _targetWorksheet)
        {
            // One server round trip per definition to get the mapping and the stored previous
            // data.
            var currentImportDefinition = Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping", definition.ID);

            var previousData = DataTableHelpers.GetTable(currentImportDefinition.PreviousVersionDataTableBytes);

            IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(IntegrationDefinitionUtils.DrawingModes.RunMode, _targetWorksheet, definition, true);

            int amountOfRowsImported = 0;

            // Without previous data only the layout is drawn. Otherwise every row is written (no
            // limit, not preview), and the imported row count is discarded.
            if (previousData != null)
                DrawWorksheetFromDefs(currentImportDefinition, _targetWorksheet, previousData, out amountOfRowsImported, int.MaxValue, false);

        }

        public static void DrawWorksheetFromDefs(ImportBase currentImportDefinition, Worksheet workSheet, DataTable mergeResult, out int amountOfRowsImported, int maxRowsToBeImported = int.MaxValue, bool previewonly = false)
        {
            amountOfRowsImported = 0;

            // DataStartRow is a 1-based sheet row. With DataStartRow 5 this gives 3, and the
            // import below starts at zero-based row 4, which is sheet row 5.
            var firstRowImport = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 2;

            workSheet.Workbook.BeginUpdate();
            {


                foreach (var integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
                {
                    // A column is filled only if a mapped column has the same name; unmapped
                    // columns keep what the layout drew.
                    DataImportMappedColumn dsscv = currentImportDefinition.MappedColumns.FirstOrDefault(c => c.MapsToSpreadSheetColumn == integrationColumn.Name);
                    if (dsscv != null)
                    {
                        var colData = new List<string>();
                        foreach (DataRow row in mergeResult.Rows)
                        {
                            colData.Add(row[dsscv.MapsToSpreadSheetColumn].ToString());
                        }

                        // The values go down one column (vertical import), at the column's
                        // position in the Columns list, starting at the first data row.
                        workSheet.Import(colData.ToArray(), firstRowImport + 1, currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn), true);
                    }

                }

                // Now the zero-based index of the last data row: 3 + 10 rows = 13, so data fills
                // indices 4..13. With no rows the loop below does nothing.
                firstRowImport = firstRowImport + mergeResult.Rows.Count;


                for (var i = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 1; i <= firstRowImport; i++)
                    foreach (var integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
                    {
                        if (integrationColumn.IsPartOfUniqueKey)
                        {
                            // The highlight column comes from Sequence - 1, not from the column's
                            // list position as used elsewhere.
                            var c = workSheet.Rows[i][integrationColumn.Sequence - 1];

                            c.FillColor = System.Drawing.Color.Gold;
                            c.Fill.FillType = DevExpress.Spreadsheet.FillType.Pattern;
                            c.Fill.PatternType = DevExpress.Spreadsheet.PatternType.Solid;
                        }

                        if (integrationColumn.Type == IntegrationColumnType.Amount)
                        {
                            // Amount cells get an accounting format, and their text is turned back
                            // into a number. Empty becomes 0 and spaces are stripped. Parsing is
                            // tried with default, current-culture and invariant rules in turn, and
                            // any exception is ignored.
                            workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].NumberFormat = "#,##0.00_);(#,##0.00)";
                            try
                            {
                                var tx = workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].DisplayText;
                                if (string.IsNullOrEmpty(tx) == true)
                                    tx = "0";
                                tx = tx.Replace(" ", string.Empty);
                                var parsednumber = double.MinValue;
                                if (double.TryParse(tx, out parsednumber) == false)
                                    if (double.TryParse(tx, NumberStyles.Any, CultureInfo.CurrentCulture, out parsednumber) == false)
                                        if (double.TryParse(tx, NumberStyles.Any, CultureInfo.InvariantCulture, out parsednumber) == false)
                                            parsednumber = double.MinValue;
                                // double.MinValue marks that no parse worked, so the cleaned text
                                // is stored as it is.
                                if (parsednumber != double.MinValue)
                                    workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].Value = parsednumber;
                                else
                                    workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)].Value = tx;
                            }
                            catch { }
                        }

                    }

                var lastRow = workSheet.GetUsedRange().BottomRowIndex + 1;

                // Clears everything from the row after the data (1-based firstRowImport + 2, sheet
                // row 15 in the example) to the last used row. This removes data and totals left
                // from a longer earlier render.
                if (lastRow >= firstRowImport + 2)
                    workSheet.Range[string.Format("{0}:{1}", firstRowImport + 2, lastRow)].Clear();


                // Zero-based index of the totals row (14 in the example), which is also the
                // 1-based number of the last data row.
                firstRowImport++;

                foreach (var integrationColumn in currentImportDefinition.IntegrationDefinition.Columns.Where(c => c.Type == IntegrationColumnType.DescriptionServerValue || c.Type == IntegrationColumnType.Amount))
                {
                    var cLoc = workSheet.Rows[firstRowImport][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn)];
                    // The whole totals row is locked against editing.
                    workSheet.Rows[firstRowImport].Protection.Locked = true;
                    if (currentImportDefinition.IntegrationDefinition.IsReconSheet && currentImportDefinition.IntegrationDefinition.ReconColumn != null &&
                        integrationColumn.Type == IntegrationColumnType.Amount && currentImportDefinition.IntegrationDefinition.ReconColumn.ID == integrationColumn.ID)
                    {
                        // On a recon sheet, the recon column's total cell becomes the current
                        // total. The configured target cell refers to it, and the difference cell
                        // gets the recon difference formula.
                        var address = cLoc.GetReferenceA1();
                        currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress = address;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Formula = "=" + currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconDifferenceLocation].Formula = currentImportDefinition.IntegrationDefinition.ReconDifferenceFormula;
                    }

                    // The column letter is taken as the first character of the cell's A1
                    // reference, so the example gives =SUM(X5:X14) over the data rows.
                    var collett = cLoc.GetReferenceA1()[0];
                    cLoc.Formula = $"=SUM({collett}{currentImportDefinition.IntegrationDefinition.Settings.DataStartRow}:{collett}{firstRowImport})";

                }

                // Final formatting runs after the data and totals are in place.
                IntegrationDefinitionUtils.FormatDataSheet(IntegrationDefinitionUtils.DrawingModes.RunMode, workSheet, currentImportDefinition.IntegrationDefinition);
            }
            // Closes the batch update opened before the data was written.
            workSheet.Workbook.EndUpdate();

        }
    }
}
