/*
 * Loads this DTC calculation from the server, sets up the toolbar from the user's roles and the
 * calculation options, redraws the grid, selects cells and opens related views from the menu.
 * LoadLists posts to the server and passes the reply to ParseReceivedXML. It then reads the
 * options and currencies back out of LocalData and calls Workflow, which depends on
 * ThisCalcOptions having just been set. Non-handler methods record a failure on their PerfSec
 * trace and rethrow it. The menu click handlers instead pass errors to Program.HandleError, so
 * exceptions do not escape the click event.
 */
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using RenveFen.Controller;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Filters;
using RenveFen.Data.Updates;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Exports;
using RenveFen.Framework.Tracer;
using RenveFen.Globalisation;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        #region Methods

        /// <summary>
        /// Runs only when the current options report that mapping is required, and recalculates
        /// only if the mapping dialog says something changed. ThisCalcOptions must be a
        /// MappingCalcOptions, or the cast throws and the exception is traced and rethrown.
        /// </summary>
        internal void CheckMapping()
        {
            // The PerfSec scope wraps the whole method, so psi.Errored can attach the exception to
            // this trace before it is rethrown to the caller.
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }))
            {
                try
                {
                    if (((MappingCalcOptions) ThisCalcOptions).MappingRequired)
                    {
                        var dtcMapping = new DTCMapping
                        {
                            CurrentCompanyID = CurrentCompanyID,
                            CurrentTaxPeriodID = CurrentTaxPeriodID
                        };
                        // ShowDialog blocks until the dialog closes, so ChangesMade is read only
                        // after the user has finished mapping.
                        dtcMapping.ShowDialog(this);
                        if (dtcMapping.ChangesMade) ForceRecalculateAndRefresh();
                    }
                }
                catch (Exception ex)
                {
                    psi.Errored(new[] { new KeyValuePair<string, object>("$exception", ex) });
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends the tax period, the recalculation flag, the foreign-currency display flag, the
        /// lock info and the user's roles in one request. It then refreshes the control state from
        /// the reply. Workflow runs last because it reads the ThisCalcOptions assigned here.
        /// </summary>
        private void LoadLists(bool forceRecalculate = false)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "forceRecalculate", forceRecalculate))
            {
                try
                {
                    ParseReceivedXML(Utils.ServerPostCall<string>("DTC/GetDTXML", new Dictionary<string, object>()
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID},
                        { "ForceRecalculate", forceRecalculate },
                        { "ShowFC", _showFC },
                        { nameof(LockInfo), LockInfo },
                        { nameof(Program.Roles), Program.Roles },
                    }));
                    // LockInfo has already gone into the request above, so the ID assigned here is
                    // the one that later requests carry.
                    LockInfo.LockID = ThisLock.ID;
                    // These are direct casts, so a LocalData entry of another type throws
                    // InvalidCastException, which is traced and rethrown.
                    ThisCalcOptions = (DTCCalcOptions) LocalData["CalcOptions"];
                    // The calculation is identified by the tax period ID, not by a separate
                    // calculation key.
                    CalculationID = CurrentTaxPeriodID;
                    ThisLC = (Currency) LocalData["LocalCurrency"];
                    ThisFC = (Currency) LocalData["FunctionalCurrency"];
                    Workflow();
                }
                catch (Exception ex)
                {
                    psi.Errored(new[] { new KeyValuePair<string, object>("$exception", ex) });
                    throw;
                }
            }
        }

        /// <summary>
        /// First resets every row-editing button to hidden and disabled, then checks each role on
        /// its own. Each role block only ever sets Visible to true, so a user with several roles
        /// sees the union of what each role grants. The RolledBack block at the end is the only
        /// later step that hides buttons again, and it overrides all role grants. The reset sets
        /// Enabled to false and no later step here turns it back on.
        /// </summary>
        private void Workflow()
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }))
            {
                try
                {
                    // Layout is suspended while dozens of items change, and the finally block
                    // resumes it even when one of the option casts throws.
                    tsMain.SuspendLayout();

                    // The group and GL recon items stay visible and are only greyed out, while the
                    // trial balance item is shown or hidden outright.
                    groupToolStripMenuItem.Enabled = ((GeneralCalcOptions) ThisCalcOptions).GroupsAvailable;
                    glReconToolStripMenuItem.Enabled = ((GeneralCalcOptions) ThisCalcOptions).GLRAvailable;
                    trialBalanceToolStripMenuItem.Visible = ((GeneralCalcOptions) ThisCalcOptions).TBAvailable;

                    txtState.Text = ((BaseCalcOptions) ThisCalcOptions).State;
                    // The orange highlight flags pending mapping work; otherwise the colour kept
                    // in _savedButtonBgColour is put back.
                    if (((MappingCalcOptions) ThisCalcOptions).MappingRequired)
                        btnMapping.BackColor = Color.Orange;
                    else
                        btnMapping.BackColor = _savedButtonBgColour;

                    // This baseline keeps buttons shown in an earlier pass from staying visible
                    // after a reload where the state or roles no longer allow them.
                    btnAddNew.Visible = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Visible = false;
                    btnDelete.Enabled = false;
                    btnSwap.Visible = false;
                    btnSwap.Enabled = false;
                    btnUp.Visible = false;
                    btnUp.Enabled = false;
                    btnDown.Visible = false;
                    btnDown.Enabled = false;
                    btnNM.Visible = false;
                    btnNM.Enabled = false;
                    tssReview.Visible = false;
                    btnReviewComment.Visible = false;
                    tssRate.Visible = false;
                    btnRate.Visible = false;
                    btnRate.Enabled = false;
                    btnStatus.Visible = false;
                    btnStatus.Enabled = false;
                    tssAdjustment.Visible = false;
                    btnAdjustment.Visible = false;
                    btnAdjustment.Enabled = false;
                    tssSplit.Visible = false;
                    btnSplit.Visible = false;
                    btnSplit.Enabled = false;
                    tssFCA.Visible = false;
                    btnFCA.Visible = false;
                    btnFCA.Enabled = false;
                    // Only btnFC's Enabled is set here and its Visible is left alone, which
                    // matters because btnNM's visibility below checks both.
                    btnFC.Enabled = ((GeneralCalcOptions) ThisCalcOptions).AllowFC;

                    royaltiesToolStripMenuItem.Visible = ((GeneralCalcOptions) ThisCalcOptions).RoyaltyAvailable;

                    Editable = ((BaseCalcOptions) ThisCalcOptions).Editable;

                    // A capture-only preparer gets the rate, status and adjustment buttons, plus
                    // the currency-adjustment and review-comment buttons when the options allow
                    // them. Add, delete, swap, up, down, NM and split stay hidden.
                    if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                    {
                        tssRate.Visible = true;
                        btnRate.Visible = true;

                        btnStatus.Visible = true;

                        tssAdjustment.Visible = true;
                        btnAdjustment.Visible = true;

                        if (!((GeneralCalcOptions) ThisCalcOptions).NewFCValid)
                        {
                            tssFCA.Visible = true;
                            btnFCA.Visible = true;
                        }

                        if (((GeneralCalcOptions) ThisCalcOptions).AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }

                    // A preparer gets the full set of row-editing buttons and split on top of the
                    // capture-only set, but still sees review comments only when
                    // AllowReviewComments is true.
                    if (Program.Roles.Contains("Preparer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                        // For example, when AllowFC is false, btnFC is disabled above, so this
                        // evaluates to false and NM stays hidden.
                        btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                        tssRate.Visible = true;
                        btnRate.Visible = true;

                        btnStatus.Visible = true;

                        tssAdjustment.Visible = true;
                        btnAdjustment.Visible = true;

                        tssSplit.Visible = true;
                        btnSplit.Visible = true;

                        if (!((GeneralCalcOptions) ThisCalcOptions).NewFCValid)
                        {
                            tssFCA.Visible = true;
                            btnFCA.Visible = true;
                        }

                        if (((GeneralCalcOptions) ThisCalcOptions).AllowReviewComments)
                        {
                            tssReview.Visible = true;
                            btnReviewComment.Visible = true;
                        }
                    }

                    // The reviewer set matches the preparer set, except that review comments are
                    // shown whether or not AllowReviewComments is true.
                    if (Program.Roles.Contains("Reviewer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                        btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;

                        tssRate.Visible = true;
                        btnRate.Visible = true;

                        btnStatus.Visible = true;

                        tssAdjustment.Visible = true;
                        btnAdjustment.Visible = true;

                        tssSplit.Visible = true;
                        btnSplit.Visible = true;

                        if (!((GeneralCalcOptions) ThisCalcOptions).NewFCValid)
                        {
                            tssFCA.Visible = true;
                            btnFCA.Visible = true;
                        }
                    }

                    // The approver block grants exactly the same buttons as the reviewer block.
                    if (Program.Roles.Contains("Approver") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        btnSwap.Visible = true;
                        btnUp.Visible = true;
                        btnDown.Visible = true;
                        btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;

                        tssRate.Visible = true;
                        btnRate.Visible = true;

                        btnStatus.Visible = true;

                        tssAdjustment.Visible = true;
                        btnAdjustment.Visible = true;

                        tssSplit.Visible = true;
                        btnSplit.Visible = true;

                        if (!((GeneralCalcOptions) ThisCalcOptions).NewFCValid)
                        {
                            tssFCA.Visible = true;
                            btnFCA.Visible = true;
                        }
                    }

                    // These two checks do not require Editable, so an approver on a "Reviewed"
                    // calculation or an external reviewer on an "Approved" one can comment on a
                    // locked calculation. The state comparison is an exact, case-sensitive string
                    // match.
                    if (Program.Roles.Contains("Approver") && ((BaseCalcOptions) ThisCalcOptions).State == "Reviewed")
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    if (Program.Roles.Contains("External Reviewer") && ((BaseCalcOptions) ThisCalcOptions).State == "Approved")
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }

                    // A rolled-back calculation hides tssGo and all row-editing buttons whatever
                    // the roles granted. Rate, status, adjustment, split, currency adjustment and
                    // review comment keep the visibility set above.
                    if (((GeneralCalcOptions) ThisCalcOptions).RolledBack)
                    {
                        tssGo.Visible = false;

                        btnAddNew.Visible = false;
                        btnAddNew.Enabled = false;
                        btnDelete.Visible = false;
                        btnDelete.Enabled = false;
                        btnSwap.Visible = false;
                        btnSwap.Enabled = false;
                        btnUp.Visible = false;
                        btnUp.Enabled = false;
                        btnDown.Visible = false;
                        btnDown.Enabled = false;
                        btnNM.Visible = false;
                        btnNM.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    psi.Errored(new[] { new KeyValuePair<string, object>("$exception", ex) });
                    throw;
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// DrawGrid receives doRedraw as given. Only a full redraw disables the selection-dependent
        /// buttons and unchecks NM, because the rows they acted on have been rebuilt. When doRedraw
        /// is false, the enabled states are kept, and visibility is never changed here.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "doRedraw", doRedraw))
            {
                try
                {
                    DrawGrid(dgvDTC, doRedraw);
                    if (doRedraw)
                    {
                        btnAddNew.Enabled = false;
                        btnDelete.Enabled = false;
                        btnSwap.Enabled = false;
                        btnUp.Enabled = false;
                        btnDown.Enabled = false;
                        btnNM.Enabled = false;
                        btnNM.Checked = false;
                        btnStatus.Enabled = false;
                        btnRate.Enabled = false;
                        btnAdjustment.Enabled = false;
                        btnSplit.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    psi.Errored(new[] { new KeyValuePair<string, object>("$exception", ex) });
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the first cell, scanning row by row and then column by column, whose tag marks a
        /// calculation field for itemID in the column the qualifier names. It selects that cell,
        /// makes it current and scrolls to it. "CCA" and "FCCCA" both map to the ClosingCA column
        /// and "CTB" maps to ClosingTB, so any other qualifier selects nothing. For example, itemID
        /// 42 with "FCCCA" selects item 42's ClosingCA cell. Nothing happens at all while the grid
        /// is already redrawing.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "itemID", itemID, "qualifier", qualifier))
            {
                try
                {
                    if (!dgvDTC.Redrawing)
                    {
                        dgvDTC.BeginRedraw();
                        try
                        {
                            // Clearing first means that afterwards only the target cell is
                            // selected, or no cell at all when nothing matches.
                            foreach (DataGridViewCell selCell in dgvDTC.SelectedCells) selCell.Selected = false;
                            for (var i = 0; i < dgvDTC.Rows.Count; i++)
                            for (var j = 0; j < dgvDTC.Columns.Count; j++)
                            {
                                var curCell = dgvDTC.Rows[i].Cells[j];
                                if (curCell != null && curCell.Tag != null)
                                {
                                    // Every non-null tag in this grid must be a CellTag, since the
                                    // result of the as-cast is used without a null check.
                                    var curTag = curCell.Tag as CellTag;
                                    if (curTag.CellType == CellType.CalcField && curTag.ItemID == itemID)
                                    {
                                        var curColumn = dgvDTC.Columns[j];
                                        var shouldSelect = false;
                                        switch (qualifier)
                                        {
                                            case "CCA":
                                            case "FCCCA":
                                                if (curColumn.Name == "ClosingCA") shouldSelect = true;
                                                break;
                                            case "CTB":
                                                if (curColumn.Name == "ClosingTB") shouldSelect = true;
                                                break;
                                        }

                                        if (shouldSelect)
                                        {
                                            curCell.Selected = true;
                                            dgvDTC.CurrentCell = curCell;
                                            // Setting FirstDisplayedCell scrolls the grid so the
                                            // selected cell is in view.
                                            dgvDTC.FirstDisplayedCell = curCell;
                                            // Returning here still runs the finally block, so
                                            // redrawing is ended on a match as well.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // EndRedraw pairs with the BeginRedraw above whether a cell matched,
                            // none did, or an exception was thrown.
                            dgvDTC.EndRedraw();
                        }
                    }
                }
                catch (Exception ex)
                {
                    psi.Errored(new[] { new KeyValuePair<string, object>("$exception", ex) });
                    throw;
                }
            }
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// This view is opened for the company and the loaded calculation's ID rather than for the
        /// tax period and lock that the other menu items pass.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
                }
                catch (Exception ex)
                {
                    // A failure opening the view is reported at medium severity and then
                    // swallowed, so the control stays usable.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        
        /// <summary>
        /// Each remaining menu item opens its own view for the same company, tax period and lock
        /// ID, and each handles errors in the same way.
        /// </summary>
        private void rtcToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        
        private void itlToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowITL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        
        private void rtlToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        
        private void reconToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        
        /// <summary>
        /// This item can only be clicked when Workflow enabled it from GLRAvailable.
        /// </summary>
        private void glReconToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var psi = _Tracer.PerfSec(new[] { Tuple.Create("traceLevel", "2") }, "sender", sender, "e", e))
            {
                try
                {
                    Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion
    }
}
