using System;
using System.Diagnostics;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Traces a method of the "Framework" category: <c>using (FrameworkTrace.LogMethod("2", args))</c> traces the
    /// calling method at the given level from entry to Dispose, on the logger of the calling type;
    /// <c>FrameworkTrace.LogException(ex)</c> records an exception leaving it.
    /// </summary>
    public static class FrameworkTrace
    {
        public static IDisposable LogMethod(string traceLevel, params object[] args)
        {
            var caller = new StackFrame(1, false).GetMethod();
            var head = int.TryParse(traceLevel, out var level) ? new object[] { level, caller?.Name + "()" } : new object[] { caller?.Name + "()" };
            return new MethodLogger(LogManagerAdapter.GetLogger(caller?.DeclaringType ?? typeof(FrameworkTrace)), head.Concat(args ?? new object[0]).ToArray());
        }

        public static void LogException(Exception exception)
        {
            var caller = new StackFrame(1, false).GetMethod();
            LogManagerAdapter.GetLogger(caller?.DeclaringType ?? typeof(FrameworkTrace)).TraceException(exception);
        }
    }
}
