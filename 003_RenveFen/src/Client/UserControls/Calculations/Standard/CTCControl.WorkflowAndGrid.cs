/*
 * Sets the calculation screen's toolbar from the calculation options, the user's roles and the
 * lock, and handles the grid's item-level actions: redrawing the grid, opening comment and
 * attachment dialogs for the current row, checking with the server before a state change, and
 * selecting a cell by item ID. Workflow first resets most buttons to hidden or disabled. Each
 * matching role block then switches its buttons back on, and a later block overwrites what an
 * earlier one set on the same button. The rolled-back rule and ActionButtonsForTheCalculationState
 * run last, so they win. ThisCTCCalcOptions and ThisLock are the shared state read throughout.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Commands.DefinedNames;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSpreadsheet;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using Row = RenveFen.Data.Grid.Row;
using RenveFen.Utilities;

#endregion Using Directives

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
	{
        #region Private Methods

        private void Workflow()
        {
            try
            {
                // Layout is suspended so the many visibility changes below trigger one layout
                // pass. The finally block resumes it even if an option lookup throws.
                tsMain.SuspendLayout();

                // These menu items follow the calculation options alone and are not touched again
                // by any role block.
                groupToolStripMenuItem.Enabled = ThisCTCCalcOptions.GroupsAvailable;
                btnUploadWorkbook.Visible = false;
                btnDownloadworkbook.Visible = false;
                glReconToolStripMenuItem.Enabled = ThisCTCCalcOptions.GLRAvailable;
                cbcToolStripMenuItem.Visible = ThisCTCCalcOptions.CBCAvailable;
                groupCBCToolStripMenuItem.Visible = ThisCTCCalcOptions.GroupCBCAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCTCCalcOptions.TBAvailable;
                royaltiesToolStripMenuItem.Visible = ThisCTCCalcOptions.RoyaltyAvailable;
                combinedRTCToolStripMenuItem.Visible = ThisCTCCalcOptions.RoyaltyAvailable;

                txtState.Text = ThisCTCCalcOptions.State;

                // The row-editing, commenting, workflow, tax-rate and clone buttons start hidden
                // and disabled. The role blocks below only turn them on, so a user with no
                // matching role sees none of them.
                btnAddNew.Visible = false;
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
                btnIncomeCategories.Visible = false;
                btnIncomeCategories.Enabled = false;
                btnFC.Enabled = ThisCTCCalcOptions.AllowFC;
                tssClone.Visible = false;
                btnClone.Visible = false;
                btnClone.Enabled = false;

                // The button's visibility follows the designated-entity option, but it is disabled
                // in any of the four locked states. The state comparison is exact and
                // case-sensitive.
                tsbTryDeCalc.Visible = ThisCTCCalcOptions.IsDesignatedEntity;

                var locked = new List<string> { "Approved", "Audited", "Locked", "Reviewed" };
                tsbTryDeCalc.Enabled = !locked.Contains(ThisCTCCalcOptions.State);

                // Editable is read once here and gates the editing buttons in every role block
                // below except External Reviewer.
                Editable = this.ThisCTCCalcOptions.Editable;

                var includeReviewStage = ThisCTCCalcOptions.IncludeReviewStage;
                if (Program.Roles.Contains("Preparer (Capture Only)"))
                {
                    // With the review stage, "New" or "Needs Adjustments" shows Submit Review, and
                    // "Reviewed" shows Submit Approval. Without it, Submit Review never shows, and
                    // Submit Approval shows from "New" or "Needs Adjustments". In the next
                    // statement, && binds tighter than ||, giving these two alternatives.
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = includeReviewStage
                                              && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments");
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && ThisCTCCalcOptions.State == "Reviewed"
                                                || !includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments");

                    // The review separator is shown even when not editable, but the
                    // review-comments button only appears when Editable and AllowReviewComments
                    // are both true.
                    tssReview.Visible = true;
                    if (Editable)
                    {
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
                        this.btnCalculationDocuments.Visible = true;

                        tssPrepare.Visible = true;

                        if (ThisCTCCalcOptions.AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            this.btnReviewComments.Visible = true;
                        }
                    }
                }
                // A full preparer gets the capture-only buttons plus row editing, tax-rate,
                // income-category and clone buttons, all gated on Editable.
                if (Program.Roles.Contains("Preparer"))
                {
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = includeReviewStage
                                              && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments");                    
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && ThisCTCCalcOptions.State == "Reviewed"
                                                    || !includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments");
                                                    
                    tssReview.Visible = true;
                    if (Editable)
                    {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
                        this.btnCalculationDocuments.Visible = true;
                        tssPrepare.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;
                        this.btnIncomeCategories.Visible = true;
                        this.btnIncomeCategories.Enabled = true;
                        this.tssClone.Visible = true;
                        this.btnClone.Visible = true;
                        this.btnClone.Enabled = true;
                        
                        if (ThisCTCCalcOptions.AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            this.btnReviewComments.Visible = true;
                        }
                    }
                }
                // A reviewer can mark Reviewed only in "Review Requested", and can reject in
                // "Review Requested" or "Reviewed". Review comments show regardless of
                // AllowReviewComments or Editable.
                if (Program.Roles.Contains("Reviewer"))
                {
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && ThisCTCCalcOptions.State == "Reviewed"
                                                || !includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments");
                    btnReviewed.Visible = btnReviewed.Enabled = ThisCTCCalcOptions.State == "Review Requested";

                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;

                    tssApprove.Visible = true;
                    btnReject.Visible = btnReject.Enabled = this.ThisCTCCalcOptions.State == "Review Requested"
                                                            || this.ThisCTCCalcOptions.State == "Reviewed";
                    if (Editable)
                    {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
                        this.btnCalculationDocuments.Visible = true;
                        tssPrepare.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;
                        this.btnIncomeCategories.Visible = true;
                        this.btnIncomeCategories.Enabled = true;
                        this.tssClone.Visible = true;
                        this.btnClone.Visible = true;
                        this.btnClone.Enabled = true;
                    }
                }
                // This block runs after the Reviewer block, so for a user with both roles its
                // btnReject value wins. For example, in "Review Requested" the Reviewer block sets
                // Reject visible, and this block then hides it.
                if (Program.Roles.Contains("Approver"))
                {
                    tssApprove.Visible = true;
                    btnApprove.Visible = btnApprove.Enabled = ThisCTCCalcOptions.State == "Approval Requested"
                                                             || ThisCTCCalcOptions.State == "Reviewed";

                    btnReject.Visible = btnReject.Enabled = ThisCTCCalcOptions.State == "Approval Requested"
                                                             || ThisCTCCalcOptions.State == "Reviewed";
                    if (Editable)
                    {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
                        this.btnCalculationDocuments.Visible = true;
                        tssPrepare.Visible = true;
                        tssReview.Visible = true;
                        this.btnReviewComments.Visible = true;
                        tssApprove.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;
                        this.btnIncomeCategories.Visible = true;
                        this.btnIncomeCategories.Enabled = true;
                        this.tssClone.Visible = true;
                        this.btnClone.Visible = true;
                        this.btnClone.Enabled = true;
                    }
                }
                // External reviewers get commenting and document tools only once the state is
                // "Approved", independent of Editable.
                if (Program.Roles.Contains("External Reviewer"))
                {
                    if (ThisCTCCalcOptions.State == "Approved")
                    {
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
                        this.btnCalculationDocuments.Visible = true;
                        tssReview.Visible = true;
                        this.btnReviewComments.Visible = true;
                    }
                }
                // Rolling back hides row editing after all role blocks, overriding them. Only
                // Visible changes here; the Enabled values were already reset to false above.
                if (ThisCTCCalcOptions.RolledBack)
                {
                    btnAddNew.Visible = false;
                    btnDelete.Visible = false;
                    btnUp.Visible = false;
                    btnDown.Visible = false;
                }

                // Called last so the lock-based overrides apply on top of the role results.
                this.ActionButtonsForTheCalculationState();
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        public void ActionButtonsForTheCalculationState()
		{
			// When another user holds the lock on a "New" or "Needs Adjustments" calculation, the
			// workflow buttons are disabled but keep their visibility.
			if (!ThisLock.LockedByMe) {
				if (ThisCTCCalcOptions.State == "New" ||
					ThisCTCCalcOptions.State == "Needs Adjustments") {
					this.btnSubmitApproval.Enabled = false;
					this.btnSubmitReview.Enabled = false;
					this.btnReviewed.Enabled = false;
					this.btnApprove.Enabled = false;
					this.btnReject.Enabled = false;
				}
			}
			// The reviewer lock flag enables all five workflow buttons after the check above,
			// whatever the state, so it overrides both that check and the role logic. Buttons
			// hidden earlier stay hidden.
			if (ThisLock.isReviwer) {
				this.btnSubmitApproval.Enabled = true;
				this.btnSubmitReview.Enabled = true;
				this.btnReviewed.Enabled = true;
				this.btnApprove.Enabled = true;
				this.btnReject.Enabled = true;
			}
        }

        private void PopulateGrid(bool doRedraw)
        {
            // DrawGrid receives the redraw flag together with false as its third argument.
            DrawGrid(dgvCTC, doRedraw, false);
            // After a redraw, the row-editing buttons are disabled, whatever the role blocks set.
            if (doRedraw)
            {
                this.btnAddNew.Enabled = false;
                this.btnDelete.Enabled = false;
                this.btnUp.Enabled = false;
                this.btnDown.Enabled = false;
            }
            // Comment indicators are rebound for this calculation on every call, redraw or not.
            CommentsController.RebindUIsForPeriod(CalculationID);
        }

        private void LaunchCommentDialog()
        {
            // Requires a current row whose Tag is a Row with a CalculationGroup value, because
            // .Value is read on it.
            var itemRow = dgvCTC.CurrentRow.Tag as Row;
            var commentDialog= new Forms.Dialogs.Calculations.Accrual.AccReviewComments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentTaxPeriodID = ThisTaxPeriod.ID,
                CalculationType = "CTC",
                CalculationGroupID = itemRow.CalculationGroup.Value,
                CalculationItemID = itemRow.CalculationItem
            };
            // Opens modally with this control as owner, so the method returns only after the
            // dialog closes.
            commentDialog.ShowDialog(this);
        }

        private void LaunchAttachmentDialog()
        {
            var itemRow = dgvCTC.CurrentRow.Tag as Row;
            var attachmentDialog = new AccAttachments
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentTaxPeriodID = ThisTaxPeriod.ID,
                CurrentCalculationType = "CTC",
                CurrentCalculationGroupID = itemRow.CalculationGroup.Value,
                CurrentCalculationItemID = itemRow.CalculationItem,
            };
            attachmentDialog.ShowDialog(this);
        }

        private bool CanApprove(String targetStateName)
        {
            // Validation is checked for the calculation's current state, not for targetStateName.
            // A failure returns false without calling the server or showing the message below.
            if (!CommentsController.AreAllItemsValidatedForState(CalculationID, ThisCTCCalcOptions.State))
            {
                return false;
            }

            // The server receives the header, the requested target state and the lock info, and
            // returns one approval result per checked item.
            var approvalCheks = Utils.ServerPostCall<List<CalculationApprovalDto>>("CTC/CanApprove",
                new Dictionary<string, object> {
                    { "CalcHeaderID", CurrentCalcHeaderID },
                    { "TargetCalculationStateName", targetStateName },
                    { "LockInfo", LockInfo }
                });

            // Approval is allowed only when every result has all three statuses at None. An empty
            // list also passes, because All is true on no elements.
            if (approvalCheks.All(a => a.ApprovalDDTStatus == CalculationApproval.None &&
                                        a.ApprovalDISBSStatus == CalculationApproval.None &&
                                        a.ApprovalCombinedStatus == CalculationApproval.None))
            {
                return true;
            }

            // For each result, the combined, then DISBS, then DDT messages are appended in that
            // order. Each message starts on its own blank-line-separated bullet.
            var message = new StringBuilder();
            message.AppendLine("The following items need to be addressed before the calculation can be approved:");
            var ddtControls = new List<string>();
            var disbsControls = new List<string>();
            foreach (var msgObj in approvalCheks)
            {
                if (msgObj.ApprovalCombinedStatus != CalculationApproval.None)
                {
                    foreach (var approvalMessage in CalculationApprovalMessage.GetAll(msgObj.ApprovalCombinedStatus))
                    {
                        message.AppendFormattedLine("\n- {0}", approvalMessage);
                    }
                }
                if (msgObj.ApprovalDISBSStatus != CalculationApproval.None)
                {
                    foreach (var approvalMessage in CalculationApprovalMessage.GetAll(msgObj.ApprovalDISBSStatus))
                    {
                        message.AppendFormattedLine("\n- {0}", approvalMessage);
                    }
                    // Control names are collected only when the result both flags mapping as
                    // required and supplies names. A non-None status without the flag adds
                    // messages but no controls.
                    if (msgObj.IsDISBSmappingRequired && msgObj.ControlNames != null)
                    {
                        disbsControls.AddRange(msgObj.ControlNames);
                    }
                }
                if (msgObj.ApprovalDDTStatus != CalculationApproval.None)
                {
                    foreach (var approvalMessage in CalculationApprovalMessage.GetAll(msgObj.ApprovalDDTStatus))
                    {
                        message.AppendFormattedLine("\n- {0}", approvalMessage);
                    }
                    if (msgObj.IsDDTmappingRequired && msgObj.ControlNames != null)
                    {
                        ddtControls.AddRange(msgObj.ControlNames);
                    }
                }
            }

            // Distinct removes repeats across results. For example, if two results both name the
            // same control, it is listed once. Two heading lines precede the DDT list.
            if (ddtControls.Any())
            {
                message.AppendLine("\nCheck Disclosure Views:");
                message.AppendLine("\nCheck Disclosure on Deferred Tax Views:");
                foreach (var control in ddtControls.Distinct())
                {
                    message.AppendFormattedLine("- {0}", control);
                }
            }
            if (disbsControls.Any())
            {
                message.AppendLine("\nCheck Disclosure on Income Statement and Balance Sheet Views:");
                foreach (var control in disbsControls.Distinct())
                {
                    message.AppendFormattedLine("- {0}", control);
                }
            }

            // The collected problems are shown as a warning, and the method always returns false
            // on this path.
            XtraMessageBox.Show(this, message.ToString(), "Cannot approve calculation",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private void SelectCell(long itemID)
        {
            // Skips everything if the grid is already mid-redraw, so a nested call does not start
            // a second redraw cycle.
            if (!dgvCTC.Redrawing)
            {
                dgvCTC.BeginRedraw();
                try
                {
                    // The existing selection is cleared first. If no cell matches, the grid is
                    // left with nothing selected.
                    foreach (DataGridViewCell cell in dgvCTC.SelectedCells)
                    {
                        cell.Selected = false;
                    }
                    // The scan is row-major, and the first Amount cell whose item ID matches wins.
                    // Non-Amount cells with the same item ID are ignored.
                    for (Int32 rowIndex = 0; rowIndex < dgvCTC.Rows.Count; rowIndex++)
                    {
                        for (Int32 columnIndex = 0; columnIndex < dgvCTC.Columns.Count; columnIndex++)
                        {
                            var cell = dgvCTC.Rows[rowIndex].Cells[columnIndex];
                            if (cell != null && cell.Tag != null)
                            {
                                // Every non-null cell tag is expected to be a CellTag, because its
                                // properties are read without a null check.
                                var tag = cell.Tag as CellTag;
                                if (tag.CellType == CellType.Amount)
                                {
                                    var itemRow = tag.ItemID;
                                    if (itemRow == itemID)
                                    {
                                        cell.Selected = true;
                                        dgvCTC.CurrentCell = cell;
                                        // Setting the first displayed cell scrolls the match into
                                        // view. The return exits the loops but still runs the
                                        // finally block.
                                        dgvCTC.FirstDisplayedCell = cell;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Ends the redraw started above on every path, including the early return and
                    // any exception.
                    dgvCTC.EndRedraw();
                }
            }
        }
        #endregion

    }
}
