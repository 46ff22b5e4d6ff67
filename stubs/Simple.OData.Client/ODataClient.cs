// Stand-in for the Simple.OData.Client package: reads OData collections (JSON, v2 "d"/"results" or v4 "value",
// following "@odata.nextLink"/"__next" pages) through a caller-supplied HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        /// <summary>
        /// The credentials argument is dropped in this stub; Simple.OData.Client keeps it in the
        /// settings' Credentials and uses it for its requests.
        /// </summary>
        public ODataClientSettings(HttpClient httpClient, Uri relativeUri = null, object credentials = null)
        {
            HttpClient = httpClient;
            RelativeUri = relativeUri;
        }

        public HttpClient HttpClient { get; }
        public Uri RelativeUri { get; }
        public Uri BaseUri { get; set; }
    }

    public class ODataClient
    {
        private readonly ODataClientSettings _settings;

        public ODataClient(ODataClientSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>All entries of the collection at commandText (relative to BaseUri), each as property name -> value.</summary>
        public async Task<IEnumerable<IDictionary<string, object>>> FindEntriesAsync(string commandText)
        {
            var results = new List<IDictionary<string, object>>();
            var baseUri = _settings.BaseUri ?? _settings.HttpClient.BaseAddress;
            var baseText = baseUri.ToString();
            if (!baseText.EndsWith("/"))
                baseUri = new Uri(baseText + "/");
            var next = new Uri(baseUri, commandText);
            while (next != null)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, next))
                {
                    request.Headers.Accept.ParseAdd("application/json");
                    using (var response = await _settings.HttpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // A failing status throws an HttpRequestException here, carrying the
                        // status code, reason and body; Simple.OData.Client throws its own
                        // WebRequestException instead.
                        if (!response.IsSuccessStatusCode)
                            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}");
                        var json = JToken.Parse(body);
                        JToken entries = json["value"] ?? json["d"]?["results"] ?? json["d"];
                        if (entries is JArray array)
                            results.AddRange(array.OfType<JObject>().Select(ToDictionary));
                        else if (entries is JObject single)
                            results.Add(ToDictionary(single));
                        var nextLink = (string)json["@odata.nextLink"] ?? (string)json["d"]?["__next"];
                        next = string.IsNullOrEmpty(nextLink) ? null : new Uri(baseUri, nextLink);
                    }
                }
            }
            return results;
        }

        private static IDictionary<string, object> ToDictionary(JObject entry)
        {
            var result = new Dictionary<string, object>();
            foreach (var property in entry.Properties())
            {
                if (property.Name.StartsWith("@odata.") || property.Name == "__metadata")
                    continue;
                result[property.Name] = ToValue(property.Value);
            }
            return result;
        }

        private static object ToValue(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    return obj["results"] is JArray nested ? nested.OfType<JObject>().Select(ToDictionary).ToList() : (object)ToDictionary(obj);
                case JArray array:
                    return array.Select(ToValue).ToList();
                case JValue value:
                    return value.Value;
                default:
                    return null;
            }
        }
    }
}
