namespace RenveFen.Client.Helpers.Comments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Utilities.Comments;
using RenveFen.Data.Grid;
using RenveFen.Utilities.WaitOperations;

public static partial class CommentsController
{
    public partial class PeriodPoolDefinition
    {
        // Call when the checklist has already been validated to see if the workbooks caused any changes that
        // means recalculation must happpen before comment is cleared:
        public void RefreshCommentValueValidation(GridRegistationDef gridRegistration)
        {
            // Removals are collected and applied after the loop, because deleting from
            // commentItems while enumerating it would throw.
            List<int> removedItems = new List<int>();
            foreach (CommentItemDto itemDto in commentItems.Where(x => x.CalculationType == gridRegistration.WindowName))
            {
                bool bIsDirty = false;
                var cellXY = gridRegistration.addressTable.GetXYByItemDefinition(itemDto);

                // Check position mutating from insertions/deletions:
                var colKey = gridRegistration.addressTable.GetColumnByXY(cellXY.Y, cellXY.X);       
                // Insertions or deletions can move the column under the same position, so the
                // stored column name follows the current grid column.
                if ((colKey != null) && (itemDto.ColumnName != colKey.ColumnName))
                {
                    itemDto.ColumnName = colKey.ColumnName;
                    bIsDirty = true;
                }
                List<CommentItemDto.CheckListItemDef> checkList = itemDto.GetChecklist();
                if (checkList.Count > 0)
                {
                    // We use the value stored when the checklist was validated for comparison to see if the user has changed the cell
                    // (and must refresh that comment).
                    if (cellXY.X != -1)
                    {
                        // These ones validate the current calculation value to see if we need to invalidate the checklist:
                        var uiCell = gridRegistration.ScreenGrid.Rows[cellXY.Y].Cells[cellXY.X];
                        // A null screen cell stops the whole refresh, so comments after it are
                        // neither checked nor saved, and nothing queued for removal is deleted.
                        if (uiCell == null)
                            return;

                        var tCell = gridRegistration.RenveFenGrid.Rows[uiCell.RowIndex].Cells.FirstOrDefault(x => x.ColumnIndex == uiCell.ColumnIndex);
                        // A missing calculation cell skips only this comment. Any column rename
                        // found above is then not saved.
                        if (tCell == null)
                            continue;
                        string cellCurrentValue = tCell.Value;
                        decimal.TryParse(cellCurrentValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal currentValue);

                        // Checklists are only invalidated when they were validated; values are
                        // compared to 5 decimal places so that rounding noise doesn't unapprove
                        // them. The cell text is parsed as an invariant-culture decimal; text
                        // that isn't numeric counts as 0.
                        if (itemDto.CheckListValidated && Math.Round(itemDto.ValueWhenSet, 5) != Math.Round(currentValue, 5))
                        {
                            Log.Verbose(itemDto.ItemName + ":" + itemDto.GroupName + ":a]=" + itemDto.ValueWhenSet.ToString() + " != b]=" + currentValue.ToString());
                            foreach (CommentItemDto.CheckListItemDef item in checkList)
                            {
                                item.Validated = false;
                            }
                            itemDto.UpdateCheckList(checkList);
                            bIsDirty = true;
                        }
                    }
                    else
                    {
                        // The cell is no longer found in the grid, so the comment is removed below:
                        removedItems.Add(itemDto.ID);
                    }
                }
                // Each changed comment is saved at most once, even when both the column name and
                // the checklist changed.
                if (bIsDirty)
                    SaveComment(itemDto);
            }

            foreach(var item in removedItems)
            {
                CommentsController.DeleteComment(item);
                // Only the first local entry with this ID is removed, after the stored comment is
                // deleted.
                for (int i = commentItems.Count - 1; i >= 0; i--)
                {
                    if (commentItems[i].ID == item)
                    {
                        commentItems.RemoveAt(i);
                        break;
                    }
                }

            }
        }

        public void SyncSelectionToSheet(string cellName)
        {
            foreach (var wrkbook in BooksLinked)
            {
                // Any failure to select a cell in one workbook is ignored, so the other linked
                // workbooks are still synced.
                try
                {
                    wrkbook.SelectWorkbookCellByCommentGUIDorName(cellName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Matches on the grid reference and returns the first link, or null when the grid isn't
        /// registered.
        /// </summary>
        public GridRegistationDef GetGridLinkDefByGrid(OneClickEditSpanningDataGridView grid)
        {
            foreach (var linkDef in GridsLinked)
            {
                if (grid == linkDef.ScreenGrid)
                    return linkDef;
            }
            return null;
        }

        /// <summary>
        /// Comment types are matched to grids by window name, with an exact, case-sensitive
        /// comparison.
        /// </summary>
        public GridRegistationDef GetGridLinkDefByCommentType(string strTypeName)
        {
            foreach (var tGrid in GridsLinked)
            {
                if (tGrid.WindowName == strTypeName)
                    return tGrid;
            }
            return null;
        }

        private void SelectTemplateCell(OneClickEditSpanningDataGridView grid, AddressTable addressTable, CommentItemDto itemDto)
        {
            // Does nothing when a redraw is already in progress, so nested selections don't begin
            // a second redraw.
            if (!grid.Redrawing)
            {
                grid.BeginRedraw();
                // Set while the selection changes and cleared afterwards. If anything in between
                // throws, it stays set and the redraw is never ended.
                SelectingExternalCell = true;

                var cellXY = addressTable.GetXYByItemDefinition(itemDto);
                if (cellXY.X != -1)
                {
                    var cell = grid.Rows[cellXY.Y].Cells[cellXY.X];
                    cell.Selected = true;
                    grid.CurrentCell = cell;
                    // Scrolls only when the cell is hidden, which keeps the user's scroll position
                    // otherwise.
                    if (!cell.Visible)
                        grid.FirstDisplayedCell = cell;

                    CommentsController.CheckCommentAddress(cell, itemDto);
                }
                grid.EndRedraw();

                SelectingExternalCell = false;
            }
        }
    }

    public class colKeyEntry
    {
        public string key { get; set; }
        public string name { get; set; }
    }
}
