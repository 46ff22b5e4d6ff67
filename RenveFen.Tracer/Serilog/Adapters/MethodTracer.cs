// Part of the RenveFen tracer library: a method scope object and timed blocks inside it.
using System;
using System.Diagnostics;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Named trace levels of the multi-level tracer.</summary>
    public static class MultiTrace
    {
        public enum TRACE_LEVELS
        {
            MethodLevel = 3,
            PropertyLevel = 4,
            ToStringLevel = 5,
        }

        /// <summary>Reads a level given as a number or as a <see cref="TRACE_LEVELS"/> name.</summary>
        internal static int? Parse(string traceLevel)
        {
            if (string.IsNullOrEmpty(traceLevel)) return null;
            if (int.TryParse(traceLevel, out var number)) return number;
            return Enum.TryParse(traceLevel, out TRACE_LEVELS named) ? (int)named : (int?)null;
        }
    }

    /// <summary>Traces the calling method from construction to Dispose.</summary>
    public class MethodTracer : IDisposable
    {
        public MethodTracer(LoggerAdapter logger, string traceLevel = null)
        {
            Scope = (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(null, MultiTrace.Parse(traceLevel), (object[])null);
        }

        /// <summary>The scope of the traced method.</summary>
        public LoggerAdapter.ScopedLogger Scope { get; }

        public void Dispose() => Scope.Dispose();
    }

    /// <summary>Times a named block inside a traced method and writes its duration when disposed.</summary>
    public class ClockedBlockTracer : IDisposable
    {
        private readonly long _start = Stopwatch.GetTimestamp();
        private readonly string _blockName;
        private readonly MethodTracer _method;

        public ClockedBlockTracer(string blockName, MethodTracer method)
        {
            _blockName = blockName;
            _method = method;
        }

        public void Dispose()
        {
            var scope = _method?.Scope;
            if (scope == null || !scope.Enabled) return;
            scope.Write(scope.TraceEventLevel, null, "Block {Block} of {Method} took {ElapsedMs:0.###} ms",
                _blockName, scope.MemberName, TraceFormat.ElapsedMilliseconds(_start, Stopwatch.GetTimestamp()));
        }
    }
}
