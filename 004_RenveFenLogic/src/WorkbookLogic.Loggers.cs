namespace RenveFen.Logic
{
    /// <summary>
    /// The class's logger, under the field name its pieces trace through (the pieces use it but no
    /// piece declares it).
    /// </summary>
    static partial class WorkbookLogic
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter WorkbookLogicTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookLogic));
    }
}
