/*
 * Handles the GLR grid's toolbar buttons and its cell context menu. The reorder and swap buttons
 * read a domain object from the selected row's LocalData, post its ID and the current LockInfo to
 * a server endpoint, then reload with DoRefresh. The print, export and mapping buttons hand off to
 * methods defined elsewhere on the control, and errors they raise go to Program.HandleError at
 * medium severity. The context menu works out a mapping column code from the clicked column and
 * the _showFC toggle, then looks up the worksheet mapping for that code and the cell's item. Map
 * or Unmap is enabled depending on the result, and Unmap deletes that mapping on the server, then
 * refreshes both the mapping views and this grid.
 */
using System;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.GLR;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// Moves the selected GLR item one place down by posting the header ID and item ID, then
        /// reloads so the new order shows. Nothing is sent when the current row's Tag is not a Row.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {

                // The grid row's Tag holds a Row, and its LocalData dictionary stores the domain
                // object under a string key such as "GLRInfo".
                var row = dgvGLR.CurrentRow.Tag as Row;

                if (row != null)
                {
                    GLRInfo glrItem = null;
                    if (row.LocalData.ContainsKey("GLRInfo"))
                    {
                        glrItem = row.LocalData["GLRInfo"] as GLRInfo;
                    }

                    Utils.ServerPostCall<string>("GLR/MoveItemDown",
                         new System.Collections.Generic.Dictionary<string, object>
                         {
                             {"GLRHeaderID", ThisGLR.ID},
                             {"GLRItemID", glrItem.ID},
                             {"LockInfo", LockInfo }
                         });

                    // DoRefresh runs only after the post returns. If the post throws, the refresh
                    // is skipped and the error goes to HandleError.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        /// <summary>
        /// Swaps the selected journal entry on the server. It acts only when the row carries a
        /// populated GLRJournalInfo; otherwise the click does nothing. The journal's own ID is sent
        /// under the key GLRItemID.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvGLR.CurrentRow.Tag as Row;

                GLRJournalInfo info =null;
                if (row.LocalData.ContainsKey("GLRJournalInfo"))
                {
                    info = row.LocalData["GLRJournalInfo"] as GLRJournalInfo;
                }
                if (info != null && info.IsPopulated)
                {
                    Utils.ServerPostCall<string>("GLR/SwapGLRJournal",
                                    new System.Collections.Generic.Dictionary<string, object>
                                    {

                        {"GLRItemID", info.ID},
                        {"LockInfo", LockInfo }
                                    });

                    DoRefresh();



                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        /// <summary>
        /// The print button's main click prints the calculation now shown. Its drop-down item below
        /// prints a set of chosen calculations instead.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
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
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Export mirrors print: the main button exports the current calculation, and the menu item
        /// exports a selection.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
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
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Opens the GLRMapping dialog modally for the current company, GLR and calculation. The
        /// grid is reloaded only when the dialog reports NeedsRefresh. Exceptions pass to the
        /// caller, and btnMapping_Click reports them.
        /// </summary>
        private void ShowCalcMappings()
        {
            try
            {
                var form = new GLRMapping
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentGLRID = ThisGLR.ID,
                    CurrentCalculationID = ThisCalculation.ID
                };
                form.ShowDialog(this);

                if (form.NeedsRefresh)
                  DoRefresh();
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
                ShowCalcMappings();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        /// <summary>
        /// Flips the button's check state and copies it into _showFC before reloading. The context
        /// menu reads the same flag when choosing between the foreign and plain mapping codes.
        /// </summary>
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        #region Context Menu
        /// <summary>
        /// Sets up the menu each time it opens. Map, Unmap and SetPercentage are first switched
        /// off, so every early return leaves them off. View audit log depends only on the cell
        /// having a tag, so it stays usable even when the control is not editable.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                _MapItem.Enabled = false;
                _UnmapItem.Enabled = false;
                _SetPercentage.Visible = false;
                _viewAuditLog.Enabled = dgvGLR.CurrentCell?.Tag != null;

                if (!Editable)
                    return;

                var cell = dgvGLR.CurrentCell;

                var cellTag = (CellTag)cell?.Tag;
                // Only currency cells that carry a CellTag can be mapped.
                if (cellTag == null || cellTag.CellType != CellType.Currency)
                    return;

                var row = dgvGLR.CurrentRow.Tag as Row;

                GLRInfo glrItem = null;
                if (row.LocalData.ContainsKey("GLRInfo"))
                {
                    glrItem = row.LocalData["GLRInfo"] as GLRInfo;

                }
                if (glrItem == null || !glrItem.IsPopulated)
                    return;

                // A missing ItemID becomes 0 and is still used in the lookup.
                var itemID = cellTag.ItemID.GetValueOrDefault();

                // The mapping column code depends on both the grid column and the foreign-currency
                // toggle: OriginalAmount maps to "O", or "FO" with foreign currency shown, and
                // RenveFenAmount maps to "T" or "FT". Any other column leaves the code empty.
                var mapColumn = string.Empty;
                // Worked case: with foreign currency shown, a cell in the RenveFenAmount column
                // gives "FT", which is looked up together with "GLR" and the cell's item ID.
                if (_showFC)
                {
                    switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                    {

                        case nameof(GLRInfo.OriginalAmount):
                            mapColumn = "FO";
                            break;
                        case nameof(GLRInfo.RenveFenAmount):
                            mapColumn = "FT";
                            break;
                    }
                }
                else
                {
                    switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                    {

                        case nameof(GLRInfo.OriginalAmount):
                            mapColumn = "O";
                            break;
                        case nameof(GLRInfo.RenveFenAmount):
                            mapColumn = "T";
                            break;
                    }

                }
                // An unpopulated result means no mapping exists yet, so Map is offered. A
                // populated one offers Unmap, plus SwapSign and SetPercentage, which act on an
                // existing mapping.
                var thisMapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "GLR", mapColumn, itemID);

                _MapItem.Enabled = !thisMapping.IsPopulated;
                _UnmapItem.Enabled = thisMapping.IsPopulated;

                _SwapSign.Visible = _UnmapItem.Enabled;
                _SetPercentage.Visible = _UnmapItem.Enabled;

                // A read-only cell that is already mapped can still be unmapped, but an unmapped
                // read-only cell can't be mapped.
                if (cell.ReadOnly)
                    _MapItem.Enabled = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mapping itself is started through DisplayMapCellHelp. Exceptions from it pass to the
        /// menu's caller.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                DisplayMapCellHelp();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Repeats the Opening handler's column-code lookup to find the mapping ID, because the
        /// click carries no reference to the cell that was checked.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvGLR.CurrentCell;

                var cellTag = (CellTag)cell.Tag;
                if (cellTag == null)
                    return;

                var row = dgvGLR.CurrentRow.Tag as Row;

                GLRInfo glrItem = null;
                if (row.LocalData.ContainsKey("GLRInfo"))
                {
                    glrItem = row.LocalData["GLRInfo"] as GLRInfo;
                }
                // With no populated GLR item there is nothing to unmap, so Map is disabled and
                // nothing is sent.
                if (glrItem == null || !glrItem.IsPopulated)
                {
                    _MapItem.Enabled = false;
                    return;
                }

                var itemID = cellTag.ItemID.GetValueOrDefault();

                var mapColumn = string.Empty;
                if (_showFC)
                {
                    switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                    {

                        case nameof(GLRInfo.OriginalAmount):
                            mapColumn = "FO";
                            break;
                        case nameof(GLRInfo.RenveFenAmount):
                            mapColumn = "FT";
                            break;
                    }
                }
                else
                {
                    switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                    {

                        case nameof(GLRInfo.OriginalAmount):
                            mapColumn = "O";
                            break;
                        case nameof(GLRInfo.RenveFenAmount):
                            mapColumn = "T";
                            break;
                    }

                }
                var thisMapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "GLR", mapColumn, itemID);



                // The delete is sent with the mapping's ID. The refreshes below run only after it
                // succeeds.
                Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                      new System.Collections.Generic.Dictionary<string, object>
                      {
                          { "MappingID" , thisMapping.ID },
                          {"LockInfo", LockInfo }
                      });

                // The named refresh carries an UPDATE-MAPPINGS action, the calculation type and
                // ID, and the worksheet row of the removed mapping as the row to focus. This is
                // broadcast through Program.DoRefresh.
                var rd = new RefreshData("GLREditor-UnmapItem")
                {
                    "UPDATE-MAPPINGS",
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() },
                    { "FocusMapSheetRowID", thisMapping.WorksheetRow.ToString() }
                };
                Program.DoRefresh(rd);

                // After the broadcast, this control reloads its own lists and grid, then issues a
                // refresh keyed by its Identity.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #endregion

    }
}
