/*
 * Menu click handlers on the main form that open manager panels, dialogs, the local log folder and
 * a web page. Panel handlers pass a dictionary holding a "RequestedWindowType" key to
 * BringWindowToFront, and only when that call returns false do they create a control and hand it
 * to AddDocument. Dialog handlers show a modal window owned by this form. The licence handler
 * keeps the fetched licence in the shared _licence field. Each handler routes any exception to
 * Program.HandleError, so a failure ends in that call and not in the menu event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using RenveFen.Client.CarbonX;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities;
namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        private void MenuItemOnItemClick_CompanyGroups(object sender, ItemClickEventArgs e)
        {
            try
            {
            #region Do UI Refresh
            // This value is what BringWindowToFront is given to match an open panel; a true result
            // ends the handler, so a new GroupControl is added only when the call reports false.
            var requestedWindow = new Dictionary<string, string> { { "RequestedWindowType", "GroupManager" } };
            if (BringWindowToFront(requestedWindow, false))
                return;

            var xgrid = new UserControls.Managers.GroupControl();
            AddDocument(xgrid, false);
            #endregion Do UI Refresh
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
            #region Do UI Refresh
            // Same check as the group handler, keyed on "CompanyManager", so a new CompanyControl
            // is created only when the call returns false.
            var requestedWindow = new Dictionary<string, string> { { "RequestedWindowType", "CompanyManager" } };
            if (BringWindowToFront(requestedWindow, false))
                return;

            var xgrid = new CompanyControl();
            AddDocument(xgrid, false);
            #endregion Do UI Refresh
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_licenceInfo(object sender, ItemClickEventArgs e)
        {
            // This guard sits outside the try block, so its own failures are not passed to
            // Program.HandleError; when it returns false nothing else runs.
            if (!EnsureServerUrlConfigured())
                return;

            try
            {
                // The licence is fetched only while the field is null, so a successful fetch is
                // reused by later clicks and a null result is retried on the next click.
                if (_licence == null)
                    _licence = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicence");

                if (_licence == null)
                    XtraMessageBox.Show(this, $@"No licence key has been entered, or the licence key is invalid. Please contact the system administrator for assistance.", $@"Invalid Licence Key", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                var licenceInfo = new LicenceInfoDemo();
                licenceInfo.ShowDialog(this);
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
            // There is no BringWindowToFront check here, so each click adds another
            // LicencingControl.
            var xgrid = new LicencingControl();
            // The Licenced handler is subscribed before the control is added, so the form already
            // receives the event once the control is shown.
            xgrid.Licenced += Licenced;
            AddDocument(xgrid, false);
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
                // The path is built from the process's current directory, not the executable's
                // folder, so it follows whatever that directory is at click time.
                string logFolder = System.IO.Path.Combine(Environment.CurrentDirectory, "Logs");

                // When the folder is missing the handler does nothing and shows no message.
                if (System.IO.Directory.Exists(logFolder))
                {
                    Process.Start("explorer.exe", logFolder);
                }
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
                {
            #region Do UI Refresh
            // Same pattern as the other panels, keyed on "ServerLogStream".
            var requestedWindow = new Dictionary<string, string> { { "RequestedWindowType", "ServerLogStream" } };
            if (BringWindowToFront(requestedWindow, false))
                return;

            var xgrid = new ServerLogStream();
            AddDocument(xgrid, false);
            #endregion Do UI Refresh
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
                {
                // The connection state is read before the dialog opens, so the test below uses the
                // state at the moment of the click.
                var NotConnectedYet = string.IsNullOrEmpty(ConnectionUtils.CurrentServerUrl);
                
                var result = new ServerConnections(NotConnectedYet).ShowDialog();
                // Example: with no server URL set and the dialog closed with OK, the sign-in is
                // shown; a Retry result calls Logout whatever the earlier state; any other result
                // does nothing.
                if (NotConnectedYet && result == DialogResult.OK)
                    DisplaySignIn(false);
                else if (result == DialogResult.Retry)
                    Logout();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_Feedback(object sender, ItemClickEventArgs e)
        {
            try
            {
                new Feedback().ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void MenuItemOnItemClick_SupportPortal(object sender, ItemClickEventArgs e)
        {
            try
            {
                Process.Start($@"https://support.example");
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
                new AuditViewer().ShowDialog(this);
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
                var about = new About();
                about.ShowDialog(this);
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
                {
                    // The check is inverted here instead of returning early: CarbonxManagerControl
                    // is created only when BringWindowToFront returns false.
                    var requestedWindow = new Dictionary<string, string> { { "RequestedWindowType", "CarbonXManager" } };
                    if (!BringWindowToFront(requestedWindow, false))
                    {
                        var xgrid = new CarbonxManagerControl();
                        AddDocument(xgrid, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
