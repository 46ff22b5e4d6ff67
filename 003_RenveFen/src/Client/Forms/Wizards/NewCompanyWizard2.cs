/*
 * Runs a six-step dialog that collects a new company's name and options, tax year, currencies and
 * tax jurisdiction, groups and template choice. On Load it fetches groups, currencies, country
 * codes, existing companies and the royalty flag from the server, then fills the editors and picks
 * defaults while the _initialising flag suppresses validation. The Next and Previous buttons
 * validate the current step before moving. The step bar's SelectedItemChanged handler keeps the
 * step icons, the button states and the visible page of nfMain in step, using the same index for
 * each. Step4 packs the entered values into a Company, a TaxYear and a comma-joined group ID list,
 * posts them to Company/CreateCompany, raises CompanyCreated and closes. Every method wraps its
 * body in the same trace-enter, trace-leave and rethrow pattern around the static logger.
 */
using DevExpress.XtraEditors;
using FluentDateTime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Wizards
{
    /// <summary>
    /// Collects the required data during the creation of a new company.
    /// </summary>
    public class NewCompanyWizard2 : AutoCloseBaseForm
    {
        #region Private Fields
        /// <summary>
        /// Static, so one logger serves every wizard instance; each method asks it through
        /// ShouldTrace whether to record entry, exit and exceptions.
        /// </summary>
        private static readonly LoggerAdapter NewCompanyWizard2Tracer = LogManagerAdapter.GetLogger(typeof(NewCompanyWizard2));

        /// <summary>
        /// Filled by LoadXML from the server; its only use here is to show or hide the royalty
        /// check box.
        /// </summary>
        private bool _royaltyAvailable;
        /// <summary>
        /// Server-supplied lists filled by LoadXML before Load binds them to the editors; Load
        /// dereferences them, so LoadXML must have run first.
        /// </summary>
        private List<Group> _groups;
        private List<Currency> _currencies;
        private List<CountryCode> _countryCodes;
        private List<Company> _companies;
        /// <summary>
        /// True only inside Load while controls are being filled, so change events fired by those
        /// assignments skip validation and leave errors and icons untouched.
        /// </summary>
        private bool _initialising;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NewCompanyWizard2"/> class.
        /// </summary>
        public NewCompanyWizard2()
        {
            // Builds the controls and attaches TCCompanyWizard_Load, so no server data is fetched
            // until the form is first shown.
            InitializeComponent();
        }
        #endregion

        #region Public Delegate/Events
        /// <summary>
        /// Represents the method that handles the CompanyCreated event.
        /// </summary>
        public delegate void CompanyCreatedEvent(Company company);

        /// <summary>
        /// Occurs when company has been created.
        /// </summary>
        public event CompanyCreatedEvent CompanyCreated;
        #endregion

        #region Form Event Handlers
        /// <summary>
        /// Handles the Load event of the TCCompanyWizard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TCCompanyWizard_Load(object sender, EventArgs e)
        {
            // Trace pattern used by every method: it records the entry and a start timestamp only
            // when ShouldTrace allows it, so traceStartTime stays 0 when entry tracing is off. On
            // failure it logs the exception and rethrows it; on success it logs the exit.
            const string traceName = "TCCompanyWizard_Load(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Any failure while loading or filling controls is reported and closes the dialog,
                // so the outer catch sees only exceptions thrown by HandleError or Close.
                try
                {
                    // Must run before the bindings below, because the lists it fills are null
                    // until then.
                    LoadXML();

                    // Raised only after LoadXML, so the royalty visibility change inside it is not
                    // guarded. From here the SelectedItem and DateTime assignments may fire change
                    // handlers that return early.
                    _initialising = true;

                    // The list box holds Group objects, which Step4 relies on when it casts
                    // CheckedItems back to Group.
                    clbcGroups.DataSource = _groups;

                    // Both currency combos get the same items. If the list is empty nothing is
                    // added, and ValidateWizard below reports it.
                    cbeLocalCurrency.Properties.Items.AddRange(_currencies.ToArray());
                    cbeFunctionalCurrency.Properties.Items.AddRange(_currencies.ToArray());

                    cbeTaxJurisdiction.Properties.Items.AddRange(_countryCodes.ToArray());

                    // The designer sets Sorted on this combo, so companies show in display order
                    // and not in server order.
                    cbeCompanyTemplates.Properties.Items.AddRange(_companies.ToArray());

                    // SingleOrDefault throws if two currencies share the code "ZAR", which sends
                    // control to the catch and closes the form. If none matches, the first
                    // currency is used, or null when the list is empty.
                    cbeLocalCurrency.SelectedItem = _currencies.SingleOrDefault(x => x.Code == "ZAR") ?? _currencies.FirstOrDefault();
                    cbeFunctionalCurrency.SelectedItem = _currencies.SingleOrDefault(x => x.Code == "ZAR") ?? _currencies.FirstOrDefault();

                    // Unlike the currency lines, this falls back by index, so an empty country
                    // list throws ArgumentOutOfRangeException here and the form closes through the
                    // catch below.
                    cbeTaxJurisdiction.SelectedItem = _countryCodes.SingleOrDefault(x => x.ThreeLetterCode == "ZAF") ?? _countryCodes[0];

                    // The default tax year runs from 1 January to the end of 31 December of the
                    // current year. Both assignments fire yearDateValue_DateTimeChanged, which
                    // returns at once because _initialising is still true.
                    deTaxYearStart.DateTime = Exceptionless.DateTimeExtensions.DateTimeExtensions.StartOfYear(DateTime.Now);
                    deTaxYearEnd.DateTime = DateTime.Now.EndOfYear();

                    // Seeds the tax-rate box, which the designer gives a numeric percent mask.
                    textEdit1.Text = "27";

                    // Called during initialisation only for its empty-currency check: with no
                    // currencies it shows the error and disables navigation and the whole layout;
                    // otherwise it returns true at once.
                    ValidateWizard();
                    spbWizard.SelectedItemIndex = 0;

                    // Not reset when an exception occurs, but the catch closes the form in that
                    // case.
                    _initialising = false;
                }
                catch (Exception ex)
                {
                    // Reports the error through the application's handler with medium severity
                    // before closing the half-filled dialog.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                    Close();
                }
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                // Bare throw keeps the original stack trace for callers.
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion

        #region Private Methods

        private void LoadXML()
        {
            const string traceName = "LoadXML()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Each list comes back from a server POST as an XML string and is parsed through a
                // read-only XPath navigator. The second argument names the XML key for that list,
                // so "cl" for currencies and companies refers to two different documents.
                XPathNavigator navigator = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Group/GetGroupListXML"))).CreateNavigator();
                _groups = navigator.ParseAndCreateListFromXML<Group>("gl");

                navigator = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetCurrencyListXML"))).CreateNavigator();
                _currencies = navigator.ParseAndCreateListFromXML<Currency>("cl");

                navigator = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetCountryCodeListXML"))).CreateNavigator();
                _countryCodes = navigator.ParseAndCreateListFromXML<CountryCode>("ccl");

                // Only the returned flag is used; a failed call propagates to Load's catch, which
                // closes the form.
                _royaltyAvailable = Utils.ServerPostCall<bool>("Manager/IsRoyaltyCurrentlyAvailable");
                ceRoyalties.Visible = _royaltyAvailable;

                navigator = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Company/GetCompanyListXML"))).CreateNavigator();
                _companies = navigator.ParseAndCreateListFromXML<Company>("cl");
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Checks step 0 and shows the outcome both as the name editor's ErrorText and as that
        /// step's icon. It returns true when no error text remains, and returns true without
        /// touching anything during initialisation.
        /// </summary>
        private bool ValidateCompanyInputs()
        {
            const string traceName = "ValidateCompanyInputs()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            bool result;
            try
            {
                if (_initialising)
                {
                    result = true;
                }
                else
                {
                    // Cleared first so that a message from an earlier check does not survive a
                    // corrected name.
                    teCompanyName.ErrorText = string.Empty;
                    // The blank check does not return early, so the server check below still runs
                    // and may replace this message.
                    if (string.IsNullOrWhiteSpace(teCompanyName.Text))
                    {
                        teCompanyName.ErrorText = "The company name cannot be blank.";
                    }

                    // The duplicate-name check goes to the server behind a wait indicator. The
                    // check after it reads ErrorText, so it sees the server's result only if this
                    // call returns after the delegate has run.
                    WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Validating company name...", string.Empty), delegate(WaitOperationManager.BlockingWaitOperationController controller)
                    {
                        var companyExists = Utils.ServerPostCall<bool>("Company/CompanyExists", new Dictionary<string, object> { { "Name", teCompanyName.Text } });
                        if (companyExists)
                        {
                            // The write is routed through Invoke to the editor's own thread,
                            // because the delegate is not assumed to run on the UI thread.
                            teCompanyName.Invoke(new Action(delegate
                            {
                                teCompanyName.ErrorText = "A company with this name already exists.";
                            }));
                        }
                    });

                    if (string.IsNullOrEmpty(teCompanyName.ErrorText))
                    {
                        // Index 2 of the image collection ("bo_organization") marks a valid first
                        // step, and index 1 ("actions_delete") marks an invalid one. These are the
                        // same images SelectedItemChanged uses for step 0's active icon.
                        spbWizard.Items[0].Options.Indicator.ActiveStateImageOptions.SvgImage = svgImageCollection1[2];
                        result = true;
                    }
                    else
                    {
                        spbWizard.Items[0].Options.Indicator.ActiveStateImageOptions.SvgImage = svgImageCollection1[1];
                        result = false;
                    }
                }
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            // The single null name records the return value without a parameter name in the trace.
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new string[] { null }, new object[] { result }))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            }
            return result;
        }

        /// <summary>
        /// Keeps the two tax-year editors from crossing: the start may not be later than one month
        /// before the end, and the end not earlier than one month after the start. It always
        /// returns true, since the limits are enforced by the editors and not reported as errors.
        /// </summary>
        private bool ValidateYearInputs()
        {
            const string traceName = "ValidateYearInputs()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            bool result;
            try
            {
                if (_initialising)
                {
                    result = true;
                }
                else
                {
                    // Example: with the end in December, the start is capped in November and the
                    // end's floor sits one month after the start. Both limits are recomputed on
                    // each change, so moving either date shifts the other's bound.
                    deTaxYearStart.Properties.MaxValue = deTaxYearEnd.DateTime.PreviousMonth();
                    deTaxYearEnd.Properties.MinValue = deTaxYearStart.DateTime.NextMonth();

                    result = true;
                }
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new string[] { null }, new object[] { result }))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            }
            return result;
        }

        /// <summary>
        /// Builds the creation request from the editors and sends it in one server call. The values
        /// fixed here (100 percent inclusion, editable reviewer and approver calculations, no
        /// review stage) are not taken from the form.
        /// </summary>
        private void Step4()
        {
            const string traceName = "Step4()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The as-casts on the combo selections assume an item is selected; a null
                // selection makes the .ID access throw, which is traced and rethrown.
                var company = new Company
                {
                    Name = teCompanyName.Text,
                    IsForConsolidation = ceConsolidationCompany.Checked,
                    IsDivision = ceDivision.Checked,
                    IsForeign = ceForeignCompany.Checked,
                    UseRoyalty = ceRoyalties.Checked,
                    InclusionPercentage = 100M,
                    ReviewerCalculationEditable = true,
                    ApproverCalculationEditable = true,
                    IncludeReviewStage = false,
                    TaxJurisdictionID = (cbeTaxJurisdiction.SelectedItem as CountryCode).ID
                };

                // Description is the year of the end date as text. Both dates are cut to their
                // date part, so the end loses the time of day that EndOfYear gave it.
                var taxYear = new TaxYear { Description = $"{deTaxYearEnd.DateTime.Year}", StartDate = deTaxYearStart.DateTime.Date, EndDate = deTaxYearEnd.DateTime.Date };

                // Stays empty when no group is checked, because Remove(0, 1) on an empty builder
                // would throw ArgumentOutOfRangeException.
                var groupIDs = string.Empty;
                if (clbcGroups.CheckedItems.Cast<Group>().Any())
                    groupIDs = new StringBuilder().AppendSequence(clbcGroups.CheckedItems.Cast<Group>(), (sb2, group) => sb2.AppendFormat(",{0}", group.ID.ToString())).Remove(0, 1).ToString();

                var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Companies", 1, "NewCoWiz", true);

                // Template choice maps as follows: default or cloned sets CreateTemplates; only
                // cloned sends the chosen company's ID, otherwise 0. A cloned choice therefore
                // needs a company selected in cbeCompanyTemplates. The returned string is not
                // read.
                Utils.ServerPostCall<string>("Company/CreateCompany",
                    new Dictionary<string, object>
                    {
                        { "Company", company },
                        { "GroupIDs", groupIDs },
                        { "TaxYear", taxYear },
                        { "InitialLC", (cbeLocalCurrency.SelectedItem as Currency).ID },
                        { "InitialFC", (cbeFunctionalCurrency.SelectedItem as Currency).ID },
                        { "CreateTemplates", ceClonedTemplates.Checked || ceDefaultTemplates.Checked },
                        { "CopyTemplateCompanyID", ceClonedTemplates.Checked ? (cbeCompanyTemplates.SelectedItem as Company).ID : 0 },
                        { "LockInfo", lockInfo }
                    });

                // Runs only after the server call has returned without throwing, so a failed
                // create triggers no refresh, event or close.
                Program.DoRefresh(new RefreshData("NewCompany-Create")
                {
                    "COMPANY-UPDATED"
                });

                // Subscribers receive the locally built Company, which carries only the fields set
                // above and not anything the server assigned. With no subscriber, the
                // null-conditional skips the call.
                CompanyCreated?.Invoke(company);

                Close();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion

        #region Control Event Handlers
        /// <summary>
        /// Handles the Click event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The designer also gives sbCancel DialogResult.Cancel, so a modal caller sees Cancel
            // when this handler closes the form.
            const string traceName = "btnCancel_Click(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handles the DateTimeChanged event of the tax year date controls. Adjust range of date to the max of to date and min of from date.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void yearDateValue_DateTimeChanged(object sender, EventArgs e)
        {
            // Wired to DateTimeChanged of both the start and end editors, so a change to either
            // date recomputes both limits.
            const string traceName = "yearDateValue_DateTimeChanged(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                ValidateYearInputs();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handles the EditValueChanged event of the teCompanyName_Properties control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void teCompanyName_Properties_EditValueChanged(object sender, EventArgs e)
        {
            // The designer buffers this event with a 2000 ms delay, so the server name check runs
            // once the user pauses typing rather than on every keystroke.
            const string traceName = "teCompanyName_Properties_EditValueChanged(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The result is discarded; only the ErrorText and step icon that the call sets are
                // needed here.
                ValidateCompanyInputs();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handles the SelectedItemChanged event of the Wizard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.XtraEditors.StepProgressBarSelectedItemChangedEventArgs"/> instance containing the event data.</param>
        private void spbWizard_SelectedItemChanged(object sender, StepProgressBarSelectedItemChangedEventArgs e)
        {
            const string traceName = "spbWizard_SelectedItemChanged(Object, StepProgressBarSelectedItemChangedEventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Step index i shows image i+2: step 0 shows "bo_organization" and step 5 shows
                // "newdatasource", the last of the eight images. Adding steps without adding
                // images would index past the collection.
                spbWizard.SelectedItem.Options.Indicator.ActiveStateImageOptions.SvgImage = svgImageCollection1[spbWizard.SelectedItemIndex + 2];
                // Every step before the current one gets image 0 ("markcomplete"); steps after it
                // keep their inactive icons.
                for (var i = 0; i < spbWizard.SelectedItemIndex; i++)
                {
                    spbWizard.Items[i].Options.Indicator.ActiveStateImageOptions.SvgImage = svgImageCollection1[0];
                }

                // Previous is off on the first step and Next on the sixth, the last of the six bar
                // items.
                sbPrevious.Enabled = spbWizard.SelectedItemIndex != 0;
                sbNext.Enabled = spbWizard.SelectedItemIndex != 5;
                // Relies on the bar items and the frame's Pages being in the same order;
                // reordering either list in the designer would show the wrong page.
                nfMain.SelectedPageIndex = spbWizard.SelectedItemIndex;
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Gatekeeper used by Load and by both navigation buttons. A missing currency list is
        /// checked before _initialising, so the error shows even during Load.
        /// </summary>
        private bool ValidateWizard()
        {
            const string traceName = "ValidateWizard()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            bool result;
            try
            {
                if (_currencies.Count == 0)
                {
                    XtraMessageBox.Show("You must have at least one currency created before creating a company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Both buttons and the root layout are disabled, leaving Cancel inside lcRoot
                    // unusable as well, so the form can then be left only through its window
                    // frame.
                    sbNext.Enabled = sbPrevious.Enabled = false;
                    lcRoot.Enabled = false;

                    result = false;
                }
                else if (_initialising)
                {
                    result = true;
                }
                else
                {
                    // Only steps 0 (name) and 1 (tax years) have checks; every other step passes,
                    // and step 1 always passes as well.
                    switch (spbWizard.SelectedItemIndex)
                    {
                        case 0:
                            result = ValidateCompanyInputs();
                            break;
                        case 1:
                            result = ValidateYearInputs();
                            break;
                        default:
                            result = true;
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new string[] { null }, new object[] { result }))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            }
            return result;
        }

        /// <summary>
        /// Handles the Click event of the SbNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sbNext_Click(object sender, EventArgs e)
        {
            const string traceName = "sbNext_Click(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Validation gates moving forward; when it fails the bar stays put and the step 0
                // icon shows the error.
                if (ValidateWizard()) spbWizard.SelectNext();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Handles the Click event of the SbPrevious control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sbPrevious_Click(object sender, EventArgs e)
        {
            const string traceName = "sbPrevious_Click(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Moving back is also gated, so an invalid company name blocks leaving step 0 in
                // either direction.
                if (ValidateWizard()) spbWizard.SelectPrevious();
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void templates_CheckedChanged(object sender, EventArgs e)
        {
            const string traceName = "templates_CheckedChanged(Object, EventArgs)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "sender", "e" }, new object[] { sender, e });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The template company combo is usable only while the cloned option is checked,
                // since Step4 reads its selection only in that case.
                cbeCompanyTemplates.Enabled = ceClonedTemplates.Checked;
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            const string traceName = "Dispose(Boolean)";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "disposing" }, new object[] { disposing }))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, new[] { "disposing" }, new object[] { disposing });
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // components holds designer-created components such as the SVG image collection,
                // and is disposed before the base form.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            const string traceName = "InitializeComponent()";
            var traceLevel = new[] { new Tuple<string, string>("traceLevel", "2") };
            long traceStartTime = 0;
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceEnter(traceName, traceLevel, null, null);
                traceStartTime = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
					System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewCompanyWizard2));
					this.components = new System.ComponentModel.Container();
					this.nfMain = new DevExpress.XtraBars.Navigation.NavigationFrame();
					this.npCompanyName = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.lcCompanyDetails = new DevExpress.XtraLayout.LayoutControl();
					this.ceRoyalties = new DevExpress.XtraEditors.CheckEdit();
					this.ceForeignCompany = new DevExpress.XtraEditors.CheckEdit();
					this.ceConsolidationCompany = new DevExpress.XtraEditors.CheckEdit();
					this.ceDivision = new DevExpress.XtraEditors.CheckEdit();
					this.teCompanyName = new DevExpress.XtraEditors.TextEdit();
					this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciCompanyName = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciDivision = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciConsolidationCompany = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciForeignCompany = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciRoyalties = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem14 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.npCurrencies = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.lcCurrencies = new DevExpress.XtraLayout.LayoutControl();
					this.cbeLocalCurrency = new DevExpress.XtraEditors.ComboBoxEdit();
					this.cbeFunctionalCurrency = new DevExpress.XtraEditors.ComboBoxEdit();
					this.cbeTaxJurisdiction = new DevExpress.XtraEditors.ComboBoxEdit();
					this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciInitialLocalCurrency = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciTaxJurisdiction = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.lciInitialFunctionalCurrency = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem12 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem13 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.npGroups = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.lcGroups = new DevExpress.XtraLayout.LayoutControl();
					this.clbcGroups = new DevExpress.XtraEditors.CheckedListBoxControl();
					this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.layoutControlGroup7 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciGroups = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.npYears = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.lcYears = new DevExpress.XtraLayout.LayoutControl();
					this.textEdit1 = new DevExpress.XtraEditors.TextEdit();
					this.deTaxYearEnd = new DevExpress.XtraEditors.DateEdit();
					this.deTaxYearStart = new DevExpress.XtraEditors.DateEdit();
					this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lcgTaxYear = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciTaxYearFrom = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciTaxYearTo = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciTaxRate = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem10 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem15 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem16 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.npTemplates = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.lcTemplates = new DevExpress.XtraLayout.LayoutControl();
					this.ceDefaultTemplates = new DevExpress.XtraEditors.CheckEdit();
					this.ceClonedTemplates = new DevExpress.XtraEditors.CheckEdit();
					this.ceNoTemplates = new DevExpress.XtraEditors.CheckEdit();
					this.cbeCompanyTemplates = new DevExpress.XtraEditors.ComboBoxEdit();
					this.layoutControlGroup6 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.layoutControlGroup9 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciDefaultTemplates = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciClonedTemplates = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciNoTemplates = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciCompanyTemplates = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.npReview = new DevExpress.XtraBars.Navigation.NavigationPage();
					this.spbWizard = new DevExpress.XtraEditors.StepProgressBar();
					this.spbiCompanyName = new DevExpress.XtraEditors.StepProgressBarItem();
					this.spbiYears = new DevExpress.XtraEditors.StepProgressBarItem();
					this.spbiCurrencies = new DevExpress.XtraEditors.StepProgressBarItem();
					this.spbiTemplates = new DevExpress.XtraEditors.StepProgressBarItem();
					this.spbiGroups = new DevExpress.XtraEditors.StepProgressBarItem();
					this.stepProgressBarItem1 = new DevExpress.XtraEditors.StepProgressBarItem();
					this.lcRoot = new DevExpress.XtraLayout.LayoutControl();
					this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
					this.sbNext = new DevExpress.XtraEditors.SimpleButton();
					this.sbPrevious = new DevExpress.XtraEditors.SimpleButton();
					this.layoutControlGroup5 = new DevExpress.XtraLayout.LayoutControlGroup();
					this.lciProgress = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciNavigationFrame = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciPreviousButton = new DevExpress.XtraLayout.LayoutControlItem();
					this.lciNextButton = new DevExpress.XtraLayout.LayoutControlItem();
					this.emptySpaceItem11 = new DevExpress.XtraLayout.EmptySpaceItem();
					this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
					this.svgImageCollection1 = new DevExpress.Utils.SvgImageCollection(this.components);
					((System.ComponentModel.ISupportInitialize)(this.nfMain)).BeginInit();
					this.nfMain.SuspendLayout();
					this.npCompanyName.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.lcCompanyDetails)).BeginInit();
					this.lcCompanyDetails.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.ceRoyalties.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.ceForeignCompany.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.ceConsolidationCompany.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.ceDivision.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.teCompanyName.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciCompanyName)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciDivision)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciConsolidationCompany)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciForeignCompany)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciRoyalties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem14)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
					this.npCurrencies.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.lcCurrencies)).BeginInit();
					this.lcCurrencies.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.cbeLocalCurrency.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeFunctionalCurrency.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeTaxJurisdiction.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciInitialLocalCurrency)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxJurisdiction)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciInitialFunctionalCurrency)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem12)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem13)).BeginInit();
					this.npGroups.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.lcGroups)).BeginInit();
					this.lcGroups.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.clbcGroups)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciGroups)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
					this.npYears.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.lcYears)).BeginInit();
					this.lcYears.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearEnd.Properties.CalendarTimeProperties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearEnd.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearStart.Properties.CalendarTimeProperties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearStart.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lcgTaxYear)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxYearFrom)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxYearTo)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxRate)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem10)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem15)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem16)).BeginInit();
					this.npTemplates.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.lcTemplates)).BeginInit();
					this.lcTemplates.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.ceDefaultTemplates.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.ceClonedTemplates.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.ceNoTemplates.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeCompanyTemplates.Properties)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup9)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciDefaultTemplates)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciClonedTemplates)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNoTemplates)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciCompanyTemplates)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.spbWizard)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lcRoot)).BeginInit();
					this.lcRoot.SuspendLayout();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciProgress)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNavigationFrame)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciPreviousButton)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNextButton)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem11)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.svgImageCollection1)).BeginInit();
					this.SuspendLayout();
					// 
					// nfMain
					// 
					this.nfMain.Controls.Add(this.npCompanyName);
					this.nfMain.Controls.Add(this.npCurrencies);
					this.nfMain.Controls.Add(this.npGroups);
					this.nfMain.Controls.Add(this.npYears);
					this.nfMain.Controls.Add(this.npTemplates);
					this.nfMain.Controls.Add(this.npReview);
					this.nfMain.Location = new System.Drawing.Point(12, 106);
					this.nfMain.Name = "nfMain";
					this.nfMain.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.npCompanyName,
            this.npYears,
            this.npCurrencies,
            this.npGroups,
            this.npTemplates,
            this.npReview});
					this.nfMain.SelectedPage = this.npCompanyName;
					this.nfMain.Size = new System.Drawing.Size(726, 165);
					this.nfMain.TabIndex = 8;
					this.nfMain.Text = "navigationFrame1";
					this.nfMain.TransitionAnimationProperties.FrameInterval = 1000;
					this.nfMain.TransitionType = DevExpress.Utils.Animation.Transitions.Fade;
					// 
					// npCompanyName
					// 
					this.npCompanyName.Caption = "npCompanyName";
					this.npCompanyName.Controls.Add(this.lcCompanyDetails);
					this.npCompanyName.Name = "npCompanyName";
					this.npCompanyName.Size = new System.Drawing.Size(726, 165);
					// 
					// lcCompanyDetails
					// 
					this.lcCompanyDetails.Controls.Add(this.ceRoyalties);
					this.lcCompanyDetails.Controls.Add(this.ceForeignCompany);
					this.lcCompanyDetails.Controls.Add(this.ceConsolidationCompany);
					this.lcCompanyDetails.Controls.Add(this.ceDivision);
					this.lcCompanyDetails.Controls.Add(this.teCompanyName);
					this.lcCompanyDetails.Dock = DockStyle.Fill;
					this.lcCompanyDetails.Location = new System.Drawing.Point(0, 0);
					this.lcCompanyDetails.Name = "lcCompanyDetails";
					this.lcCompanyDetails.Root = this.Root;
					this.lcCompanyDetails.Size = new System.Drawing.Size(726, 165);
					this.lcCompanyDetails.TabIndex = 15;
					this.lcCompanyDetails.Text = "layoutControl1";
					// 
					// ceRoyalties
					// 
					this.ceRoyalties.Location = new System.Drawing.Point(296, 133);
					this.ceRoyalties.Name = "ceRoyalties";
					this.ceRoyalties.Properties.Caption = "Pays mining royalties";
					this.ceRoyalties.Size = new System.Drawing.Size(241, 20);
					this.ceRoyalties.StyleController = this.lcCompanyDetails;
					this.ceRoyalties.TabIndex = 8;
					// 
					// ceForeignCompany
					// 
					this.ceForeignCompany.Location = new System.Drawing.Point(296, 109);
					this.ceForeignCompany.Name = "ceForeignCompany";
					this.ceForeignCompany.Properties.Caption = "Foreign company";
					this.ceForeignCompany.Size = new System.Drawing.Size(241, 20);
					this.ceForeignCompany.StyleController = this.lcCompanyDetails;
					this.ceForeignCompany.TabIndex = 7;
					// 
					// ceConsolidationCompany
					// 
					this.ceConsolidationCompany.Location = new System.Drawing.Point(296, 85);
					this.ceConsolidationCompany.Name = "ceConsolidationCompany";
					this.ceConsolidationCompany.Properties.Caption = "Consolidation company";
					this.ceConsolidationCompany.Size = new System.Drawing.Size(241, 20);
					this.ceConsolidationCompany.StyleController = this.lcCompanyDetails;
					this.ceConsolidationCompany.TabIndex = 6;
					// 
					// ceDivision
					// 
					this.ceDivision.Location = new System.Drawing.Point(296, 61);
					this.ceDivision.Name = "ceDivision";
					this.ceDivision.Properties.Caption = "Division";
					this.ceDivision.Size = new System.Drawing.Size(241, 20);
					this.ceDivision.StyleController = this.lcCompanyDetails;
					this.ceDivision.TabIndex = 5;
					// 
					// teCompanyName
					// 
					this.teCompanyName.Location = new System.Drawing.Point(296, 12);
					this.teCompanyName.Name = "teCompanyName";
					this.teCompanyName.Properties.EditValueChangedDelay = 2000;
					this.teCompanyName.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
					this.teCompanyName.Properties.EditValueChanged += new System.EventHandler(this.teCompanyName_Properties_EditValueChanged);
					this.teCompanyName.Size = new System.Drawing.Size(241, 20);
					this.teCompanyName.StyleController = this.lcCompanyDetails;
					this.teCompanyName.TabIndex = 4;
					// 
					// Root
					// 
					this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.Root.GroupBordersVisible = false;
					this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciCompanyName,
            this.lciDivision,
            this.lciConsolidationCompany,
            this.lciForeignCompany,
            this.lciRoyalties,
            this.emptySpaceItem1,
            this.emptySpaceItem14,
            this.emptySpaceItem6});
					this.Root.Name = "Root";
					this.Root.Size = new System.Drawing.Size(726, 165);
					this.Root.TextVisible = false;
					// 
					// lciCompanyName
					// 
					this.lciCompanyName.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
					this.lciCompanyName.AppearanceItemCaption.Options.UseFont = true;
					this.lciCompanyName.BestFitWeight = 200;
					this.lciCompanyName.Control = this.teCompanyName;
					this.lciCompanyName.Location = new System.Drawing.Point(176, 0);
					this.lciCompanyName.Name = "lciCompanyName";
					this.lciCompanyName.Size = new System.Drawing.Size(353, 24);
					this.lciCompanyName.Text = "Company Name:";
					this.lciCompanyName.TextSize = new System.Drawing.Size(96, 13);
					// 
					// lciDivision
					// 
					this.lciDivision.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
					this.lciDivision.AppearanceItemCaption.Options.UseFont = true;
					this.lciDivision.Control = this.ceDivision;
					this.lciDivision.CustomizationFormText = "Type of company:";
					this.lciDivision.Location = new System.Drawing.Point(176, 49);
					this.lciDivision.Name = "lciDivision";
					this.lciDivision.Size = new System.Drawing.Size(353, 24);
					this.lciDivision.Text = "Company options:";
					this.lciDivision.TextSize = new System.Drawing.Size(96, 13);
					// 
					// lciConsolidationCompany
					// 
					this.lciConsolidationCompany.Control = this.ceConsolidationCompany;
					this.lciConsolidationCompany.Location = new System.Drawing.Point(176, 73);
					this.lciConsolidationCompany.Name = "lciConsolidationCompany";
					this.lciConsolidationCompany.Size = new System.Drawing.Size(353, 24);
					this.lciConsolidationCompany.Text = " ";
					this.lciConsolidationCompany.TextSize = new System.Drawing.Size(96, 13);
					// 
					// lciForeignCompany
					// 
					this.lciForeignCompany.Control = this.ceForeignCompany;
					this.lciForeignCompany.Location = new System.Drawing.Point(176, 97);
					this.lciForeignCompany.Name = "lciForeignCompany";
					this.lciForeignCompany.Size = new System.Drawing.Size(353, 24);
					this.lciForeignCompany.Text = " ";
					this.lciForeignCompany.TextSize = new System.Drawing.Size(96, 13);
					// 
					// lciRoyalties
					// 
					this.lciRoyalties.Control = this.ceRoyalties;
					this.lciRoyalties.Location = new System.Drawing.Point(176, 121);
					this.lciRoyalties.Name = "lciRoyalties";
					this.lciRoyalties.Size = new System.Drawing.Size(353, 24);
					this.lciRoyalties.Text = " ";
					this.lciRoyalties.TextSize = new System.Drawing.Size(96, 13);
					// 
					// emptySpaceItem1
					// 
					this.emptySpaceItem1.AllowHotTrack = false;
					this.emptySpaceItem1.Location = new System.Drawing.Point(176, 24);
					this.emptySpaceItem1.Name = "emptySpaceItem1";
					this.emptySpaceItem1.Size = new System.Drawing.Size(353, 25);
					this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem14
					// 
					this.emptySpaceItem14.AllowHotTrack = false;
					this.emptySpaceItem14.Location = new System.Drawing.Point(529, 0);
					this.emptySpaceItem14.Name = "emptySpaceItem14";
					this.emptySpaceItem14.Size = new System.Drawing.Size(177, 145);
					this.emptySpaceItem14.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem6
					// 
					this.emptySpaceItem6.AllowHotTrack = false;
					this.emptySpaceItem6.Location = new System.Drawing.Point(0, 0);
					this.emptySpaceItem6.Name = "emptySpaceItem6";
					this.emptySpaceItem6.Size = new System.Drawing.Size(176, 145);
					this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
					// 
					// npCurrencies
					// 
					this.npCurrencies.Caption = "npCurrencies";
					this.npCurrencies.Controls.Add(this.lcCurrencies);
					this.npCurrencies.Name = "npCurrencies";
					this.npCurrencies.Size = new System.Drawing.Size(726, 165);
					// 
					// lcCurrencies
					// 
					this.lcCurrencies.Controls.Add(this.cbeLocalCurrency);
					this.lcCurrencies.Controls.Add(this.cbeFunctionalCurrency);
					this.lcCurrencies.Controls.Add(this.cbeTaxJurisdiction);
					this.lcCurrencies.Dock = DockStyle.Fill;
					this.lcCurrencies.Location = new System.Drawing.Point(0, 0);
					this.lcCurrencies.Name = "lcCurrencies";
					this.lcCurrencies.Root = this.layoutControlGroup4;
					this.lcCurrencies.Size = new System.Drawing.Size(726, 165);
					this.lcCurrencies.TabIndex = 38;
					this.lcCurrencies.Text = "layoutControl3";
					// 
					// cbeLocalCurrency
					// 
					this.cbeLocalCurrency.Location = new System.Drawing.Point(335, 12);
					this.cbeLocalCurrency.Name = "cbeLocalCurrency";
					this.cbeLocalCurrency.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.cbeLocalCurrency.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					this.cbeLocalCurrency.Size = new System.Drawing.Size(202, 20);
					this.cbeLocalCurrency.StyleController = this.lcCurrencies;
					this.cbeLocalCurrency.TabIndex = 4;
					// 
					// cbeFunctionalCurrency
					// 
					this.cbeFunctionalCurrency.Location = new System.Drawing.Point(335, 36);
					this.cbeFunctionalCurrency.Name = "cbeFunctionalCurrency";
					this.cbeFunctionalCurrency.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.cbeFunctionalCurrency.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					this.cbeFunctionalCurrency.Size = new System.Drawing.Size(202, 20);
					this.cbeFunctionalCurrency.StyleController = this.lcCurrencies;
					this.cbeFunctionalCurrency.TabIndex = 5;
					// 
					// cbeTaxJurisdiction
					// 
					this.cbeTaxJurisdiction.Location = new System.Drawing.Point(335, 92);
					this.cbeTaxJurisdiction.Name = "cbeTaxJurisdiction";
					this.cbeTaxJurisdiction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.cbeTaxJurisdiction.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					this.cbeTaxJurisdiction.Size = new System.Drawing.Size(202, 20);
					this.cbeTaxJurisdiction.StyleController = this.lcCurrencies;
					this.cbeTaxJurisdiction.TabIndex = 6;
					// 
					// layoutControlGroup4
					// 
					this.layoutControlGroup4.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.layoutControlGroup4.GroupBordersVisible = false;
					this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciInitialLocalCurrency,
            this.lciTaxJurisdiction,
            this.emptySpaceItem3,
            this.emptySpaceItem5,
            this.lciInitialFunctionalCurrency,
            this.emptySpaceItem12,
            this.emptySpaceItem13});
					this.layoutControlGroup4.Name = "Root";
					this.layoutControlGroup4.Size = new System.Drawing.Size(726, 165);
					this.layoutControlGroup4.TextVisible = false;
					// 
					// lciInitialLocalCurrency
					// 
					this.lciInitialLocalCurrency.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
					this.lciInitialLocalCurrency.AppearanceItemCaption.Options.UseFont = true;
					this.lciInitialLocalCurrency.Control = this.cbeLocalCurrency;
					this.lciInitialLocalCurrency.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciInitialLocalCurrency.CustomizationFormText = "Initial local currency:";
					this.lciInitialLocalCurrency.Location = new System.Drawing.Point(176, 0);
					this.lciInitialLocalCurrency.Name = "lciInitialLocalCurrency";
					this.lciInitialLocalCurrency.Size = new System.Drawing.Size(353, 24);
					this.lciInitialLocalCurrency.Text = "Initial local currency:";
					this.lciInitialLocalCurrency.TextSize = new System.Drawing.Size(135, 13);
					// 
					// lciTaxJurisdiction
					// 
					this.lciTaxJurisdiction.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
					this.lciTaxJurisdiction.AppearanceItemCaption.Options.UseFont = true;
					this.lciTaxJurisdiction.Control = this.cbeTaxJurisdiction;
					this.lciTaxJurisdiction.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciTaxJurisdiction.CustomizationFormText = "Tax jurisdiction:";
					this.lciTaxJurisdiction.Location = new System.Drawing.Point(176, 80);
					this.lciTaxJurisdiction.Name = "lciTaxJurisdiction";
					this.lciTaxJurisdiction.Size = new System.Drawing.Size(353, 24);
					this.lciTaxJurisdiction.Text = "Tax jurisdiction:";
					this.lciTaxJurisdiction.TextSize = new System.Drawing.Size(135, 13);
					// 
					// emptySpaceItem3
					// 
					this.emptySpaceItem3.AllowHotTrack = false;
					this.emptySpaceItem3.Location = new System.Drawing.Point(176, 48);
					this.emptySpaceItem3.Name = "emptySpaceItem3";
					this.emptySpaceItem3.Size = new System.Drawing.Size(353, 32);
					this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem5
					// 
					this.emptySpaceItem5.AllowHotTrack = false;
					this.emptySpaceItem5.Location = new System.Drawing.Point(176, 104);
					this.emptySpaceItem5.Name = "emptySpaceItem5";
					this.emptySpaceItem5.Size = new System.Drawing.Size(353, 41);
					this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
					// 
					// lciInitialFunctionalCurrency
					// 
					this.lciInitialFunctionalCurrency.AppearanceItemCaption.FontStyleDelta = System.Drawing.FontStyle.Bold;
					this.lciInitialFunctionalCurrency.AppearanceItemCaption.Options.UseFont = true;
					this.lciInitialFunctionalCurrency.BestFitWeight = 200;
					this.lciInitialFunctionalCurrency.Control = this.cbeFunctionalCurrency;
					this.lciInitialFunctionalCurrency.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciInitialFunctionalCurrency.CustomizationFormText = "Initial functional currency:";
					this.lciInitialFunctionalCurrency.Location = new System.Drawing.Point(176, 24);
					this.lciInitialFunctionalCurrency.Name = "lciInitialFunctionalCurrency";
					this.lciInitialFunctionalCurrency.Size = new System.Drawing.Size(353, 24);
					this.lciInitialFunctionalCurrency.Text = "Initial functional currency:";
					this.lciInitialFunctionalCurrency.TextSize = new System.Drawing.Size(135, 13);
					// 
					// emptySpaceItem12
					// 
					this.emptySpaceItem12.AllowHotTrack = false;
					this.emptySpaceItem12.Location = new System.Drawing.Point(0, 0);
					this.emptySpaceItem12.Name = "emptySpaceItem12";
					this.emptySpaceItem12.Size = new System.Drawing.Size(176, 145);
					this.emptySpaceItem12.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem13
					// 
					this.emptySpaceItem13.AllowHotTrack = false;
					this.emptySpaceItem13.Location = new System.Drawing.Point(529, 0);
					this.emptySpaceItem13.Name = "emptySpaceItem13";
					this.emptySpaceItem13.Size = new System.Drawing.Size(177, 145);
					this.emptySpaceItem13.TextSize = new System.Drawing.Size(0, 0);
					// 
					// npGroups
					// 
					this.npGroups.Caption = "npGroups";
					this.npGroups.Controls.Add(this.lcGroups);
					this.npGroups.Name = "npGroups";
					this.npGroups.Size = new System.Drawing.Size(726, 165);
					// 
					// lcGroups
					// 
					this.lcGroups.Controls.Add(this.clbcGroups);
					this.lcGroups.Dock = DockStyle.Fill;
					this.lcGroups.Location = new System.Drawing.Point(0, 0);
					this.lcGroups.Name = "lcGroups";
					this.lcGroups.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(902, 271, 650, 400);
					this.lcGroups.Root = this.layoutControlGroup2;
					this.lcGroups.Size = new System.Drawing.Size(726, 165);
					this.lcGroups.TabIndex = 7;
					this.lcGroups.Text = "layoutControl1";
					// 
					// clbcGroups
					// 
					this.clbcGroups.Location = new System.Drawing.Point(200, 49);
					this.clbcGroups.Name = "clbcGroups";
					this.clbcGroups.Size = new System.Drawing.Size(325, 92);
					this.clbcGroups.StyleController = this.lcGroups;
					this.clbcGroups.TabIndex = 6;
					// 
					// layoutControlGroup2
					// 
					this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.layoutControlGroup2.GroupBordersVisible = false;
					this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem4,
            this.layoutControlGroup7,
            this.emptySpaceItem9});
					this.layoutControlGroup2.Name = "Root";
					this.layoutControlGroup2.Size = new System.Drawing.Size(726, 165);
					this.layoutControlGroup2.TextVisible = false;
					// 
					// emptySpaceItem4
					// 
					this.emptySpaceItem4.AllowHotTrack = false;
					this.emptySpaceItem4.Location = new System.Drawing.Point(529, 0);
					this.emptySpaceItem4.Name = "emptySpaceItem4";
					this.emptySpaceItem4.Size = new System.Drawing.Size(177, 145);
					this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
					// 
					// layoutControlGroup7
					// 
					this.layoutControlGroup7.BestFitWeight = 200;
					this.layoutControlGroup7.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciGroups});
					this.layoutControlGroup7.Location = new System.Drawing.Point(176, 0);
					this.layoutControlGroup7.Name = "layoutControlGroup7";
					this.layoutControlGroup7.Size = new System.Drawing.Size(353, 145);
					this.layoutControlGroup7.Text = "Add company to the following company groups:";
					// 
					// lciGroups
					// 
					this.lciGroups.BestFitWeight = 200;
					this.lciGroups.Control = this.clbcGroups;
					this.lciGroups.Location = new System.Drawing.Point(0, 0);
					this.lciGroups.Name = "lciGroups";
					this.lciGroups.Size = new System.Drawing.Size(329, 96);
					this.lciGroups.Text = "Add company to the following company groups:";
					this.lciGroups.TextLocation = DevExpress.Utils.Locations.Top;
					this.lciGroups.TextSize = new System.Drawing.Size(0, 0);
					this.lciGroups.TextVisible = false;
					// 
					// emptySpaceItem9
					// 
					this.emptySpaceItem9.AllowHotTrack = false;
					this.emptySpaceItem9.Location = new System.Drawing.Point(0, 0);
					this.emptySpaceItem9.Name = "emptySpaceItem9";
					this.emptySpaceItem9.Size = new System.Drawing.Size(176, 145);
					this.emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
					// 
					// npYears
					// 
					this.npYears.Caption = "npYears";
					this.npYears.Controls.Add(this.lcYears);
					this.npYears.Name = "npYears";
					this.npYears.Size = new System.Drawing.Size(726, 165);
					// 
					// lcYears
					// 
					this.lcYears.Controls.Add(this.textEdit1);
					this.lcYears.Controls.Add(this.deTaxYearEnd);
					this.lcYears.Controls.Add(this.deTaxYearStart);
					this.lcYears.Dock = DockStyle.Fill;
					this.lcYears.Location = new System.Drawing.Point(0, 0);
					this.lcYears.Name = "lcYears";
					this.lcYears.Root = this.layoutControlGroup1;
					this.lcYears.Size = new System.Drawing.Size(726, 165);
					this.lcYears.TabIndex = 20;
					this.lcYears.Text = "lcYears";
					// 
					// textEdit1
					// 
					this.textEdit1.Location = new System.Drawing.Point(258, 121);
					this.textEdit1.Name = "textEdit1";
					this.textEdit1.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
					this.textEdit1.Properties.MaskSettings.Set("mask", "P");
					this.textEdit1.Properties.UseMaskAsDisplayFormat = true;
					this.textEdit1.Size = new System.Drawing.Size(267, 20);
					this.textEdit1.StyleController = this.lcYears;
					this.textEdit1.TabIndex = 11;
					// 
					// deTaxYearEnd
					// 
					this.deTaxYearEnd.EditValue = null;
					this.deTaxYearEnd.Location = new System.Drawing.Point(258, 74);
					this.deTaxYearEnd.Name = "deTaxYearEnd";
					this.deTaxYearEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.deTaxYearEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.deTaxYearEnd.Properties.MaskSettings.Set("mask", "Y");
					this.deTaxYearEnd.Properties.ShowToday = false;
					this.deTaxYearEnd.Properties.UseMaskAsDisplayFormat = true;
					this.deTaxYearEnd.Properties.VistaCalendarInitialViewStyle = DevExpress.XtraEditors.VistaCalendarInitialViewStyle.YearView;
					this.deTaxYearEnd.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
					this.deTaxYearEnd.Size = new System.Drawing.Size(267, 20);
					this.deTaxYearEnd.StyleController = this.lcYears;
					this.deTaxYearEnd.TabIndex = 8;
					this.deTaxYearEnd.DateTimeChanged += new System.EventHandler(this.yearDateValue_DateTimeChanged);
					// 
					// deTaxYearStart
					// 
					this.deTaxYearStart.EditValue = null;
					this.deTaxYearStart.Location = new System.Drawing.Point(258, 50);
					this.deTaxYearStart.Name = "deTaxYearStart";
					this.deTaxYearStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.deTaxYearStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.deTaxYearStart.Properties.MaskSettings.Set("mask", "Y");
					this.deTaxYearStart.Properties.ShowToday = false;
					this.deTaxYearStart.Properties.UseMaskAsDisplayFormat = true;
					this.deTaxYearStart.Properties.VistaCalendarInitialViewStyle = DevExpress.XtraEditors.VistaCalendarInitialViewStyle.YearView;
					this.deTaxYearStart.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
					this.deTaxYearStart.Size = new System.Drawing.Size(267, 20);
					this.deTaxYearStart.StyleController = this.lcYears;
					this.deTaxYearStart.TabIndex = 4;
					this.deTaxYearStart.DateTimeChanged += new System.EventHandler(this.yearDateValue_DateTimeChanged);
					// 
					// layoutControlGroup1
					// 
					this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.layoutControlGroup1.GroupBordersVisible = false;
					this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgTaxYear,
            this.emptySpaceItem15,
            this.emptySpaceItem16});
					this.layoutControlGroup1.Name = "layoutControlGroup1";
					this.layoutControlGroup1.Size = new System.Drawing.Size(726, 165);
					this.layoutControlGroup1.TextVisible = false;
					// 
					// lcgTaxYear
					// 
					this.lcgTaxYear.GroupStyle = DevExpress.Utils.GroupStyle.Light;
					this.lcgTaxYear.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciTaxYearFrom,
            this.lciTaxYearTo,
            this.lciTaxRate,
            this.emptySpaceItem10});
					this.lcgTaxYear.Location = new System.Drawing.Point(176, 0);
					this.lcgTaxYear.Name = "lcgTaxYear";
					this.lcgTaxYear.Size = new System.Drawing.Size(353, 145);
					this.lcgTaxYear.Text = "Initial Tax Year";
					// 
					// lciTaxYearFrom
					// 
					this.lciTaxYearFrom.BestFitWeight = 200;
					this.lciTaxYearFrom.Control = this.deTaxYearStart;
					this.lciTaxYearFrom.Location = new System.Drawing.Point(0, 0);
					this.lciTaxYearFrom.Name = "lciTaxYearFrom";
					this.lciTaxYearFrom.Size = new System.Drawing.Size(329, 24);
					this.lciTaxYearFrom.Text = "From:";
					this.lciTaxYearFrom.TextSize = new System.Drawing.Size(46, 13);
					// 
					// lciTaxYearTo
					// 
					this.lciTaxYearTo.Control = this.deTaxYearEnd;
					this.lciTaxYearTo.Location = new System.Drawing.Point(0, 24);
					this.lciTaxYearTo.Name = "lciTaxYearTo";
					this.lciTaxYearTo.Size = new System.Drawing.Size(329, 24);
					this.lciTaxYearTo.Text = "to:";
					this.lciTaxYearTo.TextSize = new System.Drawing.Size(46, 13);
					// 
					// lciTaxRate
					// 
					this.lciTaxRate.Control = this.textEdit1;
					this.lciTaxRate.Location = new System.Drawing.Point(0, 71);
					this.lciTaxRate.Name = "lciTaxRate";
					this.lciTaxRate.Size = new System.Drawing.Size(329, 24);
					this.lciTaxRate.Text = "Tax Rate:";
					this.lciTaxRate.TextSize = new System.Drawing.Size(46, 13);
					// 
					// emptySpaceItem10
					// 
					this.emptySpaceItem10.AllowHotTrack = false;
					this.emptySpaceItem10.Location = new System.Drawing.Point(0, 48);
					this.emptySpaceItem10.Name = "emptySpaceItem10";
					this.emptySpaceItem10.Size = new System.Drawing.Size(329, 23);
					this.emptySpaceItem10.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem15
					// 
					this.emptySpaceItem15.AllowHotTrack = false;
					this.emptySpaceItem15.Location = new System.Drawing.Point(0, 0);
					this.emptySpaceItem15.Name = "emptySpaceItem15";
					this.emptySpaceItem15.Size = new System.Drawing.Size(176, 145);
					this.emptySpaceItem15.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem16
					// 
					this.emptySpaceItem16.AllowHotTrack = false;
					this.emptySpaceItem16.Location = new System.Drawing.Point(529, 0);
					this.emptySpaceItem16.Name = "emptySpaceItem16";
					this.emptySpaceItem16.Size = new System.Drawing.Size(177, 145);
					this.emptySpaceItem16.TextSize = new System.Drawing.Size(0, 0);
					// 
					// npTemplates
					// 
					this.npTemplates.Caption = "npTemplates";
					this.npTemplates.Controls.Add(this.lcTemplates);
					this.npTemplates.Name = "npTemplates";
					this.npTemplates.Size = new System.Drawing.Size(726, 165);
					// 
					// lcTemplates
					// 
					this.lcTemplates.Controls.Add(this.ceDefaultTemplates);
					this.lcTemplates.Controls.Add(this.ceClonedTemplates);
					this.lcTemplates.Controls.Add(this.ceNoTemplates);
					this.lcTemplates.Controls.Add(this.cbeCompanyTemplates);
					this.lcTemplates.Dock = DockStyle.Fill;
					this.lcTemplates.Location = new System.Drawing.Point(0, 0);
					this.lcTemplates.Name = "lcTemplates";
					this.lcTemplates.Root = this.layoutControlGroup6;
					this.lcTemplates.Size = new System.Drawing.Size(726, 165);
					this.lcTemplates.TabIndex = 0;
					this.lcTemplates.Text = "layoutControl2";
					// 
					// ceDefaultTemplates
					// 
					this.ceDefaultTemplates.Location = new System.Drawing.Point(200, 49);
					this.ceDefaultTemplates.Name = "ceDefaultTemplates";
					this.ceDefaultTemplates.Properties.Caption = "Default calculation templates";
					this.ceDefaultTemplates.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
					this.ceDefaultTemplates.Properties.RadioGroupIndex = 1;
					this.ceDefaultTemplates.Size = new System.Drawing.Size(325, 20);
					this.ceDefaultTemplates.StyleController = this.lcTemplates;
					this.ceDefaultTemplates.TabIndex = 8;
					this.ceDefaultTemplates.TabStop = false;
					// 
					// ceClonedTemplates
					// 
					this.ceClonedTemplates.Location = new System.Drawing.Point(200, 73);
					this.ceClonedTemplates.Name = "ceClonedTemplates";
					this.ceClonedTemplates.Properties.Caption = "Calclation templates cloned from:";
					this.ceClonedTemplates.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
					this.ceClonedTemplates.Properties.RadioGroupIndex = 1;
					this.ceClonedTemplates.Size = new System.Drawing.Size(325, 20);
					this.ceClonedTemplates.StyleController = this.lcTemplates;
					this.ceClonedTemplates.TabIndex = 9;
					this.ceClonedTemplates.TabStop = false;
					// 
					// ceNoTemplates
					// 
					this.ceNoTemplates.Location = new System.Drawing.Point(200, 121);
					this.ceNoTemplates.Name = "ceNoTemplates";
					this.ceNoTemplates.Properties.Caption = "No calculation templates (advanced)";
					this.ceNoTemplates.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
					this.ceNoTemplates.Properties.RadioGroupIndex = 1;
					this.ceNoTemplates.Size = new System.Drawing.Size(325, 20);
					this.ceNoTemplates.StyleController = this.lcTemplates;
					this.ceNoTemplates.TabIndex = 7;
					this.ceNoTemplates.TabStop = false;
					// 
					// cbeCompanyTemplates
					// 
					this.cbeCompanyTemplates.Location = new System.Drawing.Point(220, 97);
					this.cbeCompanyTemplates.Name = "cbeCompanyTemplates";
					this.cbeCompanyTemplates.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
					this.cbeCompanyTemplates.Properties.Sorted = true;
					this.cbeCompanyTemplates.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
					this.cbeCompanyTemplates.Size = new System.Drawing.Size(305, 20);
					this.cbeCompanyTemplates.StyleController = this.lcTemplates;
					this.cbeCompanyTemplates.TabIndex = 10;
					// 
					// layoutControlGroup6
					// 
					this.layoutControlGroup6.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.layoutControlGroup6.GroupBordersVisible = false;
					this.layoutControlGroup6.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroup9,
            this.emptySpaceItem7,
            this.emptySpaceItem8});
					this.layoutControlGroup6.Name = "layoutControlGroup6";
					this.layoutControlGroup6.Size = new System.Drawing.Size(726, 165);
					this.layoutControlGroup6.TextVisible = false;
					// 
					// layoutControlGroup9
					// 
					this.layoutControlGroup9.CustomizationFormText = "Setup company calculations with:";
					this.layoutControlGroup9.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciDefaultTemplates,
            this.lciClonedTemplates,
            this.lciNoTemplates,
            this.lciCompanyTemplates});
					this.layoutControlGroup9.Location = new System.Drawing.Point(176, 0);
					this.layoutControlGroup9.Name = "layoutControlGroup9";
					this.layoutControlGroup9.OptionsItemText.TextToControlDistance = 3;
					this.layoutControlGroup9.Size = new System.Drawing.Size(353, 145);
					this.layoutControlGroup9.Text = "Setup company calculations with:";
					// 
					// lciDefaultTemplates
					// 
					this.lciDefaultTemplates.BestFitWeight = 200;
					this.lciDefaultTemplates.Control = this.ceDefaultTemplates;
					this.lciDefaultTemplates.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciDefaultTemplates.CustomizationFormText = "layoutControlItem3";
					this.lciDefaultTemplates.Location = new System.Drawing.Point(0, 0);
					this.lciDefaultTemplates.Name = "lciDefaultTemplates";
					this.lciDefaultTemplates.Size = new System.Drawing.Size(329, 24);
					this.lciDefaultTemplates.TextSize = new System.Drawing.Size(0, 0);
					this.lciDefaultTemplates.TextVisible = false;
					// 
					// lciClonedTemplates
					// 
					this.lciClonedTemplates.Control = this.ceClonedTemplates;
					this.lciClonedTemplates.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciClonedTemplates.CustomizationFormText = "layoutControlItem4";
					this.lciClonedTemplates.Location = new System.Drawing.Point(0, 24);
					this.lciClonedTemplates.Name = "lciClonedTemplates";
					this.lciClonedTemplates.Size = new System.Drawing.Size(329, 24);
					this.lciClonedTemplates.TextSize = new System.Drawing.Size(0, 0);
					this.lciClonedTemplates.TextVisible = false;
					// 
					// lciNoTemplates
					// 
					this.lciNoTemplates.Control = this.ceNoTemplates;
					this.lciNoTemplates.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciNoTemplates.CustomizationFormText = "layoutControlItem2";
					this.lciNoTemplates.Location = new System.Drawing.Point(0, 72);
					this.lciNoTemplates.Name = "lciNoTemplates";
					this.lciNoTemplates.Size = new System.Drawing.Size(329, 24);
					this.lciNoTemplates.TextSize = new System.Drawing.Size(0, 0);
					this.lciNoTemplates.TextVisible = false;
					// 
					// lciCompanyTemplates
					// 
					this.lciCompanyTemplates.Control = this.cbeCompanyTemplates;
					this.lciCompanyTemplates.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
					this.lciCompanyTemplates.CustomizationFormText = "lciCompanyTemplates";
					this.lciCompanyTemplates.Location = new System.Drawing.Point(0, 48);
					this.lciCompanyTemplates.Name = "lciCompanyTemplates";
					this.lciCompanyTemplates.Padding = new DevExpress.XtraLayout.Utils.Padding(22, 2, 2, 2);
					this.lciCompanyTemplates.Size = new System.Drawing.Size(329, 24);
					this.lciCompanyTemplates.TextSize = new System.Drawing.Size(0, 0);
					this.lciCompanyTemplates.TextVisible = false;
					// 
					// emptySpaceItem7
					// 
					this.emptySpaceItem7.AllowHotTrack = false;
					this.emptySpaceItem7.Location = new System.Drawing.Point(0, 0);
					this.emptySpaceItem7.Name = "emptySpaceItem7";
					this.emptySpaceItem7.Size = new System.Drawing.Size(176, 145);
					this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
					// 
					// emptySpaceItem8
					// 
					this.emptySpaceItem8.AllowHotTrack = false;
					this.emptySpaceItem8.Location = new System.Drawing.Point(529, 0);
					this.emptySpaceItem8.Name = "emptySpaceItem8";
					this.emptySpaceItem8.Size = new System.Drawing.Size(177, 145);
					this.emptySpaceItem8.TextSize = new System.Drawing.Size(0, 0);
					// 
					// npReview
					// 
					this.npReview.Caption = "npReview";
					this.npReview.Name = "npReview";
					this.npReview.Size = new System.Drawing.Size(726, 165);
					// 
					// spbWizard
					// 
					this.spbWizard.Appearances.ItemAppearance.ContentBlockAppearance.Caption.Options.UseTextOptions = true;
					this.spbWizard.Appearances.ItemAppearance.ContentBlockAppearance.Caption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
					this.spbWizard.ItemOptions.Indicator.ActiveStateImageOptions.SvgImageSize = new System.Drawing.Size(20, 20);
					this.spbWizard.ItemOptions.Indicator.InactiveStateImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
					this.spbWizard.Items.Add(this.spbiCompanyName);
					this.spbWizard.Items.Add(this.spbiYears);
					this.spbWizard.Items.Add(this.spbiCurrencies);
					this.spbWizard.Items.Add(this.spbiTemplates);
					this.spbWizard.Items.Add(this.spbiGroups);
					this.spbWizard.Items.Add(this.stepProgressBarItem1);
					this.spbWizard.Location = new System.Drawing.Point(54, 12);
					this.spbWizard.Name = "spbWizard";
					this.spbWizard.Size = new System.Drawing.Size(642, 90);
					this.spbWizard.StyleController = this.lcRoot;
					this.spbWizard.TabIndex = 9;
					this.spbWizard.SelectedItemChanged += new DevExpress.XtraEditors.StepProgressBarSelectedItemChangedEventHandler(this.spbWizard_SelectedItemChanged);
					// 
					// spbiCompanyName
					// 
					this.spbiCompanyName.ContentBlock2.Caption = "Company Name & Options";
					this.spbiCompanyName.Name = "spbiCompanyName";
					this.spbiCompanyName.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("spbiCompanyName.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// spbiYears
					// 
					this.spbiYears.ContentBlock2.Caption = "Tax & Financial Years";
					this.spbiYears.Name = "spbiYears";
					this.spbiYears.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("spbiYears.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// spbiCurrencies
					// 
					this.spbiCurrencies.ContentBlock2.Caption = "Currencies & Jurisdiction";
					this.spbiCurrencies.Name = "spbiCurrencies";
					this.spbiCurrencies.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("spbiCurrencies.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// spbiTemplates
					// 
					this.spbiTemplates.ContentBlock2.Caption = "Groups";
					this.spbiTemplates.Name = "spbiTemplates";
					this.spbiTemplates.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("spbiTemplates.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// spbiGroups
					// 
					this.spbiGroups.ContentBlock2.Caption = "Calculation Templates";
					this.spbiGroups.Name = "spbiGroups";
					this.spbiGroups.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("spbiGroups.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// stepProgressBarItem1
					// 
					this.stepProgressBarItem1.ContentBlock2.Caption = "Review and create...";
					this.stepProgressBarItem1.Name = "stepProgressBarItem1";
					this.stepProgressBarItem1.Options.Indicator.InactiveStateImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("stepProgressBarItem1.Options.Indicator.InactiveStateImageOptions.SvgImage")));
					// 
					// lcRoot
					// 
					this.lcRoot.Controls.Add(this.sbCancel);
					this.lcRoot.Controls.Add(this.sbNext);
					this.lcRoot.Controls.Add(this.sbPrevious);
					this.lcRoot.Controls.Add(this.nfMain);
					this.lcRoot.Controls.Add(this.spbWizard);
					this.lcRoot.Dock = DockStyle.Fill;
					this.lcRoot.Location = new System.Drawing.Point(0, 0);
					this.lcRoot.Name = "lcRoot";
					this.lcRoot.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1202, 334, 650, 400);
					this.lcRoot.Root = this.layoutControlGroup5;
					this.lcRoot.Size = new System.Drawing.Size(750, 309);
					this.lcRoot.TabIndex = 10;
					this.lcRoot.Text = "layoutControl1";
					// 
					// sbCancel
					// 
					this.sbCancel.DialogResult = DialogResult.Cancel;
					this.sbCancel.Location = new System.Drawing.Point(12, 275);
					this.sbCancel.MinimumSize = new System.Drawing.Size(100, 0);
					this.sbCancel.Name = "sbCancel";
					this.sbCancel.Size = new System.Drawing.Size(100, 22);
					this.sbCancel.StyleController = this.lcRoot;
					this.sbCancel.TabIndex = 12;
					this.sbCancel.Text = "Cancel";
					this.sbCancel.Click += new System.EventHandler(this.btnCancel_Click);
					// 
					// sbNext
					// 
					this.sbNext.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
					this.sbNext.AutoWidthInLayoutControl = true;
					this.sbNext.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
					this.sbNext.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("sbNext.ImageOptions.SvgImage")));
					this.sbNext.Location = new System.Drawing.Point(700, 39);
					this.sbNext.Name = "sbNext";
					this.sbNext.Size = new System.Drawing.Size(38, 36);
					this.sbNext.StyleController = this.lcRoot;
					this.sbNext.TabIndex = 11;
					this.sbNext.Click += new System.EventHandler(this.sbNext_Click);
					// 
					// sbPrevious
					// 
					this.sbPrevious.AutoWidthInLayoutControl = true;
					this.sbPrevious.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
					this.sbPrevious.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("sbPrevious.ImageOptions.SvgImage")));
					this.sbPrevious.Location = new System.Drawing.Point(12, 39);
					this.sbPrevious.Name = "sbPrevious";
					this.sbPrevious.Size = new System.Drawing.Size(38, 36);
					this.sbPrevious.StyleController = this.lcRoot;
					this.sbPrevious.TabIndex = 10;
					this.sbPrevious.Click += new System.EventHandler(this.sbPrevious_Click);
					// 
					// layoutControlGroup5
					// 
					this.layoutControlGroup5.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
					this.layoutControlGroup5.GroupBordersVisible = false;
					this.layoutControlGroup5.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciProgress,
            this.lciNavigationFrame,
            this.lciPreviousButton,
            this.lciNextButton,
            this.emptySpaceItem11,
            this.layoutControlItem1});
					this.layoutControlGroup5.Name = "Root";
					this.layoutControlGroup5.Size = new System.Drawing.Size(750, 309);
					this.layoutControlGroup5.TextVisible = false;
					// 
					// lciProgress
					// 
					this.lciProgress.Control = this.spbWizard;
					this.lciProgress.Location = new System.Drawing.Point(42, 0);
					this.lciProgress.MinSize = new System.Drawing.Size(54, 94);
					this.lciProgress.Name = "lciProgress";
					this.lciProgress.Size = new System.Drawing.Size(646, 94);
					this.lciProgress.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
					this.lciProgress.TextSize = new System.Drawing.Size(0, 0);
					this.lciProgress.TextVisible = false;
					// 
					// lciNavigationFrame
					// 
					this.lciNavigationFrame.Control = this.nfMain;
					this.lciNavigationFrame.Location = new System.Drawing.Point(0, 94);
					this.lciNavigationFrame.Name = "lciNavigationFrame";
					this.lciNavigationFrame.Size = new System.Drawing.Size(730, 169);
					this.lciNavigationFrame.TextSize = new System.Drawing.Size(0, 0);
					this.lciNavigationFrame.TextVisible = false;
					// 
					// lciPreviousButton
					// 
					this.lciPreviousButton.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
					this.lciPreviousButton.Control = this.sbPrevious;
					this.lciPreviousButton.Location = new System.Drawing.Point(0, 0);
					this.lciPreviousButton.Name = "lciPreviousButton";
					this.lciPreviousButton.Size = new System.Drawing.Size(42, 94);
					this.lciPreviousButton.TextSize = new System.Drawing.Size(0, 0);
					this.lciPreviousButton.TextVisible = false;
					// 
					// lciNextButton
					// 
					this.lciNextButton.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
					this.lciNextButton.Control = this.sbNext;
					this.lciNextButton.Location = new System.Drawing.Point(688, 0);
					this.lciNextButton.Name = "lciNextButton";
					this.lciNextButton.Size = new System.Drawing.Size(42, 94);
					this.lciNextButton.TextSize = new System.Drawing.Size(0, 0);
					this.lciNextButton.TextVisible = false;
					// 
					// emptySpaceItem11
					// 
					this.emptySpaceItem11.AllowHotTrack = false;
					this.emptySpaceItem11.Location = new System.Drawing.Point(104, 263);
					this.emptySpaceItem11.Name = "emptySpaceItem11";
					this.emptySpaceItem11.Size = new System.Drawing.Size(626, 26);
					this.emptySpaceItem11.TextSize = new System.Drawing.Size(0, 0);
					// 
					// layoutControlItem1
					// 
					this.layoutControlItem1.Control = this.sbCancel;
					this.layoutControlItem1.Location = new System.Drawing.Point(0, 263);
					this.layoutControlItem1.Name = "layoutControlItem1";
					this.layoutControlItem1.Size = new System.Drawing.Size(104, 26);
					this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
					this.layoutControlItem1.TextVisible = false;
					// 
					// svgImageCollection1
					// 
					this.svgImageCollection1.Add("markcomplete", "image://svgimages/outlook inspired/markcomplete.svg");
					this.svgImageCollection1.Add("actions_delete", "image://svgimages/icon builder/actions_delete.svg");
					this.svgImageCollection1.Add("bo_organization", "image://svgimages/business objects/bo_organization.svg");
					this.svgImageCollection1.Add("longdate", "image://svgimages/spreadsheet/longdate.svg");
					this.svgImageCollection1.Add("currency", "image://svgimages/dashboards/currency.svg");
					this.svgImageCollection1.Add("group", "image://svgimages/dashboards/group.svg");
					this.svgImageCollection1.Add("calculationoptions", "image://svgimages/spreadsheet/calculationoptions.svg");
					this.svgImageCollection1.Add("newdatasource", "image://svgimages/dashboards/newdatasource.svg");
					// 
					// NewCompanyWizard2
					// 
					this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
					this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
					this.ClientSize = new System.Drawing.Size(750, 309);
					this.Controls.Add(this.lcRoot);
					this.FormBorderStyle = FormBorderStyle.FixedDialog;
					this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("NewCompanyWizard2.IconOptions.Icon")));
					this.MaximizeBox = false;
					this.MinimizeBox = false;
					this.Name = "NewCompanyWizard2";
					this.StartPosition = FormStartPosition.CenterParent;
					this.Text = "New Company Wizard";
					this.Load += new System.EventHandler(this.TCCompanyWizard_Load);
					((System.ComponentModel.ISupportInitialize)(this.nfMain)).EndInit();
					this.nfMain.ResumeLayout(false);
					this.npCompanyName.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.lcCompanyDetails)).EndInit();
					this.lcCompanyDetails.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.ceRoyalties.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.ceForeignCompany.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.ceConsolidationCompany.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.ceDivision.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.teCompanyName.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciCompanyName)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciDivision)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciConsolidationCompany)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciForeignCompany)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciRoyalties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem14)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
					this.npCurrencies.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.lcCurrencies)).EndInit();
					this.lcCurrencies.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.cbeLocalCurrency.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeFunctionalCurrency.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeTaxJurisdiction.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciInitialLocalCurrency)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxJurisdiction)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciInitialFunctionalCurrency)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem12)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem13)).EndInit();
					this.npGroups.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.lcGroups)).EndInit();
					this.lcGroups.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.clbcGroups)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciGroups)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
					this.npYears.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.lcYears)).EndInit();
					this.lcYears.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearEnd.Properties.CalendarTimeProperties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearEnd.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearStart.Properties.CalendarTimeProperties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.deTaxYearStart.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lcgTaxYear)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxYearFrom)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxYearTo)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciTaxRate)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem10)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem15)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem16)).EndInit();
					this.npTemplates.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.lcTemplates)).EndInit();
					this.lcTemplates.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.ceDefaultTemplates.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.ceClonedTemplates.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.ceNoTemplates.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.cbeCompanyTemplates.Properties)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup9)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciDefaultTemplates)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciClonedTemplates)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNoTemplates)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciCompanyTemplates)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.spbWizard)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lcRoot)).EndInit();
					this.lcRoot.ResumeLayout(false);
					((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciProgress)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNavigationFrame)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciPreviousButton)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.lciNextButton)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem11)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.svgImageCollection1)).EndInit();
					this.ResumeLayout(false);
            }
            catch (Exception exception)
            {
                if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, new[] { "$exception" }, new object[] { exception }))
                {
                    NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                }
                throw;
            }
            if (NewCompanyWizard2Tracer.ShouldTrace(traceName, traceLevel, null, null))
            {
                NewCompanyWizard2Tracer.TraceLeave(traceName, traceLevel, traceStartTime, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
		}

        /// <summary>
        /// Holds the six pages in the order that spbWizard_SelectedItemChanged expects: name,
        /// years, currencies, groups, templates, review.
        /// </summary>
        private DevExpress.XtraBars.Navigation.NavigationFrame nfMain;
        private DevExpress.XtraBars.Navigation.NavigationPage npCompanyName;
        private DevExpress.XtraBars.Navigation.NavigationPage npCurrencies;
        private DevExpress.XtraBars.Navigation.NavigationPage npGroups;
        private DevExpress.XtraLayout.LayoutControl lcCompanyDetails;
        private DevExpress.XtraEditors.CheckEdit ceRoyalties;
        private DevExpress.XtraEditors.CheckEdit ceForeignCompany;
        private DevExpress.XtraEditors.CheckEdit ceConsolidationCompany;
        private DevExpress.XtraEditors.CheckEdit ceDivision;
        /// <summary>
        /// Its text is checked for blankness locally and for uniqueness on the server by
        /// ValidateCompanyInputs, and is sent as Company.Name.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit teCompanyName;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem lciCompanyName;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciDivision;
        private DevExpress.XtraLayout.LayoutControlItem lciConsolidationCompany;
        private DevExpress.XtraLayout.LayoutControlItem lciForeignCompany;
        private DevExpress.XtraLayout.LayoutControlItem lciRoyalties;
        private DevExpress.XtraBars.Navigation.NavigationPage npYears;
        private DevExpress.XtraLayout.LayoutControl lcYears;
        private DevExpress.XtraEditors.DateEdit deTaxYearEnd;
        private DevExpress.XtraEditors.DateEdit deTaxYearStart;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlGroup lcgTaxYear;
        private DevExpress.XtraLayout.LayoutControlItem lciTaxYearFrom;
        private DevExpress.XtraLayout.LayoutControlItem lciTaxYearTo;
        private DevExpress.XtraLayout.LayoutControl lcCurrencies;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        /// <summary>
        /// Bound to the Group list in Load; its checked items become the comma-joined GroupIDs.
        /// </summary>
        private DevExpress.XtraEditors.CheckedListBoxControl clbcGroups;
        /// <summary>
        /// Six items whose indexes drive the visible page, the button states and the image choice;
        /// index 0 is the only step whose icon also reflects validation.
        /// </summary>
        private DevExpress.XtraEditors.StepProgressBar spbWizard;
        private DevExpress.XtraEditors.StepProgressBarItem spbiCompanyName;
        private DevExpress.XtraEditors.StepProgressBarItem spbiYears;
        private DevExpress.XtraEditors.StepProgressBarItem spbiCurrencies;
        /// <summary>
        /// Sits at index 3, so it selects npGroups and carries the caption "Groups" despite its
        /// name.
        /// </summary>
        private DevExpress.XtraEditors.StepProgressBarItem spbiTemplates;
        /// <summary>
        /// Eight images whose order matters: 0 marks a completed step, 1 an invalid name, and 2 to
        /// 7 are the active icons for steps 0 to 5.
        /// </summary>
        private DevExpress.Utils.SvgImageCollection svgImageCollection1;
        private DevExpress.XtraLayout.LayoutControl lcRoot;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup5;
        private DevExpress.XtraLayout.LayoutControlItem lciProgress;
        private DevExpress.XtraLayout.LayoutControlItem lciNavigationFrame;
        private DevExpress.XtraEditors.SimpleButton sbPrevious;
        private DevExpress.XtraLayout.LayoutControlItem lciPreviousButton;
        private DevExpress.XtraEditors.SimpleButton sbNext;
        private DevExpress.XtraLayout.LayoutControlItem lciNextButton;
        private DevExpress.XtraLayout.LayoutControl lcGroups;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem lciGroups;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup7;
        /// <summary>
        /// Sits at index 4, so it selects npTemplates and carries the caption "Calculation
        /// Templates" despite its name.
        /// </summary>
        private DevExpress.XtraEditors.StepProgressBarItem spbiGroups;
        private DevExpress.XtraEditors.ComboBoxEdit cbeLocalCurrency;
        private DevExpress.XtraLayout.LayoutControlItem lciInitialLocalCurrency;
        private DevExpress.XtraEditors.ComboBoxEdit cbeFunctionalCurrency;
        private DevExpress.XtraLayout.LayoutControlItem lciInitialFunctionalCurrency;
        private DevExpress.XtraEditors.ComboBoxEdit cbeTaxJurisdiction;
        private DevExpress.XtraLayout.LayoutControlItem lciTaxJurisdiction;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraBars.Navigation.NavigationPage npTemplates;
        private DevExpress.XtraLayout.LayoutControl lcTemplates;
        private DevExpress.XtraEditors.CheckEdit ceDefaultTemplates;
        private DevExpress.XtraEditors.CheckEdit ceClonedTemplates;
        /// <summary>
        /// Shares radio group 1 with the default and cloned options. When it is the checked one,
        /// Step4 sends CreateTemplates as false and a template company ID of 0.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit ceNoTemplates;
        private DevExpress.XtraEditors.ComboBoxEdit cbeCompanyTemplates;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup6;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup9;
        private DevExpress.XtraLayout.LayoutControlItem lciDefaultTemplates;
        private DevExpress.XtraLayout.LayoutControlItem lciClonedTemplates;
        private DevExpress.XtraLayout.LayoutControlItem lciNoTemplates;
        private DevExpress.XtraLayout.LayoutControlItem lciCompanyTemplates;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem8;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        /// <summary>
        /// Percent-masked tax-rate editor, seeded during Load.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit textEdit1;
        private DevExpress.XtraLayout.LayoutControlItem lciTaxRate;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem10;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem11;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        /// <summary>
        /// Last step, index 5; it shows npReview, which has no controls of its own, and has Next
        /// disabled.
        /// </summary>
        private DevExpress.XtraEditors.StepProgressBarItem stepProgressBarItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem12;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem13;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem14;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        /// <summary>
        /// Final page in the frame, kept at index 5 to match the last step bar item.
        /// </summary>
        private DevExpress.XtraBars.Navigation.NavigationPage npReview;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem15;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem16;
        #endregion
    }
}
