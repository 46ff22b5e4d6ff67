/*
 * Handles the CTC control's buttons and menu items for calculation documents, printing, exporting,
 * submitting for review or approval, and review comments. Every handler wraps its work in
 * try/catch and passes any exception to Program.HandleError, so a failure is reported there and
 * does not escape the UI event. The review and approval handlers run the same sequence. First they
 * save or abandon unsaved workbook edits, ask for confirmation and check CanApprove. Then they
 * either reply on the current task thread or build a new task, post everything with LockInfo to a
 * CTC server endpoint, reload the lists and grid, and broadcast refresh notices.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Opens the attachments dialog scoped to the current company, the current tax period and
        /// the "CTC" calculation type.
        /// </summary>
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                var frm = new Forms.Dialogs.Calculations.Accrual.AccAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                    CurrentCalculationType = "CTC"
                };

                // ShowDialog is modal, so the reload below waits until the dialog closes; it runs
                // whatever result the dialog returns.
                frm.ShowDialog(this);
                // Lists are reloaded before the grid is repopulated, so the grid is rebuilt from
                // the fresh lists and shows any document changes made in the dialog.
                LoadLists(false);
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The toolbar button acts on the calculation currently shown, while the matching menu item
        /// below goes through PrintSelectedCalculations to print a chosen set.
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
        /// Export follows the same split as printing: the button exports the current calculation
        /// and the menu item exports a selection.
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
        /// Submits the calculation for review, optionally creating or replying to a review task;
        /// most steps can end the method early by returning before anything is posted.
        /// </summary>
        private void btnSubmitReview_Click(object sender, EventArgs e)
        {
            try
            {

                // Pending workbook edits must be resolved first: OK saves them and continues,
                // Cancel abandons the whole submission so nothing is posted while edits are
                // unsaved.
                if (Helpers.WorkbookManager.IsWorkbookModifiedReview(ThisCalculation.ID))
                {
                    if (XtraMessageBox.Show("Your workbook has unsaved changes.\n Do you want to save changes?", "Unsaved Changes In Workbook:", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                    {
                        Helpers.WorkbookManager.SaveWorkbookFromCTCControl(ThisCalculation.ID);
                    }
                    else
                    {
                        return;
                    }
                }

                // Button2 (No) is the default, so pressing Enter on this prompt cancels rather
                // than submits.
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for review?", "Submit for Review?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }

                // Checks the target state "Review Requested"; a false result stops the submission
                // here, before any dialog or server call.
                if (CanApprove("Review Requested") == false)
                {
                    return;
                }

                // task and message stay null if the user chooses to skip task creation, and are
                // then posted to the server as null.
                TaskHeader task = null;
                TaskMessage message = null;
                var withTask = true;
                // A task with a sender and a non-default recipient means the calculation is
                // already on a task thread, so the user replies on that thread instead of opening
                // a new task.
                if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != default(int))
                {
                    var frm = new Forms.Dialogs.Global.MessageReply();
                    // The reply goes to the other party. If the current message was addressed to
                    // the task's recipient, the reply targets the task's sender; otherwise it
                    // targets the recipient. For example, on a task from user 5 to user 9 whose
                    // last message went to 9, the reply goes to 5.
                    if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
                    {
                        frm.SelectedUserID = ThisTaskHeader.SenderID.Value;
                        frm.SelectedUserName = ThisTaskHeader.SenderName;
                    }
                    else
                    {
                        frm.SelectedUserID = ThisTaskHeader.RecipientID;
                        frm.SelectedUserName = ThisTaskHeader.RecipientName;
                    }
                    frm.Subject = "RE: " + ThisTaskMessage.Subject;
                    frm.Message = TaskMessage.CreateReplyText("Please review", ThisTaskMessage.Text, Program.CurrentUser.ToString(), frm.SelectedUserName, ThisTaskMessage.DateCreated);
                    // Cancelling the reply dialog aborts the submission entirely, unlike the
                    // new-task path below, which offers to continue without a task.
                    if (frm.ShowDialog(this) != DialogResult.OK)
                        return;

                    // The existing task header is reused, and the new message is chained to the
                    // current one through ResponseTo.
                    task = ThisTaskHeader;
                    message = new TaskMessage()
                    {
                        RecipientID = frm.SelectedUserID,
                        RecipientName = frm.SelectedUserName,
                        ResponseTo = ThisTaskMessage.ID,
                        IsAutoGenerated = false,
                        Subject = frm.Subject,
                        Text = frm.Message
                    };
                }
                else
                {
                    // ReviewersOnly limits the recipient choice in the new-task dialog to
                    // reviewers.
                    var frm = new Forms.Dialogs.Global.NewTask
                    {
                        CalculationType = RenveFen.Data.CalculationType.CTC,
                        AssociatedCalculationID = CurrentCalcHeaderID,
                        AssociatedCalculation = ThisCompany.Name + " - " + ThisTaxPeriod.Description,
                        AssociatedCompanyId = ThisCompany.ID,
                        ReviewersOnly = true
                    };

                    frm.Subject = "For Review - " + frm.AssociatedCalculation;
                    frm.Message = "Please review" + Environment.NewLine + Environment.NewLine + "- " + Program.CurrentUser;
                    // Cancelling the new-task dialog asks for confirmation. No aborts the
                    // submission, while Yes continues with withTask false, so the calculation is
                    // submitted with null task and message.
                    if (frm.ShowDialog(this) != DialogResult.OK)
                    {
                        var dlgRes = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for review of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (dlgRes == DialogResult.No)
                            return;
                        if (dlgRes == DialogResult.Yes)
                            withTask = false;
                    }
                    if (withTask)
                    {
                        // A new task uses type code "SFR", with the current user as sender and the
                        // recipient, due date and calculation link taken from the dialog.
                        task = new TaskHeader()
                        {
                            TaskType = "SFR",
                            SenderID = Program.InstanceToken.CurrentUserID,
                            RecipientID = frm.SelectedUserID,
                            AssociatedHeaderID = frm.AssociatedCalculationID,
                            AssociatedCalculation = frm.AssociatedCalculation,
                            DueDate = frm.DueDate
                        };
                        message = new TaskMessage()
                        {
                            RecipientID = frm.SelectedUserID,
                            RecipientName = frm.SelectedUserName,
                            IsAutoGenerated = false,
                            Subject = frm.Subject,
                            Text = frm.Message
                        };
                    }
                }

                // An empty attachment list is always sent with the request.
                var attachments = new List<TaskMessageAttachment>();

                // The server returns a string. A non-empty value is treated as an e-mail server
                // message and shown to the user, but the method does not stop; it still goes on to
                // reload and refresh.
                var exMessage = Utils.ServerPostCall<string>("CTC/SubmitForReview", new Dictionary<string, object> {
                    { "CalcHeaderID", CurrentCalcHeaderID },
                    { "Task", task },
                    { "Message", message },
                    { "Attachments", attachments },
                    { "LockInfo", LockInfo }
                });

                if (!string.IsNullOrEmpty(exMessage))
                {
                    XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" + exMessage, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // Reloads lists and then the grid, notifies listeners for this control's Identity,
                // and finally broadcasts CALCULATION-STATE-CHANGED with the tax period ID. Other
                // views showing that period can then pick up the new state.
                LoadLists(false);
                PopulateGrid(true);
                Program.DoRefresh(Identity);
                Program.DoRefresh(new RefreshData("CTCEditor-SubmitForReview") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Mirrors the review submission step for step. It differs only in the prompts, the
        /// "Approval Requested" state check, approver-only recipients, task type "SFA" and the
        /// "CTC/SubmitForApproval" endpoint.
        /// </summary>
        private void BtnSubmitApproval_Click(object sender, EventArgs e)
        {
            try
            {

                // Unsaved workbook edits are saved on OK, or the submission is abandoned on
                // Cancel, exactly as in the review path.
                if (Helpers.WorkbookManager.IsWorkbookModifiedReview(ThisCalculation.ID))
                {
                    if (XtraMessageBox.Show("Your workbook has unsaved changes.\n Do you want to save changes?", "Unsaved Changes In Workbook:", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                    {
                        Helpers.WorkbookManager.SaveWorkbookFromCTCControl(ThisCalculation.ID);
                    }
                    else
                    {
                        return;
                    }
                }

                // No is the default button, so an accidental Enter keeps the calculation
                // unsubmitted.
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for Approval?", "Submit for Approval?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
                if (CanApprove("Approval Requested") == false)
                {
                    return;
                }

                TaskHeader task = null;
                TaskMessage message = null;
                var withTask = true;

                // Replies on the existing task thread when the current task has both a sender and
                // a non-default recipient; otherwise a new approval task is offered.
                if (ThisTaskHeader.SenderID != null && ThisTaskHeader.RecipientID != default(int))
                {
                    var frm = new Forms.Dialogs.Global.MessageReply();
                    // The reply targets whichever party did not receive the current message: the
                    // task's sender if the message went to the recipient, else the recipient.
                    if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
                    {
                        frm.SelectedUserID = ThisTaskHeader.SenderID.Value;
                        frm.SelectedUserName = ThisTaskHeader.SenderName;
                    }
                    else
                    {
                        frm.SelectedUserID = ThisTaskHeader.RecipientID;
                        frm.SelectedUserName = ThisTaskHeader.RecipientName;
                    }
                    frm.Subject = $"RE: {ThisTaskMessage.Subject}";
                    frm.Message = TaskMessage.CreateReplyText("Please approve", ThisTaskMessage.Text, Program.CurrentUser.ToString(), frm.SelectedUserName, ThisTaskMessage.DateCreated);
                    // Cancelling the reply aborts the approval submission with nothing posted.
                    if (frm.ShowDialog(this) != DialogResult.OK)
                        return;

                    task = ThisTaskHeader;
                    message = new TaskMessage()
                    {
                        RecipientID = frm.SelectedUserID,
                        RecipientName = frm.SelectedUserName,
                        ResponseTo = ThisTaskMessage.ID,
                        IsAutoGenerated = false,
                        Subject = frm.Subject,
                        Text = frm.Message
                    };
                }
                else
                {
                    // ReviewersOnly is set false and ApproversOnly true, so the dialog offers
                    // approvers as recipients.
                    var frm = new Forms.Dialogs.Global.NewTask
                    {
                        CalculationType = RenveFen.Data.CalculationType.CTC,
                        AssociatedCalculationID = CurrentCalcHeaderID,
                        AssociatedCalculation = $"{ThisCompany.Name} - {ThisTaxPeriod.Description}",
                        AssociatedCompanyId = ThisCompany.ID,
                        ReviewersOnly = false,
                        ApproversOnly = true
                    };

                    frm.Subject = $"For Approval - {frm.AssociatedCalculation}";
                    frm.Message = $"{"Please approve"}{Environment.NewLine}{Environment.NewLine}- {Program.CurrentUser.ToString()}";

                    // Cancelling here lets the user confirm submitting without a task (withTask
                    // false) or abort with No.
                    if (frm.ShowDialog(this) != DialogResult.OK)
                    {
                        var dlgRes = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for approval of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (dlgRes == DialogResult.No)
                            return;
                        if (dlgRes == DialogResult.Yes)
                            withTask = false;
                    }
                    if (withTask)
                    {
                        task = new TaskHeader()
                        {
                            TaskType = "SFA",
                            SenderID = Program.InstanceToken.CurrentUserID,
                            RecipientID = frm.SelectedUserID,
                            AssociatedHeaderID = frm.AssociatedCalculationID,
                            AssociatedCalculation = frm.AssociatedCalculation,
                            DueDate = frm.DueDate
                        };
                        message = new TaskMessage()
                        {
                            RecipientID = frm.SelectedUserID,
                            RecipientName = frm.SelectedUserName,
                            IsAutoGenerated = false,
                            Subject = frm.Subject,
                            Text = frm.Message
                        };
                    }
                }

                // As with review, no attachments are sent.
                var attachments = new List<TaskMessageAttachment>();

                var exMessage = Utils.ServerPostCall<string>("CTC/SubmitForApproval", new Dictionary<string, object> {
                    { "CalcHeaderID", CurrentCalcHeaderID },
                    { "Task", task },
                    { "Message", message },
                    { "Attachments", attachments },
                    { "LockInfo", LockInfo }
                });

                // A non-empty return is shown as an e-mail server message; the refresh steps below
                // still run.
                if (!string.IsNullOrEmpty(exMessage))
                {
                    XtraMessageBox.Show(this, $"The following error was returned by the e-mail server:\n\n{exMessage}", "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // The reload and broadcast order matches the review path, with a different
                // RefreshData source name.
                LoadLists(false);
                PopulateGrid(true);
                Program.DoRefresh(Identity);
                Program.DoRefresh(new RefreshData("CTCEditor-SubmitForApproval") { "CALCULATION-STATE-CHANGED", { "TaxPeriodID", ThisTaxPeriod.ID.ToString() } });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens review comments for the grid's current row, keyed by company, tax period, "CTC",
        /// the row's calculation group and its calculation item.
        /// </summary>
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The row object comes from the current grid row's Tag; rows with no
                // CalculationGroup value have nothing to comment on, so the method returns without
                // opening anything.
                var row = dgvCTC.CurrentRow.Tag as Data.Grid.Row;
                if (!row.CalculationGroup.HasValue)
                    return;

                // The final argument is passed as null for this call.
                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID,
                    "CTC", row.CalculationGroup.Value, row.CalculationItem, null);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shows every review comment for the current company and tax period in one modal dialog.
        /// Unlike the attachments dialog, nothing is reloaded after it closes.
        /// </summary>
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var frm = new Forms.Dialogs.Calculations.Accrual.AccAllReviewComments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID
                };
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
