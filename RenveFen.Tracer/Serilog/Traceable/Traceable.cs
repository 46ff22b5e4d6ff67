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

    /// <summary>Levels given to <see cref="TraceableAttribute"/> by name alone.</summary>
    public enum TraceLevel
    {
        /// <summary>Only the entry of the member is traced, at the coarse level.</summary>
        Entry = 1,
    }

    /// <summary>The marked member is traced at the given level.</summary>
    public class TraceableAttribute : TracingAttributeBase
    {
        public TraceableAttribute(object level = null) : base(level) { }

        /// <summary>The marked class is left out of tracing unless tracing is asked for it by name.</summary>
        public bool ExcludeByDefault { get; set; }
    }
}
