// Part of the RenveFen tracer library: marker attributes for flow and execution-time tracing (read by the tracer's tooling; no weaving).
namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>The control flow (entry and exit) of the marked member is traced at <c>traceLevel</c>.</summary>
    public class FlowTraceAttribute : TracingAttributeBase
    {
        public FlowTraceAttribute(int traceLevel = 1) : base(traceLevel) { }
    }

    /// <summary>The execution time of the marked method is traced, as an aspect.</summary>
    public class ExecutionTimeAspectAttribute : TracingAttributeBase { }
}
