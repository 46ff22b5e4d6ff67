/*
 * A DevExpress user control that sets up and runs a trial balance fetch made of two web service
 * requests: an account list and period balances. The user enters a company code, fiscal year and
 * fiscal period as parameter expressions, and edits each request's HTTP settings in a dialog.
 * Changing the company code rewrites both request bodies from the templates below. GetData expands
 * each URL against the host form's data objects, matches server-held admin settings to each URL,
 * and passes everything to SapNestedServiceReader. LoadSettings and SaveSettings round-trip the
 * three inputs and both request settings through JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Newtonsoft.Json;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Client.Helpers.Integration.SAPNested;
using RenveFen.Client.UserControls;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Client.Helpers.Utils;
using TaxYear = RenveFen.Data.TaxYear;
using TaxPeriod = RenveFen.Data.TaxPeriod;

namespace RenveFen.Client.Forms.Integration.DataSources;

public class SAPNestedDataSource : DataSourceUserControlBase
{
    #region [ Properties ]

    public override string DataSourceSummaryTitle
    {
        get
        {
            return "SAP Generic Trial Balance";
        }
    }

    public override string Title
    {
        get
        {
            return "SAP Generic Trial Balance";
        }
    }

    public override Image Icon
    {
        get { return Properties.Resources.ODataLogoNested_32; }
    }

    #endregion

    #region [ Private Constants ]

        // {@...} values will be replaced automatically.
    private const string DetailFetchBody = 
        "{\r\n    \"COMPANYCODE\": \"{@companyCode}\",\r\n    \"GLACCT\": \"{@accountNumber}\",\r\n    \"FISCALYEAR\": \"{@fiscalYear}\",\r\n    \"CURRENCYTYPE\": \"10\"\r\n}\r\n\r\n{@...} values will be replaced automatically.";

    private const string GetListFetchBody =
        "{ \r\n    \"COMPANYCODE\": \"{@companyCode}\",\r\n    \"LANGUAGE\": \"EN\",\r\n    \"LANGUAGE_ISO\": \"EN\"\r\n}";
#endregion


    #region [ Constructors ]

    public SAPNestedDataSource()
    {
        InitializeComponent();
    }

    #endregion

    #region [ Public Methods ] 

    public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
    {
        // Null when the host form does not implement IIntegrationDataObjectProvider; the
        // DataObjects reads below then throw NullReferenceException, so the host must implement
        // it.
        var integrationDataObjectProviderForm = FindForm() as IIntegrationDataObjectProvider;
        // Loads every admin web service setting from the server and works on copies, so the cached
        // server list is not modified.
        var systemAdminWebServiceSettings = ServerGetCall<List<SystemAdminWebServiceSettings>>(
            "SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings", null).Select(c => c.CopyFrom()).ToList();
        // The URL is resolved with the form's data objects before matching, because admin settings
        // are looked up by the concrete URL rather than the parameterised one.
        var accountListHttpRequestSettingsExpanded = _integrationSystemParameterRegistry.ResolveParameters(_accountListHttpRequestSettings.Url, true, integrationDataObjectProviderForm.DataObjects);
        var adminSettingsAccountList = systemAdminWebServiceSettings.GetSystemAdminWebServiceSettingsForURL(accountListHttpRequestSettingsExpanded);
        var periodBalancesHttpRequestSettingsExpanded = _integrationSystemParameterRegistry.ResolveParameters(_periodBalancesHttpRequestSettings.Url, true, integrationDataObjectProviderForm.DataObjects);
        var adminSettingsPeriodBalances = systemAdminWebServiceSettings.GetSystemAdminWebServiceSettingsForURL(periodBalancesHttpRequestSettingsExpanded);

        // The reader gets the parameter values and the unexpanded request settings; the expanded
        // URLs serve only to pick the matching admin settings.
        var sapNestedServiceReader = new SapNestedServiceReader(
            pteCompanyCode.CurrentValue,
            pteFiscalYear.CurrentValue, 
            pteFiscalPeriod.CurrentValue,  
            _accountListHttpRequestSettings, 
            _periodBalancesHttpRequestSettings,
            adminSettingsAccountList,
            adminSettingsPeriodBalances,
            FindForm() as IIntegrationDataObjectProvider,
            waitOperationController);
        return sapNestedServiceReader.GetData();
    }

    #endregion

    #region [ Settings ]

    /// <summary>
    /// Restore previously saved controller state
    /// </summary>
    public override void LoadSettings(string settings)
    {
        try
        {
            // Property names must match those written by SaveSettings, or the fields deserialise
            // as null.
            var odataSourceSettings = JsonConvert.DeserializeObject<SAPNestedDataSourceSettings>(settings);
            pteCompanyCode.CurrentValue = ParameterisedInputValue.CreateFromSingleStringSaveValue(odataSourceSettings.CompanyCode);
            pteFiscalYear.CurrentValue = ParameterisedInputValue.CreateFromSingleStringSaveValue(odataSourceSettings.FiscalYear);
            pteFiscalPeriod.CurrentValue = ParameterisedInputValue.CreateFromSingleStringSaveValue(odataSourceSettings.FinancialPeriod);
            // Missing request settings in the saved JSON fall back to an empty-URL instance, so
            // later Url and Body reads do not hit a null field.
            _accountListHttpRequestSettings = odataSourceSettings.AccountListSettings ?? new AdvancedHttpRequestSettings("");
            _periodBalancesHttpRequestSettings = odataSourceSettings.PeriodBalancesSettings ?? new AdvancedHttpRequestSettings("");
        }
        catch (Exception ex)
        {
            // A bare throw rethrows the exception with its original stack trace.
            throw;
        }
    }

    /// <summary>
    /// Get class's state to save
    /// for later use in LoadSettings method
    /// </summary>
    public override string SaveSettings()
    {
        try
        {
            // Each input is flattened to a single string that
            // ParameterisedInputValue.CreateFromSingleStringSaveValue can rebuild in LoadSettings.
            var settings = JsonConvert.SerializeObject(new SAPNestedDataSourceSettings()
            {
                CompanyCode = pteCompanyCode.CurrentValue.GetSingleStringForSaving(),
                FiscalYear = pteFiscalYear.CurrentValue.GetSingleStringForSaving(),
                FinancialPeriod = pteFiscalPeriod.CurrentValue.GetSingleStringForSaving(),
                AccountListSettings = _accountListHttpRequestSettings,
                PeriodBalancesSettings = _periodBalancesHttpRequestSettings
            });
            return settings;
        }
        catch (Exception ex)
        {
            throw;
        }
    }


    #endregion
    /// <summary>
    /// JSON shape for the control's saved state, shared by LoadSettings and SaveSettings.
    /// </summary>
    public class SAPNestedDataSourceSettings
    {
        public string CompanyCode { get; set; }
        public string FiscalYear { get; set; }
        public string FinancialPeriod { get; set; }
        public AdvancedHttpRequestSettings AccountListSettings { get; set; }
        public AdvancedHttpRequestSettings PeriodBalancesSettings { get; set; }
    }

    /// <summary>
    /// Shared registry that expands parameter tokens in URLs against the form's data objects.
    /// </summary>
    private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry =
        IntegrationSystemParameterRegistry.Instance;

    /// <summary>
    /// Account list request settings, replaced wholesale by btnAdvEdit_Click or LoadSettings, and
    /// changed in place on company code edits.
    /// </summary>
    private AdvancedHttpRequestSettings _accountListHttpRequestSettings = new AdvancedHttpRequestSettings("");

    private void btnAdvEdit_Click(object sender, EventArgs e)
    {
        try
        {
                // The dialog works on the current settings. The field is replaced only when the
                // dialog returns OK, so Cancel keeps the previous settings.
                var serviceEditorForm = new AdvServiceEditorForm(((IIntegrationDataObjectProvider)FindForm())?.DataObjects, _accountListHttpRequestSettings, false, true, true,
                    true, true, false, true, true);
                serviceEditorForm.ShowDialog();
                if (serviceEditorForm.DialogResult == DialogResult.OK)
                {
                    this._accountListHttpRequestSettings = serviceEditorForm.AdvancedSettings;
                }

        }
        catch (Exception ex)
        {
            throw;
        }
    }

    private void SAPNestedDataSource_Load(object sender, EventArgs e)
    {
        try
        {
            var dataObjects = (FindForm() as IIntegrationDataObjectProvider)?.DataObjects;
            // Single throws when the data objects contain zero or more than one TaxYear, and
            // throws ArgumentNullException when the form supplies no data objects.
            var taxYear = dataObjects.Single(x => x is TaxYear) as TaxYear;
            var taxPeriod = dataObjects.Single(x => x is TaxPeriod) as TaxPeriod;
            // Default expressions for year and period, filled from the tax year and tax period end
            // dates when parameters are resolved.
            pteFiscalYear.Text = "[Tax Year End Date:yyyy]";
            _ = taxPeriod.EndDate.Year;
            _ = taxYear.StartDate.Year;
            _ = taxPeriod.EndDate.Month;
            _ = taxYear.StartDate.Month;
            pteFiscalPeriod.Text = "[Tax Period End Date:MM]";
        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Handles the Period Balances Service Settings button, as wired in InitializeComponent. It
    /// mirrors btnAdvEdit_Click but targets the period balances settings.
    /// </summary>
    private void simpleButton1_Click(object sender, EventArgs e)
    {
        try
        {
                var serviceEditorForm = new AdvServiceEditorForm((FindForm() as IIntegrationDataObjectProvider)?.DataObjects, _periodBalancesHttpRequestSettings, false, true, true,
                    true, true, false, true, true);
                serviceEditorForm.ShowDialog();
                if (serviceEditorForm.DialogResult == DialogResult.OK)
                {
                    this._periodBalancesHttpRequestSettings = serviceEditorForm.AdvancedSettings;
                }

        }
        catch (Exception ex)
        {
            throw;
        }
    }

    private void pteCompanyCode_EditValueChanged(object sender, EventArgs e)
    {
        try
        {
            // Both bodies are rebuilt from the templates, so any body text edited in the service
            // dialogs is overwritten. For example, a raw value of 1000 produces "COMPANYCODE":
            // "1000" in each body.
            _accountListHttpRequestSettings.Body.RawValue =
                GetListFetchBody.Replace("{@companyCode}", pteCompanyCode.CurrentValue.RawValue);
            _periodBalancesHttpRequestSettings.Body.RawValue =
                DetailFetchBody.Replace("{@companyCode}", pteCompanyCode.CurrentValue.RawValue);

        }
        catch (Exception ex)
        {
            throw;
        }
    }

    /// <summary>
    /// Period balances request settings, handled like the account list settings but edited through
    /// simpleButton1_Click.
    /// </summary>
    private AdvancedHttpRequestSettings _periodBalancesHttpRequestSettings = new AdvancedHttpRequestSettings("");

    #region [ Component Designer generated code ]

    /// <summary>
    /// Designer-managed container, disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private LayoutControl lcSourceOData;
    private LayoutControlGroup layoutControlGroup4;
    private EmptySpaceItem emptySpaceItem1;
    private SimpleButton btnAdvEdit;
    private LayoutControlItem layoutControlItem13;
    private SimpleButton sbPeriodBalancesSettings;
    private ParameterTextEdit pteFiscalPeriod;
    private ParameterTextEdit pteFiscalYear;
    private ParameterTextEdit pteCompanyCode;
    private LayoutControlItem lciCompanyCode;
    private LayoutControlItem lciFiscalYear;
    private LayoutControlItem lciFiscalPeriod;
    private LayoutControlItem layoutControlItem1;

    /// <summary>
    /// Disposes designer components only when called from Dispose(), not from a finaliser, and then
    /// defers to the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout: company code, account list button, year, period, and period balances
    /// button stacked vertically. It also wires the button clicks, the company code
    /// EditValueChanged handler and the Load handler.
    /// </summary>
    private void InitializeComponent()
    {
        this.lcSourceOData = new LayoutControl();
        this.sbPeriodBalancesSettings = new SimpleButton();
        this.pteFiscalPeriod = new ParameterTextEdit();
        this.pteFiscalYear = new ParameterTextEdit();
        this.pteCompanyCode = new ParameterTextEdit();
        this.btnAdvEdit = new SimpleButton();
        this.layoutControlGroup4 = new LayoutControlGroup();
        this.emptySpaceItem1 = new EmptySpaceItem();
        this.lciCompanyCode = new LayoutControlItem();
        this.lciFiscalYear = new LayoutControlItem();
        this.lciFiscalPeriod = new LayoutControlItem();
        this.layoutControlItem1 = new LayoutControlItem();
        this.layoutControlItem13 = new LayoutControlItem();
        ((System.ComponentModel.ISupportInitialize)(this.lcSourceOData)).BeginInit();
        this.lcSourceOData.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pteFiscalPeriod.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pteFiscalYear.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pteCompanyCode.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciCompanyCode)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciFiscalYear)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciFiscalPeriod)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
        this.SuspendLayout();
        // 
        // lcSourceOData
        // 
        this.lcSourceOData.AllowCustomization = false;
        this.lcSourceOData.Controls.Add(this.sbPeriodBalancesSettings);
        this.lcSourceOData.Controls.Add(this.pteFiscalPeriod);
        this.lcSourceOData.Controls.Add(this.pteFiscalYear);
        this.lcSourceOData.Controls.Add(this.pteCompanyCode);
        this.lcSourceOData.Controls.Add(this.btnAdvEdit);
        this.lcSourceOData.Dock = DockStyle.Fill;
        this.lcSourceOData.Location = new Point(0, 0);
        this.lcSourceOData.Name = "lcSourceOData";
        this.lcSourceOData.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(510, 0, 1026, 884);
        this.lcSourceOData.OptionsView.UseParentAutoScaleFactor = true;
        this.lcSourceOData.Root = this.layoutControlGroup4;
        this.lcSourceOData.Size = new Size(349, 945);
        this.lcSourceOData.TabIndex = 1;
        this.lcSourceOData.Text = "layoutControl3";
        // 
        // sbPeriodBalancesSettings
        // 
        this.sbPeriodBalancesSettings.Location = new Point(12, 116);
        this.sbPeriodBalancesSettings.Name = "sbPeriodBalancesSettings";
        this.sbPeriodBalancesSettings.Size = new Size(325, 22);
        this.sbPeriodBalancesSettings.StyleController = this.lcSourceOData;
        this.sbPeriodBalancesSettings.TabIndex = 38;
        this.sbPeriodBalancesSettings.Text = "Period Balances Service Settings";
        this.sbPeriodBalancesSettings.Click += new EventHandler(this.simpleButton1_Click);
        // 
        // pteFiscalPeriod
        // 
        this.pteFiscalPeriod.AllowEmptyValue = true;
        this.pteFiscalPeriod.Location = new Point(100, 90);
        this.pteFiscalPeriod.MaximumSize = new Size(0, 22);
        this.pteFiscalPeriod.Multiline = false;
        this.pteFiscalPeriod.Name = "pteFiscalPeriod";
        this.pteFiscalPeriod.Properties.AllowEmptyValue = true;
        this.pteFiscalPeriod.Properties.MultiLine = false;
        this.pteFiscalPeriod.Properties.ShowCaretInReadOnly = false;
        this.pteFiscalPeriod.Size = new Size(237, 22);
        this.pteFiscalPeriod.StyleController = this.lcSourceOData;
        this.pteFiscalPeriod.TabIndex = 37;
        // 
        // pteFiscalYear
        // 
        this.pteFiscalYear.AllowEmptyValue = true;
        this.pteFiscalYear.Location = new Point(100, 64);
        this.pteFiscalYear.MaximumSize = new Size(0, 22);
        this.pteFiscalYear.Multiline = false;
        this.pteFiscalYear.Name = "pteFiscalYear";
        this.pteFiscalYear.Properties.AllowEmptyValue = true;
        this.pteFiscalYear.Properties.MultiLine = false;
        this.pteFiscalYear.Properties.ShowCaretInReadOnly = false;
        this.pteFiscalYear.Size = new Size(237, 22);
        this.pteFiscalYear.StyleController = this.lcSourceOData;
        this.pteFiscalYear.TabIndex = 36;
        // 
        // pteCompanyCode
        // 
        this.pteCompanyCode.AllowEmptyValue = true;
        this.pteCompanyCode.Location = new Point(100, 12);
        this.pteCompanyCode.MaximumSize = new Size(0, 22);
        this.pteCompanyCode.Multiline = false;
        this.pteCompanyCode.Name = "pteCompanyCode";
        this.pteCompanyCode.Properties.AllowEmptyValue = true;
        this.pteCompanyCode.Properties.MultiLine = false;
        this.pteCompanyCode.Properties.ShowCaretInReadOnly = false;
        this.pteCompanyCode.Size = new Size(237, 22);
        this.pteCompanyCode.StyleController = this.lcSourceOData;
        this.pteCompanyCode.TabIndex = 35;
        this.pteCompanyCode.EditValueChanged += new EventHandler(this.pteCompanyCode_EditValueChanged);
        // 
        // btnAdvEdit
        // 
        this.btnAdvEdit.Location = new Point(12, 38);
        this.btnAdvEdit.Margin = new Padding(2);
        this.btnAdvEdit.Name = "btnAdvEdit";
        this.btnAdvEdit.Size = new Size(325, 22);
        this.btnAdvEdit.StyleController = this.lcSourceOData;
        this.btnAdvEdit.TabIndex = 32;
        this.btnAdvEdit.Text = "Account List Service Settings";
        this.btnAdvEdit.Click += new EventHandler(this.btnAdvEdit_Click);
        // 
        // layoutControlGroup4
        // 
        this.layoutControlGroup4.EnableIndentsWithoutBorders = DefaultBoolean.True;
        this.layoutControlGroup4.GroupBordersVisible = false;
        this.layoutControlGroup4.Items.AddRange(new BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.lciCompanyCode,
            this.lciFiscalYear,
            this.lciFiscalPeriod,
            this.layoutControlItem1,
            this.layoutControlItem13});
        this.layoutControlGroup4.Name = "Root";
        this.layoutControlGroup4.Size = new Size(349, 945);
        this.layoutControlGroup4.TextVisible = false;
        // 
        // emptySpaceItem1
        // 
        this.emptySpaceItem1.AllowHotTrack = false;
        this.emptySpaceItem1.Location = new Point(0, 135);
        this.emptySpaceItem1.MinSize = new Size(79, 19);
        this.emptySpaceItem1.Name = "emptySpaceItem1";
        this.emptySpaceItem1.Size = new Size(329, 790);
        this.emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
        this.emptySpaceItem1.TextSize = new Size(0, 0);
        // 
        // lciCompanyCode
        // 
        this.lciCompanyCode.Control = this.pteCompanyCode;
        this.lciCompanyCode.Location = new Point(0, 0);
        this.lciCompanyCode.Name = "lciCompanyCode";
        this.lciCompanyCode.Size = new Size(329, 26);
        this.lciCompanyCode.Text = "Company Code:";
        this.lciCompanyCode.TextSize = new Size(85, 13);
        // 
        // lciFiscalYear
        // 
        this.lciFiscalYear.Control = this.pteFiscalYear;
        this.lciFiscalYear.Location = new Point(0, 52);
        this.lciFiscalYear.Name = "lciFiscalYear";
        this.lciFiscalYear.Size = new Size(329, 26);
        this.lciFiscalYear.Text = "Financial Year:";
        this.lciFiscalYear.TextSize = new Size(85, 13);
        // 
        // lciFiscalPeriod
        // 
        this.lciFiscalPeriod.Control = this.pteFiscalPeriod;
        this.lciFiscalPeriod.Location = new Point(0, 78);
        this.lciFiscalPeriod.Name = "lciFiscalPeriod";
        this.lciFiscalPeriod.Size = new Size(329, 26);
        this.lciFiscalPeriod.Text = "Financial Period:";
        this.lciFiscalPeriod.TextSize = new Size(85, 13);
        // 
        // layoutControlItem1
        // 
        this.layoutControlItem1.Control = this.sbPeriodBalancesSettings;
        this.layoutControlItem1.Location = new Point(0, 104);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new Size(329, 26);
        this.layoutControlItem1.TextSize = new Size(0, 0);
        this.layoutControlItem1.TextVisible = false;
        // 
        // layoutControlItem13
        // 
        this.layoutControlItem13.Control = this.btnAdvEdit;
        this.layoutControlItem13.Location = new Point(0, 26);
        this.layoutControlItem13.Name = "layoutControlItem13";
        this.layoutControlItem13.Size = new Size(329, 26);
        this.layoutControlItem13.TextSize = new Size(0, 0);
        this.layoutControlItem13.TextVisible = false;
        // 
        // SAPNestedDataSource
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.Controls.Add(this.lcSourceOData);
        this.Name = "SAPNestedDataSource";
        this.Size = new Size(349, 945);
        this.Load += new EventHandler(this.SAPNestedDataSource_Load);
        ((System.ComponentModel.ISupportInitialize)(this.lcSourceOData)).EndInit();
        this.lcSourceOData.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pteFiscalPeriod.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pteFiscalYear.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pteCompanyCode.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciCompanyCode)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciFiscalYear)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciFiscalPeriod)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion
}
