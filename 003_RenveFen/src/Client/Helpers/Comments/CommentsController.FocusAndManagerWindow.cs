/*
 * Routes focus changes and menu clicks from template grids and workbooks to the per-period comment
 * manager UIs, and offers two debug actions on a grid's selected cell. Shared static maps tie it
 * together: HostTemplateControls maps a host control to its grids, ActiveUiGrid and
 * ActiveUiGridType hold the current grid and its registration per tax period id, and LoadedUIs
 * holds the CommentManagerUI instances per tax period id. ActivateControl and Grid_GotFocus
 * resolve a period from a control or grid, update the active maps, then pass the focused window to
 * every loaded UI for that period. Closing and destroying dispose those UIs and drop them from
 * LoadedUIs. Every method wraps its body in the same pattern: ShouldTrace decides, TraceEnter
 * returns a start tick, and TraceLeave runs in finally.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers.FlyoutUtils;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Comments;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.XtraBars.Docking2010.Views.Widget;

namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// One logger shared by every method here; event handlers ask ShouldTrace at trace level 2,
        /// public methods at level 1.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter CommentsControllerTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CommentsController));

        #region Event Handlers
        /// <summary>
        /// Debug menu handler that adds a system comment template for the selected cell. The menu
        /// item's Tag must hold the grid, and only the first selected cell is used. After the
        /// dialog closes, a non-empty text is added to SystemTemplateCommentsTextLookup, saved and
        /// reloaded, the grid's system comments are rebuilt, the period's UIs are rebound and the
        /// grid is repainted.
        /// </summary>
        private static void CommentItemdebugNewSysComment_Click(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            // When not tracing the start tick stays 0 and is never read.
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                // Throws InvalidCastException if the sender is not a ToolStripMenuItem or its Tag
                // is not this grid type.
                OneClickEditSpanningDataGridView grid = (OneClickEditSpanningDataGridView)((ToolStripMenuItem)sender).Tag;

                CommentsController.PeriodPoolDefinition taxPeriodData = GetTaxPeriodDataByGrid(grid);

                // Precondition: at least one cell is selected, since SelectedCells[0] supplies
                // both the row and column index.
                CellAddressingUtils.CellAddressBox triangleNames = GetTriangleNames(grid.Rows[grid.SelectedCells[0].RowIndex].Cells[grid.SelectedCells[0].ColumnIndex]);
                GridRegistationDef gridLinkDef = taxPeriodData.GetGridLinkDefByGrid(grid);
                // Looks up the column descriptor by row and column index in the registration's
                // address table; a null result ends the flow with a message.
                CellAddressingUtils.CellAddressBox columnByXY = gridLinkDef.addressTable.GetColumnByXY(grid.SelectedCells[0].RowIndex, grid.SelectedCells[0].ColumnIndex);

                // The column check comes first, so a cell missing both a column anchor and an
                // address shows only the column message.
                if (columnByXY == null)
                {
                    MessageBox.Show("Issue with column key anchor, there is none");
                }
                else if (triangleNames == null)
                {
                    MessageBox.Show("No address is listed for the selected cell");
                }
                 
                else
                {
                    Row rowData = grid.Rows[grid.SelectedCells[0].RowIndex].Tag as Row;
                    // Shown in the dialog when the row has no Row tag or its
                    // CalculationItemSequence is null.
                    string rowSequence = "(all)";
                    if (rowData != null && rowData.CalculationItemSequence != null)
                        rowSequence = rowData.CalculationItemSequence.ToString();

                    RenveFen.Client.Forms.Comments.AddSystemCommentToGrid CommentForm = new Forms.Comments.AddSystemCommentToGrid();

                    string colPath = "";
                    // Starts as None and stays None unless one of the column attributes below
                    // matches.
                    RenveFen.Utilities.Comments.SystemCommentFlags selFlags = RenveFen.Utilities.Comments.SystemCommentFlags.None;

                    // Each matching attribute appends to colPath, but selFlags is assigned, not
                    // combined, so the last match wins: a column that is both mining and gold
                    // gives colPath "Mining, Gold" and selFlags GoldMine.
                    if (columnByXY.IsIncomeCategory)
                    {
                        colPath += "Income Category, ";
                        selFlags = SystemCommentFlags.IncomeCategory;
                    }
                    if (columnByXY.IsMiningIncome)
                    {
                        colPath += "Mining, ";
                        selFlags = SystemCommentFlags.MineIncome;
                    }
                    if (columnByXY.IsGoldMine)
                    {
                        colPath += "Gold";
                        selFlags = SystemCommentFlags.GoldMine;
                    }

                    // With no matching attribute the path reads "(none)" and selFlags stays None.
                    if (colPath.Length == 0)
                        colPath = "(none)";

                    // Seeds the dialog with the screen name, row group code, both column keys, the
                    // descriptive path, the row sequence and the preselected flag.
                    CommentForm.Init(gridLinkDef.WindowName, triangleNames.GroupCode, triangleNames.ColumnKey, triangleNames.ColumnGroupKey, colPath, rowSequence, selFlags );

                    // Modal, so the result fields read below are only set once the dialog has
                    // closed.
                    CommentForm.ShowDialog(grid.Parent);

                    // The stored values come from the dialog, not the cell, so the user's changes
                    // to row sequence, column keys or flags are what get saved.
                    string resultText = CommentForm.resultText;
                    string calculationItem = CommentForm.RowSequence;
                    string selectedColKey = CommentForm.selectedColKey;
                    string selectedColGroupKey = CommentForm.selectedColGroupKey;

                    // Only a non-empty text is saved; resultText must be non-null here for Length
                    // to be read.
                    if (resultText.Length > 0)
                    {

                        // The entry combines screen code and group code from the cell with flags,
                        // column keys and row sequence from the dialog.
                        SystemTemplateInfoLookupDto lookupDto = new SystemTemplateInfoLookupDto();
                        lookupDto.ScreenCode = gridLinkDef.WindowName;
                        lookupDto.GroupCode = triangleNames.GroupCode;
                        lookupDto.FlagData = CommentForm.selFlags;
                        lookupDto.ColumnKey = selectedColKey;
                        lookupDto.ColumnGroupKey = selectedColGroupKey;
                        lookupDto.RowSequence = calculationItem;
                        lookupDto.Text = resultText;
                        SystemTemplateCommentsTextLookup.Add(lookupDto);

                        // Persist the lookup before it is reloaded and before the grid's system
                        // comments are rebuilt.
                        SaveSystemTemplateCommentsTextLookup();
                        LoadSystemTemplateCommentsTextLookup();

                        gridLinkDef.BuildSystemComments();

                        // Rebinding is per period, so every UI loaded for this tax period picks up
                        // the change, not only this grid.
                        RebindUIsForPeriod(taxPeriodData.TaxPeriodId);

                        // Invalidate queues a repaint so the grid redraws with the rebuilt data.
                        gridLinkDef.ScreenGrid.Invalidate();

                    }
                }

            }
            catch (Exception exception) when (isTracing)
            {
                // The when (isTracing) filter means this clause only runs while tracing; otherwise
                // the exception passes through untouched. The local gives the lambda a named field
                // for the trace output.
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                // throw; keeps the original stack trace, and the finally block still runs
                // afterwards.
                throw;
            }
            finally
            {
                // Runs on every exit path, including early returns and rethrown exceptions.
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }
        /// <summary>
        /// Debug menu handler that shows every address part known for the selected cell in a
        /// message box: tax period id, column group and key, section, item group, name and key, row
        /// group code, metadata, and any Row or CellTag details. With no address it shows only the
        /// cell type, and only when the cell carries a CellTag.
        /// </summary>
        private static void CommentItemdebug_Click(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                OneClickEditSpanningDataGridView grid = (OneClickEditSpanningDataGridView)((ToolStripMenuItem)sender).Tag;

                CommentsController.PeriodPoolDefinition taxPeriodData = GetTaxPeriodDataByGrid(grid);

                // The first selected cell is taken once and reused for the address and tag lookups
                // below.
                DataGridViewCell cell = grid.Rows[grid.SelectedCells[0].RowIndex].Cells[grid.SelectedCells[0].ColumnIndex];

                CellAddressingUtils.CellAddressBox triangleNames = GetTriangleNames(cell);

                GridRegistationDef gridLinkDef = taxPeriodData.GetGridLinkDefByGrid(grid);
                CellAddressingUtils.CellAddressBox columnByXY = gridLinkDef.addressTable.GetColumnByXY(grid.SelectedCells[0].RowIndex, grid.SelectedCells[0].ColumnIndex);


                if (triangleNames == null)
                {
                    string Output = "No address is listed for the selected cell \n";
                    if (cell.Tag != null)
                    {
                        // The pattern match tests the type and binds cellTag in one step, so a Tag
                        // of another type adds nothing.
                        if (cell.Tag is RenveFen.Data.CellTag cellTag) Output += "Cell Type = " + cellTag.CellType.ToString();

                    }

                    MessageBox.Show(Output);

                }
                else
                {
                    // A blank line separates the period, column, section, item and row groups in
                    // the message box.
                    string specificOutput = "Tax Period ID = " + taxPeriodData.TaxPeriodId.ToString() + "\n\n";
                    specificOutput += "Column Group = " + triangleNames.ColumnGroup + "\n";
                    specificOutput += "Column key = " + triangleNames.ColumnKey + "\n\n";

                    specificOutput += "Section key = " + triangleNames.Section + "\n\n";

                    specificOutput += "Item Group = " + triangleNames.GroupName + "\n";
                    specificOutput += "Item Name = " + triangleNames.ItemName + "\n";
                    specificOutput += "Item Key = " + triangleNames.ItemKey + "\n\n";

                    specificOutput += "Row Group Code = " + triangleNames.GroupCode + "\n";

                    specificOutput += "Meta Data = " + triangleNames.CellMetaData + "\n";

                    // The row's Row tag adds the calculation item and the cell's CellTag adds type
                    // and item id; each is appended only when its tag has the expected type.
                    if (cell.OwningRow.Tag != null)
                    {
                        if (cell.OwningRow.Tag is Row row) { specificOutput += "Row Item ID = " + row.CalculationItem; specificOutput += "\n"; }

                    }

                    if (cell.Tag != null)
                    {
                        if (cell.Tag is RenveFen.Data.CellTag cellTag) { specificOutput += "Cell Type = " + cellTag.CellType.ToString() + "\n"; specificOutput += "Cell Item ID = " + cellTag.ItemID.ToString() + "\n"; }
                    }

                    MessageBox.Show(specificOutput);

                }


            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }
        #endregion

        /// <summary>
        /// Called when a control becomes active. A registered host control makes its first grid the
        /// active grid for its period, updates focus, calls AddManagerTab with the period's id and
        /// calculation options and returns. A workbook that is not disposed gets the manager tab
        /// and workbook focus. An OverviewControl then locks every loaded UI across all periods
        /// under a header saying there are no comment options.
        /// </summary>
        public static void ActivateControl(Control control)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "1") }, values: new object[] { control });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "1") }) : 0;
            try
            {
                // some controls we like to know about, because they they hold windows which hold controls
                if (HostTemplateControls.ContainsKey(control))
                {
                    // The first grid in the host's list is taken as the active one, so the list
                    // must hold at least one grid.
                    OneClickEditSpanningDataGridView grid = HostTemplateControls[control][0];
                    CommentsController.PeriodPoolDefinition taxPeriodData = GetTaxPeriodDataByGrid(grid);

                    // Also written inside SetFocusedGrid; taxPeriodData must be non-null here for
                    // TaxPeriodId to be read.
                    ActiveUiGrid[taxPeriodData.TaxPeriodId] = grid;

                    SetFocusedGrid(grid, control);

                    AddManagerTab(taxPeriodData.TaxPeriodId, taxPeriodData.CalculationOptions);
                    // Returning here skips the overview lock below, even for a host control that
                    // is an OverviewControl.
                    return;
                }
                else if (control is WorkbookControl)
                {

                    // A disposed workbook is ignored before any period lookup or tab creation.
                    if (control.IsDisposed) return;

                    //this does its own error checking
                    CommentsController.PeriodPoolDefinition taxPeriodData = GetPeriodDataByWorkbook((WorkbookControl)control);

                    // The manager tab is requested before workbook focus is passed to the period's
                    // UIs.
                    AddManagerTab(taxPeriodData.TaxPeriodId, taxPeriodData.CalculationOptions);

                    //sets up the linkage to the current grid
                    SetFocusedWorkbook((WorkbookControl)control);
                }

                //if the overview has been activated, disable the comment sheet control
                if (control is OverviewControl)
                {
                    // Covers every period, not just one, so all loaded comment UIs are locked
                    // while the overview is active.
                    foreach (var UiList in LoadedUIs)
                    {
                        foreach (var comManUI in UiList.Value)
                        {
                            comManUI.SetControlHeaderText("(No comment options)");
                            comManUI.LockWindow();
                        }
                    }
                }



            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") });
            }
        }

        /// <summary>
        /// Records the grid as the active one for its period, stores its registration in
        /// ActiveUiGridType and tells each loaded CommentManagerUI of that period which window has
        /// focus. A grid with no period data changes nothing.
        /// </summary>
        public static void SetFocusedGrid(OneClickEditSpanningDataGridView grid, Control control)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "1") }, values: new object[] { grid, control });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "1") }) : 0;
            try
            {
                CommentsController.PeriodPoolDefinition taxPeriodData = GetTaxPeriodDataByGrid(grid);
                if (taxPeriodData == null)
                {
                    //note that some screens dont register with this system, so its pointless complaining about them.
                }
                else
                {
                    ActiveUiGrid[taxPeriodData.TaxPeriodId] = grid;
                    // ActiveUiGrid and ActiveUiGridType share the period id as key and are both
                    // overwritten on each focus, so they describe the same grid.
                    GridRegistationDef gridLinkDef = taxPeriodData.GetGridLinkDefByGrid(grid);

                    ActiveUiGridType[taxPeriodData.TaxPeriodId] = gridLinkDef;

                    // A period may have no loaded UIs yet; then no UI is notified.
                    if (LoadedUIs.ContainsKey(taxPeriodData.TaxPeriodId))
                    {
                        //populate the controls in the bar buttons
                        foreach (CommentManagerUI uiMan in LoadedUIs[taxPeriodData.TaxPeriodId])
                        {
                            // The host control is passed, not the grid itself.
                            uiMan.SetFocusedWindow(control);
                        }
                    }
                }



            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") });
            }
        }

        /// <summary>
        /// Swaps the flyout's content back to the placeholder with the caption "Comment Manager:",
        /// disposes every UI loaded for the given period and removes the period's entry. For a
        /// period with no entry only the swap and the removal call run.
        /// </summary>
        public static void CloseManagerUIWindow(int TaxPeriodId)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "1") }, values: new object[] { TaxPeriodId });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "1") }) : 0;
            try
            {
                RenveFenToolWindowManager.SwapControl(CommentManagerFlyout, commentManagerUIPlaceHolder, "Comment Manager:");

                if (LoadedUIs.ContainsKey(TaxPeriodId))
                {

                    foreach (var commentUI in LoadedUIs[TaxPeriodId])
                    {
                        // Disposed before the entry is removed, so no disposed UI stays reachable
                        // through LoadedUIs.
                        commentUI.Dispose();
                    }

                }

                LoadedUIs.Remove(TaxPeriodId);

            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") });
            }
        }
        /// <summary>
        /// Disposes every loaded UI across all periods, skipping null or already disposed ones,
        /// empties each inner list and then the outer map, and closes the flyout if one exists.
        /// </summary>
        public static void DestroyAllCommentUIs()
        { 
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "1") }, values: new object[] { });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "1") }) : 0;
            try
            {
                foreach (var Uiman in LoadedUIs.Values)
                {
                    foreach (var manUi in Uiman)
                    {
                        // Skipping disposed UIs lets this run after CloseManagerUIWindow or a UI's
                        // own disposal without disposing twice.
                        if (manUi != null && !manUi.IsDisposed)
                        {
                            manUi.Dispose();
                        }
                    }
                    // Clearing an inner list while enumerating the outer Values is allowed, since
                    // only the outer collection must stay unchanged; the outer Clear comes after
                    // the loop.
                    Uiman.Clear();
                }

                LoadedUIs.Clear();

                // With no flyout there is nothing to close.
                CommentManagerFlyout?.Close();

            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") });
            }
        }

        /// <summary>
        /// Takes the period id from the workbook's CalculationID and tells each loaded UI of that
        /// period the workbook has focus; unlike SetFocusedGrid it leaves ActiveUiGrid and
        /// ActiveUiGridType unchanged.
        /// </summary>
        public static void SetFocusedWorkbook(WorkbookControl workbook)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "1") }, values: new object[] { workbook });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "1") }) : 0;
            try
            {
                // we need to know the tax period for this unfortunately
                int taxPeriod = workbook.CalculationID;
                // With no UIs loaded for this period the call does nothing.
                if (LoadedUIs.ContainsKey(taxPeriod))
                {
                    //populate the controls in the bar buttons
                    foreach (CommentManagerUI uiMan in LoadedUIs[taxPeriod])
                    {
                        uiMan.SetFocusedWindow(workbook);
                    }
                }
              



            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "1") });
            }
        }
        #region Hosting Event Handlers
        /// <summary>
        /// Focus handler for a registered grid: it searches HostTemplateControls for the host that
        /// lists this grid and calls SetFocusedGrid with that host. GridType counts the outer
        /// entries visited, so on a match it equals the host's position in Keys; a grid in the
        /// third host's list gives GridType 2 and ElementAt(2). This relies on Keys and Values
        /// enumerating in the same order.
        /// </summary>
        private static void Grid_GotFocus(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                OneClickEditSpanningDataGridView grid = sender as OneClickEditSpanningDataGridView;
                CommentsController.PeriodPoolDefinition taxPeriodData = GetTaxPeriodDataByGrid(grid);

                int GridType = 0;
                bool foundControl = false;

                foreach (var windowGrids in HostTemplateControls.Values)
                {
                    foreach (var winGrid in windowGrids)
                    {
                        if (winGrid == grid)
                        {
                            // Set here before SetFocusedGrid sets it again with the same grid.
                            ActiveUiGrid[taxPeriodData.TaxPeriodId] = grid;
                            SetFocusedGrid(grid, HostTemplateControls.Keys.ElementAt(GridType));
                            foundControl = true;
                            // break leaves only the inner loop; foundControl carries the exit to
                            // the outer loop before GridType is incremented.
                            break;
                        }
                    }

                    if (foundControl) break;

                    // Incremented only after a host without a match, so it keeps pointing at the
                    // matching host once found.
                    GridType += 1;
                }



            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }


        /// <summary>
        /// Unregisters a grid when it is disposed; a sender of another type reaches UnRegisterGrid
        /// as null.
        /// </summary>
        private static void Grid_Disposed(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                UnRegisterGrid(sender as OneClickEditSpanningDataGridView);

            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }
        #endregion

        #region control creation
        /// <summary>
        /// Menu handler whose Tag must be a Tuple of period id and calculation options object; both
        /// parts are passed to AddManagerTab.
        /// </summary>
        private static void _CommentItemUI_Click(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                // A Tag of any other type throws InvalidCastException.
                Tuple<int, object> data = (Tuple<int, object>)((ToolStripMenuItem)sender).Tag;

                AddManagerTab(data.Item1, data.Item2);
            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }


        /// <summary>
        /// Same as the menu handler but for a ToolStripButton sender; its Tag must carry the same
        /// tuple shape.
        /// </summary>
        private static void StripButton_Click(object sender, EventArgs e)
        {
            // CommentsControllerTracer gets turned into trace code at build
            var isTracing = CommentsControllerTracer.ShouldTrace(arguments: new[] { Tuple.Create("traceLevel", "2") }, values: new object[] { sender, e });
            var traceStartTick = isTracing ? CommentsControllerTracer.TraceEnter(arguments: new[] { Tuple.Create("traceLevel", "2") }) : 0;
            try
            {
                Tuple<int, object> data = (Tuple<int, object>)((ToolStripButton)sender).Tag;
                AddManagerTab(data.Item1, data.Item2);
            }
            catch (Exception exception) when (isTracing)
            {
                var fhfObj = exception;
                CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") }, variableProvider: () => new { fhfObj });
                throw;
            }
            finally
            {
                if (isTracing) CommentsControllerTracer.TraceLeave(traceStartTick, arguments: new[] { Tuple.Create("traceLevel", "2") });
            }
        }
        #endregion
    }
}
