/*
 * Gives this static partial class one logger that its other parts share.
 */
#pragma warning disable CA1806,CA1812,CA1822,IDE0060

namespace RenveFen.Logic
{
    using RenveFen.Tracer.Serilog.Adapters;

    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Created once and keyed by this class's type.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRCalculationLogic));
    }
}
