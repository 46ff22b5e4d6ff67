/*
 * Handles the deferred tax calculation control's menu items and its add and delete buttons. The
 * menu items open related views through the main form, passing the current company, tax period (or
 * the company groups with a date range) and lock ID. Add reads the current grid row's AddDelete
 * local data to choose between linking an existing item and creating new ones, posts DTC/AddItems,
 * reloads the grid and puts the cursor on the added row. Delete checks the selected rows, collects
 * the IDs that pass its rules, asks for confirmation, posts DTC/DeleteItems, removes the rows'
 * comments, then reloads, restores the cursor and rechecks mapping.
 */
namespace RenveFen.UserControls.Calculations.Standard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using Forms.Dialogs;
    using Helpers;
    using Data;
    using Data.Grid;
    using Base;
    using Helpers.Comments;
    using Helpers.GridView;

    /// <summary>
    /// Deferred tax calculation.
    /// </summary>
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Show the supporting journals form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each navigation handler wraps its single call so that an exception while opening the
            // view goes to Program.HandleError and does not leave the event handler.
            try
            {
                // Per-company views get the company, the current tax period ID and the ID of this
                // control's lock.
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the trial balance form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the workbook form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the supporting DDT form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the current DISBS.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the currently selected groups current DDT.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Group views get the company groups and a date range instead of a period ID: from
                // the tax year's start date to the tax period's end date, both with the time part
                // dropped by .Date.
                Program.MainTCForm.ShowGroupDDT(
                    CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the currently selected groups current DISBS.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(
                    CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Show the currently selected groups ITL.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupITL(
                    CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The add new item button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // The grid row's Tag holds the Row model. The AddDelete entry in its LocalData
                // decides whether the new item is linked to an existing one.
                var rr = dgvDTC.CurrentRow.Tag as Row;

                var linked = false;
                AddDelete ad = null;
                if (rr.LocalData.ContainsKey("AddDelete"))
                {
                    ad = rr.LocalData["AddDelete"] as AddDelete;
                }

                // Linking is used only when AddDelete is present, populated and Linked. In every
                // other case, including a missing entry, the new-item dialog is shown.
                if (ad != null && ad.IsPopulated && ad.Linked)
                {
                    linked = true;
                }

                // CalculationGroup is nullable, and .Value throws when it has no value. That
                // exception is caught below and reported through HandleError before any dialog
                // opens.
                var calcGroup = rr.CalculationGroup.Value;
                // These defaults are what the linked branch sends: no link ID until the dialog
                // sets one, an empty title and a zero rate.
                long? linkItemId = null;
                var desc = string.Empty;
                decimal rate = 0;

                // A linked add always creates one item. The new-item branch replaces this count
                // with the number chosen in the dialog.
                var itemCount = 1;
                // The column name is captured now because the grid is reloaded before the cursor
                // is placed back in the same column.
                var currentColumn = dgvDTC.CurrentCell.OwningColumn.Name;
                int newRowIndex;

                if (linked)
                {
                    var dlgLinkItem = new DTCLinkItem
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CalculationGroupID = calcGroup
                    };

                    // Cancelling either dialog returns before any server call, so nothing is
                    // added.
                    if (dlgLinkItem.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    var idToLink = dlgLinkItem.ItemIDToLink;

                    linkItemId = idToLink.Value;
                    // The single linked item is expected one row below the current row, so the
                    // cursor goes there after the reload.
                    newRowIndex = dgvDTC.CurrentCell.RowIndex + 1;
                }
                else
                {
                    var dlgNewItem = new DTCNewItem
                    {
                        Description = @"New item",
                        Rate = ThisTaxPeriod.TaxRate
                    };

                    if (dlgNewItem.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    desc = dlgNewItem.Description;
                    rate = dlgNewItem.Rate;
                    itemCount = dlgNewItem.ItemCount;
                    // The cursor moves down by the item count. For example, with current row 5 and
                    // ItemCount 3, the cursor goes to row 8 after the reload.
                    newRowIndex = dgvDTC.CurrentCell.RowIndex + dlgNewItem.ItemCount;
                }

                // One request carries the values from whichever branch ran, together with
                // LockInfo. Its string result is not used.
                Utils.ServerPostCall<string>("DTC/AddItems", new Dictionary<string, object>
                    {
                        {"CalcHeaderID", ThisCalculation.ID},
                        {"CalculationGroupID", calcGroup},
                        {"LinkedItemID", linkItemId},
                        {"Title", desc},
                        {"Rate", rate},
                        {"ItemCount", itemCount},
                        {"LockInfo", LockInfo}
                    });

                // The grid is reloaded first because the new row index only refers to the added
                // row after the reload.
                DoRefresh();
                // If newRowIndex is past the last row after the reload, indexing throws. The error
                // goes to HandleError, but the items have already been added on the server.
                dgvDTC.CurrentCell = dgvDTC.Rows[newRowIndex].Cells[currentColumn];

                // Once the local grid is reloaded, the program-level refresh is called with this
                // control's Identity.
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The delete selected item button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Selected cells are reduced to distinct row indexes, so a row with several
                // selected cells is checked only once.
                var iEnumerable = dgvDTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();

                Row rr = null;

                // canDelete covers the whole selection. The first row without a deletable
                // AddDelete stops the loop and cancels the delete.
                var canDelete = true;
                var ids = new List<long>();
                foreach (var i in iEnumerable)
                {
                    rr = dgvDTC.Rows[i].Tag as Row;

                    AddDelete ad = null;
                    if (rr.LocalData.ContainsKey("AddDelete"))
                    {
                        ad = rr.LocalData["AddDelete"] as AddDelete;
                    }

                    // A missing or unpopulated AddDelete counts as not deletable, the same as
                    // Delete being false.
                    if (ad == null || !ad.IsPopulated || ad.Delete == false)
                    {
                        canDelete = false;
                        break;
                    }

                    DTCInfo dt = null;
                    if (rr.LocalData.ContainsKey("DTInfo"))
                    {
                        dt = rr.LocalData["DTInfo"] as DTCInfo;
                    }

                    // A row without populated DTInfo passes the permission check but adds no ID to
                    // the request.
                    if (dt == null || !dt.IsPopulated)
                    {
                        continue;
                    }

                    // The valuation allowance, journal and opening balance checks each skip only
                    // the current row and show one message for it. The loop then goes on, so
                    // several blocked rows show several messages.
                    if (dt.VA)
                    {
                        XtraMessageBox.Show(
                            this,
                            @"Please delete the associated valuation allowances before attempting to delete the items.",
                            @"Valuation allowance attached");

                        continue;
                    }

                    if (dt.Journals)
                    {
                        XtraMessageBox.Show(
                            this,
                            "You cannot delete the items because journals have already been passed for them.",
                            "Cannot delete items",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        continue;
                    }

                    // The opening balance rule applies only when this is not the first
                    // calculation. A row is blocked when GetTD of its opening CA and TB amounts is
                    // not zero.
                    if (!ThisCalcOptions.FirstCalculation &&
                        DTCInfo.GetTD(dt.OpeningCA, dt.OpeningTB) != 0)
                    {
                        XtraMessageBox.Show(
                            this,
                            "You cannot delete the items because some of them may change the opening balance total.",
                            "Cannot delete items",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        continue;
                    }

                    ids.Add(dt.ID);
                }

                // Any row that failed the permission check stops the deletion before the
                // confirmation prompt.
                if (!canDelete)
                {
                    XtraMessageBox.Show(
                        this,
                        @"Some of the items you have selected may not be deleted.",
                        @"Unable to Delete",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    return;
                }

                // The prompt is shown even when no ID was collected. In that case an empty ID list
                // is posted.
                if (XtraMessageBox.Show(
                        @"Delete selected items?", @"Delete Items?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // The cursor goes one row above the current cell, clamped at zero. For example,
                // row 4 becomes 3 and row 0 stays 0.
                var rowIndex = Math.Max(0, dgvDTC.CurrentCell.RowIndex - 1);
                var currentColumn = dgvDTC.CurrentCell.OwningColumn.Name;

                // This inner try turns known database constraint errors into user messages and
                // returns without reloading the grid.
                try
                {
                    Utils.ServerPostCall<string>("DTC/DeleteItems", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", ThisCalculation.ID},
                        {"FirstCalculation", ThisCalcOptions.FirstCalculation},
                        {"DTCalculationItemIDs", ids},
                        {"LockInfo", LockInfo}
                    });

                    var rows = new List<long>();

                    // Each selected cell adds the CalculationItem of its owning row, which is 0
                    // when the value is null. A row with several selected cells therefore adds its
                    // item more than once.
                    foreach (var cell in dgvDTC.SelectedCells)
                    {
                        DataGridViewRow row = ((DataGridViewCell)cell).OwningRow;
                        if (row.Tag != null)
                        {
                                   Row r = row.Tag as Row;
                                    rows.Add(r.CalculationItem.GetValueOrDefault());
                        }
                    }

                    foreach (long item in rows)
                        {
   	                    // Comments are removed for each collected item, using this calculation's
   	                    // ID, the calculation type name and the item ID cast to int.
   	                    CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)item);
                        }

                            // After the comments are removed, the comment address table is rebuilt
                            // from the grid and Grid.
                            CommentsController.RebuildAddressTable(dgvDTC, Grid);
                }
                catch (Exception ex)
                {
                    // The messages are matched by ordinal prefix on the exception text. A
                    // same-table reference conflict is reported as attached valuation allowances.
                    if (ex.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint", StringComparison.Ordinal))
                    {
                        XtraMessageBox.Show(
                            this,
                            @"Please delete the associated valuation allowance(s) before attempting to delete these items.",
                            @"Valuation allowance attached");
                    }
                    else if (ex.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                    {
                        // For any other reference conflict, a message that names CalcReviewComment
                        // asks for review comments to be removed. Every other case asks for the
                        // items to be unmapped from disclosure views.
                        if (ex.Message.Contains("CalcReviewComment"))
                        {
                            XtraMessageBox.Show(
                                this,
                               "Please remove the review comments before attempting to delete these items.",
                               "Error",
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Information);
                        }
                        else
                        {
                            XtraMessageBox.Show(
                                this,
                                @"Please ensure all selected item(s) are unmapped from all deferred tax disclosure views before attempting to delete these items.",
                                @"Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        Program.HandleError(ex);
                    }

                    // After any delete error, handled or reported, the method returns without
                    // reloading, moving the cursor or checking mapping.
                    return;
                }

                // On success the grid is reloaded first so that rowIndex refers to the new rows.
                // The cursor is then restored, the program refreshed and the mapping rechecked.
                DoRefresh();

                dgvDTC.CurrentCell = dgvDTC.Rows[rowIndex].Cells[currentColumn];
                Program.DoRefresh(Identity);
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
