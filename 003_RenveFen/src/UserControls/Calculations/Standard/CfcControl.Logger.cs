/*
 * Supplies the partial CfcControl class with a logger obtained for its type.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard;

public partial class CfcControl : CalculationWindowMappableControl
{
    /// <summary>
    /// Static, so every CfcControl instance shares this one logger.
    /// </summary>
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CfcControl));
}
