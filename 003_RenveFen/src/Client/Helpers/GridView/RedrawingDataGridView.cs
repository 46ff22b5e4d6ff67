/*
 * Grid with a redraw flag that BeginRedraw sets, EndRedraw clears and Redrawing reads. Calls are
 * not counted, so with nested pairs the first EndRedraw clears the flag.
 */
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView
{
    public class RedrawingDataGridView : DataGridView
    {
        private bool _redrawing;
        public bool Redrawing
        {
            [Traced(Level = TraceLevel.Fine)]
            get => _redrawing;
        }

        [Traced(Level = TraceLevel.Detailed)]
        public void BeginRedraw()
        {
            _redrawing = true;
        }

        [Traced(Level = TraceLevel.Detailed)]
        public void EndRedraw()
        {
            _redrawing = false;
        }
    }
}
