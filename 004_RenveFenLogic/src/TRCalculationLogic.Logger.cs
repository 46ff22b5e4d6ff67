/*
 * Supplies one static logger that all parts of this partial class share.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Created once when the class initializes, requested for the class type.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TRCalculationLogic));
    }
}
