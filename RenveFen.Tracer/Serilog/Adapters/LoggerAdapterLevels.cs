// Part of the RenveFen tracer library: the TraceLevel(...) call forms of LoggerAdapter. They sit in its base class,
// because LoggerAdapter itself holds the nested TraceLevel enum (LoggerAdapter.TraceLevel.Trace): an invoked name
// finds these methods, a qualified name finds the enum.
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Named depths of a timed scope opened by <see cref="LoggerAdapterLevels.TraceLevel(LoggingLevels)"/>.</summary>
    public enum LoggingLevels
    {
        Medium = 2,
        Detailed = 3,
        Deep = 4,
    }

    public abstract class LoggerAdapterLevels
    {
        /// <summary>This logger writing its scopes at <paramref name="level"/> (e.g. <c>log.TraceLevel(log.Verbose()).Enter()</c>).</summary>
        public LoggerAdapter TraceLevel(LogEventLevel level) => ((LoggerAdapter)this).WithEventLevel(level);

        /// <summary>Opens timed scopes at the trace level <paramref name="level"/> names.</summary>
        public LevelScopes TraceLevel(LoggingLevels level) => new LevelScopes((LoggerAdapter)this, (int)level);
    }

    /// <summary>Opens scopes of one logger at one trace level.</summary>
    public class LevelScopes
    {
        private readonly LoggerAdapter _logger;
        private readonly int _traceLevel;

        internal LevelScopes(LoggerAdapter logger, int traceLevel)
        {
            _logger = logger;
            _traceLevel = traceLevel;
        }

        /// <summary>Opens a timed scope with <paramref name="args"/>; its leave line carries the elapsed time.</summary>
        public LoggerAdapter.ScopedLogger sw(object args = null) => _logger.OpenScope(null, _traceLevel, TraceFormat.One(args));
    }
}
