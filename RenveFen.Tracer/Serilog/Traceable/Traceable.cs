// Part of the RenveFen tracer library: the Traceable marker and its TracerLogger levels.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Traceable
{
    /// <summary>Levels of <see cref="TraceableAttribute"/>.</summary>
    public static class TracerLogger
    {
        public enum TraceLevel
        {
            Info = 1,
            Debug = 2,
            Trace = 5,
        }
    }

    /// <summary>The marked member is traced at the given level.</summary>
    public class TraceableAttribute : TracingAttributeBase
    {
        public TraceableAttribute(object level = null) : base(level) { }
    }
}
