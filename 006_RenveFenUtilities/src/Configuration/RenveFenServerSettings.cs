/*
 * Loads the server options from an appsettings.json beside the application, or in its bin folder
 * on Azure, and caches them in a static field so later calls reuse one instance.
 * ReloadServerSettings clears that cache and goes through GetServerSettings, which rebuilds it.
 * When asked to watch, GetServerSettings attaches a FileSystemWatcher whose change handler reloads
 * the options and raises ConfigurationChanged with the new instance.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.IO;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Utilities.Properties;

namespace RenveFen.Utilities.Configuration
{
    /// <summary>
    /// RenveFenServerSettings provides the configuration for the server.
    /// </summary>
    [TraceAdapter]
    public static class RenveFenServerSettings
    {
        #region Private Members

        private const string CONFIGURATION_PATH = "appsettings.json";
        private static string _pathToConfig;
        /// <summary>
        /// Null means the next GetServerSettings call rereads and rebinds the file.
        /// </summary>
        private static ServerConfigurationOptions _serverConfigurationOptions;
        /// <summary>
        /// Held around both clearing the cache and fetching, so two reload calls cannot interleave
        /// those steps.
        /// </summary>
        private static readonly object ReloadLockObject = new object();
        private static readonly object GetServerSettingsLockObject = new object();

        /// <summary>
        /// At most one watcher is kept; each call with watchForChanges true replaces it.
        /// </summary>
        private static FileSystemWatcher _fileSystemWatcher;

        #endregion Private Members

        #region Public Methods/Events

        /// <summary>
        /// Occurs when [configuration changed].
        /// </summary>
        public static event EventHandler<ServerConfigurationOptions> ConfigurationChanged;

        /// <summary>
        /// Reloads the server settings.
        /// </summary>
        /// <returns></returns>
        public static ServerConfigurationOptions ReloadServerSettings(bool watchForChanges = false)
        {
            lock (ReloadLockObject)
            {
                // Clearing the cache makes GetServerSettings skip its early return and read the
                // file again.
                _serverConfigurationOptions = null;

                return GetServerSettings(watchForChanges);
            }
        }

        /// <summary>
        /// Gets the server settings.
        /// </summary>
        /// <returns></returns>
        public static ServerConfigurationOptions GetServerSettings(bool watchForChanges = false)
        {
            lock (GetServerSettingsLockObject)
            {
                if (RuntimeConstants.IsAzureEnvironment())
                {
                    // For example, a base directory of C:\app\ gives C:\app\bin\appsettings.json.
                    _pathToConfig = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin"), CONFIGURATION_PATH);
                }
                else
                {
                    _pathToConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_PATH);
                }

                // This check runs before the cache check, so a missing file throws even when
                // options are already cached.
                if (!File.Exists(_pathToConfig))
                {
                    throw new FileNotFoundException("Configuration file not found.", _pathToConfig);
                }

                if (watchForChanges)
                {
                    // Initialize watcher.

                    // Before we add a new one, ensure that we remove the old one, if it existed.
                    if (_fileSystemWatcher != null)
                    {
                        // Events are stopped and the handler detached before disposal so the old
                        // watcher no longer reloads.
                        _fileSystemWatcher.EnableRaisingEvents = false;
                        _fileSystemWatcher.Changed -= FileSystemWatcherOnChanged;
                        _fileSystemWatcher.Dispose();
                    }

                    // The filter is the exact file name, so only changes to that file in its
                    // directory are reported.
                    _fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(_pathToConfig), Path.GetFileName(_pathToConfig));
                    _fileSystemWatcher.Changed += FileSystemWatcherOnChanged;
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }

                // This check comes after the watcher setup, so a cached call with watchForChanges
                // true still gets a new watcher.
                if (_serverConfigurationOptions != null)
                {
                    return _serverConfigurationOptions;
                }

                Serilog.Log.Information("(Re)Loading server configuration...");

                var builder = new ConfigurationBuilder().AddJsonFile(_pathToConfig, optional: false, reloadOnChange: watchForChanges);

                var configuration = builder.Build();

                var configurationOptions = new ServerConfigurationOptions();
                // Only the serverConfiguration section is bound; properties with no matching key
                // keep their defaults.
                configuration.GetSection("serverConfiguration").Bind(configurationOptions);

                Serilog.Log.Information("Configuration loaded.");

                Serilog.Log.Debug("Configuration :\n{0}", configuration.GetDebugView());

                _serverConfigurationOptions = configurationOptions;

                return configurationOptions;
            }
        }

        /// <summary>
        /// Called when [configuration changed].
        /// </summary>
        /// <param name="e">The <see cref="ServerConfigurationOptions"/> instance containing the event data.</param>
        private static void OnConfigurationChanged(ServerConfigurationOptions e)
        {
            Serilog.Log.Information("Configuration changed.");

            // The sender is null because the class is static.
            ConfigurationChanged?.Invoke(null, e);
        }

        /// <summary>
        /// Files the system watcher on changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FileSystemEventArgs"/> instance containing the event data.</param>
        private static void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // ReloadServerSettings is called with watchForChanges false, so the existing watcher
            // is kept rather than recreated.
            OnConfigurationChanged(ReloadServerSettings());
        }

        #endregion Public Methods/Events
    }
}
