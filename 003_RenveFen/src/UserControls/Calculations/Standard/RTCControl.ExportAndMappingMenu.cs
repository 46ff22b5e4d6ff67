/*
 * Handles the RTC worksheet's toolbar and context-menu actions: attachments, printing, export,
 * review comments, listing mappings and adding a mapping to the current grid cell. Each click
 * handler wraps its work in try/catch and passes any exception to Program.HandleError at medium
 * severity, so a failed action is reported rather than leaving the event handler. The context
 * menu's Opening handler reads the current cell's CellTag to decide which mapping items apply.
 * MapItem_Click builds the mapping item type from the same tag, posts the new mapping to the
 * server, then triggers refreshes and reloads the lists and grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using MappingLister = RenveFen.Forms.Dialogs.MappingLister;
using MappingSelector = RenveFen.Forms.Dialogs.MappingSelector;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        private void btnAttachFile_Click(object sender, EventArgs e)
        {
            try
            {
                LaunchAttachmentDialog();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnCalculationDocuments_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the all-attachments dialog for this company and calculation under type
                // "RTC"; once the modal dialog closes, whatever its result, the lists are reloaded
                // and the grid repopulated.
                var form = new AccAllAttachments()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CalculationID,
                    CurrentCalculationType = "RTC"
                };

                form.ShowDialog(this);
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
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
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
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
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Rows whose Row tag has no CalculationGroup have nothing to attach review
                // comments to, so the handler returns without opening anything.
                var row = dgvRTC.CurrentRow.Tag as Row;
                if (row.CalculationGroup == null)
                    return;

                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows every review comment for this company and calculation; unlike the
                // attachments dialog, nothing is reloaded afterwards.
                var form = new AccAllReviewComments()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CalculationID
                };

                form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // The lister gets only mappings whose ItemType starts with "RTC" by ordinal
                // comparison, which takes in both "RTC" and "RTCH" tags, and is given the grid so
                // it can work with the worksheet cells.
                var frm = new MappingLister()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalulationType = "TP",
                    CurrentCalculationID = CalculationID,
                    ThisWorksheetCells = ThisWorksheetCells,
                    DGV = dgvRTC,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("RTC", StringComparison.Ordinal)).ToList()
                };

                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // The chosen mapping's ItemType is decoded into a tuple; its second element,
                    // together with ItemID, locates the grid cell to select.
                    var t = SelectHelper.DecodeTag(frm.SelectedMapping.ItemType);
                    SelectCell(frm.SelectedMapping.ItemID, t.Item2);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Everything mapping-related is first disabled or hidden, so each early return below
            // leaves only the audit-log item's state set; that item depends solely on whether the
            // current cell has a tag.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;
            _viewAuditLog.Enabled = dgvRTC.CurrentCell?.Tag != null;

            if (!Editable)
                return;

            var cell = dgvRTC.CurrentCell;
            var tag = (CellTag)cell?.Tag;
            if (tag == null)
                return;

            WorksheetMapping map;

            // Hierarchy field and total cells are looked up under prefix "RTCH" with the cell
            // type's name as detail; every other cell uses prefix "RTC" with an empty detail. A
            // missing ItemID becomes 0.
            if (tag.CellType == CellType.RTCHierarchyField || tag.CellType == CellType.RTCHierarchyTotal)
            {
                var itemID = tag.ItemID ?? 0;
                var detail = tag.CellType.ToString();

                map = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTCH", detail, itemID);
            }
            else
            {
                var itemID = tag.ItemID ?? 0;

                map = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTC", string.Empty, itemID);
            }

            // Map and Unmap are mutually exclusive: a found, populated mapping enables Unmap and
            // shows Swap Sign and Set Percentage; no mapping, or an unpopulated one, enables Map
            // instead.
            _UnmapItem.Enabled = map != null && map.IsPopulated;
            _MapItem.Enabled = !_UnmapItem.Enabled;

            _SwapSign.Visible = _UnmapItem.Enabled;
            _SetPercentage.Visible = _UnmapItem.Enabled;

            // A read-only cell can still be unmapped but never newly mapped.
            if (cell.ReadOnly)
                _MapItem.Enabled = false;
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The current cell's tag is cast directly; a cell without a tag ends the handler
                // before any dialog opens.
                var tag = (CellTag)dgvRTC.CurrentCell.Tag;
                if (tag == null)
                    return;

                var itemID = tag.ItemID ?? 0;
                var itemType = string.Empty;

                // Mirrors the RTCH/RTC split used in ContextMenuStrip_Opening, so the item type
                // posted here matches the prefix and detail that the menu looks up.
                if (tag.CellType == CellType.RTCHierarchyField || tag.CellType == CellType.RTCHierarchyTotal)
                {
                    var detail = tag.CellType.ToString();

                    itemType = SelectHelper.CreateTag("RTCH", detail);
                }
                else
                {
                    itemID = tag.ItemID ?? 0;
                    itemType = SelectHelper.CreateTag("RTC", string.Empty);
                }

                // The selector receives all worksheet mappings, not only the RTC ones, plus the
                // workbook calculation ID.
                var dialog = new MappingSelector()
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalculationType = "TP",
                    CurrentCalculationID = CalculationID,
                    CurrentMappings = ThisWorksheetMappings,
                    WorkbookCalcID = ThisCalculation.ID
                };

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The new mapping links this item type and ItemID to the ID of the cell chosen
                    // in the dialog, and LockInfo is sent with it.
                    Utils.ServerPostCall<string>("RTC/AddMapping", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", CalculationID },
                        { "ItemType", itemType },
                        { "ItemID", itemID },
                        { "Row", dialog.SelectedCell.ID },
                        { "LockInfo", LockInfo }
                    });

                    // A shared "UPDATE-MAPPINGS" refresh for this calculation type and ID is
                    // raised before the local lists and grid reload, and a refresh for this
                    // control's own Identity follows.
                    var data = new RefreshData("RTCEditor-MapItem")
                    {
                        "UPDATE-MAPPINGS",
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() }
                    };
                    Program.DoRefresh(data);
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
}
