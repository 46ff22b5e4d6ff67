/*
 * Adds one static logger, shared by every part of the partial CalculationLogic class.
 */
namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Created once when the class is initialized, using CalculationLogic's type.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationLogic));
    }
}
