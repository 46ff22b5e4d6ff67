/*
 * Drives the CFC calculation grid's context menu and its cell events. When the menu opens, the
 * current cell's tag and its worksheet mapping decide which of Map, Unmap, Swap Sign and
 * Percentage are enabled. The mapping is looked up in ThisWorksheetMappings by "CFC" and the
 * cell's item ID. Each click handler finds the same cell again through the menu's source grid and
 * looks up the same mapping. It then posts a server call and rebuilds the control with LoadLists,
 * then PopulateGrid, then a refresh of this control. The grid handlers enable toolbar buttons from
 * per-row LocalData entries, and route clicks and double-clicks by the cell's CellType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Objects;
using OneClickEditSpanningDataGridView = RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView;
using Row = RenveFen.Data.Grid.Row;
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        #region Context Menu Handler


        /// <summary>
        /// Runs each time the menu opens. Every mapping item is disabled first, so each early
        /// return below leaves a menu with no mapping action available.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;
            var targetDataGridView = menu.SourceControl as DataGridView;

            // Items are found by key among the top-level items only, since searchAllChildren is
            // false; First throws if a key is absent.
            var itemMap = menu.Items.Find(_mapItemKey, false).First();
            var itemUnmap = menu.Items.Find(_unmapItemKey, false).First();
            var itemSwapSign = menu.Items.Find(_swapItemKey, false).First();
            var itemPercentage = menu.Items.Find(_percentageItemKey, false).First();
            var separatorPercentage = menu.Items.Find(_separatorItemKey, false).First();

            itemMap.Enabled = false;
            itemUnmap.Enabled = false;
            itemSwapSign.Enabled = false;
            itemPercentage.Enabled = false;
            separatorPercentage.Visible = false;

            // The audit log item follows dgvCTC's current cell, not the menu's source grid.
            // Because it is set before the editable check, it is updated even when the control is
            // read-only.
            _viewAuditLog.Enabled = dgvCTC.CurrentCell?.Tag != null;

            // In a non-editable control, all four mapping items stay disabled.
            if (_editable == false) return;

            var currentCell = targetDataGridView.CurrentCell;

            // The tag is cast directly, so a tag of another type throws here rather than yielding
            // null.
            var cellTag = (CellTag)currentCell?.Tag;

            // Cells with no tag, and cells that are not of type UserInputted, cannot be mapped. The menu
            // stays fully disabled for them.
            if (cellTag == null) return;

            // Only UserInputted cells take part in mapping; labels, comment cells and document
            // cells leave the menu disabled.
            if (cellTag.CellType != CellType.UserInputted) return;
            
            var row = (targetDataGridView.Rows[currentCell.RowIndex].Tag as Row);

            string calcGroupCode = row.CalculationGroupCode;

            // A missing ItemID becomes 0 through GetValueOrDefault. IsPopulated on the result
            // tells whether the cell already has a mapping.
            var mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, cellTag.ItemID.GetValueOrDefault());

            // Outside the "CTC_M" group, Map is the exact opposite of the other three. A mapped
            // cell offers Unmap, Swap Sign and Percentage, and an unmapped cell offers Map.
            if (calcGroupCode != "CTC_M")
            {
                itemUnmap.Enabled = mapping.IsPopulated;
                itemSwapSign.Enabled = mapping.IsPopulated;
                itemPercentage.Enabled = mapping.IsPopulated;

                itemMap.Enabled = !itemUnmap.Enabled;
            }
            else
            {
                // In the "CTC_M" group a mapped cell is handled as elsewhere, but an unmapped cell
                // keeps Map disabled from the reset above, so it cannot be mapped from this menu.
                if (mapping.IsPopulated)
                {
                    itemMap.Enabled = false;
                    itemUnmap.Enabled = true;
                    itemSwapSign.Enabled = true;
                    itemPercentage.Enabled = true;
                }
                else
                {
                    itemUnmap.Enabled = false;
                    itemSwapSign.Enabled = false;
                    itemPercentage.Enabled = false;
                }
            }

            // A read-only cell loses Map even when unmapped, while the Unmap, Swap Sign and
            // Percentage states chosen above are kept.
            if (currentCell.ReadOnly == true)
            {
                itemMap.Enabled = false;
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            // Map makes no server call here and hands over to DisplayMapCellHelp.
            DisplayMapCellHelp();

        }


        private void UnmapItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            // The grid is reached through the clicked item's owner menu and its SourceControl, so
            // the action applies to whichever grid opened the menu.
            var menu = item.Owner as ContextMenuStrip;

            DataGridView theDataGridView = menu.SourceControl as DataGridView;

            var currentCell = theDataGridView.CurrentCell;

            // A cell with no tag does nothing.
            var cellTag = (CellTag)currentCell.Tag;

            if (cellTag == null) return;

            try
            {

                var row = theDataGridView.Rows[currentCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                
                var mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, cellTag.ItemID.GetValueOrDefault());

                // Deletes the mapping by its ID, with the current LockInfo. If the call throws,
                // control jumps to HandleError and the lists and grid are not reloaded.
                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<String, object> { { "MappingID", mapping.ID }, { "LockInfo", LockInfo } });


                // Unmap broadcasts an "UPDATE-MAPPINGS" refresh tagged with the calculation type
                // and ID before reloading locally. Swap Sign and Percentage do not send this
                // broadcast.
                var refreshData = new RefreshData("CTCEditor-UnmapItem")
                {
                    "UPDATE-MAPPINGS",
                    { "CalculationType",CalculationType },
                    { "CalculationID",CalculationID.ToString() }
                };

                Program.DoRefresh(refreshData);

                // The lists are reloaded first, the grid is then rebuilt with PopulateGrid(true),
                // and the control's own identity is refreshed last.
                LoadLists();

                PopulateGrid(true);

                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            var itemSwapSign = sender as ToolStripMenuItem;
            var menu = itemSwapSign.Owner as ContextMenuStrip;

            DataGridView theDataGridView = menu.SourceControl as DataGridView;

            var currentCell = theDataGridView.CurrentCell;

            var cellTag = (CellTag)currentCell.Tag;

            if (cellTag == null) return;

            try
            {
                var row = (theDataGridView.Rows[currentCell.RowIndex].Tag as RenveFen.Data.Grid.Row);

                string calcgrpcode = row.CalculationGroupCode;
                int calcrow = row.CalculationItemSequence.GetValueOrDefault();

                var mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, cellTag.ItemID.GetValueOrDefault());

                // Asks the server to flip the sign of the mapping found for this cell's item ID.
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<String, object> { { "MappingID", mapping.ID }, { "LockInfo", LockInfo } });

                LoadLists();

                PopulateGrid(true);

                // Uses the mapping object captured before the reload, so its WorksheetRow is the
                // row that was mapped when the menu item was clicked.
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);

                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            var itemSetPercentage = sender as ToolStripMenuItem;
            var menu = itemSetPercentage.Owner as ContextMenuStrip;

            var theDataGridView = menu.SourceControl as DataGridView;

            var currentCell = theDataGridView.CurrentCell;

            var cellTag = (CellTag)currentCell.Tag;

            if (cellTag == null) return;

            try
            {
                var row = (theDataGridView.Rows[currentCell.RowIndex].Tag as RenveFen.Data.Grid.Row);

                var mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, cellTag.ItemID.GetValueOrDefault());

                // The dialog opens with the mapping's current percentage. Cancelling or closing it
                // with any result other than OK returns before anything is sent.
                var mip = new MappingPercentage() { Percentage = mapping.Percentage };

                if (mip.ShowDialog(this) != DialogResult.OK)
                    return;

                // Sends the percentage entered in the dialog, then reloads and refreshes in the
                // same order as Swap Sign.
                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<String, object> { { "MappingID", mapping.ID }, { "Percentage", mip.Percentage }, { "LockInfo", LockInfo } });

                LoadLists();

                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);

                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion


        #region Presentation Grid


        /// <summary>
        /// Skipped while the grid reports Redrawing. Otherwise all eight toolbar buttons are
        /// disabled, then each is re-enabled from the current row's LocalData.
        /// </summary>
        private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
        {
            var theDataGridView = sender as OneClickEditSpanningDataGridView;

            try
            {
                if (theDataGridView.Redrawing == false)
                {
                    this.btnAddComment.Enabled = false;
                    this.btnAttachFile.Enabled = false;
                    this.btnCalculationDocuments.Enabled = false;
                    this.btnReviewComments.Enabled = false;

                    this.btnAddNew.Enabled = false;
                    this.btnDelete.Enabled = false;
                    this.btnUp.Enabled = false;
                    this.btnDown.Enabled = false;

                    var row = theDataGridView.Rows[theDataGridView.CurrentCell.RowIndex].Tag as Row;

                    Annotation annotation = null;

                    // A missing key, a value of another type, or an entry that is not populated
                    // leaves that group of buttons disabled.
                    if (row.LocalData.ContainsKey("Annotation"))
                    {
                        annotation = row.LocalData["Annotation"] as Annotation;
                    }

                    if (annotation != null && annotation.IsPopulated == true)
                    {
                        if (annotation.AddComments)
                        {
                            this.btnAddComment.Enabled = true;
                        }

                        if (annotation.AddDocuments)
                        {
                            // One AddDocuments flag controls both the attach-file and
                            // calculation-documents buttons.
                            this.btnAttachFile.Enabled = true;
                            this.btnCalculationDocuments.Enabled = true;
                        }

                        if (annotation.AddReviewComments)
                        {
                            this.btnReviewComments.Enabled = true;
                        }
                    }

                    AddDelete addDelete = null;

                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        addDelete = row.LocalData["AddDelete"] as AddDelete;
                    }

                    // For example, a row whose LocalData holds only a populated AddDelete with Add
                    // true and Delete false ends with btnAddNew as the only enabled button.
                    if (addDelete != null && addDelete.IsPopulated == true)
                    {
                        if (addDelete.Add)
                        {
                            this.btnAddNew.Enabled = true;
                        }

                        if (addDelete.Delete)
                        {
                            this.btnDelete.Enabled = true;
                        }
                    }

                    Move move = null;

                    if (row.LocalData.ContainsKey("Move"))
                    {
                        move = row.LocalData["Move"] as Move;
                    }

                    if (move != null && move.IsPopulated == true)
                    {
                        if (move.Up)
                        {
                            this.btnUp.Enabled = true;
                        }

                        if (move.Down)
                        {
                            this.btnDown.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            var theDataGridView = sender as OneClickEditSpanningDataGridView;

            try
            {
                // The click is routed by the current cell's tag type. Untagged cells and any type
                // other than the three handled here are ignored.
                var cellTag = (CellTag)theDataGridView.CurrentCell.Tag;

                if (cellTag != null)
                {
                    switch (cellTag.CellType)
                    {
                        case CellType.AddComment:

                            LaunchCommentDialog();

                            break;

                        case CellType.AddDocument:

                            LaunchAttachmentDialog();

                            break;

                        case CellType.ReviewComment:

                            var cellRow = theDataGridView.CurrentRow.Tag as Row;

                            // Review comments need the row's calculation group; a row without one
                            // opens nothing.
                            if (cellRow.CalculationGroup == null)
                                return;

                            //Show Review Comments window
                            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyId, ThisTaxPeriod.ID, "CFC",
                                                                cellRow.CalculationGroup.Value, cellRow.CalculationItem, CurrentCalcHeaderId);

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Double-clicking a mapped value cell (UserInputted) opens the workbook at the linked cell. Unmapped cells
        /// do nothing.
        /// </summary>
        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var theDataGridView = sender as OneClickEditSpanningDataGridView;

            try
            {
                var cellTag = (CellTag)theDataGridView.CurrentCell.Tag;

                if (cellTag != null && cellTag.CellType == CellType.UserInputted)
                {
                    var cellRow = (theDataGridView.Rows[theDataGridView.CurrentCell.RowIndex].Tag as RenveFen.Data.Grid.Row);

                    // The same "CFC" and item-ID lookup as the context menu decides whether the
                    // cell is mapped.
                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, cellTag.ItemID.GetValueOrDefault());

                    if (mapping.IsPopulated)
                    {
                        // Get the WorksheetCell that matches this Mapping
                        var cell = ThisWorksheetCells.FirstOrDefault(p => p.ID == mapping.WorksheetRow);

                        if (cell.IsPopulated)
                        {
                            // Opens the workbook at that cell's SheetLocation under the current
                            // lock.
                            Program.MainTCForm.ShowWorkbook(CurrentCompanyId, ThisTaxPeriod.ID, ThisLock.ID, cell.SheetLocation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        #endregion
    }
}
