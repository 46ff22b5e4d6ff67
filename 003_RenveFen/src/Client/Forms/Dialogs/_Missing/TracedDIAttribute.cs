using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>The marked method is traced under the named trace category (e.g. "Framework").</summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Constructor)]
    public class TracedDIAttribute : TracingAttributeBase
    {
        public TracedDIAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
