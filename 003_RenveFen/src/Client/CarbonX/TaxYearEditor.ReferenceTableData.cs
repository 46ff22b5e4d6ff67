/*
 * Loads the year's reference tables and tracks unsaved grid edits for the tax year editor.
 * GetRefrenceTableData fetches five tables one after another for the year's start date, casts each
 * to its DTO type and caches it in a field. It then records that date so later calls for the same
 * date return at once. Any grid cell edit sets IsDirty.
 */
#region Using Directives

using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout.Helpers;
using EnumsNET;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.CarbonX
{
    public partial class TaxYearEditor : DevExpress.XtraEditors.XtraUserControl, IEditorControl
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TaxYearEditor));

        /// <summary>
        /// Start date of the last fetch that completed; null until the first fetch finishes, so the
        /// first call always loads.
        /// </summary>
        private System.DateTime? _referenceTablesStartDate;

        private void GridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            using var trace = LogManagerAdapter.TraceMethod(Log);

            // Set on every cell edit, without comparing old and new values.
            IsDirty = true;
        }

        public async Task GetRefrenceTableData()
        {
            using var trace = LogManagerAdapter.TraceMethod(Log);

            // Skips the fetch when the cached tables were all fetched as of the year's start date.
            if (_referenceTablesStartDate == Year.StartDate)
            {
                return;
            }

            // B1 is fetched by date alone, while the other four calls also pass the year's device
            // values. Cast throws if the client returns any item of another type.
            _referenceTableB1Values = (await ReferenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.B1, Year.StartDate))
                .Cast<ReferenceTableB1Dto>()
                .ToList();

            _referenceTableNCVDto = (await ReferenceTableClient.GetReferenceTableContentsIncludeCurrentSelectedAsync(ReferenceTable.NCV, Year.StartDate, Year.DeviceYearValues.ToList()))
                .Cast<ReferenceTableNCVDto>()
                .ToList();

            _referenceTableEFCH4 = (await ReferenceTableClient.GetReferenceTableContentsIncludeCurrentSelectedAsync(ReferenceTable.EFCH4, Year.StartDate, Year.DeviceYearValues.ToList()))
                .Cast<ReferenceTableEFCH4Dto>()
                .ToList();

            _referenceTableEFCO2 = (await ReferenceTableClient.GetReferenceTableContentsIncludeCurrentSelectedAsync(ReferenceTable.EFCO2, Year.StartDate, Year.DeviceYearValues.ToList()))
                .Cast<ReferenceTableEFCO2Dto>()
                .ToList();

            _referenceTableEFN2O = (await ReferenceTableClient.GetReferenceTableContentsIncludeCurrentSelectedAsync(ReferenceTable.EFN2O, Year.StartDate, Year.DeviceYearValues.ToList()))
                .Cast<ReferenceTableEFN2ODto>()
                .ToList();

            // Set only after all five awaits succeed. If one throws, the old date stays and the
            // next call fetches every table again, though tables assigned before the failure keep
            // their new contents.
            _referenceTablesStartDate = Year.StartDate;
        }
    }
}
