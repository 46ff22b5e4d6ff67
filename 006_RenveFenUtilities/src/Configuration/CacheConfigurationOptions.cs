using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Configuration
{
    /// <summary>
    /// Defines the file cache settings for the file service
    /// </summary>
    public class CacheConfigurationOptions
    {
        /// <summary>
        /// The constructor assigns nothing, so all three settings start null until set; readers
        /// must handle null or assign them first.
        /// </summary>
        private CacheOptions defaultCacheSettings;
        private CacheOptions updateFileCacheSettings;
        /// <summary>
        /// Workbook caching has its own settings, separate from the defaults and from the
        /// update-file caches.
        /// </summary>
        private CacheOptions workbookCacheSettings;

        /// <summary>
        /// Gets or sets the default cache settings.
        /// </summary>
        /// <value>The default cache settings.</value>
        public CacheOptions DefaultCacheSettings { get => defaultCacheSettings; set => defaultCacheSettings = value; }

        /// <summary>
        /// Gets or sets the cache settings for the "Update File" type caches.
        /// </summary>
        /// <value>The cache settings for the "Update File" type caches.</value>
        public CacheOptions UpdateFileCacheSettings { get => updateFileCacheSettings; set => updateFileCacheSettings = value; }

        /// <summary>
        /// Gets or sets the cache options used for caching workbook.
        /// </summary>
        /// <value>The cache settings for workbook imports.</value>
        public CacheOptions WorkbookCacheSettings { get => workbookCacheSettings; set => workbookCacheSettings = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheConfigurationOptions"/> class.
        /// </summary>
        public CacheConfigurationOptions() { }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CacheConfigurationOptions));
    }
}
