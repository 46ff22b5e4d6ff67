// Part of the RenveFen tracer library: the scope returned by LoggerAdapter.StartTrace.
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog
{
    /// <summary>A traced method started by <see cref="LoggerAdapter.StartTrace(int, object[])"/>; leaves on Dispose.</summary>
    public class Tracer : LoggerAdapter.ScopedLogger
    {
        protected internal Tracer(LoggerAdapter owner, string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
            : base(owner, memberName, traceLevel, arguments)
        {
        }
    }
}
