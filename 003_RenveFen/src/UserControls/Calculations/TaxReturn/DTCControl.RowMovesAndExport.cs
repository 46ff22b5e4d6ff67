/*
 * Runs the toolbar actions of the DTC grid: deleting, swapping, moving and non-monetary toggling
 * of calculation items, plus print, export, review comments and the mapping dialog. Each item
 * handler reads the DTCInfo stored under the grid row's Row.LocalData, posts its ID with LockInfo
 * (and usually CurrentTRYearID) to a TRDTC server endpoint through Utils.ServerPostCall, then
 * reloads the view. Delete, swap and non-monetary changes also call Program.DoRefresh(Identity)
 * and CheckMapping, while moving up or down refreshes only this control. Each handler passes
 * unexpected exceptions to Program.HandleError so a failed click does not escape the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Checks every selected row before asking for confirmation, so nothing is sent unless
        /// every row passes all checks.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Rows come from the selected cells, made distinct so a row is checked once
                // however many of its cells are selected; cells in rows 2, 2 and 5 give rows 2 and
                // 5.
                var selectedRows = dgvDTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                Row row = null;
                var canDelete = true;
                var items = new List<long>();
                foreach (var r in selectedRows)
                {
                    row = dgvDTC.Rows[r].Tag as Row;

                    AddDelete ad = null;
                    if (row.LocalData.ContainsKey("AddDelete")) ad = row.LocalData["AddDelete"] as AddDelete;
                    // A row is deletable only when its AddDelete entry exists, is populated and
                    // has Delete set; the first failing row stops the loop and produces the
                    // generic message below.
                    if (ad == null || !ad.IsPopulated || !ad.Delete)
                    {
                        canDelete = false;
                        break;
                    }

                    DTCInfo info = null;
                    if (row.LocalData.ContainsKey("DTInfo")) info = row.LocalData["DTInfo"] as DTCInfo;
                    // A row with no populated DTInfo ends the whole click silently, even if
                    // earlier rows were valid.
                    if (info == null || !info.IsPopulated) return;

                    // The ID is collected before the VA and Journals checks, but either check
                    // returns, so the list is never posted in that case.
                    items.Add(info.ID);
                    if (info.VA)
                    {
                        XtraMessageBox.Show(this, "Please delete the associated valuation allowances before attempting to delete the items.", "Valuation allowance attached");
                        return;
                    }
                    if (info.Journals)
                    {
                        XtraMessageBox.Show(this, "You cannot delete the items because journals have already been passed for them.", "Cannot delete items", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }

                if (!canDelete)
                {
                    XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Reached only when every selected row passed; answering No leaves everything
                // unchanged.
                var result = XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No) return;

                // This inner try keeps server rejections apart from other failures so database
                // constraint messages can be turned into guidance.
                try
                {
                    Utils.ServerPostCall<string>("TRDTC/DeleteItems", new Dictionary<string, object>
                    {
                        { "TRYearID", CurrentTRYearID },
                        { "TRDTCalculationItemIDs", items },
                        { "LockInfo", LockInfo }
                    });
                }
                catch (Exception ex)
                {
                    // The server's error text is matched by ordinal prefix; a same-table reference
                    // conflict is reported as an attached valuation allowance.
                    if (ex.Message.StartsWith("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint", StringComparison.Ordinal))
                    {
                        XtraMessageBox.Show(this,
                            "Please delete the associated valuation allowance(s) before attempting to delete these items.", "Valuation allowance attached");
                        return;
                    }

                    if (ex.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                    {
                        // A reference conflict naming CalcReviewComment means review comments
                        // still point at the items; any other reference conflict is reported as a
                        // deferred tax disclosure mapping.
                        if (ex.Message.Contains("CalcReviewComment"))
                        {
                            XtraMessageBox.Show(this,
                                "Please remove the review comments before attempting to delete these items.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }

                        XtraMessageBox.Show(this,
                            "Please unmap the selected item(s) from the deferred tax disclosure before attempting to delete these items.",
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    Program.HandleError(ex);
                    return;
                }

                // Only reached when the delete call did not throw; the grid, other views and
                // mapping state are then reloaded in that order.
                DoRefresh();
                Program.DoRefresh(Identity);
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Acts on the current row only, not on the selection.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                var info = row.LocalData.ContainsKey("DTInfo") ? row.LocalData["DTInfo"] as DTCInfo : null;
                // Rows without a populated DTInfo, such as rows that carry no item, make the click
                // do nothing.
                if (info == null || !info.IsPopulated) return;

                Utils.ServerPostCall<string>("TRDTC/SwapItem", new Dictionary<string, object>
                {
                    { "TRYearID", CurrentTRYearID },
                    { "TRDTCalculationItemID", info.ID },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
                Program.DoRefresh(Identity);
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Moves the current item one place up on the server; only this control is refreshed
        /// afterwards, without the program-wide refresh or mapping check.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                var info = row.LocalData.ContainsKey("DTInfo") ? row.LocalData["DTInfo"] as DTCInfo : null;
                if (info == null || !info.IsPopulated) return;

                Utils.ServerPostCall<string>("TRDTC/MoveItemUp", new Dictionary<string, object>
                {
                    { "TRYearID", CurrentTRYearID },
                    { "TRDTCalculationItemID", info.ID },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Mirror of btnUp_Click against the MoveItemDown endpoint, with the same guard and
        /// refresh.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                var info = row.LocalData.ContainsKey("DTInfo") ? row.LocalData["DTInfo"] as DTCInfo : null;
                if (info == null || !info.IsPopulated) return;

                Utils.ServerPostCall<string>("TRDTC/MoveItemDown", new Dictionary<string, object>
                {
                    { "TRYearID", CurrentTRYearID },
                    { "TRDTCalculationItemID", info.ID },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Toggles the current item's non-monetary setting on the server.
        /// </summary>
        private void btnNM_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                var info = row.LocalData.ContainsKey("DTInfo") ? row.LocalData["DTInfo"] as DTCInfo : null;
                if (info == null || !info.IsPopulated) return;

                // Unlike the other item calls, this request carries no TRYearID, only the item ID
                // and LockInfo.
                Utils.ServerPostCall<string>("TRDTC/SwapNonMonetary", new Dictionary<string, object>
                {
                    { "TRDTCalculationItemID", info.ID },
                    { "LockInfo", LockInfo }
                });

                // Reloads the lists and repopulates the grid directly instead of calling
                // DoRefresh, then refreshes other views and the mapping state.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
                CheckMapping();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Thin wrapper so print failures go to Program.HandleError.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Menu entry that prints a chosen set of calculations, wrapped the same way.
        /// </summary>
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Thin wrapper so export failures go to Program.HandleError.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Menu entry that exports a chosen set of calculations, wrapped the same way.
        /// </summary>
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvDTC.CurrentRow.Tag as Row;
                // Review comments are tied to a calculation group, so rows without one do nothing.
                if (row.CalculationGroup == null) return;

                // Passes "DTC" as the area key together with the row's group value and calculation
                // item.
                Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CurrentTRYearID, "DTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the mapping dialog modally for the current company, passing the tax return
                // year ID as CurrentCalculationID; nothing is refreshed after it closes.
                var frm = new TRDTMapping { CurrentCompanyID = CurrentCompanyID, CurrentCalculationID = CurrentTRYearID };
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
