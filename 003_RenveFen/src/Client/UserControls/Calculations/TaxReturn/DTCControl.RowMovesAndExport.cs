/*
 * Event handlers for the DTC grid that act on its selected or current rows. Each row handler reads
 * the Row stored in a grid row's Tag and takes the DTCInfo kept in its LocalData under "DTInfo".
 * It then posts that item's ID to a TRDTC server endpoint together with LockInfo. After a
 * successful call, each row handler reloads the grid, and some also call Program.DoRefresh with
 * Identity and then CheckMapping. The print, export, review-comment and mapping buttons hand off
 * to other members or open dialogs, and every handler sends exceptions to Program.HandleError at
 * medium severity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using SourceGrid.Cells.Controllers;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Deletes every distinct selected row in one server call, but only after each row has
        /// passed the permission, valuation-allowance and journal checks and the user has
        /// confirmed.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // A selection can cover several cells in the same row, so Distinct reduces it to
                // row indices. For example, three cells on row 4 and one on row 7 give the indices
                // 4 and 7.
                var indices = dgvDTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                Row row = null;
                var flag = true;
                var list = new List<long>();
                foreach (var index in indices)
                {
                    row = dgvDTC.Rows[index].Tag as Row;
                    AddDelete ad = null;
                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        ad = row.LocalData["AddDelete"] as AddDelete;
                    }
                    // A row is deletable only when its AddDelete entry exists, is populated and
                    // has Delete set. The first row that fails this stops the scan, and the "may
                    // not be deleted" message is shown after the loop.
                    if (ad == null || !ad.IsPopulated || !ad.Delete)
                    {
                        flag = false;
                        break;
                    }
                    DTCInfo dtci = null;
                    if (row.LocalData.ContainsKey("DTInfo"))
                    {
                        dtci = row.LocalData["DTInfo"] as DTCInfo;
                    }
                    // A row with a missing or unpopulated DTInfo ends the whole handler silently,
                    // with nothing deleted and no prompt shown.
                    if (dtci == null || !dtci.IsPopulated)
                    {
                        return;
                    }
                    // The ID is collected before the valuation-allowance and journal checks.
                    // Either check returns and discards the list, so a single blocked row cancels
                    // the delete for the entire selection.
                    list.Add(dtci.ID);
                    if (dtci.VA)
                    {
                        XtraMessageBox.Show(this, "Please delete the associated valuation allowances before attempting to delete the items.", "Valuation allowance attached");
                        return;
                    }
                    if (dtci.Journals)
                    {
                        XtraMessageBox.Show(this, "You cannot delete the items because journals have already been passed for them.", "Cannot delete items", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
                if (!flag)
                {
                    XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // The confirmation is reached only when every selected row passed the checks
                // above. Answering No leaves all items in place.
                if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                try
                {
                    // All collected IDs go in one request, scoped by TRYearID and carrying
                    // LockInfo.
                    Utils.ServerPostCall<string>("TRDTC/DeleteItems", new Dictionary<string, object>
                    {
                        {"TRYearID", CurrentTRYearID},
                        {"TRDTCalculationItemIDs", list},
                        { "LockInfo", LockInfo }
                    });
                }
                catch (Exception exception)
                {
                    // Server rejections are recognised by the start of the exception message,
                    // which uses SQL Server's foreign-key conflict wording. A same-table reference
                    // is reported as an attached valuation allowance. Other reference conflicts
                    // are split on whether the message names CalcReviewComment.
                    if (exception.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint", StringComparison.Ordinal))
                    {
                        XtraMessageBox.Show(this, "Please delete the associated valuation allowance(s) before attempting to delete these items.", "Valuation allowance attached");
                    }
                    else if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                    {
                        if (exception.Message.Contains("CalcReviewComment"))
                        {
                            XtraMessageBox.Show(this, "Please remove the review comments before attempting to delete these items.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            XtraMessageBox.Show(this, "Please unmap the selected item(s) from the deferred tax disclosure before attempting to delete these items.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        Program.HandleError(exception, Program.Severity.Medium);
                    }
                    // Every failure path returns here, so the refresh steps below run only after a
                    // successful delete.
                    return;
                }
                // The local grid is reloaded first, then Program.DoRefresh is called with this
                // control's Identity, and then CheckMapping runs.
                DoRefresh();
                Program.DoRefresh(Identity);
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Posts only the current row's item to the SwapItem endpoint; any other selected rows are
        /// ignored.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo dtci = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    dtci = row.LocalData["DTInfo"] as DTCInfo;
                }
                // A current row without a populated DTInfo makes the click do nothing.
                if (dtci == null || !dtci.IsPopulated)
                {
                    return;
                }
                try
                {
                    Utils.ServerPostCall<string>("TRDTC/SwapItem", new Dictionary<string, object>
                    {
                        {"TRYearID", CurrentTRYearID},
                        {"TRDTCalculationItemID", dtci.ID},
                        { "LockInfo", LockInfo }
                    });
                    // These refresh calls sit inside the inner try, so they run only when the
                    // server call did not throw.
                    DoRefresh();
                    Program.DoRefresh(Identity);
                    CheckMapping();
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Moves the current row's item up by one server call, then reloads only this control's
        /// grid, without calling Program.DoRefresh or CheckMapping.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo dtci = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    dtci = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (dtci == null || !dtci.IsPopulated)
                {
                    return;
                }
                try
                {
                    // The item's ID and TRYearID go to the server, and the item's new position
                    // comes back only through the DoRefresh that follows.
                    Utils.ServerPostCall<string>("TRDTC/MoveItemUp", new Dictionary<string, object>
                    {
                        {"TRYearID", CurrentTRYearID},
                        {"TRDTCalculationItemID", dtci.ID},
                        { "LockInfo", LockInfo }
                    });
                    DoRefresh();
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same flow as btnUp_Click, but it posts to the MoveItemDown endpoint.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo dtci = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    dtci = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (dtci == null || !dtci.IsPopulated)
                {
                    return;
                }
                try
                {
                    Utils.ServerPostCall<string>("TRDTC/MoveItemDown", new Dictionary<string, object>
                    {
                        {"TRYearID", CurrentTRYearID},
                        {"TRDTCalculationItemID", dtci.ID},
                        { "LockInfo", LockInfo }
                    });
                    DoRefresh();
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Swaps the current item's non-monetary setting on the server.
        /// </summary>
        private void btnNM_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo dtci = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    dtci = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (dtci == null || !dtci.IsPopulated)
                {
                    return;
                }
                try
                {
                    // Unlike the other row actions, this request sends no TRYearID, only the item
                    // ID and LockInfo.
                    Utils.ServerPostCall<string>("TRDTC/SwapNonMonetary", new Dictionary<string, object>
                    {
                        {"TRDTCalculationItemID", dtci.ID},
                        { "LockInfo", LockInfo }
                    });
                    // Instead of DoRefresh, this reloads the lists and calls PopulateGrid with
                    // true, then calls Program.DoRefresh and CheckMapping as the delete path does.
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                    CheckMapping();
                }
                catch (Exception exception)
                {
                    // The inner catch handles server-call errors, and the outer catch handles
                    // errors raised while reading the current row.
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Prints only the current calculation; the drop-down menu item below prints a chosen set
        /// instead.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Exports only the current calculation; the drop-down menu item below exports a chosen set
        /// instead.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Opens review comments for the current row in the "DTC" section, keyed by the row's
        /// CalculationGroup and CalculationItem.
        /// </summary>
        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                // Rows with no CalculationGroup have no comment target, so the click does nothing
                // for them.
                if (!row.CalculationGroup.HasValue) return;
                Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CurrentTRYearID, "DTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Opens the TRDTMapping dialog modally for the current company and tax-return year.
        /// TRYearID is passed in as CurrentCalculationID.
        /// </summary>
        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
                var dt = new TRDTMapping
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationID = CurrentTRYearID
                };
                // Nothing on this control is refreshed after the dialog closes.
                dt.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
