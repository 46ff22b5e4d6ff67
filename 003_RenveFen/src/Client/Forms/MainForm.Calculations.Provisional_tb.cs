using System.Windows.Forms;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        #region Public Functions
        #endregion

        #region Private Functions
        #endregion
    }
}
