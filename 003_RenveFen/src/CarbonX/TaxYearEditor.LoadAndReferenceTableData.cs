/*
 * Prepares the tax year editor when it loads. It snapshots the year so edits can be compared
 * later. Years with a positive Id get the calculation-method choices, reference tables for the
 * year's start date, bound fields and a grid of device values. Other years only bind fields, with
 * delete off and save on. Any grid cell edit marks the editor dirty.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using EnumsNET;
using Newtonsoft.Json;
using ReferenceTableClientNamespace;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Generic;
using RenveFen.Utilities;
using YearsClientNamespace;

namespace RenveFen.CarbonX
{
    // ReSharper disable once InconsistentNaming
    public partial class TaxYearEditor : XtraUserControl, IEditorControl
    {
        private static readonly LoggerAdapter TaxYearEditorTracer = LogManagerAdapter.GetLogger(typeof(TaxYearEditor));

        /// <summary>
        /// Start date of the cached reference tables. It stays null until a fetch completes.
        /// </summary>
        private DateTime? _referenceTablesStartDate;

        // ReSharper disable once InconsistentNaming
        private async void TaxYearEditor_Load(object sender, EventArgs e)
        {
            // The snapshot is replaced only when missing or taken from a different year, so
            // reloading the same year keeps its pre-edit state.
            if (YearBeforeEdit == null || YearBeforeEdit.Id != Year.Id)
            {
                YearBeforeEdit = (YearDto) Year.Clone();
            }

            if (Year.Id > 0)
            {
                // Clearing first stops repeated loads from duplicating items. Each
                // CalculationLabel member is listed by its Description text.
                cbeCarbonTaxMethod.Properties.Items.Clear();
                cbeCarbonTaxMethod.Properties.Items.AddRange(Enums.GetMembers<CalculationLabel>().Select(x => new GenericListItem<CalculationLabel>(x.AsString(EnumFormat.Description), x.Value)).ToList());

                await GetRefrenceTableData();

                BindFields();

                bbiDelete.Enabled = true;

                // The grid gets its own list copy, so adding or removing grid rows leaves
                // Year.DeviceYearValues' membership unchanged.
                gridControl1.DataSource = new BindingList<DeviceYearValuesDto>(new List<DeviceYearValuesDto>(Year.DeviceYearValues));
                gridControl1.Enabled = true;

                gridView1.ExpandAllGroups();

                return;
            }

            bbiDelete.Enabled = false;
            BindFields();
            bbiSave.Enabled = true;
        }

        private async Task GetRefrenceTableData()
        {
            // Skips the fetch when the cached tables were all fetched as of the year's start date.
            if (_referenceTablesStartDate == Year.StartDate)
            {
                return;
            }

            // The five tables are fetched one after another, each awaited before the next starts.
            var result1 = await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.B1, Year.StartDate);
            _referenceTableB1Values = result1.Cast<ReferenceTableB1Dto>().ToList();

            var result = await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.NCV, Year.StartDate);
            _referenceTableNCVDto = result.Cast<ReferenceTableNCVDto>().ToList();


            var result3 = await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.EFCH4, Year.StartDate);
            _referenceTableEFCH4 = result3.Cast<ReferenceTableEFCH4Dto>().ToList();

            var result4 = await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.EFCO2, Year.StartDate);
            _referenceTableEFCO2 = result4.Cast<ReferenceTableEFCO2Dto>().ToList();

            var result5 = await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.EFN2O, Year.StartDate);
            _referenceTableEFN2O = result5.Cast<ReferenceTableEFN2ODto>().ToList();

            // Set only after all five fetches succeed. If one throws, the old marker stays and the
            // next load fetches everything again.
            _referenceTablesStartDate = Year.StartDate;
        }

        private void GridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // The editor is flagged on any edit, even if the value is unchanged.
            IsDirty = true;
        }
    }
}
