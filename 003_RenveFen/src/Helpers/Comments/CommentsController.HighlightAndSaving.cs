/*
 * Keeps comment highlighting, grid and workbook registration, and comment saving in step with the
 * per-period entries in LoadedLibraries. A selection change on a registered grid is resolved to
 * its tax period and to a cell address through the period's GridsLinked entry, and that address
 * becomes the period's highlight target. The static highlightingChange flag is raised only around
 * each highlight assignment. Unregistering a grid removes it from HostTemplateControls and from
 * its period, and detaches the handlers wired to it. Saving posts each comment to the server and
 * gives unsaved items, marked by ID -1, the ID the server returns.
 */
namespace RenveFen.Helpers.Comments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraSpreadsheet.Services;
    using global::Serilog;
    using Helpers.FormHelpers;
    using Helpers.GridView;
    using Helpers.GridView.CustomControls.DataCache;
    using Logic;
    using RenveFen.Framework;
    using RenveFen.UserControls.Base;
    using RenveFen.UserControls.Calculation;
    using RenveFen.UserControls.Projects;
    using UserControls;
    using UserControls.Utility.Dialogs.Common;
    using UserControls.WorkingPaper.Comments.Models;
    using UserControls.WorkingPaper.Comparitor;

    using Utilities.Comments;
    using Utilities.DTOs.Collections;
    using Utilities.Interface;
    using Utilities.TuplesAndTypes;

    public static partial class CommentsController
    {
        /// <summary>
        /// Handles SelectionChanged for registered grids; sender is cast directly, so it is only
        /// meant to be attached to OneClickEditSpanningDataGridView instances.
        /// </summary>
        private static void Grid_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                var grid =
                    (OneClickEditSpanningDataGridView)
                    sender;

                // With several cells selected, only the first entry of SelectedCells is used for
                // highlighting.
                if (grid.SelectedCells.Count == 0) return;

                var gridCell = grid.SelectedCells[0];

                var taxId =
                    GetTaxPeriodIdByGrid(grid);

                // The period's link entry for this exact grid instance supplies the address table
                // that turns the grid cell into a sheet address.
                var addressData =
                    LoadedLibraries[taxId]
                        .GridsLinked
                        .FirstOrDefault(p => p.ScreenGrid == grid)
                        .addressTable
                        .GetCellAddressByGridCell(gridCell);

                HighlightOrFilterComments(taxId, addressData);
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the highlight target for a period by sheet cell address; an unknown taxPeriodID is
        /// ignored without error.
        /// </summary>
        public static void HighlightOrFilterComments(int taxPeriodID, string sheetCellAddress)
        {
            try
            {
                // highlightingChange is true only while the highlight property is being assigned,
                // so code run during that assignment sees it as true.
                highlightingChange = true;

                if (LoadedLibraries.ContainsKey(taxPeriodID))
                {
                    LoadedLibraries[taxPeriodID].HighlightSheetCell =
                        sheetCellAddress;
                }

                highlightingChange = false;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the string overload, but the target is a CellAddressBox stored in
        /// HighlightItemAddress.
        /// </summary>
        public static void HighlightOrFilterComments(int taxPeriodId,
            CellAddressingUtils.CellAddressBox cellAddress)
        {
            try
            {
                highlightingChange = true;

                if (LoadedLibraries.ContainsKey(taxPeriodId))
                {

                    LoadedLibraries[taxPeriodId].HighlightItemAddress =
                        cellAddress;
                }

                highlightingChange = false;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public static void HighlightOrFilterComments(int taxPeriodId,
            DataGridViewCell gridViewCell)
        {
            try
            {
                highlightingChange = true;

                if (LoadedLibraries.ContainsKey(taxPeriodId))
                {
                    LoadedLibraries[taxPeriodId].GetGridLinkDefByGrid(gridViewCell.
                        DataGridView
                        as OneClickEditSpanningDataGridView);
                }

                highlightingChange = false;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public static void UnRegisterGrid(OneClickEditSpanningDataGridView grid)
        {
            try
            {
                // Taken before the host templates are searched. If the grid belongs to no period,
                // this is -1 and the GridsLinked loop below is skipped once the grid has been
                // removed from its host template list.
                var taxPeriodId =
                    GetTaxPeriodIdByGrid(grid);

                // foundKey stays a default pair unless a match is found, so the found flag, not
                // foundKey, decides whether a removal happens.
                var foundKey =
                    new KeyValuePair<Control,
                        List<OneClickEditSpanningDataGridView>>();
                var found = false;

                foreach (var hostTemplateControl in HostTemplateControls)
                {
                    // The inner break only leaves this loop; the found check below stops the outer
                    // loop, so only the first host list that holds the grid is changed.
                    foreach (var onClickEditSpanningDataGridView in
                        hostTemplateControl.Value)
                    {
                        if (onClickEditSpanningDataGridView == grid)
                        {
                            foundKey =
                                hostTemplateControl;
                            found = true;
                            break;
                        }
                    }

                    if (found) break;
                }

                if (found)
                {
                    foundKey.Value.Remove(grid);
                }

                if (!LoadedLibraries.ContainsKey(taxPeriodId)) return;

                // Walks GridsLinked from the end, reading index i-1; with Count 3 the entries
                // visited are 2, 1, 0. Only the first match is removed before the loop exits.
                for (var i = LoadedLibraries[taxPeriodId].GridsLinked.Count; i >= 1; i--)
                {
                    var gridLinkedItem =
                        LoadedLibraries[taxPeriodId].GridsLinked[i-1];

                    if (gridLinkedItem.ScreenGrid == grid)
                    {
                        // Detaches all four handlers before the link entry is dropped, so the grid
                        // no longer raises selection, value, painting or disposal callbacks into
                        // this controller.
                        gridLinkedItem.ScreenGrid.SelectionChanged -=
                            Grid_SelectionChanged;

                        gridLinkedItem.ScreenGrid.CellValueChanged -=
                            Grid_CellValueChanged;

                        gridLinkedItem.ScreenGrid.CellPainting -=
                            Grid_CellPainting;

                        gridLinkedItem.ScreenGrid.Disposed -=
                            Grid_Disposed;

                        LoadedLibraries[taxPeriodId].GridsLinked.Remove(gridLinkedItem);

                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the workbook from the period's BooksLinked only when the period is loaded and
        /// the list holds that book; otherwise nothing changes.
        /// </summary>
        public static void UnRegisterWorkbook(int taxPeriodId, WorkbookControl book)
        {
            try
            {
                if (LoadedLibraries.ContainsKey(taxPeriodId) &&
                    LoadedLibraries[taxPeriodId].BooksLinked.Contains(book))
                {
                    LoadedLibraries[taxPeriodId].BooksLinked.Remove(book);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches every loaded period's GridsLinked for this grid instance and returns the first
        /// owning period's TaxPeriodId, in the order LoadedLibraries.Values yields them.
        /// </summary>
        public static int GetTaxPeriodIdByGrid(OneClickEditSpanningDataGridView grid)
        {
            try
            {
                foreach (var entry in LoadedLibraries.Values)
                {
                    foreach (var gridRegistationDef in entry.GridsLinked)
                    {
                        if (gridRegistationDef.ScreenGrid == grid)
                        {
                            return entry.TaxPeriodId;
                        }
                    }
                }
                // -1 means no loaded period has the grid registered; callers use it as a key,
                // which ContainsKey checks then reject.
                return -1;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same search as GetTaxPeriodIdByGrid, but returns the whole period entry, or null when
        /// the grid is not registered.
        /// </summary>
        public static PeriodPoolDefinition GetTaxPeriodDataByGrid(OneClickEditSpanningDataGridView grid)
        {
            try
            {
                foreach (var entry in LoadedLibraries.Values)
                {
                    foreach (var gridRegistationDef in entry.GridsLinked)
                    {
                        if (gridRegistationDef.ScreenGrid == grid)
                        {
                            return entry;
                        }
                    }
                }
                return null;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public static PeriodPoolDefinition GetCommentPack(int taxPeriodId,
            object calcOptions)
        {
            try
            {
                // The entry is read by index right after this call, so this only returns when
                // CheckLibraryLoaded leaves an entry for taxPeriodId in LoadedLibraries.
                CommentsController.CheckLibraryLoaded(taxPeriodId, calcOptions, "");
                return LoadedLibraries[taxPeriodId];
            }
            catch (Exception exception)
            {
                throw;
            }
        }


        public static void ReloadComments(int taxPeriodId)
        {
            try
            {
                if (LoadedLibraries.ContainsKey(taxPeriodId))
                {
                    // Periods that are not loaded are skipped, so reloading never loads a new
                    // library.
                    LoadedLibraries[taxPeriodId].RefreshPeriodComments();
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }


        public static void SaveAllUnsavedForPeriod(int taxPeriodId)
        {
            try
            {
                if (LoadedLibraries.ContainsKey(taxPeriodId))
                {
                    // ID -1 marks a comment that has never been saved; for IDs [-1, 12, -1] two
                    // server posts are made and the item with ID 12 is left alone.
                    foreach (var item in LoadedLibraries[taxPeriodId].commentItems)
                    {
                        if (item.ID != -1) continue;
                        CommentsController.SaveComment(item);
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Posts every field of the comment to the Comments/SaveComment endpoint as named
        /// parameters and expects an int back.
        /// </summary>
        public static void SaveComment(CommentItemDto itemDto)
        {
            var itemId =
                0;
            try
            {
                itemId =
                    Utils.ServerPostCall<int>("Comments/SaveComment", new Dictionary<string, object>()
                    {
                        {"TaxPeriodID", itemDto.TaxPeriodID},
                        {"GroupID", itemDto.CalculationGroupID},
                        {"CalcItemID", itemDto.CalculationItemID},
                        {"ItemID", itemDto.ItemID},
                        {"CommentType", itemDto.CommentType},
                        {"Comment", itemDto.Comment},
                        {"CalcType", itemDto.CalculationType},
                        {"GroupName", itemDto.GroupName},
                        {"ItemName", itemDto.ItemName},
                        {"CalculationState", itemDto.CalculationState},
                        {"SourceType", itemDto.SourceType},
                        {"ColID", itemDto.ColumnID},
                        {"ColName", itemDto.ColumnName},
                        {"ColGroup", itemDto.ColumnGroupName},
                        {"ColumnKey", itemDto.ColumnKey},
                        {"ColGroupKey", itemDto.ColumnGroupKey},
                        {"MetaAddress", itemDto.MetaAddress},
                        {"ID", itemDto.ID},
                        {"CheckList", itemDto.WorkflowLog},
                        {"RollForward", itemDto.RollForward},
                        {"ValueWhenSet", itemDto.ValueWhenSet},
                        {"AddressSection", itemDto.Section ?? ""}
                    });

                // Only an unsaved item takes the returned value as its ID; an item that already
                // has an ID keeps it whatever the server returns. If the post throws, the ID stays
                // -1, so a later SaveAllUnsavedForPeriod posts it again.
                if (itemDto.ID == -1)
                {
                    itemDto.ID = itemId;
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
