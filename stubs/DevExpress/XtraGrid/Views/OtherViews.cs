// Stand-in for the DevExpress WinForms library (tile view types), written from the project's callers.
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Tile
{
    /// <summary>A tile layout of records; the stand-in shows the records as grid rows.</summary>
    public class TileView : GridView
    {
        public TileView() { }
        public TileView(GridControl grid) : base(grid) { }
    }

    public class TileViewColumn : GridColumn { }
}
