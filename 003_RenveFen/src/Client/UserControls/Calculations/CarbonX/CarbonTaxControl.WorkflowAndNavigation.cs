using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;


namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        #region Private Methods #######################################
        
        /// <summary>
        /// Sets toolbar visibility from the user's roles and the calculation state. Every button is
        /// hidden first, then each role block only turns items on, so a user holding several roles
        /// sees the union of what those roles allow.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout is suspended while dozens of items change visibility and resumed in the
                // finally block, so an exception cannot leave the toolstrip suspended.
                tsMain.SuspendLayout();

                txtState.Text = _calcOptions.State;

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
                tssClone.Visible = false;

                // Editable is read once here; every role block below uses it to decide whether the
                // editing tools appear.
                Editable = _calcOptions.Editable;
                
                var includeReviewStage = _calcOptions.IncludeReviewStage;

                if (Program.Roles.Contains("Preparer (Capture Only)"))
                {
                    // With a review stage, a preparer submits for review from New or Needs
                    // Adjustments. Without one, the same states go straight to approval, as the
                    // next statement shows.
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = includeReviewStage && (_calcOptions.State == "New" ||
                                                                                               _calcOptions.State == "Needs Adjustments");

                    // && binds tighter than ||, so this reads (review stage and Reviewed) or (no
                    // review stage and New/Needs Adjustments). Both Visible and Enabled take the
                    // same result through the chained assignment.
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && _calcOptions.State == "Reviewed" ||
                                                                            !includeReviewStage && (_calcOptions.State == "New" ||
                                                                                                    _calcOptions.State == "Needs Adjustments");

                    tssReview.Visible = true;

                    if (Editable)
                    {
                        btnAddComment.Visible = true;
                        btnAttachFile.Visible = true;
                        btnCalculationDocuments.Visible = true;
                        tssPrepare.Visible = true;
                    }
                }

                // Contains runs on the roles collection, so this block is independent of the
                // capture-only block above. A user holding both roles gets identical submit
                // results from each, and this block adds the row-editing buttons.
                if (Program.Roles.Contains("Preparer"))
                {
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = includeReviewStage && (_calcOptions.State == "New" ||
                                                                                               _calcOptions.State == "Needs Adjustments");

                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && _calcOptions.State == "Reviewed" ||
                                                                            !includeReviewStage && (_calcOptions.State == "New" ||
                                                                                                    _calcOptions.State == "Needs Adjustments");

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
                        tssClone.Visible = true;
                    }
                }

                if (Program.Roles.Contains("Reviewer"))
                {
                    // Same approval rule as the preparer blocks. Because this assigns rather than
                    // ORs, whichever role block runs last decides this button, but all three
                    // compute the same value.
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = includeReviewStage && _calcOptions.State == "Reviewed" ||
                                                                            !includeReviewStage && (_calcOptions.State == "New" ||
                                                                                                    _calcOptions.State == "Needs Adjustments");

                    btnReviewed.Visible = btnReviewed.Enabled = _calcOptions.State == "Review Requested";

                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                    tssApprove.Visible = true;

                    // A reviewer can reject while review is requested or after it has been marked
                    // Reviewed.
                    btnReject.Visible = btnReject.Enabled = _calcOptions.State == "Review Requested" ||
                                                            _calcOptions.State == "Reviewed";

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
                        tssClone.Visible = true;
                    }
                }

                if (Program.Roles.Contains("Approver"))
                {
                    tssApprove.Visible = true;

                    btnApprove.Visible = btnApprove.Enabled = _calcOptions.State == "Approval Requested" ||
                                                              _calcOptions.State == "Reviewed";

                    // This overwrites any value the reviewer block set for btnReject. For a user
                    // who is both reviewer and approver, Review Requested alone no longer shows
                    // Reject.
                    btnReject.Visible = btnReject.Enabled = _calcOptions.State == "Approval Requested" ||
                                                            _calcOptions.State == "Reviewed";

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
                        tssClone.Visible = true;
                    }
                }
                
                // An external reviewer acts only on Approved calculations. Submit for approval is
                // forced on here, regardless of the review-stage setting.
                if (Program.Roles.Contains("External Reviewer"))
                {
                    if (_calcOptions.State == "Approved")
                    {
                        btnAddComment.Visible = true;
                        btnAttachFile.Visible = true;
                        btnCalculationDocuments.Visible = true;
                        
                        tssReview.Visible = true;
                        btnReviewComments.Visible = true;
                        btnSubmitApproval.Visible = true;
                        btnSubmitApproval.Enabled = true;
                    }
                }

                // These run after every role block, so these buttons stay hidden for every role
                // and state, whatever was set above.
                btnAddComment.Visible = false;
                btnAddNew.Visible = false;
                btnDelete.Visible = false;
                btnDown.Visible = false;
                btnExport.Visible = false;
                btnUp.Visible = false;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// The row-editing buttons are disabled only on a full redraw. A refresh without redraw
        /// keeps their current enabled state.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvCTC, doRedraw);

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
        }

        /// <summary>
        /// Needs a current cell whose Tag is a CellTag with a non-null ItemID. Otherwise the cast
        /// or Value access throws before the dialog opens.
        /// </summary>
        private void LaunchAttachmentDialog()
        {
            var frm = new AccAttachments { CurrentTaxPeriodID = CurrentPeriodId, CurrentCalculationType = CalculationSelection.CarbonTax.ToString() };

            var currentGroupItemId = (dgvCTC.CurrentCell.Tag as CellTag).ItemID;

            // ItemID is a nullable long; the cast narrows it to the int the dialog expects.
            frm.CurrentCalculationGroupID = (int)currentGroupItemId.Value;

            var currentCalculationItemId = FindGasNumber();

            frm.CurrentCalculationItemID = currentCalculationItemId;

            frm.ShowDialog(this);

            // Refreshes after the dialog closes, however it was closed, so attachment changes show
            // in the grid.
            DoRefresh();
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonTaxControl.ApprovalStateChanges.cs (IsCAStateActivityValid, ValidateExternalReviewDataComments and ValidateCurrentAccrualVersion exist nowhere)
        /// <summary>
        /// Each check runs only if the one before it passed: the comments check and the accrual
        /// version check are skipped once the state activity check fails. The result is true only
        /// when all three pass.
        /// </summary>
        private async Task<bool> CanAdvanceCalculationState()
        {
            var canConfirmApproval = await IsCAStateActivityValid();
            var canReject = canConfirmApproval && ValidateExternalReviewDataComments() &&
                            await ValidateCurrentAccrualVersion(true);

            return canConfirmApproval && canReject;
        }
#endif


        /// <summary>
        /// Does nothing while the grid is already redrawing, so it never nests BeginRedraw calls.
        /// </summary>
        private void SelectCell(long itemID)
        {
            if (!dgvCTC.Redrawing)
            {
                dgvCTC.BeginRedraw();

                try
                {
                    // Clears the existing selection first, so only the matched cell ends up
                    // selected.
                    foreach (var cell in dgvCTC.SelectedCells) (cell as DataGridViewCell).Selected = false;

                    // Scans row by row and selects the first Item cell whose ItemID matches. If
                    // nothing matches, the selection stays cleared and the current cell is not
                    // changed.
                    for (int rowIndex = 0; rowIndex < dgvCTC.Rows.Count; rowIndex++)
                    {
                        for (int columnIndex = 0; columnIndex < dgvCTC.Columns.Count; columnIndex++)
                        {
                            var currentCell = dgvCTC.Rows[rowIndex].Cells[columnIndex];

                            if (currentCell != null && currentCell.Tag != null)
                            {
                                var tag = currentCell.Tag as CellTag;

                                if (tag.CellType == CellType.Item && tag.ItemID == itemID)
                                {
                                    currentCell.Selected = true;
                                    dgvCTC.CurrentCell = currentCell;
                                    dgvCTC.FirstDisplayedCell = currentCell;

                                    // Returning from inside the try still runs the finally block,
                                    // so EndRedraw is always paired with BeginRedraw.
                                    return;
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

        #endregion

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
    }

    
}
