/*
 * Gives this partial class one static logger, fetched from the log manager by its type.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic //NOSONAR
    {
        /// <summary>
        /// Set once when the type initializes; any part of this partial class can use it.
        /// </summary>
        private static LoggerAdapter CalculationLogicSharedTracer = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
    }
}
