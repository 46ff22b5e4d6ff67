using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Customization;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Data.Enumerations;
using RenveFen.Logic.Licencing;
using System.Windows;
using AutoMapper;
using System.Collections.Concurrent;
using System.Net.Mail;
using RenveFen.Client.UserControls.Comments;
using DevExpress.XtraLayout.Find;
using DevExpress.XtraLayout.Utils;
using System.Globalization;
using System.Runtime.CompilerServices;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList.Receptacle;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Framework;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using RestClient = RenveFen.Client.Helpers.RestClient;

namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        #region Events
        private void MenuItemOnItemClick_SystemCommentsLookupEditor(object sender, ItemClickEventArgs e)
        {
            // Each click opens another modeless instance.
            var frm = new EditSystemTemplateInfoLookup();
            frm.Show();
        }

        private void MenuItemOnItemClick_Users(object sender, ItemClickEventArgs e)
        {
            try
            {
                var requestedInfo = new Dictionary<string, string>{{ "RequestedWindowType", "UserManager" }, };
                // An open user manager is reused, and a new one is created only if none could be
                // brought to the front.
                var success = BringWindowToFront(requestedInfo, false);
                if (!success)
                {
                    var uc = new UserDetailControl();
                    AddDocument(uc, false);
                };
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            };
        }

        private void MenuItemOnItemClick_UserGroups(object sender, ItemClickEventArgs e)
        {
            try
            {
                var requestedInfo = new Dictionary<string, string>{{ "RequestedWindowType", "UserGroupManager" }, };
                // An open user group manager is reused, and a new one is created only if none
                // could be brought to the front.
                var success = BringWindowToFront(requestedInfo, false);
                if (!success)
                {
                    var uc = new UserGroupControl();
                    AddDocument(uc, false);
                };
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            };
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The dock manager is fully initialised before sign-in can add documents.
                dockMananager.ForceInitialize();
                Text = _ClientTitle;
                // Sign-in state is cleared before the menu is built, so the menu is built with no
                // roles.
                Program.IsLoggedIn = false;
                Program.Roles = [];
                // The pre-sign-in menu is built with the two provider item titles passed in.
                MenuStripHelper.PopulateMenuStrip(barMain, this, new[] { ENTRA_ID_MENU_ITEM, ACTIVE_DIRECTORY_MENU_ITEM });
                DisplaySignIn(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            };
        }

        private void Licenced(EventArgs e)
        {
            try
            {
                // After licensing, the menu is rebuilt with no provider titles.
                // DisplaySignIn(false) then repeats server contact, the update check and login.
                MenuStripHelper.PopulateMenuStrip(barMain, this);
                DisplaySignIn(false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            };
        }
        #endregion
        #region Methods

        private void GenerateFormCaption()
        {
            // Aggregate throws on an empty sequence, hence the Any check. Roles ["Admin", "CarbonX
            // User"] give "Admin, CarbonX User".
            var validRoles = Program.Roles.Any() ? Program.Roles.Aggregate((role, next) => role + ", " + next) : string.Empty;
            // The size and italic tags are caption HTML markup. A signed-in user renders as " : Jo
            // Bloggs (Admin)" in smaller italics, and no user gives an empty string.
            var userInfo = Program.CurrentUser != null ? $@" : {Program.CurrentUser.FirstName} {Program.CurrentUser.LastName} <size=-1><i>({validRoles})</i></size>" : string.Empty;
            // The instance id is always appended in upper case, even before anyone signs in.
            var instanceId = $@" <size=-1><i>({Program.InstanceToken.InstanceID.ToString().ToUpperInvariant()})</i></size>";
            HtmlText = $@"{_ClientTitle}{userInfo}{instanceId}";
        }
        /// <summary>
        /// Handles changes to the server URL.
        /// Updates the form caption and resets the RestClient.
        /// </summary>
        private void HandleServerUrlChanged()
        {
            // Update the form caption
            GenerateFormCaption();

            // Reset and recreate the RestClient with the new URL
            RestClient.ResetInstance();
            // ResetInstance must come first so that Instance builds a new client with the new URL.
            // Reversing the two would keep the client bound to the old server.
            _restClient = RestClient.Instance;
        }
        public void DisplaySignIn(bool initialLoad = false)
        {
            // A null level compares false against 0 below, so a client with no configured level
            // never triggers the client part of the warning.
            int? currentTraceLevel = LoggerAdapter.ConfiguredTracingLevel;
            XtraMessageBox.SmartTextWrap = true;
            List<PackageInfoDto> pendingUpgrades = null;

            // Ensure user has selected a server on this machine
            if (!EnsureServerUrlConfigured())
            {
                return;
            }

            // Attempt to connect to the server, and get a list of upgrades that it is
            // expecting
            if (!WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Initialising RenveFen", "Attempting to contact " + RenveFenUserSettingsManager.Instance.CurrentSettings.CurrentServerUrl), controller =>
                {
                    // The packages are stored through the captured local pendingUpgrades. The
                    // lambda itself always reports success.
                    Program.SystemInfo = Utils.ServerGetCall<RenveFen.Data.SystemInfo>("Access/GetSystemInfo");
                    UseAD = Program.SystemInfo.UseAD;
                    var packages = Utils.ServerGetCall<List<PackageInfoDto>>("Access/GetPackages?includeIntegrationPackages=true", null);
                    pendingUpgrades = packages;
                    return true;
                }))
            {
                // Error occured!
                return;
            };

            // Compare the list of upgrades with the local packages - ensure the client software is up to date
            var updateStatus = CheckForUpdates(false);
            // ForceClose is set before CloseAllWindows and Close. The closing path needs it
            // already true when those calls run, or the update does not take place.
            if (updateStatus == UpdateCheckResult.UpdateInstallNeeded)
            {
                // We need to handle the close properly, otherwise an update will never take place
                System.Windows.Forms.Application.DoEvents();
                ForceClose = true;
                // Close all other forms
                CloseAllWindows();
                Close();
                return;
            }
            // Any other update result ends sign-in but leaves the form open.
            if (updateStatus != UpdateCheckResult.NoUpdateRequired)
            {
                return;
            };

            // Warn if diagnostic tracing is enabled on the client or the server
            if (currentTraceLevel > 0 || Program.SystemInfo.SeverTracingLevel > 0)
            {
                // Both sources give "Diagnostic tracing is enabled on the client and on the
                // RenveFen server".
                var warning = "Warning!" + Environment.NewLine + $@"Diagnostic tracing is enabled";
                if (currentTraceLevel > 0)
                {
                    warning += " on the client";
                };
                if (Program.SystemInfo.SeverTracingLevel > 0)
                {
                    if (currentTraceLevel > 0)
                    {
                        warning += " and";
                    };
                    warning += " on the RenveFen server";
                };
                warning += @$"{Environment.NewLine}{Environment.NewLine}Diagnostic tracing can severely impact performance of the software, and should not be enabled in normal circumstances.  If you have not been alerted to the possibility of this message, please contact your RenveFen administrator or IT department, and inform them of this message.";
                XtraMessageBox.Show(warning, "Warning - Diagnostic Tracing enabled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            };

            // See if we are in licence limits
            _licence = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicence");

            // Show signin user control
            var loginForm = new Login() { UseAD = UseAD, Licence = _licence };
            var dialogResult = loginForm.ShowDialog(this);
            // A cancelled login ends sign-in with the pre-sign-in menu still in place.
            if (dialogResult != DialogResult.OK)
            {
                return;
            };
            // A licence error message or an expired grace period stops sign-in here. The licensing
            // view is opened instead, and its Licenced event runs the whole DisplaySignIn sequence
            // again.
            if (!string.IsNullOrWhiteSpace(_licence.LicenceErrorMessage) || _licence.IsGraceExpired)
            {
                // Display Licencing screen
                var lu = new LicencingControl();
                lu.Licenced += Licenced;
                AddDocument(lu, false);
                return;
            }

            // This blocks the UI thread until the provider lookup completes. It returns the titles of the
            // provider items the menu leaves out.
            var providersThatShouldBeVisible = AsyncExtensions.RunSynchronously(() => GetAuthProviderMenuItemsThatShouldBeVisible());

            // Load the main menu
            MenuStripHelper.PopulateMenuStrip(barMain, this, providersThatShouldBeVisible);

            GenerateFormCaption();

            var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(ci => ci.Name).Distinct();
            var symbols = new List<String>();
            var symbols2 = new List<String>();
            // RegionInfo throws for some culture names, and those cultures are skipped. Many
            // cultures share one currency, so the same entries repeat until Distinct is applied.
            foreach (var cult in cultures)
            {
                RegionInfo ri = null;
                try
                {
                    ri = new RegionInfo(cult);
                }
                catch
                {
                }
                if (ri != null)
                {
                    symbols.Add(ri.CurrencySymbol + "  " + ri.CurrencyEnglishName);
                    symbols2.Add(ri.ISOCurrencySymbol + " ");
                }
            }
            symbols = symbols.Distinct().OrderBy(tl => tl).ToList();
            // The final list holds two blocks. Sorted "symbol, two spaces, English name" entries
            // such as "$  US Dollar" come first, then sorted ISO codes with a trailing space such
            // as "USD ".
            symbols.AddRange(symbols2.Distinct().OrderBy(bl => bl));
            Program.CurrencyList = symbols.ToArray();

            // Load json schemas for the integration parameter registry
            IntegrationSystemParameterRegistry.Instance.LoadJsonSchemasFromServer();

            // Open the start-up target chosen at sign in
            switch (loginForm.AutoOpenTarget)
            {
                // Only these two targets open a view. Any other value, including null, opens
                // nothing.
                case "RenveFen Overview":
                    {
                        ShowOverview();
                    }
                    break;
                case "CarbonX Manager":
                    {
                        // Without the "CarbonX User" role, the overview opens in place of CarbonX
                        // Manager.
                        if (Program.Roles.Contains("CarbonX User"))
                        {
                            // The event args carry no item, so the CarbonX handler must not rely
                            // on e.Item.
                            MenuItemOnItemClick_CarbonX(this, new ItemClickEventArgs(null, null, MouseButtons.None));
                        }
                        else
                        {
                            ShowOverview();
                        };
                        break;
                    }
            };
            // Create global mapping window
            CalculationMappingManager.CreateMappingFlyoutWindow();
            MappingUIPainter.InitPainter();

            // Create the comments display
            CommentsController.CreateFlyoutHolder();
        }

#if RENVEFEN_OTHER_VERSION // a shortened version; the built copy (asks the server which providers apply) is in MainForm.AuthenticationLinking.cs
        /// <summary>
        /// Gets the auth provider menu items that should be visible
        /// </summary>
        private async Task<List<String>> GetAuthProviderMenuItemsThatShouldBeVisible(
                        List<AuthenticationProviders> allActiveAuthProviders = null,
                        List<AuthenticationProviders> linkedProvidersForUser = null,
                        List<AuthenticationProviders> unlinkedAuthenticationProviders = null)
        {
            return MapAuthenticationProviderToMenuTitles([AuthenticationProviders.EntraID, AuthenticationProviders.ActiveDirectory]);
        }
#endif
        /// <summary>
        /// Maps the specified authentication providers to their corresponding menu titles.
        /// </summary>
        /// <param name="authProviders">The authentication providers</param>
        /// <returns>A list of menu titles matching the providers</returns>
        private List<String> MapAuthenticationProviderToMenuTitles(List<AuthenticationProviders> authProviders)
        {
            var menuTitles = new List<String>();
            // Providers other than Entra ID and Active Directory add no title.
            foreach (var provider in authProviders)
            {
                switch (provider)
                {
                    case AuthenticationProviders.EntraID:
                        menuTitles.Add(ENTRA_ID_MENU_ITEM);
                        break;
                    case AuthenticationProviders.ActiveDirectory:
                        menuTitles.Add(ACTIVE_DIRECTORY_MENU_ITEM);
                        break;
                }
            }
            return menuTitles;
        }


        /// <summary>
        /// Ensures user has selected a server or the default URL is available.
        /// </summary>
        /// <returns>True if server URL available, false otherwise</returns>
        private bool EnsureServerUrlConfigured()
        {
            // Check if any URL is configured (either main or user-selected)
            if (string.IsNullOrWhiteSpace(ConnectionUtils.CurrentServerUrl))
            {
                // No URL configured at all - prompt user
                MenuItemOnItemClick_ChangeServer(this, new ItemClickEventArgs(null, null, MouseButtons.None));
                // The change-server prompt does not continue this sign-in. False makes
                // DisplaySignIn stop, even if a server is chosen.
                return false;
            }

            return true;
        }
        #endregion
    }
}
