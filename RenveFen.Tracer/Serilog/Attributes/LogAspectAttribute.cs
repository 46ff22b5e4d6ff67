// Part of the RenveFen tracer library: the log aspect (the client's UserDetailControl) and instrumentation (GoMenuWinForms) markers.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Attributes
{
    /// <summary>Where a log aspect takes its first tracing level from.</summary>
    public enum InitialTracingLevel
    {
        /// <summary>The level the developer settings give (the configured tracing level).</summary>
        DeveloperDefaults = 0,
    }

    /// <summary>Logs the members of the marked class, starting at <see cref="InitialTracingLevel"/>.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class LogAspectAttribute : TracingAttributeBase
    {
        public InitialTracingLevel InitialTracingLevel { get; set; }
    }

    /// <summary>The marked type or member is instrumented: its calls are traced.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true)]
    public class InstrumentedAttribute : TracingAttributeBase
    {
    }
}
