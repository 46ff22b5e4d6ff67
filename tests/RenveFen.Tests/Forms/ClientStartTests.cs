using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenveFen.Client.Forms;
using RenveFen.Utilities.Configuration;
using Xunit;

namespace RenveFen.Tests.Forms
{
    [Collection("GlobalState")]
    public class ClientStartTests
    {
        private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        // The start (as Program.Main does it): with no server configured the main window loads signed out, builds its
        // signed-out menu and opens the server connections dialog.
        [Fact]
        public void ClientStartsSignedOutAndAsksForAServer()
        {
            RenveFenUserSettingsManager.Instance.LoadSettings(false);
            var opened = new List<string>();
            var menu = new List<string>();
            var main = new MainForm();
            typeof(MainForm).Assembly.GetType("RenveFen.Client.Program").GetField("MainTCForm", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, main);
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var dialogs = Application.OpenForms.Cast<Form>().Where(f => f != main).ToList();
                if (opened.Count == 0 && dialogs.Count > 0)
                {
                    opened.AddRange(dialogs.Select(f => f.GetType().Name));
                    menu.AddRange(All(main).OfType<MenuStrip>().SelectMany(m => m.Items.Cast<ToolStripItem>()).Where(i => i.Available).Select(i => i.Text));
                }
                if (dialogs.Count > 0) { dialogs.ForEach(f => f.Close()); return; }
                if (opened.Count == 0) return;
                // Once the load has finished, close without the "Close RenveFen?" question, as the update path does.
                timer.Stop();
                typeof(MainForm).GetField("ForceClose", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, true);
                main.Close();
            };
            timer.Start();
            try
            {
                Application.Run(main);
            }
            finally
            {
                // The main window stays subscribed to the settings singleton for the life of the process; this one is gone.
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(RenveFenUserSettingsManager.Instance, null);
            }

            Assert.Contains("ServerConnections", opened);
            Assert.Equal(new[] { "File", "Tools", "Help" }, menu);
        }

        // A start that fails before the main window exists (e.g. the proxy lookup) is reported as Program.Main does it:
        // the message is shown and the handler returns instead of throwing on the missing main window.
        [Fact]
        public void StartErrorBeforeTheMainWindowIsShownWithoutCrash()
        {
            var program = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program");
            var mainField = program.GetField("MainTCForm", BindingFlags.Static | BindingFlags.NonPublic);
            var before = mainField.GetValue(null);
            mainField.SetValue(null, null);
            try
            {
                var shown = new List<string>();
                Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> show = (text, caption, buttons, icon) => { shown.Add(text); return DialogResult.OK; };
                var handleError = program.GetMethods(BindingFlags.Static | BindingFlags.Public).Single(m => m.Name == "HandleError" && m.GetParameters().Length == 4);
                var high = Enum.Parse(handleError.GetParameters()[1].ParameterType, "High");
                handleError.Invoke(null, new object[] { new InvalidOperationException("proxy lookup failed"), high, "proxy lookup failed", show });
                Assert.Equal(new[] { "proxy lookup failed" }, shown);
            }
            finally
            {
                mainField.SetValue(null, before);
            }
        }
    }
}
