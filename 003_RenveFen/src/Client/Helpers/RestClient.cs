/*
 * Sends JSON requests from the client to the server's "api/" path, adding per-session identity
 * headers and an optional token to each one. One shared instance holds two HttpClients: one sends
 * the Windows default credentials and one does not. Each request picks between them by its
 * authentication provider. The public Get and Post methods build a request and pass it to
 * SendRequestAsync, which adds the headers, shows a wait cursor, sends the request, and then
 * either deserializes the body or throws with the server's error message. Callers usually build
 * the headers with NewRenveFenRequestHeaders from Program.InstanceToken.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Utilities;
using System.Text;

namespace RenveFen.Client.Helpers
{
    public class RestClient : IRestClient
    {
        #region Singleton Pattern

        /// <summary>
        /// The constructor runs on the first read of Instance, so the clients are bound to whatever
        /// CurrentServerUrl holds at that moment. A later URL change takes effect only after
        /// ResetInstance.
        /// </summary>
        private static Lazy<RestClient> lazy = new Lazy<RestClient>(() => new RestClient());

        private readonly HttpClient _httpClient;
        /// <summary>
        /// Sends the current Windows user's credentials. SelectHttpClient picks this client only
        /// for the ActiveDirectory provider.
        /// </summary>
        private readonly HttpClient _defaultCredentialClient;

        public static RestClient Instance
        {
            get
            {
                // Returns null without touching the lazy when no server URL is set, because the
                // constructor would otherwise have to build a Uri from a blank string.
                return !string.IsNullOrWhiteSpace(ConnectionUtils.CurrentServerUrl) ? lazy.Value : null;
            }
        }

        public static void ResetInstance()
        {
            // Swaps in a fresh lazy, so the next Instance read builds new clients against the
            // current server URL.
            lazy = new Lazy<RestClient>(() => new RestClient());
        }

        private RestClient()
        {
            _httpClient = new HttpClient(new HttpClientHandler{ AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate});
            _defaultCredentialClient = new HttpClient(new HttpClientHandler
            {
                UseDefaultCredentials = true,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            });
            _httpClient.BaseAddress = new Uri(new Uri(ConnectionUtils.CurrentServerUrl), @"api/");
            // These Accept-Encoding headers ask for compressed bodies, and the handler's
            // AutomaticDecompression expands them transparently.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            _defaultCredentialClient.BaseAddress = new Uri(new Uri(ConnectionUtils.CurrentServerUrl), @"api/");
            _defaultCredentialClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            _defaultCredentialClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            _defaultCredentialClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        #endregion

        private void AddRenveFenSessionHeaders(HttpRequestMessage request, RenveFenRequestHeaders renvefenRequestHeaders)
        {
            // Every request carries these headers. UserId and DBVersion are sent as their string
            // forms.
            request.Headers.Add("X-RenveFen-InstanceID", renvefenRequestHeaders.InstanceID);
            request.Headers.Add("X-RenveFen-UserID", renvefenRequestHeaders.UserId.ToString());
            request.Headers.Add("X-RenveFen-SessionID", renvefenRequestHeaders.SessionId);
            request.Headers.Add("X-RenveFen-MachineName", renvefenRequestHeaders.MachineName);
            request.Headers.Add("X-RenveFen-DBVersion", renvefenRequestHeaders.DBVersion.ToString());
            // The enum name is sent as text, for example "ActiveDirectory".
            request.Headers.Add("Authentication-Provider", renvefenRequestHeaders.AuthenticationProvider.ToString());
        }

        public async Task<T> GetAsync<T>(string url, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);

            var result = await SendRequestAsync<T>(request, renvefenRequestHeaders, authHeader);

            return result;
        }
        
        public async Task PostAsync(string url, object body, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };

            await SendRequestAsync(request, renvefenRequestHeaders, authHeader);
        }

        public async Task<T> PostAsync<T>(string url, object body, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") };

            var result = await SendRequestAsync<T>(request, renvefenRequestHeaders, authHeader);
            return result;
        }
        
        /// <summary>
        /// The wait cursor is restored in finally, so it resets even when sending or reading the
        /// response throws.
        /// </summary>
        private async Task<T> SendRequestAsync<T>(HttpRequestMessage request, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null)
        {
            Program.CursorWait();
            try
            {
                if (!string.IsNullOrWhiteSpace(authHeader))
                {
                    // With the "token" scheme the header reads "Authorization: token <value>". A
                    // null or blank authHeader sends no Authorization header.
                    request.Headers.Authorization = new AuthenticationHeaderValue("token", authHeader);
                }
                AddRenveFenSessionHeaders(request, renvefenRequestHeaders);

                // The client is chosen per request from the provider in the supplied headers, not
                // from the instance.
                var result = await SelectHttpClient(renvefenRequestHeaders.AuthenticationProvider).SendAsync(request);
                var content = HandleResponse<T>(result);
                return content;
            }
            finally
            {
                Program.CursorNormal();
            }
        }

        /// <summary>
        /// Works like the generic overload, except that a successful response body is ignored and
        /// only failures are acted on.
        /// </summary>
        private async Task SendRequestAsync(HttpRequestMessage request, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null)
        {
            Program.CursorWait();
            try
            {
                if (!string.IsNullOrWhiteSpace(authHeader))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("token", authHeader);
                }
                AddRenveFenSessionHeaders(request, renvefenRequestHeaders);

                var result = await SelectHttpClient(renvefenRequestHeaders.AuthenticationProvider).SendAsync(request);
                if (!result.IsSuccessStatusCode)
                {
                    // Blocks on the error body and throws its HttpError message, falling back to
                    // the status reason phrase when no message is parsed.
                    throw new Exception(result.Content.ReadAsAsync<HttpError>().Result?.Message ?? result.ReasonPhrase);
                }
            }
            finally
            {
                Program.CursorNormal();
            }
        }

        public RenveFenRequestHeaders NewRenveFenRequestHeaders(AuthenticationProviders? authenticationProvider = null)
        {
            var renvefenRequestHeaders = new RenveFenRequestHeaders
            {
                InstanceID = Program.InstanceToken.InstanceID.ToString(),
                MachineName = Program.InstanceToken.MachineName,
                DBVersion = Program.InstanceToken.DBVersion,
                SessionId = Program.InstanceToken.SessionID,
                UserId = Program.InstanceToken.CurrentUserID
            };
            // With no provider given, AuthenticationProvider keeps the value RenveFenRequestHeaders
            // starts with.
            if (authenticationProvider.HasValue)
            {
                // Only overwrites the default when a provider is explicitly passed.
                renvefenRequestHeaders.AuthenticationProvider = authenticationProvider.Value;
            }

            return renvefenRequestHeaders;
        }

        private T HandleResponse<T>(HttpResponseMessage result)
        {
            // Any non-2xx status counts as a failure. The body is then read as a Web API HttpError
            // rather than as T.
            if (!result.IsSuccessStatusCode)
            {
                //Get the exception object from the response and throw it.
                var httpError = result.Content.ReadAsAsync<HttpError>().GetAwaiter().GetResult();
                // If the body yields no HttpError, the reason phrase is used instead, for example
                // "Not Found" for a 404.
                throw new Exception(httpError?.Message ?? result.ReasonPhrase);
            }
            else
            {
                // The body is read synchronously and deserialized with Json.NET, not the formatter
                // used for errors.
                var content = JsonConvert.DeserializeObject<T>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                return content;
            }
        }

        private HttpClient SelectHttpClient(AuthenticationProviders authenticationProvider)
        {
            // Every provider other than ActiveDirectory goes through the client without default
            // credentials.
            if (authenticationProvider == AuthenticationProviders.ActiveDirectory)
            {
                return _defaultCredentialClient;
            }
            else
            {
                return _httpClient;
            }
        }
    }
}
