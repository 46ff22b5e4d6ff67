/*
 * Gives every part of the partial GroupLogic class one shared logger.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GroupLogic));
    }
}
