namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXReferenceTable controller (the CarbonX reference tables: IPCC codes, NCV, emission factors, ...).
    /// </summary>
    public partial class CarbonXReferenceTableClient : CarbonXApiClientBase
    {
        public CarbonXReferenceTableClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXReferenceTable", baseUrl, httpClient)
        {
        }

        /// <summary>The rows of the reference table in force on forDate (for the calculation label, when given).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>> GetReferenceTableContentsAsync(ReferenceTable referenceTable, System.DateTime forDate, CalculationLabel? calculationLabel = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableContents" + Query(("referenceTable", referenceTable), ("forDate", forDate), ("calculationLabel", calculationLabel)), null, cancellationToken);
        }

        /// <summary>As GetReferenceTableContentsAsync, plus the rows the year's device values have selected even when no longer in force.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>> GetReferenceTableContentsIncludeCurrentSelectedAsync(ReferenceTable referenceTable, System.DateTime forDate, System.Collections.Generic.IEnumerable<DeviceYearValuesDto> deviceYearValues, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("POST", "GetReferenceTableContentsIncludeCurrentSelected" + Query(("referenceTable", referenceTable), ("forDate", forDate)), deviceYearValues, cancellationToken);
        }

        /// <summary>Adds or updates the rows (and, with deleteMissingItems, deletes the table's rows not among them); the saved rows are returned.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>> AddOrUpdateReferenceTableItemsAsync(bool deleteMissingItems, System.Collections.Generic.IEnumerable<ReferenceTableDtoBase> items, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("POST", "AddOrUpdateReferenceTableItems" + Query(("deleteMissingItems", deleteMissingItems)), items, cancellationToken);
        }

        /// <summary>Adds the row, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<ReferenceTableDtoBase> AddOrUpdateReferenceTableItemAsync(ReferenceTableDtoBase dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<ReferenceTableDtoBase>("POST", "AddOrUpdateReferenceTableItem", dto, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteReferenceTableItemAsync(ReferenceTableDtoBase dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteReferenceTableItem", dto, cancellationToken);
        }

        /// <summary>The B1 reference table rows (the out-of-date rows too with includeOutOfDate).</summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.List<ReferenceTableB1Dto>> GetBManualValues(bool includeOutOfDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rows = await SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableValues" + Query(("referenceTable", ReferenceTable.B1), ("includeOutOfDate", includeOutOfDate)), null, cancellationToken).ConfigureAwait(false);
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ReferenceTableB1Dto>(rows ?? new ReferenceTableDtoBase[0]));
        }

        /// <summary>The NCV reference table rows (the out-of-date rows too with includeOutOfDate).</summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.List<ReferenceTableNCVDto>> GetNCVValues(bool includeOutOfDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rows = await SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableValues" + Query(("referenceTable", ReferenceTable.NCV), ("includeOutOfDate", includeOutOfDate)), null, cancellationToken).ConfigureAwait(false);
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ReferenceTableNCVDto>(rows ?? new ReferenceTableDtoBase[0]));
        }

        /// <summary>The EFCH4 reference table rows (the out-of-date rows too with includeOutOfDate).</summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.List<ReferenceTableEFCH4Dto>> GetEFCH4Values(bool includeOutOfDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rows = await SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableValues" + Query(("referenceTable", ReferenceTable.EFCH4), ("includeOutOfDate", includeOutOfDate)), null, cancellationToken).ConfigureAwait(false);
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ReferenceTableEFCH4Dto>(rows ?? new ReferenceTableDtoBase[0]));
        }

        /// <summary>The EFCO2 reference table rows (the out-of-date rows too with includeOutOfDate).</summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.List<ReferenceTableEFCO2Dto>> GetEFCO2Values(bool includeOutOfDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rows = await SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableValues" + Query(("referenceTable", ReferenceTable.EFCO2), ("includeOutOfDate", includeOutOfDate)), null, cancellationToken).ConfigureAwait(false);
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ReferenceTableEFCO2Dto>(rows ?? new ReferenceTableDtoBase[0]));
        }

        /// <summary>The EFN2O reference table rows (the out-of-date rows too with includeOutOfDate).</summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.List<ReferenceTableEFN2ODto>> GetEFN2OValues(bool includeOutOfDate, CancellationToken cancellationToken = default(CancellationToken))
        {
            var rows = await SendAsync<System.Collections.Generic.IEnumerable<ReferenceTableDtoBase>>("GET", "GetReferenceTableValues" + Query(("referenceTable", ReferenceTable.EFN2O), ("includeOutOfDate", includeOutOfDate)), null, cancellationToken).ConfigureAwait(false);
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ReferenceTableEFN2ODto>(rows ?? new ReferenceTableDtoBase[0]));
        }
        /// <summary>The address book of the division (read through the AddressBook controller of the same server).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<AddressBookDto>> ReadAddressBook(CompanyForListDto division)
        {
            return new AddressBookClient(BaseUrl, HttpClient).GetAddressBookEntriesAsync(new[] { division.Id });
        }

        /// <summary>The contacts of the division (read through the Contacts controller of the same server).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<ContactDto>> ReadContacts(CompanyForListDto division)
        {
            return new ContactsClient(BaseUrl, HttpClient).GetContactsAsync(division.Id);
        }

        /// <summary>
        /// Saves the address book entries or contacts of the division (deleteMissingItems also deletes the division's ones
        /// not among them); the saved items are returned.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<T>> SaveCollection<T>(System.Collections.Generic.IEnumerable<T> items, bool deleteMissingItems, CompanyForListDto division) where T : DtoBase
        {
            var list = System.Linq.Enumerable.ToList(items ?? new T[0]);
            if (typeof(T) == typeof(AddressBookDto))
            {
                var entries = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<AddressBookDto>(list));
                var saved = await new AddressBookClient(BaseUrl, HttpClient).AddOrUpdateAddressBookEntriesAsync(deleteMissingItems, entries).ConfigureAwait(false);
                return System.Linq.Enumerable.Cast<T>(saved ?? new AddressBookDto[0]);
            }
            if (typeof(T) == typeof(ContactDto))
            {
                var contacts = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ContactDto>(list));
                var saved = await new ContactsClient(BaseUrl, HttpClient).AddOrUpdateContactsAsync(deleteMissingItems, contacts).ConfigureAwait(false);
                return System.Linq.Enumerable.Cast<T>(saved ?? new ContactDto[0]);
            }
            throw new System.NotSupportedException("Saving a collection of " + typeof(T).Name + " is not supported.");
        }

        /// <summary>Deletes an address book entry or a contact; the server says whether it was deleted or why not.</summary>
        public virtual async System.Threading.Tasks.Task<DeleteObjectResult?> Remove(DtoBase dto)
        {
            switch (dto)
            {
                case AddressBookDto entry:
                    return await new AddressBookClient(BaseUrl, HttpClient).DeleteAddressBookEntryAsync(entry).ConfigureAwait(false);
                case ContactDto contact:
                    return await new ContactsClient(BaseUrl, HttpClient).DeleteContactAsync(contact).ConfigureAwait(false);
                default:
                    throw new System.NotSupportedException("Deleting a " + dto?.GetType().Name + " is not supported.");
            }
        }
    }
}
