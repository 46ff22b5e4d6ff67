/*
 * Lists companies in a grid and edits the selected one in a property grid, sending every change to
 * the server. DoRefresh loads the company XML, redraws the grid and reapplies the group filter.
 * ProcessRowLocalData fills the "Company", "Groups", "BusinessActivities", "TaxYear" and
 * "AddDelete" keys that the handlers later read from each Row's LocalData, and it adds any new
 * group names to the filter combo. Selecting a row builds an editor object in pgMain, and each
 * edit sets Changes. SaveChanges rebuilds a Company from the editor and posts it. The toolbar
 * actions work on the current row's Company, post a locked server call, and then usually reload.
 * The group combo is registered with the main form in the constructor and removed from it in
 * OnClose.
 */
using DevExpress.Internal;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraDialogs;
using DevExpress.XtraEditors;
using FluentDateTime;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Client.WebApiClient;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Managers
{
    public partial class CompanyControl : StatusControl
    {
        /// <summary>
        /// Logger shared by all instances. Each method wraps its body in a Logger.Log scope that
        /// records its arguments, and methods that return a value pass it through Exit.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CompanyControl));

        /// <summary>
        /// The Company as received for the row last shown in pgMain. SaveChanges copies the
        /// reviewer, approver and review-stage flags from it when the editor is a plain CompanyUI,
        /// because those flags are read only from AdminCompanyUI.
        /// </summary>
        private Company SelectedCompanyOriginalData;
        /// <summary>
        /// Company of the most recently selected row. It is set even when that entry is null or
        /// unpopulated. pgMain_Validating compares its stored UseRoyalty with the edited value to
        /// tell when royalties are being switched on.
        /// </summary>
        private Company SelectedCompany;
        /// <summary>
        /// Every name already in the group combo: "All" and "Ungrouped" from OnLoad, then each
        /// group name met in row data. It is checked before adding, so a name appears in the combo
        /// only once.
        /// </summary>
        private List<string> GroupFilterLookup = new List<string>();

        /// <summary>
        /// The combo is linked to the main form here so that the group filter can be shared with
        /// other windows. OnClose removes the link, so the two calls must stay paired.
        /// </summary>
        public CompanyControl()
        {
            // This call is required by the designer.
            InitializeComponent();
            dgvMain.OverideCellSkinButtons = true;

            ToggleNumOpVisibility(true);

            Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
        }

        #region Private Methods                        

        private void LoadLists()
        {
            // Posts to "Company/GetCompanyXML" and passes the returned XML string to the inherited
            // parser. DoRefresh calls this before PopulateGrid so that the redraw uses the fresh
            // data.
            using (var ll = Logger.Log())
            {
                ParseReceivedXML(Utils.ServerPostCall<string>("Company/GetCompanyXML"));
            }
        }

        /// <summary>
        /// Method to populate the rows of the grid.
        /// </summary>
        /// <param name="doRedraw"></param>
        private void PopulateGrid(bool doRedraw)
        {
            // Draws the rows through the inherited DrawGrid. After a full redraw, no row is
            // current, so the company-specific buttons start disabled until
            // dgvMain_SelectionChanged enables them again.
            using (var ll = Logger.Log("doRedraw", doRedraw))
            {
                DrawGrid(dgvMain, doRedraw);

                // Only a full redraw resets these buttons. btnSave, btnDelete and
                // btnCurrencyHistory are reset by the selection handler instead.
                if (doRedraw)
                {
                    btnCurrencyHistory.Enabled = false;
                    btnBusinessActivities.Enabled = false;
                    btnRecalculate.Enabled = false;
                }

                // Clearing CurrentCell leaves no row current, so the user has to pick a company.
                // With an empty grid, the editor is cleared instead, so it cannot show a company
                // that is no longer listed.
                if (dgvMain.Rows.Count > 0)
                {
                    dgvMain.CurrentCell = null;
                }
                else
                {
                    pgMain.SelectedObject = null;
                }
            }
        }

        private void PopulateObject(Company company, string groupList, TaxYear firstTaxYear)
        {
            // Shows one company in pgMain. The Business Activities button follows the company's
            // UseCBC flag. System Administrators get AdminCompanyUI, which carries the extra
            // review-stage flags; everyone else gets CompanyUI.
            using (var ll = Logger.Log("company", company, "groupList", groupList, "firstTaxYear", firstTaxYear))
            {
                // The same object as the one in the row's LocalData, so the rounding below also
                // changes the row's copy.
                SelectedCompanyOriginalData = company;
                btnBusinessActivities.Enabled = company.UseCBC;
                
                // Formats the percentage with the inherited PercentageFormat and parses it back,
                // both in the invariant culture, so the value keeps only the precision that format
                // shows. For example, with a two-decimal format, 12.3456 becomes 12.35. The
                // invariant culture keeps the '.' separator regardless of the user's locale.
                company.InclusionPercentage = decimal.Parse(company.InclusionPercentage.ToString(PercentageFormat, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);

                // Only "System Administrator" gets the admin editor here. Deletion also accepts
                // "Super Administrator".
                var ui = Program.Roles.Contains("System Administrator") ?
                    new AdminCompanyUI(company, groupList, firstTaxYear) :
                    new CompanyUI(company, groupList, firstTaxYear);

                // Wrap it in DynamicReadOnlyWrapper with a read-only filter on UseRoyalty:
                var wrapper = new DynamicReadOnlyWrapper(ui, "UseRoyalty",
                    obj => obj is CompanyUI companyUi && companyUi.UseRoyalty
                );

                // pgMain holds the wrapper, not the UI object. The wrapper is given the property
                // name UseRoyalty and a predicate that becomes true once that flag is set.
                // SaveChanges and pgMain_Validating therefore unwrap it with GetInstance before
                // reading values.
                pgMain.SelectedObject = wrapper;

                // When UseRoyalty changes, TypeDescriptor.Refresh drops the cached property
                // descriptors for ui, so the read-only predicate is checked again and pgMain
                // redraws. A handler is attached on every selection, but each one belongs to a new
                // ui object.
                if (ui is INotifyPropertyChanged notifyComponent)
                {
                    notifyComponent.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(CompanyUI.UseRoyalty))
                        {
                            TypeDescriptor.Refresh(ui);
                            pgMain.Refresh();
                        }
                    };
                }
            }
        }
        #endregion

        #region Events
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            // Opens the new-company wizard modally. When it reports a created company, the list is
            // reloaded, and the editor is cleared because the reload leaves no row selected. Any
            // exception goes to Program.HandleError.
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    RenveFen.Client.Forms.Wizards.NewCompanyWizard2 wizard = new RenveFen.Client.Forms.Wizards.NewCompanyWizard2();
                    wizard.CompanyCreated += newCompany =>
                    {
                        DoRefresh();
                        pgMain.SelectedObject = null;
                    };
                    wizard.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    // SaveChanges returns false when validation fails. In that case nothing is
                    // broadcast or reloaded, so the user's edits stay in pgMain to be corrected.
                    if (SaveChanges())
                    {
                        // Tells other windows that a company changed. This is in addition to the
                        // "REFRESH" broadcast that SaveChanges already sends.
                        Program.DoRefresh(new RefreshData("Companies-Save") { "COMPANY-UPDATED" });
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Deletes the current row's company after four gates in order: a populated Company, an
            // allowed role, a Yes/No prompt that defaults to No, and typing the exact company
            // name.
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    Row r = dgvMain.CurrentRow.Tag as Row;

                    if (r != null)
                    {
                        Company company = null;
                        if (r.LocalData.ContainsKey("Company")) company = r.LocalData["Company"] as Company;

                        if ((company != null) && (company.IsPopulated))
                        {
                            // Either of the two roles is enough; a user with neither is told so
                            // and nothing else happens.
                            if ((!Program.Roles.Contains("System Administrator")) && (!Program.Roles.Contains("Super Administrator")))
                            {
                                XtraMessageBox.Show("You do not have rights to delete the company.", "Delete company", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                return;
                            }

                            // Are they sure??
                            if (XtraMessageBox.Show("Delete selected company?", "Delete Company?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                                return;

                            // Are they really sure??
                            string resultText = string.Empty;
                            // Set only when the input box comes back null or empty, which ends the
                            // loop and aborts the delete.
                            bool cancel = false;

                            // Repeats until the typed text equals company.Name exactly, using
                            // case-sensitive ordinal comparison. For example, with the name "Acme
                            // Ltd", typing "acme ltd" shows the mismatch warning and asks again.
                            while (true)
                            {
                                resultText = XtraInputBox.Show("Please enter \"" + company.Name + "\" to confirm the deletion of the company, or click \"Cancel\" to cancel the operation.", "Delete company confirmation", string.Empty);

                                if (string.IsNullOrEmpty(resultText))
                                {
                                    cancel = true;
                                    break;
                                }
                                else if (resultText == company.Name)
                                {
                                    break;
                                }
                                else
                                {
                                    XtraMessageBox.Show("The values don't match.  Please try again or click \"Cancel\" to cancel the operation.", "Delete company confirmation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                            }

                            if (cancel)
                                return;

                            // The delete request runs inside a blocking wait operation on the
                            // parent form, so the user cannot interact with the form while the
                            // server removes the company. The success message, broadcast and
                            // reload follow only after this call returns.
                            WaitOperationManager.Instance.StartBlockingWaitOperation(
                                FindForm(),
                                new IndeterminateWaitOperationTask($"Deleting {company.Name}...", "Searching and removing company elements from database..."),
                                operationController =>
                                {
                                    // Every server write in this control sends lock info built the
                                    // same way for the company's ID, so the server can check the
                                    // company's lock before applying the change.
                                    LockInfo l = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                                    Utils.ServerPostCall<string>("Company/DeleteCompany", new Dictionary<string, object> { { "CompanyID", company.ID }, { "Roles", Program.Roles }, { "LockInfo", l } });
                                }
                            );

                            XtraMessageBox.Show($"The company \"{company.Name}\" has been successfully deleted. ", "Deleted company successfully", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                            // tell other windows.
                            Program.DoRefresh(new RefreshData("Companies-Delete") { "COMPANY-UPDATED" });

                            // Reloads the list, then clears the editor, because the deleted
                            // company may still be the object shown there.
                            DoRefresh();
                            pgMain.SelectedObject = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnCurrencyHistory_Click(object sender, EventArgs e)
        {
            // Opens the currency history dialog for the current row's company ID. No reload
            // follows, so changes made in that dialog do not change this grid until the next
            // refresh.
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    Row r = dgvMain.CurrentRow.Tag as Row;

                    if (r != null)
                    {
                        Company company = null;
                        if (r.LocalData.ContainsKey("Company")) company = r.LocalData["Company"] as Company;

                        if ((company != null) && (company.IsPopulated))
                        {
                            Forms.Dialogs.Managers.CompanyCurrency cc = new Forms.Dialogs.Managers.CompanyCurrency();
                            cc.CurrentCompanyID = company.ID;
                            cc.ShowDialog(this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnBusinessActivities_Click(object sender, EventArgs e)
        {
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                // Pre-selects the activities stored on the row. If the user confirms, the
                // selector's list replaces the company's activities on the server and the grid is
                // reloaded. If the dialog result is not OK, nothing is sent.
                try
                {
                    Row r = dgvMain.CurrentRow.Tag as Row;

                    if (r != null)
                    {
                        Company company = null;
                        if (r.LocalData.ContainsKey("Company")) company = r.LocalData["Company"] as Company;

                        if ((company != null) && (company.IsPopulated))
                        {
                            List<BusinessActivity> businessActivities = new List<BusinessActivity>();
                            // If the row has no "BusinessActivities" key, the selector starts from
                            // the empty list created above.
                            if (r.LocalData.ContainsKey("BusinessActivities")) businessActivities = r.LocalData["BusinessActivities"] as List<BusinessActivity>;

                            BusinessActivitySelector selector = new BusinessActivitySelector() { SelectedBusinessActivities = businessActivities };
                            if (selector.ShowDialog(this) == DialogResult.OK)
                            {
                                LockInfo l = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                                Utils.ServerPostCall<string>("Company/SetBusinessActivities", new Dictionary<string, object>() { { "CompanyID", company.ID }, { "BusinessActivities", selector.SelectedBusinessActivities }, { "LockInfo", l } });

                                DoRefresh();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void btnRecalculate_Click(object sender, EventArgs e)
        {
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                // Asks the server to redo every calculation for the current company. The prompt is
                // Yes/No/Cancel with Cancel as the default, and any answer other than Yes aborts.
                try
                {
                    Row r = dgvMain.CurrentRow.Tag as Row;

                    if (r != null)
                    {
                        Company company = null;
                        if (r.LocalData.ContainsKey("Company")) company = r.LocalData["Company"] as Company;

                        if ((company != null) && (company.IsPopulated))
                        {
                            if (XtraMessageBox.Show(this, "Please note that this operation may take a long time. Are you sure that you want to re-calculate ALL calculations for the specified company?", "Re-calculate?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes)
                                return;

                            LockInfo l = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                            // This call runs synchronously on the UI thread and has no wait
                            // dialog, unlike the delete, so the control is unresponsive until the
                            // server replies.
                            Utils.ServerPostCall<string>("Company/ReCalculateCompany", new Dictionary<string, object>() { { "CompanyID", company.ID }, { "LockInfo", l } });

                            DoRefresh();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void dgvMain_SelectionChanged(object sender, EventArgs e)
        {
            // Rebuilds the editor and button states for the newly selected row. Selection changes
            // during a grid redraw are ignored, so drawing rows does not repeatedly rebuild the
            // editor.
            using (var l = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    if (!dgvMain.Redrawing)
                    {
                        // These buttons start disabled and are turned back on only when the row's
                        // data allows it. btnRecalculate is enabled here but reset only by
                        // PopulateGrid.
                        btnSave.Enabled = false;
                        btnDelete.Enabled = false;
                        btnCurrencyHistory.Enabled = false;

                        if (dgvMain.SelectedRows.Count > 0)
                        {
                            Row r = dgvMain.SelectedRows[0].Tag as Row;

                            if (r != null)
                            {
                                // Deletion is offered only when the row carries a populated
                                // AddDelete entry whose Delete flag is true. The role check
                                // happens later, in btnDelete_Click.
                                AddDelete ad = null;
                                if (r.LocalData.ContainsKey("AddDelete")) ad = r.LocalData["AddDelete"] as AddDelete;

                                if ((ad != null) && (ad.IsPopulated) && (ad.Delete))
                                    btnDelete.Enabled = true;

                                Company company = null;
                                if (r.LocalData.ContainsKey("Company"))
                                {
                                    company = r.LocalData["Company"] as Company;
                                    // Recorded before the populated check, so an unpopulated row
                                    // still becomes the royalty comparison base in
                                    // pgMain_Validating.
                                    SelectedCompany = company;
                                }

                                if ((company != null) && (company.IsPopulated))
                                {
                                    string groupList = string.Empty;
                                    List<Group> groupResults = new List<Group>();
                                    if (r.LocalData.ContainsKey("Groups")) groupResults = r.LocalData["Groups"] as List<Group>;

                                    // Aggregate throws on an empty sequence, so it is guarded by
                                    // Count > 0. For example, groups "North" and "South" give
                                    // "North,South", and no groups give an empty string.
                                    if ((groupResults != null) && (groupResults.Count > 0))
                                        groupList = groupResults.Select(g => g.Name).Aggregate((x, y) => x + "," + y);

                                    TaxYear firstTaxYear = null;
                                    if (r.LocalData.ContainsKey("TaxYear")) firstTaxYear = r.LocalData["TaxYear"] as TaxYear;

                                    PopulateObject(company, groupList, firstTaxYear);
                                    btnSave.Enabled = true;
                                    btnCurrencyHistory.Enabled = true;
                                    btnRecalculate.Enabled = true;

                                    // Without a registered data provider, the provider button is
                                    // relabelled for setup and the contacts and address book
                                    // buttons are hidden. With one, both of those buttons are
                                    // shown.
                                    if (!company.CarbonXDataProviderRegistered)
                                    {
                                        tsbDataProvider.Text = "Set up Carbon Tax details...";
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
                        else
                        {
                            // With no selected row, the editor is cleared, so edits cannot go to a
                            // company that is no longer selected.
                            pgMain.SelectedObject = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void pgMain_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            // Any edit in pgMain sets the inherited Changes flag, which pgMain_Validating and
            // SaveChanges both check before doing anything.
            using (var l = Logger.Log("s", s, "e", e))
            {
                try
                {
                    Changes = true;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void pgMain_Validating(object sender, CancelEventArgs e)
        {
            // Runs when pgMain loses focus. If there are unsaved edits, the user chooses Yes to
            // save, No to leave them unsaved, or Cancel, which sets e.Cancel so focus stays in the
            // editor. After No, both the edits and Changes are left as they are.
            using (var l = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    if (Changes)
                    {
                        e.Cancel = false;

                        // Check for royalty enablement change specifically
                        bool royaltyEnabledOnThisSave = false;

                        // The selected object may be the wrapper that PopulateObject sets or a
                        // bare CompanyUI. Anything else throws, and the catch below reports it.
                        var dynamicWrapper = pgMain.SelectedObject as DynamicReadOnlyWrapper;
                        CompanyUI ui;

                        if (dynamicWrapper != null)
                        {
                            // get underlying CompanyUI
                            ui = dynamicWrapper.GetInstance<CompanyUI>();
                        }
                        else if (pgMain.SelectedObject is CompanyUI plainUi)
                        {
                            ui = plainUi;
                        }
                        else
                        {
                            throw new InvalidOperationException("Selected object is not a CompanyUI.");
                        }

                        DialogResult result = DialogResult.None;

                        // Royalties count as newly enabled only when the stored company had
                        // UseRoyalty off and the editor now has it on. A special prompt warns that
                        // the flag cannot be changed later.
                        if ((SelectedCompany != null) && (!SelectedCompany.UseRoyalty) && (ui.UseRoyalty))
                        {
                            royaltyEnabledOnThisSave = true;
                            result = XtraMessageBox.Show("Royalties have been enabled for this company.\nOnce enabled, this option can no longer be modified.\n\nWould you like to save your changes?", "Save Changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
                            if (result == DialogResult.Cancel)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        // The general question is asked only when the royalty prompt was not
                        // shown, so the user answers a single prompt.
                        if (!royaltyEnabledOnThisSave)
                        {
                            result = XtraMessageBox.Show("Would you like to save your changes?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        }

                        if (result == DialogResult.Cancel)
                        {
                            e.Cancel = true;
                            return;
                        }
                        else if (result == DialogResult.Yes)
                        {
                            // A failed save keeps focus in the editor, so the user can fix the
                            // values that SaveChanges rejected.
                            if (!SaveChanges())
                            {
                                e.Cancel = true;
                                return;
                            }

                            // After a successful save, the list is reloaded and the editor is
                            // cleared, because the reload leaves no row selected.
                            Changes = false;

                            DoRefresh();
                            pgMain.SelectedObject = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Applies the new filter to the rows, then passes the combo to the main form so that
            // linked windows can follow the selection.
            using (var l = Logger.Log("sender", sender, "e", e))
            {
                FilterCompanyList();
                Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
            }
        }

        private void FilterCompanyList()
        {
            // Shows or hides rows by the combo's selected entry; with no selection (index -1),
            // nothing changes. "All" shows every row. "Ungrouped" shows rows whose group list is
            // empty or missing. Any other entry shows only rows that have a group with exactly
            // that name.
            using (var l = Logger.Log())
            {
                if (toolStripGroupFilter.SelectedIndex >= 0)
                {
                    if ("All" == (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                    {
                        foreach (DataGridViewRow r in dgvMain.Rows)
                        {
                            r.Visible = true;
                        }

                        Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
                    }
                    else if ("Ungrouped" == (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                    {
                        foreach (DataGridViewRow r in dgvMain.Rows)
                        {
                            Row row = r.Tag as Row;

                            // A row without a "Groups" key counts as ungrouped and stays visible.
                            if (row.LocalData.ContainsKey("Groups"))
                            {
                                if ((row.LocalData["Groups"] as List<Group>).Count == 0)
                                    r.Visible = true;
                                else
                                    r.Visible = false;
                            }
                            else
                            {
                                r.Visible = true;
                            }
                        }

                        Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
                    }
                    else
                    {
                        foreach (DataGridViewRow r in dgvMain.Rows)
                        {
                            // Each row starts hidden and is shown only if one of its groups
                            // matches. For example, with the filter "North", a row in North and
                            // South is shown, while a row with no groups is hidden.
                            bool currentRowHidden = true;
                            Row row = r.Tag as Row;

                            if (row.LocalData.ContainsKey("Groups"))
                            {
                                foreach (Group group in (row.LocalData["Groups"] as List<Group>))
                                {
                                    if (group.Name == (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex])
                                    {
                                        currentRowHidden = false;
                                        break;
                                    }
                                }
                            }

                            if (currentRowHidden)
                            {
                                r.Visible = false;
                            }
                            else
                            {
                                r.Visible = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Overrides

        public override string Title
        {
            get
            {
                using (var val = Logger.Log())
                {
                    // The fixed window title shown for this control.
                    return "Companies";
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Sets the inherited LockInfo for this window, then seeds the filter with "All" and
            // "Ungrouped" before the first DoRefresh. This keeps those two entries first, ahead of
            // the group names added while rows are parsed.
            using (var ll = Logger.Log("e", e))
            {
                try
                {
                    base.OnLoad(e);

                    LockInfo.CalculationType = "Companies";
                    LockInfo.ItemID = 1;

                    // The lookup and the combo are kept in step, so a group that is itself named
                    // "All" or "Ungrouped" is not added a second time.
                    GroupFilterLookup.Add("All");
                    toolStripGroupFilter.Items.Add("All");

                    GroupFilterLookup.Add("Ungrouped");
                    toolStripGroupFilter.Items.Add("Ungrouped");

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        public override bool CanBringToFront(Dictionary<String, String> matchList)
        {
            // Accepts the request when the base class matches or when matchList asks for the
            // "CompanyManager" window type. If an exception occurs, it is reported and the result
            // so far is returned.
            using (var ll = Logger.Log("matchList", matchList))
            {
                bool result = base.CanBringToFront(matchList);
                try
                {
                    if ((!result) && (matchList != null) && (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == @"CompanyManager"))
                        result = true;
                }
                catch (Exception err) { Program.HandleError(err); }
                return ll.Exit(result);
            }
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            // Reloads only for broadcasts that carry a "SELF" key and either have no "Window" key
            // or name "CompanyManager". For example, {"SELF", "Window"="Other"} is ignored.
            using (var ll = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    base.RefreshForm(sender, e);
                    if (e.Objects != null)
                    {
                        bool shouldRefresh = false;

                        if (e.Objects.ContainsKey("SELF"))
                        {
                            if ((e.Objects.ContainsKey("Window") == false) || ((e.Objects.ContainsKey("Window") == true) && (e.Objects["Window"] == "CompanyManager")))
                            {
                                shouldRefresh = true;

                                if (shouldRefresh)
                                    DoRefresh();
                            }
                        }
                    }
                }
                catch (Exception err) { Program.HandleError(err); }
            }
        }

        public override void DoRefresh()
        {
            // The order matters: load the data, redraw the grid, run the base refresh, and then
            // apply the group filter to the new rows.
            using (var ll = Logger.Log())
            {
                // Refresh the companies
                LoadLists();

                PopulateGrid(true);
                base.DoRefresh();

                // Takes the main form's shared filter when it is non-empty and differs from the
                // combo's text; otherwise filters the rows here with the combo's current choice.
                if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter && Program.MainTCForm.CurrentGroupFilter.Length > 0)
                {
                    toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;
                }
                else
                {
                    FilterCompanyList();
                }
            }
        }

        protected override bool SaveChanges()
        {
            // Builds a fresh Company from the editor and posts it. Returns true when there is
            // nothing to save, false after showing a validation error, and true after a successful
            // post. Callers do the reload themselves.
            using (var l = Logger.Log())
            {
                bool result = false;

                if (!Changes)
                {
                    result = true;
                    return l.Exit(result);
                }

                if (pgMain.SelectedObject == null)
                {
                    result = true;
                    return l.Exit(result);
                }

                CompanyUI ui;

                if (pgMain.SelectedObject is DynamicReadOnlyWrapper w)
                    ui = w.GetInstance<CompanyUI>();
                else if (pgMain.SelectedObject is CompanyUI plainUi)
                    ui = plainUi;
                else
                    throw new InvalidOperationException("Selected object is not a CompanyUI.");

                // Dates are parsed with ParseExact using "yyyy/MM/dd" in the invariant culture. An
                // empty string becomes null, and text in any other format throws FormatException
                // to the caller's handler.
                Company company = new Company()
                {
                    ID = ui.CompanyID,
                    Name = ui.CompanyName,
                    AcquisitionDate = string.IsNullOrEmpty(ui.AcquisitionDate) ? null : (DateTime?)DateTime.ParseExact(ui.AcquisitionDate, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture),
                    DisposalDate = string.IsNullOrEmpty(ui.DisposalDate) ? null : (DateTime?)DateTime.ParseExact(ui.DisposalDate, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture),
                    IsForConsolidation = ui.IsForConsolidation,
                    IsForeign = ui.IsForeign,
                    IsDivision = ui.IsDivision,
                    InclusionPercentage = ui.InclusionPercentage,
                    CompanyReference = ui.CompanyReference,
                    UseCBC = ui.UseCBC,
                    TaxJurisdiction = ui.TaxJurisdiction,
                    IncorporatedIn = ui.IncorporatedIn,
                    ClassifierTemplate = ui.ClassifierTemplate,
                    UseRoyalty = ui.UseRoyalty,
                    RoyaltyCapexRingFencingMethod = ui.RoyaltyCapexRingFencingMethod,
                    AssessableLossBroughtForwardInputMethod = ui.AssessableLossBroughtForwardInputMethod
                };

                // The admin editor supplies the three review flags directly. A plain editor keeps
                // the values from the originally loaded company, so non-admin saves do not change
                // them.
                if (ui is AdminCompanyUI adm)
                {
                    company.ReviewerCalculationEditable = adm.ReviewerCalculationEditable;
                    company.ApproverCalculationEditable = adm.ApproverCalculationEditable;
                    company.IncludeReviewStage = adm.IncludeReviewStage;
                }
                else if (SelectedCompanyOriginalData is not null)
                {
                    company.ReviewerCalculationEditable = SelectedCompanyOriginalData.ReviewerCalculationEditable;
                    company.ApproverCalculationEditable = SelectedCompanyOriginalData.ApproverCalculationEditable;
                    company.IncludeReviewStage = SelectedCompanyOriginalData.IncludeReviewStage;
                }

                // Rejects an acquisition date earlier than the first tax year's start, even by one
                // day. The check is skipped when either value is missing.
                if (company.AcquisitionDate != null &&
                   ui.FirstTaxYearStart != null &&
                   company.AcquisitionDate < ui.FirstTaxYearStart)
                {
                    XtraMessageBox.Show(
                        this,
                        "Company acquisition date cannot be before the start date of the first tax year",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    result = false;
                    return l.Exit(result);
                }

                // CBC companies need both a tax jurisdiction and a country of incorporation before
                // anything is sent.
                if (company.UseCBC)
                {
                    if (string.IsNullOrEmpty(company.TaxJurisdiction) || string.IsNullOrEmpty(company.IncorporatedIn))
                    {
                        XtraMessageBox.Show(this, "Tax jurisdiction and country of incorporation must be set", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        result = false;
                        return l.Exit(result);
                    }                        
                }

                // The company and the editor's group list are sent together with lock info.
                // Changes is then cleared and other windows are told to refresh.
                LockInfo l2 = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "CmpMan", true);
                Utils.ServerPostCall<string>("Company/UpdateCompany", new Dictionary<string, object>() { { "Company", company }, { "Groups", ui.Groups }, { "LockInfo", l2 } });
                
                Changes = false;

                // tell other windows.
                Program.DoRefresh(new RefreshData("Companies-SaveChanges") { "REFRESH" });

                result = true;

                return l.Exit(result);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Adds only logging around the base implementation.
            using (var ll = Logger.Log("data", data))
            {
                var result = base.ProcessUpdateLocalData(data);

                return ll.Exit(result);
            }
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Builds the LocalData for one row, starting from the base update dictionary. When
            // data is null, only that base result is returned. Otherwise each entity is parsed
            // from the row's XML, with the group and activity lists read from the "gl" and "bal"
            // elements.
            using (var ll = Logger.Log("rowIndex", rowIndex, "data", data))
            {
                var result = base.ProcessUpdateLocalData(data);

                if (data == null)
                    return ll.Exit(result);

                result["Company"] = XmlHelpers.ParseAndCreateFromXML<Company>(data);
                result["Groups"] = XmlHelpers.ParseAndCreateListFromXML<Group>(data, "gl");
                result["BusinessActivities"] = XmlHelpers.ParseAndCreateListFromXML<BusinessActivity>(data, "bal");
                result["TaxYear"] = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
                result["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);

                // Any group name that has not been seen yet is added to both the lookup and the
                // combo, so the filter offers every group found in the loaded rows.
                if (result["Groups"] != null)
                {
                    List<Group> groups = (List<Group>)result["Groups"];
                    if (groups != null)
                    {
                        foreach (Group group in groups)
                        {
                            if (!GroupFilterLookup.Contains(group.Name))
                            {
                                GroupFilterLookup.Add(group.Name);
                                toolStripGroupFilter.Items.Add(group.Name);
                            }
                        }
                    }
                }

                return ll.Exit(result);
            }
        }

        #endregion

        public override void OnClose()
        {
            // Unlinks the combo from the main form before the base close, undoing the link made in
            // the constructor.
            using (var l = Logger.Log())
            {
                Program.MainTCForm.RemoveLinkedGroupFilter(toolStripGroupFilter);
                base.OnClose();
            }
        }

        private void tsbContacts_Click(object sender, EventArgs e)
        {
            // Opens an editable contacts list for the current row's company through the contacts
            // web client. Loading, adding or updating, and deleting are all scoped to company.ID,
            // and each new contact starts with that CompanyId already set.
            using (var l = Logger.Log("sender", sender, "e", e))
            {
                try
                {
                    Row r = dgvMain.CurrentRow.Tag as Row;

                    if (r != null)
                    {
                        Company company = null;
                        if (r.LocalData.ContainsKey("Company")) company = r.LocalData["Company"] as Company;

                        if ((company != null) && (company.IsPopulated))
                        {
                            // A new HttpClient is created on each click and set up with the
                            // program's instance token before the contacts client uses it against
                            // the current server URL.
                            var httpClient = new HttpClient();
                            ConnectionUtils.SetupHttpClient(httpClient, Program.InstanceToken);
                            var contactsClient = new ContactsClient(ConnectionUtils.CurrentServerUrl, httpClient);

                            XtraDialog.Show(new GenericListControl()
                            {
                                CollectionEditorParameters = new GenericCollectionEditorParameters<ContactDto>(
                                "Contact",
                                async () => await contactsClient.GetContactsAsync(company.ID),
                                () => new ContactDto { CompanyId = company.ID },
                                (items, deleteMissingObjects) => contactsClient.AddOrUpdateContactsAsync(deleteMissingObjects, items),
                                async (dto) => await contactsClient.DeleteContactAsync(dto),
                                listMode: ListMode.Editable)
                            }, "Company Contacts", MessageBoxButtons.OKCancel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        private void tsbDataProvider_Click(object sender, EventArgs e)
        {
            using (var l = Logger.Log("sender", sender, "e", e))
            {
            }
        }

        private void tsbAddressBook_Click(object sender, EventArgs e)
        {
            using (var l = Logger.Log("sender", sender, "e", e))
            {
            }
        }
    }
}
