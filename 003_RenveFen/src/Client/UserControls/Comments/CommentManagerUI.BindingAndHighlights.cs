/*
 * Builds the comment grid's rows from the current filter toggles and keeps the grid and tile views
 * focused on whichever comment is highlighted. BindDataWithFilters chooses and binds the rows,
 * while RebindDataSource and RefreshHighlights wrap it with the _refreshingHighlights flag.
 * Comments_HighlightItemChange rebinds and then focuses the matching row. While that flag is set,
 * gridView_CustomDrawCell does no painting of its own. The draw handlers and the focus search all
 * map row handles back through GetDataSourceRowIndex into _filteredDataSource, so they depend on
 * the grid being bound to that same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Tile;
using DevExpress.XtraRichEdit.API.Native;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;
using RenveFen.Client.Helpers.GridView;
using DevExpress.XtraBars;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Framework;

namespace RenveFen.Client.UserControls.Comments
{
    public partial class CommentManagerUI : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Sets the flag around the rebind so that RefreshHighlights does nothing and
        /// gridView_CustomDrawCell falls back to default painting until the new list is bound. The
        /// flag is cleared afterward whether or not BindDataWithFilters actually rebuilt the list,
        /// since it returns early when _rebindingData is already set.
        /// </summary>
        public void RebindDataSource()
        {
            _refreshingHighlights = true;

            BindDataWithFilters();

            _refreshingHighlights = false;
        }

        /// <summary>
        /// The list is rebuilt before the search because, with the cell filter on, the rows
        /// themselves depend on the highlight.
        /// </summary>
        private void Comments_HighlightItemChange(object sender, EventArgs e)
        {
            //Start refreshing highlights
            RefreshHighlights();

            try
            {
                //Move iner grid rows to causeing highlights
                for (int gridRow = 0; gridRow < gridView.RowCount; gridRow++)
                {
                    // Grid order can differ from list order, so each visible row is mapped back to
                    // its index in _filteredDataSource; negative results are rows with no record
                    // behind them and are skipped.
                    int rowIndex = gridView.GetDataSourceRowIndex(gridRow);

                    if (rowIndex < 0)
                        continue;

                    // Workbook rows match by sheet cell name; every other row matches when the
                    // highlighted address lists it among its attached comments, compared with
                    // IsEqualTo rather than by reference.
                    if (_filteredDataSource[rowIndex].SourceType == "Workbook")
                    {
                        if (_filteredDataSource[rowIndex].ItemName == _comments.HighlightSheetCell)
                        {
                            // Both views get the same handle and the loop stops, so only the first
                            // matching row takes focus.
                            gridView.FocusedRowHandle = gridRow;
                            tileView.FocusedRowHandle = gridRow;
                            break;
                        }
                    }
                    else
                    {
                        if (_comments.HighlightItemAddress != null && _comments.HighlightItemAddress.AttachedComments.Any(o => o.IsEqualTo(_filteredDataSource[rowIndex])))
                        {
                            gridView.FocusedRowHandle = gridRow;
                            tileView.FocusedRowHandle = gridRow;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing while a rebind started by RebindDataSource or another RefreshHighlights
        /// call is still running, so the highlight handler never starts a second rebind inside the
        /// first.
        /// </summary>
        private void RefreshHighlights()
        {
            if (_refreshingHighlights)
                return;

            _refreshingHighlights = true;
                BindDataWithFilters();
            _refreshingHighlights = false;
        }

        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (_refreshingHighlights)
                return;

            // The flags column is painted entirely by RenveFenCellGFX with its text blanked: a
            // checklist of three items with one not validated gives (false, true), an
            // all-validated checklist gives (true, true), and no checklist gives (true, false).
            if (e.Column.Name == "colFlags")
            {
                // Negative handles are not data rows, so they get the grid's own drawing and never
                // index into the list.
                if (e.RowHandle < 0)
                {
                    e.DefaultDraw();
                    e.Handled = true;
                    return;
                }

                CommentItemDto row = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
                if (row == null)
                    return;

                List<CommentItemDto.CheckListItemDef> checkList = row.GetChecklist();
                if (checkList.Count > 0)
                {
                    e.DisplayText = "";
                    if (checkList.Any(x => !x.Validated))
                        RenveFenCellGFX.PaintCommentCell(e.Cache, e.Bounds, false, true);
                    else
                        RenveFenCellGFX.PaintCommentCell(e.Cache, e.Bounds, true, true);
                }
                else
                {
                    e.DisplayText = "";
                    RenveFenCellGFX.PaintCommentCell(e.Cache, e.Bounds, true, false);
                }

                // Marking the event handled stops the grid from running its own painting for this
                // cell after the custom paint.
                e.Handled = true;
                return;
            }

            if (e.RowHandle < 0)
            {
                e.DefaultDraw();
                e.Handled = true;
                return;
            }

            CommentItemDto rowData = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
            if (rowData == null)
                return;

            // Outside the flags column, custom handling happens only while an address is
            // highlighted; cells not caught by the checks below are left unhandled, and the grid
            // draws them as usual.
            if (_comments.HighlightItemAddress != null)
            {

                // Rows whose address equals the highlight are drawn the default way, and the
                // remaining checks are skipped.
                if (rowData.IsAddressEqual(_comments.HighlightItemAddress))
                {
                    e.DefaultDraw();
                    e.Handled = true;
                    return;
                }

                // These two checks target different columns, so at most one of them applies to a
                // given cell.
                if (e.Column == colComment && rowData.CalculationState == "(all)")
                {
                    e.DefaultDraw();
                    e.Handled = true;
                }

                if (e.Column == colItemName && e.CellValue.ToString() == "")
                {
                    e.DefaultDraw();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Indicators are drawn the default way for non-data handles and for comments attached to
        /// the highlighted address; indicators for all other rows are left to the grid.
        /// </summary>
        private void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (e.RowHandle < 0)
            {
                e.DefaultDraw();
                e.Handled = true;
                return;
            }

            CommentItemDto comment = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
            if (_comments.HighlightItemAddress != null && _comments.HighlightItemAddress.AttachedComments.Any(o => o.IsEqualTo(comment)))
            {
                e.DefaultDraw();
                e.Handled = true;

                List<CommentItemDto.CheckListItemDef> checkList = comment.GetChecklist();
                if (checkList.Count > 0)
                {
                    bool valid =  checkList.Any(x => !x.Validated);
                }
            }
        }

        private void DumpSystemComments()
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited; every entry
            // with ID -101 is removed, including consecutive ones.
            for (int i = _filteredDataSource.Count - 1; i >= 0; i--)
            {
                if (_filteredDataSource[i].ID == -101)
                {
                    _filteredDataSource.RemoveAt(i);
                }
            }
        }

        private void AppendSystemComments()
        {
            // Clearing first means that calling this on a list that already holds those entries
            // does not add them twice.
            DumpSystemComments();

            if (!barCheckShowSystemComments.Checked)
                return;

            //Get system comment from grid
            if (CommentsController.ActiveUiGrid.ContainsKey(_comments.TaxPeriodId))
            {
                // Only the grid registered for the current tax period supplies entries; a period
                // with no entry adds nothing.
                OneClickEditSpanningDataGridView grid = CommentsController.ActiveUiGrid[_comments.TaxPeriodId];
                List<CommentItemDto> commentItems = _comments.GetGridLinkDefByGrid(grid).SystemComments;

                foreach (CommentItemDto comment in commentItems)
                {
                    // With the cell filter on, only entries whose address equals the highlighted
                    // address are added.
                    if (!barCheckFilterToCell.Checked)
                    {
                        _filteredDataSource.Add(comment);
                    }
                    else
                    {
                        if (comment.IsAddressEqual(_comments.HighlightItemAddress))
                        {
                            _filteredDataSource.Add(comment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the rows from three conditions (system comments shown, cell filter on, and whether
        /// a WorkbookControl has focus), then binds the result. The _rebindingData guard turns a
        /// nested call into a no-op.
        /// </summary>
        private void BindDataWithFilters()
        {
            if (_rebindingData)
                return;

            _rebindingData = true;

            gridControl.SuspendLayout();
            // The grid is detached before the list is replaced; if anything below throws, the
            // final assignment is skipped and the grid stays unbound with no rows.
            gridControl.DataSource = null;

            try
            {
                if (!barCheckShowSystemComments.Checked)
                {
                    if (barCheckFilterToCell.Checked == false)
                    {
                        if (FocusedControl is WorkbookControl)
                        {
                            // The ToList copy keeps this list separate from
                            // _comments.commentItems.
                            _filteredDataSource =
                                new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == "Workbook").ToList());
                        }
                        else
                        {
                            if (CommentsController.ActiveUiGridType.ContainsKey(_comments.TaxPeriodId))
                            {
                                var grid = CommentsController.ActiveUiGridType[_comments.TaxPeriodId];

                                // With a null grid entry, the grid binds _comments.commentItems
                                // itself, the same instance and not a copy. Otherwise rows are
                                // filtered by the grid's WindowName and ordered by Sequence.
                                _filteredDataSource = grid == null ?
                                    _comments.commentItems :
                                    new BindingList<CommentItemDto>(_comments.commentItems.Where(o => o.CalculationType == grid.WindowName).OrderBy(o => o.Sequence).ToList());
                            }
                            else
                            {
                                // A period with no active grid entry binds its whole list, as GetComments does.
                                _filteredDataSource = _comments.commentItems;
                            }
                        }
                    }
                    else
                    {
                        if (FocusedControl is WorkbookControl)
                        {
                            _filteredDataSource =
                                new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == "Workbook" && x.ItemName == _comments.HighlightSheetCell).ToList());
                        }
                        else
                        {
                            if (_comments.HighlightItemAddress != null)
                            {
                                // An index of -1 in either coordinate means no cell is addressed,
                                // so the list is empty.
                                if (_comments.HighlightItemAddress.CurrentColumnIndex == -1 || _comments.HighlightItemAddress.CurrentRowIndex == -1)
                                {
                                    _filteredDataSource = new BindingList<CommentItemDto>();
                                }
                                else
                                {
                                    if (CommentsController.ActiveUiGridType.ContainsKey(_comments.TaxPeriodId))
                                    {
                                        var grid = CommentsController.ActiveUiGridType[_comments.TaxPeriodId];

                                        // If there is no active grid or the highlighted address
                                        // belongs to a different grid, the list is empty.
                                        if (grid != null && grid.ScreenGrid == _comments.HighlightItemAddress.ForDatagrid)
                                        {
                                            // The indexes are used as given, so they must lie
                                            // within ScreenGrid's rows and columns; an
                                            // out-of-range value throws and ends in the error
                                            // message below.
                                            var cell = grid.ScreenGrid.Rows[_comments.HighlightItemAddress.CurrentRowIndex].Cells[_comments.HighlightItemAddress.CurrentColumnIndex];
                                            if (cell != null)
                                            {
                                                var cBox = grid.addressTable.GetCellAddressByGridCell(cell);
                                                if (cBox != null)
                                                {
                                                    // BindingList wraps AttachedComments instead of
                                                    // copying it, so the grid shows that cell's own
                                                    // list.
                                                    _filteredDataSource = new BindingList<CommentItemDto>(cBox.AttachedComments);
                                                }
                                                else
                                                {
                                                    _filteredDataSource = new BindingList<CommentItemDto>();
                                                }
                                            }
                                            else
                                            {
                                                _filteredDataSource = new BindingList<CommentItemDto>();
                                            }
                                        }
                                        else
                                        {
                                            _filteredDataSource = new BindingList<CommentItemDto>();
                                        }
                                    }
                                    else
                                    {
                                        _filteredDataSource = new BindingList<CommentItemDto>();
                                    }
                                }
                            }
                            else
                            {
                                _filteredDataSource = new BindingList<CommentItemDto>();
                            }
                        }
                    }
                }
                else
                {
                    // Showing system comments replaces the regular ones: the list starts empty and
                    // holds only what AppendSystemComments adds.
                    _filteredDataSource = new BindingList<CommentItemDto>();
                    AppendSystemComments();
                }

                gridControl.DataSource = _filteredDataSource;
            }
            catch (Exception ex)
            {
                // Errors are reported to the user rather than rethrown, leaving the grid unbound.
                MessageBox.Show("An error was encountered trying to retrieve or filter validation comments. " + ex.Message);
            }
            finally
            {
                // The finally block resumes layout, repaints, and clears the guard even after an
                // error, so later calls are not blocked.
                gridControl.ResumeLayout();
                gridView.Invalidate();

                _rebindingData = false;
            }
        }
    }
}
