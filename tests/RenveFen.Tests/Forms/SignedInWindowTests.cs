/*
 * Tests MainForm and controls it hosts against a LocalServer, setting the client Program's private
 * static state (IsLoggedIn, Roles, MainTCForm, RefreshList) by reflection. Each test reloads the
 * user settings, and most add a connection to the local server and call RestClient.ResetInstance.
 * Two tests run MainForm under Application.Run and do their work in WinForms timer ticks. Those
 * ticks close every other open form, and the tests end by setting ForceClose and calling Close.
 * The other tests call private methods directly and then inspect the recorded request bodies. Each
 * finally block clears the settings manager's ServerConnectionChanged field and reloads the
 * settings, so the next test in the GlobalState collection starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Newtonsoft.Json.Linq;
using RenveFen.Client.CarbonX;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Calculations.TaxReturn;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;
using RenveFen.Tests.Utilities;
using RenveFen.Utilities.WaitOperations;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace RenveFen.Tests.Forms
{
    [Collection("GlobalState")]
    public class SignedInWindowTests
    {
        /// <summary>
        /// One set of flags covers instance and static, public and non-public members, so every
        /// reflective lookup in this class can use it.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        private static readonly Type ClientProgram = typeof(MainForm).Assembly.GetType("RenveFen.Client.Program");

        // Sign-in, once the licence check passes (MainForm.DisplaySignIn): the provider items are asked of the server and the
        // signed-in menu is built without those it rules out. Here Entra ID is active and not linked, Active Directory is not active.
        [Fact]
        public void SignedInMenuOffersOnlyTheProviderLinksTheServerLeavesOpen()
        {
            // Answers keyed by request path; any other path gets 404 from the handler.
            var answers = new Dictionary<string, string>
            {
                ["/api/AuthenticationProviders/ActiveAuthenticationProviders"] = "[0,1]",
                ["/api/AuthenticationProviders/GetAllLinkedActiveAuthenticationProvidersForUser"] = "[]",
                ["/api/AuthenticationProviders/GetUnAllowedAuthenticationProvidersForUser"] = "[]",
            };
            var server = new LocalServer((request, body) => answers.TryGetValue(request.Url.AbsolutePath, out var answer) ? Tuple.Create(200, answer) : Tuple.Create(404, ""));
            var settings = RenveFenUserSettingsManager.Instance;
            settings.LoadSettings(true);
            settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
            // Called after the connection is added and again in finally, so the next test does not
            // start with this test's client.
            RestClient.ResetInstance();
            var main = new MainForm();
            try
            {
                // The signed-in flag and the role are set before the lookup and the menu build
                // read them.
                ClientProgram.GetField("IsLoggedIn", Any).SetValue(null, true);
                ClientProgram.GetField("Roles", Any).SetValue(null, new[] { "Preparer" });
                var bar = (Bar)typeof(MainForm).GetField("barMain", Any).GetValue(main);
                var lookup = typeof(MainForm).GetMethod("GetAuthProviderMenuItemsThatShouldBeVisible", Any);

                // The private method returns a Task of captions to leave out; RunSynchronously
                // waits for it on this thread, and its three arguments are passed as null.
                var itemsToLeaveOut = AsyncExtensions.RunSynchronously(() => (Task<List<string>>)lookup.Invoke(main, new object[] { null, null, null }));
                MenuStripHelper.PopulateMenuStrip(bar, main, itemsToLeaveOut);

                // The first link of the main bar is taken as the File submenu, and the captions of
                // its links are collected.
                var file = ((BarSubItem)bar.ItemLinks[0].Item).ItemLinks.Select(l => l.Caption).ToList();
                Assert.Contains("Link Entra ID Account", file);
                Assert.DoesNotContain("Link Active Directory Account", file);
            }
            finally
            {
                ClientProgram.GetField("IsLoggedIn", Any).SetValue(null, false);
                ClientProgram.GetField("Roles", Any).SetValue(null, new string[0]);
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", Any)?.SetValue(settings, null);
                main.Dispose();
                server.Dispose();
                settings.LoadSettings(true);
                RestClient.ResetInstance();
            }
        }

        // Closing the last document tab while the focus is inside it; the next document that opens then loads.
        [Fact]
        public void LastDocumentClosesWithTheFocusInsideAndTheNextOneLoads()
        {
            RenveFenUserSettingsManager.Instance.LoadSettings(true);
            var main = new MainForm();
            ClientProgram.GetField("MainTCForm", Any).SetValue(null, main);
            var view = (TabbedView)typeof(MainForm).GetField("tvMain", Any).GetValue(main);
            Exception closing = null;
            var focusInside = false;
            var next = new UserControl();
            var nextLoaded = false;
            next.Load += (s, e) => nextLoaded = true;
            // Ticks only inside Application.Run, so the work below happens once the main window's
            // loop is running.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // The signed-out start asks for a server first.
                var dialogs = Application.OpenForms.Cast<Form>().Where(f => f != main).ToList();
                // While any other form is open, the tick closes all of them and waits for a later
                // tick; the work begins on the first tick that finds none.
                if (dialogs.Count > 0) { dialogs.ForEach(f => f.Close()); return; }
                // Stopped first, so the work runs only once even if a later step pumps messages.
                timer.Stop();
                var box = new TextBox();
                var first = new UserControl { Controls = { box } };
                var document = main.AddDocument(first);
                box.Focus();
                // Records whether focus really landed inside the document, since the test is about
                // closing with the focus there.
                focusInside = first.ContainsFocus;
                // An exception from closing is kept rather than thrown, so the window still closes
                // and the assertion reports it.
                try { view.Controller.Close(document); } catch (Exception ex) { closing = ex; }
                main.AddDocument(next);
                // Pumps pending messages so the next document's Load can run before the window
                // closes.
                Application.DoEvents();
                typeof(MainForm).GetField("ForceClose", Any).SetValue(main, true);
                main.Close();
            };
            timer.Start();
            try
            {
                // Blocks until the main window closes; the timer ticks run inside this loop.
                Application.Run(main);
            }
            finally
            {
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", Any)?.SetValue(RenveFenUserSettingsManager.Instance, null);
            }

            Assert.True(focusInside);
            Assert.Null(closing);
            Assert.True(nextLoaded);
        }

        // Opening the tax-return RTC while another document is open (as from the overview, or from the tax-return trial
        // balance's RTC button): the new document is shown and loads, so its data is asked of the server before MainForm
        // reads the title that data gives.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TaxReturnRtcOpenedBesideAnotherDocumentAsksTheServerForItsData(bool fromTrialBalance)
        {
            // Comment requests get an empty array; every other path gets 404, which can bring up
            // error messages that the closer timer dismisses.
            var server = new LocalServer((request, body) => request.Url.AbsolutePath.StartsWith("/api/Comments/") ? Tuple.Create(200, "[]") : Tuple.Create(404, ""));
            var settings = RenveFenUserSettingsManager.Instance;
            settings.LoadSettings(true);
            // As Program.Main sets them up before the main window.
            ClientProgram.GetProperty("RefreshList", Any).SetValue(null, Activator.CreateInstance(ClientProgram.GetProperty("RefreshList", Any).PropertyType));
            WaitOperationManager.SetWaitFormType(typeof(RenveFenWaitForm));
            // SignalR updates are switched off for the test and switched back on in finally.
            WaitOperationManager.UseSignalRUpdates(false);
            var main = new MainForm();
            ClientProgram.GetField("MainTCForm", Any).SetValue(null, main);
            // The signed-out start asks for a server first; later the server's error messages are closed.
            var closer = new Timer { Interval = 200 };
            // Every 200 ms this closes every form other than the main window.
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != main).ToList().ForEach(f => f.Close());
            closer.Start();
            // The work waits 1500 ms, which gives the closer several ticks to dismiss the server
            // prompt shown at the signed-out start.
            var timer = new Timer { Interval = 1500 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // The connection and the signed-in state are set only here, after the signed-out
                // start has run.
                settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                RestClient.ResetInstance();
                ClientProgram.GetField("IsLoggedIn", Any).SetValue(null, true);
                ClientProgram.GetField("Roles", Any).SetValue(null, new[] { "Preparer" });
                // Another document is opened first, so the RTC is opened beside it.
                main.AddDocument(new UserControl());
                try
                {
                    // Either calls ShowTRRTC directly or invokes the trial balance control's
                    // private click handler with company 1 and calculation 1.
                    if (!fromTrialBalance) main.ShowTRRTC(1, 1, Guid.Empty);
                    else typeof(TrialBalanceControl).GetMethod("btnRTC_Click", Any).Invoke(new TrialBalanceControl { CurrentCompanyID = 1, CalculationID = 1 }, new object[] { null, EventArgs.Empty });
                }
                catch (Exception) { }
                // The closer is stopped before the main window itself is closed.
                closer.Stop();
                typeof(MainForm).GetField("ForceClose", Any).SetValue(main, true);
                main.Close();
            };
            timer.Start();
            try
            {
                Application.Run(main);
            }
            finally
            {
                WaitOperationManager.UseSignalRUpdates(true);
                ClientProgram.GetField("IsLoggedIn", Any).SetValue(null, false);
                ClientProgram.GetField("Roles", Any).SetValue(null, new string[0]);
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", Any)?.SetValue(settings, null);
                server.Dispose();
                settings.LoadSettings(true);
                RestClient.ResetInstance();
            }

            // The requests list is read under its lock; the test passes if any recorded request
            // posted GetRTCXML.
            lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("POST /api/TRRTC/GetRTCXML "));
        }

        // CarbonX DA180 account: the declaration date goes on the form as today's eight digits, day, month and year, also
        // under a culture that writes the month first with no leading zeros.
        [Fact]
        public void DeclarationDateIsTodaysEightDigitsUnderAMonthFirstCulture()
        {
            // Every call gets status 200 with a JSON empty string as its body.
            var server = new LocalServer((request, body) => Tuple.Create(200, "\"\""));
            var settings = RenveFenUserSettingsManager.Instance;
            settings.LoadSettings(true);
            settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
            RestClient.ResetInstance();
            var main = new MainForm();
            ClientProgram.GetField("MainTCForm", Any).SetValue(null, main);
            // The thread's culture is saved here and restored in finally.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-US writes the month before the day.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                var rows = new List<CarbonCalculation> { new CarbonCalculation { IsDA180_01A_1 = true, Gas = GasType.CO2, IPCCCode = "1.A.1", EnvironmentalLevyRate = 120 } };
                using (var control = new CarbonxManagerControl())
                    typeof(CarbonxManagerControl).GetMethod("GetDA180", Any).Invoke(control, new object[] { rows, new List<Tuple<string, string>>(), CalculationLabel.Calculated });

                string posted;
                // Single requires that exactly one PDF report request was posted.
                lock (server.Requests) posted = server.Requests.Single(r => r.StartsWith("POST /api/PDFReports/GetPDFReportDocument "));
                // TableData is a JSON string inside the body, so it is parsed again; the date is
                // the single row of the tuple whose Item1 is Table_DeclarationDate.
                var date = JArray.Parse((string)JObject.Parse(posted.Substring(posted.IndexOf('{')))["TableData"]).Single(t => (string)t["Item1"] == "Table_DeclarationDate")["Item2"].Single();
                // Columns Col1 to Col8 are joined in order and compared with today's date
                // formatted as ddMMyyyy.
                Assert.Equal(DateTime.Now.ToString("ddMMyyyy"), string.Concat(Enumerable.Range(1, 8).Select(i => (string)date["Col" + i])));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", Any)?.SetValue(settings, null);
                main.Dispose();
                server.Dispose();
                settings.LoadSettings(true);
                RestClient.ResetInstance();
            }
        }

        // CarbonX DA180 schedule 01B2 (fugitive emissions): each gas of a source code is listed with its own warming
        // potential, methane 23 and carbon dioxide 1, in D = A x B x GWP x 1000.
        [Fact]
        public void FugitiveEmissionsScheduleListsEachGasWithItsWarmingPotential()
        {
            var server = new LocalServer((request, body) => Tuple.Create(200, "\"\""));
            var settings = RenveFenUserSettingsManager.Instance;
            settings.LoadSettings(true);
            settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
            RestClient.ResetInstance();
            var main = new MainForm();
            ClientProgram.GetField("MainTCForm", Any).SetValue(null, main);
            try
            {
                // Two rows, methane and carbon dioxide, share the same source code and the same
                // factors.
                var rows = new[] { GasType.CH4, GasType.CO2 }.Select(gas => new CarbonCalculation { IsDA180_01B_2 = true, Gas = gas, IPCCCode = "1.B.1.a", FugitiveEmissionFactor = 0.5, FugitiveConversionFactor = 2, ActivityInTonnes = 3 }).ToList();
                using (var control = new CarbonxManagerControl())
                    typeof(CarbonxManagerControl).GetMethod("GetDA180_01B2", Any).Invoke(control, new object[] { rows, new List<Tuple<string, string>>(), CalculationLabel.Calculated });

                string posted;
                lock (server.Requests) posted = server.Requests.Single(r => r.StartsWith("POST /api/PDFReports/GetPDFReportDocument "));
                // The first tuple of TableData is taken as the schedule's table, and its rows are
                // read.
                var table = JArray.Parse((string)JObject.Parse(posted.Substring(posted.IndexOf('{')))["TableData"])[0]["Item2"];
                // Col6 holds D. Sorting by text length makes the check independent of row order,
                // and the expected values are 1000 times each gas's warming potential.
                Assert.Equal(new[] { "23000", "1000" }, table.Select(r => (string)r["Col6"]).OrderByDescending(d => d.Length));
            }
            finally
            {
                typeof(RenveFenUserSettingsManager).GetField("ServerConnectionChanged", Any)?.SetValue(settings, null);
                main.Dispose();
                server.Dispose();
                settings.LoadSettings(true);
                RestClient.ResetInstance();
            }
        }
    }
}
