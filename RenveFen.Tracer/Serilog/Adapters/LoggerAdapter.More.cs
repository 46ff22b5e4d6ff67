// Part of the RenveFen tracer library: further LoggerAdapter members (levels, functions, activities, async logging).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    public partial class LoggerAdapter
    {
        /// <summary>Trace levels named by the callers: Trace = finest (5) ... Info = coarsest (1).</summary>
        public enum TraceLevel
        {
            None = 0,
            Info = 1,
            Debug = 2,
            Verbose = 3,
            Detail = 4,
            Trace = 5,
        }

        /// <summary>Marks a method as traced at a level, with trace options given as name/value strings.</summary>
        [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
        public class TraceAttribute : Attribute
        {
            public TraceAttribute(TraceLevel level, params string[] options)
            {
                Level = level;
                Options = options ?? new string[0];
            }

            public TraceLevel Level { get; }

            /// <summary>Alternating option names and values, e.g. "traceLevel", "1".</summary>
            public string[] Options { get; }
        }

        /// <summary>Serilog levels for <see cref="WithLevel"/>.</summary>
        public enum Level
        {
            Verbose = LogEventLevel.Verbose,
            Debug = LogEventLevel.Debug,
            Information = LogEventLevel.Information,
            Warning = LogEventLevel.Warning,
            Error = LogEventLevel.Error,
            Fatal = LogEventLevel.Fatal,
        }

        /// <summary>A logger of the same source context whose method scopes are written at <paramref name="level"/>.</summary>
        public LoggerAdapter WithLevel(Level level) => WithEventLevel((LogEventLevel)level);

        public LoggerAdapter WithEventLevel(LogEventLevel level)
            => new LoggerAdapter(Name) { TraceEventLevel = level };

        /// <summary>The Serilog levels, for <c>log.TraceLevel(log.Debug())</c>.</summary>
        public LogEventLevel Verbose() => LogEventLevel.Verbose;
        public LogEventLevel Debug() => LogEventLevel.Debug;

        public void Information(string messageTemplate, params object[] values) => WriteMessage(LogEventLevel.Information, messageTemplate, values);

        /// <summary>Writes a Debug event of a message template (used for one-line getter/setter traces).</summary>
        public void TraceDebug(string messageTemplate, params object[] values)
        {
            if (IsTraceLevelEnabled(null) || Logger.IsEnabled(LogEventLevel.Debug))
                WriteMessage(LogEventLevel.Debug, messageTemplate, values);
        }

        /// <summary>Opens a method scope written at Debug.</summary>
        public ScopedLogger TraceDebugMethod(object args, int traceLevel = 1)
            => WithEventLevel(LogEventLevel.Debug).OpenScope(null, traceLevel, TraceFormat.One(args));

        public ScopedLogger Entry(params object[] args) => OpenScope(null, null, args);
        public Span EnterWithTag(params object[] args) => OpenSpan(null, null, Pairs(args));

        /// <summary>Writes the entry of a method (a scope left by <see cref="TraceLeave(object, Exception, object, string, object, object)"/>).</summary>
        public ScopedLogger TraceEnterFormat(string memberName, Tuple<string, string> traceParm)
            => OpenScope(memberName, TraceFormat.LevelOf(new[] { traceParm }), (object[])null);

        /// <summary>Opens a scope whose result is <paramref name="value"/> (written when it is disposed).</summary>
        /// <summary>Records several returned values (e.g. a result and an out value) on the innermost open scope.</summary>
        public ScopedLogger TraceReturn(object value, params object[] more)
            => TraceReturn(more == null || more.Length == 0 ? value : TraceFormat.Describe(TraceFormat.Expand(new[] { value }.Concat(more).ToArray(), out _)));

        public ScopedLogger TraceReturn(object value)
        {
            var scope = CurrentScope;
            if (scope != null)
            {
                scope.ReturnValue = value;
                return scope;
            }
            scope = OpenScope(null, null, (object[])null);
            scope.ReturnValue = value;
            return scope;
        }

        /// <summary>Whether a method of the given trace level is traced.</summary>
        public bool ShouldTrace(TCL level) => IsTraceLevelEnabled((int)level);

        /// <summary>Leaves the innermost open scope (opened at <paramref name="traceLevel"/>) with a result.</summary>
        public void Leave(int traceLevel, object result = null) => TraceLeave(result);

        /// <summary>Leaves <paramref name="scope"/> with the named results.</summary>
        public void Leave(ScopedLogger scope, string[] names = null, params object[] values)
        {
            if (scope == null) return;
            var results = TraceFormat.Zip(names, values);
            if (results.Count == 1) scope.ReturnValue = results[0].Value;
            else if (results.Count > 1) scope.ReturnValue = TraceFormat.Describe(results);
            scope.Dispose();
        }

        /// <summary>Leaves the innermost open scope of this logger (the logical context pushed by a scope opener).</summary>
        public void PopLogicalContext() => CurrentScope?.Dispose();

        /// <summary>Runs <paramref name="body"/> as a traced method at <paramref name="traceLevel"/> and returns its result.</summary>
        public T FunctionTraceLevel<T>(int traceLevel, Func<T> body, string memberName = null, object args = null)
        {
            using (var scope = OpenScope(memberName, traceLevel, TraceFormat.One(args)))
            {
                try
                {
                    return scope.Return(body());
                }
                catch (Exception exception)
                {
                    scope.Exception = exception;
                    throw;
                }
            }
        }

        /// <summary>Runs <paramref name="body"/> as a traced method at <paramref name="traceLevel"/>.</summary>
        public void FunctionTraceLevel(int traceLevel, Action body, object args = null)
        {
            using (var scope = OpenScope(null, traceLevel, TraceFormat.One(args)))
            {
                try
                {
                    body();
                }
                catch (Exception exception)
                {
                    scope.Exception = exception;
                    throw;
                }
            }
        }

        public T Function<T>(int traceLevel, Func<T> body, string memberName = null, object args = null) => FunctionTraceLevel(traceLevel, body, memberName, args);
        public void Function(int traceLevel, Action body, string memberName = null, object args = null) => FunctionTraceLevel(traceLevel, body, args);

        /// <summary>Writes the failure of <paramref name="method"/> at Error with its elapsed time and arguments.</summary>
        public Task LogAsync(Exception exception, MethodBase method, long elapsedMilliseconds, object[] parameters, string[] parameterNames)
        {
            Logger.Write(LogEventLevel.Error, exception, "{Method} failed after {ElapsedMs} ms ({Arguments})",
                method == null ? "?" : TraceFormat.MethodSignature(method), elapsedMilliseconds,
                TraceFormat.Describe(TraceFormat.Zip(parameterNames, parameters)));
            return Task.CompletedTask;
        }

        /// <summary>Writes one event of a traced method: its begin, its end (with the elapsed milliseconds) or an exception.</summary>
        public void MethodTrace(string technicalMethod, string executingMethod, object context, TraceType traceType, object parameters,
            Exception exception = null, long elapsedMilliseconds = 0)
        {
            if (traceType == TraceType.Exception)
            {
                Logger.Write(LogEventLevel.Error, exception, "Exception in {Method} ({ExecutingMethod}): {Message}", technicalMethod, executingMethod, exception?.Message);
                return;
            }
            if (!IsTraceLevelEnabled(null)) return;
            var arguments = TraceFormat.Expand(TraceFormat.One(parameters), out _);
            if (traceType == TraceType.MethodBegin)
                WriteEnter(technicalMethod, arguments);
            else
                WriteLeave(technicalMethod, elapsedMilliseconds, null);
        }

        /// <summary>
        /// A logger of the same source context whose next scope without arguments (e.g. <c>TraceEnter()</c>) takes
        /// these arguments (an anonymous object) and the trace level named in <paramref name="options"/>.
        /// </summary>
        public LoggerAdapter WithTraceInfo(object arguments, object options = null)
        {
            var args = TraceFormat.Expand(new[] { arguments, options }, out var level);
            if (level == null && options != null)
            {
                var property = options.GetType().GetProperty("TraceLevel");
                if (property != null) level = TraceFormat.ToLevel(property.GetValue(options));
            }
            return new LoggerAdapter(Name) { TraceEventLevel = TraceEventLevel, PresetArguments = args, PresetLevel = level };
        }

        /// <summary>Arguments and level a scope opened without any takes (see <see cref="WithTraceInfo"/>).</summary>
        internal List<KeyValuePair<string, object>> PresetArguments { get; private set; }
        internal int? PresetLevel { get; private set; }

        /// <summary>
        /// Returns a function that leaves the innermost open scope with the value it is given and hands the value
        /// back: <c>return log.traceLeave(maxTraceLevel: 1)(result);</c>.
        /// </summary>
        public Func<dynamic, dynamic> traceLeave(int maxTraceLevel = 5)
            => value =>
            {
                LeaveCurrent((object)value, null, null, null);
                return value;
            };

        /// <summary>Runs <paramref name="body"/> as the traced, timed call <paramref name="memberName"/> and returns its result.</summary>
        public T Timer<T>(string memberName, Func<T> body)
        {
            using (var scope = OpenScope(memberName, null, (object[])null))
            {
                try
                {
                    return scope.Return(body());
                }
                catch (Exception exception)
                {
                    scope.Exception = exception;
                    throw;
                }
            }
        }

        /// <summary>Writes a Verbose event of a message template when tracing is on.</summary>
        public void TraceVerbose(string messageTemplate, params object[] values)
        {
            if (IsTraceLevelEnabled(null)) WriteMessage(TraceEventLevel, messageTemplate, values);
        }

        /// <summary>Writes a named event with parameters at the given event level (Informational = Information, ...).</summary>
        public void TraceEvent(System.Diagnostics.Tracing.EventLevel level, int eventId, string name, TraceParameter[] parameters, bool includeCaller = false)
        {
            var eventLevel = level switch
            {
                System.Diagnostics.Tracing.EventLevel.Critical => LogEventLevel.Fatal,
                System.Diagnostics.Tracing.EventLevel.Error => LogEventLevel.Error,
                System.Diagnostics.Tracing.EventLevel.Warning => LogEventLevel.Warning,
                System.Diagnostics.Tracing.EventLevel.Informational => LogEventLevel.Information,
                _ => LogEventLevel.Verbose,
            };
            Logger.Write(eventLevel, "{EventId} {EventName}{Caller}: {Parameters}", eventId, name,
                includeCaller ? " in " + TraceFormat.CallerName() : "", TraceFormat.Describe(TraceFormat.Expand(parameters, out _)));
        }

        /// <summary>Writes at Warning an action taken because of an exceptional state, with its details.</summary>
        public void ActionableException(string action, string details)
            => Logger.Write(LogEventLevel.Warning, "{Action}: {Details}", action, details);

        /// <summary>Starts describing an activity on <paramref name="data"/> (see <see cref="LogManagerAdapter.LogActivity{T}"/>).</summary>
        public Activity<TData> ActOnData<TData>(TData data) => new Activity<TData>(this, data);
    }
}
