/*
 * Drives the DISBS grid's context menu, toolbar buttons and cell clicks. Mapping actions work only
 * on value cells outside the "LastYear" column in rows whose group code is "DISBS_C". They look up
 * the cell's mapping in ThisWorksheetMappings by "DISBS" and the tag's ItemID, post a change to
 * the server with LockInfo, then call LoadLists and PopulateGrid before raising refreshes. Toolbar
 * buttons are switched from the Annotation, AddDelete and Move entries in the current row's
 * LocalData.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        #region ContextMenu
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // All four mapping items start disabled or hidden, so any cell that fails the checks
            // below leaves them off; only the detail-row branch turns them back on.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;
            // enable/disable View Audit Log
            _viewAuditLog.Enabled = dgvDISBS.CurrentCell?.Tag != null;

            if (Editable)
            {
                // DGV cell property and context menu editability checks
                DataGridViewCell cell = dgvDISBS.CurrentCell;
                CellTag tag = (CellTag)cell?.Tag;
                // A null tag, a non-value cell or the "LastYear" column skips the mapping checks,
                // leaving Map and Unmap disabled.
                if (tag != null && tag.CellType == CellType.Value && dgvDISBS.Columns[cell.ColumnIndex].Name != "LastYear")
                {
                    // check for detail level
                    Row gridRow = (Row)dgvDISBS.Rows[cell.RowIndex].Tag;
                    // Only rows with group code "DISBS_C" count as detail level and can carry a
                    // mapping.
                    if (gridRow.CalculationGroupCode == "DISBS_C")
                    {
                        // A null ItemID is looked up as 0. The result is read through IsPopulated
                        // with no null check, and that flag alone chooses between Map and Unmap.
                        WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("DISBS", string.Empty, tag.ItemID ?? 0);
                        _MapItem.Enabled = !mapping.IsPopulated;
                        _UnmapItem.Enabled = mapping.IsPopulated;
                        // Swap Sign and Set Percentage act on an existing mapping, so they appear
                        // only when Unmap is enabled.
                        _SwapSign.Visible = _UnmapItem.Enabled;
                        _SetPercentage.Visible = _UnmapItem.Enabled;
                        // A read-only cell can still be unmapped, but a new mapping is blocked.
                        if (cell.ReadOnly) _MapItem.Enabled = false;
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            // The Map item runs no server call here; it only shows the mapping help.
            DisplayMapCellHelp();
        }
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A null CurrentCell throws here; the catch block sends the exception to
                // Program.HandleError.
                CellTag tag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (tag != null)
                {
                    long itemID = tag.ItemID ?? 0;
                    // The mapping is read before the delete call so its ID and WorksheetRow are
                    // still available for the request and the refresh below.
                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("DISBS", string.Empty, itemID);

                    // The returned string is not used; a failed call surfaces as an exception and
                    // skips every refresh step after it.
                    Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                        new System.Collections.Generic.Dictionary<string, object>
                        {
                       { "MappingID", mapping.ID },
                       { "LockInfo", LockInfo }
                        }
                    );

                    // The refresh names the calculation and passes the removed mapping's worksheet
                    // row as FocusMapSheetRowID, alongside an "UPDATE-MAPPINGS" entry.
                    RefreshData refreshData = new RefreshData("DISBSEditor-UnmapItem") {
                        { "UPDATE-MAPPINGS" },
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() },
                        { "FocusMapSheetRowID", mapping.WorksheetRow.ToString() }
                    };
                    Program.DoRefresh(refreshData);

                    // The grid is rebuilt after the server change and the mapping refresh, then
                    // this control's own Identity refresh is raised last.
                    LoadLists();
                    PopulateGrid();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (tag != null)
                {
                    long itemID = tag.ItemID ?? 0;
                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("DISBS", string.Empty, itemID);

                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign",
                        new System.Collections.Generic.Dictionary<string, object>
                        {
                       { "MappingID", mapping.ID },
                       { "LockInfo", LockInfo }
                        }
                    );

                    LoadLists();
                    PopulateGrid();
                    // Unlike unmap, the map-bank mappings are refreshed for the affected worksheet
                    // row after the grid is rebuilt.
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (tag != null)
                {
                    long itemID = tag.ItemID ?? 0;
                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("DISBS", string.Empty, itemID);

                    // The dialog opens prefilled with the mapping's current percentage.
                    MappingPercentage percentage = new MappingPercentage
                    {
                        Percentage = mapping.Percentage
                    };
                    // Anything but OK returns with no server call, leaving the mapping unchanged.
                    if (percentage.ShowDialog(this) != DialogResult.OK) return;

                    Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage",
                        new System.Collections.Generic.Dictionary<string, object>
                        {
                       { "MappingID", mapping.ID },
                       { "Percentage", percentage.Percentage },
                       { "LockInfo", LockInfo }
                        }
                    );

                    LoadLists();
                    PopulateGrid();
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        private void dgvDISBS_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // While the grid reports Redrawing, the buttons keep their current state.
                if (dgvDISBS.Redrawing == false)
                {
                    // Every button is disabled first, and each row capability below re-enables
                    // only what it allows.
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnReviewComment.Enabled = false;
                    if (Editable == false)
                    {
                        // On a non-editable control Add and Delete are hidden, yet a row whose
                        // AddDelete permits them shows them again below.
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                    }

                    // The row's Tag holds its Row, whose LocalData supplies the optional
                    // capability entries; a missing key or a value of another type leaves that
                    // entry null.
                    Row gridRow = (Row)dgvDISBS.CurrentRow.Tag;

                    // Annotation
                    Annotation annotation = null;
                    if (gridRow.LocalData.ContainsKey("Annotation")) annotation = gridRow.LocalData["Annotation"] as Annotation;
                    if (annotation != null)
                    {
                        // Review comments require a populated annotation that also has
                        // AddReviewComments set.
                        if (annotation.IsPopulated && annotation.AddReviewComments)
                            btnReviewComment.Enabled = true;
                    }

                    // Add/Delete
                    AddDelete addDelete = null;
                    if (gridRow.LocalData.ContainsKey("AddDelete")) addDelete = gridRow.LocalData["AddDelete"] as AddDelete;
                    if (addDelete != null)
                    {
                        if (addDelete.IsPopulated)
                        {
                            if (addDelete.Add)
                            {
                                btnAddNew.Enabled = true;
                                // Visibility is restored here because the non-editable branch may
                                // have hidden the button.
                                if (btnAddNew.Visible == false) btnAddNew.Visible = true;
                            }
                            if (addDelete.Delete)
                            {
                                btnDelete.Enabled = true;
                                if (btnDelete.Visible == false) btnDelete.Visible = true;
                            }
                        }
                    }

                    // Move
                    Move move = null;
                    // Up and Down are enabled separately, so the first row can allow Down only,
                    // and so on.
                    if (gridRow.LocalData.ContainsKey("Move")) move = gridRow.LocalData["Move"] as Move;
                    if (move != null)
                    {
                        if (move.IsPopulated)
                        {
                            if (move.Up)
                                btnUp.Enabled = true;
                            if (move.Down)
                                btnDown.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDISBS_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // CheckGridButtons gets the four button handlers as callbacks; when it returns true
            // the click was handled as a grid button and the cell logic below is skipped.
            if (CheckGridButtons(dgvDISBS, e.RowIndex, () => btnAddNew_Click(null, EventArgs.Empty), () => btnDelete_Click(null, EventArgs.Empty), () => btnUp_Click(null, EventArgs.Empty), () => btnDown_Click(null, EventArgs.Empty))) return;

            try
            {
                CellTag tag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (tag != null)
                {
                    switch (tag.CellType)
                    {
                        // Only review-comment cells react to a single click; every other cell type
                        // falls through with no action.
                        case CellType.ReviewComments:
                            // Annotation
                            Row gridRow = (Row)dgvDISBS.CurrentRow.Tag;
                            // Comments are opened only when the row has a calculation group value,
                            // which is passed with the row's calculation item.
                            if (gridRow.CalculationGroup != null)
                                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "DISBS", gridRow.CalculationGroup.Value, gridRow.CalculationItem);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDISBS_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewCell tempCell = dgvDISBS.CurrentCell;
                CellTag tag = (CellTag)tempCell.Tag;

                // These are the same value-cell and column checks the context menu uses before it
                // offers mapping.
                if (tag != null && tag.CellType == CellType.Value && dgvDISBS.Columns[tempCell.ColumnIndex].Name != "LastYear")
                {
                    // check for detail level
                    Row gridRow = (Row)dgvDISBS.Rows[tempCell.RowIndex].Tag;
                    if (gridRow.CalculationGroupCode == "DISBS_C")
                    {
                        WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("DISBS", string.Empty, tag.ItemID ?? 0);
                        // An unmapped detail cell does nothing on double-click.
                        if (mapping.IsPopulated)
                        {
                            // The mapped worksheet cell is found by matching its ID to the
                            // mapping's WorksheetRow; the result is then tested through
                            // IsPopulated.
                            WorksheetCell cell = ThisWorksheetCells.Where(wc => wc.ID == mapping.WorksheetRow).FirstOrDefault();
                            if (cell.IsPopulated)
                            {
                                // The workbook opens at that cell's SheetLocation under the
                                // current lock's ID.
                                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, cell.SheetLocation);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
