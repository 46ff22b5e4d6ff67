/*
 * Manages the tax return years of each company. It loads the companies and their years from the
 * server, shows them as a tree of company nodes with year nodes beneath, and edits the selected
 * year in a grid whose layout comes from server XML. DoRefresh drives loading: LoadLists posts for
 * the list XML, ProcessUpdateLocalData turns it into the company list, the per-company year
 * dictionaries and the group filter entries, and PopulateTree builds nodes from those cached lists
 * under the current search and group filter. Selecting a year node or pressing Add fetches grid
 * XML, each cell edit posts the grid values back for a re-rendered grid, and SaveChanges checks
 * the values against the sibling years before posting them with a company lock. CurrentNode,
 * Changes and the cached lists are the state these steps share, and CurrentNode is only set once a
 * tree node is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Managers
{
    /// <summary>
    /// Relies on inherited members it does not declare, such as the Changes flag, LocalData,
    /// ParseReceivedXML, ParseXML and DrawGrid.
    /// </summary>
    public class TRYearControl : StatusControl
    {
        /// <summary>
        /// Shared by all instances; each member below wraps its body in TraceInOut with its own
        /// trace level.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRYearControl));

        #region Local Variables

        /// <summary>
        /// Root marks top-level company nodes, whose Tag is a Company; TRYear marks their children,
        /// whose Tag is a TRYear. The handlers branch on this value rather than on tree depth.
        /// </summary>
        internal enum NodeType
        {
            Root = 0,
            TRYear = 1,
        }

        /// <summary>
        /// A TreeNode that carries its NodeType, so the handlers can cast the selected node and
        /// branch on its kind.
        /// </summary>
        internal class SuperTreeNode : TreeNode
        {
            public NodeType NodeType { get; set; }
        }

        private SuperTreeNode currentNode = null;
        /// <summary>
        /// The node last selected in the tree. It is set only by tvTRYears_AfterSelect and is read
        /// by the save, add, delete and cell-change paths to find the company and year being
        /// edited. It stays null until something is selected, and SaveChanges returns early while
        /// it is null.
        /// </summary>
        internal SuperTreeNode CurrentNode
        {
            get
            {
                using (log.TraceInOut([("traceLevel", "3")]))
                {
                    return currentNode;
                }
            }
            set
            {
                using (log.TraceInOut([("traceLevel", "3")], value))
                {
                    currentNode = value;
                }
            }
        }

        /// <summary>
        /// Companies from the last load, in the order the server listed them; PopulateTree iterates
        /// this list.
        /// </summary>
        List<Company> ThisCompanies = null;
        /// <summary>
        /// Years keyed first by company ID, then by the sort key built in ProcessUpdateLocalData.
        /// PopulateTree indexes it with every ID in ThisCompanies, so both must come from the same
        /// load.
        /// </summary>
        SortedDictionary<int, SortedDictionary<string, TRYear>> ThisTRYears = null;
        /// <summary>
        /// Group names already placed in the filter combo, so a reload does not add the same name
        /// twice.
        /// </summary>
        List<String> GroupFilterLookup;
        /// <summary>
        /// Relation rows from the server; each one links a CompanyID to a group ID.
        /// </summary>
        List<CompanyGroups> relatedGroups;
        /// <summary>
        /// Maps a filter combo index to the group ID shown at that index. Only group entries are
        /// mapped, never "All" or "Ungrouped".
        /// </summary>
        Dictionary<int, int> LookupListIDs;
        /// <summary>
        /// IDs of the loaded companies, appended on every load. isGroupIDUsed only tests
        /// membership, so repeated IDs do not change its answer.
        /// </summary>
        List<int> CompanyIds;

        #endregion

        #region Constructor

        /// <summary>
        /// Registers the group filter combo with the main form; OnClose removes that registration,
        /// and the two calls must stay paired.
        /// </summary>
        public TRYearControl()
        {
            using (log.TraceInOut([("traceLevel", "5")]))
            {
                GroupFilterLookup = new List<string>();
                LookupListIDs = new Dictionary<int, int>();
                CompanyIds = new List<int>();
                try
                {
                    InitializeComponent();
                    ToggleNumOpVisibility(true);
                    Program.MainTCForm.AddLinkedGroupFilter(toolStripGroupFilter);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Fixed caption for this window.
        /// </summary>
        public override string Title
        {
            get
            {
                using (log.TraceInOut([("traceLevel", "3")]))
                {
                    return "Tax Return Years";
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// DoRefresh runs first and unchecks both date boxes. The pickers are then reset to today,
        /// so a later date search starts from the current day.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], e))
            {
                try
                {
                    base.OnLoad(e);

                    DoRefresh();

                    dtpSearchStartDate.Value = DateTime.Now.Date;
                    dtpSearchEndDate.Value = dtpSearchStartDate.Value;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Returns true when the base class already matches, or when the request asks for the
        /// "TRYearManager" window type. A null matchList leaves the base answer unchanged.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            using (log.TraceInOut([("traceLevel", "1")], matchList))
            {
                bool result = base.CanBringToFront(matchList);

                try
                {
                    if (!result && matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            if (matchList["RequestedWindowType"] == "TRYearManager")
                            {
                                result = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Program.HandleError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Reloads only for refresh requests that carry "SELF". With no "Window" entry, any such
        /// request reloads; with one, the entry must name "TRYearManager". Refreshes aimed at other
        /// windows leave this control alone.
        /// </summary>
        protected override void RefreshForm(object sender, Helpers.Events.RefreshWindowEventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    base.RefreshForm(sender, e);

                    bool refresh = false;

                    if (e.Objects != null)
                    {
                        if (e.Objects.ContainsKey("SELF"))
                        {
                            if (e.Objects.ContainsKey("Window"))
                            {
                                if (e.Objects["Window"] == "TRYearManager")
                                {
                                    refresh = true;
                                }
                            }
                            else
                            {
                                refresh = true;
                            }
                        }
                    }

                    if (refresh)
                    {
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Clears the search inputs first, so PopulateTree, which reads them, rebuilds an
        /// unfiltered tree from fresh server data. The group filter text is copied from the main
        /// form only when the two differ and the main form's filter is non-empty, so an empty
        /// global filter keeps the local one.
        /// </summary>
        public override void DoRefresh()
        {
            using (log.TraceInOut([("traceLevel", "1")]))
            {
                try
                {
                    Changes = false;

                    txtSearch.Text = string.Empty;
                    chkStartDate.Checked = false;
                    chkEndDate.Checked = false;

                    LoadLists(); // loads ThisCompanies and ThisTRYears
                    PopulateTree(); // fills the root nodes with the TR Years
                    base.DoRefresh();

                    if (toolStripGroupFilter.Text != Program.MainTCForm.CurrentGroupFilter)
                    {
                        if (Program.MainTCForm.CurrentGroupFilter.Length > 0)
                        {
                            toolStripGroupFilter.Text = Program.MainTCForm.CurrentGroupFilter;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns true when there is nothing to save or no node is selected, false when a check
        /// fails and shows a message, and true after a successful post. Server failures are
        /// rethrown to the caller.
        /// </summary>
        protected override bool SaveChanges()
        {
            using (log.TraceInOut([("traceLevel", "2")]))
            {
                bool result = false;

                try
                {
                    #region Save changes

                    // Commits the cell being edited, so its value is in the grid before Changes
                    // and the grid data are read below.
                    if (dgvTR.IsCurrentCellInEditMode)
                    {
                        dgvTR.EndEdit();
                    }

                    if (!Changes) { return true; }
                    if (CurrentNode == null) { return true; }

                    #region Verify New TRYear data

                    // Checks run in a fixed order: the date range, then the description, then
                    // clashes with the company's other years.
                    TRYear ThisTRYear = GetTRYearData();
                    if (ThisTRYear.StartDate > ThisTRYear.EndDate)
                    {
                        XtraMessageBox.Show(this,
                            "The start date cannot be after the end date",
                            "Invalid Range",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    if (string.IsNullOrEmpty(ThisTRYear.Description))
                    {
                        XtraMessageBox.Show(this,
                            "Invalid tax return year description",
                            "Invalid Description",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }

                    // The sibling years are the year nodes currently under the company node: its
                    // children when the company itself is selected, otherwise the children of the
                    // selected year's parent.
                    foreach (SuperTreeNode STN in
                        (CurrentNode.NodeType == NodeType.Root) ? CurrentNode.Nodes : CurrentNode.Parent.Nodes)
                    {
                        if (STN.NodeType == NodeType.TRYear)
                        {
                            TRYear ThatTRYear = STN.Tag as TRYear;
                            // Matching IDs mark the year being edited, so it is not compared with
                            // itself.
                            if (ThatTRYear.ID != ThisTRYear.ID)
                            {
                                if (ThatTRYear.Description == ThisTRYear.Description)
                                {
                                    XtraMessageBox.Show(this,
                                        "A company cannot have two tax return years with the same description.",
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                                // The overlap test checks whether the two ranges share any day,
                                // with both bounds inclusive.
                                // Shared boundary days count as overlap, so a year ending on the
                                // day the other starts is rejected.
                                if (
                                    (ThisTRYear.StartDate <= ThatTRYear.EndDate &&
                                     ThisTRYear.EndDate >= ThatTRYear.StartDate)
                                )
                                {
                                    // A year spanning days 1 to 10, checked against one spanning
                                    // days 11 to 20, passes, because day 10 is before day 11; if
                                    // it ended on day 11 instead, it would land here.
                                    XtraMessageBox.Show(this,
                                        "The tax return year cannot overlap or precede existing tax return years.",
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                            }
                        }
                    }
                    #endregion

                    //get the company id
                    Company ThisCompany;
                    // Follows the same choice as the sibling loop: a company node holds the
                    // Company in its own Tag, and a year node holds it in its parent's Tag.
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        ThisCompany = CurrentNode.Tag as Company;
                    }
                    else
                    {
                        ThisCompany = CurrentNode.Parent.Tag as Company;
                    }

                    //get the lock info for the current company
                    LockInfo oLock = Utils.CreateLockInfo
                    (
                        Guid.Empty, "Company", ThisCompany.ID, "TRYrMan", true
                    );

                    // Lock info built for the company ID is sent along with the year; the response
                    // string is not used.
                    Utils.ServerPostCall<string>("Manager/SaveTRYear", new Dictionary<string, object>
                    {
                        { "CompanyID", ThisCompany.ID },
                        { "TRYear", ThisTRYear },
                        { "LockInfo", oLock }
                    });

                    Changes = false;

                    // Notifies the program that year data changed; "TRYears-SaveChanges" names the
                    // source of the request.
                    Program.DoRefresh(new Helpers.Objects.RefreshData("TRYears-SaveChanges")
                    {
                        "REFRESH"
                    });

                    result = true;
                    #endregion
                }
                catch (Exception ex)
                {
                    throw;
                }

                return result;
            }
        }

        /// <summary>
        /// Turns the list XML into three result entries: "Companys" (a List&lt;Company&gt;),
        /// "TRYearTree" (each company's sorted years) and "Groups" (raw group list XML). It also
        /// fetches the relation rows and adds any missing filter entries, so each call makes two
        /// more server posts and changes the combo.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (log.TraceInOut([("traceLevel", "4")], data))
            {
                Dictionary<string, object> result;
                try
                {
                    result = base.ProcessUpdateLocalData(data);

                    //copy the companies
                    Company c = new Company();
                    List<Company> Companys = new List<Company>();
                    //copy the tr years
                    SortedDictionary<int, SortedDictionary<string, TRYear>> ThisTRYearTree = new SortedDictionary<int, SortedDictionary<string, TRYear>>();
                    foreach (XPathNavigator row in data.Select("col/" + c.XmlElementName))
                    {
                        // Copy company
                        c = XmlHelpers.CreateFromXML<Company>(row);
                        Companys.Add(c);

                        // As with the company above, this instance only supplies XmlElementName
                        // for the inner XPath.
                        TRYear T = new TRYear();
                        SortedDictionary<string, TRYear> ThisTRYear = new SortedDictionary<string, TRYear>();
                        foreach (XPathNavigator i in row.Select("tryl/" + T.XmlElementName))
                        {
                            T = XmlHelpers.CreateFromXML<TRYear>(i);
                            // A year with ID 7 gets the key "<span>-0007", where span is the time
                            // from its EndDate to DateTime.MaxValue in the "c" format. The padded
                            // ID keeps years with the same end date apart, and SortedDictionary
                            // orders the entries by this string, which PopulateTree keeps as
                            // display order.
                            TimeSpan Epoch = DateTime.MaxValue.Subtract(T.EndDate);
                            string Diff = Epoch.ToString("c");
                            ThisTRYear.Add(string.Format("{0}-{1:0000}", Diff, T.ID), T);
                        }
                        // Add throws ArgumentException if two company rows share an ID.
                        ThisTRYearTree.Add(c.ID, ThisTRYear);
                    }

                    result["Companys"] = Companys;
                    result["TRYearTree"] = ThisTRYearTree;

                    // CompanyIds is filled before the group loop below, which reads it through
                    // isGroupIDUsed.
                    foreach (Company ThisCompany in Companys)
                    {
                        CompanyIds.Add(ThisCompany.ID);
                    }

                    // relatedGroups is loaded from the "gl" list before the filter loop, because
                    // isGroupIDUsed walks it.
                    XPathDocument document = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Group/GetRelatedGroupListObject", null)));
                    XPathNavigator xml = document.CreateNavigator();
                    relatedGroups = XmlHelpers.ParseAndCreateListFromXML<CompanyGroups>(xml, "gl");

                    string groupXML = Utils.ServerPostCall<string>("Group/GetGroupListXML", null);
                    result["Groups"] = groupXML;

                    // "All" and "Ungrouped" are added to the combo only once. The
                    // GroupFilterLookup name check keeps group names from being added twice.
                    if (!toolStripGroupFilter.Items.Contains("All"))
                        toolStripGroupFilter.Items.Add("All");
                    if (!toolStripGroupFilter.Items.Contains("Ungrouped"))
                        toolStripGroupFilter.Items.Add("Ungrouped");

                    // A group becomes a filter entry only if some loaded company belongs to it,
                    // and only once by name. Its combo index is recorded so PopulateTree can map
                    // the selection back to a group ID. For example, if "All" and "Ungrouped" sit
                    // at indices 0 and 1, the first group added lands at index 2, and
                    // LookupListIDs[2] holds its ID.
                    foreach (Group group in Program.MainTCForm.Groups) // Gets the global list of groups
                        if (isGroupIDUsed(group.ID) && !GroupFilterLookup.Contains(group.Name))
                        {
                            GroupFilterLookup.Add(group.Name);
                            int Index = toolStripGroupFilter.Items.Add(group.Name);
                            LookupListIDs[Index] = group.ID;
                        }

                }
                catch (Exception ex)
                {
                    throw;
                }

                return result;
            }
        }

        #endregion

        #region Local Methods

        /// <summary>
        /// Returns true when some relation row carries this group ID together with a CompanyID
        /// listed in CompanyIds, and false otherwise. It is a nested scan of relation rows times
        /// loaded companies.
        /// </summary>
        private bool isGroupIDUsed(int id)
        {
            using (log.TraceInOut([("traceLevel", "2")], id))
            {
                bool toReturn;
                try
                {
                    foreach (CompanyGroups group in relatedGroups)
                    {
                        if (group.ID == id)
                        {
                            foreach (int Id in CompanyIds)
                            {
                                if (group.CompanyID == Id)
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    toReturn = false;
                }
                catch (Exception ex)
                {
                    throw;
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Posts for the list XML and passes it to ParseReceivedXML. It then reads "Companys" and
        /// "TRYearTree", the keys ProcessUpdateLocalData writes, back out of LocalData; the casts
        /// throw if those entries are missing or of another type.
        /// </summary>
        private void LoadLists()
        {
            using (log.TraceInOut([("traceLevel", "2")]))
            {
                try
                {
                    string serverXML = Utils.ServerPostCall<string>("Manager/GetTRYearListXML", null);

                    ParseReceivedXML(serverXML);

                    ThisCompanies = (List<Company>)LocalData["Companys"];
                    ThisTRYears = (SortedDictionary<int, SortedDictionary<string, TRYear>>)LocalData["TRYearTree"];
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the cached lists without calling the server. BeginUpdate
        /// and EndUpdate hold back painting until the rebuild is done.
        /// </summary>
        private void PopulateTree()
        {
            using (log.TraceInOut([("traceLevel", "2")]))
            {
                try
                {
                    tvTaxYears.BeginUpdate();
                    tvTaxYears.Nodes.Clear();

                    // Search text, a checked start-date box or a checked end-date box each turns
                    // on search mode, which filters the years and drops companies left with none.
                    bool search = (!string.IsNullOrEmpty(txtSearch.Text)) || (chkStartDate.Checked) || (chkEndDate.Checked);

                    foreach (Company ThisCompany in ThisCompanies)
                    {
                        // Check group filtering
                        if (toolStripGroupFilter.SelectedIndex != -1)
                        {
                            // With a combo selection, each company starts out skipped; a
                            // SelectedIndex of -1 means no group filter at all.
                            bool toSkip = true;
                            // For a named group, a company is kept only if a relation row links it
                            // to the group ID that LookupListIDs holds for the selected index.
                            if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "All" && (string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] != "Ungrouped")
                            {
                                foreach (CompanyGroups group in relatedGroups)
                                {
                                    if (ThisCompany.ID == group.CompanyID && group.ID == LookupListIDs[toolStripGroupFilter.SelectedIndex])
                                    {
                                        toSkip = false;
                                        break;
                                    }
                                }

                                if (toSkip)
                                {
                                    continue;
                                }
                            }

                            // Check if company is ungrouped
                            if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "Ungrouped")
                            {
                                // "Ungrouped" keeps a company only when no relation row names it
                                // for any group.
                                toSkip = false;

                                foreach (CompanyGroups group in relatedGroups)
                                {
                                    if (ThisCompany.ID == group.CompanyID)
                                    {
                                        toSkip = true;
                                        break;
                                    }
                                }

                                if (toSkip)
                                {
                                    continue;
                                }
                            }

                            // Check if all
                            if ((string)toolStripGroupFilter.Items[toolStripGroupFilter.SelectedIndex] == "All")
                                toSkip = false;

                            // "All" has cleared toSkip above, so every company passes; any other
                            // still-skipped company stops here.
                            if (toSkip) { continue; }
                        }

                        // The company node's Tag holds the Company, which SaveChanges and the
                        // handlers read back.
                        SuperTreeNode CompanyNode = new SuperTreeNode()
                        {
                            Text = ThisCompany.Name,
                            NodeType = NodeType.Root,
                            Tag = ThisCompany
                        };

                        // Years come out in sort-key order. The indexer throws
                        // KeyNotFoundException if a company is missing from ThisTRYears.
                        foreach (KeyValuePair<string, TRYear> KVP in ThisTRYears[ThisCompany.ID])
                        {
                            bool pass = false;
                            TRYear ThisTRYear = KVP.Value;

                            // The criteria are OR-combined, so a year is shown if it matches any
                            // active one. Text is compared case-insensitively under the invariant
                            // culture against the year description or the company name, so a match
                            // on the company name shows all of its years.
                            if (search)
                            {
                                if (!string.IsNullOrEmpty(txtSearch.Text))
                                {
                                    if (ThisTRYear.Description.ToUpper(System.Globalization.CultureInfo.InvariantCulture)
                                        .Contains(
                                            txtSearch.Text.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
                                    {
                                        pass = true;
                                    }

                                    if (ThisCompany.Name.ToUpper(System.Globalization.CultureInfo.InvariantCulture)
                                        .Contains(
                                            txtSearch.Text.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
                                    {
                                        pass = true;
                                    }
                                }

                                if (chkStartDate.Checked)
                                {
                                    // Both date bounds are widened by one day. With the start
                                    // picker on day D, a year starting by day D+1 passes; with the
                                    // end picker on day D, a year ending on or after day D-1
                                    // passes.
                                    if (ThisTRYear.StartDate <= (dtpSearchStartDate.Value.AddDays(1)))
                                    {
                                        pass = true;
                                    }
                                }

                                if (chkEndDate.Checked)
                                {
                                    if (ThisTRYear.EndDate >= (dtpSearchEndDate.Value.AddDays(-1)))
                                    {
                                        pass = true;
                                    }
                                }
                            }
                            else
                            {
                                pass = true;
                            }

                            if (pass)
                            {
                                SuperTreeNode TRYearNode = new SuperTreeNode()
                                {
                                    Text = ThisTRYear.Description,
                                    NodeType = NodeType.TRYear,
                                    Tag = ThisTRYear
                                };

                                CompanyNode.Nodes.Add(TRYearNode);
                            }
                        }

                        // In search mode, a company appears only if at least one of its years
                        // passed; otherwise every company appears, even one with no years.
                        if (search)
                        {
                            if (CompanyNode.Nodes.Count > 0)
                            {
                                tvTaxYears.Nodes.Add(CompanyNode);
                            }
                        }
                        else
                        {
                            tvTaxYears.Nodes.Add(CompanyNode);
                        }
                    }

                    tvTaxYears.EndUpdate();
                    // Nothing is selected after a rebuild, so the grid panel is hidden.
                    pTRYear.Visible = false;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Requests grid XML for this company and year with ForcePreviousDate set to true. This
        /// path serves a year being opened or added, while cell edits send false.
        /// </summary>
        private void PopulateGrid(int companyID, TRYear trYear)
        {
            using (log.TraceInOut([("traceLevel", "2")], companyID, trYear))
            {
                try
                {
                    //get the grid xml from the server using a post
                    string serverXML = Utils.ServerPostCall<string>("Manager/GetTRYearXML", new Dictionary<string, object>
                    {
                        { "CompanyID", companyID },
                        { "TRYear", trYear },
                        { "ForcePreviousDate", true }
                    });

                    //populate the grid with the newly downloaded xml
                    PopulateGrid(serverXML);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Parses the XML, passes the navigator to the inherited ParseXML, then draws dgvTR with
        /// DrawGrid. A malformed string throws from XPathDocument and is rethrown.
        /// </summary>
        private void PopulateGrid(string xml)
        {
            using (log.TraceInOut([("traceLevel", "2")], xml))
            {
                XPathNavigator Nav;
                try
                {
                    //load the xml into an XML nav tree
                    XPathDocument Doc = new XPathDocument(new System.IO.StringReader(xml));
                    Nav = Doc.CreateNavigator();

                    // Parse Received Xml starting at the root //
                    ParseXML(Nav);

                    // Draw Gridview //
                    DrawGrid(dgvTR, true, false);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a TRYear from the tagged cells of dgvTR. Every YearDescription or YearStartEnd
        /// cell sets ID from its tag, so the last tagged cell decides it. The description comes
        /// from the YearDescription cell in the "Start" column, trimmed, with null read as empty.
        /// The dates come from YearStartEnd cells in the "Start" and "End" columns, and a null date
        /// cell becomes DateTime.MinValue through Convert.ToDateTime. Untagged cells are ignored.
        /// </summary>
        private TRYear GetTRYearData()
        {
            using (log.TraceInOut([("traceLevel", "2")]))
            {
                TRYear result;
                try
                {
                    TRYear RetVal = new TRYear();

                    foreach (DataGridViewRow row in dgvTR.Rows)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            if (cell.Tag != null)
                            {
                                CellTag tag = (CellTag)cell.Tag;

                                if (tag.CellType == CellType.YearDescription)
                                {
                                    RetVal.ID = (int)tag.ItemID;

                                    if (dgvTR.Columns[cell.ColumnIndex].Name == "Start")
                                    {
                                        RetVal.Description = ((string)cell.Value ?? string.Empty).Trim();
                                    }
                                }

                                if (tag.CellType == CellType.YearStartEnd)
                                {
                                    RetVal.ID = (int)tag.ItemID;

                                    switch (dgvTR.Columns[cell.ColumnIndex].Name)
                                    {
                                        case "Start":
                                            RetVal.StartDate = Convert.ToDateTime(cell.Value);
                                            break;
                                        case "End":
                                            RetVal.EndDate = Convert.ToDateTime(cell.Value);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    result = RetVal;
                }
                catch (Exception ex)
                {
                    throw;
                }

                return result;
            }
        }

        #region Events

        /// <summary>
        /// Resets Changes, the buttons and the panel on every selection, then enables controls by
        /// node kind. A company node allows only Add; a year node allows Save and Delete and loads
        /// its grid. With no selection, everything stays disabled.
        /// </summary>
        private void tvTRYears_AfterSelect(object sender, TreeViewEventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    CurrentNode = (SuperTreeNode)tvTaxYears.SelectedNode;
                    Changes = false;
                    btnSave.Enabled = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;

                    pTRYear.Visible = false;

                    if (CurrentNode != null)
                    {
                        if (CurrentNode.NodeType == NodeType.Root)
                        {
                            btnAddNew.Enabled = true;
                        }
                        else
                        {
                            Company ThisCompany = CurrentNode.Parent.Tag as Company;
                            TRYear ThisTRYear = CurrentNode.Tag as TRYear;

                            // The Tag is read with as, so a year node without a TRYear leaves the
                            // panel hidden.
                            if (ThisTRYear != null)
                            {
                                btnSave.Enabled = true;
                                btnDelete.Enabled = true;

                                pTRYear.Visible = true;

                                PopulateGrid(ThisCompany.ID, ThisTRYear);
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

        /// <summary>
        /// The start picker is usable only while its box is checked; PopulateTree tests the box,
        /// not the picker.
        /// </summary>
        private void chkStartDate_CheckedChanged(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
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
        }

        /// <summary>
        /// The end picker is usable only while its box is checked, just as for the start date.
        /// </summary>
        private void chkEndDate_CheckedChanged(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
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
        }

        /// <summary>
        /// Acts only on a company node. It shows the panel, enables Save and requests a grid for a
        /// blank TRYear whose StartDate is DateTime.MaxValue. No node is added to the tree here;
        /// the tree changes only when the lists are reloaded.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    if (CurrentNode.NodeType == NodeType.Root)
                    {
                        Company ThisCompany = CurrentNode.Tag as Company;

                        pTRYear.Visible = true;
                        btnSave.Enabled = true;

                        PopulateGrid(ThisCompany.ID, new TRYear
                        {
                            StartDate = DateTime.MaxValue,
                        });
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Errors from SaveChanges, including the server failures it rethrows, are shown through
        /// HandleError here. A "TAX-RETURN-YEAR-CHANGED" refresh is broadcast after the call
        /// returns.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    SaveChanges();
                    Program.DoRefresh(new Helpers.Objects.RefreshData("TRYears-Save")
                    {
                        "TAX-RETURN-YEAR-CHANGED"
                    });
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Deletes only from a year node, and only after a Yes. The year ID and a lock for its
        /// company are posted, a change is broadcast and this control reloads through DoRefresh. On
        /// a company node, the handler just disables the button.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    if (CurrentNode.NodeType == NodeType.TRYear)
                    {
                        DialogResult dr = DevExpress.XtraEditors.XtraMessageBox.Show(this,
                            "Are you SURE that you want to delete the selected tax return year with ALL data?",
                            "Delete Tax Return",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);

                        if (dr == DialogResult.Yes)
                        {
                            TRYear ThisTRYear = CurrentNode.Tag as TRYear;
                            Company ThisCompany = CurrentNode.Parent.Tag as Company;
                            //get the lock info for the current company
                            LockInfo oLock = Utils.CreateLockInfo
                            (
                                Guid.Empty, "Company", ThisCompany.ID, "TRYrMan", true
                            );

                            Utils.ServerPostCall<string>("Manager/DeleteTRYear", new Dictionary<string, object>
                            {
                                { "TRYearID", ThisTRYear.ID },
                                { "LockInfo", oLock }
                            });

                            Program.DoRefresh(new Helpers.Objects.RefreshData("TRYear-Delete")
                            {
                                "TAX-RETURN-YEAR-CHANGED"
                            });
                            DoRefresh();
                        }
                    }
                    else
                    {
                        btnDelete.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Applies the search inputs by rebuilding the tree from cached data, with no server call.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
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
        }

        /// <summary>
        /// Runs when focus leaves the grid. With unsaved changes, Yes runs SaveChanges, while No
        /// drops the changes, hides the panel and disables Save. Without changes, the panel is
        /// simply hidden.
        /// </summary>
        private void dgvTR_Leave(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    if (Changes)
                    {
                        if (XtraMessageBox.Show(this,
                                "Would you like to save your changes?",
                                "Save Changes",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            SaveChanges();
                        }
                        else
                        {
                            Changes = false;
                            pTRYear.Visible = false;
                            btnSave.Enabled = false;
                        }
                    }
                    else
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
        }

        /// <summary>
        /// Each user edit sets Changes and sends the current grid values to the server with
        /// ForcePreviousDate set to false. The grid is then redrawn from the reply, so it shows the
        /// server's rendering of the edited values.
        /// </summary>
        private void dgvTR_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    // Handles only user edits, not the redraw that PopulateGrid below triggers on
                    // the same grid.
                    if (!dgvTR.Redrawing) // Dont call during redraw
                    {
                        Changes = true;
                        Company ThisCompany = null;
                        if (CurrentNode.NodeType == NodeType.Root)
                        {
                            ThisCompany = CurrentNode.Tag as Company;
                        }
                        else
                        {
                            ThisCompany = CurrentNode.Parent.Tag as Company;
                        }

                        TRYear ThisTRYear = GetTRYearData();

                        string serverXML = Utils.ServerPostCall<string>("Manager/GetTRYearXML", new Dictionary<string, object>
                        {
                            { "CompanyID", ThisCompany.ID },
                            { "TRYear", ThisTRYear },
                            { "ForcePreviousDate", false }
                        });

                        PopulateGrid(serverXML);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                    // On failure, the error is shown and DoRefresh reloads everything, which
                    // discards the edit.
                    DoRefresh();
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree for the chosen group and passes the combo to the main form's
        /// UpdateGroupFilters. Unlike the button handlers, errors here are rethrown rather than
        /// shown.
        /// </summary>
        private void toolStripGroupFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (log.TraceInOut([("traceLevel", "2")], sender, e))
            {
                try
                {
                    PopulateTree();
                    Program.MainTCForm.UpdateGroupFilters(toolStripGroupFilter);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes the filter registration made in the constructor before the base close runs.
        /// </summary>
        public override void OnClose()
        {
            using (log.TraceInOut([("traceLevel", "1")]))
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
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer components first, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (log.TraceInOut([("traceLevel", "2")], disposing))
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
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Holds the designer-created components that Dispose releases.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (log.TraceInOut([("traceLevel", "5")]))
            {
                try
                {
                    this.components = new System.ComponentModel.Container();

                    DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();

                    this.tsMain = new System.Windows.Forms.ToolStrip();
                    this.groupFilterLabel = new System.Windows.Forms.ToolStripLabel();
                    this.toolStripGroupFilter = new System.Windows.Forms.ToolStripComboBox();
                    this.btnSave = new System.Windows.Forms.ToolStripButton();
                    this.btnAddNew = new System.Windows.Forms.ToolStripButton();
                    this.btnDelete = new System.Windows.Forms.ToolStripButton();
                    this.btnSearch = new System.Windows.Forms.ToolStripButton();
                    this.groupBox1 = new System.Windows.Forms.GroupBox();
                    this.chkEndDate = new System.Windows.Forms.CheckBox();
                    this.chkStartDate = new System.Windows.Forms.CheckBox();
                    this.dtpSearchEndDate = new System.Windows.Forms.DateTimePicker();
                    this.label2 = new System.Windows.Forms.Label();
                    this.dtpSearchStartDate = new System.Windows.Forms.DateTimePicker();
                    this.label1 = new System.Windows.Forms.Label();
                    this.txtSearch = new System.Windows.Forms.TextBox();
                    this.label3 = new System.Windows.Forms.Label();
                    this.splitContainer1 = new System.Windows.Forms.SplitContainer();
                    this.tvTaxYears = new System.Windows.Forms.TreeView();
                    this.pTRYear = new System.Windows.Forms.Panel();
                    this.dgvTR = new OneClickEditSpanningDataGridView();
                    this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                    this.tsMain.SuspendLayout();
                    this.groupBox1.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
                    this.splitContainer1.Panel1.SuspendLayout();
                    this.splitContainer1.Panel2.SuspendLayout();
                    this.splitContainer1.SuspendLayout();
                    this.pTRYear.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.dgvTR)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // tsMain
                    // 
                    this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                    this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupFilterLabel,
            this.toolStripGroupFilter,
            this.toolStripSeparator1,
            this.btnSave,
            this.btnAddNew,
            this.btnDelete,
            this.btnSearch});
                    this.tsMain.Location = new System.Drawing.Point(0, 0);
                    this.tsMain.Name = "tsMain";
                    this.tsMain.Size = new System.Drawing.Size(910, 28);
                    this.tsMain.TabIndex = 0;
                    this.tsMain.Text = "toolStrip1";
                    // 
                    // groupFilterLabel
                    // 
                    this.groupFilterLabel.Name = "groupFilterLabel";
                    this.groupFilterLabel.Size = new System.Drawing.Size(57, 25);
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
                    // btnSave
                    // 
                    this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                    this.btnSave.Enabled = false;
                    this.btnSave.Image = global::RenveFen.Properties.Resources.disk;
                    this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnSave.Name = "btnSave";
                    this.btnSave.Size = new System.Drawing.Size(29, 25);
                    this.btnSave.Text = "Save";
                    this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
                    // 
                    // btnAddNew
                    // 
                    this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                    this.btnAddNew.Enabled = false;
                    this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
                    this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnAddNew.Name = "btnAddNew";
                    this.btnAddNew.Size = new System.Drawing.Size(29, 25);
                    this.btnAddNew.Text = "Add New";
                    this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
                    // 
                    // btnDelete
                    // 
                    this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                    this.btnDelete.Enabled = false;
                    this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
                    this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnDelete.Name = "btnDelete";
                    this.btnDelete.Size = new System.Drawing.Size(29, 25);
                    this.btnDelete.Text = "Delete";
                    this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
                    // 
                    // btnSearch
                    // 
                    this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                    this.btnSearch.Image = global::RenveFen.Properties.Resources.find;
                    this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnSearch.Name = "btnSearch";
                    this.btnSearch.Size = new System.Drawing.Size(29, 25);
                    this.btnSearch.Text = "Search";
                    this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
                    // 
                    // groupBox1
                    // 
                    this.groupBox1.Controls.Add(this.chkEndDate);
                    this.groupBox1.Controls.Add(this.chkStartDate);
                    this.groupBox1.Controls.Add(this.dtpSearchEndDate);
                    this.groupBox1.Controls.Add(this.label2);
                    this.groupBox1.Controls.Add(this.dtpSearchStartDate);
                    this.groupBox1.Controls.Add(this.label1);
                    this.groupBox1.Controls.Add(this.txtSearch);
                    this.groupBox1.Controls.Add(this.label3);
                    this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
                    this.groupBox1.Location = new System.Drawing.Point(0, 28);
                    this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.groupBox1.Name = "groupBox1";
                    this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.groupBox1.Size = new System.Drawing.Size(910, 79);
                    this.groupBox1.TabIndex = 1;
                    this.groupBox1.TabStop = false;
                    // 
                    // chkEndDate
                    // 
                    this.chkEndDate.AutoSize = true;
                    this.chkEndDate.Location = new System.Drawing.Point(604, 44);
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
                    this.chkStartDate.Location = new System.Drawing.Point(415, 44);
                    this.chkStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.chkStartDate.Name = "chkStartDate";
                    this.chkStartDate.Size = new System.Drawing.Size(18, 17);
                    this.chkStartDate.TabIndex = 2;
                    this.chkStartDate.UseVisualStyleBackColor = true;
                    this.chkStartDate.CheckedChanged += new System.EventHandler(this.chkStartDate_CheckedChanged);
                    // 
                    // dtpSearchEndDate
                    // 
                    this.dtpSearchEndDate.CustomFormat = "dd-MM-yyyy";
                    this.dtpSearchEndDate.Enabled = false;
                    this.dtpSearchEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                    this.dtpSearchEndDate.Location = new System.Drawing.Point(624, 41);
                    this.dtpSearchEndDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.dtpSearchEndDate.Name = "dtpSearchEndDate";
                    this.dtpSearchEndDate.Size = new System.Drawing.Size(157, 23);
                    this.dtpSearchEndDate.TabIndex = 7;
                    // 
                    // label2
                    // 
                    this.label2.AutoSize = true;
                    this.label2.Location = new System.Drawing.Point(601, 21);
                    this.label2.Name = "label2";
                    this.label2.Size = new System.Drawing.Size(70, 17);
                    this.label2.TabIndex = 6;
                    this.label2.Text = "End Date:";
                    // 
                    // dtpSearchStartDate
                    // 
                    this.dtpSearchStartDate.CustomFormat = "dd-MM-yyyy";
                    this.dtpSearchStartDate.Enabled = false;
                    this.dtpSearchStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                    this.dtpSearchStartDate.Location = new System.Drawing.Point(435, 41);
                    this.dtpSearchStartDate.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.dtpSearchStartDate.Name = "dtpSearchStartDate";
                    this.dtpSearchStartDate.Size = new System.Drawing.Size(157, 23);
                    this.dtpSearchStartDate.TabIndex = 4;
                    // 
                    // label1
                    // 
                    this.label1.AutoSize = true;
                    this.label1.Location = new System.Drawing.Point(412, 21);
                    this.label1.Name = "label1";
                    this.label1.Size = new System.Drawing.Size(76, 17);
                    this.label1.TabIndex = 3;
                    this.label1.Text = "Start Date:";
                    // 
                    // txtSearch
                    // 
                    this.txtSearch.Location = new System.Drawing.Point(7, 41);
                    this.txtSearch.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.txtSearch.Name = "txtSearch";
                    this.txtSearch.Size = new System.Drawing.Size(396, 23);
                    this.txtSearch.TabIndex = 1;
                    // 
                    // label3
                    // 
                    this.label3.AutoSize = true;
                    this.label3.Location = new System.Drawing.Point(7, 21);
                    this.label3.Name = "label3";
                    this.label3.Size = new System.Drawing.Size(87, 17);
                    this.label3.TabIndex = 0;
                    this.label3.Text = "Search Text:";
                    // 
                    // splitContainer1
                    // 
                    this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.splitContainer1.Location = new System.Drawing.Point(0, 107);
                    this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.splitContainer1.Name = "splitContainer1";
                    // 
                    // splitContainer1.Panel1
                    // 
                    this.splitContainer1.Panel1.Controls.Add(this.tvTaxYears);
                    this.splitContainer1.Panel1MinSize = 400;
                    // 
                    // splitContainer1.Panel2
                    // 
                    this.splitContainer1.Panel2.Controls.Add(this.pTRYear);
                    this.splitContainer1.Panel2MinSize = 240;
                    this.splitContainer1.Size = new System.Drawing.Size(910, 683);
                    this.splitContainer1.SplitterDistance = 529;
                    this.splitContainer1.SplitterWidth = 5;
                    this.splitContainer1.TabIndex = 3;
                    // 
                    // tvTaxYears
                    // 
                    this.tvTaxYears.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.tvTaxYears.Location = new System.Drawing.Point(0, 0);
                    this.tvTaxYears.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.tvTaxYears.Name = "tvTaxYears";
                    this.tvTaxYears.Size = new System.Drawing.Size(529, 683);
                    this.tvTaxYears.TabIndex = 0;
                    this.tvTaxYears.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTRYears_AfterSelect);
                    // 
                    // pTRYear
                    // 
                    this.pTRYear.Controls.Add(this.dgvTR);
                    this.pTRYear.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.pTRYear.Location = new System.Drawing.Point(0, 0);
                    this.pTRYear.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.pTRYear.Name = "pTRYear";
                    this.pTRYear.Size = new System.Drawing.Size(376, 683);
                    this.pTRYear.TabIndex = 0;
                    this.pTRYear.Visible = false;
                    // 
                    // dgvTR
                    // 
                    this.dgvTR.AddEditContextMenu = false;
                    this.dgvTR.AllowUserToAddRows = false;
                    this.dgvTR.AllowUserToDeleteRows = false;
                    this.dgvTR.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
                    this.dgvTR.ColumnHeadersHeight = 10;
                    this.dgvTR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                    dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                    dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                    dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 7.8F);
                    dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
                    dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                    dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                    dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                    this.dgvTR.DefaultCellStyle = dataGridViewCellStyle1;
                    this.dgvTR.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.dgvTR.Location = new System.Drawing.Point(0, 0);
                    this.dgvTR.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                    this.dgvTR.Name = "dgvTR";
                    this.dgvTR.RowHeadersWidth = 21;
                    this.dgvTR.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                    this.dgvTR.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                    this.dgvTR.Size = new System.Drawing.Size(376, 683);
                    this.dgvTR.TabIndex = 0;
                    this.dgvTR.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTR_CellValueChanged);
                    this.dgvTR.Leave += new System.EventHandler(this.dgvTR_Leave);
                    // 
                    // toolStripSeparator1
                    // 
                    this.toolStripSeparator1.Name = "toolStripSeparator1";
                    this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
                    // 
                    // TRYearControl
                    // 
                    this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.Controls.Add(this.splitContainer1);
                    this.Controls.Add(this.groupBox1);
                    this.Controls.Add(this.tsMain);
                    this.Margin = new System.Windows.Forms.Padding(3, 9, 3, 9);
                    this.Name = "TRYearControl";
                    this.Size = new System.Drawing.Size(910, 790);
                    this.Controls.SetChildIndex(this.tsMain, 0);
                    this.Controls.SetChildIndex(this.groupBox1, 0);
                    this.Controls.SetChildIndex(this.splitContainer1, 0);
                    this.tsMain.ResumeLayout(false);
                    this.tsMain.PerformLayout();
                    this.groupBox1.ResumeLayout(false);
                    this.groupBox1.PerformLayout();
                    this.splitContainer1.Panel1.ResumeLayout(false);
                    this.splitContainer1.Panel2.ResumeLayout(false);
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
                    this.splitContainer1.ResumeLayout(false);
                    this.pTRYear.ResumeLayout(false);
                    ((System.ComponentModel.ISupportInitialize)(this.dgvTR)).EndInit();
                    this.ResumeLayout(false);
                    this.PerformLayout();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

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
        /// <summary>
        /// The company and year tree, rebuilt by PopulateTree; its AfterSelect handler drives the
        /// editing panel.
        /// </summary>
        private TreeView tvTaxYears;
        /// <summary>
        /// Holds dgvTR; hidden whenever no year is being edited or added.
        /// </summary>
        private Panel pTRYear;
        /// <summary>
        /// Grid whose rows and cells come from server XML; GetTRYearData reads its tagged cells
        /// back.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvTR;
        private ToolStripLabel groupFilterLabel;
        /// <summary>
        /// Group filter whose items, "All", "Ungrouped" and one per used group, are added in
        /// ProcessUpdateLocalData; its SelectedIndex is the key into LookupListIDs.
        /// </summary>
        private ToolStripComboBox toolStripGroupFilter;
        private ToolStripSeparator toolStripSeparator1;


        #endregion
    }
}
