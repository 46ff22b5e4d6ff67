// Part of the RenveFen tracer library: the TPTracer.Source entry point of the tracepoint tracing style.
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer
{
    /// <summary>The shared tracepoint source: <c>TPTracer.Source.TraceEnter(2)</c> writes the calling method's entry.</summary>
    public static class TPTracer
    {
        public static TracepointSource Source { get; } = new TracepointSource();
    }

    /// <summary>Writes tracepoints for the calling method; it opens no scope, so nothing is left to close.</summary>
    public class TracepointSource
    {
        /// <summary>Writes the entry of the calling method when <paramref name="traceLevel"/> is traced.</summary>
        public void TraceEnter(int traceLevel)
        {
            var log = LogManagerAdapter.GetLogger(TraceFormat.CallerType());
            if (log.IsTraceLevelEnabled(traceLevel)) log.WriteEnter(TraceFormat.CallerName(), null);
        }
    }
}
