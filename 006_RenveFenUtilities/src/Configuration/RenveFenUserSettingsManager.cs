/*
 * Keeps one shared copy of the user's settings for the process and stores it as indented JSON in a
 * Settings folder next to the entry assembly, with the file name picked by whether this is a
 * testing build. LoadSettings fills the live settings from the file, or from defaults, and keeps a
 * cloned snapshot. Callers edit CurrentSettings, HasChanges compares it with the snapshot and
 * UndoChanges restores from it. SaveSettings writes the file, raises ServerConnectionChanged when
 * the server choice or connection list differs, and then takes a new snapshot.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Properties;

namespace RenveFen.Utilities.Configuration
{
    public class RenveFenUserSettingsManager
    {

        #region Singleton implementation

        private static RenveFenUserSettingsManager _instance = null;
        private static readonly object Lock = new object();

        #endregion

        #region Logger details

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(RenveFenUserSettingsManager));

        #endregion

        #region User settings declarations

        public RenveFenUserSettings CurrentSettings
        {
            get
            {
                // Creates defaults on first access, so callers get an object even before
                // LoadSettings has run.
                _currentSettings = _currentSettings ?? new RenveFenUserSettings();
                return _currentSettings;
            }
        }
        private RenveFenUserSettings _currentSettings;
        /// <summary>
        /// Snapshot of the last loaded or saved state. It stays null until LoadSettings or
        /// SaveSettings runs, and while it is null HasChanges returns false.
        /// </summary>
        private RenveFenUserSettings _existingSettings;
        private static string SettingsFolderPath
        {
            get
            {
                // Resolved from the entry assembly's location, so the folder does not depend on
                // the current working directory.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Settings");
            }
        }
        private static string SettingsFileName
        {
            get
            {
                return RuntimeConstants.IsTestingBuild() ? "userTestBuildSettings.json" : "userDebugSettings.json";
            }
        }

        private RenveFenUserSettingsManager()
        {
        }

        public static RenveFenUserSettingsManager Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner ?? stops a second thread that waited on the lock from replacing
                // it.
                if (_instance == null)
                {
                    lock (Lock)
                    {
                        _instance = _instance ?? new RenveFenUserSettingsManager();
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region User settings methods

        public void SaveSettings()
        {
            if (!Directory.Exists(SettingsFolderPath))
            {
                Directory.CreateDirectory(SettingsFolderPath);
            }
            File.WriteAllText(Path.Combine(SettingsFolderPath, SettingsFileName), JsonConvert.SerializeObject(CurrentSettings, Formatting.Indented));
            // Must run before the snapshot is replaced below, or the comparison would never see a
            // difference. On the first save there is no snapshot, so no event is raised.
            if (_existingSettings != null && HasChangesServerSettings())
            {
                OnServerConnectionChanged();
            }
            _existingSettings = CloneSettings(CurrentSettings);
        }

        public void UndoChanges()
        {
            // Assigns a fresh copy, so later edits leave the snapshot untouched. References
            // obtained earlier from CurrentSettings still point to the discarded object.
            _currentSettings = CloneSettings(_existingSettings);
        }

        public void LoadSettings(bool forceReload = false)
        {
            // Passing forceReload discards unsaved edits instead of throwing.
            if (HasChanges() && !forceReload)
            {
                throw new InvalidOperationException("Cannot load settings when there are unsaved changes.");
            }

            string settingsFilePath = Path.Combine(SettingsFolderPath, SettingsFileName);

            // A missing file gives default settings and does not raise an error.
            _currentSettings = File.Exists(settingsFilePath) ?
                JsonConvert.DeserializeObject<RenveFenUserSettings>(File.ReadAllText(settingsFilePath)) :
                new RenveFenUserSettings();

            _existingSettings = CloneSettings(_currentSettings);
        }

        public event EventHandler ServerConnectionChanged;

        /// <summary>
        /// Returns at the first differing field, with the proxy comparison last. Only these fields
        /// count: SkinId, the layouts and the other values that CloneSettings copies are not
        /// compared, so changing only those reports no changes.
        /// </summary>
        public bool HasChanges()
        {
            if (_existingSettings == null)
            {
                return false;
            }

            if (_existingSettings.UserAutoSaveInterval != _currentSettings.UserAutoSaveInterval)
            {
                return true;
            }

            if (HasChangesServerSettings())
            {
                return true;
            }

            if (_existingSettings._RenveFenCellOptionShowGlyphs != _currentSettings._RenveFenCellOptionShowGlyphs)
            {
                return true;
            }

            if (_existingSettings._RenveFenCellOptionShowHighlightBackground != _currentSettings._RenveFenCellOptionShowHighlightBackground)
            {
                return true;
            }

            if (_existingSettings._RenveFenCellOptionShowHighlightBorders != _currentSettings._RenveFenCellOptionShowHighlightBorders)
            {
                return true;
            }

            if (_existingSettings.DisplayCommentsInTooltips != _currentSettings.DisplayCommentsInTooltips)
            {
                return true;
            }

            return _currentSettings.ProxyInformation.HasChanges(_existingSettings.ProxyInformation);
        }

        private bool HasChangesServerSettings()
        {
            // Callers reach this only once a snapshot exists, so _existingSettings is not null
            // here.
            if (_existingSettings.ServerConnectionIndex != _currentSettings.ServerConnectionIndex)
            {
                return true;
            }

            return _currentSettings.ServerConnections.HasChanges(_existingSettings.ServerConnections);
        }

        protected virtual void OnServerConnectionChanged()
        {
            // With no subscribers, the null-conditional call does nothing.
            ServerConnectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Scalar and reference values are assigned directly, so objects such as OverviewSettings
        /// or the layouts are shared by both copies. Server connections and the proxy are cloned
        /// item by item.
        /// </summary>
        private static RenveFenUserSettings CloneSettings(RenveFenUserSettings source, RenveFenUserSettings target = null)
        {
            target = target ?? new RenveFenUserSettings();

            target.ServerConnectionIndex = source.ServerConnectionIndex;
            target.UserAutoSaveInterval = source.UserAutoSaveInterval;
            target._RenveFenCellOptionShowGlyphs = source._RenveFenCellOptionShowGlyphs;
            target._RenveFenCellOptionShowHighlightBackground = source._RenveFenCellOptionShowHighlightBackground;
            target._RenveFenCellOptionShowHighlightBorders = source._RenveFenCellOptionShowHighlightBorders;
            target.DisplayCommentsInTooltips = source.DisplayCommentsInTooltips;
            target.SerialisedCredentialCache = source.SerialisedCredentialCache;
            target.UserAutoSaveInterval = source.UserAutoSaveInterval;
            target.SkinId = source.SkinId;
            target.OverviewSettings = source.OverviewSettings;
            target.LastUsedAuthenticationProvider = source.LastUsedAuthenticationProvider;
            target.LastLoginAutoOpen = source.LastLoginAutoOpen;
            target.CommentsUILayout = source.CommentsUILayout;
            target.MappingUILayout = source.MappingUILayout;
            // AddRange appends, so entries already in a passed-in target are kept.
            target.ServerConnections.AddRange(source.ServerConnections.Select(x => x.Clone()).ToList());
            // A null proxy in the source becomes a new ProxyInformation, so the proxy comparison
            // in HasChanges has a value on the snapshot side.
            target.ProxyInformation = source.ProxyInformation?.Clone() ?? new ProxyInformation();

            return target;
        }

        #endregion 
    }
}
