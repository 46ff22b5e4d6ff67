/*
 * Configures the RTL calculation screen's toolbar from the calculation options, the user's roles,
 * whether the RTL is accepted and whether the next calculation is locked. It also redraws the RTL
 * grid, selects the cell of a given item, and handles menu items that open related calculation
 * views through Program.MainTCForm. Workflow first hides the editing and workflow buttons, then
 * lets each matching role block switch them back on. A rolled-back calculation then hides the
 * tax-year buttons again. Each menu handler passes the current company and either the tax period
 * with ThisLock.ID or the calculation ID, and sends any exception to Program.HandleError.
 */
using DevExpress.XtraPrinting;
using Exceptionless.DateTimeExtensions;
using SourceGrid;
using SourceGrid.Cells;
using System;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        #region Functions

        /// <summary>
        /// Rebuilds the toolbar state from scratch on each call, so it can be rerun whenever
        /// options, roles or acceptance change. The role blocks only ever set items to visible or
        /// enabled, so a user holding several roles gets the combined set of buttons. For example,
        /// a Reviewer on an editable, accepted RTL whose next calculation is not locked ends with
        /// Add, Delete, Review Comment, Add Item and Delete Item, but no Accept or tax-year
        /// buttons.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout is suspended while many items change and resumed in the finally block, so
                // an exception part way through cannot leave the strip suspended.
                tsMain.SuspendLayout();

                #region Set Visiblity based on options
                // Groups and GL recon stay in the menu but are greyed out when unavailable,
                // whereas CBC and trial balance are hidden entirely.
                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                cbcToolStripMenuItem.Visible = ThisCalcOptions.CBCAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                txtState.Text = ThisCalcOptions.State;
                #endregion

                #region Set default visibility of items
                // Every button the role blocks may turn on starts hidden, and Accept also starts
                // disabled, so a rerun cannot keep buttons from a previous state. Enabled is reset
                // only for Accept.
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
                #endregion

                // Every role block except the two review-comment grants further down requires this
                // flag, so a non-editable calculation shows none of the add, delete or accept
                // buttons.
                Editable = ThisCalcOptions.Editable;

                #region Preparer (Capture Only)

                // Capture-only preparers get only Accept, while the RTL is unaccepted, and review
                // comments when the options allow them. They get no add or delete buttons.
                if ((Program.Roles.Contains("Preparer (Capture Only)")) && (Editable))
                {
                    if (!ThisRTL.Accepted)
                    {
                        tssAccept.Visible = true;
                        btnAccept.Visible = true;
                        btnAccept.Enabled = true;
                    }
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                #endregion

                #region Preparer

                if ((Program.Roles.Contains("Preparer")) && (Editable))
                {
                    btnAdd.Visible = true;
                    btnAdd.Enabled = true;
                    btnDelete.Visible = true;
                    btnDelete.Enabled = true;
                    // An unaccepted RTL allows tax-year and item changes plus Accept. An accepted
                    // one allows only item add and delete. In both cases these buttons need the
                    // next calculation not to be in the "Locked" state, but Accept does not.
                    if (!ThisRTL.Accepted)
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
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
                    else
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
                            btnAddItem.Visible = true;
                            btnDeleteItem.Visible = true;
                        }
                    }
                    // Unlike Reviewer and Approver, a Preparer sees review comments only when the
                    // options allow them.
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                #endregion

                #region Reviewer

                // Same button rules as Preparer, except that review comments are always shown
                // regardless of AllowReviewComments.
                if ((Program.Roles.Contains("Reviewer")) && (Editable))
                {
                    btnAdd.Visible = true;
                    btnAdd.Enabled = true;
                    btnDelete.Visible = true;
                    btnDelete.Enabled = true;
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                    if (!ThisRTL.Accepted)
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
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
                    else
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
                            btnAddItem.Visible = true;
                            btnDeleteItem.Visible = true;
                        }
                    }
                }

                #endregion

                #region Approver

                if ((Program.Roles.Contains("Approver")) && (Editable))
                {
                    btnAdd.Visible = true;
                    btnAdd.Enabled = true;
                    btnDelete.Visible = true;
                    btnDelete.Enabled = true;
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                    if (!ThisRTL.Accepted)
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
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
                    else
                    {
                        if (NextCalculation.StateName != "Locked")
                        {
                            btnAddItem.Visible = true;
                            btnDeleteItem.Visible = true;
                        }
                    }
                }

                // This grant and the External Reviewer one below do not check Editable, so these
                // users can comment even when the calculation is otherwise read-only.
                if ((Program.Roles.Contains("Approver")) && (ThisCalcOptions.State == "Reviewed"))
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                #endregion

                #region External Reviewer (Post Approver)

                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                #endregion

                #region Rolled Back

                // Runs after all role blocks, so a rolled-back calculation hides the tax-year
                // buttons whatever the roles granted. Item add and delete remain as the roles set
                // them.
                if (ThisCalcOptions.RolledBack)
                {
                    btnAddTaxYear.Visible = false;
                    tssAddTaxYear.Visible = false;
                    btnDeleteTaxYear.Visible = false;
                    tssDeleteTaxYear.Visible = false;
                }

                #endregion
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Draws dgvRTL through DrawGrid, passing doRedraw through and false as the third argument.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvRTL, doRedraw, false);

            // After a full redraw the tax-year add and delete buttons are disabled. Workflow sets
            // only their visibility, so they stay disabled until other code enables them.
            if (doRedraw)
            {
                btnAddTaxYear.Enabled = false;
                btnDeleteTaxYear.Enabled = false;
            }
        }

        /// <summary>
        /// Selects and scrolls to the first Item-type cell whose tag ItemID equals itemID, scanning
        /// row by row and then column by column. If the grid is already redrawing, the call does
        /// nothing at all.
        /// </summary>
        private void SelectCell(long itemID)
        {
            if (!dgvRTL.Redrawing)
            {
                dgvRTL.BeginRedraw();

                // The early return on a match still passes through finally, so EndRedraw is always
                // paired with BeginRedraw.
                try
                {
                    // The previous selection is cleared before the scan, so if no cell matches the
                    // grid is left with nothing selected.
                    foreach (var cell in dgvRTL.SelectedCells)
                    {
                        ((DataGridViewCell)cell).Selected = false;
                    }

                    for (int r = 0; r < dgvRTL.Rows.Count; r++)
                    {
                        for (int c = 0; c < dgvRTL.Columns.Count; c++)
                        {
                            if (dgvRTL.Rows[r].Cells[c] != null)
                                if (dgvRTL.Rows[r].Cells[c].Tag != null)
                                    if ((dgvRTL.Rows[r].Cells[c].Tag as CellTag).CellType == CellType.Item)
                                    {
                                        // ItemID is nullable, and a null ID never equals a long,
                                        // so cells without an item ID are skipped.
                                        long? index = (dgvRTL.Rows[r].Cells[c].Tag as CellTag).ItemID;
                                        if (index == itemID)
                                        {
                                            dgvRTL.Rows[r].Cells[c].Selected = true;
                                            dgvRTL.CurrentCell = dgvRTL.Rows[r].Cells[c];
                                            // Setting FirstDisplayedCell scrolls the matched cell
                                            // into view as well as making it current.
                                            dgvRTL.FirstDisplayedCell = dgvRTL.Rows[r].Cells[c];
                                            return;
                                        }
                                    }
                        }
                    }
                }
                finally
                {
                    dgvRTL.EndRedraw();
                }
            }
        }

        #endregion

        #region Assets

        /// <summary>
        /// The handlers in this region share one pattern: each catches any exception from opening
        /// the view and passes it to Program.HandleError, so it never leaves the click event. This
        /// one differs by passing the calculation ID instead of the tax period and lock ID.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Like most of the handlers below, passes the company, the tax period and
                // ThisLock.ID, so the opened view is tied to the same lock as this screen.
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Also passes whether opening balances have been entered on this calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This menu item opens the view through ShowCTL.
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Workflow disables this menu item when the options report GL reconciliation as
                // unavailable.
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Workflow hides this menu item when the options report the trial balance as
                // unavailable.
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the workbook for the current company and tax period under this screen's
                // lock.
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion
    }
}
