using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Short forms the workbook screens use for tracing a call and for reporting an error.
    /// </summary>
    public static class TraceExtensions
    {
        /// <summary>
        /// Opens a trace scope for the calling member of owner (logged under owner's type) with the given arguments;
        /// disposing it closes the scope.
        /// </summary>
        public static IDisposable TraceFuncCallInfo(this object owner, params object[] args)
        {
            return LogManagerAdapter.GetLogger(owner?.GetType() ?? typeof(TraceExtensions)).TraceMethod(args);
        }

        /// <summary>Reports the exception through the client's error handling (Program.HandleError).</summary>
        public static void HandleError(this Exception ex)
        {
            Program.HandleError(ex);
        }
    }
}
