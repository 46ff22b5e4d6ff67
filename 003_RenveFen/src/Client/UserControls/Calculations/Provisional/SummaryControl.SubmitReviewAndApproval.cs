/*
 * Handles the summary control's actions for a provisional calculation: deleting a populated header
 * column, printing or exporting the current or selected calculations, and submitting the
 * calculation for review or approval. Each handler runs its work inside a try block and passes any
 * exception to Program.HandleError. The two submit handlers follow the same sequence. They
 * confirm, deal with unsaved workbook changes, and check CanApprove with the target state. They
 * then build a task and message, either as a reply on the current task thread or as a new task.
 * Finally they post to the server with LockInfo, refresh this control and broadcast a state-change
 * notice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.Grid;
using DevExpress.XtraEditors.Repository;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Global;
using DevExpress.XtraRichEdit.Services;
using RenveFen.Tracer;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        /// <summary>
        /// Deletes the server-side header column behind the grid's current cell, but only when that
        /// column carries a populated ProvHeaderCol in its LocalData.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The grid column is found by the column index of dgvProvHeader's current cell, so
                // Grid.Columns and the grid's columns must stay in the same order.
                Column MyCol = Grid.Columns[dgvProvHeader.CurrentCell.ColumnIndex];
                ProvHeaderCol ProvHeaderCol = null;
                // Columns without a "ProvHeaderCol" entry leave ProvHeaderCol null, and the 'as'
                // cast also gives null if the stored object is another type; either way nothing is
                // deleted.
                if (MyCol.LocalData.ContainsKey("ProvHeaderCol"))
                {
                    ProvHeaderCol = MyCol.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                }
                // The null-conditional compared with true makes a null ProvHeaderCol and an
                // unpopulated one both skip the delete without a prompt.
                if (ProvHeaderCol?.IsPopulated == true)
                {
                    // Cancel is the default button, so pressing Enter does not delete; only an
                    // explicit Yes goes on to the server call.
                    if (XtraMessageBox.Show("Are you sure that you want to delete the specified column?", "Delete Column?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                    {
                        // LockInfo is sent with the delete, as with every server post in this
                        // control; the returned string is not read here.
                        Utils.ServerPostCall<string>("ProvHeader/DeleteProvHeaderCol", new Dictionary<string, object>()
                        {
                            { "ProvHeaderColID", ProvHeaderCol.ID },
                            { "LockInfo", LockInfo }
                        });
                        // Reloads the control after the delete so the removed column disappears
                        // from the grid.
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Prints only the calculation now shown; the menu item below prints a chosen set instead.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Exports only the calculation now shown; the menu handler below exports a chosen set.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Moves the calculation to the review state after confirmation, optionally with a review
        /// task and message for a chosen user.
        /// </summary>
        private void btnSubmitReview_Click(object sender, EventArgs e)
        {
            try
            {
                // Default button is No, and any result other than No continues.
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for review?", "Submit for Review?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
                {
                    // Review is refused outright while the workbook for this calculation has
                    // unsaved changes; the user must save first and click again.
                    if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
                    {
                        XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before submitting the calculation for review.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        // CanApprove is given the target state name; when it returns false nothing
                        // more happens here.
                        if (CanApprove("Review Requested"))
                        {
                            // aTask and aMessage stay null if the user chooses to skip task
                            // creation, and the server call below is still made with those nulls.
                            TaskHeader aTask = null;
                            TaskMessage aMessage = null;
                            bool SendReviewTaskAndMessage = true;

                            // A current task header with a non-null sender and a non-zero
                            // recipient marks an existing task thread, so the submission goes out
                            // as a reply instead of a new task.
                            if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                            {
                                // This is a reply.
                                var form = new MessageReply();
                                // The reply goes to the other party. For example, with header
                                // sender 5 and recipient 9, a current message addressed to 9 sends
                                // the reply to 5. Any other current message sends it to 9. The int
                                // cast is valid because SenderID was checked for null above.
                                if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
                                {
                                    form.SelectedUserID = (int)ThisTaskHeader.SenderID;
                                    form.SelectedUserName = ThisTaskHeader.SenderName;
                                }
                                else
                                {
                                    form.SelectedUserID = ThisTaskHeader.RecipientID;
                                    form.SelectedUserName = ThisTaskHeader.RecipientName;
                                }
                                form.Subject = $"RE: {ThisTaskMessage.Subject}";
                                // Builds the reply body from the "Please review" line, the quoted
                                // earlier message text, the current user, the chosen recipient and
                                // the earlier message date.
                                form.Message = TaskMessage.CreateReplyText("Please review", ThisTaskMessage.Text, Program.CurrentUser.ToString(), form.SelectedUserName, ThisTaskMessage.DateCreated);
                                // Cancelling the reply dialog aborts the whole submission; unlike
                                // the new-task path, there is no option to submit without a
                                // message.
                                if (form.ShowDialog(this) != DialogResult.OK)
                                {
                                    return;
                                }

                                // The existing task header is reused, and the new message points
                                // back to the current message through ResponseTo.
                                aTask = ThisTaskHeader;
                                aMessage = new TaskMessage()
                                {
                                    RecipientID = form.SelectedUserID,
                                    RecipientName = form.SelectedUserName,
                                    ResponseTo = ThisTaskMessage.ID,
                                    IsAutoGenerated = false,
                                    Subject = form.Subject,
                                    Text = form.Message,
                                };
                            }
                            else
                            {
                                // ReviewersOnly limits the task dialog to reviewers; the task is
                                // tied to the current provisional header and company.
                                var form = new NewTask()
                                {
                                    CalculationType = RenveFen.Data.CalculationType.Provisional,
                                    AssociatedCalculationID = CurrentProvHeaderID,
                                    AssociatedCalculation = $"Provisional: {ThisCompany.Name} - {ThisTaxPeriod.Description}",
                                    ReviewersOnly = true,
                                    AssociatedCompanyId = ThisCompany.ID,
                                };
                                form.Subject = $"For Review - {form.AssociatedCalculation}";
                                form.Message = $"Please review{Environment.NewLine}{Environment.NewLine}- {Program.CurrentUser}";
                                // Closing the new-task dialog without OK asks whether to go on
                                // without a task. No, the default, aborts. Yes submits without a
                                // task or message.
                                if (form.ShowDialog(this) != DialogResult.OK)
                                {
                                    DialogResult SkipResult = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for review of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                                    if (SkipResult == DialogResult.No)
                                    {
                                        return;
                                    }
                                    else if (SkipResult == DialogResult.Yes)
                                    {
                                        SendReviewTaskAndMessage = false;
                                    }
                                }

                                if (SendReviewTaskAndMessage)
                                {
                                    // "SFR" is the task type for a review request. The sender is
                                    // the signed-in user and the due date comes from the dialog.
                                    aTask = new TaskHeader()
                                    {
                                        TaskType = "SFR",
                                        SenderID = Program.InstanceToken.CurrentUserID,
                                        RecipientID = form.SelectedUserID,
                                        AssociatedHeaderID = form.AssociatedCalculationID,
                                        AssociatedCalculation = form.AssociatedCalculation,
                                        DueDate = form.DueDate
                                    };
                                    aMessage = new TaskMessage()
                                    {
                                        RecipientID = form.SelectedUserID,
                                        RecipientName = form.SelectedUserName,
                                        IsAutoGenerated = false,
                                        Subject = form.Subject,
                                        Text = form.Message,
                                    };
                                }
                            }

                            // One server call changes the state and carries the optional task and
                            // message, with an empty attachment list and the current LockInfo.
                            string ReturnValue = Utils.ServerPostCall<string>("ProvHeader/SubmitForReview", new Dictionary<string, object>()
                            {
                                { "ProvHeaderID", CurrentProvHeaderID },
                                { "Task", aTask },
                                { "Message", aMessage },
                                { "Attachments", new List<TaskMessageAttachment>() },
                                { "LockInfo", LockInfo }
                            });
                            // A non-empty return string is shown as text from the e-mail server; a
                            // null or empty one means nothing is shown and the refresh goes ahead
                            // either way.
                            if (!string.IsNullOrEmpty(ReturnValue))
                            {
                                XtraMessageBox.Show(this, $"The following error was returned by the e-mail server:\n\n{ReturnValue}", "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            // Reloads this control, then refreshes by this control's identity.
                            // Last, it broadcasts a PROVISIONAL-STATE-CHANGED notice with the
                            // header ID so other views of this calculation can update.
                            DoRefresh();
                            Program.DoRefresh(this.Identity);
                            Program.DoRefresh(new RefreshData("ProvSummaryEditor-SubmitForReview")
                            {
                                "PROVISIONAL-STATE-CHANGED",
                                { "ProvHeaderID", CurrentProvHeaderID.ToString() }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Moves the calculation to the approval state after confirmation, optionally with an
        /// approval task and message; otherwise it mirrors the review handler.
        /// </summary>
        private void btnSubmitApproval_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for approval?", "Submit for Approval?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
                {
                    // Unlike review, unsaved workbook changes do not block approval. A Yes
                    // broadcasts a WORKBOOK-SAVE request for this header, of calculation type
                    // "PH", and a No carries on without saving.
                    if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID) && MessageBox.Show("Your workbook has unsaved changes. These changes will not reflect until the workbook is saved. Do you want to save the workbook now?", "Unsaved Changes In Workbook:", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        Program.DoRefresh(new RefreshData("ProvCTCEditor-SubmitForApproval")
                        {
                                "WORKBOOK-SAVE",
                                { "CalculationType", "PH" },
                                { "CalculationID", CurrentProvHeaderID.ToString() }
                        });
                    }

                    // The approval state check runs whether or not the workbook save was
                    // requested.
                    if (CanApprove("Approval Requested"))
                    {
                        TaskHeader aTask = null;
                        TaskMessage aMessage = null;
                        bool SendPersonalApprovalTaskAndMessage = true;

                        // Same reply test as for review: a known sender and non-zero recipient
                        // mean the approval request is sent on the existing task thread.
                        if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != 0)
                        {
                            // This is a reply.
                            var form = new MessageReply();
                            // The recipient is chosen the same way as for review. If the current
                            // message went to the header's recipient, the reply goes to the
                            // header's sender, otherwise to the header's recipient.
                            if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
                            {
                                form.SelectedUserID = (int)ThisTaskHeader.SenderID;
                                form.SelectedUserName = ThisTaskHeader.SenderName;
                            }
                            else
                            {
                                form.SelectedUserID = ThisTaskHeader.RecipientID;
                                form.SelectedUserName = ThisTaskHeader.RecipientName;
                            }
                            form.Subject = $"RE: {ThisTaskMessage.Subject}";
                            form.Message = TaskMessage.CreateReplyText("Please approve", ThisTaskMessage.Text, Program.CurrentUser.ToString(), form.SelectedUserName, ThisTaskMessage.DateCreated);
                            // Cancelling the reply dialog aborts the submission without calling
                            // the server.
                            if (form.ShowDialog(this) != DialogResult.OK)
                            {
                                return;
                            }

                            aTask = ThisTaskHeader;
                            aMessage = new TaskMessage()
                            {
                                RecipientID = form.SelectedUserID,
                                RecipientName = form.SelectedUserName,
                                ResponseTo = ThisTaskMessage.ID,
                                IsAutoGenerated = false,
                                Subject = form.Subject,
                                Text = form.Message,
                            };
                        }
                        else
                        {
                            // ApproversOnly, with ReviewersOnly set false, limits the task dialog
                            // to approvers.
                            var form = new NewTask()
                            {
                                CalculationType = RenveFen.Data.CalculationType.Provisional,
                                AssociatedCalculationID = CurrentProvHeaderID,
                                AssociatedCalculation = $"Provisional: {ThisCompany.Name} - {ThisTaxPeriod.Description}",
                                ReviewersOnly = false,
                                ApproversOnly = true,
                                AssociatedCompanyId = ThisCompany.ID,
                            };
                            form.Subject = $"For Approval - {form.AssociatedCalculation}";
                            form.Message = $"Please approve{Environment.NewLine}{Environment.NewLine}- {Program.CurrentUser}";
                            // Skipping works as for review: No aborts, Yes submits with null task
                            // and message.
                            if (form.ShowDialog(this) != DialogResult.OK)
                            {
                                DialogResult SkipResult = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for approval of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                                if (SkipResult == DialogResult.No)
                                {
                                    return;
                                }
                                else if (SkipResult == DialogResult.Yes)
                                {
                                    SendPersonalApprovalTaskAndMessage = false;
                                }
                            }

                            if (SendPersonalApprovalTaskAndMessage)
                            {
                                // "SFA" is the task type for an approval request; the other fields
                                // are filled the same way as for the review task.
                                aTask = new TaskHeader()
                                {
                                    TaskType = "SFA",
                                    SenderID = Program.InstanceToken.CurrentUserID,
                                    RecipientID = form.SelectedUserID,
                                    AssociatedHeaderID = form.AssociatedCalculationID,
                                    AssociatedCalculation = form.AssociatedCalculation,
                                    DueDate = form.DueDate
                                };
                                aMessage = new TaskMessage()
                                {
                                    RecipientID = form.SelectedUserID,
                                    RecipientName = form.SelectedUserName,
                                    IsAutoGenerated = false,
                                    Subject = form.Subject,
                                    Text = form.Message,
                                };
                            }
                        }

                        // Posts to the approval endpoint with the same payload shape as the review
                        // submission.
                        string ReturnValue = Utils.ServerPostCall<string>("ProvHeader/SubmitForApproval", new Dictionary<string, object>()
                        {
                            { "ProvHeaderID", CurrentProvHeaderID },
                            { "Task", aTask },
                            { "Message", aMessage },
                            { "Attachments", new List<TaskMessageAttachment>() },
                            { "LockInfo", LockInfo }
                        });
                        // A non-empty return string is again shown as an e-mail server message,
                        // and the refresh below still runs.
                        if (!string.IsNullOrEmpty(ReturnValue))
                        {
                            XtraMessageBox.Show(this, $"The following error was returned by the e-mail server:\n\n{ReturnValue}", "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        // Same three refreshes as for review, with the broadcast tagged by the
                        // approval source name.
                        DoRefresh();
                        Program.DoRefresh(this.Identity);
                        Program.DoRefresh(new RefreshData("ProvSummaryEditor-SubmitForApproval")
                        {
                            "PROVISIONAL-STATE-CHANGED",
                            { "ProvHeaderID", CurrentProvHeaderID.ToString() }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
