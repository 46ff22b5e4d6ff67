/*
 * Handles the main form's menu commands for company creation, the tasks panel, signing in and out,
 * password changes, exit, the credential manager and client update checks. Most handlers run their
 * work inside a try block and pass any exception to Program.HandleError, so a failing command
 * reports the error instead of ending the program. CheckForUpdates asks the server for the latest
 * version and compares it with the running assembly's version. When the client is older, it can
 * download an installer into the user's Downloads folder under a blocking wait operation and start
 * it. Its menu handler then sets ForceClose and closes every window and the form itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking;

using Syroot.Windows.IO;

using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Utilities.Properties;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Client.UserControls.Managers;

namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        #region UI Event Handlers

        /// <summary>
        /// Opens the company wizard modally, with ctcCompanyWizard_CompanyCreated subscribed before
        /// ShowDialog so a company created during the dialog is reported back to this form.
        /// </summary>
        private void MenuItemOnItemClick_NewCompany(object sender, ItemClickEventArgs e)
        {
            try
            {
                if ((((Control.ModifierKeys & Keys.Control) == Keys.Control) &&
                     ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)))
                {
                    NewCompanyWizard2 ctcCompanyWizard = new NewCompanyWizard2();
                    ctcCompanyWizard.CompanyCreated += new NewCompanyWizard2.CompanyCreatedEvent(ctcCompanyWizard_CompanyCreated);
                    ctcCompanyWizard.ShowDialog(this);
                }
                else
                {
                    NewCompanyWizard2 ctcCompanyWizard = new NewCompanyWizard2();
                    ctcCompanyWizard.CompanyCreated += new NewCompanyWizard2.CompanyCreatedEvent(ctcCompanyWizard_CompanyCreated);
                    ctcCompanyWizard.ShowDialog(this);
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// After a company is created, an existing company manager window is brought to the front.
        /// A new CompanyControl document is added only when BringWindowToFront reports that no such
        /// window was found.
        /// </summary>
        private void ctcCompanyWizard_CompanyCreated(Company company)
        {
            try
            {
                // The dictionary describes the window being looked for; BringWindowToFront matches
                // open windows against its RequestedWindowType entry.
                Dictionary<string, string> requestedProperties = new Dictionary<string, string>() { { "RequestedWindowType", "CompanyManager" } };
                if (!BringWindowToFront(requestedProperties, false))
                {
                    CompanyControl ctcNewControl = new CompanyControl();
                    AddDocument(ctcNewControl);
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// This menu command shows the BulkCreateCalculations dialog modally; no company data is
        /// passed to it from here.
        /// </summary>
        private void MenuItemOnItemClick_CloneCompany(object sender, ItemClickEventArgs e)
        {
            try
            {
                BulkCreateCalculations dlgBulkCreateCalculations = new BulkCreateCalculations();
                dlgBulkCreateCalculations.ShowDialog(this);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Refreshes the task list and shows the docked task panel. Any exception is rethrown to
        /// the caller, which for the menu handler ends in Program.HandleError.
        /// </summary>
        public void ShowTasks()
        {
            try
            {
                // The TaskControl is expected to be the first child of the panel's container. The
                // as cast yields null for any other control type, and the panel then stays hidden.
                // An empty container makes Controls[0] throw.
                TaskControl tctMainControl = ((ControlContainer)taskPanel.ControlContainer).Controls[0] as TaskControl;
                if (tctMainControl != null)
                {
                    tctMainControl.DoRefresh();
                    taskPanel.Visibility = DockVisibility.Visible;
                }
            }
            catch (Exception exc) { throw; }
        }

        private void MenuItemOnItemClick_Tasks(object sender, ItemClickEventArgs e)
        {
            try
            {
                ShowTasks();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void MenuItemOnItemClick_SignIn(object sender, ItemClickEventArgs e)
        {
            try
            {
                // ForceClose is reset before the sign-in dialog, so a value left from an earlier
                // forced close does not carry into the new session.
                ForceClose = false;
                DisplaySignIn();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void MenuItemOnItemClick_ChangePassword(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (UseAD && Program.CurrentUser.UserName.Contains("\\"))
                {
                    XtraMessageBox.Show(this,
                    "Please ask your network administrator to change your password.",
                    "Change Password",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                }
                else
                {
                    Dialogs.Global.ChangePassword dlgChangePassword = new Dialogs.Global.ChangePassword();
                    dlgChangePassword.ShowDialog(this);
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void MenuItemOnItemClick_SignOut(object sender, ItemClickEventArgs e)
        {
            try
            {
                Logout();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }

        }

        private void MenuItemOnItemClick_Exit(object sender, ItemClickEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns how the client and server versions relate, or what the user chose. When
        /// interactive is false, a client newer than the server gets a message naming both versions
        /// instead of the server-update text.
        /// </summary>
        private UpdateCheckResult CheckForUpdates(bool interactive)
        {
            UpdateCheckResult updateCheckResult = UpdateCheckResult.NoUpdateRequired;

            // A null reply is treated as a server too old to answer this call, so the user is told
            // to update the server.
            var updateInfo = Utils.ServerPostCall<UpdateInfo>("Global/GetLatestVersionInfo", string.Empty);
            if (updateInfo == null)
            {
                var result = $"This program requires a database version of {DatabaseVersion}.\n\nPlease run an update check on the server and then try to retrieve updates.";
                XtraMessageBox.Show(this, result, "Server update required");
                return UpdateCheckResult.ServerUpdateRequired;
            }
            var curClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            // By the branches below, zero means the versions match, negative means the server is
            // behind and positive means the server has a newer client.
            int versionCompare = Utilities.MiscUtils.IsNewerVersion(updateInfo.VersionNumber, curClientVersion);

            if (versionCompare == 0) //No update needed, as the clientversion and the serverversion are identical
            {
                if (interactive)
                {
                    XtraMessageBox.Show(this, "You already have the latest version.", "No update required");
                }
                return UpdateCheckResult.NoUpdateRequired;
            }
            else if (versionCompare < 0) //update needed on serverside to match the client
            {
                if (interactive)
                {
                    var result = $"This program requires a database version of {DatabaseVersion}.\n\nPlease run an update check on the server and then try to retrieve updates.";
                    XtraMessageBox.Show(this, result, "Server update required");
                    return UpdateCheckResult.ServerUpdateRequired;
                }
                else
                {
                    var result = "This client version (" + curClientVersion.ToString() + ") is incorrect, as the server version is (" + updateInfo.VersionNumber.ToString() + ").\n\nPlease check with your system administrator to see that you have the correct version.";

                    XtraMessageBox.Show(this, result, "Server update required");
                    return UpdateCheckResult.ServerUpdateRequired;
                }
            }
            else if (versionCompare > 0) //update needed on client side to match the server
            {
                // Testing builds never download or launch an installer; the method returns
                // NotSupported after the message.
                if (RuntimeConstants.IsTestingBuild()) //testing builds should only be updated manually by the developers, so skip the automated updating mechanism
                {
                    XtraMessageBox.Show("There is a new version available on the server, but as this is a testing build, this version cannot be updated automatically.  Please contact PELVALIX support for guidance.");
                    return UpdateCheckResult.NotSupported;
                }
                else
                {
                    var result = $"There is a new version available ({updateInfo.VersionNumber}).\nWould you like to download and install it now?\n\nPlease note, you won't be able to connect to the server until you install the update.";

                    var choice = XtraMessageBox.Show(this, result, "New version available", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (choice != DialogResult.Yes)
                    {
                        return UpdateCheckResult.UpdateDeclined;
                    }
                    else
                    {
                        // Path.GetFileName drops any folder part of the server's file name, so a
                        // name like releases/setup.exe is saved as setup.exe directly in
                        // Downloads.
                        var downloadsFolder = new DirectoryInfo(KnownFolders.Downloads.Path);
                        var updateFile = new FileInfo(Path.Combine(downloadsFolder.FullName, Path.GetFileName(updateInfo.FileName)));
                        var updateCancelled = false;

                        // This local function captures updateCancelled. Download exceptions are
                        // caught here, so the wait task still completes, and the flag records
                        // whether the installer may be started.
                        async Task downloadFileAsync(WaitOperationManager.BlockingWaitOperationController bdWaitController)
                        {
                            try
                            {
                                using (var td = new Client.Helpers.Utils.DownloadManager())
                                {
                                    var url = $"{Server}api//Global//DownloadFile//?sDownloadConfiguration=Live Updates (Only)&iVersionID=-1&iID={updateInfo.ID}";
                                    // The download reports its progress through bdWaitController
                                    // and is bounded by the connection timeout constant.
                                    await td.StartDownloadAsync(url, updateFile.FullName, RenveFenConstants.TimeoutConnection, bdWaitController);
                                }
                            }
                            catch (Exception downloadEx)
                            {
                                var asyncWaitOperationController = bdWaitController;
                                // A cancellation request from the wait dialog sets the flag
                                // without an error message. Any other failure shows the error and
                                // then sets the flag.
                                if (asyncWaitOperationController != null && asyncWaitOperationController.CancellationToken.IsCancellationRequested == true)
                                {
                                    updateCancelled = true;
                                }
                                else
                                {
                                    XtraMessageBox.Show(this, $"An error occurred trying to download the new version installer (\"{downloadEx.Message}\").\n\nMake sure you can manually connect to the URL \"{Server}\" " +
                                        "before trying to download an update.",
                                        "Error downloading update",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    updateCancelled = true;
                                }
                            }
                        };

                        var downloadTask = new MeasuredWaitOperationTask("Updating RenveFen", "Downloading update...", 100);
                        // The wait operation shows the progress task on this form and runs
                        // downloadFileAsync with its controller.
                        var downloadWaitTask = WaitOperationManager.Instance.StartBlockingWaitOperationAsync(this, downloadTask, downloadFileAsync);
                        // The method itself is synchronous, so this loop pumps window messages
                        // until the download finishes. That keeps the wait dialog and its cancel
                        // action responsive.
                        while (!downloadWaitTask.IsCompleted)
                        {
                            Application.DoEvents();
                        }

                        // The installer is started only when the download neither failed nor was
                        // cancelled.
                        if (updateCancelled == false)
                        {
                            Process.Start(updateFile.FullName);
                        }

                        // This result is returned whether or not the installer was started.
                        // MenuItemOnItemClick_CheckForUpdates closes the application whenever it
                        // receives it.
                        return UpdateCheckResult.UpdateInstallNeeded;
                    }
                }
            }

            return updateCheckResult;
        }

        private void MenuItemOnItemClick_CheckForUpdates(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Without a configured server URL there is nothing to query, so the check stops
                // here.
                if (!EnsureServerUrlConfigured())
                    return;

                try
                {
                    // The interactive check also reports when the client is already current. Only
                    // UpdateInstallNeeded leads to shutdown; the other results leave the form
                    // open.
                    if (this.CheckForUpdates(true) == UpdateCheckResult.UpdateInstallNeeded)
                    {
                        // ForceClose is set first, so it is already true when CloseAllWindows and
                        // Close run their closing steps.
                        ForceClose = true;
                        CloseAllWindows();
                        Close();
                    }
                }
                catch (Exception exc)
                {
                    Program.HandleError(exc);
                }
            }
            catch (Exception exc)
            {
                throw;
            }

        }

        private void MenuItemOnItemClick_CredentialManager(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Credential management is handed to the program-wide credential cache, which owns
                // the dialog and is given this form as its owner.
                Program.CredentialCache.ShowCredentialManagerDialog(this);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        #endregion
    }

}
