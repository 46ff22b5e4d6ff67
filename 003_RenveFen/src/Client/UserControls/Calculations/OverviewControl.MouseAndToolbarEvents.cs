/*
 * Drives the overview grid's hover tooltips, toolbar clicks and selection highlighting. The
 * mouse-enter handlers build a SuperToolTip, store it in _nextToolTip and set a due time one
 * second ahead. The timer tick shows that tooltip once, guarded by _toolTipDisplayed, and
 * mouse-leave drops it. Selection changes first put back the views saved in _lastHighlightedCells.
 * They then tint the matching column-1 and row-1 header cells and, for a one-row range, the
 * selected cell, saving each replaced view so the next change can undo it.
 */
using DevExpress.Printing;
using DevExpress.XtraBars;
using DevExpress.XtraRichEdit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Security.AccessControl;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using MoreLinq.Extensions;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using Environment = System.Environment;
using Cell = SourceGrid.Cells.Cell;
using System.Drawing.Printing;
using DevExpress.XtraLayout.Library;
using DevExpress.XtraLayout.Utils;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities.Configuration;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        #region Private Members
        #region Methods
        /// <summary>
        /// Fixes column 2 at 80 and the header row at 50, then sizes column 1 to the smaller of the
        /// configured maximum and a third of the grid width less column 2. For example, a 900-wide
        /// grid with a maximum of 250 gives 900/3 - 80 = 220, so 220 is used.
        /// </summary>
        private void ResizeCompanyColumn()
        {
            // While either flag is set, the method returns without changing any widths or heights.
            if (_initialLoad || _formConstructing)
                return;

            gOverview.Columns[2].Width = 80; // Accruals column
            gOverview.Rows[1].Height = 50; // Header row.

            int maxWidth = Math.Min(_overviewSettings.MaximumCompanyWidth, (gOverview.Width / 3) - gOverview.Columns[2].Width);

            gOverview.Columns[1].MaximalWidth = maxWidth; // Don't expand the company column past a third of overview size, relinquish space to remaining columns.
            gOverview.Columns[1].Width = maxWidth; // For wordwrap purposes.
            gOverview.Invalidate(); // Force the renderer so content wraps properly if column wider.
        }

        /// <summary>
        /// Clearing the pending tooltip stops the timer tick from showing it after the pointer has
        /// left. HideHint removes any tooltip already on screen.
        /// </summary>
        private void MyCustomEventsOnMouseLeave(object sender, EventArgs e)
        {
            _nextToolTip = null;
            tTipController.HideHint();
        }

        /// <summary>
        /// Scans the same row from just past this cell's span to the last column, and returns false
        /// at the first cell whose Tag is set. For a cell at column 5 with span 2 in a 10-column
        /// grid, columns 7 to 9 are checked.
        /// </summary>
        private bool IsLastAccrualPeriodForCompany(Cell cell)
        {
            int row = cell.Row.Index;
            for (int col = cell.Column.Index + cell.ColumnSpan; col < cell.Grid.ColumnsCount; col++)//Seek to the right for non-empty cells.
            {
                if (cell.Grid[row, col].Tag != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the cell's value text as the only tooltip content. Resetting _toolTipDisplayed lets
        /// the timer show this new tooltip one second later.
        /// </summary>
        private void OnMouseEnterCompanyCells(object sender, EventArgs e)
        {
            Cell cell = ((CellContext)sender).Cell as Cell;
            _toolTipDisplayed = false;

            SuperToolTip toolTip = new();
            SuperToolTipSetupArgs setupArgs = new()
            {
                Title = { Text = cell.Value.ToString() },
            };
            toolTip.Setup(setupArgs);


            _nextToolTip = new ToolTipControllerShowEventArgs { SuperTip = toolTip, Rounded = true };
            _nextToolTime = DateTime.Now.AddSeconds(1);
        }

        /// <summary>
        /// The title is the company from the cell's CalcTag, and the body comes from the cell's
        /// ToolTipText, one tooltip item per line.
        /// </summary>
        private void MyCustomEventsOnMouseEnter(object sender, EventArgs e)
        {
            CellContext cellContext = (CellContext)sender;
            CalcTag calcTag = ((Cell)cellContext.Cell).Tag as CalcTag;
            _toolTipDisplayed = false;

            SuperToolTip toolTip = new();
            SuperToolTipSetupArgs setupArgs = new()
            {
                Title = { Text = calcTag.Company.Name },
            };
            toolTip.Setup(setupArgs);


            // Each newline-separated line is tested against every status prefix. A line matching
            // none of them gets an item with no image.
            string[] split = ((Cell)cellContext.Cell).ToolTipText.Split('\n');
            int count = 0;
            foreach (string text in split)
            {
                ToolTipItem item = new();

                if (text.StartsWith("Approved"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["tick"];
                }

                if (text.StartsWith("Created"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["new"];
                }

                if (text.StartsWith("Review requested"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["blue-filled-clock"];
                }

                if (text.StartsWith("Reviewed"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["blue-tick"];
                }

                if (text.StartsWith("Locked"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["lock"];
                }

                if (text.StartsWith("Approval requested"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["green-filled-clock"];
                }

                if (text.StartsWith("Needs Adjustments"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["cross"];
                }

                if (text.StartsWith("Acquired / Disposed"))
                {
                    item.ImageOptions.SvgImage = (SvgImage)Program.MainTCForm.SharedImageCollection["yellow-tick"];
                }

                item.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
                if (count > 0)
                {
                    item.Text = text; // We're keeping the space between  the approved and created
                }

                // Only the first line is cut at its first colon, so "Approved: x" shows as
                // "Approved". Later lines keep their full text.
                if (count == 0)
                {
                    item.Text = text.Split(':')[0];
                }

                toolTip.Items.Add(item);

                // After the second line, a rule and a blank item are inserted, so the first two
                // lines sit above the separator and any others below it.
                if (count == 1)
                {
                    ToolTipItem separatorLine = new ToolTipItem { Text = @"_________________________________________________" };
                    toolTip.Items.Add(separatorLine);

                    ToolTipItem emptyLine = new ToolTipItem { Text = @"" };
                    toolTip.Items.Add(emptyLine);
                }

                count++;
            }

            // A blank item is always appended after the last line.
            ToolTipItem emptyLineBottom = new ToolTipItem{Text=@""};
            toolTip.Items.Add(emptyLineBottom);

            tTipController.Rounded = true;

            _mySuperTip = toolTip;
            // Showing is deferred: the timer tick displays these args once the due time has
            // passed.
            _nextToolTip = new ToolTipControllerShowEventArgs { SuperTip = toolTip, Rounded = true };
            _nextToolTime = DateTime.Now.AddSeconds(1);
        }

        /// <summary>
        /// Any exception from the refresh is passed to Program.HandleError at medium severity
        /// rather than escaping the click handler.
        /// </summary>
        private void tsddbRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                DoRefreshAndKeepFocus();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Errors while opening the task view go to the same medium-severity handler.
        /// </summary>
        private void tsddbMessages_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTasks();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnAcquiredDisposed_Click(object sender, EventArgs e)
        {
        }

        [NoTrace]
        private void ToolTipTimer_Tick(object sender, EventArgs e)
        {
            // Each pending tooltip is shown at most once, because _toolTipDisplayed stays true
            // until a mouse-enter handler resets it.
            if (!_toolTipDisplayed && _nextToolTip is not null && DateTime.Now >= _nextToolTime)
            {
                _toolTipDisplayed = true;
                ToolTipControllerShowEventArgs args = _nextToolTip;
                Point tooltipPlacement = Cursor.Position;

                Rectangle currentScreenBounds = Screen.FromPoint(tooltipPlacement).Bounds;

                // Cursor X is compared with half the screen width, and the tooltip is moved 100
                // left past that point or 30 right before it. On a 1920-wide screen, X = 1500
                // becomes 1400.
                if (tooltipPlacement.X > currentScreenBounds.Width / 2)
                {
                    tooltipPlacement.X -= 100;
                }
                else
                {
                    tooltipPlacement.X += 30;
                }

                tTipController.ShowHint(args, tooltipPlacement);
            }
        }

        private void Grid_SelectionChanged(object sender, RangeRegionChangedEventArgs e)
        {
            // When both ranges are present, the method returns before the old highlighting is
            // restored.
            if (e.RemovedRange is not null && e.AddedRange is not null)
                return;

            // Clear out previous highlighting.
            foreach (KeyValuePair<Position, IView> last in _lastHighlightedCells)
            {
                // Each saved view is the one that was on the cell before tinting, so putting it
                // back undoes the highlight.
                ICell? cell = gOverview[last.Key];
                if (cell is not null)
                {
                    cell.View = last.Value;
                    gOverview.InvalidateCell(last.Key);
                }
            }
            _lastHighlightedCells.Clear();

            // xor this because some events will send both removed and added ranges.
            if (e.RemovedRange is not null || e.AddedRange.IsEmpty())
                return;

            // Collects each position to tint along with its weight. Header cells use the header
            // weight and the selected cell uses the selected-cell weight.
            HashSet<(Position position, double tintWeight)> cellPositions = new();

            foreach (Range range in e.AddedRange)
            {
                // A range is skipped when it starts in rows 0 to 1 or columns 0 to 2, so only
                // ranges starting in the body produce highlights.
                if (range.Start.Row <= 1 || range.Start.Column <= 2) // 1st two cols don't need this, 2nd is header row
                    continue;

                for (int row = range.Start.Row; row <= range.End.Row; row++)
                {
                    // For each selected row, the matching cell in column 1 of that row is tinted.
                    Position position = new Position(row, 1);
                    if (row > 1 && !_lastHighlightedCells.Keys.Any(d => d.Row == position.Row))
                        cellPositions.Add((position, _overviewSettings.TintSettings.HeaderTintWeight));
                }

                for (int column = range.Start.Column; column <= range.End.Column; column++)
                {
                    // For each selected column, the matching cell in row 1 is tinted.
                    Position position = new Position(1, column);
                    if (column > 2 && !_lastHighlightedCells.Keys.Any(d => d.Column == position.Column))
                        cellPositions.Add((position, _overviewSettings.TintSettings.HeaderTintWeight));
                }

                // Only the start row and end row are compared, so a one-row range spanning several
                // columns also scrolls to, records and tints its start cell.
                if (range.Start.Row == range.End.Row) // Single cell selection, scroll to it.
                {
                    Position singlePosition = new Position(range.Start.Row, range.Start.Column);
                    gOverview.ShowCell(singlePosition, false);

                    _lastSelectedCellPosition = singlePosition;

                    if (!_lastHighlightedCells.Keys.Any(d => d.Row == singlePosition.Row && d.Column == singlePosition.Column))
                        cellPositions.Add((singlePosition, _overviewSettings.TintSettings.SelectedCellTintWeight));
                }
            }

            // Tracks cell objects already tinted, so a cell reached through more than one position
            // is tinted and saved only once.
            HashSet<ICell> iCellSet = new();
            foreach ((Position position, double tintWeight) in cellPositions)
            {
                ICell? iCell = gOverview[position];
                if (iCell is null || !iCellSet.Add(iCell))
                    continue;

                SourceGrid.Cells.Views.Cell cell = iCell.View as SourceGrid.Cells.Views.Cell;
                // The original view is stored before replacement. The new view is a copy with the
                // tinted back colour and the text colour with the most contrast against it.
                _lastHighlightedCells[position] = cell;

                Color tintForRow = TintColour(cell.BackColor, tintWeight);
                SourceGrid.Cells.Views.Cell view = new SourceGrid.Cells.Views.Cell(cell)
                {
                    BackColor = tintForRow,
                    ForeColor = GetMaxContrastTextColor(tintForRow)
                };
                iCell.View = view;
                gOverview.InvalidateCell(position);
            }
        }
        #endregion Methods
        #endregion Private Members
    }
}
