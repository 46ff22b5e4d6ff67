/*
 * Edits an AdvancedHttpRequestSettings object through a tabbed dialog covering URL, verb, timeout,
 * body, authentication type and custom headers. The constructor takes the settings and the tab and
 * field visibility flags. On Load the form fetches the saved system admin web service settings
 * from the server, then UpdateDisplayValuesFromSettings copies the current settings into the
 * controls. Each editor's change handler then writes straight back into AdvancedSettings, so
 * Cancel only sets the dialog result and leaves those writes in place. In system admin mode a
 * combo of saved entries decides which settings object is being edited; Save posts the selected
 * entry, and New and Delete change the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using EnumsNET;
using JetBrains.Annotations;
using RenveFen.Client.Credentials;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.UserControls;

using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Client.Forms.Integration
{
    /// <summary>
    /// Also exposes the caller's data objects, which are used to resolve parameterised header keys
    /// when the Authorization header is looked up.
    /// </summary>
    public class AdvServiceEditorForm : XtraForm, IIntegrationDataObjectProvider
    {
        /// <summary>
        /// Grid rows for the custom headers. A new list is created on every
        /// UpdateDisplayValuesFromSettings call, and Save copies it back into
        /// AdvancedSettings.CustomHeaders.
        /// </summary>
        private BindingList<HttpHeaderInput> _customHeadersBindingList;
        /// <summary>
        /// Its DisplayValue is the delimiter given to each ParameterisedInputValue built for the
        /// Basic Authorization header. First() runs as a field initializer, before the constructor
        /// body, and throws if no delimiter is registered.
        /// </summary>
        private readonly ParameterDelimiter _defaultDelimiter = Helpers.Integration.Parameters.IntegrationSystemParameterRegistry.Instance.RegisteredParameterDelimiters.First();

        /// <summary>
        /// Built once in the constructor and reused both as the combo items and to find the item
        /// matching a stored AuthenticationType.
        /// </summary>
        private readonly
            List<EnumWrapper<EnumsNET.EnumMember<AuthenticationType>>> _authenticationTypeListItems;

        /// <summary>
        /// The object every change handler writes into. It starts as the constructor's data and is
        /// replaced when a system admin entry is selected or deleted.
        /// </summary>
        private AdvancedHttpRequestSettings _advancedSettings;

        [NotNull]
        public AdvancedHttpRequestSettings AdvancedSettings
        {
            get => _advancedSettings;
            private set => _advancedSettings = value;
        }

        private readonly bool _isInSystemAdminSettingsMode;

        /// <summary>
        /// Filled on Load from the server entities. In system admin mode these become the combo
        /// items.
        /// </summary>
        private List<SystemAdminWebServiceSettingsDto> _systemAdminRestPostSettingsDtos;

        private List<SystemAdminWebServiceSettingsDto> SystemAdminWebServiceSettings
        {
            get => _systemAdminRestPostSettingsDtos;
            set => _systemAdminRestPostSettingsDtos = value;
        }

        /// <summary>
        /// Returned unchanged through DataObjects.
        /// </summary>
        private readonly object[] _dataObjects;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tnpHeaders;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tnpAuthorisation;
        private DevExpress.XtraLayout.LayoutControl lcAuthorisation;
        private DevExpress.XtraEditors.ComboBoxEdit cbeAuthorisationTpe;
        private DevExpress.XtraLayout.LayoutControlGroup lcgAuthorisation;
        private DevExpress.XtraLayout.LayoutControlItem lciAuthorisationHeader;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tnpRequestDetails;
        private DevExpress.XtraLayout.LayoutControl lcRequestDetails;
        private DevExpress.XtraEditors.ComboBoxEdit cbeRequestVerb;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem lciRequestVerb;
        private DevExpress.XtraBars.Navigation.TabPane AdvHttpSettingsTabPane;
        private DevExpress.XtraEditors.SimpleButton sbOK;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private RenveFen.Client.UserControls.ParameterTextEdit Urltxt;
        private DevExpress.XtraLayout.LayoutControlItem lciUrl;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tnpBody;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tnpResponse;
        private DevExpress.XtraRichEdit.RichEditControl recParseResponse;
        private DevExpress.XtraLayout.LayoutControl lcOkayBtn;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem lciTabs;
        private DevExpress.XtraLayout.LayoutControlItem lciOK;
        private DevExpress.XtraLayout.LayoutControlItem lciCancel;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.LayoutControl lcRequestBody;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private RenveFen.Client.UserControls.ParameterTextEdit RequestBodyParameterTextEdit;
        private DevExpress.XtraLayout.LayoutControlItem LciRequestBody;
        private DevExpress.XtraGrid.GridControl gcCustomHeaders;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewCustomHeaders;
        private DevExpress.XtraGrid.Columns.GridColumn CustomHeaderKeyColumn;
        private DevExpress.XtraGrid.Columns.GridColumn CustomHeaderValueColumn;
        private DevExpress.XtraEditors.GroupControl gcBasicAuth;
        private DevExpress.XtraEditors.LabelControl lblBasicAuthPassword;
        private DevExpress.XtraEditors.LabelControl lblBasicAuthUsername;
        private DevExpress.XtraEditors.TextEdit txtBasicAuthUsername;
        private System.Windows.Forms.Button btnUpdateBasicAuthHeader;
        private DevExpress.XtraEditors.TextEdit txtBasicAuthPassword;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dxValidationProviderBasicAuth;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SpinEdit timeoutSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem lciRequestTimeout;
        private DevExpress.XtraEditors.PanelControl pnlSystemAdminSettings;
        private DevExpress.XtraEditors.SimpleButton btnSystemAdminDeletedSelectedSetting;
        private DevExpress.XtraEditors.SimpleButton btnSystemAdminSettingsNew;
        private DevExpress.XtraEditors.ComboBoxEdit cbeSystemAdminSettings;
        private DevExpress.XtraLayout.LayoutControlItem lciSystemAdminWebServiceSettings;
        private DevExpress.XtraLayout.LayoutControl lciHeaders;
        private DevExpress.XtraLayout.LayoutControlGroup lciGroupHeaders;
        private DevExpress.XtraLayout.LayoutControlItem lciHeadersGrid;
        private RenveFen.Client.UserControls.RepositoryItemParameterTextEdit CustomHeaderKeyPepositoryItemParameterTextEdit;
        private RenveFen.Client.UserControls.RepositoryItemParameterTextEdit CustomHeaderValuePepositoryItemParameterTextEdit;

        /// <summary>
        /// InitializeComponent must run first because every later line touches designer controls.
        /// After Load, UpdateDisplayValuesFromSettings sets the headers tab visible again, and in
        /// system admin mode it also hides the authorisation and body tabs, so those flags can be
        /// overridden once the form loads.
        /// </summary>
        public AdvServiceEditorForm(object[] dataObjects, AdvancedHttpRequestSettings data,
                                    bool isInSystemAdminSettingsMode = false, bool shouldShowRequestDetailsTab = true,
                                    bool shouldShowAuthorisationTab = true, bool shouldShowCustomHeadersTab = true,
                                    bool shouldShowRequestBodyTab = true, bool shouldShowRequestVerb = true,
                                    bool shouldShowRequestTimeout = true, bool requestBodyEditable = true)
        {
            InitializeComponent();
            AdvancedSettings = data;
            _dataObjects = dataObjects;
            _authenticationTypeListItems = GetAllSelectableAdvancedServiceEditorAuthTypes();
            // The wrapper list must exist before AddRange, because UpdateDisplayValuesFromSettings
            // later selects one of these same instances.
            cbeAuthorisationTpe.Properties.Items.AddRange(_authenticationTypeListItems);
            _isInSystemAdminSettingsMode = isInSystemAdminSettingsMode;

            tnpRequestDetails.PageVisible = shouldShowRequestDetailsTab;
            tnpAuthorisation.PageVisible = shouldShowAuthorisationTab;
            tnpHeaders.PageVisible = shouldShowCustomHeadersTab;
            tnpBody.PageVisible = shouldShowRequestBodyTab;

            lciRequestVerb.Visibility = shouldShowRequestVerb
                ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always
                : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            lciRequestTimeout.Visibility = shouldShowRequestTimeout
                                               ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always
                                               : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            RequestBodyParameterTextEdit.Properties.ReadOnly = !requestBodyEditable;
        }

        /// <summary>
        /// Wraps every AuthenticationType member so the combo shows its Description text, then
        /// removes the four types the dialog does not offer. Each Single throws if that member is
        /// missing or matches more than once.
        /// </summary>
        private List<EnumWrapper<EnumMember<AuthenticationType>>> GetAllSelectableAdvancedServiceEditorAuthTypes()
        {
            var selectableAuthTypes = Enums.GetMembers<AuthenticationType>()
                                             .Select(x => new EnumWrapper<EnumMember<AuthenticationType>>(x, y =>
                                                 {
                                                     return y.AsString(EnumFormat.Description);
                                                 }))
                                             .ToList();

            //unsupported currently
            selectableAuthTypes.Remove(
                selectableAuthTypes.Single(enumWrapper => enumWrapper.Value.Value == AuthenticationType.CredentialManager));
            selectableAuthTypes.Remove(
                selectableAuthTypes.Single(enumWrapper => enumWrapper.Value.Value == AuthenticationType.Kerberos));
            selectableAuthTypes.Remove(
                selectableAuthTypes.Single(enumWrapper => enumWrapper.Value.Value == AuthenticationType.NTLM));
            selectableAuthTypes.Remove(
                selectableAuthTypes.Single(enumWrapper => enumWrapper.Value.Value == AuthenticationType.Negotiate));

            return selectableAuthTypes;
        }

        /// <summary>
        /// The server fetch runs in both modes, although only system admin mode shows the results.
        /// </summary>
        private void AdvServiceEditorForm_Load(object sender, EventArgs e)
        {
            var systemAdminWebServiceSettings =
                Utils.ServerGetCall<List<RenveFen.Framework.Model.Entities.SystemAdminWebServiceSettings>>(
                    "SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings");
            // Each server entity is converted with CopyFrom into the DTO type the combo holds.
            SystemAdminWebServiceSettings = systemAdminWebServiceSettings
                                           .Select(c => c.CopyFrom())
                                           .ToList();
            // UpdateDisplayValuesFromSettings, called next, turns the URL item and the tab pane
            // back on. So in this mode only the verb and timeout items stay disabled.
            if (_isInSystemAdminSettingsMode)
            {
                cbeSystemAdminSettings.Properties.Items.Clear();
                cbeSystemAdminSettings.Properties.Items.AddRange(SystemAdminWebServiceSettings);

                AdvHttpSettingsTabPane.Enabled = false;
                lciUrl.Enabled = lciRequestVerb.Enabled = lciRequestTimeout.Enabled = false;
                tnpHeaders.PageVisible = false;
                lciSystemAdminWebServiceSettings.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            }
            else
            {
                AdvHttpSettingsTabPane.Enabled = true;
                lciSystemAdminWebServiceSettings.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }

            UpdateDisplayValuesFromSettings();
        }

        /// <summary>
        /// Called on Load, when a system admin entry is selected, and after one is deleted. It
        /// reads AdvancedSettings as it is at that moment, so the caller must assign
        /// AdvancedSettings before calling it.
        /// </summary>
        private void UpdateDisplayValuesFromSettings()
        {
            // A fresh list keeps the grid from holding rows of the previously selected entry.
            _customHeadersBindingList = new BindingList<HttpHeaderInput>();

            lciHeaders.Visible = true;
            tnpHeaders.PageVisible = true;
            if (_isInSystemAdminSettingsMode)
            {
                tnpAuthorisation.PageVisible = false;
                tnpBody.PageVisible = false;

                // With no entry selected, the request details are disabled and the tabs are
                // hidden, so there is nothing to edit until New is used or an entry is picked.
                if (cbeSystemAdminSettings.SelectedItem is SystemAdminWebServiceSettingsDto rsm)
                {
                    btnSystemAdminDeletedSelectedSetting.Enabled = true;
                    lcRequestDetails.Enabled = true;
                    lciTabs.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                }
                else
                {
                    btnSystemAdminDeletedSelectedSetting.Enabled = false;
                    lcRequestDetails.Enabled = false;
                    lciTabs.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                }
            }

            lciUrl.Enabled = true;
            AdvHttpSettingsTabPane.Enabled = true;

            AdvancedSettings.CustomHeaders
                            .ForEach(customHeader => _customHeadersBindingList.Add(customHeader));
            // The data source is bound inside BeginUpdate/EndUpdate, and the finally block ends
            // the update even if binding throws.
            gcCustomHeaders.BeginUpdate();
            try
            {
                gcCustomHeaders.DataSource = _customHeadersBindingList;
                gcCustomHeaders.RefreshDataSource();
            }
            finally
            {
                gcCustomHeaders.EndUpdate();
            }

            // A stored type that was removed from the list, such as Kerberos, finds no match and
            // falls back to the first item. When the selected index changes, the selection handler
            // writes that item back into AdvancedSettings.
            cbeAuthorisationTpe.SelectedItem =
                _authenticationTypeListItems.SingleOrDefault(x => x.Value.Value == AdvancedSettings.AuthenticationType)
             ?? _authenticationTypeListItems.First();

            // Assigning these editors can raise their EditValueChanged handlers, which write the
            // same values back into AdvancedSettings.
            Urltxt.CurrentValue = AdvancedSettings.Url;
            RequestBodyParameterTextEdit.CurrentValue = AdvancedSettings.Body;
            timeoutSpinEdit.Value = AdvancedSettings.TimeoutSeconds;
            SetRequestVerbItemsAndSelected();
        }

        /// <summary>
        /// Rebuilds the seven verb items each time it is called. HttpMethod.ToString gives the
        /// upper-case method name, for example "GET".
        /// </summary>
        public void SetRequestVerbItemsAndSelected()
        {
	        var httpVerbItemCollection = cbeRequestVerb.Properties.Items;
	        httpVerbItemCollection.BeginUpdate();
            httpVerbItemCollection.Clear();
	        try
	        {
		        httpVerbItemCollection.Add(HttpMethod.Get.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Post.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Delete.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Put.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Head.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Options.ToString());
		        httpVerbItemCollection.Add(HttpMethod.Trace.ToString());
	        }finally
	        {
		        httpVerbItemCollection.EndUpdate();
	        }

            // A null stored verb selects index 0, which is GET. A verb that is not in the list,
            // such as "PATCH", or one in another case, such as "get", makes IndexOf return -1,
            // leaving no verb selected.
            cbeRequestVerb.SelectedIndex = AdvancedSettings.HttpMethodVerb != null
                                               ? cbeRequestVerb.Properties.Items.IndexOf(
                                                     AdvancedSettings.HttpMethodVerb)
                                               : 0;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Rows flagged as provided by a system admin setting are dropped, so only the user's
            // own headers are stored.
            AdvancedSettings.CustomHeaders = _customHeadersBindingList.Where(header => !header.SystemAdminSettingProivdedHeader).ToList();
            if (_isInSystemAdminSettingsMode)
            {
                if (cbeSystemAdminSettings.SelectedItem is SystemAdminWebServiceSettingsDto rsm)
                {
                    // The edited settings are attached to the selected entry, and a copy of that
                    // entry is posted. The call's bool result is not checked, and the dialog
                    // closes with OK either way.
                    rsm.Settings = AdvancedSettings;
                    Utils.ServerPostCall<bool>(
                        "SystemAdminWebServiceSettings/SaveSystemAdminWebServiceSettings",
                        rsm.CopyFrom());
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Does not restore earlier values: anything the change handlers already wrote stays on
        /// AdvancedSettings.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Implements IIntegrationDataObjectProvider.
        /// </summary>
        public object[] DataObjects => _dataObjects;

        private void richEditControl1_TextChanged(object sender, EventArgs e)
        {
        }

        private void Urltxt_EditValueChanged(object sender, EventArgs e)
        {
            cbeSystemAdminSettings.Properties.Items.BeginUpdate();
            // The URL write is wrapped in BeginUpdate/EndUpdate on the system admin combo's items.
            AdvancedSettings.Url = Urltxt.CurrentValue;
            cbeSystemAdminSettings.Properties.Items.EndUpdate();
        }

        private void cbeRequestVerb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo text editor is disabled, so EditValue can only be one of the verb strings
            // added in SetRequestVerbItemsAndSelected.
            AdvancedSettings.HttpMethodVerb = cbeRequestVerb.EditValue.ToString();
        }

        private void RequestBodyParameterTextEdit_EditValueChanged(object sender, EventArgs e)
        {
            AdvancedSettings.Body = RequestBodyParameterTextEdit.CurrentValue;
        }

        /// <summary>
        /// Starts by hiding the Basic section and switching off its validation and error text, so
        /// any type other than Basic leaves it hidden and clean.
        /// </summary>
        private void cbeAuthorisationTpe_SelectedIndexChanged(object sender, EventArgs e)
        {
            var enumWrapper = cbeAuthorisationTpe.SelectedItem as EnumWrapper<EnumMember<AuthenticationType>>;
            // A null selection becomes the enum's zero value.
            var selected = enumWrapper?.Value.Value ?? default(AuthenticationType);
            gcBasicAuth.Enabled = false;
            gcBasicAuth.Visible = false;
            txtBasicAuthUsername.CausesValidation = false;
            txtBasicAuthUsername.ErrorText = string.Empty;
            txtBasicAuthPassword.CausesValidation = false;
            txtBasicAuthPassword.ErrorText = string.Empty;

            if (selected == AuthenticationType.Basic)
            {
                gcBasicAuth.Enabled = true;
                gcBasicAuth.Visible = true;

                txtBasicAuthUsername.CausesValidation = txtBasicAuthPassword.CausesValidation = true;
                // Validate runs the two IsNotBlank rules, so the update button is enabled only
                // when both username and password are non-blank.
                btnUpdateBasicAuthHeader.Enabled = dxValidationProviderBasicAuth.Validate();
            }

            // Written for every selection, including the fallback chosen by
            // UpdateDisplayValuesFromSettings.
            AdvancedSettings.AuthenticationType = selected;
        }

        private void btnUpdateBasicAuthHeader_Click(object sender, EventArgs e)
        {
            // The credential is "username:password" encoded as ISO-8859-1, then Base64. For
            // example, "a:b" gives the bytes 61 3A 62 and the string "YTpi". Characters outside
            // Latin-1 are replaced by the encoding's fallback character.
            var encodedValue = Convert.ToBase64String(
                Encoding.GetEncoding("ISO-8859-1").GetBytes($"{txtBasicAuthUsername.Text}:{txtBasicAuthPassword.Text}"));

            // The existing Authorization header is looked up in the grid's list with this form's
            // data objects; resolving a header key throws on null data objects.
            var basicAuthHeader = IntegrationHttpClient.GetAuthorisationHeaderIfPresent(_customHeadersBindingList.ToList(), DataObjects ?? new object[0]);
            // An existing Authorization row is overwritten with the scheme written in upper case,
            // as "BASIC <base64>". A new row gets "Basic <base64>" from the enum name.
            if (basicAuthHeader != null)
            {
                basicAuthHeader.Value = new ParameterisedInputValue($"{AuthenticationType.Basic.ToString().ToUpperInvariant()} {encodedValue}", _defaultDelimiter.DisplayValue);
                // The existing row object was changed directly, so the grid is refreshed to show
                // the new value.
                gcCustomHeaders.RefreshDataSource();
                XtraMessageBox.Show("Updated basic authorisation custom header",
                                    "Updated basic authorisation custom header", MessageBoxButtons.OK);
            }
            else
            {
                // Adding to the BindingList shows the row at once. Like every header, it reaches
                // AdvancedSettings only when Save runs.
                _customHeadersBindingList.Add(new HttpHeaderInput
                {
                    Key = new ParameterisedInputValue("Authorization", _defaultDelimiter.DisplayValue),
                    Value = new ParameterisedInputValue($"{AuthenticationType.Basic} {encodedValue}", _defaultDelimiter.DisplayValue),
                });
                XtraMessageBox.Show("Added basic authorisation custom header",
                                    "Added basic authorisation custom header", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Re-validates on every edit, so the button tracks both fields together.
        /// </summary>
        private void txtBasicAuthUsername_EditValueChanged(object sender, EventArgs e)
        {
            btnUpdateBasicAuthHeader.Enabled = dxValidationProviderBasicAuth.Validate();
        }

        private void txtBasicAuthPassword_EditValueChanged(object sender, EventArgs e)
        {
            btnUpdateBasicAuthHeader.Enabled = dxValidationProviderBasicAuth.Validate();
        }

        private void timeoutSpinEdit_EditValueChanged(object sender, EventArgs e)
        {
            // The cast truncates the decimal, so 30.7 becomes 30. A value beyond the int range
            // throws.
            AdvancedSettings.TimeoutSeconds = (int)timeoutSpinEdit.Value;
        }

        /// <summary>
        /// Makes the selected entry's Settings object the edited one, so later edits go into that
        /// entry until Save posts it.
        /// </summary>
        private void cbeSystemAdminSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbeSystemAdminSettings.SelectedItem is SystemAdminWebServiceSettingsDto rsm)
            {
                AdvancedSettings = rsm.Settings;
                UpdateDisplayValuesFromSettings();
            }
        }

        private void btnSystemAdminDeletedSelectedSetting_Click(object sender, EventArgs e)
        {
            if (cbeSystemAdminSettings.SelectedItem is SystemAdminWebServiceSettingsDto rsm)
            {
                // A default ID marks an entry created with New and never saved, so only saved
                // entries are deleted on the server.
                if (rsm.ID != default)
                {
                    Utils.ServerPostCall<bool>(
                        "SystemAdminWebServiceSettings/DeleteSystemAdminWebServiceSettings",
                        rsm.ID);
                }

                cbeSystemAdminSettings.Properties.Items.Remove(rsm);
                // Clearing the selection fails the type test in the selection handler. The
                // explicit reload below therefore shows the blank settings with details disabled
                // and tabs hidden.
                cbeSystemAdminSettings.SelectedItem = null;
                AdvancedSettings = new AdvancedHttpRequestSettings("");
                UpdateDisplayValuesFromSettings();
            }
        }

        /// <summary>
        /// The new entry exists only in the combo until Save posts it. Selecting it raises the
        /// selection handler, which loads its placeholder URL into the editors.
        /// </summary>
        private void btnSystemAdminSettingsNew_Click(object sender, EventArgs e)
        {
            var newRsmDto = new SystemAdminWebServiceSettingsDto()
                            {
                                Settings = new AdvancedHttpRequestSettings("URL Here"),
                            };

            cbeSystemAdminSettings.Properties.Items.Add(newRsmDto);
            cbeSystemAdminSettings.SelectedItem = newRsmDto;
        }

        /// <summary>
        /// components owns the validation provider, so it is disposed here with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires every event handler used above. The
        /// validation provider is set to Manual mode, so the Basic authentication rules run only
        /// when Validate is called.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule1 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
            DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule2 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
            this.CustomHeaderKeyPepositoryItemParameterTextEdit = new RenveFen.Client.UserControls.RepositoryItemParameterTextEdit();
            this.CustomHeaderValuePepositoryItemParameterTextEdit = new RenveFen.Client.UserControls.RepositoryItemParameterTextEdit();
            this.tnpHeaders = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.lciHeaders = new DevExpress.XtraLayout.LayoutControl();
            this.gcCustomHeaders = new DevExpress.XtraGrid.GridControl();
            this.gridViewCustomHeaders = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.CustomHeaderKeyColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.CustomHeaderValueColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lciGroupHeaders = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciHeadersGrid = new DevExpress.XtraLayout.LayoutControlItem();
            this.tnpAuthorisation = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.lcAuthorisation = new DevExpress.XtraLayout.LayoutControl();
            this.gcBasicAuth = new DevExpress.XtraEditors.GroupControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.lblBasicAuthPassword = new DevExpress.XtraEditors.LabelControl();
            this.lblBasicAuthUsername = new DevExpress.XtraEditors.LabelControl();
            this.txtBasicAuthUsername = new DevExpress.XtraEditors.TextEdit();
            this.btnUpdateBasicAuthHeader = new System.Windows.Forms.Button();
            this.txtBasicAuthPassword = new DevExpress.XtraEditors.TextEdit();
            this.cbeAuthorisationTpe = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lcgAuthorisation = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciAuthorisationHeader = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.tnpRequestDetails = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.lcRequestDetails = new DevExpress.XtraLayout.LayoutControl();
            this.timeoutSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.Urltxt = new RenveFen.Client.UserControls.ParameterTextEdit();
            this.cbeRequestVerb = new DevExpress.XtraEditors.ComboBoxEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciRequestVerb = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciUrl = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciRequestTimeout = new DevExpress.XtraLayout.LayoutControlItem();
            this.AdvHttpSettingsTabPane = new DevExpress.XtraBars.Navigation.TabPane();
            this.tnpResponse = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.recParseResponse = new DevExpress.XtraRichEdit.RichEditControl();
            this.tnpBody = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.lcRequestBody = new DevExpress.XtraLayout.LayoutControl();
            this.RequestBodyParameterTextEdit = new RenveFen.Client.UserControls.ParameterTextEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.LciRequestBody = new DevExpress.XtraLayout.LayoutControlItem();
            this.sbOK = new DevExpress.XtraEditors.SimpleButton();
            this.lcOkayBtn = new DevExpress.XtraLayout.LayoutControl();
            this.pnlSystemAdminSettings = new DevExpress.XtraEditors.PanelControl();
            this.btnSystemAdminDeletedSelectedSetting = new DevExpress.XtraEditors.SimpleButton();
            this.btnSystemAdminSettingsNew = new DevExpress.XtraEditors.SimpleButton();
            this.cbeSystemAdminSettings = new DevExpress.XtraEditors.ComboBoxEdit();
            this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciTabs = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciOK = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciCancel = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciSystemAdminWebServiceSettings = new DevExpress.XtraLayout.LayoutControlItem();
            this.dxValidationProviderBasicAuth = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.CustomHeaderKeyPepositoryItemParameterTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CustomHeaderValuePepositoryItemParameterTextEdit)).BeginInit();
            this.tnpHeaders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lciHeaders)).BeginInit();
            this.lciHeaders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcCustomHeaders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCustomHeaders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroupHeaders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciHeadersGrid)).BeginInit();
            this.tnpAuthorisation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcAuthorisation)).BeginInit();
            this.lcAuthorisation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcBasicAuth)).BeginInit();
            this.gcBasicAuth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBasicAuthUsername.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBasicAuthPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAuthorisationTpe.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgAuthorisation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAuthorisationHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.tnpRequestDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcRequestDetails)).BeginInit();
            this.lcRequestDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Urltxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeRequestVerb.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestVerb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AdvHttpSettingsTabPane)).BeginInit();
            this.AdvHttpSettingsTabPane.SuspendLayout();
            this.tnpResponse.SuspendLayout();
            this.tnpBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcRequestBody)).BeginInit();
            this.lcRequestBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RequestBodyParameterTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LciRequestBody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcOkayBtn)).BeginInit();
            this.lcOkayBtn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSystemAdminSettings)).BeginInit();
            this.pnlSystemAdminSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbeSystemAdminSettings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTabs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOK)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSystemAdminWebServiceSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxValidationProviderBasicAuth)).BeginInit();
            this.SuspendLayout();
            // 
            // CustomHeaderKeyPepositoryItemParameterTextEdit
            // 
            this.CustomHeaderKeyPepositoryItemParameterTextEdit.AllowEmptyValue = true;
            this.CustomHeaderKeyPepositoryItemParameterTextEdit.MultiLine = false;
            this.CustomHeaderKeyPepositoryItemParameterTextEdit.Name = "CustomHeaderKeyPepositoryItemParameterTextEdit";
            this.CustomHeaderKeyPepositoryItemParameterTextEdit.ShowCaretInReadOnly = false;
            // 
            // CustomHeaderValuePepositoryItemParameterTextEdit
            // 
            this.CustomHeaderValuePepositoryItemParameterTextEdit.AllowEmptyValue = true;
            this.CustomHeaderValuePepositoryItemParameterTextEdit.MultiLine = false;
            this.CustomHeaderValuePepositoryItemParameterTextEdit.Name = "CustomHeaderValuePepositoryItemParameterTextEdit";
            this.CustomHeaderValuePepositoryItemParameterTextEdit.ShowCaretInReadOnly = false;
            // 
            // tnpHeaders
            // 
            this.tnpHeaders.Caption = "Custom Headers";
            this.tnpHeaders.Controls.Add(this.lciHeaders);
            this.tnpHeaders.Name = "tnpHeaders";
            this.tnpHeaders.Size = new System.Drawing.Size(658, 357);
            // 
            // lciHeaders
            // 
            this.lciHeaders.Controls.Add(this.gcCustomHeaders);
            this.lciHeaders.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lciHeaders.Location = new System.Drawing.Point(0, 3);
            this.lciHeaders.Name = "lciHeaders";
            this.lciHeaders.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(-998, 177, 650, 400);
            this.lciHeaders.Root = this.lciGroupHeaders;
            this.lciHeaders.Size = new System.Drawing.Size(658, 354);
            this.lciHeaders.TabIndex = 1;
            this.lciHeaders.Text = "layoutControl1";
            // 
            // gcCustomHeaders
            // 
            this.gcCustomHeaders.Location = new System.Drawing.Point(12, 12);
            this.gcCustomHeaders.MainView = this.gridViewCustomHeaders;
            this.gcCustomHeaders.Name = "gcCustomHeaders";
            this.gcCustomHeaders.Size = new System.Drawing.Size(634, 330);
            this.gcCustomHeaders.TabIndex = 0;
            this.gcCustomHeaders.UseEmbeddedNavigator = true;
            this.gcCustomHeaders.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewCustomHeaders});
            // 
            // gridViewCustomHeaders
            // 
            this.gridViewCustomHeaders.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.CustomHeaderKeyColumn,
            this.CustomHeaderValueColumn});
            this.gridViewCustomHeaders.GridControl = this.gcCustomHeaders;
            this.gridViewCustomHeaders.Name = "gridViewCustomHeaders";
            this.gridViewCustomHeaders.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewCustomHeaders.OptionsCustomization.AllowColumnResizing = false;
            this.gridViewCustomHeaders.OptionsCustomization.AllowFilter = false;
            this.gridViewCustomHeaders.OptionsCustomization.AllowGroup = false;
            this.gridViewCustomHeaders.OptionsNavigation.AutoFocusNewRow = true;
            this.gridViewCustomHeaders.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.gridViewCustomHeaders.OptionsView.ShowGroupPanel = false;
            // 
            // CustomHeaderKeyColumn
            // 
            this.CustomHeaderKeyColumn.Caption = "Key";
            this.CustomHeaderKeyColumn.ColumnEdit = this.CustomHeaderKeyPepositoryItemParameterTextEdit;
            this.CustomHeaderKeyColumn.FieldName = "Key";
            this.CustomHeaderKeyColumn.Name = "CustomHeaderKeyColumn";
            this.CustomHeaderKeyColumn.Visible = true;
            this.CustomHeaderKeyColumn.VisibleIndex = 0;
            // 
            // CustomHeaderValueColumn
            // 
            this.CustomHeaderValueColumn.Caption = "Value";
            this.CustomHeaderValueColumn.ColumnEdit = this.CustomHeaderValuePepositoryItemParameterTextEdit;
            this.CustomHeaderValueColumn.FieldName = "Value";
            this.CustomHeaderValueColumn.Name = "CustomHeaderValueColumn";
            this.CustomHeaderValueColumn.Visible = true;
            this.CustomHeaderValueColumn.VisibleIndex = 1;
            // 
            // lciGroupHeaders
            // 
            this.lciGroupHeaders.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.lciGroupHeaders.GroupBordersVisible = false;
            this.lciGroupHeaders.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciHeadersGrid});
            this.lciGroupHeaders.Name = "Root";
            this.lciGroupHeaders.Size = new System.Drawing.Size(658, 354);
            this.lciGroupHeaders.TextVisible = false;
            // 
            // lciHeadersGrid
            // 
            this.lciHeadersGrid.Control = this.gcCustomHeaders;
            this.lciHeadersGrid.Location = new System.Drawing.Point(0, 0);
            this.lciHeadersGrid.Name = "lciHeadersGrid";
            this.lciHeadersGrid.Size = new System.Drawing.Size(638, 334);
            this.lciHeadersGrid.TextSize = new System.Drawing.Size(0, 0);
            this.lciHeadersGrid.TextVisible = false;
            // 
            // tnpAuthorisation
            // 
            this.tnpAuthorisation.Caption = "Authorisation";
            this.tnpAuthorisation.Controls.Add(this.lcAuthorisation);
            this.tnpAuthorisation.Name = "tnpAuthorisation";
            this.tnpAuthorisation.Size = new System.Drawing.Size(658, 357);
            // 
            // lcAuthorisation
            // 
            this.lcAuthorisation.Controls.Add(this.gcBasicAuth);
            this.lcAuthorisation.Controls.Add(this.cbeAuthorisationTpe);
            this.lcAuthorisation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcAuthorisation.Location = new System.Drawing.Point(0, 0);
            this.lcAuthorisation.Name = "lcAuthorisation";
            this.lcAuthorisation.Root = this.lcgAuthorisation;
            this.lcAuthorisation.Size = new System.Drawing.Size(658, 357);
            this.lcAuthorisation.TabIndex = 1;
            this.lcAuthorisation.Text = "lcRequestBody";
            // 
            // gcBasicAuth
            // 
            this.gcBasicAuth.Controls.Add(this.labelControl1);
            this.gcBasicAuth.Controls.Add(this.lblBasicAuthPassword);
            this.gcBasicAuth.Controls.Add(this.lblBasicAuthUsername);
            this.gcBasicAuth.Controls.Add(this.txtBasicAuthUsername);
            this.gcBasicAuth.Controls.Add(this.btnUpdateBasicAuthHeader);
            this.gcBasicAuth.Controls.Add(this.txtBasicAuthPassword);
            this.gcBasicAuth.Location = new System.Drawing.Point(12, 36);
            this.gcBasicAuth.Name = "gcBasicAuth";
            this.gcBasicAuth.Size = new System.Drawing.Size(634, 113);
            this.gcBasicAuth.TabIndex = 8;
            this.gcBasicAuth.Text = "Basic Authorisation:";
            // 
            // labelControl1
            // 
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl1.Enabled = false;
            this.labelControl1.LineLocation = DevExpress.XtraEditors.LineLocation.Top;
            this.labelControl1.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            this.labelControl1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.labelControl1.LineVisible = true;
            this.labelControl1.Location = new System.Drawing.Point(26, 26);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.ShowToolTips = false;
            this.labelControl1.Size = new System.Drawing.Size(624, 16);
            this.labelControl1.TabIndex = 10;
            this.labelControl1.Text = "Enter the Username and Password, then click Update Headers which will insert/update the corresponsing custom header.";
            this.labelControl1.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Information;
            // 
            // lblBasicAuthPassword
            // 
            this.lblBasicAuthPassword.Location = new System.Drawing.Point(0, 81);
            this.lblBasicAuthPassword.Name = "lblBasicAuthPassword";
            this.lblBasicAuthPassword.Size = new System.Drawing.Size(55, 13);
            this.lblBasicAuthPassword.TabIndex = 9;
            this.lblBasicAuthPassword.Text = "Password: ";
            // 
            // lblBasicAuthUsername
            // 
            this.lblBasicAuthUsername.Location = new System.Drawing.Point(0, 55);
            this.lblBasicAuthUsername.Name = "lblBasicAuthUsername";
            this.lblBasicAuthUsername.Size = new System.Drawing.Size(57, 13);
            this.lblBasicAuthUsername.TabIndex = 8;
            this.lblBasicAuthUsername.Text = "Username: ";
            // 
            // txtBasicAuthUsername
            // 
            this.txtBasicAuthUsername.Location = new System.Drawing.Point(138, 48);
            this.txtBasicAuthUsername.Name = "txtBasicAuthUsername";
            this.txtBasicAuthUsername.Size = new System.Drawing.Size(491, 20);
            this.txtBasicAuthUsername.TabIndex = 4;
            conditionValidationRule1.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
            conditionValidationRule1.ErrorText = "Please enter a UserName";
            this.dxValidationProviderBasicAuth.SetValidationRule(this.txtBasicAuthUsername, conditionValidationRule1);
            this.txtBasicAuthUsername.EditValueChanged += new System.EventHandler(this.txtBasicAuthUsername_EditValueChanged);
            // 
            // btnUpdateBasicAuthHeader
            // 
            this.btnUpdateBasicAuthHeader.Location = new System.Drawing.Point(536, 100);
            this.btnUpdateBasicAuthHeader.Name = "btnUpdateBasicAuthHeader";
            this.btnUpdateBasicAuthHeader.Size = new System.Drawing.Size(93, 20);
            this.btnUpdateBasicAuthHeader.TabIndex = 7;
            this.btnUpdateBasicAuthHeader.Text = "Update Headers";
            this.btnUpdateBasicAuthHeader.UseVisualStyleBackColor = true;
            this.btnUpdateBasicAuthHeader.Click += new System.EventHandler(this.btnUpdateBasicAuthHeader_Click);
            // 
            // txtBasicAuthPassword
            // 
            this.txtBasicAuthPassword.Location = new System.Drawing.Point(138, 74);
            this.txtBasicAuthPassword.Name = "txtBasicAuthPassword";
            this.txtBasicAuthPassword.Size = new System.Drawing.Size(491, 20);
            this.txtBasicAuthPassword.TabIndex = 5;
            conditionValidationRule2.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
            conditionValidationRule2.ErrorText = "Please enter a Password";
            this.dxValidationProviderBasicAuth.SetValidationRule(this.txtBasicAuthPassword, conditionValidationRule2);
            this.txtBasicAuthPassword.EditValueChanged += new System.EventHandler(this.txtBasicAuthPassword_EditValueChanged);
            // 
            // cbeAuthorisationTpe
            // 
            this.cbeAuthorisationTpe.Location = new System.Drawing.Point(160, 12);
            this.cbeAuthorisationTpe.Name = "cbeAuthorisationTpe";
            this.cbeAuthorisationTpe.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.cbeAuthorisationTpe.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeAuthorisationTpe.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeAuthorisationTpe.Size = new System.Drawing.Size(486, 20);
            this.cbeAuthorisationTpe.StyleController = this.lcAuthorisation;
            this.cbeAuthorisationTpe.TabIndex = 0;
            this.cbeAuthorisationTpe.SelectedIndexChanged += new System.EventHandler(this.cbeAuthorisationTpe_SelectedIndexChanged);
            // 
            // lcgAuthorisation
            // 
            this.lcgAuthorisation.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.lcgAuthorisation.GroupBordersVisible = false;
            this.lcgAuthorisation.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciAuthorisationHeader,
            this.emptySpaceItem1,
            this.layoutControlItem2});
            this.lcgAuthorisation.Name = "lcgAuthorisation";
            this.lcgAuthorisation.Size = new System.Drawing.Size(658, 357);
            this.lcgAuthorisation.TextVisible = false;
            // 
            // lciAuthorisationHeader
            // 
            this.lciAuthorisationHeader.Control = this.cbeAuthorisationTpe;
            this.lciAuthorisationHeader.Location = new System.Drawing.Point(0, 0);
            this.lciAuthorisationHeader.Name = "lciAuthorisationHeader";
            this.lciAuthorisationHeader.Size = new System.Drawing.Size(638, 24);
            this.lciAuthorisationHeader.Text = "Send Authorisation header: ";
            this.lciAuthorisationHeader.TextSize = new System.Drawing.Size(145, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 141);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(638, 196);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.gcBasicAuth;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(638, 117);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // tnpRequestDetails
            // 
            this.tnpRequestDetails.Caption = "Request Details";
            this.tnpRequestDetails.Controls.Add(this.lcRequestDetails);
            this.tnpRequestDetails.Name = "tnpRequestDetails";
            this.tnpRequestDetails.Size = new System.Drawing.Size(658, 357);
            // 
            // lcRequestDetails
            // 
            this.lcRequestDetails.Controls.Add(this.timeoutSpinEdit);
            this.lcRequestDetails.Controls.Add(this.Urltxt);
            this.lcRequestDetails.Controls.Add(this.cbeRequestVerb);
            this.lcRequestDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcRequestDetails.Location = new System.Drawing.Point(0, 0);
            this.lcRequestDetails.Name = "lcRequestDetails";
            this.lcRequestDetails.Root = this.Root;
            this.lcRequestDetails.Size = new System.Drawing.Size(658, 357);
            this.lcRequestDetails.TabIndex = 0;
            this.lcRequestDetails.Text = "Request Details";
            // 
            // timeoutSpinEdit
            // 
            this.timeoutSpinEdit.EditValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.timeoutSpinEdit.Location = new System.Drawing.Point(174, 63);
            this.timeoutSpinEdit.Name = "timeoutSpinEdit";
            this.timeoutSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.timeoutSpinEdit.Size = new System.Drawing.Size(472, 20);
            this.timeoutSpinEdit.StyleController = this.lcRequestDetails;
            this.timeoutSpinEdit.TabIndex = 7;
            this.timeoutSpinEdit.EditValueChanged += new System.EventHandler(this.timeoutSpinEdit_EditValueChanged);
            // 
            // Urltxt
            // 
            this.Urltxt.AllowEmptyValue = true;
            this.Urltxt.Location = new System.Drawing.Point(174, 12);
            this.Urltxt.Multiline = false;
            this.Urltxt.Name = "Urltxt";
            this.Urltxt.Properties.AllowEmptyValue = true;
            this.Urltxt.Properties.MultiLine = false;
            this.Urltxt.Properties.ShowCaretInReadOnly = false;
            this.Urltxt.Size = new System.Drawing.Size(472, 23);
            this.Urltxt.StyleController = this.lcRequestDetails;
            this.Urltxt.TabIndex = 6;
            this.Urltxt.EditValueChanged += new System.EventHandler(this.Urltxt_EditValueChanged);
            // 
            // cbeRequestVerb
            // 
            this.cbeRequestVerb.Location = new System.Drawing.Point(174, 39);
            this.cbeRequestVerb.Name = "cbeRequestVerb";
            this.cbeRequestVerb.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeRequestVerb.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeRequestVerb.Size = new System.Drawing.Size(472, 20);
            this.cbeRequestVerb.StyleController = this.lcRequestDetails;
            this.cbeRequestVerb.TabIndex = 5;
            this.cbeRequestVerb.SelectedIndexChanged += new System.EventHandler(this.cbeRequestVerb_SelectedIndexChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem2,
            this.lciRequestVerb,
            this.lciUrl,
            this.lciRequestTimeout});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(658, 357);
            this.Root.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 75);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(638, 262);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciRequestVerb
            // 
            this.lciRequestVerb.Control = this.cbeRequestVerb;
            this.lciRequestVerb.Location = new System.Drawing.Point(0, 27);
            this.lciRequestVerb.Name = "lciRequestVerb";
            this.lciRequestVerb.Size = new System.Drawing.Size(638, 24);
            this.lciRequestVerb.Text = "HTTP Request Verb:";
            this.lciRequestVerb.TextSize = new System.Drawing.Size(159, 13);
            // 
            // lciUrl
            // 
            this.lciUrl.Control = this.Urltxt;
            this.lciUrl.Location = new System.Drawing.Point(0, 0);
            this.lciUrl.MaxSize = new System.Drawing.Size(0, 27);
            this.lciUrl.MinSize = new System.Drawing.Size(154, 27);
            this.lciUrl.Name = "lciUrl";
            this.lciUrl.Size = new System.Drawing.Size(638, 27);
            this.lciUrl.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciUrl.Text = "URL:";
            this.lciUrl.TextSize = new System.Drawing.Size(159, 13);
            // 
            // lciRequestTimeout
            // 
            this.lciRequestTimeout.Control = this.timeoutSpinEdit;
            this.lciRequestTimeout.Location = new System.Drawing.Point(0, 51);
            this.lciRequestTimeout.Name = "lciRequestTimeout";
            this.lciRequestTimeout.Size = new System.Drawing.Size(638, 24);
            this.lciRequestTimeout.Text = "Connection Timeout (seconds):";
            this.lciRequestTimeout.TextSize = new System.Drawing.Size(159, 13);
            // 
            // AdvHttpSettingsTabPane
            // 
            this.AdvHttpSettingsTabPane.Controls.Add(this.tnpAuthorisation);
            this.AdvHttpSettingsTabPane.Controls.Add(this.tnpHeaders);
            this.AdvHttpSettingsTabPane.Controls.Add(this.tnpRequestDetails);
            this.AdvHttpSettingsTabPane.Controls.Add(this.tnpResponse);
            this.AdvHttpSettingsTabPane.Controls.Add(this.tnpBody);
            this.AdvHttpSettingsTabPane.Location = new System.Drawing.Point(12, 53);
            this.AdvHttpSettingsTabPane.Name = "AdvHttpSettingsTabPane";
            this.AdvHttpSettingsTabPane.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tnpRequestDetails,
            this.tnpAuthorisation,
            this.tnpHeaders,
            this.tnpBody,
            this.tnpResponse});
            this.AdvHttpSettingsTabPane.RegularSize = new System.Drawing.Size(658, 386);
            this.AdvHttpSettingsTabPane.SelectedPage = this.tnpRequestDetails;
            this.AdvHttpSettingsTabPane.Size = new System.Drawing.Size(658, 386);
            this.AdvHttpSettingsTabPane.TabIndex = 0;
            this.AdvHttpSettingsTabPane.Text = "AdvHttpSettingsTabPane";
            // 
            // tnpResponse
            // 
            this.tnpResponse.Caption = "Parse Response";
            this.tnpResponse.Controls.Add(this.recParseResponse);
            this.tnpResponse.Name = "tnpResponse";
            this.tnpResponse.PageVisible = false;
            this.tnpResponse.Size = new System.Drawing.Size(658, 386);
            // 
            // recParseResponse
            // 
            this.recParseResponse.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            this.recParseResponse.LayoutUnit = DevExpress.XtraRichEdit.DocumentLayoutUnit.Pixel;
            this.recParseResponse.Location = new System.Drawing.Point(14, 15);
            this.recParseResponse.Name = "recParseResponse";
            this.recParseResponse.Size = new System.Drawing.Size(400, 200);
            this.recParseResponse.TabIndex = 0;
            this.recParseResponse.Text = "recParseResponse";
            this.recParseResponse.TextChanged += new System.EventHandler(this.richEditControl1_TextChanged);
            // 
            // tnpBody
            // 
            this.tnpBody.Caption = "Request Body";
            this.tnpBody.Controls.Add(this.lcRequestBody);
            this.tnpBody.Name = "tnpBody";
            this.tnpBody.Size = new System.Drawing.Size(658, 357);
            // 
            // lcRequestBody
            // 
            this.lcRequestBody.Controls.Add(this.RequestBodyParameterTextEdit);
            this.lcRequestBody.Location = new System.Drawing.Point(3, 3);
            this.lcRequestBody.Name = "lcRequestBody";
            this.lcRequestBody.Root = this.layoutControlGroup2;
            this.lcRequestBody.Size = new System.Drawing.Size(651, 390);
            this.lcRequestBody.TabIndex = 0;
            this.lcRequestBody.Text = "lcRequestBody";
            // 
            // RequestBodyParameterTextEdit
            // 
            this.RequestBodyParameterTextEdit.AllowEmptyValue = true;
            this.RequestBodyParameterTextEdit.Location = new System.Drawing.Point(12, 28);
            this.RequestBodyParameterTextEdit.Multiline = false;
            this.RequestBodyParameterTextEdit.Name = "RequestBodyParameterTextEdit";
            this.RequestBodyParameterTextEdit.Properties.AllowEmptyValue = true;
            this.RequestBodyParameterTextEdit.Properties.MultiLine = false;
            this.RequestBodyParameterTextEdit.Properties.ShowCaretInReadOnly = false;
            this.RequestBodyParameterTextEdit.Size = new System.Drawing.Size(627, 350);
            this.RequestBodyParameterTextEdit.StyleController = this.lcRequestBody;
            this.RequestBodyParameterTextEdit.TabIndex = 4;
            this.RequestBodyParameterTextEdit.EditValueChanged += new System.EventHandler(this.RequestBodyParameterTextEdit_EditValueChanged);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.LciRequestBody});
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(651, 390);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // LciRequestBody
            // 
            this.LciRequestBody.Control = this.RequestBodyParameterTextEdit;
            this.LciRequestBody.Location = new System.Drawing.Point(0, 0);
            this.LciRequestBody.Name = "LciRequestBody";
            this.LciRequestBody.Size = new System.Drawing.Size(631, 370);
            this.LciRequestBody.Text = "Request Body";
            this.LciRequestBody.TextLocation = DevExpress.Utils.Locations.Top;
            this.LciRequestBody.TextSize = new System.Drawing.Size(70, 13);
            // 
            // sbOK
            // 
            this.sbOK.Location = new System.Drawing.Point(466, 443);
            this.sbOK.MaximumSize = new System.Drawing.Size(100, 22);
            this.sbOK.MinimumSize = new System.Drawing.Size(100, 22);
            this.sbOK.Name = "sbOK";
            this.sbOK.Size = new System.Drawing.Size(100, 22);
            this.sbOK.StyleController = this.lcOkayBtn;
            this.sbOK.TabIndex = 6;
            this.sbOK.Text = "Save";
            this.sbOK.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lcOkayBtn
            // 
            this.lcOkayBtn.Controls.Add(this.pnlSystemAdminSettings);
            this.lcOkayBtn.Controls.Add(this.sbCancel);
            this.lcOkayBtn.Controls.Add(this.sbOK);
            this.lcOkayBtn.Controls.Add(this.AdvHttpSettingsTabPane);
            this.lcOkayBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcOkayBtn.Location = new System.Drawing.Point(0, 0);
            this.lcOkayBtn.Name = "lcOkayBtn";
            this.lcOkayBtn.Root = this.layoutControlGroup1;
            this.lcOkayBtn.Size = new System.Drawing.Size(682, 477);
            this.lcOkayBtn.TabIndex = 8;
            this.lcOkayBtn.Text = "lcOkayBtn";
            // 
            // pnlSystemAdminSettings
            // 
            this.pnlSystemAdminSettings.Controls.Add(this.btnSystemAdminDeletedSelectedSetting);
            this.pnlSystemAdminSettings.Controls.Add(this.btnSystemAdminSettingsNew);
            this.pnlSystemAdminSettings.Controls.Add(this.cbeSystemAdminSettings);
            this.pnlSystemAdminSettings.Location = new System.Drawing.Point(12, 12);
            this.pnlSystemAdminSettings.Name = "pnlSystemAdminSettings";
            this.pnlSystemAdminSettings.Size = new System.Drawing.Size(658, 37);
            this.pnlSystemAdminSettings.TabIndex = 8;
            // 
            // btnSystemAdminDeletedSelectedSetting
            // 
            this.btnSystemAdminDeletedSelectedSetting.Enabled = false;
            this.btnSystemAdminDeletedSelectedSetting.Location = new System.Drawing.Point(454, 7);
            this.btnSystemAdminDeletedSelectedSetting.Name = "btnSystemAdminDeletedSelectedSetting";
            this.btnSystemAdminDeletedSelectedSetting.Size = new System.Drawing.Size(84, 23);
            this.btnSystemAdminDeletedSelectedSetting.TabIndex = 2;
            this.btnSystemAdminDeletedSelectedSetting.Text = "Delete Selected";
            this.btnSystemAdminDeletedSelectedSetting.Click += new System.EventHandler(this.btnSystemAdminDeletedSelectedSetting_Click);
            // 
            // btnSystemAdminSettingsNew
            // 
            this.btnSystemAdminSettingsNew.Location = new System.Drawing.Point(558, 6);
            this.btnSystemAdminSettingsNew.Name = "btnSystemAdminSettingsNew";
            this.btnSystemAdminSettingsNew.Size = new System.Drawing.Size(75, 23);
            this.btnSystemAdminSettingsNew.TabIndex = 1;
            this.btnSystemAdminSettingsNew.Text = "Create New";
            this.btnSystemAdminSettingsNew.Click += new System.EventHandler(this.btnSystemAdminSettingsNew_Click);
            // 
            // cbeSystemAdminSettings
            // 
            this.cbeSystemAdminSettings.Location = new System.Drawing.Point(5, 9);
            this.cbeSystemAdminSettings.Name = "cbeSystemAdminSettings";
            this.cbeSystemAdminSettings.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeSystemAdminSettings.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeSystemAdminSettings.Size = new System.Drawing.Size(441, 20);
            this.cbeSystemAdminSettings.TabIndex = 0;
            this.cbeSystemAdminSettings.SelectedIndexChanged += new System.EventHandler(this.cbeSystemAdminSettings_SelectedIndexChanged);
            // 
            // sbCancel
            // 
            this.sbCancel.Location = new System.Drawing.Point(570, 443);
            this.sbCancel.MaximumSize = new System.Drawing.Size(100, 22);
            this.sbCancel.MinimumSize = new System.Drawing.Size(100, 22);
            this.sbCancel.Name = "sbCancel";
            this.sbCancel.Size = new System.Drawing.Size(100, 22);
            this.sbCancel.StyleController = this.lcOkayBtn;
            this.sbCancel.TabIndex = 7;
            this.sbCancel.Text = "Cancel";
            this.sbCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciTabs,
            this.lciOK,
            this.lciCancel,
            this.emptySpaceItem3,
            this.lciSystemAdminWebServiceSettings});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(682, 477);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // lciTabs
            // 
            this.lciTabs.Control = this.AdvHttpSettingsTabPane;
            this.lciTabs.Location = new System.Drawing.Point(0, 41);
            this.lciTabs.Name = "lciTabs";
            this.lciTabs.Size = new System.Drawing.Size(662, 390);
            this.lciTabs.TextSize = new System.Drawing.Size(0, 0);
            this.lciTabs.TextVisible = false;
            // 
            // lciOK
            // 
            this.lciOK.Control = this.sbOK;
            this.lciOK.Location = new System.Drawing.Point(454, 431);
            this.lciOK.MaxSize = new System.Drawing.Size(104, 26);
            this.lciOK.MinSize = new System.Drawing.Size(104, 26);
            this.lciOK.Name = "lciOK";
            this.lciOK.Size = new System.Drawing.Size(104, 26);
            this.lciOK.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciOK.TextSize = new System.Drawing.Size(0, 0);
            this.lciOK.TextVisible = false;
            // 
            // lciCancel
            // 
            this.lciCancel.Control = this.sbCancel;
            this.lciCancel.Location = new System.Drawing.Point(558, 431);
            this.lciCancel.MaxSize = new System.Drawing.Size(104, 26);
            this.lciCancel.MinSize = new System.Drawing.Size(104, 26);
            this.lciCancel.Name = "lciCancel";
            this.lciCancel.Size = new System.Drawing.Size(104, 26);
            this.lciCancel.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciCancel.TextSize = new System.Drawing.Size(0, 0);
            this.lciCancel.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 431);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(454, 26);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciSystemAdminWebServiceSettings
            // 
            this.lciSystemAdminWebServiceSettings.Control = this.pnlSystemAdminSettings;
            this.lciSystemAdminWebServiceSettings.Location = new System.Drawing.Point(0, 0);
            this.lciSystemAdminWebServiceSettings.Name = "lciSystemAdminWebServiceSettings";
            this.lciSystemAdminWebServiceSettings.Size = new System.Drawing.Size(662, 41);
            this.lciSystemAdminWebServiceSettings.TextSize = new System.Drawing.Size(0, 0);
            this.lciSystemAdminWebServiceSettings.TextVisible = false;
            // 
            // dxValidationProviderBasicAuth
            // 
            this.dxValidationProviderBasicAuth.ValidationMode = DevExpress.XtraEditors.DXErrorProvider.ValidationMode.Manual;
            // 
            // AdvServiceEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 477);
            this.Controls.Add(this.lcOkayBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.ShowIcon = false;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvServiceEditorForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Advanced HTTP Request Settings:";
            this.Load += new System.EventHandler(this.AdvServiceEditorForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.CustomHeaderKeyPepositoryItemParameterTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CustomHeaderValuePepositoryItemParameterTextEdit)).EndInit();
            this.tnpHeaders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lciHeaders)).EndInit();
            this.lciHeaders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcCustomHeaders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCustomHeaders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroupHeaders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciHeadersGrid)).EndInit();
            this.tnpAuthorisation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lcAuthorisation)).EndInit();
            this.lcAuthorisation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcBasicAuth)).EndInit();
            this.gcBasicAuth.ResumeLayout(false);
            this.gcBasicAuth.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBasicAuthUsername.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBasicAuthPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAuthorisationTpe.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgAuthorisation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAuthorisationHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.tnpRequestDetails.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lcRequestDetails)).EndInit();
            this.lcRequestDetails.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.timeoutSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Urltxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeRequestVerb.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestVerb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUrl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AdvHttpSettingsTabPane)).EndInit();
            this.AdvHttpSettingsTabPane.ResumeLayout(false);
            this.tnpResponse.ResumeLayout(false);
            this.tnpBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lcRequestBody)).EndInit();
            this.lcRequestBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.RequestBodyParameterTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LciRequestBody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcOkayBtn)).EndInit();
            this.lcOkayBtn.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlSystemAdminSettings)).EndInit();
            this.pnlSystemAdminSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbeSystemAdminSettings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTabs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciOK)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSystemAdminWebServiceSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxValidationProviderBasicAuth)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A combo item whose display text comes from ToString, so the combo can show text other
        /// than the wrapped value's own ToString.
        /// </summary>
        private class EnumWrapper<T>
        {
            public EnumWrapper([NotNull] T value, Func<T, string> toStringOverride = null)
            {
                ToStringOverride = toStringOverride;
                Value = value;
            }

            [CanBeNull]
            private Func<T, string> ToStringOverride { get; }

            public T Value { get; }

            public override string ToString()
            {
                // Without an override this falls back to the wrapped value's ToString. With one,
                // as in the auth type list, it returns the override's result, here the member's
                // Description text.
                return ToStringOverride == null ? Value.ToString() : ToStringOverride(Value);
            }
        }

        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(AdvServiceEditorForm));
    }
}
