/*
 * Holds one in-memory pool of comments per tax period and ties it to the grids and workbooks that
 * show those comments. The pool is loaded from the server in its constructor. Each reload keeps
 * local items that have negative IDs, and reloads are throttled to one every three seconds.
 * Registering a grid builds an address table that anchors the window's comments to cells.
 * Depending on the calculation options, it then either rechecks checklists against current cell
 * values or marks them all validated. Static helpers find template comment text, record a
 * comment's cell value and anchor, and clear anchors, all through LoadedLibraries keyed by tax
 * period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using MoreLinq;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Comments;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Comments.Interfaces;

using SpreadsheetGear;

namespace RenveFen.Helpers.Comments
{
   public static partial class CommentsController
   {
        public partial class PeriodPoolDefinition
        {
            /// <summary>
            /// Sent to the server as the TaxPeriodID filter whenever comments are fetched.
            /// </summary>
            public int TaxPeriodId;

            /// <summary>
            /// These three highlight fields are exclusive: each property setter below fills one and
            /// clears the other two.
            /// </summary>
            private string _highlightSheetCell = "";
            private CellAddressingUtils.CellAddressBox _highlightAddress = null;
            private List<int> _highlightIDs = null;
            /// <summary>
            /// Holds server items plus unsaved local items with negative IDs. The whole list is
            /// replaced on each refresh, so bound views must rebind on DataSourceRefreshed.
            /// </summary>
            public BindingList<CommentItemDto> commentItems;
            public List<GridRegistationDef> GridsLinked = new List<GridRegistationDef>();
            public List<WorkbookControl> BooksLinked = new List<WorkbookControl>();

            public event EventHandler HighlightItemChange;
            public event EventHandler HighlightSheetCellChange;
            public event EventHandler DataSourceRefreshed;
            /// <summary>
            /// Set only while SelectTemplateCell moves the grid selection, so selection handlers
            /// can tell a programmatic move from a user click.
            /// </summary>
            public bool SelectingExternalCell = false;
            /// <summary>
            /// Starting at MinValue lets the first refresh pass the three-second throttle.
            /// </summary>
            public DateTime LibraryLastRefreshed = DateTime.MinValue;
            public CellAddressingUtils.CellAddressBox HighlightItemAddress
            {
                // Every highlight setter raises HighlightItemChange, not HighlightSheetCellChange,
                // even when the sheet cell is set.
                set
                {
                    _highlightSheetCell   = "";
                    _highlightIDs         = null;
                    _highlightAddress     = value;
                    HighlightItemChange?.Invoke(this, EventArgs.Empty);
                }
                get => _highlightAddress;
            }

            public string HighlightSheetCell
            {
                set
                {
                    _highlightAddress     = null;
                    _highlightIDs         = null;
                    _highlightSheetCell   = value;
                    HighlightItemChange?.Invoke(this, EventArgs.Empty);
                }
                get => _highlightSheetCell;
            }

            public List<int> HighlightItemIDs 
            {
                set
                {
                    _highlightSheetCell   = "";
                    _highlightAddress     = null;
                    _highlightIDs         = value;

                    HighlightItemChange?.Invoke(this, EventArgs.Empty);
                }
                get => _highlightIDs;
            }
            /// <summary>
            /// RebuildAddressTable casts this to BaseCalcOptions, so any value stored here must
            /// derive from it.
            /// </summary>
            public object CalculationOptions { get; set; }


            public PeriodPoolDefinition(int taxPeriodId, Object calcOptions)
            {
                TaxPeriodId = taxPeriodId;
                CalculationOptions = calcOptions;
                // Loads comments at construction, so commentItems is filled before any grid is
                // registered and read by RebuildAddressTable.
                RefreshPeriodComments();
            }

            /// <summary>
            /// Within three seconds of the last refresh this does nothing and keeps the list.
            /// Otherwise nulling the list first means RefreshPeriodComments has nothing to carry
            /// over, so unsaved negative-ID items are dropped.
            /// </summary>
            public void ReloadCache()
            {
                _ = LibraryLastRefreshed;

                if ((DateTime.Now - LibraryLastRefreshed).TotalSeconds < 3)
                    return;

                commentItems = null;
                RefreshPeriodComments();
            }

            public void RefreshPeriodComments()
            {
                _ = LibraryLastRefreshed;

                // Throttle example: last refresh at 10:00:01.0 and a call at 10:00:03.5 gives 2.5
                // seconds, so the call returns and the current list stays.
                if ((DateTime.Now - LibraryLastRefreshed).TotalSeconds < 3)
                    return;

                var memoryBasedComments = new List<CommentItemDto>();
                if (commentItems != null)
                {
                    // Negative IDs mark items not yet stored on the server. They are saved here so
                    // they survive being replaced by the fetched list.
                    memoryBasedComments = (from x in commentItems where x.ID < 0 select x).ToList();
                }

                List<CommentItemDto> libraryItemsDto = Utils.ServerPostCall<List<CommentItemDto>>
                                                            ("Comments/FetchComments",
                                                             new Dictionary<string, object> { { "TaxPeriodID", TaxPeriodId } });

                // A new BindingList, so handlers bound to the old instance keep the stale list
                // until they rebind.
                commentItems = new BindingList<CommentItemDto>(libraryItemsDto);
                LibraryLastRefreshed = DateTime.Now;

                // Local items are appended after the server items, so they always sit at the end
                // of the list.
                if (memoryBasedComments.Count > 0)
                {
                    foreach (var item in memoryBasedComments)
                    {
                        commentItems.Add(item);
                    }
                }

                // Raised only after the list is fully rebuilt, including the re-added local items.
                DataSourceRefreshed?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// A null item does nothing, and grids whose address table is not built yet are
            /// skipped.
            /// </summary>
            public void SyncSelectionToGrid(CommentItemDto itemDto)
            {
                foreach (var link in GridsLinked)
                {
                    if ((itemDto != null) && (link.addressTable != null))
                    {
                        SelectTemplateCell(link.ScreenGrid, link.addressTable, itemDto);
                    }
                }
            }

            /// <summary>
            /// A grid registered twice gets two entries, and RebuildAddressTable then rebuilds
            /// both.
            /// </summary>
            public void RegisterGrid(OneClickEditSpanningDataGridView grid, string windowName, string windowType, Grid gridData, XmlDataControl xmlDataControl)
            {
                var gridRegistration = new GridRegistationDef(windowName, windowType, grid, gridData, xmlDataControl);
                GridsLinked.Add(gridRegistration);
                RebuildAddressTable(grid, gridData);
            }

            public void RepaintGrids()
            {
                foreach (var link in GridsLinked)
                {
                    // Refresh repaints at once; Invalidate also queues a later paint.
                    link.ScreenGrid.Refresh();
                    link.ScreenGrid.Invalidate();
                }
            }

            public void RepaintGrids(CommentItemDto comment)
            {
                foreach (var link in GridsLinked)
                {
                    // Only grids whose window name equals the comment's CalculationTypeName are
                    // repainted.
                    if (link.WindowName == comment.CalculationTypeName)
                    {
                        link.ScreenGrid.Refresh();
                        link.ScreenGrid.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Matches registrations by reference to the screen grid. It replaces the data grid and
            /// builds a fresh table, so anchors from earlier builds are dropped.
            /// </summary>
            public void RebuildAddressTable(OneClickEditSpanningDataGridView grid, Grid gridData)
            {
                foreach (var tGrid in GridsLinked)
                {
                    if (grid == tGrid.ScreenGrid)
                    {
                        tGrid.RenveFenGrid = gridData;

                        tGrid.addressTable = new AddressTable();
                        tGrid.BuildAddressTable();

                        //Add the items for this host grid to the addresstable 
                        var gridItems = new List<CommentItemDto>();
                        gridItems.AddRange((from x in commentItems
                                            where x.CalculationTypeName == tGrid.WindowName
                                            select x).ToList());

                        // Only comments whose CalculationTypeName equals this window's name are
                        // anchored.
                        tGrid.addressTable.AnchorComments(gridItems);
                        // The state lives on BaseCalcOptions, so CfcCalcOptions is read too.
                        var calcOptions = (BaseCalcOptions)CalculationOptions;
                        // Editable and not Approved rechecks values; not editable and Approved
                        // marks checklists validated; any other combination does neither.
                        if (calcOptions.Editable && calcOptions.State != "Approved")
                        {
                            RunValueValidation(tGrid);
                        }

                        if (!calcOptions.Editable && calcOptions.State == "Approved")
                        {
                            CheatLegacy(tGrid);
                        }
                    }
                }
            }

            /// <summary>
            /// For each comment of this window, sets every unvalidated checklist item to validated.
            /// Only comments that actually changed are saved.
            /// </summary>
            public void CheatLegacy(GridRegistationDef gridRegistration)
            {
                foreach (var comment in commentItems.Where(x => x.CalculationTypeName == gridRegistration.WindowName))
                {
                    var checklist = comment.GetChecklist();
                    if (checklist.Count > 0)
                    {
                        bool changed = false;
                        foreach (var ch in checklist)
                        {
                            if (!ch.Validated)
                            {
                                changed = true;
                                ch.Validated = true;
                            }
                        }
                        if (changed)
                        {
                            comment.UpdateCheckList(checklist);
                            SaveComment(comment);
                        }
                    }
                }
            }
            /// <summary>
            /// For each comment of the window: find its cell, sync its column name, and clear its
            /// checklist if the cell value drifted. Comments with a checklist but no cell location
            /// are deleted once the loop ends.
            /// </summary>
            public void RunValueValidation(GridRegistationDef gridRegistration)
            {
                List<int> noLocationIDs = new List<int>();
                foreach (var comment in commentItems.Where(x => x.CalculationTypeName == gridRegistration.WindowName))
                {
                    var changed = false;
                    OneClickEditSpanningDataGridView grid = gridRegistration.ScreenGrid;
                    var rowCol = gridRegistration.addressTable.GetXYByItemDefinition(comment);

                    // Note the argument order: GetColumnByXY takes the row (Y) first, then the
                    // column (X).
                    var addressBox = gridRegistration.addressTable.GetColumnByXY(rowCol.Y, rowCol.X);

                    if (addressBox != null)
                    {
                        if (comment.ColumnName != addressBox.ColumnName)
                        {
                            comment.ColumnName = addressBox.ColumnName;
                            changed = true;
                        }
                    }
                    var checklist = comment.GetChecklist();
                    if (checklist.Count > 0)
                    {
                        // X of -1 means the address table found no cell for this comment.
                        if (rowCol.X != -1)
                        {
                            var uiCell = grid.Rows[rowCol.Y].Cells[rowCol.X];
                            if (uiCell == null)
                                return;

                            // Finds the data row by the UI row index, and the data cell whose
                            // ColumnKey equals the UI column's Tag text.
                            var taxaCell = gridRegistration.RenveFenGrid.Rows[uiCell.RowIndex].Cells.FirstOrDefault(x => x.ColumnKey == uiCell.OwningColumn.Tag.ToString());
                            if (taxaCell == null)
                                continue;
                            var uivalue = taxaCell.Value;
                            decimal decValue;
                            // Parsed with the invariant culture; if parsing fails, decValue stays
                            // 0.
                            decimal.TryParse(uivalue, NumberStyles.Number, CultureInfo.InvariantCulture, out decValue);
                            // Compared at five decimals. Stored 12.345671 against current
                            // 12.345674 both round to 12.34567, so nothing changes. Stored
                            // 12.34568 against 12.34567 differ, so the checklist is reset.
                            if (comment.CheckListValidated
                                    && (Math.Round(comment.ValueWhenSet, 5) != Math.Round(decValue, 5))
                               )
                            {
                                Console.WriteLine(comment.ItemName + ":" + comment.GroupName + ":a]=" + comment.ValueWhenSet.ToString() +
                                                  " != b]=" + decValue.ToString());
                                // Every item is reset, not just one, so the whole checklist has to
                                // be validated again.
                                foreach (var ch in checklist)
                                {
                                    ch.Validated = false;
                                }
                                comment.UpdateCheckList(checklist);
                                changed = true;
                            }
                        }
                        else
                        {
                            noLocationIDs.Add(comment.ID);
                        }
                    }
                    if (changed)
                        SaveComment(comment);

                }


                // Deletion is deferred because commentItems is being enumerated above. Each pass
                // deletes on the server, then removes the first local item with that ID, scanning
                // backward.
                foreach (var id in noLocationIDs)
                {
                    DeleteComment(id);
                    for (int lp = commentItems.Count - 1; lp >= 0; lp--)
                    {
                        if (commentItems[lp].ID == id)
                        {
                            commentItems.RemoveAt(lp);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Exceptions from any workbook are swallowed so the remaining workbooks still get the
            /// selection.
            /// </summary>
            public void SyncSelectionToSheet(string cellName)
            {
                foreach (var link in BooksLinked)
                {
                    try
                    {
                        link.SelectCellByName(cellName);
                    }
                    catch
                    {
                    }
                }
            }

            #region Helper Classes for the library
            /// <summary>
            /// Returns the first registration with this exact grid instance, or null.
            /// </summary>
            public GridRegistationDef GetGridLinkDefByGrid(OneClickEditSpanningDataGridView grid)
            {
                foreach (var tgrid in GridsLinked)
                {
                    if (grid == tgrid.ScreenGrid)
                    {
                        return tgrid;
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns the first registration whose WindowName matches, or null.
            /// </summary>
            public GridRegistationDef GetGridLinkDefByCommentType(string strTypeName)
            {
                foreach (var tgrid in GridsLinked)
                {
                    if (tgrid.WindowName == strTypeName)
                    {
                        return tgrid;
                    }
                }
                return null;
            }

            private void SelectTemplateCell(OneClickEditSpanningDataGridView grid, AddressTable addressTable, CommentItemDto itemDto)
            {
                // Skipped while the grid is mid-redraw. The external-selection flag is set only
                // around this programmatic move.
                if (!grid.Redrawing)
                {
                    grid.BeginRedraw();
                    SelectingExternalCell = true;

                    Point coordinate = addressTable.GetXYByItemDefinition(itemDto);
                    if (coordinate.X != -1)
                    {
                        DataGridViewCell cell = grid.Rows[coordinate.Y].Cells[coordinate.X];
                        cell.Selected = true;
                        grid.CurrentCell = cell;
                        // Scrolls so the selected cell becomes visible.
                        if (!cell.Visible)
                        {
                            grid.FirstDisplayedCell = cell;
                        }
                    }

                    grid.EndRedraw();
                    SelectingExternalCell = false;
                }
            }

            #endregion 
        }

        /// <summary>
        /// Does nothing when no UIs are loaded for the period.
        /// </summary>
        public static void RebindUIsForPeriod(int taxPeriodId)
        {
            if (LoadedUIs.ContainsKey(taxPeriodId))
            {
                foreach (var comment in LoadedUIs[taxPeriodId])
                {
                    comment.RebindDataSource();
                }
            }
        }

        /// <summary>
        /// Loads the lookup lazily, filters on screen, group, column and flags, then narrows by
        /// sequence number and column group. Each narrowing is used only if it leaves at least one
        /// match.
        /// </summary>
        public static string GetSystemTemplateCommentText(string screenCode, string groupCode, string columnKey, string columnGroupKey, int seqNo, SystemCommentFlags flags)
        {
            var functionResult = "";
            int columnValue;

            if (SystemTemplateCommentsTextLookup == null)
                LoadSystemTemplateCommentsTextLookup();

            // columnKey must be numeric text for this conversion.
            columnValue = Convert.ToInt32(columnKey);
            // With a column of zero or below and no flags, non-ITL screens blank both keys to
            // reach generic entries. Example: screen "ABC" with column "-5" looks up "" and "".
            // ITL screens blank them only for -102.
            if (columnValue <= 0 && flags == 0)
            {
                if (screenCode != "ITL")
                {
                    columnKey = "";
                    screenCode = ""; ;
                }
                else if (columnValue == -102)
                {
                    columnKey = "";
                    screenCode = "";
                }
            }


            IEnumerable<SystemTemplateInfoLookupDto> results;
            results = SystemTemplateCommentsTextLookup.Where(x => x.ScreenCode == screenCode &&
                                                                  x.GroupCode == groupCode &&
                                                                  x.ColumnKey == columnKey &&
                                                                  x.Flags == flags);

            // A negative seqNo skips this step, and a single match is never narrowed.
            if (seqNo >= 0)
            {
                if (results.Count() > 1)
                {
                    var filteredResult = results.Where(x => x.SeqNo == seqNo);

                    if (filteredResult.Count() > 0)
                        results = filteredResult;
                }
            }

            var colGrpResults = new List<SystemTemplateInfoLookupDto>();
            if (columnGroupKey.Length > 0)
            {
                foreach (var result in results)
                {
                    if (result.ColumnGroupKey == columnGroupKey)
                    {
                        colGrpResults.Add(result);
                    }
                }
            }

            if (colGrpResults.Count != 0)
            {
                results = colGrpResults;
            }

            // Takes the first remaining match in lookup order, or returns the empty string when
            // none match.
            if (results.Count() != 0)
                functionResult = results.First().Text;

            return functionResult;
        }

        public static void UpdateCommentAnchorAddress(CommentItemDto comment)
        {
            // Workbook comments are not anchored in any grid address table. Here the grid is
            // matched on CalculationType rather than CalculationTypeName.
            PeriodPoolDefinition LibraryDefinition = LoadedLibraries[comment.TaxPeriodID];
            if (comment.CalculationType != "Workbook")
            {
                GridRegistationDef registrationDef = LibraryDefinition.GetGridLinkDefByCommentType(comment.CalculationType);
                registrationDef.addressTable.AddOrUpdateCommentAnchor(comment);
            }
        }
        /// <summary>
        /// Workbook comments read their value from the first linked workbook under its lock. Grid
        /// comments read the screen cell, store the item ID, and re-anchor.
        /// </summary>
        public static void SetCommentValue(CommentItemDto comment)
        {
            PeriodPoolDefinition LibraryDefinition = LoadedLibraries[comment.TaxPeriodID];
            if (comment.CalculationType == "Workbook")
            {
                LibraryDefinition.BooksLinked[0].GetSpreadsheetControl().GetLock();
                try
                {
                    var cell = LibraryDefinition.BooksLinked[0].GetSpreadsheetControl().ActiveWorkbook.GetCell(comment.MetaAddress);
                    if (cell.ValueType == SpreadsheetGear.ValueType.Number)
                    {
                        // The "R" round-trip string passes the double's full precision to
                        // decimal.Parse. NumberStyles.Float accepts exponent forms such as 1E-07.
                        comment.ValueWhenSet = decimal.Parse(((double)cell.Value).ToString("R"), NumberStyles.Float);
                    }
                }
                catch (Exception)
                {                        
                }
                finally
                {
                    LibraryDefinition.BooksLinked[0].GetSpreadsheetControl().ReleaseLock();
                }

            }
            else
            {
                GridRegistationDef registrationDef = LibraryDefinition.GetGridLinkDefByCommentType(comment.CalculationType);
                var test = comment.GetNameAddressStamp;
                Point XY = registrationDef.addressTable.GetXYByItemDefinition(comment);
                if (XY.X != -1)
                {
                    var cell = registrationDef.ScreenGrid.Rows[XY.Y].Cells[XY.X];
                    if (cell != null)
                    {
                        var cellTag = cell.Tag as CellTag;
                        decimal value;
                        // Parsed with the current culture; text that does not parse stores 0.
                        decimal.TryParse(cell.Value.ToString(), out value);
                        comment.ValueWhenSet = value;
                        var test2 = cellTag.ItemID;
                        if (test2 != null)
                        {
                            // The tag holds a boxed long, so it is unboxed to long before
                            // narrowing to int; a direct int cast would throw.
                            comment.ItemID = (int)(long)test2;
                        }


                        // The anchor is refreshed with the new value and item ID, then the grid is
                        // invalidated so the change is repainted.
                        registrationDef.addressTable.AddOrUpdateCommentAnchor(comment);
                        registrationDef.ScreenGrid.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the comment's anchor from every linked grid, whatever window the comment belongs
        /// to.
        /// </summary>
        public static void ClearCommentAddressAnchors(CommentItemDto comment)
        {
            PeriodPoolDefinition LibraryDefinition = LoadedLibraries[comment.TaxPeriodID];
            foreach (GridRegistationDef registrationDef in LibraryDefinition.GridsLinked)
            {
                registrationDef.addressTable.RemoveCommentAnchor(comment);
            }
        }
    }
}
