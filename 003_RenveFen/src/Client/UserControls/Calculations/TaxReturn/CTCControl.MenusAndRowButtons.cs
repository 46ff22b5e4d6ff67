/*
 * Handles the menu items and row buttons of the CTC grid. The menu items open related views on the
 * main form for the current company, calculation and lock. The row buttons post item changes to
 * "TRCTC/" server endpoints, passing CalculationID as TRYearID together with LockInfo, and then
 * reload the grid with DoRefresh so it shows the server's new state. Every handler catches its
 * exceptions and passes them to Program.HandleError. Delete also checks each selected row on the
 * client first and turns reference-constraint failures into specific guidance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Logic.Calculations;
using DataGridViewCellCollection = System.Windows.Forms.DataGridViewCellCollection;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using Row = RenveFen.Data.Grid.Row;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        #region Event Handlers

        /// <summary>
        /// Opens the combined CTC view for the current company group set, using the start and end
        /// dates of the current year.
        /// </summary>
        private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRCombinedCTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTRYear.StartDate, ThisTRYear.EndDate, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Takes the same arguments as the combined CTC handler but opens the RTC view.
        /// </summary>
        private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRCombinedRTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTRYear.StartDate, ThisTRYear.EndDate, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// The journal, trial balance and workbook views take only company, calculation and lock
        /// ID, with no groups or dates.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRJournal(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog starts with a default description, and the user can change both the
                // description and the number of items to add.
                var dlg = new RenveFen.Client.Forms.Dialogs.Calculations.NewItem { Description = "New item" };
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    var ct = (CellTag)dgvCTC.CurrentCell.Tag;
                    // The current row's Row tag supplies the calculation group that receives the
                    // new items. If the tag is not a Row, `as` gives null and the dereference
                    // throws, which the catch below reports.
                    var row = dgvCTC.CurrentRow.Tag as Row;
                    // The server creates ItemCount items titled with the dialog's description. The
                    // returned string is not used.
                    Utils.ServerPostCall<string>("TRCTC/AddItems", new Dictionary<string, object>
                    {
                        { "TRYearID", CalculationID },
                        { "CalculationGroupID", row.CalculationGroup.Value },
                        { "ItemTitle", dlg.Description },
                        { "ItemCount", dlg.ItemCount },
                        { "LockInfo", LockInfo }
                    });
                    // Reloads the grid so the new items appear in their server-assigned positions.
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Declared outside the inner try so that its catch can use the group codes of the
                // checked rows to choose an error message.
                var setCodes = new List<string>();
                try
                {
                    // A selection can span several cells of one row, so the row indices are made
                    // distinct and each row is checked once. For example, cells in rows 4, 4 and 7
                    // give rows 4 and 7.
                    var selectedRows = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                    // Check to make sure every item is marked as deleteable by the server
                    foreach (var i in selectedRows)
                    {
                        var row = dgvCTC.Rows[i].Tag as Row;
                        setCodes.Add(row.CalculationGroupCode);
                        AddDelete ad = null;
                        // A row can be deleted only if its LocalData holds an AddDelete entry that
                        // is populated and has Delete set. One failing row aborts the whole
                        // operation before anything is sent to the server.
                        if (row.LocalData.ContainsKey("AddDelete"))
                        {
                            ad = row.LocalData["AddDelete"] as AddDelete;
                        }
                        if (ad == null || !ad.IsPopulated || !ad.Delete)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                    // Only an explicit No cancels the deletion here.
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        return;
                    }
                    // Start processing
                    var ids = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Tag != null && c.Tag is CellTag).Select(c => c.Tag as CellTag).Select(c => c.ItemID.Value).Distinct().ToList();
                    var ct = (CellTag)dgvCTC.CurrentCell.Tag;
                    Utils.ServerPostCall<string>("TRCTC/DeleteItems", new Dictionary<string, object>
                    {
                        { "TRYearID", CalculationID },
                        { "TRCTCalculationItemIDs", ids },
                        { "LockInfo", LockInfo }
                    });
                    DoRefresh();
                    // After the local reload, also triggers the program-level refresh for this
                    // control's Identity.
                    Program.DoRefresh(Identity);
                }
                catch (Exception exception)
                {
                    // The server's foreign-key conflict is recognised only by the prefix of its
                    // message text, matched ordinally. Any other failure goes to the general error
                    // handler.
                    if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                    {
                        // Duplicates and blank codes are dropped first. For example, ["CTC_B",
                        // "CTC_B", ""] becomes ["CTC_B"]. A single code picks the message: CTC_B
                        // points to the income statement disclosure and any other code points to
                        // the DTC. Several codes produce the combined message.
                        setCodes = setCodes.Distinct().Where(x => !String.IsNullOrEmpty(x)).ToList();
                        if (setCodes.Count == 1)
                        {
                            if (setCodes[0] == "CTC_B")
                            {
                                DevExpress.XtraEditors.XtraMessageBox.Show(this, "Please unmap the selected item(s) from the income statement disclosure before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                DevExpress.XtraEditors.XtraMessageBox.Show(this, "Please unmap the selected item(s) from the DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "Please unmap the selected item(s) from the income statement disclosure and DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        Program.HandleError(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                // Cells without a tag ignore the click. A null CurrentCell would throw here and be
                // reported by the catch.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    var ct = (CellTag)dgvCTC.CurrentCell.Tag;
                    // The server moves the item one position up, so the order lives on the server
                    // and the reload shows the new position.
                    Utils.ServerPostCall<string>("TRCTC/MoveItemUp", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "TRCTCalculationItemID", ct.ItemID.Value },
                            { "LockInfo", LockInfo }
                        });
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same tag guard as the up button.
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    var ct = (CellTag)dgvCTC.CurrentCell.Tag;
                    // The server moves the item one position down, and the grid is then reloaded.
                    Utils.ServerPostCall<string>("TRCTC/MoveItemDown", new Dictionary<string, object>
                        {
                            { "TRYearID", CalculationID },
                            { "TRCTCalculationItemID", ct.ItemID.Value },
                            { "LockInfo", LockInfo }
                        });
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog logic lives in LaunchCommentDialog. This handler only adds the common
                // error reporting.
                LaunchCommentDialog();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                // The same pattern applies here, with the attachment dialog opened through
                // LaunchAttachmentDialog.
                LaunchAttachmentDialog();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion
    }
}
