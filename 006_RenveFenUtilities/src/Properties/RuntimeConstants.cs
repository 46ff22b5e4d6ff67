using System;
using System.Configuration;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Properties
{
    /// <summary>
    /// Reports the runtime conditions the application adapts to, each recomputed on every call.
    /// </summary>
    public static class RuntimeConstants
    {
        public const int EXPECTED_DATABASE_VERSION = 183;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RuntimeConstants));

        /// <summary>
        /// Determines if the application is running in testing mode based on configuration
        /// </summary>
        /// <returns>True if the application is running in testing mode, false otherwise.</returns>
        public static bool IsTestingBuild()
        {
            using (logger.TraceMethodScope([("traceLevel", "5")]))
            {
                // A missing, empty or unparsable setting yields false, so only a value that parses
                // as true enables testing mode.
                return bool.TryParse(ConfigurationManager.AppSettings["TestingInstance"],
                    out bool isTestingBuild) && isTestingBuild;
            }
        }

        /// <summary>
        /// Determines if the application is running in an Azure App Service environment
        /// </summary>
        /// <returns>True if running on Azure, false otherwise</returns>
        public static bool IsAzureEnvironment()
        {
            using (logger.TraceMethodScope([("traceLevel", "5")]))
            {
                string websiteInstanceId = Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME");
                // The variable only needs to be present and non-empty; its value is not otherwise
                // used.
                return !string.IsNullOrEmpty(websiteInstanceId);
            }
        }

        /// <summary>
        /// Determines if the application is running as a service
        /// </summary>
        /// <returns>True if running as a service, false otherwise</returns>
        public static bool IsRunningService()
        {
            using (logger.TraceMethodScope([("traceLevel", "5")]))
            {
                // The entry assembly can be null when called from unmanaged code, in which case
                // the comparison is false rather than throwing.
                return Assembly.GetEntryAssembly()?.GetName().Name == "RenveFen.Service.Web.Host";
            }
        }
    }
}
