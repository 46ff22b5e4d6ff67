/*
 * Shows a combined calculation grid for one group and tax period. It posts the group and period
 * IDs to the server, parses the returned XML into typed fields and draws the grid from them. Each
 * toolbar action (sort mode, company order, presentation currency, detail toggle) posts a change
 * to the server and then calls DoRefresh, which fetches the data again and redraws. The Current*
 * properties must be set before the control loads, because OnLoad's first refresh sends them in
 * the request. A keyboard shortcut reloads with an extra workbook and shows it in a spreadsheet
 * viewer, and double-clicking a company column opens that company's own calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using Column = RenveFen.Data.Grid.Column;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using DevExpress.Spreadsheet;
using Color = System.Drawing.Color;


namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// Grid window for the combined calculation of a group. It relies on the ExportableControl base
    /// for XML parsing into LocalData, grid drawing, print, export and comments.
    /// </summary>
    public class CombCTCControl : ExportableControl
    {
        #region Data Members

        /// <summary>
        /// Identity of the window. The owner sets these through the public properties, and the
        /// server request, the bring-to-front match and the exchange-rate check all read them.
        /// </summary>
        private System.Guid currentLockID;
        private Int32 currentGroupID;
        private Int32 currentTaxPeriodID;
        private DateTime currentStartDate;
        private DateTime currentEndDate;

        /// <summary>
        /// Filled by LoadLists from LocalData on every refresh and null until the first one, so
        /// Title and Workflow only work after OnLoad has run DoRefresh.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions = null;
        private StartDate ThisStartDate = null;
        private EndDate ThisEndDate = null;
        private Data.Group ThisGroup = null;
        private Currency ThisRC = null;
        private List<Company> ThisCompanies = null;
        private List<CurrentCalculation> ThisCalculations = null;

        /// <summary>
        /// LoadLists assigns this on every reload, so it holds a workbook only if the last response
        /// carried one.
        /// </summary>
        private Data.Workbook capexBreakdowns = null; // only to be used with the Excel backdoor.

        /// <summary>
        /// Toggled by the Mapped Item Details menu item. It is sent as ShowDetail in each request
        /// and is part of the print and export options text.
        /// </summary>
        private bool _showDetail = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripButton btnExport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripDropDownButton btnSort;
        private System.Windows.Forms.ToolStripMenuItem alphaSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem coNumSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnChangeRC;
        private OneClickEditSpanningDataGridView dgvGCTC;
        private System.Windows.Forms.ToolStripDropDownButton btnShow;
        private System.Windows.Forms.ToolStripMenuItem mappedItemDetailsToolStripMenuItem;

        #endregion

        #region Public Properties

        public System.Guid CurrentLockID
        {
            get => currentLockID;
            set => currentLockID = value;
        }

        public Int32 CurrentGroupID
        {
            get => currentGroupID;
            set => currentGroupID = value;
        }

        public Int32 CurrentTaxPeriodID
        {
            get => currentTaxPeriodID;
            set => currentTaxPeriodID = value;
        }

        public DateTime CurrentStartDate
        {
            get => currentStartDate;
            set => currentStartDate = value;
        }

        public DateTime CurrentEndDate
        {
            get => currentEndDate;
            set => currentEndDate = value;
        }

        /// <summary>
        /// Fixed to Combined_CTC and passed by name to CommentsController when the grid is
        /// registered.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.Combined_CTC;

        #endregion

        #region Constructors

        /// <summary>
        /// Binding the grid to the base class lets the inherited DrawGrid, SetNumOp and export code
        /// work on dgvGCTC.
        /// </summary>
        public CombCTCControl()
        {
            InitializeComponent();

            BindToDataGridView(dgvGCTC);
        }

        #endregion

        /// <summary>
        /// Reads ThisCalcOptions, so it has a value only after the first LoadLists.
        /// </summary>
        public override string Title => ThisCalcOptions.Title;

        /// <summary>
        /// DoRefresh runs first so that ThisCalcOptions and the grid columns exist before
        /// RegisterGrid uses them. Any exception is reported at medium severity and not rethrown,
        /// so a failed load leaves the control open.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                DoRefresh();
                _identity = new Dictionary<string, string>
                {
                    { "GroupID", CurrentGroupID.ToString() },
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "CombinedCTC" }
                };

                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvGCTC, CurrentCalculationType.ToString(), @"Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        #region Public Methods

        /// <summary>
        /// Fetches and parses the server data, redraws the grid in full, then lets the base class
        /// finish its own refresh.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        /// <summary>
        /// Only the exact Ctrl+Alt+F8 combination is taken; every other key goes to the base
        /// handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.F8 | Keys.Control | Keys.Alt))
            {
                DoRefreshWithCapexBreakdowns();
                return true; // suppress default handling
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Same sequence as DoRefresh, but it asks the server to include the workbook. The viewer
        /// opens only when the response carried one.
        /// </summary>
        public void DoRefreshWithCapexBreakdowns()
        {
            // Reload lists, repopulate grid, then show capex breakdown if available
            capexBreakdowns = null;
            LoadLists(returnCapexBreakdowns: true);
            PopulateGrid(true);
            base.DoRefresh();

            if (capexBreakdowns != null)
            {
                // Enable the secret back door to get capex breakdowns.
                var viewer = new SpreadsheetViewer();
                // OriginalFile holds the workbook as Base64 text. The decoded bytes are loaded
                // into a DevExpress workbook and shown in a modal dialog, which blocks until the
                // user closes it.
                var fileBytes = Convert.FromBase64String(capexBreakdowns.OriginalFile);

                var workbook = new DevExpress.Spreadsheet.Workbook();
                workbook.LoadDocument(fileBytes);
                viewer.DisplayWorkbook("Capex Breakdowns", workbook);

                viewer.ShowDialog();
            }
        }

        /// <summary>
        /// Matches when the base class already accepts the request, or when the request names
        /// CombinedCTC with the same group ID and end date. Errors are reported and give false
        /// unless the base already said true.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool canBringToFront = base.CanBringToFront(matchList);
            try
            {
                // The end date is compared as its round-trip "O" string, so the caller must format
                // it the same way; any difference in ticks or DateTimeKind makes the strings
                // differ and the window will not match.
                if (!canBringToFront && 
                    matchList != null &&
                    matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CombinedCTC" &&
                    matchList.ContainsKey("GroupID") && matchList["GroupID"] == CurrentGroupID.ToString() &&
                    matchList.ContainsKey("TaxPeriodEndDate") && matchList["TaxPeriodEndDate"] == CurrentEndDate.ToString("O"))
                {
                    canBringToFront = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return canBringToFront;
        }

        /// <summary>
        /// A null Objects map never triggers a refresh. A map naming a different Window is ignored,
        /// and a map carrying SELECTED-CALCID-CHANGED is skipped.
        /// </summary>
        protected override void RefreshForm(Object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                bool doRefresh = false;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("Window") && e.Objects["Window"] != "CTC")
                        return;

                    if (!e.Objects.ContainsKey("SELECTED-CALCID-CHANGED"))
                        doRefresh = true;
                }
                if (doRefresh)
                {
                    // Before reloading, the exchange-rate check runs; if the user cancels it, the
                    // window is closed instead of refreshed.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Puts each parsed object under the key that LoadLists casts, so a key renamed here must
        /// also be renamed there. Null data returns the base result unchanged.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> received = base.ProcessUpdateLocalData(data);

            if (data == null)
                return received;

            received["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            received["StartDate"] = data.ParseAndCreateFromXML<StartDate>("dl");
            received["EndDate"] = data.ParseAndCreateFromXML<EndDate>("dl");
            received["Group"] = data.ParseAndCreateFromXML<Data.Group>();
            received["ReportingCurrency"] = data.ParseAndCreateFromXML<Data.ReportingCurrency>();
            received["Companies"] = data.ParseAndCreateListFromXML<Company>("col");
            received["Calculations"] = data.ParseAndCreateListFromXML<CurrentCalculation>("ccl");

            return received;
        }

        /// <summary>
        /// Stores the company and calculation for each grid column; the double-click handler reads
        /// them back from the column's LocalData.
        /// </summary>
        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            Dictionary<string, object> received = base.ProcessColumnLocalData(colIndex, data);

            if (data == null)
                return received;

            received["Company"] = data.ParseAndCreateFromXML<Company>();
            received["CurrentCalculation"] = data.ParseAndCreateFromXML<CurrentCalculation>();

            return received;
        }

        /// <summary>
        /// Encodes the tax period and detail flag as one pipe-separated string; for period 42 with
        /// detail on the text is "42|True".
        /// </summary>
        protected override object GetGroupPrintExportOptions()
        {
            string text = $@"{CurrentTaxPeriodID}|{_showDetail.ToString()}";

            return new Dictionary<CalculationSelection, String> { { CalculationSelection.Combined_CTC, text } };
        }

        /// <summary>
        /// Underscores in the calculation type become spaces; group "North", type value
        /// "Combined_CTC" and period "FY" give "North - Combined CTC - FY.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            string fileName = $@"{ThisGroup.Name} - {ThisCalculationType.Value.Replace(@"_", @" ")} - {ThisTaxPeriod.Description}.xlsx";

            return fileName;
        }

        /// <summary>
        /// Returns false only when the missing exchange rates dialog ends with Cancel; MaybeShow
        /// decides itself whether anything is shown.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates mex = new MissingExchangeRates();
            mex.CurrentCalculationType = ERCalculationSelection.Combined_CTC;
            mex.CurrentGroupID = CurrentGroupID;
            mex.CurrentStartDate = CurrentStartDate;
            mex.CurrentEndDate = CurrentEndDate;
            if (mex.MaybeShow(parent) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The casts below expect ParseReceivedXML to have filled LocalData with the keys written
        /// in ProcessUpdateLocalData, and a missing key throws. Workflow must come last because it
        /// reads ThisGroup.
        /// </summary>
        private void LoadLists(Boolean returnCapexBreakdowns = false)
        {
            ParseReceivedXML(Client.Helpers.Utils.ServerPostCall<String>("Group/GetCombinedCTCXML", new Dictionary<string, object>
            {
                { "GroupID", CurrentGroupID },
                { "TaxPeriodID", CurrentTaxPeriodID },
                { "ShowDetail", _showDetail },
                { "ReturnCapexBreakdowns", returnCapexBreakdowns }
            }));

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisStartDate = (StartDate)LocalData["StartDate"];
            ThisEndDate = (EndDate)LocalData["EndDate"];
            ThisGroup = (Data.Group)LocalData["Group"];
            ThisRC = (Currency)LocalData["ReportingCurrency"];
            ThisCompanies = (List<Company>)LocalData["Companies"];
            ThisCalculations = (List<CurrentCalculation>)LocalData["Calculations"];
            capexBreakdowns = (Data.Workbook)LocalData["Workbook"]; // capexBreakdowns can be null, that's ok.

            // Work-flow Section
            Workflow();
        }

        /// <summary>
        /// Syncs the toolbar with the loaded group. All three sort ticks are cleared first, so
        /// after a refresh only the current mode is ticked, and an unknown mode leaves none ticked.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                alphaSortToolStripMenuItem.Checked = false;
                coNumSortToolStripMenuItem.Checked = false;
                userSortToolStripMenuItem.Checked = false;

                if (ThisGroup.SortMode == GroupSortMode.Alpha)
                    alphaSortToolStripMenuItem.Checked = true;
                else if (ThisGroup.SortMode == GroupSortMode.CoNum)
                    coNumSortToolStripMenuItem.Checked = true;
                else if (ThisGroup.SortMode == GroupSortMode.User)
                    userSortToolStripMenuItem.Checked = true;

                // Set Company Order is enabled for any of the Reviewer, Preparer or Approver roles
                // and stays disabled otherwise.
                setCompanyOrderToolStripMenuItem.Enabled = false;
                if (Program.Roles.Contains("Reviewer"))
                    setCompanyOrderToolStripMenuItem.Enabled = true;

                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                    setCompanyOrderToolStripMenuItem.Enabled = true;
            }
            finally
            {
                // Resuming layout in finally keeps the toolbar from staying suspended if a role or
                // group lookup throws.
                tsMain.ResumeLayout();
            }
        }


        /// <summary>
        /// Always passes false as the last DrawGrid argument; doRedraw is passed through unchanged.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvGCTC, doRedraw, false);
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Uses the base class's ThisTaxPeriod dates, not CurrentStartDate and
                // CurrentEndDate.
                PrintCurrentGroupCalculation(CurrentGroupID, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentGroupCalculation(CurrentGroupID, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        /// <summary>
        /// The menu item's check state is the source of truth: it is flipped first, then copied
        /// into _showDetail before the reload sends it.
        /// </summary>
        private void mappedItemDetailsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                mappedItemDetailsToolStripMenuItem.Checked = !mappedItemDetailsToolStripMenuItem.Checked;
                _showDetail = mappedItemDetailsToolStripMenuItem.Checked;

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Posts the new sort mode with a group lock built for this window, then reloads so
        /// Workflow ticks the mode the server now reports. The two handlers below differ only in
        /// the mode sent.
        /// </summary>
        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Client.Helpers.Utils.CreateLockInfo(new System.Guid(), "Group", CurrentGroupID, "CCTC", true);
                Client.Helpers.Utils.ServerPostCall<String>("Group/ChangeSortMode", new Dictionary<string, object>
                {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.Alpha },
                    { "LockInfo", li },
                });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Client.Helpers.Utils.CreateLockInfo(new System.Guid(), "Group", CurrentGroupID, "CCTC", true);
                Client.Helpers.Utils.ServerPostCall<String>("Group/ChangeSortMode", new Dictionary<string, object>
                {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.CoNum },
                    { "LockInfo", li },
                });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo li = Client.Helpers.Utils.CreateLockInfo(new System.Guid(), "Group", CurrentGroupID, "CCTC", true);
                Client.Helpers.Utils.ServerPostCall<String>("Group/ChangeSortMode", new Dictionary<string, object>
                {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.User },
                    { "LockInfo", li },
                });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Nothing is sent unless the dialog returns OK. The order chosen in the dialog is posted
        /// under the same kind of group lock, and then the grid reloads.
        /// </summary>
        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GroupCompanyOrder gco = new GroupCompanyOrder();
                gco.CurrentGroupID = CurrentGroupID;
                if (gco.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo li = Client.Helpers.Utils.CreateLockInfo(new System.Guid(), "Group", CurrentGroupID, "CCTC", true);
                    Client.Helpers.Utils.ServerPostCall<String>("Group/SetSortOrder", new Dictionary<string, object>
                    {
                        { "GroupID", CurrentGroupID },
                        { "CompanyOrder", gco.CompanyOrder },
                        { "LockInfo", li },
                    });
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Once the new currency is posted, exchange rates are checked for the period. Cancelling
        /// that dialog closes the window rather than showing figures with rates missing.
        /// </summary>
        private void btnChangeRC_Click(object sender, EventArgs e)
        {
            try
            {
                CurrencySelector cs = new CurrencySelector();
                if (cs.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo li = Client.Helpers.Utils.CreateLockInfo(new System.Guid(), "Group", CurrentGroupID, "CCTC", true);
                    Client.Helpers.Utils.ServerPostCall<String>("Group/ChangeReportingCurrency", new Dictionary<string, object>
                    {
                        { "GroupID", CurrentGroupID },
                        { "CurrencyID", cs.SelectedCurrency.ID },
                        { "LockInfo", li },
                    });
                    MissingExchangeRates mex = new MissingExchangeRates();
                    mex.CurrentCalculationType = ERCalculationSelection.Combined_CTC;
                    mex.CurrentGroupID = CurrentGroupID;
                    mex.CurrentStartDate = CurrentStartDate;
                    mex.CurrentEndDate = CurrentEndDate;
                    if (mex.MaybeShow(this) == DialogResult.Cancel)
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    else
                        DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Recomputes the base class's numeric summary for whatever cells are now selected.
        /// </summary>
        private void dgvGCTC_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvGCTC);
        }

        /// <summary>
        /// Works from CurrentCell, not the event's row and column. The first two columns never open
        /// anything, and a calculation opens only when both the column's company and its
        /// calculation are present and populated.
        /// </summary>
        private void dgvGCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewCell cell = dgvGCTC.CurrentCell;
                if (cell.ColumnIndex > 1)
                {
                    Column col = Grid.Columns[cell.ColumnIndex];
                    Company comp = null;
                    if (col.LocalData.ContainsKey("Company"))
                        comp = col.LocalData["Company"] as Company;
                    if (comp != null && comp.IsPopulated)
                    {
                        CurrentCalculation calc = null;
                        if (col.LocalData.ContainsKey("CurrentCalculation"))
                            calc = col.LocalData["CurrentCalculation"] as CurrentCalculation;

                        if (calc != null && calc.IsPopulated)
                            Program.MainTCForm.ShowCTC(comp.ID, calc.ID, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer container and its components before the base control.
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
        /// Designer layout for the toolbar and the grid. The grid is placed at child index 0 after
        /// the toolbar, so its Fill docking takes the space left below the toolbar.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CombCTCControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            tsMain = new System.Windows.Forms.ToolStrip();
            btnPrint = new System.Windows.Forms.ToolStripButton();
            btnExport = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            btnShow = new System.Windows.Forms.ToolStripDropDownButton();
            mappedItemDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnSort = new System.Windows.Forms.ToolStripDropDownButton();
            alphaSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            coNumSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            userSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            setCompanyOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            btnChangeRC = new System.Windows.Forms.ToolStripButton();
            dgvGCTC = new OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvGCTC).BeginInit();
            SuspendLayout();
            // 
            // tsMain
            // 
            tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btnPrint, btnExport, toolStripSeparator2, btnShow, btnSort, toolStripSeparator1, btnChangeRC });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(1155, 25);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            // 
            // btnPrint
            // 
            btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnPrint.Image = (System.Drawing.Image)resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new System.Drawing.Size(45, 22);
            btnPrint.Text = @"&Print...";
            btnPrint.Click += btnPrint_ButtonClick;
            // 
            // btnExport
            // 
            btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnExport.Image = (System.Drawing.Image)resources.GetObject("btnExport.Image");
            btnExport.ImageTransparentColor = Color.Magenta;
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(53, 22);
            btnExport.Text = @"Export...";
            btnExport.ToolTipText = @"Export...";
            btnExport.Click += btnExport_ButtonClick;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnShow
            // 
            btnShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mappedItemDetailsToolStripMenuItem });
            btnShow.Image = (System.Drawing.Image)resources.GetObject("btnShow.Image");
            btnShow.ImageTransparentColor = Color.Magenta;
            btnShow.Name = "btnShow";
            btnShow.Size = new System.Drawing.Size(58, 22);
            btnShow.Text = @"&Show...";
            // 
            // mappedItemDetailsToolStripMenuItem
            // 
            mappedItemDetailsToolStripMenuItem.Name = "mappedItemDetailsToolStripMenuItem";
            mappedItemDetailsToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            mappedItemDetailsToolStripMenuItem.Text = @"Mapped Item Details";
            mappedItemDetailsToolStripMenuItem.Click += mappedItemDetailsToolStripMenuItem_Click;
            // 
            // btnSort
            // 
            btnSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { alphaSortToolStripMenuItem, coNumSortToolStripMenuItem, userSortToolStripMenuItem, toolStripMenuItem2, setCompanyOrderToolStripMenuItem });
            btnSort.Image = (System.Drawing.Image)resources.GetObject("btnSort.Image");
            btnSort.ImageTransparentColor = Color.Magenta;
            btnSort.Name = "btnSort";
            btnSort.Size = new System.Drawing.Size(50, 22);
            btnSort.Text = @"So&rt...";
            // 
            // alphaSortToolStripMenuItem
            // 
            alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
            alphaSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            alphaSortToolStripMenuItem.Text = @"&Alphabetically";
            alphaSortToolStripMenuItem.Click += alphaSortToolStripMenuItem_Click;
            // 
            // coNumSortToolStripMenuItem
            // 
            coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
            coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            coNumSortToolStripMenuItem.Text = @"&Company Reference";
            coNumSortToolStripMenuItem.Click += coNumSortToolStripMenuItem_Click;
            // 
            // userSortToolStripMenuItem
            // 
            userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
            userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            userSortToolStripMenuItem.Text = @"&User-Defined";
            userSortToolStripMenuItem.Click += userSortToolStripMenuItem_Click;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // setCompanyOrderToolStripMenuItem
            // 
            setCompanyOrderToolStripMenuItem.Name = "setCompanyOrderToolStripMenuItem";
            setCompanyOrderToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            setCompanyOrderToolStripMenuItem.Text = @"Set Company Order...";
            setCompanyOrderToolStripMenuItem.Click += setCompanyOrderToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnChangeRC
            // 
            btnChangeRC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnChangeRC.Image = (System.Drawing.Image)resources.GetObject("btnChangeRC.Image");
            btnChangeRC.ImageTransparentColor = Color.Magenta;
            btnChangeRC.Name = "btnChangeRC";
            btnChangeRC.Size = new System.Drawing.Size(167, 22);
            btnChangeRC.Text = @"&Change Presentation Currency...";
            btnChangeRC.Click += btnChangeRC_Click;
            // 
            // dgvGCTC
            // 
            dgvGCTC.AllowUserToAddRows = false;
            dgvGCTC.AllowUserToDeleteRows = false;
            dgvGCTC.ColumnHeadersHeight = 15;
            dgvGCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            dgvGCTC.DefaultCellStyle = dataGridViewCellStyle1;
            dgvGCTC.Dock = System.Windows.Forms.DockStyle.Fill;
            dgvGCTC.Location = new System.Drawing.Point(0, 25);
            dgvGCTC.Name = "dgvGCTC";
            dgvGCTC.RowHeadersWidth = 21;
            dgvGCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvGCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            dgvGCTC.Size = new System.Drawing.Size(1155, 614);
            dgvGCTC.TabIndex = 1;
            dgvGCTC.CellDoubleClick += dgvGCTC_CellDoubleClick;
            dgvGCTC.SelectionChanged += dgvGCTC_SelectionChanged;
            // 
            // CombCTCControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(dgvGCTC);
            Controls.Add(tsMain);
            Name = "CombCTCControl";
            Size = new System.Drawing.Size(1155, 639);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(dgvGCTC, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvGCTC).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
