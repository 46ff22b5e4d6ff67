// Part of the RenveFen tracer library: the trace levels of the Models.Enums namespace.
namespace RenveFen.Tracer.Serilog.Models.Enums
{
    /// <summary>Trace levels (1 coarse ... 5 finest).</summary>
    public enum TraceLevel
    {
        Info = 1,
        Debug = 2,
        Verbose = 3,
        Trace = 5,
    }
}
