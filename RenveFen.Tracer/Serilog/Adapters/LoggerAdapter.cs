// Part of the RenveFen tracer library: the per-type logger that writes trace and log events to Serilog.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using global::Serilog;
using global::Serilog.Core;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>
    /// Logger of one source context (usually a type). Method tracing (enter/leave events) is written at
    /// Verbose and only when <see cref="ConfiguredTracingLevel"/> is positive and not below the level of
    /// the traced method (call sites tag their methods with traceLevel 1 = coarse ... 5 = finest).
    /// Ordinary log calls go to Serilog's static <see cref="Log.Logger"/> at their own level.
    /// </summary>
    public partial class LoggerAdapter : LoggerAdapterLevels, IDisposable, RenveFen.Tracer.Logging.ILogger, ITraceAdapter
    {
        /// <summary>The appSettings key holding the client's configured tracing level.</summary>
        public const string TracingLevelSettingKey = "TracingLevel";

        private static int? _configuredTracingLevel = ReadConfiguredTracingLevel();
        /// <summary>The Serilog root logger and this source context's logger made from it, swapped as one.</summary>
        private Tuple<ILogger, ILogger> _bound;

        protected internal LoggerAdapter(string name)
        {
            Name = name;
        }

        /// <summary>A logger whose source context is the full name of <paramref name="type"/>.</summary>
        public LoggerAdapter(Type type)
            : this(type?.FullName ?? "RenveFen")
        {
        }

        /// <summary>A logger writing to the given Serilog logger instead of <see cref="Log.Logger"/>.</summary>
        public LoggerAdapter(ILogger logger)
            : this("RenveFen")
        {
            _fixedLogger = logger;
        }

        private readonly ILogger _fixedLogger;

        /// <summary>The Serilog level enter/leave events are written at (Verbose unless chosen otherwise).</summary>
        public LogEventLevel TraceEventLevel { get; protected set; } = LogEventLevel.Verbose;

        /// <summary>The logger of the calling type.</summary>
        public static LoggerAdapter Get() => LogManagerAdapter.GetLogger(TraceFormat.CallerType());
        public static LoggerAdapter Create() => Get();
        public static LoggerAdapter GetInstance() => Get();
        public static LoggerAdapter For<T>() => LogManagerAdapter.GetLogger(typeof(T));

        /// <summary>The source context the events of this logger carry.</summary>
        public string Name { get; }

        /// <summary>
        /// The tracing level: null or 0 turns method tracing off, 1..5 traces methods tagged with a level up
        /// to it. Read from appSettings "TracingLevel" at start-up; may be changed at run time.
        /// </summary>
        public static int? ConfiguredTracingLevel
        {
            get => _configuredTracingLevel;
            set => _configuredTracingLevel = value;
        }

        private static int? ReadConfiguredTracingLevel()
        {
            try
            {
                var text = ConfigurationManager.AppSettings[TracingLevelSettingKey];
                return int.TryParse(text, out var level) ? level : (int?)null;
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }

        /// <summary>The Serilog logger for this source context; follows replacements of <see cref="Log.Logger"/>.</summary>
        public virtual ILogger Logger
        {
            get
            {
                if (_fixedLogger != null) return _fixedLogger;
                var root = global::Serilog.Log.Logger;
                var bound = _bound;
                if (bound == null || !ReferenceEquals(bound.Item1, root))
                    _bound = bound = Tuple.Create(root, root.ForContext(Constants.SourceContextPropertyName, Name));
                return bound.Item2;
            }
        }

        /// <summary>True when a method traced at <paramref name="traceLevel"/> (default 1) is to be traced.</summary>
        public bool IsTraceLevelEnabled(int? traceLevel = null)
        {
            int configured = ConfiguredTracingLevel ?? 0;
            return configured > 0 && (traceLevel ?? 1) <= configured && Logger.IsEnabled(TraceEventLevel);
        }

        /// <summary>True when events of <paramref name="level"/> are written.</summary>
        public bool IsEnabled(LogEventLevel level) => Logger.IsEnabled(level);

        /// <summary>Writes one event to Serilog.</summary>
        public void Write(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
            => Logger.Write(level, exception, messageTemplate, propertyValues);

        // ----- the generated enter/leave pattern -----

        /// <summary>Whether tracing is on at all.</summary>
        public bool ShouldTrace() => IsTraceLevelEnabled(null);

        /// <summary>Whether a method called with these arguments (which may carry a traceLevel entry) is to be traced.</summary>
        public bool ShouldTrace(params object[] args)
        {
            TraceFormat.Expand(args, out var level);
            return IsTraceLevelEnabled(level);
        }

        /// <summary>Whether <paramref name="memberName"/>, tagged with the trace options, is to be traced.</summary>
        public bool ShouldTrace(string memberName, Tuple<string, string>[] traceParms, string[] parmNames = null, object[] parmValues = null)
            => IsTraceLevelEnabled(TraceFormat.LevelOf(traceParms));

        public bool ShouldTrace(string memberName, Tuple<string, string> traceParm, string[] parmNames = null, object[] parmValues = null)
            => IsTraceLevelEnabled(TraceFormat.LevelOf(new[] { traceParm }));

        // The same three members under the parameter names (caller, varNames, varValues) other call sites use;
        // maxTraceLevel only tells these overloads apart from the ones above.
        public bool ShouldTrace(string caller, Tuple<string, string>[] traceAttributes, string[] varNames, object[] varValues, int maxTraceLevel = 0)
            => ShouldTrace(caller, traceAttributes, varNames, varValues);

        public void TraceEnter(string caller, Tuple<string, string>[] traceAttributes, string[] varNames, object[] varValues, int maxTraceLevel = 0)
            => TraceEnter(caller, traceAttributes, varNames, varValues);

        public void TraceLeave(string caller, Tuple<string, string>[] traceAttributes, long startTimestamp, long endTimestamp, string[] varNames, object[] varValues, int maxTraceLevel = 0)
            => TraceLeave(caller, traceAttributes, startTimestamp, endTimestamp, varNames, varValues);

        /// <summary>Writes the entry of <paramref name="memberName"/> with its arguments.</summary>
        public void TraceEnter(string memberName, Tuple<string, string>[] traceParms, string[] parmNames = null, object[] parmValues = null)
        {
            if (!IsTraceLevelEnabled(TraceFormat.LevelOf(traceParms))) return;
            WriteEnter(memberName, TraceFormat.Zip(parmNames, parmValues));
        }

        /// <summary>
        /// Writes the exit of <paramref name="memberName"/> with the time since <paramref name="startTimestamp"/>
        /// (both <see cref="System.Diagnostics.Stopwatch.GetTimestamp"/> values) and the returned values, or the
        /// exception (named "$exception") the method left with.
        /// </summary>
        public void TraceLeave(string memberName, Tuple<string, string>[] traceParms, long startTimestamp, long endTimestamp, string[] parmNames = null, object[] parmValues = null)
        {
            if (!IsTraceLevelEnabled(TraceFormat.LevelOf(traceParms))) return;
            WriteLeave(memberName, TraceFormat.ElapsedMilliseconds(startTimestamp, endTimestamp), TraceFormat.Zip(parmNames, parmValues));
        }

        /// <summary>Writes the entry of <paramref name="memberName"/> with "name", value pairs; returns the start timestamp.</summary>
        public long TraceEnter(string memberName, Tuple<string, string> traceParm, params object[] namesAndValues)
        {
            long start = System.Diagnostics.Stopwatch.GetTimestamp();
            if (IsTraceLevelEnabled(TraceFormat.LevelOf(new[] { traceParm })))
                WriteEnter(memberName, TraceFormat.Expand(Pairs(namesAndValues), out _));
            return start;
        }

        internal void WriteEnter(string memberName, IEnumerable<KeyValuePair<string, object>> arguments)
            => Logger.Write(TraceEventLevel, "Enter {Method}({Arguments})", memberName, TraceFormat.Describe(arguments));

        internal void WriteLeave(string memberName, double elapsedMilliseconds, IEnumerable<KeyValuePair<string, object>> results)
        {
            var list = results?.ToList() ?? new List<KeyValuePair<string, object>>();
            var exception = list.Where(r => r.Key == "$exception").Select(r => r.Value).OfType<Exception>().FirstOrDefault();
            if (exception != null)
                Logger.Write(TraceEventLevel, exception, "Leave {Method} by exception after {ElapsedMs:0.###} ms", memberName, elapsedMilliseconds);
            else if (list.Count > 0)
                Logger.Write(TraceEventLevel, "Leave {Method} after {ElapsedMs:0.###} ms returning {Result}", memberName, elapsedMilliseconds, TraceFormat.Describe(list));
            else
                Logger.Write(TraceEventLevel, "Leave {Method} after {ElapsedMs:0.###} ms", memberName, elapsedMilliseconds);
        }

        /// <summary>A root logger owns no scope: disposing it does nothing. Scopes override this.</summary>
        public virtual void Dispose()
        {
        }

        public override string ToString() => Name;
    }
}
