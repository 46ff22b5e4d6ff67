/*
 * Supplies one static logger for the partial CTLLogic class.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Created once at type initialization; visible to all partial parts.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CTLLogic));
    }
}
