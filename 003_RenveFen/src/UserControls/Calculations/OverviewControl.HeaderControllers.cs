/*
 * Cell behaviour for the overview grid: a column header view draws itself pressed when the active
 * cell's range ends in its column, and one controller repaints the matching column header (row 0)
 * and row header (column 0) when a cell gains or loses focus. That view reads the selection only
 * while painting, so it relies on the focus controller to trigger the redraw. A double-click
 * controller opens the item described by a cell's CalcTag and records where it happened. Both
 * controllers pass exceptions to HandleError instead of letting them escape the grid event.
 */
using System;
using System.Windows.Forms;
using DevAge.Drawing;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using RenveFen.UserControls.Base;
using static RenveFen.Program;

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        private partial class ColumnTrackingHeader : SourceGrid.Cells.Views.ColumnHeader
        {
            /// <summary>
            /// Runs on each repaint of this header, so the pressed state follows whatever cell is
            /// active at that moment.
            /// </summary>
            protected override void PrepareView(CellContext context)
            {
                base.PrepareView(context);

                var activePos = context.Grid.Selection.ActivePosition;

                var sc = (SourceGrid.Cells.Cell)context.Grid.GetCell(activePos);

                // With no cell at the active position the header falls back to the normal look.
                if (sc == null)
                {
                    Background.Style = ControlDrawStyle.Normal;
                }
                else
                {
                    // Range.End is used, so a merged cell spanning columns 2 to 4 marks only
                    // header 4 as pressed.
                    Background.Style = sc.Range.End.Column == _columnNumber ? ControlDrawStyle.Pressed : ControlDrawStyle.Normal;
                }
            }
        }

        private class InvalidateHeaderController : ControllerBase
        {
            private readonly Grid _grid;
            public InvalidateHeaderController(Grid grid)
            {
                _grid = grid;
            }

            public override void OnFocusEntered(CellContext sender, EventArgs e)
            {
                try
                {
                    // Both handlers invalidate the same two cells, one on entry and one on exit,
                    // so the old and new headers both repaint.
                    var columnNumber = ((SourceGrid.Cells.Cell)sender.Cell).Range.End.Column;
                    var rowNumber = sender.Position.Row;
                    _grid.InvalidateCell(new Position(0, columnNumber));
                    _grid.InvalidateCell(new Position(rowNumber, 0));
                    base.OnFocusEntered(sender, e);
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }

            public override void OnFocusLeft(CellContext sender, EventArgs e)
            {
                try
                {
                    var columnNumber = ((SourceGrid.Cells.Cell)sender.Cell).Range.End.Column;
                    var rowNumber = sender.Position.Row;
                    _grid.InvalidateCell(new Position(0, columnNumber));
                    _grid.InvalidateCell(new Position(rowNumber, 0));
                    base.OnFocusLeft(sender, e);
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }
        private class DoubleClickOpenCalcController : ControllerBase
        {
            private readonly Grid _grid;
            public Position LastPosClick;

            public DoubleClickOpenCalcController(Grid grid)
            {
                _grid = grid;
            }

            public override void OnDoubleClick(CellContext sender, EventArgs e)
            {
                // Reset first, so an untagged cell or a thrown exception leaves (-1, -1) rather
                // than the previous click's position.
                LastPosClick = new Position(-1, -1);
                try
                {
                    base.OnDoubleClick(sender, e);
                    var calcTag = _grid[sender.Position].Tag as CalcTag;
                    if (calcTag == null)
                    {
                        return;
                    }
                    LastPosClick = sender.Position;
                    _grid.Selection.SelectCell(sender.Position, true);
                    // The checks run in order and the first non-null member wins, so a tag
                    // carrying both a Calculation and a TaxReturnYear opens the calculation.
                    if (calcTag.Calculation != null)
                    {
                        MainTCForm.ShowCTC(calcTag.Company.ID, calcTag.Calculation.ID);
                    }
                    else if (calcTag.ProvTaxYear != null)
                    {
                        MainTCForm.ShowProvHeader(calcTag.Company.ID, calcTag.ProvHeader.ID);
                    }
                    else if (calcTag.TaxReturnYear != null)
                    {
                        MainTCForm.ShowTRCTC(calcTag.Company.ID, calcTag.TaxReturnYear.ID);
                    }
                    else if (calcTag.CarbonTaxPeriod != null)
                    {
                        MainTCForm.ShowCarbonTaxPeriod(calcTag.CarbonTaxPeriod.Id);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }
    }
}
