/*
 * Provides a WinForms data source control that calls a JSON HTTP endpoint and returns the reply as
 * a DataTable. The URL is typed into a parameter text box and copied into an
 * AdvancedHttpRequestSettings object. The advanced editor dialog edits that object, and
 * LoadSettings and SaveSettings round-trip it as JSON. GetData resolves parameters in the URL and
 * body, builds an IntegrationHttpClient with server-side settings selected by URL, sends the
 * request synchronously, and passes the reply text to Tabulate. Because the text box holds the
 * current URL, UpdateAdvSettings runs before the settings are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Client.Properties;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#pragma warning disable IDE1006 // Naming Styles

namespace RenveFen.Client.Forms.Integration.DataSources
{
	public class WebServiceDataSource : DataSourceUserControlBase
	{
		/// <summary>
		/// Starts with an empty URL so saving or opening the editor works before LoadSettings is
		/// ever called.
		/// </summary>
		private AdvancedHttpRequestSettings _httpRequestSettings = new AdvancedHttpRequestSettings("");
		/// <summary>
		/// Replaced by a new client on every GetData call.
		/// </summary>
		private IntegrationHttpClient _httpClient = null!;
		private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;
		private AdvServiceEditorForm _form = null!;

		public WebServiceDataSource()
		{
			InitializeComponent();
		}

		private void btnAdvEdit_Click(object sender, EventArgs e)
		{
			// Syncs the typed URL first so the dialog opens with what the user sees rather than an
			// older URL.
			UpdateAdvSettings();
			var dataObjectProvider = this.FindForm() as IIntegrationDataObjectProvider;
			_form = new AdvServiceEditorForm(dataObjectProvider?.DataObjects, _httpRequestSettings, false, true, true, true, true, true, true, true);
			_form.ShowDialog();
			if (_form.DialogResult == DialogResult.OK)
			{
				// Only on OK are the edited settings adopted and their URL pushed back into the
				// text box; cancelling leaves both unchanged.
				_httpRequestSettings = _form.AdvancedSettings;
				UrlParametertxt.CurrentValue = _httpRequestSettings.Url;
				OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
			}
		}

		public override string DataSourceSummaryTitle
		{
			get
			{
				return "JSON Web service";
			}
		}

		public override string Title
		{
			get
			{
				return DataSourceSummaryTitle;
			}
		}

		public override Image Icon
		{
			get
			{
				return Resources.webservices_icon_32;
			}
		}

		public override void LoadSettings(string settings)
		{
			var webServiceSettings = JsonConvert.DeserializeObject<WebServiceSettings>(settings);
			// When the saved JSON has no advanced settings, the box gets an empty value using the
			// first registered delimiter and the settings fall back to an empty URL.
			UrlParametertxt.CurrentValue = webServiceSettings.AdvancedHttpRequestSettings != null
				? webServiceSettings.AdvancedHttpRequestSettings.Url
				: new ParameterisedInputValue(string.Empty, _integrationSystemParameterRegistry.RegisteredParameterDelimiters.First().DisplayValue);
			_httpRequestSettings = webServiceSettings.AdvancedHttpRequestSettings ?? new AdvancedHttpRequestSettings("");
		}

		public override string SaveSettings()
		{
			// Syncs the text box into the settings before serializing so unsaved typing is kept.
			UpdateAdvSettings();
			var webServiceSettings = new WebServiceSettings
			{
				AdvancedHttpRequestSettings = this._httpRequestSettings
			};
			var settings = JsonConvert.SerializeObject(webServiceSettings);
			return settings;
		}

		public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
		{
			var url = _integrationSystemParameterRegistry.ResolveParameters(UrlParametertxt.CurrentValue, true, (this.ParentForm as IIntegrationDataObjectProvider)?.DataObjects);
			// Constructing a Uri throws UriFormatException for a malformed resolved URL, so
			// nothing is sent.
			_ = new Uri(url);
			UpdateAdvSettings();
			var dataObjectProvider = this.FindForm() as IIntegrationDataObjectProvider;

			// Loads every admin web service setting from the server, copies each, and passes the
			// list with the resolved URL to GetSystemAdminWebServiceSettingsForURL.
			var sysSetting = Utils.ServerGetCall<List<SystemAdminWebServiceSettings>>
				("SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings", null)
				.Select(c => c.CopyFrom()).ToList()
				.GetSystemAdminWebServiceSettingsForURL(_integrationSystemParameterRegistry.ResolveParameters(_httpRequestSettings.Url, true, dataObjectProvider));
			_httpClient = new IntegrationHttpClient(_httpRequestSettings, sysSetting, dataObjectProvider);
			var httpRequestMessage = new HttpRequestMessage(new HttpMethod(_httpRequestSettings.HttpMethodVerb), url);
			// Only POST and PUT carry a body; the verb string must equal "POST" or "PUT" exactly.
			if ((_httpRequestSettings.HttpMethodVerb == HttpMethod.Post.ToString()) || (_httpRequestSettings.HttpMethodVerb == HttpMethod.Put.ToString()))
			{
				var httpContent = new StringContent(_integrationSystemParameterRegistry.ResolveParameters(_httpRequestSettings.Body, true, (this.FindForm() as IIntegrationDataObjectProvider)?.DataObjects) ?? "", System.Text.Encoding.UTF8, "application/json");
				// Clearing CharSet drops the "; charset=utf-8" suffix, leaving the header as plain
				// application/json.
				httpContent.Headers.ContentType!.CharSet = string.Empty;
				httpRequestMessage.Content = httpContent;
				_httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			}
			// Blocks the calling thread until the reply arrives. On failure the reply body goes
			// into the message, as in "The response status code 404 does not indicate success...".
			var response = _httpClient.SendAsync(httpRequestMessage).Result;
			if (!response.IsSuccessStatusCode)
			{
				var statusCode = response.StatusCode;
				var content = response.Content.ReadAsStringAsync().Result;
				throw new Exception($"The response status code {(int)statusCode} does not indicate success, with status code reason '{response.ReasonPhrase}' and returned message '{content}'");
			}
			var dataTable = Tabulate(response.Content.ReadAsStringAsync().Result);
			return dataTable;
		}

		/// <summary>
		/// Parses a top-level array directly. After any exception it parses an object and takes the
		/// first array among its descendants in document order, so {"meta":{},"items":[{"a":1}]}
		/// gives one row with column a. With no array, it converts the whole object.
		/// </summary>
		public static DataTable Tabulate(string json)
		{
			try
			{
				JArray.Parse(json);
				var result = JsonConvert.DeserializeObject<DataTable>(json);
				return result;
			}
			catch (Exception)
			{
				var jsonObject = JObject.Parse(json);
				var innerArrayContainingData = jsonObject.Descendants().FirstOrDefault(d => d is JArray);
				if (innerArrayContainingData == null)
				{
					var result = JsonConvert.DeserializeObject<DataTable>(jsonObject.ToString());
					return result;
				}
				var resultTable = JsonConvert.DeserializeObject<DataTable>(innerArrayContainingData.ToString());
				return resultTable;
			}
		}

		/// <summary>
		/// Copies the text box value into the settings; callers run it before reading or saving
		/// _httpRequestSettings.
		/// </summary>
		public void UpdateAdvSettings()
		{
			_httpRequestSettings.Url = UrlParametertxt.CurrentValue;
		}

		/// <summary>
		/// Leaving the URL box tells listeners the parameters may have changed, the same as
		/// accepting the dialog.
		/// </summary>
		private void UrlParametertxt_Leave(object sender, EventArgs e)
		{
			OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
		}

		protected override void Dispose(bool disposing)
		{
			// Frees designer components only on an explicit dispose, not from a finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			lcSourceWebService = new DevExpress.XtraLayout.LayoutControl();
			UrlParametertxt = new UserControls.ParameterTextEdit();
			btnAdvEdit = new DevExpress.XtraEditors.SimpleButton();
			layoutControlGroup6 = new DevExpress.XtraLayout.LayoutControlGroup();
			layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			lciUrl = new DevExpress.XtraLayout.LayoutControlItem();
			emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			((System.ComponentModel.ISupportInitialize)lcSourceWebService).BeginInit();
			lcSourceWebService.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)UrlParametertxt.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)layoutControlGroup6).BeginInit();
			((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciUrl).BeginInit();
			((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
			SuspendLayout();
			lcSourceWebService.Controls.Add(UrlParametertxt);
			lcSourceWebService.Controls.Add(btnAdvEdit);
			lcSourceWebService.Dock = DockStyle.Fill;
			lcSourceWebService.Location = new Point(0, 0);
			lcSourceWebService.Name = "lcSourceWebService";
			lcSourceWebService.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(760, 191, 650, 400);
			lcSourceWebService.Root = layoutControlGroup6;
			lcSourceWebService.Size = new Size(713, 483);
			lcSourceWebService.TabIndex = 1;
			lcSourceWebService.Text = "layoutControl4";
			// 
			// UrlParametertxt
			// 
			UrlParametertxt.AllowEmptyValue = true;
			UrlParametertxt.Location = new Point(12, 54);
			UrlParametertxt.Multiline = false;
			UrlParametertxt.Name = "UrlParametertxt";
			UrlParametertxt.Properties.AllowEmptyValue = true;
			UrlParametertxt.Properties.MultiLine = false;
			UrlParametertxt.Size = new Size(689, 47);
			UrlParametertxt.StyleController = lcSourceWebService;
			UrlParametertxt.TabIndex = 34;
			UrlParametertxt.Leave += UrlParametertxt_Leave;
			// 
			// btnAdvEdit
			// 
			btnAdvEdit.Location = new Point(12, 12);
			btnAdvEdit.Margin = new Padding(2);
			btnAdvEdit.Name = "btnAdvEdit";
			btnAdvEdit.Size = new Size(689, 22);
			btnAdvEdit.StyleController = lcSourceWebService;
			btnAdvEdit.TabIndex = 33;
			btnAdvEdit.Text = "Advanced Settings...";
			btnAdvEdit.Click += btnAdvEdit_Click;
			// 
			// layoutControlGroup6
			// 
			layoutControlGroup6.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			layoutControlGroup6.GroupBordersVisible = false;
			layoutControlGroup6.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1, lciUrl, emptySpaceItem1 });
			layoutControlGroup6.Name = "Root";
			layoutControlGroup6.Size = new Size(713, 483);
			layoutControlGroup6.TextVisible = false;
			// 
			// layoutControlItem1
			// 
			layoutControlItem1.Control = btnAdvEdit;
			layoutControlItem1.Location = new Point(0, 0);
			layoutControlItem1.Name = "layoutControlItem1";
			layoutControlItem1.Size = new Size(693, 26);
			layoutControlItem1.TextSize = new Size(0, 0);
			layoutControlItem1.TextVisible = false;
			// 
			// lciUrl
			// 
			lciUrl.Control = UrlParametertxt;
			lciUrl.Location = new Point(0, 26);
			lciUrl.Name = "lciUrl";
			lciUrl.Size = new Size(693, 67);
			lciUrl.Text = "URL:";
			lciUrl.TextLocation = DevExpress.Utils.Locations.Top;
			lciUrl.TextSize = new Size(23, 13);
			// 
			// emptySpaceItem1
			// 
			emptySpaceItem1.AllowHotTrack = false;
			emptySpaceItem1.Location = new Point(0, 93);
			emptySpaceItem1.Name = "emptySpaceItem1";
			emptySpaceItem1.Size = new Size(693, 370);
			emptySpaceItem1.TextSize = new Size(0, 0);
			// 
			// WebServiceDataSource
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(lcSourceWebService);
			Name = "WebServiceDataSource";
			Size = new Size(713, 483);
			((System.ComponentModel.ISupportInitialize)lcSourceWebService).EndInit();
			lcSourceWebService.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)UrlParametertxt.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)layoutControlGroup6).EndInit();
			((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
			((System.ComponentModel.ISupportInitialize)lciUrl).EndInit();
			((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
			ResumeLayout(false);
		}

		#endregion Component Designer generated code

		private System.ComponentModel.IContainer components = null!;
		private DevExpress.XtraLayout.LayoutControl lcSourceWebService;
		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup6;
		private DevExpress.XtraEditors.SimpleButton btnAdvEdit;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		/// <summary>
		/// Holds the URL that UpdateAdvSettings copies into the request settings.
		/// </summary>
		private UserControls.ParameterTextEdit UrlParametertxt;
		private DevExpress.XtraLayout.LayoutControlItem lciUrl;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
	}
}
#pragma warning restore IDE1006 // Naming Styles
