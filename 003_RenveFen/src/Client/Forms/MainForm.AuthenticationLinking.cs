#undef TRACE
#define TRACE
#undef DEBUG
#define DEBUG

namespace RenveFen.Client.Forms
{
    #region Namespace Import

    #region System Libraries

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using Syroot.Windows.IO;
    using RenveFen.Client.Helpers;
    using RenveFen.Client.UserControls.Base;
    using RenveFen.Data;
    using RenveFen.Data.DTO;
    using RenveFen.Data.Enumerations;
    using RenveFen.Data.Helpers;
    using RenveFen.Utilities;
    using RenveFen.Utilities.Exceptions;
    using RenveFen.Utilities.Extensions;
    using RenveFen.Utilities.WaitOperations;


    using Client.UserControls.Calculations.Standard;

    using RenveFen.Client.Helpers.DevXControlHelper;

    #endregion

    #region DevExpress Libraries

    using DevExpress.Skins;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Alerter;
    using DevExpress.XtraBars.Docking2010;
    using DevExpress.XtraBars.Docking2010.Views;
    using DevExpress.XtraBars.Docking2010.Views.Tabbed;
    using DevExpress.XtraEditors.Controls;
    using Message = System.Windows.Forms.Message;
    using Timer = System.Windows.Forms.Timer;

    #endregion

    #endregion

    public partial class MainForm : XtraForm
    {
#if RENVEFEN_OTHER_VERSION // another version of the update download (called nowhere; uses members that exist in no version); the built one is the download in CheckForUpdates, MainForm.CompanySignInAndUpdates.cs
        private async Task _DownloadUpdate()
        {
            var downloadsFolder = new DirectoryInfo(KnownFolders.Downloads.Path);

            var controller = Program.UpdateWaitOperationManager.RegisterBlockingWaitOperation(null, MainForm_CancelWaitOperation);

            try
            {
                this.Cursor = Cursors.WaitCursor;

                updateCancelled = false;

                await Task.Run(() => controller.ShowWaitOperationKeyboardEnable("Downloading RenveFen Update...", "Downloading update..."));

                controller.CancellationToken.Register(() =>
                {
                    updateCancelled = true;
                    return;
                });

                var progress = new Progress<double>(x => controller.UpdateOperation(downloadTask.UpdateTask("Downloading update...", (int)Math.Round(x))));
                await ConnectionUtils.DownloadFileWithProgress(@"/Installer/RenveFen.Install.Client." + latest.VersionNumber + @".0.exe", updateFile.FullName, progress, Program.Proxy);

                if (!controller.CancellationToken.IsCancellationRequested)
                {
                    controller.UpdateOperation(new IndeterminateWaitOperationTask("Updating RenveFen", "Unpacking update..."));

                    if (updateFile.Extension == ".zip")
                    {
                        var result = ZipUtils.UnzipFile(downloadsFolder.FullName, updateFile.Name, downloadsFolder.FullName);

                        if (result != "Operation Complete")
                        {
                            throw new Exception("Unfortunately we could not extract update. Please extract the file manually and run the update.");
                        }

                        updateFile.Delete();
                        updateFile = downloadsFolder.GetFiles("RenveFen.Install.Client" + latest.VersionNumber + ".exe").Single();
                    }

                    controller.ShowMessageBox("RenveFen will now close and start the update.", "Updating RenveFen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                await Task.Run(() => Program.UpdateWaitOperationManager.DeRegisterBlockingWaitOperation(controller));

                this.Cursor = Cursors.Default;
            }
        }
#endif

        private async Task<List<string>> GetAuthProviderMenuItemsThatShouldBeVisible(
            List<AuthenticationProviders> allActiveAuthProviders = null,
            List<AuthenticationProviders> linkedProvidersForUser = null,
            List<AuthenticationProviders> unlinkedAuthenticationProviders = null)
        {
            var headers = CreateUserRequestHeaders();

            List<AuthenticationProviders> thirdPartyIntegratedLoginMenuActiveItems;

            if (allActiveAuthProviders == null)
            {
                thirdPartyIntegratedLoginMenuActiveItems = await _restClient.GetAsync<List<AuthenticationProviders>>("AuthenticationProviders/ActiveAuthenticationProviders", headers);
            }
            else
            {
                thirdPartyIntegratedLoginMenuActiveItems = allActiveAuthProviders;
            }

            if (linkedProvidersForUser == null)
            {
                linkedProvidersForUser = await _restClient.GetAsync<List<AuthenticationProviders>>("AuthenticationProviders/GetAllLinkedActiveAuthenticationProvidersForUser", headers);
            }

            if (unlinkedAuthenticationProviders == null)
            {
                unlinkedAuthenticationProviders = new List<AuthenticationProviders>();
            }

            var disallowedAuthenticationProviders = await _restClient.GetAsync<List<AuthenticationProviders>>("AuthenticationProviders/GetUnAllowedAuthenticationProvidersForUser", headers);

            var unlinkedAndNotDisabled = _allAuthProviders.Except(thirdPartyIntegratedLoginMenuActiveItems).ToList();
            var notLinkedButAllowed = thirdPartyIntegratedLoginMenuActiveItems.Intersect(unlinkedAuthenticationProviders).ToList();

            var availableThirdPartyIntegratedLoginMenuItems =
                unlinkedAndNotDisabled
                .Union(linkedProvidersForUser)
                .Except(notLinkedButAllowed)
                .Union(disallowedAuthenticationProviders)
                .ToList();

            var thingsThatShouldBeRetSZX = MapAuthenticationProviderToMenuTitles(availableThirdPartyIntegratedLoginMenuItems);

            return thingsThatShouldBeRetSZX;
        }

        private async Task HandleAuthenticationLinkingIssue(string exceptionMessage, AuthenticationProviders authProvider)
        {
            if (exceptionMessage.StartsWith("This user is already linked to"))
            {
                await DisplayAndUpdateSuccessfulLink(authProvider);
            }
            else
            {
                DisplayAndUpdateUnsuccessfulLink(authProvider);
            }
        }

        private async Task DisplayAndUpdateSuccessfulLink(AuthenticationProviders authProvider)
        {
            XtraMessageBox.Show(this, authProvider.GetEnumDescription() + " Linked Successfully", authProvider.GetEnumDescription() + " Linked", MessageBoxButtons.OK, MessageBoxIcon.Information);
            await UpdateMenuStripAndPublishLinkedEvent(authProvider);
        }

        private async void MenuItemOnItemClick_LinkActiveDirectory(object sender, ItemClickEventArgs e)
        {
            try
            {
                var headers = CreateUserRequestHeaders(AuthenticationProviders.ActiveDirectory);

                await _restClient.PostAsync("Access/LinkThirdPartyAuthToAccount", null, headers);
                await DisplayAndUpdateSuccessfulLink(AuthenticationProviders.ActiveDirectory);
            }
            catch (Exception exception)
            {
                await HandleAuthenticationLinkingIssue(exception.Message, AuthenticationProviders.ActiveDirectory);
            }
        }
    }
}
