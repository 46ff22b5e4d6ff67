/*
 * Gives the partial GroupLogic class one static logger for all its parts.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Initialized once when the type loads, with GroupLogic's type passed in.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GroupLogic));
    }
}
