namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXYear controller (the CarbonX tax years of a data provider).
    /// </summary>
    public partial class CarbonXYearClient : CarbonXApiClientBase
    {
        public CarbonXYearClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXYear", baseUrl, httpClient)
        {
        }

        /// <summary>The tax years of the data provider.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<YearDto>> GetItemsAsync(int dataProviderId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<YearDto>>("GET", "GetItems" + Query(("dataProviderId", dataProviderId)), null, cancellationToken);
        }
        /// <summary>Adds the tax year, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<YearDto> AddOrUpdateItemAsync(YearDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<YearDto>("POST", "AddOrUpdateItem", dto, cancellationToken);
        }

        /// <summary>Deletes the tax year; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteItemAsync(YearDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteItem", dto, cancellationToken);
        }
    }
}
