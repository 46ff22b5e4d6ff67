// Part of the RenveFen tracer library: Trace.Enter(this, args) method tracing keyed on the traced instance.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog.Logger
{
    /// <summary>Traces the calling method of an instance, on the logger of the instance's type.</summary>
    public static class Trace
    {
        /// <summary>Opens a scope for the calling method of <paramref name="instance"/>; leaves on Dispose.</summary>
        public static LoggerAdapter.ScopedLogger Enter(object instance, params object[] args)
        {
            var type = instance as Type ?? instance?.GetType() ?? TraceFormat.CallerType();
            return LogManagerAdapter.GetLogger(type).OpenScope(null, null, args);
        }
    }
}
