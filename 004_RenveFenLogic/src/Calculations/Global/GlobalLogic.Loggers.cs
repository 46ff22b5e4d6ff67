namespace RenveFen.Logic.Calculations.Global
{
    /// <summary>
    /// The class's logger, under the field name its pieces trace through (the pieces use it but no
    /// piece declares it).
    /// </summary>
    static partial class GlobalLogic
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter GlobalLogicTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GlobalLogic));
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GlobalLogic));
    }
}
