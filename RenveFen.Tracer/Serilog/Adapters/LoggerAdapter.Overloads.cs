// Part of the RenveFen tracer library: LoggerAdapter call forms of the client's calculation screens and the logic's
// calculation files (scopes by level or settings, exits, errors by values, level checks).
using System;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Which part of the program an exception is reported for.</summary>
    public enum AppScope
    {
        UserInterface,
        Application,
    }

    /// <summary>Trace levels by name, for <see cref="LoggerAdapter.IsLevelEnabled"/>.</summary>
    public enum LogLevel
    {
        TRACE_1 = 1,
    }

    /// <summary>How a scope opened by <see cref="LoggerAdapter.Trace(object, TraceSettings)"/> is traced.</summary>
    public class TraceSettings
    {
        /// <summary>The trace level of the scope.</summary>
        public int Level { get; set; }
    }

    public partial class LoggerAdapter
    {
        /// <summary>Opens a scope at <paramref name="traceLevel"/> with the argument text <paramref name="args"/>.</summary>
        public ScopedLogger Trace(int traceLevel, string args) => OpenScope(null, traceLevel, TraceFormat.One(args));

        /// <summary>Opens a scope with <paramref name="parameters"/> at the level of <paramref name="settings"/>.</summary>
        public ScopedLogger Trace(object parameters, TraceSettings settings) => OpenScope(null, settings?.Level, TraceFormat.One(parameters));

        /// <summary>Leaves the innermost open scope.</summary>
        public void onMethodExit(params Tuple<string, string>[] attributes) => LeaveCurrent(null, null, null, null);

        /// <summary>Leaves the innermost open scope with <paramref name="exception"/>.</summary>
        public void TraceLeave(string memberName, Tuple<string, string> traceParm, Exception exception) => LeaveCurrent(null, exception, null, null);

        /// <summary>Writes the values of a failure (e.g. <c>new { exception }</c>) as an error.</summary>
        public void TraceError(object values) => WriteMessage(LogEventLevel.Error, "{@Values}", new[] { values });

        /// <summary>True when a method traced at <paramref name="level"/> is to be traced.</summary>
        public bool IsLevelEnabled(LogLevel level) => IsTraceLevelEnabled((int)level);

        public partial class ScopedLogger
        {
            /// <summary>Hands back this scope, which writes its leave line when disposed.</summary>
            public ScopedLogger TraceLeave(string traceLevel) => this;
        }
    }
}
