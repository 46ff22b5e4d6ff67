/*
 * Manages the tax years of companies in two panes: a tree on the left lists companies with their
 * years, and a property grid on the right edits the selected year. DoRefresh drives loading.
 * LoadLists fetches the tax-year XML, ProcessUpdateLocalData turns it into companies, per-company
 * sorted years and last tax periods, and PopulateTree rebuilds the tree under the group filter and
 * search fields. Selecting a node sets CurrentNode and fills the grid. Add New, Save and Delete
 * then read CurrentNode, post to the server with a lock on the company, and reload. The group
 * filter combo is linked to the main form in the constructor and unlinked in OnClose.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;


#endregion

namespace RenveFen.Client.UserControls.Managers
{
    /// <summary>
    /// Holds the loaded data in the fields below, which every DoRefresh replaces. The tree nodes
    /// carry references into that data through their Tag.
    /// </summary>
    public class TaxYearControl : StatusControl
    {

        #region Member Variables

        // Used to indicates if the selected node in the tree is a company or a taxyear,
        // and used a fast way to dictate the selected object.
        private SuperTreeNode selectedTreeNode;

        /// <summary>
        /// Reference code whose Value is parsed with the invariant culture to give the tax rate of
        /// a company's first tax year.
        /// </summary>
        private ReferenceCode BaseTaxRate;
        private List<Company> ThisCompanies;

        /// <summary>
        /// Maps a company ID to its tax years. Each inner key is built in ProcessUpdateLocalData so
        /// that the year with the latest end date comes first.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<string, TaxYearTag>> ThisTaxYears;
        /// <summary>
        /// The last tax period of each company, by company ID. SaveChanges uses it to stop the
        /// latest year from ending before that period ends.
        /// </summary>
        private Dictionary<int, TaxPeriod> ThisLastTaxPeriods;
        /// <summary>
        /// Pairs of group ID and company ID from the server. These pairs drive both the group
        /// filter in PopulateTree and the group check in isGroupIDUsed.
        /// </summary>
        private List<CompanyGroups> relatedGroups;

        private List<string> GroupFilterLookup = new List<string>();
        /// <summary>
        /// Maps the index of a combo box item to the group ID it stands for. Only named groups get
        /// an entry.
        /// </summary>
        private Dictionary<int, int> LookupListIDs = new Dictionary<int, int>();
        /// <summary>
        /// IDs of the loaded companies. isGroupIDUsed checks against this list to decide whether a
        /// group earns an entry in the filter combo.
        /// </summary>
        private List<int> CompanyIds = new List<int>();

        #endregion


        /// <summary>
        /// Set in tvTaxYears_AfterSelect. SaveChanges, btnAddNew_Click and btnDelete_Click read it,
        /// so each of them assumes a node has been selected.
        /// </summary>
        internal SuperTreeNode CurrentNode
        {
            get
            {
                return selectedTreeNode;
            }
            set
            {
                selectedTreeNode = value;
            }
        }


        /// <summary>
        /// Registers the group filter combo with the main form. OnClose unregisters it, so the two
        /// calls must stay paired.
        /// </summary>
        public TaxYearControl()
        {
            InitializeComponent();
            this.ToggleNumOpVisibility(true);
            Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
        }


        #region Base Control Overrides

        public override string Title
        {
            get
            {
                return "Financial / Tax Years";
            }
        }

        /// <summary>
        /// Loads and builds the tree before setting both search date pickers to today. The pickers
        /// stay disabled until their check boxes are ticked.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                this.DoRefresh();

                this.dtpStartDate.Value = DateTime.Now.Date;
                this.dtpEndDate.Value = this.dtpStartDate.Value;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Returns true when the base class accepts the match list. Otherwise it returns true when
        /// the list asks for the window type "TaxYearManager".
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool togo = base.CanBringToFront(matchList);

            try
            {
                if (!togo && matchList != null)
                {
                    if (matchList.ContainsKey("RequestedWindowType"))
                    {
                        if (matchList["RequestedWindowType"] == "TaxYearManager")
                        {
                            togo = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            return togo;
        }


        /// <summary>
        /// Reloads only when the refresh carries a "SELF" key, and then only when it names no
        /// window or names "TaxYearManager". Any other refresh leaves the tree as it is.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool refeshForm = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("SELF"))
                    {
                        if (e.Objects.ContainsKey("Window"))
                        {
                            if (e.Objects["Window"] == "TaxYearManager")
                            {
                                refeshForm = true;
                            }
                        }
                        else
                        {
                            refeshForm = true;
                        }
                    }
                }

                if (refeshForm)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// The search text and both date checks are cleared before the tree is rebuilt, so a
        /// refresh always shows every year the group filter allows.
        /// </summary>
        public override void DoRefresh()
        {
            Changes = false;

            this.txtSearch.Text = string.Empty;
            this.chkStartDate.Checked = false;
            this.chkEndDate.Checked = false;

            LoadLists();
            PopulateTree();

            base.DoRefresh();

            // Copies the main form's group filter into this combo when that filter is non-empty
            // and differs from the combo's current text.
            if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter && Program.MainTCForm.CurrentGroupFilter.Length > 0)
            {
                toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;
            }
        }


        /// <summary>
        /// Returns false when a check fails and shows a message for it, leaving Changes set so the
        /// edit can be corrected. With nothing changed or nothing in the grid it returns true
        /// without a server call.
        /// </summary>
        protected override bool SaveChanges()
        {
            bool togo = true;

            if (Changes && pgDetails.SelectedObject != null)
            {
                TaxYearUI tyui = (TaxYearUI)pgDetails.SelectedObject;

                if (tyui.StartDate > tyui.EndDate)
                {
                    XtraMessageBox.Show(this, "The start date cannot be after the end date", "Invalid Range", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    togo = false;
                    return togo;
                }

                // On Add New the current node is the company. When editing, it is the parent. Every
                // loaded year of that company is checked, including years hidden by a search.
                SortedDictionary<string, TaxYearTag> companyYears = ThisTaxYears[((Company)(CurrentNode.NodeType == NodeType.Root ? CurrentNode.Tag : CurrentNode.Parent.Tag)).ID];
                // Each sibling year is compared with the edited one. For example, an existing year
                // 2023-01-01 to 2023-12-31 and a new year starting 2024-01-01 pass the date test,
                // because 2024-01-01 is later than 2023-12-31.
                foreach (TaxYearTag ty_otherTag in companyYears.Values)
                {
                    if (ty_otherTag.TaxYear.ID != tyui.TaxYearID)
                    {
                        if (ty_otherTag.TaxYear.Description == tyui.Description)
                        {
                            XtraMessageBox.Show(this, "A company cannot have two tax years with the same description.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            togo = false;
                            return togo;
                        }

                        // The check fails when the edited year shares any day with another year,
                        // including a new year that fully encloses an existing one. Other years
                        // are matched by ID, so a new year (ID 0) is compared with every sibling.
                        if (tyui.StartDate <= ty_otherTag.TaxYear.EndDate && tyui.EndDate >= ty_otherTag.TaxYear.StartDate)
                        {
                            XtraMessageBox.Show(this, "The tax year cannot overlap or precede existing years.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            togo = false;
                            return togo;
                        }
                    }
                }

                // Applies only when an existing year is edited. A new year is added under a
                // company node and skips this check.
                if (CurrentNode.NodeType == NodeType.TaxYear)
                {
                    Company comp = CurrentNode.Parent.Tag as Company;
                    TaxPeriod tp = ThisLastTaxPeriods[comp.ID];

                    TaxYearTag ty_otherTag;

                    // The first loaded entry is the latest year because of the key order built in
                    // ProcessUpdateLocalData. Only that year is checked against the company's last
                    // tax period.
                    ty_otherTag = companyYears.Values.First();

                    // Example: if the last tax period ends 2024-03-31, the latest year may not be
                    // given an end date of 2024-02-29.
                    if (tyui.TaxYearID == ty_otherTag.TaxYear.ID)
                    {
                        if (tyui.EndDate < tp.EndDate)
                        {
                            XtraMessageBox.Show(this, "The tax year cannot end before the last tax period ends.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            togo = false;
                            return togo;
                        }
                    }
                }

                // Builds the object that is sent to the server. ID 0 marks a new year, and any
                // other ID updates that year.
                TaxYear ty = new TaxYear();
                ty.ID = tyui.TaxYearID;
                ty.Description = tyui.Description;

                // A new year takes its dates and tax rate from the grid. An edited year keeps its
                // stored start date and tax rate, and only the latest year takes its end date from
                // the grid.
                if (CurrentNode.NodeType == NodeType.Root)
                {
                    ty.StartDate = tyui.StartDate;
                    ty.TaxRate = tyui.TaxRate;
                    ty.EndDate = tyui.EndDate;
                }
                else
                {
                    TaxYearTag ty_tag = CurrentNode.Tag as TaxYearTag;

                    ty.StartDate = ty_tag.TaxYear.StartDate;
                    ty.TaxRate = ty_tag.TaxYear.TaxRate;

                    TaxYearTag ty_otherTag = companyYears.Values.First();
                    ty.EndDate = tyui.TaxYearID == ty_otherTag.TaxYear.ID ? tyui.EndDate : ty_tag.TaxYear.EndDate;
                }

                // The lock is created for the owning company rather than for the year. Add and
                // update here, and delete in btnDelete_Click, all lock on the company.
                LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Company", tyui.CompanyID, "TaxYrMan", true);

                if (ty.ID == 0)
                {
                    TaxYearFeedback r = Utils.ServerPostCall<TaxYearFeedback>("Manager/AddTaxYear", new Dictionary<string, object>() { { "CompanyID", tyui.CompanyID }, { "TaxYear", ty }, { "LockInfo", li } });
                    // A non-null NewTaxYearID counts as success. Without it, the server's message
                    // is shown as a warning only when the message is not empty.
                    if (r.NewTaxYearID != null)
                    {
                        XtraMessageBox.Show(r.NewTaxPeriodFeedbackMessage, "Tax Year Created Successfully", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(r.NewTaxPeriodFeedbackMessage))
                            XtraMessageBox.Show(r.NewTaxPeriodFeedbackMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    Utils.ServerPostCall<string>("Manager/UpdateTaxYear", new Dictionary<string, object>() { { "TaxYear", ty }, { "LockInfo", li } });
                }

                // Clears Changes before broadcasting, so no later validation prompt asks to save
                // this edit again.
                Changes = false;
                Program.DoRefresh(new RefreshData("TaxYears-SaveChanges") { "REFRESH" });
                togo = true;
            }

            return togo;
        }

        #endregion Base Control Overrides




        #region Class Methods

        /// <summary>
        /// Parses the server XML into local data under the keys "ReferenceCode", "Companys",
        /// "TaxYearTree", "LastTaxPeriods" and "Groups", which LoadLists reads back. It also makes
        /// two more server calls for group data and fills the group filter combo.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

            localData["ReferenceCode"] = XmlHelpers.ParseAndCreateFromXML<ReferenceCode>(data);

            Company comp = new Company();
            List<Company> companys = new List<Company>();
            SortedDictionary<int, SortedDictionary<string, TaxYearTag>> tyl = new SortedDictionary<int, SortedDictionary<string, TaxYearTag>>();
            Dictionary<int, TaxPeriod> lasttps = new Dictionary<int, TaxPeriod>();

            foreach (XPathNavigator cnav in data.Select("col/" + comp.XmlElementName))
            {
                comp = XmlHelpers.CreateFromXML<Company>(cnav);
                companys.Add(comp);

                // The company's last tax period is parsed from the same company element.
                TaxPeriod lasttp = XmlHelpers.ParseAndCreateFromXML<TaxPeriod>(cnav);
                lasttps.Add(comp.ID, lasttp);

                TaxYear ty = new TaxYear();
                SortedDictionary<string, TaxYearTag> taxyears = new SortedDictionary<string, TaxYearTag>();

                foreach (XPathNavigator tnav in cnav.Select("tyl/" + ty.XmlElementName))
                {
                    ty = XmlHelpers.CreateFromXML<TaxYear>(tnav);

                    // The calculation is parsed from the same tax-year element and kept next to
                    // the year in its TaxYearTag.
                    CurrentCalculation calc = XmlHelpers.ParseAndCreateFromXML<CurrentCalculation>(tnav);

                    // The key is the time left from the end date to DateTime.MaxValue, so a later
                    // end date gives a smaller span. Years ending 2022-12-31 and 2023-12-31 differ
                    // by 365 days with the same number of digits, so the 2023 key sorts first. The
                    // ID padded to four digits, such as 7 as "0007", keeps keys distinct when two
                    // years share an end date.
                    string ss = (DateTime.MaxValue.Subtract(ty.EndDate)).ToString("c");
                    taxyears.Add(string.Format("{0}-{1:0000}", ss, ty.ID), new TaxYearTag() { TaxYear = ty, LastCalculation = calc });
                }

                tyl.Add(comp.ID, taxyears);
            }

            localData["Companys"] = companys;
            localData["TaxYearTree"] = tyl;
            localData["LastTaxPeriods"] = lasttps;

            foreach (Company c in companys)
            {
                CompanyIds.Add(c.ID);
            }

            // Obtain complete CompanyGroups list
            XPathDocument doc1 = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Group/GetRelatedGroupListObject")));
            XPathNavigator nav1 = doc1.CreateNavigator();
            relatedGroups = XmlHelpers.ParseAndCreateListFromXML<CompanyGroups>(nav1, "gl");

            // Obtain complete Groups list
            var ret = Utils.ServerPostCall<string>("Group/GetGroupListXML");
            localData["Groups"] = ret;

            // Items are added to the combo box each time data is parsed. GroupFilterLookup stops a
            // named group from being added twice, and "All" and "Ungrouped" are added only once.
            if (!toolStripGroupFilter.Items.Contains("All"))
            {
                toolStripGroupFilter.Items.Add("All");
                toolStripGroupFilter.Items.Add("Ungrouped");
            }

            // Adds a group only when at least one loaded company belongs to it. The item's index
            // is recorded so PopulateTree can map the selection back to a group ID.
            foreach (Group g in Program.MainTCForm.Groups)
            {
                if (isGroupIDUsed(g.ID) && !GroupFilterLookup.Contains(g.Name))
                {
                    GroupFilterLookup.Add(g.Name);
                    int i = toolStripGroupFilter.Items.Add(g.Name);
                    LookupListIDs[i] = g.ID;
                }
            }

            return localData;
        }

        /// <summary>
        /// Returns true when some group/company pair has this group ID and a company ID found in
        /// CompanyIds. With no pairs or no companies it returns false.
        /// </summary>
        private bool isGroupIDUsed(int id)
        {
            foreach (CompanyGroups cg in relatedGroups)
            {
                if (cg.ID == id)
                {
                    foreach (int i in CompanyIds)
                    {
                        if (cg.CompanyID == i)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The casts assume the parse stored each key with these exact types. A missing key or a
        /// different type throws here, and the caller's handler catches it.
        /// </summary>
        private void LoadLists()
        {
            this.ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetTaxYearXML"));

            BaseTaxRate = (ReferenceCode)LocalData["ReferenceCode"];

            ThisCompanies = (List<Company>)LocalData["Companys"];

            ThisTaxYears = (SortedDictionary<int, SortedDictionary<string, TaxYearTag>>)LocalData["TaxYearTree"];
            ThisLastTaxPeriods = (Dictionary<int, TaxPeriod>)LocalData["LastTaxPeriods"];
        }

        /// <summary>
        /// Drawing is suspended while all nodes are rebuilt. The grid is cleared at the end,
        /// because the old selection no longer exists.
        /// </summary>
        private void PopulateTree()
        {
            tvTaxYears.BeginUpdate();

            tvTaxYears.Nodes.Clear();

            bool isSearchSet = !string.IsNullOrEmpty(txtSearch.Text) || chkStartDate.Checked || chkEndDate.Checked;

            foreach (Company comp in ThisCompanies)
            {
                // With no combo item selected, no group filtering happens. With a named group, a
                // company stays only if it is paired with that group's ID. "Ungrouped" keeps only
                // companies with no pair, and "All" keeps every company.
                if (toolStripGroupFilter.SelectedIndex != -1)
                {
                    bool skip = true;

                    if (toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex].ToString() != "All" && toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex].ToString() != "Ungrouped")
                    {
                        foreach (CompanyGroups group in relatedGroups)
                        {
                            if (comp.ID == group.CompanyID && group.ID == LookupListIDs[toolStripGroupFilter.SelectedIndex])
                            {
                                skip = false;
                                break;
                            }
                        }
                        if (skip)
                            continue;
                    }

                    if (toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex].ToString() == "Ungrouped")
                    {
                        skip = false;

                        foreach (CompanyGroups group in relatedGroups)
                        {
                            if (comp.ID == group.CompanyID)
                            {
                                skip = true;
                                break;
                            }
                        }
                    }


                    if (toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex].ToString() == "All")
                    {
                        skip = false;
                    }

                    if (skip)
                        continue;
                }

                SuperTreeNode ctn = new SuperTreeNode() { Text = comp.Name, NodeType = NodeType.Root, Tag = comp };

                foreach (KeyValuePair<string, TaxYearTag> kvp in ThisTaxYears[comp.ID])
                {
                    bool add = false;

                    TaxYearTag ty_tag = kvp.Value;
                    TaxYear ty = ty_tag.TaxYear;

                    // The search criteria are ORed: a year is added when any ticked criterion
                    // matches. Text matches the year's description or the company name, without
                    // regard to case.
                    if (isSearchSet)
                    {
                        if (!string.IsNullOrEmpty(txtSearch.Text))
                        {
                            if (ty.Description.IndexOf(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                add = true;
                            }

                            if (comp.Name.IndexOf(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                add = true;
                            }
                        }

                        if (chkStartDate.Checked)
                        {
                            // The pickers are widened by one day. With a start date of 2024-03-01,
                            // years starting on or before 2024-03-02 match, and with an end date
                            // of 2024-12-31, years ending on or after 2024-12-30 match.
                            if (ty.StartDate <= dtpStartDate.Value.AddDays(1))
                            {
                                add = true;
                            }
                        }

                        if (chkEndDate.Checked)
                        {
                            if (ty.EndDate >= dtpEndDate.Value.AddDays(-1))
                            {
                                add = true;
                            }
                        }
                    }
                    else
                    {
                        add = true;
                    }

                    if (add)
                    {
                        SuperTreeNode ttn = new SuperTreeNode() { Text = ty.Description, NodeType = NodeType.TaxYear, Tag = ty_tag };
                        ctn.Nodes.Add(ttn);
                    }
                }

                // While a search is active, companies with no matching year are left out. Without
                // a search, every company that passes the group filter is shown, even one with no
                // years.
                if (isSearchSet)
                {
                    if (ctn.Nodes.Count > 0)
                    {
                        tvTaxYears.Nodes.Add(ctn);
                    }
                }
                else
                {
                    tvTaxYears.Nodes.Add(ctn);
                }
            }

            tvTaxYears.EndUpdate();

            pgDetails.SelectedObject = null;
        }

        /// <summary>
        /// Only tax-year nodes fill the grid. A company node leaves tyui null, which empties the
        /// grid.
        /// </summary>
        private void PopulateObject(SuperTreeNode currentNode)
        {
            TaxYearUI tyui = null;

            TaxYearTag tyTag = currentNode.Tag as TaxYearTag;

            if (tyTag != null)
            {
                Company comp = currentNode.Parent.Tag as Company;

                // Formatting the rate with PercentageFormat and parsing it back trims it to the
                // precision that format keeps. The cached TaxYear itself is changed, not just the
                // copy shown in the grid.
                tyTag.TaxYear.TaxRate = decimal.Parse(tyTag.TaxYear.TaxRate.ToString(PercentageFormat, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                tyui = new TaxYearUI(tyTag.TaxYear, comp);
            }

            pgDetails.SelectedObject = tyui;
        }

        #endregion Class Methods




        #region Child Control Events

        /// <summary>
        /// All three buttons are disabled first and then enabled by node type. Company nodes allow
        /// Add New only, while tax-year nodes allow Save and allow Delete unless the year is
        /// display-only.
        /// </summary>
        private void tvTaxYears_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                CurrentNode = tvTaxYears.SelectedNode as SuperTreeNode;

                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnSave.Enabled = false;

                if (CurrentNode != null)
                {
                    PopulateObject(CurrentNode);

                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        btnAddNew.Enabled = true;
                    }
                    else
                    {
                        btnDelete.Enabled = true;

                        TaxYearTag tag = CurrentNode.Tag as TaxYearTag;

                        if (tag != null)
                        {
                            if (tag.TaxYear.IsDisplayOnly)
                            {
                                btnDelete.Enabled = false;
                            }
                        }

                        btnSave.Enabled = true;
                    }
                }
                else
                {
                    pgDetails.SelectedObject = null;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        private void chkStartDate_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.dtpStartDate.Enabled = chkStartDate.Checked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        private void chkEndDate_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.dtpEndDate.Enabled = chkEndDate.Checked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Does nothing unless the licence count check passes and a company node is selected. The
        /// proposed year is only placed in the grid and sent to the server when Save is pressed.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                CheckLicenceDTO licenceCheck = new CheckLicenceDTO();

                if (licenceCheck.CheckLicenceCount())
                {
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        TaxYearUI tyui = new TaxYearUI();

                        Company comp = CurrentNode.Tag as Company;
                        TaxYear ty = new TaxYear();
                        // The first child node holds the latest year shown, because the children
                        // are added in key order, newest end date first. Without children, ty
                        // stays a new TaxYear.
                        if (CurrentNode.Nodes.Count > 0)
                        {
                            ty = (CurrentNode.Nodes[0].Tag as TaxYearTag).TaxYear;
                        }

                        if (ty.IsPopulated)
                        {
                            tyui.CompanyID = comp.ID;
                            // Example: if the latest year ends 2023-12-31, the new year runs from
                            // 2024-01-01 to 2024-12-31 and is described as "2024".
                            tyui.StartDate = ty.EndDate.Date.AddDays(1);
                            tyui.EndDate = tyui.StartDate.AddYears(1).AddDays(-1);
                            tyui.Description = tyui.EndDate.ToString("yyyy");
                            tyui.TaxRate = ty.TaxRate;
                        }
                        else
                        {
                            tyui.CompanyID = comp.ID;
                            // Example: on 2024-03-15 the first year runs from 2024-03-01 to
                            // 2025-02-28 and is described as "2025", using the base tax rate.
                            tyui.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            tyui.EndDate = tyui.StartDate.AddYears(1).AddDays(-1);
                            tyui.Description = tyui.EndDate.ToString("yyyy");
                            tyui.TaxRate = decimal.Parse(BaseTaxRate.Value, CultureInfo.InvariantCulture);
                        }

                        pgDetails.SelectedObject = tyui;

                        Changes = true;
                        btnSave.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// SaveChanges already broadcasts "REFRESH". On success this handler also broadcasts
        /// "TAX-YEAR-CHANGED" and then reloads the control.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {

                if (SaveChanges())
                {
                    Program.DoRefresh(new RefreshData("TaxYears-Save") { "TAX-YEAR-CHANGED" });
                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Acts only on tax-year nodes, after the user confirms. It locks the owning company,
        /// deletes the year on the server, notifies other windows and then reloads the tree.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete selected record?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }

                if (CurrentNode.NodeType == NodeType.TaxYear)
                {
                    TaxYear ty = (CurrentNode.Tag as TaxYearTag).TaxYear;
                    Company comp = CurrentNode.Parent.Tag as Company;

                    LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Company", comp.ID, "TaxYrMan", true);

                    Utils.ServerPostCall<string>("Manager/DeleteTaxYear", new Dictionary<string, object>() { { "TaxYearID", ty.ID }, { "LockInfo", li } });

                    Program.DoRefresh(new RefreshData("TaxYears-Delete") { "TAX-YEAR-CHANGED" });

                    this.DoRefresh();

                    pgDetails.SelectedObject = null;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                PopulateTree();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


        /// <summary>
        /// Any edit in the grid marks the control as changed. That flag gates SaveChanges and the
        /// save prompt in pgDetails_Validating.
        /// </summary>
        private void pgDetails_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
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


        /// <summary>
        /// Cancel keeps focus in the grid with the edit still pending. No leaves Changes set, and
        /// Yes saves, clears Changes and reloads the tree.
        /// </summary>
        private void pgDetails_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (Changes)
                {
                    e.Cancel = false;

                    DialogResult rc = XtraMessageBox.Show("Would you like to save your changes?", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    if (rc == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (rc == System.Windows.Forms.DialogResult.Yes)
                    {
                        SaveChanges();

                        this.Changes = false;

                        this.DoRefresh();

                        this.pgDetails.SelectedObject = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the tree for the new group, then passes the selection on to the main form's
        /// other linked filters.
        /// </summary>
        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.PopulateTree();
            Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
        }

        #endregion Child Control Events

        /// <summary>
        /// Unlinks the combo that the constructor registered, before the base class closes the
        /// control.
        /// </summary>
        public override void OnClose()
        {
            Program.MainTCForm.RemoveLinkedGroupFilter(toolStripGroupFilter);
            base.OnClose();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tree node that records whether it is a company (Root) node or a tax-year node. Root
        /// nodes carry a Company in Tag, and tax-year nodes carry a TaxYearTag.
        /// </summary>
        internal class SuperTreeNode : TreeNode
        {
            public NodeType NodeType { get; set; }
        }

        /// <summary>
        /// Pairs a tax year with the calculation parsed from the same XML element. It is stored
        /// both in ThisTaxYears and in the Tag of a tax-year node.
        /// </summary>
        internal class TaxYearTag
        {
            public TaxYear TaxYear { get; set; }

            public CurrentCalculation LastCalculation { get; set; }
        }

        internal enum NodeType
        {
            Root,
            TaxYear
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.groupFilterLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripGroupFilter = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkEndDate = new System.Windows.Forms.CheckBox();
            this.chkStartDate = new System.Windows.Forms.CheckBox();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvTaxYears = new System.Windows.Forms.TreeView();
            this.pgDetails = new System.Windows.Forms.PropertyGrid();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupFilterLabel,
            this.toolStripGroupFilter,
            this.toolStripSeparator4,
            this.btnSave,
            this.btnAddNew,
            this.btnDelete,
            this.btnSearch});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1294, 31);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // groupFilterLabel
            // 
            this.groupFilterLabel.Name = "groupFilterLabel";
            this.groupFilterLabel.Size = new System.Drawing.Size(57, 28);
            this.groupFilterLabel.Text = "Group :";
            // 
            // toolStripGroupFilter
            // 
            this.toolStripGroupFilter.AutoSize = false;
            this.toolStripGroupFilter.Name = "toolStripGroupFilter";
            this.toolStripGroupFilter.Size = new System.Drawing.Size(250, 28);
            this.toolStripGroupFilter.Text = "All";
            this.toolStripGroupFilter.SelectedIndexChanged += new System.EventHandler(this.toolStripGroupFilter_SelectedIndexChanged);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Enabled = false;
            this.btnSave.Image = global::RenveFen.Client.Properties.Resources.disk;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(29, 28);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Enabled = false;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(29, 28);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(29, 28);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSearch.Image = global::RenveFen.Client.Properties.Resources.find;
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(29, 28);
            this.btnSearch.Text = "Search";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkEndDate);
            this.groupBox1.Controls.Add(this.chkStartDate);
            this.groupBox1.Controls.Add(this.dtpEndDate);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.dtpStartDate);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtSearch);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 31);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Size = new System.Drawing.Size(1294, 84);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // chkEndDate
            // 
            this.chkEndDate.AutoSize = true;
            this.chkEndDate.Location = new System.Drawing.Point(600, 50);
            this.chkEndDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.chkEndDate.Name = "chkEndDate";
            this.chkEndDate.Size = new System.Drawing.Size(18, 17);
            this.chkEndDate.TabIndex = 5;
            this.chkEndDate.UseVisualStyleBackColor = true;
            this.chkEndDate.CheckedChanged += new System.EventHandler(this.chkEndDate_CheckedChanged);
            // 
            // chkStartDate
            // 
            this.chkStartDate.AutoSize = true;
            this.chkStartDate.Location = new System.Drawing.Point(411, 50);
            this.chkStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.chkStartDate.Name = "chkStartDate";
            this.chkStartDate.Size = new System.Drawing.Size(18, 17);
            this.chkStartDate.TabIndex = 2;
            this.chkStartDate.UseVisualStyleBackColor = true;
            this.chkStartDate.CheckedChanged += new System.EventHandler(this.chkStartDate_CheckedChanged);
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.CustomFormat = "dd-MM-yyyy";
            this.dtpEndDate.Enabled = false;
            this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpEndDate.Location = new System.Drawing.Point(619, 44);
            this.dtpEndDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.Size = new System.Drawing.Size(157, 25);
            this.dtpEndDate.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(596, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 19);
            this.label2.TabIndex = 6;
            this.label2.Text = "End Date:";
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.CustomFormat = "dd-MM-yyyy";
            this.dtpStartDate.Enabled = false;
            this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStartDate.Location = new System.Drawing.Point(430, 44);
            this.dtpStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new System.Drawing.Size(157, 25);
            this.dtpStartDate.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(407, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 19);
            this.label1.TabIndex = 3;
            this.label1.Text = "Start Date:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(7, 44);
            this.txtSearch.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(396, 25);
            this.txtSearch.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 19);
            this.label3.TabIndex = 0;
            this.label3.Text = "Search Text:";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 115);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvTaxYears);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pgDetails);
            this.splitContainer1.Size = new System.Drawing.Size(1294, 635);
            this.splitContainer1.SplitterDistance = 835;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 3;
            // 
            // tvTaxYears
            // 
            this.tvTaxYears.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvTaxYears.Location = new System.Drawing.Point(0, 0);
            this.tvTaxYears.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tvTaxYears.Name = "tvTaxYears";
            this.tvTaxYears.Size = new System.Drawing.Size(835, 635);
            this.tvTaxYears.TabIndex = 0;
            this.tvTaxYears.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTaxYears_AfterSelect);
            // 
            // pgDetails
            // 
            this.pgDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgDetails.Location = new System.Drawing.Point(0, 0);
            this.pgDetails.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pgDetails.Name = "pgDetails";
            this.pgDetails.Size = new System.Drawing.Size(454, 635);
            this.pgDetails.TabIndex = 0;
            this.pgDetails.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgDetails_PropertyValueChanged);
            this.pgDetails.Validating += new System.ComponentModel.CancelEventHandler(this.pgDetails_Validating);
            // 
            // TaxYearControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.toolStrip1);
            this.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.Name = "TaxYearControl";
            this.Size = new System.Drawing.Size(1294, 750);
            this.Controls.SetChildIndex(this.toolStrip1, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

            }
        #endregion

        private ToolStrip toolStrip1;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnSearch;
        private GroupBox groupBox1;
        private CheckBox chkEndDate;
        private CheckBox chkStartDate;
        private DateTimePicker dtpEndDate;
        private Label label2;
        private DateTimePicker dtpStartDate;
        private Label label1;
        private TextBox txtSearch;
        private Label label3;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Its nodes are rebuilt in PopulateTree, and selecting one sets CurrentNode.
        /// </summary>
        private TreeView tvTaxYears;
        /// <summary>
        /// Shows a TaxYearUI built from the selected year or from Add New. SaveChanges reads it
        /// back from SelectedObject.
        /// </summary>
        private PropertyGrid pgDetails;
        private ToolStripLabel groupFilterLabel;
        private ToolStripComboBox toolStripGroupFilter;
        private ToolStripSeparator toolStripSeparator4;
    }

}
