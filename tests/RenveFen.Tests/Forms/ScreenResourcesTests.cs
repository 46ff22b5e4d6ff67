/*
 * Checks that client screens can be built and used against a local server that answers each
 * request with an empty JSON array. Each test keeps Program's static MainTCForm, reloads the
 * settings singleton and adds the local server's URL as a connection, then creates a MainForm and
 * sets it as MainTCForm before building the screen. That order matters: the connection is in the
 * settings before MainForm is constructed, and the screen is built only after MainTCForm points at
 * a live window. The finally blocks put back the earlier main window, dispose the server, clear
 * the settings singleton's ServerConnectionChanged handlers and reload the settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenveFen.Client.Forms;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Calculations.Standard;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Tests.Utilities;
using Xunit;

namespace RenveFen.Tests.Forms
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, and these tests change the settings
    /// singleton and Program's static main window field.
    /// </summary>
    [Collection("GlobalState")]
    public class ScreenResourcesTests
    {
        // The overview and the standard CTC screen build from the resources their designers read (ComponentResourceManager),
        // as the main window opens them with a server saved as the connection: here a local one answering each call with [].
        [Fact]
        public void OverviewAndCtcScreensAreCreated()
        {
            var server = new LocalServer((request, body) => Tuple.Create(200, "[]"));

            // The Settings folder beside the entry assembly; recording whether it existed lets the
            // cleanup remove the folder only when this test created it.
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Settings");
            var folderExisted = Directory.Exists(folder);
            var manager = RenveFenUserSettingsManager.Instance;
            var mainField = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program").GetField("MainTCForm", BindingFlags.Static | BindingFlags.NonPublic);
            // Restored in the finally so later tests in the collection find the static field as it
            // was.
            var previousMain = mainField.GetValue(null);
            try
            {
                manager.LoadSettings(true);
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                // Persisted before MainForm is constructed, so the window starts with the server
                // already saved as its connection.
                manager.SaveSettings();
                using (var main = new MainForm())
                {
                    mainField.SetValue(null, main);
                    // Each screen is disposed right after construction; the test passes if neither
                    // constructor throws.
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
                // Directory.Delete without recursion fails on a non-empty folder, so this runs
                // only after the settings file is deleted.
                if (!folderExisted && Directory.Exists(folder)) Directory.Delete(folder);
                manager.LoadSettings(true);
            }
        }

        // The standard DTC's FCA button while the grid has no current row (an empty grid): the failure is reported
        // through Program.HandleError's message box, like the other buttons, not thrown out of the click handler.
        [Fact]
        public void DtcFcaOnAnEmptyGridIsReportedNotThrown()
        {
            // Static is included so the same flags find the static MainTCForm field and
            // RefreshList property as well as the screen's instance members.
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            var clientProgram = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program");
            var mainField = clientProgram.GetField("MainTCForm", any);
            var previousMain = mainField.GetValue(null);
            var server = new LocalServer((request, body) => Tuple.Create(200, "[]"));
            var manager = RenveFenUserSettingsManager.Instance;
            var reported = 0;
            var closer = new Timer { Interval = 200 };
            // A modal message box runs its own message loop, so this timer still ticks while one
            // is open; each window other than the main one is counted and closed, which lets the
            // blocked click handler return.
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => !(f is MainForm)).ToList().ForEach(f => { reported++; f.Close(); });
            try
            {
                manager.LoadSettings(true);
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                // Gives Program.RefreshList a new instance of its declared property type, made
                // through its parameterless constructor, before the DTC screen is built.
                clientProgram.GetProperty("RefreshList", any).SetValue(null, Activator.CreateInstance(clientProgram.GetProperty("RefreshList", any).PropertyType));
                using (var main = new MainForm())
                {
                    mainField.SetValue(null, main);
                    using (var dtc = new DTCControl())
                    {
                        closer.Start();
                        // With the null sender used here, an exception escaping the handler would
                        // come out of Invoke as a TargetInvocationException and fail the test.
                        typeof(DTCControl).GetMethod("btnFCA_Click", any).Invoke(dtc, new object[] { null, EventArgs.Empty });
                    }
                }
            }
            finally
            {
                closer.Stop();
                mainField.SetValue(null, previousMain);
                server.Dispose();
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", any)?.SetValue(manager, null);
                manager.LoadSettings(true);
                // Resets the shared RestClient instance, which was used against this test's server
                // during the test.
                RenveFen.Client.Helpers.RestClient.ResetInstance();
            }

            // At least one window opened and was closed by the timer, which is how a HandleError
            // message box shows up here.
            Assert.True(reported > 0);
        }

        // Right-clicking a mapped Map cell of a CTC_M row on an editable CFC screen: the mapping can be unmapped, its sign
        // swapped and its percentage set, as on the other rows.
        [Fact]
        public void CfcMenuOnAMappedCtcMCellOffersThePercentage()
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            var mainField = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program").GetField("MainTCForm", any);
            var previousMain = mainField.GetValue(null);
            var server = new LocalServer((request, body) => Tuple.Create(200, "[]"));
            var manager = RenveFenUserSettingsManager.Instance;
            try
            {
                manager.LoadSettings(true);
                manager.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                using (var main = new MainForm())
                {
                    mainField.SetValue(null, main);
                    using (var cfc = new CfcControl())
                    {
                        var grid = (DataGridView)typeof(CfcControl).GetField("dgvCTC", any).GetValue(cfc);
                        // Builds the grid's context menu, used below as grid.ContextMenuStrip,
                        // before any column or row exists.
                        typeof(CfcControl).GetMethod("CreateMappingMenu", any).Invoke(cfc, new object[] { grid });
                        typeof(CfcControl).GetField("_editable", any).SetValue(cfc, true);
                        // The ItemID 5 matches the 5 in the Map cell's CellTag below, which makes
                        // that cell the mapped one.
                        var mapping = new WorksheetMapping { ItemType = SelectHelper.CreateTag("CFC", string.Empty), ItemID = 5 };
                        // IsPopulated is set by reflection through the property found on
                        // XmlObject.
                        typeof(XmlObject).GetProperty("IsPopulated").SetValue(mapping, true);
                        typeof(RenveFen.Client.UserControls.Base.MappableControl).GetProperty("ThisWorksheetMappings").SetValue(cfc, new List<WorksheetMapping> { mapping });
                        grid.Columns.Add("Map", "Map");
                        // The CTC_M group code is the case under test; LocalData is given as an
                        // empty dictionary.
                        var row = new DataGridViewRow { Tag = new Row { CalculationGroupCode = "CTC_M", LocalData = new Dictionary<string, object>() } };
                        row.CreateCells(grid);
                        row.Cells[0].Tag = new CellTag(CellType.UserInputted, 5);
                        grid.Rows.Add(row);
                        // The only cell of the only row is made current.
                        grid.CurrentCell = grid.Rows[0].Cells[0];

                        // A right-click sets the menu's source grid (Mono's internal setter) and raises Opening.
                        typeof(ContextMenuStrip).GetMethod("SetSourceControl", any).Invoke(grid.ContextMenuStrip, new object[] { grid });
                        // The Opening handler is called directly with a fresh CancelEventArgs, as
                        // a right-click would raise it.
                        typeof(CfcControl).GetMethod("ContextMenuStrip_Opening", any).Invoke(cfc, new object[] { grid.ContextMenuStrip, new CancelEventArgs() });

                        // The menu items are looked up by name, so renaming "Unmap" or
                        // "Percentage" breaks these checks.
                        Assert.True(grid.ContextMenuStrip.Items["Unmap"].Enabled);
                        Assert.True(grid.ContextMenuStrip.Items["Percentage"].Enabled);
                    }
                }
            }
            finally
            {
                mainField.SetValue(null, previousMain);
                server.Dispose();
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", any)?.SetValue(manager, null);
                manager.LoadSettings(true);
                RenveFen.Client.Helpers.RestClient.ResetInstance();
            }
        }
    }
}
