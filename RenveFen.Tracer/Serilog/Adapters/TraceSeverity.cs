// Part of the RenveFen tracer library: the Serilog level a scoped type logger writes at.
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>The level of the events a scope writes (maps onto Serilog's levels).</summary>
    public enum TraceSeverity
    {
        Verbose = LogEventLevel.Verbose,
        Debug = LogEventLevel.Debug,
        Information = LogEventLevel.Information,
        Warning = LogEventLevel.Warning,
        Error = LogEventLevel.Error,
        Fatal = LogEventLevel.Fatal,
    }
}
