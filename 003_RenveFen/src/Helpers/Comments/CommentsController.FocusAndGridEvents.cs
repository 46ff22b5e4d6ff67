/*
 * Wires grid and workbook events to per-tax-period comment state held in the controller's shared
 * dictionaries. These are ActiveUiGrid, ActiveUiGridType, LoadedUIs, LoadedLibraries and
 * HostTemplateControls. Focus events record which grid is active for a period and pass the focused
 * control on to each manager UI loaded for that period. Edits to comment placeholder cells trigger
 * a refresh of the period's comments. Painting draws small corner triangles that mark system,
 * checklist and plain comments on a cell. Menu items and toolbar buttons open manager tabs using
 * the Tuple<int, object> stored in their Tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Serilog;
using static RenveFen.UserControls.Base.Grid.GridData;
using RenveFen.UserControls.Comments;
using System;
using System.Net.Http;
using RenveFen.Data.APIs;
using RenveFen.Utilities.Comments;
using Newtonsoft.Json;
using RenveFen.UserControls.Base;
using RenveFen.Data.Grid;
using RenveFen.Helpers.GridView;
using RenveFen.Data;
using static RenveFen.Helpers.GridView.DataGridViewEx;
using static RenveFen.Utilities.Comments.CellAddressingUtils;
using DevExpress.XtraBars.Docking2010.Views;
using Serilog.Context;

namespace RenveFen.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// Stores the grid and its grid link definition as the active ones for the grid's tax
        /// period, then passes the focused control to every loaded manager UI of that period. Grids
        /// with no tax period data are ignored.
        /// </summary>
        public static void SetFocusedGrid(OneClickEditSpanningDataGridView grid, Control control)
        {
            var tmpLib = GetTaxPeriodDataByGrid(grid);
            if (tmpLib != null)
            {
                ActiveUiGrid[tmpLib.TaxPeriodId] = grid;
                var tmp = tmpLib.GetGridLinkDefByGrid(grid);
                ActiveUiGridType[tmpLib.TaxPeriodId] = tmp;

                if (LoadedUIs.ContainsKey(tmpLib.TaxPeriodId))
                {
                    foreach (var ui in LoadedUIs[tmpLib.TaxPeriodId])
                    {
                        ui.SetFocusedWindow(control);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the documents of the period's manager UIs in a first pass and closes them in a
        /// second, so closing never happens while LoadedUIs is being enumerated. Does nothing if
        /// the period has no loaded UIs.
        /// </summary>
        public static void CloseManagerUIWindow(int TaxPeriodId)
        {
            var toDelete = new List<BaseDocument>();
            if (LoadedUIs.ContainsKey(TaxPeriodId))
            {
                foreach (var ui in LoadedUIs[TaxPeriodId])
                {
                    var doc = Program.MainTCForm.tvMain.Controller.Manager.GetDocument(ui);
                    toDelete.Add(doc);
                }
            }

            for (var i = toDelete.Count - 1; i >= 0; i--)
            {
                Program.MainTCForm.tvMain.Controller.Close(toDelete[i]);
            }
        }

        /// <summary>
        /// The workbook's CalculationID serves as the tax period key into LoadedUIs.
        /// </summary>
        public static void SetFocusedWorkbook(WorkbookControl workbook)
        {
            var TaxPeriodId = workbook.CalculationID;
            if (LoadedUIs.ContainsKey(TaxPeriodId))
            {
                foreach (var ui in LoadedUIs[TaxPeriodId])
                {
                    ui.SetFocusedWindow(workbook);
                }
            }
        }

        /// <summary>
        /// Finds which entry of HostTemplateControls holds the grid. gridLinkIndex counts outer
        /// entries, and ElementAt on Keys uses it to pick the matching host control, so the code
        /// relies on Keys and Values enumerating in the same order. For example, a grid found in
        /// the third value list gives index 2 and the third key.
        /// </summary>
        private static void Grid_GotFocus(object sender, EventArgs e)
        {
            var grid = sender as OneClickEditSpanningDataGridView;
            var tmp = GetTaxPeriodDataByGrid(grid);
            var gridLinkIndex = 0;
            var found = false;
            foreach(var templateControl in CommentsController.HostTemplateControls.Values)
            {
                foreach (var _grid in templateControl)
                {
                    if (_grid == grid)
                    {
                        ActiveUiGrid[tmp.TaxPeriodId] = grid;
                        SetFocusedGrid(grid, CommentsController.HostTemplateControls.Keys.ElementAt(gridLinkIndex));
                        found = true;
                        // This break leaves only the inner loop; the found flag stops the outer
                        // loop before gridLinkIndex is incremented again.
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
                gridLinkIndex++;
            }
        }

        private static void Grid_Disposed(object sender, EventArgs e)
        {
            // A disposed grid is unregistered so the controller drops its reference to it.
            var grid = sender as OneClickEditSpanningDataGridView;

            UnRegisterGrid(grid);
        }

        /// <summary>
        /// The Tag holds a tax period id and an object that both go to AddManagerTab; toolbar
        /// buttons below take the same path.
        /// </summary>
        private static void _CommentItemUI_Click(object sender, EventArgs e)
        {
            var b = sender as ToolStripMenuItem;
            var data = (Tuple<int, object>)b.Tag;
            AddManagerTab(data.Item1, data.Item2);
        }

        private static void StripButton_Click(object sender, EventArgs e)
        {
            var b = sender as ToolStripButton;
            var data = (Tuple<int, object>)b.Tag;
            AddManagerTab(data.Item1, data.Item2);
        }

        private static void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var grid = sender as OneClickEditSpanningDataGridView;

            // Negative indices mean header cells, which carry no comment tags.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                var cell = grid[e.ColumnIndex, e.RowIndex];
                var tag = cell?.Tag as CellTag;
                // Only placeholder cells for comments or comment rows cause the period's comments
                // to be reloaded.
                if (tag != null && (tag.CellType == RenveFen.Data.CellType.CommentPlaceholder || tag.CellType == RenveFen.Data.CellType.CommentRowPlaceholder))
                {
                    var data = GetTaxPeriodDataByGrid(cell.DataGridView as OneClickEditSpanningDataGridView);
                    data?.RefreshPeriodComments();
                }
            }
        }

        /// <summary>
        /// Comments are refreshed before the address table is rebuilt, so the rebuilt table is
        /// based on the current comments.
        /// </summary>
        public static void RebuildAddressTable(OneClickEditSpanningDataGridView grid, RenveFen.Data.Grid.Grid gridData)
        {
            var data = GetTaxPeriodDataByGrid(grid);
            if (data != null)
            {
                data.RefreshPeriodComments();
                data.RebuildAddressTable(grid, gridData);
            }
        }

        private static void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                var grid = sender as OneClickEditSpanningDataGridView;

                var data = GetTaxPeriodDataByGrid(grid);

                var cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];

                // When no address can be derived for the cell, no marker is drawn and the default
                // painting is left in place.
                CellAddressBox triangleInfo = GetTriangleNames(cell);

                if (data.commentItems != null)
                {
                    var grindDef = data.GetGridLinkDefByGrid(grid);


                    bool hasGotChecks = false;

                    if (triangleInfo != null)
                    {
                        List<CommentItemDto> regularComments = new List<CommentItemDto>();
                        List<CommentItemDto> checkItemComment = new List<CommentItemDto>();
                        List<CommentItemDto> systemComments = new List<CommentItemDto>();

                        // System comments come from the grid definition and match by type and
                        // address; other comments come from those attached to the cell's address.
                        foreach(var systemComment in grindDef.SystemComments)
                        {
                            if(systemComment.CommentType == "System" && systemComment.IsAddressEqual(triangleInfo))
                            {
                                systemComments.Add(systemComment); 
                            }
                        }

                        // Non-system comments with a checklist go to checkItemComment, and any
                        // item that is not validated sets hasGotChecks. Comments without a
                        // checklist go to regularComments.
                        foreach(var comment in grindDef.addressTable.GetCellAddressByGridCell(cell).AttachedComments)
                        {
                            if(comment.CommentType != "System")
                            {
                                if(comment.GetChecklist().Count > 0)
                                {
                                    if(comment.GetChecklist().Any(x => x.Validated== false))
                                    {
                                        hasGotChecks = true;
                                    }
                                    checkItemComment.Add(comment);
                                }
                                else
                                {
                                    regularComments.Add(comment);
                                }
                            }
                        }

                        var hasPainted = false;

                        // Each matching system comment fills the same 5-pixel triangle near the
                        // bottom-right corner. With X=100, Y=20, W=80 and H=22 its points are
                        // (179,40), (174,40) and (179,35). It is light blue, or orange-red when
                        // the address has an empty GroupCode.
                        foreach(var _systemComment in systemComments)
                        {
                            var topRightCorner = new Point[]  {
                                new Point(e.CellBounds.X + e.CellBounds.Width - 1, e.CellBounds.Y + e.CellBounds.Height - 2),
                                new Point(e.CellBounds.X + e.CellBounds.Width - 5 - 1, e.CellBounds.Y + e.CellBounds.Height - 2),
                                new Point(e.CellBounds.X + e.CellBounds.Width - 1, e.CellBounds.Y - 5 + e.CellBounds.Height - 2)
                            };

                            var brush = Brushes.LightBlue;
                            if(triangleInfo.GroupCode.Length == 0)
                            {
                                brush = Brushes.OrangeRed; 
                            }

                            e.Graphics.FillPolygon(brush, topRightCorner);
                            e.Graphics.DrawPolygon(Pens.Black, topRightCorner);

                            hasPainted = true;

                        }

                        // Checklist comments take precedence over regular ones in the top-left
                        // corner. With X=100 and Y=20 the triangle is (101,21), (108,21),
                        // (101,28). It is green when every checklist item is validated and
                        // orange-red otherwise.
                        if(checkItemComment.Count > 0)
                        {
                            var topLeftCornerRed = new Point[] {
                                new Point(e.CellBounds.X + 1, e.CellBounds.Y + 1),
                                new Point(7 + e.CellBounds.X + 1, e.CellBounds.Y + 1),
                                new Point(e.CellBounds.X + 1, 8 + e.CellBounds.Y)
                            };

                            var brush = Brushes.LightGreen;
                            if(hasGotChecks)
                            {
                                brush = Brushes.OrangeRed;
                            }
                
                            e.Graphics.FillPolygon(brush, topLeftCornerRed);
                            e.Graphics.DrawPolygon(Pens.Black, topLeftCornerRed);

                            hasPainted = true;
                        }
                        else if (regularComments.Count > 0)
                        {
                            var topLeftCornerLightGray = new Point[] {
                                new Point(e.CellBounds.X + 1, e.CellBounds.Y + 1),
                                new Point(7 + e.CellBounds.X + 1, e.CellBounds.Y + 1),
                                new Point(e.CellBounds.X + 1, 8 + e.CellBounds.Y)
                            };

                            var brush = Brushes.DarkGray;
                            e.Graphics.FillPolygon(brush, topLeftCornerLightGray);
                            e.Graphics.DrawPolygon(Pens.Black, topLeftCornerLightGray);
                            hasPainted = true;
                        }

                        // Setting Handled makes the DataGridView skip its own painting of this
                        // cell, and it is set only when a marker was drawn.
                        if(hasPainted)
                            e.Handled = true;
                    }
                }

            }
        }

        public static void RegisterWorkbook(int taxPeriodId, object calcOptions, WorkbookControl book)
        {
            // Ensures the period's library is loaded, passing "Workbook" as the kind, before
            // LoadedLibraries is indexed by taxPeriodId.
            CheckLibraryLoaded(taxPeriodId, calcOptions, "Workbook");

            // The Contains check keeps a workbook from being linked twice when it is registered
            // more than once.
            if (!LoadedLibraries[taxPeriodId].BooksLinked.Contains(book))
            {
                LoadedLibraries[taxPeriodId].BooksLinked.Add(book);
            }
        }
    }
}
