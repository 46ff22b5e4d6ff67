/*
 * Supplies one static logger shared by all parts of DTCLogic.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        /// <summary>
        /// Initialized once, with the class's static fields.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));
    }
}
