// Part of the RenveFen tracer library: the Tracepoint marker of the RenveFen.Tracer namespace.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer
{
    /// <summary>The marked method is traced on entry and exit at the default level.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TracepointAttribute : TracingAttributeBase { }
}
