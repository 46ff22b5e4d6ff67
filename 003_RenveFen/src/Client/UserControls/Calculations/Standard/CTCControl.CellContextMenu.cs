/*
 * Builds the right-click menu for the CTC grid and carries out its mapping and fixed rebate
 * commands. When the menu opens, ContextMenuStrip_Opening first hides or disables every mapping
 * and rebate item. It then turns items back on according to the current cell's tag, the row's
 * calculation group code, whether a worksheet mapping exists for the cell's item, the loaded fixed
 * rebate and the user's roles. Each click handler reads the current cell's tag, finds the mapping
 * or rebate, posts one server call with LockInfo, and then reloads the lists and repopulates the
 * grid. dgvCTC_CurrentCellChanged separately enables toolbar buttons from flags stored in the
 * current row's LocalData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Client.Helpers.Objects;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl
    {
        /// <summary>
        /// Every mapping and rebate item is reset before any branch runs, so state from a previous
        /// opening never carries over, and later code only switches items on.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;

            // Hide all map options by default
            _MapItem.Visible = false;
            _UnmapItem.Visible = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;
            _SetFixedRebate.Visible = false;
            _ChangeRebatePercentage.Visible = false;
            _ClearFixedRebate.Visible = false;

            // Hide the separator that appears before the fixed rebate options by default
            _RebateSeparator.Visible = false;

            // The audit log item needs a tagged cell; with no current cell or an untagged one it
            // stays disabled.
            _viewAuditLog.Enabled = dgvCTC.CurrentCell?.Tag != null;

            if (ThisCTCCalcOptions.AllowIncomeStatementDestination)
            {
                _ociEquityDestination.Visible = false;
            }

            // Outside edit mode, or with no current cell, all mapping and rebate items stay hidden
            // from the reset above.
            if (Editable && this.dgvCTC.CurrentCell != null)
            {
                DataGridViewCell cell = this.dgvCTC.CurrentCell;
                // A current cell exists here; the tag may be null, and then itemID stays 0 for
                // the mapping lookup.
                CellTag cellTag = (CellTag)cell.Tag;
                Row row = this.dgvCTC.Rows[cell.RowIndex].Tag as Row;
                string calculationGroupCode = row.CalculationGroupCode;

                if (cellTag != null && cellTag.CellType == CellType.CalculationName && this.ThisCTCCalcOptions.AllowIncomeStatementDestination)
                {
                    // The OCI/equity destination item is shown only for calculation-name cells on
                    // rows whose group code is "CTC_B".
                    _ociEquityDestination.Visible = calculationGroupCode == "CTC_B";
                }

                _MapItem.Visible = true;
                _UnmapItem.Visible = true;

                long? calculationItem = row.CalculationItem;

                long itemID = 0;
                if (cellTag != null)
                    itemID = cellTag.ItemID ?? 0;
                // With no tag, the lookup uses item 0, and the result's IsPopulated alone decides
                // whether unmapping is offered.
                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CTC", String.Empty, itemID);

                // Rows outside group "CTC_M" can always be mapped, and unmap, swap sign and set
                // percentage all follow from whether a mapping exists; rebate items stay hidden
                // for these rows.
                if (calculationGroupCode != "CTC_M")
                {
                    _UnmapItem.Enabled = mapping.IsPopulated;
                    _MapItem.Enabled = true;
                    _SwapSign.Visible = _UnmapItem.Enabled;
                    _SetPercentage.Visible = _UnmapItem.Enabled;
                }
                else
                {
                    // In "CTC_M" rows an existing mapping wins: the mapping items are offered and
                    // the rebate items stay hidden.
                    if (mapping.IsPopulated)
                    {
                        _MapItem.Enabled = true;
                        _UnmapItem.Enabled = true;
                        _SwapSign.Visible = true;
                        _SetPercentage.Visible = true;
                    }
                    else
                    {
                        _UnmapItem.Enabled = false;
                        _SwapSign.Visible = false;
                        _SetPercentage.Visible = false;

                        // If there is no fixed rebate on the CTC, then show the Set Fixed Rebate option (for eligible rows)
                        if (this.ThisFixedRebate.ID == 0)
                        {
                            // Rebate items are withheld only when the user's single role is
                            // "Preparer (Capture Only)"; a user who has that role plus another
                            // still sees them. Mapping is enabled either way.
                            if (Program.Roles.Length != 1 || !Program.Roles.Contains("Preparer (Capture Only)"))
                            {
                                _RebateSeparator.Visible = true;
                                _SetFixedRebate.Visible = true;
                                _SetFixedRebate.Enabled = true;
                            }
                            _MapItem.Enabled = true;
                        }
                        // If there is a fixed rebate on the CTC, then show the Change Rebate Percentage and Clear Fixed Rebate options (for eligible rows)
                        else if (calculationItem.HasValue)
                        {
                            // When a rebate exists, only the row it is attached to gets Change and
                            // Clear. A row with no CalculationItem reaches none of these branches,
                            // so MapItem keeps its reset value of disabled.
                            if (this.ThisFixedRebate.CalculationItemID == calculationItem.Value)
                            {
                                if (Program.Roles.Length != 1 || !Program.Roles.Contains("Preparer (Capture Only)"))
                                {
                                    _RebateSeparator.Visible = true;
                                    _SetFixedRebate.Visible = false;
                                    _ChangeRebatePercentage.Visible = true;
                                    _ChangeRebatePercentage.Enabled = true;
                                    _ClearFixedRebate.Visible = true;
                                    _ClearFixedRebate.Enabled = true;
                                }
                                _MapItem.Enabled = true;
                            }
                            else
                            {
                                // Other unmapped "CTC_M" rows under an existing rebate can only be
                                // mapped.
                                _MapItem.Enabled = true;
                                _UnmapItem.Enabled = false;
                                _SwapSign.Visible = false;
                                _SetPercentage.Visible = false;
                            }
                        }
                    }
                }

                // This check runs last, so a read-only cell is never mappable whatever the
                // branches above decided.
                if (cell.ReadOnly)
                {
                    _MapItem.Enabled = false;
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            // No mapping is created here; the click only shows the help for mapping a cell.
            DisplayMapCellHelp();
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A cell without a tag ends the click before any server call.
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (cellTag == null)
                    return;

                long itemID = cellTag.ItemID.GetValueOrDefault();
                // The mapping is found with the same keys the Opening handler used, so the item
                // removed is the one that enabled Unmap.
                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CTC", String.Empty, itemID);
                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                        });

                // The refresh message carries the calculation and the worksheet row of the removed
                // mapping as FocusMapSheetRowID, for listeners of "UPDATE-MAPPINGS".
                RefreshData refreshData = new RefreshData("CTCEditor-UnmapItem")
                {
                    "UPDATE-MAPPINGS",
            { "CalculationType", CalculationType },
            { "CalculationID", CalculationID.ToString() },
            { "FocusMapSheetRowID", mapping.WorksheetRow.ToString() }
                };

                // Specify explicitly what event triggered the refresh event.
                Program.DoRefresh(refreshData);
                // After the broadcast, this control reloads its own lists and grid and then raises
                // its Identity refresh.
                LoadLists();
                PopulateGrid(true);

                Program.DoRefresh(Identity);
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
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (cellTag == null)
                    return;

                long itemID = cellTag.ItemID.GetValueOrDefault();
                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CTC", String.Empty, itemID);
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo }
                        });

                LoadLists();
                PopulateGrid(true);

                // Instead of a mapping broadcast, the map bank mappings for the affected worksheet
                // row are refreshed directly.
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                Program.DoRefresh(Identity);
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
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (cellTag == null)
                    return;

                long itemID = cellTag.ItemID.GetValueOrDefault();
                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CTC", String.Empty, itemID);
                // The dialog opens with the mapping's current percentage; on Cancel nothing is
                // sent to the server.
                MappingPercentage dialog = new MappingPercentage
                {
                    Percentage = mapping.Percentage,
                };

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                    {
                        { "MappingID", mapping.ID },
                        { "Percentage", dialog.Percentage },
                        { "LockInfo", LockInfo }
                            });
                    LoadLists();
                    PopulateGrid(true);

                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void SetFixedRebate_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell cell = this.dgvCTC.CurrentCell;
                CellTag cellTag = (CellTag)cell.Tag;

                if (cellTag == null)
                    return;

                // A new fixed rebate starts at 100 in the dialog.
                const decimal DEFAULT_FIXED_REBATE = 100;
                MappingPercentage dialog = new MappingPercentage
                {
                    Percentage = DEFAULT_FIXED_REBATE,
                };

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Row row = this.dgvCTC.Rows[cell.RowIndex].Tag as Row;
                    // A row without a CalculationItem is sent as item 0.
                    long calculationItem = row.CalculationItem.GetValueOrDefault();

                    // The rebate is keyed by the calculation header and calculation item, not by a
                    // worksheet mapping.
                    Utils.ServerPostCall<string>("CTC/SetFixedRebate", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", this.CurrentCalcHeaderID },
                        { "CalculationItemID", calculationItem },
                        { "Percentage", dialog.Percentage },
                        { "LockInfo", LockInfo }
                    });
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

        private void ChangeRebatePercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (cellTag == null)
                    return;

                // The dialog opens with the loaded rebate's percentage, and the update targets
                // that rebate by its ID.
                MappingPercentage dialog = new MappingPercentage
                {
                    Percentage = this.ThisFixedRebate.Percentage
                };

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>("CTC/UpdateFixedRebatePercentage", new Dictionary<string, object>
                    {
                        { "FixedRebateID", this.ThisFixedRebate.ID },
                        { "Percentage", dialog.Percentage },
                        { "LockInfo", LockInfo }
                    });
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

        private void ClearFixedRebate_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (cellTag == null)
                    return;

                // The clear targets the loaded rebate's ID. Unlike the other handlers, it reloads
                // only this control and raises no Identity refresh.
                Utils.ServerPostCall<string>("CTC/ClearFixedRebate", new Dictionary<string, object>
                {
                    { "FixedRebateID", this.ThisFixedRebate.ID },
                    { "LockInfo", LockInfo }
                });
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // While the grid is redrawing, the buttons keep their current state and the row's
                // data is not read.
                if (!dgvCTC.Redrawing)
                {
                    // All eight buttons are disabled first. Each one is re-enabled only when the
                    // matching LocalData entry is present, has the expected type and is populated.
                    btnAddComment.Enabled = false;
                    btnAttachFile.Enabled = false;
                    btnCalculationDocuments.Enabled = false;
                    btnReviewComments.Enabled = false;

                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;

                    btnUp.Enabled = false;
                    btnDown.Enabled = false;

                    Row row = dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Tag as Row;

                    Annotation annotation = null;
                    // A missing key, or a value of another type after the as cast, leaves
                    // annotation null, so the comment and document buttons stay disabled.
                    if (row.LocalData.ContainsKey("Annotation"))
                        annotation = row.LocalData["Annotation"] as Annotation;

                    if (annotation != null && annotation.IsPopulated)
                    {
                        if (annotation.AddComments)
                            btnAddComment.Enabled = true;

                        if (annotation.AddDocuments)
                        {
                            // Document permission enables both attaching a file and opening the
                            // calculation's document list.
                            btnAttachFile.Enabled = true;
                            btnCalculationDocuments.Enabled = true;
                        }

                        if (annotation.AddReviewComments)
                            btnReviewComments.Enabled = true;

                    }

                    AddDelete addDelete = null;
                    if (row.LocalData.ContainsKey("AddDelete"))
                        addDelete = row.LocalData["AddDelete"] as AddDelete;

                    if (addDelete != null && addDelete.IsPopulated)
                    {
                        // Add and Delete are independent flags, so a row may allow one without the
                        // other.
                        if (addDelete.Add)
                            btnAddNew.Enabled = true;

                        if (addDelete.Delete)
                            btnDelete.Enabled = true;

                    }

                    Move move = null;
                    if (row.LocalData.ContainsKey("Move"))
                        move = row.LocalData["Move"] as Move;

                    if (move != null && move.IsPopulated)
                    {
                        if (move.Up)
                            btnUp.Enabled = true;

                        if (move.Down)
                            btnDown.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the row and LocalData lookups goes to Program.HandleError
                // instead of escaping the event.
                Program.HandleError(ex);
            }
        }
    }
}
