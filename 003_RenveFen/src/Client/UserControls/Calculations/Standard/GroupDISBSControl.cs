/*
 * Shows a group's DISBS figures in a grid, with a toolbar for printing, exporting, display
 * options, sorting and changing the presentation currency. DoRefresh drives every reload:
 * LoadLists posts the group ID, period dates and the three display flags to the server, parses the
 * returned XML into LocalData, copies the entries into typed fields and re-syncs the toolbar, then
 * PopulateGrid redraws. CurrentGroupID, StartDate and EndDate must be set before the control
 * loads, because OnLoad runs the first refresh. Most edit handlers post a change to the server and
 * then call DoRefresh, so the menu state comes back from the server and is not set locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;

// Type-Specific
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;
using System.Xml.XPath;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GroupDISBSControl : ExportableControl
    {

        #region Variables

        private Guid _currentLockID;
        public Guid CurrentLockID
        {
            get => _currentLockID;
            set => _currentLockID = value;
        }

        /// <summary>
        /// Group whose data is loaded; it is sent with every server call and matched against
        /// GroupID lists in refresh messages.
        /// </summary>
        private int _currentGroupID;
        public int CurrentGroupID
        {
            get => _currentGroupID;
            set => _currentGroupID = value;
        }

        /// <summary>
        /// Period start sent to the server and to the missing exchange rate check; it must be set
        /// before OnLoad.
        /// </summary>
        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;
            set => _startDate = value;
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get => _endDate;
            set => _endDate = value;
        }


        /// <summary>
        /// Filled by LoadLists; it is null until the first DoRefresh, so Title and the print
        /// selectors need a completed load.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;

        private StartDate ThisStartDate;

        private EndDate ThisEndDate;

        /// <summary>
        /// Group as last returned by the server; the foreign tax and starting rate handlers change
        /// it in place and post the whole object back.
        /// </summary>
        private Group ThisGroup;

        /// <summary>
        /// Read from the LocalData entry that ProcessUpdateLocalData fills with a parsed
        /// ReportingCurrency and cast here to Currency.
        /// </summary>
        private Currency ThisRC;

        /// <summary>
        /// Companies, calculations and DISBS rows are read in step by index in
        /// dgvGDISBS_CellDoubleClick, so the same position in each list is taken to describe the
        /// same company.
        /// </summary>
        private List<Company> ThisCompanies;

        private List<CurrentCalculation> ThisCalculations;

        private List<DISBS> ThisDISBSs;

        /// <summary>
        /// Display flags sent to the server in LoadLists and packed into the print/export options;
        /// they live only in this control and start as false and the default DISBSType.
        /// </summary>
        private bool _showSplit;
        private bool _showDetail;
        private DISBSType _disbsType;


        #endregion Variables

        #region Constructors

        public GroupDISBSControl()
        {
            // The grid exists only after InitializeComponent, so binding it to the base export
            // support has to come after.
            InitializeComponent();

            BindToDataGridView(dgvGDISBS);
        }

        #endregion Constructors

        #region RefreshForm Handlers

        /// <summary>
        /// Comes from the loaded calc options, so it needs LoadLists to have run first.
        /// </summary>
        public override String Title => ThisCalcOptions.Title;

        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.DISBS;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // DoRefresh comes first because RegisterGrid below reads ThisCalcOptions, which is
                // null until LoadLists has run.
                DoRefresh();

                // Identifies this window to the inherited code as the GroupDISBS window of this
                // group.
                _identity = new Dictionary<string, string>() { { "GroupID", CurrentGroupID.ToString() }, { "Window", "GroupDISBS" } };

                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvGDISBS, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Reloads data from the server, redraws the grid, then lets the base class finish its own
        /// refresh; toolbar handlers call this after each change.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();

            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <summary>
        /// Reacts to change notifications from other windows and reloads only when one of them
        /// touches this group's data. A message with an unlisted "Window" value is dropped at once.
        /// A listed one goes on to the ID checks. A message without a "Window" key also goes on to
        /// the ID checks.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool refreshNeeded = false;

                if (e.Objects != null)
                {
                    string data = string.Empty;

                    if (e.Objects.ContainsKey("Window"))
                    {
                        data = e.Objects["Window"];

                        // Only these source windows can affect the figures here; any other named
                        // window returns without a refresh.
                        switch (e.Objects["Window"])
                        {
                            case "CTC":
                            case "DTC":
                            case "DTCJournalEditor":
                            case "DTCOB":
                            case "CTL":
                            case "DISBSMapping":
                            case "DISBSSplitMapping":
                            case "ExchangeRateManager":
                                break;
                            default:
                                return;
                        }
                    }

                    // Exchange rate changes refresh regardless of IDs; data still holds the window
                    // name here because no ID key has been read yet.
                    if (data == "ExchangeRateManager")
                    {
                        refreshNeeded = true;
                    }

                    if (e.Objects.ContainsKey("GroupID"))
                    {
                        data = e.Objects["GroupID"];

                        // GroupID may list several groups separated by commas, e.g. "3,7,12"; with
                        // CurrentGroupID 7 the set contains "7" and a refresh follows, while empty
                        // entries such as in "3,,7" are dropped.
                        HashSet<string> refreshGroupIDs = new HashSet<string>(data.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));

                        if (refreshGroupIDs.Contains(CurrentGroupID.ToString()))
                        {
                            refreshNeeded = true;
                        }
                    }

                    if ((e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("DISBSHeaderID")))
                    {
                        if (e.Objects.ContainsKey("DISBSHeaderID"))
                        {
                            data = e.Objects["DISBSHeaderID"];

                            // The ID is compared as text, so it must match t.ID.ToString()
                            // exactly; the first matching DISBS row is enough.
                            foreach (DISBS t in ThisDISBSs)
                            {
                                if (data == t.ID.ToString())
                                {
                                    refreshNeeded = true;

                                    break;
                                }
                            }
                        }

                        if (e.Objects.ContainsKey("CompanyID"))
                        {
                            data = e.Objects["CompanyID"];

                            foreach (Company t in ThisCompanies)
                            {
                                if (data == t.ID.ToString())
                                {
                                    refreshNeeded = true;

                                    break;
                                }
                            }
                        }
                    }
                }

                if (refreshNeeded)
                {
                    // Before reloading, the missing exchange rate check runs; if the user cancels
                    // it, this window is closed instead of refreshed.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);

                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Turns the server XML into the LocalData entries that LoadLists reads back by the same
        /// keys; with null data only the base entries are returned, and LoadLists casts whatever
        /// those keys hold.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

            if (data == null)
            {
                return localData;
            }

            localData["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            // Start and end dates are read under the same "dl" element name.
            localData["StartDate"] = data.ParseAndCreateFromXML<StartDate>("dl");
            localData["EndDate"] = data.ParseAndCreateFromXML<EndDate>("dl");
            localData["Group"] = data.ParseAndCreateFromXML<Group>();
            localData["ReportingCurrency"] = data.ParseAndCreateFromXML<ReportingCurrency>();
            localData["Companies"] = data.ParseAndCreateListFromXML<Company>("col");
            localData["Calculations"] = data.ParseAndCreateListFromXML<CurrentCalculation>("ccl");
            localData["DISBSs"] = data.ParseAndCreateListFromXML<DISBS>("disbsl");

            return localData;
        }

        /// <summary>
        /// Packs the three display flags into one pipe-separated string under the DISBS key, e.g.
        /// split on, detail off, normal type gives "True|False|Normal", so group printing and
        /// exporting use the same view as the grid.
        /// </summary>
        protected override object GetGroupPrintExportOptions()
        {
            string options = _showSplit.ToString() + "|" + _showDetail.ToString() + "|" + _disbsType.ToString();
            Dictionary<CalculationSelection, string> group = new Dictionary<CalculationSelection, string>()
            {
                { CalculationSelection.DISBS, options}
            };
            return group;

        }

        /// <summary>
        /// Shows the group calculation picker, offering group CBC only when the calc options allow
        /// it; cancelling returns 0, meaning no calculations.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            GroupCalculationSelector selector = new GroupCalculationSelector { AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable };
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }
            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Same picker as for printing, used by the export path.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            GroupCalculationSelector selector = new GroupCalculationSelector { AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable };
            if (selector.ShowDialog(this) != DialogResult.OK)
            {
                return 0;
            }
            return selector.SelectedCalculations;
        }

        #endregion RefreshForm Handlers

        #region Methods
        /// <summary>
        /// Runs the missing exchange rate dialog for this group and period; returns false only when
        /// the user cancels it, so callers can close the window.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates frm = new MissingExchangeRates()
            {
                CurrentCalculationType = ERCalculationSelection.Calculations,
                CurrentGroupID = CurrentGroupID,
                CurrentStartDate = StartDate,
                CurrentEndDate = EndDate
            };

            if (frm.MaybeShow(parent) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load lists
        /// </summary>
        private void LoadLists()
        {
            // The display flags travel with the request, so any change to _showSplit, _showDetail
            // or _disbsType has effect only after this call runs again.
            string xmlSource = Utils.ServerPostCall<string>("Group/GetGroupDISBSXML", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "StartDate", StartDate }, { "EndDate", EndDate }, { "ShowSplit", _showSplit }, { "ShowDetail", _showDetail }, { "DISBSType", _disbsType } });

            // ParseReceivedXML has to run before the casts below, since they read the LocalData it
            // builds.
            ParseReceivedXML(xmlSource);

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisStartDate = (StartDate)LocalData["StartDate"];
            ThisEndDate = (EndDate)LocalData["EndDate"];
            ThisGroup = (Group)LocalData["Group"];
            ThisRC = (Currency)LocalData["ReportingCurrency"];
            ThisCompanies = (List<Company>)LocalData["Companies"];
            ThisCalculations = (List<CurrentCalculation>)LocalData["Calculations"];
            ThisDISBSs = (List<DISBS>)LocalData["DISBSs"];
            // Syncs the toolbar with the freshly loaded group before the grid is drawn.
            Workflow();
        }

        /// <summary>
        /// Updates the toolbar from ThisGroup inside a suspended layout, so the menu shows the
        /// server state after each reload. All three sort items are cleared first, and then at most
        /// one is checked; a sort mode other than the three listed leaves none checked.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                foreignTaxToolStripMenuItem.Checked = ThisGroup.ForeignCompanyTax;
                alphaSortToolStripMenuItem.Checked = false;
                coNumSortToolStripMenuItem.Checked = false;
                userSortToolStripMenuItem.Checked = false;
                if (ThisGroup.SortMode == GroupSortMode.Alpha)
                {
                    alphaSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.CoNum)
                {
                    coNumSortToolStripMenuItem.Checked = true;
                }
                else if (ThisGroup.SortMode == GroupSortMode.User)
                {
                    userSortToolStripMenuItem.Checked = true;
                }

                string format = "Use Starting Tax Rate ({0}%)";


                // Shows the group's starting rate in the menu text, formatted with the inherited
                // PercentageFormat.
                usingStartingTaxRateToolStripMenuItem.Text = string.Format(format, ThisGroup.StartingRate.ToString(PercentageFormat));
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }


        /// <summary>
        /// Populate grid
        /// </summary>
        /// <param name="doRedraw">Redraw after?</param>
        private void PopulateGrid(bool doRedraw)
        {
            // Drawing is left to the inherited DrawGrid, which is given the grid and the redraw
            // flag.
            DrawGrid(this.dgvGDISBS, doRedraw);
        }

        #endregion Methods

        #region Events


        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Split view is a local display flag; toggling it reloads from the server with the new
        /// value.
        /// </summary>
        private void splitCTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                splitCTToolStripMenuItem.Checked = !splitCTToolStripMenuItem.Checked;
                _showSplit = splitCTToolStripMenuItem.Checked;
                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }
        
        private void mappedItemDetailsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                mappedItemDetailsToolStripMenuItem.Checked = !mappedItemDetailsToolStripMenuItem.Checked;
                _showDetail= mappedItemDetailsToolStripMenuItem.Checked;
                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// The check mark and ThisGroup are changed first, then the whole group is posted back and
        /// reloaded so the menu reflects what the server stored.
        /// </summary>
        private void foreignTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreignTaxToolStripMenuItem.Checked = !foreignTaxToolStripMenuItem.Checked;
                ThisGroup.ForeignCompanyTax = foreignTaxToolStripMenuItem.Checked;
                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                Utils.ServerPostCall<string>("Group/UpdateGroup", new Dictionary<string, dynamic> { { "Group", ThisGroup }, { "LockInfo", lockInfo } });

                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The two check boxes choose one of four DISBS types: percentage with starting rate gives
        /// PercentageWithStartingRate, percentage alone gives Percentage, starting rate alone gives
        /// StartingRate, and neither gives Normal. usingStartingTaxRateToolStripMenuItem_Click
        /// applies the same table, so the two handlers must stay in step.
        /// </summary>
        private void asPercentageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                asPercentageToolStripMenuItem.Checked = !asPercentageToolStripMenuItem.Checked;
                if (asPercentageToolStripMenuItem.Checked)
                {
                    if (usingStartingTaxRateToolStripMenuItem.Checked)
                    {
                        _disbsType = DISBSType.PercentageWithStartingRate;
                    }
                    else
                    {
                        _disbsType = DISBSType.Percentage;
                    }

                }
                else
                {
                    if (usingStartingTaxRateToolStripMenuItem.Checked)
                    {
                        _disbsType = DISBSType.StartingRate;
                    }
                    else
                    {
                        _disbsType = DISBSType.Normal;
                    }
                }
                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// Mirror of the percentage handler: toggles the starting rate box, then picks the type
        /// from both boxes with the same four-way table.
        /// </summary>
        private void usingStartingTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                usingStartingTaxRateToolStripMenuItem.Checked = !usingStartingTaxRateToolStripMenuItem.Checked;

                if (usingStartingTaxRateToolStripMenuItem.Checked)
                {
                    if (asPercentageToolStripMenuItem.Checked)
                    {
                        _disbsType = DISBSType.PercentageWithStartingRate;
                    }
                    else
                    {
                        _disbsType = DISBSType.StartingRate;
                    }

                }
                else
                {
                    if (asPercentageToolStripMenuItem.Checked)
                    {
                        _disbsType = DISBSType.Percentage;
                    }
                    else
                    {
                        _disbsType = DISBSType.Normal;
                    }
                }
                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Edits the starting rate in a dialog and posts the whole group only when the dialog
        /// returns OK; the reload then rewrites the menu text with the new rate. No exception
        /// handler wraps this handler.
        /// </summary>
        private void setStartingTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GroupTaxRate selector = new GroupTaxRate { Rate = ThisGroup.StartingRate };
            if (selector.ShowDialog(this) == DialogResult.OK)
            {
                ThisGroup.StartingRate = selector.Rate;
                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                Utils.ServerPostCall<string>("Group/UpdateGroup", new Dictionary<string, dynamic> { { "Group", ThisGroup }, { "LockInfo", lockInfo } });
                DoRefresh();

            }
        }

        /// <summary>
        /// Sort mode is changed on the server only; the check marks follow when Workflow runs
        /// during the reload.
        /// </summary>
        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.Alpha }, { "LockInfo", lockInfo } });

                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.CoNum }, { "LockInfo", lockInfo } });

                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "SortMode", GroupSortMode.User }, { "LockInfo", lockInfo } });

                this.DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The company order dialog supplies the new order, which is posted only when the dialog
        /// returns OK, then the grid reloads in that order.
        /// </summary>
        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GroupCompanyOrder selector = new GroupCompanyOrder { CurrentGroupID = CurrentGroupID };
                if (selector.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                    Utils.ServerPostCall<string>("Group/SetSortOrder", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "CompanyOrder", selector.CompanyOrder }, { "LockInfo", lockInfo } });

                    this.DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Posts the new presentation currency first, then re-runs the missing exchange rate check
        /// for the new currency; cancelling that check closes the window instead of reloading.
        /// </summary>
        private void btnChangeRC_Click(object sender, EventArgs e)
        {
            try
            {
                CurrencySelector selector = new CurrencySelector();
                if (selector.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GDISBS", true);

                    Utils.ServerPostCall<string>("Group/ChangeReportingCurrency", new Dictionary<string, dynamic> { { "GroupID", CurrentGroupID }, { "CurrencyID", selector.SelectedCurrency.ID }, { "LockInfo", lockInfo } });

                    MissingExchangeRates missingRates = new MissingExchangeRates()
                    {
                        CurrentCalculationType = ERCalculationSelection.Calculations,
                        CurrentGroupID = CurrentGroupID,
                        CurrentStartDate = StartDate,
                        CurrentEndDate = EndDate
                    };

                    if (missingRates.MaybeShow(this) == DialogResult.Cancel)
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);

                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// Each selection change passes the grid to the inherited SetNumOp.
        /// </summary>
        private void dgvGDISBS_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(this.dgvGDISBS);
        }

        /// <summary>
        /// Opens the DISBS screen for the company behind the double-clicked column. The first two
        /// columns carry no company, so column index 2 maps to list index 0; e.g. column 4 gives
        /// index 2, which opens that company only if at least three DISBS rows exist and the row's
        /// ID is not 0.
        /// </summary>
        private void dgvGDISBS_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var cell = this.dgvGDISBS.CurrentCell;
                if (cell.ColumnIndex > 1)
                {
                    var coI = cell.ColumnIndex - 2;
                    // Only the DISBS list length is checked; the companies and calculations lists
                    // are indexed at the same position.
                    if ((this.ThisDISBSs.Count - 1) >= coI)
                    {
                        var company = this.ThisCompanies[coI];
                        var ct = this.ThisCalculations[coI];
                        var _DISBSs = this.ThisDISBSs[coI];
                        if (_DISBSs.ID != 0)
                        {
                            // A DISBS ID of 0 skips this call, so no screen opens for that column.
                            Program.MainTCForm.ShowDISBS(company.ID, _DISBSs.TaxPeriodID, Guid.Empty, false);
                        }
                    }
                }
             }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
            }
        }

        #endregion Events
    }
}
