using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Calcs;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Data.Sheet;
using RenveFen.Data.Sheet.XMLModel;
using RenveFen.Data.Sheet.XMLModel.Attributes;
using RenveFen.Data.Sheet.XMLModel.TemplateInfo;
using RenveFen.Data.Transients.InternalData;
using RenveFen.Data.Worksheets;
using RenveFen.Forms.Comments;
using RenveFen.Forms.Grid;
using RenveFen.Forms.Sheet;
using RenveFen.Forms.Sheet.UI;
using RenveFen.Helpers.CalcAudits;
using RenveFen.Helpers.Comments.Templated;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Sheets.Spreadsheetgear;
using RenveFen.Helpers.Sheets.SpreadsheetGear;
using RenveFen.Logic.Managers.Calculations;
using RenveFen.Logic.Managers.Comparisons;
using RenveFen.Logic.Managers.DataMigration;
using RenveFen.Logic.Messaging;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Comments;
using RenveFen.UserControls.Gridview;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.SharedUtils;
using Exception = System.Exception;

namespace RenveFen.Helpers.Comments
{
    public static partial class CommentsController
    {
        //This function creates a new comment, adds it to the library list. It does not save it to the database
        //   that is controlled elsewhere.
        public static CommentItemDto CreateNewComment(int taxPeriodId, object calcOptions, string section,
            int? groupId, string groupName, int? calcItemId, int? itemId, string itemName, int? columnId,
            string columnName,
            string columnKey, string columnGroupName, string columnGroupKey, decimal itemValue, string commentText,
            string commentType, string calcType, string calculationState, string sourceType, string metaAddress,
            List<CommentItemDto.CheckListItemDef> checkList, bool commentRollsForward)
        {
            //First insure the library is loaded for the taxperiodId
            CheckLibraryLoaded(taxPeriodId, calcOptions, calcType);

            // An ID of -1 marks a comment that has not been saved yet.
            CommentItemDto item = new CommentItemDto
            {
                TaxPeriodID = taxPeriodId,
                CalculationGroupID = groupId,
                CalculationItemID = calcItemId,
                ItemID = itemId,
                ColumnID = columnId,
                ColumnName = columnName,
                ColumnKey = columnKey,
                ColumnGroupName = columnGroupName,
                ColumnGroupKey = columnGroupKey,
                CalculationType = calcType,
                ValueWhenSet = itemValue,
                Comment = commentText,
                ID = -1,
                CommentType = commentType,
                GroupName = groupName,
                ItemName = itemName,
                DateCreated = DateTime.Now,
                CalculationState = calculationState,
                SourceType = sourceType,
                MetaAddress = metaAddress
            };

            item.UpdateCheckList(checkList);

            item.RollForward = commentRollsForward;
            item.Section = section;

            item.CreatedByUserID = Program.CurrentUser.ID;

            // CheckLibraryLoaded above must have created the entry for taxPeriodId, or this
            // indexer throws. The item is kept only in memory until SaveComment is called.
            LoadedLibraries[taxPeriodId].commentItems.Add(item);

            return item;
        }

        public static void AddManagerTab(int taxPeriodId, object calcOptions)
        {
            //We do this here to ensure the key has a List<> ready to use.
            if (!LoadedUIs.ContainsKey(taxPeriodId))
            {
                // The list must exist before the Add further down, which indexes LoadedUIs
                // directly.
                LoadedUIs.Add(taxPeriodId, new List<CommentManagerUI>());
            }

            //Compute a coarse title for the group
            string title = (calcOptions as GeneralCalcOptions).Title;
            // The title must contain a '[' before a ']'. If '[' is missing, startBr is -1 and the
            // substring starts at 0; if ']' is missing or comes first, the length is negative and
            // Substring throws. For example, "Prov [2023 Q1]" gives startBr 5, endBr 13 and title
            // "2023 Q1".
            int startBr = title.IndexOf('[');
            int endBr = title.IndexOf(']');
            title = title.Substring(startBr + 1, endBr - startBr - 1);

            //I'm comfortable at this point with the assumption we need to reload the
            //  manager tab UI so I can pass the taxperiod Id
            var commentManager = new CommentManagerUI();
            commentManager.CalcOptions = calcOptions;
            commentManager.GetComments(taxPeriodId);
            commentManager.Text = "Information: " + title;

            //Add the document hosting our tree list view to the Document Manager 
            var tabbedDoc = Program.MainTCForm.AddDocument(commentManager, true);

            //LIT: the Manager tracks the manager forms
            LoadedUIs[taxPeriodId].Add(commentManager);

            //We'll need this to clean it up when the window is disposed
            tabbedDoc.Tag = Tuple.Create(taxPeriodId, calcOptions);
            // The Tag set just above is read back in tabbedDoc_Disposed as a Tuple<int, object>,
            // so the two must keep the same shape or the cast yields null and the handler throws.
            tabbedDoc.Disposed += tabbedDoc_Disposed;
        }

        //This is caught by an event assigned to the tabbedDoc when it's creaed.
        //  this method knows (through the tag) the id of the function and thus
        //  can remove it.
        private static void tabbedDoc_Disposed(object sender, EventArgs e)
        {
            var baseDoc = sender as DevExpress.XtraBars.Docking2010.Views.BaseDocument;
            // The item comes out of the list by reference, so the control must be the same
            // CommentManagerUI instance that AddManagerTab stored.
            RemoveManagerTab((baseDoc.Tag as Tuple<int, object>).Item1, baseDoc.Control as CommentManagerUI);
        }

        //This function removes the comment manager manager from the comment screen. 
        public static void RemoveManagerTab(int taxPeriodId, CommentManagerUI commentManager)
        {
            if (LoadedUIs.ContainsKey(taxPeriodId))
            {
                // A UI that is not in the list is ignored. An empty list stays under its key, so
                // AddManagerTab reuses it.
                LoadedUIs[taxPeriodId].Remove(commentManager);
            }
        }

        //This function reflects selection changes in the CommentManagerUI back
        //  to the associated open grid/sheet. There are two underlying paths,
        //  one for templates and the other for workbooks
        public static void SyncSelectionToDocuments(int taxPeriodId, CommentItemDto item)
        {
            //This is to help keep us from being in a reverse-syncing case.
            SyncingToDocsInternal = true;

            //If it is from a library, we can safely sync to a worksheet
            if (item.TaxPeriodID>0 && LoadedLibraries.ContainsKey(item.TaxPeriodID))
            {
                // The two source types are exact, case-sensitive matches. Any other value syncs
                // nothing for a library-backed item.
                if (item.SourceType == "Template")
                {
                    //For now we assume that any open grid link must be related to the comments
                    //  oddly this could load a tab so in theory we should search the list of tabs for the
                    //  first one matching the desired address before loading a new one.
                    LoadedLibraries[item.TaxPeriodID].SyncSelectionToGrid(item);
                }

                // Only ItemName is passed, so the sheet is located by the item name alone.
                if (item.SourceType == "Workbook")
                {
                    //For now we assume that a workbook will always be open on the desired sheet
                    //  but in fact it would be better to search through all the open sheets
                    //  to find a match first - and use that one if found -
                    LoadedLibraries[item.TaxPeriodID].SyncSelectionToSheet(item.ItemName);
                }
            }

            // A TaxPeriodID of -101 takes a separate path that syncs through the library of the
            // taxPeriodId argument, not the item's own period, so that library must already be
            // loaded or the dictionary lookup throws.
            if (item.TaxPeriodID == -101)
            {
                //For now we assume that any open grid link must be related to the comments
                //  oddly this could load a grid link so in theory we should search the list of grids for the
                //  first one matching the desired address before loading a new one - hmm but it could
                //  also load a tab so in theory we should search the list of tabs for the
                //  first one matching the desired address before loading a new one................
                LoadedLibraries[taxPeriodId].SyncSelectionToGrid(item);
            }

            // The flag is reset only on normal exit; if a sync call throws, it stays true and
            // reverse syncing stays blocked until the next successful call.
            SyncingToDocsInternal = false;
        }

        //This handles changes to the group name of the ITEM in the manager object.
        //  it does NOT handle the name of the group if it's the equivalent of a section header
        //  the name of a section header must be updated in the document
        public static void UpdateGroupName(int taxPeriodId, int groupId, string newName)
        {
            if (LoadedLibraries.ContainsKey(taxPeriodId))
            {
                foreach (CommentItemDto item in LoadedLibraries[taxPeriodId].commentItems)
                {
                    // Every comment whose CalculationGroupID matches is renamed and saved one at a
                    // time. When nothing matches, or the library is not loaded, nothing happens.
                    if (item.CalculationGroupID == groupId)
                    {
                        item.GroupName = newName;
                        SaveComment(item);
                    }
                }
            }
        }

        //This function extracts the calculation triangle names for
        //  a selected cell in a grid view and packages them in one struct.
        public static CellAddressingUtils.CellAddressBox GetTriangleNames(DataGridViewCell uiCell)
        {
            // If the cell's grid is not a OneClickEditSpanningDataGridView, the cast gives null
            // and that null is passed on to the lookup.
            var grid = uiCell.DataGridView as OneClickEditSpanningDataGridView;
            var templateData = GetTaxPeriodDataByGrid(grid);
            GridRegistationDef gridLinkage = templateData.GetGridLinkDefByGrid(grid);

            //This is important because not all grids are registered.
            if (gridLinkage.addressTable == null)
            {
                // A null return means the grid is unregistered, and callers must check for it.
                return null;
            }

            //Get a box full of goodness, including ordinal numbers of the targeted cells..
            var cellAddress = gridLinkage.addressTable.GetCellAddressByGridCell(uiCell);

            return cellAddress;
        }


        //Adds a new comment based on the Published template data - IF the selected cell is eligible
        // for an anchor. This is driven by toolstrip buttons with context description strings for the
        // window name, window type and current tax period state.
        public static void AddTemplatedComment(int taxPeriodId, object calcOptions, string windowName, string windowType,
            string stateName, OneClickEditDataGridView grid)
        {
            // At least one cell must be selected, otherwise this indexer throws.
            var cell = grid.SelectedCells[0];

            //If it's hasn't been registered, because it's a weird cell...
            if (cell.Tag != null)
            {
                //Get ready to check it out - based on the possible valid characters (the enum)
                var tag = cell.Tag as CellTag;
                // Cells whose type is not an allowable anchor skip creation, but the reselection
                // at the end still runs for them.
                if (AllowableAnchorTypes.Contains(tag.CellType))
                {
                    //Get the row info and create the audit form
                    var row = grid.Rows[cell.RowIndex].Tag as Row;
                    var commentScreen = new EditComment();

                    //The in-memory proxy for the data on the worksheet...cells and stuff
                    //  has the required names and ordinal numbers
                    CellAddressingUtils.CellAddressBox triangle = GetTriangleNames(cell);

                    if (triangle == null)
                    {
                        MessageBox.Show("Cell Address is not registered, this can be in error or by design.",
                            "Can't create item.");
                        return;
                    }

                    //sigh - the purpose of this is that the first column in the Provision Analysis window
                    //  tends to have the items we would call ItemName. And thus the grid display for the user
                    //  thinks of it as ItemName. Here we have no choice but to hack it.
                    if (windowName == "ProvSummary")
                    {
                        // The row's first cell supplies the item name for this window in place of
                        // the address table's value.
                        triangle.ItemName = row.Cells[0].TagType;
                    }

                    //Load the item info from the underlying address data
                    commentScreen.PrepareNewItemInfo(triangle.GroupName, triangle.ColumnName, triangle.ColumnGroup,
                        triangle.ItemName, "", "Audit Comment", "Template", triangle.CellTypeName,
                        triangle.Section);

                    //And ask the user for a comment.
                    commentScreen.ShowDialog();

                    //If they don't have anything to work with -we don't care to continue
                    if (commentScreen.DialogResult != DialogResult.OK)
                    {
                        return;
                    }

                    //Build the comment info and attempt to post it.
                    var groupName = commentScreen.GroupName;
                    var itemName = commentScreen.ItemName;
                    var colName = commentScreen.ColName;
                    var colGrpName = commentScreen.ColGrpName;
                    var textToPost = commentScreen.TextToPost;
                    var category = commentScreen.Category;

                    //This is a legacy calc audit issue, to support ICalcAudit Imports
                    //  with requests/responses/status changes/corrections/documentation/etc
                    //  this doesn't have much meaning rigt now.. Right now comments are 
                    //  "information, warning and error as the comment type, so this is just
                    //     a 1:1 on calcstate
                    var calculationState = stateName;
                    // "Needs Adjustments" is stored as "New". Every other state passes through
                    // unchanged.
                    if (stateName == "Needs Adjustments") calculationState = "New";
                    // The cell value must parse as a decimal in the current culture, or this
                    // throws after the user has already entered text. An empty or null value fails
                    // here.
                    decimal valueWhenSet = decimal.Parse(cell.Value.ToString());

                    //create the comment in the library
                    var newItem = CreateNewComment(
                        taxPeriodId, calcOptions, commentScreen.Section, row.CalculationGroup, groupName,
                        (int?)row.CalculationItem, (int?)tag.ItemID, itemName, cell.ColumnIndex, colName,
                        triangle.ColumnKey ?? "", colGrpName, triangle.ColumnGroupKey ?? "", valueWhenSet, textToPost, category,
                        windowName, calculationState, windowType, triangle.CellMetaData,
                        new List<CommentItemDto.CheckListItemDef>(commentScreen.checkListData),
                        commentScreen.RollsForward);

                    //Ok, we're semi happy.. let's push it so the next time they see it the comment
                    //  is "persisted"...aka written to the database.
                    SaveComment(newItem);

                    //Add or update the comment anchor.
                    LoadedLibraries[taxPeriodId].GetGridLinkDefByGrid(grid as OneClickEditSpanningDataGridView)
                        .addressTable.AddOrUpdateCommentAnchor(newItem);

                    // Without the invalidate, the grid does not repaint the marker showing that
                    // the comment exists.
                    grid.InvalidateCell(cell);
                }

                //By unselecting first, then reselecting the cell, we give the commentManagerUI
                //  the best chance to see it. If we don't invalidate, we don't see the notation
                //  showing the comment was created.
                cell.DataGridView.ClearSelection();
                // Clearing first and then selecting again raises a selection change even when the
                // same cell was already selected.
                cell.Selected = true;
            }
        }

        //Used when the RENAME ITEM/GROUP toolstrip option is invoked.
        //  Assumes that the selected target of the rename is actually 
        //  the FIRST column (at this point, in every template)
        public static void RenameItemOrGroup(OneClickEditSpanningDataGridView gridView,
            DataGridViewCell cell)
        {
            //Will break out if the grid is from a workbook - otherwise these values will be good.
            var data = GetTaxPeriodDataByGrid(gridView);
        }
        
        //This function returns a list of all the comments associated with a given workbook
        public static List<CommentItemDto> GetCommentsForWorkbook(int taxPeriodId)
        {
            List<CommentItemDto> list = new List<CommentItemDto>();

            if (LoadedLibraries.ContainsKey(taxPeriodId))
            {
                foreach (CommentItemDto item in LoadedLibraries[taxPeriodId].commentItems)
                {
                    // The filter uses CalculationType, which AddTemplatedComment fills with the
                    // window name, not SourceType. The result is a new list, so the library's own
                    // collection is not exposed.
                    if (item.CalculationType == "Workbook")
                    {
                        list.Add(item);
                    }
                }
            }

            // An empty list is returned, never null, when the period has no loaded library.
            return list;
        }
    }
}
