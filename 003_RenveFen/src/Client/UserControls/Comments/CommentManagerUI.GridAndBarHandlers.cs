/*
 * Reacts to edits and toolbar actions in the comment manager's main grid and its checklist grid.
 * Ticking or clearing validation updates who modified the checklist items and then either sets the
 * comment's value or refreshes its anchor address. Saved comments are then written through
 * CommentsController, while workbook comments are only marked modified and pushed to their linked
 * workbooks. The handlers share _filteredDataSource, which every handler indexes with the grid's
 * data-source row index, and _emptyEditor, which Load creates before the grid asks for cell
 * editors. Toolbar toggles rebuild the grid by calling RebindDataSource.
 */
using RenveFen.Tracer.Serilog.Aspects;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.RichEdit.Export.Rtf;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities.Comments;

namespace RenveFen.Client.UserControls.Comments
{
   public partial class CommentManagerUI : XtraUserControl
   {
      /// <summary>
      /// Handles edits in the checklist grid, which holds the items of the comment focused in the
      /// main grid; the comment row is therefore taken from the main grid's focused row, not from
      /// e.RowHandle.
      /// </summary>
      [Trace(TraceLevel.Verbose)]
      private void gridViewCheckList_CellValueChanged(object sender, CellValueChangedEventArgs e)
      {
         if (e.Column.FieldName == "Validated")
         {
            var row = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
            // The checklist is copied into a new list before it is handed to UpdateCheckList. The
            // index is mapped through GetDataSourceRowIndex so that a sorted checklist grid still
            // updates the right item.
            var upd = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);
            var idx = gridViewCheckList.GetDataSourceRowIndex(e.RowHandle);

            // A checked item records the current user and sets the comment's value; an unchecked
            // item clears the modifier and refreshes the anchor address instead.
            if ((bool)e.Value == true)
            {
               upd[idx].SetModifiedBy(Program.CurrentUser.ID);
               CommentsController.SetCommentValue(row);
            }
            else
            {
               upd[idx].ClearModifiedBy();
               CommentsController.UpdateCommentAnchorAddress(row);
            }


            row.UpdateCheckList(upd);
            // The wait cursor covers only the save. The row is refreshed so its edited state shows
            // at once.
            this.UseWaitCursor = true;
            CommentsController.SaveComment(row);
            gridView.RefreshRow(e.RowHandle);
            this.UseWaitCursor = false;
         }

         // A notes edit saves the checklist unchanged and leaves the modifier alone.
         if (e.Column.FieldName == "Notes")
         {
            var row = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
            var upd = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);

            row.UpdateCheckList(upd);
            this.UseWaitCursor = true;
            CommentsController.SaveComment(row);
            this.UseWaitCursor = false;
         }
      }

      /// <summary>
      /// Ticking the main grid's validate cell marks every checklist item with that state at once.
      /// Unlike the checklist grid, clearing it still stamps the current user as modifier.
      /// </summary>
      [Trace(TraceLevel.Verbose)]
      private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
      {
         if (e.Column == colValidate)
         {
            var row = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
            var checkList = row.GetChecklist();
            if ((bool)e.Value == true)
            {
               foreach (var item in checkList)
               {
                  item.SetModifiedBy(Program.CurrentUser.ID);
                  item.Validated = true;
               }

               row.UpdateCheckList(checkList);
               CommentsController.SetCommentValue(row);

            }
            else
            {
               foreach (var item in checkList)
               {
                  item.SetModifiedBy(Program.CurrentUser.ID);
                  item.Validated = false;
               }

               row.UpdateCheckList(checkList);
               CommentsController.UpdateCommentAnchorAddress(row);
               // Unvalidating repaints the template grids of the library loaded for the row's
               // TaxPeriodID.
               CommentsController.LoadedLibraries[row.TaxPeriodID].RepaintRenveFenTemplateGrids(row);
            }

            // Workbook comments are not saved here; they are flagged modified and pushed to linked
            // workbooks. Every other calculation type is saved directly.
            if (row.CalculationType == "Workbook")
            {
               row.IsWorkbookCommentModified = true;
               CommentsController.UpdateAndRepaintLinkedWorkbooks(row);
               CommentsController.SetWorkbookToModifiedState(row, true);
            }
            if (row.CalculationType != "Workbook")
            {
               CommentsController.SaveComment(row);
            }

            // With filter-to-cell on, rows are rebuilt after each change so the list matches the
            // current filter.
            if (barCheckFilterToCell.Checked == true)
            {
               RebindDataSource();
            }
         }
      }

      /// <summary>
      /// Posting the editor while the value is changing commits the checkbox at once.
      /// CellValueChanged then fires on the click rather than when the cell loses focus.
      /// </summary>
      [Trace(TraceLevel.Verbose)]
      private void gridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
      {
         if (e.Column == colValidate)
         {
            gridView.PostEditor();
         }
      }

      /// <summary>
      /// Negative row handles (group rows and similar) are skipped so that GetDataSourceRowIndex is
      /// only used for data rows.
      /// </summary>
      [Trace(TraceLevel.Verbose)]
      private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
      {
         if (e.RowHandle >= 0)
         {
            if (e.Column.Caption == "Validated")
            {
               // A comment with no checklist items gets the button-less, read-only editor, so no
               // validate checkbox appears for it.
               if (_filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)].GetChecklist().Count <= 0)
               {
                  e.RepositoryItem = _emptyEditor;
               }               
            }
         }
      }

      [Trace(TraceLevel.Verbose)]
      private void CommentManagerUI_Load(object sender, EventArgs e)
      {
         // The empty editor must exist before the grid asks for cell editors. It is added to the
         // grid's repository items so the grid can use it.
         _emptyEditor = new RepositoryItemButtonEdit();
         _emptyEditor.Buttons.Clear();
         _emptyEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
         this.gridControl.RepositoryItems.Add(_emptyEditor);
         this.rileUserLookup.DataSource = CommentsController.UserNameLookup;
         buildNoOptionsMessage();
      }

      [Trace(TraceLevel.Verbose)]
      private void gridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
      {
      }

      [Trace(TraceLevel.Verbose)]
      private void barButtonEditSCLookup_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
      {
         // The lookup editor opens modeless and is not tracked after Show.
         var f = new EditSystemTemplateInfoLookup();
         f.Show();
      }

      /// <summary>
      /// Toggling the filter changes which comments qualify, so the grid's rows are rebuilt.
      /// </summary>
      [Trace(TraceLevel.Verbose)]
      private void barCheckFilterToCell_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
      {
         RebindDataSource();
      }

      [Trace(TraceLevel.Verbose)]
      private void barCheckShowSystemComments_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
      {
         RebindDataSource();
      }

      [Trace(TraceLevel.Verbose)]
      private void barButtonDeleteItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
      {
         // Deletion takes one of two paths. Stored comments (ID greater than zero) are deleted
         // through the controller after confirmation. Unsaved workbook comments with ID -1 are
         // only removed from the local list. Any other row is left untouched.
         if (gridView.FocusedRowHandle >= 0)
         {
            var row = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
            if (row.ID > 0)
            {
               if (MessageBox.Show("Delete focused comment? This can not be undone. Are you sure?", "Delete Comment:", MessageBoxButtons.OKCancel) == DialogResult.OK)
               {
                  // Local state changes only when the controller reports success: anchors are
                  // cleared, the row is removed, the grid is rebound and the grids are repainted.
                  if (CommentsController.DeleteComment(row.ID) == true)
                  {
                     CommentsController.ClearCommentAddressAnchors(row);
                     _comments.commentItems.Remove(row);
                     RebindDataSource();
                     _comments.RepaintGrids();
                  }
               }
            }
            else
            {
               if (row.CalculationType == "Workbook")
               {
                  if (MessageBox.Show("Delete focused workbook comment? This can not be undone. Are you sure?", "Delete Comment:", MessageBoxButtons.OKCancel) == DialogResult.OK)
                  {
                     if (row.ID == -1) // only if its a workbook comment
                     {
                        _comments.commentItems.Remove(row);
                        RebindDataSource();
                        // The linked workbooks refresh their highlights so the removed comment's
                        // marking can be redrawn.
                        if (_comments.BooksLinked.Count > 0)
                        {
                           foreach (WorkbookControl wb in _comments.BooksLinked)
                           {
                              wb.AddNewHighlights();
                           }
                        }
                     }
                  }
               }
            }
         }
      }

      [Trace(TraceLevel.Verbose)]
      private void gridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
      {
         // Group names sort by each comment's Sequence rather than by text; for example, Sequence
         // 3 against Sequence 5 gives -1, so group 3 comes first.
         if (e.Column == colGroupName)
         {
            // List-source indexes are turned into row handles so the underlying CommentItemDto
            // objects can be fetched.
            CommentItemDto c1 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex1)) as CommentItemDto;
            CommentItemDto c2 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex2)) as CommentItemDto;

            // If either row is not a CommentItemDto, the first is treated as smaller.
            if (c1 == null || c2 == null)
            {
               e.Result = -1;
               e.Handled = true;
               return;
            }
            if (c1.Sequence > c2.Sequence)
            {
               e.Result = 1;
            }
            if (c1.Sequence < c2.Sequence)
            {
               e.Result = -1;
            }
            if (c1.Sequence == c2.Sequence)
            {
               e.Result = 0;
            }
            e.Handled = true;
            return;
         }

         // Other sorted columns compare the field text with String.Compare. The grid reverses the
         // result for descending order.
         if (e.Column.SortOrder != DevExpress.Data.ColumnSortOrder.None)
         {
            CommentItemDto c1 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex1)) as CommentItemDto;
            CommentItemDto c2 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex2)) as CommentItemDto;
            string s1 = c1.GetFieldStringByName(e.Column.FieldName);
            string s2 = c2.GetFieldStringByName(e.Column.FieldName);
            // String.Compare places a null field value before any non-null value.
            e.Result = String.Compare(s1, s2);
            e.Handled = true;
         }
      }
   }
}
