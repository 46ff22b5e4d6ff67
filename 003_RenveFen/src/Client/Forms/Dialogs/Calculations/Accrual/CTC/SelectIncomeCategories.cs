/*
 * Lets the user choose which company income categories apply to one calculation, and saves the
 * choice to the server. The caller sets the public properties before showing the form. On load the
 * form records the lock context, drops the Royalty column when royalties are not allowed,
 * downloads the company's categories as XML and fills a checkbox list view. Rows whose IDs are in
 * CurrentIncomeCategories start checked. When the company is a division in a tax payer group, the
 * list is disabled. OK sends the checked IDs together with the lock context, refreshes the tax
 * period and closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;

using DevExpress.XtraEditors;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;
using System.IO;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
    using Group = RenveFen.Data.Group;
    public class SelectIncomeCategories : AutoCloseBaseForm
    {
        #region Private Variables

        /// <summary>
        /// Shared by every instance; each member wraps its body in a TraceEnterExit scope so entry
        /// and exit are logged, at trace level 3 for properties and level 2 for methods and
        /// handlers.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(SelectIncomeCategories));

        private int currentTaxPeriodID;
        private int currentCalculationID;
        private int currentCompanyID;
        private List<int> currentIncomeCategories;
        private bool allowRoyalty;
        private List<Group> companyGroups;
        private bool companyIsDivision;

        /// <summary>
        /// Filled by LoadXML and read by PopulateCompanyIncomeCategories, so LoadXML must run
        /// first. Each list view row's Tag points to one of these objects, and btnOK_Click reads
        /// the ID back from it.
        /// </summary>
        private List<CompanyIncomeCategory> ThisIncomeCategories;

        /// <summary>
        /// Only disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion
        #region Public Properties

        /// <summary>
        /// Read when OK refreshes the calculation for this tax period.
        /// </summary>
        public int CurrentTaxPeriodID
        {
            get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.currentTaxPeriodID; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.currentTaxPeriodID = value; } }
        }

        public int CurrentCalculationID
        {
            // The getter is private, so callers can set this value but only the form reads it. It
            // is sent as CalcHeaderID both when loading and when saving.
            private get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.currentCalculationID; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.currentCalculationID = value; } }
        }

        public int CurrentCompanyID
        {
            // Sent as CompanyID when the categories are loaded, and stored in LockInfo.ItemID.
            private get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.currentCompanyID; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.currentCompanyID = value; } }
        }

        public List<int> CurrentIncomeCategories
        {
            // The IDs to pre-check; it must be set before the form loads, because
            // PopulateCompanyIncomeCategories calls Contains on it and a null list throws there.
            private get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.currentIncomeCategories; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.currentIncomeCategories = value; } }
        }

        public bool AllowRoyalty
        {
            // When false, the load handler removes the Royalty column before any rows are added.
            get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.allowRoyalty; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.allowRoyalty = value; } }
        }

        public List<Group> CompanyGroups
        {
            // Searched only when CompanyIsDivision is true, for the single group marked
            // IsTaxPayer.
            get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.companyGroups; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.companyGroups = value; } }
        }

        public bool CompanyIsDivision
        {
            get { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"))) { return this.companyIsDivision; } }
            set { using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "3"), new string[] { "value" }, new object[] { value })) { this.companyIsDivision = value; } }
        }

        #endregion

        #region Constructor

        public SelectIncomeCategories()
        {
            // Exceptions from building the controls are reported at Medium severity rather than
            // thrown, so the constructor always returns an instance.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #region Form Event Handlers

        private void SelectIncomeCategories_Load(object sender, EventArgs e)
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2"), new string[] { "sender", "e" }, new object[] { sender, e }))
            {
                try
                {
                    // The lock context is set before any server call, and btnOK_Click later sends
                    // this same LockInfo with the save request.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = this.CurrentCompanyID;
                    LockInfo.Screen = "CTICs";

                    if (!this.AllowRoyalty)
                    {
                        // Rows still get a Refined/Unrefined subitem when IsRefined has a value;
                        // with this column removed, that fifth value has no column to show in.
                        this.lvIncomeCategories.Columns.Remove(this.colRoyalty);
                    }

                    // Order matters: the categories must be downloaded before the list is
                    // populated.
                    LoadXML();

                    this.PopulateIncomeCategories();
                }
                catch (Exception ex)
                {
                    // Any failure in loading or populating, rethrown by the helpers, lands here;
                    // after the report the dialog closes instead of showing an empty or partial
                    // list.
                    Program.HandleError(ex, Program.Severity.Medium);
                    this.Close();
                }
            }
        }
        #endregion

        #region Helper Methods
        private void LoadXML()
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2")))
            {
                try
                {
                    // The server returns the XML as a string keyed by company and calculation
                    // header, and the string is read through a StringReader into an XPathDocument.
                    var xmlDoc = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("CTC/GetCompanyIncomeCategoryListXML", new Dictionary<string, object> { { "CompanyID", CurrentCompanyID }, { "CalcHeaderID", CurrentCalculationID } })));
                    var nav = xmlDoc.CreateNavigator();
                    // Each node matched by the path "cics/cicl" becomes one CompanyIncomeCategory.
                    ThisIncomeCategories = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(nav, "cics/cicl");
                }
                catch (Exception e)
                {
                    // Rethrows with the original stack, leaving the report to the Load handler's
                    // catch.
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls the PopulateCompanyIncomeCategories method and then the
        /// CheckWhetherIncomeCategoriesShouldBeEditable method to determine
        /// if the editable property of each list of income category should be
        /// set to false.
        /// </summary>
        private void PopulateIncomeCategories()
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2")))
            {
                try
               {
                    this.PopulateCompanyIncomeCategories();
                    // Passing true makes the check show a warning that explains why the list is
                    // locked.
                    this.CheckWhetherIncomeCategoriesShouldBeEditable(true);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks whether all income categories needs to be editable. This method 
        /// checks whether the current company is a division. It 
        /// also checks if the company belong to any tax payer groups.
        /// If the company is a division, the user cannot change category if
        /// the division belongs to a group that is tax payer (IsTaxPayer is set to true)
        /// </summary>
        private void CheckWhetherIncomeCategoriesShouldBeEditable(bool showMessageBoxes = false)
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2"), new string[] { "showMessageBoxes" }, new object[] { showMessageBoxes }))
            {
                try
                {
                    // For a company that is not a division, nothing happens and the list stays
                    // enabled.
                    if (this.CompanyIsDivision)
                   {
                        // SingleOrDefault throws if more than one group is marked IsTaxPayer, and
                        // a null CompanyGroups also throws. Either is caught below, reported, and
                        // the list stays enabled because the step that disables it is never
                        // reached.
                        Group g = this.CompanyGroups.SingleOrDefault(cg => cg.IsTaxPayer);
                        if (g != null)
                        {
                            if (showMessageBoxes)
                            {
                                // The message depends on whether the tax payer group already has a
                                // designated entity: if it has one, the user is told to unmark the
                                // group; if not, to pick one on the Company Groups screen.
                                if (g.DesignatedEntityCompanyID.HasValue)
                                {
                                    XtraMessageBox.Show("You can not edit income categories on a division if the division belongs to a group marked as a Tax Payer.\nKindly unmark the group as a tax payer, which will remove the designated entity in order to be able to edit income categories" + "\nThe Division belongs to the following Tax Payer group:'" + g.Name + "'", "Can't edit income categories on division in a tax payer group", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    XtraMessageBox.Show("Kindly select a designated entity for the group on the Company Groups screen." + "\nThe Division belongs to the following Tax Payer group:'" + g.Name + "'", "Select a designated entity for tax payer group", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            // Disabling the whole list view blocks every checkbox, while OK stays
                            // usable and still saves whatever is checked.
                            this.lvIncomeCategories.Enabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors here are reported without being rethrown, so loading carries on.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Inserts the loaded company income categories into the list view.
        /// </summary>
        private void PopulateCompanyIncomeCategories()
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2")))
            {
                try
                {
                    // Paired with EndUpdate in the finally block so that redrawing resumes even if
                    // building a row throws.
                    this.lvIncomeCategories.BeginUpdate();
                    try
                    {
                        // Clearing first keeps rows from doubling up if the list is filled more
                        // than once.
                        this.lvIncomeCategories.Items.Clear();

                        foreach (CompanyIncomeCategory ici in this.ThisIncomeCategories)
                        {
                            ListViewItem item = new ListViewItem();
                            item.Text = ici.Description;
                            // Subitems are added in the column order Description, Sequence, Mine
                            // Info, Isolated, Royalty; every branch below adds exactly one
                            // subitem, except the IsRefined branch, which adds none when the value
                            // is null.
                            item.SubItems.Add(ici.Sequence.ToString());

                            if (ici.MineType != MineTypeEnum.NonMine)
                            {
                                // For example, MineNumber 3 with IsNewMine true and MineType
                                // Greenfields gives "Mine 3 (New) (G)"; a non-mine category gets
                                // an empty cell.
                                StringBuilder mineInfo = new StringBuilder(string.Format("Mine {0}", ici.MineNumber));
                                if (ici.IsNewMine)
                                {
                                    mineInfo.Append(" (New)");
                                }
                                if (ici.MineType == MineTypeEnum.Greenfields)
                                {
                                    mineInfo.Append(" (G)");
                                }
                                item.SubItems.Add(mineInfo.ToString());
                            }
                            else
                            {
                                item.SubItems.Add(string.Empty);
                            }

                            if (ici.IsIsolated)
                            {
                                item.SubItems.Add("Yes");
                            }
                            else
                            {
                                item.SubItems.Add(string.Empty);
                            }

                            // IsRefined is nullable: true shows "Refined", false shows
                            // "Unrefined", and null leaves the Royalty cell empty.
                            if (ici.IsRefined != null)
                            {
                                if (ici.IsRefined.Value)
                                {
                                    item.SubItems.Add("Refined");
                                }
                                else
                                {
                                    item.SubItems.Add("Unrefined");
                                }
                            }

                            item.Tag = ici;

                            // A linear search of the caller's ID list; any ID that matches no
                            // loaded category is simply ignored.
                            if (this.CurrentIncomeCategories.Contains(ici.ID))
                            {
                                item.Checked = true;
                            }

                            this.lvIncomeCategories.Items.Add(item);
                        }
                    }
                    finally
                    {
                        this.lvIncomeCategories.EndUpdate();
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The OK button's click event handler which applies the income categories
        /// to the CTC.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2"), new string[] { "sender", "e" }, new object[] { sender, e }))
            {
                try
                {
                    List<int> SelectedIncomeCategories = new List<int>();

                    // The selection is rebuilt from the checkboxes, so unchecking a pre-selected
                    // category removes it from the saved set.
                    foreach (ListViewItem item in this.lvIncomeCategories.Items)
                    {
                        if (item.Checked)
                        {
                            // Every row's Tag was set while the list was populated, so the cast
                            // always finds a CompanyIncomeCategory.
                            SelectedIncomeCategories.Add(((CompanyIncomeCategory)item.Tag).ID);
                        }
                    }

                    // Sends the full set of checked IDs, which may be empty, with the lock context
                    // captured at load; the string result is not used.
                    Utils.ServerPostCall<string>("CTC/SetIncomeCategories", new Dictionary<string, object> { { "CalcHeaderID", CurrentCalculationID }, { "CompanyIncomeCategoryIDs", SelectedIncomeCategories }, { "LockInfo", LockInfo } });
                    // Runs only after the save returns, so the refresh for the tax period sees the
                    // new categories.
                    Program.DoCalculationRefresh("TP", this.CurrentTaxPeriodID);

                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                catch (Exception ex)
                {
                    // If the save or the refresh fails, the error is reported and the dialog stays
                    // open with the user's checks intact, so OK can be tried again.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2"), new string[] { "sender", "e" }, new object[] { sender, e }))
            {
                try
                {
                    // The button's DialogResult is Cancel, so the form already closes with that
                    // result; this Close does the same thing explicitly.
                    this.Close();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        #endregion

        #region Form Visual Element Handlers
        protected override void Dispose(bool disposing)
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2"), new string[] { "disposing" }, new object[] { disposing }))
            {
                try
                {
                    // Managed components are released only on an explicit Dispose, not when the
                    // finalizer runs.
                    if (disposing && (this.components != null))
                    {
                        this.components.Dispose();
                    }

                    base.Dispose(disposing);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support; do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (log.TraceEnterExit(new Tuple<string, string>("traceLevel", "2")))
            {
                try
                {
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectIncomeCategories));
                    this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
                    this.btnOK = new DevExpress.XtraEditors.SimpleButton();
                    this.lvIncomeCategories = new System.Windows.Forms.ListView();
                    this.colDescription = new System.Windows.Forms.ColumnHeader();
                    this.colSequence = new System.Windows.Forms.ColumnHeader();
                    this.colMineInfo = new System.Windows.Forms.ColumnHeader();
                    this.colIsolated = new System.Windows.Forms.ColumnHeader();
                    this.colRoyalty = new System.Windows.Forms.ColumnHeader();
                    this.SuspendLayout();
                    // 
                    // btnCancel
                    // 
                    this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                    this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    this.btnCancel.Location = new System.Drawing.Point(379, 338);
                    this.btnCancel.Name = "btnCancel";
                    this.btnCancel.Size = new System.Drawing.Size(75, 23);
                    this.btnCancel.TabIndex = 2;
                    this.btnCancel.Text = "C&ancel";
                    this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
                    // 
                    // btnOK
                    // 
                    this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                    this.btnOK.Location = new System.Drawing.Point(298, 338);
                    this.btnOK.Name = "btnOK";
                    this.btnOK.Size = new System.Drawing.Size(75, 23);
                    this.btnOK.TabIndex = 1;
                    this.btnOK.Text = "&OK";
                    this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
                    // 
                    // lvIncomeCategories
                    // 
                    this.lvIncomeCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                    this.lvIncomeCategories.CheckBoxes = true;
                    this.lvIncomeCategories.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colSequence,
            this.colMineInfo,
            this.colIsolated,
            this.colRoyalty});
                    this.lvIncomeCategories.FullRowSelect = true;
                    this.lvIncomeCategories.GridLines = true;
                    this.lvIncomeCategories.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                    this.lvIncomeCategories.Location = new System.Drawing.Point(12, 12);
                    this.lvIncomeCategories.MultiSelect = false;
                    this.lvIncomeCategories.Name = "lvIncomeCategories";
                    this.lvIncomeCategories.ShowGroups = false;
                    this.lvIncomeCategories.ShowItemToolTips = true;
                    this.lvIncomeCategories.Size = new System.Drawing.Size(444, 320);
                    this.lvIncomeCategories.TabIndex = 0;
                    this.lvIncomeCategories.UseCompatibleStateImageBehavior = false;
                    this.lvIncomeCategories.View = System.Windows.Forms.View.Details;
                    // 
                    // colDescription
                    // 
                    this.colDescription.Text = "Description";
                    this.colDescription.Width = 200;
                    // 
                    // colSequence
                    // 
                    this.colSequence.Text = "Sequence";
                    // 
                    // colMineInfo
                    // 
                    this.colMineInfo.Text = "Mine Info";
                    // 
                    // colIsolated
                    // 
                    this.colIsolated.Text = "Isolated";
                    // 
                    // colRoyalty
                    // 
                    this.colRoyalty.Text = "Royalty";
                    // 
                    // SelectIncomeCategories
                    // 
                    this.AcceptButton = this.btnOK;
                    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.CancelButton = this.btnCancel;
                    this.ClientSize = new System.Drawing.Size(468, 373);
                    this.Controls.Add(this.lvIncomeCategories);
                    this.Controls.Add(this.btnOK);
                    this.Controls.Add(this.btnCancel);
                    this.DoubleBuffered = true;
                    this.MinimizeBox = false;
                    this.Name = "SelectIncomeCategories";
                    this.ShowInTaskbar = false;
                    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    this.Text = "Select Income Categories";
                    this.Load += new System.EventHandler(this.SelectIncomeCategories_Load);
                    this.ResumeLayout(false);

                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        #endregion

        private SimpleButton btnCancel;
        private SimpleButton btnOK;
        private System.Windows.Forms.ListView lvIncomeCategories;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colSequence;
        private System.Windows.Forms.ColumnHeader colMineInfo;
        private System.Windows.Forms.ColumnHeader colIsolated;
        /// <summary>
        /// Removed from the list view's columns at load when AllowRoyalty is false.
        /// </summary>
        private System.Windows.Forms.ColumnHeader colRoyalty;
        #endregion
    }
}
