/*
 * Sets the toolbar and menus of a tax-return calculation view from `_thisCtcCalcOptions` and the
 * user's roles in `Program.Roles`, redraws the `dgvCTC` grid, and opens comment, attachment and
 * related-calculation views. `Workflow` first hides and disables every action button, then runs
 * one block per role, and each block turns on what that role may use in the current `State`. The
 * blocks run in a fixed order, and a later block can overwrite a button an earlier one set, so
 * their order decides the result for users with several roles. The comment and attachment dialogs
 * read the grid's current row, and `SelectCell` moves that selection to the button cell of a given
 * item. `CanApprove` asks the server whether approval can go ahead, and shows the reasons when it
 * cannot.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;

using Serilog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Mappings;
using RenveFen.Forms.Dialogs;
using RenveFen.Framework.Exceptions;
using RenveFen.Helpers.GridView;
using RenveFen.Reports.Logic;
using RenveFen.Reports.TaxReturn;
using RenveFen.Requests;
using RenveFen.Responses;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Workflows;

using Calculation = RenveFen.Helpers.Calculation;
using Utils = RenveFen.Helpers.Utils;


namespace RenveFen.UserControls.Calculations.TaxReturn {
    public partial class CTCControl : MappableControl {

        //BEGIN: TOGGLE_INTERFACE_ELEMENTS
        private void Workflow() {
            // The try/finally makes sure the toolbar layout is resumed even if reading an option
            // or setting a property throws partway through.
            try {
                // Layout is suspended so the many visibility changes below are applied together
                // rather than relaid one at a time.
                this.tsMain.SuspendLayout();
                this.royaltiesToolStripMenuItem.Visible = _thisCtcCalcOptions.RoyaltyAvailable;
                this.trialBalanceToolStripMenuItem.Visible = _thisCtcCalcOptions.TBAvailable;
                // The combined menus appear only for divisions, and combined RTC also needs
                // `AllowRoyalty`.
                this.combinedCTCToolStripMenuItem.Visible = ThisCompany.IsDivision;
                this.combinedRTCToolStripMenuItem.Visible = ThisCompany.IsDivision && _thisCtcCalcOptions.AllowRoyalty;
                this.txtState.Text = _thisCtcCalcOptions.State;

                // Every action button starts hidden and disabled, so the role blocks below only
                // switch on what applies, and a user with none of the checked roles sees none of
                // them.
                this.btnAddNew.Visible = false;
                this.btnAddNew.Enabled = false;
                this.btnDelete.Visible = false;
                this.btnDelete.Enabled = false;
                this.btnUp.Visible = false;
                this.btnUp.Enabled = false;
                this.btnDown.Visible = false;
                this.btnDown.Enabled = false;
                this.btnAddComment.Visible = false;
                this.btnAttachFile.Visible = false;
				this.btnCalculationDocuments.Visible = false;
				this.tssPrepare.Visible = false;
                this.btnSubmitReview.Visible = false;
                this.btnSubmitReview.Enabled = false;
                this.btnSubmitApproval.Visible = false;
                this.btnSubmitApproval.Enabled = false;
                this.tssReview.Visible = false;
                this.btnReviewComments.Visible = false;
                this.tssApprove.Visible = false;
                this.btnReviewed.Visible = false;
                this.btnReviewed.Enabled = false;
                this.btnApprove.Visible = false;
                this.btnApprove.Enabled = false;
                this.btnReject.Visible = false;
                this.btnReject.Enabled = false;
                this.tssTaxRate.Visible = false;
                this.btnChange.Visible = false;
                this.btnChange.Enabled = false;
                this.btnRate.Visible = false;
                this.btnRate.Enabled = false;
                // The FC button's enabled state follows `AllowFC` for every role, and its
                // visibility is not changed here.
                this.btnFC.Enabled = this._thisCtcCalcOptions.AllowFC;
                // allow TRY de calculation only for designated entities.
                this.tsbTryDeCalc.Visible = this._thisCtcCalcOptions.IsDesignatedEntity;
                // In any of these four states the TRY de calculation button stays visible but
                // disabled; for example, State "Reviewed" disables it and "New" enables it.
                List<string> noneditableStates = new List<string> { "Approved", "Audited", "Locked", "Reviewed" };
                this.tsbTryDeCalc.Enabled = !noneditableStates.Contains(_thisCtcCalcOptions.State);

                // The role blocks below read `Editable` to decide whether editing and rate buttons
                // are offered.
                this.Editable = _thisCtcCalcOptions.Editable;
                bool reviewStage = _thisCtcCalcOptions.IncludeReviewStage;
                // The roles are checked one after another, not as alternatives. Buttons set to
                // true only add to what earlier blocks showed, but buttons assigned from a
                // condition replace the earlier value.
                if (Program.Roles.Contains("Preparer (Capture Only)")) {
                    // Worked case: with a review stage and State "New", Submit Review is shown and
                    // Submit Approval hidden; without a review stage and State "New", Submit
                    // Review is hidden and Submit Approval shown.
                    this.btnSubmitReview.Visible =	this.btnSubmitReview.Enabled =		(reviewStage && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
                    this.btnSubmitApproval.Visible =this.btnSubmitApproval.Enabled =	(reviewStage && _thisCtcCalcOptions.State == "Reviewed") || (!reviewStage && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
                    // The review separator is shown for this role whether or not the calculation
                    // is editable.
                    this.tssReview.Visible = true;
                    // Capture-only preparers get comments, attachments and documents, but never
                    // the row editing or tax rate buttons.
                    if (this.Editable) {
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
						this.btnCalculationDocuments.Visible = true;
						this.tssPrepare.Visible = true;
                        if (_thisCtcCalcOptions.AllowReviewComments) {
                            this.tssReview.Visible = true;
                            this.btnReviewComments.Visible = true;
                        }
                    }
                }
                // Same submit rules as the capture-only preparer; when editable it also shows the
                // row and rate buttons. Add, delete, up and down are only made visible here, and
                // their `Enabled` stays false from the reset above.
                if (Program.Roles.Contains("Preparer")) {
                    this.btnSubmitReview.Visible =		this.btnSubmitReview.Enabled =		(reviewStage && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
                    this.btnSubmitApproval.Visible =	this.btnSubmitApproval.Enabled =	(reviewStage && _thisCtcCalcOptions.State == "Reviewed") || (!reviewStage && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
                    this.tssReview.Visible = true;
                    if (this.Editable) {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
						this.btnCalculationDocuments.Visible = true;
						this.tssPrepare.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;

                        if (_thisCtcCalcOptions.AllowReviewComments) {
                            this.tssReview.Visible = true;
                            this.btnReviewComments.Visible = true;
                        }
                    }
                }
                if (Program.Roles.Contains("Reviewer")) {
                    // Overwrites any preparer result: a reviewer may submit for approval in State
                    // "Reviewed" even when a review stage is included, or in "New"/"Needs
                    // Adjustments" when there is no review stage.
                    this.btnSubmitApproval.Visible =	this.btnSubmitApproval.Enabled =	_thisCtcCalcOptions.State == "Reviewed" || (!reviewStage && (_thisCtcCalcOptions.State == "New" || _thisCtcCalcOptions.State == "Needs Adjustments"));
                    // Marking as reviewed is offered only while a review has been requested.
                    this.btnReviewed.Visible =			this.btnReviewed.Enabled =			_thisCtcCalcOptions.State == "Review Requested";
                    this.tssReview.Visible = true;
                    this.btnReviewComments.Visible = true;
                    this.tssApprove.Visible = true;
                    // Reject is offered both before and after the review is marked.
                    this.btnReject.Visible =			this.btnReject.Enabled =			_thisCtcCalcOptions.State == "Review Requested" || _thisCtcCalcOptions.State == "Reviewed";
                    if (this.Editable) {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
						this.btnCalculationDocuments.Visible = true;
						this.tssPrepare.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;
                    }
                }
                if (Program.Roles.Contains("Approver")) {
                    this.tssApprove.Visible = true;
                    // Approve and Reject are each offered in "Approval Requested" or "Reviewed".
                    // Because this runs after the reviewer block, a user with both roles in
                    // "Review Requested" ends with Reject hidden.
                    this.btnApprove.Visible =		this.btnApprove.Enabled =			_thisCtcCalcOptions.State == "Approval Requested" || _thisCtcCalcOptions.State == "Reviewed";
                    this.btnReject.Visible =		this.btnReject.Enabled =			_thisCtcCalcOptions.State == "Approval Requested" || _thisCtcCalcOptions.State == "Reviewed";
                    if (Editable) {
                        this.btnAddNew.Visible = true;
                        this.btnDelete.Visible = true;
                        this.btnUp.Visible = true;
                        this.btnDown.Visible = true;
                        this.btnAddComment.Visible = true;
                        this.btnAttachFile.Visible = true;
						this.btnCalculationDocuments.Visible = true;
						this.tssPrepare.Visible = true;
                        this.tssReview.Visible = true;
                        this.btnReviewComments.Visible = true;
                        this.tssApprove.Visible = true;
                        this.tssTaxRate.Visible = true;
                        this.btnChange.Visible = true;
                        this.btnChange.Enabled = true;
                        this.btnRate.Visible = true;
                        this.btnRate.Enabled = true;
                    }
                }
                // External reviewers get comment, attachment and review-comment access only on
                // approved calculations, regardless of `Editable`.
                if (Program.Roles.Contains("External Reviewer") && _thisCtcCalcOptions.State == "Approved") {
                    this.btnAddComment.Visible = true;
                    this.btnAttachFile.Visible = true;
					this.btnCalculationDocuments.Visible = true;
					this.tssReview.Visible = true;
                    this.btnReviewComments.Visible = true;
                }
                // Runs after all role blocks so that, for a rolled-back calculation, the row
                // editing buttons end hidden whatever role granted them.
                if (_thisCtcCalcOptions.RolledBack) {
                    this.btnAddNew.Visible = false;
                    this.btnDelete.Visible = false;
                    this.btnUp.Visible = false;
                    this.btnDown.Visible = false;
                }
            } finally {
                // Applies all the queued visibility changes in one layout pass.
                this.tsMain.ResumeLayout();
            }
        }
        //END: TOGGLE_INTERFACE_ELEMENTS
        private void PopulateGrid(bool doRedraw = true) {
            // Redraws `dgvCTC` through the base control; `doRedraw` is passed through, and the
            // third argument is always false from here.
            try {
                DrawGrid(
                        this.dgvCTC,
                        doRedraw,
                        false
                );
                // After a full redraw the row editing buttons are disabled; with `doRedraw` false
                // their enabled state is left unchanged.
                if (doRedraw) {
                    this.btnAddNew.Enabled = false;
                    this.btnDelete.Enabled = false;
                    this.btnUp.Enabled = false;
                    this.btnDown.Enabled = false;
                }
            }
            catch { throw; }
        }
        private void LaunchCommentDialog() {
            // Needs a current row whose Tag is a `Row` with a `CalculationGroup` value; its group
            // and item identify what the comments belong to.
            RenveFen.Data.Grid.Row thisRow = this.dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;

            // The dialog is modal and owned by this control, and is scoped to this company, this
            // calculation and type "CTC".
            new TRComments {
                    CurrentCompanyID =		this.CurrentCompanyID,
                    CurrentCalculationID =	this.CalculationID,
                    CurrentCalculationType ="CTC",
                    CurrentCalculationGroupID =	thisRow.CalculationGroup.Value,
                    CurrentCalculationItemID =	thisRow.CalculationItem,
             }.ShowDialog(this);
        }
        /// <summary>
        /// Mirrors the comment dialog: the same current-row precondition and the same scope, but
        /// opens attachments.
        /// </summary>
        private void LaunchAttachmentDialog() {
            RenveFen.Data.Grid.Row thisRow = this.dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;

            new TRAttachments {
						CurrentCompanyID =		this.CurrentCompanyID,
						CurrentCalculationID =	this.CalculationID,
						CurrentCalculationType ="CTC",
						CurrentCalculationGroupID =	thisRow.CalculationGroup.Value,
						CurrentCalculationItemID =	thisRow.CalculationItem,
			}.ShowDialog(this);
        }

        private bool CanApprove() {
            // Posts the calculation ID as "TRYearID" together with the lock info; the server
            // answers with a `CalculationApproval` value.
            CalculationApproval approval = Utils.ServerPostCall<CalculationApproval>("TRCTC/CanApprove", new Dictionary<string, object> {
                { "TRYearID", this.CalculationID },
                { "LockInfo", this.LockInfo }
            });
            // `None` means nothing blocks approval, so no message is shown.
            if (approval == CalculationApproval.None)
                return true;

            // Expands the returned value into the messages to list.
            List<string> messages = CalculationApprovalMessage.GetAll(approval);
            // Builds one message: a heading line, then each item prefixed with "\n- ", shown in a
            // single warning box before returning false.
            StringBuilder sb = new StringBuilder()
                .AppendLine("The following items need to be addressed before the calculation can be approved:")
                .AppendSequence(messages, (sb2, message) => sb2.AppendFormattedLine("\n- {0}", message));
            XtraMessageBox.Show(this, sb.ToString(), "Cannot approve calculation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        private void SelectCell(long itemID) {
            // Does nothing while the grid is already redrawing, so this never opens a nested
            // redraw.
            if (this.dgvCTC.Redrawing)
                return;
            this.dgvCTC.BeginRedraw();
            try {
                // Clears the existing selection so that only the found cell ends up selected; if
                // no cell matches, the grid is left with nothing selected.
                foreach (DataGridViewCell cell in this.dgvCTC.SelectedCells)
                    cell.Selected = false;

                // Scans row by row, left to right, and stops at the first match, so if several
                // button cells share the ID the top-left one wins.
                for (int r = 0; r < this.dgvCTC.Rows.Count; ++r) {
                    for (int c = 0; c < this.dgvCTC.Columns.Count; ++c) {
                        DataGridViewCell cell = this.dgvCTC.Rows[r].Cells[c];
                        // Cells without a tag carry no item and are skipped.
                        if (cell == null || cell.Tag == null)
                            continue;

                        CellTag tag = cell.Tag as CellTag;
                        // Only button cells are matched, so other cells tagged with the same item
                        // ID are ignored.
                        if (tag.CellType == CellType.BUTTON && tag.ItemID == itemID) {
                            cell.Selected = true;
                            this.dgvCTC.CurrentCell = cell;
                            // Makes the found cell current and scrolls it to the first displayed
                            // position.
                            this.dgvCTC.FirstDisplayedCell = cell;
                            // Returning here still runs the finally block, so `EndRedraw` always
                            // pairs with `BeginRedraw`.
                            return;
                        }
                    }
                }
            }
            finally {
                this.dgvCTC.EndRedraw();
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Opens RTC for the same company and calculation under the current lock ID; any
                // failure is reported at medium severity and not rethrown from the click handler.
                Program.MainTCForm.ShowTRRTC(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Same pattern as the RTC item, but opens DTC.
                Program.MainTCForm.ShowTRDTC(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Unlike the other two menu items, this also passes the company groups and the
                // tax-return year's start and end dates.
                Program.MainTCForm.ShowTRCombinedCTC(this.CurrentCompanyID, this.CalculationID, this.ThisCompanyGroups, this.ThisTRYear.StartDate, this.ThisTRYear.EndDate, this.ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
