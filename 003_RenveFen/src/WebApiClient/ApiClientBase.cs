/*
 * Provides protected helpers for derived API clients: a request factory that attaches the current
 * user's ID as a header, request-preparation and response-processing steps with empty bodies, and
 * a tweak to Json.NET settings that adds two converters to the serializer.
 */
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;

namespace RenveFen.WebApiClient
{
    public class ApiClientBase
    {
        /// <summary>
        /// Reads Program.CurrentUser when each message is built, so a user must be set before the
        /// first request; a null CurrentUser makes the ID lookup throw.
        /// </summary>
        protected async static System.Threading.Tasks.Task<System.Net.Http.HttpRequestMessage> CreateHttpRequestMessageAsync(System.Threading.CancellationToken cancellationToken)
        {
            return new System.Net.Http.HttpRequestMessage
            {
                Headers = { { "UserId", Program.CurrentUser.ID.ToString() } }
            };
        }

        protected async System.Threading.Tasks.Task PrepareRequestAsync(System.Net.Http.HttpClient client, System.Net.Http.HttpRequestMessage request, System.Text.StringBuilder urlBuilder, System.Threading.CancellationToken cancellationToken)
        {
        }

        protected async System.Threading.Tasks.Task PrepareRequestAsync(System.Net.Http.HttpClient client, System.Net.Http.HttpRequestMessage request, string urlBuilder, System.Threading.CancellationToken cancellationToken)
        {
        }

        protected async System.Threading.Tasks.Task ProcessResponseAsync(System.Net.Http.HttpClient client, System.Net.Http.HttpResponseMessage response, System.Threading.CancellationToken cancellationToken)
        {
        }

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ApiClientBase));
        protected void UpdateJsonSerializerSettings(Newtonsoft.Json.JsonSerializerSettings settings)
        {
            using (new DeepTrace(logger))
            {
                // Copies the existing converters into a new list first, so the converters already
                // configured are kept and the two below are appended after them.
                settings.Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>(settings.Converters);
                settings.Converters.Add(new RenveFen.Utilities.ForceJsonTypeNameHandlingConverter());
                // Adds a converter for UnitsNet quantity types.
                settings.Converters.Add(new UnitsNet.Serialization.JsonNet.UnitsNetIQuantityJsonConverter());
            }
        }
    }
}
