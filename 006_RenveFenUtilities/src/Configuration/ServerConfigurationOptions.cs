using System;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Utilities.Configuration
{
    /// <summary>
    /// ServerConfigurationOptions class provides the options settings for the website.
    /// </summary>
    [TraceAdapter]
    public class ServerConfigurationOptions
    {
        /// <summary>
        /// Gets the URL for the WebApi server.
        /// </summary>
        /// <value>
        /// The server URL.
        /// </value>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Gets the URL for the WebApi server as a URI.
        /// </summary>
        /// <value>
        /// The server URL.
        /// </value>
        public Uri ServerUri
        {
            // A new Uri is built on every read, so an unset or malformed ServerUrl is only
            // detected here and throws each time rather than when the settings are loaded.
            get
            {
                // Requires an absolute URL; a relative or empty ServerUrl makes the constructor
                // throw.
                return new Uri(this.ServerUrl);
            }
        }

        /// <summary>
        /// Gets the log settings.
        /// </summary>
        /// <value>
        /// The log settings.
        /// </value>
        public LogOptions LogSettings { get; set; }

        /// <summary>
        /// Gets the cache configuration options.
        /// </summary>
        /// <value>
        /// The cache configuration.
        /// </value>
        public CacheConfigurationOptions CacheConfiguration { get; set; }
    }
}
