/*
 * Base class whose disposal only records a flag that derived types can read through Disposed.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic {
    public abstract class Disposable : IDisposable {
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(Disposable));
        private bool _disposed;


        protected Disposable() {
        }


        public void Dispose() {
            Dispose(true);
            // Runs the virtual override first, then stops the runtime from finalizing this object.
            GC.SuppressFinalize(this);
        }


        protected bool Disposed {
            get {
                return _disposed;
            }
            private set {
                _disposed = value;
            }
        }


        protected virtual void Dispose(bool disposing) {
            // The base override only sets the flag, so calling Dispose again just sets it again.
            Disposed = true;
        }
    }
}
