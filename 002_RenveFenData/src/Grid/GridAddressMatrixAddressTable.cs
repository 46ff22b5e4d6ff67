/*
 * Maps a spreadsheet grid's cells to their logical positions, meaning the item, group, column and
 * column group each one belongs to. Header columns, column-group spans and data cells are
 * registered separately through the Add methods. MarryColumns then links them by coordinates:
 * groups go onto header columns, and header column details are copied onto each data cell. The
 * lookup methods answer coordinate, cell and predicate queries against these three collections.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using static RenveFen.Utilities.Comments.CellAddressingUtils;

namespace RenveFen.Data.Grid
{
    public class GridAddressMatrixAddressTable
    {
        /// <summary>
        /// Header column entries, each placed at the row and column where its header sits.
        /// </summary>
        public List<CellAddressBox> Columns = new List<CellAddressBox>();
        /// <summary>
        /// Group spans across header columns, searched in insertion order so the first match wins.
        /// </summary>
        public List<ColumnGroupDef> ColumnGroups = new List<ColumnGroupDef>();
        /// <summary>
        /// Keyed by the grid Cell object, so adding the same cell twice makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<Cell, CellAddressBox> Cells = new Dictionary<Cell, CellAddressBox>();

        public void AddColumnGroup(string groupName, string groupKey, int col, int row, int span)
        {
            var groupDef = new ColumnGroupDef
            {
                GroupName = groupName,
                GroupKey = groupKey,
                ColIndex = col,
                RowIndex = row,
                ColSpan = span
            };
            ColumnGroups.Add(groupDef);
        }

        public void AddColumnAddress(string columnKey, string columnName, string dataid, int row, int col, bool isIncome, bool isMine, bool IsGold, string section)
        {
            var cab = new CellAddressBox
            {
                ColumnKey = columnKey,
                ColumnName = columnName,
                CurrentColumnIndex = col,
                CurrentRowIndex = row,
                ItemKey = dataid,
                IsIncomeCategory = isIncome,
                IsGoldMine = IsGold,
                IsMiningIncome = isMine,
                Section = section
            };
            Columns.Add(cab);
        }

        public void AddCellAddress(Cell gridCell, string dataid, string group, string groupName, string itemName, string cellType, int rowIndex, string section)
        {
            var cab = new CellAddressBox
            {
                CurrentColumnIndex = gridCell.ColumnIndex,
                CurrentRowIndex = rowIndex,
                GroupID = group,
                ItemKey = dataid,
                ItemName = itemName,
                GroupName = groupName,
                CellTypeName = cellType,
                Section = section
            };
            Cells.Add(gridCell, cab);
        }

        /// <summary>
        /// A column matches only when the queried row lies strictly below its header row. For
        /// example, a header at row 2, column 5 matches row 7, column 5, but not row 2 itself.
        /// </summary>
        public CellAddressBox GetColumnByXY(int row, int col)
        {
            var res = (from x in Columns
                       where row > x.CurrentRowIndex &&
                             col == x.CurrentColumnIndex
                       select x).FirstOrDefault();

            return res;
        }

        /// <summary>
        /// A group covers columns ColIndex up to ColIndex+ColSpan-1 and rows strictly below its
        /// RowIndex. With ColIndex 3 and span 4, columns 3 to 6 match. With no match, both strings
        /// are empty rather than null.
        /// </summary>
        public Tuple<string, string> GetColumnGroupNameByXY(int row, int col)
        {
            var res = (from x in ColumnGroups
                       where row > x.RowIndex
                       && col >= x.ColIndex
                       && col < x.ColIndex + x.ColSpan
                       select new Tuple<string, string>(x.GroupName, x.GroupKey)).FirstOrDefault();

            return res ?? new Tuple<string, string>("", "");
        }

        /// <summary>
        /// Uses the same span test as GetColumnGroupNameByXY but returns only the key, or an empty
        /// string when no group matches.
        /// </summary>
        public string GetColumnGroupKeyByXY(int row, int col)
        {
            foreach (var x in ColumnGroups)
            {
                if (row > x.RowIndex
                    && col >= x.ColIndex
                    && col < x.ColIndex + x.ColSpan)
                {
                    return x.GroupKey;
                }
            }

            return "";
        }

        /// <summary>
        /// Takes column first, then row, unlike the XY lookups above. It scans every cell linearly.
        /// </summary>
        public CellAddressBox GetCellAddressByGridXY(int col, int row)
        {
            var res = Cells.Values.FirstOrDefault(x => x.CurrentColumnIndex == col && x.CurrentRowIndex == row);
            return res;
        }

        /// <summary>
        /// Returns null for a cell that was never registered through AddCellAddress.
        /// </summary>
        public CellAddressBox GetCellAddressByGridCell(Cell viewCell)
        {
            if (Cells.ContainsKey(viewCell))
            {
                var res = Cells[viewCell];
                return res;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The LINQ query is deferred, so the predicate runs when the result is enumerated and sees
        /// the Cells contents at that time.
        /// </summary>
        public IEnumerable<Cell> GetCellsByPredicate(Func<CellAddressBox, bool> predicate)
        {
            var res = Cells.Where(x => predicate(x.Value)).Select(x => x.Key);
            return res;
        }

        public IEnumerable<CellAddressBox> GetCellAddressBoxesByPredicate(Func<CellAddressBox, bool> predicate)
        {
            var res = Cells.Where(x => predicate(x.Value)).Select(x => x.Value);
            return res;
        }

        /// <summary>
        /// Compares the dto's column keys through ToString against the stored strings. X is the
        /// column and Y is the row, and (-1,-1) means no cell matched.
        /// </summary>
        public Point GetXYByItemDefinition(CommentItemDto itemDto)
        {
            var res = new Point(-1, -1);
            foreach (KeyValuePair<Cell, CellAddressBox> cp in Cells)
            {
                if (cp.Value.ItemName == itemDto.ItemName
                    && cp.Value.GroupName == itemDto.GroupName
                    && cp.Value.ColumnKey == itemDto.ColumnKey.ToString()
                    && cp.Value.ColumnGroupKey == itemDto.ColumnGroupKey.ToString()
                    && cp.Value.Section == itemDto.Section
                   )
                {
                    res = new Point(cp.Value.CurrentColumnIndex, cp.Value.CurrentRowIndex);
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Should run after every group, column and cell has been added, because only entries
        /// present at this point get linked.
        /// </summary>
        public void MarryColumns()
        {
            foreach (var cell in this.Columns)
            {
                // Looks up the group by the header's own position, so a group must sit on a row
                // above the header to apply.
                var gn = GetColumnGroupNameByXY(cell.CurrentRowIndex, cell.CurrentColumnIndex);

                // A header with no matching group keeps whatever group values it already had.
                if (gn.Item1 != "")
                {
                    cell.ColumnGroup = gn.Item1;
                    cell.ColumnGroupKey = gn.Item2;
                }
            }

            // Runs after the group pass so that the copied ColumnGroup and ColumnGroupKey are
            // already filled in.
            foreach (var cv in Cells)
            {
                var caab = GetColumnByXY(cv.Value.CurrentRowIndex, cv.Value.CurrentColumnIndex);

                if (caab != null)
                {
                    cv.Value.ColumnName = caab.ColumnName;
                    cv.Value.ColumnKey = caab.ColumnKey;
                    cv.Value.ColumnGroup = caab.ColumnGroup;
                    cv.Value.ColumnGroupKey = caab.ColumnGroupKey;
                }
            }
        }
    }
}
