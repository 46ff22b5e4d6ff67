namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/AddressBook controller (the address book entries of companies).
    /// </summary>
    public partial class AddressBookClient : CarbonXApiClientBase
    {
        public AddressBookClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("AddressBook", baseUrl, httpClient)
        {
        }

        /// <summary>The address book entries of the companies.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<AddressBookDto>> GetAddressBookEntriesAsync(System.Collections.Generic.IEnumerable<int> companyIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<AddressBookDto>>("GET", "GetAddressBookEntries" + Query(("companyIds", companyIds)), null, cancellationToken);
        }
        /// <summary>Adds or updates the entries (and, with deleteMissingObjects, deletes the companies' entries not among them); the saved entries are returned.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<AddressBookDto>> AddOrUpdateAddressBookEntriesAsync(bool deleteMissingObjects, System.Collections.Generic.IEnumerable<AddressBookDto> entries, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<AddressBookDto>>("POST", "AddOrUpdateAddressBookEntries" + Query(("deleteMissingObjects", deleteMissingObjects)), entries, cancellationToken);
        }

        /// <summary>Deletes the entry; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteAddressBookEntryAsync(AddressBookDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteAddressBookEntry", dto, cancellationToken);
        }
    }
}
