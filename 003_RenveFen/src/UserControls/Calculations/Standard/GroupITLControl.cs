/*
 * Shows a group's ITL grid for the period from StartDate to EndDate, with a toolbar to print,
 * export, change how companies are sorted, set the company order and change the presentation
 * currency. OnLoad and every later refresh go through DoRefresh: LoadLists fetches XML for
 * CurrentGroupID and the dates from the server, pulls typed objects out of LocalData under the
 * keys that ProcessUpdateLocalData fills, and calls Workflow to tick the sort menu; then
 * PopulateGrid redraws the grid. Toolbar actions that change the group post a request with lock
 * info and then call DoRefresh so the grid and menu match the server. RefreshForm reacts to
 * refresh events sent elsewhere in the program and reloads only when the event touches this group,
 * its companies or its ITLs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class GroupITLControl : ExportableControl
    {
        Guid currentLockID;
        /// <summary>
        /// Only read and written through this property in this class; nothing here uses it in a
        /// server call.
        /// </summary>
        public Guid CurrentLockID
        {
            get
            {
                return currentLockID;
            }
            set
            {
                currentLockID = value;
            }
        }
        int currentGroupID;
        /// <summary>
        /// Sent to every server call and used to match refresh events, so it must be set before the
        /// control loads.
        /// </summary>
        public int CurrentGroupID
        {
            get
            {
                return currentGroupID;
            }
            set
            {
                currentGroupID = value;
            }
        }
        DateTime startDate;
        /// <summary>
        /// Goes to the server together with EndDate in LoadLists, to the print and export helpers
        /// and to the missing exchange rate check.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
            }
        }
        DateTime endDate;
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
            }
        }

        // Add'l Variables
        GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// These fields are set again by LoadLists on every refresh and stay null until the first
        /// one, which runs from OnLoad.
        /// </summary>
        StartDate ThisStartDate;
        EndDate ThisEndDate;
        Group ThisGroup;
        Currency ThisRC;
        List<Company> ThisCompanies;
        List<CurrentCalculation> ThisCalculations;
        List<ITL> ThisITLs;
        /// <summary>
        /// Tells the shared base logic that this window is the Group ITL calculation.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.GroupITL;
            }
        }

        public GroupITLControl()
        {
        InitializeComponent();

        // Hands the grid to the base class, which later draws it in PopulateGrid through DrawGrid.
        BindToDataGridView(dgvGITL);
        }

        /// <summary>
        /// Reads ThisCalcOptions, so it throws if it is read before the first load has filled that
        /// field.
        /// </summary>
        public override string Title {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
        try
        {
            base.OnLoad(e);

            // Loads data before the identity is built and the grid is registered for comments,
            // because RegisterGrid needs ThisCalcOptions.
            DoRefresh();

            _identity = new Dictionary<string, string>() {
                { "GroupID", CurrentGroupID.ToString() },
                { "Window", "GroupITL" }
            };

            CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvGITL, CurrentCalculationType.ToString(), "Template", Grid, this); // Once we're out of the constructor we can use virtual methods

        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        /// <summary>
        /// Order matters: LoadLists must fill the fields before PopulateGrid draws from them, and
        /// the base refresh runs last.
        /// </summary>
        public override void DoRefresh()
        {
        LoadLists();

        PopulateGrid(true);
        base.DoRefresh();
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
        base.RefreshForm(sender, e);

        try
        {
            // Stays false unless one of the checks below finds that the event concerns this
            // window.
            bool shouldRefresh = false;

            if (e.Objects != null)
            {
                String objectKey = String.Empty;

                // Events without a "Window" key are always checked further (objectKey then stays
                // empty); events that have one are checked only for CTC, ITL or
                // ExchangeRateManager.
                if (!e.Objects.ContainsKey("Window") || (((objectKey = e.Objects["Window"]) == "CTC") || (objectKey == "ITL") || (objectKey == "ExchangeRateManager"))) // String magic
                {

                    if (objectKey == "ExchangeRateManager")
                        shouldRefresh = true;

                    if (e.Objects.ContainsKey("GroupID")) // See if we need to update the display if this corresponds to the displayed items
                    {
                        objectKey = e.Objects["GroupID"]; // For Groups, the key is a comma-separated list of GroupIDs
                        // For example, "3,7" with CurrentGroupID 7 gives the set {"3","7"}, which
                        // contains "7", so the window refreshes; empty entries from ",," are
                        // dropped.
                        HashSet<string> tempSet = new HashSet<string>(objectKey.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));

                        if (tempSet.Contains(CurrentGroupID.ToString()))
                            shouldRefresh = true;
                    }

                    if (e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("ITLHeaderID"))
                    {
                        if (e.Objects.ContainsKey("ITLHeaderID"))
                        {
                            objectKey = e.Objects["ITLHeaderID"];

                            // ITL - if any ITL in this group, just return true
                            foreach (ITL itl in ThisITLs)
                            {
                                // IDs are compared as strings, so the event value must match
                                // ID.ToString() exactly.
                                if (objectKey == itl.ID.ToString())
                                {
                                    shouldRefresh = true;
                                    break;
                                }
                            }
                        }

                        if (e.Objects.ContainsKey("CompanyID"))
                        {
                            objectKey = e.Objects["CompanyID"];

                            // Company - if any company in this group, just return true
                            foreach (Company company in ThisCompanies)
                            {
                                if (objectKey == company.ID.ToString())
                                {
                                    shouldRefresh = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (shouldRefresh)
            {
                // Before reloading, the user may be asked about missing exchange rates; cancelling
                // closes this window instead of refreshing it.
                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                this.DoRefresh();
            }
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
        // When data is null, the base dictionary is returned without the entries below, and the
        // casts in LoadLists would then fail.
        var list = base.ProcessUpdateLocalData(data);

        if (data != null)
        {
            //Parse the XML

            list["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            // Both dates are parsed with the same second argument, "dl".
            list["StartDate"] = XmlHelpers.ParseAndCreateFromXML<StartDate>(data, "dl");
            list["EndDate"] = XmlHelpers.ParseAndCreateFromXML<EndDate>(data, "dl");
            list["Group"] = XmlHelpers.ParseAndCreateFromXML<Group>(data);
            // Stored as ReportingCurrency but read back as Currency in LoadLists.
            list["ReportingCurrency"] = XmlHelpers.ParseAndCreateFromXML<ReportingCurrency>(data);

            // Each list uses the element name passed as the second argument, and LoadLists casts
            // each entry back to the matching List type.
            list["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");
            list["Calculations"] = XmlHelpers.ParseAndCreateListFromXML<CurrentCalculation>(data, "ccl");
            list["ITLs"] = XmlHelpers.ParseAndCreateListFromXML<ITL>(data, "itll");
        }

        return list;
        }

        protected override object GetGroupPrintExportOptions()
        {
            // Always an empty dictionary: this window adds no extra group print or export options.
            return new Dictionary<CalculationSelection, String>();
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
        // The group CBC choice is offered only when the loaded calc options say it is available.
        GroupCalculationSelector gcs = new GroupCalculationSelector
        {
            AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable
        };

        if (gcs.ShowDialog(this) != DialogResult.OK)
        {
            // A dialog closed without OK means nothing is printed; the base caller is handed
            // CalculationSelection.None.
            return CalculationSelection.None;
        }

        return gcs.SelectedCalculations;
        }

        /// <summary>
        /// Same dialog and rules as GetSelectPrintCalculations, used for export.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
        GroupCalculationSelector gcs = new GroupCalculationSelector
        {
            AllowGroupCBC = ThisCalcOptions.GroupCBCAvailable
        };

        if (gcs.ShowDialog(this) != DialogResult.OK)
        {
            return CalculationSelection.None;
        }

        return gcs.SelectedCalculations;
        }

        /// <summary>
        /// Returns false only when the missing exchange rates dialog is cancelled; any other
        /// result, including the dialog not being shown, lets the window show.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
        MissingExchangeRates mer = new MissingExchangeRates
        {
            CurrentCalculationType = ERCalculationSelection.GroupITL,
            CurrentGroupID = CurrentGroupID,
            CurrentStartDate = StartDate,
            CurrentEndDate = EndDate
        };

        bool result = true;
        if (mer.MaybeShow(parent) == DialogResult.Cancel)
            result = false;

        return result;
        }

        private void LoadLists()
        {
        // Posts the group and date range with the user's roles; the XML reply is parsed into
        // LocalData, and the keys read below are the ones ProcessUpdateLocalData sets.
        ParseReceivedXML(Utils.ServerPostCall<String>("Group/GetGroupITLXML", new Dictionary<string, object> {
        { "GroupID", CurrentGroupID },
        { "StartDate", StartDate },
        { "EndDate", EndDate },
        { "Roles", Program.Roles }
        }));

        ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];        // Get instances from our data
        ThisStartDate = (StartDate)LocalData["StartDate"];
        ThisEndDate = (EndDate)LocalData["EndDate"];

        ThisGroup = (Group)LocalData["Group"];
        ThisRC = (Currency)LocalData["ReportingCurrency"];
        ThisCompanies = (List<Company>)LocalData["Companies"];
        ThisCalculations = (List<CurrentCalculation>)LocalData["Calculations"];
        ThisITLs = (List<ITL>)LocalData["ITLs"];

        // Runs after ThisGroup is set, because Workflow reads its SortMode.
        Workflow();
        }

        private void Workflow()
        {
        try
        {
            tsMain.SuspendLayout();

            // All three ticks are cleared first, so at most one is ticked; a sort mode other than
            // these three leaves none ticked.
            alphaSortToolStripMenuItem.Checked = false;
            coNumSortToolStripMenuItem.Checked = false;
            userSortToolStripMenuItem.Checked = false;

            if (ThisGroup.SortMode == GroupSortMode.Alphabetical)
            {
                alphaSortToolStripMenuItem.Checked = true;
            }
            else if (ThisGroup.SortMode == GroupSortMode.Numeric)
            {
                coNumSortToolStripMenuItem.Checked = true;
            }
            else if (ThisGroup.SortMode == GroupSortMode.UserDefined)
            {
                userSortToolStripMenuItem.Checked = true;
            }
        }
        finally
        {
            // Runs in finally so the toolstrip layout is resumed even if reading the sort mode
            // throws.
            tsMain.ResumeLayout();
        }
        }

        private void PopulateGrid(bool doRedraw)
        {
        // Passes false for the third DrawGrid argument on every call from this class.
        DrawGrid(dgvGITL, doRedraw, false);
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
        try
        {
            PrintCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            PrintSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
        try
        {
            ExportCurrentGroupCalculation(CurrentGroupID, StartDate, EndDate);
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            ExportSelectedGroupCalculations(CurrentGroupID, StartDate, EndDate);
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void alphaSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            // Builds lock info with an empty Guid for this group; the same pattern is used by
            // every action below that changes the group.
            LockInfo LI = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GITL", true);

            Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.Alphabetical },
                    { "LockInfo", LI }
            });

            // Reloads from the server so the new sort order and the ticked menu item come back
            // together through LoadLists and Workflow.
            DoRefresh();
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void coNumSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            LockInfo LI = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GITL", true);

            Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.Numeric },
                    { "LockInfo", LI }
            });

            DoRefresh();
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void userSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            LockInfo LI = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GITL", true);

            Utils.ServerPostCall<string>("Group/ChangeSortMode", new Dictionary<string, object> {
                    { "GroupID", CurrentGroupID },
                    { "SortMode", GroupSortMode.UserDefined },
                    { "LockInfo", LI }
            });

            DoRefresh();
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void setCompanyOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
        try
        {
            GroupCompanyOrder gco = new GroupCompanyOrder
            {
                CurrentGroupID = CurrentGroupID,
            };

            // The order is sent only when the dialog returns OK; gco.CompanyOrder carries the
            // order chosen in it.
            if (gco.ShowDialog(this) == DialogResult.OK)
            {
                LockInfo LI = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GITL", true);

                Utils.ServerPostCall<string>("Group/SetSortOrder", new Dictionary<string, object> {
                        { "GroupID", CurrentGroupID },
                        { "CompanyOrder", gco.CompanyOrder },
                        { "LockInfo", LI }
                });

                DoRefresh();
            }
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void btnChangeRC_Click(object sender, EventArgs e)
        {
        try
        {
            CurrencySelector c = new CurrencySelector();

            if (c.ShowDialog(this) == DialogResult.OK)
            {
                LockInfo LI = Utils.CreateLockInfo(Guid.Empty, "Group", CurrentGroupID, "GITL", true);

                Utils.ServerPostCall<string>("Group/ChangeReportingCurrency", new Dictionary<string, object> {
                        { "GroupID", CurrentGroupID },
                        { "CurrencyID", c.SelectedCurrency.ID },
                        { "LockInfo", LI }
                });

                // After the currency changes on the server, the same missing exchange rate check
                // as in CanShow runs; cancelling closes the window, since the data for the new
                // currency cannot be shown.
                MissingExchangeRates mer = new MissingExchangeRates
                {
                    CurrentCalculationType = ERCalculationSelection.GroupITL,
                    CurrentGroupID = CurrentGroupID,
                    CurrentStartDate = StartDate,
                    CurrentEndDate = EndDate
                };
                if (mer.MaybeShow(this) == DialogResult.Cancel)
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                DoRefresh();
            }
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }

        private void dgvGITL_SelectionChanged(object sender, EventArgs e)
        {
        SetNumOp(dgvGITL);
        }

        private void dgvGITL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        try
        {
            var currCell = dgvGITL.CurrentCell;

            // The first two columns are not ITL columns; for example, a double-click in column 2
            // gives itlIndex 0, which picks the first company and the first ITL.
            if (currCell.ColumnIndex > 1)
            {
                int itlIndex = currCell.ColumnIndex - 2; // this is 0 based

                // The index is checked against ThisITLs only; the same index is then used on
                // ThisCompanies.
                if (ThisITLs.Count - 1 >= itlIndex)
                {
                    Company currCompany = ThisCompanies[itlIndex];
                    ITL itl = ThisITLs[itlIndex];
                    // An ITL with ID 0 has nothing to open, so double-clicking it does nothing.
                    if (itl.ID != 0)
                    {
                        Program.MainTCForm.ShowITL(currCompany.ID, itl.TaxPeriodID, ThisLock.ID);
                    }
                }
            }
        }
        catch (Exception error)
        {
            Program.HandleError(error, Program.Severity.Medium);
        }
        }
    }
}
