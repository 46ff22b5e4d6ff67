using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Times a block of work: created at its start and disposed at its end (using), it writes the block's name and the
    /// elapsed milliseconds to the log.
    /// </summary>
    public sealed class PerfCounter : IDisposable
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(PerfCounter));
        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private bool _disposed;

        public PerfCounter(string name)
        {
            _name = name;
        }

        /// <summary>Milliseconds since the counter was created.</summary>
        public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _stopwatch.Stop();
            Log.Info($"{_name} took {_stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
