// Part of the RenveFen tracer library: the tracing contract of LoggerAdapter (enter/leave with timings).
using System;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>The enter/leave tracing contract implemented by <see cref="LoggerAdapter"/>.</summary>
    public interface ITraceAdapter
    {
        bool ShouldTrace(string memberName, Tuple<string, string>[] traceParms, string[] parmNames = null, object[] parmValues = null);
        void TraceEnter(string memberName, Tuple<string, string>[] traceParms, string[] parmNames = null, object[] parmValues = null);
        void TraceLeave(string memberName, Tuple<string, string>[] traceParms, long startTimestamp, long endTimestamp, string[] parmNames = null, object[] parmValues = null);
    }
}
