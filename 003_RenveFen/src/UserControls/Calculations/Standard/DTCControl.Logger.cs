/*
 * Adds one logger, shared by every DTCControl instance, to this partial class.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard {
    public partial class DTCControl : MappableControl {
        /// <summary>
        /// Assigned once at type initialization, from the logger requested for DTCControl.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCControl));
    }
}
