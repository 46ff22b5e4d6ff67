namespace RenveFen.Client.WebApiClient
{
    using System = global::System;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXDataProvider controller (data providers of CarbonX, with the companies
    /// and facilities under them), in the shape of the other v2 clients (CarbonXCompanyClient): JSON over the
    /// HttpClient built by ConnectionUtils.BuildHttpClient, ApiException on an unexpected status.
    /// </summary>
    public partial class CarbonXDataProviderClient : ApiClientBase
    {
        private readonly System.Net.Http.HttpClient _httpClient;
        private readonly System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;
        private string _baseUrl = "";

        public CarbonXDataProviderClient(string baseUrl, System.Net.Http.HttpClient httpClient)
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(CreateSerializerSettings, true);
        }

        private Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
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

        /// <summary>The data providers with their companies and facilities (optionally only the one with dataProviderId).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.DataProviderDto>> GetDataProvidersWithHierarchyAsync(int? dataProviderId = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var query = dataProviderId.HasValue ? "?dataProviderId=" + System.Uri.EscapeDataString(dataProviderId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)) : "";
            return SendAsync<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.DataProviderDto>>("GET", "GetDataProvidersWithHierarchy" + query, null, cancellationToken);
        }

        /// <summary>Adds the data provider, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<RenveFen.Data.DTO.CarbonX.DataProviderDto> AddOrUpdateDataProviderAsync(RenveFen.Data.DTO.CarbonX.DataProviderDto dataProvider, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return SendAsync<RenveFen.Data.DTO.CarbonX.DataProviderDto>("POST", "AddOrUpdateDataProvider", dataProvider, cancellationToken);
        }

        public virtual async System.Threading.Tasks.Task<RenveFen.Data.DeleteObjectResult> DeleteDataProviderAsync(RenveFen.Data.DTO.CarbonX.DataProviderDto dataProvider, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return await SendAsync<RenveFen.Data.DeleteObjectResult>("POST", "DeleteDataProvider", dataProvider, cancellationToken).ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task<T> SendAsync<T>(string method, string action, object body, System.Threading.CancellationToken cancellationToken)
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/v2/CarbonXDataProvider/").Append(action);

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

                await PrepareRequestAsync(_httpClient, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);
                var url_ = urlBuilder_.ToString();
                request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);
                await PrepareRequestAsync(_httpClient, request_, url_, cancellationToken).ConfigureAwait(false);

                using (var response_ = await _httpClient.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                    if (response_.Content != null && response_.Content.Headers != null)
                    {
                        foreach (var item_ in response_.Content.Headers)
                            headers_[item_.Key] = item_.Value;
                    }

                    await ProcessResponseAsync(_httpClient, response_, cancellationToken).ConfigureAwait(false);

                    var status_ = (int)response_.StatusCode;
                    var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (status_ != 200)
                        throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                    if (string.IsNullOrEmpty(responseText_))
                        return default(T);
                    try
                    {
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText_, _settings.Value);
                    }
                    catch (Newtonsoft.Json.JsonException exception)
                    {
                        throw new ApiException("Could not deserialize the response body string as " + typeof(T).FullName + ".", status_, responseText_, headers_, exception);
                    }
                }
            }
        }
    }
}
