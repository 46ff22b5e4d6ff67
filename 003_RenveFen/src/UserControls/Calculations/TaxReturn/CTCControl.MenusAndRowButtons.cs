/*
 * Handles the CTC grid's menu items and row buttons. Menu items open related views on the main
 * form, passing the current company, calculation and lock IDs. Row buttons add, delete and reorder
 * items by posting to TRCTC server endpoints with the calculation ID and LockInfo, then reload the
 * grid with DoRefresh. Each handler catches exceptions and passes them to Program.HandleError,
 * except that delete turns a reference-constraint failure into a message telling the user what to
 * unmap first.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : Base.MappableControl
    {

        /// <summary>
        /// Unlike the other menu handlers, this also passes the company groups and the tax return
        /// year's start and end dates.
        /// </summary>
        private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRCombinedRTC(CurrentCompanyID, base.CalculationID, ThisCompanyGroups, ThisTRYear.StartDate, ThisTRYear.EndDate, ThisLock.ID);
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
                Program.MainTCForm.ShowTRJournal(CurrentCompanyID, base.CalculationID, ThisLock.ID);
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
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, base.CalculationID, ThisLock.ID);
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
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, base.CalculationID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Asks for a title and count, then adds that many items to the calculation group of the
        /// grid's current row.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                NewItem newItem = new NewItem
                {
                    Description = "New item"
                };

                // Cancelling the dialog sends nothing to the server.
                if (newItem.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }


                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;
                // The target group comes from the Row object stored in the current row's Tag, so
                // the new items land in whichever group the cursor is in.
                Row row = dgvCTC.CurrentRow.Tag as Row;

                Utils.ServerPostCall<string>("TRCTC/AddItems", new Dictionary<string, object>
                {
                    ["TRYearID"] = base.CalculationID,
                    ["CalculationGroupID"] = row.CalculationGroup.Value,
                    ["ItemTitle"] = newItem.Description,
                    ["ItemCount"] = newItem.ItemCount,
                    ["LockInfo"] = LockInfo,
                });
                // Reloads from the server so the added items appear in their group.
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Deletes the selected items only if every touched row allows deletion and the user
        /// confirms.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the catch block can use the collected group codes to
            // choose its message.
            List<string> codeList = new List<string>();

            try
            {
                bool okayDelete = true;
                
                // Each row is checked once even when several of its cells are selected; for
                // example, cells in rows 2, 2 and 5 give rows 2 and 5.
                foreach (int dgvRowIndex in dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct())
                {
                    Row row = dgvCTC.Rows[dgvRowIndex].Tag as Row;
                    codeList.Add(row.CalculationGroupCode);

                    AddDelete addDelete = null;

                    // A row allows deletion only when its LocalData holds an AddDelete that is
                    // populated and has Delete set; the first row that fails ends the loop.
                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        addDelete = row.LocalData["AddDelete"] as AddDelete;
                    }

                    if (addDelete == null || !addDelete.IsPopulated || !addDelete.Delete)
                    {
                        okayDelete = false;
                        break;
                    }
                }

                // If any row fails the check, nothing is sent to the server.
                if (!okayDelete)
                {
                    XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    return;
                }


                if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }


                // Item IDs come from the selected cells rather than rows, and only cells tagged
                // with a CellTag count; duplicates are removed so an item is sent once.
                List<long> items = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Tag != null && c.Tag is CellTag).Select(c => c.Tag as CellTag).Select(c => c.ItemID.Value).Distinct().ToList();
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                Utils.ServerPostCall<string>("TRCTC/DeleteItems", new Dictionary<string, object>
                {
                    ["TRYearID"] = base.CalculationID,
                    ["TRCTCalculationItemIDs"] = items,
                    ["LockInfo"] = LockInfo
                });
                // After refreshing this grid, Program is asked to refresh for this control's
                // Identity so other views see the deletion.
                DoRefresh();
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                // The reference-constraint failure is recognised by an ordinal prefix match on the
                // exception message; any other error goes to HandleError.
                if (ex.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                {
                    // Blank codes are dropped, so rows without a group code do not affect the
                    // choice of message.
                    codeList = codeList.Distinct().Where(x => !string.IsNullOrEmpty(x)).ToList();

                    // With one distinct code, CTC_B points the user to the income statement
                    // disclosure and any other code to the DTC; zero or several codes get the
                    // combined message.
                    if (codeList.Count == 1)
                    {
                        if (codeList[0] == "CTC_B")
                        {
                            XtraMessageBox.Show(this, "Please unmap the selected item(s) from the income statement disclosure before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            XtraMessageBox.Show(this, "Please unmap the selected item(s) from the DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        XtraMessageBox.Show(this, "Please unmap the selected item(s) from the income statement disclosure and DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    Program.HandleError(ex);
                }
            }
        }


        /// <summary>
        /// Moves the current cell's item up one place on the server; a cell without a tag does
        /// nothing.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("TRCTC/MoveItemUp", new Dictionary<string, object>
                    {
                        ["TRYearID"] = base.CalculationID,
                        ["TRCTCalculationItemID"] = cellTag.ItemID.Value,
                        ["LockInfo"] = LockInfo
                    });
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Mirrors btnUp_Click but calls MoveItemDown.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("TRCTC/MoveItemDown", new Dictionary<string, object>
                    {
                        ["TRYearID"] = base.CalculationID,
                        ["TRCTCalculationItemID"] = cellTag.ItemID.Value,
                        ["LockInfo"] = LockInfo
                    });
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Comment editing is handled by LaunchCommentDialog; this handler only adds error
        /// handling.
        /// </summary>
        private void btnAddComment_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchCommentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Attachment handling is delegated to LaunchAttachmentDialog, with errors routed to
        /// HandleError.
        /// </summary>
        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Opens the attachments list for this whole calculation, tagged with the CTC type, rather
        /// than for a single item.
        /// </summary>
        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                new TRAllAttachments
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationID = ThisCalculation.ID,
                    CurrentCalculationType = "CTC"
                }.ShowDialog(this);
                // After the dialog closes, lists are reloaded and the grid repopulated so it
                // reflects any changes made in the dialog.
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
