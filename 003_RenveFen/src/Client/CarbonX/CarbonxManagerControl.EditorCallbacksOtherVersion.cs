/*
 * Handlers and data delegates that back the control's generic editors, for tax-year periods,
 * unattached companies and reference tables. OnItemSaving checks a period against the loaded
 * periods and the selected year's bounds and sets args.Cancel to stop the save. After a save or
 * delete, the handlers refresh the tree node and reload data providers. The load, create and save
 * delegates read shared fields such as tag, referenceTableTag and dataProviderDto, so those must
 * be set before an editor calls them.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Utilities;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX
{
    using Data = RenveFen.Data.DTO;

    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
        private void OnItemSaving(object o, ItemSavingEventArgs args)
        {
            var savingItem = args.TargetItem as Data.CarbonX.PeriodDto;
            
            // A period is found overlapping when it encloses, or its start or its end falls inside, an existing
            // period, with both bounds inclusive. Example: existing 1 Jan–31 Mar and saving 31
            // Mar–30 Jun gives an overlap, because the shared day counts.
            var overlappingPeriods = this.periods.Where(x => savingItem.StartDate >= x.StartDate && savingItem.StartDate <= x.EndDate || savingItem.EndDate >= x.StartDate && savingItem.EndDate <= x.EndDate || savingItem.StartDate <= x.StartDate && savingItem.EndDate >= x.EndDate ).ToList();
            
            // Bounds are inclusive, so a period may start exactly on the year's start date and end
            // on its end date.
            var isDtoOutOfYearBounds = savingItem.StartDate < this.currentSelectedYearDto.StartDate || savingItem.EndDate > currentSelectedYearDto.EndDate;
            
            var errorText = overlappingPeriods.Any() ? $"Cannot create a tax year period that overlaps with {overlappingPeriods.First().Description} period" : "Cannot create a tax year period outside of tax year bounds";
            var errorTitle = overlappingPeriods.Any() ? $"Tax year period overlaps with another" : "Tax year period out of year bounds";
            // An overlap with the period being edited, matched by periodDto.Id, is ignored, so
            // re-saving an existing period does not clash with itself. Being out of the year's
            // bounds is rejected whether or not there is an overlap.
            if (overlappingPeriods.Any(x => x.Id != this.periodDto.Id) || isDtoOutOfYearBounds)
            {
                XtraMessageBox.Show(errorText, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                args.Cancel = true;
                return;
            }

            // This runs after the overlap and bounds checks, so those errors are shown first.
            // Equal dates are also rejected: 1 Mar to 1 Mar fails.
            if (savingItem.StartDate >= savingItem.EndDate)
            {
                XtraMessageBox.Show("Cannot save Period, StartDate must be lower than EndDate", "StartDate later or equal to EndDate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                args.Cancel = true;
                return;
            }
            
            // The editor control is shown again only when every check has passed; a cancelled save
            // returns before this line.
            this.ChangeControl(this.genericEditorControl);
        }

        private async void OnItemSaved(object o, ItemSavedEventArgs args)
        {
            var newItem = args.TargetItem as Data.CarbonX.PeriodDto;
            // The period's node under parentNode is created or updated before data providers are
            // reloaded, and the editor's caption switches to "Edit" for the saved item.
            this.CreateOrUpdatePeriodNode(newItem, this.parentNode);
            (this.genericEditorControl as GenericItemEditorControl).Text = $"Edit {itemName}";
            await this.LoadDataProvidersAsync(false);

            ChangeControl(this.genericEditorControl);
        }

        private async void OnItemDeleted(object o, ItemDeletedEventArgs<DtoBase> args)
        {
            await this.LoadDataProvidersAsync(false);
        }

        private async Task<Data.CarbonX.PeriodDto> AddOrUpdateItemAsync(Data.CarbonX.PeriodDto dto)
        {
            var result = await this._periodsClient.AddOrUpdateItemAsync(dto);
            return result;
        }

        private async Task<RenveFen.Data.DeleteObjectResult?> DeleteItemAsync(Data.CarbonX.PeriodDto dto)
        {
            var result = await this._periodsClient.DeleteItemAsync(dto);
            return result;
        }

        private Task<IEnumerable<Data.CarbonX.PeriodDto>> LoadPeriodsAsync()
        {
            // Returns the periods already held on tag as a completed task, without a call to the
            // client.
            return Task.FromResult(tag.Periods as IEnumerable<Data.CarbonX.PeriodDto>);
        }

        private bool IsSameComponentForSameCompanyYear(GenericCollectionEditorParameters parameters)
        {
            // True only when the tag is a CompanyYearDto whose Id and CompanyId both equal those
            // of the current tag; any other tag type gives false.
            return !(!(parameters.Tag is Data.CarbonX.CompanyYearDto tag2) || tag2.Id != tag.Id || tag2.CompanyId != tag.CompanyId);
        }

        private async Task<IEnumerable<DtoBase>> LoadUnattachedCompaniesAsync()
        {
            return await _companyClient.GetUnattachedEntitiesForDataProviderAsync(dataProviderDto.Id);
        }

        private async Task<IEnumerable<Data.CarbonX.ReferenceTableDtoBase>> LoadReferenceTableContentsAsync()
        {
            // Contents are requested for 1 January of the tag's year; for Year 2023 this is 1 Jan
            // 2023, the same date that createTableDto gives new rows.
            var forDate = new DateTime(referenceTableTag.Year, 1, 1);
            return await this._referenceTableClient.GetReferenceTableContentsAsync(referenceTableTag.Table, forDate, referenceTableTag.CalculationLabel);
        }

        /// <summary>
        /// Maps each of the six supported table kinds to its concrete DTO type; any other value
        /// throws.
        /// </summary>
        private Data.CarbonX.ReferenceTableDtoBase CreateTableDto()
        {
            switch (referenceTableTag.Table)
            {
                case Data.CarbonX.ReferenceTable.IPCCCode:
                    return createTableDto(new Data.CarbonX.ReferenceTableIPCCCodeDto());
                case Data.CarbonX.ReferenceTable.B1:
                    return createTableDto(new Data.CarbonX.ReferenceTableB1Dto());
                case Data.CarbonX.ReferenceTable.NCV:
                    return createTableDto(new Data.CarbonX.ReferenceTableNCVDto());
                case Data.CarbonX.ReferenceTable.EFCO2:
                    return createTableDto(new Data.CarbonX.ReferenceTableEFCO2Dto());
                case Data.CarbonX.ReferenceTable.EFCH4:
                    return createTableDto(new Data.CarbonX.ReferenceTableEFCH4Dto());
                case Data.CarbonX.ReferenceTable.EFN2O:
                    return createTableDto(new Data.CarbonX.ReferenceTableEFN2ODto());
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private Data.CarbonX.ReferenceTableDtoBase createTableDto(Data.CarbonX.ReferenceTableDtoBase dto)
        {
            // New rows take the tag's calculation label and effective date, so they fall within
            // the same query that LoadReferenceTableContentsAsync runs.
            dto.CalculationLabel = referenceTableTag.CalculationLabel;
            dto.EffectiveDate = new DateTime(referenceTableTag.Year, 1, 1);
            return dto;
        }

        private async Task<IEnumerable<Data.CarbonX.ReferenceTableDtoBase>> AddOrUpdateItemsAsync(
            IEnumerable<Data.CarbonX.ReferenceTableDtoBase> items, bool deleteMissingItems)
        {
            // The client is called with false as its first argument whatever deleteMissingItems
            // holds.
            var result = await this._referenceTableClient.AddOrUpdateReferenceTableItemsAsync(false, items);
            return result;
        }
        private async Task<RenveFen.Data.DeleteObjectResult?> DeleteItemAsync(Data.CarbonX.ReferenceTableDtoBase dto)
        {
            var result = await this._referenceTableClient.DeleteReferenceTableItemAsync(dto);
            return result;
        }

        private bool IsSameComponentInstance(GenericCollectionEditorParameters parameters)
        {
            // Only a ReferenceTableTag can match; the comparison then uses that type's equality
            // against the current referenceTableTag.
            if (!(parameters.Tag is ReferenceTableTag tableTag)) return false;
            return Equals(tableTag, referenceTableTag);
        }

        private void ReferenceTableRecordEditor_ItemSaving(object sender, ItemSavingEventArgs args)
        {
            // No validation takes place here; the record editor is simply shown again when an item
            // is being saved.
            ChangeControl(this.referenceTableRecordEditor);
        }
    }
}
