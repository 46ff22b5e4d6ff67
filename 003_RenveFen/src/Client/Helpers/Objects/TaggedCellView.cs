/*
 * Extends a SourceGrid cell view with a Tag property that can carry any caller object beside the
 * view's display settings.
 */
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Objects
{
    public class TaggedCellView : SourceGrid.Cells.Views.Cell
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaggedCellView));
        
        private object _tag;
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        public TaggedCellView() : base() { }
        
        /// <summary>
        /// Copies the base settings from p_Source, but the private _tag field is not copied, so Tag
        /// starts null.
        /// </summary>
        public TaggedCellView(SourceGrid.Cells.Views.Cell p_Source) : base(p_Source) { }

    }
}
