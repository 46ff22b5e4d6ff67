/*
 * Static helpers that find, set and check the recon target cell on the recon data sheets of a
 * workbook. The two listing methods walk the recon definitions in order, pairing each with its
 * worksheet. SetReconDataSheetCellAddress stores the chosen cell's address in the sheet's
 * definition. It then writes a formula pointing at that cell into the sheet's local target cell,
 * lifting protection during the edit, and posts the definition to the server.
 * IsReconDataSheetReady counts a recon sheet as ready only when its difference cell is zero and no
 * data row is marked Unsure.
 */
using DevExpress.Spreadsheet;

namespace RenveFen.Client.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RenveFen.Data;
    using RenveFen.Data.DataIntegration;
    using RenveFen.Logic.DataIntegration;
    using RenveFen.Utilities;

    public class WorkbookHelperDevX
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger =
            RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookHelperDevX));

        /// <summary>
        /// The recon data sheets of a SpreadsheetGear workbook (the base workbook screen): one (target address, sheet name,
        /// worksheet) per recon definition, in definition order; other definitions are skipped.
        /// </summary>
        public static List<Tuple<string, string, SpreadsheetGear.IWorksheet>> GetReconDataSheetCells(SpreadsheetGear.IWorksheets sheets, List<IntegrationDefinition> workBookIntegrationDefinitions)
        {
            // The address comes from the stored settings rather than from the sheet, and this
            // method opens no trace scope.
            return workBookIntegrationDefinitions.Where(s => s.IsReconSheet).Select(s => Tuple.Create(s.Settings.ReconTargetAddress, s.SheetName, sheets[s.SheetName])).ToList();
        }
        /// <summary>
        /// The DevExpress counterpart of the method above. It reads what the sheet's local target
        /// cell currently holds instead of the stored address.
        /// </summary>
        public static List<Tuple<string, string, Worksheet>> GetDataSheetReconCells(
            IWorkbook wb,
            List<IntegrationDefinition> workBookIntegrationDefinitions)
        {
            using (logger.TraceScope(
                "GetDataSheetReconCells(IWorkbook, List`1)",
                new Tuple<string, string>("traceLevel", "1"),
                new string[] { "wb", "workBookIntegrationDefinitions" },
                new object[] { wb, workBookIntegrationDefinitions }))
            {
                List<Tuple<string, string, Worksheet>> reconRangeCells = new List<Tuple<string, string, Worksheet>>();
                // Only recon definitions are visited, in list order, giving one tuple per
                // definition.
                foreach (var definition in workBookIntegrationDefinitions.Where(s => s.IsReconSheet).ToList())
                {
                    var currentSheet = wb.Worksheets[definition.SheetName];

                    // The first item is the cell's formula text, not its value. After
                    // SetReconDataSheetCellAddress has run, it is "=" followed by the stored
                    // target address.
                    Tuple<string, string, Worksheet> cellTuple = new Tuple<string, string, Worksheet>(
                        currentSheet.Range[definition.ReconTargetLocalAddress].Formula,
                        currentSheet.Name,
                        currentSheet);

                    reconRangeCells.Add(cellTuple);
                }

                return reconRangeCells;
            }
        }

        public static string SetReconDataSheetCellAddress(
            Worksheet sheet,
            CellRange reconCell,
            List<IntegrationDefinition> workBookIntegrationDefinitions)
        {
            using (logger.TraceScope(
                "SetReconDataSheetCellAddress(Worksheet, CellRange, List`1)",
                new Tuple<string, string>("traceLevel", "1"),
                new string[] { "sheet", "reconCell", "workBookIntegrationDefinitions" },
                new object[] { sheet, reconCell, workBookIntegrationDefinitions }))
            {
                // The definition is matched on the exact sheet name; if several share the name,
                // the first one wins.
                IntegrationDefinition currentIntegrationDefinition = workBookIntegrationDefinitions
                    .FirstOrDefault(id => id.SheetName == sheet.Name);
                // Sheets with no definition or a non-recon definition are left untouched and
                // return null, which callers must read as "nothing set".
                if (currentIntegrationDefinition == null || !currentIntegrationDefinition.IsReconSheet)
                {
                    return null;
                }

                // The stored address is updated first because it is both the source of the formula
                // below and the return value.
                currentIntegrationDefinition.Settings.ReconTargetAddress = reconCell.RelativeAddressWithSheetDevX();

                // The original protection state is remembered so that it can be put back after the
                // locked cell is edited; an unprotected sheet stays unprotected.
                var previouslyProtectedSheet = sheet.IsProtected;
                if (previouslyProtectedSheet)
                {
                    sheet.UnprotectSheet();
                }

                // The target cell is unlocked, given the formula, then locked again, so users
                // cannot overwrite it once protection is restored.
                sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Protection.Locked = false;
                sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Formula = "=" + currentIntegrationDefinition.Settings.ReconTargetAddress;
                sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Protection.Locked = true;

                IsReconDataSheetReady(sheet, currentIntegrationDefinition);

                if (previouslyProtectedSheet)
                {
                    // Protection is reapplied with only selection of locked and unlocked cells
                    // permitted.
                    sheet.ProtectSheet(WorksheetProtectionPermissions.SelectLockedCells | WorksheetProtectionPermissions.SelectUnlockedCells);
                }

                // The definition is saved to the server only after the sheet has been edited.
                Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", currentIntegrationDefinition);
                return currentIntegrationDefinition.Settings.ReconTargetAddress;
            }
        }

        /// <summary>
        /// Determines whether the specified current sheet is a recon data sheet and the formula result is 0
        /// </summary>
        public static bool IsReconDataSheetReady(Worksheet sheet, IntegrationDefinition currentIntegrationDefinition)
        {
            using (logger.TraceScope(
                "IsReconDataSheetReady(Worksheet, IntegrationDefinition)",
                new Tuple<string, string>("traceLevel", "1"),
                new string[] { "sheet", "currentIntegrationDefinition" },
                new object[] { sheet, currentIntegrationDefinition }))
            {
                if (IsReconDataSheet(currentIntegrationDefinition))
                {
                    // Convert.ToInt64 rounds the numeric value to the nearest whole number. For
                    // example, 0.4 becomes 0 and counts as balanced, while 0.6 becomes 1 and does
                    // not.
                    long diff = Convert.ToInt64(sheet.Cells[currentIntegrationDefinition.ReconDifferenceLocalAddress].Value.NumericValue);

                    IntegrationColumn unsureColumn = currentIntegrationDefinition.Columns
                        .FirstOrDefault(x => x.Type == IntegrationColumnType.ReconUnsureColumn);

                    if (unsureColumn != null)
                    {
                        var dataStartRow = currentIntegrationDefinition.Settings.DataStartRow;
                        // The upper bound is inclusive, so the bottom row of the data range is also
                        // checked.
                        for (int rowIndex = dataStartRow; rowIndex <= sheet.GetDataRange().BottomRowIndex; rowIndex++)
                        {
                            // Both rowIndex and the unsure column's Sequence are used directly as
                            // zero-based indices into the sheet's cells.
                            var cellToCheck = sheet.Cells[rowIndex, unsureColumn.Sequence];
                            // A single exact, case-sensitive "Unsure" anywhere in the column makes
                            // the sheet not ready, whatever the difference is; "unsure" does not
                            // match.
                            if (cellToCheck.Value != null && cellToCheck.Value.TextValue != null && cellToCheck.Value.TextValue == "Unsure")
                            {
                                return false;
                            }
                        }
                    }

                    return diff == 0;
                }

                // A sheet that is not a recon sheet is never ready.
                return false;
            }
        }

        /// <summary>
        /// Determines whether the specified current sheet is a recon data sheet
        /// </summary>
        public static bool IsReconDataSheet(IntegrationDefinition currentIntegrationDefinition)
        {
            using (logger.TraceScope(
                "IsReconDataSheet(IntegrationDefinition)",
                new Tuple<string, string>("traceLevel", "1"),
                new string[] { "currentIntegrationDefinition" },
                new object[] { currentIntegrationDefinition }))
            {
                return currentIntegrationDefinition.IsReconSheet;
            }
        }
    }
}
