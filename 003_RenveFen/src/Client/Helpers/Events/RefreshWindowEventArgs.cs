using System;
using RenveFen.Client.Helpers.Objects;

namespace RenveFen.Client.Helpers.Events
{
    /// <summary>
    /// Event data for a window refresh, saying whether the lock should also be invalidated.
    /// </summary>
    public class RefreshWindowEventArgs(RefreshData objects, bool invalidateLock) : EventArgs
    {
        #region Properties
        /// <summary>
        /// Defines whether the lock window should be invalidated on refresh as well.
        /// </summary>
        public bool InvalidateLock => invalidateLock;

        /// <summary>
        /// Quick link to relevant information for the Recalculate broadcast.
        /// </summary>
        public RefreshData Objects { get; } = objects ?? new RefreshData("null");


        #endregion

        #region private props
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RefreshWindowEventArgs));
        #endregion //private props

    }
}
