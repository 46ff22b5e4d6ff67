/*
 * Pushes journals to a web service using a URL template and a JSON body template, sending one HTTP
 * request per journal. `_httpRequestSettings` is the shared state: `LoadSettings` fills it from
 * JSON and mirrors its `Url` and `Body` into the two text controls, and `SaveSettings` serializes
 * it back. Typed control text reaches it only when `UpdateAdvSettings` runs, which the
 * advanced-settings button does before opening its editor. `PushJournals` reloads the saved
 * settings, resolves and validates the templates, and asks the user to confirm. It then sends
 * inside a blocking wait operation, records history on the server and shows a result screen.
 */
#region Using Directives

using DevExpress.XtraEditors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Client.Properties;
using RenveFen.Data.DataIntegration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Data.Helpers;
using RenveFen.Client.Forms.Integration.DataSources;
using JournalPushingHistory = RenveFen.Data.DataIntegration.JournalPushingHistory;
using JournalPushingDefinition = RenveFen.Data.DataIntegration.JournalPushingDefinition;

#endregion

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    public partial class WebServiceWithJsonBody : JournalPushDestinationsUserControlBase
    {
        /// <summary>
        /// Starts with empty settings so the button handler and `SaveSettings` have an object to
        /// work on before any `LoadSettings` call.
        /// </summary>
        private AdvancedHttpRequestSettings _httpRequestSettings = new AdvancedHttpRequestSettings("");
        /// <summary>
        /// Replaced with a new client on every push, built from the settings in force at that
        /// moment.
        /// </summary>
        private IntegrationHttpClient _httpClient;
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

        public WebServiceWithJsonBody()
        {
            InitializeComponent();
        }

        public override string Title => "Web Service JSON Body";

        public override Image Icon => Resources.webservices_icon_32;

        public override void LoadSettings(string settings)
        {
            // A null argument becomes an empty string, and a null deserialization result falls
            // back to default settings, so later steps never see a null settings wrapper.
            var journalPushingSettings = JsonConvert.DeserializeObject<WebServiceJournalPushingSettings>(settings ?? "") ?? new WebServiceJournalPushingSettings();
            _httpRequestSettings = journalPushingSettings?.AdvancedHttpRequestSettings ?? new AdvancedHttpRequestSettings("");
            urlParameterTextUserControl.CurrentValue = _httpRequestSettings.Url;
            jsonParameterTextUserControl.CurrentValue = _httpRequestSettings.Body;
        }

        /// <summary>
        /// The host passes every journal to one `PushJournals` call rather than calling once per
        /// journal.
        /// </summary>
        public override JournalProcessingMode JournalProcessingMode => JournalProcessingMode.ExceuteOnceWithAllJournals;

        public override string SaveSettings()
        {
            return JsonConvert.SerializeObject(new WebServiceJournalPushingSettings
            {
                AdvancedHttpRequestSettings = _httpRequestSettings
            });
        }

        public override bool IsValid()
        {
            if (!jsonParameterTextUserControl.IsJsonValid())
            {
                XtraMessageBox.Show("JSON Body is not valid JSON", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        public override void PushJournals(Form parentForm, JournalPushingDefinition definition, IEnumerable<Journal> journals,
            params object[] dataObjects)
        {
            // Reloads from the stored definition, so a push uses the saved settings and not
            // unsaved edits in the controls.
            LoadSettings(definition.Settings);

            // Each journal is appended after the shared data objects so its own values resolve
            // into the body template. For example, three journals yield three separate JSON
            // strings.
            var journalsJson = journals.Select(journal => _integrationSystemParameterRegistry.ResolveParameters(jsonParameterTextUserControl.CurrentValue,
                true,
                dataObjects.Concat(Enumerable.Repeat(journal, 1)).ToArray())).ToList();
            var jsonBodyStringBuilder = new StringBuilder();
            // The blank-line join is used only for the confirmation screen and the saved history;
            // the requests still send each string on its own.
            jsonBodyStringBuilder.Append(string.Join((Environment.NewLine + Environment.NewLine), journalsJson));
            // The URL is resolved once from the shared data objects only, so every journal request
            // goes to the same URL.
            var postingUrl = _integrationSystemParameterRegistry.ResolveParameters(urlParameterTextUserControl.CurrentValue, true, dataObjects);
            var systemAdminWebServiceSettings = Utils.ServerGetCall<List<SystemAdminWebServiceSettings>>("SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings", null).Select(c => c.CopyFrom()).ToList();
            // Picks the server-side web service settings that apply to this URL; they are handed
            // to the HTTP client below.
            var systemAdminWebServiceSettingsForUrl = systemAdminWebServiceSettings.GetSystemAdminWebServiceSettingsForURL(postingUrl);

            List<string> validationErrors = new List<string>();

            // Each invalid body is reported with its resolved text so the user can see which
            // journal failed.
            foreach (var journalJson in journalsJson)
            {
                if (!journalJson.IsValidJson())
                {
                    validationErrors.Add("Journal Body is not valid JSON");
                    validationErrors.Add(journalJson);
                }
            }

            if (!postingUrl.IsValidURL())
            {
                validationErrors.Add("URL is not a valid URL");
                validationErrors.Add(postingUrl);
            }

            // An empty list is turned into null before it reaches the confirmation screen.
            if (!validationErrors.Any())
            {
                validationErrors = null;
            }
            var confirmationScreen =
                new JournalPushingConfirmationScreen(postingUrl, jsonBodyStringBuilder.ToString(), journals, validationErrors);
            // Any result other than OK returns before anything is sent or recorded.
            if (confirmationScreen.ShowDialog(this) != DialogResult.OK)
                return;

            var responses = new List<HttpResponseMessage>();
            Exception pushingException = null;

            // The lambda stores any exception instead of letting it escape, so the result screen
            // below can report it.
            WaitOperationManager.Instance.StartBlockingWaitOperation(parentForm,
                new IndeterminateWaitOperationTask("Pushing journals...", string.Empty),
                controller =>
                {
                    try
                    {
                        _httpClient = new IntegrationHttpClient(_httpRequestSettings, systemAdminWebServiceSettingsForUrl, dataObjects);

                        var journalResponses = string.Empty;

                        foreach (var journalJson in journalsJson)
                        {
                            // The verb comes from the settings; only POST and PUT get a body and a
                            // JSON Accept header.
                            var request = new HttpRequestMessage(new HttpMethod(_httpRequestSettings.HttpMethodVerb), postingUrl);
                            if (_httpRequestSettings.HttpMethodVerb == HttpMethod.Post.ToString() ||
                                _httpRequestSettings.HttpMethodVerb == HttpMethod.Put.ToString())
                            {
                                var content = new StringContent(journalJson, Encoding.UTF8, "application/json");
                                //This is a workaround for sevice clients that do not understand utf-8 as a content-type specification
                                content.Headers.ContentType.CharSet = string.Empty;
                                request.Content = content;
                                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            }
                            // Blocks on each send in turn; response bodies are concatenated with
                            // no separator into the history text.
                            var response = _httpClient.SendAsync(request).Result;
                            journalResponses += response.Content.ReadAsStringAsync().Result;
                            responses.Add(response);
                        }

                        // History is saved only after every request has completed; an exception in
                        // any send skips this call and goes to the catch.
                        Utils.ServerPostCall<string>("JournalPushing/SaveJournalPushingHistory", new JournalPushingHistory
                        {
                            JournalPushingDefinitionID = definition.ID,
                            PushedData = jsonBodyStringBuilder.ToString(),
                            ResponseData = (journalResponses ?? "No Response"),
                            PushedSettings = definition.Settings
                        });
                    }
                    catch (Exception e)
                    {
                        pushingException = e;
                    }
                });

            // Show results
            if (pushingException != null)
            {
                // On failure only the exception message is shown, even if some requests had
                // already succeeded.
                new JournalPushingResultScreen(postingUrl, pushingException.Message).ShowDialog();
            }
            else
            {
                new JournalPushingResultScreen(postingUrl, responses).ShowDialog();
            }
        }

        /// <summary>
        /// Copies the control text into the shared settings so the editor and `SaveSettings` see
        /// the current values.
        /// </summary>
        public void UpdateAdvSettings()
        {
            _httpRequestSettings.Url = urlParameterTextUserControl.CurrentValue;
            _httpRequestSettings.Body = jsonParameterTextUserControl.CurrentValue;
        }

        private void btnAdvEdit_Click(object sender, EventArgs e)
        {
            UpdateAdvSettings();
            // Data objects come from the hosting form when it implements
            // `IIntegrationDataObjectProvider`; otherwise null is passed.
            var advEditor = new AdvServiceEditorForm(((this.FindForm() as IIntegrationDataObjectProvider)?.DataObjects), _httpRequestSettings, false, true, true, true, true, true, true, true);
            advEditor.ShowDialog();

            // On OK the edited settings replace the current ones, the controls are refreshed and
            // listeners are told the parameters changed; a cancel leaves everything as it was.
            if (advEditor.DialogResult == DialogResult.OK)
            {
                _httpRequestSettings = advEditor.AdvancedSettings;
                urlParameterTextUserControl.CurrentValue = _httpRequestSettings.Url;
                jsonParameterTextUserControl.CurrentValue = _httpRequestSettings.Body;
                OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
            }
        }
    }
}
