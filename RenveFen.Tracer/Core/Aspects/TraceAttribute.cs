// Part of the RenveFen tracer library: the Trace marker of the RenveFen.Tracer.Core.Aspects namespace.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Core.Aspects
{
    /// <summary>The marked member is traced on entry and exit.</summary>
    public class TraceAttribute : TracingAttributeBase
    {
        public TraceAttribute(object level = null) : base(level) { }
    }
}
