/*
 * Menu click handlers that open help resources, licence screens and the company, group and
 * tax-year managers from the main form. Each handler wraps its work in try/catch and passes any
 * exception to Program.HandleError, so a failure never escapes the click event. The manager
 * handlers share one pattern: build a one-entry dictionary keyed "RequestedWindowType", call
 * BringWindowToFront with it, and create a new control for AddDocument only when that call returns
 * false. The licence-info handler reads and fills the shared _licence field, so the server call is
 * made only while no licence is cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using RenveFen.CarbonX;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Dialogs.Global;
using RenveFen.Logic;
using RenveFen.Logic.Licencing;
using RenveFen.Tracer;
using RenveFen.UserControls;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Managers;
using RenveFen.Utilities;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        #region Menu Button Events

        private void MenuItemOnItemClick_SupportPortal(object sender, ItemClickEventArgs e)
        {
            try
            {
                Process.Start("https://support.vendor.example");
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_AuditLog(object sender, ItemClickEventArgs e)
        {
            try
            {
                // ShowDialog with this form as owner blocks the handler until the viewer closes.
                new AuditViewer().ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_CarbonX(object sender, ItemClickEventArgs e)
        {
            try
            {
                // requested window
                var requestedwindow = new Dictionary<string, string>();
                // BringWindowToFront gets only this one entry; a false result means a new manager
                // control is built below, a true result means none is added.
                requestedwindow.Add("RequestedWindowType", "CarbonXManager");

                // check if already open
                if (!BringWindowToFront(requestedwindow))
                {
                    var mgr = new CarbonxManagerControl();
                    // This is the only AddDocument call in the file that names noRefresh, passing
                    // false explicitly.
                    AddDocument(mgr, noRefresh:false);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_ChangeServer(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Captured before the dialog runs, so it reflects the state on entry: with no URL
                // set, the user choosing OK leads to sign-in, while with a URL already set, OK
                // does nothing here and only Retry logs out.
                var noServerConfiguration = string.IsNullOrEmpty(ConnectionUtils.CurrentServerUrl);
                // Shown without an owner window, unlike the other dialogs in this file.
                var result = new ServerConnections(noServerConfiguration).ShowDialog();

                // something has changed
                if (noServerConfiguration && result == DialogResult.OK)
                    DisplaySignIn();
                else if (result == DialogResult.Retry)
                    Logout();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_ViewServerLog(object sender, ItemClickEventArgs e)
        {
            try
            {
                // requested window
                var requestedwindow = new Dictionary<string, string>();
                requestedwindow.Add("RequestedWindowType", "ServerLogStream");

                // check if already open, open if not
                if (!BringWindowToFront(requestedwindow))
                {
                    // Reached only when BringWindowToFront returned false for the
                    // "ServerLogStream" request.
                    var serverLog = new ServerLogStream();
                    AddDocument(serverLog);
                }
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_ViewLogFile(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Built from the process working directory, not the executable's folder, so a
                // different start directory points at a different Logs folder.
                string logs = Path.Combine(Environment.CurrentDirectory, "Logs");

                // A missing folder is skipped silently, with no message to the user.
                if (Directory.Exists(logs))
                    Process.Start("explorer.exe", logs);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_licenceInfo(object sender, ItemClickEventArgs e)
        {
            // Returns before the try block, so nothing after this runs without a configured server
            // URL.
            if (!EnsureServerUrlConfigured())
                return;

            try
            {
                // The server is queried only while the cache is empty; a null reply leaves
                // _licence null, so the next click queries again.
                if (_licence == null)
                    _licence = Helpers.Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicence");

                // The warning does not return: the licence dialog below still opens after it.
                if (_licence == null)
                    XtraMessageBox.Show(this, "No licence key has been entered, or the licence key is invalid. Please contact the system administrator for assistance.", "Invalid Licence Key", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                var frm = new LicenceInfoDemo();
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_LicenceKey(object sender, ItemClickEventArgs e)
        {
            try
            {
                var control = new LicencingControl();
                // Subscribed before the control is added, so the Licenced callback is wired by the
                // time the document appears.
                control.Licenced += Licenced;
                // No BringWindowToFront check is made here, so each click adds another licensing
                // document.
                AddDocument(control);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_About(object sender, ItemClickEventArgs e)
        {
            try
            {
                var frm = new About();
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Group Buttons

        private void MenuItemOnItemClick_CompanyGroups(object sender, ItemClickEventArgs e)
        {
            try
            {
                // requested window
                var requestedwindow = new Dictionary<string, string>();
                // Same lookup pattern as the other managers, with its own "GroupManager" value so
                // each manager is matched separately.
                requestedwindow.Add("RequestedWindowType", "GroupManager");

                // check if already open
                if (!BringWindowToFront(requestedwindow))
                {
                    var mgr = new GroupControl();
                    AddDocument(mgr);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_CompanyManagement(object sender, ItemClickEventArgs e)
        {
            try
            {
                // requested window
                var requestedwindow = new Dictionary<string, string>();
                requestedwindow.Add("RequestedWindowType", "CompanyManager");

                // check if already open
                if (!BringWindowToFront(requestedwindow))
                {
                    // Created only when no window matched the "CompanyManager" request.
                    var mgr = new CompanyControl();
                    AddDocument(mgr);
                }
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_TaxYears(object sender, ItemClickEventArgs e)
        {
            try
            {
                // requested window
                var requestedwindow = new Dictionary<string, string>();
                requestedwindow.Add("RequestedWindowType", "TaxYearManager");

                // check if already open
                if (!BringWindowToFront(requestedwindow))
                {
                    // Created only when no window matched the "TaxYearManager" request.
                    var mgr = new TaxYearControl();
                    AddDocument(mgr);
                }
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion
    }
}
