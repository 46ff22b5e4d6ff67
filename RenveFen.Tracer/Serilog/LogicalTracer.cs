// Part of the RenveFen tracer library: a traced logical operation, from construction to Dispose.
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog
{
    /// <summary>
    /// Traces the calling method through the given logger: <c>using (new LogicalTracer(logger, new { traceLevel = 1 }, a, b))</c>.
    /// The options give the trace level; the remaining arguments are the traced values.
    /// </summary>
    public class LogicalTracer : IDisposable
    {
        private readonly LoggerAdapter.ScopedLogger _scope;

        public LogicalTracer(LoggerAdapter logger, object options, params object[] args)
        {
            TraceFormat.Expand(TraceFormat.One(options), out int? level);
            _scope = (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(null, level, args);
        }

        /// <summary>Leaves the traced method with its result (or the exception it throws) and hands the value back.</summary>
        public T TraceLeave<T>(T result)
        {
            _scope.Leave(result);
            return result;
        }

        public void Dispose() => _scope.Dispose();
    }
}
