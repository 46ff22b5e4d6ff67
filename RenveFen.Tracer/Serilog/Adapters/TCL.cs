// Part of the RenveFen tracer library: trace control levels used as ShouldTrace(TCL.x).
namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Trace control levels: VERBOSE traces detail, VERYVERBOSE the finest detail.</summary>
    public enum TCL
    {
        NORMAL = 3,
        VERBOSE = 4,
        VERYVERBOSE = 5,
    }
}
