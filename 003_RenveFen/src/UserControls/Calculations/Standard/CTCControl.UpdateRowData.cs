/*
 * Sends the value from the mapped worksheet row to the server for the current calculation header,
 * while a wait window shows progress through its steps. When the calculation options mark a
 * designated entity, a second server call follows for the calculation period. An
 * InvalidOperationException from that second call is shown as a warning instead of being thrown
 * on.
 */
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Calculations;
using RenveFen.Enums;
using RenveFen.Forms;
using RenveFen.Helpers;
using RenveFen.Repositories;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Common;
using RenveFen.Utilities;
using Utils = RenveFen.Helpers.Utils;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        private static LoggerAdapter CTCControlTracer = LogManagerAdapter.GetLogger(typeof(CTCControl));

        #region Updating Data To Server

        private void UpdateRowData(CellTag tag)
        {
            // Setup wait window and operations
            MeasuredWaitOperationTask operationTask = new MeasuredWaitOperationTask(new WaitOperation("Updating CTC Value").SetSteps(0, 1));
            // Steps are numbered so the first operation covers 0 to 1 and the database update 1 to
            // 2. The 2 to 3 step is added only for designated entities, matching the extra call
            // made below.
            operationTask.AddOperation(new WaitOperation("Updating Database").SetSteps(1, 2));

            if (ThisCTCCalcOptions.IsDesignatedEntity)
                operationTask.AddOperation(new WaitOperation("De-Prioritizing CTC..").SetSteps(2, 3));

            // The value is read before the wait operation starts, from the first cell whose ID
            // equals the mapped row. If no cell matches, First throws and no server call is made.
            decimal calcValue = Map.WorksheetCells.Where(c => c.ID == Map.WorksheetRow).First().Value.ToDecimal();

            this.WaitOperation(operationTask, (controller) =>
            {
                // Update the db
                Utils.ServerPostCall<string>("CTC/UpdateCellValue", new Dictionary<string, object>()
                { 
                    { "CalcHeaderID", CurrentCalcHeaderID },
                    { "CTCalculationItemID", tag.ItemID.Value },
                    { "Value", calcValue },
                    { "LockInfo", LockInfo }
                });

                // Check for DC Entity and De-Prioritize if applicable
                if (ThisCTCCalcOptions.IsDesignatedEntity)
                {
                    // Updates the wait window's progress before the second call starts.
                    controller.UpdateOperation(operationTask.UpdateTask(null, 1));
                    try
                    {
                        // This call is keyed by CalculationID, sent as TaxPeriodID, not by the
                        // header ID used in the update above.
                        Utils.ServerPostCall<string>("CTC/TryDeCalc", new Dictionary<string, object>()
                            { 
                                { "TaxPeriodID", CalculationID },
                                { "LockInfo", LockInfo }
                            });
                    }
                    catch(InvalidOperationException ex)
                    {
                        // The warning is raised through the controller from inside the wait
                        // operation. Only InvalidOperationException is caught here.
                        controller.ShowMessageBox(ex.Message, "Designated Entity Calculation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }                    
                }
            });
        }
        #endregion // Updating Data To Server
    }
}
