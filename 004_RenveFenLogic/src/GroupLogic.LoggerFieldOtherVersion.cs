namespace RenveFen.Logic
{
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// The group logic.
    /// </summary>
    public static partial class GroupLogic
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GroupLogic));
    }
}
