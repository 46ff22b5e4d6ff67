/*
 * Runs the review and approval actions for a CTC calculation: submit for approval, mark as
 * reviewed, approve, reject, show review comments and change the tax rate. The four workflow
 * handlers follow the same path. They check for unsaved workbook changes and ask for confirmation.
 * All but reject then pass a CanApprove gate. Each builds a TaskMessage that replies to the
 * current task, posts it to a CTC server endpoint with CurrentCalcHeaderID and LockInfo, and then
 * reloads lists, repopulates the grid and broadcasts refreshes. They share ThisTaskHeader,
 * ThisTaskMessage, ThisCalculation and ThisTaxPeriod, and send every exception to
 * Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Forms.Controls;
using RenveFen.Helpers;
using RenveFen.UserControls.Base;
using RenveFen.Helpers.Objects;
using DevExpress.XtraEditors;
using static RenveFen.Forms.Dialogs.NewTask;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Utilities;
using RenveFen.Framework.Granite;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Helpers.Csv;
using Syroot.KnownFolders;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base.Calculations;
using RenveFen.Data.Grid;
using System.Drawing.Imaging;
using SpreadsheetGear;
using System.Globalization;
using DevExpress.XtraPdfViewer;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Submits the calculation for approval. It either replies on the existing task or creates
        /// a new task addressed to an approver. If the user declines to create a task, taskHeader
        /// and taskMessage stay null and are posted as null, so the server call still happens
        /// without a task.
        /// </summary>
        private void BtnSubmitApproval_Click(object sender, EventArgs e)
        {
            try
            {
                // This handler uses the Review variant of the modified check, and it offers to
                // save instead of blocking. OK saves the workbook and continues; Cancel leaves the
                // handler before anything is sent.
                if (WorkbookManager.IsWorkbookModifiedReview(ThisCalculation.ID))
                {
                    if (XtraMessageBox.Show("Your workbook has unsaved changes.\n Do you want to save changes?", "Unsaved Changes In Workbook:", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                    {
                        WorkbookManager.SaveWorkbookFromCTCControl(ThisCalculation.ID);
                    }
                    else
                    {
                        return;
                    }
                }

                // Button2 makes No the default, so pressing Enter cancels. The box only offers Yes
                // and No, so any result other than No means Yes.
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for Approval?", "Submit for Approval?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No
                    )
                { return; }
                else
                {
                    // If CanApprove("Approved") returns false, this handler does nothing further:
                    // no task, no server call and no refresh.
                    if (this.CanApprove("Approved"))
                    {
                        // Both stay null unless a reply or a new task is built below. That null
                        // state is what the server receives when task creation is skipped.
                        TaskHeader taskHeader = null;
                        TaskMessage taskMessage = null;
                        // Cleared only when the user cancels the new-task dialog and then confirms
                        // skipping task creation.
                        bool doTask = true;
                        //perform sender:1). is there an existing task or are we creating one? 2). who has been selected to submit to? 3). reply to existing task
                        if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                        {
                            #region Reply message
                            // This branch runs when the current task has a sender and a non-zero
                            // recipient, meaning there is an existing conversation to answer.
                            var dialog = new MessageReply();
                            // Chooses who receives the reply. If the current message went to the
                            // task's recipient, the reply goes back to the task's sender;
                            // otherwise it goes to the recipient. Example: a task from user 5 to
                            // user 9 whose current message is addressed to 9 is answered to 5.
                            if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
                            {
                                // SenderID was checked for null in the enclosing condition, so
                                // reading Value here does not throw.
                                dialog.SelectedUserID = ThisTaskHeader.SenderID.Value;
                                dialog.SelectedUserName = ThisTaskHeader.SenderName;
                            }
                            else
                            { dialog.SelectedUserID = ThisTaskHeader.RecipientID; dialog.SelectedUserName = ThisTaskHeader.RecipientName; }
                            dialog.Subject = string.Format("RE: {0}", this.ThisTaskMessage.Subject);
                            // Builds the reply body from the "Please approve" line, the earlier
                            // message text, the current user, the chosen recipient and the earlier
                            // message's creation date.
                            dialog.Message = TaskMessage.CreateReplyText("Please approve", ThisTaskMessage.Text, Program.CurrentUser.ToString(), dialog.SelectedUserName, ThisTaskMessage.DateCreated); 
                            // Cancelling the reply dialog abandons the whole submission, and the
                            // server is never called.
                            if (dialog.ShowDialog(this) != DialogResult.OK)
                            {
                                return;
                            }
                            else
                            {
                                //we will reply to the existing task
                                taskHeader = this.ThisTaskHeader;
                                // The reply keeps the existing task header and links to the
                                // message it answers through ResponseTo.
                                taskMessage = new TaskMessage
                                {
                                    RecipientID = dialog.SelectedUserID,
                                    RecipientName = dialog.SelectedUserName,
                                    ResponseTo = this.ThisTaskMessage.ID,
                                    IsAutoGenerated = false,
                                    Subject = dialog.Subject,
                                    Text = dialog.Message
                                };
                            };
                            #endregion
                        }
                        else
                        {
                            #region Create new task creation dialog
                            // The new-task dialog is limited to approvers and tied to this
                            // calculation. Its label is "company name - tax period description".
                            var dialog = new NewTask() { CalculationType = CalculationType.CTCBasic, AssociatedCalculationID = this.CurrentCalcHeaderID, AssociatedCalculation = string.Format("{0} - {1}", ThisCompany.Name, ThisTaxPeriod.Description), AssociatedCompanyId = ThisCompany.ID,  ReviewersOnly = false, ApproversOnly = true };
                            // Example: for the label "X - Y" the subject becomes "For Approval - X
                            // - Y".
                            dialog.Subject = string.Format("For Approval - {0}", dialog.AssociatedCalculation);
                            // Format argument {1} is used twice, giving "Please approve", a blank
                            // line, and then "- " followed by the current user's text.
                            dialog.Message = string.Format("{0}{1}{1}- {2}", "Please approve", Environment.NewLine, Program.CurrentUser.ToString());
                            // Closing the new-task dialog without OK does not abort. It asks
                            // whether to continue with no task at all.
                            if (dialog.ShowDialog(this) != DialogResult.OK)
                            {
                                // Defaults to No, so an accidental Enter returns to the
                                // calculation without submitting.
                                var choice = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for approval of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                                if (choice == DialogResult.No)
                                {
                                    // No stops the submission completely.
                                    return;
                                }
                                if (choice == DialogResult.Yes)
                                {
                                    // Yes continues the submission but skips building the task,
                                    // leaving taskHeader and taskMessage null.
                                    doTask = false;
                                }
                            }

                            //create new task
                            if (doTask)
                            {
                                // The new task is sent by the signed-in user to the approver
                                // picked in the dialog. It carries the dialog's calculation link
                                // and due date.
                                taskHeader = new TaskHeader
                                {
                                    TaskType = "SFA",
                                    SenderID = Program.InstanceToken.CurrentUserID,
                                    RecipientID = dialog.SelectedUserID,
                                    AssociatedHeaderID = dialog.AssociatedCalculationID,
                                    AssociatedCalculation = dialog.AssociatedCalculation,
                                    DueDate = dialog.DueDate
                                };
                                // The first message of the new task has no ResponseTo because
                                // there is nothing earlier to answer.
                                taskMessage = new TaskMessage
                                {
                                    RecipientID = dialog.SelectedUserID,
                                    RecipientName = dialog.SelectedUserName,
                                    IsAutoGenerated = false,
                                    Subject = dialog.Subject,
                                    Text = dialog.Message
                                };
                            }
                            #endregion
                        }

                        // A non-empty result is an error text from the e-mail server; an empty or
                        // null result means no message. Attachments are always an empty list, and
                        // LockInfo goes with the request.
                        var errorMessage = Utils.ServerPostCall<string>("CTC/SubmitForApproval", new Dictionary<string, object> {
                                {"CalcHeaderID", CurrentCalcHeaderID },
                                {"Task", taskHeader },
                                {"Message", taskMessage },
                                {"Attachments", new List<TaskMessageAttachment>() },
                                {"LockInfo", LockInfo }
                            });
                        // The error is only shown as information. The refresh steps below still
                        // run, because the submission itself is not treated as failed.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            _ = XtraMessageBox.Show(this, string.Format("The following error was returned by the e-mail server:\n\n{0}", errorMessage), "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // The local lists and grid are refreshed first so this control shows the
                        // new state. Then Program.DoRefresh notifies other views: once with this
                        // control's Identity and once with a CALCULATION-STATE-CHANGED notice
                        // keyed by tax period.
                        LoadLists(false);
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                        Program.DoRefresh(new RefreshData("CTCEditor-SubmitForApproval") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from the dialogs, the save or the server call ends up here. Steps
                // that already ran, such as saving the workbook, are not undone.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the review comments for the grid's current row, using the row object stored in the
        /// row's Tag.
        /// </summary>
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                var row = dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;

                // Rows with no calculation group have nothing to attach comments to, so the click
                // is ignored.
                if (row.CalculationGroup == null) { return; }

                // "CTC" selects the calculation type. The group value and item identify which line
                // of the calculation the comments belong to.
                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "CTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows, modally, every review comment for the current company and tax period, not
                // just the selected row.
                new AccAllReviewComments { CurrentCompanyID = CurrentCompanyID, CurrentTaxPeriodID = ThisTaxPeriod.ID }.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Marks the calculation as reviewed. Unlike submit, unsaved workbook changes block the
        /// action instead of offering a save. It only replies on an existing task and never creates
        /// one.
        /// </summary>
        private void btnReviewed_Click(object sender, EventArgs e)
        {
            try
            {
                // The plain modified check is used here, not the Review variant used by submit.
                if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                {
                    XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before marking this calculation as reviewed.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (XtraMessageBox.Show("Are you sure that you want to mark this calculation as reviewed?", "Review Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                { return; }
                else
                {
                    // Gated on CanApprove("Reviewed"). If it fails, nothing is sent and nothing is
                    // refreshed.
                    if (this.CanApprove("Reviewed"))
                    {
                        // Stays null when there is no existing conversation, and is then posted as
                        // null.
                        TaskMessage taskMessage = null;
                        //perform sender:1). is there an existing task or are we creating one? 2). who has been selected to submit to? 3). reply to existing task
                        if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                        {
                            #region Reply message
                            var dialog = new MessageReply();
                            if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
                            {
                                dialog.SelectedUserID = ThisTaskHeader.SenderID.Value;
                                dialog.SelectedUserName = ThisTaskHeader.SenderName;
                            }
                            else
                            { dialog.SelectedUserID = ThisTaskHeader.RecipientID; dialog.SelectedUserName = ThisTaskHeader.RecipientName; }
                            dialog.Subject = "RE: " + this.ThisTaskMessage.Subject;
                            // Opens the reply body with "Reviewed" above the earlier message text,
                            // author names and date.
                            dialog.Message = TaskMessage.CreateReplyText("Reviewed", ThisTaskMessage.Text, Program.CurrentUser.ToString(), dialog.SelectedUserName, ThisTaskMessage.DateCreated);
                            // Cancelling the reply aborts the review, and no server call is made.
                            if (dialog.ShowDialog(this) != DialogResult.OK)
                            {
                                return;
                            }
                            else
                            {
                                //we will reply to the existing task
                                taskMessage = new TaskMessage
                                {
                                    RecipientID = dialog.SelectedUserID,
                                    RecipientName = dialog.SelectedUserName,
                                    ResponseTo = this.ThisTaskMessage.ID,
                                    IsAutoGenerated = false,
                                    Subject = dialog.Subject,
                                    Text = dialog.Message
                                };
                            };
                            #endregion
                        }

                        // Sends the existing task's header ID instead of a task object. The
                        // returned string is discarded, so any server message is not shown here.
                        _ = Utils.ServerPostCall<string>("CTC/Reviewed", new Dictionary<string, object> {
                                {"CalcHeaderID", CurrentCalcHeaderID },
                                {"TaskHeaderID", ThisTaskHeader.ID },
                                {"Message", taskMessage },
                                {"Attachments", new List<TaskMessageAttachment>() },
                                {"LockInfo", LockInfo }
                            });

                        // Same refresh order as submit, with its own notice name so listeners can
                        // tell the source apart.
                        LoadLists(false);
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                        Program.DoRefresh(new RefreshData("CTCEditor-Reviewed") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
                    }
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// Marks the calculation as approved. It follows the reviewed flow exactly but uses
        /// CanApprove("Approved"), an "Approved" reply line and the CTC/Approve endpoint.
        /// </summary>
        private void btnApprove_Click(object sender, EventArgs e)
        {
            try
            {
                if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                {
                    XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before marking this calculation as approved.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (XtraMessageBox.Show("Are you sure that you want to mark this calculation as approved?", "Approve Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                { return; }
                else
                {
                    // If this check fails, nothing is sent and nothing is refreshed.
                    if (this.CanApprove("Approved"))
                    {
                        TaskMessage taskMessage = null;
                        //perform sender:1). is there an existing task or are we creating one? 2). who has been selected to submit to? 3). reply to existing task
                        if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                        {
                            #region Reply message
                            // The reply dialog is only built when an existing task conversation is
                            // present; otherwise approval proceeds with a null message.
                            var dialog = new MessageReply();
                            if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
                            {
                                dialog.SelectedUserID = ThisTaskHeader.SenderID.Value;
                                dialog.SelectedUserName = ThisTaskHeader.SenderName;
                            }
                            else
                            { dialog.SelectedUserID = ThisTaskHeader.RecipientID; dialog.SelectedUserName = ThisTaskHeader.RecipientName; }
                            dialog.Subject = "RE: " + this.ThisTaskMessage.Subject;
                            dialog.Message = TaskMessage.CreateReplyText("Approved", ThisTaskMessage.Text, Program.CurrentUser.ToString(), dialog.SelectedUserName, ThisTaskMessage.DateCreated);
                            if (dialog.ShowDialog(this) != DialogResult.OK)
                            {
                                return;
                            }
                            else
                            {
                                //we will reply to the existing task
                                taskMessage = new TaskMessage
                                {
                                    RecipientID = dialog.SelectedUserID,
                                    RecipientName = dialog.SelectedUserName,
                                    ResponseTo = this.ThisTaskMessage.ID,
                                    IsAutoGenerated = false,
                                    Subject = dialog.Subject,
                                    Text = dialog.Message
                                };
                            };
                            #endregion
                        }

                        // Posts the approval with the current task header ID. The result is not
                        // read.
                        _ = Utils.ServerPostCall<string>("CTC/Approve", new Dictionary<string, object> {
                                {"CalcHeaderID", CurrentCalcHeaderID },
                                {"TaskHeaderID", ThisTaskHeader.ID },
                                {"Message", taskMessage },
                                {"Attachments", new List<TaskMessageAttachment>() },
                                {"LockInfo", LockInfo }
                            });

                        // The lists and grid reload after the call, so the control shows the
                        // calculation's new state.
                        LoadLists(false);
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                        Program.DoRefresh(new RefreshData("CTCEditor-Approve") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
                    }
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Rejects the calculation. Unlike the other workflow actions it has no CanApprove gate, so
        /// any user who reaches this button can reject once they confirm.
        /// </summary>
        private void btnReject_Click(object sender, EventArgs e)
        {
            try
            {
                if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                {
                    XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before marking this calculation as approved.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (XtraMessageBox.Show("Are you sure that you want to reject this calculation?", "Reject Calculation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                { return; }
                else
                {
                    // Stays null when there is no existing task conversation, and the rejection is
                    // then posted without a message.
                    TaskMessage taskMessage = null;
                    //perform sender:1). is there an existing task or are we creating one? 2). who has been selected to submit to? 3). reply to existing task
                    if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                    {
                        #region Reply message
                        var dialog = new MessageReply();
                        if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
                        {
                            dialog.SelectedUserID = ThisTaskHeader.SenderID.Value;
                            dialog.SelectedUserName = ThisTaskHeader.SenderName;
                        }
                        else
                        { dialog.SelectedUserID = ThisTaskHeader.RecipientID; dialog.SelectedUserName = ThisTaskHeader.RecipientName; }
                        dialog.Subject = "RE: " + this.ThisTaskMessage.Subject;
                        // The reply body opens with "Needs adjustments" above the quoted earlier
                        // message.
                        dialog.Message = TaskMessage.CreateReplyText("Needs adjustments", ThisTaskMessage.Text, Program.CurrentUser.ToString(), dialog.SelectedUserName, ThisTaskMessage.DateCreated);
                        // Cancelling the reply dialog aborts the rejection before anything is
                        // sent.
                        if (dialog.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        else
                        {
                            //we will reply to the existing task
                            taskMessage = new TaskMessage
                            {
                                RecipientID = dialog.SelectedUserID,
                                RecipientName = dialog.SelectedUserName,
                                ResponseTo = this.ThisTaskMessage.ID,
                                IsAutoGenerated = false,
                                Subject = dialog.Subject,
                                Text = dialog.Message
                            };
                        };
                        #endregion
                    }

                    // Posts the rejection with the current task header ID. The returned text is
                    // ignored.
                    _ = Utils.ServerPostCall<string>("CTC/Reject", new Dictionary<string, object> {
                            {"CalcHeaderID", CurrentCalcHeaderID },
                            {"TaskHeaderID", ThisTaskHeader.ID },
                            {"Message", taskMessage },
                            {"Attachments", new List<TaskMessageAttachment>() },
                            {"LockInfo", LockInfo }
                        });

                    // Same refresh sequence as the other actions, tagged "CTCEditor-Reject".
                    LoadLists(false);
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                    Program.DoRefresh(new RefreshData("CTCEditor-Reject") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lets the user change the tax period's rate as a whole percentage, prefilled with the
        /// current rate.
        /// </summary>
        private void taxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The prompt expects the percentage itself. For example, 28 means 28%, not 0.28.
                var input = XtraInputBox.Show(this, "Please enter a tax rate (%), e.g. 28 would equal a rate of 28%:", "Set tax rate", ThisTaxPeriod.TaxRate.ToString());

                // Parsing uses the current culture with NumberStyles.Number, so "28,5" becomes
                // 28.5 where a comma is the decimal separator. Empty or unparsable input leaves
                // the rate unchanged without any message.
                if (!string.IsNullOrEmpty(input) && decimal.TryParse(input, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal inputValue))
                {
                    // The parsed rate is sent as is, with no range check. The server's reply is
                    // ignored.
                    Utils.ServerPostCall<string>("CTC/ChangeTaxRate", new Dictionary<string, object> {
                        {"TaxPeriodID", ThisTaxPeriod.ID},
                        {"Rate", inputValue},
                        {"LockInfo", LockInfo }
                    });

                    // A general "REFRESH" notice is broadcast instead of the calculation-state
                    // notice, and local lists and the grid are not reloaded here.
                    Program.DoRefresh(new RefreshData("CTCEditor-ChangeTaxRate") { "REFRESH" });
                }
            }
            catch (Exception ex)
            {
                // A failed server call or refresh is reported here, and the rate shown stays as it
                // was before.
                Program.HandleError(ex);
            }

        }
    }
}
