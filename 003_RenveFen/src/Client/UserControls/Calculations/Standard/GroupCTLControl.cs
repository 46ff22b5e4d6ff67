/*
 * Shows a grid of CTL figures for one group of companies over a date range, with one column per
 * company, and lets the user print or export it, change the company sort order and change the
 * presentation currency. DoRefresh asks the server for the group's XML, parses it into LocalData,
 * copies the parsed objects into private fields, ticks the menu item for the group's sort mode and
 * redraws the grid. CurrentGroupID, StartDate and EndDate must be set before the control loads,
 * because every server call and the missing exchange-rate check read them. Each toolbar action
 * posts its change to the server together with lock info for the group, then reloads everything
 * with DoRefresh. RefreshForm listens for refresh broadcasts and reloads only when a broadcast
 * names this group, one of its companies or CTLs, or the exchange-rate manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Helpers;
using RenveFen.Utilities.Xml;
using Group = RenveFen.Data.Group;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public class GroupCTLControl : ExportableControl
    {
        #region Properties

        private Guid _CurrentLockID = Guid.Empty;
        public Guid CurrentLockID
        {
            get { return _CurrentLockID; }
            set { _CurrentLockID = value; }
        }

        /// <summary>
        /// Group whose CTLs are loaded. It defaults to 0, so it must be assigned before OnLoad runs
        /// DoRefresh.
        /// </summary>
        private int _CurrentGroupID = 0;
        public int CurrentGroupID
        {
            get { return _CurrentGroupID; }
            set { _CurrentGroupID = value; }
        }

        /// <summary>
        /// Start and end of the period sent with every load and passed to the missing exchange-rate
        /// check, the print helpers and the export helpers.
        /// </summary>
        private DateTime _startDate;
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.GroupCTL; }
        }

        #endregion

        #region Internal Objects

        /// <summary>
        /// Filled from LocalData by LoadLists and replaced on every refresh. They are null until
        /// the first load, so Title and the click handlers depend on OnLoad having run first.
        /// </summary>
        private GeneralCalcOptions              ThisCalcOptions;
        private StartDate                       ThisStartDate;
        private EndDate                         ThisEndDate;
        private Group                           ThisGroup;
        private Currency                        ThisRC;
        private List<Company>                   ThisCompanies;
        private List<CurrentCalculation>        ThisCalculations;
        private List<CTL>                       ThisCTLs;
        #endregion  

        #region Initialization

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripDropDownButton btnSort;
        private ToolStripMenuItem alphaSortToolStripMenuItem;
        private ToolStripMenuItem coNumSortToolStripMenuItem;
        private ToolStripMenuItem userSortToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnChangeRC;
        private OneClickEditSpanningDataGridView dgvGCTL;

        /// <summary>
        /// BindToDataGridView must follow InitializeComponent, because the grid is only created
        /// there.
        /// </summary>
        public GroupCTLControl()
            : base()
        {
            InitializeComponent();
            BindToDataGridView(dgvGCTL);
        }

        /// <summary>
        /// Reads ThisCalcOptions, which is only set once LoadLists has run.
        /// </summary>
        public override string Title
        {
            get { return ThisCalcOptions.Title; }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // The data must load before comments are registered, because RegisterGrid is
                // passed ThisCalcOptions, which DoRefresh fills.
                DoRefresh();
                // The "GroupID" and "Window" keys match the keys that RefreshForm looks for in
                // incoming broadcasts.
                _identity = new Dictionary<string, string>
                {
                    { "GroupID", CurrentGroupID.ToString() },
                    { "Window", "GroupCTL" }
                };
                CommentsController.RegisterGrid(this.CalculationID, ThisCalcOptions, dgvGCTL, this.CurrentCalculationType.ToString(), "Template", this.Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Reloading runs in a fixed order: fetch and parse the data, then draw the grid from it,
        /// then let the base class finish its own refresh.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // Each matching test below only sets this flag, so a broadcast that matches on
                // several keys still causes just one DoRefresh.
                var refresh = false;

                // When a broadcast carries no objects, refresh stays false and nothing reloads.
                if (e.Objects != null)
                {
                    string objectValue = string.Empty;

                    if (e.Objects.ContainsKey("Window"))
                    {
                        objectValue = e.Objects["Window"];
                        // If a "Window" key is present and names a window other than these three,
                        // the method returns at once, even if a GroupID or CompanyID in the same
                        // broadcast would match. If the key is absent, objectValue stays empty and
                        // the ID checks still run.
                        if (objectValue != "CTC" && objectValue != "CTL" && objectValue != "ExchangeRateManager")
                        {
                            return;
                        }
                    }
                    // An exchange-rate change forces a reload whatever IDs the broadcast carries.
                    if (objectValue == "ExchangeRateManager")
                    {
                        refresh = true;
                    }

                    if (e.Objects.ContainsKey("GroupID"))
                    {
                        objectValue = e.Objects["GroupID"];

                        // The GroupID value can list several groups. For example, "12,,7" splits
                        // into {"12","7"} because empty entries are dropped, and a control with
                        // CurrentGroupID 7 reloads.
                        var groupIDs = new HashSet<string>(objectValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));

                        if (groupIDs.Contains(CurrentGroupID.ToString()))
                        {
                            refresh = true;
                        }
                    }


                    // A CTLHeaderID matching any loaded CTL, or a CompanyID matching any company
                    // in the group, triggers a reload. The comparisons are plain string equality
                    // against ID.ToString().
                    if (e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("CTLHeaderID"))
                    {
                        if (e.Objects.ContainsKey("CTLHeaderID"))
                        {
                            objectValue = e.Objects["CTLHeaderID"];
                            foreach (var ICompanyCTL in ThisCTLs)
                            {
                                if (objectValue == ICompanyCTL.ID.ToString())
                                {
                                    refresh = true;
                                    break;
                                }
                            }
                        }

                        if (e.Objects.ContainsKey("CompanyID"))
                        {
                            objectValue = e.Objects["CompanyID"];
                            foreach (var ICompany in ThisCompanies)
                            {
                                if (objectValue == ICompany.ID.ToString())
                                {
                                    refresh = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (refresh)
                {
                    // Before reloading, the user may be prompted about missing exchange rates.
                    // Cancelling that prompt closes this window instead of refreshing it.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(this.ScreenId);
                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Fills the base dictionary with the parsed objects under the keys that LoadLists casts
        /// back out. When data is null, only what the base returns is passed on.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var recidoutputs = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                recidoutputs["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
                // Both dates are parsed from the same "dl" element name, each into its own type.
                recidoutputs["StartDate"] = data.ParseAndCreateFromXML<StartDate>("dl");
                recidoutputs["EndDate"] = data.ParseAndCreateFromXML<EndDate>("dl");
                recidoutputs["Group"] = data.ParseAndCreateFromXML<Group>();
                recidoutputs["ReportingCurrency"] = data.ParseAndCreateFromXML<ReportingCurrency>();
                recidoutputs["Companies"] = data.ParseAndCreateListFromXML<Company>("col");
                recidoutputs["Calculations"] = data.ParseAndCreateListFromXML<CurrentCalculation>("ccl");
                recidoutputs["CTLs"] = data.ParseAndCreateListFromXML<CTL>("itll");
            }

            return recidoutputs;
        }

        /// <summary>
        /// An empty map, so no extra print or export options are offered for the group.
        /// </summary>
        protected override object GetGroupPrintExportOptions()
        {
            return new Dictionary<CalculationSelection, string>();
        }

        /// <summary>
        /// Returns 0 when the selector dialog is not confirmed, meaning no calculations were
        /// chosen. Otherwise it returns the selector's choice, where group CBC is only offered if
        /// the calc options allow it.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var alternateCalculations = new GroupCalculationSelector();
            alternateCalculations.AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable;
            if (alternateCalculations.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }

            return alternateCalculations.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            var alternateCalculations = new GroupCalculationSelector();
            alternateCalculations.AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable;
            if (alternateCalculations.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }

            return alternateCalculations.SelectedCalculations;
        }

        /// <summary>
        /// Shared by RefreshForm to decide whether the window may stay open. MaybeShow handles the
        /// GroupCTL type, this group and the period, and only a Cancel result makes this return
        /// false.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            var missingRates = new MissingExchangeRates();
            missingRates.CurrentCalculationType = ERCalculationSelection.GroupCTL;
            missingRates.CurrentGroupID = CurrentGroupID;
            missingRates.CurrentStartDate = this.StartDate;
            missingRates.CurrentEndDate = this.EndDate;

            if (missingRates.MaybeShow(parent) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        private void LoadLists()
        {
            // Sends the group, the period and the user's roles, and receives the whole window's
            // data as one XML string.
            var recidoutputs = Utils.ServerPostCall<string>("Group/GetGroupCTLXML", new Dictionary<string, object>
            {
                { "GroupID",    CurrentGroupID },
                { "StartDate",  StartDate },
                { "EndDate",    EndDate },
                { "Roles",      Program.Roles }
            });

            ParseReceivedXML(recidoutputs);

            // The keys and types here must match those written in ProcessUpdateLocalData. A
            // missing key or a different type fails at this cast.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisStartDate = (StartDate)LocalData["StartDate"];
            ThisEndDate = (EndDate)LocalData["EndDate"];
            ThisGroup = (Group)LocalData["Group"];
            ThisRC = (Currency)LocalData["ReportingCurrency"];
            ThisCompanies = (List<Company>)LocalData["Companies"];
            ThisCalculations = (List<CurrentCalculation>)LocalData["Calculations"];
            ThisCTLs = (List<CTL>)LocalData["CTLs"];

            // Runs after the fields are set, because it reads ThisGroup.SortMode.
            Workflow();
        }

        /// <summary>
        /// Syncs the sort menu ticks with the group's stored sort mode.
        /// </summary>
        private void Workflow()
        {
            tsMain.SuspendLayout();

            try
            {
                // All three ticks are cleared first so that at most one stays checked. A sort mode
                // other than these three leaves none ticked.
                alphaSortToolStripMenuItem.Checked = false;
                coNumSortToolStripMenuItem.Checked = false;
                userSortToolStripMenuItem.Checked = false;

                if (ThisGroup.SortMode == GroupSortMode.Alpha)
                {
                    alphaSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.COID)
                {
                    coNumSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.User)
                {
                    userSortToolStripMenuItem.Checked = true;
                }
            }
            finally
            {
                // The finally block resumes layout even if reading the sort mode throws.
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvGCTL, doRedraw, false);
        }

        /// <summary>
        /// The print and export handlers hand the group and period to base-class helpers. The
        /// "select" variants presumably go through GetSelectPrintCalculations or
        /// GetSelectExportCalculations to pick the calculations.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentGroupCalculation(this.CurrentGroupID,
                    this.StartDate, this.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedGroupCalculations(this.CurrentGroupID,
                    this.StartDate, this.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentGroupCalculation(this.CurrentGroupID,
                    this.StartDate, this.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedGroupCalculations(this.CurrentGroupID,
                    this.StartDate, this.EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// The three sort handlers differ only in the GroupSortMode they send. After the server
        /// stores it, DoRefresh reloads the data, so both the grid order and the menu tick come
        /// from the server's saved state.
        /// </summary>
        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var lockInfo = Utils.CreateLockInfo(Guid.Empty,
                    "Group", this.CurrentGroupID, "GCTL", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object>
                    {
                        { "GroupID", this.CurrentGroupID },
                        { "SortMode", GroupSortMode.Alpha },
                        { "LockInfo", lockInfo }
                    });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var lockInfo = Utils.CreateLockInfo(Guid.Empty,
                    "Group", this.CurrentGroupID, "GCTL", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object>
                    {
                        { "GroupID", this.CurrentGroupID },
                        { "SortMode", GroupSortMode.COID },
                        { "LockInfo", lockInfo }
                    });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var lockInfo = Utils.CreateLockInfo(Guid.Empty,
                    "Group", this.CurrentGroupID, "GCTL", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object>
                    {
                        { "GroupID", this.CurrentGroupID },
                        { "SortMode", GroupSortMode.User },
                        { "LockInfo", lockInfo }
                    });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// The order chosen in the dialog is only sent to the server, and the grid only reloaded,
        /// when the dialog returns OK.
        /// </summary>
        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var frm = new GroupCompanyOrder();
                frm.CurrentGroupID = this.CurrentGroupID;

                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", this.CurrentGroupID, "GCTL", true);

                    Utils.ServerPostCall<string>("Group/SetSortOrder", new Dictionary<string, object>
                    {
                        { "GroupID", this.CurrentGroupID },
                        { "CompanyOrder", frm.CompanyOrder },
                        { "LockInfo", lockInfo }
                    });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Posts the chosen currency as the group's reporting currency and then repeats the missing
        /// exchange-rate check, because the new currency may lack rates for the period. Cancelling
        /// that check closes the window, and otherwise the grid reloads.
        /// </summary>
        private void btnChangeRC_Click(object sender, EventArgs e)
        {
            try
            {
                var frm = new CurrencySelector();

                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    var lockInfo = Utils.CreateLockInfo(Guid.Empty,
                        "Group", this.CurrentGroupID, "GCTL", true);

                    Utils.ServerPostCall<string>("Group/ChangeReportingCurrency", new Dictionary<string, object>
                    {
                        { "GroupID", this.CurrentGroupID},
                        { "CurrencyID", frm.SelectedCurrency.ID},
                        { "LockInfo", lockInfo}
                    });

                    var missingRates = new MissingExchangeRates();
                    missingRates.CurrentCalculationType = ERCalculationSelection.GroupCTL;
                    missingRates.CurrentGroupID = CurrentGroupID;
                    missingRates.CurrentStartDate = this.StartDate;
                    missingRates.CurrentEndDate = this.EndDate;

                    if (missingRates.MaybeShow(this) == DialogResult.Cancel)
                    {
                        Program.MainTCForm.CloseWindowByID(this.ScreenId);
                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void dgvGCTL_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvGCTL);
        }

        /// <summary>
        /// The first two columns hold no company data. From column 2 on, each column maps by
        /// position to one entry in ThisCompanies and ThisCTLs; for example, column 4 gives idx 2,
        /// so the third company and its CTL are used.
        /// </summary>
        private void dgvGCTL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var cont = dgvGCTL.CurrentCell;
                if (cont.ColumnIndex > 1)
                {
                    var idx = cont.ColumnIndex - 2;

                    // The bound check is made against ThisCTLs only, and the same index is then
                    // used for ThisCompanies, so the two lists are read as paired entry by entry.
                    if (ThisCTLs.Count - 1 >= idx)
                    {
                        var ThisCompany = ThisCompanies[idx];
                        var CompanyCTL = ThisCTLs[idx];

                        // Show CTL Form
                        if (CompanyCTL.ID != 0)
                        {
                            // The CTL window opens only for a CTL with a non-zero ID. It receives
                            // the company, the CTL's tax period and the lock ID held by the base
                            // control.
                            Program.MainTCForm.ShowCTL(ThisCompany.ID, CompanyCTL.TaxPeriodID, ThisLock.ID, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
        #endregion

        #region Protected-Public

        /// <summary>
        /// Disposes the designer's component container, if one was created, before the base class
        /// disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the toolbar (print, export, sort and currency buttons) and the grid, and wires
        /// their events to the handlers above. The grid docks to fill the space left below the
        /// toolbar, allows no adding or deleting of rows by the user, and selects single cells.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupCTLControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            tsMain = new ToolStrip();
            btnPrint = new ToolStripSplitButton();
            selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
            btnExport = new ToolStripSplitButton();
            selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            btnSort = new ToolStripDropDownButton();
            alphaSortToolStripMenuItem = new ToolStripMenuItem();
            coNumSortToolStripMenuItem = new ToolStripMenuItem();
            userSortToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            setCompanyOrderToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            btnChangeRC = new ToolStripButton();
            dgvGCTL = new OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            ((ISupportInitialize)dgvGCTL).BeginInit();
            SuspendLayout();
            //
            // tsMain
            //
            tsMain.Items.AddRange(new ToolStripItem[] { btnPrint, btnExport, toolStripSeparator2, btnSort, toolStripSeparator1, btnChangeRC });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(944, 25);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            //
            // btnPrint
            //
            btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnPrint.DropDownItems.AddRange(new ToolStripItem[] { selectPrintCalculationsToolStripMenuItem });
            btnPrint.Image = (System.Drawing.Image)resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new System.Drawing.Size(57, 22);
            btnPrint.Text = "&Print...";
            btnPrint.ButtonClick += btnPrint_ButtonClick;
            //
            // selectPrintCalculationsToolStripMenuItem
            //
            selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            selectPrintCalculationsToolStripMenuItem.Click += selectPrintCalculationsToolStripMenuItem_Click;
            //
            // btnExport
            //
            btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnExport.DropDownItems.AddRange(new ToolStripItem[] { selectCalculationsToolStripMenuItem });
            btnExport.Image = (System.Drawing.Image)resources.GetObject("btnExport.Image");
            btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(65, 22);
            btnExport.Text = "Export...";
            btnExport.ToolTipText = "Export...";
            btnExport.ButtonClick += btnExport_ButtonClick;
            //
            // selectCalculationsToolStripMenuItem
            //
            selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
            selectCalculationsToolStripMenuItem.Click += selectCalculationsToolStripMenuItem_Click;
            //
            // toolStripSeparator2
            //
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            //
            // btnSort
            //
            btnSort.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnSort.DropDownItems.AddRange(new ToolStripItem[] { alphaSortToolStripMenuItem, coNumSortToolStripMenuItem, userSortToolStripMenuItem, toolStripMenuItem2, setCompanyOrderToolStripMenuItem });
            btnSort.Image = (System.Drawing.Image)resources.GetObject("btnSort.Image");
            btnSort.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSort.Name = "btnSort";
            btnSort.Size = new System.Drawing.Size(50, 22);
            btnSort.Text = "So&rt...";
            //
            // alphaSortToolStripMenuItem
            //
            alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
            alphaSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            alphaSortToolStripMenuItem.Text = "&Alphabetically";
            alphaSortToolStripMenuItem.Click += alphaSortToolStripMenuItem_Click;
            //
            // coNumSortToolStripMenuItem
            //
            coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
            coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            coNumSortToolStripMenuItem.Text = "&Company Reference";
            coNumSortToolStripMenuItem.Click += coNumSortToolStripMenuItem_Click;
            //
            // userSortToolStripMenuItem
            //
            userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
            userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            userSortToolStripMenuItem.Text = "&User-Defined";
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
            setCompanyOrderToolStripMenuItem.Text = "Set Company Order...";
            setCompanyOrderToolStripMenuItem.Click += setCompanyOrderToolStripMenuItem_Click;
            //
            // toolStripSeparator1
            //
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            //
            // btnChangeRC
            //
            btnChangeRC.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnChangeRC.Image = (System.Drawing.Image)resources.GetObject("btnChangeRC.Image");
            btnChangeRC.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnChangeRC.Name = "btnChangeRC";
            btnChangeRC.Size = new System.Drawing.Size(167, 22);
            btnChangeRC.Text = "&Change Presentation Currency...";
            btnChangeRC.Click += btnChangeRC_Click;
            //
            // dgvGCTL
            //
            dgvGCTL.AllowUserToAddRows = false;
            dgvGCTL.AllowUserToDeleteRows = false;
            dgvGCTL.ColumnHeadersHeight = 15;
            dgvGCTL.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgvGCTL.DefaultCellStyle = dataGridViewCellStyle1;
            dgvGCTL.Dock = DockStyle.Fill;
            dgvGCTL.Location = new System.Drawing.Point(0, 25);
            dgvGCTL.Name = "dgvGCTL";
            dgvGCTL.RowHeadersWidth = 21;
            dgvGCTL.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvGCTL.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgvGCTL.Size = new System.Drawing.Size(944, 561);
            dgvGCTL.TabIndex = 1;
            dgvGCTL.CellDoubleClick += dgvGCTL_CellDoubleClick;
            dgvGCTL.SelectionChanged += dgvGCTL_SelectionChanged;
            //
            // GroupCTLControl
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dgvGCTL);
            Controls.Add(tsMain);
            Name = "GroupCTLControl";
            Size = new System.Drawing.Size(944, 586);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(dgvGCTL, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ((ISupportInitialize)dgvGCTL).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        #endregion
    }
}
