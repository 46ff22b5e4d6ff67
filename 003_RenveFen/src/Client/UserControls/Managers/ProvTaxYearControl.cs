/*
 * Shows companies and their provisional tax years in a tree, and lets the user add, edit and
 * delete a year through a grid that the server renders. DoRefresh calls LoadLists, which fetches
 * the list XML and reads back the "Companys" and "ProvTaxYearTree" entries that
 * ProcessUpdateLocalData builds; PopulateTree then applies the group and search filters to build
 * the tree. Selecting a year node asks the server for that year's grid XML. Each user edit sends
 * the whole grid back through GetProvData and redraws from the reply, and the shared Changes flag
 * marks that an edit is pending. SaveChanges validates locally, checks sibling years for clashes
 * and posts the year with its periods, then tells other windows through Program.DoRefresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using DevExpress.XtraEditors;

namespace RenveFen.Client.UserControls.Managers
{
    public class ProvTaxYearControl : RenveFen.Client.UserControls.Base.StatusControl
    {
        /// <summary>
        /// Shared static logger. Each member wraps its work in TraceEnter/TraceLeave and logs
        /// exceptions here before rethrowing them or passing them to Program.HandleError.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ProvTaxYearControl));

        #region Properties
        /// <summary>
        /// The tree node that the grid and buttons act on. tvProvTaxYears_AfterSelect sets it, and
        /// the save, add, delete and cell-edit code reads it to find the owning company. The getter
        /// and setter only trace access around the backing field.
        /// </summary>
        internal SuperTreeNode CurrentNode
        {
            get { logger.TraceEnter(); var r = currentNode; logger.TraceLeave($"{nameof(r)}: {r}"); return r; }
            set
            { logger.TraceEnter($"{nameof(value)}: {value}"); currentNode = value; logger.TraceLeave(); }
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// Null until the first selection. SaveChanges and tvProvTaxYears_AfterSelect test it for
        /// null before use.
        /// </summary>
        SuperTreeNode currentNode = null;
        //Form Data
        List<Company> ThisCompanies;
        /// <summary>
        /// Maps each company ID to that company's years. The years are keyed by the strings built
        /// in ProcessUpdateLocalData, so enumeration yields the latest end date first. PopulateTree
        /// indexes it with every listed company ID, which works because each parsed company gets an
        /// entry, even an empty one.
        /// </summary>
        SortedDictionary<Int32, SortedDictionary<string, ProvTaxYear>> ThisProvTaxYears;
        /// <summary>
        /// Each entry links a group ID to a company ID. Loaded in ProcessUpdateLocalData, it
        /// decides which groups the filter offers and which companies PopulateTree keeps for a
        /// named group or "Ungrouped".
        /// </summary>
        List<CompanyGroups> relatedGroups;
        //LinkedGroupFilter
        List<string> GroupFilterLookup = new List<string>();
        /// <summary>
        /// Maps a filter combo item index to the group ID it stands for. Only named groups get
        /// entries, and PopulateTree looks it up only when the selection is neither "All" nor
        /// "Ungrouped".
        /// </summary>
        Dictionary<int, int> LookupListIDs = new Dictionary<int, int>();
        //Filtered Companies
        List<int> CompanyIds = new List<int>();
        //Record ID
        int previousCompanyID = -1;
        #endregion
        #region Constructor(s)
        /// <summary>
        /// Builds the controls, then registers the group filter combo with the main form. OnClose
        /// removes that registration, so the two calls must stay paired.
        /// </summary>
        public ProvTaxYearControl()
        {
            InitializeComponent();
            //Reset Num Ops
            ToggleNumOpVisibility(true);

            Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
        }
        #endregion


        #region Overrides
        /// <summary>
        /// Title for the TreeGridControl.
        /// </summary>
        public override string Title { get { logger.TraceEnter(); var r = "Provisional Tax Years"; logger.TraceLeave($"{nameof(r)}: {r}"); return r; } }
        /// <summary>
        /// Runs the full load through DoRefresh, then sets both search date pickers to today.
        /// DoRefresh leaves the date checkboxes unticked, so these dates play no part in the first
        /// tree. Any exception goes to Program.HandleError instead of leaving OnLoad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            logger.TraceEnter($"{nameof(e)}: {e}");
            try
            {
                base.OnLoad(e);
                this.DoRefresh();
                dtpSearchStartDate.Value = DateTime.Now.Date;
                dtpSearchEndDate.Value = dtpSearchStartDate.Value;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Determine if this Window can be brought to the front.
        /// </summary>
        /// <param name="matchList">
        /// A Dictionary of key/value pairs that must contail specific values that this Window expects/cares about.
        /// </param>
        /// <returns>
        /// True if this window can be brought to the front.
        /// </returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            logger.TraceEnter($"{nameof(matchList)}: {matchList}");
            // The base class decides first; this override only adds acceptance. For example, a
            // list holding RequestedWindowType = "ProvTaxYearManager" returns true even when the
            // base declines, while a null list or any other value keeps the base answer.
            var result = base.CanBringToFront(matchList);
            try
            {
                if (!result)
                {
                    if (matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ProvTaxYearManager")
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave($"{nameof(result)}: {result}");
            return result;
        }

        /// <summary>
        /// Runs some code regarding refreshing what is shown on this page.
        /// </summary>
        /// <param name="sender">
        /// The object that sent this event.
        /// </param>
        /// <param name="e">
        /// The arguments sent with this event.
        /// </param>
        protected override void RefreshForm(object sender, Helpers.Events.RefreshWindowEventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                base.RefreshForm(sender, e);
                var doRefresh = false;
                // Refreshes only on messages that carry "SELF", and then only if they name no
                // window or name this manager. A message with SELF and Window = "Other" is
                // ignored.
                if (e.Objects != null && e.Objects.ContainsKey("SELF"))
                {
                    if (!e.Objects.ContainsKey("Window") || e.Objects["Window"] == "ProvTaxYearManager")
                    {
                        doRefresh = true;
                    }
                }
                if (doRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Called to refresh the grid after the windows has been brought to the front.
        /// </summary>
        public override void DoRefresh()
        {
            logger.TraceEnter();
            try
            {
                //Reset changes flag
                Changes = false;
                //Reset Search Options
                this.txtSearch.Text = string.Empty;
                // Clearing the search text and both date checkboxes before PopulateTree means a
                // refresh always shows the unfiltered tree, so nodes hidden by an earlier search
                // come back.
                this.chkStartDate.Checked = false;
                this.chkEndDate.Checked = false;

                // Reloads from the server before rebuilding, so the tree reflects saves and
                // deletes made here or in other windows.
                LoadLists();
                this.PopulateTree();
                // call this at the end after the form has been populated
                base.DoRefresh();
                //Update the Group Filter
                if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter && Program.MainTCForm.CurrentGroupFilter.Length > 0)
                {                
                    // Copies the main form's group filter into this combo only when that filter is
                    // non-empty and different. An empty filter on the main form leaves the local
                    // choice as it is.
                    toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;  
                }
            }
            catch (Exception ex)
            {
                // Unlike the event handlers, this method rethrows, so its callers handle the
                // error; OnLoad and the cell-edit handler pass it to Program.HandleError.
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Gets the changes made to the tree and saves them to the server
        /// </summary>
        /// <returns></returns>
        protected override bool SaveChanges()
        {
            logger.TraceEnter();
            bool retVal = false;
            try
            {
                // Having nothing pending, or having no node selected, counts as success, so
                // callers treat it like a finished save.
                if (!Changes)
                {
                    retVal = true;
                }
                else if (CurrentNode == null)
                {
                    retVal = true;
                }
                else
                {
                    // The year and its periods are read from the grid cells, not from the tree's
                    // stored object, so they include edits that are not yet saved.
                    Tuple<ProvTaxYear, List<ProvTaxPeriod>> provData = GetProvData();

                    // A failed validation has already shown its message. Changes is cleared so the
                    // edit no longer counts as pending, and false is returned.
                    if (!ValidateProvData(provData))
                    {
                        Changes = false;
                        retVal = false;
                    }
                    else
                    {
                        bool isValid = true;
                        // Picks the years to compare against. With a company node selected (adding
                        // a year) these are its children; with a year node selected they are the
                        // parent's children, which include the edited year. The ID check below
                        // skips the edited year itself.
                        foreach (SuperTreeNode node in (CurrentNode.NodeType == NodeType.Root) ? CurrentNode.Nodes : CurrentNode.Parent.Nodes)
                        {
                            if (node.NodeType == NodeType.ProvTaxYear)
                            {
                                ProvTaxYear p = node.Tag as ProvTaxYear;
                                if (p.ID != provData.Item1.ID)
                                {
                                    // The description must be unique among the company's other
                                    // years, compared by exact, case-sensitive string equality.
                                    if (p.Description == provData.Item1.Description)
                                    {
                                        XtraMessageBox.Show(this, "A company cannot have two provisional tax years with the same description.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        Changes = false;
                                        isValid = false;
                                        break;
                                    }
                                    // The three tests catch a range that starts inside, ends
                                    // inside or fully covers another year, with inclusive bounds.
                                    // Against an existing year on days 10 to 20, days 5–12 fail
                                    // the second test, 12–25 the first, 5–25 the third, and 21–30
                                    // pass. Sharing a boundary day, as in 20–30, also fails.
                                    if ((provData.Item1.StartDate >= p.StartDate && provData.Item1.StartDate <= p.EndDate)
                                        || (provData.Item1.EndDate >= p.StartDate && provData.Item1.EndDate <= p.EndDate)
                                        || (provData.Item1.StartDate <= p.StartDate && provData.Item1.EndDate >= p.EndDate))
                                    {
                                        XtraMessageBox.Show(this, "The provisional tax year cannot overlap or precede existing provisional tax years.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        Changes = false;
                                        isValid = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (isValid)
                        {
                            //Get reference to the parent company
                            Company company = null;
                            // Finds the company the same way the sibling choice above does: the
                            // node itself when a company is selected, otherwise the year node's
                            // parent.
                            if (CurrentNode.NodeType == NodeType.Root)
                            {
                                company = CurrentNode.Tag as Company;
                            }
                            else
                            {
                                company = CurrentNode.Parent.Tag as Company;
                            }

                            // Posts the year and its full period list with a lock descriptor for
                            // the owning company. If the call throws, the exception propagates
                            // before Changes is cleared, so the edit stays pending.
                            LockInfo info = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "PTaxYrMan", true);
                            Utils.ServerPostCall<string>("Manager/SaveProvTaxYear", new Dictionary<string, object>
                                    {
                                        { "CompanyID", company.ID },
                                        { "ProvTaxYear", provData.Item1 },
                                        { "ProvTaxPeriods", provData.Item2 },
                                        { "LockInfo", info }
                                    });
                            Changes = false;

                            // Other windows are notified only after the server call returns. This
                            // method does not rebuild the tree itself.
                            Program.DoRefresh(new Helpers.Objects.RefreshData("ProvTaxYear-SaveChanges")
                                        {
                                            "REFRESH",
                                        });

                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"{nameof(retVal)}: {retVal}");
            return retVal;
        }

        #endregion

        #region Form Management
        /// <summary>
        /// Expects each company element under "col" to hold its years under "ptyl"; throwaway
        /// instances supply the element names. It stores the companies and the per-company year map
        /// under the keys that LoadLists casts back. It then fetches group memberships and the
        /// group list from the server and appends matching groups to the filter combo.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            logger.TraceEnter($"{nameof(data)}: {data}");
            Dictionary<string, object> results;
            try
            {
                results = base.ProcessUpdateLocalData(data);
                Company c = new Company();
                List<Company> companies = new List<Company>();
                SortedDictionary<Int32, SortedDictionary<string, ProvTaxYear>> provTaxYearTree = new SortedDictionary<Int32, SortedDictionary<string, ProvTaxYear>>();

                // c serves here only as a template for XmlElementName; each parsed company
                // replaces it inside the loop.
                foreach (XPathNavigator col in data.Select("col/" + c.XmlElementName))
                {
                    c = RenveFen.Utilities.Xml.XmlHelpers.CreateFromXML<Company>(col);
                    companies.Add(c);

                    ProvTaxYear pty = new ProvTaxYear();
                    SortedDictionary<string, ProvTaxYear> provTaxYears = new SortedDictionary<string, ProvTaxYear>();
                    foreach (XPathNavigator node in col.Select("ptyl/" + pty.XmlElementName))
                    {
                        pty = RenveFen.Utilities.Xml.XmlHelpers.CreateFromXML<ProvTaxYear>(node);
                        // Builds the sort key as the span from DateTime.MaxValue back to the end
                        // date, written in the "c" TimeSpan format. A later end date gives a
                        // shorter span, so when the day counts have the same number of digits the
                        // most recent year sorts first.
                        DateTime date = DateTime.MaxValue;

                        TimeSpan t = date.Subtract(pty.EndDate);
                        // The ID is padded to four digits, so ID 7 becomes the suffix "-0007";
                        // larger IDs simply grow longer and stay unique.
                        string day = t.ToString("c");

                        // need to append the id to the string in case of two identical end dates
                        provTaxYears.Add($"{day}-{pty.ID:0000}", pty);
                    }
                    // Each company gets an entry even with no years. Add throws if the XML lists
                    // the same company ID twice.
                    provTaxYearTree.Add(c.ID, provTaxYears);
                }
                results["Companys"] = companies;
                results["ProvTaxYearTree"] = provTaxYearTree;

                // isGroupIDUsed checks these IDs. The list is appended to on each call of this
                // method.
                foreach (Company com in companies)
                {
                    CompanyIds.Add(com.ID);
                }
                //Get the group list
                var xmlFromServer = Utils.ServerPostCall<string>("Group/GetRelatedGroupListObject");
                var xDocFromServer = new XPathDocument(new StringReader(xmlFromServer));
                var xNav = xDocFromServer.CreateNavigator();
                relatedGroups = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<CompanyGroups>(xNav, "gl");

                // The group list is kept as a raw XML string under "Groups".
                var result = Utils.ServerPostCall<string>("Group/GetGroupListXML");
                results["Groups"] = result;

                // "All" and "Ungrouped" are added before the group names and get no LookupListIDs
                // entry; PopulateTree recognises them by their text.
                toolStripGroupFilter.Items.Add("All");
                toolStripGroupFilter.Items.Add("Ungrouped");
                //Create the group filter
                foreach (Group g in Program.MainTCForm.Groups)
                {
                    // A group is offered only if at least one listed company belongs to it, and
                    // each name only once. The index returned by Items.Add maps back to the group
                    // ID, so for two groups with the same name only the first one's ID can be
                    // reached.
                    if (isGroupIDUsed(g.ID) && !GroupFilterLookup.Contains(g.Name))
                    {
                        GroupFilterLookup.Add(g.Name);
                        var i = toolStripGroupFilter.Items.Add(g.Name);
                        LookupListIDs[i] = g.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"{nameof(results)}: {results}");
            return results;
        }

        /// <summary>
        /// Checks to see if the group is used
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool isGroupIDUsed(int id)
        {
            logger.TraceEnter($"{nameof(id)}: {id}");
            bool retVal = false;
            try
            {
                // Returns true when any membership row with this group ID names a company in
                // CompanyIds. For example, rows (3, 10) and (3, 12) with CompanyIds [12] give true
                // on the second row, and the outer break stops there. An empty relatedGroups or
                // CompanyIds gives false.
                foreach (var cg in relatedGroups)
                {
                    if (cg.ID == id)
                    {
                        foreach (var ci in CompanyIds)
                        {
                            if (cg.CompanyID == ci)
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                    if (retVal)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"{nameof(retVal)}: {retVal}");
            return retVal;
        }
        #endregion

        /// <summary>
        /// Fetches the full company and year list, parses it, then keeps typed references to two
        /// LocalData entries. The casts rely on ProcessUpdateLocalData having stored exactly these
        /// types under "Companys" and "ProvTaxYearTree".
        /// </summary>
        private void LoadLists()
        {
            logger.TraceEnter();
            try
            {
                ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetProvTaxYearListXML"));
                ThisCompanies = (List<Company>)LocalData["Companys"];
                ThisProvTaxYears = (SortedDictionary<Int32, SortedDictionary<string, ProvTaxYear>>)LocalData["ProvTaxYearTree"];

            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }
        #region Populate
        /// <summary>
        /// Populates the tree with the companies and their provisional tax years
        /// </summary>
        private void PopulateTree()
        {
            logger.TraceEnter();
            try
            {
                // BeginUpdate and EndUpdate stop repainting while the nodes are rebuilt. Clearing
                // the nodes also drops the old selection.
                tvTaxYears.BeginUpdate();
                tvTaxYears.Nodes.Clear();
                // Search filtering is on when the search text or either date criterion is active.
                // The criteria combine by OR, so a year that matches any one of them is shown.
                bool filtering = (!string.IsNullOrEmpty(txtSearch.Text) || chkStartDate.Checked || chkEndDate.Checked);

                foreach (var c in ThisCompanies)
                {
                    //Check to limit Companies shown
                    if (toolStripGroupFilter.SelectedIndex != -1)
                    {
                        // For a named group, the company must appear in relatedGroups with the
                        // group ID found in LookupListIDs. For "Ungrouped", it must appear in no
                        // membership at all. "All" lets every company through. With nothing
                        // selected the group step is skipped.
                        bool isFiltered = true;
                        if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "All"
                            && (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "Ungrouped")
                        {
                            foreach (var cg in relatedGroups)
                            {
                                if (c.ID == cg.CompanyID
                                    && cg.ID == LookupListIDs[toolStripGroupFilter.SelectedIndex])
                                {
                                    isFiltered = false;
                                    break;
                                }
                            }
                            if (isFiltered)
                                continue;
                        }
                        else if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "Ungrouped")
                        {
                            isFiltered = false;
                            foreach (var cg in relatedGroups)
                            {
                                if (c.ID == cg.CompanyID)
                                {
                                    isFiltered = true;
                                    break;
                                }
                            }
                        }
                        if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "All")
                        {
                            isFiltered = false;
                        }
                        if (isFiltered)
                            continue;

                    }
                    // The company node carries the Company in Tag and NodeType.Root; the
                    // selection, add and save code use these to tell companies from years.
                    SuperTreeNode tNode = new SuperTreeNode()
                    {
                        Text = c.Name,
                        NodeType = NodeType.Root,
                        Tag = c
                    };
                    
                    // Years come in key order, newest end date first, and the children are added
                    // in that order.
                    foreach (KeyValuePair<string, ProvTaxYear> kvp in ThisProvTaxYears[c.ID])
                    {
                        bool addNode = false;
                        ProvTaxYear provTaxYear = kvp.Value;
                        if (filtering)
                        {
                            if (!string.IsNullOrEmpty(txtSearch.Text))
                            {
                                // The text matches if it occurs, ignoring case, in the year's
                                // description or the company name. A match on the company name
                                // brings in all of that company's years.
                                if (provTaxYear.Description.IndexOf(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    addNode = true;
                                }
                                if (c.Name.IndexOf(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    addNode = true;
                                }
                            }
                            if (chkStartDate.Checked)
                            {
                                // Keeps years that start no later than the day after the chosen
                                // date. With the picker at day 10 midnight the limit is day 11
                                // midnight, so a year starting day 11 passes and one starting day
                                // 12 does not.
                                if (provTaxYear.StartDate <= dtpSearchStartDate.Value.AddDays(1.0))
                                {
                                    addNode = true;
                                }
                            }
                            if (chkEndDate.Checked)
                            {
                                // Keeps years that end on or after the day before the chosen date.
                                // With the picker at day 20 the limit is day 19, so a year ending
                                // day 19 passes and one ending day 18 does not.
                                if (provTaxYear.EndDate >= dtpSearchEndDate.Value.AddDays(-1.0))
                                {
                                    addNode = true;
                                }
                            }
                        }
                        else
                        {
                            addNode = true;
                        }
                        if (addNode)
                        {
                            SuperTreeNode child = new SuperTreeNode()
                            {
                                Text = provTaxYear.Description,
                                NodeType = NodeType.ProvTaxYear,
                                Tag = provTaxYear
                            };
                            tNode.Nodes.Add(child);
                        }
                    }
                    // While filtering, companies with no matching years are dropped. Without
                    // filtering every company is shown, even one with no years, so a year can
                    // still be added under it.
                    if (filtering)
                    {
                        if (tNode.Nodes.Count > 0)
                        {
                            tvTaxYears.Nodes.Add(tNode);
                        }                        
                    }
                    else
                    {
                        tvTaxYears.Nodes.Add(tNode);
                    }
                }
                tvTaxYears.EndUpdate();
                // The editor panel is hidden because the rebuilt tree has no node bound to it.
                pProvTaxYear.Visible = false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Sends a request to the server for the provTaxYear of the company and populates the grid with it
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="provTaxYear"></param>
        private void PopulateGrid(int companyID, ProvTaxYear provTaxYear)
        {
            logger.TraceEnter($"{nameof(companyID)}: {companyID}, {nameof(provTaxYear)}: {provTaxYear}");
            try
            {
                // Asks the server to build the grid for the given year. No periods are passed,
                // unlike the edit path in dgvProv_CellValueChanged, which sends the grid's current
                // periods.
                string xml = Utils.ServerPostCall<string>("Manager/GetProvTaxYearXML", new Dictionary<string, object>()
                {
                    { "CompanyID", companyID },
                    { "ProvTaxYear", provTaxYear },
                    { "ProvTaxPeriods", new ProvTaxPeriod[0] }
                });
                PopulateGrid(xml);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Populates the grid with the provTaxYear found in the parsed xml string
        /// </summary>
        /// <param name="xml"></param>
        private void PopulateGrid(string xml)
        {
            logger.TraceEnter($"{nameof(xml)}: {xml}");
            try
            {
                // Parses the reply and renders it into dgvProv through ParseXML and then DrawGrid.
                // Initial loads and the redraw after each cell edit both use this path.
                var xDocFromServer = new XPathDocument(new StringReader(xml));
                var xNav = xDocFromServer.CreateNavigator();

                ParseXML(xNav);
                DrawGrid(dgvProv, true, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        #endregion
        /// <summary>
        /// Reads data from the dgvProv and returns a ProvTaxYear and a list of ProvTaxPeriods that represents the dgvProv
        /// </summary>
        /// <returns></returns>
        private Tuple<ProvTaxYear, List<ProvTaxPeriod>> GetProvData()
        {
            logger.TraceEnter();
            Tuple<ProvTaxYear, List<ProvTaxPeriod>> retVal;
            try
            {
                ProvTaxYear provTaxYear = new ProvTaxYear();
                List<ProvTaxPeriod> provTaxPeriods = new List<ProvTaxPeriod>();
                ProvTaxPeriod provTaxPeriod = null;
                // Visits every cell; only cells with a tag count. Year-level rows are recognised
                // by their CellType (date, number of periods, use-current-year), and each sets
                // provTaxYear.ID from its item ID, with values taken from the Start and End
                // columns. Each period row builds one ProvTaxPeriod.
                foreach (DataGridViewRow dgvRow in dgvProv.Rows)
                {
                    foreach (DataGridViewCell cell in dgvRow.Cells)
                    {
                        if (cell.Tag != null)
                        {
                            CellTag cellTag = (CellTag)cell.Tag;
                            if (cellTag.CellType == CellType.DateTimeStamp)
                            {
                                provTaxYear.ID = (int)cellTag.ItemID.Value;
                                if (dgvProv.Columns[cell.ColumnIndex].Name == "Start")
                                {
                                    provTaxYear.StartDate = Convert.ToDateTime(cell.Value);
                                }
                                else if (dgvProv.Columns[cell.ColumnIndex].Name == "End")
                                {
                                    // IsDateModified is set whenever the End date cell is read,
                                    // whether or not its value changed.
                                    provTaxYear.EndDate = Convert.ToDateTime(cell.Value);
                                    //Tell the server that the date has been modified
                                    provTaxYear.IsDateModified = true;
                                }
                            }
                            else if (cellTag.CellType == CellType.ProvTaxPeriodNumberOfPeriods)
                            {
                                provTaxYear.ID = (int)cellTag.ItemID.Value;
                                if (dgvProv.Columns[cell.ColumnIndex].Name == "Start")
                                {
                                    // The number of payments is read from the Start column of its
                                    // row; other columns of that row are ignored.
                                    provTaxYear.NumberOfPayments = Convert.ToInt32(cell.Value);
                                }
                            }
                            else if (cellTag.CellType == CellType.ProvTaxPeriodUseCurrentYear)
                            {
                                provTaxYear.ID = (int)cellTag.ItemID.Value;
                                if (dgvProv.Columns[cell.ColumnIndex].Name == "Start")
                                {
                                    provTaxYear.UseCurrentYear = Convert.ToBoolean(cell.Value);
                                }
                            }
                            else if (cellTag.CellType == CellType.ProvTaxPeriod)
                            {
                                // A period row's "Start" cell creates the period and adds it to
                                // the list, and later columns of the same row fill that object.
                                // This relies on Start coming before End, PercentageToPay, Penalty
                                // and Range in each row. Example: a row with Start day 5, End day
                                // 12 and 25 gives DisplayDate day 5, PaymentDate day 12 and
                                // Percentage 25.
                                switch (dgvProv.Columns[cell.ColumnIndex].Name)
                                {
                                    case "Start":
                                        provTaxPeriod = new ProvTaxPeriod
                                        {
                                            ID = (int)cellTag.ItemID.Value
                                        };
                                        provTaxPeriods.Add(provTaxPeriod);
                                        provTaxPeriod.DisplayDate = Convert.ToDateTime(cell.Value);
                                        break;
                                    case "End":
                                        provTaxPeriod.PaymentDate = Convert.ToDateTime(cell.Value);
                                        break;
                                    case "PercentageToPay":
                                        provTaxPeriod.Percentage = Convert.ToDecimal(cell.Value);
                                        break;
                                    case "Penalty":
                                        provTaxPeriod.HasUnderestimatePenalty = Convert.ToBoolean(cell.Value);
                                        break;
                                    case "Range":
                                        provTaxPeriod.PenaltyRange = Convert.ToDecimal(cell.Value);
                                        break;
                                }
                            }
                        }
                    }
                }
                // Periods keep the grid's row order, which ValidateProvData relies on for its
                // ordering checks.
                retVal = new Tuple<ProvTaxYear, List<ProvTaxPeriod>>(provTaxYear, provTaxPeriods);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"{nameof(retVal)}: {retVal}");
            return retVal;
        }

        /// <summary>
        /// Sets ups some simple business rule validations when the user is saving changes to the provTaxYear and its taxPeriods
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ValidateProvData(Tuple<ProvTaxYear, List<ProvTaxPeriod>> data)
        {
            logger.TraceEnter($"{nameof(data)}: {data}");
            bool retVal;
            try
            {
                ProvTaxYear provTaxYear = data.Item1;

                // Checks stop at the first failure, show one message and return false. A start
                // date equal to the end date is accepted.
                if (provTaxYear.StartDate > provTaxYear.EndDate)
                {
                    XtraMessageBox.Show(this, "The start date cannot be after the end date", "Invalid Range", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    retVal = false;
                }
                else if (provTaxYear.NumberOfPayments <= 0)
                {
                    XtraMessageBox.Show(this, "Invalid number of payments", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    retVal = false;
                }
                else
                {
                    retVal = true;
                    //1)Check that all date compare to the one before them
                    List<ProvTaxPeriod> pTPList = new List<ProvTaxPeriod>();
                    // Each period is checked against all earlier ones in grid order, and display
                    // dates must strictly increase. Days 5, 12, 9 fail on the third period in the
                    // first test, because 12 is greater than 9; days 5, 5 fail the second test. An
                    // empty period list passes.
                    foreach (ProvTaxPeriod ptp in data.Item2)
                    {
                        if (pTPList.Any(p => p.DisplayDate > ptp.DisplayDate))
                        {
                            XtraMessageBox.Show(this, "One of the tax periods has an display date before that of a previous tax period", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            retVal = false;
                            break;
                        }

                        if (pTPList.Any(p => p.DisplayDate == ptp.DisplayDate))
                        {
                            XtraMessageBox.Show(this, "One of the tax periods has the same display date as that of a previous tax period", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            retVal = false;
                            break;
                        }
                        // A positive percentage is required only when UseCurrentYear is set;
                        // otherwise zero is accepted.
                        if (provTaxYear.UseCurrentYear && ptp.Percentage <= 0)
                        {
                            XtraMessageBox.Show(this, "Percentage to be paid cannot be zero", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            retVal = false;
                            break;
                        }
                        // The penalty range must be positive only for periods that have the
                        // underestimate penalty switched on.
                        if (ptp.HasUnderestimatePenalty && ptp.PenaltyRange <= 0)
                        {
                            XtraMessageBox.Show(this, "Penalty range percentage cannot be zero", "Invalid Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            retVal = false;
                            break;
                        }
                        pTPList.Add(ptp);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"{nameof(retVal)}: {retVal}");
            return retVal;
        }

        /// <summary>
        /// Checks if theres any unsaved changes to the ProvTaxYear, if theres none it shows the related controls based on the node type(s)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvProvTaxYears_AfterSelect(object sender, TreeViewEventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // HasUnsavedChanges returns true when nothing is pending, so the prompt shows only
                // while Changes is set. "No" discards the edit and skips the rest of the handler,
                // so CurrentNode keeps the old node and the buttons still reflect it. "Yes" calls
                // SaveChanges, which may show a validation error and return false; the handler
                // then goes on either way.
                bool changesDiscarded = false;
                //Check if there are unsaved changes
                if (!HasUnsavedChanges())
                {                    
                    if (XtraMessageBox.Show(this, "Would you like to save your changes?", "Save Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        Changes = false;
                        pProvTaxYear.Visible = false;
                        btnSave.Enabled = false;
                        changesDiscarded = true;
                    }
                    else
                    {
                        SaveChanges();
                    }
                }

                if (!changesDiscarded)
                {
                    // Binds the new selection and resets every button first; the node type below
                    // then turns the right ones back on.
                    CurrentNode = (SuperTreeNode)tvTaxYears.SelectedNode;
                    Changes = false;
                    btnSave.Enabled = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;

                    pProvTaxYear.Visible = false;

                    //abilitate buttons
                    if (CurrentNode != null)
                    {
                        // A company node enables only Add. A year node enables Save and Delete,
                        // shows the panel and loads the grid from the server using the parent
                        // company's ID.
                        if (CurrentNode.NodeType == NodeType.Root)
                        {
                            btnAddNew.Enabled = true;
                        }
                        else
                        {
                            //ProvTaxYear buttons handled here
                            Company company = CurrentNode.Parent.Tag as Company;
                            ProvTaxYear provTaxYear = CurrentNode.Tag as ProvTaxYear;
                            if (provTaxYear != null)
                            {
                                btnSave.Enabled = true;
                                btnDelete.Enabled = true;

                                pProvTaxYear.Visible = true;
                                PopulateGrid(company.ID, provTaxYear);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        #region Event Handlers and Main Button Events
        private void chkStartDate_CheckedChanged(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // The picker is editable only while its checkbox is ticked, and PopulateTree reads
                // its date only in that state.
                dtpSearchStartDate.Enabled = chkStartDate.Checked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        private void chkEndDate_CheckedChanged(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Same pairing for the end-date picker.
                dtpSearchEndDate.Enabled = chkEndDate.Checked;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }
        /// <summary>
        /// This method checks is there are no changes made to the current selected node
        /// </summary>
        /// <returns></returns>
        private bool HasUnsavedChanges()
        {
            // tvProvTaxYears_AfterSelect negates this result to decide whether to prompt for a
            // save.
            logger.TraceEnter();
            bool retVal;
            try
            {
                //Return true if no changes
                if (!Changes)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave($"return: {retVal}");
            return retVal;
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Proceeds only if the licence check passes and a company node is selected. The
                // editor then opens on a new year whose only set value is StartDate =
                // DateTime.MaxValue, with the grid built by the server for that company. Nothing
                // is stored until Save; the first cell edit sets Changes.
                CheckLicenceDTO objCheck = new CheckLicenceDTO();
                if (objCheck.CheckLicenceCount())
                {
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        Company company = CurrentNode.Tag as Company;
                        pProvTaxYear.Visible = true;
                        btnSave.Enabled = true;
                        PopulateGrid(company.ID, new ProvTaxYear() { StartDate = DateTime.MaxValue });
                        previousCompanyID = company.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();

        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Saves, then tells other windows that a year changed. The notice is sent whatever
                // SaveChanges returned, including after a failed validation; only an exception
                // skips it.
                SaveChanges();
                Program.DoRefresh(new Helpers.Objects.RefreshData("ProvTaxYear-Save")
                            {
                                "PROVISIONAL-TAX-YEAR-CHANGED",
                            });
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Deletion applies only to a year node; any other node just disables the button.
                // After confirmation, the year's ID is posted with a company lock, other windows
                // are notified, and DoRefresh reloads the tree and clears any pending edit.
                if (CurrentNode.NodeType != NodeType.ProvTaxYear)
                {
                    btnDelete.Enabled = false;
                }
                else if (XtraMessageBox.Show(this, "Are you SURE that you want to delete the selected tax year with ALL provisionals?", "Delete Provisional Tax Year",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                {
                    ProvTaxYear provTaxYear = CurrentNode.Tag as ProvTaxYear;
                    Company company = CurrentNode.Parent.Tag as Company;
                    LockInfo info = Utils.CreateLockInfo(Guid.Empty, "Company", company.ID, "PTaxYrMan", true);
                    Utils.ServerPostCall<string>("Manager/DeleteProvTaxYear", new Dictionary<string, object>
                        {
                            { "ProvTaxYearID", provTaxYear.ID },
                            { "LockInfo", info }
                        });

                    Program.DoRefresh(new Helpers.Objects.RefreshData("ProvTaxYear-Delete")
                            {
                                "PROVISIONAL-TAX-YEAR-CHANGED",
                            });
                    DoRefresh();

                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Rebuilds the tree from the cached lists with the current search settings. There
                // is no server call, so the tree shows data as of the last refresh.
                PopulateTree();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }
        #endregion 
        #region DGV Order Grid Event Handlers
        private void dgvProv_Leave(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Leaving the grid with no pending edit hides the editor and disables Save. With
                // an edit pending both stay, so the user can still save.
                if (!Changes)
                {
                    pProvTaxYear.Visible = false;
                    btnSave.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }
        #endregion
        #region misc Events
        private void TvMain_LostFocus(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Marks the grid as changed and refreshes the data in the dgv from the server.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvProv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Values set while dgvProv reports Redrawing are skipped, so only edits made
                // outside a redraw mark Changes and start a server round trip.
                if (!dgvProv.Redrawing)
                {
                    Changes = true;
                    Company company = null;
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        company = CurrentNode.Tag as Company;
                    }
                    else
                    {
                        company = CurrentNode.Parent.Tag as Company;
                    }
                    // Sends the year and periods read from the whole grid to the server, together
                    // with the owning company found as in SaveChanges, then redraws from the
                    // returned XML instead of keeping the local cells.
                    var data = GetProvData();
                    var xml = Utils.ServerPostCall<string>("Manager/GetProvTaxYearXML", new Dictionary<string, object>()
                        {
                            {"CompanyID", company.ID },
                            {"ProvTaxYear", data.Item1 },
                            {"ProvTaxPeriods", data.Item2 }
                        });

                    PopulateGrid(xml);

                }
            }
            catch (Exception ex)
            {
                // On any failure the error is reported and DoRefresh reloads from the server,
                // which drops the pending edit and clears Changes.
                Program.HandleError(ex);
                this.DoRefresh();
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Toggles the linked group filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Rebuilds the tree with the new filter first, then passes the choice to the main
                // form through UpdateGroupFilters.
                PopulateTree();
                Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
            logger.TraceLeave();
        }
        /// <summary>
        /// Overrides OnClose to unsubscibe from the Link Groups event
        /// </summary>
        public override void OnClose()
        {
            logger.TraceEnter();
            try
            {
                // Unregisters the combo before the base close runs, undoing the constructor's
                // AddLinkedGroupFilter.
                Program.MainTCForm.RemoveLinkedGroupFilter(toolStripGroupFilter);
                base.OnClose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// This event is raised when the grid was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvProv_Click(object sender, EventArgs e)
        {
            // Does nothing beyond tracing.
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// This is required to save the checkbox column correctly. (For some reason this event is raised before the value is saved.)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvProv_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // For checkbox cells, EndEdit commits the value and the change handler is called
                // directly; that handler does not read the (0, 0) arguments. Other cell types go
                // through the normal CellValueChanged path.
                var dgv = sender as OneClickEditDataGridView;
                if(dgv.CurrentCell.FormattedValueType.Name == "Boolean")
                {
                    dgv.EndEdit();
                    dgvProv_CellValueChanged(sender, new DataGridViewCellEventArgs(0, 0));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        #endregion
        private void pProvTaxYear_Leave(object sender, EventArgs e)
        {
            // Does nothing beyond tracing.
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        private void dgvProv_Validating(object sender, CancelEventArgs e)
        {
            logger.TraceEnter($"{nameof(sender)}: {sender}, {nameof(e)}: {e}");
            try
            {
                // Focus() tries to give the grid input focus and reports whether it worked. Only
                // when it fails does the save prompt run, with the same Yes/No handling as a
                // selection change. e.Cancel is never set, so this handler never blocks leaving
                // the grid.
                if (!dgvProv.Focus())
                {
                    //Check if there are unsaved changes
                    if (Changes)
                    {
                        if (XtraMessageBox.Show(this, "Would you like to save your changes?", "Save Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            Changes = false;
                            pProvTaxYear.Visible = false;
                            btnSave.Enabled = false;
                        }
                        else
                        {
                            SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        protected override void Dispose(bool disposing)
        {
            logger.TraceEnter($"{nameof(disposing)}: {disposing}");
            try
            {
                // Releases the designer component container, then runs base disposal.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }

        /// <summary>
        /// Builds the layout: a toolbar with the group filter and buttons, a search box below it,
        /// and a split container with the tree on the left and the grid panel on the right. It also
        /// wires the event handlers. Save, Add and Delete start disabled, the grid panel starts
        /// hidden, and the date pickers stay disabled until their checkboxes are ticked.
        /// </summary>
        private void InitializeComponent()
        {
            logger.TraceEnter();
            try
            {
                components = new System.ComponentModel.Container();
                DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
                tsMain = new System.Windows.Forms.ToolStrip();
                groupFilterLabel = new System.Windows.Forms.ToolStripLabel();
                toolStripGroupFilter = new System.Windows.Forms.ToolStripComboBox();
                toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                btnSave = new System.Windows.Forms.ToolStripButton();
                btnAddNew = new System.Windows.Forms.ToolStripButton();
                btnDelete = new System.Windows.Forms.ToolStripButton();
                btnSearch = new System.Windows.Forms.ToolStripButton();
                groupBox1 = new System.Windows.Forms.GroupBox();
                txtSearch = new System.Windows.Forms.TextBox();
                label3 = new System.Windows.Forms.Label();
                chkEndDate = new System.Windows.Forms.CheckBox();
                chkStartDate = new System.Windows.Forms.CheckBox();
                dtpSearchEndDate = new System.Windows.Forms.DateTimePicker();
                label2 = new System.Windows.Forms.Label();
                dtpSearchStartDate = new System.Windows.Forms.DateTimePicker();
                label1 = new System.Windows.Forms.Label();
                splitContainer1 = new System.Windows.Forms.SplitContainer();
                tvTaxYears = new System.Windows.Forms.TreeView();
                pProvTaxYear = new System.Windows.Forms.Panel();
                dgvProv = new OneClickEditSpanningDataGridView();
                tsMain.SuspendLayout();
                groupBox1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
                splitContainer1.Panel1.SuspendLayout();
                splitContainer1.Panel2.SuspendLayout();
                splitContainer1.SuspendLayout();
                pProvTaxYear.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(dgvProv)).BeginInit();
                base.SuspendLayout();
                // 
                // tsMain
                // 
                tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                tsMain.Items.AddRange(new ToolStripItem[] { groupFilterLabel, toolStripGroupFilter, toolStripSeparator1, btnSave, btnAddNew, btnDelete, btnSearch });
                tsMain.Location = new System.Drawing.Point(0, 0);
                tsMain.Name = "tsMain";
                tsMain.Size = new System.Drawing.Size(1077, 28);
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
                toolStripGroupFilter.SelectedIndexChanged += new System.EventHandler(toolStripGroupFilter_SelectedIndexChanged);
                // 
                // toolStripSeparator1
                // 
                toolStripSeparator1.Name = "toolStripSeparator1";
                toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
                // 
                // btnSave
                // 
                btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnSave.Enabled = false;
                btnSave.Image = Properties.Resources.disk;
                btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnSave.Name = "btnSave";
                btnSave.Size = new System.Drawing.Size(29, 25);
                btnSave.Text = "Save";
                btnSave.Click += new System.EventHandler(btnSave_Click);
                // 
                // btnAddNew
                // 
                btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnAddNew.Enabled = false;
                btnAddNew.Image = Properties.Resources.add;
                btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnAddNew.Name = "btnAddNew";
                btnAddNew.Size = new System.Drawing.Size(29, 25);
                btnAddNew.Text = "Add New";
                btnAddNew.Click += new System.EventHandler(btnAddNew_Click);
                // 
                // btnDelete
                // 
                btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnDelete.Enabled = false;
                btnDelete.Image = Properties.Resources.delete;
                btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnDelete.Name = "btnDelete";
                btnDelete.Size = new System.Drawing.Size(29, 25);
                btnDelete.Text = "Delete";
                btnDelete.Click += new System.EventHandler(btnDelete_Click);
                // 
                // btnSearch
                // 
                btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnSearch.Image = Properties.Resources.find;
                btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnSearch.Name = "btnSearch";
                btnSearch.Size = new System.Drawing.Size(29, 25);
                btnSearch.Text = "Search";
                btnSearch.Click += new System.EventHandler(btnSearch_Click);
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
                groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
                groupBox1.Location = new System.Drawing.Point(0, 28);
                groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                groupBox1.Name = "groupBox1";
                groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
                groupBox1.Size = new System.Drawing.Size(1077, 84);
                groupBox1.TabIndex = 1;
                groupBox1.TabStop = false;
                // 
                // txtSearch
                // 
                txtSearch.Location = new System.Drawing.Point(7, 43);
                txtSearch.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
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
                // chkEndDate
                // 
                chkEndDate.AutoSize = true;
                chkEndDate.Location = new System.Drawing.Point(604, 47);
                chkEndDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                chkEndDate.Name = "chkEndDate";
                chkEndDate.Size = new System.Drawing.Size(18, 17);
                chkEndDate.TabIndex = 5;
                chkEndDate.UseVisualStyleBackColor = true;
                chkEndDate.CheckedChanged += new System.EventHandler(chkEndDate_CheckedChanged);
                // 
                // chkStartDate
                // 
                chkStartDate.AutoSize = true;
                chkStartDate.Location = new System.Drawing.Point(415, 47);
                chkStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                chkStartDate.Name = "chkStartDate";
                chkStartDate.Size = new System.Drawing.Size(18, 17);
                chkStartDate.TabIndex = 2;
                chkStartDate.UseVisualStyleBackColor = true;
                chkStartDate.CheckedChanged += new System.EventHandler(chkStartDate_CheckedChanged);
                // 
                // dtpSearchEndDate
                // 
                dtpSearchEndDate.CustomFormat = "dd-MM-yyyy";
                dtpSearchEndDate.Enabled = false;
                dtpSearchEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                dtpSearchEndDate.Location = new System.Drawing.Point(624, 43);
                dtpSearchEndDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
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
                dtpSearchStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                dtpSearchStartDate.Location = new System.Drawing.Point(435, 43);
                dtpSearchStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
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
                // splitContainer1
                // 
                splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
                splitContainer1.Location = new System.Drawing.Point(0, 112);
                splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                splitContainer1.Name = "splitContainer1";
                // 
                // splitContainer1.Panel1
                // 
                splitContainer1.Panel1.Controls.Add(tvTaxYears);
                splitContainer1.Panel1MinSize = 400;
                // 
                // splitContainer1.Panel2
                // 
                splitContainer1.Panel2.Controls.Add(pProvTaxYear);
                splitContainer1.Panel2MinSize = 240;
                splitContainer1.Size = new System.Drawing.Size(1077, 729);
                splitContainer1.SplitterDistance = 676;
                splitContainer1.SplitterWidth = 5;
                splitContainer1.TabIndex = 3;
                // 
                // tvTaxYears
                // 
                tvTaxYears.Dock = System.Windows.Forms.DockStyle.Fill;
                tvTaxYears.Location = new System.Drawing.Point(0, 0);
                tvTaxYears.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                tvTaxYears.Name = "tvTaxYears";
                tvTaxYears.Size = new System.Drawing.Size(676, 729);
                tvTaxYears.TabIndex = 0;
                tvTaxYears.AfterSelect += tvProvTaxYears_AfterSelect;
                // 
                // pProvTaxYear
                // 
                pProvTaxYear.Controls.Add(dgvProv);
                pProvTaxYear.Dock = System.Windows.Forms.DockStyle.Fill;
                pProvTaxYear.Location = new System.Drawing.Point(0, 0);
                pProvTaxYear.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                pProvTaxYear.Name = "pProvTaxYear";
                pProvTaxYear.Size = new System.Drawing.Size(396, 729);
                pProvTaxYear.TabIndex = 0;
                pProvTaxYear.Visible = false;
                pProvTaxYear.Leave += pProvTaxYear_Leave;
                // 
                // dgvProv
                // 
                dgvProv.AllowDrop = true;
                dgvProv.AllowUserToAddRows = false;
                dgvProv.AllowUserToDeleteRows = false;
                dgvProv.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
                dgvProv.ColumnHeadersHeight = 10;
                dgvProv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F);
                dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                dgvProv.DefaultCellStyle = dataGridViewCellStyle1;
                dgvProv.Dock = System.Windows.Forms.DockStyle.Fill;
                dgvProv.Location = new System.Drawing.Point(0, 0);
                dgvProv.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                dgvProv.Name = "dgvProv";
                dgvProv.RowHeadersWidth = 21;
                dgvProv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                dgvProv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                dgvProv.Size = new System.Drawing.Size(396, 729);
                dgvProv.TabIndex = 0;
                dgvProv.CellMouseUp += dgvProv_CellMouseUp;
                dgvProv.CellValueChanged += dgvProv_CellValueChanged;
                dgvProv.Click += dgvProv_Click;
                dgvProv.Leave += dgvProv_Leave;
                dgvProv.Validating += dgvProv_Validating;
                // 
                // ProvTaxYearControl
                // 
                base.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                base.Controls.Add(splitContainer1);
                base.Controls.Add(groupBox1);
                base.Controls.Add(tsMain);
                base.Name = "ProvTaxYearControl";
                base.Size = new System.Drawing.Size(1077, 841);
                base.Controls.SetChildIndex(tsMain, 0);
                base.Controls.SetChildIndex(groupBox1, 0);
                base.Controls.SetChildIndex(splitContainer1, 0);
                tsMain.ResumeLayout(false);
                tsMain.PerformLayout();
                groupBox1.ResumeLayout(false);
                groupBox1.PerformLayout();
                splitContainer1.Panel1.ResumeLayout(false);
                splitContainer1.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
                splitContainer1.ResumeLayout(false);
                pProvTaxYear.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(dgvProv)).EndInit();
                base.ResumeLayout(false);
                base.PerformLayout();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            logger.TraceLeave();
        }
        /// <summary>
        /// Container released in Dispose.
        /// </summary>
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
        /// <summary>
        /// The editable grid; GetProvData reads the CellTag values of its cells to rebuild the year
        /// and periods.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvProv;
        /// <summary>
        /// Item indexes map to group IDs through LookupListIDs, except for the "All" and
        /// "Ungrouped" items.
        /// </summary>
        private ToolStripComboBox toolStripGroupFilter;
        private ToolStripLabel groupFilterLabel;
        private ToolStripSeparator toolStripSeparator1;

        #region SuperNode Class
        /// <summary>
        /// Tree node with a NodeType. Root nodes hold a Company in Tag and ProvTaxYear nodes hold a
        /// ProvTaxYear, and the handlers cast Tag according to this.
        /// </summary>
        internal class SuperTreeNode : TreeNode
        {
            public NodeType NodeType { get; set; }
            public SuperTreeNode()
            {

            }
        }
        internal enum NodeType
        {
            Root,
            ProvTaxYear
        }
        #endregion
        /// <summary>
        /// Panel hosting dgvProv. It is made visible only when a year is loaded or a new one is
        /// started, and hidden again on reload or discard.
        /// </summary>
        private Panel pProvTaxYear;
    }
}
