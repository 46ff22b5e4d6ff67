/*
 * Drives the provisional summary's toolbar through its workflow states and handles its navigation
 * and add-column actions. Workflow first hides and disables every action button, then re-enables
 * them per role and calculation state. It also sets ThisLock.isReviwer, which
 * ActionButtonsForTheCalculationState later reads. PopulateGrid redraws the grid, ties the submit
 * and approve buttons to whether any value is ticked as in-estimate, and finishes with the lock
 * and state overrides so those take precedence. CanApprove asks the server before a transition,
 * and SelectCell moves the grid selection to a tagged cell.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Text.RegularExpressions;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using static RenveFen.Client.Helpers.Utils;
using DevExpress.XtraGrid.Columns;

#endregion

namespace RenveFen.Client.UserControls.Calculations.Provisional;

public partial class SummaryControl : MappableControl
{
    private void Workflow()
    {
        // The finally block resumes layout even if reading a calculation option throws, so the
        // tool strip is never left suspended.
        try
        {
            tsMain.SuspendLayout();

            trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

            //Set the action buttons based on the calculation state and roles:
            txtState.Text = ThisCalcOptions.State;

            // Everything starts hidden and disabled, so the role blocks below only switch on what
            // applies; a user with none of the checked roles sees no workflow buttons.
            btnAddNew.Visible = false;
            btnDelete.Visible = false;
            tssPrepare.Visible = false;

            btnSubmitReview.Visible = false;
            btnSubmitReview.Enabled = false;

            btnSubmitApproval.Visible = false;
            btnSubmitApproval.Enabled = false;

            tssApprove.Visible = false;
            btnReviewed.Visible = false;
            btnReviewed.Enabled = false;
            btnApprove.Visible = false;
            btnApprove.Enabled = false;
            btnReject.Visible = false;
            btnReject.Enabled = false;

            btnFC.Visible = ThisCalcOptions.AllowFC;
            tssFC.Visible = ThisCalcOptions.AllowFC;

            royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

            Editable = ThisCalcOptions.Editable;
            bool includeReviewStage = ThisCalcOptions.IncludeReviewStage;

            // Example: with the review stage on and state "Reviewed", canSubmitReview is false and
            // canSubmitApproval is true; with the review stage off and state "New", approval is
            // offered directly and review is skipped.
            bool isNewOrNeedsAdjustments = ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments";
            bool canSubmitReview = includeReviewStage && isNewOrNeedsAdjustments;
            bool canSubmitApproval = (includeReviewStage && ThisCalcOptions.State == "Reviewed") || (!includeReviewStage && isNewOrNeedsAdjustments);

            if (Program.Roles.Contains("Preparer (Capture Only)"))
            {
                btnSubmitReview.Visible = canSubmitReview;
                btnSubmitReview.Enabled = canSubmitReview;
                btnSubmitApproval.Visible = canSubmitApproval;
                btnSubmitApproval.Enabled = canSubmitApproval;

                // Capture-only preparers get the prepare separator but not the add or delete
                // buttons.
                if (Editable)
                {
                    tssPrepare.Visible = true;
                }
            }

            if (Program.Roles.Contains("Preparer"))
            {
                btnSubmitReview.Visible = canSubmitReview;
                btnSubmitReview.Enabled = canSubmitReview;
                btnSubmitApproval.Visible = canSubmitApproval;
                btnSubmitApproval.Enabled = canSubmitApproval;

                if (Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    tssPrepare.Visible = true;
                }
            }

            // The role blocks are separate ifs, so a user with several roles runs each block in
            // turn, and later blocks overwrite any button an earlier one set.
            if (Program.Roles.Contains("Reviewer"))
            {
                btnSubmitApproval.Visible = canSubmitApproval;
                btnSubmitApproval.Enabled = canSubmitApproval;

                bool reviewRequested = ThisCalcOptions.State == "Review Requested";
                btnReviewed.Visible = reviewRequested;
                btnReviewed.Enabled = reviewRequested;

                tssApprove.Visible = true;

                // Reject is offered while a review is pending or after it has passed, so a
                // reviewer can send the calculation back at either point.
                bool canReject = ThisCalcOptions.State == "Review Requested" || ThisCalcOptions.State == "Reviewed";
                btnReject.Visible = canReject;
                btnReject.Enabled = canReject;

                if (Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    tssPrepare.Visible = true;
                }
            }

            // This is set for every user, whatever their roles, and
            // ActionButtonsForTheCalculationState uses it to force all five action buttons
            // enabled.
            ThisLock.isReviwer = ThisCalcOptions.State == "Reviewed";

            // Example: a Reviewer who is also an Approver in "Review Requested" has Reject shown
            // by the Reviewer block, but this block then sets it to canApprove, which is false, so
            // Reject ends up hidden.
            if (Program.Roles.Contains("Approver"))
            {
                tssApprove.Visible = true;

                bool canApprove = ThisCalcOptions.State == "Approval Requested" || ThisCalcOptions.State == "Reviewed";
                btnApprove.Visible = canApprove;
                btnApprove.Enabled = canApprove;
                btnReject.Visible = canApprove;
                btnReject.Enabled = canApprove;

                if (Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    tssPrepare.Visible = true;
                }
            }

            Helpers.GoMenuHelper.GoMenuWinFormsReplacer.ReplaceWinformGoMenu(this);
        }
        finally
        {
            tsMain.ResumeLayout();
        }
    }

    private void PopulateGrid()
    {
        // The Enabled flags set here override those from Workflow; Visible is left untouched, so a
        // hidden button stays hidden even when enabled.
        DrawGrid(dgvProvHeader, true, false);

        btnDelete.Enabled = false;
        btnSubmitReview.Enabled = false;
        btnSubmitReview.ToolTipText = "To Submit for Review at least one Use in estimate tick box (last column) must be selected/ticked";
        btnApprove.ToolTipText = "To Approve at least one Use in estimate tick box (last column) must be selected/ticked";
        btnReviewed.Enabled = false;
        btnApprove.Enabled = false;

        // Any is false for an empty value list, so a header with no values keeps submit, reviewed
        // and approve disabled and their tooltips in place.
        if (ThisProvHeaderCloneValues[CurrentProvHeaderID].Any(phv => phv.InEstimate))
        {
            btnSubmitReview.Enabled = true;
            btnSubmitReview.ToolTipText = null;
            btnApprove.ToolTipText = null;
            btnReviewed.Enabled = true;
            btnApprove.Enabled = true;
        }

        // This runs last so the lock and reviewed-state overrides win over the in-estimate check
        // above.
        ActionButtonsForTheCalculationState();
    }

    /// <summary>
    /// If the user does not hold the lock and the calculation is still New or Needs Adjustments,
    /// every action is disabled. The isReviwer flag from Workflow then enables all five buttons
    /// regardless of the lock, and does so after the lock check, so it wins.
    /// </summary>
    public void ActionButtonsForTheCalculationState()
    {
        if (!ThisLock.LockedByMe)
        {
            if (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments")
            {
                btnSubmitApproval.Enabled = false;
                btnSubmitReview.Enabled = false;
                btnReviewed.Enabled = false;
                btnApprove.Enabled = false;
                btnReject.Enabled = false;
            }
        }

        if (ThisLock.isReviwer)
        {
            btnSubmitApproval.Enabled = true;
            btnSubmitReview.Enabled = true;
            btnReviewed.Enabled = true;
            btnApprove.Enabled = true;
            btnReject.Enabled = true;
        }
    }

    /// <summary>
    /// Returns true only when the server reports no outstanding approval issues; otherwise it
    /// expands the returned flags into messages, shows them as a bulleted warning and returns
    /// false, so callers should stop the transition.
    /// </summary>
    private bool CanApprove(string targetStateName)
    {
        CalculationApproval approval = ServerPostCall<CalculationApproval>("ProvHeader/CanApprove", new Dictionary<string, object>
        {
            { "ProvHeaderID", CurrentProvHeaderID },
            { "TargetCalculationStateName", targetStateName },
            { "LockInfo", LockInfo }
        });

        if (approval == CalculationApproval.None)
            return true;

        List<string> messages = CalculationApprovalMessage.GetAll(approval);
        // Each message becomes its own "- " bullet under the heading line.
        StringBuilder sb = new StringBuilder()
            .AppendLine("The following items need to be addressed before the provisional can be approved:")
            .AppendSequence(messages, (sb2, message) => sb2.AppendFormattedLine("\n- {0}", message));

        XtraMessageBox.Show(this, sb.ToString(), "Cannot approve provisional", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
    }

    /// <summary>
    /// Does nothing while the grid is already redrawing, which prevents re-entrant selection.
    /// Otherwise it clears the current selection, then scans row by row for the first cell whose
    /// CellTag matches both qualifier and itemID, selects it, makes it current and scrolls it into
    /// view. If nothing matches, the grid is left with no selection.
    /// </summary>
    private void SelectCell(long itemID, string qualifier)
    {
        if (dgvProvHeader.Redrawing)
            return;

        // EndRedraw sits in the finally block, so the redraw state is reset even when the loop
        // returns early on a match.
        dgvProvHeader.BeginRedraw();
        try
        {
            foreach (DataGridViewCell selectedCell in dgvProvHeader.SelectedCells)
            {
                selectedCell.Selected = false;
            }

            for (int rowIndex = 0; rowIndex < dgvProvHeader.Rows.Count; rowIndex++)
            {
                // Column 0 is never searched.
                for (int columnIndex = 1; columnIndex < dgvProvHeader.Columns.Count; columnIndex++)
                {
                    DataGridViewCell cell = dgvProvHeader.Rows[rowIndex].Cells[columnIndex];
                    if (cell?.Tag == null)
                        continue;

                    CellTag tag = cell.Tag as CellTag;
                    if (tag == null)
                        continue;

                    // The qualifier is compared with the enum member's name, so it must match that
                    // name's spelling and casing exactly.
                    if (tag.CellType.ToString() == qualifier && tag.ItemID == itemID)
                    {
                        cell.Selected = true;
                        dgvProvHeader.CurrentCell = cell;
                        dgvProvHeader.FirstDisplayedCell = cell;
                        return;
                    }
                }
            }
        }
        finally
        {
            dgvProvHeader.EndRedraw();
        }
    }

    /// <summary>
    /// Opens the RTC view for the current company and header; any failure is reported as a
    /// medium-severity error instead of propagating. Unlike the trial balance and workbook
    /// handlers, it passes no lock ID.
    /// </summary>
    private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvRTC(CurrentCompanyID, CurrentProvHeaderID, false);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }

    private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvTrialBalance(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, false);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }

    private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, false);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }

    private void btnAddNew_Click(object sender, EventArgs e)
    {
        try
        {
            string description = XtraInputBox.Show(this, "Please enter a heading for the new column:", "Add column", string.Empty);
            // A blank heading aborts without calling the server.
            if (string.IsNullOrEmpty(description))
                return;

            ServerPostCall<string>("ProvHeader/AddProvHeaderCol", new Dictionary<string, object>
            {
                { "ProvHeaderID", CurrentProvHeaderID },
                { "Description", description },
                { "LockInfo", LockInfo }
            });

            // The control reloads so the new column appears in the grid.
            DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }
}
