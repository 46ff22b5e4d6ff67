// Part of the RenveFen tracer library: CodeInfo, entry/leave tracing of the calling code without a logger field.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer
{
    /// <summary>Traces the calling method on the logger of its type (<c>if (CodeInfo.On) CodeInfo.TraceEnter(...)</c>).</summary>
    public static class CodeInfo
    {
        /// <summary>Whether tracing is configured at all.</summary>
        public static bool On => LoggerAdapter.ConfiguredTracingLevel > 0;

        /// <summary>Opens a scope for the calling method, left by <see cref="TraceLeave"/>.</summary>
        public static void TraceEnter(object args = null, int traceLevel = 1)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).OpenScope(null, traceLevel, TraceFormat.One(args));

        /// <summary>Leaves the scope opened by <see cref="TraceEnter"/>, optionally with the result.</summary>
        public static void TraceLeave(int traceLevel = 1, object result = null)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).TraceLeave(result: result);

        /// <summary>Opens a scope for the calling method at <paramref name="traceLevel"/>, left by <see cref="Leave"/>.</summary>
        public static void Enter(int traceLevel = 1) => TraceEnter(null, traceLevel);

        /// <summary>Leaves the scope opened by <see cref="Enter"/>, optionally with the result.</summary>
        public static void Leave(int traceLevel = 1, object result = null) => TraceLeave(traceLevel, result);
    }

    /// <summary>Trace levels named by the RenveFen.Tracer attributes.</summary>
    public enum TracerLevel
    {
        ERROR = 1,
        WARNING = 1,
        INFO = 2,
        VERBOSE = 3,
        DEBUG = 4,
    }
}
