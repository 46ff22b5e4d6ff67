// Part of the RenveFen tracer library: the scope returned by LoggerAdapter.StartTrace.
using System.Collections.Generic;
using System.Diagnostics;
using global::Serilog;
using global::Serilog.Events;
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

        /// <summary>
        /// Writes one timed call of <paramref name="className"/>.<paramref name="methodName"/> with its arguments to
        /// <paramref name="logger"/>, when tracing is on. The result, exception and message texts are added when not empty.
        /// </summary>
        public static void WriteLog(ILogger logger, string className, string methodName, Stopwatch stopwatch,
            string result, string exception, string message, string[] argumentNames, object[] argumentValues)
        {
            logger ??= global::Serilog.Log.Logger;
            if (!(LoggerAdapter.ConfiguredTracingLevel > 0) || !logger.IsEnabled(LogEventLevel.Verbose)) return;
            logger.Write(LogEventLevel.Verbose, "{Class}.{Method} took {ElapsedMs} ms ({Arguments}){Result}{Exception}{Message}",
                className, methodName, stopwatch?.ElapsedMilliseconds, TraceFormat.Describe(TraceFormat.Zip(argumentNames, argumentValues)),
                string.IsNullOrEmpty(result) ? "" : " returning " + result,
                string.IsNullOrEmpty(exception) ? "" : " threw " + exception,
                string.IsNullOrEmpty(message) ? "" : ": " + message);
        }
    }
}
