/*
 * Manages tax return years per company: a tree of companies and their years sits on the left, and
 * an editable grid for the selected year sits on the right. DoRefresh calls LoadLists, which
 * fetches list XML from the server and reads back the company list and year tree stored under the
 * keys that ProcessUpdateLocalData fills. PopulateTree then applies the group filter and the
 * search fields. Selecting a year node asks the server for that year's grid, and each cell edit
 * posts the grid values back and redraws from the reply. The Changes flag decides when the user is
 * asked to save, and SaveChanges validates against sibling years before posting.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using RenveFen.Data;
using RenveFen.Utilities;
using System.Net.Http;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Managers
{
    /// <summary>
    /// Tree nodes carry their data object in Tag. A Root node holds a Company, and a TRYear node
    /// holds a TRYear. Code that needs the company of a year node always reads it from the node's
    /// Parent.
    /// </summary>
    public class TRYearControl : StatusControl
    {
        /// <summary>
        /// Distinguishes company nodes (Root) from year nodes (TRYear). Save, add, delete and
        /// selection logic branch on this value.
        /// </summary>
        internal enum NodeType
        {
            Root,
            TRYear
        }

        /// <summary>
        /// TreeNode that records which kind of object its Tag holds, so handlers can cast Tag
        /// without testing its type first.
        /// </summary>
        internal class SuperTreeNode : TreeNode
        {
            public NodeType NodeType { get; set; }
        }

        /// <summary>
        /// The node whose data is shown in the grid. AfterSelect updates it only after any pending
        /// changes are saved or discarded, so while a save prompt is open it still points at the
        /// previously selected node.
        /// </summary>
        internal SuperTreeNode CurrentNode
        {
            get { return _currentNode; }
            set { _currentNode = value; }
        }

        /// <summary>
        /// Backing field for CurrentNode; null until a node is selected.
        /// </summary>
        private SuperTreeNode _currentNode;
        /// <summary>
        /// Companies in server order, as read from LocalData by LoadLists; PopulateTree walks this
        /// list to build the root nodes.
        /// </summary>
        private List<Company> ThisCompanies;
        /// <summary>
        /// Company ID to that company's years, keyed by a string that sorts later end dates first.
        /// Every company in ThisCompanies has an entry, even an empty one, because both are built
        /// in the same loop.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<string, TRYear>> ThisTRYears;
        /// <summary>
        /// Links between groups and companies (cg.ID is the group, cg.CompanyID the company),
        /// reloaded from the server on every data update. It is used by both the group filter and
        /// isGroupIDUsed.
        /// </summary>
        private List<CompanyGroups> relatedGroups;
        /// <summary>
        /// Group names already added to the filter combo. It is never cleared, so a later refresh
        /// does not add the same name twice.
        /// </summary>
        private List<string> GroupFilterLookup = new List<string>();
        /// <summary>
        /// Maps a combo item index to its group ID. Only real groups are mapped; the "All" and
        /// "Ungrouped" entries have no key here.
        /// </summary>
        private Dictionary<int, int> LookupListIDs = new Dictionary<int, int>();
        /// <summary>
        /// IDs of the loaded companies, used by isGroupIDUsed. Each data update appends to it
        /// without clearing, so IDs can repeat; that does not change the membership test.
        /// </summary>
        private List<int> CompanyIds = new List<int>();

        #region Constructor

        public TRYearControl()
        {
            InitializeComponent();
            // Registering the filter combo with the main form pairs with RemoveLinkedGroupFilter
            // in OnClose.
            ToggleNumOpVisibility(true);
            Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
        }

        #endregion

        #region Properties

        public override string Title
        {
            get { return "Tax Return Years"; }
        }

        #endregion

        #region Protected functions

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // The tree is filled before the date pickers are set to today, which is harmless
                // because DoRefresh unchecks both date filters and the pickers are only read when
                // their boxes are checked.
                DoRefresh();
                dtpSearchStartDate.Value = DateTime.Now.Date;
                dtpSearchEndDate.Value = dtpSearchStartDate.Value;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool bRet = base.CanBringToFront(matchList);
            try
            {
                // Also accepts a request naming this window type, on top of whatever the base
                // class matches.
                if (!bRet && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "TRYearManager")
                    bRet = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            return bRet;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                var bPerformRefresh = false;
                // Refreshes only for events that carry SELF and either target no particular window
                // or target this manager. For example, Objects {SELF, Window=TRYearManager}
                // refreshes, but {SELF, Window=Other} does not.
                if (e.Objects != null && e.Objects.ContainsKey("SELF"))
                    if (!e.Objects.ContainsKey("Window") || e.Objects["Window"] == "TRYearManager")
                        bPerformRefresh = true;
                if (bPerformRefresh)
                    DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Public functions
        public override void DoRefresh()
        {
            try
            {
                // Pending edits are dropped without a prompt; the tree and grid are rebuilt from
                // the server.
                Changes = false;

                // The search fields are cleared first so that PopulateTree, which reads them,
                // shows every year of every company that passes the group filter.
                txtSearch.Text = string.Empty;
                chkStartDate.Checked = false;
                chkEndDate.Checked = false;

                LoadLists();
                PopulateTree();
                base.DoRefresh();

                // Adopts the main form's group filter text when it differs and is not empty; an
                // empty global filter leaves the local combo as it is.
                if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter && Program.MainTCForm.CurrentGroupFilter.Length > 0)
                {
                    toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Overridable functions

        /// <summary>
        /// Returns true when there is nothing to save or the save was posted, and false when
        /// validation fails. On false, Changes stays true so the user can correct the grid.
        /// </summary>
        protected override bool SaveChanges()
        {
            try
            {
                // Commits a cell still being edited so its value is part of GetTRYearData and of
                // the Changes flag.
                if (dgvTR.IsCurrentCellInEditMode)
                    dgvTR.EndEdit();

                if (!Changes)
                    return true;

                if (CurrentNode == null)
                    return true;

                TRYear tmpTRYear = GetTRYearData();
                if (tmpTRYear.StartDate > tmpTRYear.EndDate)
                {
                    XtraMessageBox.Show(this, "The start date cannot be after the end date", "Invalid Range", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                if (string.IsNullOrEmpty(tmpTRYear.Description))
                {
                    XtraMessageBox.Show(this, "Invalid tax return year description", "Invalid Description", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                // For a company node, meaning a year being added, the company's year nodes are
                // checked. For a year node, its siblings are checked, and the year itself is
                // skipped by the ID comparison below.
                foreach (SuperTreeNode node in CurrentNode.NodeType == NodeType.Root ? CurrentNode.Nodes : CurrentNode.Parent.Nodes)
                {
                    if (node.NodeType == NodeType.TRYear)
                    {
                        TRYear existing = node.Tag as TRYear;
                        if (existing.ID != tmpTRYear.ID)
                        {
                            // Duplicate descriptions are compared exactly, so "2023" and "2023 "
                            // differ only if the grid text was not trimmed; GetTRYearData trims
                            // it.
                            if (existing.Description == tmpTRYear.Description)
                            {
                                XtraMessageBox.Show(this, "A company cannot have two tax return years with the same description.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return false;
                            }
                            // Rejects the edited year when its range shares any day with an
                            // existing year of the same company. Both bounds are inclusive: a year
                            // starting 2023-12-31 clashes with one ending 2023-12-31.
                            if (tmpTRYear.StartDate <= existing.EndDate && tmpTRYear.EndDate >= existing.StartDate)
                            {
                                XtraMessageBox.Show(this, "The tax return year cannot overlap or precede existing tax return years.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return false;
                            }
                        }
                    }
                }

                Company tmpComp;
                if (CurrentNode.NodeType == NodeType.Root)
                    tmpComp = CurrentNode.Tag as Company;
                else
                    tmpComp = CurrentNode.Parent.Tag as Company;

                // Builds lock information for the company record and sends it with the year so the
                // server can tie the save to the company.
                var li = Utils.CreateLockInfo(Guid.Empty, "Company", tmpComp.ID, "TRYrMan", true);
                var data = new Dictionary<string, object>
                {
                    ["CompanyID"] = tmpComp.ID,
                    ["TRYear"] = tmpTRYear,
                    ["LockInfo"] = li
                };
                Utils.ServerPostCall<string>("Manager/SaveTRYear", data);
                // Cleared only after the post returns; an exception from the server call leaves
                // Changes set and propagates to the caller.
                Changes = false;
                // Broadcasts REFRESH to other windows. It does not carry the SELF key that
                // RefreshForm here requires.
                Program.DoRefresh(new RefreshData("TRYears-SaveChanges") { "REFRESH" });
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Overriden functions
        /// <summary>
        /// Turns the list XML into a company list and a per-company year map. It also reloads group
        /// links and adds any group used by a loaded company to the filter combo.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> lsRet = null;
            try
            {
                lsRet = base.ProcessUpdateLocalData(data);

                List<Company> lstCompanies = new List<Company>();
                SortedDictionary<int, SortedDictionary<string, TRYear>> dicTree = new SortedDictionary<int, SortedDictionary<string, TRYear>>();
                Company tmpComp = new Company();
                // A blank Company is created only to read its XmlElementName for the XPath; it is
                // replaced by the parsed object on each iteration.
                foreach (XPathNavigator xmlCompany in data.Select("col/" + tmpComp.XmlElementName))
                {
                    tmpComp = xmlCompany.CreateFromXML<Company>();
                    lstCompanies.Add(tmpComp);

                    TRYear tmpRet = new TRYear();
                    SortedDictionary<string, TRYear> dicTmpTRYs = new SortedDictionary<string, TRYear>();
                    foreach (XPathNavigator xmlTRY in xmlCompany.Select("tryl/" + tmpRet.XmlElementName))
                    {
                        tmpRet = xmlTRY.CreateFromXML<TRYear>();
                        // Later end dates give smaller remaining spans and so come first. For
                        // instance, end 2024-12-31 leaves fewer days to DateTime.MaxValue than end
                        // 2023-12-31. This assumes the day counts have the same digit count, since
                        // the "c" format is compared as text.
                        string sortKey = DateTime.MaxValue.Subtract(tmpRet.EndDate).ToString("c");
                        // The zero-padded ID makes the key unique when two years share an end
                        // date. An identical end date plus ID makes Add throw, as does a repeated
                        // company ID in dicTree.Add.
                        dicTmpTRYs.Add(string.Format("{0}-{1:0000}", sortKey, tmpRet.ID), tmpRet);
                    }
                    dicTree.Add(tmpComp.ID, dicTmpTRYs);

                }
                // These key names must match the ones LoadLists casts back from LocalData.
                lsRet["Companys"] = lstCompanies;
                lsRet["TRYearTree"] = dicTree;

                foreach(Company c in lstCompanies)
                {
                    CompanyIds.Add(c.ID);
                }

                StringReader theReader = new StringReader(Utils.ServerPostCall<string>("Group/GetRelatedGroupListObject", null));
                var xmlD = new XPathDocument(theReader);
                var iNav = xmlD.CreateNavigator();
                relatedGroups = iNav.ParseAndCreateListFromXML<CompanyGroups>("gl");

                String strGL = Utils.ServerPostCall<string>("Group/GetGroupListXML", null);
                lsRet["Groups"] = strGL;

                // "All" and "Ungrouped" are added once and so occupy the first two indexes, ahead
                // of every real group.
                if (!toolStripGroupFilter.Items.Contains("All"))
                {
                    toolStripGroupFilter.Items.Add("All");
                    toolStripGroupFilter.Items.Add("Ungrouped");
                }
                // Only groups linked to at least one loaded company are offered. The item index
                // returned by Add is recorded so PopulateTree can turn a selection back into a
                // group ID.
                foreach (Group g in Program.MainTCForm.Groups)
                {
                    if (isGroupIDUsed(g.ID) && !GroupFilterLookup.Contains(g.Name))
                    {
                        GroupFilterLookup.Add(g.Name);
                        int i = toolStripGroupFilter.Items.Add(g.Name);
                        LookupListIDs[i] = g.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return lsRet;
        }

        /// <summary>
        /// Returns true when some link has this group ID and a company ID from CompanyIds. With no
        /// links it returns false; relatedGroups must already be loaded, which
        /// ProcessUpdateLocalData does just before calling it.
        /// </summary>
        private bool isGroupIDUsed(int id)
        {
            try
            {
                foreach (CompanyGroups cG in relatedGroups)
                {
                    if (cG.ID == id)
                    {
                        foreach (int cid in CompanyIds)
                        {
                            if (cG.CompanyID == cid)
                                return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Private functions

        private void LoadLists()
        {
            try
            {
                // The two LocalData entries read below are only present after this parse has run,
                // so the order matters.
                ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetTRYearListXML", null));

                ThisCompanies = (List<Company>)LocalData["Companys"];
                ThisTRYears = (SortedDictionary<int, SortedDictionary<string, TRYear>>)LocalData["TRYearTree"];
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from ThisCompanies and ThisTRYears. It hides the grid panel, but
        /// CurrentNode is left unchanged.
        /// </summary>
        private void PopulateTree()
        {
            try
            {
                tvTaxYears.BeginUpdate();
                tvTaxYears.Nodes.Clear();

                // The search is active when there is text or either date box is checked. While it
                // is active, companies with no matching year are left out of the tree.
                bool bDoSearch = !string.IsNullOrEmpty(txtSearch.Text) || chkStartDate.Checked || chkEndDate.Checked;
                foreach (Company comp in ThisCompanies)
                {
                    // With no selection (-1), every company is shown. Otherwise b ends true when
                    // the company must be skipped.
                    if (toolStripGroupFilter.SelectedIndex != -1)
                    {
                        bool b = true;
                        if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "All" && (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "Ungrouped")
                        {
                            foreach (CompanyGroups cg in relatedGroups)
                            {
                                // For a specific group, the company is kept only if a link ties it
                                // to the group ID recorded for that combo index.
                                if (comp.ID == cg.CompanyID && cg.ID == LookupListIDs[toolStripGroupFilter.SelectedIndex])
                                {
                                    b = false;
                                    break;
                                }
                            }
                            if (b)
                                continue;
                        }

                        // "Ungrouped" skips any company that has at least one group link.
                        if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "Ungrouped")
                        {
                            b = false;
                            foreach (CompanyGroups cg in relatedGroups)
                            {
                                if (comp.ID == cg.CompanyID)
                                {
                                    b = true;
                                    break;
                                }
                            }
                        }

                        if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "All")
                        {
                            b = false;
                        }

                        if (b)
                            continue;
                    }
                    SuperTreeNode objCompDate = new SuperTreeNode() { Text = comp.Name, NodeType = NodeType.Root, Tag = comp };
                    // Years come out in key order, so the newest end date is listed first under
                    // each company.
                    foreach (TRYear tmpTR in ThisTRYears[comp.ID].Values)
                    {
                        bool bAdd = false;
                        if (bDoSearch)
                        {
                            // The conditions are ORed, so a year shown by the text match stays
                            // shown even if it fails a date test. A match on the company name adds
                            // all of that company's years.
                            if (!string.IsNullOrEmpty(txtSearch.Text))
                            {
                                if (tmpTR.Description.ToUpper(CultureInfo.InvariantCulture).Contains(txtSearch.Text.ToUpper(CultureInfo.InvariantCulture)))
                                    bAdd = true;
                                if (comp.Name.ToUpper(CultureInfo.InvariantCulture).Contains(txtSearch.Text.ToUpper(CultureInfo.InvariantCulture)))
                                    bAdd = true;
                            }
                            // Shows years starting no later than one day after the picked start.
                            // For example, picking 10-01-2024 admits a year starting 11-01-2024,
                            // compared as full date-time values.
                            if (chkStartDate.Checked)
                                if (tmpTR.StartDate <= dtpSearchStartDate.Value.AddDays(1))
                                    bAdd = true;
                            // Shows years ending no earlier than one day before the picked end.
                            // For example, picking 10-01-2024 admits an end of 09-01-2024.
                            if (chkEndDate.Checked)
                                if (tmpTR.EndDate >= dtpSearchEndDate.Value.AddDays(-1))
                                    bAdd = true;
                        }
                        else
                            bAdd = true;

                        if (bAdd)
                        {
                            SuperTreeNode objGrpDate = new SuperTreeNode() { Text = tmpTR.Description, NodeType = NodeType.TRYear, Tag = tmpTR };
                            objCompDate.Nodes.Add(objGrpDate);
                        }
                    }
                    if (bDoSearch)
                    {
                        if (objCompDate.Nodes.Count > 0)
                            tvTaxYears.Nodes.Add(objCompDate);
                    }
                    else
                        tvTaxYears.Nodes.Add(objCompDate);
                }
                tvTaxYears.EndUpdate();
                pTRYear.Visible = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the server for the grid XML of the given year. ForcePreviousDate is true here and
        /// false when re-posting after a cell edit.
        /// </summary>
        private void PopulateGrid(int companyID, TRYear trYear)
        {
            try
            {
                var data = new Dictionary<string, object>
                {
                    ["CompanyID"] = companyID,
                    ["TRYear"] = trYear,
                    ["ForcePreviousDate"] = true
                };
                string strXml = Utils.ServerPostCall<string>("Manager/GetTRYearXML", data);
                PopulateGrid(strXml);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Parses the XML into the base control's data and redraws dgvTR. The redraw raises
        /// CellValueChanged with Redrawing set, which the edit handler ignores.
        /// </summary>
        private void PopulateGrid(string xml)
        {
            try
            {
                var xmlD = new XPathDocument(new StringReader(xml));
                var iNav = xmlD.CreateNavigator();
                ParseXML(iNav);
                DrawGrid(dgvTR, true, false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a TRYear from tagged grid cells. The ID comes from the ItemID of each Text or
        /// Date cell visited, so the last one wins. The description is read from a Text cell in the
        /// "Start" column, and the dates from Date cells in the "Start" and "End" columns. A
        /// missing date cell leaves DateTime.MinValue.
        /// </summary>
        private TRYear GetTRYearData()
        {
            try
            {
                TRYear tmpTRYear = new TRYear();
                foreach (DataGridViewRow row in dgvTR.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (cell.Tag != null)
                        {
                            CellTag tag = (CellTag)cell.Tag;
                            if (tag.CellType == CellType.Text)
                            {
                                tmpTRYear.ID = (int)tag.ItemID.Value;
                                if (dgvTR.Columns[cell.ColumnIndex].Name == "Start")
                                    tmpTRYear.Description = ((string)cell.Value ?? string.Empty).Trim();
                            }
                            if (tag.CellType == CellType.Date)
                            {
                                tmpTRYear.ID = (int)tag.ItemID.Value;
                                switch (dgvTR.Columns[cell.ColumnIndex].Name)
                                {
                                    case "Start":
                                        tmpTRYear.StartDate = Convert.ToDateTime(cell.Value);
                                        break;
                                    case "End":
                                        tmpTRYear.EndDate = Convert.ToDateTime(cell.Value);
                                        break;
                                }
                            }
                        }
                    }
                }
                return tmpTRYear;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Events Functions

        /// <summary>
        /// When changes are pending, the user chooses to discard them or save them. If the save
        /// fails, the selection is put back on CurrentNode with the handler detached so the
        /// reselect does not run this method again.
        /// </summary>
        private void tvTRYears_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (!HasUnsavedChanges())
                {
                    if (XtraMessageBox.Show(this, "Would you like to save your changes?", "Save Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        Changes = false;
                        pTRYear.Visible = false;
                        btnSave.Enabled = false;
                    }
                    else if (!SaveChanges())
                    {
                        tvTaxYears.AfterSelect -= tvTRYears_AfterSelect;
                        tvTaxYears.SelectedNode = CurrentNode;
                        tvTaxYears.AfterSelect += tvTRYears_AfterSelect;
                        return;
                    }
                }
                // The newly selected node becomes current only after any pending edits are
                // resolved.
                CurrentNode = (SuperTreeNode)tvTaxYears.SelectedNode;

                Changes = false;
                btnSave.Enabled = false;
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                pTRYear.Visible = false;
                // A company node enables only Add. A year node enables Save and Delete and loads
                // its grid.
                if (CurrentNode != null)
                {
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        btnAddNew.Enabled = true;
                    }
                    else
                    {
                        var theComp = CurrentNode.Parent.Tag as Company;
                        var theTR = CurrentNode.Tag as TRYear;
                        if (theTR != null)
                        {
                            btnSave.Enabled = true;
                            btnDelete.Enabled = true;
                            pTRYear.Visible = true;
                            PopulateGrid(theComp.ID, theTR);
                        }
                    }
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
                dtpSearchStartDate.Enabled = chkStartDate.Checked;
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
                dtpSearchEndDate.Enabled = chkEndDate.Checked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // The licence count check can stop a new year from being started.
                CheckLicenceDTO licenceCheck = new CheckLicenceDTO();
                if (!licenceCheck.CheckLicenceCount())
                    return;

                if (CurrentNode.NodeType == NodeType.Root)
                {
                    var tmpComp = CurrentNode.Tag as Company;
                    pTRYear.Visible = true;
                    btnSave.Enabled = true;
                    // Passes a TRYear whose StartDate is DateTime.MaxValue along with
                    // ForcePreviousDate=true, and the server returns a new-year grid. Nothing is
                    // saved until SaveChanges runs.
                    PopulateGrid(tmpComp.ID, new TRYear() { StartDate = DateTime.MaxValue });
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns true when Changes is false, meaning nothing is pending. Callers act on the
        /// negated result to decide whether to prompt.
        /// </summary>
        private bool HasUnsavedChanges()
        {
            try
            {
                if (Changes == false) return true;

                return false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The refresh broadcast goes out whether SaveChanges returned true or false.
                SaveChanges();
                Program.DoRefresh(new RefreshData("TRYears-Save") { "TAX-RETURN-YEAR-CHANGED" });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentNode.NodeType == NodeType.TRYear)
                {
                    // Deletion is posted with lock information for the parent company. A broadcast
                    // notifies other windows, and this control then reloads itself.
                    if (XtraMessageBox.Show(this, "Are you SURE that you want to delete the selected tax return year with ALL data?", "Delete Tax Return", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                    {
                        TRYear original = CurrentNode.Tag as TRYear;
                        Company tmpComp = (CurrentNode.Parent.Tag as Company);
                        var li = Utils.CreateLockInfo(Guid.Empty, "Company", tmpComp.ID, "TRYrMan", true);
                        var data = new Dictionary<string, object>
                        {
                            ["TRYearID"] = original.ID,
                            ["LockInfo"] = li
                        };
                        Utils.ServerPostCall<string>("Manager/DeleteTRYear", data);
                        Program.DoRefresh(new RefreshData("TRYear-Delete") { "TAX-RETURN-YEAR-CHANGED" });
                        DoRefresh();
                    }
                }
                else
                    btnDelete.Enabled = false;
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
                // Re-filters the cached data only; nothing is fetched from the server.
                PopulateTree();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvTR_Leave(object sender, EventArgs e)
        {
            try
            {
                // Leaving the grid hides it only when nothing is pending, so unsaved edits stay
                // visible.
                if (!Changes)
                {
                    pTRYear.Visible = false;
                    btnSave.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvTR_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Skipped while the grid is redrawing itself; otherwise each redraw triggered by
                // PopulateGrid would post again.
                if (!dgvTR.Redrawing)
                {
                    Changes = true;
                    Company tmpComp = null;
                    if (CurrentNode.NodeType == NodeType.Root)
                        tmpComp = CurrentNode.Tag as Company;
                    else
                        tmpComp = CurrentNode.Parent.Tag as Company;

                    // The edited values go to the server with ForcePreviousDate=false, and the
                    // grid is redrawn from the reply, so values the server derives can change
                    // after each edit.
                    TRYear tmpTRYear = GetTRYearData();
                    var data = new Dictionary<string, object>
                    {
                        ["CompanyID"] = tmpComp.ID,
                        ["TRYear"] = tmpTRYear,
                        ["ForcePreviousDate"] = false
                    };
                    string strXml = Utils.ServerPostCall<string>("Manager/GetTRYearXML", data);
                    PopulateGrid(strXml);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                // After a failed round trip, the control reloads from the server, which also drops
                // the pending changes.
                DoRefresh();
            }
        }

        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The tree is rebuilt before the main form is told about the new selection.
                PopulateTree();
                Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClose()
        {
            try
            {
                Program.MainTCForm.RemoveLinkedGroupFilter(toolStripGroupFilter);

                base.OnClose();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void dgvTR_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                // Prompts only when focus cannot return to the grid and changes are pending.
                // Neither answer cancels validation, and the result of SaveChanges is not used.
                if (!dgvTR.Focus() && Changes)
                {
                    if (XtraMessageBox.Show(this, "Would you like to save your changes?", "Save Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        Changes = false;
                        pTRYear.Visible = false;
                        btnSave.Enabled = false;
                        return;
                    }
                    else
                        SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Component Designer generated code

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnSearch;
        private GroupBox groupBox1;
        private CheckBox chkEndDate;
        private CheckBox chkStartDate;
        private DateTimePicker dtpSearchEndDate;
        private Label label2;
        private DateTimePicker dtpSearchStartDate;
        private Label label1;
        private TextBox txtSearch;
        private Label label3;
        private SplitContainer splitContainer1;
        private TreeView tvTaxYears;
        private Panel pTRYear;
        private OneClickEditSpanningDataGridView dgvTR;
        private ToolStripLabel groupFilterLabel;
        private ToolStripComboBox toolStripGroupFilter;
        private ToolStripSeparator toolStripSeparator1;

        /// <summary>
        /// Builds the layout: the toolbar with the group filter and buttons, then the search box,
        /// then a split view with the tree on the left and the grid panel on the right. It also
        /// wires every event handler this control uses. The grid panel and the Save, Add and Delete
        /// buttons start hidden or disabled until a node is selected.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            tsMain = new ToolStrip();
            groupFilterLabel = new ToolStripLabel();
            toolStripGroupFilter = new ToolStripComboBox();
            toolStripSeparator1 = new ToolStripSeparator();
            btnSave = new ToolStripButton();
            btnAddNew = new ToolStripButton();
            btnDelete = new ToolStripButton();
            btnSearch = new ToolStripButton();
            groupBox1 = new GroupBox();
            chkEndDate = new CheckBox();
            chkStartDate = new CheckBox();
            dtpSearchEndDate = new DateTimePicker();
            label2 = new Label();
            dtpSearchStartDate = new DateTimePicker();
            label1 = new Label();
            txtSearch = new TextBox();
            label3 = new Label();
            splitContainer1 = new SplitContainer();
            tvTaxYears = new TreeView();
            pTRYear = new Panel();
            dgvTR = new OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            pTRYear.SuspendLayout();
            ((ISupportInitialize)dgvTR).BeginInit();
            SuspendLayout();
            // 
            // tsMain
            // 
            tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            tsMain.Items.AddRange(new ToolStripItem[] {
            groupFilterLabel,
            toolStripGroupFilter,
            toolStripSeparator1,
            btnSave,
            btnAddNew,
            btnDelete,
            btnSearch});
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(910, 28);
            tsMain.TabIndex = 0;
            tsMain.Text = "toolStrip1";
            // 
            // groupFilterLabel
            // 
            groupFilterLabel.Name = "groupFilterLabel";
            groupFilterLabel.Size = new System.Drawing.Size(57, 25);
            groupFilterLabel.Text = "Group :";
            // 
            // toolStripGroupFilter
            // 
            toolStripGroupFilter.AutoSize = false;
            toolStripGroupFilter.Name = "toolStripGroupFilter";
            toolStripGroupFilter.Size = new System.Drawing.Size(250, 28);
            toolStripGroupFilter.Text = "All";
            toolStripGroupFilter.SelectedIndexChanged += new EventHandler(toolStripGroupFilter_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
            // 
            // btnSave
            // 
            btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSave.Enabled = false;
            btnSave.Image = Properties.Resources.disk;
            btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(29, 25);
            btnSave.Text = "Save";
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnAddNew
            // 
            btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnAddNew.Enabled = false;
            btnAddNew.Image = Properties.Resources.add;
            btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnAddNew.Name = "btnAddNew";
            btnAddNew.Size = new System.Drawing.Size(29, 25);
            btnAddNew.Text = "Add New";
            btnAddNew.Click += new EventHandler(btnAddNew_Click);
            // 
            // btnDelete
            // 
            btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnDelete.Enabled = false;
            btnDelete.Image = Properties.Resources.delete;
            btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(29, 25);
            btnDelete.Text = "Delete";
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // btnSearch
            // 
            btnSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSearch.Image = Properties.Resources.find;
            btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(29, 25);
            btnSearch.Text = "Search";
            btnSearch.Click += new EventHandler(btnSearch_Click);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(chkEndDate);
            groupBox1.Controls.Add(chkStartDate);
            groupBox1.Controls.Add(dtpSearchEndDate);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(dtpSearchStartDate);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtSearch);
            groupBox1.Controls.Add(label3);
            groupBox1.Dock = DockStyle.Top;
            groupBox1.Location = new System.Drawing.Point(0, 28);
            groupBox1.Margin = new Padding(3, 4, 3, 4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(3, 4, 3, 4);
            groupBox1.Size = new System.Drawing.Size(910, 84);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            // 
            // chkEndDate
            // 
            chkEndDate.AutoSize = true;
            chkEndDate.Location = new System.Drawing.Point(604, 47);
            chkEndDate.Margin = new Padding(3, 4, 3, 4);
            chkEndDate.Name = "chkEndDate";
            chkEndDate.Size = new System.Drawing.Size(18, 17);
            chkEndDate.TabIndex = 5;
            chkEndDate.UseVisualStyleBackColor = true;
            chkEndDate.CheckedChanged += new EventHandler(chkEndDate_CheckedChanged);
            // 
            // chkStartDate
            // 
            chkStartDate.AutoSize = true;
            chkStartDate.Location = new System.Drawing.Point(415, 47);
            chkStartDate.Margin = new Padding(3, 4, 3, 4);
            chkStartDate.Name = "chkStartDate";
            chkStartDate.Size = new System.Drawing.Size(18, 17);
            chkStartDate.TabIndex = 2;
            chkStartDate.UseVisualStyleBackColor = true;
            chkStartDate.CheckedChanged += new EventHandler(chkStartDate_CheckedChanged);
            // 
            // dtpSearchEndDate
            // 
            dtpSearchEndDate.CustomFormat = "dd-MM-yyyy";
            dtpSearchEndDate.Enabled = false;
            dtpSearchEndDate.Format = DateTimePickerFormat.Custom;
            dtpSearchEndDate.Location = new System.Drawing.Point(624, 44);
            dtpSearchEndDate.Margin = new Padding(3, 4, 3, 4);
            dtpSearchEndDate.Name = "dtpSearchEndDate";
            dtpSearchEndDate.Size = new System.Drawing.Size(157, 25);
            dtpSearchEndDate.TabIndex = 7;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(601, 22);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(64, 17);
            label2.TabIndex = 6;
            label2.Text = "End Date:";
            // 
            // dtpSearchStartDate
            // 
            dtpSearchStartDate.CustomFormat = "dd-MM-yyyy";
            dtpSearchStartDate.Enabled = false;
            dtpSearchStartDate.Format = DateTimePickerFormat.Custom;
            dtpSearchStartDate.Location = new System.Drawing.Point(435, 44);
            dtpSearchStartDate.Margin = new Padding(3, 4, 3, 4);
            dtpSearchStartDate.Name = "dtpSearchStartDate";
            dtpSearchStartDate.Size = new System.Drawing.Size(157, 25);
            dtpSearchStartDate.TabIndex = 4;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(412, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(69, 17);
            label1.TabIndex = 3;
            label1.Text = "Start Date:";
            // 
            // txtSearch
            // 
            txtSearch.Location = new System.Drawing.Point(7, 44);
            txtSearch.Margin = new Padding(3, 4, 3, 4);
            txtSearch.Name = "txtSearch";
            txtSearch.Size = new System.Drawing.Size(396, 25);
            txtSearch.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(7, 22);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(77, 17);
            label3.TabIndex = 0;
            label3.Text = "Search Text:";
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 112);
            splitContainer1.Margin = new Padding(3, 4, 3, 4);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(tvTaxYears);
            splitContainer1.Panel1MinSize = 400;
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(pTRYear);
            splitContainer1.Panel2MinSize = 240;
            splitContainer1.Size = new System.Drawing.Size(910, 727);
            splitContainer1.SplitterDistance = 529;
            splitContainer1.SplitterWidth = 5;
            splitContainer1.TabIndex = 3;
            // 
            // tvTaxYears
            // 
            tvTaxYears.Dock = DockStyle.Fill;
            tvTaxYears.Location = new System.Drawing.Point(0, 0);
            tvTaxYears.Margin = new Padding(3, 4, 3, 4);
            tvTaxYears.Name = "tvTaxYears";
            tvTaxYears.Size = new System.Drawing.Size(529, 727);
            tvTaxYears.TabIndex = 0;
            tvTaxYears.AfterSelect += new TreeViewEventHandler(tvTRYears_AfterSelect);
            // 
            // pTRYear
            // 
            pTRYear.Controls.Add(dgvTR);
            pTRYear.Dock = DockStyle.Fill;
            pTRYear.Location = new System.Drawing.Point(0, 0);
            pTRYear.Margin = new Padding(3, 4, 3, 4);
            pTRYear.Name = "pTRYear";
            pTRYear.Size = new System.Drawing.Size(376, 727);
            pTRYear.TabIndex = 0;
            pTRYear.Visible = false;
            // 
            // dgvTR
            // 
            dgvTR.AllowDrop = true;
            dgvTR.AllowUserToAddRows = false;
            dgvTR.AllowUserToDeleteRows = false;
            dgvTR.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgvTR.ColumnHeadersHeight = 10;
            dgvTR.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgvTR.DefaultCellStyle = dataGridViewCellStyle1;
            dgvTR.Dock = DockStyle.Fill;
            dgvTR.Location = new System.Drawing.Point(0, 0);
            dgvTR.Margin = new Padding(3, 4, 3, 4);
            dgvTR.Name = "dgvTR";
            dgvTR.RowHeadersWidth = 21;
            dgvTR.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvTR.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgvTR.Size = new System.Drawing.Size(376, 727);
            dgvTR.TabIndex = 0;
            dgvTR.CellValueChanged += new EventHandler<CellValueChangedEventArgs>(dgvTR_CellValueChanged);
            dgvTR.Leave += new EventHandler(dgvTR_Leave);
            dgvTR.Validating += new CancelEventHandler(dgvTR_Validating);
            // 
            // TRYearControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Controls.Add(groupBox1);
            Controls.Add(tsMain);
            Margin = new Padding(3, 10, 3, 10);
            Name = "TRYearControl";
            Size = new System.Drawing.Size(910, 839);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(groupBox1, 0);
            Controls.SetChildIndex(splitContainer1, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            pTRYear.ResumeLayout(false);
            ((ISupportInitialize)dgvTR).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
