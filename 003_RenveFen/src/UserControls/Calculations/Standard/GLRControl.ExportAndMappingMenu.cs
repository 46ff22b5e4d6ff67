/*
 * Handles the GLR grid's toolbar buttons and context menu: moving and swapping items, printing and
 * exporting calculations, opening the mapping dialogs, switching foreign-currency display and
 * adding a worksheet mapping for a data cell. The item handlers read the current grid row's Row
 * tag and the domain object in its LocalData. They post the item or header ID with LockInfo to the
 * server and then reload through DoRefresh. The _showFC flag set by the foreign-currency button
 * decides which mapping code the context menu checks and which code MapItem_Click creates. Errors
 * in the click handlers are passed to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Reporting;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.Reporting;
using RenveFen.Helpers.StaticDispatchers;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        #region Intrinsic Events
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // The grid row's Tag holds a Row whose LocalData carries the domain object for
                // that row; a row without a Row tag is ignored.
                var row = dgvGLR.CurrentRow.Tag as Row;
                if (row != null)
                {
                    GLRInfo item = null;
                    // LocalData has a "GLRInfo" entry only for rows that show a GLR item; for
                    // other rows item stays null.
                    if (row.LocalData.ContainsKey("GLRInfo"))
                    {
                        item = row.LocalData["GLRInfo"] as GLRInfo;
                    }
                    // Asks the server to move the item down within the header given by
                    // GLRHeaderID, sending LockInfo with the request; the returned string is not
                    // used.
                    Utils.ServerPostCall<string>("GLR/MoveItemDown",
                        new Dictionary<string, object>
                        {
                            { "GLRHeaderID", this.ThisGLR.ID },
                            { "GLRItemID", item.ID },
                            { "LockInfo", this.LockInfo }
                        });
                    // Reloads so the grid shows the order now held on the server.
                    DoRefresh();
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dgvGLR.CurrentRow.Tag as Row;

                // Swap acts only on journal rows: the call is made just when LocalData holds a
                // populated GLRJournalInfo, and any other row does nothing.
                GLRJournalInfo childItem = null;
                if (row.LocalData.ContainsKey("GLRJournalInfo"))
                {

                    childItem = row.LocalData["GLRJournalInfo"] as GLRJournalInfo;
                }
                if (childItem != null && childItem.IsPopulated)
                {
                    // Only the journal item's ID and LockInfo are sent; no header ID is passed for
                    // this call.
                    Utils.ServerPostCall<string>("GLR/SwapGLRJournal",
                    new Dictionary<string, object>
                    {
                        { "GLRItemID", childItem.ID },
                        { "LockInfo", this.LockInfo }
                    });
                    DoRefresh();
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The main part of the split button prints the current calculation, while the
                // dropdown entry below prints a chosen set.
                PrintCurrentCalculation();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog gets the company, GLR and calculation IDs so it can work on the
                // mappings of this GLR.
                var form = new GLRMapping
                {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentGLRID = this.ThisGLR.ID,
                    CurrentCalculationID = this.ThisCalculation.ID
                };
                form.ShowDialog(this);
                // The grid reloads only when the dialog reports a change, so closing it with
                // nothing changed causes no reload.
                if (form.NeedsRefresh)
                {
                    this.DoRefresh();
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                // Flips the button state by hand and copies it into _showFC, which
                // ContextMenuStrip_Opening and MapItem_Click read to choose FO/FT or O/T codes;
                // the grid is then rebuilt in the new mode.
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // The lister works in the tax-period scope ("TP" with CurrentTaxPeriodID) and
                // receives only mappings whose ItemType starts with "GLR", compared ordinally so
                // culture rules play no part in the prefix test.
                var form = new MappingLister
                {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalulationType = "TP",
                    CurrentCalculationID = this.CurrentTaxPeriodID,
                    ThisWorksheetCells = this.ThisWorksheetCells,
                    DGV = dgvGLR,
                    CurrentMappings = this.ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("GLR", System.StringComparison.Ordinal)).ToList(),
                };
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    var itemId = form.SelectedMapping.ItemID;
                    // ItemType holds a tag in the form built by SelectHelper.CreateTag; DecodeTag
                    // splits it, and its second element is passed with ItemID so SelectCell can
                    // select the matching grid cell.
                    var decodedTag = SelectHelper.DecodeTag(form.SelectedMapping.ItemType);
                    this.SelectCell(itemId, decodedTag.Item2);

                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }
        #endregion

        #region Grid Events
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Starts from map and unmap disabled and percentage hidden; they are switched on below
            // only when the current cell qualifies.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SetPercentage.Visible = false;

            // The audit log needs only a tagged cell, so it is set before the Editable test and
            // stays usable when the control is not editable.
            _viewAuditLog.Enabled = dgvGLR.CurrentCell?.Tag != null;

            if (Editable)
            {
                var cell = dgvGLR.CurrentCell;
                // The tag is cast directly to CellTag; with no current cell it is null and the
                // block is skipped.
                var tag = (CellTag)cell?.Tag;
                if (tag != null && tag.CellType == CellType.Data)
                {
                    var row = dgvGLR.CurrentRow.Tag as Row;

                    GLRInfo item = null;
                    if (row.LocalData.ContainsKey("GLRInfo"))
                    {
                        item = row.LocalData["GLRInfo"] as GLRInfo;
                    }
                    if (item != null && item.IsPopulated)
                    {
                        // A cell whose tag has no ItemID is looked up under detail ID 0.
                        var detailId = tag.ItemID ?? 0L;
                        var code = String.Empty;
                        // The mapping code depends on the foreign-currency mode: "FO"/"FT" when it
                        // is on, "O"/"T" when it is off. Columns other than OriginalAmount and
                        // RenveFenAmount leave the code empty. This switch must match the one in
                        // MapItem_Click, so the lookup here and the mapping added there use the
                        // same code.
                        if (_showFC)
                        {

                            switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                            {
                                case "OriginalAmount":
                                    code = "FO";
                                    break;
                                case "RenveFenAmount":
                                    code = "FT";
                                    break;
                            }
                        }
                        else
                        {

                            switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                            {
                                case "OriginalAmount":
                                    code = "O";
                                    break;
                                case "RenveFenAmount":
                                    code = "T";
                                    break;
                            }
                        }
                        // Looks up a mapping with the same GLR prefix, code and detail ID; for
                        // example, with foreign currency off, the OriginalAmount column and detail
                        // 42, it looks for GLR with code "O" and ID 42.
                        var existingMapping = SelectHelper.SelectDetail(this.ThisWorksheetMappings, "GLR", code, detailId);
                        // Map and unmap are exclusive, and the swap-sign and percentage entries
                        // are shown only when a mapping already exists.
                        _MapItem.Enabled = !existingMapping.IsPopulated;
                        _UnmapItem.Enabled = existingMapping.IsPopulated;
                        _SwapSign.Visible = _UnmapItem.Enabled;
                        _SetPercentage.Visible = _UnmapItem.Enabled;
                        // A read-only cell can still be unmapped but cannot get a new mapping.
                        if(cell.ReadOnly)
                        { 
                            _MapItem.Enabled = false;
                        }
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cell = dgvGLR.CurrentCell;
                // The checks are made again at click time; when the row has no populated GLRInfo,
                // the map entry is disabled and nothing is sent.
                var tag = (CellTag)cell.Tag;
                if (tag != null)
                {
                    var row = dgvGLR.CurrentRow.Tag as Row;

                    GLRInfo item = null;
                    if (row.LocalData.ContainsKey("GLRInfo"))
                    {
                        item = row.LocalData["GLRInfo"] as GLRInfo;
                    }
                    if (item == null || !item.IsPopulated)
                    {
                        this._MapItem.Enabled = false;
                        return;
                    }
                    // Uses the same code choice as ContextMenuStrip_Opening; for any column other
                    // than the two amount columns the code stays empty.
                    var detailId = tag.ItemID ?? 0L;
                    var code = string.Empty;
                    if (_showFC)
                    {
                        switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                        {
                            case "OriginalAmount":
                                code = "FO";
                                break;
                            case "RenveFenAmount":
                                code = "FT";
                                break;
                        }
                    }
                    else
                    {
                        switch (dgvGLR.Columns[cell.ColumnIndex].Name)
                        {
                            case "OriginalAmount":
                                code = "O";
                                break;
                            case "RenveFenAmount":
                                code = "T";
                                break;
                        }
                    }
                    // The combined "GLR" plus code tag is sent as ItemType, the same prefix the
                    // mapping lister filters on.
                    var itemType = SelectHelper.CreateTag("GLR", code);
                    var form = new MappingSelector
                    {
                        CurrentCompanyID = this.CurrentCompanyID,
                        CurrentCalculationType = "TP",
                        CurrentCalculationID = this.CurrentTaxPeriodID,
                        CurrentMappings = this.ThisWorksheetMappings,
                        WorkbookCalcID = this.ThisCalculation.ID
                    };
                    // Cancelling the selector leaves the mappings unchanged.
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    // Links the GLR detail (ItemID) to the worksheet cell picked in the selector
                    // (Row) within the current tax period.
                    Utils.ServerPostCall<string>("GLR/AddMapping",
                    new Dictionary<string, object>
                    {
                        { "TaxPeriodID", this.CurrentTaxPeriodID },
                        { "ItemType", itemType },
                        { "ItemID", detailId },
                        { "Row", form.SelectedCell.ID },
                        { "LockInfo", this.LockInfo }
                    });
                    // First sends an UPDATE-MAPPINGS refresh naming this calculation type and ID,
                    // then reloads the lists and repopulates this grid, and last refreshes this
                    // control by its Identity.
                    Program.DoRefresh(new RefreshData("GLREditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", this.CalculationType }, { "CalculationID", this.CalculationID.ToString() } });
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }
        #endregion
    }
}
