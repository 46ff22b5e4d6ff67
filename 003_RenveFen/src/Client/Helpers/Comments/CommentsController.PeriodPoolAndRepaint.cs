/*
 * Looks up system template comment text and sends per-comment actions to the PeriodPoolDefinition
 * that LoadedLibraries holds under the comment's TaxPeriodID. Comments whose CalculationType is
 * "Workbook" go to the linked workbooks, and all other comments go to the grid registration for
 * their calculation type and its address table. PeriodPoolDefinition keeps one tax period's
 * comment list, its registered grids and workbooks, and a highlight state in which setting one
 * form clears the other two. It fetches comments from the server, but no more often than every
 * three seconds, and carries negative-ID comments across a refresh. Each time a grid is
 * registered, its address table is rebuilt, comments are anchored to it and, depending on the
 * calculation options, values are re-checked or checklists are marked validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using static RenveFen.Utilities.Comments.CommentItemDto;
using static RenveFen.Utilities.Comments.CellAddressingUtils;

namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// Narrows the lookup in stages: a base match, then an optional row-sequence filter, then
        /// an optional column-group filter, and returns the first survivor's Text. columnKey must
        /// be an integer string, because Convert.ToInt32 throws on other text.
        /// </summary>
        public static string GetSystemTemplateCommentText(string screenCode, string groupCode, string columnKey, string columnGroupKey, int seqNo, SystemCommentFlags flags)
        {
            // The lookup is loaded lazily on first use and then reused for later calls.
            if (SystemTemplateCommentsTextLookup == null)
            {
                LoadSystemTemplateCommentsTextLookup();
            }

            string result = "";
            int tColumnKey = Convert.ToInt32(columnKey);
            IEnumerable<SystemTemplateInfoLookupDto> tSearchResult;

            // A positive column key or any flag needs an exact match on both. The key is compared
            // in its re-stringified form, so "007" matches entries stored as "7".
            if ((tColumnKey > 0) || (flags != SystemCommentFlags.None))
            {
                tSearchResult = SystemTemplateCommentsTextLookup.Where(x => x.ScreenCode == screenCode && x.GroupCode == groupCode && x.ColumnKey == tColumnKey.ToString() && x.FlagData == flags);

            }
            else
            {
                // With a key of zero or less and no flags, non-CTL screens match only group-level
                // entries, which have a null ColumnKey and no flags.
                if (screenCode != "CTL")
                {
                    tSearchResult = SystemTemplateCommentsTextLookup.Where(x => x.ScreenCode == screenCode && x.GroupCode == groupCode && x.ColumnKey == null && x.FlagData == SystemCommentFlags.None);
                }
                else
                {
                    // On the CTL screen, a key of -102 picks entries whose text contains "-102",
                    // and every other non-positive key picks the remaining entries in the group.
                    if (tColumnKey == -102)
                    {
                        tSearchResult = SystemTemplateCommentsTextLookup.Where(x => x.ScreenCode == screenCode && x.GroupCode == groupCode && x.Text.Contains("-102"));
                    }
                    else
                    {
                        tSearchResult = SystemTemplateCommentsTextLookup.Where(x => x.ScreenCode == screenCode && x.GroupCode == groupCode && !(x.Text.Contains("-102")));
                    }
                }
            }

            // The sequence only narrows the result when there is more than one match and at least
            // one match carries that RowSequence. For example, with seqNo 2 and three matches of
            // which one has RowSequence "2", only that one is kept. With no such match, all three
            // stay.
            if ((seqNo >= 0) && (tSearchResult.Count() > 1))
            {
                // multiple results - apply sequence if there are sequence results
                var tMultiResult = tSearchResult.Where(x => x.RowSequence == seqNo.ToString());
                if (tMultiResult.Count() != 0)
                {
                    tSearchResult = tMultiResult;
                }
            }

            List<SystemTemplateInfoLookupDto> tColumnResult = new List<SystemTemplateInfoLookupDto>();
            // The column-group filter works like the sequence filter: a non-empty key that matches
            // nothing leaves the earlier result unchanged.
            if (columnGroupKey.Length > 0)
            {
                foreach (var comment in tSearchResult)
                {
                    if (comment.ColumnGroupKey == columnGroupKey)
                        tColumnResult.Add(comment);
                }
            }
            if (tColumnResult.Count != 0)
            {
                tSearchResult = tColumnResult;
            }

            // Returns an empty string when nothing matched.
            if (tSearchResult.Count() != 0)
            {
                result = tSearchResult.First().Text;
            }

            return result;
        }

        /// <summary>
        /// Workbook comments have no grid address table, so only grid comments are re-anchored
        /// here.
        /// </summary>
        public static void UpdateCommentAnchorAddress(CommentItemDto comment)
        {
            var tPeriodPoolDef = LoadedLibraries[comment.TaxPeriodID];
            if (comment.CalculationType != @"Workbook")
                tPeriodPoolDef.GetGridLinkDefByCommentType(comment.CalculationType).addressTable.AddOrUpdateCommentAnchor(comment);
        }

        /// <summary>
        /// Does nothing for non-workbook comments. Grid repaints go through
        /// RepaintRenveFenTemplateGrids instead.
        /// </summary>
        public static void UpdateAndRepaintLinkedWorkbooks(CommentItemDto comment)
        {
            if (comment.CalculationType == "Workbook")
            {
                var tPeriodPoolDef = LoadedLibraries[comment.TaxPeriodID];
                tPeriodPoolDef.UpdateAndRepaintLinkedWorkbookCells(comment);
            }
        }

        public static void SetWorkbookToModifiedState(CommentItemDto comment, bool newState)
        {
            if (comment.CalculationType == "Workbook")
            {
                var tPeriodPoolDef = LoadedLibraries[comment.TaxPeriodID];
                tPeriodPoolDef.SetLinkedWorkbookModifiedStatusStatus(comment, newState);
            }
        }

        /// <summary>
        /// Stores in ValueWhenSet the value currently shown at the comment's location. For workbook
        /// comments this is the cell at MetaAddress, and for grid comments it is the grid cell the
        /// address table resolves.
        /// </summary>
        public static void SetCommentValue(CommentItemDto comment)
        {
            var tPeriodPoolDef = LoadedLibraries[comment.TaxPeriodID];


            if (comment.CalculationType == "Workbook")
            {
                try
                {
                    // Only the first linked workbook is read. Any exception, including one from an
                    // empty BooksLinked, is swallowed, and ValueWhenSet stays as it was.
                    var tWorkbook = tPeriodPoolDef.BooksLinked[0].GetSpreadsheetControl().ActiveWorkbook;
                    var tTargetCell = WorkbookUtils.GetCell(tWorkbook, comment.MetaAddress);
                    // Non-numeric cells leave ValueWhenSet untouched. Doubles pass through the
                    // round-trip "R" format before decimal parsing, so 12.5 becomes "12.5" and
                    // then 12.5m.
                    if (tTargetCell.Value is double tNumericValue)
                        comment.ValueWhenSet = decimal.Parse(tNumericValue.ToString("R"),
                            System.Globalization.NumberStyles.Float);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                var tGridReg = tPeriodPoolDef.GetGridLinkDefByCommentType(comment.CalculationType);

                var tComment = comment.GetNameAddressStamp;

                Point tPoint = tGridReg.addressTable.GetXYByItemDefinition(comment);
                // An X of -1 means the address table found no cell for this comment.
                if (tPoint.X != -1)
                {
                    var tCell = tGridReg.ScreenGrid.Rows[tPoint.Y].Cells[tPoint.X];
                    if (tCell != null)
                    {
                        var tCellTag = tCell.Tag as CellTag;
                        // A cell value that does not parse as a decimal stores 0.
                        decimal.TryParse(tCell.Value.ToString(), out decimal tValue);
                        comment.ValueWhenSet = tValue;
                        var tTestID = tCellTag.ItemID;
                        // ItemID is copied only when the cell tag carries one, so an existing
                        // comment ItemID is not overwritten with nothing.
                        if (tTestID != null)
                            comment.ItemID = (int)tCellTag.ItemID;
                        // The anchor is re-registered after ItemID may have changed, and the grid
                        // is then invalidated so it repaints with the comment marker.
                        tGridReg.addressTable.AddOrUpdateCommentAnchor(comment);
                        tGridReg.ScreenGrid.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// The anchor is removed from every linked grid of the period, whatever the comment's
        /// calculation type.
        /// </summary>
        public static void ClearCommentAddressAnchors(CommentItemDto comment)
        {
            var tPeriodPoolDef = LoadedLibraries[comment.TaxPeriodID];
            foreach (var tGridReg in tPeriodPoolDef.GridsLinked)
                tGridReg.addressTable.RemoveCommentAnchor(comment);
        }

        public partial class PeriodPoolDefinition
        {
            public int TaxPeriodId;


            public List<GridRegistationDef> GridsLinked = new List<GridRegistationDef>();

            public List<WorkbookControl> BooksLinked = new List<WorkbookControl>();

            /// <summary>
            /// Replaced by a new BindingList on each refresh, so anything bound to the old list
            /// must rebind when DataSourceRefreshed fires.
            /// </summary>
            public BindingList<CommentItemDto> commentItems;

            /// <summary>
            /// Used by the three-second throttle in ReloadCache and RefreshPeriodComments.
            /// </summary>
            public DateTime LibraryLastRefreshed = DateTime.MinValue;

            /// <summary>
            /// At most one of these three highlight forms is set at a time, because each setter
            /// clears the other two before raising HighlightItemChange.
            /// </summary>
            private CellAddressBox _highlightAddress;
            private string _highlightSheetCell = "";
            private List<int> _highlightIDs;

            public event EventHandler HighlightItemChange;
            public event EventHandler HighlightSheetCellChange;

            public CellAddressBox HighlightItemAddress
            {
                get { return _highlightAddress; }
                set
                {
                    _highlightSheetCell = "";
                    _highlightIDs = null;
                    _highlightAddress = value;
                    if (HighlightItemChange != null)
                        HighlightItemChange(this, EventArgs.Empty);
                }
            }
            /// <summary>
            /// Setting a sheet cell also raises HighlightItemChange, so a single handler covers all
            /// three highlight forms.
            /// </summary>
            public string HighlightSheetCell
            {
                get { return _highlightSheetCell; }
                set
                {
                    _highlightAddress = null;
                    _highlightIDs = null;
                    _highlightSheetCell = value;
                    if (HighlightItemChange != null)
                        HighlightItemChange(this, EventArgs.Empty);
                }
            }

            public List<int> HighlightItemIDs
            {
                get { return _highlightIDs; }
                set
                {
                    _highlightSheetCell = "";
                    _highlightAddress = null;
                    _highlightIDs = value;
                    if (HighlightItemChange != null)
                        HighlightItemChange(this, EventArgs.Empty);
                }
            }

            public object CalculationOptions { get; set; }

            public bool SelectingExternalCell = false;

            public event EventHandler DataSourceRefreshed;


            /// <summary>
            /// Comments are fetched at construction. No workbook is linked yet, so the worksheet
            /// list sent to the server is empty.
            /// </summary>
            public PeriodPoolDefinition(int taxPeriodId, object calcOptions)
            {
                this.TaxPeriodId = taxPeriodId;
                this.CalculationOptions = calcOptions;
                RefreshPeriodComments();
            }

            /// <summary>
            /// Within three seconds of the last refresh this returns without clearing anything.
            /// Otherwise the list is cleared first, so RefreshPeriodComments finds no negative-ID
            /// comments to carry over and drops them.
            /// </summary>
            public void ReloadCache()
            {
                if ((DateTime.Now - LibraryLastRefreshed).TotalSeconds < 3) return; // no need to retrieve records we just got them.
                commentItems = null;
                RefreshPeriodComments();

            }

            public void RefreshPeriodComments()
            {
                // For example, a call 1.5 seconds after the previous refresh returns immediately
                // and leaves the current list and the event untouched.
                if ((DateTime.Now - LibraryLastRefreshed).TotalSeconds < 3) return; // no need to retrieve records we just got them.
                List<CommentItemDto> tFlowCommentItems = new List<CommentItemDto>();
                // Comments with negative IDs are kept from the old list and appended after the
                // server's list.
                if (commentItems != null)
                    tFlowCommentItems =
                        commentItems.Where(x => x.ID < 0).ToList();
                List<string> tSheetNames = new List<string>();
                // Worksheet names come only from the first linked workbook.
                if (BooksLinked.Count > 0)
                    tSheetNames = WorkbookUtils.GetSheetNames(BooksLinked[0].GetWorkbookDocument());

                var tCommentList = Utils.ServerPostCall<List<CommentItemDto>>("Comments/FetchComments",
                    new Dictionary<string, object>()
                    {
                        { "TaxPeriodID", TaxPeriodId },
                        { "WorkSheetList", tSheetNames},
                    });


                commentItems = new BindingList<CommentItemDto>(tCommentList);
                // The timestamp is set as soon as the server list arrives, before workbook
                // sequences are recomputed and listeners are notified.
                LibraryLastRefreshed = DateTime.Now;
                if (tFlowCommentItems.Count > 0)
                {
                    foreach (var comment in tFlowCommentItems)
                        commentItems.Add(comment);
                }
                HardReSortWorkbookComments();
                DataSourceRefreshed?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Sets each workbook comment's Sequence to the index of the worksheet named by its
            /// GroupName, so workbook comments sort by sheet order. Comments whose sheet no longer
            /// exists keep their old Sequence.
            /// </summary>
            public void HardReSortWorkbookComments()
            {
                if (BooksLinked.Count > 0)
                {
                    var tWorkbook = BooksLinked[0].wbMain.ActiveWorkbook;

                    var tWorkbookComments = commentItems.Where(x => x.CalculationType == @"Workbook").ToList();

                    foreach (var comment in tWorkbookComments.ToList())
                    {
                        if (tWorkbook.Worksheets[comment.GroupName] != null)
                        {
                            int tIndex = tWorkbook.Worksheets[comment.GroupName].Index;
                            comment.Sequence = tIndex;
                        }
                    }
                }
            }

            /// <summary>
            /// A null item selects nothing, and grids without an address table are skipped.
            /// </summary>
            public void SyncSelectionToGrid(CommentItemDto itemDto)
            {
                foreach (var tGridLink in this.GridsLinked)
                {
                    if ((itemDto != null) && (tGridLink.addressTable != null))
                        SelectTemplateCell(tGridLink.ScreenGrid, tGridLink.addressTable, itemDto);
                }
            }

            /// <summary>
            /// The grid must be added to GridsLinked before the rebuild, because
            /// RebuildAddressTable finds the registration by grid reference.
            /// </summary>
            public void RegisterGrid(OneClickEditSpanningDataGridView grid, string windowName, string windowType, Grid gridData, XmlDataControl xmlDataControl)
            {
                GridRegistationDef tNewID = new GridRegistationDef(windowName, windowType, grid, gridData, xmlDataControl);
                GridsLinked.Add(tNewID);
                RebuildAddressTable(grid, gridData);
            }

            /// <summary>
            /// Refresh repaints at once, and Invalidate queues a further paint.
            /// </summary>
            public void RepaintGrids()
            {
                foreach (var tGrid in this.GridsLinked)
                {
                    tGrid.ScreenGrid.Refresh();
                    tGrid.ScreenGrid.Invalidate();
                }
            }

            public void UpdateAndRepaintLinkedWorkbookCells(CommentItemDto comment)
            {
                foreach (var tBook in this.BooksLinked)
                {
                    // Re Color Cell
                    tBook.InvokeCommentCellRefresh(comment);
                }
            }

            /// <summary>
            /// Every linked workbook receives the same state, whichever comment is passed.
            /// </summary>
            public void SetLinkedWorkbookModifiedStatusStatus(CommentItemDto comment, bool newState)
            {
                foreach (var tBook in this.BooksLinked)
                {
                    tBook.SetWorkbookModifiedStatusFromExternalSource(newState);
                }
            }

            /// <summary>
            /// Only grids whose WindowName equals the comment's CalculationTypeName are repainted.
            /// </summary>
            public void RepaintRenveFenTemplateGrids(CommentItemDto comment)
            {
                foreach (var tGridReg in this.GridsLinked)
                {
                    if (tGridReg.WindowName == comment.CalculationTypeName)
                    {
                        tGridReg.ScreenGrid.Refresh();
                        tGridReg.ScreenGrid.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Every registration that holds this grid gets a fresh AddressTable. Only comments
            /// whose template type and window name both match that registration are anchored to it.
            /// </summary>
            public void RebuildAddressTable(OneClickEditSpanningDataGridView grid, Grid gridData)
            {

                foreach (GridRegistationDef tGrid in this.GridsLinked)
                {
                    if (grid == tGrid.ScreenGrid)
                    {
                        tGrid.RenveFenGrid = gridData;
                        tGrid.addressTable = new AddressTable();
                        tGrid.BuildAddressTable();
                        List<CommentItemDto> tFilteredComments = new List<CommentItemDto>();
                        tFilteredComments.AddRange(commentItems.Where(x => (x.CalculationType == tGrid.TemplateType && x.CalculationTypeName == tGrid.WindowName)).ToList());
                        tGrid.addressTable.AnchorComments(tFilteredComments);

                        // The state lives on BaseCalcOptions, so CfcCalcOptions is read too.
                        // Editable calculations that are not approved re-check comment
                        // values; approved read-only ones have their old checklists marked
                        // validated.
                        BaseCalcOptions calcOptions = (BaseCalcOptions)this.CalculationOptions;
                        // Editable calculations that are not approved, and read-only approved
                        // ones, each take one branch. The other two combinations run neither
                        // branch.
                        if (calcOptions.Editable && calcOptions.State != "Approved")
                            RefreshCommentValueValidation(tGrid);
                        if (!calcOptions.Editable && calcOptions.State == "Approved")
                            TryParseLegacyComments(tGrid);
                    }
                }
            }

            /// <summary>
            /// Each unvalidated checklist item is marked validated. A comment is saved only when at
            /// least one item changed, so later runs on the same comments make no further saves.
            /// </summary>
            public void TryParseLegacyComments(GridRegistationDef gridRegistration)
            {
                var tValidateComments = commentItems.Where(x => (x.CalculationType == gridRegistration.TemplateType && x.CalculationTypeName == gridRegistration.WindowName));
                foreach (var itemDto in tValidateComments)
                {
                    List<CheckListItemDef> tItems = itemDto.GetChecklist();
                    if (tItems.Count > 0)
                    {
                        var tUpdated = false;
                        foreach (var item in tItems)
                        {
                            if (!item.Validated)
                            {
                                tUpdated = true;
                                item.Validated = true;
                            }
                        }
                        if (tUpdated)
                        {
                            itemDto.UpdateCheckList(tItems);
                            CommentsController.SaveComment(itemDto);
                        }
                    }
                }
            }
        }
    }
}
