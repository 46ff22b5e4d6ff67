/*
 * Holds cache settings whose defaults are set in the constructor: caching on, one concurrent
 * reader and one writer, a 15-minute timeout and a 50 MB size. Each property read or write runs
 * inside a debug-logging scope from the shared class logger. The concurrency limits are clamped to
 * at least 1 when read, and the byte size is worked out from the megabyte value on each read
 * rather than stored.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Configuration
{
    public class CacheOptions
    {
        /// <summary>
        /// One static logger serves all instances, and each DebugCall scope is disposed by its
        /// using block when the accessor returns.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (CacheOptions));

        private bool _cachingEnabled;
        private int _concurrentReadLimit;
        private int _concurrentWriteLimit;
        private bool _hasSizeLimit;
        private bool _hasTimeout;
        private int _timeoutMinutes;
        private double? _maxCacheSizeInMb;

        public bool CachingEnabled
        {
            get { using (Logger.DebugCall("get_CachingEnabled()")) return _cachingEnabled; }
            set { using (Logger.DebugCall("set_CachingEnabled(Boolean)")) _cachingEnabled = value; }
        }

        public bool HasSizeLimit
        {
            get { using (Logger.DebugCall("get_HasSizeLimit()")) return _hasSizeLimit; }
            set { using (Logger.DebugCall("set_HasSizeLimit(Boolean)")) _hasSizeLimit = value; }
        }

        public bool HasTimeout
        {
            get { using (Logger.DebugCall("get_HasTimeout()")) return _hasTimeout; }
            set { using (Logger.DebugCall("set_HasTimeout(Boolean)")) _hasTimeout = value; }
        }

        public int TimeoutMinutes
        {
            get { using (Logger.DebugCall("get_TimeoutMinutes()")) return _timeoutMinutes; }
            set { using (Logger.DebugCall("set_TimeoutMinutes(Int32)")) _timeoutMinutes = value; }
        }

        public double? MaxCacheSizeInMb
        {
            get { using (Logger.DebugCall("get_MaxCacheSizeInMb()")) return _maxCacheSizeInMb; }
            set { using (Logger.DebugCall("set_MaxCacheSizeInMb(Nullable`1)")) _maxCacheSizeInMb = value; }
        }

        /// <summary>
        /// Does not consult HasSizeLimit and uses decimal units: 50 MB gives 50 * 1,000,000 =
        /// 50,000,000 bytes, and the long cast drops any fraction, so 2.5000005 MB gives 2,500,000.
        /// </summary>
        public long MaxCacheSizeInBytes
        {
            get
            {
                using (Logger.DebugCall("get_MaxCacheSizeInBytes()"))
                {
                    var mbSize = MaxCacheSizeInMb;
                    const double SIZE_TO_BYTES = 1000 * 1000; // 1000 bytes in KB; 1000 KB in MB
                    double? MBInBytes = (mbSize == null) ? null : mbSize * SIZE_TO_BYTES;
                    return (long)MBInBytes.Value;
                }
            }
        } 

        public int ConcurrentReadLimit
        {
            // The setter stores any value, but reads below 1 come back as 1, so setting 0 or -3
            // reads as 1; the write limit works the same way.
            get { using (Logger.DebugCall("get_ConcurrentReadLimit()")) return _concurrentReadLimit >= 1 ? _concurrentReadLimit : 1; }
            set { using (Logger.DebugCall("set_ConcurrentReadLimit(Int32)")) _concurrentReadLimit = value; }
        }

        public int ConcurrentWriteLimit
        {
            get { using (Logger.DebugCall("get_ConcurrentWriteLimit()")) return _concurrentWriteLimit >= 1 ? _concurrentWriteLimit : 1; }
            set { using (Logger.DebugCall("set_ConcurrentWriteLimit(Int32)")) _concurrentWriteLimit = value; }
        }

        public CacheOptions()
        {
            using (Logger.DebugCall(".ctor()"))
            {
                _cachingEnabled = true;
                _concurrentReadLimit = 1;
                _concurrentWriteLimit = 1;
                // HasSizeLimit keeps its field default of false here, even though a 50 MB size is
                // set.
                _hasTimeout = true;
                _timeoutMinutes = 15;
                _maxCacheSizeInMb = 50;
            }
        }
    }
}
