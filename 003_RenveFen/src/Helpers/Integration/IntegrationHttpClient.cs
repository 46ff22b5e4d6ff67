/*
 * An HttpClient that prepares each outgoing request from flow-level settings and admin web service
 * settings, and turns non-success responses into an exception carrying the response body. The
 * constructor stores the settings and the data objects used to resolve parameters, sets the
 * timeout, and drops flow-level headers whose keys also appear among the admin headers. SendAsync
 * runs BeforeRequest and then sends. BeforeRequest adds Basic authorization when needed, then
 * writes the flow headers and then the admin headers, resolving their keys and values through the
 * parameter registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using RenveFen.Credentials;
using RenveFen.Forms.Integration;
using RenveFen.Helpers.Integration.Parameters;

namespace RenveFen.Helpers.Integration
{
    public class IntegrationHttpClient : HttpClient
    {
        /// <summary>
        /// Shared singleton registry used to resolve parameters in header keys and values against
        /// DataObjects.
        /// </summary>
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry;

        public IntegrationHttpClient(AdvancedHttpRequestSettings additionalSettings,
                                     SystemAdminWebServiceSettingsDto systemAdminWebServiceSettings,
                                     params object[] dataObjects)
            : base()
        {
            _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

            AdditionalSettings = additionalSettings;

            SystemAdminSettings = systemAdminWebServiceSettings;

            DataObjects = dataObjects;

            // Zero keeps HttpClient's default timeout; for example, 30 gives a 30-second timeout.
            if (additionalSettings.TimeoutSeconds != 0)
            {
                Timeout = new TimeSpan(0, 0, additionalSettings.TimeoutSeconds);
            }

            // Check if the system admin settings have custom headers
            if (SystemAdminSettings != null)
            {
                // If they are custom headers, check if any of them are also set at a flow level
                // If they are, they are overridden, so we have to remove them
                var customHeadersToBeOverridden = SystemAdminSettings.Settings.CustomHeaders
                    .Select(systemAdminHeader =>
                        additionalSettings.CustomHeaders.FirstOrDefault(header => Equals(header.Key, systemAdminHeader.Key)))
                    .Where(customHeaderBeingOverridden => customHeaderBeingOverridden != null)
                    .ToList();

                // ToList has already run the deferred query, so removing from the list here does
                // not change a collection that is still being enumerated. Keys are compared raw,
                // before parameter resolution, and only the first flow header matching each admin
                // key is removed. The caller's settings object is changed.
                foreach (var customHeader in customHeadersToBeOverridden)
                {
                    additionalSettings.CustomHeaders.Remove(customHeader);
                }
            }
        }

        protected AdvancedHttpRequestSettings AdditionalSettings
        { get; }

        protected SystemAdminWebServiceSettingsDto SystemAdminSettings
        { get; }

        protected object[] DataObjects
        { get; }

        #region Helpers

        /// <summary>
        /// Returns the header whose key resolves exactly (case-sensitively) to "Authorization", or
        /// null if none does. SingleOrDefault throws if more than one header resolves to it.
        /// </summary>
        public static HttpHeaderInput GetAuthorisationHeaderIfPresent(List<HttpHeaderInput> customHeaders, object[] dataObjects)
        {
            var authHeader = customHeaders.SingleOrDefault(customHeader =>
                IntegrationSystemParameterRegistry.Instance.ResolveParameters(customHeader.Key, true, dataObjects) == "Authorization");
            return authHeader;
        }

        #endregion

        #region Requests

        /// <summary>
        /// Admin headers are written after flow headers, so an admin header replaces a flow header
        /// with the same resolved key.
        /// </summary>
        protected virtual void BeforeRequest(HttpRequestMessage message)
        {
            if (AdditionalSettings.AuthenticationType == AuthenticationType.Basic &&
                GetAuthorisationHeaderIfPresent(AdditionalSettings.CustomHeaders, DataObjects) == null)
            {
                // Credentials are looked up by request URI, so each endpoint can have its own user
                // and password.
                var userDetails = Program.CredentialCache.GetOrAddCredential(message.RequestUri,
                    AuthenticationType.Basic.ToString());
                // The value is "user:password" in ISO-8859-1, Base64-encoded; for example, user
                // "a" and password "b" give "a:b", which becomes "YTpi".
                var authHeaderString =
                    Convert.ToBase64String(
                        Encoding.GetEncoding("ISO-8859-1").GetBytes(userDetails.UserName + ":" +
                                                                    userDetails.Password));
                // The scheme is sent as "BASIC", the uppercased enum name.
                message.Headers.Authorization =
                    new AuthenticationHeaderValue(AuthenticationType.Basic.ToString().ToUpperInvariant(),
                        authHeaderString);
            }

            if (AdditionalSettings.CustomHeaders.Any())
            {
                foreach (var header in AdditionalSettings.CustomHeaders)
                {
                    //update the system parameters envbetween the actual values of the header
                    var header_key = _integrationSystemParameterRegistry.ResolveParameters(header.Key, true, DataObjects);
                    // Headers whose keys resolve to blank are skipped.
                    if (!string.IsNullOrWhiteSpace(header_key))
                    {
                        // An existing header is removed first so that Add replaces its value
                        // instead of adding a second one.
                        if (message.Headers.Contains(header_key))
                            message.Headers.Remove(header_key);
                        message.Headers.Add(
                            header_key, 
                            _integrationSystemParameterRegistry.ResolveParameters(header.Value, true, DataObjects));
                    }
                }
            }

            // Null checks at each level let the admin settings, their settings object or their
            // header list be missing.
            if (SystemAdminSettings?.Settings?.CustomHeaders?.Any() == true)
            {
                foreach (var header in SystemAdminSettings.Settings.CustomHeaders)
                {
                    //update the system parameters envbetween the actual values of the header
                    var header_key = _integrationSystemParameterRegistry.ResolveParameters(header.Key, true, DataObjects);
                    if (!string.IsNullOrWhiteSpace(header_key))
                    {
                        if (message.Headers.Contains(header_key))
                            message.Headers.Remove(header_key);
                        message.Headers.Add(
                            header_key, 
                            _integrationSystemParameterRegistry.ResolveParameters(header.Value, true, DataObjects));
                    }
                }
            }
        }

        /// <summary>
        ///     Send an HTTP request to the server as an asynchronous operation
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">The <paramref name="request" /> was null.</exception>
        public new Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) =>
            SendAsync(request, CancellationToken.None);

        /// <summary>
        /// The override also handles calls from the one-argument SendAsync, so BeforeRequest runs
        /// before every send.
        /// </summary>
        public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                                  CancellationToken cancellationToken)
        {
            BeforeRequest(request);

            var httpResponseMessage =
                await base.SendAsync(request, cancellationToken)
                    .ConfigureAwait(false);

            // The body is read only on failure and before EnsureSuccessStatusCode, so the
            // exception can include it.
            var stringContent = httpResponseMessage.IsSuccessStatusCode
                ? null
                : await httpResponseMessage.Content.ReadAsStringAsync()
                    .ConfigureAwait(false);

            try
            {
                httpResponseMessage.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException requestException)
            {
                // Wraps the original HttpRequestException with the status code, reason phrase and
                // error body.
                throw new HttpRequestWithContentException(httpResponseMessage.StatusCode,
                    httpResponseMessage.ReasonPhrase,
                    stringContent, requestException);
            }

            return httpResponseMessage;
        }

        #endregion
    }
}
