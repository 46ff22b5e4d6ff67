/*
 * Derived clients give a controller name and call SendAsync with a method, an action plus query
 * string, and an optional body. SendAsync builds the URL and serializes the body with settings
 * created once, on first use, and shared by requests and results. It runs the base class's request
 * and response hooks, then turns any status other than 200 into ApiException. An empty body
 * returns default(T); anything else is deserialized, and a JSON failure is also wrapped in
 * ApiException.
 */
namespace RenveFen.Client.WebApiClient
{
    using System = global::System;

    /// <summary>
    /// Shared part of the v2 API clients written in the shape of CarbonXCompanyClient and CarbonXDataProviderClient:
    /// one controller under /api/v2/, JSON bodies and results over the HttpClient built by ConnectionUtils.BuildHttpClient,
    /// and ApiException on a status other than 200.
    /// </summary>
    public abstract class CarbonXApiClientBase : ApiClientBase
    {
        private readonly System.Net.Http.HttpClient _httpClient;
        private readonly System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;
        private readonly string _controller;
        private string _baseUrl = "";

        protected CarbonXApiClientBase(string controller, string baseUrl, System.Net.Http.HttpClient httpClient)
        {
            _controller = controller;
            BaseUrl = baseUrl;
            _httpClient = httpClient;
            // The Lazy is thread-safe, so CreateSerializerSettings runs only once even when the
            // first requests are sent concurrently.
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(CreateSerializerSettings, true);
        }

        private Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            // The converter list is replaced with the exception converter.
            // UpdateJsonSerializerSettings runs after it, so it can add to or replace that list.
            settings.Converters = new Newtonsoft.Json.JsonConverter[] { new JsonExceptionConverter() };
            UpdateJsonSerializerSettings(settings);
            return settings;
        }

        public string BaseUrl
        {
            get => _baseUrl;
            set
            {
                _baseUrl = value;
                if (!string.IsNullOrEmpty(_baseUrl) && !_baseUrl.EndsWith("/"))
                    _baseUrl += '/';
            }
        }

        /// <summary>The HttpClient the requests go through (shared with clients of other controllers on the same server).</summary>
        protected System.Net.Http.HttpClient HttpClient => _httpClient;

        /// <summary>The settings every body and result of this client goes through (callers may change them, e.g. TypeNameHandling).</summary>
        public Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings => _settings.Value;

        /// <summary>The query string of the given name/value pairs (null values left out, sequences repeated per item).</summary>
        protected static string Query(params (string name, object value)[] parameters)
        {
            var query = new System.Text.StringBuilder();
            foreach (var (name, value) in parameters)
            {
                // Null values are skipped, so (("a", null), ("b", 2)) gives "?b=2".
                if (value == null)
                    continue;
                // Strings are excluded because they are sequences of characters. A list of 3 and 7
                // under "companyIds" gives "?companyIds=3&companyIds=7".
                var values = value is System.Collections.IEnumerable sequence && !(value is string)
                    ? System.Linq.Enumerable.Cast<object>(sequence)
                    : new[] { value };
                // Numbers use the invariant culture and DateTime uses the sortable "s" format.
                // Types that are not IFormattable, such as bool, fall back to ToString, so true
                // gives "deleteMissingObjects=True".
                foreach (var item in values)
                    query.Append(query.Length == 0 ? "?" : "&").Append(System.Uri.EscapeDataString(name)).Append('=')
                        .Append(System.Uri.EscapeDataString(item is System.IFormattable formattable ? formattable.ToString(item is System.DateTime ? "s" : null, System.Globalization.CultureInfo.InvariantCulture) : item.ToString()));
            }
            // Returns an empty string when there are no parameters or all are null, so the action
            // is appended unchanged.
            return query.ToString();
        }

        /// <summary>Sends one request to /api/v2/{controller}/{action} (with the body as JSON when given) and reads the JSON result.</summary>
        protected async System.Threading.Tasks.Task<T> SendAsync<T>(string method, string action, object body, System.Threading.CancellationToken cancellationToken)
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/v2/").Append(_controller).Append('/').Append(action);

            using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
            {
                if (body != null)
                {
                    var content_ = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
                    content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                }
                request_.Method = new System.Net.Http.HttpMethod(method);
                request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                // The first hook can still change the URL builder; the second sees the final
                // string after the Uri is set. This order lets both kinds of hook work.
                await PrepareRequestAsync(_httpClient, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);
                var url_ = urlBuilder_.ToString();
                request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);
                await PrepareRequestAsync(_httpClient, request_, url_, cancellationToken).ConfigureAwait(false);

                // ResponseHeadersRead returns once the headers arrive; the body is read further
                // down, inside this using.
                using (var response_ = await _httpClient.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    // Headers are collected only for ApiException. Content headers overwrite
                    // response headers that have the same name.
                    var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                    if (response_.Content != null && response_.Content.Headers != null)
                    {
                        foreach (var item_ in response_.Content.Headers)
                            headers_[item_.Key] = item_.Value;
                    }

                    // The response hook runs before the status check, so it also sees failed
                    // responses.
                    await ProcessResponseAsync(_httpClient, response_, cancellationToken).ConfigureAwait(false);

                    var status_ = (int)response_.StatusCode;
                    var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Only 200 counts as success; any other status, including other 2xx codes,
                    // throws with the raw body attached.
                    if (status_ != 200)
                        throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                    // An empty body gives default(T), which is null for lists and DTOs.
                    if (string.IsNullOrEmpty(responseText_))
                        return default(T);
                    try
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText_, _settings.Value);
                    }
                    catch (Newtonsoft.Json.JsonException exception)
                    {
                        // A JSON failure is reported with the target type's name, the status and
                        // the raw text, and the original exception is kept as the inner exception.
                        throw new ApiException("Could not deserialize the response body string as " + typeof(T).FullName + ".", status_, responseText_, headers_, exception);
                    }
                }
            }
        }
    }
}
