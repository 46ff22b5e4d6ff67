namespace RenveFen.Utilities.Extensions
{
    using System;
    using System.Reflection;

    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Provides utility methods for handling version strings.
    /// </summary>
    public static class VersionUtilities
    {
        #region Variables

        /// <summary>
        /// The logger instance used for diagnostics and tracing within the VersionUtilities class.
        /// </summary>
        /// <remarks>
        /// This logger is initialized with the type of the VersionUtilities class and is used to log diagnostic information, errors, and method execution details.
        /// </remarks>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(VersionUtilities));

        #endregion

        /// <summary>
        /// Converts a given <see cref="System.Version"/> object to its MSI version string representation.
        /// </summary>
        /// <param name="version">The version to convert.</param>
        /// <returns>A string that represents the version in MSI format (Major.Minor.Build).</returns>
        public static string ToMsiVersionString(this Version version)
        {
            // The ShouldTrace guard keeps trace arguments from being built when tracing is off.
            // Every method here traces entry, then traces the result or exception on leave, then
            // rethrows.
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(version);
            }
            try
            {
                string result = $"{version.Major}.{version.Minor}.{version.Build}";
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Checks if the version of the current executing assembly is higher than the specified version.
        /// </summary>
        /// <param name="version">The <see cref="System.Version"/> to compare against the current assembly version.</param>
        /// <returns>True if the version of the current executing assembly is higher than the specified <paramref name="version"/>; otherwise, false.</returns>
        public static bool IsCurrentVersionHigher(Version version)
        {
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(version);
            }
            try 
            {
                bool result = Assembly.GetExecutingAssembly().GetName().Version > version;
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(result);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Determines whether the current version of the application is higher than the specified version.
        /// </summary>
        /// <param name="version">The version to compare, represented as a string.</param>
        /// <returns>True if the current version is higher than the specified version; otherwise, false.</returns>
        public static bool IsCurrentVersionHigher(string version)
        {
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(version);
            }
            try
            {
                // The string needs two to four numeric parts. A null string, a single part, a
                // non-number or a part above Int32.MaxValue throws, and the exception is traced
                // and rethrown.
                bool result = IsCurrentVersionHigher(new Version(version));
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(result);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }
                throw;
            }
        }
    }
}
