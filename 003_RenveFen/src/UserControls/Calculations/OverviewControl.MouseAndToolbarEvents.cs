/*
 * Drives the overview grid's mouse, tooltip and toolbar behaviour. Hovering a cell builds a super
 * tooltip but does not show it; it is stored with a due time, and ToolTipTimer_Tick shows it one
 * second later unless a mouse leave or right-click clears it first. A right-click selects the cell
 * and records its row, entity text and CalcTag in _rightClickTag. It then asks the server which
 * menu entries apply and shows the context menu. The quick view menu handlers read that stored
 * tag. The toolbar handlers change the group filter or display mode and rebuild the grid. Most
 * methods trace entry and errors through evu and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.UserControls.Base;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Models;
using SourceGrid;
using SourceGrid.Cells;
using Cell = SourceGrid.Cells.Cell;
using RenveFen.Helpers;
using RenveFen.Tracer.Serilog;

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        // Handle the mouse enter and leave events (fast moves should get handled by leave as we hover the next)
        private void MyCustomEventsOnMouseLeave(object sender, EventArgs e)
        {
            // Hover events are traced at level 6, unlike the other handlers, which use the default
            // level.
            new object[] { sender, e }.EvuMethodEnter(evu, traceLevel: 6);
            try
            {
                // Clearing the pending tip stops the timer from showing a tip for the cell just
                // left, and HideHint removes one already on screen. _toolTipDisplayed stays as it
                // is until the next mouse enter resets it.
                _nextToolTip = null;
                tTipController.HideHint();
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu, traceLevel: 6);
                // The exception is logged and then rethrown unchanged, so the caller still sees
                // it.
                throw;
            }
        }

        // Handle the mouse down event for right-click context menu
        private void MyCustomEventOnMouseDown(object sender, EventArgs e) 
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                // Mouse down create context menu
                SourceGrid.CellContext cellCtx = (CellContext)sender;
                // These casts require the sender to be a CellContext and the args to be
                // MouseEventArgs; any other type throws InvalidCastException, which the catch logs
                // and rethrows.
                MouseEventArgs eMouse = ((MouseEventArgs)e);

                //Ensure we have a cell of the correct type
                Cell cell = (Cell)cellCtx.Cell;

                // Set the last grid item built by hiding columns
                _lastRowSelected = cell.Row.Index;
                // The row index and Entity column text are recorded for every mouse button, not
                // just right-clicks.
                _lastSelectedEntity = gOverview[cell.Row.Index, (int)C.Entity].DisplayText;

                // This position is used both to select the cell and as LastPosClick, in either
                // branch.
                SourceGrid.Position posRowCol = new(cell.Row.Index, cell.Column.Index);
                if (eMouse.Button == MouseButtons.Right)
                {
                    // A pending or visible hover tip is cancelled so it cannot pop up over the
                    // context menu; HideHint is called only if the tip was actually shown.
                    if (_nextToolTip != null)
                    {
                        if (_toolTipDisplayed)
                        {
                            tTipController.HideHint();
                        }
                        _nextToolTip = null;
                    }

                    SourceGrid.GridVirtual gridVirtual = gOverview;
                    // The right-clicked cell is selected first, so the menu acts on the cell under
                    // the mouse rather than on an earlier selection.
                    gridVirtual.Selection.SelectCell(posRowCol, true);
                    //needed for quick view command menu
                    _doubleClickController.LastPosClick = posRowCol;

                    // If the active position is not selected after that, no menu is shown.
                    if (!gridVirtual.Selection.IsSelectedCell(gridVirtual.Selection.ActivePosition))
                        return;

                    var currentCell = cell;
                    // Cells without a tag give no menu.
                    if (currentCell.Tag == null)
                        return;

                    // Use is sent in the cells to handle the link to the form- however headers don't have the link
                    CalcTag calcTag = currentCell.Tag as CalcTag;
                    if (calcTag != null)
                    {
                        // The tag is kept even when it has no Calculation, because
                        // SetQuickViewProps also handles provisional-tax and tax-return tags.
                        _rightClickTag = calcTag;
                        // If we have a tag object and it is the calculation
                        if (calcTag.Calculation != null)
                        {
                            // The server replies with one string of entries separated by '|'. For
                            // example, "Groups:0|RTC:3" disables the group entry and leaves the
                            // royalties entry enabled.
                            string methodController = "Calculation/GetCalculationOverviewMenuOptions";
                            Dictionary<string, object> dictionary = new();
                            dictionary.Add("calculationID", calcTag.Calculation.ID);
                            groupToolStripMenuItem.Enabled = true;
                            royaltiesToolStripMenuItem.Enabled = true;
                            foreach (string item in Utils.ServerPostCall<string>(methodController, dictionary).Split('|'))
                            {
                                // Both entries start enabled; "Groups:0" or "RTC:0" anywhere in
                                // the split reply disables the matching entry.
                                if (item == "Groups:" + 0) groupToolStripMenuItem.Enabled = false;
                                if (item == "RTC:" + 0) royaltiesToolStripMenuItem.Enabled = false;
                                // Splitting even an empty reply gives one element, so the loop
                                // runs at least once and the CBC entry always follows the
                                // calculation's CBCAvailable flag.
                                if (calcTag.Calculation.CBCAvailable) cbCRToolStripMenuItem1.Enabled = true; else cbCRToolStripMenuItem1.Enabled = false;
                            }

                            Point mouseCoords = Cursor.Position;
                            // Show(this, point) expects coordinates relative to this control, so
                            // the screen cursor position is converted first.
                            Point clientRelativeMousePos = PointToClient(mouseCoords);

                            // Add a delete calculation menu item if the user rights are set to allow deletion - we cap it at the last period in reporting
                            deleteCalculationToolStripMenuItem.Visible = false;
                            if (Program.CurrentUser.CanDeleteCalculations() && IsLastAccrualPeriodForCompany(currentCell))
                            {
                                deleteCalculationToolStripMenuItem.Visible = true;
                            }
                            // The calculation ID is stored on the delete item even when it is
                            // hidden, so whatever handles that item can read it from Tag.
                            deleteCalculationToolStripMenuItem.Tag = calcTag.Calculation.ID;

                            ShortcutMenuStrip.Show(this, clientRelativeMousePos);
                        }
                    }
                    // A right-click always returns here, whether or not a menu was shown; only
                    // other buttons reach the LastPosClick line below.
                    return;
                }

                //needed for quick view command menu
                _doubleClickController.LastPosClick = posRowCol;
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        /// <summary>
        /// Returns false if any cell to the right of this one in the same row has a tag, meaning a
        /// later period exists. The scan starts after the cell's column span: a cell at column 3
        /// spanning 2 in an 8-column grid checks columns 5, 6 and 7. A cell in the last column
        /// skips the loop and returns true.
        /// </summary>
        bool IsLastAccrualPeriodForCompany(Cell cell)
        {
            new object[] { cell }.EvuMethodEnter(evu);
            try
            {
                var rowIndex = cell.Row.Index;
                for (var i = cell.Column.Index + cell.ColumnSpan; i < cell.Grid.ColumnsCount; i++)
                {
                    if (cell.Grid[rowIndex, i].Tag != null) return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        // Handle the mouse enter and leave events (fast moves should get handled by leave as we hover the next)
        private void MyCustomEventsOnMouseEnter(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu, traceLevel: 6);
            try
            {
                CellContext cellCtx = (CellContext)sender;
                Cell cell = (Cell)cellCtx.Cell;
                CalcTag calcTag = cell.Tag as CalcTag;
                // Resetting the flag lets the timer show the tip built below.
                _toolTipDisplayed = false;

                // We create the super tip each time- mostly because the grid is built from scratch all the time
                // So we need our super tip to be the active super tip else it errors out when we move mouse between cells
                DevExpress.Utils.SuperToolTip mySuperTip = new();
                DevExpress.Utils.SuperToolTipSetupArgs superTipSetupArgs = new();

                // in this case, register an AppearanceItem for Title
                superTipSetupArgs.Title.Text = calcTag.Company.Name;
                mySuperTip.Setup(superTipSetupArgs);

                // Each line of the cell's tooltip text becomes one tip item. A line's status
                // prefix picks its icon by index from imageListToolTips; lines with no known
                // prefix get no icon.
                string[] cellText = cell.ToolTipText.Split('\n');
                int tipRowCount = 0;
                foreach (var toolTipRow in cellText)
                {
                    DevExpress.Utils.ToolTipItem t = new();

                    if (toolTipRow.StartsWith("Approved")) t.Image = imageListToolTips.Images[2];
                    if (toolTipRow.StartsWith("Created")) t.Image = imageListToolTips.Images[1];
                    if (toolTipRow.StartsWith("Review requested")) t.Image = imageListToolTips.Images[0];
                    if (toolTipRow.StartsWith("Reviewed")) t.Image = imageListToolTips.Images[5];
                    if (toolTipRow.StartsWith("Locked")) t.Image = imageListToolTips.Images[4];
                    if (toolTipRow.StartsWith("Approval requested")) t.Image = imageListToolTips.Images[7];
                    if (toolTipRow.StartsWith("Needs Adjustments")) t.Image = imageListToolTips.Images[3];
                    if (toolTipRow.StartsWith("Acquired / Disposed")) t.Image = imageListToolTips.Images[6];
                    if (tipRowCount > 0) t.Text = toolTipRow;
                    // For the first line, only the text before the first colon is kept: "Created
                    // by user: note" becomes "Created by user".
                    if (tipRowCount == 0)
                    {
                        t.Text = toolTipRow.Split(':')[0]; // we don't want the Re-Opener to display in 'Created by'
                    }

                    mySuperTip.Items.Add(t);
                    // After the second line, a divider and an empty row are inserted, setting the
                    // first two lines apart from the rest.
                    if (tipRowCount == 1)
                    {
                        var dividerRow = new DevExpress.Utils.ToolTipItem() { Text = "_________________________________________________" };
                        mySuperTip.Items.Add(dividerRow);
                        var emptyRow = new DevExpress.Utils.ToolTipItem() { Text = "" };
                        mySuperTip.Items.Add(emptyRow);
                    }

                    tipRowCount++;
                }
                // A blank item is always added at the end, after all tooltip lines.
                DevExpress.Utils.ToolTipItem blankTipRow = new() { Text = "" };
                mySuperTip.Items.Add(blankTipRow);

                tTipController.Rounded = true;
                _mySuperTip = mySuperTip;

                DevExpress.Utils.ToolTipControllerShowEventArgs toolTipEventArgs = new();
                toolTipEventArgs.SuperTip = mySuperTip;
                toolTipEventArgs.Rounded = true;
                // The tip is not shown here. It is stored with a due time one second ahead, and
                // ToolTipTimer_Tick shows it once that time has passed.
                _nextToolTime = DateTime.Now.AddSeconds(1);
                _nextToolTip = toolTipEventArgs;
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu, traceLevel: 6);
                throw;
            }
        }

        private void tscGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                // The inner catch reports grid errors to the user through HandleError without
                // rethrowing; the outer catch only logs and rethrows failures outside it, such as
                // from UpdateGroupFilters.
                try
                {
                    CalculateBounds();
                    PopulateGrid();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }

                // Group filters are updated even if rebuilding the grid failed.
                Program.MainTCForm.UpdateGroupFilters(tscGroup);
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        private void tscShow_SelectedIndexChanged(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                try
                {
                    // Selection changes while the combo is disabled are ignored entirely.
                    if (!tscShow.Enabled)
                        return;

                    string newDisplayMode = "A";
                    // Indexes outside 0 to 4 keep the default mode "A".
                    switch (tscShow.SelectedIndex)
                    {
                        case 0: newDisplayMode = "A"; break;
                        case 1: newDisplayMode = "C"; break;
                        case 2: newDisplayMode = "P"; break;
                        case 3: newDisplayMode = "T"; break;
                        case 4: newDisplayMode = "CarbonTax"; break;
                    }

                    // When the mode equals _prevDisplayMode, no server call or refresh is made;
                    // this handler never updates _prevDisplayMode.
                    if (newDisplayMode == _prevDisplayMode) return;

                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, "User", Program.CurrentUser.ID, "Ovr", true);
                    // The new mode is posted to the server with lock info for the current user,
                    // then DoRefresh reloads the overview.
                    Utils.ServerPostCall<string>("Manager/SetOverviewDisplayMode", new Dictionary<string, object> { { "DisplayMode", newDisplayMode }, { "LockInfo", lockInfo } });

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        private void tsddbRefresh_Click(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                try
                {
                    // Refresh errors are reported to the user through HandleError and are not
                    // rethrown.
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        private void tsddbMessages_Click(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                try
                {
                    // Errors from opening the task list are reported through HandleError.
                    Program.MainTCForm.ShowTasks();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        private void btnAcquiredDisposed_Click(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        [TracerAttributes.NoTrace]
        private void ToolTipTimer_Tick(object sender, EventArgs e)
        {
            // Once a tip is shown, the timer does nothing until a mouse enter resets the flag.
            if (_toolTipDisplayed) return;

            // A tip is shown only when one is pending and its due time has passed.
            if (_nextToolTip != null && DateTime.Now >= _nextToolTime)
            {
                _toolTipDisplayed = true;
                DevExpress.Utils.ToolTipControllerShowEventArgs toolTipEvent = _nextToolTip;
                Point pointMouse = System.Windows.Forms.Cursor.Position;
                Rectangle screen = System.Windows.Forms.Screen.FromPoint(pointMouse).Bounds;
                // The tip is shifted away from the screen edge. With a screen 1920 wide and the
                // cursor at X 1500, which is past 960, the tip is placed at 1400; at X 500 it goes
                // to 530.
                if (pointMouse.X > screen.Width / 2)
                {
                    pointMouse.X = pointMouse.X - 100;
                }
                else
                {
                    pointMouse.X = pointMouse.X + 30;
                }
                tTipController.ShowHint(toolTipEvent, pointMouse);
            }
        }

        private void gOverview_MouseClick(object sender, MouseEventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                //Set Last Pos Click (so on quick view menus we can return the correct cell to select on close of hidden grid)
                _doubleClickController.LastPosClick = gOverview.MouseCellPosition;
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        /// <summary>
        /// Stores goToCalc as the view to open, then opens the form matching the right-clicked tag.
        /// The checks run in order: Calculation, then ProvTaxYear, then TaxReturnYear. If none is
        /// set, only the shortcut value is stored. Callers must ensure _rightClickTag is not null.
        /// </summary>
        private void SetQuickViewProps(string goToCalc)
        {
            new object[] { goToCalc }.EvuMethodEnter(evu);
            try
            {
                Program.Shortcut_Show_Control = goToCalc;

                if (_rightClickTag.Calculation != null)
                {
                    Program.MainTCForm.ShowCTC(_rightClickTag.Company.ID, _rightClickTag.Calculation.ID);
                }
                else if (_rightClickTag.ProvTaxYear != null)
                {
                    // This branch is chosen by ProvTaxYear but passes the ProvHeader ID.
                    Program.MainTCForm.ShowProvHeader(_rightClickTag.Company.ID, _rightClickTag.ProvHeader.ID);
                }
                else if (_rightClickTag.TaxReturnYear != null)
                {
                    Program.MainTCForm.ShowTRCTC(_rightClickTag.Company.ID, _rightClickTag.TaxReturnYear.ID);
                }
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }

        private void workbookToolStripMenuItem_View_Click(object sender, EventArgs e)
        {
            new object[] { sender, e }.EvuMethodEnter(evu);
            try
            {
                // _rightClickTag is set only by a right-click on a cell holding a CalcTag, so it
                // stays null until one happens.
                if (_rightClickTag != null)
                 {
                    SetQuickViewProps("workbook");
                }
            }
            catch (Exception ex)
            {
                new object[] { ex }.EvuMethodError(evu);
                throw;
            }
        }
    }
}
