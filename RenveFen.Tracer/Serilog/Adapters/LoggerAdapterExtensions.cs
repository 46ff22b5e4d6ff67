// Part of the RenveFen tracer library: LoggerAdapter members that share a name with one of its nested types.
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>
    /// <c>log.TraceLevel(level)</c> and <c>log.Trace(...)</c>-style calls whose names are also nested type
    /// names of <see cref="LoggerAdapter"/>; C# finds these extension methods for such calls.
    /// </summary>
    public static class LoggerAdapterExtensions
    {
        /// <summary>A logger of the same source context whose method scopes are written at <paramref name="level"/>.</summary>
        public static LoggerAdapter TraceLevel(this LoggerAdapter logger, LogEventLevel level) => logger.WithEventLevel(level);

        /// <summary>Writes an exception of the calling method at Error (see <see cref="LoggerAdapter.TraceException"/>).</summary>
        public static System.Exception TraceMethodException(this LoggerAdapter logger, System.Exception exception)
            => (logger ?? LogManagerAdapter.GetLogger(TraceFormat.CallerType())).TraceException(exception);
    }
}
