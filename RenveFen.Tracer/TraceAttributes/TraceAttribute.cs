// Part of the RenveFen tracer library: the Trace marker of the RenveFen.Tracer.TraceAttributes namespace.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.TraceAttributes
{
    /// <summary>The marked member is traced; <c>Level</c> takes a <see cref="TracerLevel"/>.</summary>
    public class TraceAttribute : TracingAttributeBase
    {
        public TraceAttribute(object level = null) : base(level) { }
    }
}
