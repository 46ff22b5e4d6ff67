// Part of the RenveFen tracer library: hands out the per-type LoggerAdapter instances.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Creates and caches one <see cref="LoggerAdapter"/> per source context.</summary>
    public static class LogManagerAdapter
    {
        private static readonly ConcurrentDictionary<string, LoggerAdapter> Loggers = new ConcurrentDictionary<string, LoggerAdapter>();

        /// <summary>The logger whose source context is the full name of <paramref name="type"/>.</summary>
        public static LoggerAdapter GetLogger(Type type)
            => GetLogger(type?.FullName ?? "RenveFen");

        /// <summary>The logger of a named source context.</summary>
        public static LoggerAdapter GetLogger(string name)
            => Loggers.GetOrAdd(name ?? "RenveFen", n => new LoggerAdapter(n));

        public static LoggerAdapter GetLogger<T>() => GetLogger(typeof(T));

        /// <summary>A ("name", value) trace parameter, e.g. <c>TraceParameter("traceLevel", 3)</c>.</summary>
        public static TraceParameter TraceParameter(string name, object value)
            => new TraceParameter(name, value);

        /// <summary>The logger of the calling type, writing its scopes at <paramref name="severity"/>.</summary>
        public static LoggerAdapter BeginScopedType(TraceSeverity severity)
            => GetLogger(TraceFormat.CallerType()).WithEventLevel((global::Serilog.Events.LogEventLevel)severity);

        /// <summary>Records <paramref name="value"/> as the result of the innermost scope open on this thread, and hands it back.</summary>
        public static T LogReturnValue<T>(T value)
        {
            var scope = LoggerAdapter.OpenScopes.FirstOrDefault();
            if (scope != null) scope.ReturnValue = value;
            return value;
        }

        /// <summary>Leaves the innermost scope open on this thread with <paramref name="result"/>, and hands it back.</summary>
        public static T WriteExit<T>(T result)
        {
            var scope = LoggerAdapter.OpenScopes.FirstOrDefault();
            if (scope != null)
            {
                scope.ReturnValue = result;
                scope.Dispose();
            }
            return result;
        }

        /// <summary>Runs and logs an activity described on <paramref name="logger"/>.</summary>
        public static ActivityResult<T> LogActivity<T>(Func<LoggerAdapter, ActivityResult<T>> activity, LoggerAdapter logger)
            => activity(logger ?? GetLogger(TraceFormat.CallerType()));

        /// <summary>Opens a method scope on <paramref name="logger"/>, as <see cref="LoggerAdapter.TraceMethod"/>.</summary>
        public static LoggerAdapter.ScopedLogger TraceMethod(LoggerAdapter logger, params object[] args)
            => (logger ?? GetLogger(TraceFormat.CallerType())).TraceMethod(args);

        /// <summary>Writes the returned value at Verbose when tracing is on, and hands it back.</summary>
        public static T TraceResult<T>(T result)
        {
            var logger = GetLogger(TraceFormat.CallerType());
            if (logger.ShouldTrace())
                logger.Write(global::Serilog.Events.LogEventLevel.Verbose, null, "Return {Method} => {ReturnValue}", TraceFormat.CallerName(), TraceFormat.Value(result));
            return result;
        }
    }
}
