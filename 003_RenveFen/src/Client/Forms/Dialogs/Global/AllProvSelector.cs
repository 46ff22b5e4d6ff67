/*
 * Loads every company's provisional tax years, periods and header versions from one server XML
 * call, and lets the user pick a single header version from a four-level tree. On Load, LoadXML
 * parses the XML into a name-sorted company map and three lists keyed by parent ID, then
 * PopulateTree builds company, year, period and version nodes from them. Shown closes the dialog
 * with a message when the tree is empty, which also happens when loading failed. The OK button is
 * enabled only while a version node is selected, and clicking it copies that node's header, period
 * and company into the Selected properties for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// Selects a provisional version from all available companies.
    /// </summary>
    public partial class AllProvSelector : AutoCloseBaseForm
    {
        #region private: Selection fields
        /// <summary>
        /// These hold the user's choice and are set only in btnOK_Click, so they stay null unless
        /// OK is clicked with a version node selected.
        /// </summary>
        private Company _selectedCompany;
        private ProvTaxPeriod _selectedProvTaxPeriod;
        private ProvHeader _selectedProvHeader;
        #endregion
        #region private: Instance variables
        /// <summary>
        /// LoadXML fills these and PopulateTree reads them. Companies are keyed by name, so the
        /// tree lists them in sorted name order. Years, periods and headers are keyed by their
        /// parent's ID.
        /// </summary>
        private SortedDictionary<string, Company> _companies;
        private Dictionary<int, List<ProvTaxYear>> _provTaxYears;
        private Dictionary<int, List<ProvTaxPeriod>> _provTaxPeriods;
        private Dictionary<int, List<ProvHeader>> _provHeaders;
        
        #endregion
        /// <summary>
        /// The Selected Company.
        /// </summary>
        public Company SelectedCompany
        {
            get
            {
                return _selectedCompany;
            }
            // The setter is private, so callers can read the choice but only this form sets it.
            private set
            {
                _selectedCompany = value;
            }
        }
        /// <summary>
        /// The Selected ProvTaxPeriod.
        /// </summary>
        public ProvTaxPeriod SelectedProvTaxPeriod
        {
            get
            {
                return _selectedProvTaxPeriod;
            }
            private set
            {
                _selectedProvTaxPeriod = value;
            }
        }
        /// <summary>
        /// The Selected ProvHeader.
        /// </summary>
        public ProvHeader SelectedProvHeader
        {
            get
            {
                return _selectedProvHeader;
            }
            private set
            {
                _selectedProvHeader = value;
            }
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AllProvSelector()
        {
            try
            {
                // A failure while building the controls is reported at medium severity instead of
                // being thrown, so the form is still constructed.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #region private: Event handlers
        #region Private: private AllProvSelector_Load(Object, EventArgs): void
        /// <summary>
        /// Called when form is loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender object causing this event.
        /// </param>
        /// <param name="e">
        /// The EventArgs for the event.
        /// </param>
        private void AllProvSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // PopulateTree reads the collections that LoadXML builds, so it must run second.
                // If LoadXML throws, PopulateTree is skipped, the tree stays empty and the error
                // is reported.
                LoadXML();
                PopulateTree();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #endregion
        #region Private: private AllProvSelector_Shown(Object, EventArgs): void
        /// <summary>
        /// Called when the form is shown.
        /// </summary>
        /// <param name="sender">
        /// The sender object causing this event.
        /// </param>
        /// <param name="e">
        /// The EventArgs for the event.
        /// </param>
        private void AllProvSelector_Shown(object sender, EventArgs e)
        {
            try
            {
                // An empty tree means no companies were returned or loading failed. The dialog
                // closes right after the message without DialogResult being set to OK, so the
                // Selected properties stay null.
                if (tvProvHeaders.Nodes.Count == 0)
                {
                    XtraMessageBox.Show(this, "There are no provisionals available for selection", "No Provisionals Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #endregion
        #region Private: private LoadXML(): void
        /// <summary>
        /// Loads the XML.
        /// </summary>
        private void LoadXML()
        {
            // Fetches the whole company and provisional hierarchy as a single XML string, which is
            // parsed below.
            string xml = Helpers.Utils.ServerPostCall<string>("Message/GetProvisionalsXML", null);
            // With Prohibit, a document that contains a DTD fails with an XmlException. The null
            // resolver stops external resources from being fetched during parsing.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XPathDocument document;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                // XPathDocument reads the whole input in its constructor, so the reader can be
                // disposed as soon as it returns.
                document = new XPathDocument(reader);
            }
            XPathNavigator navigator = document.CreateNavigator();
            // XmlElementName is read from an instance, so these objects are created first to build
            // each level's XPath. The same variables then hold each parsed item.
            Company company = new Company();
            ProvTaxYear provTaxYear = new ProvTaxYear();
            ProvTaxPeriod provTaxPeriod = new ProvTaxPeriod();
            ProvHeader provHeader = new ProvHeader();
            XPathNodeIterator companyIterator = null;
            // Each call starts from new collections, so a reload replaces earlier results instead
            // of merging with them.
            _companies = new SortedDictionary<string, Company>();
            _provTaxYears = new Dictionary<int, List<ProvTaxYear>>();
            _provTaxPeriods = new Dictionary<int, List<ProvTaxPeriod>>();
            _provHeaders = new Dictionary<int, List<ProvHeader>>();
            
            // Selects company elements under the root col element. The nested loops below walk
            // ptyl, ptpl and phl children the same way, giving the levels company, year, period
            // and header.
            companyIterator = navigator.Select("col/" + company.XmlElementName);
            while (companyIterator.MoveNext())
            {
                XPathNavigator companyNavigator = companyIterator.Current;
                company = companyNavigator.CreateFromXML<Company>();
                // Add throws ArgumentException when two companies share a name. That ends the
                // load, PopulateTree is never called, and the dialog closes as empty.
                _companies.Add(company.Name, company);
                // Child lists are keyed by the parent's ID, so a parent ID repeated in the XML
                // pools the children of both under one list. Every parent gets a list, empty when
                // it has no children, so the tree can look each one up.
                if (!_provTaxYears.ContainsKey(company.ID))
                {
                    _provTaxYears[company.ID] = new List<ProvTaxYear>();
                }
                
                XPathNodeIterator provTaxYearIterator = companyNavigator.Select("ptyl/" + provTaxYear.XmlElementName);
                while (provTaxYearIterator.MoveNext())
                {
                    XPathNavigator provTaxYearNavigator = provTaxYearIterator.Current;
                    provTaxYear = provTaxYearNavigator.CreateFromXML<ProvTaxYear>();
                    // Years are appended in document order, and the tree shows them in that order
                    // under their company.
                    _provTaxYears[company.ID].Add(provTaxYear);
                    if (!_provTaxPeriods.ContainsKey(provTaxYear.ID))
                    {
                        _provTaxPeriods[provTaxYear.ID] = new List<ProvTaxPeriod>();
                    }
                    
                    XPathNodeIterator provTaxPeriodIterator = provTaxYearNavigator.Select("ptpl/" + provTaxPeriod.XmlElementName);
                    while (provTaxPeriodIterator.MoveNext())
                    {
                        XPathNavigator provTaxPeriodNavigator = provTaxPeriodIterator.Current;
                        provTaxPeriod = provTaxPeriodNavigator.CreateFromXML<ProvTaxPeriod>();
                        _provTaxPeriods[provTaxYear.ID].Add(provTaxPeriod);
                        if (!_provHeaders.ContainsKey(provTaxPeriod.ID))
                        {
                            _provHeaders[provTaxPeriod.ID] = new List<ProvHeader>();
                        }
                        
                        XPathNodeIterator provHeaderIterator = provTaxPeriodNavigator.Select("phl/" + provHeader.XmlElementName);
                        while (provHeaderIterator.MoveNext())
                        {
                            XPathNavigator provHeaderNavigator = provHeaderIterator.Current;
                            provHeader = provHeaderNavigator.CreateFromXML<ProvHeader>();
                            // For example, two headers under one period with Sequence 1 and 2 go
                            // into that period's list in document order and appear as Version: 1
                            // and Version: 2.
                            _provHeaders[provTaxPeriod.ID].Add(provHeader);
                        }
                    }    
                }   
            }
        }
        #endregion
        #region Private: private PopulateTree(): void
        /// <summary>
        /// Populates the tree view with the loaded companies and their provisionals.
        /// </summary>
        private void PopulateTree()
        {
            try
            {
                try
                {
                    // The wait cursor is set inside the try so the finally block below always
                    // restores it.
                    Program.CursorWait();
                    // BeginUpdate stops the tree repainting for each added node; EndUpdate is
                    // called in the finally block below.
                    tvProvHeaders.BeginUpdate();
                    
                    // Clearing first means a second call rebuilds the tree instead of appending
                    // duplicate nodes.
                    tvProvHeaders.Nodes.Clear();
                    
                    foreach (KeyValuePair<string, Company> company in _companies)
                    {
                        TreeNode companyNode = new TreeNode
                        {
                            Text = company.Value.Name,
                            Tag = company.Value,
                        };
                        
                        foreach (ProvTaxYear provTaxYear in _provTaxYears[company.Value.ID])
                        {
                            TreeNode provTaxYearNode = new TreeNode
                            {
                                Text = provTaxYear.Description,
                                Tag = provTaxYear,
                            };
                            
                            // A period with no headers still gets a node, but nothing under it can
                            // enable OK because it has no version child.
                            foreach (ProvTaxPeriod provTaxPeriod in _provTaxPeriods[provTaxYear.ID])
                            {
                                TreeNode provTaxPeriodNode = new TreeNode
                                {
                                    Text = provTaxPeriod.Description,
                                    Tag = provTaxPeriod,
                                };
                                
                                foreach (ProvHeader provHeader in _provHeaders[provTaxPeriod.ID])
                                {
                                    // The Tag holds the ProvHeader itself. AfterSelect and
                                    // btnOK_Click recognise version nodes by this Tag type.
                                    TreeNode provHeaderNode = new TreeNode
                                    {
                                        Text = $"Version: {provHeader.Sequence}",
                                        Tag = provHeader,
                                    };
                                    provTaxPeriodNode.Nodes.Add(provHeaderNode);
                                }
                                provTaxYearNode.Nodes.Add(provTaxPeriodNode);
                            }
                            companyNode.Nodes.Add(provTaxYearNode);
                        }
                        tvProvHeaders.Nodes.Add(companyNode);
                    }
                }
                finally
                {
                    // Updating ends and the wait cursor is restored even when building the tree throws.
                    tvProvHeaders.EndUpdate();
                    Program.CursorNormal();
                }
            }
            catch (Exception ex)
            {
                // If building fails part way, the companies already added stay in the tree and can
                // still be selected.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #endregion
        #region Private: private btnOK_Click(Object, EventArgs): void
        /// <summary>
        /// Called when OK button is clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender object causing this event.
        /// </param>
        /// <param name="e">
        /// The EventArgs for the event.
        /// </param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // A selected node here is always a version node, because OK is enabled only for those.
            // Its three ancestors are the period, year and company nodes.
            if (tvProvHeaders.SelectedNode != null)
            {
                SelectedProvHeader = tvProvHeaders.SelectedNode.Tag as ProvHeader;
                SelectedProvTaxPeriod = tvProvHeaders.SelectedNode.Parent.Tag as ProvTaxPeriod;
                // Parent.Parent is the year node, which is not stored, so a third Parent step
                // reaches the company node.
                SelectedCompany = tvProvHeaders.SelectedNode.Parent.Parent.Parent.Tag as Company;
                
                // The designer already sets btnOK.DialogResult to OK. Setting it here and closing
                // ends ShowDialog with OK after the Selected properties are filled.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        #endregion
        #region Private: private tvCalculations_AfterSelect(Object, TreeViewEventArgs): void
        /// <summary>
        /// Called after a node is selected in the tree view.
        /// </summary>
        /// <param name="sender">
        /// The sender object causing this event.
        /// </param>
        /// <param name="e">
        /// The TreeViewEventArgs for the event.
        /// </param>
        private void tvCalculations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only version nodes have a ProvHeader Tag. Selecting a company, year or period node
            // disables OK again, so moving the selection away from a version blocks confirmation.
            if (tvProvHeaders.SelectedNode.Tag is ProvHeader)
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }
        #endregion
        #endregion
    }
}
