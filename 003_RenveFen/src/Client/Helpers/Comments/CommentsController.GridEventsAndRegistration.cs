using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Client.UserControls;
using RenveFen.Utilities.Comments;
using RenveFen.Client.Helpers.WBHighlights;


namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        #region Grid Event Handlers

        /// <summary>
        /// When the value changes, the context of what is being edited may 
        /// have also changed, so the attached presence of comments must 
        /// be recalculated
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Grid_CellValueChanged(System.Object sender, DataGridViewCellEventArgs e)
        {
            OneClickEditSpanningDataGridView sndr;


            sndr = sender as OneClickEditSpanningDataGridView;

            /* Likely a column or row header */
            if (e.RowIndex < 0)
                return;
            // A negative index means a header was edited, not a data cell.
            if (e.ColumnIndex < 0)
                return;


            /* This is the changed cell we need to handle */
            DataGridViewCell cell = sndr[e.ColumnIndex, e.RowIndex];


            /* Cant be too sure !? */
            if (cell == null)
                return;


            /* By evidence is has the extended comment cell type */
            CellTag ct = cell.Tag as CellTag;
            // Cells with no CellTag take no part in comments.
            if (ct == null)
                return;
            // Only Item and DataEntry cells carry comment context, so edits to other cell types do
            // not start a refresh.
            if (ct.CellType == CellType.Item || ct.CellType == CellType.DataEntry)
            {
                PeriodPoolDefinition p = GetTaxPeriodDataByGrid(cell.DataGridView as OneClickEditSpanningDataGridView);

                if (p != null)
                {
                    p.RefreshPeriodComments();
                }
            }
        }
        /// <summary>
        /// Called from the FormTaxPeriodDetails control OnControlPopulatedControl
        /// after the data has been loaded into the grid by whatever methods are
        /// available to the specific screen::grid combination.
        /// 
        /// At this point we can create the address table and all the information
        /// that is required to manage the grid for comments
        /// 
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="gridData"></param>
        public static void RebuildAddressTable(OneClickEditSpanningDataGridView grid, Grid gridData)
        {
            PeriodPoolDefinition p = GetTaxPeriodDataByGrid(grid);

            if (p != null)
            {
                // Comments are refreshed before the address table is rebuilt. This order lets the
                // new table pick up the current comment set.
                p.RefreshPeriodComments();
                p.RebuildAddressTable(grid, gridData);
            }
        }
        /// <summary>
        /// Our goal here is to convey to Windows that this cell is special
        /// and needs to be drawn in a special way.
        /// 
        /// If this cell has a comment we want windows to draw a little trianlge
        /// in the corner.
        /// 
        /// If this cell has a MANDATORY comment we want Windows to draw
        /// and ORANGE TRIANGLE
        /// 
        /// We inherit the DataGridView colors from the invidual page we are
        /// sucked into by the definition that comments always come in with
        /// a Tax Pack
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Grid_CellPainting(System.Object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
                return;
            OneClickEditSpanningDataGridView grid = sender as OneClickEditSpanningDataGridView;
            PeriodPoolDefinition p = GetTaxPeriodDataByGrid(grid);
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            CellAddressingUtils.CellAddressBox address = GetTriangleNames(cell);
            // The address lookup above runs before this check, but drawing stops here when the
            // period has no comment items.
            if (p.commentItems == null)
                return;
            GridRegistationDef currGrid = p.GetGridLinkDefByGrid(grid);
            /*
             XX 02.26.2026
                  One of the issues is that 01.10.2026 7L Local Rehabilitation Amount
                  was for some reason showing unvalidated comments even though it was 
                  validated. This is being addressed 

             */
            Boolean foundUnvalidatedCheckBoxes = false;
            // A cell with no address has nothing to match, so it keeps default painting.
            if (address == null)
                return;
            List<RenveFen.Utilities.Comments.CommentItemDto> addressSystemComments = new List<RenveFen.Utilities.Comments.CommentItemDto>();
            List<RenveFen.Utilities.Comments.CommentItemDto> commentsForThisAddress = new List<RenveFen.Utilities.Comments.CommentItemDto>();
            List<RenveFen.Utilities.Comments.CommentItemDto> checkboxesForThisAddress = new List<RenveFen.Utilities.Comments.CommentItemDto>();
            


            /* Which system comments apply to this cell address? */
            foreach (RenveFen.Utilities.Comments.CommentItemDto cmnt in currGrid.SystemComments) 
            {
                // The comment type must match exactly; IsAddressEqual compares the comment against
                // this cell's address.
                if (cmnt.CommentType == "System" && cmnt.IsAddressEqual(address) == true)
                {
                    addressSystemComments.Add(cmnt);
                }
            }


             
            /* What comments are for this cell?*/
            foreach (RenveFen.Utilities.Comments.CommentItemDto cmnt in currGrid.addressTable.GetCellAddressByGridCell(cell).AttachedComments)
            {
                // System comments were already collected from the grid's own list, so skipping
                // them here keeps them from also being counted as plain comments.
                if (cmnt.CommentType == "System")
                    continue;
                if (cmnt.GetChecklist().Count > 0)
                {
                    if (cmnt.GetChecklist().Any(x => x.Validated == false))
                        foundUnvalidatedCheckBoxes = true;
                    checkboxesForThisAddress.Add(cmnt);
                }
                else
                {
                    commentsForThisAddress.Add(cmnt);
                }
            }

            Boolean flippedDidGraphics = false;
            foreach (RenveFen.Utilities.Comments.CommentItemDto cmnt in addressSystemComments)
            {
                 /* Mark-up coordinates with 3 points to triangles to be highlighted */
                Point[] markup = new Point[] 
                {
                    new Point(
                        (e.CellBounds.X + e.CellBounds.Width) - 1,
                        (e.CellBounds.Y + e.CellBounds.Height) - 2),
                    new Point(
                        (e.CellBounds.X + e.CellBounds.Width) - 6,
                        (e.CellBounds.Y + e.CellBounds.Height) - 2),
                    new Point(
                        (e.CellBounds.X + e.CellBounds.Width) - 1,
                        (e.CellBounds.Y - 5) + e.CellBounds.Height - 2)
                };

                 /* Ok lets draw and "cover" the cell with our color */
                Point[] r = markup;
                Brush fillBrush = Brushes.LightBlue;
                // An empty GroupCode draws the system-comment triangle OrangeRed instead of
                // LightBlue, so only address groups with a code get the lighter colour.
                if (address.GroupCode.Length == 0)
                    fillBrush = Brushes.OrangeRed;



                e.Graphics.FillPolygon(fillBrush, r);


                /* Draw an outlines around all the Marked up coordinates*/
                e.Graphics.DrawPolygon(Pens.Black, r);
                flippedDidGraphics = true;
            }


            /*
             * Next two excactly the same to get this to work but be told Mandatory if remember to 
             * base your comments chechkbox on the fact that it MUST be validated.
             * 
             * We highlight that the cell contains a "Missing Mandatory Comment" there
             * 
             */
            if (checkboxesForThisAddress.Count > 0)
            {
                // A cell with any checklist comment shows checklist styling, and its first flag is
                // true only when every checklist item on every comment is validated. Plain
                // comments are painted only when the cell has no checklist comments.
                RenveFenCellGFX.PaintCommentCell(e.Graphics, e.CellBounds, !foundUnvalidatedCheckBoxes, true);
                flippedDidGraphics = true;
            }
            else if (commentsForThisAddress.Count > 0)
            {
                RenveFenCellGFX.PaintCommentCell(e.Graphics, e.CellBounds, false, false);
                flippedDidGraphics = true;
            }

            // Handled is set only when a marker was drawn, so unmarked cells keep the grid's
            // default painting.
            if (flippedDidGraphics == true)
            {
                e.Handled = true;
            }
        }

        #endregion





        #region Workbook fuction





        /// <summary>
        /// At the moment it registers globally statics called grids 
        /// with the comments controller.  This is just so all the 
        /// infrastructure is in place for all the TAX PACKS we are 
        /// supporting for this client 
        /// </summary>
        /// <param name="taxPeriodId"></param>
        /// <param name="calcOptions"></param>
        /// <param name="book"></param>
        public static void RegisterWorkbook(System.Int32 taxPeriodId,Object calcOptions, WorkbookControl book)
        {
            // This makes sure the library for the period exists, so the indexing below can rely on
            // the key.
            CheckLibraryLoaded(taxPeriodId, calcOptions, "Workbook");

            // A workbook already in the list is not added again, and the full re-sort runs only
            // when a new book is linked.
            if (!LoadedLibraries[taxPeriodId].BooksLinked.Contains(book))
            {
                LoadedLibraries[taxPeriodId].BooksLinked.Add(book);
                LoadedLibraries[taxPeriodId].HardReSortWorkbookComments();
            }
        }





        public static PeriodPoolDefinition GetPeriodDataByWorkbook(WorkbookControl wrkbook)
        {
            // Every period's linked books are flattened into one sequence, and the first period
            // that holds this workbook is returned. The result is null when no period links it.
            var entry = (from ky in LoadedLibraries.Values
                        from vl in ky.BooksLinked
                         select new
                         {
                             key = ky, 
                             book = vl 
                         }).Where(t => t.book == wrkbook).Select(t => t.key).FirstOrDefault();


            return entry;
        }



        #endregion





        #region Grid  Register/Unregustration/Highlighting






        /// <summary>
        /// Just to recap :  We have been orbiting the matter 
        /// of analysis, comments, various grids, creating addresseble
        /// "Key:Values" that are intended for rapid navigation, detection
        /// of the presence of comments, the redrawing the comment grid
        /// on grid selection change events.
        /// 
        /// </summary>
        /// <param name="grid"></param>
        public static void UnRegisterGrid(
            OneClickEditSpanningDataGridView grid)
        {
            int taxPeriodId = GetTaxPeriodIdByGrid(grid);

            KeyValuePair<Control, List<OneClickEditSpanningDataGridView>>? hostEntry = null;
            // KeyValuePair is a struct, so a separate flag records whether hostEntry was found.
            Boolean isNotNull = false;
            // Each grid is looked for under every host control. The search stops at the first host
            // that holds it.
            foreach (KeyValuePair<Control, List<OneClickEditSpanningDataGridView>> ess in HostTemplateControls)
            {
                foreach (OneClickEditSpanningDataGridView cp in ess.Value)
                {
                    if (cp == grid)
                    {
                        hostEntry = ess;
                        isNotNull = true;
                        break;
                    }
                }

                if (isNotNull == true)
                    break;
            }

            if (isNotNull == true)
            {
                // The host entry is a copy, but its Value is the same list object, so this removes
                // the grid from the shared list.
                hostEntry.Value.Value.Remove(grid);
            }

            if (!LoadedLibraries.ContainsKey(taxPeriodId)) return;

            // The loop runs backwards and breaks after one removal, so removing from the list
            // during the loop does not skip an entry.
            for (Int32 i = LoadedLibraries[taxPeriodId].GridsLinked.Count - 1; i >= 0; --i)
            {

                GridRegistationDef gridx = LoadedLibraries[taxPeriodId].GridsLinked[i];

                if (gridx.ScreenGrid == grid)
                {
                    // Detaching every handler stops a grid that is still alive from raising
                    // comment work for a period it has left.
                    gridx.ScreenGrid.SelectionChanged -= Grid_SelectionChanged;
                    gridx.ScreenGrid.CellValueChanged -= Grid_CellValueChanged;
                    gridx.ScreenGrid.CellPainting -= Grid_CellPainting;
                    gridx.ScreenGrid.Disposed -= Grid_Disposed;

                    LoadedLibraries[taxPeriodId].GridsLinked.Remove(gridx);
                    break;
                }
            }
        }





        /// <summary>
        /// If the highlighting of comments is coming from
        /// the outside or it will be highlighted by a 
        /// screen active - the notification goes down
        /// here
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Grid_SelectionChanged(System.Object sender, EventArgs e)
        {
            OneClickEditSpanningDataGridView grd = (OneClickEditSpanningDataGridView)sender;
            // Only the first selected cell drives highlighting, and an empty selection leaves the
            // current highlight as it is.
            if (grd.SelectedCells.Count > 0)
            {
                DataGridViewCell cell = grd.SelectedCells[0];
                Int32 id = GetTaxPeriodIdByGrid(grd);
                GridRegistationDef d = LoadedLibraries[id].GridsLinked.FirstOrDefault(x => x.ScreenGrid == grd);                    
                CellAddressingUtils.CellAddressBox addrx = d.addressTable.GetCellAddressByGridCell(cell);
                HighlightOrFilterComments(id, addrx);
            }
        }






        /// <summary>
        /// Dont forget what we need to do in order to know
        /// which Grid is the selected grid. When something 
        /// elsewhere as selected this method sets it in a broad 
        /// category.
        /// 
        /// However when a grid gets some newness I need to know
        /// exactly what grid is responsible.
        /// 
        /// </summary>
        /// <param name="taxPeriodID"></param>
        /// <param name="sheetCellAddress"></param>
        public static void HighlightOrFilterComments(
            System.Int32 taxPeriodID,
            String sheetCellAddress)
        {
            // highlightingChange is true only while the property is being set. Code that the
            // setter triggers can check the flag to tell this path apart.
            highlightingChange = true;
            // Unknown periods are ignored. The flag is still set and cleared, but nothing else
            // changes.
            if (LoadedLibraries.ContainsKey(taxPeriodID))
            {
                LoadedLibraries[taxPeriodID].HighlightSheetCell = sheetCellAddress;
            }
            highlightingChange = false;
        }






        /// <summary>
        /// Dont forget .. this is the issuer of the "Refresh your comments"
        /// change magement request.
        ///
        /// We need to be able to pull back the grid assiciated with the address
        /// and reset up our filter from the entire screen based upon this.
        /// 
        /// 
        /// </summary>
        /// <param name="taxPeriodId"></param>
        /// <param name="cellAddress"></param>
        public static void HighlightOrFilterComments(
            System.Int32 taxPeriodId, 
            CellAddressingUtils.CellAddressBox cellAddress)
        {
            highlightingChange = true;
            if (LoadedLibraries.ContainsKey(taxPeriodId)) 
            {
                LoadedLibraries[taxPeriodId].HighlightItemAddress = cellAddress;
            }
            highlightingChange = false;
        }






        /// <summary>
        /// This is the most granular way to let the C.C manage the internals
        /// of worrying about the format of the CellAddressBox 
        /// 
        /// </summary>
        /// <param name="taxPeriodId"></param>
        /// <param name="gridViewCell"></param>
        public static void HighlightOrFilterComments(
            System.Int32 taxPeriodId,
            DataGridViewCell gridViewCell)
        {
            highlightingChange = true;

            if (LoadedLibraries.ContainsKey(taxPeriodId))
            {
                // Here only the grid's link definition is looked up, and the result is not used.
                LoadedLibraries[taxPeriodId].GetGridLinkDefByGrid(
                    gridViewCell.DataGridView as OneClickEditSpanningDataGridView);
            }

            highlightingChange = false;
        }







        #endregion

    }






}
