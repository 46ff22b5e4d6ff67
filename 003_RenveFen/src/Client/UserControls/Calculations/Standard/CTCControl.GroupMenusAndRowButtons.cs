/*
 * Event handlers for the CTC grid's group menu items and row buttons. The menu items open group or
 * combined views on the main form, passing the current company, date range and lock ID. The row
 * buttons post add, delete and move requests to server endpoints with CurrentCalcHeaderID and
 * LockInfo, then call DoRefresh to rebuild the grid. Before each request, the add and delete
 * handlers capture the cursor's row index and column name so the cursor can be put back
 * afterwards. Delete checks every selected row first, then clears and reloads comments. Any
 * exception a handler does not handle itself goes to Program.HandleError at medium severity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        #region Events

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from the start of the tax year to the end of the current tax
                // period, and .Date drops the time part of both ends.
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date,
                    ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the group CTL view, this passes the tax period ID and the period's own
                // start and end dates, without truncating them to dates.
                Program.MainTCForm.ShowCombinedCTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCompanyGroups,
                    ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Takes the same arguments as the combined CTC call above.
                Program.MainTCForm.ShowCombinedRTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCompanyGroups,
                    ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Keyed by ThisCBCGroup.ID rather than the company, and spans the whole tax year.
                Program.MainTCForm.ShowGroupCBC(ThisCBCGroup.ID, ThisTaxYear.StartDate, ThisTaxYear.EndDate, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new NewItem() { Description = "New item" };
                // Cancelling the dialog returns before anything is sent to the server.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                // The new items go into the calculation group of the row under the cursor.
                var selectedRow = dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                // The target row is worked out before the refresh: with the cursor on row 5 and an
                // ItemCount of 3, the cursor is moved to row 8 once the grid is rebuilt.
                var index = dgvCTC.CurrentCell.RowIndex + form.ItemCount;
                var column = dgvCTC.CurrentCell.OwningColumn.Name;

                Utils.ServerPostCall<string>("CTC/AddItems", new Dictionary<string, object>
                {
                    {"CalcHeaderID", CurrentCalcHeaderID},
                    {"CalculationGroupID", selectedRow.CalculationGroup.Value},
                    {"ItemTitle", form.Description},
                    {"ItemCount", form.ItemCount},
                    {"LockInfo", LockInfo}
                });

                // The grid must be refreshed before the cursor is moved, so that the target row
                // exists among the reloaded rows.
                DoRefresh();

                dgvCTC.CurrentCell = dgvCTC.Rows[index].Cells[column];
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            List<string> groupCodes = new List<string>();

            try
            {
                // Distinct row indexes, so a row with several selected cells is checked only once.
                var rows = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();

                // All or nothing: a single row that may not be deleted blocks the whole operation.
                // The loop stops at the first such row.
                var canDelete = true;
                foreach (var rowIndex in rows)
                {
                    var row = dgvCTC.Rows[rowIndex].Tag as RenveFen.Data.Grid.Row;
                    groupCodes.Add(row.CalculationGroupCode);

                    AddDelete addDelete = null;
                    // A row with no "AddDelete" entry, or whose entry is not an AddDelete, leaves
                    // addDelete null and so fails the check.
                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        addDelete = row.LocalData["AddDelete"] as AddDelete;
                    }

                    if (addDelete == null || !addDelete.IsPopulated || !addDelete.Delete)
                    {
                        canDelete = false;
                        break;
                    }
                }

                if (!canDelete)
                {
                    XtraMessageBox.Show(this,
                        "Some of the items you have selected may not be deleted.",
                        "Unable to Delete",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Choosing No returns before any server call, so nothing has been changed.
                if (XtraMessageBox.Show("Delete selected items?",
                    "Delete Items?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // Cells without a CellTag are skipped, and repeated item IDs collapse into one, so
                // each item is sent once.
                var itemIds = dgvCTC.SelectedCells.Cast<DataGridViewCell>()
                    .Where(c => c.Tag != null && c.Tag is CellTag)
                    .Select(c => c.Tag as CellTag)
                    .Select(c => c.ItemID.Value)
                    .Distinct()
                    .ToList();

                // The row above the current one is captured before the refresh so the cursor can
                // be put back near the deleted rows. If the current row is the first, the first row is used.
                var index = Math.Max(dgvCTC.CurrentCell.RowIndex - 1, 0);
                // The column is kept by name and looked up again in the rebuilt rows after the
                // refresh.
                var column = dgvCTC.CurrentCell.OwningColumn.Name;

                Utils.ServerPostCall<string>("CTC/DeleteItems", new Dictionary<string, object>
                {
                    {"CalcHeaderID", CurrentCalcHeaderID},
                    {"CTCalculationItemIDs", itemIds},
                    {"LockInfo", LockInfo}
                });

                // Entries are collected once per selected cell, not once per row, so a row with
                // several selected cells adds its item several times. A row with no
                // CalculationItem value adds 0.
                List<long> calcItemIds = new List<long>();

                foreach (DataGridViewCell cell in dgvCTC.SelectedCells)
                {
                    var row = cell.OwningRow;
                    if (row.Tag != null)
                    {
                        var taggedRow = row.Tag as Row;
                        calcItemIds.Add(taggedRow.CalculationItem.GetValueOrDefault());
                    }
                }
                foreach(var calI in calcItemIds)
                {
                    // Comment deletion is keyed by the calculation ID, the "CTC" grid name and the
                    // item's row ID narrowed to int.
                    CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, "CTC", (int)calI);
                }

                // Order matters here: the grid is refreshed first, then comments are reloaded for
                // the grid's tax period, and then the address table is rebuilt against the
                // refreshed rows.
                DoRefresh();

                CommentsController.ReloadComments(CommentsController.GetTaxPeriodIdByGrid(dgvCTC));

                CommentsController.RebuildAddressTable(dgvCTC, Grid);

                // Because index was lowered by one and floored at 0, this lands on the row above
                // the old current row, or on the first row.
                dgvCTC.CurrentCell = dgvCTC.Rows[index].Cells[column];

                // Passes this control's Identity to the program-wide refresh after the local
                // rebuild.
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                // A failed delete is recognised by an ordinal prefix match on the server's
                // reference-constraint message. Any other failure falls through to the generic
                // handler.
                if (ex.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                {
                    // Only the distinct, non-empty group codes gathered in the check loop decide
                    // which message is shown.
                    groupCodes = groupCodes.Distinct().Where(x => !string.IsNullOrEmpty(x)).ToList();
                    if (groupCodes.Count == 1)
                    {
                        // With one code: "CTC_B" points to the income statement disclosure views,
                        // and any other code points to the DTC. Two or more codes get the combined
                        // message.
                        if (groupCodes[0] == "CTC_B")
                        {
                            XtraMessageBox.Show(this,
                                "Please ensure all selected item(s) are unmapped from the all income statement disclosure views before attempting to delete them.",
                                "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            XtraMessageBox.Show(this,
                                "Please ensure all selected item(s) are unmapped from the DTC before attempting to delete them.",
                                "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        XtraMessageBox.Show(this,
                            "Please ensure all selected item(s) are unmapped from all income statement disclosure views and the DTC before attempting to delete them.",
                            "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                // When the current cell has no tag, nothing is sent and the grid is not refreshed.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    // A direct cast, so a tag that is not a CellTag throws, and the exception is
                    // reported by the catch below.
                    var selectedItem = (CellTag) dgvCTC.CurrentCell.Tag;
                    Utils.ServerPostCall<string>("CTC/MoveItemUp", new Dictionary<string, object>
                    {
                        {"CalcHeaderID", CurrentCalcHeaderID},
                        {"CTCalculationItemID", selectedItem.ItemID.Value},
                        {"LockInfo", LockInfo}
                    });

                    // The refresh redraws the grid in the server's new order.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    // Mirrors btnUp_Click but posts to the MoveItemDown endpoint.
                    var selectedItem = (CellTag) dgvCTC.CurrentCell.Tag;
                    Utils.ServerPostCall<string>("CTC/MoveItemDown", new Dictionary<string, object>
                    {
                        {"CalcHeaderID", CurrentCalcHeaderID},
                        {"CTCalculationItemID", selectedItem.ItemID.Value},
                        {"LockInfo", LockInfo}
                    });

                    // As with moving up, the grid is rebuilt from the server's order.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the exception reporting is added here; the dialog itself does the work.
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                // Failures opening or completing the attachment dialog are reported at medium
                // severity.
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion
    }
}
