/*
 * Shows one company's currency history in a grid and lets the user change, initialise, toggle the
 * hyperinflationary status of, edit or delete its entries through server calls. On load, LockInfo
 * is filled and DoRefresh runs: LoadLists fetches the company's currency XML, takes the Lock from
 * LocalData and sets the toolbar by role, then PopulateGrid draws the rows. ProcessRowLocalData
 * parses each row's XML into CompanyCurrency and AddDelete objects kept in the row's LocalData.
 * The selection, delete and double-click handlers read those objects back. Each action shows a
 * dialog, posts to a Company endpoint with LockInfo, then calls Program.DoRefresh with a tagged
 * RefreshData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// Inherits LockInfo, LocalData, ThisLock, _identity, DrawGrid and ParseReceivedXML from
    /// GridBaseForm, since none of them is declared in this class.
    /// </summary>
    public class CompanyCurrency : RenveFen.Client.Forms.Base.GridBaseForm
    {
        /// <summary>
        /// Backing store for CurrentCompanyID; it stays 0 unless a caller sets the property.
        /// </summary>
        private int _currentCompanyID;

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel panel1;
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvCompanyCurrency;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripDropDownButton btnChangeCurrency;
        private System.Windows.Forms.ToolStripMenuItem localCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem functionalCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem initialToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem initialLocalCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem initialFunctionalCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HIStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HILocalCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HIFunctionalCurrencyToolStripMenuItem;

        /// <summary>
        /// Must be set before the form loads, because Load copies it into LockInfo.ItemID and
        /// _identity, and every server call sends it as CompanyID.
        /// </summary>
        public int CurrentCompanyID { get { return _currentCompanyID; } set { _currentCompanyID = value; } }

        public CompanyCurrency()
        {
            InitializeComponent();
        }

        private void CompanyCurrency_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock's type, item and screen are set before DoRefresh; LoadLists then adds
                // LockID, so later calls carry a complete LockInfo.
                LockInfo.CalculationType = @"Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = @"CmpCurr";

                DoRefresh();
                
                // Built only after DoRefresh succeeds; if the refresh throws, control jumps to the
                // catch and _identity is not replaced.
                _identity = new Dictionary<string, string>();
                _identity.Add(@"CompanyID", CurrentCompanyID.ToString());
                _identity.Add(@"Window", "CompanyCurrency");
            }
            catch (Exception ex)
            {
                // Load errors go to the shared handler rather than propagating, so the form can
                // still open with an empty or partial grid.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// LoadLists runs first so LocalData, ThisLock and the toolbar state are current before the
        /// grid is redrawn from scratch.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
        }

        /// <summary>
        /// For each row, the base dictionary is extended with parsed objects under the keys
        /// "CompanyCurrency" and "AddDelete", which the handlers below look up. When data is null,
        /// only the base entries are returned.
        /// </summary>
        protected override Dictionary<string, Object> ProcessRowLocalData(Int32 rowIndex, XPathNavigator data)
        {
            var rData = base.ProcessRowLocalData(rowIndex, data);
            if (data != null)
            {
                rData[@"CompanyCurrency"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.CompanyCurrency>(data, null);
                rData[@"AddDelete"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.AddDelete>(data, null);
            }

            return rData;
        }

        private void LoadLists()
        {
            // The server response is parsed into LocalData, replacing what the grid will draw
            // from.
            ParseReceivedXML(Utils.ServerPostCall<string>(@"Company/GetCompanyCurrencyXML", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID } }));

            // The explicit cast throws if the "Lock" entry holds a non-null object of another
            // type; the exception reaches whichever caller's catch is active.
            ThisLock = (RenveFen.Data.Lock)LocalData[@"Lock"];
            // Copying the ID into LockInfo lets every later post identify the lock obtained for
            // this load.
            LockInfo.LockID = ThisLock.ID;

            Workflow();
        }

        /// <summary>
        /// Both toolbar items are hidden first and shown again only for the "System Administrator"
        /// role. Delete stays disabled after this, because its Enabled state is driven by the grid
        /// selection.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout is suspended while visibility changes, and the finally block resumes it
                // even if the role check throws.
                tsMain.SuspendLayout();

                btnChangeCurrency.Visible = false;
                btnDelete.Visible = false;

                if (Program.Roles.Contains(@"System Administrator"))
                {
                    btnChangeCurrency.Visible = true;
                    btnChangeCurrency.Enabled = true;
                    btnDelete.Visible = true;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// With doRedraw true, the selection is cleared and Delete is disabled after drawing. A
        /// previously selected row therefore cannot leave Delete enabled until SelectionChanged
        /// sees a deletable row.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvCompanyCurrency, doRedraw);

            if (doRedraw)
            {
                foreach (DataGridViewRow row in dgvCompanyCurrency.SelectedRows)
                {
                    row.Selected = false;
                }
                
                btnDelete.Enabled = false;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void localCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The current row must carry a populated CompanyCurrency even though its data is
                // not sent; otherwise the thrown message reaches HandleError and no dialog opens.
                RenveFen.Data.Grid.Row row = dgvCompanyCurrency.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                RenveFen.Data.CompanyCurrency item = null;
                if (row.LocalData.ContainsKey(@"CompanyCurrency")) item = row.LocalData[@"CompanyCurrency"] as RenveFen.Data.CompanyCurrency;
                if ((item == null) || (!item.IsPopulated)) throw new Exception(@"Missing item data!");

                ChangeLocalCurrency cdlg = new ChangeLocalCurrency();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    // ChangeLocal true marks a local-currency change; the spot rate from the
                    // dialog is sent with the currency and date.
                    Utils.ServerPostCall<string>(@"Company/ChangeCompanyCurrency", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", true }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"EffectiveDate", cdlg.SelectedDate }, { @"SpotRate", cdlg.SpotRate }, { @"LockInfo", LockInfo } });
                    // The grid is refreshed through the application-wide refresh, tagged with the
                    // action name.
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ChangeLocal") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void functionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the local change, this handler does not check the current row; it posts
                // ChangeLocal false with SpotRate fixed at 0.
                ChangeCurrency cdlg = new ChangeCurrency();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>(@"Company/ChangeCompanyCurrency", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", false }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"EffectiveDate", cdlg.SelectedDate }, { @"SpotRate", 0 }, { @"LockInfo", LockInfo } });
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ChangeFunctional") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void initialLocalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Initial changes send only the currency, with no effective date or spot rate.
                CurrencySelector cdlg = new CurrencySelector();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>(@"Company/ChangeInitialCompanyCurrency", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", true }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"LockInfo", LockInfo } });
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ChangeInitialLocal") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void initialFunctionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same as the initial local change, except that ChangeLocal is false.
                CurrencySelector cdlg = new CurrencySelector();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>(@"Company/ChangeInitialCompanyCurrency", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", false }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"LockInfo", LockInfo } });
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ChangeInitialFunctional") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void HILocalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The toggle sends only a date and the local/functional flag; the server endpoint
                // name indicates it flips the hyperinflationary state from that date.
                DateSelector cdlg = new DateSelector();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>(@"Company/ToggleCompanyCurrencyHI", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", true }, { @"EffectiveDate", cdlg.SelectedDate }, { @"LockInfo", LockInfo } });
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ToggleHILocal") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void HIFunctionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same as the local toggle with ChangeLocal false.
                DateSelector cdlg = new DateSelector();
                if (cdlg.ShowDialog(this) == DialogResult.OK)
                {
                    Utils.ServerPostCall<string>(@"Company/ToggleCompanyCurrencyHI", new Dictionary<string, object> { { @"CompanyID", CurrentCompanyID }, { @"ChangeLocal", false }, { @"EffectiveDate", cdlg.SelectedDate }, { @"LockInfo", LockInfo } });
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-ToggleHIFunctional") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Confirmation comes before any row lookup; answering No returns without touching
                // the server.
                if (XtraMessageBox.Show("Delete selected change?", "Delete Change?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                RenveFen.Data.Grid.Row row = dgvCompanyCurrency.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                RenveFen.Data.CompanyCurrency item = null;
                if (row.LocalData.ContainsKey(@"CompanyCurrency")) item = row.LocalData[@"CompanyCurrency"] as RenveFen.Data.CompanyCurrency;
                // A row without a populated CompanyCurrency returns silently here, whereas the
                // edit handlers throw in the same case.
                if ((item == null) || (!item.IsPopulated)) return;

                // Only the entry's ID and LockInfo are sent; the company is implied by the entry.
                Utils.ServerPostCall<string>(@"Company/DeleteCompanyCurrency", new Dictionary<string, object> { { @"CompanyCurrencyID", item.ID }, { @"LockInfo", LockInfo } });
                Program.DoRefresh(new RefreshData(@"CompanyCurrency-Delete") { @"REFRESH" });
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Skipped while the grid is redrawing, since PopulateGrid sets Delete's state afterwards.
        /// </summary>
        private void dgvCompanyCurrency_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (!dgvCompanyCurrency.Redrawing)
                {
                    // Delete is disabled first and re-enabled only when the selected row's
                    // AddDelete is populated and its Delete flag is true. For example, a row whose
                    // AddDelete has Delete false leaves the button disabled.
                    btnDelete.Enabled = false;

                    if (dgvCompanyCurrency.CurrentRow.Selected)
                    {
                        RenveFen.Data.Grid.Row row = dgvCompanyCurrency.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                        AddDelete addDelete = null;
                        if (row.LocalData.ContainsKey(@"AddDelete")) addDelete = row.LocalData[@"AddDelete"] as AddDelete;
                        if ( (addDelete != null) && (addDelete.IsPopulated) && (addDelete.Delete) ) btnDelete.Enabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Picks an editor from the row's entry. A Sequence below 3 (for example 0, 1 or 2) gets a
        /// currency-only selector. Otherwise, an entry with ChangeHI gets a date selector, and any
        /// other entry gets a currency-change dialog.
        /// </summary>
        private void dgvCompanyCurrency_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                RenveFen.Data.Grid.Row row = dgvCompanyCurrency.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                RenveFen.Data.CompanyCurrency item = null;
                if (row.LocalData.ContainsKey(@"CompanyCurrency")) item = row.LocalData[@"CompanyCurrency"] as RenveFen.Data.CompanyCurrency;
                if ((item == null) || (!item.IsPopulated)) throw new Exception(@"Missing item data!");

                if (item.Sequence < 3)
                {
                    CurrencySelector cdlg = new CurrencySelector();
                    if (cdlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Initial entries are updated with an empty EffectiveDate string, because
                        // the selector supplies no date.
                        Utils.ServerPostCall<string>(@"Company/UpdateCompanyCurrency", new Dictionary<string, object> { { @"CompanyCurrencyID", item.ID }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"EffectiveDate", string.Empty }, { @"LockInfo", LockInfo } });
                        Program.DoRefresh(new RefreshData(@"CompanyCurrency-UpdateInitial") { @"REFRESH" });
                    }
                }
                else if (item.ChangeHI == true)
                {
                    DateSelector cdlg = new DateSelector();
                    // With the invariant culture, the "/" separator stays a slash, so the
                    // prefilled date reads year/month/day; when StartDate is absent, EndDate is
                    // used instead.
                    if (item.StartDate.HasValue) cdlg.SelectedDate = item.StartDate.Value.ToString(@"yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                    else cdlg.SelectedDate = item.EndDate.Value.ToString(@"yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);

                    if (cdlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // For a hyperinflationary entry, only the date changes; the entry's own
                        // CurrencyID is sent back unchanged.
                        Utils.ServerPostCall<string>(@"Company/UpdateCompanyCurrency", new Dictionary<string, object> { { @"CompanyCurrencyID", item.ID }, { @"CurrencyID", item.CurrencyID }, { @"EffectiveDate", cdlg.SelectedDate }, { @"LockInfo", LockInfo } });
                        Program.DoRefresh(new RefreshData(@"CompanyCurrency-UpdateHI") { @"REFRESH" });
                    }
                }
                else
                {
                    // A local-currency entry with a start date opens the local dialog, prefilled
                    // with that date and any stored spot rate. All other entries use the
                    // functional dialog, which sends a spot rate of 0.
                    if ((item.ChangeLC) && (item.StartDate.HasValue))
                    {
                        ChangeLocalCurrency cdlg = new ChangeLocalCurrency();
                        if (item.StartDate.HasValue) cdlg.SelectedDate = item.StartDate.Value.ToString(@"yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                        if (item.SpotRate.HasValue) cdlg.SpotRate = item.SpotRate.Value;

                        if (cdlg.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<string>(@"Company/UpdateCompanyCurrency", new Dictionary<string, object> { { @"CompanyCurrencyID", item.ID }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"EffectiveDate", cdlg.SelectedDate }, { @"SpotRate", cdlg.SpotRate }, { @"LockInfo", LockInfo } });
                        }
                    }
                    else
                    {
                        ChangeCurrency cdlg = new ChangeCurrency();
                        if (item.StartDate.HasValue) cdlg.SelectedDate = item.StartDate.Value.ToString(@"yyyy/MM/dd");

                        if (cdlg.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<string>(@"Company/UpdateCompanyCurrency", new Dictionary<string, object> { { @"CompanyCurrencyID", item.ID }, { @"CurrencyID", cdlg.SelectedCurrency.ID }, { @"EffectiveDate", cdlg.SelectedDate }, { @"SpotRate", 0 }, { @"LockInfo", LockInfo } });
                        }
                    }

                    // This refresh sits outside both inner dialogs, so it runs whether the dialog
                    // returned OK or was cancelled.
                    Program.DoRefresh(new RefreshData(@"CompanyCurrency-Update") { @"REFRESH" });
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Disposes the designer container when present, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Close is both the accept and the cancel button, so Enter and Escape
        /// both close the form. Delete starts disabled. The grid is read-only with single, full-row
        /// selection, which SelectionChanged relies on when it checks CurrentRow.Selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgvCompanyCurrency = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnChangeCurrency = new System.Windows.Forms.ToolStripDropDownButton();
            this.localCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.functionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.initialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.initialLocalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.initialFunctionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HIStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HILocalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HIFunctionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCompanyCurrency)).BeginInit();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(336, 294);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.dgvCompanyCurrency);
            this.panel1.Controls.Add(this.tsMain);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(403, 276);
            this.panel1.TabIndex = 3;
            // 
            // dgvCompanyCurrency
            // 
            this.dgvCompanyCurrency.AllowUserToAddRows = false;
            this.dgvCompanyCurrency.AllowUserToDeleteRows = false;
            this.dgvCompanyCurrency.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCompanyCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCompanyCurrency.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvCompanyCurrency.Location = new System.Drawing.Point(0, 25);
            this.dgvCompanyCurrency.MultiSelect = false;
            this.dgvCompanyCurrency.Name = "dgvCompanyCurrency";
            this.dgvCompanyCurrency.ReadOnly = true;
            this.dgvCompanyCurrency.RowHeadersVisible = false;
            this.dgvCompanyCurrency.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvCompanyCurrency.ShowCellErrors = false;
            this.dgvCompanyCurrency.Size = new System.Drawing.Size(403, 251);
            this.dgvCompanyCurrency.TabIndex = 2;
            this.dgvCompanyCurrency.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCompanyCurrency_CellDoubleClick);
            this.dgvCompanyCurrency.SelectionChanged += new System.EventHandler(this.dgvCompanyCurrency_SelectionChanged);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnChangeCurrency,
            this.btnDelete});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(403, 25);
            this.tsMain.TabIndex = 1;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnChangeCurrency
            // 
            this.btnChangeCurrency.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnChangeCurrency.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localCurrencyToolStripMenuItem,
            this.functionalCurrencyToolStripMenuItem,
            this.initialToolStripMenuItem,
            this.HIStatusToolStripMenuItem});
            this.btnChangeCurrency.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChangeCurrency.Name = "btnChangeCurrency";
            this.btnChangeCurrency.Size = new System.Drawing.Size(57, 22);
            this.btnChangeCurrency.Text = "Change";
            // 
            // localCurrencyToolStripMenuItem
            // 
            this.localCurrencyToolStripMenuItem.Name = "localCurrencyToolStripMenuItem";
            this.localCurrencyToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.localCurrencyToolStripMenuItem.Text = "Local Currency...";
            this.localCurrencyToolStripMenuItem.Click += new System.EventHandler(this.localCurrencyToolStripMenuItem_Click);
            // 
            // functionalCurrencyToolStripMenuItem
            // 
            this.functionalCurrencyToolStripMenuItem.Name = "functionalCurrencyToolStripMenuItem";
            this.functionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.functionalCurrencyToolStripMenuItem.Text = "Functional Currency...";
            this.functionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.functionalCurrencyToolStripMenuItem_Click);
            // 
            // initialToolStripMenuItem
            // 
            this.initialToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.initialLocalCurrencyToolStripMenuItem,
            this.initialFunctionalCurrencyToolStripMenuItem});
            this.initialToolStripMenuItem.Name = "initialToolStripMenuItem";
            this.initialToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.initialToolStripMenuItem.Text = "Initial";
            // 
            // initialLocalCurrencyToolStripMenuItem
            // 
            this.initialLocalCurrencyToolStripMenuItem.Name = "initialLocalCurrencyToolStripMenuItem";
            this.initialLocalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.initialLocalCurrencyToolStripMenuItem.Text = "Local Currency...";
            this.initialLocalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.initialLocalCurrencyToolStripMenuItem_Click);
            // 
            // initialFunctionalCurrencyToolStripMenuItem
            // 
            this.initialFunctionalCurrencyToolStripMenuItem.Name = "initialFunctionalCurrencyToolStripMenuItem";
            this.initialFunctionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.initialFunctionalCurrencyToolStripMenuItem.Text = "Functional Currency...";
            this.initialFunctionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.initialFunctionalCurrencyToolStripMenuItem_Click);
            // 
            // HIStatusToolStripMenuItem
            // 
            this.HIStatusToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HILocalCurrencyToolStripMenuItem,
            this.HIFunctionalCurrencyToolStripMenuItem});
            this.HIStatusToolStripMenuItem.Name = "HIStatusToolStripMenuItem";
            this.HIStatusToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.HIStatusToolStripMenuItem.Text = "Hyperinflationary Status";
            // 
            // HILocalCurrencyToolStripMenuItem
            // 
            this.HILocalCurrencyToolStripMenuItem.Name = "HILocalCurrencyToolStripMenuItem";
            this.HILocalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.HILocalCurrencyToolStripMenuItem.Text = "Local Currency...";
            this.HILocalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.HILocalCurrencyToolStripMenuItem_Click);
            // 
            // HIFunctionalCurrencyToolStripMenuItem
            // 
            this.HIFunctionalCurrencyToolStripMenuItem.Name = "HIFunctionalCurrencyToolStripMenuItem";
            this.HIFunctionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.HIFunctionalCurrencyToolStripMenuItem.Text = "Functional Currency...";
            this.HIFunctionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.HIFunctionalCurrencyToolStripMenuItem_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // CompanyCurrency
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(427, 329);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompanyCurrency";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Currency History";
            this.Load += new System.EventHandler(this.CompanyCurrency_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCompanyCurrency)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
