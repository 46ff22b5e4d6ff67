/*
 * Makes the grid open with a custom view: the control registers a registrator under a view name,
 * and builds its default view by looking up that name.
 */
using System.ComponentModel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.CarbonX
{
    [ToolboxItem(true)]
    public class RenveFenGridControl : GridControl
    {
        protected override BaseView CreateDefaultView()
        {
            // This name must match ViewName in the registrator below for the registered view to be
            // found.
            return CreateView("RenveFenGridView");
        }

        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            base.RegisterAvailableViewsCore(collection);
            collection.Add(new RenveFenGridViewInfoRegistrator());
        }
    }

    public class RenveFenGridViewInfoRegistrator : GridInfoRegistrator
    {
        public override string ViewName => "RenveFenGridView";
        public override BaseView CreateView(GridControl grid)
        {
            return new RenveFenGridView(grid);
        }
    }
}
