/*
 * Holds logging settings: a log file path, a Serilog default level, a trace level and a list of
 * per-client trace entries.
 */
using Serilog.Events;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Configuration
{
    public class LogOptions
    {
        #region Fields

        static LoggerAdapter __trace = LogManagerAdapter.GetLogger(typeof(LogOptions));

        #endregion Fields


        #region Constructors
        public LogOptions()
        {
            using (__trace.Scope(traceLevel: 5))
            {
                // The list starts empty rather than null, so a binder filling ClientTracing has an
                // existing list to add to or rebind.
                ClientTracing = new List<ClientTraceOptions>();
            }
        }
        #endregion Constructors

        #region Properties / Indexers
        public string LogFilePath { get; set; }
        public LogEventLevel DefaultLogLevel { get; set; }
        public int TraceLevel { get; set; }
        public List<ClientTraceOptions> ClientTracing { get; set; }
        #endregion Properties / Indexers
    }
}
