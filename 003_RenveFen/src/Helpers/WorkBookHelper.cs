/*
 * Reads and updates the recon target of a workbook's integration definitions. The recon target is
 * the cell that a recon sheet mirrors through a formula. SetReconDataSheetCellAddress finds the
 * sheet's definition, stores the new address and writes the mirroring formula into the sheet. It
 * then sends the updated definition to the server. IsReconDataSheetReady treats a recon sheet as
 * ready when its difference cell reads zero.
 */
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data.DataIntegration;
using RenveFen.Data;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using RenveFen.Data.Models.WorkBook;
using RenveFen.Tracer.Serilog.Aspects;

namespace RenveFen.Helpers
{
    public class WorkbookHelper
    {
        [LogTraceAspect]
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logTraceAspectSource = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookHelper));

        [LogTraceAspect]
        public static List<Tuple<string, string, IWorksheet>> GetReconDataSheetCells(
            IWorksheets sheets,
            List<IntegrationDefinition> workBookIntegrationDefinitions)
        {
            // Each recon definition becomes a tuple of its stored target address, its sheet name
            // and the worksheet found under that name, in the order the definitions are listed.
            var reconAddressSheetTupleList = workBookIntegrationDefinitions
                .Where(s => s.IsReconSheet)
                .Select(s => Tuple.Create(s.Settings.ReconTargetAddress, s.SheetName, sheets[s.SheetName])).ToList();
            return reconAddressSheetTupleList;
        }

        [LogTraceAspect]
        public static string SetReconDataSheetCellAddress(IWorksheet sheet, IRange reconCell, List<IntegrationDefinition> workBookIntegrationDefinitions)
        {
            // Only the first definition whose sheet name matches is used, so any later duplicates
            // for the same sheet are ignored.
            var currentIntegrationDefinition = workBookIntegrationDefinitions.FirstOrDefault(id => id.SheetName == sheet.Name);

            // A null return tells the caller that nothing was stored or saved.
            if (currentIntegrationDefinition == null || !currentIntegrationDefinition.IsReconSheet)
            {
                return null;
            }

            // The address is stored relative and qualified with the sheet, so the formula below
            // can point at a cell on another sheet.
            currentIntegrationDefinition.Settings.ReconTargetAddress = WorkbookUtils.RelativeAddressWithSheet(reconCell);

            // The cell is unlocked only while its formula is written, and it ends up locked
            // whatever its earlier state was.
            sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Locked = false;
            sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Formula = "=" + currentIntegrationDefinition.Settings.ReconTargetAddress;
            sheet.Range[currentIntegrationDefinition.ReconTargetLocalAddress].Locked = true;

            IsReconDataSheetReady(sheet, currentIntegrationDefinition);

            // The server call comes after the sheet is changed, so the saved definition holds the
            // new address.
            Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", currentIntegrationDefinition);

            return currentIntegrationDefinition.Settings.ReconTargetAddress;
        }

        [LogTraceAspect]
        public static bool IsReconDataSheetReady(IWorksheet sheet, IntegrationDefinition currentIntegrationDefinition)
        {
            // A sheet that is not a recon sheet is always ready. Otherwise the difference value
            // goes through Convert.ToInt32, so 0.4 rounds to 0 and counts as ready, and a null
            // value also converts to 0.
            return !IsReconDataSheet(currentIntegrationDefinition) 
                || Convert.ToInt32(sheet.Cells[currentIntegrationDefinition.ReconDifferenceLocalAddress].Value) == 0;
        }

        [LogTraceAspect]
        public static bool IsReconDataSheet(IntegrationDefinition currentIntegrationDefinition)
        {
            return currentIntegrationDefinition.IsReconSheet;
        }
    }
}
