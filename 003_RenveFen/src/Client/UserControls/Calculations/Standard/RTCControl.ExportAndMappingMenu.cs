/*
 * Handles the RTC grid's print, export, review-comment and worksheet-mapping actions from buttons
 * and the context menu. Every handler runs its body through RunTraced for enter/leave tracing.
 * Most bodies also catch their own exceptions and pass them to Program.HandleError. The unmap,
 * swap-sign and percentage handlers follow one path: turn the current cell's CellTag into a
 * WorksheetMapping through ThisWorksheetMappings.SelectDetail, post the change to the server,
 * reload lists, repopulate the grid, then refresh other views. ContextMenuStrip_Opening uses the
 * same lookup to decide which mapping actions are offered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        #region Event-Handlers
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            RunTraced("btnPrint_ButtonClick(Object, EventArgs)", sender, e, () =>
            {
                // Errors are caught inside the body, so RunTraced sees a normal return and records
                // a plain leave rather than an exception leave.
                try
                {
                    PrintCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RunTraced("selectPrintCalculationsToolStripMenuItem_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    PrintSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            RunTraced("btnExport_ButtonClick(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    ExportCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RunTraced("selectCalculationsToolStripMenuItem_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    ExportSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void btnReviewComments_ButtonClick(object sender, EventArgs e)
        {
            RunTraced("btnReviewComments_ButtonClick(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    var row = dgvRTC.CurrentRow.Tag as Row;

                    // Review comments open only for rows that carry a calculation group. Rows
                    // without one do nothing.
                    if (row.CalculationGroup.HasValue)
                        Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void reviewCommentShowAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RunTraced("reviewCommentShowAllToolStripMenuItem_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    // The calculation ID is passed as the dialog's tax period ID, so the list
                    // covers every review comment for this company and calculation.
                    var form = new AccAllReviewComments()
                    {
                        CurrentCompanyID = this.CurrentCompanyID,
                        CurrentTaxPeriodID = this.CalculationID
                    };
                    form.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RunTraced("ContextMenuStrip_Opening(Object, CancelEventArgs)", sender, e, () =>
            {
                // All mapping actions start switched off, so opening the menu on a cell without a
                // tag, or while not Editable, leaves them unavailable.
                _MapItem.Enabled = _UnmapItem.Enabled = false;
                _SwapSign.Visible = _SetPercentage.Visible = false;
                // The audit log only needs the current cell to carry a tag. It does not depend on
                // Editable.
                _viewAuditLog.Enabled = dgvRTC.CurrentCell?.Tag != null;
                if (Editable && dgvRTC.CurrentCell?.Tag is CellTag cell && cell != null)
                {
                    var currentCell = dgvRTC.CurrentCell;
                    
                    WorksheetMapping map = null;
                    // Header cell types are looked up under "RTCH" with the enum name as subtype,
                    // and every other cell under "RTC" with an empty subtype. A missing ItemID
                    // becomes 0 in both branches.
                    if (cell.CellType == CellType.RTCH || cell.CellType == CellType.RTCH_LXXX)
                    {
                        long mappingID = cell.ItemID ?? 0;
                        var mapCellType = cell.CellType.ToString();

                        map = ThisWorksheetMappings.SelectDetail("RTCH", mapCellType, mappingID);
                    }
                    else
                    {
                        long mappingID = cell.ItemID ?? 0;

                        map = ThisWorksheetMappings.SelectDetail("RTC", string.Empty, mappingID);
                    }

                    // Map and Unmap are always opposite. For example, a populated mapping enables
                    // Unmap, disables Map, and shows Swap Sign and Set Percentage. A missing or
                    // unpopulated mapping enables only Map.
                    _UnmapItem.Enabled = map?.IsPopulated ?? false;
                    _MapItem.Enabled = !_UnmapItem.Enabled;
                    _SwapSign.Visible = _UnmapItem.Enabled;
                    _SetPercentage.Visible = _UnmapItem.Enabled;

                    // A read-only cell can't get a new mapping, but an existing one can still be
                    // removed.
                    if (currentCell.ReadOnly)
                        _MapItem.Enabled = false;
                }
            });
        }
        
        private void MapItem_Click(object sender, EventArgs e)
        {
            RunTraced("MapItem_Click(Object, EventArgs)", sender, e, () =>
            {
                // This handler makes no server call and has no try/catch, so any exception passes
                // through RunTraced, which traces it and rethrows.
                DisplayMapCellHelp();
            });
        }
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            RunTraced("UnmapItem_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    // A cast rather than "as": a tag of another type throws, and the catch below
                    // handles it. A null tag exits quietly.
                    var cell = (CellTag)dgvRTC.CurrentCell.Tag;
                    if (cell == null)
                        return;
                    WorksheetMapping map = null;
                    // The lookup keys here must match those in ContextMenuStrip_Opening, or the
                    // menu would offer Unmap for a mapping this handler can't find.
                    if (cell.CellType == CellType.RTCH  || cell.CellType == CellType.RTCH_LXXX)
                    {
                        long mappingID = cell.ItemID ?? 0;
                        var mapCellType = cell.CellType.ToString();

                        map = ThisWorksheetMappings.SelectDetail("RTCH", mapCellType, mappingID);
                    }
                    else
                    {
                        long mappingID = cell.ItemID ?? 0;

                        map = ThisWorksheetMappings.SelectDetail("RTC", string.Empty, mappingID);
                    }

                    // If no mapping is found for the cell, there is nothing to delete and no
                    // refresh happens.
                    if (map == null)
                        return;

                    // LockInfo goes with the request along with the mapping ID.
                    Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                        new Dictionary<string, object>(){
                            { "MappingID", map.ID },
                            { "LockInfo", LockInfo }
                        });

                    // Other views are told to update mappings for this calculation type and ID,
                    // and to focus the deleted mapping's worksheet row. The row is read from the
                    // local map object, which stays usable after the server deletion.
                    var toRefresh = new RefreshData("RTCEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType } };
                    toRefresh.Add("CalculationID", CalculationID.ToString());
                    toRefresh.Add("FocusMapSheetRowID", map.WorksheetRow.ToString());
                    Program.DoRefresh(toRefresh);
                    // Local lists are reloaded before the grid is repopulated, and this control's
                    // own identity is refreshed last.
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void SwapSign_Click(object sender, EventArgs e)
        {
            RunTraced("SwapSign_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    var cell = (CellTag)dgvRTC.CurrentCell.Tag;
                    if (cell == null)
                        return;

                    WorksheetMapping map = null;
                    if (cell.CellType == CellType.RTCH || cell.CellType == CellType.RTCH_LXXX)
                    {
                        long mappingID = cell.ItemID ?? 0;
                        var mapCellType = cell.CellType.ToString();

                        map = ThisWorksheetMappings.SelectDetail("RTCH", mapCellType, mappingID);
                    }
                    else
                    {
                        long mappingID = cell.ItemID ?? 0;

                        map = ThisWorksheetMappings.SelectDetail("RTC", string.Empty, mappingID);
                    }

                    if (map == null)
                        return;

                    // The server flips the mapping's sign. The local grid is then rebuilt from
                    // reloaded lists.
                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign",
                        new Dictionary<string, object>(){
                            { "MappingID", map.ID },
                            { "LockInfo", LockInfo }
                        });

                    LoadLists();
                    PopulateGrid(true);

                    // The map bank view is refreshed around the mapping's worksheet row.
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, map.WorksheetRow);

                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            RunTraced("SetPercentage_Click(Object, EventArgs)", sender, e, () =>
            {
                try
                {
                    var cell = (CellTag)dgvRTC.CurrentCell.Tag;
                    if (cell == null)
                        return;

                    WorksheetMapping map = null;
                    if (cell.CellType == CellType.RTCH || cell.CellType == CellType.RTCH_LXXX)
                    {
                        long mappingID = cell.ItemID ?? 0;
                        var mapCellType = cell.CellType.ToString();

                        map = ThisWorksheetMappings.SelectDetail("RTCH", mapCellType, mappingID);
                    }
                    else
                    {
                        long mappingID = cell.ItemID ?? 0;

                        map = ThisWorksheetMappings.SelectDetail("RTC", string.Empty, mappingID);
                    }

                    if (map == null)
                        return;

                    // The dialog opens with the mapping's current percentage.
                    var form = new MappingPercentage()
                    {
                        Percentage = map.Percentage
                    };
                    // The server is updated only when the dialog returns OK. Cancelling leaves the
                    // mapping and grid untouched.
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage",
                            new Dictionary<string, object>(){
                            { "MappingID", map.ID },
                            { "Percentage", form.Percentage },
                            { "LockInfo", LockInfo }
                        });

                        LoadLists();
                        PopulateGrid(true);

                        CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, map.WorksheetRow);

                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            });
        }
        #endregion Event-Handlers

        /// <summary>
        /// Wraps a handler body with enter/leave tracing at trace level 2. Enter and leave are
        /// traced only when RTCControlTracer.ShouldTrace allows it for that call; when entry is not traced,
        /// start stays 0 and any leave record gets a start timestamp of 0.
        /// </summary>
        private static void RunTraced(string method, object sender, object e, Action body)
        {
            // Names and values are parallel arrays, so index 0 pairs "sender" with its value and
            // index 1 pairs "e" with its value.
            var names = new[] { "sender", "e" };
            var values = new[] { sender, e };
            var config = new[] { Tuple.Create("traceLevel", "2") };
            long start = 0;
            // ShouldTrace is asked separately at entry and at each leave, so an entry can be
            // traced without a matching leave, or the other way round.
            if (RTCControlTracer.ShouldTrace(method, config, names, values))
            {
                RTCControlTracer.TraceEnter(method, config, names, values);
                start = Stopwatch.GetTimestamp();
            }

            try
            {
                body();
            }
            catch (Exception ex)
            {
                // On failure the leave record carries the exception as its only value under the
                // name "$exception".
                names = new[] { "$exception" };
                values = new object[] { ex };
                config = new[] { Tuple.Create("traceLevel", "2") };
                if (RTCControlTracer.ShouldTrace(method, config, names, values))
                    RTCControlTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
                // A bare throw rethrows the same exception with its original stack trace to the
                // caller.
                throw;
            }

            // A successful leave is traced with no argument names or values.
            config = new[] { Tuple.Create("traceLevel", "2") };
            if (RTCControlTracer.ShouldTrace(method, config, null, null))
                RTCControlTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
