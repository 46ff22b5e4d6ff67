namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXActivity controller (the activities of CarbonX facilities).
    /// </summary>
    public partial class CarbonXActivityClient : CarbonXApiClientBase
    {
        public CarbonXActivityClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXActivity", baseUrl, httpClient)
        {
        }

        /// <summary>The activities of the facility.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ActivityDto>> GetItemsAsync(int facilityId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ActivityDto>>("GET", "GetItems" + Query(("facilityId", facilityId)), null, cancellationToken);
        }

        /// <summary>Adds the activity, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<ActivityDto> AddOrUpdateItemAsync(ActivityDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<ActivityDto>("POST", "AddOrUpdateItem", dto, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteItemAsync(ActivityDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteItem", dto, cancellationToken);
        }
    }
}
