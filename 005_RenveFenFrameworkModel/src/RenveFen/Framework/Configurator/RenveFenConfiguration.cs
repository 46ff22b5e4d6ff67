/*
 * Loads framework settings once per process from appsettings.json, in the static constructor on
 * first use of the class. The static constructor first decides the file path from the environment,
 * then calls LoadConfigurationFromJsonFile. The instance property and the static accessor then
 * return that single cached object. Tracing wraps the load, logging entry, the result or any
 * exception, and elapsed timestamps.
 */
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Configurator
{
    public class RenveFenConfiguration : IRenveFenConfiguration
    {
        private const string CONFIGURATION_PATH = "appsettings.json";
        //Filname and path retrieving
        private static readonly string _pathToConfig;
        private static readonly RenveFenSettings _renveFenSettings;
        private static readonly bool _isRunningOnAzure;
        static readonly LoggerAdapter _log;
        static RenveFenConfiguration()
        {
            _log = LogManagerAdapter.GetLogger(typeof(RenveFenConfiguration));
            // Only the variable's presence matters, so an empty value still counts as running on
            // Azure.
            _isRunningOnAzure = Environment.GetEnvironmentVariable("RoleInstanceId") != null;

            if (_isRunningOnAzure)
            {
                // On Azure the file is expected in a bin subfolder, e.g.
                // BaseDirectory\bin\appsettings.json.
                _pathToConfig = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin"), CONFIGURATION_PATH);
            }
            else
            {
                _pathToConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_PATH);
            }
            // Runs last because the loader reads _pathToConfig, which must be set first; a failure
            // here surfaces to callers as a TypeInitializationException.
            _renveFenSettings = LoadConfigurationFromJsonFile();
        }

        private static RenveFenSettings LoadConfigurationFromJsonFile()
        {
            // Stays 0 when tracing is off, so TraceLeave calls receive 0 as the start time.
            long startTimestamp = 0;
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (_log.ShouldTrace("LoadConfigurationFromJsonFile()", traceConfig, null, null))
            {
                _log.TraceEnter("LoadConfigurationFromJsonFile()", traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            RenveFenSettings settings;
            try
            {
                try
                {
                    using var reader = new StreamReader(_pathToConfig);
                    var json = reader.ReadToEnd();
                    settings = JsonConvert.DeserializeObject<RenveFenSettings>(json);
                }
                catch (Exception)
                {
                    // Any read or parse failure, such as a missing file or malformed JSON, is
                    // replaced by this exception carrying the attempted path.
                    throw new NullReferenceException("Unable to find Cache Configuration at location: " + _pathToConfig);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_log.ShouldTrace("LoadConfigurationFromJsonFile()", traceConfig, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave("LoadConfigurationFromJsonFile()", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrows after tracing so the caller still sees the wrapped exception.
                throw;
            }

            // A null name marks the logged value as the method's return value rather than a named
            // argument.
            var resultNames = new string[] { null };
            var resultValues = new object[] { settings };
            if (_log.ShouldTrace("LoadConfigurationFromJsonFile()", traceConfig, resultNames, resultValues))
            {
                _log.TraceLeave("LoadConfigurationFromJsonFile()", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return settings;
        }

        public RenveFenSettings RenveFenSettings => _renveFenSettings;

        /// <summary>
        /// Returns the same cached instance as the instance property, without needing an object.
        /// </summary>
        public static RenveFenSettings GetRenveFenSettings => _renveFenSettings;

        public static bool IsRunningOnAzure => _isRunningOnAzure;
    }
}
