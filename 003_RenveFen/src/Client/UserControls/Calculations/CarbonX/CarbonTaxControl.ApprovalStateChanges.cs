/*
 * Moves a carbon tax calculation between approval states and saves edited grid cells back to the
 * period service. The three button handlers all go through TryMoveCalculationState, which asks for
 * confirmation and then uses CanAdvanceCalculationState to make sure the service reports no
 * outstanding items. It then sends the move with a task message built from
 * _currentTaskInformation, reloads the lists and grid, and broadcasts refresh notices.
 * UpdatePeriodActivityAsync picks one of three service updates, based on the edited cell's type
 * and the text in the row's first column.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Client.WebApiClient;
using static RenveFen.Client.Properties.Resources;
using RenveFen.Data.DTO.CarbonX;
using DevExpress.XtraEditors;
using DevExpress.Spreadsheet;
using DevExpress.XtraPivotGrid.Localization;
using DevExpress.XtraPrinting;
using System.Text;
using MoreLinq;
using System.Data;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.Helpers.Objects;

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        #region Private Fields

        /// <summary>
        /// One logger shared by every instance; each method here traces entry and exit at trace
        /// level 2.
        /// </summary>
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(CarbonTaxControl));

        #endregion Private Fields

        #region Private Methods

        #region Event Handlers

        /// <summary>
        /// Moves the state forward with the name "Approval", so the prompt reads "submit this
        /// calculation for approval?". The text "Approve" is used only when replying to an existing
        /// task.
        /// </summary>
        private async void BtnSubmitApproval_Click(object sender, EventArgs e)
        {
            s_log.TraceEnter("BtnSubmitApproval_Click(Object, EventArgs)", new[] { new Tuple<string, string>("traceLevel", "2") }, new[] { nameof(sender), nameof(e) }, new object[] { sender, e });

            try
            {
                await TryMoveCalculationState("Approval", "Approve", true);
            }
            catch (Exception ex)
            {
                // An async void handler cannot be awaited, so failures are caught here and passed
                // to Program.HandleError.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Two prompts appear in turn: this one, then TryMoveCalculationState's "submit this
        /// calculation for approved?" prompt. Answering No to either one stops the move.
        /// </summary>
        private async void btnApprove_Click(object sender, EventArgs e)
        {
            s_log.TraceEnter("btnApprove_Click(Object, EventArgs)", new[] { new Tuple<string, string>("traceLevel", "2") }, new[] { nameof(sender), nameof(e) }, new object[] { sender, e });

            try
            {
                if (XtraMessageBox.Show("Are you sure that you want to mark this calculation as approved?", "Approve Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;

                await TryMoveCalculationState("Approved", "Approved", true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private async void btnReject_Click(object sender, EventArgs e)
        {
            s_log.TraceEnter("btnReject_Click(Object, EventArgs)", new[] { new Tuple<string, string>("traceLevel", "2") }, new[] { nameof(sender), nameof(e) }, new object[] { sender, e });

            try
            {
                // Rejecting moves the state backwards (forwardDirection false).
                // The prompt below appears first; TryMoveCalculationState then runs its own
                // confirmation, issue check, reload and refresh.
                if (XtraMessageBox.Show("Are you sure that you want to reject this calculation?", "Reject Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;

                await TryMoveCalculationState("Reject", "Needs adjustments", false);

                // When this runs, the state move above has already completed.
                CreateStateChangeReplyMessage(_currentTaskInformation.taskHeader, _currentTaskInformation.taskMessage, "Needs adjustments");
                // These steps run whenever TryMoveCalculationState returns without throwing. That
                // includes its early returns after a declined prompt or a failed check, because it
                // reports neither one to the caller.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
                Program.DoRefresh(new RefreshData("CTCEditor-Reject") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// The service is always asked about the forward direction, even when the caller is
        /// rejecting. Any exception is traced with the exception as the result and then rethrown.
        /// </summary>
        private async Task<bool> CanAdvanceCalculationState()
        {
            var startTimestamp = Stopwatch.GetTimestamp();
            s_log.TraceEnter("CanAdvanceCalculationState()", new[] { new Tuple<string, string>("traceLevel", "2") }, new string[] {}, new object[] {});

            bool canAdvance;

            try
            {
                var invalidMessages = await _periodClient.CanMoveCalculationStateAsync(CurrentPeriodId, true);

                // A null list counts the same as an empty one: nothing is blocking, so the move
                // may go ahead.
                if (invalidMessages == null || !invalidMessages.Any())
                {
                    canAdvance = true;
                }
                else
                {
                    // Lists every returned message, one per line, under a single heading inside a
                    // warning box, and then reports false.
                    var builder = new StringBuilder().AppendLine("The following items need to be addressed before the state of this calculation can be changed:").AppendLine(string.Join(Environment.NewLine, invalidMessages.Select(x => x.Message)));

                    XtraMessageBox.Show(this, builder.ToString(), "Cannot change calculation's state", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    canAdvance = false;
                }
            }
            catch(Exception ex)
            {
                s_log.TraceLeave("CanAdvanceCalculationState()", new[] { new Tuple<string, string>("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            // On a normal exit the trace records the returned flag as the result value.
            s_log.TraceLeave("CanAdvanceCalculationState()", new[] { new Tuple<string, string>("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { canAdvance });
            return canAdvance;
        }

        /// <summary>
        /// The steps run in this order: prompt, service check, move request, issue report, reload,
        /// then refresh broadcast. Declining the prompt or failing the check returns quietly, so
        /// callers cannot tell a skipped move from a completed one.
        /// </summary>
        private async Task TryMoveCalculationState(string newStateName, string message, bool forwardDirection)
        {
            var startTimestamp = Stopwatch.GetTimestamp();
            s_log.TraceEnter("TryMoveCalculationState(String, String, Boolean)", new[] { new Tuple<string, string>("traceLevel", "2") }, new[] { nameof(newStateName), nameof(message), nameof(forwardDirection) }, new object[] { newStateName, message, forwardDirection });

            var failed = false;

            try
            {
                // newStateName is lowercased into the prompt; for example, "Reject" gives "Submit
                // for reject?".
                if (XtraMessageBox.Show($"Are you sure that you want to submit this calculation for {newStateName.ToLower()}?", $"Submit for {newStateName.ToLower()}?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;

                if (!await CanAdvanceCalculationState())
                    return;

                // With no current task header, a new request message is built for the carbon tax
                // calculation, using its title, its period and the key "CarbonTaxSentForReview".
                // Otherwise a reply to the current task is built with the caller's message text.
                var messagingInfo = _currentTaskInformation.taskHeader == null
                    ? CreateStateChangeRequestMessage(RenveFen.Data.CalculationType.CarbonTaxCalculation, Title, CurrentPeriodId, true, "CarbonTaxSentForReview")
                    : CreateStateChangeReplyMessage(_currentTaskInformation.taskHeader, _currentTaskInformation.taskMessage, message);

                // Item1 and Item2 of the messaging result feed the task message. The third value
                // is null, and LockInfo travels with the request.
                var result = await _periodClient.MoveCalculationStateAsync(new MoveCalculationStateDto(CurrentPeriodId, forwardDirection, new TaskMessagingInfomationDto(messagingInfo.Value.Item1, messagingInfo.Value.Item2, null), LockInfo));
                // If any returned issue is Blocking, the header says the submission failed;
                // otherwise it says it succeeded with issues. Each issue is then shown as
                // "Severity - Message".
                if (result != null && result.Any())
                    await XtraMessageBox.ShowAsync(this, (result.Any(x => x.Severity == IssueSeverity.Blocking) ? $"The calculation could not be submitted for {newStateName.ToLower()} due to the following issues:" : $"The calculation was successfully submitted for {newStateName.ToLower()}, but one or more issues were reported during the process:") + Environment.NewLine + string.Join(Environment.NewLine, result.Select(x => $"{x.Severity} - {x.Message}")));

                // This reload also runs after blocking issues are shown, so the grid and other
                // views are refreshed either way.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
                Program.DoRefresh(new RefreshData("CTCEditor-SubmitForReview") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
            }
            catch (Exception ex)
            {
                // Setting this flag keeps the finally block from writing a second TraceLeave after
                // this one.
                failed = true;
                s_log.TraceLeave("TryMoveCalculationState(String, String, Boolean)", new[] { new Tuple<string, string>("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }
            finally
            {
                if (!failed)
                    s_log.TraceLeave("TryMoveCalculationState(String, String, Boolean)", new[] { new Tuple<string, string>("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Saves the edited cell at e's row and column. The cell's Tag must be a CellTag whose
        /// ItemID has a value, because ItemID.Value is cast to int for every branch.
        /// </summary>
        private async Task<CarbonXControlDto> UpdatePeriodActivityAsync(DataGridViewCellEventArgs e)
        {
            CarbonXControlDto updatePeriodActivityAsync;
            var cell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
            CellTag tag = cell.Tag as CellTag;
            if (cell is DataGridViewComboBoxCell)
            {
                // A combo box cell holds a unit, so its text is sent to update the item's unit.
                var source = cell.Value.ToString();
                updatePeriodActivityAsync = await _periodClient.UpdatePeriodActivityUnitAsync(CurrentPeriodId, (int)tag.ItemID.Value, source);
            }
            else
            {
                // A non-blank first column marks an emissions row; a blank one marks an activity
                // row.
                if (!string.IsNullOrWhiteSpace(dgvCTC.Rows[e.RowIndex].Cells[0].Value?.ToString()))
                {
                    string itemDescription = dgvCTC.Rows[e.RowIndex].Cells[0].Value.ToString();
                    // The id is the text before the last space. For example, "Item 12 kg" gives
                    // "Item 12". With no space, the whole description is the id.
                    int spaceIndex = itemDescription.LastIndexOf(" ");
                    string itemId = spaceIndex < 0 ? itemDescription : itemDescription.Substring(0, spaceIndex);
                    // The value is parsed with double.Parse, which uses the current culture; text
                    // that is not a number throws.
                    double result = double.Parse(cell.Value.ToString());
                    updatePeriodActivityAsync = await _periodClient.UpdatePeriodEmissionsAsync(CurrentPeriodId, (int)tag.ItemID.Value, result, itemId);
                }
                else
                {
                    // An activity row's source is read from the column just to the right of the
                    // edited one; for example, an edit in column 3 reads column 4.
                    string source = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex + 1].Value.ToString();
                    double result = double.Parse(cell.Value.ToString());
                    updatePeriodActivityAsync = await _periodClient.UpdatePeriodActivityAsync(CurrentPeriodId, (int)tag.ItemID.Value, result, source);
                }
            }

            return updatePeriodActivityAsync;
        }
        #endregion Private Methods
    }
}
