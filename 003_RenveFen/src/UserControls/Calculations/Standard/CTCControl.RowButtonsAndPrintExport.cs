/*
 * Event handlers for the CTC calculation control: moving rows up and down, opening the comment,
 * attachment and calculation-document dialogs, printing and exporting, and submitting the
 * calculation for review. Every handler wraps its work in try/catch and passes any exception to
 * Program.HandleError, so a failure ends that action without leaving the event handler. Row moves
 * and review submission post CurrentCalcHeaderID and LockInfo to the server, then reload from it
 * rather than changing the grid locally. Review submission runs in a fixed order: save or abandon
 * unsaved workbook changes, confirm, build a task and message, post them, then reload and
 * broadcast refresh notices.
 */
namespace RenveFen.UserControls.Calculations.Standard
{
    using Data;
    using DevExpress.XtraEditors;
    using Forms;
    using Forms.Dialogs;
    using Helpers;
    using Helpers.Objects;
    using Logic.Entities;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using RenveFen.Helpers.GridView;
    using UserControls.Base;

    public partial class CTCControl : MappableControl
    {
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                // A current cell with no Tag does nothing. A non-null Tag is cast to CellTag, and
                // if its ItemID has no value, .Value throws and the catch hands the error to
                // Program.HandleError.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    CellTag myCellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                    // The reordering happens on the server and the returned string is ignored;
                    // DoRefresh then reloads so the grid shows the new order.
                    Utils.ServerPostCall<string>("CTC/MoveItemUp",
                        new Dictionary<string, object>()
                        {
                            { "CalcHeaderID", CurrentCalcHeaderID },
                            { "CTCalculationItemID", myCellTag.ItemID.Value },
                            { "LockInfo", LockInfo }
                        });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as btnUp_Click; only the server endpoint differs.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    CellTag myCellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("CTC/MoveItemDown",
                        new Dictionary<string, object>()
                        {
                            { "CalcHeaderID", CurrentCalcHeaderID },
                            { "CTCalculationItemID", myCellTag.ItemID.Value },
                            { "LockInfo", LockInfo }
                        });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog logic lives in LaunchCommentDialog; this handler only routes its
                // exceptions.
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog logic lives in LaunchAttachmentDialog; this handler only routes its
                // exceptions.
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is scoped to the current company, tax period and the CTC calculation
                // type, passed as its enum name string.
                AccAllAttachments f = new AccAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = ThisTaxPeriod.ID,
                    CurrentCalculationType = CalculationSelection.CTC.ToString()
                };
                f.ShowDialog(this);
                // Lists and grid are reloaded whatever the dialog result, so changes made inside
                // the modal dialog show once it closes.
                LoadLists(false);
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The button face acts on the open calculation, while the drop-down menu item
                // below prints a chosen set.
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

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The button face exports the open calculation, while the menu item below exports
                // a chosen set.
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

        private void btnSubmitReview_Click(object sender, EventArgs e)
        {
            // Stays true unless the user cancels the new-task dialog and then confirms skipping,
            // in which case taskHeader and message stay null and the submission is still posted.
            bool newTask = true;
            try
            {
                // OK saves the workbook and carries on; Cancel ends the whole submission before
                // any confirmation or server call.
                if (WorkbookManager.IsWorkbookModifiedReview(ThisCalculation.ID))
                {
                    if (XtraMessageBox.Show("Your workbook has unsaved changes.\n Do you want to save changes?", $"Unsaved Changes In Workbook:", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                    {
                        WorkbookManager.SaveWorkbookFromCTCControl(ThisCalculation.ID);
                    }
                    else
                    {
                        return;
                    }
                }
                // Button2 makes No the default, so pressing Enter does not submit.
                if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for review?", "Submit for Review?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }

                // If CanApprove("Reviewed") is false, the handler ends without any message or
                // server call.
                if (CanApprove("Reviewed"))
                {
                    TaskHeader taskHeader = null;
                    TaskMessage message = null;
                    // An existing task thread is assumed when the header has a sender and a
                    // non-zero recipient; the review request is then sent as a reply in that
                    // thread instead of a new task.
                    if (ThisTaskHeader.SenderID.HasValue && ThisTaskHeader.RecipientID != 0)
                    {
                        MessageReply myMessageReply = new MessageReply();
                        // The reply goes to the other party: if the current message was addressed
                        // to the header's recipient, it goes back to the sender, otherwise to the
                        // recipient.
                        if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
                        {
                            myMessageReply.SelectedUserID = ThisTaskHeader.SenderID.Value;
                            myMessageReply.SelectedUserName = ThisTaskHeader.SenderName;
                        }
                        else
                        {
                            myMessageReply.SelectedUserID = ThisTaskHeader.RecipientID;
                            myMessageReply.SelectedUserName = ThisTaskHeader.RecipientName;
                        }
                        myMessageReply.Subject = $"RE: {ThisTaskMessage.Subject}";
                        // The reply body joins "Please review" with the quoted original text, its
                        // date, and the current and selected user names.
                        myMessageReply.Message = TaskMessage.CreateReplyText("Please review", ThisTaskMessage.Text, Program.CurrentUser.ToString(), myMessageReply.SelectedUserName, ThisTaskMessage.DateCreated);

                        // Cancelling the reply dialog ends the submission; nothing is posted.
                        if (myMessageReply.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }

                        {
                            // The existing header is reused, and the new message is linked to the
                            // one it answers through ResponseTo.
                            taskHeader = ThisTaskHeader;
                            message = new TaskMessage
                            {
                                RecipientID = myMessageReply.SelectedUserID,
                                RecipientName = myMessageReply.SelectedUserName,
                                ResponseTo = ThisTaskMessage.ID,
                                IsAutoGenerated = false,
                                Subject = myMessageReply.Subject,
                                Text = myMessageReply.Message
                            };
                        }
                    }
                    else
                    {
                        // With no thread to reply to, a new task dialog is shown, limited to
                        // reviewers and tied to this calculation, company and tax period.
                        NewTask Newtask = new NewTask
                        {
                            CalculationType = CalculationType.CTC,
                            AssociatedCalculationID = CurrentCalcHeaderID,
                            AssociatedCalculation = $"{ThisCompany.Name} - {ThisTaxPeriod.Description}",
                            AssociatedCompanyId = ThisCompany.ID,
                            ReviewersOnly = true,
                        };

                        Newtask.Subject = $"For Review - {Newtask.AssociatedCalculation}";
                        Newtask.Message = $"Please review{Environment.NewLine}{Environment.NewLine}- {Program.CurrentUser}";

                        // Cancelling this dialog is not final: the user is asked whether to skip
                        // the task, No ends the submission and Yes posts it without one.
                        if (Newtask.ShowDialog(this) != DialogResult.OK)
                        {
                            DialogResult results = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for review of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                            if (results == DialogResult.No)
                            {
                                return;
                            }
                            else if (results == DialogResult.Yes)
                            {
                                newTask = false;
                            }
                        }
                        if (newTask)
                        {
                            // The sender is the signed-in user, and recipient, due date and
                            // calculation link come from the dialog.
                            taskHeader = new TaskHeader
                            {
                                TaskType = "SFR",
                                SenderID = Program.InstanceToken.CurrentUserID,
                                RecipientID = Newtask.SelectedUserID,
                                AssociatedHeaderID = Newtask.AssociatedCalculationID,
                                AssociatedCalculation = Newtask.AssociatedCalculation,
                                DueDate = Newtask.DueDate
                            };

                            message = new TaskMessage
                            {
                                RecipientID = Newtask.SelectedUserID,
                                RecipientName = Newtask.SelectedUserName,
                                IsAutoGenerated = false,
                                Subject = Newtask.Subject,
                                Text = Newtask.Message,
                            };
                        }
                    }

                    // Task and Message may be null here when task creation was skipped; the
                    // attachment list is always empty. A non-empty returned string is treated as
                    // an e-mail server message.
                    string Error = Utils.ServerPostCall<string>("CTC/SubmitForReview",
                    new Dictionary<string, object>()
                        {
                            { "CalcHeaderID", CurrentCalcHeaderID },
                            { "Task", taskHeader },
                            { "Message", message },
                            { "Attachments", new List<TaskMessageAttachment>() },
                            { "LockInfo", LockInfo }
                        });
                    if (!string.IsNullOrEmpty(Error))
                    {
                        // This is shown as information only; the reloads and refresh notices below
                        // still run.
                        XtraMessageBox.Show(this, $"The following error was returned by the e-mail server:\n\n{Error}", "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    {
                        // Reloading lists and grid picks up the calculation's new state from the
                        // server.
                        LoadLists(false);
                        PopulateGrid(true);

                        // Other views are notified twice: once by this control's Identity and once
                        // with a CALCULATION-STATE-CHANGED notice carrying the tax period ID, so
                        // screens showing that period can refresh.
                        Program.DoRefresh(Identity);
                        Program.DoRefresh(new RefreshData($"CTCEditor-SubmitForReview")
                        {
                            "CALCULATION-STATE-CHANGED",
                            {"TaxPeriodID", ThisTaxPeriod.ID.ToString() }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the server call, skips the remaining steps, so
                // no refresh notices are sent.
                Program.HandleError(ex);
            }
        }
    }
}
