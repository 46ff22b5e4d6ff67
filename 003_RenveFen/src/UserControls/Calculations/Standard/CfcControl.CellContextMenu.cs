/*
 * Drives the right-click menu and the click and selection events of the CFC item grid. The menu's
 * Opening handler reads the current cell's CellTag and looks up its worksheet mapping by "CFC" and
 * item ID to decide which mapping items are enabled or visible. Each mapping click handler posts
 * one change to the server, then reloads lists, repopulates the grid and refreshes this control's
 * Identity. Map and unmap also broadcast an "UPDATE-MAPPINGS" refresh first. Selection changes set
 * toolbar buttons from flags stored in the row's LocalData, and clicks open comment, attachment,
 * review-comment or workbook views, with errors passed to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        #region Grid Methods
        /// <summary>
        /// Runs before the menu shows: every mapping item is first disabled or hidden, then opened
        /// up again only for an editable grid whose current cell is a reference cell. Items are
        /// found by key among top-level items only, and First() throws if a key is absent.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip c = sender as ContextMenuStrip;
            DataGridView dgv = c.SourceControl as DataGridView;
            ToolStripItem mapItem = c.Items.Find(_mapItemKey, false).First();
            ToolStripItem unmapItem = c.Items.Find(_unmapItemKey, false).First();
            ToolStripItem swapItem = c.Items.Find(_swapItemKey, false).First();
            ToolStripItem percentageItem = c.Items.Find(_percentageItemKey, false).First();
            // The separator is hidden here and nothing later in this method shows it again.
            ToolStripItem separatorItem = c.Items.Find(_separatorItemKey, false).First();

            mapItem.Enabled = false;
            unmapItem.Enabled = false;

            swapItem.Visible = false;
            percentageItem.Visible = false;
            separatorItem.Visible = false;

            // Set before the editable check, so the audit log item still follows the tag of
            // dgvCTC's current cell when the grid is read-only.
            _viewAuditLog.Enabled = dgvCTC.CurrentCell?.Tag != null;

            // Returning here leaves map and unmap disabled and swap and percentage hidden.
            if (!_editable)
            { return; }

            DataGridViewCell currentCell = dgv.CurrentCell;
            CellTag t = (CellTag)currentCell?.Tag;

            if (t == null || t.CellType != CellType.ReferenceCell)
            { return; }

            // The row's Tag holds the Data.Grid.Row whose CalculationGroupCode picks the branch
            // below.
            string type = (dgv.Rows[currentCell.RowIndex].Tag as Data.Grid.Row).CalculationGroupCode;
            // A tag with no ItemID is looked up as item 0.
            long id = t.ItemID ?? 0;
            WorksheetMapping m = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, id);

            // Rows outside group "CTC_M" tie all three items to one mapping state: a populated
            // mapping enables unmap and shows the sign swap and percentage items, and map is
            // enabled only when unmap is not.
            if (type != "CTC_M")
            {
                percentageItem.Visible = swapItem.Visible = unmapItem.Enabled = m.IsPopulated;

                mapItem.Enabled = !unmapItem.Enabled;
            }
            else
            {
                // In "CTC_M" rows this branch never enables map: with no mapping it stays disabled
                // from the reset above, so these rows can only have an existing mapping unmapped,
                // sign-swapped or given a percentage here.
                if (m.IsPopulated)
                {
                    mapItem.Enabled = false;
                    unmapItem.Enabled = true;
                    swapItem.Visible = true;
                    percentageItem.Visible = true;
                }
                else
                {
                    unmapItem.Enabled = false;
                    swapItem.Visible = false;
                    percentageItem.Visible = false;
                }
            }

            // Applied last, so a read-only cell can still be unmapped, swapped or given a
            // percentage, but never newly mapped.
            if (currentCell.ReadOnly)
            {
                mapItem.Enabled = false;
            }
        }

        /// <summary>
        /// Maps the current cell's item to a worksheet row picked in MappingSelector. Cancelling
        /// the dialog changes nothing.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag t = (CellTag)(((sender as ToolStripMenuItem).Owner as ContextMenuStrip).SourceControl as DataGridView).CurrentCell.Tag;

                if (t != null)
                {
                    long id = t.ItemID ?? 0;
                    // Built from the same "CFC" and empty-string pair used in the SelectDetail
                    // lookups.
                    string itemType = SelectHelper.CreateTag("CFC", string.Empty);

                    // The selector gets the company, tax period and calculation IDs and the
                    // current mappings.
                    MappingSelector p = new MappingSelector
                    {
                        CurrentCompanyID = CurrentCompanyId,
                        CurrentCalculationType = "TP",
                        CurrentCalculationID = ThisTaxPeriod.ID,
                        CurrentMappings = ThisWorksheetMappings,
                        WorkbookCalcID = ThisCalculation.ID
                    };
                    p.WorkbookCalcID = ThisCalculation.ID;

                    if (p.ShowDialog(this) == DialogResult.OK)
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>
                        {
                            { "TaxPeriodID", ThisTaxPeriod.ID },
                            { "ItemType", itemType },
                            { "ItemID", id },
                            { "Row", p.SelectedCell.ID },
                            { "LockInfo", LockInfo }
                        };

                        // The returned string is not used. If the call throws, the catch skips
                        // every refresh below.
                        Helpers.Utils.ServerPostCall<string>("CFC/AddMapping", data);

                        // The collection initializer adds a bare "UPDATE-MAPPINGS" entry plus
                        // calculation type and ID pairs, so other listeners can reload mappings
                        // for this calculation.
                        RefreshData r = new RefreshData("CFCEditor-MapItem") { 
                            "UPDATE-MAPPINGS",
                            { "CalculationType", CalculationType },
                            { "CalculationID", CalculationID.ToString() }
                        };

                        Program.DoRefresh(r);

                        // Lists are reloaded before PopulateGrid(true) rebuilds the grid, and the
                        // Identity refresh comes last.
                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the current item's mapping by its mapping ID, with no confirmation. The menu
        /// enables this only when the mapping is populated.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridView dgv = ((sender as ToolStripMenuItem).Owner as ContextMenuStrip).SourceControl as DataGridView;
                DataGridViewCell currentCell = dgv.CurrentCell;
                CellTag t = (CellTag)currentCell.Tag;

                if (t != null)
                {
                    long id = t.ItemID ?? 0;

                    // Looked up again from ThisWorksheetMappings as last loaded, rather than
                    // reusing the object found when the menu opened.
                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, id);

                    Dictionary<string, object> data = new Dictionary<string, object>{
                        {"MappingID", mapping.ID },
                        { "LockInfo", LockInfo }
                    };

                    Helpers.Utils.ServerPostCall<string>("Workbook/DeleteMapping", data);

                    // Same mapping broadcast as in MapItem_Click, so other views drop the deleted
                    // mapping.
                    RefreshData rd = new RefreshData("CTCEditor-UnmapItem") { 
                        "UPDATE-MAPPINGS",
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() }
                    };

                    Program.DoRefresh(rd);

                    LoadLists();
                    PopulateGrid(true);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Asks the server to flip the sign of the current item's mapping. Unlike map and unmap, no
        /// "UPDATE-MAPPINGS" broadcast is sent, only the local reload and the Identity refresh.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridView dgv = ((sender as ToolStripMenuItem).Owner as ContextMenuStrip).SourceControl as DataGridView;
                DataGridViewCell currentCell = dgv.CurrentCell;
                CellTag t = (CellTag)currentCell.Tag;

                if (t != null)
                {
                    long itemID = t.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, itemID);

                    Dictionary<string, object> data = new Dictionary<string, object>{
                        { "MappingID", mapping.ID },
                        { "LockInfo", LockInfo }
                    };

                    Helpers.Utils.ServerPostCall<string>("Workbook/SwapMappingSign", data);

                    LoadLists();
                    PopulateGrid(true);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Sets the percentage for a mapped item
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridView dgv = ((sender as ToolStripMenuItem).Owner as ContextMenuStrip).SourceControl as DataGridView;
                DataGridViewCell currentCell = dgv.CurrentCell;
                CellTag t = (CellTag)currentCell.Tag;

                if (t != null)
                {
                    long itemID = t.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, itemID);

                    // The dialog is pre-filled with the mapping's current percentage, and the
                    // edited value is posted only on OK.
                    MappingPercentage p = new MappingPercentage { Percentage = mapping.Percentage };

                    if (p.ShowDialog(this) == DialogResult.OK)
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>{
                            { "MappingID", mapping.ID },
                            { "Percentage", p.Percentage },
                            { "LockInfo", LockInfo }
                        };

                        Helpers.Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", data);

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Disables all eight toolbar buttons, then re-enables them from the row's "Annotation",
        /// "AddDelete" and "Move" LocalData entries. Each entry counts only when present, of the
        /// expected type and populated.
        /// </summary>
        private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
        {
            Helpers.GridView.OneClickEditSpanningDataGridView grid = sender as Helpers.GridView.OneClickEditSpanningDataGridView;

            try
            {
                // While the grid reports Redrawing, the buttons keep their previous state.
                if (grid.Redrawing) { return; }

                btnAddComment.Enabled = false;
                btnAttachFile.Enabled = false;
                btnCalculationDocuments.Enabled = false;
                btnReviewComments.Enabled = false;
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;

                // The row's Tag must be a Data.Grid.Row for the LocalData checks below.
                Data.Grid.Row row = grid.Rows[grid.CurrentCell.RowIndex].Tag as Data.Grid.Row;

                Data.Annotation annotation = null;
                // The as cast yields null for a value of another type, which is then treated like
                // a missing entry.
                if (row.LocalData.ContainsKey("Annotation")) annotation = row.LocalData["Annotation"] as Data.Annotation;

                if (annotation != null && annotation.IsPopulated)
                {
                    if (annotation.AddComments)
                        btnAddComment.Enabled = true;

                    // One flag controls both document buttons: attaching files and viewing
                    // calculation documents.
                    if (annotation.AddDocuments)
                    {
                        btnAttachFile.Enabled = true;
                        btnCalculationDocuments.Enabled = true;
                    }
                    if (annotation.AddReviewComments)
                        btnReviewComments.Enabled = true;
                }

                Data.AddDelete addDelete = null;
                if (row.LocalData.ContainsKey("AddDelete")) addDelete = row.LocalData["AddDelete"] as Data.AddDelete;

                // For example, AddDelete with Add true and Delete false enables only btnAddNew.
                if (addDelete != null && addDelete.IsPopulated)
                {
                    if (addDelete.Add) btnAddNew.Enabled = true;
                    if (addDelete.Delete) btnDelete.Enabled = true;
                }

                Data.Move move = null;
                if (row.LocalData.ContainsKey("Move")) move = row.LocalData["Move"] as Data.Move;

                if (move != null && move.IsPopulated)
                {
                    if (move.Up) btnUp.Enabled = true;
                    if (move.Down) btnDown.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// A single click dispatches on the clicked cell's tag type. Untagged cells and other cell
        /// types do nothing.
        /// </summary>
        private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            Helpers.GridView.OneClickEditSpanningDataGridView dgv = sender as Helpers.GridView.OneClickEditSpanningDataGridView;

            try
            {
                CellTag t = (CellTag)dgv.CurrentCell.Tag;
                if (t != null)
                {
                    switch (t.CellType)
                    {
                        case CellType.Comment:
                            LaunchCommentDialog();
                            break;

                        case CellType.Attachment:
                            LaunchAttachmentDialog();
                            break;

                        case CellType.ReviewComment:
                            Data.Grid.Row r = dgv.CurrentRow.Tag as Data.Grid.Row;
                            // Review comments need a calculation group. Rows without one are
                            // ignored silently.
                            if (r.CalculationGroup.HasValue)
                                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyId, ThisTaxPeriod.ID, "CFC", r.CalculationGroup.Value,
                                    r.CalculationItem, CurrentCalcHeaderId);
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
        /// Double-clicking a mapped reference cell opens the workbook at the worksheet cell its
        /// mapping points to.
        /// </summary>
        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            Helpers.GridView.OneClickEditSpanningDataGridView dgv = sender as Helpers.GridView.OneClickEditSpanningDataGridView;

            try
            {
                DataGridViewCell currentCell = dgv.CurrentCell;
                CellTag t = (CellTag)currentCell.Tag;

                if (t != null && t.CellType == CellType.ReferenceCell)
                {
                    long id = t.ItemID ?? 0;

                    var mapping = ThisWorksheetMappings.SelectDetail("CFC", string.Empty, id);

                    if (mapping.IsPopulated)
                    {
                        // The worksheet cell is matched on both MappingType and MappingCode of the
                        // item's mapping.
                        var cell = ThisWorksheetCells.FirstOrDefault(fcq => fcq.MappingType == mapping.MappingType && fcq.MappingCode == mapping.MappingCode);

                        // Navigation happens only when the matched cell is populated.
                        if (cell.IsPopulated)
                        {
                            // The workbook opens under the current lock at the cell's sheet
                            // location.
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
        #endregion Grid Methods
    }
}
