/*
 * Rebuilds the data sheets of a spreadsheet workbook from integration definitions and returns the
 * workbook as a Base64 OpenXML string. RestoreDataSheetsFromDefinitions copies a SpreadsheetGear
 * workbook into a DevExpress workbook, then calls RenderSheet for each definition on the worksheet
 * with that definition's sheet name. RenderSheet fetches the stored import mapping from the server
 * and draws the sheet layout. When a previous data table exists, it passes that table to
 * DrawWorksheetFromDefs, which writes the column values, highlights and converts cells, clears
 * leftover rows and adds a locked totals row. A separate extension builds an unsaved ID-list
 * column from an existing column.
 */
using AutoMapper;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Office.Utils;
using DevExpress.Pdf.Native;
using DevExpress.Spreadsheet;
using DevExpress.Utils.Collections.Specialized;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using Syroot.Windows.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.CommonForms;
using RenveFen.Client.Enums;
using RenveFen.Client.Extensions;
using RenveFen.Client.Helpers.Common;
using RenveFen.Client.Helpers.Entity;
using RenveFen.Client.Managers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.Auth.ClaimsAuthorization;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.DataIntegration.ViewModels;
using RenveFen.Data.Models;
using RenveFen.Logic.Entity;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using WorkBook = DevExpress.Spreadsheet.Workbook;

namespace RenveFen.Helpers
{
    public static class DataIntegrationHelper
    {
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DataIntegrationHelper));
        /// <summary>
        /// Builds a new column rather than copying from: ID 0 marks it as unsaved, and it keeps a
        /// reference to from as its source, so "Vendor" yields "Vendor (Selection)".
        /// </summary>
        public static IntegrationColumn CopyValuesForClassifierPicker(this IntegrationColumn from)
        {
            var ret = new IntegrationColumn
            {
                ID = 0, // new integration column
                Name = from.Name + " (Selection)",
                SourceColumn = from,
                Type = IntegrationColumnType.ID_List
            };

            return ret;
        }

        public static string RestoreDataSheetsFromDefinitions(List<IntegrationDefinition> integrationDefinitions,
            SpreadsheetGear.IWorkbook wbMain)
        {
            try
            {
                //make a copy
                var wb = new WorkBook();
                // The SpreadsheetGear workbook is saved to OpenXML bytes and loaded into a
                // DevExpress workbook, so all rendering below happens on that copy and wbMain
                // itself is not modified.
                var temp = wbMain.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbook);
                wb.LoadDocument(temp);

                var c = System.Globalization.CultureInfo.CurrentCulture;
                // Gives the workbook the current culture, which the currency step in
                // DrawWorksheetFromDefs depends on when it parses cell DisplayText back into
                // numbers.
                wb.Options.Culture = c;

                // Worksheets are found by each definition's SheetName, so every definition redraws
                // its own sheet in the copy.
                foreach (var d in integrationDefinitions) RenderSheet(d, wb.Worksheets[d.SheetName]);

                var toReturn = Convert.ToBase64String(wb.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.OpenXml));

                return toReturn;
            }
            catch
            {
                throw;
            }
        }

        public static void RenderSheet(IntegrationDefinition definition, Worksheet _targetWorksheet)
        {
            try
            {
                // One server call per definition, keyed by definition.ID; it returns the mapping
                // and the bytes of the previously imported table.
                var currentImportDefinition =
                    Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping", definition.ID);

                var existingImportResult = DataTableHelpers.GetTable(currentImportDefinition.PreviousVersionDataTableBytes);
                int amountOfRowsImported;
                // The layout is drawn first so that the data written below lands on top of it.
                IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(false, _targetWorksheet, definition, true);

                // With no previous table, the sheet keeps only the layout; the imported-row count
                // is not used here.
                if (existingImportResult != null)
                    DrawWorksheetFromDefs(currentImportDefinition, _targetWorksheet, existingImportResult,
                        out amountOfRowsImported, int.MaxValue);
            }
            catch
            {
                throw;
            }
        }

        public static void DrawWorksheetFromDefs(ImportBase currentImportDefinition, Worksheet workSheet,
            DataTable mergeResult, out int amountOfRowsImported, int maxRowsToBeImported = int.MaxValue,
            bool previewonly = false)
        {
            var writtenRows = 0;

            // DataStartRow is 1-based, so this gives the zero-based index of the row above the
            // data: DataStartRow 5 gives 3, and the import at currentInsert + 1 = 4 is A1 row 5.
            var currentInsert = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow - 2;

            // Batches all changes below; it is paired with the EndUpdate at the end of the method.
            workSheet.Workbook.BeginUpdate();

            foreach (var integrationColumn in currentImportDefinition.IntegrationDefinition.Columns)
            {
                // Columns are matched by name, and each one's sheet position is its index in
                // Columns; a column with no mapping is skipped and left blank.
                var column = currentImportDefinition.MappedColumns.FirstOrDefault(c => c.MapsToSpreadSheetColumn == integrationColumn.Name);

                if (column == null)
                    continue;

                var tempImport = new List<string>();

                // Every value is written as a string, with DBNull becoming an empty string; the
                // true argument writes the array down the column.
                foreach (DataRow row in mergeResult.Rows)
                    tempImport.Add(row[column.MapsToSpreadSheetColumn].ToString());

                workSheet.Import(tempImport.ToArray(), currentInsert + 1,
                    currentImportDefinition.IntegrationDefinition.Columns.IndexOf(integrationColumn), true);
            }

            // currentInsert becomes the zero-based index of the last data row: 3 rows starting at
            // row 5 gives 6, which is A1 row 7.
            currentInsert += mergeResult.Rows.Count;

            // Visits zero-based rows DataStartRow - 1 through currentInsert, which is A1 rows 5 to
            // 7 in the example.
            for (var i = currentImportDefinition.IntegrationDefinition.Settings.DataStartRow-1; i <= currentInsert; i++)
                foreach (var column in currentImportDefinition.IntegrationDefinition.Columns)
                {
                    if (column.UniqueID == currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn.UniqueID)
                    {
                        // highlight upload ID column
                        var c = workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)];
                        c.FillColor = Color.Gold;
                        c.Fill.FillType = FillType.Pattern;
                        c.Fill.PatternType = PatternType.Solid;
                    }

                    if (column.Type == IntegrationColumnType.Currency)
                    {
                        workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)]
                            .NumberFormat = "#,##0.00_);(#,##0.00)";

                        try
                        {
                            var value = workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)].DisplayText;
                            // An empty currency cell is treated as 0 and written back as the
                            // number 0.
                            if (string.IsNullOrEmpty(value))
                            {
                                value = "0";
                            }
                            // Removing spaces lets values with space group separators parse, for
                            // example "1 234,50" becomes "1234,50".
                            value = value.Replace(" ", string.Empty);//FA# 28351-17
                            var convertedValue = double.MinValue;
                            // Parsing is tried three times, in order: the default style, then the
                            // current culture with NumberStyles.Any (which accepts currency
                            // symbols and parentheses), then the invariant culture.
                            // double.MinValue marks failure because a failed TryParse sets the
                            // result to 0.
                            if (!double.TryParse(value, out convertedValue))
                            {
                                if (!double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out convertedValue))
                                {
                                    if (!double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out convertedValue))//FA# 28451-19
                                    {
                                        convertedValue = double.MinValue;
                                    }
                                }
                            }
                            if (convertedValue != double.MinValue)
                            {
                                workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)].Value = convertedValue;
                            }
                            else
                            {
                                // Text that will not parse is written back as text, without its
                                // spaces.
                                workSheet.Rows[i][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)].Value = value;
                            }
                        }
                        catch 
                        {

                        }
                    }
                }

            amountOfRowsImported = writtenRows;

            //clear out from the last row to bottom
            var usedRange = workSheet.GetUsedRange();
            // BottomRowIndex is zero-based, so adding 1 gives the 1-based row that the A1 range
            // below needs. Rows from currentInsert + 2 (A1 row 8 in the example) to the bottom are
            // cleared, which removes rows left over from a longer earlier render.
            var bottomRow = usedRange.BottomRowIndex + 1;

            //Only clear rows if below the last row;
            if (bottomRow >= currentInsert + 2) workSheet.Range[$"{currentInsert + 2}:{bottomRow}"].Clear();
            // This moves to the totals row, the first row below the data (zero-based 7, A1 row 8),
            // which the clear has just emptied.
            currentInsert++;
            // Only Amount and Currency columns get a total.
            var totables = currentImportDefinition.IntegrationDefinition.Columns.Where(c =>
                c.Type == IntegrationColumnType.Amount || c.Type == IntegrationColumnType.Currency);
            foreach (var column in totables)
            {
                var cell = workSheet.Rows[currentInsert][currentImportDefinition.IntegrationDefinition.Columns.IndexOf(column)];

                // Locks the whole totals row; the lock only takes effect when the sheet is
                // protected.
                workSheet.Rows[currentInsert].Protection.Locked = true;
                // On a recon sheet, only the currency column whose ID matches ReconColumn is
                // linked: its total address is stored on the definition, the target cell is
                // pointed at it, and the difference formula is written.
                if (currentImportDefinition.IntegrationDefinition.IsReconSheet)
                    if (currentImportDefinition.IntegrationDefinition.ReconColumn != null &&
                        column.Type == IntegrationColumnType.Currency &&
                        currentImportDefinition.IntegrationDefinition.ReconColumn.ID == column.ID)
                    {
                        var address = cell.GetReferenceA1();
                        currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress = address;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconTargetCurrentTotalLocalAddress].Formula =
                            "=" + currentImportDefinition.IntegrationDefinition.ReconCurrentTotalLocalAddress;
                        workSheet.Range[currentImportDefinition.IntegrationDefinition.Settings.ReconDifferenceLocation].Formula =
                            currentImportDefinition.IntegrationDefinition.ReconDifferenceFormula;
                    }

                // Keeps the leading letters of the A1 reference, so "D8" gives "D".
                var col = new string(cell.GetReferenceA1().TakeWhile(char.IsLetter).ToArray());
                // currentInsert is now the zero-based totals row, which equals the 1-based last
                // data row, giving =SUM(D5:D7); with no data rows the range becomes D5:D4.
                cell.Formula = $"=SUM({col}{currentImportDefinition.IntegrationDefinition.Settings.DataStartRow}:{col}{currentInsert})";
            }

            // Formatting is applied last, inside the update batch, so it sees the final data and
            // totals.
            IntegrationDefinitionUtils.FormatDataSheet(workSheet, currentImportDefinition.IntegrationDefinition);

            workSheet.Workbook.EndUpdate();
        }
    }
}
