/*
 * Internal class that holds only a static logger and has an empty constructor; it keeps no state.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    class ProcessUnusedMonths
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ProcessUnusedMonths));
        public ProcessUnusedMonths() { }
    }
}
