// Part of the RenveFen tracer library: the ClassTraceAttribute marker of the RenveFen.Tracer.Attributes namespace.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Attributes
{
    /// <summary>Build configurations a class trace applies to.</summary>
    public enum TraceLevels
    {
        Debug,
        Release,
    }

    /// <summary>All members of the marked class are traced.</summary>
    public class ClassTraceAttribute : TracingAttributeBase
    {
        public TraceLevels TraceLevels { get; set; }
    }
}
