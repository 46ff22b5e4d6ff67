/*
 * Keeps per-tax-period comment libraries in the shared LoadedLibraries map and connects them to
 * grids, workbooks, the server and a docked flyout. CreateNewComment adds an item with ID -1 to
 * the period's library without posting it. SaveAllUnsavedForPeriod later sends it through
 * SaveComment, which stores the id the server returns. The flyout is built lazily by
 * CreateFlyoutHolder or ShowCommentsFlyout, and it must exist before AddManagerTab swaps a
 * period's CommentManagerUI, kept in LoadedUIs, into it.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using Newtonsoft.Json;
using RenveFen.Client.Helpers.FlyoutUtils;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;

#endregion

namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        #region Static Methods

        public static void UnRegisterWorkbook(int taxPeriodId, WorkbookControl book)
        {
            // The book is removed only when the period is loaded and the book is linked, so
            // unknown periods or books are ignored.
            if (LoadedLibraries.ContainsKey(taxPeriodId))
                if (LoadedLibraries[taxPeriodId].BooksLinked.Contains(book))
                    LoadedLibraries[taxPeriodId].BooksLinked.Remove(book);
        }

        public static int GetTaxPeriodIdByGrid(OneClickEditSpanningDataGridView grid)
        {
            // Linear scan of every linked grid in every loaded period, matched with ==. The first
            // match wins, and -1 means the grid belongs to no loaded period.
            foreach (var period in LoadedLibraries.Values)
                foreach (var griddef in period.GridsLinked)
                    if (griddef.ScreenGrid == grid)
                        return period.TaxPeriodId;
            return -1;
        }

        public static PeriodPoolDefinition GetTaxPeriodDataByGrid(OneClickEditSpanningDataGridView grid)
        {
            // Same scan as GetTaxPeriodIdByGrid, but returns the whole period definition, or null
            // when nothing matches.
            foreach (var period in LoadedLibraries.Values)
                foreach (var griddef in period.GridsLinked)
                    if (griddef.ScreenGrid == grid)
                        return period;
            return null;
        }

        public static PeriodPoolDefinition GetCommentPack(int taxPeriodId, object calcOptions)
        {
            // Passes an empty calcType. The lookup that follows assumes CheckLibraryLoaded has
            // left an entry for this id.
            CheckLibraryLoaded(taxPeriodId, calcOptions, "");
            return LoadedLibraries[taxPeriodId];
        }

        public static void ReloadComments(int taxPeriodId)
        {
            // Unloaded periods are skipped rather than loaded, so nothing is fetched for them
            // here.
            if (LoadedLibraries.ContainsKey(taxPeriodId)) LoadedLibraries[taxPeriodId].RefreshPeriodComments();
        }

        /// <summary>
        /// A comment is unsaved when it has never reached the server (ID -1) or its workbook text
        /// changed. The modified flag is cleared only after the post returns, so a failed save
        /// leaves the comment marked as unsaved.
        /// </summary>
        public static void SaveAllUnsavedForPeriod(int taxPeriodId)
        {
            if (LoadedLibraries.ContainsKey(taxPeriodId))
                foreach (var itemDto in LoadedLibraries[taxPeriodId].commentItems)
                    if (itemDto.ID == -1 || itemDto.IsWorkbookCommentModified)
                    {
                        // For a new comment, SaveComment writes the server id back into ID, so the
                        // item no longer counts as new on the next pass.
                        SaveComment(itemDto);
                        itemDto.IsWorkbookCommentModified = false;
                    }
        }

        public static void SaveComment(CommentItemDto itemDto)
        {
            // The dictionary keys are the parameter names posted to the server, so renaming one
            // changes what the server receives. WorkflowLog is sent under "CheckList", and a null
            // Section is sent as an empty string. The server returns an int id; it is only kept
            // when the comment was new.
            int newId = Utils.ServerPostCall<int>("Comments/SaveComment", new Dictionary<string, object>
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
            if (itemDto.ID == -1) //the comment is new
                itemDto.ID = newId; //save the newly generated database id to the comment
        }

        public static CommentItemDto CreateNewComment(int taxPeriodId, object calcOptions, string section,
            int? groupId, string groupName,
            int? calcItemId, int? itemId, string itemName,
            int? columnId, string columnName, string columnKey, string columnGroupName, string columnGroupKey,
            decimal itemValue, string commentText,
            string commentType, string calcType, string calculationState, string sourceType,
            string metaAddress, List<CommentItemDto.CheckListItemDef> checkList, bool commentRollsForward,
            int sequence = 0)
        {
            //first make sure the comment library for this period is loaded
            CheckLibraryLoaded(taxPeriodId, calcOptions, calcType);
            //now we create a dto to contain all the properties
            var itemDto = new CommentItemDto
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
                MetaAddress = metaAddress,
                Sequence = sequence
            };

            // The check list, roll-forward flag and section are set after the initializer rather
            // than inside it.
            itemDto.UpdateCheckList(checkList);
            itemDto.RollForward = commentRollsForward;
            itemDto.Section = section;

            // Requires a current user, because its ID is read directly.
            itemDto.CreatedByUserID = Program.CurrentUser.ID;

            // Nothing checks for duplicates, so each call adds another item even when its cell and
            // column match an existing comment.
            LoadedLibraries[taxPeriodId].commentItems.Add(itemDto);

            return itemDto;
        }

        #endregion

        #region Flyout properties
        /// <summary>
        /// Safe to call repeatedly: the placeholder and flyout are created only once. Visibility is
        /// reset to AutoHide and the icon is set again on every call.
        /// </summary>
        public static void CreateFlyoutHolder()
        {
            //check commentManagerUIPlaceHolder control
            if (commentManagerUIPlaceHolder == null) commentManagerUIPlaceHolder = new CommentManagerUI();
            //disable placeholder
            commentManagerUIPlaceHolder.Enabled = false;

            //check CommentManagerFlyout
            if (CommentManagerFlyout == null)
                CommentManagerFlyout = RenveFenToolWindowManager.CreateNewFlyout(commentManagerUIPlaceHolder, "Comment Manager:");

            //set initial visibility
            CommentManagerFlyout.Visibility = DockVisibility.AutoHide;
            RenveFenToolWindowManager.SetFlyoutIcon(commentManagerUIPlaceHolder, Client.Helpers.WBHighlights.RenveFenCellGFX.CommentValidCellBitmap12);
        }

        public static void ShowCommentsFlyout()
        {
            if (CommentManagerFlyout == null) CreateFlyoutHolder();
            // The second null check stops Show from running if creating the holder left the flyout
            // unset.
            if (CommentManagerFlyout != null) CommentManagerFlyout.Show();
        }

        #region Tax Provision Calculations
        public static void AddManagerTab(int taxPeriodId, object calcOptions)
        {
            if (AllowMultipleCommentWindows || LoadedUIs.Count == 0) //allow multple comment windows, or don't but nothing has been created yet
            {
                // The header text is whatever sits between the first '[' and the first ']' of the
                // options title. For example, "Provision [FY Q4] draft" gives "FY Q4". The title
                // lives on BaseCalcOptions, so CfcCalcOptions is read too; both brackets must be
                // present, ']' after '['.
                var title = (calcOptions as BaseCalcOptions).Title;
                var st = title.IndexOf('[');
                var ed = title.IndexOf(']');
                // A missing bracket makes IndexOf return -1. For example, with no ']' the length
                // becomes -1 - st - 1, which is negative, and Substring throws.
                title = title.Substring(st + 1, ed - st - 1);
                
                // The first call for a period creates its list and one manager that loads the
                // period's comments.
                if (!LoadedUIs.ContainsKey(taxPeriodId))
                {
                    LoadedUIs.Add(taxPeriodId, new List<CommentManagerUI>());
                    var newTabControl = new CommentManagerUI {CalcOptions = calcOptions};
                    newTabControl.GetComments(taxPeriodId);
                    newTabControl.Text = "RenveFen Comments: ";
                    newTabControl.SetControlHeaderText(title);
                    newTabControl.UnlockWindow();
                    LoadedUIs[taxPeriodId].Add(newTabControl);
                }

                // replace the current tab, if there isn't one create a new one
                CommentManagerUI activeTab;
                // The period always has an entry by now, so the first manager in its list is
                // reused, and the list never holds more than one per period through this path.
                if (LoadedUIs.ContainsKey(taxPeriodId)) activeTab = LoadedUIs[taxPeriodId][0]; // don't maintain multiple uis
                else
                {
                    activeTab = new CommentManagerUI {CalcOptions = calcOptions};
                    activeTab.GetComments(taxPeriodId);
                    activeTab.Text = "RenveFen Comments: ";
                    activeTab.SetControlHeaderText(title);
                    activeTab.UnlockWindow();
                    LoadedUIs[taxPeriodId].Add(activeTab);
                }

                // CommentManagerFlyout is used without a null check, so CreateFlyoutHolder or
                // ShowCommentsFlyout must have run first. Layout on both controls is suspended
                // while the manager is swapped in and its header and unlock state are reapplied,
                // then resumed in reverse order.
                CommentManagerFlyout.SuspendLayout();
                activeTab.SuspendLayout();
                RenveFenToolWindowManager.SwapControl(CommentManagerFlyout, activeTab, "RenveFen Comments: ");
                // Setting the header again after the swap gives a reused manager the current
                // options' title, not only the title it was created with.
                activeTab.SetControlHeaderText(title);
                activeTab.UnlockWindow();
                activeTab.ResumeLayout();
                CommentManagerFlyout.ResumeLayout();
            }
        }

        private static void tabbedDoc_Disposed(object sender, EventArgs e)
        {
            // Expects the document's Tag to be a Tuple<int, object> holding the period id. A
            // Control that is not a CommentManagerUI reaches RemoveManagerTab as null.
            var doc = sender as BaseDocument;
            RemoveManagerTab((doc.Tag as Tuple<int, object>).Item1, doc.Control as CommentManagerUI);
        }
        #endregion

        #endregion
    }
}
