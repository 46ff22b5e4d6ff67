/*
 * Gives every part of the partial CalculationLogic class one shared logger.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic;

public static partial class CalculationLogic
{
    /// <summary>
    /// Created once, when the class is first initialized, for this class's type.
    /// </summary>
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
}
