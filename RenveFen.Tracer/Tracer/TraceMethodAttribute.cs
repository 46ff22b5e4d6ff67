// Part of the RenveFen tracer library: the TraceMethod marker and levels of the RenveFen.Tracer.Tracer namespace.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Tracer
{
    /// <summary>Trace levels of the lifecycle tracer.</summary>
    public enum TraceLevel
    {
        LIFECYCLE = 1,
        CALLS = 3,
    }

    /// <summary>The marked member is traced at <c>Level</c>.</summary>
    public class TraceMethodAttribute : TracingAttributeBase
    {
        public TraceMethodAttribute(object level = null) : base(level) { }
    }
}
