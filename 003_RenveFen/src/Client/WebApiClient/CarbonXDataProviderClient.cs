namespace RenveFen.Client.WebApiClient
{
    using System = global::System;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXDataProvider controller (data providers of CarbonX, with the companies
    /// and facilities under them), in the shape of the other v2 clients (CarbonXCompanyClient): JSON over the
    /// HttpClient built by ConnectionUtils.BuildHttpClient, ApiException on an unexpected status.
    /// </summary>
    public partial class CarbonXDataProviderClient : CarbonXApiClientBase
    {
        public CarbonXDataProviderClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXDataProvider", baseUrl, httpClient)
        {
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
    }
}
