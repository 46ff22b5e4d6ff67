using System;
using System.Collections.Generic;
using SpreadsheetGear;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// The workbook helpers the ITL pieces call on SpreadsheetGear workbooks (ITLLogic.ItemsAndMappings.cs, ITLLogic.CreateITLXML.cs, ITLLogic.CalculationScopes.cs):
        /// open the stored workbook, find its hidden mapping sheet and read its mapping rows. A mapping row
        /// holds in column A a formula pointing at the mapped cell (e.g. "=Sheet1!B5"), in column B the
        /// location's name; the row number is the mapping's id. Rules as in RenveFen.Utilities.WorkbookUtils.
        /// </summary>
        private static class WorkbookUtils
        {
            private const string MAPPING_SHEET_NAME = "#####MAPPINGS#####";
            private const string EMPTY_ROW_FLAG = "EMPTY";

            internal static IWorkbook OpenWorkbook(byte[] workbookFile)
            {
                return Factory.OpenFromMemory(workbookFile);
            }

            /// <summary>The hidden mapping sheet, or null when the workbook has none.</summary>
            internal static IWorksheet GetMappingWorksheet(IWorkbook workbook)
            {
                return workbook.Worksheets[MAPPING_SHEET_NAME];
            }

            /// <summary>One range per row of the sheet's used range (the whole row, starting at column A).</summary>
            internal static List<IRange> GetUsedRows(IWorksheet worksheet)
            {
                var rows = new List<IRange>();
                if (worksheet == null)
                    return rows;
                var usedRange = worksheet.UsedRange;
                for (int row = usedRange.Row; row < usedRange.Row + usedRange.RowCount; row++)
                    rows.Add(worksheet.Cells[row, 0].EntireRow);
                return rows;
            }

            /// <summary>True for a mapping row that holds nothing: its first cell is blank or was disabled with "EMPTY".</summary>
            internal static bool IsSpecialRowEmpty(IRange row)
            {
                IRange first = row.Cells[0, 0];
                string formula = first.Formula;
                return string.IsNullOrEmpty(formula) || formula == EMPTY_ROW_FLAG || Convert.ToString(first.Value) == EMPTY_ROW_FLAG;
            }

            /// <summary>
            /// The mapping on worksheet row <paramref name="row"/>: its sheet location (the formula without "="),
            /// its location name and the current value of the mapped cell. Throws when no used row has that number.
            /// </summary>
            internal static Tuple<string, string, object> GetMappingInfo(List<IRange> usedRows, int row)
            {
                IRange mappingRow = usedRows.Find(r => r.Row == row);
                if (mappingRow == null || IsSpecialRowEmpty(mappingRow))
                    throw new ArgumentException($"Mapping row {row} does not exist.", nameof(row));

                IRange first = mappingRow.Cells[0, 0];
                string sheetLocation = first.Formula.StartsWith("=") ? first.Formula.Substring(1) : first.Formula;
                return Tuple.Create(sheetLocation, Convert.ToString(mappingRow.Cells[0, 1].Value), first.Value);
            }
        }
    }
}
