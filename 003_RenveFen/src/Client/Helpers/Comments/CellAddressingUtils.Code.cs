/*
 * Keeps an address table for a data grid, built from three kinds of entry: column group headings,
 * column headings, and one address box per grid cell keyed by that cell object. The table is
 * filled with AddColumnGroup, AddColumnAddress and AddCellAddress, then MarryColumns must run.
 * MarryColumns copies each column's group and key onto the cell boxes, and AddCellAddress never
 * sets these. Comments are then found by matching item name, group name, column key, column group
 * key and, when given, section. A matched comment is stored in that cell box's AttachedComments
 * list, which GetCommentsByXY reads back.
 */
#region Using
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities;
using DevExpress.XtraBars.Docking2010;
using static RenveFen.Utilities.Comments.CellAddressingUtils;
#endregion

namespace RenveFen.Client.Helpers.Comments
{
    public class AddressTable
    {
        /// <summary>
        /// Column heading boxes in insertion order. GetColumnByXY returns the first one that
        /// matches, so order matters when headings overlap.
        /// </summary>
        public List<CellAddressBox> Columns = new List<CellAddressBox>();
        /// <summary>
        /// Group headings that span several columns. They are matched by position, and the deepest
        /// matching group wins.
        /// </summary>
        public List<ColumnGroupDef> ColumnGroups = new List<ColumnGroupDef>();
        /// <summary>
        /// Keyed by the grid cell object itself. Lookups by position scan all values instead.
        /// </summary>
        public Dictionary<DataGridViewCell, CellAddressBox> Cells = new Dictionary<DataGridViewCell, CellAddressBox>();

        /// <summary>
        /// Only appends the group, with no check for an existing group at the same position.
        /// </summary>
        public void AddColumnGroup(string groupName, string groupKey, int col, int row, int span, string section)
        {
            var newColumnGroupDef = new CellAddressingUtils.ColumnGroupDef
            {
                GroupName = groupName,
                GroupKey = groupKey,
                ColIndex = col,
                RowIndex = row,
                ColSpan = span,
                Section = section
            };

            this.ColumnGroups.Add(newColumnGroupDef);
        }

        /// <summary>
        /// The row comes before the column in the parameter list, the reverse of the object
        /// initializer below.
        /// </summary>
        public void AddColumnAddress(string section, string columnKey, string columnName, string dataid, int row, int col, bool isIncomeCat, bool isMine, bool IsGold, string IncomeCatID = "")
        {
            var newColumnAddress = new CellAddressBox()
            {
                ColumnKey = columnKey,
                ColumnName = columnName,
                
                CurrentColumnIndex = col,
                CurrentRowIndex = row,
                ItemKey = dataid,
                IsIncomeCategory = isIncomeCat,
                IsGoldMine = IsGold,
                IsMiningIncome = isMine,
                Section = section,
                IncomeCategoryID = IncomeCatID,
            };
            this.Columns.Add(newColumnAddress);
        }

        /// <summary>
        /// Takes the row and column indexes from the grid cell at call time. If the grid is later
        /// re-sorted or rows are inserted, the stored indexes can drift from the cell's real
        /// position.
        /// </summary>
        public CellAddressingUtils.CellAddressBox AddCellAddress(DataGridViewCell gridCell, string rowKey, string dataid, string section, string group, string groupName, string itemName, string cellType, string groupLookupCode, string cellMetaData, bool ReadOnly)
        {
            var addressCell = new CellAddressingUtils.CellAddressBox()
            {
                CurrentColumnIndex = gridCell.ColumnIndex,
                CurrentRowIndex = gridCell.RowIndex,
                GroupID = group,
                ItemKey = dataid,
                ItemName = itemName,
                GroupName = groupName,
                GroupCode = groupLookupCode,
                CellTypeName = cellType,
                Section = section,
                IsReadOnly = ReadOnly,
                RowKey = rowKey,
                CellMetaData = cellMetaData,
                ForDatagrid = gridCell.DataGridView
            };

            // Dictionary.Add throws on a cell already present, and the catch ignores it. The first
            // box stays in the table, and the new box is returned without being stored.
            try
            {
                this.Cells.Add(gridCell, addressCell);
            }
            catch
            {
            }

            return addressCell;
        }

        /// <summary>
        /// Collects every group whose heading row lies above the given row and whose span covers
        /// the column. Among those, it keeps the one with the largest RowIndex, and ties keep the
        /// earliest added. Example: groups at row 0 over columns 0 to 5 and at row 1 over columns 2
        /// to 3, queried at row 3 column 2; both match and the row 1 group is returned.
        /// </summary>
        public CellAddressingUtils.ColumnGroupDef GetColumnGroupDefByXY(int row, int col)
        {
            List<CellAddressingUtils.ColumnGroupDef> cols = new List<CellAddressingUtils.ColumnGroupDef>();
            CellAddressingUtils.ColumnGroupDef returnGroup;
            foreach (CellAddressingUtils.ColumnGroupDef aCol in this.ColumnGroups)
            {
                // A group covers heading rows below its own row and its ColSpan columns from
                // ColIndex on. For example, ColIndex 2 with ColSpan 3 matches columns 2 to 4.
                if (row > aCol.RowIndex && col >= aCol.ColIndex && col < aCol.ColIndex + aCol.ColSpan)
                {
                    cols.Add(aCol);
                }
            }
            if (cols.Count == 0)
            {
                return null;
            }
            else
            {
                returnGroup = cols[0];
                for (int i = 1; i < cols.Count; i++)
                {
                    if (cols[i].RowIndex > returnGroup.RowIndex) returnGroup = cols[i];
                }
                return returnGroup;
            }
        }


        /// <summary>
        /// Same selection as GetColumnGroupDefByXY, but returns the group name, or an empty string
        /// when nothing matches.
        /// </summary>
        public string GetColumnGroupNameByXY(int row, int col)
        {
            List<CellAddressingUtils.ColumnGroupDef> cols = new List<CellAddressingUtils.ColumnGroupDef>();
            CellAddressingUtils.ColumnGroupDef returnGroup;
            foreach (CellAddressingUtils.ColumnGroupDef aCol in this.ColumnGroups)
            {
                if (row > aCol.RowIndex && col >= aCol.ColIndex && col < aCol.ColIndex + aCol.ColSpan)
                {
                    cols.Add(aCol);
                }
            }
            if (cols.Count == 0)
            {
                return "";
            }
            else
            {
                returnGroup = cols[0];
                for (int i = 1; i < cols.Count; i++)
                {
                    if (cols[i].RowIndex > returnGroup.RowIndex) returnGroup = cols[i];
                }
                return returnGroup.GroupName;
            }
        }

        /// <summary>
        /// Same selection again, returning the group key, or an empty string when nothing matches.
        /// </summary>
        public string GetColumnGroupKeyByXY(int row, int col)
        {
            List<CellAddressingUtils.ColumnGroupDef> cols = new List<CellAddressingUtils.ColumnGroupDef>();
            CellAddressingUtils.ColumnGroupDef returnGroup;
            foreach (CellAddressingUtils.ColumnGroupDef aCol in this.ColumnGroups)
            {
                if (row > aCol.RowIndex && col >= aCol.ColIndex && col < aCol.ColIndex + aCol.ColSpan)
                {
                    cols.Add(aCol);
                }
            }
            if (cols.Count == 0)
            {
                return "";
            }
            else
            {
                returnGroup = cols[0];
                for (int i = 1; i < cols.Count; i++)
                {
                    if (cols[i].RowIndex > returnGroup.RowIndex) returnGroup = cols[i];
                }
                return returnGroup.GroupKey;
            }
        }

        /// <summary>
        /// Returns the first column heading on this column whose row is above the given row, in
        /// insertion order. Unlike the group lookups, it does not prefer the deepest heading.
        /// </summary>
        public CellAddressingUtils.CellAddressBox GetColumnByXY(int row, int col)
        {
            foreach (CellAddressingUtils.CellAddressBox aCol in this.Columns)
            {
                if (row > aCol.CurrentRowIndex && col == aCol.CurrentColumnIndex)

                    return aCol;
            }
            return null;
        }

        public CellAddressBox GetCellAddressByGridCell(DataGridViewCell viewCell)
        {
            // Lookup is by cell reference, so an equal-looking cell from another grid will not
            // match.
            if (this.Cells.ContainsKey(viewCell)) return this.Cells[viewCell];
            return null;
        }

        /// <summary>
        /// Linear scan over all cell boxes, returning the first one at exactly this row and column.
        /// </summary>
        public CellAddressBox GetCellAddressBoxByXY(int row, int col)
        {
            foreach (CellAddressingUtils.CellAddressBox addressBox in Cells.Values)
            {
                if (row== addressBox.CurrentRowIndex && col == addressBox.CurrentColumnIndex) return addressBox;
            }
            return null;
        }

        public DataGridViewCell GetUICellByAddress(CellAddressingUtils.CellAddressBox addressBox)
        {
            foreach (KeyValuePair<DataGridViewCell, CellAddressingUtils.CellAddressBox> addressPair in this.Cells)
            {
                // Matching is left to IsAddressEqual rather than to the dictionary key.
                if (addressPair.Value.IsAddressEqual(addressBox))
                {
                    return addressPair.Key;
                }
            }
            return null;
        }

        #region Comment

        /// <summary>
        /// Returns a Point with X as the column and Y as the row, or (-1, -1) when no cell matches.
        /// The first match in dictionary order wins.
        /// </summary>
        public Point GetXYByItemDefinition(CommentItemDto itemDto)
        {
            Point returnPoint = new Point(-1, -1);

            // With an empty section, the section is not compared at all, so a cell in any section
            // can match.
            if (itemDto.Section.Length > 0)
            {
                foreach (KeyValuePair<DataGridViewCell, CellAddressingUtils.CellAddressBox> addressPair in this.Cells)
                {
                    if (addressPair.Value.ItemName == itemDto.ItemName && addressPair.Value.GroupName == itemDto.GroupName && addressPair.Value.ColumnKey == itemDto.ColumnKey && addressPair.Value.ColumnGroupKey == itemDto.ColumnGroupKey && addressPair.Value.Section == itemDto.Section)
                    {
                        returnPoint = new Point(addressPair.Value.CurrentColumnIndex, addressPair.Value.CurrentRowIndex);
                        break;
                    }
                }
            }
            else
            {
                // Because ColumnKey and ColumnGroupKey are part of the match, this only finds
                // cells after MarryColumns has filled them in.
                foreach (KeyValuePair<DataGridViewCell, CellAddressingUtils.CellAddressBox> addressPair in this.Cells)
                {
                    if (addressPair.Value.ItemName == itemDto.ItemName && addressPair.Value.GroupName == itemDto.GroupName && addressPair.Value.ColumnKey == itemDto.ColumnKey && addressPair.Value.ColumnGroupKey == itemDto.ColumnGroupKey)
                    {
                        returnPoint = new Point(addressPair.Value.CurrentColumnIndex, addressPair.Value.CurrentRowIndex);
                        break;
                    }
                }
            }

            return returnPoint;
        }

        public void AddOrUpdateCommentAnchor(CommentItemDto comment)
        {
            Point result = this.GetXYByItemDefinition(comment);

            // A result in column 0 or row 0 fails this test, the same as the (-1, -1) no-match
            // result, so the comment is not anchored.
            if (result.X > 0 && result.Y > 0)
            {
                // Y (row) goes first and X (column) second, matching this method's parameter
                // order.
                CellAddressBox cellBox = this.GetCellAddressBoxByXY(result.Y, result.X);
                // Walks backwards so that RemoveAt does not shift unvisited entries. Every earlier
                // copy with this ID is removed, so the Add below replaces the comment rather than
                // duplicating it.
                for (int index = cellBox.AttachedComments.Count - 1; index >= 0; index--)
                {
                    if (cellBox.AttachedComments[index].ID == comment.ID)
                    {
                        cellBox.AttachedComments.RemoveAt(index);
                    }
                }
                cellBox.AttachedComments.Add(comment);
            }
        }

        public void RemoveCommentAnchor(CommentItemDto comment)
        {
            Point result = this.GetXYByItemDefinition(comment);

            if (result.X > 0 && result.Y > 0)
            {
                // Same lookup as AddOrUpdateCommentAnchor. All attached comments with this ID are
                // dropped and nothing is added.
                CellAddressBox cellBox = this.GetCellAddressBoxByXY(result.Y, result.X);
                for (int index = cellBox.AttachedComments.Count - 1; index >= 0; index--)
                {
                    if (cellBox.AttachedComments[index].ID == comment.ID)
                    {
                        cellBox.AttachedComments.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Adds without first removing entries that share an ID. Calling this twice with the same
        /// list attaches each comment twice; AddOrUpdateCommentAnchor replaces instead.
        /// </summary>
        public void AnchorComments(List<CommentItemDto> comments)
        {
            foreach (CommentItemDto itemDto in comments)
            {
                Point result = GetXYByItemDefinition(itemDto);

                if (result.X > 0 && result.Y > 0)
                {
                    CellAddressBox cellBox = GetCellAddressBoxByXY(result.Y, result.X);
                    cellBox.AttachedComments.Add(itemDto);
                }
            }
        }

        /// <summary>
        /// Takes the column first and the row second, unlike the other position lookups here.
        /// Comments from every box at that position are combined.
        /// </summary>
        public List<CommentItemDto> GetCommentsByXY(int column, int row)
        {
            List<CommentItemDto> returnList = new List<CommentItemDto>();
            foreach (var pair in this.Cells)
            {
                if (pair.Value.CurrentColumnIndex == column && pair.Value.CurrentRowIndex == row)
                {
                    returnList.AddRange(pair.Value.AttachedComments);                  
                }
            }
            return returnList;
        }

        /// <summary>
        /// The first pass gives each column heading its group. The second pass copies the heading's
        /// name, key and group onto each cell below it. The passes must run in this order, because
        /// the second reads what the first wrote.
        /// </summary>
        public void MarryColumns()
        {
            foreach (CellAddressingUtils.CellAddressBox cell in this.Columns)
            {
                CellAddressingUtils.ColumnGroupDef def = this.GetColumnGroupDefByXY(cell.CurrentRowIndex, cell.CurrentColumnIndex);
                if (def != null)
                {
                    // Columns with no covering group keep whatever group values they already had.
                    cell.ColumnGroup = def.GroupName;
                    cell.ColumnGroupKey = def.GroupKey;
                }
            }

            foreach (KeyValuePair<DataGridViewCell, CellAddressingUtils.CellAddressBox> editCell in this.Cells)
            {
                // Row and column come from the cell box. A heading matches only if it sits above
                // the cell on the same column.
                CellAddressingUtils.CellAddressBox colCell = this.GetColumnByXY(editCell.Value.CurrentRowIndex, editCell.Value.CurrentColumnIndex);
                if (colCell != null)
                {
                    editCell.Value.ColumnGroup = colCell.ColumnGroup;
                    editCell.Value.ColumnGroupKey = colCell.ColumnGroupKey;
                    editCell.Value.ColumnName = colCell.ColumnName;
                    editCell.Value.ColumnKey = colCell.ColumnKey;
                }
            }
        }
        #endregion
    }
}
