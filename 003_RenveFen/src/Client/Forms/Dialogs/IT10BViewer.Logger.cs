/*
 * Gives IT10BViewer one static logger created for its own type and shared by every instance of the
 * form.
 */
using DevExpress.XtraBars.Ribbon;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs
{
	public partial class IT10BViewer : RibbonForm
	{
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(IT10BViewer));
    }
}
