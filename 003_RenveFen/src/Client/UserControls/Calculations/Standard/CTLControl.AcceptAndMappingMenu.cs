/*
 * Handles the toolbar and context-menu actions of the CTL calculation grid: printing and exporting
 * calculations, accepting the closing balance, toggling the foreign-currency view, and mapping,
 * unmapping, sign-swapping or re-weighting single grid cells. Each handler except the menu-opening
 * one wraps its work in a try/catch that sends exceptions to Program.HandleError, so a failure is
 * reported without escaping the event. Every handler logs entry and exit at trace level 2, and the
 * exit trace runs on both the success and the error path. The mapping actions share one sequence:
 * read the current cell's CellTag, look up the worksheet mapping detail by its ItemID, post the
 * change to the server with LockInfo, then reload lists, rebuild the grid and refresh dependent
 * views. ContextMenuStrip_Opening decides which of those items are enabled before any can be
 * clicked.
 */
using DevExpress.XtraPrinting;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTLControl : MappableControl
    {
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                // Printing, and both export paths below, are delegated entirely; these handlers
                // add only tracing and error reporting.
                PrintSelectedCalculations();
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                // The balances are captured before the prompt so the message shows the values
                // currently loaded into ThisCTL.
                var finalBalance = ThisCTL.ClosingBalance;
                var finalFCBalance = ThisCTL.FCClosingBalance;
                // When local and foreign currency share an ID only one line is written, for
                // example "CODE 1234.5000". Otherwise a second line with the foreign code and FC
                // balance follows. Both lines use four decimal places.
                string data = new StringBuilder()
                    .AppendIfElse(() => ThisLC.ID == ThisFC.ID,
                        (x) => x.AppendFormattedLine("{0} {1:0.0000}", ThisLC.Code, finalBalance),
                        (x) => x.AppendFormattedLine("{0} {1:0.0000}", ThisLC.Code, finalBalance)
                                .AppendFormattedLine("{0} {1:0.0000}", ThisFC.Code, finalFCBalance))
                    .AppendLine()
                    .Append("Are you sure that this balance is correct?").ToString();

                // Button3 is Cancel, so pressing Enter does not accept; No and Cancel both leave
                // the CTL unchanged.
                var result = DevExpress.XtraEditors.XtraMessageBox.Show(this,
                    data, "Confirm CTL Opening Balance Total", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button3);

                if (result == DialogResult.Yes)
                {
                    var postData = new Dictionary<string, object>
                    {
                        {"TaxPeriodID",  CurrentTaxPeriodID},
                        {"LockInfo",  LockInfo },
                    };
                    // LockInfo is sent with the tax period so the server can check the edit lock
                    // held by this control.
                    Utils.ServerPostCall<string>("CTL/AcceptCTL", postData);
                    // Refreshing first lets IsAccepted reflect the state the server now holds,
                    // rather than the state before the post.
                    DoRefresh();
                    if (ThisCTL.IsAccepted)
                    {
                        // Comments are attached to the grid only once acceptance is confirmed, and
                        // the context menu's mapping options also require an accepted CTL.
                        CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvCTL, "CTL", "Template", Grid, this);
                    }
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void btnFC_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                // The button's check state is toggled by hand and copied into _showFC before the
                // refresh, so the rebuilt grid reads the new setting.
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            // Every time the menu opens, the mapping items are reset to disabled or hidden first.
            // They are re-enabled only when all the conditions below hold, so no state carries
            // over from the previous cell.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Enabled = false;
            _SetPercentage.Visible = false;
            // The audit log depends only on the current cell having a tag, independent of edit or
            // acceptance state.
            _viewAuditLog.Enabled = dgvCTL.CurrentCell?.Tag != null;

            // Mapping options need an editable control, an accepted CTL and a current cell.
            if (Editable && ThisCTL.IsAccepted && dgvCTL.CurrentCell != null)
            {
                var cell = dgvCTL.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                var row = dgvCTL.Rows[cell.RowIndex];
                var rowTag = row.Tag as Row;
                // Only cells tagged as Locked offer mapping; cells with other types or no tag keep
                // the reset state.
                if (cellTag != null && cellTag.CellType == CellType.Locked)
                {
                    // no mapping options for the CTL_K group
                    if (rowTag.CalculationGroupCode != "CTL_K")
                    {
                        // A null ItemID becomes 0, which still looks up a detail but leaves sign
                        // swapping disabled below.
                        var rowNumber = cellTag.ItemID.GetValueOrDefault();
                        var detail = ThisWorksheetMappings.SelectDetail("CTL", string.Empty, rowNumber);
                        // Map and Unmap are mutually exclusive: a populated detail can only be
                        // unmapped, an empty one only mapped.
                        _MapItem.Enabled = !detail.IsPopulated;
                        _UnmapItem.Enabled = detail.IsPopulated;
                        // Swap sign and set percentage are shown only for mapped cells, because
                        // both act on an existing mapping ID.
                        _SwapSign.Visible = _UnmapItem.Enabled;
                        if (rowNumber != 0L)
                        {
                            // With rowNumber 0 the swap item can be visible yet stay disabled.
                            _SwapSign.Enabled = true;
                        }
                        _SetPercentage.Visible = _UnmapItem.Enabled;
                        // A read-only cell cannot receive a new mapping, but an existing one can
                        // still be removed.
                        if (cell.ReadOnly)
                        {
                            _MapItem.Enabled = false;
                        }
                    }
                }
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            // Mapping itself is not posted here; the handler only shows guidance for creating the
            // mapping.
            DisplayMapCellHelp();
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                var cell = dgvCTL.CurrentCell;
                // The tag is cast without a type check, so any non-null tag is assumed to be a
                // CellTag.
                var cellTag = (CellTag)cell.Tag;
                var row = dgvCTL.Rows[cell.RowIndex];
                var rowTag = row.Tag;
                if (cellTag != null)
                {
                    var rowNumber = cellTag.ItemID.GetValueOrDefault();
                    // The detail is looked up with the same arguments used when the menu opened,
                    // so it is the mapping the Unmap item was enabled for.
                    var detail = ThisWorksheetMappings.SelectDetail("CTL", string.Empty, rowNumber);

                    var postData = new Dictionary<string, object>
                    {
                        {"MappingID",  detail.ID},
                        {"LockInfo",  LockInfo },
                    };
                    // The mapping is deleted by its ID; the detail object is still used afterwards
                    // for its worksheet row.
                    Utils.ServerPostCall<string>("Workbook/DeleteMapping", postData);

                    // The refresh message marks a mapping update and names the worksheet row that
                    // lost its mapping, so other views can reload and focus that row.
                    var refreshData = new RefreshData("CTLEditor-UnmapItem")
                    {
                       "UPDATE-MAPPINGS",
                       { "CalculationType", CalculationType },
                       { "CalculationID", CalculationID.ToString() },
                       { "FocusMapSheetRowID", detail.WorksheetRow.ToString() },
                    };

                    Program.DoRefresh(refreshData);

                    // Lists are reloaded before the grid is repopulated so the grid is built from
                    // mappings that no longer include the deleted one.
                    LoadLists();

                    PopulateGrid(true);
                    // This control's own Identity is refreshed last, after the wider mapping
                    // refresh and the local rebuild.
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));
        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                var cell = dgvCTL.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                var row = dgvCTL.Rows[cell.RowIndex];
                var rowTag = row.Tag;
                if (cellTag != null)
                {
                    var rowNumber = cellTag.ItemID.GetValueOrDefault();
                    var detail = ThisWorksheetMappings.SelectDetail("CTL", string.Empty, rowNumber);

                    var postData = new Dictionary<string, object>
                    {
                        {"MappingID",  detail.ID},
                        {"LockInfo",  LockInfo },
                    };
                    // Only the sign of the mapping changes; its ID and worksheet row stay the
                    // same.
                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign", postData);
                    LoadLists();
                    PopulateGrid(true);
                    // Instead of broadcasting a RefreshData message as unmapping does, the
                    // map-bank mappings are refreshed directly for the affected worksheet row.
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, detail.WorksheetRow);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));

        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            CTLControlTracer.onMethodEntry(new { sender, e }, new Tuple<string, string>("traceLevel", "2"));
            try
            {
                var cell = dgvCTL.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                var row = dgvCTL.Rows[cell.RowIndex];
                var rowTag = row.Tag;
                if (cellTag != null)
                {
                    var rowNumber = cellTag.ItemID.GetValueOrDefault();
                    var detail = ThisWorksheetMappings.SelectDetail("CTL", string.Empty, rowNumber);
                    // The dialog opens pre-filled with the mapping's current percentage.
                    var frm = new MappingPercentage
                    {
                        Percentage = detail.Percentage
                    };
                    // Only OK posts the change; closing the dialog any other way leaves the
                    // mapping and grid untouched.
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        var postData = new Dictionary<string, object>
                        {
                            {"MappingID",  detail.ID},
                            {"Percentage",  frm.Percentage},
                            {"LockInfo",  LockInfo },
                        };
                        // After the update the same reload, rebuild and map-bank refresh sequence
                        // as sign swapping runs, so every view shows the new weighting.
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", postData);
                        LoadLists();
                        PopulateGrid(true);
                        CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, detail.WorksheetRow);
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err);
            }
            CTLControlTracer.onMethodExit(new Tuple<string, string>("traceLevel", "2"));

        }
    }
}
