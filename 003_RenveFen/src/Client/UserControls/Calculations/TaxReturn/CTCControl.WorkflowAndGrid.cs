/*
 * Sets up the workflow tool strip from the calculation options, the calculation state and the
 * user's roles. It also redraws the grid and opens comment and attachment dialogs for the selected
 * row. It asks the server whether a state change may go ahead, selects a grid cell by item ID, and
 * opens linked calculations from menu items. Workflow first hides and disables every workflow
 * button, then applies each role block in turn, then applies the rollback rule. It ends by calling
 * ActionButtonsForTheCalculationState, so the lock-based overrides come last. Roles are not
 * exclusive, so a later role block can overwrite a button set by an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Grid = RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
  public partial class CTCControl : MappableControl
  {
    /// <summary>
    /// Define workflow limits
    /// </summary>
    private void Workflow()
    {
      // The layout is resumed in the finally block, so the tool strip resumes even if reading an
      // option throws partway through.
      try
      {
        //Suspend Layout
        tsMain.SuspendLayout();

        // check for anything that ought to be hidden
        royaltiesToolStripMenuItem.Visible = _thisCtcCalcOptions.RoyaltyAvailable;
        trialBalanceToolStripMenuItem.Visible = _thisCtcCalcOptions.TBAvailable;
        combinedCTCToolStripMenuItem.Visible = ThisCompany.IsDivision;
        // The combined RTC menu needs both a division company and AllowRoyalty; either one alone
        // keeps it hidden.
        combinedRTCToolStripMenuItem.Visible = ThisCompany.IsDivision && _thisCtcCalcOptions.AllowRoyalty;

        txtState.Text = _thisCtcCalcOptions.State;

        //first set everything to invisible
        btnAddNew.Visible = false;
        // This resets every workflow button to a baseline, so the role blocks below only switch
        // things on and the result depends only on the current options, state and roles.
        btnAddNew.Enabled = false;
        btnDelete.Visible = false;
        btnDelete.Enabled = false;
        btnUp.Visible = false;
        btnUp.Enabled = false;
        btnDown.Visible = false;
        btnDown.Enabled = false;
        btnAddComment.Visible = false;
        btnAttachFile.Visible = false;
        btnCalculationDocuments.Visible = false;
        tssPrepare.Visible = false;
        btnSubmitReview.Visible = false;
        btnSubmitReview.Enabled = false;
        btnSubmitApproval.Visible = false;
        btnSubmitApproval.Enabled = false;
        tssReview.Visible = false;
        btnReviewComments.Visible = false;
        tssApprove.Visible = false;
        btnReviewed.Visible = false;
        btnReviewed.Enabled = false;
        btnApprove.Visible = false;
        btnApprove.Enabled = false;
        btnReject.Visible = false;
        btnReject.Enabled = false;
        tssTaxRate.Visible = false;
        btnChange.Visible = false;
        btnChange.Enabled = false;
        btnRate.Visible = false;
        btnRate.Enabled = false;

        // The FC button depends only on AllowFC; no role block below touches it.
        btnFC.Enabled = _thisCtcCalcOptions.AllowFC;

        tsbTryDeCalc.Visible = _thisCtcCalcOptions.IsDesignatedEntity;
        List<String> lockedStates = new List<String>() { "Approved", "Audited", "Locked", "Reviewed" };
        // The list match is exact and case-sensitive, so "Reviewed" disables the button while
        // "New" or "Needs Adjustments" leaves it enabled.
        tsbTryDeCalc.Enabled = !lockedStates.Contains(_thisCtcCalcOptions.State);

        Editable = _thisCtcCalcOptions.Editable;
        var LocalReviewStageAvailable = _thisCtcCalcOptions.IncludeReviewStage;

        //now check all of the roles to see what's available
        if (Program.Roles.Contains("Preparer (Capture Only)"))
        {
          // With the review stage on, a capture-only preparer submits for review from New or Needs
          // Adjustments. With it off, that preparer submits straight for approval from those
          // states; for example, State "New" with no review stage shows Submit Approval and hides
          // Submit Review.
          btnSubmitReview.Visible = btnSubmitReview.Enabled =
            LocalReviewStageAvailable && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments");
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled =
            (LocalReviewStageAvailable && _thisCtcCalcOptions.State == "Reviewed") ||
            (!LocalReviewStageAvailable && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
          tssReview.Visible = true;

          // A capture-only preparer gets the comment, attachment and document buttons, but never
          // the add, delete, move or tax-rate buttons.
          if (Editable)
          {
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;

            if (_thisCtcCalcOptions.AllowReviewComments)
            {
              tssReview.Visible = true;
              btnReviewComments.Visible = true;
            }
          }
        }

        // If the user also holds the role above, this block reassigns the same submit buttons with
        // identical expressions and only adds editing rights.
        if (Program.Roles.Contains("Preparer"))
        {
          btnSubmitReview.Visible = btnSubmitReview.Enabled =
            LocalReviewStageAvailable && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments");
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled =
            (LocalReviewStageAvailable && _thisCtcCalcOptions.State == "Reviewed") ||
            (!LocalReviewStageAvailable && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
          tssReview.Visible = true;

          if (Editable)
          {
            btnAddNew.Visible = true;
            btnDelete.Visible = true;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;

            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;

            if (_thisCtcCalcOptions.AllowReviewComments)
            {
              tssReview.Visible = true;
              btnReviewComments.Visible = true;
            }
          }
        }

        if (Program.Roles.Contains("Reviewer"))
        {
          // Unlike the preparer blocks, a reviewer can submit for approval from Reviewed whether
          // or not the review stage is included.
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled =
            _thisCtcCalcOptions.State == "Reviewed" || (!LocalReviewStageAvailable && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));

          // Marking as reviewed is offered only while the state is "Review Requested".
          btnReviewed.Visible = btnReviewed.Enabled = _thisCtcCalcOptions.State == "Review Requested";

          tssReview.Visible = true;
          btnReviewComments.Visible = true;
          tssApprove.Visible = true;
          // An Approver block below overwrites btnReject. For a user holding both roles in "Review
          // Requested", the Approver expression is false, so Reject ends up hidden.
          btnReject.Visible = btnReject.Enabled = (_thisCtcCalcOptions.State == "Review Requested" || _thisCtcCalcOptions.State == "Reviewed");
          if (Editable)
          {
            btnAddNew.Visible = true;
            btnDelete.Visible = true;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;

            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;
          }
        }

        if (Program.Roles.Contains("Approver"))
        {
          tssApprove.Visible = true;
          // Approval is offered either after an explicit approval request or directly from
          // Reviewed.
          btnApprove.Visible = btnApprove.Enabled = _thisCtcCalcOptions.State == "Approval Requested" || _thisCtcCalcOptions.State == "Reviewed";
          btnReject.Visible = btnReject.Enabled = (_thisCtcCalcOptions.State == "Approval Requested" || _thisCtcCalcOptions.State == "Reviewed");


          // When the calculation is editable, an approver sees every preparation, review and
          // approval section.
          if (Editable)
          {
            btnAddNew.Visible = true;
            btnDelete.Visible = true;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;
            tssReview.Visible = true;
            btnReviewComments.Visible = true;
            tssApprove.Visible = true;

            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;
          }
        }
        // An external reviewer gets commenting tools only on an Approved calculation, regardless
        // of Editable.
        if (Program.Roles.Contains("External Reviewer") && _thisCtcCalcOptions.State == "Approved")
        {
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
        }

        // This runs after all role blocks, so a rolled-back calculation never shows the
        // row-editing buttons. Only Visible is cleared here.
        if (_thisCtcCalcOptions.RolledBack)
        {
          btnAddNew.Visible = false;
          btnDelete.Visible = false;
          btnUp.Visible = false;
          btnDown.Visible = false;
        }

        // This is called last so its lock-based Enabled overrides take precedence over the role
        // and state results above.
        ActionButtonsForTheCalculationState();
      }
      finally
      {
        //Resume Layout
        tsMain.ResumeLayout();
      }
    }



    /// <summary>
    /// Changes only Enabled, never Visible, so a button hidden by Workflow stays hidden even if
    /// enabled here.
    /// </summary>
    public void ActionButtonsForTheCalculationState()
    {
      // When someone else holds the lock, the state-changing actions are disabled only in New or
      // Needs Adjustments; other states keep what Workflow set.
      if (!ThisLock.LockedByMe)
      {
        if (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments")
        {
          btnSubmitApproval.Enabled = false;
          btnSubmitReview.Enabled = false;
          btnReviewed.Enabled = false;
          btnApprove.Enabled = false;
          btnReject.Enabled = false;
          tsiManageCfcs.Enabled = false;
        }
      }
      // A reviewer lock enables all five action buttons in any state. It runs after the block
      // above, so it overrides that block's disabling.
      if (ThisLock.isReviwer)
      {
        btnSubmitApproval.Enabled = true;
        btnSubmitReview.Enabled = true;
        btnReviewed.Enabled = true;
        btnApprove.Enabled = true;
        btnReject.Enabled = true;
      }
    }

    private void PopulateGrid(bool doRedraw)
    {
      // The doRedraw flag is passed through to DrawGrid unchanged.
      DrawGrid(dgvCTC, doRedraw);

      // After a full redraw the row-editing buttons are disabled, though they stay visible;
      // nothing in this method enables them again.
      if (doRedraw)
      {
        btnAddNew.Enabled = false;
        btnDelete.Enabled = false;
        btnUp.Enabled = false;
        btnDown.Enabled = false;
      }
    }


    private void LaunchCommentDialog()
    {
      var r = default(Grid.Row);

      // Assumes a current row whose Tag is a Grid.Row. If there is no row, or the tag is something
      // else, the dialog is not opened.
      r = dgvCTC.CurrentRow?.Tag as Grid.Row;
      // With no current row, or a row whose Tag is not a Grid.Row, the method returns without
      // opening the dialog.
      if (r == null)
        return;

      var dlg = new Forms.Dialogs.Calculations.TaxReturn.TRComments();
      dlg.CurrentCompanyID = CurrentCompanyID;
      dlg.CurrentCalculationID = CalculationID;
      dlg.CurrentCalculationType = "CTC";
      // The row's group and item identify which line of the calculation the comments belong to.
      dlg.CurrentCalculationGroupID = (int)r.CalculationGroup;
      dlg.CurrentCalculationItemID = r.CalculationItem;
      dlg.ShowDialog(this);
    }

    private void LaunchAttachmentDialog()
    {
      var r = default(Grid.Row);

      r = dgvCTC.CurrentRow?.Tag as Grid.Row;
      if (r == null)
        return;
      // This follows the same flow as the comment dialog but uses the CTC attachment dialog with
      // the same row context.
      var dlg = new Forms.Dialogs.Calculations.TaxReturn.CTC.TRAttachments();
      dlg.CurrentCompanyID = CurrentCompanyID;
      dlg.CurrentCalculationID = CalculationID;
      dlg.CurrentCalculationType = "CTC";
      dlg.CurrentCalculationGroupID = (int)r.CalculationGroup;
      dlg.CurrentCalculationItemID = r.CalculationItem;
      dlg.ShowDialog(this);
    }

    private bool CanApprove(string IncomingState)
    {
      // The server is asked whether the calculation may move to IncomingState, with the current
      // lock information sent along.
      CalculationApproval validationResult = Utils.ServerPostCall<RenveFen.Data.CalculationApproval>("TRCTC/CanApprove", new Dictionary<string, object>
      {
        { "TRYearID", CalculationID },
        { "TargetCalculationStateName", IncomingState },
        { "LockInfo", LockInfo }
      });

      // An Approved result returns true at once, with no message shown.
      if (validationResult == CalculationApproval.Approved)
      {
        return true;
      }

      List<string> messages = CalculationApprovalMessage.GetAll(validationResult);

      StringBuilder message = new StringBuilder()
        .AppendLine("The following items need to be addressed before the calculation can be approved:")
        .AppendSequence(messages, (sb2, item) => sb2.AppendFormattedLine("\n- {0}", item));

      DevExpress.XtraEditors.XtraMessageBox.Show(
        this,
        message.ToString(),
        "Cannot approve calculation",
        MessageBoxButtons.OK,
        MessageBoxIcon.Warning);

      // False is returned only after the user has closed the warning box.
      return false;
    }

    /// <summary>
    /// Cell selection can be called be from adJustment or forwarding popup to populate the highlighted cell.
    /// Should be run after PopulateFrom of parent class
    /// </summary>
    private void SelectCell(long itemID)
    {
      // If a redraw is already in progress, the method does nothing and leaves the current
      // selection as it is.
      if (!dgvCTC.Redrawing)
      {
        // EndRedraw sits in the finally block, so it still runs when a match returns early from
        // inside the loops.
        dgvCTC.BeginRedraw();
        try
        {
          //First deselect everything
          foreach (DataGridViewCell c in dgvCTC.SelectedCells)
            c.Selected = false;

          // Cells are scanned row by row, left to right, and the first matching cell wins.
          for (var irow = 0; irow < dgvCTC.Rows.Count; irow++)
          {
            for (var icol = 0; icol < dgvCTC.Columns.Count; icol++)
            {
              var cel = dgvCTC.Rows[irow].Cells[icol];
              if (cel != null && cel.Tag != null)
              {
                var t = cel.Tag as CellTag;
                // Only cells tagged as EditableOnline are compared against the item ID.
                if (t.CellType == CellType.EditableOnline)
                {
                  if (t.ItemID == itemID)
                  {
                    //Select and scroll to it
                    cel.Selected = true;
                    dgvCTC.CurrentCell = cel;
                    // Setting CurrentCell and FirstDisplayedCell moves the focus to the match and
                    // scrolls it into view.
                    dgvCTC.FirstDisplayedCell = cel;
                    return;
                  }
                }
              }
            }
          }
        }
        finally
        {
          dgvCTC.EndRedraw();
        }
      }
    }

    #region Triggering Popups - Taxes, Forwarding Overrides etc
    /// <summary>
    /// Handle clicks on standard royalty menu if available e.g. if menu has been populated to CTC div managers
    /// If the menu is visible, do not open the royalty calc directly
    /// </summary>
    private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // The main form opens the royalty calculation for the same company and calculation and
        // passes on the current lock ID. Any exception goes to Program.HandleError instead of
        // escaping the click handler.
        Program.MainTCForm.ShowTRRTC(CurrentCompanyID, CalculationID, ThisLock.ID);
      }
      catch (Exception exc)
      {
        Program.HandleError(exc);
      }
    }

    /// <summary>
    /// Handle clicks on standard trial balance menu if available e.g. if menu has been populated to CTC div managers
    /// </summary>
    private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // The trial-balance calculation is opened the same way, with the same company, calculation
        // and lock ID, and the same error handling.
        Program.MainTCForm.ShowTRDTC(CurrentCompanyID, CalculationID, ThisLock.ID);
      }
      catch (Exception exc)
      {
        Program.HandleError(exc);
      }
    }
    #endregion
  }
}
