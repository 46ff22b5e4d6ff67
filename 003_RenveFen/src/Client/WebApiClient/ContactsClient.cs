namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/Contacts controller (the contacts of companies).
    /// </summary>
    public partial class ContactsClient : CarbonXApiClientBase
    {
        public ContactsClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("Contacts", baseUrl, httpClient)
        {
        }

        /// <summary>The contacts of the company.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ContactDto>> GetContactsAsync(int companyId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ContactDto>>("GET", "GetContacts" + Query(("companyId", companyId)), null, cancellationToken);
        }

        /// <summary>Adds or updates the contacts (and, with deleteMissingObjects, deletes the company's contacts not among them); the saved contacts are returned.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ContactDto>> AddOrUpdateContactsAsync(bool deleteMissingObjects, System.Collections.Generic.IEnumerable<ContactDto> contacts, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ContactDto>>("POST", "AddOrUpdateContacts" + Query(("deleteMissingObjects", deleteMissingObjects)), contacts, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteContactAsync(ContactDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteContact", dto, cancellationToken);
        }
    }
}
