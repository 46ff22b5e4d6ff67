/*
 * Wraps HttpClient so every request gets the integration's authentication and custom headers, and
 * any non-success response becomes an exception that carries the response body. The constructor
 * sets the timeout and drops per-request custom headers that a system admin header shares a raw
 * key with. SendAsync first calls BeforeRequest, which applies headers in three stages: Basic
 * credentials, then the request's own custom headers, then the system admin headers. Each header
 * key and value is resolved through the parameter registry against the data objects, and a later
 * header replaces an earlier one with the same resolved name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Client.Credentials;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration
{
	public class IntegrationHttpClient : HttpClient
	{
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(IntegrationHttpClient));

		private readonly AdvancedHttpRequestSettings _additionalSettings;
		private readonly SystemAdminWebServiceSettingsDto _systemAdminWebServiceSettings;
		/// <summary>
		/// Passed to every parameter resolution, so header keys and values can depend on these
		/// objects.
		/// </summary>
		private readonly object[] _dataObjects;
		private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

		public IntegrationHttpClient(
			AdvancedHttpRequestSettings additionalSettings, 
			SystemAdminWebServiceSettingsDto systemAdminWebServiceSettings, 
			params object[] dataObjects
		)
		{
			_additionalSettings = additionalSettings;
			_systemAdminWebServiceSettings = systemAdminWebServiceSettings;
			_dataObjects = dataObjects;

			// Zero keeps HttpClient's default timeout; a value of 30 sets a 30-second timeout.
			if (_additionalSettings.TimeoutSeconds != 0)
			{
				Timeout = TimeSpan.FromSeconds(_additionalSettings.TimeoutSeconds);
			}

			if (SystemAdminSettings != null)
			{
				// Keys are compared unresolved. Removal mutates the caller's settings list, so the
				// same settings object passed again has already lost these headers.
				foreach (var customHeaderBeingOverridden in SystemAdminSettings.Settings.CustomHeaders
					         .Select(systemAdminHeader => _additionalSettings.CustomHeaders.FirstOrDefault(header => Equals(header.Key, systemAdminHeader.Key)))
					         .Where(customHeaderBeingOverridden => customHeaderBeingOverridden != null))
				{
					_additionalSettings.CustomHeaders.Remove(customHeaderBeingOverridden);
				}
			}
		}

		public IntegrationHttpClient(
			AdvancedHttpRequestSettings additionalSettings,
			SystemAdminWebServiceSettingsDto systemAdminWebServiceSettings, 
			IIntegrationDataObjectProvider dataObjectProvider) :
			this(additionalSettings, systemAdminWebServiceSettings, dataObjectProvider.DataObjects)
		{
		}

		protected AdvancedHttpRequestSettings AdditionalSettings => _additionalSettings;

		protected SystemAdminWebServiceSettingsDto SystemAdminSettings => _systemAdminWebServiceSettings;

		protected object[] DataObjects => _dataObjects;

		public static HttpHeaderInput GetAuthorisationHeaderIfPresent(List<HttpHeaderInput> customHeaders, object[] dataObjects)
		{
			// Keys are resolved before the exact, case-sensitive comparison. SingleOrDefault
			// throws if two headers both resolve to "Authorization".
			return customHeaders.SingleOrDefault(customHeader =>
				IntegrationSystemParameterRegistry.Instance.ResolveParameters(customHeader.Key, true, dataObjects) == "Authorization");
		}

		protected virtual void BeforeRequest(HttpRequestMessage message)
		{
			// Basic credentials are added only when no custom header already resolves to
			// Authorization, so an explicit header takes precedence.
			if (AdditionalSettings.AuthenticationType == AuthenticationType.Basic && GetAuthorisationHeaderIfPresent(AdditionalSettings.CustomHeaders, DataObjects) == null)
			{
				var credential = Program.CredentialCache.GetOrAddCredential(message.RequestUri, AuthenticationType.Basic.ToString(), null);
				// A user "u" with password "p" becomes "u:p", which is encoded as ISO-8859-1 bytes
				// and then Base64.
				var byteArray = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(credential.UserName + ":" + credential.Password));
				message.Headers.Authorization = new AuthenticationHeaderValue(AuthenticationType.Basic.ToString().ToUpperInvariant(), byteArray);
			}

			if (AdditionalSettings.CustomHeaders.Any())
			{
				foreach (var header in AdditionalSettings.CustomHeaders)
				{
					var customHeaderKey = _integrationSystemParameterRegistry.ResolveParameters(header.Key, true, DataObjects);

					// Headers whose key resolves to blank are skipped entirely.
					if (!string.IsNullOrWhiteSpace(customHeaderKey))
					{
						// Removing first makes Add replace the value rather than append a second
						// one under the same name.
						if (message.Headers.Contains(customHeaderKey))
						{
							message.Headers.Remove(customHeaderKey);
						}

						message.Headers.Add(customHeaderKey, _integrationSystemParameterRegistry.ResolveParameters(header.Value, true, DataObjects));
					}
				}
			}

			//We allow the overriding of http headers in this case 
			if (SystemAdminSettings?.Settings?.CustomHeaders?.Any() ?? false)
			{
				// This runs after the request's own headers, so a system admin header with the
				// same resolved name replaces them.
				foreach (var header in SystemAdminSettings.Settings.CustomHeaders)
				{
					var customHeaderKey = _integrationSystemParameterRegistry.ResolveParameters(header.Key, true, DataObjects);

					if (!string.IsNullOrWhiteSpace(customHeaderKey))
					{
						if (message.Headers.Contains(customHeaderKey))
						{
							message.Headers.Remove(customHeaderKey);
						}

						message.Headers.Add(customHeaderKey, _integrationSystemParameterRegistry.ResolveParameters(header.Value, true, DataObjects));
					}
				}
			}
		}

		public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
		{
			return SendAsync(request, CancellationToken.None);
		}

		public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			BeforeRequest(request);

			var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

			try
			{
				response.EnsureSuccessStatusCode();
			}
			catch (HttpRequestException e)
			{
				// The body is read before throwing so callers see the server's error text; the
				// original exception is kept as the inner exception.
				var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

				throw new HttpRequestWithContentException(response.StatusCode, response.ReasonPhrase, content, e);
			}

			return response;
		}
	}
}
