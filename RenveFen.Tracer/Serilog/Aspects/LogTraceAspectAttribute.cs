// Part of the RenveFen tracer library: the LogTraceAspect marker of the aspect-style tracing.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Aspects
{
    /// <summary>The marked member is traced on entry and exit.</summary>
    public class LogTraceAspectAttribute : TracingAttributeBase
    {
        public LogTraceAspectAttribute(object level = null) : base(level) { }
    }
}
