namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXFacility controller (the facilities of CarbonX companies).
    /// </summary>
    public partial class CarbonXFacilityClient : CarbonXApiClientBase
    {
        public CarbonXFacilityClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXFacility", baseUrl, httpClient)
        {
        }

        /// <summary>The facilities of the data provider's companies.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<FacilityDto>> GetFacilitiesAsync(int dataProviderId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<FacilityDto>>("GET", "GetFacilities" + Query(("dataProviderId", dataProviderId)), null, cancellationToken);
        }

        /// <summary>Adds the facility, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<FacilityDto> AddOrUpdateFacilityAsync(FacilityDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<FacilityDto>("POST", "AddOrUpdateFacility", dto, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteFacilityAsync(FacilityDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteFacility", dto, cancellationToken);
        }
    }
}
