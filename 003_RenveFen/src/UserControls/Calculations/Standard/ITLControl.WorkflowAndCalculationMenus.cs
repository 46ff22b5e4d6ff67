/*
 * Loads this control's ITL data from the server, keeps the calculation options, last accepted year
 * and both currencies, then sets which toolbar and menu items a user may see or use. The
 * visibility rules combine the user's roles, the Editable flag, whether the ITL is accepted, the
 * next calculation's state and the rolled-back flag. LoadLists reads LocalData only after
 * ParseReceivedXML has handled the server reply, and it calls Workflow last because Workflow reads
 * the options assigned just before it. The grid helpers redraw the grid and reselect a cell by
 * item ID, and the menu handlers open related screens through Program.MainTCForm, passing the
 * current company, tax period and lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard {
    public partial class ITLControl : MappableControl {
        #region Methods
        /// <summary>
        /// The request sends LockInfo before LockID is reassigned below, so the server sees the
        /// lock information as it stood before this call. The string reply goes straight to
        /// ParseReceivedXML.
        /// </summary>
        private void LoadLists() {
            ParseReceivedXML(Utils.ServerPostCall<String>("ITL/GetITLXML", new Dictionary<String, Object> { { "TaxPeriodID", CurrentTaxPeriodID }, { "ShowFC", _showFC }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } }));
            LockInfo.LockID = ThisLock.ID;
            CalculationID = CurrentTaxPeriodID;
            // These casts throw if a LocalData entry holds a different type, so the keys and types
            // must match what the parsed reply stores.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisLastAcceptedYear = (TaxYear)LocalData["LastAcceptedYear"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            // Workflow must come after ThisCalcOptions is assigned, because nearly every rule in
            // it reads those options.
            Workflow();
        }

        /// <summary>
        /// Every add, delete, review and accept control is first hidden, and then each matching
        /// role block only turns controls on. A user with several roles therefore gets the union of
        /// what those roles allow, except that the rolled-back check at the end hides the tax-year
        /// buttons whatever the roles. The finally block resumes layout on tsMain even if a rule
        /// throws.
        /// </summary>
        private void Workflow() {
            try {
                tsMain.SuspendLayout();
                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                // The journal item starts hidden on every call and is shown only for an accepted
                // ITL.
                journalToolStripMenuItem.Visible = false;
                if (ThisITL.IsAccepted) journalToolStripMenuItem.Visible = true;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                txtState.Text = ThisCalcOptions.State;
                // This reset gives the role blocks below a known starting point, so controls shown
                // on an earlier call do not stay visible when the rules no longer allow them.
                btnAdd.Visible = false;
                btnAddTaxYear.Visible = false;
                tssAddTaxYear.Visible = false;
                btnAddItem.Visible = false;
                btnDelete.Visible = false;
                btnDeleteTaxYear.Visible = false;
                tssDeleteTaxYear.Visible = false;
                btnDeleteItem.Visible = false;
                tssReview.Visible = false;
                btnReviewComment.Visible = false;
                tssAccept.Visible = false;
                btnAccept.Visible = false;
                btnAccept.Enabled = false;
                btnFC.Enabled = ThisCalcOptions.AllowFC;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                combinedITLToolStripMenuItem.Visible = ThisCompany.IsDivision;
                Editable = ThisCalcOptions.Editable;
                // A capture-only preparer gets no add or delete buttons. Accept is offered while
                // the ITL is unaccepted, whether or not it is editable, and review comments need
                // both Editable and AllowReviewComments.
                if (Program.Roles.Contains("Preparer (Capture Only)")) {
                    if (Editable) {
                        if (!ThisITL.IsAccepted) {
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                        if (ThisCalcOptions.AllowReviewComments) {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }
                    else {
                        if (!ThisITL.IsAccepted) {
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                    }
                }
                // For example, a Preparer with Editable true, an unaccepted ITL and a next
                // calculation in state "Locked" sees Add, Delete and Accept, but no tax-year or
                // item buttons. Once the ITL is accepted, only the item buttons can still appear,
                // and only while the next calculation is not locked.
                if (Program.Roles.Contains("Preparer")) {
                    if (Editable) {
                        btnAdd.Visible = true;
                        btnAdd.Enabled = true;
                        btnDelete.Visible = true;
                        btnDelete.Enabled = true;
                        if (!ThisITL.IsAccepted) {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddTaxYear.Visible = true;
                                tssAddTaxYear.Visible = true;
                                btnAddItem.Visible = true;
                                btnDeleteTaxYear.Visible = true;
                                tssDeleteTaxYear.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                        else {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddItem.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                        }
                        if (ThisCalcOptions.AllowReviewComments) {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }
                    else {
                        if (!ThisITL.IsAccepted) {
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                    }
                }
                // The Reviewer rules match the Preparer rules, except that review comments show
                // whenever the ITL is editable, without checking AllowReviewComments.
                if (Program.Roles.Contains("Reviewer")) {
                    if (Editable) {
                        btnAdd.Visible = true;
                        btnAdd.Enabled = true;
                        btnDelete.Visible = true;
                        btnDelete.Enabled = true;
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                        if (!ThisITL.IsAccepted) {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddTaxYear.Visible = true;
                                tssAddTaxYear.Visible = true;
                                btnAddItem.Visible = true;
                                btnDeleteTaxYear.Visible = true;
                                tssDeleteTaxYear.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                        else {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddItem.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                        }
                    }
                    else {
                        if (!ThisITL.IsAccepted) {
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                    }
                }
                // Approver gets the same editable rules as Reviewer.
                if (Program.Roles.Contains("Approver")) {
                    if (Editable) {
                        btnAdd.Visible = true;
                        btnAdd.Enabled = true;
                        btnDelete.Visible = true;
                        btnDelete.Enabled = true;
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                        if (!ThisITL.IsAccepted) {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddTaxYear.Visible = true;
                                tssAddTaxYear.Visible = true;
                                btnAddItem.Visible = true;
                                btnDeleteTaxYear.Visible = true;
                                tssDeleteTaxYear.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                        else {
                            if (NextCalculation.StateName != "Locked") {
                                btnAddItem.Visible = true;
                                btnDeleteItem.Visible = true;
                            }
                        }
                    }
                    else {
                        if (!ThisITL.IsAccepted) {
                            tssAccept.Visible = true;
                            btnAccept.Visible = true;
                            btnAccept.Enabled = true;
                        }
                    }
                }
                // An Approver also sees review comments once the state is "Reviewed", even when
                // the calculation is not editable.
                if (Program.Roles.Contains("Approver")) {
                    if (ThisCalcOptions.State == "Reviewed") {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }
                // An External Reviewer gets no editing controls, and sees review comments only in
                // the "Approved" state.
                if (Program.Roles.Contains("External Reviewer")) {
                    if (ThisCalcOptions.State == "Approved") {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }
                // For a rolled-back calculation the tax-year add and delete controls are hidden
                // last, which overrides every role above. The item add and delete buttons are left
                // as the roles set them.
                if (ThisCalcOptions.RolledBack) {
                    btnAddTaxYear.Visible = false;
                    tssAddTaxYear.Visible = false;
                    btnDeleteTaxYear.Visible = false;
                    tssDeleteTaxYear.Visible = false;
                }
            }
            finally {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// A redraw disables the tax-year buttons but leaves their visibility as Workflow set it,
        /// so something else has to enable them again.
        /// </summary>
        private void PopulateGrid(bool doRedraw) {
            DrawGrid(dgvITL, doRedraw);
            if (doRedraw) {
                btnAddTaxYear.Enabled = false;
                btnDeleteTaxYear.Enabled = false;
            }
        }

        /// <summary>
        /// Does nothing if the grid is already redrawing. Otherwise it clears the selection and
        /// scans row by row, then column by column. The first Amount cell whose ItemID matches is
        /// selected, made current and scrolled into view. If nothing matches, the grid is left with
        /// no selection.
        /// </summary>
        private void SelectCell(long itemID) {
            if (!dgvITL.Redrawing) {
                dgvITL.BeginRedraw();
                try {
                    foreach (DataGridViewCell c in dgvITL.SelectedCells) {
                        c.Selected = false;
                    }
                    for (int i = 0; i < dgvITL.Rows.Count; i++) {
                        for (int j = 0; j < dgvITL.Columns.Count; j++) {
                            DataGridViewCell cell = dgvITL.Rows[i].Cells[j];
                            if (cell != null && cell.Tag != null) {
                                // Any cell with a non-null Tag is treated as a CellTag. A Tag of
                                // another type yields null here and fails on the CellType check.
                                CellTag tag = cell.Tag as CellTag;
                                if (tag.CellType == CellType.Amount) {
                                    if (tag.ItemID == itemID) {
                                        cell.Selected = true;
                                        dgvITL.CurrentCell = cell;
                                        dgvITL.FirstDisplayedCell = cell;
                                        // Returning from inside the try still runs the finally
                                        // block, so EndRedraw pairs with BeginRedraw on every
                                        // path.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                finally {
                    dgvITL.EndRedraw();
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each menu handler catches any exception and passes it to Program.HandleError at Medium
        /// severity, so a screen that fails to open does not escape the click event. This one
        /// passes the calculation ID instead of the tax period, and no lock ID.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // The DTC screen also receives whether opening balances have been entered for this
                // calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void combinedITLToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Only the date part of the tax period's end date is passed, which drops any time
                // of day, along with the company's groups.
                Program.MainTCForm.ShowCombinedITL(CurrentCompanyID, CurrentTaxPeriodID, ThisCompanyGroups, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // RTL, Recon and GLR all take the same arguments: company, tax period and lock ID.
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// This item can only be clicked when Workflow enabled it from GLRAvailable.
        /// </summary>
        private void glReconToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex) {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion
    }
}
