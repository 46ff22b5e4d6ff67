/*
 * A settings panel and runner for pushing journals to a web service as JSON. It keeps a URL
 * template and a JSON body template, stores them with other HTTP options as JSON settings text,
 * and sends the resolved bodies over HTTP. LoadSettings fills the two editors from saved text, and
 * SaveSettings writes out the shared _httpRequestSettings object. The Advanced Settings button
 * hands that object to an editor form and takes back its replacement. PushJournals reloads the
 * definition's settings, resolves one body per journal and a single URL, checks them and asks for
 * confirmation. It then sends one request per journal inside a blocking wait operation and saves a
 * posting history record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraDialogs;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Exceptionless.DateTimeExtensions;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.Helpers;
using RenveFen.Forms.Integration.WebService;
using RenveFen.Forms.Integration.WebService.Request;
using RenveFen.Framework.Model;
using RenveFen.Helpers;
using RenveFen.Helpers.Integration;
using RenveFen.Helpers.Integration.Parameters;
using RenveFen.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls;
using RenveFen.Utilities;
using RenveFen.Utilities.NewWaitOperation;

namespace RenveFen.Forms.Integration.JournalPosting
{
    public class WebServiceWithJsonBody : JournalPushDestinationsUserControlBase
    {
        /// <summary>
        /// Shared state for the whole control: replaced by LoadSettings and the advanced editor,
        /// read by SaveSettings and PushJournals.
        /// </summary>
        private AdvancedHttpRequestSettings _httpRequestSettings = new AdvancedHttpRequestSettings("");
        /// <summary>
        /// Built anew on each confirmed push, inside the wait operation.
        /// </summary>
        private IntegrationHttpClient _httpClient;

        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry =
            IntegrationSystemParameterRegistry.Instance;

        private IContainer components;
        private LayoutControl layoutControl1;
        private LayoutControlGroup lcgWebServiceJSON;
        private ParameterTextEdit urlParameterTextUserControl;
        private LayoutControlItem lciUrlParameterTextUserControl;
        private ParameterTextEdit jsonParameterTextUserControl;
        private LayoutControlItem lciJsonParameterTextUserControl;
        private SimpleSeparator simpleSeparator1;
        private SimpleButton btnAdvEdit;
        private LayoutControlItem layoutControlItem1;

        public WebServiceWithJsonBody()
        {
            InitializeComponent();
        }

        public override string Title => "Web Service JSON Body";
        public override Image Icon => Resources.webservices_icon_32;

        /// <summary>
        /// The ?? fallbacks give a default settings object and an empty-URL request when the text
        /// is null or holds no advanced settings, so the editors are always given a value.
        /// </summary>
        public override void LoadSettings(string settings)
        {
            try
            {
                var webServiceJournalPushingSettings =
                    JsonConvert.DeserializeObject<WebServiceJournalPushingSettings>(settings ?? "") ??
                    new WebServiceJournalPushingSettings();

                _httpRequestSettings = webServiceJournalPushingSettings?.AdvancedHttpRequestSettings ??
                                       new AdvancedHttpRequestSettings("");

                urlParameterTextUserControl.CurrentValue = _httpRequestSettings.Url;
                jsonParameterTextUserControl.CurrentValue = _httpRequestSettings.Body;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The whole batch of journals is passed to a single PushJournals call rather than one call
        /// per journal.
        /// </summary>
        public override JournalProcessingMode JournalProcessingMode =>
            JournalProcessingMode.ExceuteOnceWithAllJournals;

        /// <summary>
        /// Only _httpRequestSettings is written, so text typed in the editors reaches the saved
        /// settings only after UpdateAdvSettings or the advanced editor has copied it there.
        /// </summary>
        public override string SaveSettings()
        {
            try
            {
                var webServiceJournalPushingSettings = new WebServiceJournalPushingSettings
                {
                    AdvancedHttpRequestSettings = _httpRequestSettings
                };

                return JsonConvert.SerializeObject(webServiceJournalPushingSettings);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only the JSON body editor is checked here; the URL is checked later, in PushJournals.
        /// </summary>
        public override bool IsValid()
        {
            try
            {
                if (!jsonParameterTextUserControl.IsJsonValid())
                {
                    XtraMessageBox.Show("JSON Body is not valid JSON", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                    return false;
                }

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Resolves, checks and confirms the request data, then sends it and shows the outcome;
        /// nothing is sent unless the confirmation screen returns OK.
        /// </summary>
        public override void PushJournals(Form parentForm, JournalPushingDefinition definition,
            IEnumerable<Journal> journals,
            params object[] dataObjects)
        {
            try
            {
                //Set settings locally
                LoadSettings(definition.Settings);

                // The template is read from the editor after LoadSettings refreshed it from
                // definition.Settings, so the definition's stored body is used. Each journal is
                // resolved with the data objects plus that journal appended last; for example,
                // three journals give three JSON strings.
                var journalsJson = journals
                    .Select(journal => _integrationSystemParameterRegistry.ResolveParameters(
                        jsonParameterTextUserControl.CurrentValue, true,
                        dataObjects.Concat(Enumerable.Repeat(journal, 1)).ToArray()))
                    .ToList();

                var jsonBodyStringBuilder = new StringBuilder();
                // The bodies are joined with a blank line between them only for display and
                // history; each body is still sent as its own request.
                jsonBodyStringBuilder.Append(string.Join(Environment.NewLine + Environment.NewLine, journalsJson));

                // Resolved once, with no journal among the data objects, so every request in the
                // batch goes to the same URL.
                var postingUrl =
                    _integrationSystemParameterRegistry.ResolveParameters(urlParameterTextUserControl.CurrentValue,
                        true,
                        dataObjects);

                // Server-side web service settings are fetched and copied, then narrowed to those
                // matching the posting URL so that the HTTP client can apply them.
                var systemAdminWebServiceSettings = Utils.ServerGetCall<List<SystemAdminWebServiceSettings>>(
                        "SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings")
                    .Select(SystemAdminWebServiceSettingsExtensions.CopyFrom)
                    .ToList();

                var systemAdminWebServiceSettingsForUrl = systemAdminWebServiceSettings
                    .GetSystemAdminWebServiceSettingsForURL(postingUrl);

                // Entries are added in pairs: a message, then the text that failed.
                var errorMessages = new List<string>();

                foreach (var json in journalsJson)
                {
                    if (!StringExtensions.IsValidJson(json))
                    {
                        errorMessages.Add("Journal Body is not valid JSON");
                        errorMessages.Add(json);
                    }
                }

                if (!StringExtensions.IsValidURL(postingUrl))
                {
                    errorMessages.Add("URL is not a valid URL");
                    errorMessages.Add(postingUrl);
                }

                // The confirmation screen receives null when no check failed. Sending depends only
                // on that screen returning OK.
                if (!errorMessages.Any())
                {
                    errorMessages = null;
                }

                if (new JournalPushingConfirmationScreen(postingUrl,
                        jsonBodyStringBuilder.ToString(), journals,
                        errorMessages).ShowDialog(this) == DialogResult.OK)
                {
                    // Declared outside the lambda so the result screen can read them after the
                    // wait operation ends.
                    var responses = new List<HttpResponseMessage>();
                    Exception pushingException = null;

                    // Exceptions inside this work are stored in pushingException rather than
                    // thrown, so the outcome is reported afterwards.
                    WaitOperationManager.Instance.StartBlockingWaitOperation(parentForm,
                        new IndeterminateWaitOperationTask("Pushing journals...", string.Empty),
                        (controller) =>
                        {
                            try
                            {
                                _httpClient = new IntegrationHttpClient(_httpRequestSettings,
                                    systemAdminWebServiceSettingsForUrl,
                                    dataObjects);

                                string response = string.Empty;

                                foreach (var jsonBody in journalsJson)
                                {
                                    // A new request per journal, all with the configured verb and
                                    // the single resolved URL.
                                    var requestMessage = new HttpRequestMessage(
                                        new HttpMethod(_httpRequestSettings.HttpMethodVerb), postingUrl);

                                    // A body is attached only for POST or PUT; with any other
                                    // verb, such as GET, each journal still produces a request,
                                    // but one with no content.
                                    if (_httpRequestSettings.HttpMethodVerb == HttpMethod.Post.ToString() ||
                                        _httpRequestSettings.HttpMethodVerb == HttpMethod.Put.ToString())
                                    {
                                        var httpContent = new StringContent(jsonBody, Encoding.UTF8,
                                            "application/json");
                                        // Clearing the charset leaves the Content-Type header as
                                        // application/json with no charset parameter.
                                        httpContent.Headers.ContentType.CharSet = String.Empty;

                                        requestMessage.Content = httpContent;
                                        _httpClient.DefaultRequestHeaders.Accept.Add(
                                            new MediaTypeWithQualityHeaderValue("application/json"));
                                    }

                                    // Blocks this worker until the reply arrives, so requests go
                                    // out one at a time in journal order.
                                    var responseResult = _httpClient.SendAsync(requestMessage)
                                        .Result;

                                    // Response bodies are concatenated in order with no separator;
                                    // this combined text becomes the history record's response
                                    // data.
                                    response = response + responseResult.Content.ReadAsStringAsync()
                                        .Result;

                                    // Every response is kept whatever its status code, because
                                    // none is checked here.
                                    responses.Add(responseResult);
                                }

                                //Save Posting History
                                Utils.ServerPostCall<string>("JournalPushing/SaveJournalPushingHistory",
                                    new JournalPushingHistory
                                    {
                                        JournalPushingDefinitionID = definition.ID,
                                        PushedData = jsonBodyStringBuilder.ToString(),
                                        ResponseData = response ?? "No Response",
                                        PushedSettings = definition.Settings
                                    });
                            }
                            catch (Exception exception)
                            {
                                // An exception from any request or from the history call ends the
                                // work. Later journals are then not sent, and no history is saved.
                                pushingException = exception;
                            }
                        }
                    );

                    // The result screen shows either the error message or the collected responses,
                    // never both.
                    if (pushingException != null)
                    {
                        new JournalPushingResultScreen(postingUrl, pushingException.Message).ShowDialog();
                    }
                    else
                    {
                        new JournalPushingResultScreen(postingUrl, responses).ShowDialog();
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the editor text into the shared settings object so that SaveSettings and the
        /// advanced editor see the current URL and body.
        /// </summary>
        public void UpdateAdvSettings()
        {
            try
            {
                _httpRequestSettings.Url = urlParameterTextUserControl.CurrentValue;
                _httpRequestSettings.Body = jsonParameterTextUserControl.CurrentValue;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Syncs the editors first so the advanced form opens with the current text. Data objects
        /// come from the host form when it implements IIntegrationDataObjectProvider; otherwise
        /// null is passed. On OK the whole settings object is replaced, the editors are refreshed,
        /// and listeners are told that parameters changed.
        /// </summary>
        private void btnAdvEdit_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateAdvSettings();

                var dataObjectProvider = FindForm() as IIntegrationDataObjectProvider;

                var form = new AdvServiceEditorForm(dataObjectProvider?.DataObjects, _httpRequestSettings,
                    false, true, true, true, true, true, true, true);

                form.ShowDialog();

                if (form.DialogResult == DialogResult.OK)
                {
                    _httpRequestSettings = form.AdvancedSettings;
                    urlParameterTextUserControl.CurrentValue = _httpRequestSettings.Url;
                    jsonParameterTextUserControl.CurrentValue = _httpRequestSettings.Body;

                    OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Releases designer components along with the base control's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the Advanced Settings button across the top, then the URL editor, a
        /// separator, and the multiline JSON editor taking the remaining height.
        /// </summary>
        private void InitializeComponent()
        {
            layoutControl1 = new LayoutControl();
            jsonParameterTextUserControl = new ParameterTextEdit();
            urlParameterTextUserControl = new ParameterTextEdit();
            btnAdvEdit = new SimpleButton();
            lcgWebServiceJSON = new LayoutControlGroup();
            lciUrlParameterTextUserControl = new LayoutControlItem();
            lciJsonParameterTextUserControl = new LayoutControlItem();
            simpleSeparator1 = new SimpleSeparator();
            layoutControlItem1 = new LayoutControlItem();
            ((ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((ISupportInitialize)jsonParameterTextUserControl.Properties).BeginInit();
            ((ISupportInitialize)urlParameterTextUserControl.Properties).BeginInit();
            ((ISupportInitialize)lcgWebServiceJSON).BeginInit();
            ((ISupportInitialize)lciUrlParameterTextUserControl).BeginInit();
            ((ISupportInitialize)lciJsonParameterTextUserControl).BeginInit();
            ((ISupportInitialize)simpleSeparator1).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            SuspendLayout();
            // 
            // layoutControl1
            // 
            layoutControl1.Controls.Add(jsonParameterTextUserControl);
            layoutControl1.Controls.Add(urlParameterTextUserControl);
            layoutControl1.Controls.Add(btnAdvEdit);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize =
                new Rectangle(1270, 139, 650, 400);
            layoutControl1.Root = lcgWebServiceJSON;
            layoutControl1.Size = new Size(861, 595);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // jsonParameterTextUserControl
            // 
            jsonParameterTextUserControl.AllowEmptyValue = true;
            jsonParameterTextUserControl.Location = new Point(2, 174);
            jsonParameterTextUserControl.Multiline = false;
            jsonParameterTextUserControl.Name = "jsonParameterTextUserControl";
            jsonParameterTextUserControl.Properties.AllowEmptyValue = true;
            jsonParameterTextUserControl.Properties.MultiLine = true;
            jsonParameterTextUserControl.Properties.OptionsVerticalScrollbar.Visibility =
                DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Visible;
            jsonParameterTextUserControl.Size = new Size(857, 419);
            jsonParameterTextUserControl.StyleController = layoutControl1;
            jsonParameterTextUserControl.TabIndex = 5;
            // 
            // urlParameterTextUserControl
            // 
            urlParameterTextUserControl.AllowEmptyValue = true;
            urlParameterTextUserControl.Location = new Point(2, 44);
            urlParameterTextUserControl.Multiline = false;
            urlParameterTextUserControl.Name = "urlParameterTextUserControl";
            urlParameterTextUserControl.Properties.AllowEmptyValue = true;
            urlParameterTextUserControl.Properties.MultiLine = false;
            urlParameterTextUserControl.Size = new Size(857, 109);
            urlParameterTextUserControl.StyleController = layoutControl1;
            urlParameterTextUserControl.TabIndex = 4;
            // 
            // btnAdvEdit
            // 
            btnAdvEdit.Location = new Point(2, 2);
            btnAdvEdit.Margin = new Padding(2);
            btnAdvEdit.Name = "btnAdvEdit";
            btnAdvEdit.Size = new Size(857, 22);
            btnAdvEdit.StyleController = layoutControl1;
            btnAdvEdit.TabIndex = 33;
            btnAdvEdit.Text = "Advanced Settings...";
            btnAdvEdit.Click += new EventHandler(btnAdvEdit_Click);
            // 
            // lcgWebServiceJSON
            // 
            lcgWebServiceJSON.GroupBordersVisible = false;
            lcgWebServiceJSON.Items.AddRange(new BaseLayoutItem[]
            {
                lciUrlParameterTextUserControl,
                lciJsonParameterTextUserControl,
                simpleSeparator1,
                layoutControlItem1
            });
            lcgWebServiceJSON.Name = "Root";
            lcgWebServiceJSON.Size = new Size(861, 595);
            lcgWebServiceJSON.TextVisible = false;
            // 
            // lciUrlParameterTextUserControl
            // 
            lciUrlParameterTextUserControl.Control = urlParameterTextUserControl;
            lciUrlParameterTextUserControl.Location = new Point(0, 26);
            lciUrlParameterTextUserControl.Name = "lciUrlParameterTextUserControl";
            lciUrlParameterTextUserControl.Size = new Size(861, 129);
            lciUrlParameterTextUserControl.Text = "URL: ";
            lciUrlParameterTextUserControl.TextLocation = Locations.Top;
            lciUrlParameterTextUserControl.TextSize = new Size(58, 13);
            // 
            // lciJsonParameterTextUserControl
            // 
            lciJsonParameterTextUserControl.Control = jsonParameterTextUserControl;
            lciJsonParameterTextUserControl.Location = new Point(0, 156);
            lciJsonParameterTextUserControl.Name = "lciJsonParameterTextUserControl";
            lciJsonParameterTextUserControl.Size = new Size(861, 439);
            lciJsonParameterTextUserControl.Text = "JSON Body:";
            lciJsonParameterTextUserControl.TextLocation = Locations.Top;
            lciJsonParameterTextUserControl.TextSize = new Size(58, 13);
            // 
            // simpleSeparator1
            // 
            simpleSeparator1.AllowHotTrack = false;
            simpleSeparator1.Location = new Point(0, 155);
            simpleSeparator1.Name = "simpleSeparator1";
            simpleSeparator1.Size = new Size(861, 1);
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = btnAdvEdit;
            layoutControlItem1.ControlAlignment = ContentAlignment.TopLeft;
            layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            layoutControlItem1.Location = new Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new Size(861, 26);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // WebServiceWithJsonBody
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(layoutControl1);
            Name = "WebServiceWithJsonBody";
            Size = new Size(861, 595);
            ((ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((ISupportInitialize)jsonParameterTextUserControl.Properties).EndInit();
            ((ISupportInitialize)urlParameterTextUserControl.Properties).EndInit();
            ((ISupportInitialize)lcgWebServiceJSON).EndInit();
            ((ISupportInitialize)lciUrlParameterTextUserControl).EndInit();
            ((ISupportInitialize)lciJsonParameterTextUserControl).EndInit();
            ((ISupportInitialize)simpleSeparator1).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            ResumeLayout(false);
        }
    }
}
