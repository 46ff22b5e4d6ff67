/*
 * Sets up the grid control's toolbar from the user's roles and the calculation options, opens
 * related views from the menu, redraws and selects grid cells, and adds new items through the
 * server. Workflow reads ThisCalcOptions, Editable and Program.Roles: it first hides the editing
 * buttons and then shows them again role by role, but it never sets Enabled to true on any of them
 * except btnFC. PopulateGrid redraws through DrawGrid and disables the buttons that depend on a
 * selection. SelectCell finds a data cell by item ID and qualifier. btnAddNew_Click gathers item
 * details from a dialog, posts them, and then refreshes.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        //This regulates the functioning, based on the role and state of the user
        private void Workflow()
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                // SuspendLayout is paired with ResumeLayout in the finally block, so the toolbar
                // lays out once after all the visibility changes, even if a step throws partway
                // through.
                tsMain.SuspendLayout();

                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                txtState.Text = ThisCalcOptions.State;

                // Orange marks that mapping is required; otherwise the button gets back
                // _savedButtonBgColour, which must already hold the original colour when this
                // runs.
                if (ThisCalcOptions.MappingRequired)
                    btnMapping.BackColor = Color.Orange;
                else
                    btnMapping.BackColor = _savedButtonBgColour;

                //Hide everything, show appropriate depending on state / role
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

                // btnFC's enabled state follows AllowFC alone, whatever the role, editability or
                // rollback state.
                btnFC.Enabled = ThisCalcOptions.AllowFC;

                // Editable gates the four role blocks below; when it is false, only the Reviewed
                // and Approved review-comment rules can show anything.
                Editable = ThisCalcOptions.Editable;

                // Each role block only ever sets Visible to true and never hides anything, so a
                // user holding several roles sees the union of what each role allows. Capture-only
                // users get rate, status and adjustment, but not the add, delete, swap or move
                // buttons.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                //PREPARER
                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    // btnNM is shown only when AllowFC is set, matching btnFC's enabled state
                    // above.
                    btnNM.Visible = ThisCalcOptions.AllowFC;

                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                //REVIEWER
                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnNM.Visible = ThisCalcOptions.AllowFC;

                    // Unlike preparers, reviewers see review comments whether or not
                    // AllowReviewComments is set.
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;
                }

                //APPROVER
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnNM.Visible = ThisCalcOptions.AllowFC;

                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;
                }

                // This check ignores Editable, so an approver can still comment on a Reviewed
                // calculation that is locked for editing.
                if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                // External reviewers get only the review-comment button, and only once the state
                // is exactly "Approved"; the string comparison is case-sensitive.
                if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                // A rollback overrides every role decision above for the row-editing buttons and
                // tssGo. Rate, status, adjustment and review buttons keep whatever visibility the
                // roles gave them.
                if (ThisCalcOptions.RolledBack)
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
            finally
            {
                tsMain.ResumeLayout();
            }
            // ReSharper restore ExceptionNotDocumented
        }

        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                // Unlike the other menu handlers, this one passes no lock ID to the main form.
                Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CurrentTRYearID, false);
            }
            catch (Exception ex)
            {
                // Exceptions are caught here and sent to the central handler at Medium severity,
                // so a failure to open a view does not escape the click event.
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                // ThisLock.ID is read at click time; any exception from the lock or the main form
                // lands in the catch below.
                Program.MainTCForm.ShowTRRTC(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                Program.MainTCForm.ShowTRJournal(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }
        
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }

        private void PopulateGrid(bool doRedraw)
        {
            // The final false is passed to DrawGrid unchanged; doRedraw decides both whether the
            // grid is redrawn and whether the buttons below are reset.
            DrawGrid(dgvDTC, doRedraw, false);

            //Do refresh after redrawing grid
            if (doRedraw)
            {
                // A redraw drops the previous selection, so every selection-dependent button
                // starts disabled and btnNM unchecked; nothing in this method enables them again.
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
            }
        }

        private void SelectCell(long itemID, string qualifier)
        {
            // If the grid is already redrawing, the call does nothing at all, rather than nesting
            // BeginRedraw inside another redraw.
            if (!dgvDTC.Redrawing)
            {
                dgvDTC.BeginRedraw();

                try
                {
                    // The existing selection is cleared first, so at most one cell ends up
                    // selected.
                    foreach (DataGridViewCell cell in dgvDTC.SelectedCells)
                        cell.Selected = false;

                    // Cells are scanned row by row, left to right, and the first match wins; the
                    // return inside the loop still runs the finally block, so EndRedraw is always
                    // called.
                    for (int r = 0; r < dgvDTC.Rows.Count; r++)
                    {
                        for (int c = 0; c < dgvDTC.Columns.Count; c++)
                        {
                            DataGridViewCell cell = dgvDTC.Rows[r].Cells[c];

                            if ((cell != null) && (cell.Tag != null))
                            {
                                // Cells with a tag are treated as CellTag, and only Data cells for
                                // the requested item can match.
                                CellTag tag = cell.Tag as CellTag;

                                if (tag.CellType == CellType.Data)
                                {
                                    if (tag.ItemID == itemID)
                                    {
                                        DataGridViewColumn column = dgvDTC.Columns[c];

                                        bool doSelect = false;

                                        // The qualifier picks the column: "CCA" and "FCCCA" both
                                        // select ClosingCA, and "CTB" selects ClosingTB. Any other
                                        // qualifier selects nothing. For example, SelectCell(42,
                                        // "CTB") selects the ClosingTB cell on the first row whose
                                        // data cell carries item ID 42.
                                        switch (qualifier)
                                        {
                                            case "CCA":
                                            case "FCCCA":
                                                if (column.Name == "ClosingCA")
                                                    doSelect = true;
                                                break;
                                            case "CTB":
                                                if (column.Name == "ClosingTB")
                                                    doSelect = true;
                                                break;
                                        }

                                        if (doSelect)
                                        {
                                            cell.Selected = true;
                                            dgvDTC.CurrentCell = cell;
                                            // Setting FirstDisplayedCell scrolls the grid so the
                                            // chosen cell is visible.
                                            dgvDTC.FirstDisplayedCell = cell;

                                            return;
                                        }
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

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            // ReSharper disable ExceptionNotDocumented
            try
            {
                // The new items go into the calculation group of the current row, whose Tag must
                // hold a Row.
                Row r = dgvDTC.CurrentRow.Tag as Row;

                bool useLink = false;

                AddDelete ad = null;

                // A populated, linked AddDelete entry in the row's LocalData switches the action
                // from creating a new item to linking an existing one.
                if (r.LocalData.ContainsKey("AddDelete"))
                    ad = r.LocalData["AddDelete"] as AddDelete;

                if ((ad != null) && ad.IsPopulated && ad.Linked)
                    useLink = true;

                // CalculationGroup is nullable; Value throws if the row has no group, and that
                // exception is caught below.
                int calculationGroup = r.CalculationGroup.Value;

                //Default values
                long? itemIDToLink = null;
                // These defaults fill whatever the chosen dialog does not supply. A linked add
                // sends an empty title, a rate of 0 and a count of 1, while a new item sends a
                // null LinkedItemID.
                string title = string.Empty;
                decimal rate = 0M;
                int count = 1;

                if (useLink)
                {
                    var dtcLinkItem = new Forms.Dialogs.Calculations.TaxReturn.DTC.TRDTLinkItem()
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = CurrentTRYearID,
                        CalculationGroupID = calculationGroup
                    };

                    // Cancelling either dialog returns before any server call, so nothing is
                    // changed.
                    if (dtcLinkItem.ShowDialog(this) != DialogResult.OK) return;

                    itemIDToLink = dtcLinkItem.ItemIDToLink.Value;
                }
                else
                {
                    var newItem = new Forms.Dialogs.Calculations.Accrual.DTC.DTCNewItem()
                    {
                        Description = "New item",
                        Rate = ThisTRYear.TaxRate //Save time if most deferreds use the same rate as the year, otherwise can edit later
                    };

                    if (newItem.ShowDialog(this) != DialogResult.OK) return;

                    title = newItem.Description;
                    rate = newItem.Rate;
                    // ItemCount lets a single post create several items, all with the same
                    // description and rate.
                    count = newItem.ItemCount;
                }

                // The keys are the parameter names sent to TRDTC/AddItems; LockInfo goes with
                // them.
                var args = new Dictionary<string, object>()
                {
                    { "TRYearID", CurrentTRYearID },
                    { "CalculationGroupID", calculationGroup },
                    { "LinkedItemID", itemIDToLink },
                    { "Title", title },
                    { "Rate", rate },
                    { "ItemCount", count },
                    { "LockInfo", LockInfo }
                };

                // The string result of the post is discarded; a server failure can only show up as
                // an exception caught below.
                Helpers.Utils.ServerPostCall<string>("TRDTC/AddItems", args);

                // This control is reloaded first, and then Program.DoRefresh is called with this
                // control's Identity.
                DoRefresh();
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            // ReSharper restore ExceptionNotDocumented
        }
    }
}
