/*
 * Holds a static reference to one mapping selector window and, on a calculation switch, links the
 * calculation to its workbook control before sending the calculation's identifiers, mappings,
 * caption, lock info and options to the selector window. SwitchToCalculation reaches that window
 * through CalculationMappingManager, not through the stored field.
 */
using DevExpress.XtraPivotGrid.Data;
using System.Collections.Generic;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Logic.Services;
using DevExpress.Utils.MVVM.Services;
using RenveFen.Utilities;
using System.Windows.Forms;
using DevExpress.XtraPrinting.Shape.Native;
using DevExpress.XtraSpreadsheet.Extensions.Helpers;
using static RenveFen.Client.Forms.Dialogs.Calculations.MappingSelector;
using SourceGrid.Cells;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Model;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Controller to manage single flyout form for mappings
    /// </summary>
    public static class MapManagerFlyoutController
    {
        #region Properties

        private static LoggerAdapter _loggerAdapter = LogManagerAdapter.GetLogger(typeof(MapManagerFlyoutController));

        /// <summary>
        /// Shared static state: holds whichever selector was last passed to LinkManagerWindow, and
        /// each call replaces it.
        /// </summary>
        public static MappingSelector mappingManager;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reattach to window
        /// </summary>
        /// <param name="linkToSelector"></param>
        public static void LinkManagerWindow(MappingSelector linkToSelector)
        {
            mappingManager = linkToSelector;
        }

        /// <summary>
        /// When switching window need to setup caption/caculation
        /// </summary>
        /// <param name="calculationID"></param>
        /// <param name="currentCalculationType"></param>
        /// <param name="WindowCaption"></param>
        /// <param name="lockdata"></param>
        public static void SwitchToCalculation(int companyID, int calculationID, int taxPeriodID, int taxHeaderID, int workbookCalcID, string currentCalculationType, List<WorksheetMapping> currentMappings, string WindowCaption, LockInfo lockdata, object calcOptions)
        {
            // Any exception from the workbook lookup or from setting the reference is swallowed
            // here, so the selector window still receives the calculation data.
            try
            {
                WorkbookControl wb = WorkbookManager.GetWorkbookControl(workbookCalcID);

                // When no control is found for workbookCalcID, the reference step is skipped.
                if (wb != null)
                    CalculationMappingManager.SetWorkbookReference(calculationID, currentCalculationType, wb);

            }
            catch { }

            // This call sits outside the try block, so its exceptions reach the caller; all
            // arguments are passed on unchanged.
            CalculationMappingManager.GetMapSelectorWindow().SetCalculationData(companyID, calculationID, taxPeriodID, taxHeaderID, workbookCalcID, currentCalculationType, currentMappings, WindowCaption, lockdata, calcOptions);
        }
        #endregion Methods
    }
}
