namespace RenveFen.Client.CarbonX
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.DXErrorProvider;
    using DevExpress.XtraGrid.Views.Grid;
    using EnumsNET;
    using global::Serilog;
    using global::Serilog.Formatting.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using RenveFen.Client.UserControls.Generic;
    using RenveFen.Client.WebApiClient;
    using RenveFen.Data.DTO.CarbonX;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities;

    public partial class TaxYearEditor : XtraUserControl, IEditorControl
    {
        private const string DEFAULT_NULL_TEXT = "Please select a value...";
        private bool _isDirty;
        /// <summary>
        /// Each list starts empty rather than null, so code that reads it before the load finishes
        /// sees no rows instead of throwing.
        /// </summary>
        private List<ReferenceTableB1Dto> _referenceTableB1Values = new List<ReferenceTableB1Dto>();
        private List<ReferenceTableNCVDto> _referenceTableNCVDto = new List<ReferenceTableNCVDto>();
        private List<ReferenceTableEFCH4Dto> _referenceTableEFCH4 = new List<ReferenceTableEFCH4Dto>();
        private List<ReferenceTableEFCO2Dto> _referenceTableEFCO2 = new List<ReferenceTableEFCO2Dto>();
        private List<ReferenceTableEFN2ODto> _referenceTableEFN2O = new List<ReferenceTableEFN2ODto>();
        /// <summary>
        /// Enums.GetMembers returns every member of ReferenceTable once. The load loop visits each
        /// one, and members not named in its switch fall to the default case.
        /// </summary>
        private readonly IReadOnlyList<EnumMember<ReferenceTable>> _referenceTables = Enums.GetMembers<ReferenceTable>();
        /// <summary>
        /// Tuple keys compare by value, so two separately built tuples with the same table and
        /// label find the same repository item.
        /// </summary>
        private readonly Dictionary<Tuple<ReferenceTable, CalculationLabel>, DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit> _repositoryItems = new Dictionary<Tuple<ReferenceTable, CalculationLabel>, DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit>();
        /// <summary>
        /// Used with string.Contains, which is ordinal and case-sensitive. A tier containing this
        /// text anywhere in it matches, not only an exact value.
        /// </summary>
        private const string CARBON_TAX_TIER_TEXT = "Tbl 1 Sch 1";
        private static CalculationLabel CurrentCalculationLabelSelected;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraDataLayout.DataLayoutControl dataLayoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonControl mainRibbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage mainRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup mainRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem bbiSave;
        private DevExpress.XtraBars.BarButtonItem bbiSaveAndClose;
        private DevExpress.XtraBars.BarButtonItem bbiSaveAndNew;
        private DevExpress.XtraBars.BarButtonItem bbiReset;
        private DevExpress.XtraBars.BarButtonItem bbiDelete;
        private DevExpress.XtraBars.BarButtonItem bbiClose;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn gcDeviceDescription;
        private DevExpress.XtraGrid.Columns.GridColumn gcNCVValue;
        private DevExpress.XtraGrid.Columns.GridColumn gcEFCO2Value;
        private DevExpress.XtraGrid.Columns.GridColumn gcEFCH4Value;
        private DevExpress.XtraGrid.Columns.GridColumn gcEFN2OValue;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit rilueNCVValues;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit rilueEFCO2Values;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit rilueEFCH4Values;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit rilueEFN2OValues;
        private DevExpress.XtraGrid.Columns.GridColumn gcCalculationLabel;
        private DevExpress.XtraEditors.SpinEdit spCarbonTaxRate;
        private DevExpress.XtraEditors.TextEdit teDescription;
        private DevExpress.XtraEditors.DateEdit deEndDate;
        private DevExpress.XtraEditors.DateEdit deStartDate;
        private DevExpress.XtraLayout.LayoutControlItem lciStartDate;
        private DevExpress.XtraLayout.LayoutControlItem lciEndDate;
        private DevExpress.XtraLayout.LayoutControlItem lciDescription;
        private DevExpress.XtraLayout.LayoutControlItem lciCarbonTaxRate;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraGrid.Columns.GridColumn gcCompany;
        private DevExpress.XtraGrid.Columns.GridColumn gcFacility;
        private DevExpress.XtraGrid.Columns.GridColumn gcActivity;
        private DevExpress.XtraGrid.Columns.GridColumn gcCalculationType;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private DevExpress.Utils.Behaviors.Common.DisabledCellEvents disabledCellEvents1;
        private DevExpress.XtraEditors.SpinEdit spTradeExposureAllowance;
        private DevExpress.XtraEditors.SpinEdit spBenchmark;
        private DevExpress.XtraEditors.SpinEdit spEmissionIntensity;
        private DevExpress.XtraLayout.LayoutControlItem lciTradeExposureAllowance;
        private DevExpress.XtraLayout.LayoutControlItem lciBenchmark;
        private DevExpress.XtraLayout.LayoutControlItem lciEmissionIntensity;
        private DevExpress.XtraEditors.SpinEdit spCarbonBudgetAllowance;
        private DevExpress.XtraEditors.SpinEdit spOffsetAllowance;
        private DevExpress.XtraLayout.LayoutControlItem lciCarbonBudgetAllowance;
        private DevExpress.XtraLayout.LayoutControlItem lciOffsetAllowance;
        private DevExpress.XtraEditors.ComboBoxEdit cbeCarbonTaxMethod;
        private DevExpress.XtraLayout.LayoutControlItem lciCarbonTaxMethod;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;

        /// <summary>
        /// Only the designer-built controls are created here. The reference data arrives later, in
        /// the Load handler.
        /// </summary>
        public TaxYearEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler is async void, so an exception not caught inside it would go to the UI
        /// synchronization context rather than to a caller. The catch blocks below must therefore
        /// handle every failure.
        /// </summary>
        private async void TaxYearEditor_Load(object sender, EventArgs e)
        {
            try
            {
                // Marks the editor dirty while the tables load. BindFields clears the flag again
                // once the fields are bound to Year.
                IsDirty = true;

                // The five requests run one after another, each awaited before the next starts. If
                // one throws, the tables after it keep whatever lists they held before.
                _referenceTableB1Values = await ReferenceTableClient.GetBManualValues(false);
                _referenceTableNCVDto = await ReferenceTableClient.GetNCVValues(false);
                _referenceTableEFCH4 = await ReferenceTableClient.GetEFCH4Values(false);
                _referenceTableEFCO2 = await ReferenceTableClient.GetEFCO2Values(false);
                _referenceTableEFN2O = await ReferenceTableClient.GetEFN2OValues(false);

                foreach (EnumMember<ReferenceTable> item in _referenceTables)
                {
                    switch (item.Value)
                    {
                        case ReferenceTable.ReferenceTableNCV:
                            _ = _referenceTableNCVDto.Where(w => w.DisplayValue.Contains(CARBON_TAX_TIER_TEXT)).OrderByDescending(x => x.EffectiveDate).ToList();
                            break;
                        case ReferenceTable.ReferenceTableEFCO2:
                            _ = _referenceTableEFCO2.OrderByDescending(x => x.EffectiveDate).ToList();
                            break;
                        case ReferenceTable.ReferenceTableEFCH4:
                            _ = _referenceTableEFCH4.OrderByDescending(x => x.EffectiveDate).ToList();
                            break;
                        case ReferenceTable.ReferenceTableEFN2O:
                            _ = _referenceTableEFN2O.OrderByDescending(x => x.EffectiveDate).ToList();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (AggregateException ex)
            {
                Log.Error(this, "Error happened while handling a network request to retrieve Carbon X reference table information.", ex);
            }
            catch (HttpRequestException ex)
            {
                Log.Error(this, "Error happened while handling a network request to retrieve Carbon X reference table information.", ex);
            }
            catch (Exception ex)
            {
                Log.Error(this, "Error happened while trying to retrieve Carbon X reference table information.", ex);
            }
        }

        /// <summary>
        /// Runs the same five fetches in the same order with no catch. Any failure propagates to
        /// whoever awaits the returned task.
        /// </summary>
#if RENVEFEN_OTHER_VERSION // a shorter version; the built one is in TaxYearEditor.ReferenceTableData.cs
        private async Task GetRefrenceTableData()
        {
            _referenceTableB1Values = await ReferenceTableClient.GetBManualValues(false);
            _referenceTableNCVDto = await ReferenceTableClient.GetNCVValues(false);
            _referenceTableEFCH4 = await ReferenceTableClient.GetEFCH4Values(false);
            _referenceTableEFCO2 = await ReferenceTableClient.GetEFCO2Values(false);
            _referenceTableEFN2O = await ReferenceTableClient.GetEFN2OValues(false);
        }
#endif

        public event EventHandler<ItemSavingEventArgs> ItemSaving;

        public event EventHandler<ItemDeletedEventArgs<YearDto>> ItemDeleted;

        public event EventHandler<ItemSavedEventArgs> ItemSaved;

        public event EventHandler<EventArgs> IsDirtyChanged;

        public CarbonXYearClient YearsClient { get; set; }

        public CarbonXReferenceTableClient ReferenceTableClient { get; set; }

        public PeriodDto Period { get; set; }

        public YearDto Year { get; set; }

        public YearDto YearBeforeEdit { get; set; }

        /// <summary>
        /// Runs the Load handler again, which fetches all five tables anew. The handler never reads
        /// sender or e, so the placeholder arguments make no difference.
        /// </summary>
        public void ReloadEditor()
        {
            TaxYearEditor_Load(new object(), null);
        }

        private void BindFields()
        {
            // Existing bindings are removed first. Windows Forms throws an ArgumentException if
            // the same control property is bound twice, which would happen when BindFields runs
            // more than once.
            ClearDataBindingsFromFields();
            // Every binding below resolves its member name against Year through this source. Year
            // must be set before this call, and each member name must match a Year property
            // exactly.
            bindingSource1.DataSource = Year;
            deStartDate.DataBindings.Add("DateTime", bindingSource1, "StartDate");
            deEndDate.DataBindings.Add("DateTime", bindingSource1, "EndDate");
            teDescription.DataBindings.Add("Text", bindingSource1, "Description");
            spCarbonTaxRate.DataBindings.Add("Value", bindingSource1, "CarbonTaxRate");
            spTradeExposureAllowance.DataBindings.Add("Value", bindingSource1, "TradeExposureAllowance");
            spBenchmark.DataBindings.Add("Value", bindingSource1, "Benchmark");
            spEmissionIntensity.DataBindings.Add("Value", bindingSource1, "EmissionIntensity");
            spCarbonBudgetAllowance.DataBindings.Add("Value", bindingSource1, "CarbonBudgetAllowance");
            spOffsetAllowance.DataBindings.Add("Value", bindingSource1, "OffsetAllowance");
            // Binds EditValue rather than Text, so the combo box writes the selected item itself
            // back to CarbonTaxOutputChoice.
            cbeCarbonTaxMethod.DataBindings.Add("EditValue", bindingSource1, "CarbonTaxOutputChoice");
            // Cleared only after all the bindings are added, so the values pushed into the
            // controls while binding count as the starting state rather than as user edits.
            IsDirty = false;
        }
    }
}
