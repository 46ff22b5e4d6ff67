/*
 * Lets the mapping grid follow a worksheet mapping back to its master row and mapping item, builds
 * a pop-up menu of calculation items mapped to the selected cell, and carries name and location
 * edits from the grid into the linked workbook. Renaming happens in two steps:
 * UpdateMappingNameNew changes a record's Name in Records, and SaveNameChanges later compares each
 * Name with its OriginalName and writes the changes to the mapping worksheet through
 * RenameMappingCell before saving. Menu items keep their WorksheetMapping in Tag, which
 * CalcNavButton_ItemClick reads back to switch the linked workbook. The methods share
 * LinkedWorkbookControl, Records, gridView1 and the reverse-lookup fields. Each method wraps its
 * body in the same enter/leave tracing around a try block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using System.Linq;
using RenveFen.Utilities;
using DevExpress.XtraBars;
using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using System.Diagnostics.CodeAnalysis;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MappingSelector : XtraUserControl
    {
        /// <summary>
        /// One static logger for the type, shared by every MappingSelector instance and used by the
        /// tracing calls in each method below.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter MappingSelectorTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(MappingSelector));

        /// <summary>
        /// Finds the master row whose MapSheetRowID equals the mapping's WorksheetRow, focuses and
        /// expands it, draws a link from the active workbook cell to that row, and selects the
        /// detail row whose ItemID matches. Only the first matching master row is handled; if none
        /// matches, the grid ends with no selection.
        /// </summary>
        public void SetSelectedRowFromProvisionalHeader(WorksheetMapping worksheetMapping)
        {
            // Parameter names and values are built up front so ShouldTrace can decide from them
            // whether to log the call.
            string[] __gtParamNames = new string[] { "worksheetMapping" };
            object[] __gtParamValues = new object[] { worksheetMapping };
            // The traceLevel pair is passed to each ShouldTrace, TraceEnter and TraceLeave call in
            // this method.
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            // Stays 0 unless tracing is on at entry, so a leave trace written without an enter
            // trace gets a start timestamp of 0.
            long __gtStopwatch = default(long);
            // TraceEnter and the start timestamp only happen when the tracer accepts this call.
            if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // If the control's current data block belongs to another calculation, the map bank
                // is reloaded for the mapping's calculation before the grid rows are searched.
                if (CurrentMapDataBlock.CurrentCalculationID != worksheetMapping.CalculationID)
                {
                    CalculationMappingManager.ReloadMapBankForWorkbook(worksheetMapping.CalculationID);
                }

                // Clears any earlier selection first, so the old selection does not stay alongside
                // the one made below.
                gridView1.ClearSelection();

                // Select the row in gridView1 based on the worksheetMapping
                for (int i = 0; i < gridView1.RowCount; i++)
                {
                    // The as cast gives null for rows that are not MappableRecord, and the null
                    // check below skips them.
                    CalculationMappingManager.MappableRecord record = gridView1.GetRow(i) as CalculationMappingManager.MappableRecord;
                    // The match compares the grid record's MapSheetRowID with the mapping's
                    // WorksheetRow; the break at the end of this block stops at the first hit.
                    if (record != null && record.MapSheetRowID == worksheetMapping.WorksheetRow)
                    {
                        // The flag is set before the focus change and expansion and is cleared
                        // only after the detail selection, so it stays true while those grid calls
                        // run.
                        DoingReverseLookupFromCalc = true;
                        // Kept in a field so the detail-row loop below compares each row against
                        // this ItemID.
                        ReverseLookupItemID = worksheetMapping.ItemID;
                        // Set the focused row handle to the found row
                        gridView1.FocusedRowHandle = i;
                        // Expand the master row to show the detail rows
                        gridView1.ExpandMasterRow(i);

                        // Draw a line between the selected worksheet cell and the mapping item in the workbook
                        if (LinkedWorkbookControl != null)
                        {
                            // The link is drawn only while the workbook control is alive; the link
                            // runs from the top-left of the active cell, converted from the
                            // workbook view's coordinates to screen coordinates, to master row i
                            // of RootGridControll.
                            if (!LinkedWorkbookControl.IsDisposed)
                            {
                                // Get the bounds of the desired cell or range on the worksheet
                                SpreadsheetGear.IRange desiredRange = LinkedWorkbookControl.wbMain.ActiveCell;
                                // RangeToLocation gives the cell rectangle relative to the
                                // workbook view, which is why the next step converts it to screen
                                // coordinates.
                                Rectangle bounds = LinkedWorkbookControl.wbMain.RangeToLocation(desiredRange);

                                // Convert the bounds to screen coordinates
                                bounds = LinkedWorkbookControl.wbMain.RectangleToScreen(bounds);

                                // Call AddWorkbookLink with the desired parameters
                                MappingUIPainter.AddWorkbookLink(new Point(bounds.Left, bounds.Top), bounds, i, RootGridControll, Color.LightBlue, 2);
                            }
                            else
                            {
                                // Drops the reference to a disposed control, so later calls skip
                                // painting instead of touching it again.
                                LinkedWorkbookControl = null;
                            }
                        }

                        // Select the matching mapping item in the expanded detail view
                        DevExpress.XtraGrid.Views.Grid.GridView viewToSelect = gridView1.GetDetailView(i, gridView1.GetVisibleDetailRelationIndex(i)) as DevExpress.XtraGrid.Views.Grid.GridView;
                        // The detail view is the one for the visible relation of row i; the as
                        // cast gives null when that view is not a GridView, and then no detail row
                        // is selected.
                        if (DoingReverseLookupFromCalc && viewToSelect != null)
                        {
                            // Every detail row is visited: rows that match are selected and
                            // focused and all others are unselected. If rows 1 and 3 both match,
                            // both stay selected and row 3 keeps focus, because focus is set again
                            // on each match.
                            for (int j = 0; j < viewToSelect.RowCount; j++)
                            {
                                // A row matches when its mapInfo.ItemID equals
                                // ReverseLookupItemID, the ItemID copied from the worksheetMapping
                                // argument.
                                if ((viewToSelect.GetRow(j) as CalculationMappingManager.MappingEndpointRecord).mapInfo.ItemID == ReverseLookupItemID)
                                {
                                    viewToSelect.SelectRow(j);
                                    viewToSelect.FocusedRowHandle = j;
                                    // Moves input focus into the detail view, so the focused row
                                    // there is the active one.
                                    viewToSelect.Focus();
                                }
                                else
                                {
                                    // Clears any selection left in the detail view, so only
                                    // matching rows end up selected.
                                    viewToSelect.UnselectRow(j);
                                }
                            }
                        }
                        // Reset before the break, so the flag is false again once this row has
                        // been handled.
                        DoingReverseLookupFromCalc = false;
                        // Stops after the first matching master row; later rows with the same
                        // MapSheetRowID are neither focused nor expanded.
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                // On failure, the exception is traced as the leave value together with the start
                // and end timestamps.
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                // throw; rethrows the same exception with its stack trace intact, so callers see
                // the original error after it has been traced.
                throw;
            }
            // Normal exit trace, with no return value; it is written only when the tracer accepts
            // the call again at exit.
            if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("SetSelectedRowFromProvisionalHeader(WorksheetMapping)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Runs the same steps as SetSelectedRowFromProvisionalHeader: reload the map bank if the
        /// calculation differs, focus and expand the first master row whose MapSheetRowID equals
        /// WorksheetRow, draw the workbook link, and select the detail rows with the same ItemID.
        /// </summary>
        public void SetSelectedRowFromCalcCBCr(WorksheetMapping worksheetMapping)
        {
            string[] __gtParamNames = new string[] { "worksheetMapping" };
            object[] __gtParamValues = new object[] { worksheetMapping };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The map bank is reloaded only when the current data block holds a different
                // calculation ID from the mapping's.
                if (CurrentMapDataBlock.CurrentCalculationID != worksheetMapping.CalculationID)
                {
                    CalculationMappingManager.ReloadMapBankForWorkbook(worksheetMapping.CalculationID);
                }

                // Clears the previous selection before the search, so a failed search leaves
                // nothing selected.
                gridView1.ClearSelection();

                // Select the row in gridView1 based on the worksheetMapping
                for (int i = 0; i < gridView1.RowCount; i++)
                {
                    CalculationMappingManager.MappableRecord record = gridView1.GetRow(i) as CalculationMappingManager.MappableRecord;
                    // Rows that are not MappableRecord come back null from the cast and are
                    // skipped.
                    if (record != null && record.MapSheetRowID == worksheetMapping.WorksheetRow)
                    {
                        // Stays true while the master row is focused and expanded and is reset
                        // once the detail rows have been processed.
                        DoingReverseLookupFromCalc = true;
                        ReverseLookupItemID = worksheetMapping.ItemID;
                        // Set the focused row handle to the found row
                        gridView1.FocusedRowHandle = i;
                        // Expand the master row to show the detail rows
                        gridView1.ExpandMasterRow(i);

                        // Draw a line between the selected worksheet cell and the mapping item in the workbook
                        if (LinkedWorkbookControl != null)
                        {
                            // A disposed workbook control is not painted against; its reference is
                            // cleared in the else branch.
                            if (!LinkedWorkbookControl.IsDisposed)
                            {
                                // Get the bounds of the desired cell or range on the worksheet
                                SpreadsheetGear.IRange desiredRange = LinkedWorkbookControl.wbMain.ActiveCell;
                                // Cell bounds relative to the workbook view, converted to screen
                                // coordinates before the link is added.
                                Rectangle bounds = LinkedWorkbookControl.wbMain.RangeToLocation(desiredRange);

                                // Convert the bounds to screen coordinates
                                bounds = LinkedWorkbookControl.wbMain.RectangleToScreen(bounds);

                                // Call AddWorkbookLink with the desired parameters
                                MappingUIPainter.AddWorkbookLink(new Point(bounds.Left, bounds.Top), bounds, i, RootGridControll, Color.LightBlue, 2);
                            }
                            else
                            {
                                // After this, later calls skip the link drawing until
                                // LinkedWorkbookControl is set again.
                                LinkedWorkbookControl = null;
                            }
                        }

                        // Select the matching mapping item in the expanded detail view
                        DevExpress.XtraGrid.Views.Grid.GridView viewToSelect = gridView1.GetDetailView(i, gridView1.GetVisibleDetailRelationIndex(i)) as DevExpress.XtraGrid.Views.Grid.GridView;
                        // Detail selection runs only when the expanded relation yields a GridView.
                        if (DoingReverseLookupFromCalc && viewToSelect != null)
                        {
                            for (int j = 0; j < viewToSelect.RowCount; j++)
                            {
                                // Matching is by mapInfo.ItemID against ReverseLookupItemID; focus
                                // ends on the last matching row.
                                if ((viewToSelect.GetRow(j) as CalculationMappingManager.MappingEndpointRecord).mapInfo.ItemID == ReverseLookupItemID)
                                {
                                    viewToSelect.SelectRow(j);
                                    viewToSelect.FocusedRowHandle = j;
                                    viewToSelect.Focus();
                                }
                                else
                                {
                                    // Non-matching detail rows are unselected, so only matching
                                    // rows remain selected.
                                    viewToSelect.UnselectRow(j);
                                }
                            }
                        }
                        DoingReverseLookupFromCalc = false;
                        // Only the first master row with a matching MapSheetRowID is processed.
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                // Rethrows the original exception after the leave trace.
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("SetSelectedRowFromCalcCBCr(WorksheetMapping)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Rebuilds popupNavMenu with one button per mapping in
        /// LinkedWorkbookControl.ThisWorksheetMappings whose WorksheetRow equals SelectedCell.ID.
        /// With no match the menu ends up empty. Each button carries its mapping in Tag and is
        /// wired to CalcNavButton_ItemClick.
        /// </summary>
        private void GetCalculationItemsMappedToSelected()
        {
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("GetCalculationItemsMappedToSelected()", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceEnter("GetCalculationItemsMappedToSelected()", __gtTypes, null, null);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Clears the menu first, so a rebuild for a newly selected cell does not keep
                // buttons from the previous cell.
                popupNavMenu.ItemLinks.Clear(); // Clear existing items

                // Matches are collected before any buttons are made; e.g. if mappings with
                // WorksheetRow 4, 9 and 4 exist and SelectedCell.ID is 4, two buttons are added,
                // in list order.
                List<WorksheetMapping> selectedMappings = new List<WorksheetMapping>();
                // Iterate over all mappings in the workbook
                foreach (var mapping in LinkedWorkbookControl.ThisWorksheetMappings)
                {
                    // Check if the mapping's WorksheetRow matches the Id of the selected cell
                    if (mapping.WorksheetRow == this.SelectedCell.ID)
                    {
                        // Add the mapping to the list of selected mappings
                        selectedMappings.Add(mapping);
                    }
                }

                // Add a menu item for each mapped calculation item
                if (selectedMappings.Count > 0)
                {
                    foreach (WorksheetMapping mp in selectedMappings)
                    {
                        // The caption comes from the mapping's CalculationType, ItemType and ID.
                        string caption = CalculationMappingManager.GetCalculationItemDescription(mp.CalculationType, mp.ItemType, mp.ID);
                        // A new button and a new handler subscription are made for each mapping on
                        // every rebuild.
                        BarButtonItem menuItem = new BarButtonItem();
                        menuItem.Caption = caption;
                        // CalcNavButton_ItemClick casts Tag back to WorksheetMapping, so Tag must
                        // hold the mapping itself.
                        menuItem.Tag = mp; // Store the mapping in the tag
                        menuItem.ItemClick += CalcNavButton_ItemClick;
                        popupNavMenu.AddItem(menuItem);
                    }
                }
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("GetCalculationItemsMappedToSelected()", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("GetCalculationItemsMappedToSelected()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("GetCalculationItemsMappedToSelected()", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("GetCalculationItemsMappedToSelected()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns the CurrentMapDataBlock field as it is; the value is also passed to the leave
        /// trace.
        /// </summary>
        public CalculationMappingManager.TaxPeriodMapData GetCurrentMapDataBlock()
        {
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("GetCurrentMapDataBlock()", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceEnter("GetCurrentMapDataBlock()", __gtTypes, null, null);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // Assigned inside the try block, so the return value exists only when no exception was
            // thrown.
            CalculationMappingManager.TaxPeriodMapData returnValue;
            try
            {
                returnValue = CurrentMapDataBlock;
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("GetCurrentMapDataBlock()", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("GetCurrentMapDataBlock()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            // The return value is traced under a null name, which sets it apart from named
            // parameters.
            string[] __gtReturnNames = new string[] { null };
            object[] __gtReturnValues = new object[] { returnValue };
            if (MappingSelectorTracer.ShouldTrace("GetCurrentMapDataBlock()", __gtTypes, __gtReturnNames, __gtReturnValues))
            {
                MappingSelectorTracer.TraceLeave("GetCurrentMapDataBlock()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtReturnNames, __gtReturnValues);
            }
            return returnValue;
        }

        /// <summary>
        /// Handles a click on a button built by GetCalculationItemsMappedToSelected: it reads the
        /// WorksheetMapping from the button's Tag, decodes its ItemType with SelectHelper.DecodeTag
        /// and passes the result with ItemID to LinkedWorkbookControl.SwitchToMappingEx.
        /// </summary>
        private void CalcNavButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            string[] __gtParamNames = new string[] { "sender", "e" };
            object[] __gtParamValues = new object[] { sender, e };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Direct casts throw InvalidCastException if the clicked item is not a
                // BarButtonItem or its Tag is not a WorksheetMapping; the buttons built in this
                // file always meet both conditions.
                WorksheetMapping tag = (WorksheetMapping)((BarButtonItem)e.Item).Tag;
                // The decoded pair from ItemType is passed unchanged as the target for the
                // workbook switch.
                Tuple<string, string> mapTarget = SelectHelper.DecodeTag(tag.ItemType);
                LinkedWorkbookControl.SwitchToMappingEx(mapTarget, tag.ItemID);
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("CalcNavButton_ItemClick(Object, ItemClickEventArgs)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// When the control loads, it only runs buildNoOptionsMessage, wrapped in the usual
        /// tracing.
        /// </summary>
        private void MappingSelector_Load(object sender, EventArgs e)
        {
            string[] __gtParamNames = new string[] { "sender", "e" };
            object[] __gtParamValues = new object[] { sender, e };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("MappingSelector_Load(Object, EventArgs)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("MappingSelector_Load(Object, EventArgs)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                buildNoOptionsMessage();
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("MappingSelector_Load(Object, EventArgs)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("MappingSelector_Load(Object, EventArgs)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("MappingSelector_Load(Object, EventArgs)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("MappingSelector_Load(Object, EventArgs)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Sets Name on the first record in Records whose MapSheetRowID equals MapRowID, then
        /// refreshes the grid. OriginalName is not touched, so SaveNameChanges later sees the
        /// difference and writes it to the mapping sheet. When no record matches, nothing changes
        /// but the grid is still refreshed.
        /// </summary>
        public void UpdateMappingNameNew(int MapRowID, string NewName)
        {
            string[] __gtParamNames = new string[] { "MapRowID", "NewName" };
            object[] __gtParamValues = new object[] { MapRowID, NewName };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("UpdateMappingNameNew(Int32, String)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("UpdateMappingNameNew(Int32, String)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Find the mappingrecord with the matching MapRowID in the RootGridControl
                var mapping = Records.FirstOrDefault(record => record.MapSheetRowID == MapRowID);
                // FirstOrDefault gives null when no record matches, and then the rename is skipped
                // without an error.
                if (mapping != null)
                {
                    // Update the Name in that record
                    mapping.Name = NewName;
                }

                // Refresh the grid
                this.RootGridControll.RefreshDataSource();
                // RefreshDataSource reloads the grid from its source and Invalidate forces a
                // repaint, so the new name shows at once.
                this.gridView1.Invalidate();
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("UpdateMappingNameNew(Int32, String)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("UpdateMappingNameNew(Int32, String)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("UpdateMappingNameNew(Int32, String)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("UpdateMappingNameNew(Int32, String)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Copies SheetLocation from newCellInfo into the WorksheetCell objects held in each
        /// record's Tag list, matched by ID. E.g. if a record's tag holds a cell with ID 7 and
        /// newCellInfo holds ID 7 with a different SheetLocation, that cell object is changed in
        /// place. Cells missing from newCellInfo are left as they are.
        /// </summary>
        public void UpdateMappingNavigation(List<WorksheetCell> newCellInfo)
        {
            string[] __gtParamNames = new string[] { "newCellInfo" };
            object[] __gtParamValues = new object[] { newCellInfo };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("UpdateMappingNavigation(List`1)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("UpdateMappingNavigation(List`1)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Update existing records with new information
                foreach (var mapping in Records)
                {
                    // Records with no Tag, or a Tag that is not a List<WorksheetCell>, are
                    // skipped.
                    if (mapping.Tag != null)
                    {
                        List<WorksheetCell> tag = mapping.Tag as List<WorksheetCell>;
                        if (tag != null)
                        {
                            // The cells are changed in place, so anything else holding the same
                            // WorksheetCell objects also sees the new location.
                            foreach (WorksheetCell originalCell in tag)
                            {
                                // Find the cell in the newCellInfo list with the matching ID
                                var updatedCell = newCellInfo.FirstOrDefault(cell => cell.ID == originalCell.ID);
                                if (updatedCell != null)
                                {
                                    // Check if the SheetLocation has changed, and if so, update it
                                    if (originalCell.SheetLocation != updatedCell.SheetLocation)
                                    {
                                        // Only SheetLocation is copied; other properties of the
                                        // updated cell are ignored.
                                        originalCell.SheetLocation = updatedCell.SheetLocation;
                                    }
                                }
                                else
                                {
                                    // A missing cell only writes a console line; the loop goes on
                                    // with the next cell.
                                    Console.WriteLine("Could not find cell:UpdateMappingNavigation");
                                }
                            }
                        }
                    }
                }

                // Refresh the grid
                this.RootGridControll.RefreshDataSource();
                // The grid is refreshed and repainted after all records are processed, even if no
                // location changed.
                this.gridView1.Invalidate();
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("UpdateMappingNavigation(List`1)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("UpdateMappingNavigation(List`1)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("UpdateMappingNavigation(List`1)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("UpdateMappingNavigation(List`1)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Scans row indices 0 to UsedRange.RowCount - 1 of the mapping sheet and replaces every
        /// value in the second column (index 1, as Cells is zero-based) that equals OldName with
        /// NewName. E.g. with 10 used rows, rows 0 to 9 are checked, and every row holding OldName
        /// is changed, not only the first.
        /// </summary>
        public void RenameMappingCell(string OldName, string NewName, SpreadsheetGear.IWorksheet mappingsheet)
        {
            string[] __gtParamNames = new string[] { "OldName", "NewName", "mappingsheet" };
            object[] __gtParamValues = new object[] { OldName, NewName, mappingsheet };
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("RenameMappingCell(String, String, Worksheet)", __gtTypes, __gtParamNames, __gtParamValues))
            {
                MappingSelectorTracer.TraceEnter("RenameMappingCell(String, String, Worksheet)", __gtTypes, __gtParamNames, __gtParamValues);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The sheet must already be unprotected; SaveNameChanges unprotects it before calling
            // this and protects it again afterwards.
            try
            {
                // Loop through the rows in the mappingsheet
                for (int i = 0; i < mappingsheet.UsedRange.RowCount; i++)
                {
                    // Check if the cell in the second column matches the old Name
                    if (mappingsheet.Cells[i, 1].Value.ToString() == OldName)
                    {
                        // Update the cell with the new Name
                        mappingsheet.Cells[i, 1].Value = NewName;
                    }
                }
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("RenameMappingCell(String, String, Worksheet)", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("RenameMappingCell(String, String, Worksheet)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("RenameMappingCell(String, String, Worksheet)", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("RenameMappingCell(String, String, Worksheet)", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Writes every changed record name to the workbook's mapping worksheet, then marks the
        /// workbook modified, refreshes the linked control's mapping cell list, clears DataModified
        /// and saves. E.g. a record with OriginalName "Rev" and Name "Revenue" turns every
        /// second-column cell reading "Rev" into "Revenue".
        /// </summary>
        private void SaveNameChanges()
        {
            System.Tuple<string, string>[] __gtTypes = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2"), };
            long __gtStopwatch = default(long);
            if (MappingSelectorTracer.ShouldTrace("SaveNameChanges()", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceEnter("SaveNameChanges()", __gtTypes, null, null);
                __gtStopwatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The inner try exists for its finally block, so the workbook is saved whether or
                // not the renaming succeeds.
                try
                {
                    // Get the Worksheet that contains the named mapping information
                    SpreadsheetGear.IWorksheet mappingsheet = WorkbookUtils.GetMappingWorksheet(LinkedWorkbookControl.wbMain.ActiveWorkbook);
                    // The sheet is unprotected before any cell is written and protected again once
                    // all renames are done.
                    WorkbookUtils.UnprotectSheet(mappingsheet);
                    // Loop through the list and update the values
                    foreach (var record in Records)
                    {
                        // Check if the record's Name has changed from its original value
                        if (record.Name != record.OriginalName)
                        {
                            // Call RenameMappingCell
                            RenameMappingCell(record.OriginalName, record.Name, mappingsheet);
                        }
                    }
                    // Protection is restored only after the loop completes without an exception.
                    WorkbookUtils.ProtectSheet(mappingsheet);
                    // The workbook's IsModified and the control's modified flag are both set
                    // before the list refresh and the save.
                    LinkedWorkbookControl.wbMain.ActiveWorkbook.IsModified = true;
                    LinkedWorkbookControl.UpdateWorkbookModifiedFlag(true);
                    LinkedWorkbookControl.LocalRefreshMappingCellList();
                    // Cleared only after all renames and the refresh succeed; if an exception is
                    // thrown earlier, it keeps its old value.
                    DataModified = false;
                }
                finally
                {
                    // Runs on both success and failure; after a failure the save still happens and
                    // the exception then goes on to the outer catch, which traces and rethrows it.
                    WorkbookManager.SaveSingleWorkbook(LinkedWorkbookControl, false);
                }
            }
            catch (Exception exception)
            {
                string[] __gtExNames = new string[] { "$exception" };
                object[] __gtExValues = new object[] { exception };
                if (MappingSelectorTracer.ShouldTrace("SaveNameChanges()", __gtTypes, __gtExNames, __gtExValues))
                {
                    MappingSelectorTracer.TraceLeave("SaveNameChanges()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), __gtExNames, __gtExValues);
                }
                throw;
            }
            if (MappingSelectorTracer.ShouldTrace("SaveNameChanges()", __gtTypes, null, null))
            {
                MappingSelectorTracer.TraceLeave("SaveNameChanges()", __gtTypes, __gtStopwatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
