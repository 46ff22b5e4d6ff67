namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXDevice controller (the devices of CarbonX facilities).
    /// </summary>
    public partial class CarbonXDeviceClient : CarbonXApiClientBase
    {
        public CarbonXDeviceClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXDevice", baseUrl, httpClient)
        {
        }

        /// <summary>Adds the device, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<DeviceDto> AddOrUpdateItemAsync(DeviceDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeviceDto>("POST", "AddOrUpdateItem", dto, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteItemAsync(DeviceDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteItem", dto, cancellationToken);
        }
    }
}
