/*
 * Refreshes the tree, deletes periods and tax years, and sets up a reference-table list editor for
 * the address book entries or contacts of the division selected in the tree. Each delete handler
 * takes the focused node's tag data and passes it to a client. On success it moves focus to the
 * parent node and reloads; on any other known result it shows a message. Each editor setup reads
 * the division once, then assigns the editor's load, save, new-item, delete and validation
 * delegates and replaces the shared saving and saved handlers.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Serilog.Events;
using RenveFen.Data.DTO.CarbonX;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.Workflow;
using RenveFen.Logic;
using RenveFen.UserControls;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Generic;
using RenveFen.UserControls.ReportParts;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.CarbonX
{
    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
        [Serilog.TraceAspect(TraceLevel = LogEventLevel.Information)]
        private async void bbiRefreshTree_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Passes true, while the post-delete and post-save reloads in this class pass false.
            await LoadDataProvidersAsync(true);
        }
    }

    public partial class CarbonxManagerControl
    {
        [Serilog.TraceAspect(TraceLevel = LogEventLevel.Information)]
        private async void bbiDeletePeriod_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The focused node's tag is expected to hold a PeriodDto, so this handler only makes
            // sense while a period node is focused.
            PeriodDto dto = GetCurrentTagData<PeriodDto>();
            DeleteObjectResult deleteResults = await _periodsClient.DeleteItemAsync(dto);

            switch (deleteResults)
            {
                case DeleteObjectResult.Success:
                    // Focus moves to the parent before the reload, so the deleted node is no
                    // longer the focused node when the tree is rebuilt.
                    treeList.FocusedNode = treeList.FocusedNode.ParentNode;
                    await LoadDataProvidersAsync(false);
                    break;
                case DeleteObjectResult.ItemNotFound:
                    XtraMessageBox.Show("Cannot delete period because item does not exist.");
                    break;
                // The period is not removed while inputs are related to it; the tree is left
                // unchanged.
                case DeleteObjectResult.HasRelatedItems:
                    XtraMessageBox.Show("Cannot delete period because inputs exist.");
                    break;
                case DeleteObjectResult.Error:
                    XtraMessageBox.Show("Cannot delete period.");
                    break;
                default:
                    // Only the four listed results are handled; any other enum value throws from
                    // this async void handler.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public partial class CarbonxManagerControl
    {
        [Serilog.TraceAspect(TraceLevel = LogEventLevel.Information)]
        private async void bbiDeleteTaxYear_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Same flow as the period delete, but the focused node's tag must be a YearDto.
            YearDto dto = GetCurrentTagData<YearDto>();
            DeleteObjectResult deleteResults = await _yearsClient.DeleteItemAsync(dto);
            
            switch (deleteResults)
            {
                case DeleteObjectResult.Success:
                    treeList.FocusedNode = treeList.FocusedNode.ParentNode;
                    await LoadDataProvidersAsync(false);
                    break;
                case DeleteObjectResult.ItemNotFound:
                    XtraMessageBox.Show("Cannot delete year because item does not exist.");
                    break;
                case DeleteObjectResult.HasRelatedItems:
                    // A year that still has periods under it is not deleted.
                    XtraMessageBox.Show("Cannot delete year because periods exist.");
                    break;
                case DeleteObjectResult.Error:
                    XtraMessageBox.Show("Cannot delete year.");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public partial class CarbonxManagerControl
    {
        private async Task<IEnumerable<ReferenceTableDtoBase>> AddOrUpdateReferenceTableItems(
            IEnumerable<ReferenceTableDtoBase> items)
        {
            // Passes false in the position where the editor's save delegates below pass
            // deleteMissingItems.
            return await _referenceTableClient.AddOrUpdateReferenceTableItemsAsync(
                false,
                items);
        }

        /// <summary>
        /// The result is nullable and is returned as the client gives it, with no mapping to a
        /// message.
        /// </summary>
        private async Task<DeleteObjectResult?> DeleteReferenceTableItem(ReferenceTableDtoBase dto)
        {
            return await _referenceTableClient.DeleteReferenceTableItemAsync(dto);
        }
    }

    public partial class CarbonxManagerControl
    {
        [Serilog.TraceAspect(TraceLevel = LogEventLevel.Information)]
        private void ChangeControlToDivisionAddressBookRecord(
            ReferenceTableListControl referenceTableRecordEditor)
        {
            // The division is captured in a local, so every delegate below keeps using this
            // division's Id even if tree focus changes later.
            CompanyForListDto division = GetCurrentTagData<CompanyForListDto>();

            // Loads entries for a one-element Id list holding only this division's Id.
            referenceTableRecordEditor.DatabaseLoadAllRecordsFunction = () =>
                _addressBookClient.GetAddressBookEntriesAsync(new List<int> { ((DtoBase)division).Id });

            // New rows are pre-linked to the division, so saved entries belong to it without the
            // user setting CompanyId.
            referenceTableRecordEditor.NewItemRecord = () => new AddressBookDto { CompanyId = ((DtoBase)division).Id };

            referenceTableRecordEditor.DatabaseSaveAllRecordsFunction = (
                items,
                deleteMissingItems) => _addressBookClient.AddOrUpdateAddressBookEntriesAsync(
                deleteMissingItems,
                items);

            // The address book delete call is wrapped in DeleteNodeItem rather than awaited
            // directly.
            referenceTableRecordEditor.DatabaseDeleteRecordFunction = async dto =>
                await DeleteNodeItem(
                    async () => await _addressBookClient.DeleteAddressBookEntryAsync(dto));

            // Accepts only a Tag that is a Tuple of the DTO type and the division Id. For example,
            // with division Id 42, (typeof(AddressBookDto), 42) passes, but (typeof(ContactDto),
            // 42) and (typeof(AddressBookDto), 7) fail.
            referenceTableRecordEditor.GenericCollectionEditorValidationParameters =
                parameters => parameters.Tag is Tuple<Type, int> tag
                              && tag.Item1 == typeof(AddressBookDto)
                              && tag.Item2 == ((DtoBase)division).Id;

            // Plain assignment replaces any handler set earlier, including the one set by the
            // contacts setup.
            ItemSavingHandler = (sender, args) => ChangeControl(referenceTableRecordEditor);

            // Reloads the data providers first, then shows the same editor instance again.
            ItemSavedHandler = async (o, args) =>
            {
                await LoadDataProvidersAsync(false);
                ChangeControl(referenceTableRecordEditor);
            };
        }
    }

    public partial class CarbonxManagerControl
    {
        [Serilog.TraceAspect(TraceLevel = LogEventLevel.Information)]
        private void ChangeControlToDivisionContactsRecord(
            ReferenceTableListControl referenceTableRecordEditor)
        {
            CompanyForListDto division = GetCurrentTagData<CompanyForListDto>();

            // Unlike the address book setup, contacts are fetched with the single division Id, not
            // a list.
            referenceTableRecordEditor.DatabaseLoadAllRecordsFunction = () =>
                _contactsClient.GetContactsAsync(((DtoBase)division).Id);

            referenceTableRecordEditor.NewItemRecord = () => new ContactDto { CompanyId = ((DtoBase)division).Id };

            referenceTableRecordEditor.DatabaseSaveAllRecordsFunction = (
                items,
                deleteMissingItems) =>
                _contactsClient.AddOrUpdateContactsAsync(
                    deleteMissingItems,
                    items);

            referenceTableRecordEditor.DatabaseDeleteRecordFunction = async dto =>
                await DeleteNodeItem(
                    async () => await _contactsClient.DeleteContactAsync(dto));

            // Same Tag check as the address book editor, but the type must be ContactDto.
            referenceTableRecordEditor.GenericCollectionEditorValidationParameters =
                parameters => parameters.Tag is Tuple<Type, int> tag
                              && tag.Item1 == typeof(ContactDto)
                              && tag.Item2 == ((DtoBase)division).Id;

            ItemSavingHandler = (sender, args) => ChangeControl(referenceTableRecordEditor);

            // After a save, the providers reload and then the contacts editor is shown again, the
            // same order as the address book setup.
            ItemSavedHandler = async (o, args) =>
            {
                await LoadDataProvidersAsync(false);
                ChangeControl(referenceTableRecordEditor);
            };
        }
    }
}
