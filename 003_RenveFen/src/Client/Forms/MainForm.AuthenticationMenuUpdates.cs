/*
 * Links the signed-in account to an external authentication provider and keeps the main menu bar
 * in step with which providers are linked. The link handlers build provider-specific request
 * headers, obtain a secret where the provider needs one, post to the server's link endpoint and
 * then report the outcome. Menu refresh runs through GetAuthProviderMenuItemsThatShouldBeVisible,
 * whose result goes to MenuStripHelper.PopulateMenuStrip for barMain. That refresh is driven by
 * activation and unlink events, or by a successful link, which also publishes a linked event.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.EventManager;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;
using static Serilog.Events.LogEventProperty;
using static RenveFen.Client.Helpers.EventManager.RenveFenEvents;

namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Shared by every MainForm instance; each handler opens a trace scope from it at trace
        /// level 2, and the scope is disposed when the method exits.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MainForm));

        #region Link Menu Item Event Handlers

        private async void MenuItemOnItemClick_LinkEntraID(object sender, ItemClickEventArgs e)
        {
            using var __tracer = logger.TraceEnter(new Dictionary<string, string> { { "traceLevel", "2" } });

            try
            {
                var requestHeaders = CreateUserRequestHeaders(AuthenticationProviders.EntraID);

                // The returned secret may be empty or whitespace, and that outcome decides below
                // whether the link is reported as successful or unsuccessful.
                string clientSecret = await _thirdPartyAuthService.TryAuthenticateUserWithMicrosoft(requestHeaders);

                // The request is sent whatever secret came back; the success check on the secret
                // comes only afterwards.
                await _restClient.PostAsync("Access/LinkThirdPartyAuthToAccount", null, requestHeaders, clientSecret);

                if (string.IsNullOrWhiteSpace(clientSecret))
                    DisplayAndUpdateUnsuccessfulLink(AuthenticationProviders.EntraID);
                else
                    await DisplayAndUpdateSuccessfulLink(AuthenticationProviders.EntraID);
            }
            catch (Exception ex)
            {
                // Any exception from sign-in, the post or the success display goes to the
                // provider-specific linking handler with the exception message, not to
                // Program.HandleError.
                await HandleAuthenticationLinkingIssue(ex.Message, AuthenticationProviders.EntraID);
            }
        }

        private async void btnLinkToActiveDirectory_Click(object sender, EventArgs e)
        {
            using var __tracer = logger.TraceEnter(new Dictionary<string, string> { { "traceLevel", "2" } });

            // Headers are built outside the try block, so an exception raised here is not passed
            // to Program.HandleError.
            var requestHeaders = CreateUserRequestHeaders(AuthenticationProviders.ActiveDirectory);

            try
            {
                // Passes null where the Entra ID path passes the secret from sign-in, and no
                // success or failure message is shown afterwards.
                await _restClient.PostAsync("Access/LinkThirdPartyAuthToAccount", null, requestHeaders, null);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Authentication Provider (De)Activation Event Handlers

        /// <summary>
        /// After a user has linked to a <see cref="AuthenticationProviders"/>, this event will be raised.
        /// <br /><br />
        /// This event will remove the link option from the menu strip and add any menu items
        /// if the access level for a given provider is also set. 
        /// </summary>
        private async void UpdateMenuStripAuthenticationProviders(ActiveAuthenticationProvidersChangedEvent e)
        {
            using var __tracer = logger.TraceEnter(new Dictionary<string, string> { { "traceLevel", "2" } });

            try
            {
                // Passes the activated providers from the event as the first argument; the
                // resulting items are handed to PopulateMenuStrip with this form.
                var menuItems = await GetAuthProviderMenuItemsThatShouldBeVisible(e.ActivatedAuthenticationProviders);
                MenuStripHelper.PopulateMenuStrip(barMain, this, menuItems);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overload for unlink events; it differs from the activation handler only in passing the
        /// event's providers through the named unlinkedAuthenticationProviders argument.
        /// </summary>
        private async void UpdateMenuStripAuthenticationProviders(AuthenticationProviderUnlinkedEvent e)
        {
            using var __tracer = logger.TraceEnter(new Dictionary<string, string> { { "traceLevel", "2" } });

            try
            {
                var menuItems = await GetAuthProviderMenuItemsThatShouldBeVisible(unlinkedAuthenticationProviders: e.UnlinkedAuthenticationProviders);
                MenuStripHelper.PopulateMenuStrip(barMain, this, menuItems);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the user's menu strip when they have linked to
        /// a new AuthenticationProvider.
        /// </summary>
        private async Task UpdateMenuStripAndPublishLinkedEvent(AuthenticationProviders authProviderLinked)
        {
            using var __tracer = logger.TraceEnter(new Dictionary<string, string> { { "traceLevel", "2" } });

            try
            {
                // Called with no arguments, so the visible items are computed without any event's
                // provider list.
                var menuItems = await GetAuthProviderMenuItemsThatShouldBeVisible();
                MenuStripHelper.PopulateMenuStrip(barMain, this, menuItems);

                // Published only after the menu has been repopulated, so if fetching or populating
                // throws, no linked event is raised.
                RenveFenEventManager.Publish(new AuthenticationProviderLinkedEvent
                {
                    ActhenticationProviderLinked = authProviderLinked
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
