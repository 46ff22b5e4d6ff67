// Part of the RenveFen tracer library: LoggerAdapter call forms of the client's calculation screens and the logic's
// calculation files (scopes by level or settings, exits, errors by values, level checks).
using System;
using System.ComponentModel;
using System.Diagnostics;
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
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
    }

    /// <summary>How a scope opened by <see cref="LoggerAdapter.Trace(object, TraceSettings)"/> is traced.</summary>
    public class TraceSettings
    {
        /// <summary>The trace level of the scope.</summary>
        public int Level { get; set; }
    }

    public partial class LoggerAdapter
    {
        /// <summary>Opens a scope at <paramref name="traceLevel"/>.</summary>
        public ScopedLogger Trace(int traceLevel) => OpenScope(null, traceLevel > 0 ? traceLevel : (int?)null, (object[])null);

        /// <summary>Opens a scope at <paramref name="traceLevel"/> with the argument text <paramref name="args"/>.</summary>
        public ScopedLogger Trace(int traceLevel, string args) => OpenScope(null, traceLevel, TraceFormat.One(args));

        /// <summary>Opens a scope with <paramref name="parameters"/> at the level of <paramref name="settings"/>.</summary>
        public ScopedLogger Trace(object parameters, TraceSettings settings) => OpenScope(null, settings?.Level, TraceFormat.One(parameters));

        /// <summary>Opens a scope with <paramref name="parameters"/> at the level the attributes give.</summary>
        public ScopedLogger onMethodEntry(object parameters, params Tuple<string, string>[] attributes)
            => OpenScope(null, TraceFormat.LevelOf(attributes), TraceFormat.One(parameters));

        /// <summary>Leaves the innermost open scope.</summary>
        public void TraceOut() => LeaveCurrent(null, null, null, null);

        /// <summary>Leaves the innermost open scope with <paramref name="result"/>.</summary>
        public void TraceOut(object result) => LeaveCurrent(result, null, null, null);

        /// <summary>Leaves the innermost open scope with a named value (an exception when the value is one).</summary>
        public void TraceOut(string name, object value) => LeaveCurrent(null, null, name, value);

        /// <summary>True when a call traced at the level the <paramref name="arguments"/> give is to be traced.</summary>
        public bool ShouldTrace(Tuple<string, string>[] arguments, object[] values) => IsTraceLevelEnabled(TraceFormat.LevelOf(arguments));

        /// <summary>Opens a scope at the level the <paramref name="arguments"/> give; returns the start tick.</summary>
        public long TraceEnter(Tuple<string, string>[] arguments)
        {
            OpenScope(null, TraceFormat.LevelOf(arguments), (object[])null);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>Leaves the scope opened by <see cref="TraceEnter(Tuple{string, string}[])"/>, with the values the provider gives.</summary>
        public void TraceLeave(long startTick, Tuple<string, string>[] arguments, Func<object> variableProvider = null)
            => LeaveCurrent(null, null, variableProvider == null ? null : "$values", variableProvider?.Invoke());

        /// <summary>Writes an error raised in <paramref name="sender"/>.</summary>
        public void Error(IComponent sender, string message, Exception exception)
            => Logger.Write(LogEventLevel.Error, exception, "{Sender}: {Message}", sender?.GetType().Name, message);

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

            /// <summary>Adds a named argument to this scope, and hands the scope back.</summary>
            public ScopedLogger AddParameters(string name, object value) => P(name, value);

            /// <summary>Leaves this scope (a deferred trace, see <see cref="BeginDeferrableTrace"/>).</summary>
            public void End() => Dispose();

            /// <summary>Leaves this scope with <paramref name="e"/>.</summary>
            public void LeaveException(Exception e)
            {
                Exception = e;
                Dispose();
            }
        }
    }
}
