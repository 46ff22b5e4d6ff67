/*
 * Connects the tree-driven manager control to its remote service clients. Each method takes a
 * domain object from a tree node's tag (the focused node, the first selected node or the current
 * tag data) and passes it, or its Id, to a single client call. It then returns the awaited result
 * unchanged. No method catches exceptions, so client failures surface at the caller's await.
 */
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
        /// <summary>
        /// Returns whatever the service sends back, not the dto that was passed in.
        /// </summary>
        public async Task<FacilityDto> SaveFacility(FacilityDto dto)
        {
            var result = await _facilityClient.AddOrUpdateFacilityAsync(dto);

            return result;
        }

        /// <summary>
        /// Unlike the parameterless overload below, this one takes the facility from the caller and
        /// returns a nullable result.
        /// </summary>
        public async Task<Data.DeleteObjectResult?> DeleteFacility(FacilityDto dto)
        {
            var result = await _facilityClient.DeleteFacilityAsync(dto);

            return result;
        }

        async Task<IEnumerable<object>?> GetCompanies()
        {
            // Companies are listed per data provider, so the focused node's tag is read as a
            // DataProviderDto.
            var dp = GetTagData<DataProviderDto>(treeList.FocusedNode, true);
            var result = await _companyClient.GetEntitiesForDataProviderAsync(dp.Id);
            return result;
        }

        async Task<IEnumerable<object>?> GetContacts()
        {
            // Contacts are looked up by the focused company's Id.
            var company = GetTagData<CompanyDto>(treeList.FocusedNode, true);
            var result = await _contactsClient.GetContactsAsync(company.Id);
            return result;
        }

        async Task<IEnumerable<object>?> GetAddressBook()
        {
            var company = GetTagData<CompanyDto>(treeList.FocusedNode, true);
            // The client takes a collection of company Ids, and a one-element collection limits
            // the lookup to this company.
            var result = await _addressBookClient.GetAddressBookEntriesAsync([company.Id]);
            return result;
        }

        public async Task<DeleteObjectResult> DeleteDevice()
        {
            var existing = GetCurrentTagData<DeviceDto>();
            var result = await _devicesClient.DeleteItemAsync(existing);
            return result;
        }

        public async Task<DeleteObjectResult> DeleteFacility()
        {
            var existing = GetCurrentTagData<FacilityDto>();
            var result = await _facilityClient.DeleteFacilityAsync(existing);
            return result;
        }

        public async Task<DeleteObjectResult> DeleteDataProvider()
        {
            // This reads the first selected node rather than the focused one, so the target
            // follows the selection, not the focus.
            var existing = GetTagData<DataProviderDto>(treeList.Selection[0]);
            var result = await _dataProviderClient.DeleteDataProviderAsync(existing);
            return result;
        }

        async Task<IEnumerable<DtoBase>?> Refresh()
        {
            // This runs the same company query as GetCompanies, but it is keyed from the first
            // selected node and typed as DtoBase.
            var dp = GetTagData<DataProviderDto>(treeList.Selection[0], true);
            return await _companyClient.GetEntitiesForDataProviderAsync(dp.Id);
        }

        async Task<DeleteObjectResult> DeleteActivity()
        {
            var existing = GetCurrentTagData<ActivityDto>();
            var result = await _activityClient.DeleteItemAsync(existing);
            return result;
        }
    }
}
