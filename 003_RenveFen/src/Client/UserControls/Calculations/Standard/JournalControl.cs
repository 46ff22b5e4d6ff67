/*
 * Shows the journal grid for one tax period of a company, with a toolbar for opening related
 * calculation windows, printing, exporting and switching to the functional currency. On load it
 * sets up the lock details, then DoRefresh runs LoadLists and PopulateGrid. LoadLists posts to the
 * server, parses the XML reply into LocalData, copies the options and both currencies into fields,
 * and enables or hides menu items. ProcessUpdateLocalData adds the LocalData keys that LoadLists
 * reads back, so the key names in both places must match. RefreshForm reacts to change notices
 * from other windows by refreshing, or by closing the window when CanShow fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// Summary description for JournalControl.
    /// </summary>
    public class JournalControl : ExportableControl
    {
        #region Private Instance Fields

        private int currentCompanyID;
        private int currentTaxPeriodID;
        /// <summary>
        /// Lock ID supplied by the caller through CurrentLockID; OnLoad copies it into LockInfo
        /// before the first fetch, and LoadLists then replaces LockInfo.LockID with the ID the
        /// server returns.
        /// </summary>
        private Guid currentLockID;
        /// <summary>
        /// Options from the latest server reply, set by LoadLists; Title, Workflow, the selector
        /// dialogs, HasTrialBalance and comment registration all read it, so none of them work
        /// before the first DoRefresh.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Local and functional currencies from the latest reply; RefreshForm compares their IDs
        /// with exchange-rate change notices to decide whether to refresh.
        /// </summary>
        private Currency ThisLC;
        private Currency ThisFC;
        /// <summary>
        /// Mirrors the FC toolbar button; it is sent as "ShowFC" on every fetch and passed as
        /// "True" or "False" in the print and export options.
        /// </summary>
        private bool _showFC = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem glReconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupCTLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssFC;
        private CheckedToolstripButton btnFC;
        private OneClickEditSpanningDataGridView dgvJournal;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Gets the current lock ID.
        /// </summary>
        /// <value>The current lock ID.</value>
        public Guid CurrentLockID
        {
            get { return currentLockID; }
            set { currentLockID = value; }
        }

        /// <summary>
        /// Gets the current company ID.
        /// </summary>
        /// <value>The current company ID.</value>
        public int CurrentCompanyID
        {
            get { return currentCompanyID; }
            set { currentCompanyID = value; }
        }

        /// <summary>
        /// Gets the current tax period ID.
        /// </summary>
        /// <value>The current tax period ID.</value>
        public int CurrentTaxPeriodID
        {
            get { return currentTaxPeriodID; }
            set { currentTaxPeriodID = value; }
        }

        #endregion

        #region Protected Instance Properties

        /// <summary>
        /// The same value is used as the comment-grid type name in OnLoad, as the key in
        /// GetPrintExportOptions and as the result of GetCalculationTypeSelection.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        { 
            get { return CalculationSelection.TOTAL_JOURNAL; }
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JournalControl"/> class.
        /// </summary>
        public JournalControl()
        {
            // Must run before BindToDataGridView, because dgvJournal is created inside
            // InitializeComponent.
            InitializeComponent();

            CalculationType = "TP";

            // Bind the columns and relationship between rows and columns.
            BindToDataGridView(dgvJournal);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Public Methods and Operators

        public override string Title
        {
            get
            {
                // Reads the options loaded by LoadLists, so the title is only available after the
                // first refresh.
                return ThisCalcOptions.Title;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Set up the lock information to allow the user to check and acquire the lock prior to editing this calculation
                LockInfo.LockID = CurrentLockID;
                // The lock is keyed on the company (ItemID) rather than on the tax period, with
                // "Jnl" naming this screen.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = currentCompanyID;
                LockInfo.Screen = "Jnl";

                // The lock fields above must be filled first, because LoadLists posts LockInfo
                // with its server request.
                DoRefresh();

                // Registered after DoRefresh because it needs CalculationID and ThisCalcOptions,
                // which LoadLists sets.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvJournal, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Any failure in loading, including the server call, is reported through
                // HandleError instead of being thrown out of OnLoad.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        public override void DoRefresh()
        {
            // Fetch first, then draw: PopulateGrid draws from the data that LoadLists has just
            // parsed.
            LoadLists();
            PopulateGrid();

            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // Only turns a base refusal into acceptance, never the reverse; the tax period is
            // compared as text, so a TaxPeriodID of "42" matches only when CurrentTaxPeriodID is
            // 42.
            bool returnValue = base.CanBringToFront(matchList);

            try
            {
                if (returnValue == false && matchList != null &&
                    matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "Journal" &&
                    matchList.ContainsKey("TaxPeriodID") && (matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString()))
                {
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return returnValue;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                // The base handler runs first; the checks below only decide whether this window
                // reloads as well.
                base.RefreshForm(sender, e);

                bool refreshWindow = false;
                string windowID = string.Empty;

                if (e.Objects != null)
                {
                    // Check to see if the data needs to be refreshed
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        // A mapping update only triggers a refresh when IsMatch accepts the
                        // notice's contents.
                        if (IsMatch(e.Objects))
                        {
                            refreshWindow = true;
                        }
                    }

                    // Check to see if the CTC/RTC are being updated and hence the values on the DDT need to be refreshed 
                    if (e.Objects.ContainsKey("Window"))
                    {
                        // A notice from any window not listed below ends the handler at once, so
                        // no refresh happens even if the mapping check above already asked for
                        // one.
                        windowID = e.Objects["Window"];

                        if (windowID == "CTC" || 
                            windowID == "RTC" || 
                            windowID == "DTC" ||
                            windowID == "DTCOB" ||
                            windowID == "DTCJournalEditor" ||
                            windowID == "CTL" ||
                            windowID == "JournalEditor" || 
                            windowID == "RTL" ||
                            windowID == "ExchangeRateManager")
                        {
                            if (windowID == "ExchangeRateManager")
                            {
                                // Non-numeric IDs throw here, and the exception goes to the catch
                                // block below without refreshing.
                                int OriginCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                int DestinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);

                                // The rate matters in either direction: with LC ID 1 and FC ID 3,
                                // both 1→3 and 3→1 match, while 1→2 does not.
                                if((OriginCurrencyID == ThisLC.ID && DestinationCurrencyID == ThisFC.ID) || (OriginCurrencyID == ThisFC.ID && DestinationCurrencyID == ThisLC.ID))
                                {
                                    refreshWindow = true;
                                }
                            }

                            // TaxPeriodID takes precedence: CompanyID is only checked when the
                            // notice has no TaxPeriodID. For the exchange-rate window these checks
                            // can also set refreshWindow. The windowID variable is reused to hold
                            // these ID strings.
                            if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                windowID = e.Objects["TaxPeriodID"];

                                if (windowID == CurrentTaxPeriodID.ToString())
                                {
                                    refreshWindow = true;
                                }
                            }
                            else if (e.Objects.ContainsKey("CompanyID"))
                            {
                                windowID = e.Objects["CompanyID"];

                                if (windowID == CurrentCompanyID.ToString())
                                {
                                    refreshWindow = true;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                if (refreshWindow)
                {
                    // Check to see if we still have the correct permissions to read this calculation, if we do, then do an auto-refresh and repopulate the grid
                    if (!CanShow(this))
                    {
                        // Close this window
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    }
                    else
                    {
                        // Refetches from the server, so the lock, options, currencies and menu
                        // states are all renewed, not just the grid.
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Starts from the base dictionary so the base keys are kept; this method only adds to
            // them.
            Dictionary<string, object> returnValue = base.ProcessUpdateLocalData(data);

            if (data != null)
            {
                // Each entry is parsed from the same navigator. The two currencies come back as
                // LocalCurrency and FunctionalCurrency objects, which LoadLists reads as Currency.
                // With null data, none of the three keys is added.
                returnValue["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
                returnValue["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
                returnValue["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            }

            return returnValue;
        }
        #endregion
        #region Exports and Prints

        /// <summary>
        /// Gets the print export options.
        /// </summary>
        /// <returns>System.Object.</returns>
        protected override object GetPrintExportOptions()
        {
            // One entry keyed by this calculation type; bool.ToString gives "True" or "False".
            return new Dictionary<CalculationSelection, string>
            {
                {CalculationSelection.TOTAL_JOURNAL, _showFC.ToString()}
            };
        }

        /// <summary>
        /// Gets the select print calculations.
        /// </summary>
        /// <returns>CalculationSelection.</returns>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            CalculationSelection returnValue;

            // The selector is disposed right after use; whether it lets the user choose CBC and
            // royalty calculations follows the loaded options.
            using (Client.Forms.Dialogs.Calculations.Accrual.AccCalculationSelector selector = new Forms.Dialogs.Calculations.Accrual.AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable
            })
            {
                // Closing the dialog any way other than OK gives CalculationSelection.None.
                returnValue = selector.ShowDialog(this) == DialogResult.OK ? selector.SelectedCalculations : CalculationSelection.None;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the select export calculations.
        /// </summary>
        /// <returns>CalculationSelection.</returns>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            CalculationSelection returnValue;

            // Same as the print selector, except that the workbook can also be chosen for export.
            using (Client.Forms.Dialogs.Calculations.Accrual.AccCalculationSelector selector = new Forms.Dialogs.Calculations.Accrual.AccCalculationSelector
            {
                AllowCBC = ThisCalcOptions.CBCAvailable,
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            })
            {
                returnValue = selector.ShowDialog(this) == DialogResult.OK ? selector.SelectedCalculations : CalculationSelection.None;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the individual export file name.
        /// </summary>
        /// <returns>System.String.</returns>
        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type value become spaces, so a value of "A_B" gives
            // "<company> - A B - <period>.xlsx".
            return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTaxPeriod.Description}.xlsx";
        }

        /// <summary>
        /// Gets the workbook export file name.
        /// </summary>
        /// <returns>System.String.</returns>
        protected override string GetWorkbookExportFileName()
        {
            return $"{ThisCompany.Name} - Workbook - {ThisTaxPeriod.Description}.xlsx";
        }

        /// <summary>
        /// Gets the combined export file name.
        /// </summary>
        /// <returns>System.String.</returns>
        protected override string GetCombinedExportFileName()
        {
            return $"{ThisCompany.Name} - {ThisTaxPeriod.Description}.xlsx";
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns false only when the MissingExchangeRates dialog ends in Cancel; any other
        /// result, including the dialog choosing not to show, keeps true.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            bool returnValue = true;

            using (MissingExchangeRates er = new RenveFen.Client.Forms.Dialogs.Calculations.MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.TOTAL_JOURNAL,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID,
            })
            {
                if (er.MaybeShow(parent) == DialogResult.Cancel) returnValue = false;
            }

            return returnValue;
        }
        #endregion
        #region Private Instance Methods

        private void LoadLists()
        {
            // The tax period, FC flag, lock details and the user's roles are sent to the server;
            // the XML reply fills LocalData through ProcessUpdateLocalData.
            ParseReceivedXML(Utils.ServerPostCall<string>("Journal/GetViewerXML", new Dictionary<string, object>
            {
                {"TaxPeriodID", CurrentTaxPeriodID},
                {"ShowFC", this._showFC},
                {"LockInfo", LockInfo},
                {"Roles", Program.Roles}
            }));

            // Takes the lock ID the server returned, so later lock checks and the Go menu handlers
            // use the current lock.
            LockInfo.LockID = ThisLock.ID;
            CalculationID = CurrentTaxPeriodID;

            // These casts rely on the keys added in ProcessUpdateLocalData; renaming a key in one
            // place requires the same change in the other.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];

            // Runs after the options are loaded, because every menu state it sets comes from
            // ThisCalcOptions.
            Workflow();
        }


        private void Workflow()
        {
            try
            {
                // Layout is suspended while several items change and resumed in finally, so the
                // toolbar is laid out again even if reading the options throws.
                tsMain.SuspendLayout();

                // Group and GL recon items stay visible but are disabled when unavailable, while
                // the royalties and trial balance items are hidden instead.
                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                btnFC.Enabled = ThisCalcOptions.AllowFC;

                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid()
        {
            // Draws dgvJournal from the data loaded by LoadLists, passing true and false as
            // DrawGrid's two flags.
            DrawGrid(dgvJournal, true, false);
        }

        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This is the only Go handler that passes ThisCalculation.ID instead of the tax
                // period ID and lock ID.
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Each of these Go handlers opens a related window for the same company and tax
                // period, passes on the lock from the last fetch, and always gives false as the
                // last argument.
                Program.MainTCForm.ShowRTC(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // DTC also gets ThisCalculation.OpeningBalancesEntered.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, currentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTL(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The Deferred Tax item under Disclosure opens DDT.
                Program.MainTCForm.ShowDDT(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The Income Statement item under Disclosure opens DISBS.
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, currentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Group windows get the company's groups and a date range from the tax year's
                // start to the tax period's end, with the time of day removed by .Date.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Clicking the button part of the split button prints only this calculation; its
                // drop-down item instead asks which calculations to print.
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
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
                // Export works the same way: the button exports this calculation, and the
                // drop-down item opens the selector, which can also include the workbook.
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's checked state is flipped here on each click, and the flag is copied
                // from it, so the two cannot get out of step.
                this.btnFC.Checked = !this.btnFC.Checked;
                this._showFC = this.btnFC.Checked;

                // A full refetch is needed because the server builds the grid data for the
                // requested currency.
                this.DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        private void dgvJournal_SelectionChanged(object sender, EventArgs e)
        {
            // Passes the grid to SetNumOp on every selection change.
            SetNumOp(dgvJournal);
        }

        public override GeneralCalcOptions GetCalcOptions()
        {
            // Null until the first LoadLists has run.
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            // Reads the same option that shows or hides the Trial Balance menu item in Workflow.
            return ThisCalcOptions.TBAvailable;
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer code: builds the toolbar, nests the Go menu items (Royalties, Disclosure and
        /// Group each hold their own sub-items), wires every click handler above and sets up
        /// dgvJournal as a fill-docked grid where rows can't be added or deleted; add controls
        /// through the designer so this stays in sync.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JournalControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupCTLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
            this.dgvJournal = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnPrint,
            this.btnExport,
            this.tssFC,
            this.btnFC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(992, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.dtcToolStripMenuItem,
            this.itlToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.reconToolStripMenuItem,
            this.glReconToolStripMenuItem,
            this.disclosureToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(44, 22);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // itlToolStripMenuItem
            // 
            this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            this.itlToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.itlToolStripMenuItem.Text = "&CTL";
            this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.rtcToolStripMenuItem.Text = "RT&C";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // rtlToolStripMenuItem
            // 
            this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            this.rtlToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.rtlToolStripMenuItem.Text = "RT&L";
            this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
            // 
            // reconToolStripMenuItem
            // 
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.reconToolStripMenuItem.Text = "&Recon";
            this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
            // 
            // glReconToolStripMenuItem
            // 
            this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            this.glReconToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.glReconToolStripMenuItem.Text = "&GL Recon";
            this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
            // 
            // disclosureToolStripMenuItem
            // 
            this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // incomeStatementToolStripMenuItem
            // 
            this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
            this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click);
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
            this.deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupISToolStripMenuItem,
            this.groupDTToolStripMenuItem,
            this.groupCTLToolStripMenuItem});
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.groupToolStripMenuItem.Text = "G&roup";
            // 
            // groupISToolStripMenuItem
            // 
            this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
            this.groupISToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.groupISToolStripMenuItem.Text = "&Income Statement";
            this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
            // 
            // groupDTToolStripMenuItem
            // 
            this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
            this.groupDTToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.groupDTToolStripMenuItem.Text = "&Deferred Tax";
            this.groupDTToolStripMenuItem.Click += new System.EventHandler(this.groupDTToolStripMenuItem_Click);
            // 
            // groupCTLToolStripMenuItem
            // 
            this.groupCTLToolStripMenuItem.Name = "groupCTLToolStripMenuItem";
            this.groupCTLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
            this.groupCTLToolStripMenuItem.Click += new System.EventHandler(this.groupCTLToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 25);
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
            this.btnExport.Size = new System.Drawing.Size(66, 22);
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
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 25);
            // 
            // btnFC
            // 
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(134, 22);
            this.btnFC.Text = "Functional Currency";
            this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
            // 
            // dgvJournal
            // 
            this.dgvJournal.AllowUserToAddRows = false;
            this.dgvJournal.AllowUserToDeleteRows = false;
            this.dgvJournal.ColumnHeadersHeight = 15;
            this.dgvJournal.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(32, 31, 53);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvJournal.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvJournal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvJournal.Location = new System.Drawing.Point(0, 25);
            this.dgvJournal.Name = "dgvJournal";
            this.dgvJournal.RowHeadersWidth = 21;
            this.dgvJournal.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvJournal.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvJournal.Size = new System.Drawing.Size(992, 686);
            this.dgvJournal.TabIndex = 1;
            this.dgvJournal.SelectionChanged += new System.EventHandler(this.dgvJournal_SelectionChanged);
            // 
            // JournalControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvJournal);
            this.Controls.Add(this.tsMain);
            this.Name = "JournalControl";
            this.Size = new System.Drawing.Size(992, 711);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvJournal, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
