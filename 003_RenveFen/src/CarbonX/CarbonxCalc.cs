/*
 * Defines a DevExpress user control whose constructor only runs the designer setup; a static
 * logger is shared by all instances.
 */
namespace RenveFen.CarbonX
{
    public partial class CarbonxCalc : DevExpress.XtraEditors.XtraUserControl
    {
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CarbonxCalc));

        public CarbonxCalc()
        {
            InitializeComponent();
        }
    }
}
