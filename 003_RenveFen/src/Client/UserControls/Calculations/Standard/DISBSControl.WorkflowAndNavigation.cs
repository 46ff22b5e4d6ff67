/*
 * Loads the DISBS calculation data from the server, sets up the toolbar and menus from the
 * returned calculation options and the user's roles, redraws the grid, selects a cell by item, and
 * opens related calculation screens. LoadLists posts the current tax period, view, split, currency
 * and type settings, and ParseReceivedXML fills LocalData. Options, views, mappings and currencies
 * are then read from LocalData before Workflow runs, and Workflow depends on those fields being
 * set first. Workflow hides every editing control, turns them back on per role, and finally hides
 * them again for a rolled-back calculation. The menu handlers pass the current company, tax period
 * or calculation, and lock to the main form, and report failures through Program.HandleError
 * instead of rethrowing.
 */
using DevExpress.Office.Utils;
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using System.Drawing;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using UnitsNet.Units;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : Base.MappableControl
    {
        private void LoadLists()
        {
            try
            {
                // ViewID falls back to 0 when ThisCalcOptions is null or is not a
                // MultiViewMappingCalcOptions. The returned string is handed straight to
                // ParseReceivedXML, whose results the following lines read out of LocalData.
                ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("DISBS/GetDISBSXML", new Dictionary<string, object>
                                                    {
                                                        { "TaxPeriodID", CurrentTaxPeriodID },
                                                        { "ViewID", (ThisCalcOptions as MultiViewMappingCalcOptions)?.CurrentViewId ?? 0 },
                                                        { "Split", _split },
                                                        { "CurrencyType", _curType },
                                                        { "ReportingCurrencyID", _reportingCurrencyID },
                                                        { "DISBSType", _disbsType },
                                                        { "LockInfo", LockInfo },
                                                        { "Roles", Program.Roles}
                                                    }));
                
                // The lock ID is copied into LockInfo only after the request, so the request
                // carries LockInfo as it stood before this line.
                LockInfo.LockID = ThisLock.ID;
                CalculationID = CurrentTaxPeriodID;
                // These are direct casts, so a stored value of another type throws
                // InvalidCastException, which leaves LoadLists through the rethrowing catch.
                ThisCalcOptions = (DISBSCalcOptions)LocalData["CalcOptions"];
                Views = (List<MultiViewItem>)LocalData["Views"];
                ViewGroupMappings = (List<ViewGroupMapping>)LocalData["ViewGroupMappings"];
                ThisLC = (Currency)LocalData["LocalCurrency"];
                ThisFC = (Currency)LocalData["FunctionalCurrency"];
                // Workflow has to come last because it reads ThisCalcOptions and Views, which are
                // assigned just above.
                Workflow();

            }
            catch (Exception)
            {
                throw;
            }

        }


        private void Workflow()
        {
            try
            {
                // Layout is suspended so the many visibility and colour changes below are laid out
                // once. The finally block resumes it even when the combo box fill throws.
                tsMain.SuspendLayout();

                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                // Show the View Mapping dropdown in orange if View Mapping required i.e. new Views (versions of the TB) in TP
                if (ThisCalcOptions.IsViewRequireMapping)
                    tscbViews.ComboBox.BackColor = System.Drawing.Color.Orange;
                else
                    tscbViews.ComboBox.BackColor = System.Drawing.Color.White;

                // Show Mapping button in orange if mapping is required
                if (ThisCalcOptions.MappingRequired)
                    (btnMapping).BackColor = System.Drawing.Color.Orange;
                else
                    (btnMapping).BackColor = this._SavedButtonBGColour;

                #region New Mapping Logic

                // Current Year Mapping Button
                if (ThisCalcOptions.CurrentYearMappingRequired)
                    currentYearMappingsToolStripMenuItem.BackColor = System.Drawing.Color.Orange;
                else
                    currentYearMappingsToolStripMenuItem.BackColor = this._SavedButtonBGColour;

                // Previous Year Mapping Button
                if (ThisCalcOptions.PreviousYearMappingAvailable)
                {
                    // The previous-year colour is chosen only when that mapping is available;
                    // otherwise the item is hidden, and this method never makes it visible again.
                    if (ThisCalcOptions.PreviousYearMappingRequired)
                        previousYearMappingsToolStripMenuItem.BackColor = System.Drawing.Color.Orange;
                    else
                        previousYearMappingsToolStripMenuItem.BackColor = this._SavedButtonBGColour;
                }
                else
                    previousYearMappingsToolStripMenuItem.Visible = false;


                #endregion


                // Editing Buttons
                btnAddNew.Visible = false;
                // All editing controls start hidden and disabled, and the role checks below only
                // switch them on. The role blocks make these four buttons visible but never enable
                // them, so they stay disabled here.
                btnAddNew.Enabled = false;
                btnDelete.Visible = false;
                btnDelete.Enabled = false;
                btnUp.Visible = false;
                btnUp.Enabled = false;
                btnDown.Visible = false;
                btnDown.Enabled = false;

                tssReview.Visible = false;
                btnReviewComment.Visible = false;

                editSplitItemsToolStripMenuItem.Visible = false;
                editSplitItemsToolStripMenuItem.Enabled = false;

                functionalCurrencyToolStripMenuItem.Enabled = ThisCalcOptions.AllowFC;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                // Every role block that shows editing controls requires Editable, so a
                // non-editable calculation shows none of them to any role.
                Editable = ThisCalcOptions.Editable;

                // A "Preparer (Capture Only)" user gets only the review controls, and only when
                // AllowReviewComments is true. Roles are checked independently, so a user holding
                // several roles gets the union of what each block turns on.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;

                    editSplitItemsToolStripMenuItem.Visible = true;
                    editSplitItemsToolStripMenuItem.Enabled = true;

                    // Unlike Reviewer and Approver, a Preparer sees the review controls only when
                    // the options allow review comments.
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    editSplitItemsToolStripMenuItem.Visible = true;
                    editSplitItemsToolStripMenuItem.Enabled = true;
                }

                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    editSplitItemsToolStripMenuItem.Visible = true;
                    editSplitItemsToolStripMenuItem.Enabled = true;
                }

                // These two checks ignore Editable: an Approver gets the review controls when
                // State is exactly "Reviewed", and an External Reviewer when it is exactly
                // "Approved". The comparison is case-sensitive string equality.
                if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                // This check runs after all the role blocks, so a rolled-back calculation hides
                // the editing controls for every role. The review controls are left as the role
                // blocks set them.
                if (ThisCalcOptions.RolledBack)
                {
                    btnAddNew.Visible = false;
                    btnDelete.Visible = false;
                    btnUp.Visible = false;
                    btnDown.Visible = false;

                    editSplitItemsToolStripMenuItem.Visible = false;
                    editSplitItemsToolStripMenuItem.Enabled = false;
                }

                // Fill the combo box
                tscbViews.Items.Clear();
                // Views must hold exactly one item whose ViewId equals CurrentViewId. If there are
                // none or there are duplicates, Single throws InvalidOperationException, and
                // layout is still resumed by the finally block.
                tscbViews.Items.AddRange(Views.ToArray());
                tscbViews.SelectedItem = Views.Single(x => x.ViewId == ThisCalcOptions.CurrentViewId);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            { tsMain.ResumeLayout(); }

        }

        private void PopulateGrid(bool doRedraw = true)
        {
            try
            {
                DrawGrid(dgvDISBS, doRedraw, false);
                // Only a full redraw disables the four editing buttons; when doRedraw is false
                // their state is left as it was.
                if (doRedraw)
                {
                    // Disable navigation buttons
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                }
            }
            catch (Exception)
            { throw; }
        }

        private void SelectCell(long itemID)
        {
            try
            {
                // When the grid is already redrawing, the search is skipped and the current
                // selection is left untouched.
                if (!dgvDISBS.Redrawing)
                {
                    dgvDISBS.BeginRedraw();
                    try
                    {
                        // The existing selection is cleared first so that only the target cell
                        // ends up selected. If no cell matches, the grid is left with nothing
                        // selected.
                        foreach (DataGridViewCell cell in dgvDISBS.SelectedCells)
                            cell.Selected = false;

                        // The scan is row by row, left to right, so the first matching row wins.
                        // For example, itemID 42 selects the "ThisYear" cell of the first row
                        // whose sheet cell there is tagged with ItemID 42.
                        for (int rowIndex = 0; rowIndex < dgvDISBS.Rows.Count; rowIndex++)
                            for (int columnIndex = 0; columnIndex < dgvDISBS.Columns.Count; columnIndex++)
                            {
                                DataGridViewCell cell = dgvDISBS.Rows[rowIndex].Cells[columnIndex];
                                if ((cell != null) && (cell.Tag != null))
                                {
                                    CellTag tag = cell.Tag as CellTag;
                                    if ((tag.CellType == CellType.SheetCell) && (tag.ItemID == itemID) && (dgvDISBS.Columns[columnIndex].Name == "ThisYear"))
                                    {
                                        cell.Selected = true;
                                        dgvDISBS.CurrentCell = cell;
                                        // Setting FirstDisplayedCell scrolls the grid so the
                                        // selected cell is in view.
                                        dgvDISBS.FirstDisplayedCell = cell;
                                        // Stop searching both loops
                                        return;
                                    }
                                }
                            }
                    }
                    finally
                    {
                        // EndRedraw is in a finally block, so it runs after the early return and
                        // after exceptions, and every BeginRedraw is matched.
                        dgvDISBS.EndRedraw();
                    }
                }
            }
            catch (Exception)
            { throw; }
        }

        #region Container Call Methods

        /// <summary>
        /// Each handler catches its own exceptions and reports them at Medium severity, so a failed
        /// open does not propagate out of the click event.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other handlers, this one passes the calculation's ID rather than the
                // tax period and does not pass the lock.
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID,ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This call also passes whether opening balances have been entered for the current
                // calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This item can only be clicked when GLRAvailable is true, because Workflow
                // disables it otherwise.
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion
    }
}
