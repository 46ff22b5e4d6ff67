using System;
using System.IO;
using System.Reflection;
using RenveFen.Client.Forms;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Calculations.Standard;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Tests.Utilities;
using Xunit;

namespace RenveFen.Tests.Forms
{
    [Collection("GlobalState")]
    public class ScreenResourcesTests
    {
        // The overview and the standard CTC screen build from the resources their designers read (ComponentResourceManager),
        // as the main window opens them with a server saved as the connection: here a local one answering each call with [].
        [Fact]
        public void OverviewAndCtcScreensAreCreated()
        {
            var server = new LocalServer((request, body) => Tuple.Create(200, "[]"));

            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Settings");
            var folderExisted = Directory.Exists(folder);
            var manager = RenveFenUserSettingsManager.Instance;
            var mainField = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program").GetField("MainTCForm", BindingFlags.Static | BindingFlags.NonPublic);
            var previousMain = mainField.GetValue(null);
            try
            {
                manager.LoadSettings(true);
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                manager.SaveSettings();
                using (var main = new MainForm())
                {
                    mainField.SetValue(null, main);
                    using (new OverviewControl()) { }
                    using (new CTCControl()) { }
                }
            }
            finally
            {
                mainField.SetValue(null, previousMain);
                server.Dispose();
                // The main window stays subscribed to the settings singleton; this one is gone.
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(manager, null);
                File.Delete(Path.Combine(folder, "userDebugSettings.json"));
                if (!folderExisted && Directory.Exists(folder)) Directory.Delete(folder);
                manager.LoadSettings(true);
            }
        }
    }
}
