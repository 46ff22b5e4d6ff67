/*
 * Gives CommentManagerUI one static logger, created once for the type and shared by every
 * instance.
 */
using DevExpress.XtraEditors;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Comments
{
    public partial class CommentManagerUI : XtraUserControl
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CommentManagerUI));
    }
}
