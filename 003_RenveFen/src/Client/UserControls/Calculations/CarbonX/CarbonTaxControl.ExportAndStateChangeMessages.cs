using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraPrinting;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Extensions;
using RenveFen.Data.Grid;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.Properties.Resources;

namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Tracer => s_log; // the class's one tracer (CarbonTaxControl.ApprovalStateChanges.cs)

        /// <summary>
        /// Opens every attachment for the current tax period with type "CTC". The lists and grid
        /// are reloaded after the dialog closes, whatever the dialog result, so attachment changes
        /// show up.
        /// </summary>
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                try
                {
                    AccAllAttachments form = new AccAllAttachments()
                    {
                        CurrentTaxPeriodID = ThisTaxPeriod.ID,
                        CurrentCalculationType = "CTC"
                    };

                    _ = form.ShowDialog(this);

                    LoadLists(null);
                    PopulateGrid(true);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

        /// <summary>
        /// Shows the NewTask dialog, pre-filled with subject and message text, and builds a task
        /// header and initial message for a review or approval request. Returns null only when the
        /// user cancels and then confirms the skip. If they cancel and answer No, the task is still
        /// built from whatever the dialog holds.
        /// </summary>
        private (TaskHeader, TaskMessage)? CreateStateChangeRequestMessage(
            CalculationType calculationType,
            string associatedCalculationDescription,
            int associatedCalculationId,
            bool reviewTask,
            string taskType)
        {
            using (Tracer.Trace(
                parameters: $"{new { calculationType, associatedCalculationDescription, associatedCalculationId, reviewTask, taskType }}",
                settings: new TraceSettings { Level = 2 }))
            {
                (TaskHeader, TaskMessage)? result;
                try
                {
                    NewTask newTaskForm = new NewTask()
                    {
                        CalculationType = calculationType,
                        AssociatedCalculationID = associatedCalculationId,
                        AssociatedCalculation = associatedCalculationDescription,
                        AssociatedCompanyId = ThisCompany.ID,
                        ReviewersOnly = reviewTask
                    };
                    newTaskForm.Subject = $"For {(reviewTask ? "Review" : "Approval")} - {newTaskForm.AssociatedCalculation}";
                    newTaskForm.Message = $"Please {(reviewTask ? "Review" : "Approve")}{Environment.NewLine}{Environment.NewLine}- {Program.CurrentUser}";
                    if (newTaskForm.ShowDialog(this) != DialogResult.OK)
                    {
                        // No is the default button, so pressing Enter keeps the task rather than
                        // skipping it.
                        if (XtraMessageBox.Show(
                                this,
                                $"Are you sure you do not want to create a task for {(reviewTask ? "Review" : "Approval")} of this calculation?",
                                "Skip Task Creation",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            return null;
                        }
                    }

                    TaskHeader newHeader = new TaskHeader()
                    {
                        TaskType = taskType,
                        SenderID = Program.InstanceToken.CurrentUserID,
                        RecipientID = newTaskForm.SelectedUserID,
                        AssociatedHeaderID = newTaskForm.AssociatedCalculationID,
                        AssociatedCalculation = newTaskForm.AssociatedCalculation,
                        DueDate = newTaskForm.DueDate
                    };

                    TaskMessage newMessage = new TaskMessage()
                    {
                        RecipientID = newTaskForm.SelectedUserID,
                        RecipientName = newTaskForm.SelectedUserName,
                        IsAutoGenerated = false,
                        Subject = newTaskForm.Subject,
                        Text = newTaskForm.Message
                    };

                    result = (newHeader, newMessage);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    throw;
                }
                return result;
            }
        }

        /// <summary>
        /// Builds a reply to an existing task message. Returns null if the reply dialog is
        /// cancelled. The original header is returned unchanged with the new message.
        /// </summary>
        private (TaskHeader, TaskMessage)? CreateStateChangeReplyMessage(
            TaskHeader existingHeader,
            TaskMessage existingMessage,
            string replyText)
        {
            using (Tracer.Trace(
                parameters: $"{new { existingHeader, existingMessage, replyText }}",
                settings: new TraceSettings { Level = 2 }))
            {
                (TaskHeader, TaskMessage)? result;
                try
                {
                    MessageReply replyForm = new MessageReply();
                    // If the existing message went to the header's recipient, the reply goes back
                    // to the header's sender. Otherwise it goes to the header's recipient. The
                    // sender branch uses .Value, so a null SenderID throws.
                    if (existingMessage.RecipientID == existingHeader.RecipientID)
                    {
                        replyForm.SelectedUserID = existingHeader.SenderID.Value;
                        replyForm.SelectedUserName = existingHeader.SenderName;
                    }
                    else
                    {
                        replyForm.SelectedUserID = existingHeader.RecipientID;
                        replyForm.SelectedUserName = existingHeader.RecipientName;
                    }
                    replyForm.Subject = $"RE: {existingMessage.Subject}";
                    // The reply quotes the original text and creation date, addressed to the
                    // recipient chosen above.
                    replyForm.Message = TaskMessage.CreateReplyText(replyText, existingMessage.Text, $"{Program.CurrentUser}", replyForm.SelectedUserName, existingMessage.DateCreated);

                    // Cancelling returns null without any confirmation prompt, unlike the request
                    // dialog.
                    if (replyForm.ShowDialog(this) != DialogResult.OK)
                    {
                        return null;
                    }

                    TaskMessage newMessage = new TaskMessage()
                    {
                        RecipientID = replyForm.SelectedUserID,
                        RecipientName = replyForm.SelectedUserName,
                        ResponseTo = existingMessage.ID,
                        IsAutoGenerated = false,
                        Subject = replyForm.Subject,
                        Text = replyForm.Message
                    };

                    result = (existingHeader, newMessage);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    throw;
                }
                return result;
            }
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ApprovalStateChanges.cs (it fits the CarbonX period client the screen uses)
        private async Task TryMoveCalculationState(string newStateName, string message, bool forwardDirection)
        {
            using (Tracer.Trace(
                parameters: new { newStateName, message, forwardDirection },
                settings: new TraceSettings { Level = 2 }))
            {
                // Keyed by (currentUserIsAdmin, supersedingContextExists). Placeholders: {0} is
                // this calculation's ID, {1} is the superseding calculation ID or "None", and {2}
                // is the superseding calculation ID. Text for the same flag pair is identical
                // whether or not the user is an admin. Only the admin text offers to supersede.
                Dictionary<(bool, bool), (string AdministratorMessage, string NonAdministratorMessage)> supersedeMessages =
                    new Dictionary <(bool, bool), (string AdministratorMessage, string NonAdministratorMessage)>
                {
                    // (currentUserIsAdmin, supersedingContextExists)
                    [(false, false)] = (
                        "Carbon X Tax Calculation #{0} is in Communicate state, try to Supersede it?",
                        "Carbon X Tax Calculation #{0} is in Communicate state,"
                            + $" please contact the {Program.CurrentInstance.ChangeManagerName} for assistance."),
                    [(true, false)] = (
                        "Carbon X Tax Calculation #{0} is in Communicate state, try to Supersede it?",
                        "Carbon X Tax Calculation #{0} is in Communicate state,"
                            + $" please contact the {Program.CurrentInstance.ChangeManagerName} for assistance."),
                    [(false, true)] = (
                        "Carbon X Tax Calculation #{2} is in Communicate state,"
                            + " current calculation #{0} supersedes #{1}, try to Supersede it?",
                        "Carbon X Tax Calculation #{2} is in Communicate state,"
                            + $" please contact the {Program.CurrentInstance.ChangeManagerName} for assistance."),
                    [(true, true)]  = (
                        "Carbon X Tax Calculation #{2} is in Communicate state,"
                            + " current calculation #{0} supersedes #{1}, try to Supersede it?",
                        "Carbon X Tax Calculation #{2} is in Communicate state,"
                            + $" please contact the {Program.CurrentInstance.ChangeManagerName} for assistance."),
                };

                try
                {
                    // The loop body always reaches the break or throws, so it runs exactly once.
                    while (true)
                    {
                        // The display name is captured before NextState runs, so the notification
                        // can report the state the calculation is leaving.
                        string previousStateName = ThisCalculation.StateMachineState.ToDisplayName();
                        // A false result means the transition was refused. Control then goes to
                        // the supersede branch rather than the task and notification steps.
                        if (Program.InstanceToken.NextState(
                            newStateName, 
                            ThisCalculation.ID,
                            this.CurrentCalculationType.ToCalculationType(),
                            $"{message}",
                            forwardDirection))
                        {
                            // Empty placeholders are kept when no change-set task header is
                            // linked, so later code never sees null here.
                            TaskHeader existingHeader = new TaskHeader() ;
                            TaskMessage existingInitialMessage = new TaskMessage();
                            if (ThisCalculation.ChangeSetTaskHeaderID.HasValue)
                            {
                                using (Repository<TaskHeader> taskRepo = Program.CreateRepository<TaskHeader>())
                                using (Repository<TaskMessage> messageRepo = Program.CreateRepository<TaskMessage>())
                                {
                                    // The first matching change-set task and its first message
                                    // are taken; the placeholders remain when none are found.
                                    existingHeader = taskRepo.Filtered(
                                        t => t.AssociatedHeaderID == ThisCalculation.ID
                                        && t.TaskType == Program.InstanceToken.BudgetChangeSetTaskType).FirstOrDefault() ?? new TaskHeader();

                                    existingInitialMessage = messageRepo.Filtered(
                                        m => m.TaskHeaderID == existingHeader.ID).FirstOrDefault() ?? new TaskMessage();
                                }
                            }

                            (TaskHeader, TaskMessage)? newMessageTask = null;
                            // Only the three budget change-set states are accepted. Any other name
                            // throws after NextState has already succeeded, so the state has moved
                            // but no notification is sent.
                            switch (newStateName)
                            {
                                // Resetting to Created creates no task, so newMessageTask stays
                                // null and only the state-change notification is sent.
                                case var sn when sn == CalculationState.BudgetChangeSetCreated_DisplayName:
                                    break;
                                case var sn when sn == CalculationState.BudgetChangeSetReviewed_DisplayName:
                                    newMessageTask = CreateStateChangeRequestMessage(
                                        CalculationType.CTC,
                                        ThisCalculation.ReadableIdentifier,
                                        ThisCalculation.ID,
                                        false,
                                        Program.InstanceToken.BudgetChangeSetReviewedTaskType);
                                    break;
                                case var sn when sn == CalculationState.BudgetChangeSetCommunicated_DisplayName:
                                    newMessageTask = CreateStateChangeRequestMessage(
                                        CalculationType.CTC,
                                        ThisCalculation.ReadableIdentifier,
                                        ThisCalculation.ID,
                                        false,
                                        Program.InstanceToken.BudgetChangeSetPublishedTaskType);
                                    break;
                                default:
                                    throw new RenveFenException($"Unknown Next State Name '{newStateName}'.");
                            }

                            // The regex takes everything after the first "<token>:" followed by a
                            // newline in the task text, matching the token case-insensitively.
                            // With no task, or no token in the text, the match is empty and the
                            // descriptive message is an empty string.
                            string stateMachinStateChangedText = Regex.Match(
                                newMessageTask?.Item2.Text ?? String.Empty,
                                $"(?<=(?i:{Regex.Escape(Program.InstanceToken.StateTransitionMessageToken)}:\\n))["
                                + $"{Regex.Escape(Program.InstanceToken.StateTransitionMessageToken)}]*(.|\\n)*")
                                .Value;

                            StateMachineStateChanged stateMachineStateChanged = new StateMachineStateChanged()
                            {
                                CalculationID = ThisCalculation.ID,
                                CalculationType = RenveFen.Data.CalculationType.CTC,
                                ChangeSetTicketNumbers = RenveFen.Data.Integrations.ELuminX.Environment
                                    .GetTicketsInfoFromUnderstanding(ThisCalculation.Understanding),
                                DescriptiveMessage = $"{stateMachinStateChangedText}",
                                CurrentStateName = previousStateName,
                                NextStateName = newStateName,
                                CurrentUser = ((DataStore.ObjectUser)Program.CurrentUser).LegacyUser
                            };
                            // The state-change notification is sent whether or not a task was
                            // created.
                            stateMachineStateChanged.Sent();

                            // The value is null when the user skips task creation or when the
                            // state is Created. In either case no ChangeSetCommitted is sent.
                            if (newMessageTask is not null)
                            {
                                TaskHeader taskHeader = newMessageTask.Value.Item1;
                                TaskMessage initialMessage = newMessageTask.Value.Item2;

                                ChangeSetCommitted changeSetCommitted = new ChangeSetCommitted()
                                {
                                    TaskHeader = taskHeader,
                                    InitialMessage = initialMessage,
                                    PeriodID = ThisTaxPeriod.ID,
                                    CalculationType = RenveFen.Data.CalculationType.CTC,
                                    CalculationID = ThisCalculation.ID,
                                    CalculationDescription = ThisCalculation.ReadableIdentifier
                                };
                                changeSetCommitted.Sent();
                            }
                        }
                        else
                        {
                            // The supersede prompt appears only when all of these hold: the user
                            // is an admin, a superseding context exists, and the current state is
                            // terminal. Otherwise the refusal ends in an exception carrying the
                            // explanatory message. Yes is the default button here, unlike the
                            // skip-task prompt.
                            if (ThisUser.IsAdmin
                                && ThisCalculation.SupersedingContextExists
                                && ThisCalculation.StateMachineState.StateMachine.IsTerminalState
                                && XtraMessageBox.Show(
                                        this,
                                        String.Format(
                                            supersedeMessages[(true, true)].AdministratorMessage,
                                            ThisCalculation.ID,
                                            ThisCalculation.SupersedingContextExists
                                                ? $"{ThisCalculation.SupersedingContextCalculationID}"
                                                : "None",
                                            ThisCalculation.SupersedingContextCalculationID),
                                        $"Supersede Carbon X Tax Calculation",
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                // forceOperation is set to true. After a successful supersede, the
                                // progress button state, grid and lists are refreshed in that
                                // order.
                                if (Program.InstanceToken.SupersedeCalculation(
                                    ThisCalculation.ID,
                                    this.CurrentCalculationType.ToCalculationType(),
                                    ((DataStore.ObjectUser)Program.CurrentUser).LegacyUser,
                                    forceOperation: true))
                                {
                                    buttonEdit_Enter(this.btnProgressState, EventArgs.Empty);
                                    PopulateGrid();

                                    LoadLists(null);
                                }
                                else
                                {
                                    throw new RenveFenException($"Failed to progress {this.CurrentCalculationType} Terminal State '{ThisCalculation.StateMachineState.ToDisplayName()}'.");
                                }
                            }
                            else
                            {
                                // Admins get the "try to Supersede" wording even when the prompt
                                // was not offered or was declined. Non-admins get the wording that
                                // tells them to contact the change manager.
                                string messageTarget = ThisUser.IsAdmin
                                    ? supersedeMessages[(true, false)].AdministratorMessage
                                    : supersedeMessages[(false, false)].NonAdministratorMessage;
                                string messageText = String.Format(
                                    messageTarget,
                                    ThisCalculation.ID,
                                    ThisCalculation.SupersedingContextExists
                                        ? $"{ThisCalculation.SupersedingContextCalculationID}"
                                        : "None",
                                    ThisCalculation.SupersedingContextCalculationID);
                                // The first argument is the message text; the second adds a
                                // "Supersession Not Confirmed." heading.
                                throw new RenveFenException(
                                    $"{messageText}",
                                    $"Supersession Not Confirmed." + Environment.NewLine + $"{messageText}");
                            }
                        }
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    throw;
                }
            }
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ReviewAndCellValueChanged.cs (it fits the CarbonX period client the screen uses)
        private async void btnSubmitReview_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                // Nothing happens when no calculation is loaded.
                Int32? id = ThisCalculation?.ID;
                if (!id.HasValue)
                {
                    return;
                }

                // The header is saved before the transition, so the state change works on
                // persisted data.
                SaveHeader();

                string nextStateName = CalculationState.BudgetChangeSetReviewed_DisplayName;

                try
                {
                    await TryMoveCalculationState(
                    nextStateName,
                    $"Process Calculation to {nextStateName}",
                    true);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    throw;
                }
            }
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ApprovalStateChanges.cs (it fits the CarbonX period client the screen uses)
        private async void BtnSubmitApproval_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                Int32? id = ThisCalculation?.ID;
                if (!id.HasValue)
                {
                    return;
                }

                SaveHeader();

                string nextStateName = CalculationState.BudgetChangeSetCommunicated_DisplayName;

                try
                {
                    await TryMoveCalculationState(
                    nextStateName,
                    $"Process Calculation to {nextStateName}",
                    true);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    throw;
                }
            }
        }
#endif

        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
            }
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ReviewAndCellValueChanged.cs (it fits the CarbonX period client the screen uses)
        private async void btnReviewed_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                try
                {
                    // Review is blocked until guidance is populated. Reject does not check this.
                    if (!ThisGuidance.IsPopulated)
                    {
                        XtraMessageBox.Show(
                            Parent,
                            ResourceManager.GetString("ERROR_GuidanceNotPopulatedOnReview"),
                            ResourceManager.GetString("NOTIFY_InvalidRequest"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    var Guidance = ThisGuidance;

                    // The header is saved before the transition, so the state change works on
                    // persisted data.
                    SaveHeader();

                    string nextStateName = CalculationState.BudgetChangeSetReviewed_DisplayName;

                    await TryMoveCalculationState(nextStateName, $"Process Calculation to {nextStateName}", true);
                }
                catch (Exception ex)
                {
                    // Errors are reported but not rethrown, unlike the submit handlers.
                    Program.HandleError(ex);
                }
            }
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ApprovalStateChanges.cs (it fits the CarbonX period client the screen uses)
        private async void btnApprove_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                try
                {
                    if (!ThisGuidance.IsPopulated)
                    {
                        XtraMessageBox.Show(
                            Parent,
                            ResourceManager.GetString("ERROR_GuidanceNotPopulated"),
                            ResourceManager.GetString("NOTIFY_InvalidRequest"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        return;
                    }
                    var Guidance = ThisGuidance;
                    SaveHeader();

                    string nextStateName = CalculationState.BudgetChangeSetCommunicated_DisplayName;

                    await TryMoveCalculationState(nextStateName, $"Process Calculation to {nextStateName}", true);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ApprovalStateChanges.cs (it fits the CarbonX period client the screen uses)
        private async void btnReject_Click(object sender, EventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                try
                {
                    var Guidance = ThisGuidance;

                    string nextStateName = CalculationState.BudgetChangeSetCreated_DisplayName;

                    // forwardDirection is false, so the calculation moves back to Created. No task
                    // is created for this state.
                    await TryMoveCalculationState(nextStateName, $"Reset Calculation to {nextStateName}", false);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }
#endif

        /// <summary>
        /// Applies only when the control is editable and the current cell is tagged as an
        /// item-notes cell. Nothing happens when there is no current cell.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            using (Tracer.Trace(parameters: new { sender, e }, settings: new TraceSettings { Level = 2 }))
            {
                if (Editable)
                {
                    DataGridViewCell cell = dgvCTC.CurrentCell;
                    CellTag tag = (CellTag)cell?.Tag;
                    if (tag != null && tag.CellType == CellType.ItemNotes)
                    {
                        // The row tag is assumed to be a Row. A different tag type gives null and
                        // throws on member access.
                        string HeaderGroupCode = (dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row).CalculationGroupCode;
                        string HeaderItem = (dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row).CalculationItem?.ToString();

                        // A missing ItemID becomes 0 before the worksheet mapping lookup.
                        long iID = tag.ItemID.GetValueOrDefault();
                        WorksheetMapping Map = SelectHelper.SelectDetail(
                            ThisWorksheetMappings,
                            "CTC",
                            String.Empty,
                            iID);

                        if (HeaderGroupCode == "CTC_M")
                        {
                            if (Map.IsPopulated)
                            { }
                        }
                    }
                }
            }
        }
    }
}
