using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace RenveFen.Client.CarbonX
{
    /// <summary>
    /// The grid view the CarbonX lists show (registered by <see cref="RenveFenGridViewInfoRegistrator"/> under the
    /// name "RenveFenGridView" and created by <see cref="RenveFenGridControl"/> as its default view).
    /// </summary>
    public class RenveFenGridView : GridView
    {
        public RenveFenGridView()
        {
        }

        public RenveFenGridView(GridControl grid) : base(grid)
        {
        }
    }
}
