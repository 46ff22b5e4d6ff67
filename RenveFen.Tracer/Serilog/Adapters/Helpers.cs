// Part of the RenveFen tracer library: small tracing helpers (method loggers, named parameters, ambient levels, buffers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using global::Serilog.Context;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Traces the calling method from construction to Dispose (<c>using (new MethodLogger(logger, args))</c>).</summary>
    public class MethodLogger : IDisposable
    {
        private readonly LoggerAdapter.ScopedLogger _scope;

        /// <param name="args">Argument values; a leading number is the trace level and a leading "Name(...)" text the method name.</param>
        public MethodLogger(LoggerAdapter logger, params object[] args)
        {
            var list = (args ?? new object[0]).ToList();
            int? level = null;
            string memberName = null;
            if (list.Count > 0 && list[0] is int number) { level = number; list.RemoveAt(0); }
            if (list.Count > 0 && list[0] is string name && name.EndsWith(")", StringComparison.Ordinal)) { memberName = name; list.RemoveAt(0); }
            _scope = (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(memberName, level, list.ToArray());
        }

        public void Dispose() => _scope.Dispose();
    }

    /// <summary>Traces a method given its name, arguments and level, timing it until Dispose.</summary>
    public class LoggerTracerStopwatch : IDisposable
    {
        private readonly LoggerAdapter.ScopedLogger _scope;

        public LoggerTracerStopwatch(LoggerAdapter logger, string memberName, object[] args, int traceLevel = 1)
        {
            _scope = (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(memberName, traceLevel, args);
        }

        public double ElapsedMilliseconds => _scope.ElapsedMilliseconds;

        public void Dispose() => _scope.Dispose();
    }

    /// <summary>
    /// A traced method opened with named arguments and a trace option; it stays open (it is not disposed by the
    /// callers) so only its entry and any exception are written.
    /// </summary>
    public class LogContextTraceEnter
    {
        private readonly LoggerAdapter _logger;
        private readonly string _memberName;

        public LogContextTraceEnter(LoggerAdapter logger, (string, object)[] arguments, (string, string) option, [CallerMemberName] string memberName = null)
        {
            _logger = logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType());
            _memberName = memberName;
            Level = TraceFormat.IsLevelName(option.Item1) ? TraceFormat.ToLevel(option.Item2) : null;
            if (_logger.IsTraceLevelEnabled(Level))
                _logger.WriteEnter(memberName, (arguments ?? new (string, object)[0]).Select(a => new KeyValuePair<string, object>(a.Item1, a.Item2)));
        }

        public int? Level { get; }

        /// <summary>Writes an exception of the method at Error.</summary>
        public void Exception(Exception exception)
            => _logger.Write(LogEventLevel.Error, exception, "Exception in {Method}: {Message}", _memberName, exception?.Message);
    }

    /// <summary>The scope returned by <see cref="LoggerAdapter.TraceWithParams"/>.</summary>
    public class LogScope : LoggerAdapter.ScopedLogger
    {
        protected internal LogScope(LoggerAdapter owner, string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
            : base(owner, memberName, traceLevel, arguments)
        {
        }
    }

    /// <summary>The scope returned by <see cref="LoggerAdapter.TraceMethodTrace"/>.</summary>
    public class ScopedLock : LoggerAdapter.ScopedLogger
    {
        protected internal ScopedLock(LoggerAdapter owner, string memberName, int? traceLevel, IEnumerable<KeyValuePair<string, object>> arguments)
            : base(owner, memberName, traceLevel, arguments)
        {
        }
    }

    /// <summary>Named parameter lists: <c>Parameters.New("name", value, "name", value)</c>.</summary>
    public static class Parameters
    {
        public static object[] New(params object[] namesAndValues)
        {
            var pairs = new List<object>();
            for (int i = 0; namesAndValues != null && i < namesAndValues.Length; i += 2)
                pairs.Add(new KeyValuePair<string, object>(Convert.ToString(namesAndValues[i]), i + 1 < namesAndValues.Length ? namesAndValues[i + 1] : null));
            return pairs.ToArray();
        }
    }

    /// <summary>Builds trace parameters: <c>TraceParamUtil.New("traceLevel", "1")</c>.</summary>
    public static class TraceParamUtil
    {
        public static TraceParameter New(string name, object value) => new TraceParameter(name, value);
    }

    /// <summary>A settable trace tag (name and value), e.g. traceLevel = 1.</summary>
    public class TraceTag
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>Options of a traced method: its level.</summary>
    public class LogTraceOptions
    {
        public enum LogTraceLevel
        {
            Level1_ExternalOnly = 1,
            Level2_Internal = 2,
            Level3_Detail = 3,
        }

        public LogTraceLevel traceLevel { get; set; } = LogTraceLevel.Level1_ExternalOnly;
    }

    /// <summary>Extension-style helpers used with <c>using static</c>; <see cref="Tag"/> names a traced value.</summary>
    public static class TraceLogExtensions
    {
        public class Tag : TraceParameter
        {
            public Tag(string name, object value) : base(name, value) { }
        }
    }

    /// <summary>A tracer of the calling type: <c>using (TTracer.Trace(traceLevel: ETraceLevel.Debug))</c>.</summary>
    public static class TTracer
    {
        public static IDisposable Trace(ETraceLevel traceLevel = ETraceLevel.Debug, params object[] args)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).OpenScope(null, (int)traceLevel, args);

        /// <summary>Records an exception leaving the current method and writes it at Error.</summary>
        public static void Thrown(Exception exception)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).TraceException(exception);
    }

    /// <summary>Entry/leave tracing of the calling method without a logger at hand.</summary>
    public static class Aop
    {
        public static LoggerAdapter.ScopedLogger LogEnter(params object[] args)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).OpenScope(null, null, args);

        public static void LogLeave(object returnValue = null, Exception exception = null)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).TraceLeave(returnValue, exception);
    }

    /// <summary>Times the calling function: <c>using (Profiler.Func(traceLevel: TraceLevel.Info))</c>.</summary>
    public static class Profiler
    {
        public static IDisposable Func(TraceLevel traceLevel = TraceLevel.Info, params object[] args)
            => LogManagerAdapter.GetLogger(TraceFormat.CallerType()).OpenScope(null, (int)traceLevel, args);
    }

    /// <summary>Ambient (logical-context) values pushed onto Serilog's LogContext.</summary>
    public static class LogContexts
    {
        public static class TraceLevel
        {
            /// <summary>Adds a TraceLevel property to every event written until the result is disposed.</summary>
            public static IDisposable Push(string traceLevel) => LogContext.PushProperty("TraceLevel", traceLevel);
        }
    }

    /// <summary>Collects progress messages and writes them together (with their timestamps) at Debug.</summary>
    public static class BulkLogger
    {
        [ThreadStatic] private static StringBuilder _buffer;

        /// <summary>Adds a message to the buffer; written at once (at Error) when <paramref name="asError"/>.</summary>
        public static void Log(string message, bool asError)
        {
            (_buffer ??= new StringBuilder()).Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ').AppendLine(message);
            if (asError) Flush(LogEventLevel.Error);
        }

        /// <summary>Adds a message and writes and clears the buffer.</summary>
        public static void LogAndClear(string message, bool asError)
        {
            (_buffer ??= new StringBuilder()).Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ').AppendLine(message);
            Flush(asError ? LogEventLevel.Error : LogEventLevel.Debug);
        }

        private static void Flush(LogEventLevel level)
        {
            if (_buffer == null || _buffer.Length == 0) return;
            global::Serilog.Log.Logger.Write(level, "{Messages}", _buffer.ToString().TrimEnd());
            _buffer.Clear();
        }
    }

    /// <summary>Opens traced scopes from a logger, trace options and "name", value pairs.</summary>
    public static class LogHelperAdapter
    {
        public static IDisposable NewTracer(LoggerAdapter log, string memberName, Tuple<string, string>[] options, params object[] namesAndValues)
            => (log ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).OpenScope(memberName, TraceFormat.LevelOf(options), Parameters.New(namesAndValues));

        public static IDisposable NewTracer(LoggerAdapter log, Tuple<string, string>[] options, params object[] namesAndValues)
            => NewTracer(log, null, options, namesAndValues);

        /// <summary>As <see cref="NewTracer(LoggerAdapter, Tuple{string, string}[], object[])"/> for a method returning <typeparamref name="T"/>.</summary>
        public static IDisposable NewTracer<T>(LoggerAdapter log, Tuple<string, string>[] options, params object[] namesAndValues)
            => NewTracer(log, null, options, namesAndValues);
    }
}
