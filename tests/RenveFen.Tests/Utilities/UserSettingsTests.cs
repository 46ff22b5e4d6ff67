/*
 * Tests of the user settings singleton, which persists to Settings/userDebugSettings.json beside
 * the entry assembly. Each test forces a reload, edits CurrentSettings, saves, then checks the
 * reloaded or undone values. Every finally block deletes the file, and the folder if the test
 * created it, then reloads so the shared instance starts clean for the next test.
 * GlobalStateCollection disables parallel runs for every class in that collection, since they
 * share this instance.
 */
using System;
using System.IO;
using System.Reflection;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using Xunit;

namespace RenveFen.Tests.Utilities
{
    /// <summary>Tests of process-wide state (settings singleton, global logger) run alone, one at a time.</summary>
    [CollectionDefinition("GlobalState", DisableParallelization = true)]
    public class GlobalStateCollection { }

    [Collection("GlobalState")]
    public class UserSettingsTests
    {
        // Jobs 5 and 6 (choose server connection, user preferences): settings are written to
        // Settings/userDebugSettings.json beside the entry assembly and read back on start-up; the
        // chosen connection gives the URL every server call uses.
        [Fact]
        public void SavedSettingsAreLoadedBackAndTheChosenServerIsUsed()
        {
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Settings");
            var file = Path.Combine(folder, "userDebugSettings.json");
            // Recorded so cleanup removes the folder only when this test created it.
            var folderExisted = Directory.Exists(folder);
            var manager = RenveFenUserSettingsManager.Instance;
            try
            {
                // The true argument lets the load go ahead despite unsaved edits; the plain call
                // below throws once HasChanges is true.
                manager.LoadSettings(true);
                manager.CurrentSettings.ServerConnections.Clear();
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = "http://main.example/", FallbackUrl = "http://fallback.example/" });
                manager.CurrentSettings.ServerConnectionIndex = 0;
                manager.CurrentSettings.UserAutoSaveInterval = 12;
                var changed = 0;
                // Counts ServerConnectionChanged events raised by the save; the handler is
                // detached straight after so the singleton keeps no reference to this test's
                // closure.
                EventHandler onChanged = (s, e) => changed++;
                manager.ServerConnectionChanged += onChanged;
                manager.SaveSettings();
                manager.ServerConnectionChanged -= onChanged;

                Assert.True(File.Exists(file));
                Assert.Equal(1, changed);

                // An edit after saving makes HasChanges true, which is what makes the plain
                // LoadSettings throw InvalidOperationException.
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = "http://other.example/" });
                Assert.True(manager.HasChanges());
                Assert.Throws<InvalidOperationException>(() => manager.LoadSettings());

                // A forced reload drops the unsaved second connection and restores the saved list
                // of one with interval 12.
                manager.LoadSettings(true);
                Assert.Single(manager.CurrentSettings.ServerConnections);
                Assert.Equal(12, manager.CurrentSettings.UserAutoSaveInterval);
                Assert.Equal("http://main.example/", ConnectionUtils.CurrentServerUrl);
                // Setting UsingFallbackUrl on the current connection switches CurrentServerUrl to
                // its FallbackUrl.
                manager.CurrentSettings.CurrentServerConnection.UsingFallbackUrl = true;
                Assert.Equal("http://fallback.example/", ConnectionUtils.CurrentServerUrl);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
                if (!folderExisted && Directory.Exists(folder)) Directory.Delete(folder);
                // Reloading after the file is deleted keeps this test's values out of later tests.
                manager.LoadSettings(true);
            }
        }

        // Job 6 (user preferences), undo after a save: the saved layout and sign-in values stay, only the later edit
        // goes back.
        [Fact]
        public void UndoAfterSaveKeepsTheSavedLayoutAndSignInValues()
        {
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Settings");
            var file = Path.Combine(folder, "userDebugSettings.json");
            var folderExisted = Directory.Exists(folder);
            var manager = RenveFenUserSettingsManager.Instance;
            try
            {
                manager.LoadSettings(true);
                manager.CurrentSettings.LastUsedAuthenticationProvider = "Windows";
                manager.CurrentSettings.LastLoginAutoOpen = "Company A";
                manager.CurrentSettings.MappingUILayout = new byte[] { 1, 2 };
                manager.SaveSettings();

                manager.CurrentSettings.UserAutoSaveInterval = 30;
                manager.UndoChanges();

                // This test never set the interval before saving, so 5 is whatever the save
                // stored; undo returns to that saved state, discarding the 30.
                Assert.Equal(5, manager.CurrentSettings.UserAutoSaveInterval);
                Assert.Equal("Windows", manager.CurrentSettings.LastUsedAuthenticationProvider);
                Assert.Equal("Company A", manager.CurrentSettings.LastLoginAutoOpen);
                Assert.Equal(new byte[] { 1, 2 }, manager.CurrentSettings.MappingUILayout);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
                if (!folderExisted && Directory.Exists(folder)) Directory.Delete(folder);
                manager.LoadSettings(true);
            }
        }
    }
}
