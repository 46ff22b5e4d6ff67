/*
 * Shows one group's DDT figures for a start and end date in a grid, and lets the user switch
 * between report views, change the company sort order and change the presentation currency. The
 * data comes from the server as XML. DoRefresh calls LoadLists, which posts the group, the dates
 * and the selected view, parses the reply through ProcessUpdateLocalData into LocalData, and
 * copies the entries into typed fields. It then calls Workflow to sync the sort menu, and
 * PopulateGrid redraws the grid. Every menu action either changes the view field _ddtType or posts
 * a change to the server, then calls DoRefresh so that the grid is rebuilt from fresh data.
 * RefreshForm listens for refresh broadcasts and reloads only when a message concerns this group,
 * its companies or its DDTs.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;

using RenveFen.Client.Helpers.GridView;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;

using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;

using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Managers;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// Callers must set CurrentGroupID, StartDate and EndDate before the control loads, because
    /// OnLoad fetches data with them at once.
    /// </summary>
    public class GroupDDTControl : ExportableControl
    {
        #region Internal Attributes

        private Guid _currentLockID;
        private int _currentGroupID;
        private DateTime _startDate;
        private DateTime _endDate;

        /// <summary>
        /// These fields are replaced as a whole on every LoadLists call, from the LocalData entries
        /// that ProcessUpdateLocalData creates; they are null until the first refresh.
        /// </summary>
        private GeneralCalcOptions _thisCalcOptions;
        private StartDate _thisStartDate;
        private EndDate _thisEndDate;
        private Group _thisGroup;
        private Currency _thisRC;
        /// <summary>
        /// The double-click handler reads _thisCompanies, _thisCalculations and _thisDDTs at the
        /// same index, so it relies on the three lists being in matching order, one entry per
        /// company column.
        /// </summary>
        private List<Company> _thisCompanies;
        private List<CurrentCalculation> _thisCalculations;
        private List<DDT> _thisDDTs;

        /// <summary>
        /// The starting value matches the "Total Valuation Allowance" menu item, which the designer
        /// creates already checked. The value is sent to the server in LoadLists, decides what a
        /// grid double-click opens, and is passed on to print and export.
        /// </summary>
        DDTType _ddtType = DDTType.ValuationAllowanceByCompany;

        #endregion // Internal Attributes

        #region Public Properties
        public Guid CurrentLockID
        {
            get { return _currentLockID; }
            set { _currentLockID = value; }
        }

        /// <summary>
        /// Key for every server call this control makes, for the refresh filter in RefreshForm, and
        /// for the identity registered in OnLoad.
        /// </summary>
        public int CurrentGroupID
        {
            get { return _currentGroupID; }
            set { _currentGroupID = value; }
        }

        /// <summary>
        /// Sent to the server in LoadLists, to the missing-exchange-rate check, and to the print
        /// and export calls.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        #endregion // Public Properties

        #region POL Properties
        /// <summary>
        /// Tells the base control which calculation this screen shows; the value is also passed as
        /// the type name when the grid is registered for comments.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.GroupDDT; }
        }
        #endregion // POL Properties

        public GroupDDTControl()
        {
            InitializeComponent();
            // Hands the grid to the base control, which later renders it through DrawGrid and
            // reads selections through SetNumOp.
            BindToDataGridView(dgvGDDT);
        }

        #region UserControl Interface   

        public override string Title
        {
            // Reads _thisCalcOptions, so the title is available only after LoadLists has run at
            // least once.
            get { return _thisCalcOptions.Title; }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // The data must be loaded first, because the RegisterGrid call below passes
                // _thisCalcOptions, which is null until LoadLists has run.
                DoRefresh();

                // The identity pairs the group ID with a window name, in the same key style that
                // RefreshForm reads from incoming refresh messages.
                _identity = new Dictionary<string, string>
                {
                    {"GroupID", CurrentGroupID.ToString()},
                    {"Window", "GroupDDT"}
                };

                var id = CalculationID;
                var customColors = _thisCalcOptions;
                var grid = dgvGDDT;
                var typeFormated = CurrentCalculationType.ToString();
                Helpers.Comments.CommentsController.RegisterGrid(id, customColors, grid, typeFormated, "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Load failures go to the program's error handler rather than propagating to the
                // caller.
                Program.HandleError(ex);
            }
        }

        public override void DoRefresh()
        {
            // The order matters: the server data and the LocalData fields must be in place before
            // the grid is drawn, and the base refresh runs last.
            LoadLists();

            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <summary>
        /// A refresh happens only when some key in the message matches this screen. A Window key
        /// from an unlisted window ends the check early, ExchangeRateManager always matches, and
        /// GroupID, DDTHeaderID and CompanyID must match loaded data. A message with no Objects is
        /// ignored.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // only refresh if it's been requested
                bool doRefresh = false;
                if (e.Objects != null)
                {
                    string window = string.Empty;
                    // When the Window key is missing, window stays empty and the group, company
                    // and DDT checks below still run. When the key is present but names any other
                    // window, the method returns before those checks run.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        if (window != "DTCOB" &&
                            window != "DTC" &&
                            window != "DTCJournalEditor" &&
                            window != "DTCMapping" &&
                            window != "DDTMapping" &&
                            window != "ExchangeRateManager")
                            return;
                    }

                    if (window == "ExchangeRateManager")
                        doRefresh = true;

                    if (e.Objects.ContainsKey("GroupID"))
                    {
                        window = e.Objects["GroupID"];
                        // GroupID may hold a comma-separated list of IDs. For example, "4,12" with
                        // CurrentGroupID 12 gives the set {4, 12}, and the match triggers a
                        // refresh. Matching is exact on whole strings, so "120" does not match 12.
                        HashSet<string> hSet = new HashSet<string>(window.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                        if (hSet.Contains(CurrentGroupID.ToString()))
                            doRefresh = true;
                    }

                    // IDs arrive as strings and are compared with the string form of each loaded
                    // ID. One match in either list is enough, and the loop stops at the first hit.
                    if (e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("DDTHeaderID"))
                    {
                        if (e.Objects.ContainsKey("DDTHeaderID"))
                        {
                            window = e.Objects["DDTHeaderID"];
                            foreach (DDT d in _thisDDTs)
                            {
                                if (window == d.ID.ToString())
                                {
                                    doRefresh = true;
                                    break;
                                }
                            }
                        }

                        if (e.Objects.ContainsKey("CompanyID"))
                        {
                            window = e.Objects["CompanyID"];
                            foreach (Company c in _thisCompanies)
                            {
                                if (window == c.ID.ToString())
                                {
                                    doRefresh = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (doRefresh)
                {
                    // socket messages come in while form is opening, so verify form can
                    // be displayed before attempting refresh.
                    if (!this.CanShow(this))
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    else DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Each key written here is read back and cast by LoadLists, so the keys and their types
        /// must stay the same in both methods.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // get any generic header info (ie: IDs, name, etc)
            Dictionary<string, object> localData = base.ProcessUpdateLocalData(data);

            // A NULL dataset means process as usual (the dataset was not changed)
            if (data == null) return localData;

            // set concrete-specific variables...
            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data, null);
            // The second argument names the XML element to parse from; for the lists, it names the
            // element holding the items.
            localData["StartDate"] = XmlHelpers.ParseAndCreateFromXML<StartDate>(data, "dl");
            localData["EndDate"] = XmlHelpers.ParseAndCreateFromXML<EndDate>(data, "dl");
            localData["Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(data, null);
            localData["ReportingCurrency"] = XmlHelpers.ParseAndCreateFromXML<ReportingCurrency>(data, null);
            localData["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");
            localData["Calculations"] = XmlHelpers.ParseAndCreateListFromXML<CurrentCalculation>(data, "ccl");
            localData["DDTs"] = XmlHelpers.ParseAndCreateListFromXML<DDT>(data, "ddtl");

            return localData;
        }

        /// <summary>
        /// The map pairs GroupDDT with the name of the current view, so a print or export follows
        /// the view the user has chosen.
        /// </summary>
        protected override object GetGroupPrintExportOptions()
        {
            string type = _ddtType.ToString();

            return new Dictionary<CalculationSelection, string>
            {
                { CalculationSelection.GroupDDT, type }
            };
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            // Cancelling the dialog returns 0, which means no calculations are selected.
            var csForm = new GroupCalculationSelector { AllowGroupCBC = _thisCalcOptions.GroupCBCAvailable };
            if (csForm.ShowDialog(this) != DialogResult.OK)
                return 0;
            return csForm.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // Same flow as the print selector: the dialog's choice is returned, or 0 on cancel.
            var csForm = new GroupCalculationSelector { AllowGroupCBC = _thisCalcOptions.GroupCBCAvailable };
            if (csForm.ShowDialog(this) != DialogResult.OK)
                return 0;
            return csForm.SelectedCalculations;
        }
        #endregion // UserControl Interface        

        #region Public Methods

        /// <summary>
        /// Returns false only when the missing-exchange-rates dialog comes back with Cancel. Any
        /// other result from MaybeShow counts as success.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            MissingExchangeRates merForm = new MissingExchangeRates();
            merForm.CurrentCalculationType = ERCalculationSelection.Group;
            merForm.CurrentGroupID = CurrentGroupID;
            merForm.CurrentStartDate = StartDate;
            merForm.CurrentEndDate = EndDate;
            if (merForm.MaybeShow(parent) == DialogResult.Cancel)
                return false;

            return true;
        }
        #endregion // Public Methods

        #region Private Methods

        // Load Lists... process xml (CalcOptions, start/end dates, etc)
        private void LoadLists()
        {
            // The request sends the selected view and the program's roles, so the server builds
            // the XML for this view alone, and changing _ddtType requires this call to run again.
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("Group/GetGroupDDTXML",
                new Dictionary<string, object>
                {
                    {"GroupID", CurrentGroupID},
                    {"StartDate", StartDate},
                    {"EndDate", EndDate},
                    {"DDTType", _ddtType},
                    {"Roles", Program.Roles}
                }));
            // Each cast assumes that ProcessUpdateLocalData stored an object of this type under
            // the key; a missing key or another type throws here.
            _thisCalcOptions = (GeneralCalcOptions) LocalData["CalcOptions"];
            _thisStartDate = (StartDate) LocalData["StartDate"];
            _thisEndDate = (EndDate) LocalData["EndDate"];
            _thisGroup = (Group) LocalData["Group"];
            _thisRC = (Currency) LocalData["ReportingCurrency"];
            _thisCompanies = (List<Company>) LocalData["Companies"];
            _thisCalculations = (List<CurrentCalculation>) LocalData["Calculations"];
            _thisDDTs = (List<DDT>) LocalData["DDTs"];

            // Runs after _thisGroup has been assigned, because it reads the group's sort mode.
            Workflow();
        }

        // Workflow... reflect the group's sort mode in the sort menu
        private void Workflow()
        {
            try
            {
                this.tsMain.SuspendLayout();
                alphaSortToolStripMenuItem.Checked = false;
                coNumSortToolStripMenuItem.Checked = false;
                userSortToolStripMenuItem.Checked = false;
                if (_thisGroup.SortMode == GroupSortMode.Alphabetical)
                {
                    alphaSortToolStripMenuItem.Checked = true;
                    return;
                }
                if (_thisGroup.SortMode == GroupSortMode.CompanyReference)
                {
                    coNumSortToolStripMenuItem.Checked = true;
                    return;
                }
                if (_thisGroup.SortMode == GroupSortMode.UserDefined)
                {
                    userSortToolStripMenuItem.Checked = true;
                }
            }
            finally
            {
                this.tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Populates (renders) the grid with data.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            // Drawing is left to the base control's DrawGrid, which works on the grid bound in the
            // constructor.
            DrawGrid(dgvGDDT, doRedraw);
        }
        #endregion // Private Methods

        #region Events
        /// <summary>
        ///     Handle the Button Click event for btnPrint.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Prints the current group calculation for the current dates; the base control
                // supplies the options from GetGroupPrintExportOptions.
                PrintCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for selectPrintCalculationsToolStripMenuItem.
        /// </summary>
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Lets the user pick calculations through GetSelectPrintCalculations before
                // printing.
                PrintSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Button Click event for btnExport.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Exports the current group calculation for the current dates.
                ExportCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for selectCalculationsToolStripMenuItem.
        /// </summary>
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Lets the user pick calculations through GetSelectExportCalculations before
                // exporting.
                ExportSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handle the Click event for totalValuationAllowanceToolStripMenuItem.
        /// </summary>
        private void totalValuationAllowanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The five view items act as one radio group: clicking one clears the other four and
            // toggles itself. Unchecking the current item leaves no item checked and selects
            // ValuationAllowanceParent. For example, clicking "Total Valuation Allowance" while it
            // is checked gives ValuationAllowanceParent, and clicking it again gives
            // ValuationAllowanceByCompany.
            try
            {
                individualValuationAllowancesToolStripMenuItem.Checked = false;
                reconPerItemToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByCompanyToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked = false;
                totalValuationAllowanceToolStripMenuItem.Checked = !totalValuationAllowanceToolStripMenuItem.Checked;
                if (totalValuationAllowanceToolStripMenuItem.Checked)
                {
                    _ddtType = DDTType.ValuationAllowanceByCompany;
                }
                else
                {
                    _ddtType = DDTType.ValuationAllowanceParent;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handle the Click event for individualValuationAllowancesToolStripMenuItem.
        /// </summary>
        private void individualValuationAllowancesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same pattern as the total view: when checked, the view is ValuationAllowanceByItem;
            // when toggled off, it is ValuationAllowanceParent.
            try
            {
                totalValuationAllowanceToolStripMenuItem.Checked = false;
                reconPerItemToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByCompanyToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked = false;
                individualValuationAllowancesToolStripMenuItem.Checked = !individualValuationAllowancesToolStripMenuItem.Checked;
                if (individualValuationAllowancesToolStripMenuItem.Checked)
                {
                    _ddtType = DDTType.ValuationAllowanceByItem;
                }
                else
                {
                    _ddtType = DDTType.ValuationAllowanceParent;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for reconPerItemToolStripMenuItem.
        /// </summary>
        private void reconPerItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When checked, the view is Recon; when toggled off, it falls back to
            // ValuationAllowanceParent.
            try
            {
                totalValuationAllowanceToolStripMenuItem.Checked = false;
                individualValuationAllowancesToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByCompanyToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked = false;
                reconPerItemToolStripMenuItem.Checked = !reconPerItemToolStripMenuItem.Checked;
                if (reconPerItemToolStripMenuItem.Checked)
                {
                    _ddtType = DDTType.Recon;
                }
                else
                {
                    _ddtType = DDTType.ValuationAllowanceParent;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for reconPerItemAnalysisByCompanyToolStripMenuItem.
        /// </summary>
        private void reconPerItemAnalysisByCompanyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When checked, the view is ReconAnalysisByCompany. In this view, a double-click opens
            // the DDT named in the row tag.
            try
            {
                totalValuationAllowanceToolStripMenuItem.Checked = false;
                individualValuationAllowancesToolStripMenuItem.Checked = false;
                reconPerItemToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByCompanyToolStripMenuItem.Checked = !reconPerItemAnalysisByCompanyToolStripMenuItem.Checked;
                if (reconPerItemAnalysisByCompanyToolStripMenuItem.Checked)
                {
                    _ddtType = DDTType.ReconAnalysisByCompany;
                }
                else
                {
                    _ddtType = DDTType.ValuationAllowanceParent;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for reconPerItemAnalysisByDTCItemToolStripMenuItem.
        /// </summary>
        private void reconPerItemAnalysisByDTCItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When checked, the view is ReconAnalysisByDTCItem, which also opens DDTs from the row
            // tag on double-click.
            try
            {
                totalValuationAllowanceToolStripMenuItem.Checked = false;
                individualValuationAllowancesToolStripMenuItem.Checked = false;
                reconPerItemToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByCompanyToolStripMenuItem.Checked = false;
                reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked = !reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked;
                if (reconPerItemAnalysisByDTCItemToolStripMenuItem.Checked)
                {
                    _ddtType = DDTType.ReconAnalysisByDTCItem;
                }
                else
                {
                    _ddtType = DDTType.ValuationAllowanceParent;
                }
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for alphaSortToolStripMenuItem.
        /// </summary>
        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The sort menu's check marks are not set here. DoRefresh reloads the group and
            // Workflow checks the item that matches the saved sort mode.
            try
            {
                // The lock info names the group and this screen's code, and it goes to the server
                // with the sort change.
                LockInfo lockInfo = Helpers.Utils.CreateLockInfo(new Guid(), "Group", CurrentGroupID, "GDDT");
                Helpers.Utils.ServerPostCall<string>("Group/ChangeSortMode",
                    new Dictionary<string, object>
                    {
                        {"GroupID", CurrentGroupID},
                        {"SortMode", GroupSortMode.Alphabetical},
                        {"LockInfo", lockInfo}
                    });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for coNumSortToolStripMenuItem.
        /// </summary>
        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same flow as the alphabetical sort, with the CompanyReference mode.
            try
            {
                LockInfo lockInfo = Helpers.Utils.CreateLockInfo(new Guid(), "Group", CurrentGroupID, "GDDT");
                Helpers.Utils.ServerPostCall<string>("Group/ChangeSortMode",
                    new Dictionary<string, object>
                    {
                        {"GroupID", CurrentGroupID},
                        {"SortMode", GroupSortMode.CompanyReference},
                        {"LockInfo", lockInfo}
                    });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for userSortToolStripMenuItem.
        /// </summary>
        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same flow, with the UserDefined mode; the order itself comes from "Set Company
            // Order...".
            try
            {
                LockInfo lockInfo = Helpers.Utils.CreateLockInfo(new Guid(), "Group", CurrentGroupID, "GDDT");
                Helpers.Utils.ServerPostCall<string>("Group/ChangeSortMode",
                    new Dictionary<string, object>
                    {
                        {"GroupID", CurrentGroupID},
                        {"SortMode", GroupSortMode.UserDefined},
                        {"LockInfo", lockInfo}
                    });
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for setCompanyOrderToolStripMenuItem.
        /// </summary>
        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var selector = new GroupCompanyOrder
                {
                    CurrentGroupID = CurrentGroupID
                };
                // The order is posted and the grid reloaded only when the dialog returns OK;
                // cancelling changes nothing.
                if (selector.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo lockInfo = Helpers.Utils.CreateLockInfo(new Guid(), "Group", CurrentGroupID, "GDDT");
                    Helpers.Utils.ServerPostCall<string>("Group/SetSortOrder",
                        new Dictionary<string, object>
                        {
                            {"GroupID", CurrentGroupID},
                            {"CompanyOrder", selector.CompanyOrder},
                            {"LockInfo", lockInfo}
                        });
                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     Handle the Click event for btnChangeRC.
        /// </summary>
        private void btnChangeRC_Click(object sender, EventArgs e)
        {
            // The currency change is posted first, and only then are exchange rates checked, so
            // the check covers the new currency.
            try
            {
                CurrencySelector rcForm = new CurrencySelector();
                if (rcForm.ShowDialog(this) == DialogResult.OK)
                {
                    LockInfo lockInfo = Helpers.Utils.CreateLockInfo(new Guid(), "Group", CurrentGroupID, "GDDT");
                    Helpers.Utils.ServerPostCall<string>("Group/ChangeReportingCurrency",
                        new Dictionary<string, object>
                        {
                            {"GroupID", CurrentGroupID},
                            {"CurrencyID", rcForm.SelectedCurrency.ID},
                            {"LockInfo", lockInfo}
                        });

                    MissingExchangeRates merForm = new MissingExchangeRates();
                    merForm.CurrentCalculationType = ERCalculationSelection.Group;
                    merForm.CurrentGroupID = CurrentGroupID;
                    merForm.CurrentStartDate = StartDate;
                    merForm.CurrentEndDate = EndDate;
                    // Cancelling the missing-rates dialog at this point closes the screen without
                    // a refresh, even though the server has already stored the new currency.
                    if (merForm.MaybeShow(this) == DialogResult.Cancel)
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }

                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handle the SelectionChanged event for dgvGDDT.
        /// </summary>
        private void dgvGDDT_SelectionChanged(object sender, EventArgs e)
        {
            // Passes the current selection to the base control's SetNumOp.
            SetNumOp(dgvGDDT);
        }

        /// <summary>
        ///     Handle the CellDoubleClick event for dgvGDDT.
        /// </summary>
        private void dgvGDDT_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // In the three valuation allowance views, the first two grid columns are not
                // company columns, so column index 2 maps to list index 0. For example, column 4
                // gives x = 2, which needs at least three DDTs. A DDT with ID 0 opens nothing.
                if (_ddtType == DDTType.ValuationAllowanceParent ||
                    _ddtType == DDTType.ValuationAllowanceByCompany ||
                    _ddtType == DDTType.ValuationAllowanceByItem)
                {
                    DataGridViewCell dgvc = dgvGDDT.CurrentCell;
                    if (dgvc.ColumnIndex > 1) // > than first 2
                    {
                        int x = dgvc.ColumnIndex - 2;
                        if (_thisDDTs.Count - 1 >= x)
                        {
                            Company thisCompany = _thisCompanies[x];
                            CurrentCalculation thisCalculation = _thisCalculations[x];
                            DDT thisDDT = _thisDDTs[x];
                            if (thisDDT.ID != 0)
                            {
                                // Opens the DDT by company ID and the DDT's TaxPeriodID, not by
                                // the DDT's own ID.
                                Program.MainTCForm.ShowDDT(thisCompany.ID, thisDDT.TaxPeriodID, Guid.Empty);
                            }
                        }
                    }
                }
                else if (_ddtType == DDTType.ReconAnalysisByCompany ||
                         _ddtType == DDTType.ReconAnalysisByDTCItem)
                {
                    // In the two recon analysis views, the row's tag holds two "key:value" parts
                    // joined by '|'. For example, "a:7|b:31" gives 7 as the first argument and 31
                    // as the second. A row with an empty tag does nothing.
                    string[] cTags;
                    DataGridViewRow dgvr = dgvGDDT.CurrentRow;
                    Data.Grid.Row it = dgvr.Tag as Data.Grid.Row;
                    if(string.IsNullOrEmpty(it.Tag)) return;
                    cTags = it.Tag.Split(new[] { '|' });
                    int caID = int.Parse(cTags[0].Split(new[] { ':' })[1]);
                    int ddtID = int.Parse(cTags[1].Split(new[] { ':' })[1]);
                    Program.MainTCForm.ShowDDT(caID, ddtID, Guid.Empty);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion // Events

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer's component container, then lets the base control dispose the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Holds the designer components that Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssVA;
        private System.Windows.Forms.ToolStripDropDownButton btnShow;
        private System.Windows.Forms.ToolStripMenuItem totalValuationAllowanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem individualValuationAllowancesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosure1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosure2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconPerItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconPerItemAnalysisByCompanyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconPerItemAnalysisByDTCItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton btnSort;
        private System.Windows.Forms.ToolStripMenuItem alphaSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem coNumSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userSortToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem setCompanyOrderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnChangeRC;

        /// <summary>
        /// The grid that is bound to the base control in the constructor and drawn by PopulateGrid.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvGDDT;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupDDTControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssVA = new System.Windows.Forms.ToolStripSeparator();
            this.btnShow = new System.Windows.Forms.ToolStripDropDownButton();
            this.disclosure1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.totalValuationAllowanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.individualValuationAllowancesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disclosure2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconPerItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconPerItemAnalysisByCompanyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSort = new System.Windows.Forms.ToolStripDropDownButton();
            this.alphaSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.coNumSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.setCompanyOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnChangeRC = new System.Windows.Forms.ToolStripButton();
            this.dgvGDDT = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGDDT)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPrint,
            this.btnExport,
            this.tssVA,
            this.btnShow,
            this.btnSort,
            this.toolStripSeparator1,
            this.btnChangeRC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(962, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(65, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssVA
            // 
            this.tssVA.Name = "tssVA";
            this.tssVA.Size = new System.Drawing.Size(6, 25);
            // 
            // btnShow
            // 
            this.btnShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.disclosure1ToolStripMenuItem,
            this.disclosure2ToolStripMenuItem});
            this.btnShow.Image = ((System.Drawing.Image)(resources.GetObject("btnShow.Image")));
            this.btnShow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(49, 22);
            this.btnShow.Text = "&Show";
            // 
            // disclosure1ToolStripMenuItem
            // 
            this.disclosure1ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.totalValuationAllowanceToolStripMenuItem,
            this.individualValuationAllowancesToolStripMenuItem});
            this.disclosure1ToolStripMenuItem.Name = "disclosure1ToolStripMenuItem";
            this.disclosure1ToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.disclosure1ToolStripMenuItem.Text = "Disclosure &1";
            // 
            // totalValuationAllowanceToolStripMenuItem
            // 
            this.totalValuationAllowanceToolStripMenuItem.Checked = true;
            this.totalValuationAllowanceToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.totalValuationAllowanceToolStripMenuItem.Name = "totalValuationAllowanceToolStripMenuItem";
            this.totalValuationAllowanceToolStripMenuItem.ShowShortcutKeys = false;
            this.totalValuationAllowanceToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.totalValuationAllowanceToolStripMenuItem.Text = "&Total Valuation Allowance";
            this.totalValuationAllowanceToolStripMenuItem.Click += new System.EventHandler(this.totalValuationAllowanceToolStripMenuItem_Click);
            // 
            // individualValuationAllowancesToolStripMenuItem
            // 
            this.individualValuationAllowancesToolStripMenuItem.Name = "individualValuationAllowancesToolStripMenuItem";
            this.individualValuationAllowancesToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.individualValuationAllowancesToolStripMenuItem.Text = "&Individual Valuation Allowances";
            this.individualValuationAllowancesToolStripMenuItem.Click += new System.EventHandler(this.individualValuationAllowancesToolStripMenuItem_Click);
            // 
            // disclosure2ToolStripMenuItem
            // 
            this.disclosure2ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reconPerItemToolStripMenuItem,
            this.reconPerItemAnalysisByCompanyToolStripMenuItem,
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem});
            this.disclosure2ToolStripMenuItem.Name = "disclosure2ToolStripMenuItem";
            this.disclosure2ToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.disclosure2ToolStripMenuItem.Text = "Disclosure &2";
            // 
            // reconPerItemToolStripMenuItem
            // 
            this.reconPerItemToolStripMenuItem.Name = "reconPerItemToolStripMenuItem";
            this.reconPerItemToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.reconPerItemToolStripMenuItem.Text = "Recon Per Item";
            this.reconPerItemToolStripMenuItem.Click += new System.EventHandler(this.reconPerItemToolStripMenuItem_Click);
            // 
            // reconPerItemAnalysisByCompanyToolStripMenuItem
            // 
            this.reconPerItemAnalysisByCompanyToolStripMenuItem.Name = "reconPerItemAnalysisByCompanyToolStripMenuItem";
            this.reconPerItemAnalysisByCompanyToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.reconPerItemAnalysisByCompanyToolStripMenuItem.Text = "Recon Per Item - Analysis by Company";
            this.reconPerItemAnalysisByCompanyToolStripMenuItem.Click += new System.EventHandler(this.reconPerItemAnalysisByCompanyToolStripMenuItem_Click);
            // 
            // reconPerItemAnalysisByDTCItemToolStripMenuItem
            // 
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem.Name = "reconPerItemAnalysisByDTCItemToolStripMenuItem";
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem.Text = "Recon Per Item - Analysis by DTC Item";
            this.reconPerItemAnalysisByDTCItemToolStripMenuItem.Click += new System.EventHandler(this.reconPerItemAnalysisByDTCItemToolStripMenuItem_Click);
            // 
            // btnSort
            // 
            this.btnSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alphaSortToolStripMenuItem,
            this.coNumSortToolStripMenuItem,
            this.userSortToolStripMenuItem,
            this.toolStripMenuItem2,
            this.setCompanyOrderToolStripMenuItem});
            this.btnSort.Image = ((System.Drawing.Image)(resources.GetObject("btnSort.Image")));
            this.btnSort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSort.Name = "btnSort";
            this.btnSort.Size = new System.Drawing.Size(50, 22);
            this.btnSort.Text = "So&rt...";
            // 
            // alphaSortToolStripMenuItem
            // 
            this.alphaSortToolStripMenuItem.Name = "alphaSortToolStripMenuItem";
            this.alphaSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.alphaSortToolStripMenuItem.Text = "&Alphabetically";
            this.alphaSortToolStripMenuItem.Click += new System.EventHandler(this.alphaSortToolStripMenuItem_Click);
            // 
            // coNumSortToolStripMenuItem
            // 
            this.coNumSortToolStripMenuItem.Name = "coNumSortToolStripMenuItem";
            this.coNumSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.coNumSortToolStripMenuItem.Text = "&Company Reference";
            this.coNumSortToolStripMenuItem.Click += new System.EventHandler(this.coNumSortToolStripMenuItem_Click);
            // 
            // userSortToolStripMenuItem
            // 
            this.userSortToolStripMenuItem.Name = "userSortToolStripMenuItem";
            this.userSortToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.userSortToolStripMenuItem.Text = "&User-Defined";
            this.userSortToolStripMenuItem.Click += new System.EventHandler(this.userSortToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // setCompanyOrderToolStripMenuItem
            // 
            this.setCompanyOrderToolStripMenuItem.Name = "setCompanyOrderToolStripMenuItem";
            this.setCompanyOrderToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.setCompanyOrderToolStripMenuItem.Text = "Set Company Order...";
            this.setCompanyOrderToolStripMenuItem.Click += new System.EventHandler(this.setCompanyOrderToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnChangeRC
            // 
            this.btnChangeRC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnChangeRC.Image = ((System.Drawing.Image)(resources.GetObject("btnChangeRC.Image")));
            this.btnChangeRC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChangeRC.Name = "btnChangeRC";
            this.btnChangeRC.Size = new System.Drawing.Size(167, 22);
            this.btnChangeRC.Text = "&Change Presentation Currency...";
            this.btnChangeRC.Click += new System.EventHandler(this.btnChangeRC_Click);
            // 
            // dgvGDDT
            // 
            this.dgvGDDT.AllowUserToAddRows = false;
            this.dgvGDDT.AllowUserToDeleteRows = false;
            this.dgvGDDT.ColumnHeadersHeight = 15;
            this.dgvGDDT.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvGDDT.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvGDDT.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvGDDT.Location = new System.Drawing.Point(0, 25);
            this.dgvGDDT.Name = "dgvGDDT";
            this.dgvGDDT.RowHeadersWidth = 21;
            this.dgvGDDT.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvGDDT.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvGDDT.Size = new System.Drawing.Size(962, 651);
            this.dgvGDDT.TabIndex = 1;
            this.dgvGDDT.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGDDT_CellDoubleClick);
            this.dgvGDDT.SelectionChanged += new System.EventHandler(this.dgvGDDT_SelectionChanged);
            // 
            // GroupDDTControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvGDDT);
            this.Controls.Add(this.tsMain);
            this.Name = "GroupDDTControl";
            this.Size = new System.Drawing.Size(962, 676);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvGDDT, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGDDT)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
