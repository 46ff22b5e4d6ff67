/*
 * Packages refresh data and a lock-invalidation flag as read-only arguments for a window refresh
 * event.
 */
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Events {
    public class RefreshWindowEventArgs : System.EventArgs {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(RefreshWindowEventArgs));

        private readonly RefreshData _event;
        private readonly bool _invalidateLock;

        public RefreshWindowEventArgs(RefreshData objects, bool invalidateLock) {
            // A null argument is replaced by a RefreshData built from the text "null", so Objects
            // never returns null.
            _event        = objects ?? new RefreshData("null");
            _invalidateLock = invalidateLock;
        }

        public RefreshData      Objects        => _event;
        public bool InvalidateLock => _invalidateLock;
    }
}
