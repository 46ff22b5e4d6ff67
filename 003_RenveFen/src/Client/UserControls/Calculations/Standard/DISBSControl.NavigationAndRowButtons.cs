/*
 * Event handlers for the DISBS grid's navigation menu and row buttons. Menu items ask
 * Program.MainTCForm to open related views (journal, trial balance, workbook, deferred tax and
 * group views) for the current company and tax period, always passing ThisLock.ID. Row buttons
 * add, delete or move items by posting to DISBS server endpoints with the current view ID and
 * LockInfo, then reload this control through DoRefresh. Add and delete choose between ordinary
 * items and income split items from the cell tag's type, with a fallback that reads the row's
 * local calculation group data. Every handler sends exceptions to Program.HandleError at medium
 * severity instead of letting them leave the event.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                // Errors from opening a view, such as a null lock or form, are reported here
                // rather than escaping the menu click.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Group views take the company's groups and a date range instead of one tax period.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from the tax year's start to the current period's end, and .Date
                // drops any time of day from both ends.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Adds an item next to the current cell's row, but only when that cell carries a CellTag
        /// with an ItemID; a null tag or null ItemID does nothing.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // A Tag of another type makes this cast throw, and a missing current cell throws
                // on access; both end in the catch below.
                var ThisCellTag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (ThisCellTag != null)
                {
                    if (ThisCellTag.ItemID != null)
                    {
                        string ItemTitle;
                        var ThisRow = dgvDISBS.CurrentRow.Tag as Row;

                        // Split status decides both the prompt and the endpoint; a cell typed
                        // IncomeSplit settles it at once.
                        bool isIncomeSplitItem = false;

                        if (ThisCellTag.CellType == CellType.IncomeSplit)
                        {
                            isIncomeSplitItem = true;
                        }
                        else
                        {
                            // Legacy check until all clients switched to latest loader version
                            CalculationGroup ThisCalcGroup = null;
                            CalculationItem ThisCalcItem = null;

                            // The lookups use "as", so a missing key or a value of another type
                            // leaves the variable null rather than throwing.
                            if (ThisRow.LocalData.ContainsKey("CalculationGroup"))
                            {
                                ThisCalcGroup = ThisRow.LocalData["CalculationGroup"] as CalculationGroup;
                            }

                            if (ThisRow.LocalData.ContainsKey("CalculationItem"))
                            {
                                ThisCalcItem = ThisRow.LocalData["CalculationItem"] as CalculationItem;
                            }

                            // The fallback counts only when both the group and the item are
                            // present and populated; otherwise the row stays ordinary.
                            if (ThisCalcGroup != null && ThisCalcGroup.IsPopulated && ThisCalcItem != null && ThisCalcItem.IsPopulated)
                            {
                                // Only the group with code "DISBS_A" and sequence 1 holds split
                                // items; for example, "DISBS_A" with sequence 2 gives an ordinary
                                // item.
                                if (ThisCalcGroup.Code == "DISBS_A" && ThisCalcGroup.Sequence == 1)
                                {
                                    isIncomeSplitItem = true;
                                }
                            }
                        }

                        if (isIncomeSplitItem == false)
                        {
                            int CalcGroupID = ThisRow.CalculationGroup.Value;

                            ItemTitle = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);

                            // An empty title returns before any server call, so nothing is added
                            // and no refresh runs.
                            if (string.IsNullOrEmpty(ItemTitle))
                                return;

                            // Ordinary items are created in the row's calculation group, sent as
                            // CalculationGroupID.
                            Utils.ServerPostCall<string>("DISBS/AddItem", new Dictionary<string, object>() { { "ViewId", ThisCalcOptions.CurrentViewId }, { "CalculationGroupID", CalcGroupID }, { "ItemTitle", ItemTitle }, { "LockInfo", LockInfo } });
                        }
                        else
                        {
                            var ThisGroup = ThisRow.CalculationGroup.Value;

                            ItemTitle = XtraInputBox.Show(this, "Please enter a title for the new split item:", "Add income split item", string.Empty);

                            if (string.IsNullOrEmpty(ItemTitle))
                                return;

                            // The split-item request carries only the view, the title and the
                            // lock, with no group ID.
                            Utils.ServerPostCall<string>("DISBS/AddSplitItem", new Dictionary<string, object>() { { "ViewId", ThisCalcOptions.CurrentViewId }, { "ItemTitle", ItemTitle }, { "LockInfo", LockInfo } });
                        }

                        // The local grid reloads first, then Program.DoRefresh is called with this
                        // control's Identity.
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Asks for confirmation first; any answer but Yes leaves the items untouched.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (XtraMessageBox.Show("Delete selected item(s)?", "Delete Item(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    var CurrentSelection = dgvDISBS.SelectedCells;
                    // Keying by CellTag means several selected cells that share one tag give a
                    // single delete, each paired with the row it was found on.
                    var ThisCellList = new Dictionary<CellTag, Row>();

                    foreach (object SelectedCell in CurrentSelection)
                    {
                        try
                        {
                            // A selected cell that is not a text box cell makes this cast throw,
                            // and the empty catch skips that cell without a message.
                            var dc = (DataGridViewTextBoxCell)SelectedCell;

                            if (dc.Tag != null)
                            {
                                var ThisCellTag = dc.Tag as CellTag;

                                // A Tag that is not a CellTag becomes null here; looking up a null
                                // key in the dictionary throws, so the empty catch skips that cell
                                // too.
                                if (ThisCellList.Keys.Contains(ThisCellTag))
                                    continue;

                                Row ThisRow = dgvDISBS.Rows[dc.RowIndex].Tag as Row;
                                ThisCellList.Add(ThisCellTag, ThisRow);
                            }
                        }
                        catch { }
                    }

                    try
                    {
                        // Delete each TI
                        foreach (var TI in ThisCellList)
                        {
                            var SelectedCellTag = TI.Key;
                                                        
                            if (SelectedCellTag != null)
                            {
                                if (SelectedCellTag.ItemID != null)
                                {
                                    var ThisRow = TI.Value;
                                    bool isIncomeSplitItem = false;

                                    // The same split test as in btnAddNew_Click, run on the row
                                    // saved with the tag rather than the current row.
                                    if (SelectedCellTag.CellType == CellType.IncomeSplit)
                                    {
                                        isIncomeSplitItem = true;
                                    }
                                    else
                                    {
                                        // Legacy check until all clients switched to latest loader version
                                        CalculationGroup ThisCalcGroup = null;
                                        CalculationItem ThisCalcItem = null;

                                        if (ThisRow.LocalData.ContainsKey("CalculationGroup"))
                                        {
                                            ThisCalcGroup = ThisRow.LocalData["CalculationGroup"] as CalculationGroup;
                                        }

                                        if (ThisRow.LocalData.ContainsKey("CalculationItem"))
                                        {
                                            ThisCalcItem = ThisRow.LocalData["CalculationItem"] as CalculationItem;
                                        }

                                        if (ThisCalcGroup != null && ThisCalcGroup.IsPopulated && ThisCalcItem != null && ThisCalcItem.IsPopulated)
                                        {
                                            if (ThisCalcGroup.Code == "DISBS_A" && ThisCalcGroup.Sequence == 1)
                                            {
                                                isIncomeSplitItem = true;
                                            }
                                        }
                                    }

                                    if (isIncomeSplitItem == false)
                                    {
                                        // The item ID is sent as an int under DISBSItemID for
                                        // ordinary items.
                                        Utils.ServerPostCall<string>("DISBS/DeleteItem", new Dictionary<string, object>() { { "ViewId", ThisCalcOptions.CurrentViewId }, { "DISBSItemID", (int)SelectedCellTag.ItemID.Value }, { "LockInfo", LockInfo } });
                                    }
                                    else
                                    {
                                        // Split items go to a separate endpoint under the key
                                        // DISBSSplitItemID, with the same ID value.
                                        Utils.ServerPostCall<string>("DISBS/DeleteSplitItem", new Dictionary<string, object>() { { "ViewId", ThisCalcOptions.CurrentViewId }, { "DISBSSplitItemID", (int)SelectedCellTag.ItemID.Value }, { "LockInfo", LockInfo } });
                                    }
                                }
                            }

                            // The row ID comes from the row gathered above with this tag, not
                            // from the grid's current selection, which the refresh below changes.
                            if (TI.Value != null)
                            {
                                // Comments are removed by the row's calculation item ID; a row
                                // without one yields GetValueOrDefault's 0, so the call is made
                                // for item 0.
                                CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)TI.Value.CalculationItem.GetValueOrDefault());
                            }

                            // The comments address table is rebuilt from the grid after each
                            // delete.
                            CommentsController.RebuildAddressTable(dgvDISBS, Grid);

                            // Refreshing sits inside the loop, so deleting three distinct items
                            // makes three server deletes and three full refreshes.
                            DoRefresh();
                            Program.DoRefresh(Identity);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure stops the loop at that item; deletes already sent for earlier
                        // tags stay done.
                        Program.HandleError(ex, Program.Severity.Medium);
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch covers failures while reading the selection, before any
                    // delete is sent.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Moves the current cell's item up by posting its ItemID; unlike add and delete, it makes
        /// no split-item distinction.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                // Only a non-null tag triggers the move; an empty cell does nothing.
                if (dgvDISBS.CurrentCell.Tag != null)
                {
                    CellTag ThisCellTag = (CellTag)dgvDISBS.CurrentCell.Tag;
                    Utils.ServerPostCall<string>("DISBS/MoveItemUp", new Dictionary<string, object>() { { "ViewId", ThisCalcOptions.CurrentViewId }, { "DISBSItemID", (int)ThisCellTag.ItemID.Value }, { "LockInfo", LockInfo } });
                    // Only this control is refreshed here, with no Program.DoRefresh call.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
