using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Enumerations;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// The calls the client makes through RestClient: JSON GET and POST against the server's api/ base, carrying the
    /// X-RenveFen session headers and, optionally, an Authorization token.
    /// </summary>
    public interface IRestClient
    {
        Task<T> GetAsync<T>(string url, RenveFenRequestHeaders headers, string authHeader = null);

        Task PostAsync(string url, object body, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null);

        Task<T> PostAsync<T>(string url, object body, RenveFenRequestHeaders renvefenRequestHeaders, string authHeader = null);

        RenveFenRequestHeaders NewRenveFenRequestHeaders(AuthenticationProviders? authenticationProvider = null);
    }
}
