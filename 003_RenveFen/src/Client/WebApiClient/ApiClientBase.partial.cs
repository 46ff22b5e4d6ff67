/*
 * Provides request, response and JSON-settings hooks for web API clients: each new request carries
 * the current user's ID as a UserId header, the prepare and process hooks return completed tasks
 * without doing anything, and serializer settings gain two converters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Utilities;

namespace RenveFen.Client.WebApiClient {
    public class ApiClientBase {
        protected static Task<HttpRequestMessage> CreateHttpRequestMessageAsync(CancellationToken cancellationToken) {
            try {
                return Task.FromResult(new HttpRequestMessage {
                    Headers = {
                        { "UserId", Program.CurrentUser.ID.ToString() }
                    }
                });
            } catch (Exception exception) {
                // A failure, such as a null current user, comes back as a faulted task instead of
                // being thrown here, so it surfaces where the caller awaits.
                return Task.FromException<HttpRequestMessage>(exception);
            }
        }

        protected Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder, CancellationToken cancellationToken) {
            return Task.CompletedTask;
        }

        protected Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, string urlBuilder, CancellationToken cancellationToken) {
            return Task.CompletedTask;
        }
        
        protected Task ProcessResponseAsync(HttpClient client, HttpResponseMessage response, CancellationToken cancellationToken) {
            return Task.CompletedTask;
        }

        protected void UpdateJsonSerializerSettings(JsonSerializerSettings settings) {
            // Copying into a new List lets Add work even if the existing converter collection is
            // fixed-size, and leaves that collection unchanged.
            settings.Converters = new List<JsonConverter>(settings.Converters);
            // These converters go after the existing ones, which Json.NET checks first, so the
            // existing ones win for types that both handle.
            settings.Converters.Add(new ForceJsonTypeNameHandlingConverter());
            settings.Converters.Add(new UnitsNet.Serialization.JsonNet.UnitsNetIQuantityJsonConverter());
        }
    }
}
