/*
 * Handles this control's menu items that open related views for the current company, tax period
 * and lock, and its add and delete buttons for rows of the dgvDTC grid. Adding reads the selected
 * row's AddDelete entry to choose between linking an existing item and creating new ones, posts
 * the result to the server, reloads the grid and moves focus. Deleting checks every selected row,
 * asks for confirmation, posts the deletion, removes the deleted items' comments, then reloads the
 * grid and checks mapping. Every handler catches its own exceptions and passes them to
 * Program.HandleError so that a failure does not escape the event.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        #region Events

        /// <summary>
        /// Opens the trial balance for the current company, tax period and lock ID through the main
        /// form.
        /// </summary>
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

        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The group views also take the company groups and a date range from the tax year
                // start to the period end, with time parts dropped by Date.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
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
                Program.HandleError(ex);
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
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Adds either a link to an existing item or one or more new items to the selected row's
        /// calculation group, then reloads the grid and puts focus on a row below the current one.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Needs a current row whose Tag is a Row; otherwise the dereference below throws
                // and the error goes to Program.HandleError.
                var drSelected = dgvDTC.CurrentRow.Tag as Row;
                var linkeditem = false;
                AddDelete ad = null;

                if (drSelected.LocalData.ContainsKey("AddDelete"))
                    ad = drSelected.LocalData["AddDelete"] as AddDelete;
                // Linking is chosen only when the row's AddDelete entry exists, is populated and
                // has Linked set; any other row opens the new item dialog.
                if (ad != null && ad.IsPopulated && ad.Linked)
                    linkeditem = true;

                // Value throws if the row has no calculation group, which also ends in the catch
                // block.
                var groupID = drSelected.CalculationGroup.Value;

                // Linked item selected
                long? linkedID = null;

                // New item selected
                var title = String.Empty;
                // These defaults are what a link request sends: an empty title, a zero rate and
                // one item.
                decimal rate = 0;
                var nItems = 1;

                int goToRow;

                // The column name is taken before the refresh so that the same column can be
                // selected again in the rebuilt grid.
                var colName = dgvDTC.CurrentCell.OwningColumn.Name;
                if (linkeditem)
                {
                    var linkItem = new DTCLinkItem
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CalculationGroupID = groupID
                    };

                    if (linkItem.ShowDialog(this) != DialogResult.OK)
                        return;

                    // Value assumes the dialog has set an item ID whenever it returns OK.
                    linkedID = linkItem.ItemIDToLink.Value;

                    // A link targets the row just below the current one, for example row 4 becomes
                    // row 5.
                    goToRow = dgvDTC.CurrentCell.RowIndex + 1;
                }
                else
                {
                    var newItemDialog = new DTCNewItem
                    {
                        Description = "New item",
                        Rate = ThisTaxPeriod.TaxRate
                    };

                    if (newItemDialog.ShowDialog(this) != DialogResult.OK)
                        return;

                    title = newItemDialog.Description;
                    rate = newItemDialog.Rate;
                    nItems = newItemDialog.ItemCount;

                    // New items move focus by the item count, for example current row 4 with 3
                    // items gives row 7.
                    goToRow = dgvDTC.CurrentCell.RowIndex + newItemDialog.ItemCount;
                }

                // Both modes share one request: LinkedItemID stays null for new items, and Title,
                // Rate and ItemCount keep their defaults for a link.
                Utils.ServerPostCall<string>("DTC/AddItems",
                    new Dictionary<string, object>
                    {
                        {"CalcHeaderID", ThisCalculation.ID},
                        {"CalculationGroupID", groupID},
                        {"LinkedItemID", linkedID},
                        {"Title", title},
                        {"Rate", rate},
                        {"ItemCount", nItems},
                        {"LockInfo", LockInfo}
                    });

                // The grid is reloaded before goToRow is used, so the index refers to rows that
                // include the added items.
                DoRefresh();
                dgvDTC.CurrentCell = dgvDTC.Rows[goToRow].Cells[colName];

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the selected items only if every selected row passes all checks, so no deletion
        /// happens while any row is refused.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // This query is lazy and runs again each time it is enumerated, here in the loop
                // and again when goToRow is computed; Distinct counts a row once even when several
                // of its cells are selected.
                IEnumerable<int> rowsSelected =
                    dgvDTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();

                Row driSelected = null;
                var shouldDelete = true;

                var arDeleteIDs = new List<long>();
                foreach (var rs in rowsSelected)
                {
                    driSelected = dgvDTC.Rows[rs].Tag as Row;
                    AddDelete ad = null;

                    if (driSelected.LocalData.ContainsKey("AddDelete"))
                        ad = driSelected.LocalData["AddDelete"] as AddDelete;

                    // The first row without a populated AddDelete entry that allows deletion stops
                    // the loop, and the general refusal message below is shown.
                    if (ad == null || !ad.IsPopulated || !ad.Delete)
                    {
                        shouldDelete = false;
                        break;
                    }

                    DTCInfo dti = null;
                    if (driSelected.LocalData.ContainsKey("DTInfo"))
                        dti = driSelected.LocalData["DTInfo"] as DTCInfo;

                    // A row without populated DTInfo ends the handler without any message.
                    if ((dti == null) || !dti.IsPopulated)
                        return;

                    arDeleteIDs.Add(dti.ID);

                    // Valuation allowance, journal and opening balance checks stop at the first
                    // failing row, each with its own message, before any server call is made.
                    if (dti.VA)
                    {
                        XtraMessageBox.Show(this,
                            "Please delete the associated valuation allowances before attempting to delete the items.",
                            "Valuation allowance attached");
                        return;
                    }

                    if (dti.Journals)
                    {
                        XtraMessageBox.Show(this,
                            "You cannot delete the items because journals have already been passed for them.",
                            "Cannot delete items", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    // The opening balance check applies only after the first calculation; a row
                    // fails when GetTD of its opening values is not zero.
                    if (!ThisCalcOptions.FirstCalculation && DTCInfo.GetTD(dti.OpeningCA, dti.OpeningTB) != 0)
                    {
                        XtraMessageBox.Show(this,
                            "You cannot delete the items because some of them may change the opening balance total.",
                            "Cannot delete items", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                if (!shouldDelete)
                {
                    XtraMessageBox.Show(this,
                        "Some of the items you have selected may not be deleted.",
                        "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Only a No answer cancels; Yes goes on to delete.
                var confirm = XtraMessageBox.Show("Delete selected items?",
                    "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (confirm == DialogResult.No)
                    return;

                // Focus moves to the row above the first selected row, because the selected rows
                // are expected to be removed.
                var goToRow = Math.Max(rowsSelected.DefaultIfEmpty(dgvDTC.CurrentCell.RowIndex).Min() - 1, 0);
                // The column name is kept before the refresh so the same column can be selected
                // again afterwards.
                var colName = dgvDTC.CurrentCell.OwningColumn.Name;

                try
                {
                    // Comments are removed only after this call succeeds, because a server error
                    // jumps to the catch block first.
                    Utils.ServerPostCall<string>("DTC/DeleteItems",
                        new Dictionary<string, object>
                        {
                            {"CalcHeaderID", ThisCalculation.ID},
                            {"FirstCalculation", ThisCalcOptions.FirstCalculation},
                            {"DTCalculationItemIDs", arDeleteIDs},
                            {"LockInfo", LockInfo}
                        });
                    // Delete all comments associated with the deleted items

                    var calcItemsRowIds = new List<long>();
                    // IDs are gathered per selected cell, not per row, and a row with no
                    // CalculationItem contributes 0.
                    foreach (DataGridViewCell item in dgvDTC.SelectedCells)
                    {
                        var dtr = item.OwningRow;
                        if (dtr.Tag != null)
                        {
                            var row = dtr.Tag as Row;
                            calcItemsRowIds.Add(row.CalculationItem.GetValueOrDefault());
                        }
                    }

                    foreach (var calcItemsRowId in calcItemsRowIds)
                    {
                        // The calculation item ID is narrowed from long to int for the comments
                        // call.
                        CommentsController.DeleteCommentsByCalcItemRowId(CalculationID,
                                                                         CurrentCalculationType.ToString(), (int)calcItemsRowId);
                    }

                    // Rebuilds the comment address table from the grid and Grid after the
                    // deletions.
                    CommentsController.RebuildAddressTable(dgvDTC, Grid);
                }
                catch (Exception exdel)
                {
                    // Database errors are recognised by their message text. The same-table
                    // reference case is tested first and is reported as an attached valuation
                    // allowance. Other reference conflicts are split into review comments and
                    // disclosure mappings, and any other error goes to Program.HandleError.
                    if (exdel.Message.StartsWith(
                        "The DELETE statement conflicted with the SAME TABLE REFERENCE constraint",
                        StringComparison.Ordinal))
                        XtraMessageBox.Show(this,
                            "Please delete the associated valuation allowance(s) before attempting to delete these items.",
                            "Valuation allowance attached");
                    else if (exdel.Message.StartsWith(
                        "The DELETE statement conflicted with the REFERENCE constraint ",
                        StringComparison.Ordinal))
                        if (exdel.Message.Contains("CalcReviewComment"))
                            XtraMessageBox.Show(this,
                                                "Please remove the review comments before attempting to delete these items.",
                                                "Error",MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else
                            XtraMessageBox.Show(this,
                                                "Please ensure all selected item(s) are unmapped from all deferred tax disclosure views before attempting to delete these items.",
                                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        Program.HandleError(exdel);

                    // Returning here skips the refresh, so the grid still shows the rows that were
                    // not deleted.
                    return;
                }

                // Focus is clamped to the reloaded grid. For example, with rows 3 and 4 selected
                // goToRow is 2, but if only 2 rows remain it becomes min(2, 1) = 1. The row count
                // test stops the code from indexing an empty grid.
                DoRefresh();
                if (dgvDTC.Rows.Count > 0)
                    dgvDTC.CurrentCell = dgvDTC.Rows[Math.Min(goToRow, dgvDTC.Rows.Count - 1)].Cells[colName];

                Program.DoRefresh(Identity);

                // Mapping is checked again only after the grid and program-level refreshes have
                // run.
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion
    }
}
