namespace RenveFen.Client.WebApiClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial class CarbonXCompanyClient : ApiClientBase
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CarbonXCompanyClient));
        private System.Net.Http.HttpClient _httpClient;
        private System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;
        private string _baseUrl = "";
        private bool _readResponseAsString;
        
        public CarbonXCompanyClient(string baseUrl, System.Net.Http.HttpClient httpClient) 
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(new System.Func<Newtonsoft.Json.JsonSerializerSettings>(this.CreateSerializerSettings), true);
        }
        private Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings()
        {
            Newtonsoft.Json.JsonSerializerSettings result;
            System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
            var startTimestamp = default(long);
            if (Logger.ShouldTrace("CreateSerializerSettings()", traceLevel, null, null))
            {
                Logger.TraceEnter("CreateSerializerSettings()", traceLevel, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.Converters = new Newtonsoft.Json.JsonConverter[] { new JsonExceptionConverter() };
                UpdateJsonSerializerSettings(settings);
                result = settings;
            }
            catch (System.Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
                if (Logger.ShouldTrace("CreateSerializerSettings()", traceLevel, exceptionNames, exceptionValues))
                {
                    Logger.TraceLeave("CreateSerializerSettings()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new[] { default(string) };
            var resultValues = new object[] { result };
            traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
            if (Logger.ShouldTrace("CreateSerializerSettings()", traceLevel, resultNames, resultValues))
            {
                Logger.TraceLeave("CreateSerializerSettings()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
        public string BaseUrl
        {
            get
            {
                System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                var startTimestamp = default(long);
                if (Logger.ShouldTrace("get_BaseUrl()", traceLevel, null, null))
                {
                    Logger.TraceEnter("get_BaseUrl()", traceLevel, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                string result;
                try
                {
                    result = _baseUrl;
                }
                catch (System.Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (Logger.ShouldTrace("get_BaseUrl()", traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave("get_BaseUrl()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new[] { default(string) };
                var resultValues = new object[] { result };
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                if (Logger.ShouldTrace("get_BaseUrl()", traceLevel, resultNames, resultValues))
                {
                    Logger.TraceLeave("get_BaseUrl()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set
            {
                var parameterNames = new[] { "value" };
                var parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                var startTimestamp = default(long);
                if (Logger.ShouldTrace("set_BaseUrl(String)", traceLevel, parameterNames, parameterValues))
                {
                    Logger.TraceEnter("set_BaseUrl(String)", traceLevel, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    _baseUrl = value;
                }
                catch (System.Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (Logger.ShouldTrace("set_BaseUrl(String)", traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave("set_BaseUrl(String)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                if (Logger.ShouldTrace("set_BaseUrl(String)", traceLevel, null, null))
                {
                    Logger.TraceLeave("set_BaseUrl(String)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
        
        public Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings 
        { 
            get 
            {
                System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                var startTimestamp = default(long);
                if (Logger.ShouldTrace("get_JsonSerializerSettings()", traceLevel, null, null))
                {
                    Logger.TraceEnter("get_JsonSerializerSettings()", traceLevel, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                Newtonsoft.Json.JsonSerializerSettings result;
                try
                {
                    result = _settings.Value;
                }
                catch (System.Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (Logger.ShouldTrace("get_JsonSerializerSettings()", traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave("get_JsonSerializerSettings()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new[] { default(string) };
                var resultValues = new object[] { result };
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                if (Logger.ShouldTrace("get_JsonSerializerSettings()", traceLevel, resultNames, resultValues))
                {
                    Logger.TraceLeave("get_JsonSerializerSettings()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
        }
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>> GetUnattachedEntitiesAsync(bool divisionsOnly, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var traceNames = new[] { "divisionsOnly", "cancellationToken" };
            var traceValues = new object[] { divisionsOnly, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("GetUnattachedEntitiesAsync(Boolean, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceNames, traceValues);
            System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto> result;
            try
            {
                var urlBuilder_ = new System.Text.StringBuilder();
                urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd(new char[] { '/' }) : "").Append("/api/v2/CarbonXCompany/GetUnattachedEntities?");
                urlBuilder_.Append(System.Uri.EscapeDataString("divisionsOnly") + "=").Append(System.Uri.EscapeDataString(ConvertToString(divisionsOnly, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
                urlBuilder_.Length--;

                var client_ = _httpClient;
                var disposeClient_ = false;
                try
                {
                    using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
                    {
                        request_.Method = new System.Net.Http.HttpMethod("GET");
                        request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                        await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                        var url_ = urlBuilder_.ToString();
                        request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                        await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                        var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                        var disposeResponse_ = true;
                        try
                        {
                            var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                            if (response_.Content != null && response_.Content.Headers != null)
                            {
                                foreach (var item_ in response_.Content.Headers)
                                    headers_[item_.Key] = item_.Value;
                            }

                            await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                            var status_ = (int)response_.StatusCode;
                            if (status_ == 200)
                            {
                                var objectResponse_ = await ReadObjectResponseAsync<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                result = objectResponse_.Object;
                            }
                            else
                            {
                                var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                        }
                        finally
                        {
                            if (disposeResponse_)
                                response_.Dispose();
                        }
                    }
                }
                finally
                {
                    if (disposeClient_)
                        client_.Dispose();
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("GetUnattachedEntitiesAsync(Boolean, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("GetUnattachedEntitiesAsync(Boolean, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { default(string) }, new object[] { result });
            return result;
        }
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>> GetUnattachedEntitiesForDataProviderAsync(int dataProviderId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var traceNames = new[] { "dataProviderId", "cancellationToken" };
            var traceValues = new object[] { dataProviderId, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("GetUnattachedEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceNames, traceValues);
            System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto> result;
            try
            {
                var urlBuilder_ = new System.Text.StringBuilder();
                urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd(new char[] { '/' }) : "").Append("/api/v2/CarbonXCompany/GetUnattachedEntitiesForDataProvider?");
                urlBuilder_.Append(System.Uri.EscapeDataString("dataProviderId") + "=").Append(System.Uri.EscapeDataString(ConvertToString(dataProviderId, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
                urlBuilder_.Length--;

                var client_ = _httpClient;
                var disposeClient_ = false;
                try
                {
                    using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
                    {
                        request_.Method = new System.Net.Http.HttpMethod("GET");
                        request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                        await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                        var url_ = urlBuilder_.ToString();
                        request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                        await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                        var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                        var disposeResponse_ = true;
                        try
                        {
                            var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                            if (response_.Content != null && response_.Content.Headers != null)
                            {
                                foreach (var item_ in response_.Content.Headers)
                                    headers_[item_.Key] = item_.Value;
                            }

                            await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                            var status_ = (int)response_.StatusCode;
                            if (status_ == 200)
                            {
                                var objectResponse_ = await ReadObjectResponseAsync<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                result = objectResponse_.Object;
                            }
                            else
                            {
                                var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                        }
                        finally
                        {
                            if (disposeResponse_)
                                response_.Dispose();
                        }
                    }
                }
                finally
                {
                    if (disposeClient_)
                        client_.Dispose();
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("GetUnattachedEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("GetUnattachedEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { default(string) }, new object[] { result });
            return result;
        }
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>> GetEntitiesForDataProviderAsync(int id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var traceNames = new[] { "id", "cancellationToken" };
            var traceValues = new object[] { id, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("GetEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceNames, traceValues);
            System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto> result;
            try
            {
                var urlBuilder_ = new System.Text.StringBuilder();
                urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd(new char[] { '/' }) : "").Append("/api/v2/CarbonXCompany/GetEntitiesForDataProvider?");
                urlBuilder_.Append(System.Uri.EscapeDataString("id") + "=").Append(System.Uri.EscapeDataString(ConvertToString(id, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
                urlBuilder_.Length--;

                var client_ = _httpClient;
                var disposeClient_ = false;
                try
                {
                    using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
                    {
                        request_.Method = new System.Net.Http.HttpMethod("GET");
                        request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                        await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                        var url_ = urlBuilder_.ToString();
                        request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                        await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                        var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                        var disposeResponse_ = true;
                        try
                        {
                            var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                            if (response_.Content != null && response_.Content.Headers != null)
                            {
                                foreach (var item_ in response_.Content.Headers)
                                    headers_[item_.Key] = item_.Value;
                            }

                            await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                            var status_ = (int)response_.StatusCode;
                            if (status_ == 200)
                            {
                                var objectResponse_ = await ReadObjectResponseAsync<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.CompanyForListDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                result = objectResponse_.Object;
                            }
                            else
                            {
                                var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                        }
                        finally
                        {
                            if (disposeResponse_)
                                response_.Dispose();
                        }
                    }
                }
                finally
                {
                    if (disposeClient_)
                        client_.Dispose();
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("GetEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("GetEntitiesForDataProviderAsync(Int32, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { default(string) }, new object[] { result });
            return result;
        }
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual async System.Threading.Tasks.Task<string> LinkCompaniesToDataProviderAsync(int dataProviderId, System.Collections.Generic.IEnumerable<int> companyIds = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var traceNames = new[] { "dataProviderId", "companyIds", "cancellationToken" };
            var traceValues = new object[] { dataProviderId, companyIds, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("LinkCompaniesToDataProviderAsync(Int32, IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceNames, traceValues);
            string result;
            try
            {
                var urlBuilder_ = new System.Text.StringBuilder();
                urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd(new char[] { '/' }) : "").Append("/api/v2/CarbonXCompany/LinkCompaniesToDataProvider?");
                urlBuilder_.Append(System.Uri.EscapeDataString("dataProviderId") + "=").Append(System.Uri.EscapeDataString(ConvertToString(dataProviderId, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
                urlBuilder_.Length--;

                var client_ = _httpClient;
                var disposeClient_ = false;
                try
                {
                    using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var content_ = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(companyIds, _settings.Value));
                        content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                        request_.Content = content_;
                        request_.Method = new System.Net.Http.HttpMethod("POST");
                        request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                        await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                        var url_ = urlBuilder_.ToString();
                        request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                        await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                        var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                        var disposeResponse_ = true;
                        try
                        {
                            var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                            if (response_.Content != null && response_.Content.Headers != null)
                            {
                                foreach (var item_ in response_.Content.Headers)
                                    headers_[item_.Key] = item_.Value;
                            }

                            await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                            var status_ = (int)response_.StatusCode;
                            if (status_ == 200)
                            {
                                var objectResponse_ = await ReadObjectResponseAsync<string>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                result = objectResponse_.Object;
                            }
                            else
                            {
                                var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                        }
                        finally
                        {
                            if (disposeResponse_)
                                response_.Dispose();
                        }
                    }
                }
                finally
                {
                    if (disposeClient_)
                        client_.Dispose();
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("LinkCompaniesToDataProviderAsync(Int32, IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("LinkCompaniesToDataProviderAsync(Int32, IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { default(string) }, new object[] { result });
            return result;
        }
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        public virtual async System.Threading.Tasks.Task UnlinkCompaniesFromDataProviderAsync(System.Collections.Generic.IEnumerable<int> companyIds = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var traceNames = new[] { "companyIds", "cancellationToken" };
            var traceValues = new object[] { companyIds, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("UnlinkCompaniesFromDataProviderAsync(IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceNames, traceValues);
            try
            {
                var urlBuilder_ = new System.Text.StringBuilder();
                urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd(new char[] { '/' }) : "").Append("/api/v2/CarbonXCompany/UnlinkCompaniesFromDataProvider");

                var client_ = _httpClient;
                var disposeClient_ = false;
                try
                {
                    using (var request_ = await CreateHttpRequestMessageAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var content_ = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(companyIds, _settings.Value));
                        content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                        request_.Content = content_;
                        request_.Method = new System.Net.Http.HttpMethod("DELETE");

                        await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);

                        var url_ = urlBuilder_.ToString();
                        request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

                        await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                        var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                        var disposeResponse_ = true;
                        try
                        {
                            var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                            if (response_.Content != null && response_.Content.Headers != null)
                            {
                                foreach (var item_ in response_.Content.Headers)
                                    headers_[item_.Key] = item_.Value;
                            }

                            await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                            var status_ = (int)response_.StatusCode;
                            if (status_ != 204)
                            {
                                var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                        }
                        finally
                        {
                            if (disposeResponse_)
                                response_.Dispose();
                        }
                    }
                }
                finally
                {
                    if (disposeClient_)
                        client_.Dispose();
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("UnlinkCompaniesFromDataProviderAsync(IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("UnlinkCompaniesFromDataProviderAsync(IEnumerable`1, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "1") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }
        public bool ReadResponseAsString
        {
            get
            {
                System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                var startTimestamp = default(long);
                if (Logger.ShouldTrace("get_ReadResponseAsString()", traceLevel, null, null))
                {
                    Logger.TraceEnter("get_ReadResponseAsString()", traceLevel, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                bool result;
                try
                {
                    result = _readResponseAsString;
                }
                catch (System.Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (Logger.ShouldTrace("get_ReadResponseAsString()", traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave("get_ReadResponseAsString()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new[] { default(string) };
                var resultValues = new object[] { result };
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                if (Logger.ShouldTrace("get_ReadResponseAsString()", traceLevel, resultNames, resultValues))
                {
                    Logger.TraceLeave("get_ReadResponseAsString()", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set
            {
                var parameterNames = new[] { "value" };
                var parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                var startTimestamp = default(long);
                if (Logger.ShouldTrace("set_ReadResponseAsString(Boolean)", traceLevel, parameterNames, parameterValues))
                {
                    Logger.TraceEnter("set_ReadResponseAsString(Boolean)", traceLevel, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    _readResponseAsString = value;
                }
                catch (System.Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                    if (Logger.ShouldTrace("set_ReadResponseAsString(Boolean)", traceLevel, exceptionNames, exceptionValues))
                    {
                        Logger.TraceLeave("set_ReadResponseAsString(Boolean)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "3") };
                if (Logger.ShouldTrace("set_ReadResponseAsString(Boolean)", traceLevel, null, null))
                {
                    Logger.TraceLeave("set_ReadResponseAsString(Boolean)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
        protected virtual async System.Threading.Tasks.Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(System.Net.Http.HttpResponseMessage response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Threading.CancellationToken cancellationToken)
        {
            var traceNames = new[] { "response", "headers", "cancellationToken" };
            var traceValues = new object[] { response, headers, cancellationToken };
            var traceStart = System.Diagnostics.Stopwatch.GetTimestamp();
            Logger.TraceEnter("ReadObjectResponseAsync(HttpResponseMessage, IReadOnlyDictionary`2, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") }, traceNames, traceValues);
            ObjectResponseResult<T> result;
            try
            {
                if (response == null || response.Content == null)
                {
                    result = new ObjectResponseResult<T>(default(T), string.Empty);
                }
                else if (ReadResponseAsString)
                {
                    var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    try
                    {
                        var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
                        result = new ObjectResponseResult<T>(typedBody, responseText);
                    }
                    catch (Newtonsoft.Json.JsonException exception)
                    {
                        var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                        throw new ApiException(message, (int)response.StatusCode, responseText, headers, exception);
                    }
                }
                else
                {
                    try
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var streamReader = new System.IO.StreamReader(responseStream))
                        using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                        {
                            var serializer = Newtonsoft.Json.JsonSerializer.Create(JsonSerializerSettings);
                            var typedBody = serializer.Deserialize<T>(jsonTextReader);
                            result = new ObjectResponseResult<T>(typedBody, string.Empty);
                        }
                    }
                    catch (Newtonsoft.Json.JsonException exception)
                    {
                        var message = "Could not deserialize the response body stream as " + typeof(T).FullName + ".";
                        throw new ApiException(message, (int)response.StatusCode, string.Empty, headers, exception);
                    }
                }
            }
            catch (System.Exception exception)
            {
                Logger.TraceLeave("ReadObjectResponseAsync(HttpResponseMessage, IReadOnlyDictionary`2, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Logger.TraceLeave("ReadObjectResponseAsync(HttpResponseMessage, IReadOnlyDictionary`2, CancellationToken)", new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") }, traceStart, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { default(string) }, new object[] { result });
            return result;
        }
        private string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var startTimestamp = default(long);
            var parameterNames = new[] { "value", "cultureInfo" };
            var parameterValues = new object[] { value, cultureInfo };
            System.Tuple<string, string>[] traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
            if (Logger.ShouldTrace("ConvertToString(Object, CultureInfo)", traceLevel, parameterNames, parameterValues))
            {
                Logger.TraceEnter("ConvertToString(Object, CultureInfo)", traceLevel, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                var enumName = value is System.Enum ? System.Enum.GetName(value.GetType(), value) : null;
                if (value == null)
                {
                    result = "";
                }
                else if (enumName != null)
                {
                    var field = System.Reflection.IntrospectionExtensions.GetTypeInfo(value.GetType()).GetDeclaredField(enumName);
                    var attribute = field != null
                        ? System.Reflection.CustomAttributeExtensions.GetCustomAttribute(field, typeof(System.Runtime.Serialization.EnumMemberAttribute)) as System.Runtime.Serialization.EnumMemberAttribute
                        : null;
                    if (attribute != null)
                    {
                        result = attribute.Value != null ? attribute.Value : enumName;
                    }
                    else
                    {
                        var converted = System.Convert.ToString(System.Convert.ChangeType(value, System.Enum.GetUnderlyingType(value.GetType()), cultureInfo));
                        result = converted == null ? string.Empty : converted;
                    }
                }
                else if (value is bool)
                {
                    result = System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
                }
                else if (value is byte[])
                {
                    result = System.Convert.ToBase64String((byte[]) value);
                }
                else if (value.GetType().IsArray)
                {
                    var array = System.Linq.Enumerable.OfType<object>((System.Array) value);
                    result = string.Join(",", System.Linq.Enumerable.Select(array, o => ConvertToString(o, cultureInfo)));
                }
                else
                {
                    var converted = System.Convert.ToString(value, cultureInfo);
                    result = converted == null ? "" : converted;
                }
            }
            catch (System.Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
                if (Logger.ShouldTrace("ConvertToString(Object, CultureInfo)", traceLevel, exceptionNames, exceptionValues))
                {
                    Logger.TraceLeave("ConvertToString(Object, CultureInfo)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new[] { default(string) };
            var resultValues = new object[] { result };
            traceLevel = new System.Tuple<string, string>[] { System.Tuple.Create<string, string>("traceLevel", "2") };
            if (Logger.ShouldTrace("ConvertToString(Object, CultureInfo)", traceLevel, resultNames, resultValues))
            {
                Logger.TraceLeave("ConvertToString(Object, CultureInfo)", traceLevel, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                this.Object = responseObject;
                this.Text = responseText;
            }
            public T Object { get; }
            public string Text { get; }
        }
    }
}
