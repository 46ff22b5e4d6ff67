// Part of the RenveFen tracer library: trace levels selectable by name (Trace1 coarse ... Trace5 finest).
namespace RenveFen.Tracer.Serilog
{
    /// <summary>The trace level of a traced method.</summary>
    public enum TracerSelector
    {
        Trace1 = 1,
        Trace2 = 2,
        Trace3 = 3,
        Trace4 = 4,
        Trace5 = 5,
    }
}
