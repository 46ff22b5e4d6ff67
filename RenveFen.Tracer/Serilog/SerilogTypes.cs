// Part of the RenveFen tracer library: types of the RenveFen.Tracer.Serilog namespace (levels, markers, logging scope).
using System;
using global::Serilog;
using global::Serilog.Events;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Tracer.Serilog
{
    /// <summary>Trace levels of the Serilog tracer attributes.</summary>
    public enum TracerLevel
    {
        INFO = 1,
        DEBUG = 2,
        VERBOSE = 3,
    }

    /// <summary>The marked member is never traced.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class NoTraceAttribute : Attribute
    {
    }

    /// <summary>Tracer attributes grouped under one name (<c>[TracerAttributes.NoTrace]</c>).</summary>
    public static class TracerAttributes
    {
        [AttributeUsage(AttributeTargets.All)]
        public class NoTraceAttribute : Attribute
        {
        }
    }

    /// <summary>
    /// A traced method written to a given Serilog logger: <c>using var t = new LoggingScope(Log.Logger, new { a, b }, level).Enter();</c>.
    /// </summary>
    public class LoggingScope : IDisposable
    {
        private readonly LoggerAdapter _logger;
        private readonly object _arguments;
        private readonly int? _level;
        private LoggerAdapter.ScopedLogger _scope;

        public LoggingScope(ILogger logger, object arguments = null, object traceLevel = null)
        {
            _logger = logger == null ? LogManagerAdapter.GetLogger(TraceFormat.CallerType()) : new LoggerAdapter(logger);
            _arguments = arguments;
            _level = TraceFormat.ToLevel(traceLevel);
        }

        /// <summary>Writes the entry of the calling method.</summary>
        public LoggingScope Enter()
        {
            _scope ??= _logger.OpenScope(null, _level, TraceFormat.One(_arguments));
            return this;
        }

        /// <summary>Leaves the traced method, recording the value it returns.</summary>
        public void Leave(object result = null) => _scope?.Leave(result);

        public void Dispose() => _scope?.Dispose();
    }
}

namespace RenveFen.Tracer.Serilog
{
    /// <summary>The marked member is traced (Serilog tracer style).</summary>
    public class TraceAttribute : Adapters.TracingAttributeBase
    {
        public TraceAttribute() { }
        public TraceAttribute(object level) : base(level) { }
    }
}
