/*
 * Drives the DTC grid's right-click mapping menu and its toolbar buttons from the current cell and
 * the row's LocalData entries. When the menu opens, the code turns every item off, then turns
 * items back on from the row's "DTInfo" entry, the column name and whether ThisWorksheetMappings
 * already holds a mapping for that cell. Each click handler rebuilds the same column tag from
 * dgvDTC.CurrentCell and _showFC, then posts a change to the server with LockInfo. It then calls
 * LoadLists, PopulateGrid(true) and Program.DoRefresh(Identity), in that order. The current-cell
 * handler disables every toolbar button and re-enables each one from per-row flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Runs each time the menu opens, so every item is reset before any check and an early
        /// return leaves the cell-specific items off. Example: with _showFC true on a populated row
        /// in the ClosingTB column, Rollback is enabled but the method returns before the lookup,
        /// so Map and Unmap stay disabled and Swap Sign and Set Percentage stay hidden.
        /// </summary>
        void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {

                    // Menu items keep their state between openings, so without this reset a cell
                    // without a mapping could show the previous cell's Unmap option.
                    _MapItem.Enabled = false;
                    _UnmapItem.Enabled = false;

                    _SwapSign.Visible = false;
                    _SetPercentage.Visible = false;

                    _Rollback.Enabled = false;

                    // When the control is not editable, nothing below runs and every mapping item
                    // stays off.
                    if (Editable)
                    {
                        var currentCell = dgvDTC.CurrentCell;
                        // Row metadata lives in the grid row's Tag; a row without a "DTInfo" entry
                        // leaves dtInfo null and the menu inert.
                        var row = dgvDTC.Rows[currentCell.RowIndex].Tag as Row;

                        var dtInfo = (DTCInfo)null;
                        if (row.LocalData.ContainsKey("DTInfo"))
                        {
                            dtInfo = row.LocalData["DTInfo"] as DTCInfo;
                        }
                        if (dtInfo != null && dtInfo.IsPopulated)
                        {
                            // Rollback depends only on the row, so it is enabled before the column
                            // check and stays enabled even if the column returns early below.
                            _Rollback.Enabled = true;

                            var dtcID = dtInfo.ID;
                            var tag = (string)null;
                            // In foreign-currency mode only ClosingCA can be mapped, under
                            // "FCCCA". Otherwise ClosingCA uses "CCA" and ClosingTB uses "CTB",
                            // and any other column returns with mapping disabled.
                            if (_showFC)
                            {
                                if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                                {
                                    tag = "FCCCA";
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                switch (dgvDTC.Columns[currentCell.ColumnIndex].Name)
                                {
                                    case "ClosingCA":
                                        tag = "CCA";
                                        break;
                                    case "ClosingTB":
                                        tag = "CTB";
                                        break;
                                    default:
                                        return;
                                }
                            }

                            // The menu looks up the mapping by the row's DTInfo.ID, while the
                            // click handlers use the cell's CellTag.ItemID; the two handlers find
                            // the same mapping only when these IDs agree.
                            var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRDTC", tag, dtcID);
                            // Map and Unmap are mutually exclusive: a cell offers Map when it has
                            // no mapping and Unmap when it has one.
                            _MapItem.Enabled = !mapping.IsPopulated;
                            _UnmapItem.Enabled = mapping.IsPopulated;

                            // Swap Sign and Set Percentage act on an existing mapping, so they are
                            // shown exactly when Unmap is enabled.
                            _SwapSign.Visible = _UnmapItem.Enabled;
                            _SetPercentage.Visible = _UnmapItem.Enabled;

                            // A read-only cell cannot be given a new mapping, but an existing one
                            // can still be unmapped, swapped or re-weighted.
                            if (currentCell.ReadOnly)
                            {
                                _MapItem.Enabled = false;
                            }

                        }
                    }

                }
                catch (Exception ex)
                {
                    // This logs the exception and then hands it to Program.HandleError, like the
                    // click handlers.
                    debugLogger.Exception(ex);
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Maps the current cell to a row chosen in the selector dialog. A cell whose Tag is not a
        /// CellTag with a value does nothing, and a null ItemID is sent as 0.
        /// </summary>
        void MapItem_Click(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {
                    var currentCell = dgvDTC.CurrentCell;

                    var worksheetCell = (CellTag)currentCell.Tag;
                    if (worksheetCell != null)
                    {
                        var dtcID = worksheetCell.ItemID ?? 0;

                        // Unlike the menu handler, an unmatched column does not return early here;
                        // the tag stays empty and is still passed on. The menu only enables Map
                        // for matched columns.
                        var tag = string.Empty;
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                tag = "FCCCA";
                            }
                        }
                        else
                        {
                            switch (dgvDTC.Columns[currentCell.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    tag = "CCA";
                                    break;
                                case "ClosingTB":
                                    tag = "CTB";
                                    break;
                            }
                        }

                        // The combined item type is built from "TRDTC" and the column tag, and is
                        // sent as ItemType in the request.
                        var innerTag = SelectHelper.CreateTag("TRDTC", tag);
                        // The selector receives the current mappings and this calculation's IDs;
                        // when the user confirms, SelectedCell.ID becomes the target row of the
                        // new mapping.
                        var selector = new MappingSelector
                        {
                            CurrentCompanyID = CurrentCompanyID,
                            CurrentCalculationType = "TR",
                            CurrentCalculationID = CurrentTRYearID,
                            CurrentMappings = ThisWorksheetMappings,
                            WorkbookCalcID = ThisCalculation.ID
                        };
                        if (selector.ShowDialog(this) == DialogResult.OK)
                        {
                            // The server's string result is discarded, and a failed call throws
                            // into the catch below, so no reload takes place.
                            Utils.ServerPostCall<string>("TRDTC/AddMapping", new Dictionary<string, object>
                            {
                                { "TRYearID", CurrentTRYearID},
                                { "ItemType", innerTag },
                                { "ItemID", dtcID },
                                { "Row", selector.SelectedCell.ID },
                                { "LockInfo", LockInfo }
                            });

                            // Sends a refresh tagged "UPDATE-MAPPINGS" that carries this
                            // calculation's type and ID before the local reload; Swap Sign, Set
                            // Percentage and Rollback do not send this one.
                            Program.DoRefresh(new RefreshData("TRDTCEditor-MapItem")
                            {
                                {"UPDATE-MAPPINGS"},
                                { "CalculationType", CalculationType },
                                { "CalculationID", CalculationID.ToString() }
                            });

                            // Runs the same reload sequence as every other handler here: lists,
                            // then grid, then a refresh keyed by this control's Identity.
                            LoadLists();
                            PopulateGrid(true);

                            Program.DoRefresh(Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the menu-opening handler, this handler does not call
                    // debugLogger.Exception before reporting the error.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Deletes the current cell's mapping without asking for confirmation. The mapping is
        /// looked up again here rather than reused from the menu, because ThisWorksheetMappings may
        /// have been reloaded in between.
        /// </summary>
        void UnmapItem_Click(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {

                    var currentCell = dgvDTC.CurrentCell;

                    var worksheetCell = (CellTag)currentCell.Tag;
                    if (worksheetCell != null)
                    {
                        var dtcID = worksheetCell.ItemID ?? 0;

                        var tag = string.Empty;
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                tag = "FCCCA";
                            }
                        }
                        else
                        {
                            switch (dgvDTC.Columns[currentCell.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    tag = "CCA";
                                    break;
                                case "ClosingTB":
                                    tag = "CTB";
                                    break;
                            }
                        }

                        // Unmap is only enabled when this lookup found a populated mapping, and
                        // mapping.ID identifies the record to delete.
                        var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRDTC", tag, dtcID);
                        // Deletion goes through the generic Workbook endpoint and needs only the
                        // mapping ID, while adding a mapping uses the TRDTC endpoint.
                        Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                        new Dictionary<string, object>
                        {
                            { "MappingID", mapping.ID },
                            { "LockInfo", LockInfo }
                        });

                        // As with Map, other listeners receive "UPDATE-MAPPINGS" for this
                        // calculation before the local reload.
                        Program.DoRefresh(new RefreshData("TRDTCEditor-UnmapItem")
                        {
                            {"UPDATE-MAPPINGS"},
                            { "CalculationType", CalculationType },
                            { "CalculationID", CalculationID.ToString() }
                        });

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Flips the sign of the current cell's existing mapping on the server. The column tag is
        /// derived the same way as in Map and Unmap.
        /// </summary>
        void SwapSign_Click(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {
                    var currentCell = dgvDTC.CurrentCell;

                    var worksheetCell = (CellTag)currentCell.Tag;
                    if (worksheetCell != null)
                    {
                        var dtcID = worksheetCell.ItemID ?? 0;

                        var tag = string.Empty;
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                tag = "FCCCA";
                            }
                        }
                        else
                        {
                            switch (dgvDTC.Columns[currentCell.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    tag = "CCA";
                                    break;
                                case "ClosingTB":
                                    tag = "CTB";
                                    break;
                            }
                        }

                        var mapping = SelectHelper.SelectDetail(
                            ThisWorksheetMappings,
                            "TRDTC",
                            tag,
                            dtcID);

                        // Only the mapping ID is sent, and the server applies the change. The
                        // result is discarded and the code moves straight to the reload, without
                        // an "UPDATE-MAPPINGS" refresh.
                        Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                        {
                            { "MappingID", mapping.ID },
                            { "LockInfo", LockInfo }
                        });

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens a dialog prefilled with the mapping's current percentage and saves the value the
        /// user enters.
        /// </summary>
        void SetPercentage_Click(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {
                    var currentCell = dgvDTC.CurrentCell;

                    var worksheetCell = (CellTag)currentCell.Tag;
                    if (worksheetCell != null)
                    {
                        var dtcID = worksheetCell.ItemID ?? 0;

                        var tag = string.Empty;
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                tag = "FCCCA";
                            }
                        }
                        else
                        {
                            switch (dgvDTC.Columns[currentCell.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    tag = "CCA";
                                    break;
                                case "ClosingTB":
                                    tag = "CTB";
                                    break;
                            }
                        }

                        var mapping = SelectHelper.SelectDetail(
                            ThisWorksheetMappings,
                            "TRDTC",
                            tag,
                            dtcID);

                        var msg = new MappingPercentage { Percentage = mapping.Percentage };
                        // If the user cancels, no server call, reload or refresh takes place.
                        if (msg.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }

                        // Sends msg.Percentage as the dialog returns it, with no range check in
                        // this handler.
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                        {
                            { "MappingID", mapping.ID },
                            { "Percentage", msg.Percentage },
                            { "LockInfo", LockInfo }
                        });

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Works on the whole current row rather than the cell, so it reads the row's DTInfo.ID
        /// instead of the cell's ItemID.
        /// </summary>
        void Rollback_Click(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {
                    var row = dgvDTC.CurrentRow.Tag as Row;

                    var dtInfo = (DTCInfo)null;
                    if (row.LocalData.ContainsKey("DTInfo"))
                    {
                        dtInfo = row.LocalData["DTInfo"] as DTCInfo;
                    }
                    if (dtInfo != null && dtInfo.IsPopulated)
                    {
                        // Button3 makes Cancel the default, so pressing Enter does not start a
                        // rollback; No and Cancel both leave the item unchanged.
                        var result = XtraMessageBox.Show(
                            this,
                            "Are you sure that you want to rollback this item to the state it was in at the start of this calculation?",
                            "Rollback Item",
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button3);

                        if (result == DialogResult.Yes)
                        {
                            // The server identifies the item to roll back by the DTInfo ID.
                            Utils.ServerPostCall<string>("TRDTC/RollbackItem", new Dictionary<string, object>
                            {
                                { "TRDTCalculationItemID", dtInfo.ID },
                                { "LockInfo", LockInfo }
                            });

                            LoadLists();
                            PopulateGrid(true);

                            Program.DoRefresh(Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Rebuilds the toolbar state each time the current cell changes. Every button starts
        /// disabled, and each is re-enabled only if the row's LocalData holds a populated entry
        /// that allows it.
        /// </summary>
        private void dgvDTC_CurrentCellChanged(object sender, EventArgs e)
        {
            using (debugLogger.Scope())
            {
                try
                {
                    // While the grid is redrawing, the whole update is skipped and the buttons
                    // keep their previous state.
                    if (!dgvDTC.Redrawing)
                    {
                        // Starting from all-disabled means a row with no LocalData entries leaves
                        // every button off.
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

                        var row = dgvDTC.CurrentRow.Tag as Row;

                        var anno = (Annotation)null;
                        if (row.LocalData.ContainsKey("Annotation"))
                        {
                            anno = row.LocalData["Annotation"] as Annotation;
                        }
                        // Review comments need an annotation that is populated and that has
                        // AddReviewComments set.
                        if (anno != null && anno.IsPopulated)
                        {
                            if (anno.AddReviewComments)
                            {
                                btnReviewComment.Enabled = true;
                            }
                        }

                        var addDelete = (AddDelete)null;
                        if (row.LocalData.ContainsKey("AddDelete"))
                        {
                            addDelete = row.LocalData["AddDelete"] as AddDelete;
                        }
                        // Add and Delete are set separately, so a row may allow one of them
                        // without the other.
                        if (addDelete != null && addDelete.IsPopulated)
                        {
                            if (addDelete.Add)
                            {
                                btnAddNew.Enabled = true;
                            }
                            if (addDelete.Delete)
                            {
                                btnDelete.Enabled = true;
                            }
                        }

                        var move = (Move)null;
                        if (row.LocalData.ContainsKey("Move"))
                        {
                            move = row.LocalData["Move"] as Move;
                        }
                        // Up, Down and Swap each come from their own flag on the row's Move entry.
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

                        var dtInfo = (DTCInfo)null;
                        if (row.LocalData.ContainsKey("DTInfo"))
                        {
                            dtInfo = row.LocalData["DTInfo"] as DTCInfo;
                        }
                        if (dtInfo != null && dtInfo.IsPopulated)
                        {
                            // The checked state only changes for rows with populated DTInfo; on
                            // other rows btnNM is disabled but keeps whatever checked state the
                            // last such row gave it.
                            btnNM.Enabled = true;
                            if (dtInfo.IsNonMonetary)
                            {
                                btnNM.Checked = true;
                            }
                            else
                            {
                                btnNM.Checked = false;
                            }


                            // The Adjustment dropdown is enabled if any of the three flags is set,
                            // and each sub-item follows its own flag. Example: with PYA true and
                            // the others false, only btnAdjustment and the PYA item are enabled.
                            if (dtInfo.PYA || dtInfo.Revaluation || dtInfo.Intercompany)
                            {
                                btnAdjustment.Enabled = true;
                                if (dtInfo.PYA)
                                {
                                    pyaToolStripMenuItem.Enabled = true;
                                }
                                if (dtInfo.Revaluation)
                                {
                                    revaluationToolStripMenuItem.Enabled = true;
                                }
                                if (dtInfo.Intercompany)
                                {
                                    intercompanyToolStripMenuItem.Enabled = true;
                                }
                            }

                            if (dtInfo.TaxStatus)
                            {
                                btnStatus.Enabled = true;
                            }

                            if (dtInfo.SplitOB)
                            {
                                btnSplit.Enabled = true;
                            }

                            // The rate sub-items are checked only inside this branch, so with
                            // RateChangeACY true but TaxRate false, neither btnRate nor either
                            // rate item is enabled.
                            if (dtInfo.TaxRate)
                            {
                                btnRate.Enabled = true;
                                if (dtInfo.RateChangeACY)
                                {
                                    currentYearTaxRateToolStripMenuItem.Enabled = true;
                                }
                                if (dtInfo.RateChangeDCY)
                                {
                                    normalTaxRateToolStripMenuItem.Enabled = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error here, including a row whose Tag is not a Row, is reported and
                    // leaves the buttons in whatever state they reached before the failure.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
    }
}
