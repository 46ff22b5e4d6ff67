/*
 * Handles the calculation's review buttons and edits made in the CTC grid. Marking as reviewed
 * first asks for confirmation, while submitting for review does not. Both buttons hand off to
 * TryMoveCalculationState and send any failure to Program.HandleError. A cell edit runs
 * UpdatePeriodActivityAsync on a worker thread inside a blocking wait dialog, then refreshes the
 * control from the returned data.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Export.Rtf;
using DevExpress.XtraSpreadsheet.Menu;
using DevExpress.XtraSpreadsheet.Services.Implementation;
using SourceGrid;
using SourceGrid.Cells.Views;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.WaitOperations;
using CalculationType = RenveFen.Data.CalculationType;

#endregion

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        #region Methods

        private async void btnReviewed_Click(object sender, EventArgs e)
        {
            // Button2 is No in a Yes/No box, so pressing Enter cancels rather than marking the
            // calculation reviewed.
            if (XtraMessageBox.Show("Are you sure that you want to mark this calculation as reviewed?",
                    "Review Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2)
                == DialogResult.No)
            {
                return;
            }

            // The handler is async void, so an exception escaping it would not reach any caller;
            // catching it here routes it to HandleError instead.
            try
            {
                await TryMoveCalculationState("Reviewed", "Reviewed", true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private async void btnSubmitReview_Click(object sender, EventArgs e)
        {
            try
            {
                await TryMoveCalculationState("Review", "Review", true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private async void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Value changes raised while Redrawing is set are ignored and start no update.
            if (dgvCTC.Redrawing)
            {
                return;
            }

            try
            {
                // This is assigned inside the background task and read after the await. If the
                // update returns null, no refresh happens.
                RenveFen.Data.DTO.CarbonX.CarbonXControlDto updatePeriodActivityAsync = null;
                await WaitOperationManager.Instance.StartBlockingWaitOperation(this.ParentForm,
                    new MeasuredWaitOperationTask("Updating data...", "Please wait while data are updated...", 100, 50),
                    ct =>
                    {
                        return Task.Run(() =>
                        {
                            int RowID = Convert.ToInt32(dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Cells[0].Value);
                            // GetResult blocks the worker thread until the update completes and
                            // rethrows the original exception rather than an AggregateException.
                            updatePeriodActivityAsync = UpdatePeriodActivityAsync(e).GetAwaiter().GetResult();
                        });
                    }
                );

                if (updatePeriodActivityAsync != null)
                {
                    DoRefreshWithData(updatePeriodActivityAsync);
                }
            }
            catch (Exception ex)
            {
                // After a failure the lists are reloaded and the grid repopulated, so the grid is
                // rebuilt from fresh data.
                Program.HandleError(ex);
                LoadLists();
                PopulateGrid(true);
            }
        }

        #endregion
    }
}
