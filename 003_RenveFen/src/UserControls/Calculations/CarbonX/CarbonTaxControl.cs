/*
 * Drives the review and approval workflow of a carbon tax calculation for the current tax period
 * and company, inside a partial MappableControl. The button handlers send their requests to
 * TryMoveCalculationState. That method checks the period's ReviewStatus and ApprovalStatus and
 * asks Norvevel.OutSidesCarbonXStateManager whether the transition may happen. It then saves the
 * change through ThisTaxPeriod.MoveCalculationState and refreshes the shared sdoc through
 * CSM_Storage. Two helpers build TaskHeader/TaskMessage pairs from user dialogs and return null
 * when the user backs out. Other handlers open the attachment and mapping dialogs, then reload the
 * grid or move to the chosen cell.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;

using Newtonsoft.Json;
using SpreadsheetGear;
using SpreadsheetGear.Drawing.Printing;

using RenveFen.Core.Automation;
using RenveFen.Core.ConfigsLogicExtensions;
using RenveFen.Core.Reporting;
using RenveFen.Data;
using RenveFen.Data.Bindings;
using RenveFen.Data.ImportExport;
using RenveFen.Data.Processing;
using RenveFen.Data.Saving;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Messaging;
using RenveFen.Forms.Status;
using RenveFen.Helpers.Extensions;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Permissions;
using RenveFen.Properties;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Helpers.General;
using RenveFen.Utilities.Helpers.Graphics;
using RenveFen.Utilities.Helpers.Interop;
using RenveFen.Utilities.Types.Bridges.Calculations;
using RenveFen.Utilities.Types.BugTracker;
using RenveFen.Utilities.Types.Calculations.CarbonX;
using WorkbookView = SpreadsheetGear.Windows.Forms.WorkbookView;

using CalcType = RenveFen.Data.CalculationType;
namespace RenveFen.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                // The attachment dialog is scoped to this tax period and to the "CTC" calculation
                // type, so it works only with this calculation's documents.
                AccAllAttachments accAttachments = new AccAllAttachments()
                {
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                    CurrentCalculationType = "CTC"
                };
                accAttachments.ShowDialog(this);

                // Lists and grid are reloaded whatever the dialog returned, so attachments added
                // or removed inside it show up at once.
                LoadLists();
                PopulateGrid();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
           
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
           
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Builds a new task header and its first message for a review or approval request. It
        /// returns null only when the user cancels the task dialog and then confirms the skip.
        /// </summary>
        private (TaskHeader HeaderItem, TaskMessage MessageItem)? CreateStateChangeRequestMessage(CalcType calculationType, string associatedCalculationDescription, int associatedCalculationId, bool reviewTask, string taskType)
        {
            try
            {
                NewTask newTask = new NewTask()
                {
                    CalculationType = calculationType,
                    AssociatedCalculationID = associatedCalculationId,
                    AssociatedCalculation = associatedCalculationDescription,
                    AssociatedCompanyId = ThisCompany.ID,
                    ReviewersOnly = reviewTask,
                };
                // The subject and body switch wording on reviewTask. For example, with reviewTask
                // false and description "Period 1" the subject is "For Approval - Period 1" and
                // the body is "Please Approve", a blank line, then "- " and the current user.
                newTask.Subject = $@"For {(reviewTask ? "Review" : "Approval")} - {newTask.AssociatedCalculation}";
                newTask.Message = $@"Please {(reviewTask ? "Review" : "Approve")}" +
                                  $@"{Environment.NewLine}{Environment.NewLine}" +
                                  $@"- {Program.CurrentUser}";

                // Cancelling the task dialog is not final: answering Yes returns null, but
                // answering No falls through and builds the task from whatever the dialog holds.
                // No is the default button, so pressing Enter keeps the task.
                if (newTask.ShowDialog(this) != DialogResult.OK)
                {
                    if (XtraMessageBox.Show(this, $@"Are you sure you do not want to create a task for " +
                                                  $@"{(reviewTask ? "Review" : "Approval")} of this calculation?",
                                                  "Skip Task Creation",
                                                  MessageBoxButtons.YesNo, 
                                                  MessageBoxIcon.Question, 
                                                  MessageBoxDefaultButton.Button2) == DialogResult.Yes) return null;
                }

                // The header is sent by the signed-in user to the user picked in the dialog and is
                // linked to the calculation through AssociatedHeaderID.
                TaskHeader header = new TaskHeader()
                {
                    TaskType = taskType,
                    SenderID = Program.InstanceToken.CurrentUserID,
                    RecipientID = newTask.SelectedUserID,
                    AssociatedHeaderID = newTask.AssociatedCalculationID,
                    AssociatedCalculation = newTask.AssociatedCalculation,
                    DueDate = newTask.DueDate,
                };
                TaskMessage message = new TaskMessage()
                {
                    RecipientID = newTask.SelectedUserID,
                    RecipientName = newTask.SelectedUserName,
                    IsAutoGenerated = false,
                    Subject = newTask.Subject,
                    Text = newTask.Message,
                };
                return (header, message);
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Builds a reply message within an existing task instead of a new task, so the returned
        /// tuple carries the existing header unchanged.
        /// </summary>
        private (TaskHeader HeaderItem, TaskMessage MessageItem)? CreateStateChangeReplyMessage(TaskHeader existingHeader, TaskMessage existingMessage, string replyText)
        {
            try
            {
                MessageReply newMessage = new MessageReply();
                // The reply goes to the other party of the task. Example: the header sender is A
                // and the recipient is B. A message addressed to B gets its reply sent to A; a
                // message addressed to A gets its reply sent to B.
                if (existingMessage.RecipientID == existingHeader.RecipientID)
                {
                    // SenderID is nullable and must hold a value on this path, otherwise .Value
                    // throws.
                    newMessage.SelectedUserID = existingHeader.SenderID.Value;
                    newMessage.SelectedUserName = existingHeader.SenderName;
                }
                else
                {
                    newMessage.SelectedUserID = existingHeader.RecipientID;
                    newMessage.SelectedUserName = existingHeader.RecipientName;
                }

                // The prefix is added every time, so a reply to a reply gets "RE: RE: ".
                newMessage.Subject = "RE: " + existingMessage.Subject;

                // The body is built from the new reply text, the previous message text, the
                // current user and recipient names, and the previous message's creation date.
                newMessage.Message = TaskMessage.CreateReplyText(replyText, 
                                                                 existingMessage.Text, 
                                                                 Program.CurrentUser.ToString(), 
                                                                 newMessage.SelectedUserName, 
                                                                 existingMessage.DateCreated);

                // Cancelling the reply dialog returns null, so the caller sends nothing.
                if (newMessage.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }

                // ResponseTo points at the message being answered, which threads the reply under
                // it.
                TaskMessage message = new TaskMessage()
                {
                    RecipientID = newMessage.SelectedUserID,
                    RecipientName = newMessage.SelectedUserName,
                    ResponseTo = existingMessage.ID,
                    IsAutoGenerated = false,
                    Subject = newMessage.Subject,
                    Text = newMessage.Message,
                };
                return (existingHeader, message);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Moves the tax period's calculation forward or back. A non-empty message means a backward
        /// return with a reason from btnReject_Click. The method leaves early, without saving
        /// anything, when a status check fails or the state manager does not return Success.
        /// </summary>
        private async Task TryMoveCalculationState(string newStateName, string message, bool forwardDirection)
        { 
            // Internal installations enforce reviewer permissions in every state manager call made
            // here.
            bool EnforceReviewPermissions = Program.InstanceToken.IsLocationType(InstanceLocationTypes.Internal);

            // Stays empty unless a backward path sets it. Whether it is empty decides if the tuple
            // checks below ask the state manager or give NoCurrentItem at once.
            string rejectStatus = "";
            if (!string.IsNullOrWhiteSpace(message))
            {
                if (forwardDirection)
                {
                    // The tuple pattern always matches, and rejectStatus is still empty here, so
                    // result is NoCurrentItem and the method returns on this path.
                    var result = (CalculationState.Reviewed, CalculationState.Sent) is (var lower, var higher) && string.IsNullOrWhiteSpace(rejectStatus) ?
                                ManageCalculationProcessStateTransitionResult.NoCurrentItem :
                                Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(lower, higher, CalculationState.Rejected, rejectStatus, EnforceReviewPermissions);

                    if (result != ManageCalculationProcessStateTransitionResult.Success) return;
                }
                else
                {
                    // rejectStatus is set here so the rejection always reaches the state manager.
                    rejectStatus = "Returned for Corrections";
                    // A return with a reason asks the state manager for the move from Sent back to
                    // Reviewed, with Rejected as the reject state.
                    var result = Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(CalculationState.Sent, CalculationState.Reviewed, CalculationState.Rejected, rejectStatus, EnforceReviewPermissions);

                    if (result != ManageCalculationProcessStateTransitionResult.Success) return;
                }
            }
            else
            {
                if (forwardDirection)
                {
                    switch (newStateName)
                    {
                        case CalculationState.ReadyForReview:
                            // Submitting a second time is blocked once ReviewStatus already equals
                            // ReadyForReview.
                            if (!string.IsNullOrWhiteSpace(ThisTaxPeriod.ReviewStatus) &&
                                ThisTaxPeriod.ReviewStatus == CalculationState.ReadyForReview)
                            {
                                Program.ShowError(this,  "Calculations already Submitted for Review", 
                                                         "Submit For Review", 
                                                         Program.Severity.Medium);
                                return;
                            }
                            Int64 reviewTaskID;
                            // Creates the review request task for this company, wrapped in
                            // LoadingForme with the caption shown to the user.
                            await Program.LoadingForme(async () => { reviewTaskID = await ThisTaxPeriod.CreateReviewProcessRequestTask(ThisCompany); }, "Submitting Tax Period For Review");
                            break;
                        case CalculationState.ReadyForApproval:
                            // Approval can be requested only when ApprovalStatus is empty or
                            // exactly "Rejected". Example: "Rejected" goes ahead, while
                            // "Submitted" stops with an error.
                            if (!string.IsNullOrWhiteSpace(ThisTaxPeriod.ApprovalStatus) && ThisTaxPeriod.ApprovalStatus != "Rejected")
                            {
                                Program.ShowError(this, "Calculations already Approved/Submitted for Approval", "Submit For Approval", Program.Severity.Medium);
                                return;
                            }
                            break;
                        case CalculationState.Sent:
                            break;

                        // Any other state name returns without changing anything.
                        default: return;
                    }

                    var result = ThisTaxPeriod.ReviewStatus is CalculationState.ReadyForReview ?
                                 Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(CalculationState.ReadyForReview, CalculationState.Reviewed, CalculationState.Rejected, rejectStatus, EnforceReviewPermissions) :
                                 ThisTaxPeriod.ApprovalStatus is CalculationState.ReadyForApproval ?
                                 Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(CalculationState.ReadyForApproval, CalculationState.Sent, CalculationState.Rejected, rejectStatus, EnforceReviewPermissions) :
                                 ManageCalculationProcessStateTransitionResult.NoCurrentItem;


                    // A forward move to ReadyForApproval also opens the task dialog and sends an
                    // approval request (reviewTask false, task type ManualApproval) before the
                    // state is saved.
                    if (newStateName == CalculationState.ReadyForApproval)
                    {
                        // If the user skips task creation, the helper returns null and .Value
                        // throws InvalidOperationException. The catch below swallows it, so no
                        // message is sent but the state change below still runs.
                        try
                        {
                            (var newHeader, var singleMessage) = CreateStateChangeRequestMessage
                                                                                      (CalculationType.CarbonBillTaxCalc,
                                                                                       ThisTaxPeriod.TaxPeriodPerYearDescription,
                                                                                       ThisTaxPeriod.ID,
                                                                                       false,
                                                                                       nameof(ReviewApproval.ManualApproval)).Value;
                            
                            await Program.LoadingForme(async () => { await ThisTaxPeriod.SendMessageAndCreateTask(newHeader,
                                                         singleMessage); }, "Submitting Tax Period For Approval");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    string state, newState;
                    switch (newStateName)
                    {
                        case CalculationState.ReadyForReview:
                            // Both comparisons ignore case, so "submitted" matches Submitted.
                            bool submitted = string.Equals(ThisTaxPeriod.ReviewStatus, CalculationState.Submitted, StringComparison.CurrentCultureIgnoreCase);
                            bool rejected = string.Equals(ThisTaxPeriod.ReviewStatus, CalculationState.Rejected, StringComparison.CurrentCultureIgnoreCase);

                            // A backward review move is allowed only from Submitted or Rejected;
                            // any other ReviewStatus shows an error and stops.
                            if (!submitted && !rejected)
                            {
                                Program.ShowError(this, "Calculations are not in a Submitted for Review/Returned for Corrections state", "Submit For Review", Program.Severity.Medium);
                                return;
                            }

                            // rejectStatus stays empty on this path, so the check below gives
                            // NoCurrentItem and the method returns before saving.
                            state = ThisTaxPeriod.ReviewStatus; newState = CalculationState.Reviewed;
                            break;

                        case CalculationState.ReadyForApproval:
                            // An approval can be returned only while ApprovalStatus is Submitted.
                            if (!string.Equals(ThisTaxPeriod.ApprovalStatus, CalculationState.Submitted, StringComparison.CurrentCultureIgnoreCase))
                            {
                                Program.ShowError(this, "Calculations are not in a Submitted for Review/Returned for Corrections state", "Submit For Approval", Program.Severity.Medium);
                                return;
                            }

                            // Setting the reason here makes the check below ask the state manager
                            // instead of short-circuiting.
                            rejectStatus = "Returned for Corrections";

                            state = ThisTaxPeriod.ApprovalStatus; newState = CalculationState.Sent;

                            break;
                        default: return;
                    }
                    

                    // The tuple pattern always matches, so the state manager is asked only when
                    // rejectStatus is non-empty; otherwise result is NoCurrentItem.
                    ManageCalculationProcessStateTransitionResult result = (state, newState) is (var lower, var higher) && string.IsNullOrWhiteSpace(rejectStatus) ?
                                                                                                 ManageCalculationProcessStateTransitionResult.NoCurrentItem :
                                                                                                 Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(lower, higher, CalculationState.Rejected, rejectStatus, EnforceReviewPermissions);

                    if (result != ManageCalculationProcessStateTransitionResult.Success) return;
                }
            }

            // Saving happens only after every check above has passed. The message carries the
            // rejection reason on backward moves and is empty on forward ones.
            await Program.LoadingForme(async () => await ThisTaxPeriod.MoveCalculationState(newStateName, message, ThisCompany, forwardDirection), "Updating Calculation Status");

            // Logs the transition against the tax period's type and ID, with the state name in the
            // activity label.
            Program.InstanceToken.RegisterActivity($@"Simple Control - {newStateName}", ThisTaxPeriod.GetType().ToString(), ThisTaxPeriod.ID, message);

            // Updates the local copy held in sdoc so it matches the updated tax period.
            CSM_Storage.UpdateLocalState(sdoc, ThisTaxPeriod);

            // Refreshes the review-related state of this control through CSM_Storage after the
            // change.
            var updateParentControlNonTaskButtons = CSM_Storage.UpdateCalcReview(sdoc, this);
        }
        private async void btnSubmitReview_Click(object sender, EventArgs e)
        {
            await TryMoveCalculationState(CalculationState.ReadyForReview, "", true);

            // The button is re-enabled once the move completes, whether it succeeded or stopped
            // early.
            btnReviewSubmit.Enabled = true;
        }
        private async void BtnSubmitApproval_Click(object sender, EventArgs e)
        {
            await TryMoveCalculationState(CalculationState.ReadyForApproval, "", true);

            // Same pattern as the review button: re-enabled after the attempt, whatever the
            // outcome.
            btnSubmitApproval.Enabled = true;
        }
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
           
        }
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
           
        }
        private async void btnReviewed_Click(object sender, EventArgs e)
        {
            // Asks to move from the current ReviewStatus to Reviewed. The callback records the
            // review under the current user's ID, and local state is refreshed only on Success.
            if (await Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(
                ThisTaxPeriod.ReviewStatus,
                CalculationState.Reviewed,
                CalculationState.Rejected, "", Program.InstanceToken.IsLocationType(InstanceLocationTypes.Internal),
                () => ThisTaxPeriod.SetReview(ThisTaxPeriod.ReviewStatus, Program.InstanceToken.CurrentUserID)
            ) == ManageCalculationProcessStateTransitionResult.Success)
            {
                CSM_Storage.UpdateLocalState(sdoc, ThisTaxPeriod);
                CSM_Storage.UpdateCalcReview(sdoc, this);
            }
        }
        private async void btnApprove_Click(object sender, EventArgs e)
        {
            // The period must have a review recorded against "ApprovalStatus" for the CTC
            // calculation type; otherwise approval stops with an error.
            bool approvalReviewed = await Repository.GetCalculationReviews((int)Enums.CalculationType.CTC, ThisTaxPeriod.ID, "ApprovalStatus");
            if (!approvalReviewed)
            {
                Program.ShowError(this, "Calculations are not yet reviewed for approval", "Cannot Approve", Program.Severity.Medium);
                return;
            }

            // Moves from Reviewed to Approved, and the callback stamps the approval with the
            // current user's ID.
            if (await Norvevel.OutSidesCarbonXStateManager.MoveNextCalculationState(
                CalculationState.Reviewed,
                CalculationState.Approved,
                CalculationState.Rejected, "", Program.InstanceToken.IsLocationType(InstanceLocationTypes.Internal),
                () => ThisTaxPeriod.SetApproval(CalculationState.Approved, Program.InstanceToken.CurrentUserID)
            ) == ManageCalculationProcessStateTransitionResult.Success)
            {
                CSM_Storage.UpdateLocalState(sdoc, ThisTaxPeriod);
                CSM_Storage.UpdateCalcReview(sdoc, this);
            }
        }
        private async void btnReject_Click(object sender, EventArgs e)
        {
            string state = "";
            // The approval check runs second and overrides the review check. Example: if both
            // statuses are "Submitted", state becomes Sent.
            if (string.Equals(ThisTaxPeriod.ReviewStatus, "Submitted", StringComparison.CurrentCultureIgnoreCase)) state = CalculationState.Reviewed;
            if (string.Equals(ThisTaxPeriod.ApprovalStatus, "Submitted", StringComparison.CurrentCultureIgnoreCase)) state = CalculationState.Sent;

            (var toState, var responseText) = state is CalculationState.Reviewed or CalculationState.Sent ?
                                               RenveFen.StateManager.CarbonX.GetRejectStateStatus(state, Norvevel.OutSidesCarbonXStateManager, 
                                                ThisTaxPeriod.ReviewStatus is CalculationState.Submitted or CalculationState.ReadyForReview or CalculationState.Reviewed) :
                                               (null, null);

            // When neither status was Submitted, responseText is null and nothing happens. A blank
            // reason also cancels the return.
            if (!string.IsNullOrWhiteSpace(responseText))
            {
                // The reject state and reason from GetRejectStateStatus are passed as a backward
                // move, which takes the message path in TryMoveCalculationState.
                await TryMoveCalculationState(toState, responseText, false);
            }
        }
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // Only mappings whose ItemType starts with "CTC" are listed, and the dialog works
                // on this control's grid and worksheet cells.
                MappingLister mappingLister = new MappingLister()
                {
                    CurrentCalulationType = "TP",
                    CurrentCalculationID = ThisTaxPeriod.ID,
                    ThisWorksheetCells = ThisWorksheetCells,
                    DGV = dgvCTC,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("CTC")).ToList()
                };
                // Cancelling the dialog leaves the grid selection unchanged.
                if (mappingLister.ShowDialog(this) != DialogResult.OK) return;

                long selectedItemId = mappingLister.SelectedMapping.ItemID;
                // Moves the selection to the cell linked to the chosen mapping's ItemID.
                SelectCell(selectedItemId);
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the selection go to the shared error handler instead
                // of escaping the click event.
                Program.HandleError(ex);
            }
        }
    }
}
