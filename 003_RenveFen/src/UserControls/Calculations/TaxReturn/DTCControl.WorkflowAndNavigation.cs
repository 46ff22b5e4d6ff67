/*
 * Sets up the deferred tax control's toolbar from the calculation options and the user's roles,
 * redraws the grid, selects a cell by item and qualifier, opens related views from menu items, and
 * adds items through a dialog and a server post. Workflow starts by hiding every editing button,
 * then lets each matching role block make a set visible, then lets a rolled-back calculation hide
 * the structural ones again. PopulateGrid and Workflow both touch the same buttons: Workflow
 * decides visibility, while PopulateGrid only turns Enabled off after a redraw. Adding an item
 * reads the current grid row's Row tag to choose between linking an existing item and creating new
 * ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraSpreadsheet.Import;
using DevExpress.XtraSpreadsheet.Import.Xls;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.EventData;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Prepare;
using RenveFen.Helpers.RedrawHelpers;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        private void Workflow()
        {
            // The try/finally keeps tsMain's layout suspension paired with ResumeLayout even if
            // reading the options throws part way through.
            try
            {
                //Workflow tsMain
                tsMain.SuspendLayout();
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                txtState.Text = ThisCalcOptions.State;
                // An orange mapping button flags that mapping is required; otherwise the colour
                // saved in _savedButtonBgColour is put back, so a redraw after mapping clears the
                // highlight.
                if (ThisCalcOptions.MappingRequired)
                    btnMapping.BackColor = Color.Orange;
                else
                    btnMapping.BackColor = _savedButtonBgColour;
                // Every role-dependent button starts hidden and disabled, so the role blocks below
                // only ever add visibility. None of them sets Enabled back to true, so buttons
                // stay disabled when this method ends.
                btnAddNew.Visible = false; btnAddNew.Enabled = false;
                btnDelete.Visible = false; btnDelete.Enabled = false;
                btnSwap.Visible = false; btnSwap.Enabled = false;
                btnUp.Visible = false; btnUp.Enabled = false;
                btnDown.Visible = false; btnDown.Enabled = false;
                btnNM.Visible = false; btnNM.Enabled = false;
                tssReview.Visible = false; btnReviewComment.Visible = false;
                tssRate.Visible = false; btnRate.Visible = false; btnRate.Enabled = false;
                btnStatus.Visible = false; btnStatus.Enabled = false;
                tssAdjustment.Visible = false; btnAdjustment.Visible = false; btnAdjustment.Enabled = false;
                tssSplit.Visible = false; btnSplit.Visible = false; btnSplit.Enabled = false;
                // btnFC is not hidden like the others; it stays visible and only its Enabled state
                // follows AllowFC.
                btnFC.Enabled = ThisCalcOptions.AllowFC;

                Editable = ThisCalcOptions.Editable;

                // The role checks are independent, so a user with several roles gets the union of
                // their buttons. Capture-only preparers get rate, status and adjustment, but not
                // add, delete, swap, move or split, and review comments only when
                // AllowReviewComments is set.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    tssRate.Visible = true; btnRate.Visible = true; btnStatus.Visible = true;
                    tssAdjustment.Visible = true; btnAdjustment.Visible = true;
                    if (ThisCalcOptions.AllowReviewComments)
                    { tssReview.Visible = true; btnReviewComment.Visible = true; }
                }
                // Preparers also get the structural buttons and split; btnNM shows only when
                // AllowFC is true, and review comments still depend on AllowReviewComments.
                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true; btnDelete.Visible = true; btnSwap.Visible = true;
                    btnUp.Visible = true; btnDown.Visible = true; btnNM.Visible = ThisCalcOptions.AllowFC;
                    tssRate.Visible = true; btnRate.Visible = true; btnStatus.Visible = true;
                    tssAdjustment.Visible = true; btnAdjustment.Visible = true;
                    tssSplit.Visible = true; btnSplit.Visible = true;
                    if (ThisCalcOptions.AllowReviewComments)
                    { tssReview.Visible = true; btnReviewComment.Visible = true; }
                }
                // Reviewers and approvers get the same set as preparers, but review comments show
                // whether or not AllowReviewComments is set.
                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true; btnDelete.Visible = true; btnSwap.Visible = true;
                    btnUp.Visible = true; btnDown.Visible = true; btnNM.Visible = ThisCalcOptions.AllowFC;
                    tssReview.Visible = true; btnReviewComment.Visible = true;
                    tssRate.Visible = true; btnRate.Visible = true; btnStatus.Visible = true;
                    tssAdjustment.Visible = true; btnAdjustment.Visible = true;
                    tssSplit.Visible = true; btnSplit.Visible = true;
                }
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true; btnDelete.Visible = true; btnSwap.Visible = true;
                    btnUp.Visible = true; btnDown.Visible = true; btnNM.Visible = ThisCalcOptions.AllowFC;
                    tssReview.Visible = true; btnReviewComment.Visible = true;
                    tssRate.Visible = true; btnRate.Visible = true; btnStatus.Visible = true;
                    tssAdjustment.Visible = true; btnAdjustment.Visible = true;
                    tssSplit.Visible = true; btnSplit.Visible = true;
                }
                // These two checks do not test Editable, so an approver on a Reviewed calculation
                // or an external reviewer on an Approved one can comment even when the grid is
                // read-only.
                if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true; btnReviewComment.Visible = true;
                }
                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    tssReview.Visible = true; btnReviewComment.Visible = true;
                }
                // This runs last, so a rolled-back calculation hides tssGo and the structural
                // buttons whatever the roles granted; rate, status, adjustment, split and review
                // buttons keep the visibility set above.
                if (ThisCalcOptions.RolledBack)
                {
                    tssGo.Visible = false;
                    btnAddNew.Visible = false; btnAddNew.Enabled = false;
                    btnDelete.Visible = false; btnDelete.Enabled = false;
                    btnSwap.Visible = false; btnSwap.Enabled = false;
                    btnUp.Visible = false; btnUp.Enabled = false;
                    btnDown.Visible = false; btnDown.Enabled = false;
                    btnNM.Visible = false; btnNM.Enabled = false;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// After a full redraw no cell is selected, so every selection-dependent button is disabled
        /// and btnNM is unchecked; visibility is left as Workflow set it. With doRedraw false the
        /// buttons keep their current state.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvDTC, doRedraw);
            if (doRedraw)
            {
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false; btnSwap.Enabled = false;
                btnUp.Enabled = false; btnDown.Enabled = false; 
                btnNM.Enabled = false; btnNM.Checked = false;
                btnStatus.Enabled = false; btnRate.Enabled = false;
                btnAdjustment.Enabled = false;
                btnSplit.Enabled = false;
            }
        }

        private void SelectCell(long itemID, string qualifier)
        {
            // A call made while the grid is already redrawing does nothing, rather than nesting
            // BeginRedraw.
            if (!dgvDTC.Redrawing)
            {
                dgvDTC.BeginRedraw();
                try
                {
                    // Clearing the selection first means that an unknown qualifier or an unmatched
                    // itemID leaves nothing selected.
                    foreach (DataGridViewCell cell in dgvDTC.SelectedCells)
                    {
                        cell.Selected = false;
                    }

                    // The scan runs row by row, then column by column, and stops at the first
                    // DeferredTax cell whose ItemID matches and whose column fits the qualifier.
                    // For example, itemID 42 with "CTB" picks item 42's cell in the ClosingTB
                    // column; "CCA" and "FCCCA" both map to ClosingCA, and any other qualifier
                    // selects nothing.
                    for (int i = 0; i < dgvDTC.Rows.Count; i++)
                    {
                        for (int j = 0; j < dgvDTC.Columns.Count; j++)
                        {
                            var cell = dgvDTC.Rows[i].Cells[j];
                            if (cell != null && cell.Tag != null)
                            {
                                var cellTag = cell.Tag as CellTag;
                                if (cellTag.CellType == CellType.DeferredTax && cellTag.ItemID == itemID)
                                {
                                    var column = dgvDTC.Columns[j];
                                    bool selectCell = false;
                                    switch (qualifier)
                                    {
                                        case "CCA":
                                        case "FCCCA":
                                            if (column.Name == "ClosingCA")
                                                selectCell = true;
                                            break;
                                        case "CTB":
                                            if (column.Name == "ClosingTB")
                                                selectCell = true;
                                            break;
                                        default:
                                            break;
                                    }
                                    if (selectCell)
                                    {
                                        // The cell is selected, made current and scrolled to the
                                        // top-left of the view before the early return; the
                                        // finally block still calls EndRedraw on that path.
                                        cell.Selected = true;
                                        dgvDTC.CurrentCell = cell;
                                        dgvDTC.FirstDisplayedCell = cell;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    dgvDTC.EndRedraw();
                }
            }
        }

        /// <summary>
        /// Each menu handler opens a related view for the current company and tax return year, and
        /// reports any exception through Program.HandleError instead of letting it escape the click
        /// event. Only the CTC view is opened without the current lock's ID.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CurrentTRYearID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRRTC(CurrentCompanyID, CurrentTRYearID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRJournal(CurrentCompanyID, CurrentTRYearID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CurrentTRYearID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CurrentTRYearID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // The current row's Tag is read as a Row and its LocalData may hold an AddDelete
                // entry. Link mode applies only when that entry exists, is populated and is
                // Linked; every other row creates new items.
                RenveFen.Data.Grid.Row theRow = dgvDTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                bool link = false;
                AddDelete addDelete = null;
                if (theRow.LocalData.ContainsKey("AddDelete"))
                    addDelete = theRow.LocalData["AddDelete"] as AddDelete;
                if (addDelete != null && addDelete.IsPopulated && addDelete.Linked)
                    link = true;

                // CalculationGroup is read through Value, so a row without a group throws here and
                // the catch below reports it before any dialog opens.
                int calculationGroupID = theRow.CalculationGroup.Value;
                // These defaults are what the post sends for fields the chosen mode does not set:
                // link mode sends an empty title, rate 0 and one item, while new-item mode sends a
                // null LinkedItemID.
                long? itemToLinkID = null;
                string title = string.Empty;
                decimal rate = 0;
                int itemCount = 1;
                if (link)
                {
                    TRDTLinkItem addLink = new TRDTLinkItem
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = CurrentTRYearID,
                        CalculationGroupID = calculationGroupID
                    };
                    // Cancelling either dialog returns before the server call, so nothing is added
                    // and nothing is refreshed.
                    if (addLink.ShowDialog(this) != DialogResult.OK) return;
                    long itemIDToLink = addLink.ItemIDToLink.Value;
                    itemToLinkID = itemIDToLink;
                }
                else
                {
                    // The new-item dialog opens with "New item" and the year's tax rate; its
                    // description, rate and item count then feed the post.
                    DTCNewItem addItem = new DTCNewItem
                    {
                        Description = "New item",
                        Rate = ThisTRYear.TaxRate
                    };
                    if (addItem.ShowDialog(this) != DialogResult.OK) return;
                    title = addItem.Description;
                    rate = addItem.Rate;
                    itemCount = addItem.ItemCount;
                }
                
                // One AddItems post covers both modes, and the server tells them apart by whether
                // LinkedItemID is null. LockInfo is sent along with the item fields.
                Utils.ServerPostCall<string>("TRDTC/AddItems",
                    new Dictionary<string, object>
                        { {"TRYearID", CurrentTRYearID},
                            {"CalculationGroupID", calculationGroupID},
                            {"LinkedItemID", itemToLinkID},
                            {"Title", title},
                            {"Rate", rate},
                            {"ItemCount", itemCount},
                            { "LockInfo", LockInfo } });

                // The refreshes run only after the post returns; if the post throws, both are
                // skipped and the error goes to HandleError.
                DoRefresh();
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
