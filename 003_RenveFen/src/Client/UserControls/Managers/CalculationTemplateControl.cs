/*
 * Lets the user browse and edit calculation templates in a grid, using a company dropdown and a
 * template dropdown, either for the master templates or for one company's own templates. DoRefresh
 * drives every reload. LoadLists posts the current company and template IDs to the server and
 * reads the parsed lists from LocalData, then PopulateGrid redraws the grid and rebuilds both
 * dropdowns. CurrentCompanyID sets the mode everywhere: 0 works on Template groups and items
 * locked per template, and any other value works on CalculationGroup and CalculationItem records
 * locked per company. Edits, adds and deletes post to the server and then reload through
 * DoRefresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.Grid;
using DevExpress.XtraEditors;
using Row = RenveFen.Data.Grid.Row;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Managers
{
    public partial class CalculationTemplateControl : StatusControl
    {
        #region Constructor

        public CalculationTemplateControl()
        {
            // InitializeComponent has to run first, because it creates the toolbar, dropdowns and
            // grid that every later call touches.
            InitializeComponent();
            ToggleNumOpVisibility(true);
        }

        #endregion

        #region Members

        private int CurrentCompanyID;
        /// <summary>
        /// The ID of the template selected in ddlTemplate. It is sent to the server with each
        /// reload and is reset to 0 whenever the company changes.
        /// </summary>
        private int CurrentTemplateID;
        /// <summary>
        /// Companies parsed from the last server reply. PopulateGrid lists them after a leading
        /// "Default" entry, so dropdown index i+1 maps to element i.
        /// </summary>
        private List<Company> ThisCompanies;
        /// <summary>
        /// Master templates from the last reply. Element 0 is always a blank placeholder added by
        /// ProcessUpdateLocalData.
        /// </summary>
        private List<Template> ThisTemplates;
        /// <summary>
        /// The selected company's calculation templates, also headed by a blank placeholder. A
        /// Count of 1 therefore means the server returned no templates for the company.
        /// </summary>
        private List<CalculationTemplate> ThisCalculationTemplates;
        /// <summary>
        /// Cached from ThisCalculation.Editable on each reload. It decides whether the add, delete
        /// and delete-templates buttons can be shown at all.
        /// </summary>
        private bool Editable;

        #endregion

        #region Properties

        public override string Title
        {
            get
            {
                return "Calculation Template Editor";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The lock details are filled in before the first DoRefresh, so that data is loaded only
        /// after the lock context is set. Any failure goes to Program.HandleError instead of
        /// escaping the load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // These three values describe this screen's lock: the type string, the item ID and
                // the screen code "CalcTmpMan". The same screen code is passed to every
                // Utils.CreateLockInfo call below.
                LockInfo.CalculationType = "CalculationTemplates";
                LockInfo.ItemID = 1;
                LockInfo.Screen = "CalcTmpMan";

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Reloads the lists from the server and redraws the grid.
        /// </summary>
        public override void DoRefresh()
        {
            // The pending-changes flag is cleared first, because every path that gets here has
            // already saved to the server or is discarding state.
            Changes = false;

            // LoadLists has to come before PopulateGrid, because the grid and both dropdowns are
            // built from the lists that LoadLists caches.
            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <summary>
        /// Determines whether this instance [can be brought to the front] using the specified match list.
        /// </summary>
        /// <param name="matchList">The match list.</param>
        /// <returns><c>true</c> if this instance [can be brought to the front] using the specified match list; otherwise, <c>false</c>.</returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base check is tried first. This override only adds one more way to match: a
            // "RequestedWindowType" entry equal to "CalculationTemplateManager". A null or
            // unrelated matchList leaves the base result as it is.
            bool returnValue = false;

            returnValue = base.CanBringToFront(matchList);

            try
            {
                if (returnValue == false && matchList != null && matchList.ContainsKey("RequestedWindowType") == true && matchList["RequestedWindowType"] == "CalculationTemplateManager")
                {
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Processes the update of local data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Dictionary&lt;System.String, System.Object&gt;.</returns>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Three entries are added to the base dictionary: "Companies", "Templates" and
            // "CalculationTemplates". LoadLists reads them back from LocalData under the same keys
            // and casts them to their list types.
            Dictionary<string, object> returnValue = base.ProcessUpdateLocalData(data);

            returnValue["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");

            // A nameless Template is put at index 0 ahead of the parsed "dtl" elements, so the
            // dropdown always offers an empty first choice even when the server sends none.
            var templates = new List<Template>() { new Template() { Name = String.Empty } };
            templates.AddRange(XmlHelpers.ParseAndCreateListFromXML<Template>(data, "dtl"));
            returnValue["Templates"] = templates;

            // The same placeholder pattern is used here. Because of it,
            // ThisCalculationTemplates.Count is never below 1, and the "<= 1" and "> 1" tests
            // elsewhere mean "no real templates" and "at least one".
            var calcTemplates = new List<CalculationTemplate>() { new CalculationTemplate() { Name = String.Empty } };
            calcTemplates.AddRange(XmlHelpers.ParseAndCreateListFromXML<CalculationTemplate>(data, "ctl"));
            returnValue["CalculationTemplates"] = calcTemplates;
            return returnValue;
        }

        /// <summary>
        /// Processes the row local data.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="data">The data.</param>
        /// <returns>Dictionary&lt;System.String, object&gt;.</returns>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Builds the per-row data that the grid event handlers read later. "AddDelete" is
            // always set when data is present, but each of the four group and item objects is
            // stored only when its element appears in the row XML. That is why the handlers check
            // ContainsKey before they read these entries.
            var returnValue = base.ProcessRowLocalData(rowIndex, data);

            if (data != null)
            {
                returnValue["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);

                // The element name is taken from a throwaway instance's XmlElementName, so the
                // lookup follows the data class instead of a hard-coded string.
                XPathNavigator groupInfo = data.SelectSingleNode(new TemplateGroup().XmlElementName);
                if (groupInfo != null)
                {
                    TemplateGroup thisTempGroup = XmlHelpers.CreateFromXML<TemplateGroup>(groupInfo);
                    returnValue["TemplateGroup"] = thisTempGroup;
                }

                XPathNavigator catInfo = data.SelectSingleNode(new TemplateItem().XmlElementName);
                if (catInfo != null)
                {
                    TemplateItem thisTempItem = XmlHelpers.CreateFromXML<TemplateItem>(catInfo);
                    returnValue["TemplateItem"] = thisTempItem;
                }

                XPathNavigator calcGroupInfo = data.SelectSingleNode(new CalculationGroup().XmlElementName);
                if (calcGroupInfo != null)
                {
                    CalculationGroup thisCalcGroup = XmlHelpers.CreateFromXML<CalculationGroup>(calcGroupInfo);
                    returnValue["CalculationGroup"] = thisCalcGroup;
                }

                XPathNavigator subCatInfo = data.SelectSingleNode(new CalculationItem().XmlElementName);
                if (subCatInfo != null)
                {
                    CalculationItem thisCalcItem = XmlHelpers.CreateFromXML<CalculationItem>(subCatInfo);
                    returnValue["CalculationItem"] = thisCalcItem;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the lists from XML.
        /// </summary>
        private void LoadLists()
        {
            // The current company, the current template and the user's roles go to the server, so
            // the reply contains the lists and grid data for exactly that selection.
            var values = new Dictionary<string, object>();
            values["CompanyID"] = CurrentCompanyID;
            values["TemplateID"] = CurrentTemplateID;
            values["Roles"] = Program.Roles;

            ParseReceivedXML(Utils.ServerPostCall<string>("Template/GetCalculationTemplateEditorXML", values));

            // These casts rely on ProcessUpdateLocalData having stored lists of exactly these
            // types under these keys. A missing key throws here.
            this.ThisCompanies = (List<Company>)this.LocalData["Companies"];
            this.ThisTemplates = (List<Template>)this.LocalData["Templates"];
            this.ThisCalculationTemplates = (List<CalculationTemplate>)this.LocalData["CalculationTemplates"];

            // Button visibility is recomputed after every load, because the editable flag comes
            // from the freshly loaded calculation.
            this.Workflow();
        }

        /// <summary>
        /// All three buttons are hidden first and shown only when the data is editable. Add and
        /// Delete are then disabled until dgvMain_CurrentCellChanged enables them for a cell that
        /// allows it.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout of the tool strip is suspended while its buttons change and resumed in
                // the finally block, so an exception cannot leave it suspended.
                this.tsMain.SuspendLayout();

                this.btnAdd.Visible = false;
                this.btnDelete.Visible = false;
                this.btnDeleteTemplates.Visible = false;

                this.Editable = ThisCalculation.Editable;
                if (this.Editable)
                {
                    this.btnAdd.Visible = true;
                    this.btnDelete.Visible = true;
                    this.btnDeleteTemplates.Visible = true;
                }

                this.btnAdd.Enabled = false;
                this.btnDelete.Enabled = false;
            }
            finally
            {
                this.tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// The change handler is detached while the data source and selection are set. That handler
        /// calls DoRefresh, which ends up back here through PopulateGrid, so leaving it attached
        /// would trigger another reload every time the list is rebuilt.
        /// </summary>
        private void PopulateTemplates()
        {
            this.ddlTemplate.SelectedIndexChanged -= ddlTemplate_SelectedIndexChanged;
            try
            {
                this.ddlTemplate.BeginUpdate();

                this.ddlTemplate.ValueMember = "ID";
                // Company 0 shows the master Template list and any other company shows its
                // CalculationTemplate list. The loop below casts items according to the same test.
                if (this.CurrentCompanyID == 0)
                {
                    this.ddlTemplate.DataSource = this.ThisTemplates;
                }
                else
                {
                    this.ddlTemplate.DataSource = this.ThisCalculationTemplates;
                }

                this.ddlTemplate.EndUpdate();

                // select current Template
                for (int i = 0; i < this.ddlTemplate.Items.Count; i++)
                {
                    if (this.CurrentCompanyID == 0)
                    {
                        if (((Template)this.ddlTemplate.Items[i]).ID == this.CurrentTemplateID)
                        {
                            this.ddlTemplate.SelectedIndex = i;
                            break;
                        }
                    }
                    else
                    {
                        if (((CalculationTemplate)this.ddlTemplate.Items[i]).ID == this.CurrentTemplateID)
                        {
                            this.ddlTemplate.SelectedIndex = i;
                            break;
                        }
                    }
                }

                this.ddlTemplate.EndUpdate();
            }
            finally
            {
                // The handler is reattached in finally, so an exception during binding cannot
                // leave the dropdown permanently without it.
                this.ddlTemplate.SelectedIndexChanged += ddlTemplate_SelectedIndexChanged;
            }
        }

        private void PopulateGrid(bool doRedraw)
        {
            // The grid is drawn before the dropdowns are rebuilt. The grid's Redrawing flag makes
            // the cell handlers ignore events raised while it is drawn.
            this.DrawGrid(dgvMain, doRedraw, false);

            // The handler is detached while the company list is rebuilt, because clearing the
            // items and setting SelectedIndex would otherwise run the change handler, which
            // reloads again.
            this.ddlCompany.SelectedIndexChanged -= ddlCompany_SelectedIndexChanged;

            this.ddlCompany.Items.Clear();
            // A "Default" entry always sits at index 0, ahead of the real companies. Choosing it
            // gives the master-template view.
            Company dummyComp = new Company();
            dummyComp.Name = "Default";
            this.ddlCompany.Items.Add(dummyComp);
            foreach (Company thisComp in this.ThisCompanies)
            {
                this.ddlCompany.Items.Add(thisComp);
            }

            // FindIndex gives the position in ThisCompanies, and 1 is added to skip "Default".
            // Example: companies with IDs [5, 9] and CurrentCompanyID 9 give FindIndex 1, so index
            // 2 is selected. When no company matches, FindIndex returns -1 and index 0 ("Default")
            // is selected.
            var companyIndex = this.ThisCompanies.FindIndex(cmp => cmp.ID == CurrentCompanyID) + 1;
            this.ddlCompany.SelectedIndex = companyIndex;

            this.ddlCompany.EndUpdate();

            this.ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;

            PopulateTemplates();

            // The delete-all button is shown only for an editable, real company that has at least
            // one template besides the blank placeholder.
            this.btnDeleteTemplates.Visible = (this.Editable && this.CurrentCompanyID != 0 && this.ThisCalculationTemplates.Count > 1);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the ddlCompany control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A change of company resets the template to 0 and reloads for the new company
                // before anything else. An unchanged company skips the reload and only refreshes
                // the template dropdown.
                Company selCompany = (Company)this.ddlCompany.SelectedItem;
                if (this.CurrentCompanyID != selCompany.ID)
                {
                    this.CurrentCompanyID = selCompany.ID;
                    this.CurrentTemplateID = 0;
                    this.DoRefresh();
                }

                if (this.CurrentCompanyID == 0)
                {
                    this.PopulateTemplates();
                }
                else
                {
                    // A count of 1 or less means the company has only the blank placeholder. The
                    // user is then offered a copy from another company or, if they decline, a
                    // default set. Declining both, or cancelling the company picker, returns
                    // without any server call.
                    if (this.ThisCalculationTemplates.Count <= 1)
                    {
                        // A freshly constructed Company stands for "no copy source". It is
                        // replaced only when the user picks a company in CompanySelector.
                        Company copySourceComp = new Company();

                        if (XtraMessageBox.Show("Calculation and journal templates have not been created.\nWould you like to copy them from another company?", "Copy Templates?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            CompanySelector compSelector = new CompanySelector(0);
                            if (compSelector.ShowDialog(this) == DialogResult.OK)
                            {
                                copySourceComp = compSelector.SelectedCompany;
                            }
                            else { return; } // user cancelled
                        }
                        else if (XtraMessageBox.Show("Would you like to create default templates for this company?", "Create Default Tempaltes?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return; // user cancelled
                        }

                        // The lock is taken on the target company, because the import or copy
                        // writes that company's templates.
                        LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", selCompany.ID, "CalcTmpMan");

                        // if no company is being copied from, use master, otherwise copy
                        if (copySourceComp.ID == 0)
                        {
                            Utils.ServerPostCall<string>("Template/ImportCalculationTemplates", new Dictionary<string, object>()
                            {
                                { "CompanyID", selCompany.ID },
                                { "LockInfo", lockInfo }
                            });
                        }
                        else
                        {
                            Utils.ServerPostCall<string>("Template/CopyCalculationTemplates", new Dictionary<string, object>()
                            {
                                { "CompanyID", selCompany.ID },
                                { "CopyCompanyID", copySourceComp.ID },
                                { "LockInfo", lockInfo }
                            });
                        }

                        // Reloads so that ThisCalculationTemplates holds the newly created
                        // templates before the dropdown is filled from it.
                        this.DoRefresh();
                    }
                    this.PopulateTemplates();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the ddlTemplate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ddlTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The selected item is cast to match the mode, because PopulateTemplates bound
                // different list types. The control then always reloads, even when the same
                // template was picked again.
                if (this.CurrentCompanyID == 0)
                {
                    Template selTemp = (Template)this.ddlTemplate.SelectedItem;
                    if (this.CurrentTemplateID != selTemp.ID)
                    {
                        this.CurrentTemplateID = selTemp.ID;
                    }
                }
                else
                {
                    CalculationTemplate selTemp = (CalculationTemplate)this.ddlTemplate.SelectedItem;
                    if (this.CurrentTemplateID != selTemp.ID)
                    {
                        this.CurrentTemplateID = selTemp.ID;
                    }
                }

                this.DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Saves an edited display text straight to the server. Events raised while the grid is
        /// redrawing are ignored, and a cell that is blank after editing sends nothing but still
        /// triggers a reload.
        /// </summary>
        private void dgvMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvMain.Redrawing == false)
                {
                    if (dgvMain.CurrentCell != null && dgvMain.CurrentCell.Value != null && String.IsNullOrEmpty(dgvMain.CurrentCell.Value.ToString()) == false)
                    {
                        String cellValue = dgvMain.CurrentCell.Value.ToString();
                        RenveFen.Data.CellTag cellTag = (RenveFen.Data.CellTag)dgvMain.CurrentCell.Tag;

                        // Rows whose Tag is not a Row are skipped before anything is sent.
                        if (!(dgvMain.CurrentRow.Tag is Row))
                        {
                            return;
                        }

                        // In master mode the lock is per template and the Template group or item
                        // endpoint is chosen by the cell type. In company mode the lock is per
                        // company and the Calculation endpoints are used.
                        if (this.CurrentCompanyID == 0)
                        {
                            LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Template", this.CurrentTemplateID, "CalcTmpMan");

                            if (cellTag.CellType == CellType.Group)
                            {
                                Utils.ServerPostCall<string>("Template/UpdateTemplateGroup", new Dictionary<string, object>()
                                {
                                    { "TemplateGroupID", (int)cellTag.ItemID.Value },
                                    { "DisplayText", cellValue },
                                    { "LockInfo", lockInfo }
                                });
                            }
                            else
                            {
                                Utils.ServerPostCall<string>("Template/UpdateTemplateItem", new Dictionary<string, object>()
                                {
                                    { "TemplateItemID", (int)cellTag.ItemID.Value },
                                    { "DisplayText", cellValue },
                                    { "LockInfo", lockInfo }
                                });
                            }
                        }
                        else
                        {
                            LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", this.CurrentCompanyID, "CalcTmpMan");

                            if (cellTag.CellType == CellType.Group)
                            {
                                Utils.ServerPostCall<string>("Template/UpdateCalculationGroup", new Dictionary<string, object>()
                                {
                                    { "CalculationGroupID", (int)cellTag.ItemID.Value },
                                    { "DisplayText", cellValue },
                                    { "LockInfo", lockInfo }
                                });
                            }
                            else
                            {
                                Utils.ServerPostCall<string>("Template/UpdateCalculationItem", new Dictionary<string, object>()
                                {
                                    { "CalculationItemID", cellTag.ItemID.Value },
                                    { "DisplayText", cellValue },
                                    { "LockInfo", lockInfo }
                                });
                            }
                            // Only company-mode edits raise the application-wide
                            // "CalculationTemplates-Update" refresh, so other screens that listen
                            // for it can reload.
                            Program.DoRefresh(new Helpers.Objects.RefreshData("CalculationTemplates-Update"){ "REFRESH" });
                        }
                    }
                    // Reloading after the save replaces the grid with the server's version,
                    // including the text as it was stored.
                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                // After reporting the error, the lists and grid are reloaded so that the grid
                // stops showing a value the server did not accept. A failure during that reload is
                // reported on its own so that it cannot escape the event.
                Program.HandleError(ex);
                try
                {
                    LoadLists();
                    PopulateGrid(true);
                }
                catch (Exception reloadEx)
                {
                    Program.HandleError(reloadEx);
                }
            }
        }

        /// <summary>
        /// Add and Delete are disabled on every cell change and then turned back on only from the
        /// row's "AddDelete" flags. A cell without a tag or item ID, or a row without populated
        /// flags, leaves both disabled.
        /// </summary>
        private void dgvMain_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgvMain.Redrawing == false)
                {
                    this.btnAdd.Enabled = false;
                    this.btnDelete.Enabled = false;

                    if (dgvMain.CurrentCell != null)
                    {
                        RenveFen.Data.CellTag cellTag = (RenveFen.Data.CellTag)dgvMain.CurrentCell.Tag;
                        if (cellTag != null && cellTag.ItemID != null)
                        {
                            RenveFen.Data.Grid.Row thisRow = dgvMain.CurrentRow.Tag as RenveFen.Data.Grid.Row;

                            AddDelete addDel = null;
                            if (thisRow.LocalData.ContainsKey("AddDelete"))
                            {
                                addDel = thisRow.LocalData["AddDelete"] as AddDelete;
                            }

                            if (addDel != null && addDel.IsPopulated == true)
                            {
                                if (addDel.Add)
                                {
                                    this.btnAdd.Enabled = true;
                                }
                                if (addDel.Delete)
                                {
                                    this.btnDelete.Enabled = true;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// For a group cell, the new item goes into that group. For an item cell, it goes into the
        /// item's own group, read from the row's stored TemplateItem or CalculationItem. If that
        /// object is missing or unpopulated, nothing is added.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.CurrentCompanyID == 0)
                {
                    RenveFen.Data.CellTag cellTag = (RenveFen.Data.CellTag)dgvMain.CurrentCell.Tag;
                    // -1 is only a starting value. Each path either replaces it or returns before
                    // the server call.
                    int groupID = -1;

                    if (cellTag.CellType == CellType.Group)
                    {
                        groupID = (int)cellTag.ItemID.Value;
                    }
                    else
                    {
                        RenveFen.Data.Grid.Row thisRow = dgvMain.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                        TemplateItem thisItem = null;
                        if (thisRow.LocalData.ContainsKey("TemplateItem"))
                        {
                            thisItem = thisRow.LocalData["TemplateItem"] as TemplateItem;
                        }

                        if (thisItem != null && thisItem.IsPopulated == true)
                        {
                            groupID = thisItem.GroupID;
                        }
                        else { return; }
                    }

                    // An empty or cancelled title ends the method without a server call or a
                    // reload.
                    string newCatTitle = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);
                    if (string.IsNullOrEmpty(newCatTitle)) { return; }
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Template", this.CurrentTemplateID, "CalcTmpMan");

                    Utils.ServerPostCall<string>("Template/AddTemplateItem", new Dictionary<string, object>()
                    {
                        { "TemplateGroupID", groupID },
                        { "DisplayText", newCatTitle },
                        { "LockInfo", lockInfo }
                    });
                }
                else
                {
                    RenveFen.Data.CellTag cellTag = (RenveFen.Data.CellTag)dgvMain.CurrentCell.Tag;
                    int groupID = -1;

                    if (cellTag.CellType == CellType.Group)
                    {
                        groupID = (int)cellTag.ItemID.Value;
                    }
                    else
                    {
                        RenveFen.Data.Grid.Row thisRow = dgvMain.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                        CalculationItem thisItem = null;
                        if (thisRow.LocalData.ContainsKey("CalculationItem"))
                        {
                            thisItem = thisRow.LocalData["CalculationItem"] as CalculationItem;
                        }

                        if (thisItem != null && thisItem.IsPopulated == true)
                        {
                            groupID = thisItem.GroupID;
                        }
                        else { return; }
                    }

                    string newCatTitle = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);
                    if (String.IsNullOrEmpty(newCatTitle)) { return; }
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", this.CurrentCompanyID, "CalcTmpMan");

                    Utils.ServerPostCall<string>("Template/AddCalculationItem", new Dictionary<string, object>()
                    {
                        { "CalculationGroupID", groupID },
                        { "DisplayText", newCatTitle },
                        { "LockInfo", lockInfo }
                    });
                }

                this.DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes the item in the current cell after a Yes/No prompt. The mode decides between the
        /// template endpoint, locked per template, and the calculation endpoint, locked per
        /// company.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    RenveFen.Data.CellTag cellTag = (RenveFen.Data.CellTag)dgvMain.CurrentCell.Tag;

                    if (this.CurrentCompanyID == 0)
                    {
                        LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Template", this.CurrentTemplateID, "CalcTmpMan");

                        Utils.ServerPostCall<string>("Template/DeleteTemplateItem", new Dictionary<string, object>()
                        {
                            { "TemplateItemID", (int)cellTag.ItemID.Value },
                            { "LockInfo", lockInfo }
                        });
                    }
                    else
                    {
                        LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", this.CurrentCompanyID, "CalcTmpMan");

                        Utils.ServerPostCall<string>("Template/DeleteCalculationItem", new Dictionary<string, object>()
                        {
                            { "CalculationItemID", cellTag.ItemID.Value },
                            { "LockInfo", lockInfo }
                        });
                    }

                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDeleteTemplates_Click(object sender, EventArgs e)
        {
            try
            {
                // The default button is Button2 (No), so pressing Enter does not confirm deleting
                // every template of the selected company.
                if (XtraMessageBox.Show($"Are you sure that you want to delete all the templates for {this.ddlCompany.SelectedItem}?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;

                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", this.CurrentCompanyID, "CalcTmpMan");

                Utils.ServerPostCall<string>("Template/DeleteAllCalculationTemplates", new Dictionary<string, object>()
                {
                    { "CompanyID", this.CurrentCompanyID },
                    { "LockInfo", lockInfo },
                });

                this.DoRefresh();
                // The button is hidden explicitly after the reload, in addition to the visibility
                // PopulateGrid computes from the reloaded list.
                this.btnDeleteTemplates.Visible = false;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, if it was created, before the base
            // class cleans up.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region CGT

        /// <summary>
        /// A static logger obtained once for this control type and shared by all of its instances.
        /// </summary>
        private static LoggerAdapter CalculationTemplateControlTracer = LogManagerAdapter.GetLogger(typeof(CalculationTemplateControl));

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Designer-created controls: the group box holds the company and template dropdowns and
        /// the delete-all button, the tool strip holds Add and Delete, and dgvMain fills the
        /// remaining area.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnDeleteTemplates;
        private System.Windows.Forms.ComboBox ddlTemplate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox ddlCompany;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private Helpers.GridView.OneClickEditSpanningDataGridView dgvMain;
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculationTemplateControl));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnDeleteTemplates = new System.Windows.Forms.Button();
            this.ddlTemplate = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ddlCompany = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.dgvMain = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.groupBox3.SuspendLayout();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnDeleteTemplates);
            this.groupBox3.Controls.Add(this.ddlTemplate);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.ddlCompany);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(0, 25);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(845, 64);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            // 
            // btnDeleteTemplates
            // 
            this.btnDeleteTemplates.Location = new System.Drawing.Point(322, 33);
            this.btnDeleteTemplates.Name = "btnDeleteTemplates";
            this.btnDeleteTemplates.Size = new System.Drawing.Size(75, 21);
            this.btnDeleteTemplates.TabIndex = 4;
            this.btnDeleteTemplates.Text = "Delete...";
            this.btnDeleteTemplates.UseVisualStyleBackColor = true;
            this.btnDeleteTemplates.Visible = false;
            this.btnDeleteTemplates.Click += new System.EventHandler(this.btnDeleteTemplates_Click);
            // 
            // ddlTemplate
            // 
            this.ddlTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTemplate.FormattingEnabled = true;
            this.ddlTemplate.Location = new System.Drawing.Point(166, 33);
            this.ddlTemplate.Name = "ddlTemplate";
            this.ddlTemplate.Size = new System.Drawing.Size(150, 21);
            this.ddlTemplate.TabIndex = 3;
            this.ddlTemplate.SelectedIndexChanged += new System.EventHandler(this.ddlTemplate_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(163, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Template:";
            // 
            // ddlCompany
            // 
            this.ddlCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCompany.FormattingEnabled = true;
            this.ddlCompany.Location = new System.Drawing.Point(6, 33);
            this.ddlCompany.Name = "ddlCompany";
            this.ddlCompany.Size = new System.Drawing.Size(150, 21);
            this.ddlCompany.TabIndex = 1;
            this.ddlCompany.SelectedIndexChanged += new System.EventHandler(this.ddlCompany_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Company:";
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnDelete});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(845, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnAdd
            // 
            this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAdd.Enabled = false;
            this.btnAdd.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(23, 22);
            this.btnAdd.Text = "Add New";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.ColumnHeadersVisible = false;
            this.dgvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMain.Location = new System.Drawing.Point(0, 89);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvMain.Size = new System.Drawing.Size(845, 504);
            this.dgvMain.TabIndex = 2;
            this.dgvMain.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvMain_CellValueChanged);
            this.dgvMain.CurrentCellChanged += new System.EventHandler(this.dgvMain_CurrentCellChanged);
            // 
            // CalculationTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvMain);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.tsMain);
            this.Name = "CalculationTemplateControl";
            this.Size = new System.Drawing.Size(845, 593);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.dgvMain, 0);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}
