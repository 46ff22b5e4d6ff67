/*
 * Handles the main window's menu actions (company creation and cloning, tasks, sign-in, sign-out,
 * password change, update check, credentials, feedback and exit), and all of them except Exit pass
 * any exception to Program.HandleError at medium severity. The update check is the main logic. It
 * asks the server for the latest version information and compares it with the running assembly's
 * three-part version. It then either reports a mismatch or downloads the installer into the user's
 * Downloads folder under a blocking wait dialog and starts it. When that path is taken, the update
 * menu handler force-closes every window and the main form.
 */
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking.Helpers;
using DevExpress.XtraBars.FluentDesignSystem;
using DevExpress.XtraEditors;
using Microsoft.AspNet.SignalR.Client;
using Syroot.Windows.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DialogData;
using RenveFen.Enums;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Logic;
using RenveFen.UserControls;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Managers;
using RenveFen.UserControls.MenuedControls;
using RenveFen.Utilities;
using RenveFen.Utilities.Properties;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// When the wizard reports a new company, an open company manager window is brought to the
        /// front if BringWindowToFront finds one for these details; otherwise a new CompanyControl
        /// document is added.
        /// </summary>
        private void ctcCompanyWizard_CompanyCreated(Data.Company company)
        {
            try
            {
                Dictionary<string, string> details = new Dictionary<string, string>{
                    { "RequestedWindowType", "CompanyManager" }
                };
                // A false result is taken to mean no matching window is open, so a fresh manager
                // is created.
                if (BringWindowToFront(details) == false)
                {
                    CompanyControl cmpCompanies = new CompanyControl();
                    AddDocument(cmpCompanies);
                }
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_CloneCompany(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                BulkCreateCalculations bulkCloneCompanyCalculation = new BulkCreateCalculations();
                bulkCloneCompanyCalculation.ShowDialog(this);
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        public void ShowTasks()
        {
            // The panel's first hosted control must be a TaskControl; if it is something else the
            // cast yields null and the panel is left hidden and unrefreshed.
            var control = taskPanel.ControlContainer.Controls[0] as TaskControl;
            if (control == null) return;
            // The tasks are refreshed before the panel is made visible, so it opens with current
            // data rather than whatever it showed last.
            control.DoRefresh();
            taskPanel.Visibility = DockVisibility.Visible;
        }

        private void MenuItemOnItemClick_Tasks(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                ShowTasks();
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_SignIn(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                // ForceClose is cleared here because the update handler sets it to true before
                // closing; signing in again starts from a non-forced state.
                ForceClose = false;
                DisplaySignIn();
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_ChangePassword(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                if (UseAD && Program.CurrentUser.UserName.Contains("\\"))
                {
                    XtraMessageBox.Show(this, "Please ask your network administrator to change your password.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                ChangePassword changePassword = new ChangePassword();
                changePassword.ShowDialog(this);
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_SignOut(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                Logout();
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_Exit(System.Object sender, ItemClickEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns an UpdateCheckResult for the caller to act on. The interactive flag decides
        /// whether an "already latest" message appears and which wording is used when the client is
        /// ahead of the server.
        /// </summary>
        private UpdateCheckResult CheckForUpdates(bool interactive)
        {
            // A null reply means the server gave no version information, which is treated the same
            // as the server needing an update.
            UpdateInfo latest = Utils.ServerPostCall<UpdateInfo>("Global/GetLatestVersionInfo", string.Empty);
            if (latest == null)
            {
                string msg = $"This program requires a database version of {DatabaseVersion}.\n\nPlease run an update check on the server and then try to retrieve updates.";
                XtraMessageBox.Show(this, msg, "Server update required");
                return UpdateCheckResult.ServerUpdateRequired;
            }

            // ReSharper disable once SuggestVarOrType_Elsewhere
            string clientAssemblyVersionString = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            // Going by the branches below, zero means equal versions, a negative value means the
            // client is ahead of the server, and a positive value means the server holds a newer
            // version. For example, server 2.4.1 against client 2.3.0 takes the download path.
            int versionComparison = MiscUtils.IsNewerVersion(latest.VersionNumber, clientAssemblyVersionString);
            if (versionComparison == 0)
            {
                if (interactive) XtraMessageBox.Show(this, "You already have the latest version.", "No update required");
                return UpdateCheckResult.NoUpdateRequired;
            }

            // The client is newer than the server. Both wordings end in ServerUpdateRequired; only
            // the message differs.
            if (versionComparison < 0)
            {
                if (interactive)
                {
                    string msg = $"This program requires a database version of {DatabaseVersion}.\n\nPlease run an update check on the server and then try to retrieve updates.";
                    XtraMessageBox.Show(this, msg, "Server update required");
                    return UpdateCheckResult.ServerUpdateRequired;
                }
                string argh = "This client version (" + clientAssemblyVersionString.ToString() + ") is incorrect, as the server version is (" + latest.VersionNumber.ToString() + ").\n\nPlease check with your system administrator to see that you have the correct version.";
                XtraMessageBox.Show(this, argh, "Server update required");
                return UpdateCheckResult.ServerUpdateRequired;
            }
            if (versionComparison > 0)
            {
                // Testing builds never update themselves and return NotSupported without offering
                // the download.
                if (RuntimeConstants.IsTestingBuild())
                {
                    XtraMessageBox.Show("There is a new version available on the server, but as this is a testing build, this version cannot be updated automatically.  Please contact PELVALIX support for guidance.");
                    return UpdateCheckResult.NotSupported;
                }

                string msg = $"There is a new version available ({latest.VersionNumber}).\n" +
                             "Would you like to download and install it now?\n\n" +
                             "Please note, you won't be able to connect to the server until you install the update.";

                if (XtraMessageBox.Show(this, msg, "New version available",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                {
                    return UpdateCheckResult.UpdateDeclined;
                }

                DirectoryInfo downloadsFolder = new DirectoryInfo(KnownFolders.Downloads.Path);
                // GetFileName strips any directory part from the server-supplied name, so
                // "..\setup.exe" becomes "setup.exe". A name that yields an empty result, such as
                // one ending in a separator, is rejected.
                string updateFileName = System.IO.Path.GetFileName(latest.FileName);
                if (string.IsNullOrEmpty(updateFileName))
                {
                    throw new InvalidOperationException("The server did not supply a valid update file name.");
                }
                FileInfo updateFile = new FileInfo(System.IO.Path.Combine(downloadsFolder.FullName, updateFileName));
                // This second check confirms that the combined path's directory is exactly the
                // Downloads folder. The comparison ignores case and trailing separators, so the
                // file cannot be written anywhere else.
                if (!string.Equals(updateFile.DirectoryName?.TrimEnd(System.IO.Path.DirectorySeparatorChar),
                        downloadsFolder.FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar),
                        StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("The server did not supply a valid update file name.");
                }
                // This flag is shared by the wait callback and the download-completed handler;
                // when it is true the downloaded file is not started.
                bool updateCancelled = false;
                MeasuredWaitOperationTask downloadTask = new MeasuredWaitOperationTask("Updating RenveFen", "Downloading update...", 100, 0);
                // The wait operation blocks the form until the callback returns, and the callback
                // itself waits for the asynchronous download to finish.
                WaitOperationManager.Instance.StartBlockingWaitOperation(this, downloadTask, controller => {
                    // If the user escaped before the callback ran, no download is started at all.
                    updateCancelled = downloadTask.ShouldEscape;
                    if (updateCancelled) return;

                    WebClient wc = new WebClient();

                    wc.DownloadProgressChanged += (sender, args) =>
                    {
                        // Each progress event moves the dialog to the reported percentage and
                        // copies the manager's escape request into the task.
                        downloadTask.Position = Convert.ToInt32(args.ProgressPercentage);
                        downloadTask.ShouldEscape = WaitOperationManager.Instance.ShouldEscape;
                    };

                    wc.DownloadFileCompleted += (sender, args) =>
                    {
                        // The error box is skipped for cancellations, since a CancelAsync
                        // triggered by the user also completes through this handler.
                        if (args.Error != null && !args.Cancelled)
                        {
                            MessageBox.Show("A file download error has occurred. Exception message is:\r\n" + args.Error.Message, Resources.ProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Any cancellation or error marks the update as cancelled, so a partial or
                        // failed file is never started. SetCompleted then releases the polling
                        // loop below.
                        updateCancelled = args.Cancelled || args.Error != null;
                        downloadTask.SetCompleted();
                        Stats.Instance.Report(this, Stats.Events.PromptInstallUpdate);
                    };

                    wc.DownloadFileAsync(new Uri(latest.DownloadUri), updateFile.FullName);
                    // The loop polls every 100 ms until the completed handler runs. An escape
                    // request becomes CancelAsync, whose completion event ends the loop.
                    while (downloadTask.Completed == false)
                    {
                        if (WaitOperationManager.Instance.ShouldEscape) wc.CancelAsync();
                        Task.Delay(100).Wait();
                    }
                    
                });

                if (!updateCancelled)
                {
                    // The downloaded file is opened through the shell, which runs the installer as
                    // a separate process.
                    System.Diagnostics.Process.Start(updateFile.FullName); // just run the new version
                }

                return UpdateCheckResult.UpdateInstallNeeded;
            }

            return UpdateCheckResult.NoUpdateRequired;
        }

        private void MenuItemOnItemClick_CheckForUpdates(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                // Nothing happens until a server URL is configured, because the version check
                // needs the server.
                if (!EnsureServerUrlConfigured()) return;

                try
                {
                    // Once an install is needed, every window and then the main form are closed
                    // with ForceClose set, so the application exits while the started installer
                    // runs.
                    if (CheckForUpdates(true) == UpdateCheckResult.UpdateInstallNeeded)
                    {
                        ForceClose = true;
                        CloseAllWindows();
                        Close();
                    }
                }
                catch (Exception eError)
                {
                    Program.HandleError(eError, Program.Severity.Medium);
                }
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_CredentialManager(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                Program.CredentialCache.ShowCredentialManagerDialog(this);
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }

        private void MenuItemOnItemClick_Feedback(System.Object sender, ItemClickEventArgs e)
        {
            try
            {
                new Feedback().ShowDialog();
            }
            catch (Exception eError)
            {
                Program.HandleError(eError, Program.Severity.Medium);
            }
        }
    }
}
