/*
 * Signs a user in to Microsoft Entra ID interactively and returns the resulting access token. It
 * first asks the server, through the shared REST client, for the client ID and redirect URL of the
 * active EntraID provider. It then builds an MSAL public client against the organizations
 * authority and opens an account picker. Each call replaces the stored client and result.
 */
using Microsoft.Identity.Client;
using System;
using System.Threading.Tasks;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Credentials
{
    internal class ExternalAuthenticationService : IExternalAuthenticationService
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ExternalAuthenticationService));

        private readonly IRestClient _restClient = RestClient.Instance;
        /// <summary>
        /// Lazy creates one instance on the first read of Instance and returns that same object
        /// afterwards.
        /// </summary>
        private static readonly Lazy<ExternalAuthenticationService> lazy = new Lazy<ExternalAuthenticationService>(() => new ExternalAuthenticationService());
        private Microsoft.Identity.Client.IPublicClientApplication _publicClientApp;

        public static ExternalAuthenticationService Instance
        {
            get
            {
                using (_log.TraceScope())
                    try
                    {
                        return LogManagerAdapter.TraceResult(lazy.Value);
                    }
                    catch (Exception exception)
                    {
                        _log.TraceException(exception);
                        throw;
                    }
            }
        }


        // Tenant information of the Azure Active Directory
        const string tenant = "organizations";

        private Microsoft.Identity.Client.AuthenticationResult _authResult;

        public ExternalAuthenticationService() { }

        public async Task<string> TryAuthenticateUserWithMicrosoft(RenveFenRequestHeaders renveFenRequestHeaders)
        {
            using (_log.TraceScope().Info(new { renveFenRequestHeaders }))
                try
                {
                    SupportedAuthentication supportedAuthn = await _restClient.GetAsync<SupportedAuthentication>(string.Format("{0}?authenticationProvider={1}", "AuthenticationProviders/SpecificActiveAuthenticationProvider", AuthenticationProviders.EntraID), renveFenRequestHeaders);

                    string[] scopes = new string[] { $"api://{supportedAuthn.ClientId}/api.read", "profile" };
                    _publicClientApp = PublicClientApplicationBuilder.Create(supportedAuthn.ClientId).WithAuthority(new Uri("https://login.microsoftonline.com/" + tenant), true).WithRedirectUri(supportedAuthn.RedirectUrl).Build();

                    // SelectAccount shows the account chooser even when an account is already
                    // cached.
                    _authResult = await _publicClientApp.AcquireTokenInteractive(scopes)
                                          .WithPrompt(Microsoft.Identity.Client.Prompt.SelectAccount)
                                          .ExecuteAsync();

                    return _authResult?.AccessToken;
                }

                catch (MsalClientException)
                {
                    return null;
                }
                catch (Exception exception)
                {
                    // Other failures, such as the provider lookup failing, are logged and
                    // rethrown.
                    _log.TraceException(exception);
                    throw;
                }
        }

    }
}
