/*
 * Wires the CTC tax-return control's buttons and menu items to attachments, printing, exporting,
 * submitting for review or approval, and viewing review comments. Each handler wraps its work in a
 * try/catch that passes any exception to Program.HandleError at medium severity. The two submit
 * handlers follow the same sequence: refuse if the workbook has unsaved changes, ask for
 * confirmation, check CanApprove, build a task header and message either as a reply on the current
 * task or as a new task, post to the server, then reload lists, redraw the grid and broadcast
 * refreshes. After the attachments dialog closes, the lists and grid are reloaded too.
 */
using RenveFen.Tracer.Serilog.Attributes;
using System;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using System.Windows.Forms;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC;
using RenveFen.Data;
using RenveFen.Data.Grid;
using static RenveFen.Client.Helpers.Utils;
using static RenveFen.Client.Helpers.WorkbookManager;


namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
  public partial class CTCControl : MappableControl
  {
    /// <summary>
    /// Opens the attachments dialog for the current company and calculation, with the calculation
    /// type fixed to "CTC". ShowDialog is modal, so the reload below runs only after the user
    /// closes the dialog.
    /// </summary>
    private void btnCalculationDocuments_Click(object sender, System.EventArgs e)
    {
      try
      {
        TRAllAttachments _form = new TRAllAttachments();
        _form.CurrentCompanyID = this.CurrentCompanyID;
        _form.CurrentCalculationID = ThisCalculation.ID;
        _form.CurrentCalculationType = "CTC";

        _form.ShowDialog(this);
        // The dialog result is ignored, so the lists and grid are reloaded however the dialog was
        // closed.
        LoadLists();
        PopulateGrid(true);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Prints only the current calculation; the separate menu item below prints the selected
    /// calculations.
    /// </summary>
    private void btnPrint_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        PrintCurrentCalculation();
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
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
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Exports only the current calculation; the menu item below exports the selected set.
    /// </summary>
    private void btnExport_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        ExportCurrentCalculation();
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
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
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Submits the tax return for review. The unsaved-workbook check comes before the confirmation
    /// so the user is never asked to confirm a submission that would be refused anyway.
    /// </summary>
    private void btnSubmitReview_Click(object sender, EventArgs e)
    {
      try
      {
        if (IsWorkbookModified(this.CalculationID))
        {
          XtraMessageBox.Show(
            "Your workbook has unsaved changes. Please save your " +
            "workbook before submitting the calculation for review.",
            "Unsaved Changes In Workbook:",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
          return;
        }

        // Button2 (No) is the default, so pressing Enter cancels. With YesNo buttons, only No
        // aborts and every other result goes on.
        if (XtraMessageBox.Show(
          "Are you sure that you want to submit this tax return for review?",
          "Submit for Review?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2) == DialogResult.No)
          return;

        // The status label "Review Requested" is passed to CanApprove; a false result ends the
        // handler with no further prompt here.
        if (!CanApprove("Review Requested"))
          return;

        // When the user skips task creation, header and message stay null and are sent to the
        // server as null.
        TaskHeader header = null;
        TaskMessage message = null;
        Boolean createTask = true;

        // Takes the reply path when the existing task has a sender and a non-zero recipient;
        // otherwise a new task is set up.
        if ((this.ThisTaskHeader.SenderID.HasValue) &&
            (this.ThisTaskHeader.RecipientID != 0))
        {
          var form = new MessageReply();

          // The reply goes to the other party of the task. Example: header sender 5, header
          // recipient 9, current message recipient 9, so the reply goes to 5; if the message
          // recipient were 5, it would go to 9.
          if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
          {
            form.SelectedUserID = ThisTaskHeader.SenderID.Value;
            form.SelectedUserName = ThisTaskHeader.SenderName;
          }
          else
          {
            form.SelectedUserID = ThisTaskHeader.RecipientID;
            form.SelectedUserName = ThisTaskHeader.RecipientName;
          }

          form.Subject = "RE: " + ThisTaskMessage.Subject;
          form.Message = TaskMessage.CreateReplyText("Please review", ThisTaskMessage.Text, Program.CurrentUser.ToString(), form.SelectedUserName, ThisTaskMessage.DateCreated);

          // Cancelling the reply dialog aborts the whole submission. On OK, the existing header is
          // reused and the new message points back to the current one through ResponseTo.
          if (form.ShowDialog(this) == DialogResult.OK)
          {
            header = ThisTaskHeader;
            message = new TaskMessage
            {
              RecipientID = form.SelectedUserID,
              RecipientName = form.SelectedUserName,
              ResponseTo = ThisTaskMessage.ID,
              IsAutoGenerated = false,
              Subject = form.Subject,
              Text = form.Message
            };
          }
          else
            return;
        }
        else
        {
          // The new-task dialog is limited to reviewers, and its description combines the company
          // name with the tax-return year description.
          var form = new NewTask
          {
            CalculationType = RenveFen.Data.CalculationType.TAXRETURN,
            AssociatedCalculationID = this.CalculationID,
            AssociatedCalculation = "Tax Return: " + ThisCompany.Name + " - " + ThisTRYear.Description,
            ReviewersOnly = true,
            AssociatedCompanyId = ThisCompany.ID
          };

          form.Subject = "For Review - " + form.AssociatedCalculation;
          // Builds a message body of "Please review", a blank line, then "- " followed by the
          // current user.
          form.Message = string.Format("{0}{1}{2}- {3}", "Please review", Environment.NewLine, Environment.NewLine, Program.CurrentUser);

          var result = form.ShowDialog(this);
          // Cancelling the new-task dialog leads to a second prompt: No aborts, while Yes
          // continues the submission with createTask false, so no task or message is sent.
          if (result != DialogResult.OK)
          {
            result = XtraMessageBox.Show(
              this,
              "Are you sure you do not want to create a task for review of this calculation?",
              "Skip Task Creation",
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question,
              MessageBoxDefaultButton.Button2);

            if (result == DialogResult.No)
              return;
            else
              if (result == DialogResult.Yes)
              createTask = false;
          }

          if (createTask)
          {
            // "SFR" is the task type for this request. The sender comes from the instance token,
            // while the recipient and due date come from the dialog.
            header = new TaskHeader
            {
              TaskType = "SFR",
              SenderID = Program.InstanceToken.CurrentUserID,
              RecipientID = form.SelectedUserID,
              AssociatedHeaderID = form.AssociatedCalculationID,
              AssociatedCalculation = form.AssociatedCalculation,
              DueDate = form.DueDate
            };

            message = new TaskMessage
            {
              RecipientID = form.SelectedUserID,
              RecipientName = form.SelectedUserName,
              IsAutoGenerated = false,
              Subject = form.Subject,
              Text = form.Message
            };
          }
        }

        // Posts the year ID, the task, the message, an empty attachment list and LockInfo. A
        // non-empty string reply is shown as an e-mail server message, and the handler still goes
        // on to the refresh steps.
        string result2 = ServerPostCall<string>(
          "TRCTC/SubmitForReview",
          new Dictionary<string, object>{
            { "TRYearID", CalculationID },
            { "Task", header },
            { "Message", message },
            { "Attachments", new List<TaskMessageAttachment>() },
            { "LockInfo", LockInfo }
        });

        if (!string.IsNullOrEmpty(result2))
        {
          XtraMessageBox.Show(
            this,
            "The following error was returned by the e-mail server:\n\n" + result2,
            "E-Mail Server Message",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        }

        // Refreshes this control first, then raises a refresh for its own Identity and broadcasts
        // "TAX-RETURN-STATE-CHANGED" keyed by the year ID so other views can update.
        LoadLists();
        PopulateGrid(true);

        Program.DoRefresh(Identity);
        Program.DoRefresh(
          new RefreshData("TRCTCEditor-SubmitForReview")
          {
            "TAX-RETURN-STATE-CHANGED", { "TRYearID", CalculationID.ToString() }
          });
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Mirrors the review handler but uses "Approval Requested", the "SFA" task type, an
    /// approvers-only recipient list and the SubmitForApproval endpoint.
    /// </summary>
    private void btnSubmitApproval_Click(object sender, EventArgs e)
    {
      try
      {
        if (IsWorkbookModified(this.CalculationID))
        {
          XtraMessageBox.Show(
            "Your workbook has unsaved changes. Please save your " +
            "workbook before submitting the calculation for approval.",
            "Unsaved Changes In Workbook:",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
          return;
        }

        if (XtraMessageBox.Show(
          "Are you sure that you want to submit this tax return for approval?",
          "Submit for Approval?",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2) == DialogResult.No)
          return;

        if (!CanApprove("Approval Requested"))
          return;

        TaskHeader header = null;
        TaskMessage message = null;
        Boolean createTask = true;

        if ((this.ThisTaskHeader.SenderID.HasValue) &&
            (this.ThisTaskHeader.RecipientID != 0))
        {
          MessageReply form = new MessageReply();

          // Uses the same other-party rule as the review reply: if the current message went to the
          // header recipient, the reply goes to the header sender, otherwise to the header
          // recipient.
          if (ThisTaskMessage.RecipientID == ThisTaskHeader.RecipientID)
          {
            form.SelectedUserID = ThisTaskHeader.SenderID.Value;
            form.SelectedUserName = ThisTaskHeader.SenderName;
          }
          else
          {
            form.SelectedUserID = ThisTaskHeader.RecipientID;
            form.SelectedUserName = ThisTaskHeader.RecipientName;
          }

          form.Subject = "RE: " + ThisTaskMessage.Subject;
          form.Message = TaskMessage.CreateReplyText("Please approve", ThisTaskMessage.Text, Program.CurrentUser.ToString(), form.SelectedUserName, ThisTaskMessage.DateCreated);

          // Cancelling the reply dialog ends the approval submission, and nothing is posted to the
          // server.
          if (form.ShowDialog(this) == DialogResult.OK)
          {
            header = ThisTaskHeader;
            message = new TaskMessage
            {
              RecipientID = form.SelectedUserID,
              RecipientName = form.SelectedUserName,
              ResponseTo = ThisTaskMessage.ID,
              IsAutoGenerated = false,
              Subject = form.Subject,
              Text = form.Message
            };
          }
          else
            return;
        }
        else
        {
          // ReviewersOnly is set false and ApproversOnly true, so the dialog offers approvers as
          // recipients.
          NewTask form = new NewTask
          {
            CalculationType = RenveFen.Data.CalculationType.TAXRETURN,
            AssociatedCalculationID = this.CalculationID,
            AssociatedCalculation = string.Format("Tax Return: {0} - {1}", ThisCompany.Name, ThisTRYear.Description),
            ReviewersOnly = false,
            ApproversOnly = true,
            AssociatedCompanyId = ThisCompany.ID
          };

          form.Subject = string.Format("For Approval - {0}", form.AssociatedCalculation);
          // The newline argument {1} is used twice, which gives the same blank-line layout as the
          // review message.
          form.Message = string.Format("{0}{1}{1}- {2}", "Please approve", Environment.NewLine, Program.CurrentUser.ToString());

          DialogResult result = form.ShowDialog(this);
          // As with review, declining task creation still submits for approval, sending a null
          // header and message.
          if (result != DialogResult.OK)
          {
            result = XtraMessageBox.Show(
              this,
              "Are you sure you do not want to create a task for approval of this calculation?",
              "Skip Task Creation",
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question,
              MessageBoxDefaultButton.Button2);

            if (result == DialogResult.No)
              return;
            else
              if (result == DialogResult.Yes)
              createTask = false;
          }

          if (createTask)
          {
            header = new TaskHeader
            {
              TaskType = "SFA",
              SenderID = Program.InstanceToken.CurrentUserID,
              RecipientID = form.SelectedUserID,
              AssociatedHeaderID = form.AssociatedCalculationID,
              AssociatedCalculation = form.AssociatedCalculation,
              DueDate = form.DueDate
            };

            message = new TaskMessage
            {
              RecipientID = form.SelectedUserID,
              RecipientName = form.SelectedUserName,
              IsAutoGenerated = false,
              Subject = form.Subject,
              Text = form.Message
            };
          }
        }

        // The server reply is handled the same way as for review: any non-empty text is shown to
        // the user, and the refresh still runs.
        string result2 = ServerPostCall<string>(
        "TRCTC/SubmitForApproval",
        new Dictionary<string, object>{
            { "TRYearID", CalculationID },
            { "Task", header },
            { "Message", message },
            { "Attachments", new List<TaskMessageAttachment>() },
            { "LockInfo", LockInfo }
        });

        if (!string.IsNullOrEmpty(result2))
        {
          XtraMessageBox.Show(
            this,
            string.Format("The following error was returned by the e-mail server:\n\n{0}", result2),
            "E-Mail Server Message",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        }

        LoadLists();
        PopulateGrid(true);

        // Broadcasts the same state-changed event as review but from a differently named refresh
        // source.
        Program.DoRefresh(Identity);
        Program.DoRefresh(new RefreshData("TRCTCEditor-SubmitForApproval") {
          "TAX-RETURN-STATE-CHANGED",
          { "TRYearID", CalculationID.ToString() }
        });
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Opens review comments for the grid's focused row, identified by its calculation group and
    /// item under type "CTC". Rows with no calculation group return without opening anything.
    /// </summary>
    private void btnReviewComments_ButtonClick(object sender, EventArgs e)
    {
      try
      {
        Row row = dgvCTC.CurrentRow.Tag as Row;
        if (!row.CalculationGroup.HasValue)
          return;

        Program.MainTCForm.ShowTRReviewComments(
          this,
          CurrentCompanyID,
          this.CalculationID,
          "CTC",
          row.CalculationGroup.Value,
          row.CalculationItem);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

    /// <summary>
    /// Shows every review comment for the current company and tax-return year. Unlike the
    /// attachments dialog, nothing is reloaded after it closes.
    /// </summary>
    private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        TRAllReviewComments _form = new TRAllReviewComments();
        _form.CurrentCompanyID = this.CurrentCompanyID;
        _form.CurrentTRYearID = this.CalculationID;

        _form.ShowDialog(this);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, null);
      }
    }

  }
}
