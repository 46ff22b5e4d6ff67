using Microsoft.Extensions.Caching.Memory;

namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// Used to hold the configuration items for the caching system
    /// </summary>
    public class CacheSettings
    {
        #region --- Properties: Base ---

        /// <summary>
        /// Off by default, so the cache stays disabled unless this is set.
        /// </summary>
        public bool CachingEnabled { get; set; }

        /// <summary>
        /// Applies only while HasTimeout is true.
        /// </summary>
        public int TimeoutMinutes { get; set; } = 15;

        public int ConcurrentReadLimit { get; set; } = 1;

        public int ConcurrentWriteLimit { get; set; } = 1;

        #endregion

        #region --- Properties: Size ---

        /// <summary>
        /// If true the cache will limit its size to <see cref="MaxCacheSizeInBytes" />
        /// </summary>
        public bool HasSizeLimit { get; set; } = false;

        /// <summary>
        /// The maximum size of the cache in bytes.  Only used if <see cref="HasSizeLimit" /> is true
        /// </summary>
        public long MaxCacheSizeInBytes
        {
            get
            {
                // Uses decimal megabytes, so the default of 1 gives 1,000,000 bytes, not
                // 1,048,576.
                var bytes = MaxCacheSizeInMB*1000000;
                // Throws InvalidOperationException when MaxCacheSizeInMB is set to null, and the
                // cast drops any fraction of a byte.
                return (long)(bytes.Value);
            }
        }

        /// <summary>
        /// The maximum size of the cache in megabytes.  Only used if <see cref="HasSizeLimit" /> is true
        /// </summary>
        public double? MaxCacheSizeInMB { private get; set; } = 1;
        #endregion

        #region --- Properties: Timeout ---

        /// <summary>
        /// If true the items in the cache time out
        /// </summary>
        public bool HasTimeout { get; set; } = true;
        #endregion
    }
}
