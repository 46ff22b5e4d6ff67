namespace RenveFen.Logic
{
    /// <summary>
    /// The class's logger, under the field name its pieces trace through (the pieces use it but no
    /// piece declares it).
    /// </summary>
    static partial class DISBSLogic
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter DISBSLogicTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DISBSLogic));
    }
}
