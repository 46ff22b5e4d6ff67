/*
 * Lists companies in a read-only grid, edits the selected one in a property grid, and sends each
 * toolbar action to a server endpoint. DoRefresh drives a reload: LoadLists fetches the company
 * XML, PopulateGrid redraws the grid, and the group filter is then re-applied. ProcessRowLocalData
 * turns a row's XML into the Company, Groups, BusinessActivities, TaxYear and AddDelete entries
 * that the handlers later read from that row's LocalData. Selecting a row wraps its company in a
 * CompanyUI or AdminCompanyUI for the property grid. Any edit sets Changes, and SaveChanges then
 * validates it and posts it. The group combo is registered with the main form in the constructor
 * and unregistered in OnClose, so its selection is shared with other linked filters.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Wizards;
using RenveFen.Helpers;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.PropertyEditor;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Generic;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.WebApiClient;

namespace RenveFen.UserControls.Managers
{
    public partial class CompanyControl : StatusControl
    {
        /// <summary>
        /// Holds the same names as the group combo's items, in the same order, so a group seen on
        /// many rows is added to the combo only once. It is never cleared, so names only accumulate
        /// across refreshes.
        /// </summary>
        private List<string> GroupFilterLookup;
        public CompanyControl()
        {
            GroupFilterLookup = new List<string>();
            InitializeComponent();
            dgvMain.OverideCellSkinButtons = true;
            ToggleNumOpVisibility(true);
            // Registers the combo with the main form so group filter changes are shared; OnClose
            // undoes this registration.
            Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
        }

        #region Properties
        public override String Title
        {
            get
            {
                return "Companies";
            }
        }
        #endregion

        #region Inherited Methods
        /// <summary>
        /// Runs the first load after the base load. Errors are passed to Program.HandleError at
        /// medium severity instead of escaping the load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // Describes this window to the lock mechanism as the "Companies" calculation type
                // with item 1.
                LockInfo.CalculationType = "Companies";
                LockInfo.ItemID = 1;
                // "All" and "Ungrouped" are added before DoRefresh adds any group names, so they
                // always come first in the combo. FilterCompanyList recognises them by their text.
                GroupFilterLookup.Add("All");
                toolStripGroupFilter.Items.Add("All");
                GroupFilterLookup.Add("Ungrouped");
                toolStripGroupFilter.Items.Add("Ungrouped");

                DoRefresh();
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Widens the base match. When the base declines, this window still matches a request whose
        /// RequestedWindowType is "CompanyManager". For example,
        /// {"RequestedWindowType":"CompanyManager"} gives true, while a null matchList returns
        /// whatever the base returned.
        /// </summary>
        public override Boolean CanBringToFront(Dictionary<String, String> matchList)
        {
            var ret = base.CanBringToFront(matchList);
            try
            {
                if (!ret && matchList != null)
                {
                    if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CompanyManager")
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
            return ret;
        }

        /// <summary>
        /// Reloads only for refresh requests aimed at this window: the objects must contain "SELF",
        /// and either have no "Window" key or have Window equal to "CompanyManager". For example,
        /// SELF together with Window="TaxYears" is ignored.
        /// </summary>
        protected override void RefreshForm(Object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                Boolean processRefresh = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("SELF"))
                    {
                        if (e.Objects.ContainsKey("Window"))
                        {
                            if (e.Objects["Window"] == "CompanyManager")
                            {
                                processRefresh = true;
                            }
                        }
                        else
                        {
                            processRefresh = true;
                        }
                    }
                }

                if (processRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// The order matters: the XML must be parsed before the grid is drawn, and the rows must
        /// exist before the filter can hide or show them.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
            // When the main form holds a different, non-empty group filter, the combo text is set
            // to that filter. Otherwise the current combo selection is applied directly to the new
            // rows.
            if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter && Program.MainTCForm.CurrentGroupFilter.Length > 0) toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;
            else FilterCompanyList();
        }

        /// <summary>
        /// Returns false only when a validation check fails. It returns true both after a
        /// successful post and when there is nothing to save, either because Changes is false or
        /// because nothing is selected.
        /// </summary>
        protected override bool SaveChanges()
        {
            bool ret = false;

            if (Changes && pgMain.SelectedObject != null)
            {
                // The cast assumes that PopulateObject placed the selected object, which is always
                // a CompanyUI or a subclass of it.
                var uiCompany = (CompanyUI)pgMain.SelectedObject;
                // Empty date strings become null dates. Any other text must match "yyyy/MM/dd"
                // exactly under the invariant culture, otherwise ParseExact throws
                // FormatException, which reaches the caller's catch.
                var company = new Data.Company
                {
                    ID = uiCompany.CompanyID
                    ,
                    Name = uiCompany.CompanyName
                    ,
                    IsForConsolidation = uiCompany.IsForConsolidation
                    ,
                    IsForeign = uiCompany.IsForeign
                    ,
                    IsDivision = uiCompany.IsDivision
                    ,
                    AcquisitionDate = string.IsNullOrEmpty(uiCompany.AcquisitionDate) ? new DateTime?() : DateTime.ParseExact(uiCompany.AcquisitionDate, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)
                    ,
                    DisposalDate = string.IsNullOrEmpty(uiCompany.DisposalDate) ? new DateTime?() : DateTime.ParseExact(uiCompany.DisposalDate, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)
                    ,
                    InclusionPercentage = uiCompany.InclusionPercentage
                    ,
                    CompanyReference = uiCompany.CompanyReference
                    ,
                    UseCBC = uiCompany.UseCBC
                    ,
                    TaxJurisdiction = uiCompany.TaxJurisdiction
                    ,
                    IncorporatedIn = uiCompany.IncorporatedIn
                    ,
                    ClassifierTemplate = uiCompany.ClassifierTemplate
                    ,
                    UseRoyalty = uiCompany.UseRoyalty
                };
                // The three review and approval settings are copied only from an AdminCompanyUI,
                // which PopulateObject builds only for the System Administrator role.
                if (uiCompany is AdminCompanyUI adminCompany)
                {
                    company.ReviewerCalculationEditable = adminCompany.ReviewerCalculationEditable;
                    company.ApproverCalculationEditable = adminCompany.ApproverCalculationEditable;
                    company.IncludeReviewStage = adminCompany.IncludeReviewStage;
                }
                // Checked only when both dates are present. For example, an acquisition on
                // 2019/03/01 with a first tax year starting 2020/01/01 is rejected, and nothing is
                // posted.
                if (company.AcquisitionDate is {} acquisitionDate && uiCompany.FirstTaxYearStart is  {} firstTaxYearStart && acquisitionDate < firstTaxYearStart) {
                    XtraMessageBox.Show(this, "Company acquisition date cannot be before the start date of the first tax year", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // With CBC switched on, both the tax jurisdiction and the country of incorporation
                // must be non-empty.
                if (company.UseCBC && (string.IsNullOrEmpty(company.TaxJurisdiction) || string.IsNullOrEmpty(company.IncorporatedIn))) {
                    XtraMessageBox.Show(this, "Tax jurisdiction and country of incorporation must be set", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);

                // Sends the company together with its group list and the lock info; the returned
                // string is not used. If the call throws, the next line is skipped and Changes
                // stays true.
                Utils.ServerPostCall<String>("Company/UpdateCompany", new Dictionary<String, Object> { { "Company", company }, { "Groups", uiCompany.Groups }, { "LockInfo", lockInfo } });
                Changes = false;
                // Broadcasts a general "REFRESH" so that other windows reload after the update.
                Program.DoRefresh(new RefreshData("Companies-SaveChanges") { "REFRESH" });

                ret = true;
            }
            else
            {
                ret = true;
            }

            return ret;
        }
        #endregion

        #region Overidden XML Methods
        /// <summary>
        /// Passes the data straight through to the base class unchanged.
        /// </summary>
        protected override Dictionary<String, Object> ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator data)
        {
            return base.ProcessUpdateLocalData(data);
        }

        /// <summary>
        /// Starts from the dictionary that base.ProcessUpdateLocalData returns, then adds this
        /// window's typed entries parsed from the row XML. Groups come from the "gl" list and
        /// business activities from the "bal" list.
        /// </summary>
        protected override Dictionary<String, Object> ProcessRowLocalData(Int32 rowIndex, System.Xml.XPath.XPathNavigator data)
        {
            var ret = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                ret["Company"] = XmlHelpers.ParseAndCreateFromXML<Data.Company>(data);
                ret["Groups"] = XmlHelpers.ParseAndCreateListFromXML<Group>(data, "gl");
                ret["BusinessActivities"] = XmlHelpers.ParseAndCreateListFromXML<BusinessActivity>(data, "bal");
                ret["TaxYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
                ret["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
                // Every group name not yet seen is appended to both the lookup and the combo, so
                // the filter offers every group found across the loaded rows.
                if (ret["Groups"] != null)
                {
                    var availableGroups = (List<Data.Group>)ret["Groups"];
                    if (availableGroups != null)
                    {
                        foreach (var g in availableGroups)
                        {
                            if (!GroupFilterLookup.Contains(g.Name))
                            {
                                GroupFilterLookup.Add(g.Name);
                                toolStripGroupFilter.Items.Add(g.Name);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Requests the full company XML without a payload and hands it to the base parser, which
        /// fills the rows that PopulateGrid then draws.
        /// </summary>
        private void LoadLists()
        {
            var companyXml = Utils.ServerPostCall<String>("Company/GetCompanyXML", null);
            ParseReceivedXML(companyXml);
        }

        /// <summary>
        /// After a full redraw, the per-company buttons start disabled until a selection enables
        /// them again. Clearing CurrentCell leaves no row preselected, and an empty grid also
        /// clears the property grid.
        /// </summary>
        private void PopulateGrid(Boolean doRedraw)
        {
            DrawGrid(dgvMain, doRedraw);
            if (doRedraw)
            {
                btnCurrencyHistory.Enabled = false;
                btnBusinessActivities.Enabled = false;
                btnRecalculate.Enabled = false;
            }
            if (dgvMain.Rows.Count > 0)
            {
                dgvMain.CurrentCell = null;
            }
            else
            {
                pgMain.SelectedObject = null;
            }
        }

        /// <summary>
        /// The Business Activities button follows the company's UseCBC flag.
        /// </summary>
        private void PopulateObject(Data.Company company, String groupList, TaxYear firstTaxYear)
        {
            btnBusinessActivities.Enabled = company.UseCBC;
            // Rounds InclusionPercentage to the precision that PercentageFormat displays by
            // formatting it and parsing it back with the invariant culture. This changes the
            // company object stored in the row's LocalData itself.
            company.InclusionPercentage = decimal.Parse(company.InclusionPercentage.ToString(PercentageFormat, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
            // System Administrators get AdminCompanyUI, which carries the extra settings that
            // SaveChanges copies back.
            var co = Program.Roles.Contains("System Administrator") ? new AdminCompanyUI(company, groupList, firstTaxYear) : new CompanyUI(company, groupList, firstTaxYear);
            pgMain.SelectedObject = co;
        }
        #endregion

        #region 3rd Party Event Methods
        /// <summary>
        /// Opens the wizard modally. When a company is created, the control reloads and clears the
        /// property grid.
        /// </summary>
        private void btnAddNew_Click(Object sender, EventArgs e)
        {
            try
            {
                var wizard = new NewCompanyWizard();
                wizard.CompanyCreated += (company) => 
                    { 
                        DoRefresh();
                        pgMain.SelectedObject = null;
                    };
                wizard.ShowDialog(this);
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// After a successful save, notifies other windows with "COMPANY-UPDATED" and reloads this
        /// one. SaveChanges has already broadcast "REFRESH" by then.
        /// </summary>
        private void btnSave_Click(Object sender, EventArgs e)
        {
            try
            {
                if (SaveChanges())
                {
                    Program.DoRefresh(new RefreshData("Companies-Save") { "COMPANY-UPDATED" });
                    DoRefresh();
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Deletes the current row's company after a role check and two confirmations.
        /// </summary>
        private void btnDelete_Click(Object sender, EventArgs e)
        {
            try
            {
                var cRow = dgvMain.CurrentRow.Tag as Row;
                if (cRow != null)
                {
                    Data.Company company = null;
                    if (cRow.LocalData.ContainsKey("Company")) company = cRow.LocalData["Company"] as Data.Company;
                    if (company != null && company.IsPopulated)
                    {
                        // Only the System Administrator and Super Administrator roles may delete;
                        // anyone else gets a message and nothing is sent.
                        if (!Program.Roles.Contains("System Administrator") && !Program.Roles.Contains("Super Administrator"))
                        {
                            XtraMessageBox.Show("You do not have rights to delete the company.", "Delete company", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        // The default button is No. Only an explicit No stops here, and any other
                        // result continues to the name check.
                        if (XtraMessageBox.Show("Delete selected company?", "Delete Company?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
                        {
                            //Additional dialogue asking for confirmation with CompanyName
                            var inputKeyValue = string.Empty;
                            var cancelled = false;
                            // Repeats until the typed text equals the company name exactly, using
                            // a case-sensitive ordinal comparison. A null or empty answer ends the
                            // loop as cancelled.
                            while (true)
                            {
                                inputKeyValue = DevExpress.XtraEditors.XtraInputBox.Show("Please enter \"" + company.Name + "\" to confirm the deletion of the company, or click \"Cancel\" to cancel the operation.","Delete company confirmation", string.Empty);
                                if (string.IsNullOrEmpty(inputKeyValue))
                                {
                                    cancelled = true;
                                    break;
                                }
                                else if (inputKeyValue == company.Name)
                                {
                                    break;
                                }
                                XtraMessageBox.Show("The values don't match.  Please try again or click \"Cancel\" to cancel the operation.", "Delete company confirmation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            if (cancelled) {
                                return;
                            }

                            var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                            // Sends the id, the caller's roles and the lock info. The success
                            // message appears only if the call returns without throwing.
                            Utils.ServerPostCall<String>("Company/DeleteCompany", new Dictionary<String, Object> { { "CompanyID", company.ID }, { "Roles", Program.Roles }, { "LockInfo", lockInfo } });
                            XtraMessageBox.Show("The company \"" + company.Name + "\" has been successfully deleted. ", "Deleted company successfully", MessageBoxButtons.OK, MessageBoxIcon.Information);

                            // Other windows are told about the change, this grid reloads, and the
                            // property grid is cleared because the deleted company is gone.
                            Program.DoRefresh(new RefreshData("Companies-Delete") { "COMPANY-UPDATED" });
                            DoRefresh();
                            pgMain.SelectedObject = null;
                        }
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Opens the currency history dialog modally for the selected company. Nothing is reloaded
        /// afterwards.
        /// </summary>
        private void btnCurrencyHistory_Click(object sender, EventArgs e) {
            try {
                var cRow = dgvMain.CurrentRow.Tag as Row;

                if (cRow != null) {
                    Data.Company company = null;
                    if (cRow.LocalData.ContainsKey("Company")) company = cRow.LocalData["Company"] as Data.Company;
                    if (company != null && company.IsPopulated) {
                        var currHistory = new CompanyCurrency { CurrentCompanyID = company.ID };
                        currHistory.ShowDialog(this);
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Opens the activity selector with the row's current activities preselected. Only OK posts
        /// the new selection, after which the control reloads.
        /// </summary>
        private void btnBusinessActivities_Click(object sender, EventArgs e)
        {
            try
            {
                var cRow = dgvMain.CurrentRow.Tag as Row;
                if (cRow != null)
                {
                    Data.Company company = null;
                    if (cRow.LocalData.ContainsKey("Company")) company = cRow.LocalData["Company"] as Data.Company;
                    if (company != null && company.IsPopulated)
                    {
                        var selectedItems = new List<BusinessActivity>();
                        // If the stored value is not a List<BusinessActivity>, the `as` cast
                        // yields null and that null is handed to the dialog.
                        if (cRow.LocalData.ContainsKey("BusinessActivities")) selectedItems = cRow.LocalData["BusinessActivities"] as List<BusinessActivity>;
                        var dialog = new BusinessActivitySelector { SelectedBusinessActivities = selectedItems };
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                        {
                            var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                            Utils.ServerPostCall<String>("Company/SetBusinessActivities", new Dictionary<String, Object> { { "CompanyID", company.ID }, { "BusinessActivities", dialog.SelectedBusinessActivities }, { "LockInfo", lockInfo } });
                            DoRefresh();
                        }
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        private void btnRecalculate_Click(object sender, EventArgs e)
        {
            try
            {
                var cRow = dgvMain.CurrentRow.Tag as Row;
                if (cRow != null)
                {
                    Data.Company company = null;
                    if (cRow.LocalData.ContainsKey("Company")) company = cRow.LocalData["Company"] as Data.Company;
                    if (company != null && company.IsPopulated)
                    {
                        // The default button is Cancel (Button3), and only Yes starts the server
                        // recalculation of all calculations for the company.
                        var result = XtraMessageBox.Show(this, "Please note that this operation may take a long time. Are you sure that you want to re-calculate ALL calculations for the specified company?", "Re-calculate?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                        if (result == DialogResult.Yes)
                        {
                            var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                            Utils.ServerPostCall<String>("Company/ReCalculateCompany", new Dictionary<String, Object> { { "CompanyID", company.ID }, { "LockInfo", lockInfo } });
                            DoRefresh();
                        }
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Ignored while the grid is redrawing, so events raised during DrawGrid do not rebuild the
        /// property grid.
        /// </summary>
        private void dgvMain_SelectionChanged(object sender, EventArgs e) {
            try
            {
                if (!dgvMain.Redrawing)
                {
                    // Save, Delete and Currency History are reset on every selection change.
                    // Recalculate is not reset here; it is disabled only by PopulateGrid.
                    btnSave.Enabled = false;
                    btnDelete.Enabled = false;
                    btnCurrencyHistory.Enabled = false;
                    if (dgvMain.SelectedRows.Count == 0)
                    {
                        pgMain.SelectedObject = null;
                    }
                    else
                    {
                        var row = dgvMain.SelectedRows[0].Tag as Row;
                        if (row != null)
                        {
                            var addDelete = default(AddDelete);
                            if (row.LocalData.ContainsKey("AddDelete"))
                            {
                                addDelete = row.LocalData["AddDelete"] as AddDelete;
                            }
                            // Delete is enabled only when the row's AddDelete entry is populated
                            // and allows deletion.
                            if (addDelete != null && addDelete.IsPopulated && addDelete.Delete)
                            {
                                btnDelete.Enabled = true;
                            }
                            Data.Company company = null;
                            if (row.LocalData.ContainsKey("Company")) company = row.LocalData["Company"] as Data.Company;
                            if (company != null && company.IsPopulated)
                            {
                                var groupList = string.Empty;
                                var groups = new List<Group>();
                                if (row.LocalData.ContainsKey("Groups"))
                                {
                                    groups = row.LocalData["Groups"] as List<Group>;
                                }
                                // Aggregate without a seed throws on an empty sequence, which the
                                // Count check prevents. For example, groups "North" and "South"
                                // give "North,South".
                                if (groups != null && groups.Count > 0)
                                {
                                    groupList = groups.Select(g => g.Name).Aggregate((x, y) => x + "," + y);
                                }
                                var firstTaxYear = default(TaxYear);
                                if (row.LocalData.ContainsKey("TaxYear"))
                                {
                                    firstTaxYear = row.LocalData["TaxYear"] as TaxYear;
                                }
                                PopulateObject(company, groupList, firstTaxYear);
                                btnSave.Enabled = true;
                                btnCurrencyHistory.Enabled = true;
                                btnRecalculate.Enabled = true;

                                // Only the data provider button's text changes here; its
                                // visibility stays as the designer set it. Contacts and Address
                                // Book are shown only once the company's data provider is
                                // registered.
                                if (!company.CarbonXDataProviderRegistered)
                                {
                                    tsbDataProvider.Text = "Set up Carbon Tax details...";
                                    //Hide contacts & address book menuitem if data provider hasn't been registered for the company
                                    tsbAddressBook.Visible = false;
                                    tsbContacts.Visible = false;
                                }
                                else
                                {
                                    tsbAddressBook.Visible = true;
                                    tsbContacts.Visible = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Any property edit marks the control as changed, which SaveChanges and the validation
        /// prompt depend on.
        /// </summary>
        private void pgMain_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            try { Changes = true; }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Asks about unsaved edits when the property grid loses validation. Choosing No leaves
        /// Changes set, so the question comes back on the next validation.
        /// </summary>
        private void pgMain_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Changes == true)
                {
                    e.Cancel = false;

                    DialogResult result = XtraMessageBox.Show("Would you like to save your changes?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        // If validation fails, focus stays in the grid and the edits stay pending.
                        if (!SaveChanges())
                        {
                            e.Cancel = true;
                            return;
                        }
                        // A successful save leads to a reload, and the selection is cleared so the
                        // property grid no longer shows an object from before the reload.
                        Changes = false;
                        DoRefresh();
                        pgMain.SelectedObject = null;
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        /// <summary>
        /// Filters the rows and then passes the selection to the main form so that linked filters
        /// follow.
        /// </summary>
        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e) {
            FilterCompanyList();
            Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
        }

        /// <summary>
        /// Does nothing when no item is selected (index -1). "All" shows every row.
        /// </summary>
        private void FilterCompanyList()
        {
            if (toolStripGroupFilter.SelectedIndex >= 0)
            {
                if ("All" == (String)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                {
                    foreach (DataGridViewRow r in dgvMain.Rows)
                    {
                        r.Visible = true;
                    }
                    Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
                }
                else if ("Ungrouped" == (String)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                {
                    foreach (DataGridViewRow r in dgvMain.Rows)
                    {
                        Row row = r.Tag as Row;
                        if (row.LocalData.ContainsKey("Groups"))
                        {
                            var locdat = (row.LocalData["Groups"] as List<Group>);
                            if (locdat.Count == 0) {
                                r.Visible = true;
                            }
                            else {
                                r.Visible = false;
                            }
                        }
                        else {
                            r.Visible = true;
                        }
                    }
                    Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
                }
                else
                {
                    // For a named group, Found stays true when none of the row's groups has
                    // exactly that name, and the row is then hidden. For example, with "North"
                    // selected, a row with groups "South" and "North" stays visible.
                    foreach (DataGridViewRow r in dgvMain.Rows)
                    {
                        Boolean Found = true;
                        Row row = r.Tag as Row;
                        if (row.LocalData.ContainsKey("Groups"))
                        {
                            foreach (var gl in (row.LocalData["Groups"] as List<Group>))
                            {
                                if (gl.Name == (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                                {
                                    Found = false;
                                    break;
                                }
                            }
                        }
                        if (Found) {
                            r.Visible = false;
                        }else{
                            r.Visible = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Public Methods for closing form (Interfaced logic methods)
        /// <summary>
        /// Called when this control is closed; unlinks the group filter and closes the base control.
        /// </summary>
        public override void OnClose()
        {
            // Undoes the registration made in the constructor before the base control closes.
            Program.MainTCForm.RemoveLinkedGroupFilter(toolStripGroupFilter);
            base.OnClose();
        }

        #endregion

        /// <summary>
        /// Opens an editable contact list for the selected company in a modal dialog. Its four
        /// callbacks, which all use the same ContactsClient, load the contacts, create a new
        /// contact with the company id, save them in bulk and delete one.
        /// </summary>
        private void tsbContacts_Click(object sender, EventArgs e) {
            try
            {
                var cRow = dgvMain.CurrentRow.Tag as Row;
                if (cRow != null)
                {
                    Data.Company company = null;
                    if (cRow.LocalData.ContainsKey("Company")) company = cRow.LocalData["Company"] as Data.Company;
                    if (company != null && company.IsPopulated)
                    {
                        // Initialize ContactsClient
                        var httpClient = new HttpClient();
                        // The HTTP client is configured with the program's instance token before
                        // the client is pointed at the current server URL.
                        ConnectionUtils.SetupHttpClient(httpClient, Program.InstanceToken);
                        var contactsClient = new ContactsClient(ConnectionUtils.CurrentServerUrl, httpClient);

                        async System.Threading.Tasks.Task<IEnumerable<ContactDto>> getItems() => await contactsClient.GetContactsAsync(company.ID);

                        ContactDto newItem() => new ContactDto
                        {
                            CompanyId = company.ID
                        };

                        // deleteMissingObjects is passed through to the server call unchanged.
                        System.Threading.Tasks.Task<IEnumerable<ContactDto>> addItems(IEnumerable<ContactDto> items, bool deleteMissingObjects) => contactsClient.AddOrUpdateContactsAsync(deleteMissingObjects, items);

                        async System.Threading.Tasks.Task<DeleteObjectResult?> deleteItem(ContactDto dto) => await contactsClient.DeleteContactAsync(dto);

                        var pageParameters = new GenericCollectionEditorParameters<ContactDto>("Contact", getItems, newItem, addItems, deleteItem, ListMode.Editable);

                        XtraDialog.Show(new GenericListControl()
                        {
                            CollectionEditorParameters = pageParameters
                        }
                        , "Company Contacts"
                        , MessageBoxButtons.OKCancel);
                    }
                }
            }
            catch (Exception ex) { Program.HandleError(ex, Program.Severity.Medium); }
        }

        private void tsbDataProvider_Click(object sender, EventArgs e)
        {
        }

        private void tsbAddressBook_Click(object sender, EventArgs e)
        {
        }
    }
}
