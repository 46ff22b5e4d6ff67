using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// A dialog for choosing a calculation from all accruals, presented in a treeview, across multiple companies
    /// </summary>
    public class AllAccrualSelector : AutoCloseBaseForm
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AllAccrualSelector()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                // Application is broken
                Program.HandleError(exception);
            }
        }
        
        #region Event Handlers

        /// <summary>
        /// Fires once all event handlers have been wired up
        /// </summary>
        /// <param name="sender">
        /// The form being loaded
        /// </param>
        /// <param name="e">
        /// Empty event args
        /// </param>
        private void AllCalculationsSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // Load the data (as raw xml from a dataset) and create the treeview from that
                LoadXML();
                // PopulateTree reads the collections LoadXML builds, so it must run second; if
                // LoadXML throws, the tree stays empty and Shown closes the form.
                PopulateTree();
            }
            catch (Exception exception)
            {
                // Application is broken
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Fires when the form is first opened
        /// </summary>
        /// <param name="sender">
        /// The form shown
        /// </param>
        /// <param name="e">
        /// Empty event args
        /// </param>
        private void AllCalculationsSelector_Shown(object sender, EventArgs e)
        {
            try
            {
                // If the tree has no nodes whatsoever, close the form and tell the user why
                if (tvCalculations.Nodes.Count == 0)
                {
                    // Shown runs after Load, so the tree is already filled when it is counted; an
                    // empty server reply leads here.
                    XtraMessageBox.Show(this, "There are no calculations available for selection",
                        "No Calculations Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Closing without setting DialogResult leaves the default result, so callers
                    // must not treat this as a selection.
                    Close();
                }
            }
            catch (Exception exception)
            {
                // Application is broken
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Fires when the OK button is clicked
        /// </summary>
        /// <param name="sender">
        /// The OK button
        /// </param>
        /// <param name="e">
        /// Empty event args
        /// </param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The OK button is disabled until a tax period is selected, but a guard is kept so a
            // click without any selection does nothing.
            if (tvCalculations.SelectedNode == null)
            {
                return;
            }

            // Populate result fields
            SelectedTaxPeriod = tvCalculations.SelectedNode.Tag as TaxPeriod;
            // Only tax-period nodes enable OK, and LoadXML stores a calculation for every period
            // it reads, so this lookup always finds a key.
            SelectedCalculation = _calculations[SelectedTaxPeriod.ID];

            // Navigate back up to company node and populate result field
            SelectedCompany = tvCalculations.SelectedNode.Parent.Parent.Tag as Company;

            // Setting DialogResult on a modally shown form already ends the dialog; the explicit
            // Close makes the result stick for a modeless show as well.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Enables or disables the OK button when a node is selected
        /// </summary>
        /// <param name="sender">
        /// The tree
        /// </param>
        /// <param name="e">
        /// Tree view event args
        /// </param>
        private void tvCalculations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode selectedNode = tvCalculations.SelectedNode;
            // Company and tax-year nodes leave OK disabled, so only a tax period can be returned.
            if (selectedNode.Tag is TaxPeriod)
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        #endregion

        #region Calculation Properties

        /// <summary>
        /// The company associated with this selected node in the tree - null if a calculation is not selected
        /// </summary>
        public Company SelectedCompany
        {
            // Stays null until OK is accepted with a tax period selected.
            get
            {
                return _company;
            }
            private set
            {
                _company = value;
            }
        }

        /// <summary>
        /// The tax period associated with the selected tree node - null if a calculation is not selected
        /// </summary>
        public TaxPeriod SelectedTaxPeriod
        {
            get
            {
                return _taxPeriod;
            }
            private set
            {
                _taxPeriod = value;
            }
        }

        /// <summary>
        /// The tax calculation associated with the selected tax period - null if a calculation is not selected
        /// </summary>
        public CurrentCalculation SelectedCalculation
        {
            get
            {
                return _calculation;
            }
            private set
            {
                _calculation = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads XML from an XPath nav and creates a 3-level nested object structure from which to populate the tree,
        /// use for caching i.e. this is obtaining a bulk body of data
        /// </summary>
        private void LoadXML()
        {
            // Read the entire XML structure from the server, containing every company, tax year, tax period & calculation, all at once
            string xml = Utils.ServerPostCall<string>("Message/GetCalculationsXML");
            // The whole reply is parsed in memory; malformed XML throws here and is handled by the
            // Load handler's catch.
            XPathDocument document = new XPathDocument(new StringReader(xml));
            XPathNavigator nav = document.CreateNavigator();

            // Pre-declare memory blocks for hierarchical objects
            Company comp = new Company();
            // These instances exist only so their XmlElementName can build the XPath before the
            // first real object is read; each loop then replaces them.
            TaxYear ty = new TaxYear();
            TaxPeriod tp = new TaxPeriod();

            // Create objects and collections
            _companies = new SortedDictionary<string, Company>();
            _taxYears = new Dictionary<int, List<TaxYear>> ();
            _taxPeriods = new Dictionary<int, List<TaxPeriod>>();
            _calculations = new Dictionary<int, CurrentCalculation>();
            
            // Iterate through the top-level nodes; Companies
            foreach (XPathNavigator comps in nav.Select("col/" + ((XmlObject)comp).XmlElementName))
            {
                comp = XmlHelpers.CreateFromXML<Company>(comps);
                // Companies are keyed and sorted by name, so the tree lists them alphabetically,
                // and two companies with the same name make Add throw.
                _companies.Add(comp.Name, comp);
                
                // Tax years within a company
                foreach (XPathNavigator taxYears in comps.Select("tyl/" + ((XmlObject)ty).XmlElementName))
                {
                    ty = XmlHelpers.CreateFromXML<TaxYear>(taxYears);
                    // A company with no tax years gets no entry here; PopulateTree handles the
                    // missing key by using an empty list.
                    if (_taxYears.ContainsKey(comp.ID) == false)
                    {
                        _taxYears[comp.ID] = new List<TaxYear>();
                    }

                    _taxYears[comp.ID].Add(ty);

                    // Tax periods within a tax year
                    foreach (XPathNavigator taxPeriods in taxYears.Select("tpl/" + ((XmlObject)tp).XmlElementName))
                    {
                        tp = XmlHelpers.CreateFromXML<TaxPeriod>(taxPeriods);
                      
                        // Periods are grouped by tax-year ID across all companies, so tax years
                        // from different companies must not share an ID.
                        if (_taxPeriods.ContainsKey(ty.ID) == false)
                        {
                            _taxPeriods[ty.ID] = new List<TaxPeriod>();
                        }
                        _taxPeriods[ty.ID].Add(tp);
                        // Each period's calculation is read from the same XML element as the
                        // period itself and keyed by period ID; a repeated ID overwrites the
                        // earlier calculation.
                        _calculations[tp.ID] = XmlHelpers.ParseAndCreateFromXML<CurrentCalculation>(taxPeriods);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a treeview based on objects that were created by LoadXML
        /// </summary>
        private void PopulateTree()
        {
            try
            {
                try
                {
                    Program.CursorWait();

                    // BeginUpdate stops the tree repainting for every added node; if an exception
                    // skips EndUpdate, the tree stays frozen, but the cursor is still reset in the
                    // finally block.
                    tvCalculations.BeginUpdate();

                    // Remove existing nodes from tree
                    tvCalculations.Nodes.Clear();

                    // Iterate through companies
                    foreach (var comp in _companies)
                    {
                        // Create a node for the company
                        TreeNode companyNode = new TreeNode
                        {
                            Text = comp.Value.Name,
                            Tag = comp.Value
                        };

                        // Iterate through all tax years within the company
                        foreach (var ty in _taxYears.TryGetValue(comp.Value.ID, out var years) ? years : new List<TaxYear>())
                        {
                            // Create a node for the tax year
                            TreeNode taxYearNode = new TreeNode
                            {
                                Text = ty.Description,
                                Tag = ty
                            };

                            // Iterate through all tax periods within the tax year
                            foreach (var tp in _taxPeriods.TryGetValue(ty.ID, out var periods) ? periods : new List<TaxPeriod>())
                            {
                                // Create a node for the tax period
                                TreeNode taxPeriodNode = new TreeNode
                                {
                                    Text = tp.Description,
                                    Tag = tp
                                };
                                // Add the node into the tree
                                taxYearNode.Nodes.Add(taxPeriodNode);
                            }

                            // Add the node into the tree
                            companyNode.Nodes.Add(taxYearNode);
                        }

                        // Add this company node to the tree
                        tvCalculations.Nodes.Add(companyNode);
                    }

                    // EndUpdate must balance BeginUpdate before the tree repaints.
                    tvCalculations.EndUpdate();
                }
                finally
                {
                    // The cursor is reset even when building the tree fails, before the error
                    // reaches the outer handler.
                    Program.CursorNormal();
                }
            }
            catch (Exception exception)
            {
                // Application is broken
                Program.HandleError(exception);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden to clean up the components container
        /// </summary>
        /// <param name="disposing">
        /// True to clean up, false to leave the components there for destructor thread to clean up
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The components container is null when the designer added no components to it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllAccrualSelector));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tvCalculations = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(324, 438);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(405, 438);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tvCalculations
            // 
            this.tvCalculations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvCalculations.FullRowSelect = true;
            this.tvCalculations.Location = new System.Drawing.Point(12, 12);
            this.tvCalculations.Name = "tvCalculations";
            this.tvCalculations.Size = new System.Drawing.Size(468, 420);
            this.tvCalculations.TabIndex = 5;
            this.tvCalculations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvCalculations_AfterSelect);
            // 
            // AllAccrualSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(492, 473);
            this.Controls.Add(this.tvCalculations);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.Name = "AllAccrualSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select calculation";
            this.Load += new System.EventHandler(this.AllCalculationsSelector_Load);
            this.Shown += new System.EventHandler(this.AllCalculationsSelector_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        #region Fields

        private Company _company;
        private TaxPeriod _taxPeriod;
        private CurrentCalculation _calculation;
        private SortedDictionary<string, Company> _companies;
        private Dictionary<int, List<TaxYear>> _taxYears;
        private Dictionary<int, List<TaxPeriod>> _taxPeriods;
        private Dictionary<int, CurrentCalculation> _calculations;

        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private TreeView tvCalculations;

        #endregion
    }
}
