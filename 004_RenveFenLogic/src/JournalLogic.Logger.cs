/*
 * Supplies one static logger shared by every part of the partial JournalLogic class.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        /// <summary>
        /// Set once when the type initializes; readonly prevents later reassignment.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(JournalLogic));
    }
}
