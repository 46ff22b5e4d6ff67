/*
 * Drives the right-click mapping menu and the toolbar button states of the dgvDTC grid. Every menu
 * action first turns the current cell's column into an item-type string, using _showFC to choose
 * between two sets of columns. It then finds the matching mapping in ThisWorksheetMappings and
 * posts a change to the server. After a successful post it runs LoadLists(false), then
 * PopulateGrid(true), then Program.DoRefresh(Identity). The current-cell handler reads per-row and
 * per-cell LocalData entries to decide which editing buttons are enabled.
 */
using AutoMapper;
using DevExpress.XtraEditors;
using Enums.NET;
using Exceptionless.DateTimeExtensions;
using FluentDateTime;
using MoreLinq;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Framework;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Models;
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Changes how a column maps to an item type in every handler below. When true, only the
        /// ClosingCA column resolves, to "FCCCA". When false, ClosingCA resolves to "CCA" and
        /// ClosingTB to "CTB".
        /// </summary>
        private bool _showFC;

        #region CONTEXT MENU

        /// <summary>
        /// Sets the enabled and visible state of the menu items just before the menu appears.
        /// Whether Map or Unmap is offered depends on whether a mapping already exists for the
        /// current row's item and column.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Everything starts disabled or hidden, so settings left over from the last opening
            // never carry into this one. Any early return below leaves the menu in this state.
            _mapItem.Enabled = false;
            _unmapItem.Enabled = false;
            _swapSign.Visible = false;
            _setPercentage.Visible = false;
            _rollback.Enabled = false;
            // The audit log entry depends only on the cell having a tag. It is set before the
            // Editable check, so it stays available on a read-only grid.
            _viewAuditLog.Enabled = dgvDTC.CurrentCell?.Tag != null;

            if (Editable && dgvDTC.CurrentCell != null)
            {
                var cell = dgvDTC.CurrentCell;
                var thisRow = dgvDTC.Rows[cell.RowIndex].Tag as Row;

                // Rows with CalculationGroupCode "DTC_E" get no mapping or rollback items, only
                // the audit log entry set above.
                if (thisRow.CalculationGroupCode != "DTC_E")
                {
                    DTCInfo thisinfo = null;
                    if (thisRow.LocalData.ContainsKey("DTInfo"))
                    {
                        // The as-cast gives null when the stored value is not a DTCInfo, and the
                        // null check below treats that the same as a missing entry.
                        thisinfo = thisRow.LocalData["DTInfo"] as DTCInfo;
                    }
                    if (thisinfo != null && thisinfo.IsPopulated)
                    {
                        // Rollback is set before the column is resolved. It therefore stays
                        // enabled even on columns where the code returns early without offering
                        // mapping items.
                        _rollback.Enabled = ThisCalcOptions.NewJNMethodValid;

                        // The ID comes from the row's DTCInfo here, while the click handlers read
                        // it from the cell's CellTag.ItemID.
                        var itemId = thisinfo.ID;

                        var itemType = "";
                        // With _showFC set, every column except ClosingCA returns here, so Map and
                        // Unmap stay disabled on those columns.
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                            {
                                itemType = "FCCCA";
                            }
                            else
                                return;
                        }
                        else
                        {
                            switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    itemType = "CCA";
                                    break;
                                case "ClosingTB":
                                    itemType = "CTB";
                                    break;
                                // Any column other than ClosingCA or ClosingTB offers no mapping
                                // items.
                                default:
                                    return;
                            }
                        }

                        // IsPopulated on the result tells whether a mapping exists for this item
                        // and type under "DTC".
                        var mapping = ThisWorksheetMappings.SelectDetail("DTC", itemType, itemId);

                        // Map and Unmap are mutually exclusive. For example, with an existing
                        // mapping, Map is disabled, Unmap is enabled, and Swap Sign and Set
                        // Percentage are shown.
                        _mapItem.Enabled = !mapping.IsPopulated;

                        _unmapItem.Enabled = mapping.IsPopulated;
                        _swapSign.Visible = _unmapItem.Enabled;
                        _setPercentage.Visible = _unmapItem.Enabled;

                        // A read-only cell can still be unmapped or changed, but it can never gain
                        // a new mapping.
                        if (cell.ReadOnly)
                            _mapItem.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a target in MappingSelector, then posts the new mapping for the
        /// current cell's item. It broadcasts an "UPDATE-MAPPINGS" refresh and then reloads this
        /// control.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvDTC.CurrentCell;
                // A direct cast, so a tag of another type throws, and the catch block below
                // handles it.
                var cellTag = (CellTag)cell.Tag;
                if (cellTag == null)
                    return;

                // A null ItemID is sent to the server as 0.
                var itemId = cellTag.ItemID ?? 0;
                var itemType = "";
                // Uses the same column resolution as ContextMenuStrip_Opening, which only enables
                // this item on columns that resolve.
                if (_showFC)
                {
                    if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                    {
                        itemType = "FCCCA";
                    }
                }
                else
                {
                    switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                    {
                        case "ClosingCA":
                            itemType = "CCA";
                            break;
                        case "ClosingTB":
                            itemType = "CTB";
                            break;
                    }
                }

                // The tag combines the "DTC" prefix with the resolved type, and is sent as
                // ItemType in place of the bare type string.
                var tag = SelectHelper.CreateTag("DTC", itemType);

                // The selector receives the current worksheet mappings and the workbook
                // calculation ID. The calculation type is fixed at "TP" and the ID is the current
                // tax period.
                var mappingForm = new MappingSelector
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationType = "TP",
                    CurrentCalculationID = CurrentTaxPeriodID,
                    CurrentMappings = ThisWorksheetMappings,
                    WorkbookCalcID = ThisCalculation.ID
                };

                // Cancelling the selector returns before any server call, so nothing changes.
                if (mappingForm.ShowDialog(this) != DialogResult.OK)
                    return;

                // Row is the ID of the cell chosen in the selector. LockInfo goes with each server
                // call in this file.
                Utils.ServerPostCall<string>("DTC/AddMapping", new Dictionary<string, object>()
                {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "ItemType", tag},
                    { "ItemID", itemId },
                    { "Row", mappingForm.SelectedCell.ID },
                    { "LockInfo", LockInfo}
                });

                // The refresh broadcast carries this control's CalculationType and CalculationID.
                // It is sent before the local reload.
                Program.DoRefresh(new RefreshData("DTCEditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });

                // Reloading the lists and repopulating the grid make the new mapping visible.
                // DoRefresh(Identity) then signals this control's own identity.
                LoadLists(false);
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                // An exception from the server call skips the reload steps, so the grid keeps
                // showing its state from before the attempt.
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Deletes the existing mapping for the current cell's item and type. Like MapItem_Click,
        /// it broadcasts "UPDATE-MAPPINGS" before the local reload.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvDTC.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                if (cellTag == null)
                    return;

                var itemId = cellTag.ItemID ?? 0;
                var itemType = "";
                if (_showFC)
                {
                    if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                    {
                        itemType = "FCCCA";
                    }
                }
                else
                {
                    switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                    {
                        case "ClosingCA":
                            itemType = "CCA";
                            break;
                        case "ClosingTB":
                            itemType = "CTB";
                            break;
                    }
                }

                // The server deletes by mapping ID, so the mapping is looked up locally first to
                // get that ID.
                var mapping = ThisWorksheetMappings.SelectDetail("DTC", itemType, itemId);

                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>()
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo}
                });

                Program.DoRefresh(new RefreshData("DTCEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });

                LoadLists(false);
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Asks the server to flip the sign of the existing mapping. It refreshes only through
        /// DoRefresh(Identity) and sends no "UPDATE-MAPPINGS" broadcast.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvDTC.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                if (cellTag == null)
                    return;

                var itemId = cellTag.ItemID ?? 0;
                var itemType = "";
                if (_showFC)
                {
                    if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                    {
                        itemType = "FCCCA";
                    }
                }
                else
                {
                    switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                    {
                        case "ClosingCA":
                            itemType = "CCA";
                            break;
                        case "ClosingTB":
                            itemType = "CTB";
                            break;
                    }
                }

                var mapping = ThisWorksheetMappings.SelectDetail("DTC", itemType, itemId);

                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>()
                {
                    { "MappingID", mapping.ID },
                    { "LockInfo", LockInfo}
                });

                LoadLists(false);
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Lets the user edit the percentage of the existing mapping in a dialog, then posts the
        /// new value.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvDTC.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                if (cellTag == null)
                    return;

                var itemId = cellTag.ItemID ?? 0;
                var itemType = "";
                if (_showFC)
                {
                    if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                    {
                        itemType = "FCCCA";
                    }
                }
                else
                {
                    switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                    {
                        case "ClosingCA":
                            itemType = "CCA";
                            break;
                        case "ClosingTB":
                            itemType = "CTB";
                            break;
                    }
                }

                var mapping = ThisWorksheetMappings.SelectDetail("DTC", itemType, itemId);

                // The dialog opens with the mapping's current percentage, so confirming without an
                // edit sends the same value back.
                var dlg = new MappingPercentage
                {
                    Percentage = mapping.Percentage
                };

                // Cancelling the dialog returns before the server call, so nothing changes.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>()
                {
                    { "MappingID", mapping.ID },
                    { "Percentage", dlg.Percentage },
                    { "LockInfo", LockInfo}
                });

                LoadLists(false);
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Rolls the row's item back to its state at the start of the calculation. It reads the
        /// current row rather than the current cell, so the column does not matter.
        /// </summary>
        private void Rollback_Click(object sender, EventArgs e)
        {
            try
            {
                var thisRow = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo info = null;
                if (thisRow.LocalData.ContainsKey("DTInfo"))
                {
                    info = thisRow.LocalData["DTInfo"] as DTCInfo;
                }
                if (info != null && info.IsPopulated)
                {
                    // Button3 is Cancel and is the default. Pressing Enter, choosing No or Cancel,
                    // or closing the box all return without a change.
                    var result = XtraMessageBox.Show(this, "Are you sure that you want to rollback this item to the state it was in at the start of this calculation?", "Rollback Item", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                    if (result != DialogResult.Yes)
                        return;

                    // The server call identifies the item by the ID of the row's DTCInfo, not by
                    // any cell tag.
                    Utils.ServerPostCall<string>("DTC/RollbackItem", new Dictionary<string, object>()
                    {
                        { "DTCalculationItemID", info.ID},
                        { "LockInfo", LockInfo}
                    });

                    LoadLists(false);
                    PopulateGrid(true);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion CONTEXT MENU

        /// <summary>
        /// Rebuilds the enabled state of the toolbar buttons and their drop-down items each time
        /// the current cell moves. It uses permission objects stored in the row's LocalData and a
        /// per-cell entry for btnFCA.
        /// </summary>
        private void dgvDTC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // While the grid is redrawing, the buttons keep their previous state.
                if (!dgvDTC.Redrawing)
                {
                    // Every button starts disabled. Each one is enabled only when a matching
                    // LocalData entry exists, is populated and grants it.
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnSwap.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnNM.Enabled = false;
                    btnReviewComment.Enabled = false;
                    btnRate.Enabled = false;
                    currentYearTaxRateToolStripMenuItem.Enabled = false;
                    normalTaxRateToolStripMenuItem.Enabled = false;
                    btnStatus.Enabled = false;
                    btnAdjustment.Enabled = false;
                    pyaToolStripMenuItem.Enabled = false;
                    revaluationToolStripMenuItem.Enabled = false;
                    intercompanyToolStripMenuItem.Enabled = false;
                    btnSplit.Enabled = false;
                    btnFCA.Enabled = false;
                    var row = dgvDTC.CurrentRow.Tag as Row;
                    Annotation a = null;
                    if (row.LocalData.ContainsKey("Annotation"))
                    {
                        a = row.LocalData["Annotation"] as Annotation;
                    }
                    // Review comments need a populated Annotation entry with AddReviewComments
                    // set.
                    if (a != null && a.IsPopulated)
                    {
                        if (a.AddReviewComments)
                        {
                            btnReviewComment.Enabled = true;
                        }
                    }

                    AddDelete rule = null;
                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        rule = row.LocalData["AddDelete"] as AddDelete;
                    }
                    // The AddDelete entry controls btnAddNew and btnDelete separately.
                    if (rule != null && rule.IsPopulated)
                    {
                        if (rule.Add)
                        {
                            btnAddNew.Enabled = true;
                        }
                        if (rule.Delete)
                        {
                            btnDelete.Enabled = true;
                        }
                    }

                    Move move = null;
                    if (row.LocalData.ContainsKey("Move"))
                    {
                        move = row.LocalData["Move"] as Move;
                    }
                    // Up, Down and Swap each follow their own flag in the Move entry.
                    if (move != null && move.IsPopulated)
                    {
                        if (move.Up)
                        {
                            btnUp.Enabled = true;
                        }
                        if (move.Down)
                        {
                            btnDown.Enabled = true;
                        }
                        if (move.Swap)
                        {
                            btnSwap.Enabled = true;
                        }
                    }
                    DTCInfo info = null;
                    if (row.LocalData.ContainsKey("DTInfo"))
                    {
                        info = row.LocalData["DTInfo"] as DTCInfo;
                    }
                    // A populated DTCInfo always enables btnNM. Its checked state mirrors
                    // IsNonMonetary in both directions, so it never keeps a state from a previous
                    // row.
                    if (info != null && info.IsPopulated)
                    {
                        btnNM.Enabled = true;
                        if (info.IsNonMonetary)
                        {
                            btnNM.Checked = true;
                        }
                        else
                        {
                            btnNM.Checked = false;
                        }
                        // btnAdjustment is enabled when any of the three flags is set. Each
                        // drop-down item then follows its own flag. For example, PYA true and the
                        // others false enables the button with only the PYA item.
                        if (info.PYA || info.Revaluation || info.Intercompany)
                        {
                            btnAdjustment.Enabled = true;
                            if (info.PYA)
                            {
                                pyaToolStripMenuItem.Enabled = true;
                            }
                            if (info.Revaluation)
                            {
                                revaluationToolStripMenuItem.Enabled = true;
                            }
                            if (info.Intercompany)
                            {
                                intercompanyToolStripMenuItem.Enabled = true;
                            }
                        }
                        if (info.TaxStatus)
                        {
                            btnStatus.Enabled = true;
                        }
                        if (info.SplitOB)
                        {
                            btnSplit.Enabled = true;
                        }
                        // The normal tax rate item gets the explanatory tooltip only while it is
                        // disabled, and null while it is enabled. The tooltip is set only inside
                        // this TaxRate branch.
                        if (info.TaxRate)
                        {
                            btnRate.Enabled = true;
                            if (info.RateChangeACY)
                            {
                                currentYearTaxRateToolStripMenuItem.Enabled = true;
                            }
                            if (info.RateChangeDCY)
                            {
                                normalTaxRateToolStripMenuItem.Enabled = true;
                            }

                            // Change in tax rate during current is disabled, as the item is disabled, or the item already has a change in tax rate after current year applied.
                            normalTaxRateToolStripMenuItem.ToolTipText = normalTaxRateToolStripMenuItem.Enabled ? null : "Change in tax rate during current is disabled, as the item is disabled, or the item already has a change in tax rate after current year applied. Please roll back the item if you need to change the tax rate operation.";
                        }
                    }

                    // This data is looked up by the current column index, so btnFCA can differ
                    // from one cell to another within the same row.
                    var cellDataStorage = row.GetCellLocalData(dgvDTC.CurrentCell.ColumnIndex);
                    if (cellDataStorage.ContainsKey("DTFCAInfo"))
                    {
                        DTFCAInfo ct = cellDataStorage["DTFCAInfo"] as DTFCAInfo;
                        if (ct != null && ct.IsPopulated)
                        {
                            btnFCA.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a current row whose tag is not a Row, goes to
                // Program.HandleError. Buttons already disabled at that point stay disabled.
                Program.HandleError(exception);
            }
        }

    }
}
