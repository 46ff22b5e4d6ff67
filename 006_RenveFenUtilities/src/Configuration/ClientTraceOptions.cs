/*
 * Carries a user name and a trace level for one client entry, held in the ClientTracing list of
 * LogOptions and filled by the binder from keys of the same names.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Configuration
{
    public class ClientTraceOptions
    {
        #region Properties / Indexers
        public string UserName { get; set; }
        public int TraceLevel { get; set; }
        #endregion Properties / Indexers

        #region Constructors

        static LoggerAdapter __trace = LogManagerAdapter.GetLogger(typeof(ClientTraceOptions));

        public ClientTraceOptions()
        {
            using (__trace.Scope(traceLevel: 5))
            {
                try
                {
                }
                catch (System.Exception ex)
                {
                    // Log the message, then rethrow with the original stack trace.
                    __trace.Error(ex.Message);
                    throw;
                }
            }
        }
        #endregion Constructors
    }
}
