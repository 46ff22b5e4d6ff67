/*
 * Fetches this control's data for the current tax period from the server, unpacks the calculation
 * options, views, view-group mappings and the local and functional currencies from LocalData, and
 * then sets the toolbar and menu state from those options and the user's roles. LoadLists has to
 * run before Workflow, because Workflow reads ThisCalcOptions and Views, which LoadLists assigns.
 * PopulateGrid redraws the grid, and SelectCell moves the selection to one item's ThisYear cell.
 * The menu click handlers open related screens through Program.MainTCForm and pass each failure to
 * Program.HandleError. Every method logs entry and exit at trace level 2 and rethrows whatever
 * escapes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        #region Methods
        /// <summary>
        /// Makes one server round trip, stores what it returns in the control's state, and then
        /// applies the UI rules. Any exception is logged and rethrown, so the caller decides how a
        /// failed load is shown.
        /// </summary>
        void LoadLists()
        {
            logger.TraceEnter(traceLevel: 2);
            try
            {
                // ViewID falls back to 0 when ThisCalcOptions is null or is not a
                // MultiViewMappingCalcOptions, which can be the case before the first load has
                // assigned the options. LockInfo is sent as it stands before the lock ID is copied
                // into it below.
                ParseReceivedXML(Utils.ServerPostCall<string>("DISBS/GetDISBSXML", new Dictionary<string, object>
                {
                    {"TaxPeriodID", CurrentTaxPeriodID},
                    {"ViewID", (ThisCalcOptions as MultiViewMappingCalcOptions)?.CurrentViewId??0},
                    {"Split", _split},
                    {"CurrencyType", _curType},
                    {"ReportingCurrencyID", _reportingCurrencyID},
                    {"DISBSType", _disbsType},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                }));
                // The lock ID is copied only after the request, so the LockInfo sent in the next
                // request carries the ID taken from ThisLock here.
                LockInfo.LockID = ThisLock.ID;
                CalculationID = CurrentTaxPeriodID;
                // This replaces the options object that supplied the ViewID above, so later calls
                // send the view ID the server returned. An entry of another type makes these casts
                // throw InvalidCastException.
                ThisCalcOptions = (DISBSCalcOptions)LocalData["CalcOptions"];

                Views = (List<MultiViewItem>)LocalData["Views"];
                ViewGroupMappings = (List<ViewGroupMapping>)LocalData["ViewGroupMappings"];
                ThisLC = (Currency)LocalData["LocalCurrency"];
                ThisFC = (Currency)LocalData["FunctionalCurrency"];

                // Called last because Workflow reads the options, the views and the current view
                // ID assigned just above.
                Workflow();
            }
            catch (Exception logException)
            {
                // A bare throw keeps the original stack trace after the failure has been logged.
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        /// <summary>
        /// Starts from a locked-down state and then grants controls role by role. A later grant
        /// never removes an earlier one, so a user with several roles gets the union of their
        /// rights, except for RolledBack, which strips the editing controls again at the end.
        /// </summary>
        void Workflow()
        {
            logger.TraceEnter(traceLevel: 2);
            try
            {
                try
                {
                    // The toolbar's layout is suspended here and resumed in the finally block. It
                    // lays out once after all the changes, and it is resumed even when the view
                    // lookup at the end throws.
                    tsMain.SuspendLayout();
                    groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                    glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                    trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;


                    //Colour the mapping button
                    if (ThisCalcOptions.MappingRequired)
                    {
                        // Orange marks that mapping is still required. _SavedButtonBGColour
                        // restores the default colour when a reload finds mapping done.
                        btnMapping.BackColor = System.Drawing.Color.Orange;
                    }
                    else
                    {
                        btnMapping.BackColor = this._SavedButtonBGColour;
                    }

                    //Colour the current year mapping button in the dropdown
                    if (ThisCalcOptions.CurrentYearMappingRequired)
                    {
                        currentYearMappingsToolStripMenuItem.BackColor = System.Drawing.Color.Orange;
                    }
                    else
                    {
                        currentYearMappingsToolStripMenuItem.BackColor = this._SavedButtonBGColour;
                    }

                    //Hide or colour the previous year mapping button in the dropdown
                    if (ThisCalcOptions.PreviousYearMappingAvailable)
                    {
                        if (ThisCalcOptions.PreviousYearMappingRequired)
                        {
                            previousYearMappingsToolStripMenuItem.BackColor = System.Drawing.Color.Orange;
                        }
                        else
                        {
                            previousYearMappingsToolStripMenuItem.BackColor = this._SavedButtonBGColour;
                        }
                    }
                    else
                    {
                        // When previous-year mapping is not available, the item is hidden and its
                        // colour is not touched.
                        previousYearMappingsToolStripMenuItem.Visible = false;
                    }

                    // Every editing and review control is first hidden, or hidden and disabled.
                    // The role blocks below set only Visible back for the four row buttons, so
                    // their Enabled state stays false as far as this method is concerned.
                    btnAddNew.Visible = false;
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

                    Editable = ThisCalcOptions.Editable;
                    // A capture-only preparer never gets the row-editing buttons, only the
                    // review-comment controls, and only when the calculation is editable and
                    // allows review comments.
                    if (Program.Roles.Contains("Preparer (Capture Only)"))
                    {
                        if (Editable && ThisCalcOptions.AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }
                    // A preparer on an editable calculation gets the row and split-item editing
                    // controls. The review controls appear only when AllowReviewComments is set.
                    if (Program.Roles.Contains("Preparer"))
                    {
                        if (Editable)
                        {
                            btnAddNew.Visible = true;
                            btnDelete.Visible = true;
                            btnUp.Visible = true;
                            btnDown.Visible = true;
                            editSplitItemsToolStripMenuItem.Visible = true;
                            editSplitItemsToolStripMenuItem.Enabled = true;
                            if (ThisCalcOptions.AllowReviewComments)
                            {
                                tssReview.Visible = true;
                                btnReviewComment.Visible = true;
                            }
                        }
                    }
                    // Unlike a preparer, a reviewer on an editable calculation sees the review
                    // controls whether or not AllowReviewComments is set.
                    if (Program.Roles.Contains("Reviewer"))
                    {
                        if (Editable)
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
                    }
                    if (Program.Roles.Contains("Approver"))
                    {
                        if (Editable)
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
                    }
                    // This is separate from the editable check above: an approver sees the review
                    // controls on a calculation in the "Reviewed" state even when it is not
                    // editable.
                    if (Program.Roles.Contains("Approver"))
                    {
                        if (ThisCalcOptions.State == "Reviewed")
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }
                    // An external reviewer gets only the review controls, and only at the
                    // "Approved" state. For example, State "Reviewed" leaves them hidden for this
                    // role.
                    if (Program.Roles.Contains("External Reviewer"))
                    {
                        if (ThisCalcOptions.State == "Approved")
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }
                    // A rolled-back calculation loses the row and split-item editing controls that
                    // any role granted. The review controls stay as the role checks left them.
                    if (ThisCalcOptions.RolledBack)
                    {
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                        btnUp.Visible = false;
                        btnDown.Visible = false;
                        editSplitItemsToolStripMenuItem.Visible = false;
                        editSplitItemsToolStripMenuItem.Enabled = false;
                    }
                    // The combo is refilled from Views on every call, and the item whose ViewId
                    // equals the options' CurrentViewId is selected. Single throws when no view
                    // matches, or when more than one matches. For example, views with IDs 1 and 2
                    // and a CurrentViewId of 3 throw, and the finally block still resumes layout.
                    // The cast throws when the options are not multi-view options.
                    tscbViews.Items.Clear();
                    tscbViews.Items.AddRange(Views.ToArray());
                    tscbViews.SelectedItem = Views.Single(x => x.ViewId == ((MultiViewMappingCalcOptions)ThisCalcOptions).CurrentViewId);
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        /// <summary>
        /// Passes the redraw flag to DrawGrid. After a full redraw the four row buttons are
        /// disabled. With doRedraw false, their Enabled state is left as it was.
        /// </summary>
        void PopulateGrid(bool doRedraw)
        {
            logger.TraceEnter(doRedraw, traceLevel: 2);
            try
            {
                DrawGrid(dgvDISBS, doRedraw);
                if (doRedraw)
                {
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        /// <summary>
        /// Selects the ThisYear cell of the item with the given ID and scrolls it into view. When
        /// the grid is already in a redraw, the method returns without changing the selection.
        /// </summary>
        void SelectCell(long itemID)
        {
            logger.TraceEnter(itemID, traceLevel: 2);
            try
            {
                if (!dgvDISBS.Redrawing)
                {
                    dgvDISBS.BeginRedraw();
                    try
                    {
                        // The existing selection is cleared first, so when no cell matches,
                        // nothing stays selected and CurrentCell is left unchanged.
                        foreach (var cell in dgvDISBS.SelectedCells)
                        {
                            (cell as DataGridViewCell).Selected = false;
                        }
                        bool found = false;
                        // The found flag ends the row loop, and break ends the column loop, so the
                        // scan stops at the first matching cell in row-major order.
                        for (int r = 0; r < dgvDISBS.Rows.Count && !found; r++)
                        {
                            for (int c = 0; c < dgvDISBS.Columns.Count; c++)
                            {
                                DataGridViewCell dgvc = dgvDISBS.Rows[r].Cells[c];
                                if (dgvc != null && dgvc.Tag != null)
                                {
                                    // Only cells tagged as Item rows can match. Header, total and
                                    // other cell types are skipped, as are cells with no tag.
                                    if ((dgvc.Tag as CellTag).CellType == CellType.Item)
                                    {
                                        var cellItemID = (dgvc.Tag as CellTag).ItemID;
                                        // An item appears in several columns, and only the
                                        // ThisYear column's cell is chosen. For example, an item
                                        // in row 4 with cells under several columns selects just
                                        // row 4's ThisYear cell.
                                        if (cellItemID == itemID && dgvDISBS.Columns[c].Name == "ThisYear")
                                        {
                                            dgvc.Selected = true;
                                            dgvDISBS.CurrentCell = dgvc;
                                            // Setting FirstDisplayedCell scrolls the grid so that
                                            // the chosen cell is the first one shown.
                                            dgvDISBS.FirstDisplayedCell = dgvc;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Ending the redraw in finally keeps the grid from staying in its redraw
                        // state when the scan throws.
                        dgvDISBS.EndRedraw();
                    }
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        #endregion

        #region Events


        /// <summary>
        /// Unlike the other handlers, this one passes the calculation's own ID rather than the tax
        /// period and lock IDs.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
                }
                catch (Exception exception)
                {
                    // The inner catch passes the error to Program.HandleError, so a failure to
                    // open the screen does not reach the outer catch. The outer catch logs and
                    // rethrows only what escapes from HandleError itself.
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // Passes the company, the tax period and the current lock ID, the same set
                    // that the ITL, RTL, recon and GL recon handlers below pass.
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // This call also passes whether opening balances have been entered for the
                    // calculation, in addition to the company, period and lock IDs.
                    Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // Failures to open the screen are handled by Program.HandleError, as in the
                    // handlers above.
                    Program.MainTCForm.ShowITL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // Passes the same company, period and lock arguments as the ITL handler.
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // Passes the same company, period and lock arguments as the ITL and RTL
                    // handlers.
                    Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.TraceEnter(sender, e, traceLevel: 2);
            try
            {
                try
                {
                    // Workflow enables this menu item only when the options report GLRAvailable,
                    // so the handler runs only in that case.
                    Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception);
                }
            }
            catch (Exception logException)
            {
                logger.TraceLeave(thrown: logException, traceLevel: 2);
                throw;
            }
            logger.TraceLeave(traceLevel: 2);
        }
        #endregion
    }
}
