/*
 * Drives the carbon-tax grid's context menu and cell events. The menu-opening handler decides
 * which mapping commands a compensation-unit cell offers. The menu click handlers then map, unmap,
 * flip the sign of, or set the percentage of that cell's worksheet mapping through server calls.
 * Every mapping change ends with the same reload order: LoadLists(null), PopulateGrid(true), then
 * Program.DoRefresh(Identity), with mapping and unmapping first broadcasting an UPDATE-MAPPINGS
 * refresh. The grid handlers enable toolbar buttons from flags kept in the row's and cell's
 * LocalData, route clicks to grid buttons or to the comment and attachment dialogs, and pass edits
 * on to Program.HandleDataChanged. All of them share dgvCTC, ThisWorksheetMappings and LockInfo,
 * and every handler wraps its body in the same enter and leave tracing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Data.Grid;
using RenveFen.Forms;
using RenveFen.Forms.Dialogs;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using System.Diagnostics;
using Newtonsoft.Json;
using AutoMapper;
using System.Runtime.CompilerServices;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using CsvHelper;
using RenveFen.Tracer.Serilog.Adapters;

#pragma warning disable CS1587 // XML comment is not placed on a valid language element
#pragma warning disable CS1570 // XML comment has badly formed XML
namespace RenveFen.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : MappableControl
    {
        /// <summary>
        /// Runs before the context menu shows and sets which mapping commands it offers. It starts
        /// from a default of Map enabled, Unmap disabled, and Swap Sign and Set Percentage hidden.
        /// It changes that only when the control is Editable and the current cell's tag marks a
        /// compensation unit; any other cell keeps the defaults. The handler never sets e.Cancel,
        /// so the menu opens in every case.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Start time later handed to TraceLeave; it is read only when the enter trace is
            // written, otherwise TraceLeave receives zero as the start.
            long Timestamp_1 = 0;
            // ShouldTrace is asked separately at entry, on failure and at exit, each time with the
            // method signature, a trace level of 2 and the names and values to log. The enter
            // trace and the start timestamp depend only on the answer given here.
            if (Tracer.ShouldTrace("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The items keep their state between openings, so they are reset here each time;
                // without this, Unmap or Swap Sign could stay available from the previous cell.
                _MapItem.Enabled = true;
                _UnmapItem.Enabled = false;
                _SwapSign.Visible = false;
                _SetPercentage.Visible = false;
                if (Editable)
                {
                    DataGridViewCell CurrentCell = this.dgvCTC.CurrentCell;
                    // The null-conditional gives a null tag when there is no current cell, so a
                    // grid with nothing selected falls through with the defaults. Any non-null Tag
                    // is expected to be a CellTag.
                    CellTag CurrentCellTag = (CellTag)CurrentCell?.Tag;
                    if (((object)CurrentCellTag != null) && (CurrentCellTag.CellType == CellType.CompensationUnit))
                    {
                        // The row's Tag holds a Row, and its CalculationGroupCode chooses between
                        // the branches below.
                        string CalculationGroupCode = (this.dgvCTC.Rows[CurrentCell.RowIndex].Tag as Row).CalculationGroupCode;
                        string CalculationItem = (this.dgvCTC.Rows[CurrentCell.RowIndex].Tag as Row).CalculationItem;
                        // A cell whose tag has no ItemID is looked up as item 0.
                        long ItemID = CurrentCellTag.ItemID ?? 0L;
                        // The lookup uses the fixed item type "CTC", an empty second key and the
                        // cell's ItemID. The branches below read the result's IsPopulated flag as
                        // "this item already has a mapping".
                        WorksheetMapping Mapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, ItemID);
                        // Outside group CTC_M, Unmap is enabled and Swap Sign and Set Percentage
                        // are shown exactly when a mapping exists, while Map stays enabled.
                        if (CalculationGroupCode != "CTC_M")
                        {
                            _UnmapItem.Enabled = Mapping.IsPopulated;
                            _MapItem.Enabled = true;
                            _SwapSign.Visible = _UnmapItem.Enabled;
                            _SetPercentage.Visible = _UnmapItem.Enabled;
                        }
                        else if (Mapping.IsPopulated)
                        {
                            // In group CTC_M with an existing mapping, all four commands are
                            // offered.
                            _MapItem.Enabled = true;
                            _UnmapItem.Enabled = true;
                            _SwapSign.Visible = true;
                            _SetPercentage.Visible = true;
                        }
                        else
                        {
                            // In group CTC_M without a mapping, only Map remains available, still
                            // enabled from the defaults set at the top.
                            _UnmapItem.Enabled = false;
                            _SwapSign.Visible = false;
                            _SetPercentage.Visible = false;
                        }
                        // A read-only cell cannot receive a new mapping, whichever branch ran
                        // above, though an existing mapping stays removable and adjustable through
                        // the other three items.
                        if (CurrentCell.ReadOnly)
                            _MapItem.Enabled = false;
                    }
                }
            }
            catch (Exception exception_1)
            {
                // Logs the leave with the exception under the name $exception and rethrows it
                // unchanged. This handler has no inner catch, so any failure propagates out of the
                // event.
                if (Tracer.ShouldTrace("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            // Normal exit trace, with no values logged.
            if (Tracer.ShouldTrace("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("ContextMenuStrip_Opening(Object, CancelEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Lets the user choose a worksheet row to map to the current cell's item. A
        /// MappingSelector dialog opens, and CTC/AddMapping is called only when it returns OK,
        /// followed by the broadcast and reload. Cancelling leaves the server and the grid
        /// untouched.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Errors from the dialog, the server call or the reload are reported through
                // Program.HandleError at medium severity and not rethrown. The outer catch
                // therefore only sees failures raised by HandleError itself.
                try
                {
                    DataGridViewCell CurrentCell = dgvCTC.CurrentCell;
                    // Reads the tag without a null-conditional, so it expects a current cell to
                    // exist when the menu item is clicked.
                    CellTag CellTag = (CellTag)CurrentCell.Tag;
                    if ((object)CellTag != null)
                    {
                        object OldValue = dgvCTC.Rows[CurrentCell.RowIndex].Tag;
                        long ItemID = CellTag.ItemID ?? 0L;
                        // The item type sent to the server is built by SelectHelper.CreateTag from
                        // "CTC" and an empty second part, the same two values the other handlers
                        // pass to SelectDetail.
                        string itemType = SelectHelper.CreateTag("CTC", string.Empty);
                        // The selector works against the tax period, using calculation type "TP"
                        // with ThisTaxPeriod.ID. WorkbookCalcID carries ThisCalculation.ID, and
                        // ThisWorksheetMappings is passed as the current set.
                        MappingSelector Browser = new MappingSelector()
                        {
                            CurrentCalculationType = "TP",
                            CurrentCalculationID = ThisTaxPeriod.ID,
                            CurrentMappings = ThisWorksheetMappings,
                            WorkbookCalcID = ThisCalculation.ID
                        };
                        if (Browser.ShowDialog(this) == DialogResult.OK)
                        {
                            // Posts the new mapping: the tax period, the item type and ID of the
                            // clicked cell, the ID of the cell picked in the selector under the
                            // key Row, and LockInfo.
                            Utils.ServerPostCall<string>("CTC/AddMapping", new Dictionary<string, object>
                            {
                                {
                                    "TaxPeriodID",
                                    ThisTaxPeriod.ID
                                },
                                {
                                    "ItemType",
                                    itemType
                                },
                                {
                                    "ItemID",
                                    ItemID
                                },
                                {
                                    "Row",
                                    Browser.SelectedCell.ID
                                },
                                {
                                    "LockInfo",
                                    LockInfo
                                }
                            });
                            // The collection initializer calls Add("UPDATE-MAPPINGS") and then
                            // Add("CalculationType", CalculationType). RefreshData is a second
                            // name for the same object, so the CalculationID added through it is
                            // part of the broadcast.
                            RefreshData RefreshObject = new RefreshData("CTCEditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType } };
                            RefreshData RefreshData = RefreshObject;
                            var CalculationID = this.CalculationID;
                            RefreshData.Add("CalculationID", CalculationID.ToString());
                            // The mapping broadcast goes out before this control reloads.
                            // LoadLists(null) and PopulateGrid(true) then rebuild the local lists
                            // and grid, and the refresh keyed by Identity runs last, once the grid
                            // shows the new mapping.
                            Program.DoRefresh(RefreshObject);
                            LoadLists(null);
                            PopulateGrid(true);
                            Program.DoRefresh(Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("MapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Deletes the mapping of the current cell's item through Workbook/DeleteMapping, passing
        /// its ID and LockInfo, then broadcasts and reloads in the same order as mapping. No
        /// confirmation is asked for. The menu enables this command only when the lookup found a
        /// populated mapping.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    CellTag CellTag = (CellTag)dgvCTC.CurrentCell.Tag;
                    if ((object)CellTag != null)
                    {
                        long ItemID = CellTag.ItemID ?? 0L;
                        // Looked up again from ThisWorksheetMappings with the same three keys the
                        // menu-opening handler used.
                        WorksheetMapping Mapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, ItemID);
                        Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
                        {
                            {
                                "MappingID",
                                Mapping.ID
                            },
                            {
                                "LockInfo",
                                LockInfo
                            }
                        });
                        // Differs from the mapping broadcast only in its CTCEditor-UnmapItem name.
                        RefreshData refreshObject = new RefreshData("CTCEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType } };
                        RefreshData refreshData = refreshObject;
                        var CalculationID = this.CalculationID;
                        refreshData.Add("CalculationID", CalculationID.ToString());
                        Program.DoRefresh(refreshObject);
                        LoadLists(null);
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("UnmapItem_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Flips the sign of the current item's mapping on the server through
        /// Workbook/SwapMappingSign. Unlike mapping and unmapping, it sends no UPDATE-MAPPINGS
        /// broadcast. It only reloads this control's lists and grid and then refreshes by Identity.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    CellTag CellTag = (CellTag)dgvCTC.CurrentCell.Tag;
                    if ((object)CellTag != null)
                    {
                        long ItemID = CellTag.ItemID ?? 0L;
                        WorksheetMapping Mapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, ItemID);
                        Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                        {
                            {
                                "MappingID",
                                Mapping.ID
                            },
                            {
                                "LockInfo",
                                LockInfo
                            }
                        });
                        LoadLists(null);
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported at medium severity and not rethrown, so the grid keeps
                    // its previous contents when the call or the reload fails.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("SwapSign_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Opens MappingPercentage seeded with the mapping's current Percentage. Only if the user
        /// confirms with OK does it post the dialog's value to Workbook/UpdateMappingPercentage,
        /// together with the mapping ID and LockInfo. Like Swap Sign, it reloads locally and
        /// refreshes by Identity without the UPDATE-MAPPINGS broadcast.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    CellTag CellTag = (CellTag)dgvCTC.CurrentCell.Tag;
                    if ((object)CellTag != null)
                    {
                        long ItemID = CellTag.ItemID ?? 0L;
                        WorksheetMapping Mapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, ItemID);
                        MappingPercentage Dialog = new MappingPercentage() { Percentage = Mapping.Percentage };
                        if (Dialog.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                            {
                                {
                                    "MappingID",
                                    Mapping.ID
                                },
                                {
                                    "Percentage",
                                    Dialog.Percentage
                                },
                                {
                                    "LockInfo",
                                    LockInfo
                                }
                            });
                            LoadLists(null);
                            PopulateGrid(true);
                            Program.DoRefresh(Identity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("SetPercentage_Click(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Recomputes the eight toolbar buttons for the newly current cell. Every button is first
        /// disabled, then re-enabled only by flags found in LocalData, so a row carrying no flags
        /// leaves the whole toolbar disabled.
        /// </summary>
        private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // While the grid is redrawing, the handler is skipped entirely, so the buttons
                    // keep the state they had before the redraw.
                    if (!dgvCTC.Redrawing)
                    {
                        btnAddComment.Enabled = false;
                        btnAttachFile.Enabled = false;
                        btnCalculationDocuments.Enabled = false;
                        btnReviewComments.Enabled = false;
                        btnAddNew.Enabled = false;
                        btnDelete.Enabled = false;
                        btnUp.Enabled = false;
                        btnDown.Enabled = false;
                        // With no current cell, all eight buttons stay disabled.
                        if (dgvCTC.CurrentCell != null)
                        {
                            // Every row's Tag is expected to be a Row with a LocalData dictionary.
                            Row Row = dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Tag as Row;
                            CellTag CellTag = dgvCTC.CurrentCell.Tag as CellTag;
                            Annotation Annotation = null;
                            // A row-level Annotation takes precedence, and the cell's own
                            // Annotation is consulted only when the row has none. For example, a
                            // row Annotation that exists but is not populated disables all four
                            // annotation buttons, even when the cell carries a populated one.
                            if (Row.LocalData.ContainsKey("Annotation"))
                                Annotation = Row.LocalData["Annotation"] as Annotation;
                            if (((Annotation is null)) && (CellTag != null) && (CellTag.Cell.LocalData.ContainsKey("Annotation")))
                                Annotation = CellTag.Cell.LocalData["Annotation"] as Annotation;
                            if ((Annotation != null) && Annotation.IsPopulated)
                            {
                                if (Annotation.AddComments)
                                    btnAddComment.Enabled = true;
                                // Attaching a file and opening the calculation documents share the
                                // single AddDocuments flag.
                                if (Annotation.AddDocuments)
                                {
                                    btnAttachFile.Enabled = true;
                                    btnCalculationDocuments.Enabled = true;
                                }
                                if (Annotation.AddReviewComments)
                                    btnReviewComments.Enabled = true;
                            }
                            // Add and delete rights are read only from the row, never from the
                            // cell.
                            AddDelete AddDelete = null;
                            if (Row.LocalData.ContainsKey("AddDelete"))
                                AddDelete = Row.LocalData["AddDelete"] as AddDelete;
                            if ((AddDelete != null) && AddDelete.IsPopulated)
                            {
                                if (AddDelete.Add)
                                    btnAddNew.Enabled = true;
                                if (AddDelete.Delete)
                                    btnDelete.Enabled = true;
                            }
                            // Move flags also come only from the row. Up and Down are checked
                            // separately, so a row can allow one direction without the other.
                            Move Move = null;
                            if (Row.LocalData.ContainsKey("Move"))
                                Move = Row.LocalData["Move"] as Move;
                            if (((Move != null) && Move.IsPopulated))
                            {
                                if (Move.Up)
                                    btnUp.Enabled = true;
                                if (Move.Down)
                                    btnDown.Enabled = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("dgvCTC_CurrentCellChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Handles a single click. CheckGridButtons receives the grid, the row index and the add,
        /// delete, up and down handlers, each wrapped as a callback that calls it with a null
        /// sender and EventArgs.Empty. When it returns true, the click counts as handled and no
        /// dialog opens.
        /// </summary>
        private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (!CheckGridButtons(dgvCTC, e.RowIndex, () => btnAddNew_Click(null, EventArgs.Empty), () => btnDelete_Click(null, EventArgs.Empty), () => btnUp_Click(null, EventArgs.Empty), () => btnDown_Click(null, EventArgs.Empty)))
                {
                    try
                    {
                        // Uses the grid's current cell rather than the row and column reported in
                        // e.
                        CellTag CurrentCellTag = (CellTag)dgvCTC.CurrentCell.Tag;
                        if ((object)CurrentCellTag != null)
                        {
                            // Comment cells always open the comment dialog. File cells open the
                            // attachment dialog only when their value is a Bitmap whose Tag does
                            // not read "blank".
                            if (CurrentCellTag.CellType == CellType.Comment)
                            {
                                LaunchCommentDialog();
                            }
                            else if (CurrentCellTag.CellType == CellType.File)
                            {
                                Bitmap CurrentCellImage = dgvCTC.CurrentCell.Value as Bitmap;
                                // Calling Tag.ToString() requires every Bitmap shown in a file
                                // cell to carry a Tag.
                                if (((object)CurrentCellImage != null) && (CurrentCellImage.Tag.ToString() != "blank"))
                                    LaunchAttachmentDialog();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Dialog failures are reported at medium severity and not rethrown.
                        Program.HandleError(ex, Program.Severity.Medium, null);
                    }
                }
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("dgvCTC_CellClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Only writes the enter and leave traces; a double-click has no further effect in this
        /// handler.
        /// </summary>
        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("dgvCTC_CellDoubleClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("dgvCTC_CellDoubleClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            if (Tracer.ShouldTrace("dgvCTC_CellDoubleClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("dgvCTC_CellDoubleClick(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Hands each cell edit to Program.HandleDataChanged and awaits it. Here the start
        /// timestamp is read before the trace check, unlike in the other handlers. Because the
        /// handler is async void, the grid's event returns at the first incomplete await. The leave
        /// trace and any rethrown exception then occur later, on the UI synchronization context.
        /// </summary>
        private async void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            long Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            if (Tracer.ShouldTrace("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
                Tracer.TraceEnter("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
            try
            {
                // There is no inner HandleError step here, so any error from HandleDataChanged is
                // traced and rethrown.
                await Program.HandleDataChanged(dgvCTC, e);
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("dgvCTC_CellValueChanged(Object, DataGridViewCellEventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Passes every selection change to SetNumOp with the grid. Any exception from it is traced
        /// and rethrown, without the HandleError step used by the menu and click handlers.
        /// </summary>
        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            long Timestamp_1 = 0;
            if (Tracer.ShouldTrace("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                Tracer.TraceEnter("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "sender", "e" }, new object[] { sender, e });
                Timestamp_1 = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                SetNumOp(dgvCTC);
            }
            catch (Exception exception_1)
            {
                if (Tracer.ShouldTrace("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, new[] { "$exception" }, new object[] { exception_1 }))
                    Tracer.TraceLeave("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception_1 });
                throw;
            }
            if (Tracer.ShouldTrace("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
                Tracer.TraceLeave("dgvCTC_SelectionChanged(Object, EventArgs)", new[] { Tuple.Create("traceLevel", "2") }, Timestamp_1, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
    }
}
