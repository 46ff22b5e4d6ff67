using System;
using System.Runtime.CompilerServices;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Traces the entry and exit of a static method without a logger field of its own: the member name
    /// comes from the caller, the trace option (e.g. ("traceLevel", "2")) decides whether it is written.
    /// </summary>
    public static class StaticTracer
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(StaticTracer));

        public static void TraceEnter(Tuple<string, string> traceOption, [CallerMemberName] string memberName = null)
        {
            logger.TraceEnter(memberName, new[] { traceOption });
        }

        public static void TraceLeave(Tuple<string, string> traceOption, Exception exception = null, [CallerMemberName] string memberName = null)
        {
            logger.TraceLeave(memberName, new[] { traceOption }, 0L, 0L,
                exception == null ? null : new[] { "$exception" }, exception == null ? null : new object[] { exception });
        }
    }
}
