/*
 * Holds per-cell metadata as a plain mutable object with a cell type, an optional item ID, an
 * optional grid cell and a span parent column index, filled in through the constructors or the
 * properties.
 */
using DevExpress.Spreadsheet;

using dx = DevExpress.Spreadsheet;

namespace RenveFen.Data
{
    public class CellTag
    {
        private CellType _CellType;
        private long? _ItemID;
        private RenveFen.Data.Grid.Cell _Cell;
        private int _SpanParentColumnIndex;

        public CellType CellType { get => _CellType; set => _CellType = value;}
        public long? ItemID { get => _ItemID; set => _ItemID = value; }

        public RenveFen.Data.Grid.Cell Cell { get => _Cell; set => _Cell = value; }
        public int SpanParentColumnIndex { get => _SpanParentColumnIndex; set => _SpanParentColumnIndex = value; }
        public CellTag()
        {

        }
        /// <summary>
        /// Leaves SpanParentColumnIndex at 0, so callers that need another value must set the
        /// property after construction.
        /// </summary>
        public CellTag(CellType cellType, long? itemID, RenveFen.Data.Grid.Cell cell = null)
        {
            CellType = cellType;
            ItemID = itemID;
            Cell = cell;
        }
    }
}
