/*
 * Defines the per-cell data and the SourceGrid controllers for the calculation overview grid.
 * CalcTag objects sit in cell Tags and say what each cell stands for. The double-click controller
 * reads that tag and opens the matching screen through Program.MainTCForm. The focus controller
 * repaints the row 0 and column 0 header cells of the focused cell whenever focus enters or leaves
 * it. TaxYearBlockDefinition records where one tax year's block of periods sits in the grid.
 */
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        #region Variables

        // Data management
        class CalcTag
        {
            /// <summary>
            /// The calculation, provision and tax return branches of the double-click handler read
            /// Company.ID, so Company must be set for those tags.
            /// </summary>
            public Company Company { get; set; }
            public CurrentCalculation Calculation { get; set; }
            public ProvTaxYear ProvTaxYear { get; set; }
            public TaxPeriod TaxPeriod { get; set; }
            public ProvHeader ProvHeader { get; set; }
            public TaxYear TaxYear { get; set; }
            public TRYear TaxReturnYear { get; set; }
            public PeriodDto CarbonTaxPeriod { get; set; }
        }

        /// <summary>
        /// Repaints the two header cells that line up with the cell gaining or losing focus, so
        /// headers can redraw to match the current focus.
        /// </summary>
        private class InvalidateHeaderController : ControllerBase
        {
            private readonly SourceGrid.Grid _grid;
            public InvalidateHeaderController(SourceGrid.Grid grid)
            {
                _grid = grid;
            }

            public override void OnFocusEntered(CellContext sender, EventArgs e)
            {
                try
                {
                    // End.Column means a cell spanning several columns repaints the header of its
                    // last column; a cell over columns 3 to 5 invalidates (0, 5). A cell that is
                    // not a Cell fails the cast and goes to HandleError.
                    var col = ((Cell)sender.Cell).Range.End.Column;
                    var row = sender.Position.Row;
                    _grid.InvalidateCell(new Position(0, col));
                    _grid.InvalidateCell(new Position(row, 0));
                    base.OnFocusEntered(sender, e);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }

            public override void OnFocusLeft(CellContext sender, EventArgs e)
            {
                try
                {
                    var col = ((Cell)sender.Cell).Range.End.Column;
                    var row = sender.Position.Row;
                    _grid.InvalidateCell(new Position(0, col));
                    _grid.InvalidateCell(new Position(row, 0));
                    base.OnFocusLeft(sender, e);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private class DoubleClickOpenCalcController : ControllerBase
        {
            private readonly Grid _grid;
            /// <summary>
            /// Holds (-1, -1) after any double-click on a cell without a CalcTag or one that fails
            /// early; it holds the cell's position only once a tag was found.
            /// </summary>
            public Position LastPosClick;

            public DoubleClickOpenCalcController(Grid grid)
            {
                _grid = grid;
            }

            public override void OnDoubleClick(CellContext sender, EventArgs e)
            {
                LastPosClick = new Position(-1, -1);
                try
                {
                    base.OnDoubleClick(sender, e);

                    //Get the tag
                    var ct = _grid[sender.Position].Tag as CalcTag;
                    if (ct == null)
                        return;
                    LastPosClick = sender.Position;
                    _grid.Selection.SelectCell(sender.Position, true);
                    // Only the first matching branch runs, in this order, so a tag carrying both a
                    // calculation and a provision year opens the calculation. A tag with none of
                    // the four set only selects the cell.
                    if (ct.Calculation != null)
                    {
                        //show the calc
                        Program.MainTCForm.ShowCTC(ct.Company.ID, ct.Calculation.ID);
                    }
                    else if (ct.ProvTaxYear != null)
                    {
                        //show the provision header
                        Program.MainTCForm.ShowProvHeader(ct.Company.ID, ct.ProvHeader.ID);
                    }
                    else if (ct.TaxReturnYear != null)
                    {
                        //Show the tax return year
                        Program.MainTCForm.ShowTRCTC(ct.Company.ID, ct.TaxReturnYear.ID);
                    }
                    else if (ct.CarbonTaxPeriod != null)
                    {
                        // Unlike the other branches, this one opens a carbon tax period by its own
                        // Id and passes no company.
                        Program.MainTCForm.ShowCarbonTaxPeriod(ct.CarbonTaxPeriod.Id);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Describes one tax year's block in the grid: the row it is on and the columns from
        /// startColumn to endColumn, plus its periods and company.
        /// </summary>
        public class TaxYearBlockDefinition
        {
            public TaxYear taxYear { get; set; }
            public int rowIndex { get; set; }
            public int startColumn { get; set; }
            public int endColumn { get; set; }
            public List<TaxPeriod> taxPeriods { get; set; }
            /// <summary>
            /// The constructor does not set this, so it stays null until it is assigned elsewhere.
            /// </summary>
            public string userRightClickedPeriodToCreate { get; set; }
            public Company company {get; set;}

            public TaxYearBlockDefinition(TaxYear taxYear, int rowIndex, int startColumn, int endColumn, List<TaxPeriod> taxPeriods, Company company)
            {
                this.taxYear = taxYear;
                this.rowIndex = rowIndex;
                this.startColumn = startColumn;
                this.endColumn = endColumn;
                this.taxPeriods = taxPeriods;
                this.company = company;
            }
        }
        #endregion
    }
}
