/*
 * A tax-period calculation screen that fetches its data from the server, shows it in one grid, and
 * links to related screens. OnLoad restores the lock and calls DoRefresh, which runs LoadLists,
 * then PopulateGrid, then the base refresh. LoadLists posts the tax period, the
 * functional-currency flag, the lock and the roles to "DTC/GetDTViewOBXML". It then reads the
 * calculation options and the two currencies out of LocalData and applies the options to the
 * toolbar in Workflow. RefreshForm reloads the screen when other windows report a matching change,
 * and each toolbar handler opens a related screen with the current company, period and lock.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using System.Xml.XPath;
using AutoMapper;
using Serilog;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities.Xml;
using EnumsNET;
using Newtonsoft.Json;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using XmlHelpers = RenveFen.Utilities.Xml.XmlHelpers;

#endregion

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public class DTCViewOB : ExportableControl
    {
        #region Declarations
        /// <summary>
        /// Lock identifier handed in by whoever opens the screen. OnLoad copies it into LockInfo,
        /// and LoadLists later overwrites LockInfo.LockID with the server's lock.
        /// </summary>
        private Guid _intCurrentLockID;
        private int _intCurrentCompanyID;
        /// <summary>
        /// Key of the loaded data. It is sent to the server, compared in CanBringToFront and
        /// RefreshForm, and used as CalculationID.
        /// </summary>
        private int _intCurrentTaxPeriodID;
        /// <summary>
        /// Stays null until LoadLists runs. Title, Workflow, the print and export selectors,
        /// GetCalcOptions and HasTrialBalance all read it, so they depend on at least one refresh
        /// having happened.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Both currencies are set in LoadLists and read in RefreshForm. They decide whether an
        /// exchange-rate change applies to this screen.
        /// </summary>
        private Currency ThisLC;
        private Currency ThisFC;
        /// <summary>
        /// Toggled only by btnFC. It is sent to the server as "ShowFC" on each load and passed as
        /// text in the print/export options.
        /// </summary>
        private bool _showFC = false;


        #endregion

        #region Properties

        public Guid CurrentLockID
        {
            get
            {
                return _intCurrentLockID;
            }
            set
            {
                _intCurrentLockID = value;
            }
        }

        public int CurrentCompanyID
        {
            get
            {
                return _intCurrentCompanyID;
            }
            set
            {
                _intCurrentCompanyID = value;
            }
        }

        public int CurrentTaxPeriodID
        {
            get
            {
                return _intCurrentTaxPeriodID;
            }
            set
            {
                _intCurrentTaxPeriodID = value;
            }
        }

        /// <summary>
        /// Fixed selection for this screen. GetCalculationTypeSelection returns it, and
        /// GetPrintExportOptions uses the same enum value as its dictionary key.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.Deductible_Timing_Differences_Original;
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Only builds the controls and registers the grid. No data is loaded until OnLoad calls
        /// DoRefresh.
        /// </summary>
        public DTCViewOB()
        {
            InitializeComponent();

            CalculationType = "TP";

            // dgvOB is the single grid on this screen. PopulateGrid and the selection handler also
            // pass it to the base.
            BindToDataGridView(dgvOB);
        }
        #endregion

        #region Base Class

        /// <summary>
        /// Throws if read before LoadLists has assigned ThisCalcOptions.
        /// </summary>
        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        /// <summary>
        /// Runs the base load first, then fills in LockInfo and fetches the data. Any exception
        /// goes to Program.HandleError, so a failed load leaves the screen open but empty.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Restore lock in case we've lost it
                LockInfo.LockID = CurrentLockID;
                // The lock is taken at company level, so ItemID is the company ID and not the tax
                // period ID.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DTVOB";

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// The order matters. LoadLists fills LocalData and ThisCalcOptions before the grid is
        /// drawn, and the base refresh runs last.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();

            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <summary>
        /// When the base already matches, that result is kept. Otherwise the screen matches only if
        /// both keys are present, RequestedWindowType is "DTCVOB" and TaxPeriodID equals the
        /// current period as text. For example, {"RequestedWindowType":"DTCVOB","TaxPeriodID":"42"}
        /// matches when CurrentTaxPeriodID is 42. A null list or a missing key leaves the base
        /// result unchanged.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool blnCanBring = base.CanBringToFront(matchList);

            try
            {
                if (!blnCanBring)
                {
                    if (matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            if (matchList["RequestedWindowType"] == "DTCVOB")
                            {
                                if (matchList.ContainsKey("TaxPeriodID"))
                                {
                                    if (matchList["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                                    {
                                        blnCanBring = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }

            return blnCanBring;
        }

        /// <summary>
        /// Decides from the broadcast's Objects dictionary whether to reload. A refresh happens
        /// when "UPDATE-MAPPING-VALUES" is present and IsMatch agrees, when an
        /// "ExchangeRateManager" broadcast covers this screen's currency pair, or when a "DTCOB" or
        /// "ExchangeRateManager" broadcast carries this TaxPeriodID. A null Objects never
        /// refreshes.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool blnRefresh = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        if (IsMatch(e.Objects))
                        {
                            blnRefresh = true;
                        }
                    }

                    // Has anything changed?
                    string strWindow = string.Empty;
                    // If a "Window" key names any other window, the method returns here. That
                    // discards a refresh already flagged by the mapping-values check above.
                    if (e.Objects.ContainsKey("Window"))
                    {
                        strWindow = e.Objects["Window"];
                        if (strWindow == "DTCOB" || strWindow == "ExchangeRateManager")
                        {
                            if (strWindow == "ExchangeRateManager")
                            {
                                // Both keys must exist and hold integers. A missing key or bad
                                // text throws, and the catch below reports it through HandleError.
                                var ocurrency = int.Parse(e.Objects["OriginCurrencyID"]);
                                var dcurrency = int.Parse(e.Objects["DestinationCurrencyID"]);

                                // The pair matches in either direction. With LC 1 and FC 2, both
                                // origin 1/destination 2 and origin 2/destination 1 trigger a
                                // refresh, but origin 1/destination 3 does not.
                                if (ocurrency == ThisLC.ID && dcurrency == ThisFC.ID 
                                    || ocurrency == ThisFC.ID && dcurrency == ThisLC.ID)
                                { blnRefresh = true; }
                            }

                            if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                // The strWindow variable is reused to hold the period ID. From
                                // here on it no longer holds the window name.
                                strWindow = e.Objects["TaxPeriodID"];
                                if (strWindow == CurrentTaxPeriodID.ToString())
                                { blnRefresh = true; }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                if (blnRefresh)
                {
                    // Before reloading, the user is asked about missing exchange rates. Cancelling
                    // that dialog closes this screen instead of refreshing it.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Adds the calculation options and both currencies, parsed from the received XML, to the
        /// base dictionary. With null data it returns the base dictionary without these three keys,
        /// and the casts in LoadLists then have nothing to read.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            if (data == null)  { return localData; }

            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            localData["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            localData["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);

            return localData;
        }

        /// <summary>
        /// Produces a single entry: this calculation type mapped to "True" or "False", from
        /// bool.ToString of the functional-currency flag.
        /// </summary>
        protected override object GetPrintExportOptions()
        {
            Dictionary<CalculationSelection, string> options = new Dictionary<CalculationSelection, string>
            {
                {CalculationSelection.Deductible_Timing_Differences_Original, _showFC.ToString()}
            };

            return options;
        }

        /// <summary>
        /// The royalty and CBC choices follow the loaded options. Any dialog result other than OK
        /// yields CalculationSelection.None.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            AccCalculationSelector dialog = new AccCalculationSelector
            {
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;

            return dialog.SelectedCalculations;
        }

        /// <summary>
        /// Same as the print selector, except that the workbook choice is always offered here.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            AccCalculationSelector dialog = new AccCalculationSelector
            {
                AllowRoyalty = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;

            return dialog.SelectedCalculations;
        }

        /// <summary>
        /// Underscores in the calculation type become spaces. A company "North", type value
        /// "Deductible_Timing" and period "FY1" give "North - Deductible Timing - FY1.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        #endregion

        #region Private Methods
        #region Screen Initializing Methods
        /// <summary>
        /// Checks the current company and tax period for missing exchange rates. Only a Cancel
        /// result returns false; OK or any other result lets the screen show.
        /// </summary>
        public bool CanShow(IWin32Window parent)
        {
            var erdlg = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.TaxPeriod,
                CurrentCalculationID = CurrentTaxPeriodID,
                CurrentCompanyID = CurrentCompanyID
            };

            if (erdlg.MaybeShow(parent) == DialogResult.Cancel)
                return false;

            return true;
        }
        #endregion

        #region LoadLists

        /// <summary>
        /// The server call runs synchronously on the calling thread. The result is parsed before
        /// ThisLock or LocalData is read, and Workflow runs only after ThisCalcOptions has been
        /// assigned from the freshly parsed data.
        /// </summary>
        private void LoadLists()
        {
            string strResult = Utils.ServerPostCall<string>("DTC/GetDTViewOBXML",
                new Dictionary<string, object>
                {
                        {"TaxPeriodID", CurrentTaxPeriodID},
                        {"ShowFC", _showFC},
                        {"LockInfo", LockInfo},
                        {"Roles", Program.Roles}
                });


            ParseReceivedXML(strResult);

            // Adopts the lock the server returned. Later server calls and the navigation handlers
            // then carry the same lock.
            LockInfo.LockID = ThisLock.ID;

            // Handle Visuals
            CalculationID = CurrentTaxPeriodID;
            
            // The LocalData keys must match the keys written in ProcessUpdateLocalData. The two
            // currency entries must also be assignable to Currency for these casts to succeed.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            
            Workflow();
        }
        #endregion

        /// <summary>
        /// Layout is suspended while the items change, and it is resumed in finally even if an
        /// option read throws. The Group, GL Recon and functional-currency items are only disabled,
        /// while Royalties and Trial Balance are hidden entirely.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

                #region Enable/Disable child screens

                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                btnFC.Enabled = ThisCalcOptions.AllowFC;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                #endregion
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Passes the redraw flag through to the base grid drawing. DoRefresh always passes true.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            // Assign the data store
            DrawGrid(dgvOB, doRedraw);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Unlike the other navigation handlers, this one passes the loaded calculation's ID
        /// instead of the tax period ID, and it passes no lock.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Show CTC
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Show RTC
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Also passes the loaded calculation's OpeningBalancesEntered flag to the target screen.
        /// </summary>
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Show CTL
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Show RTL
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                //Show DDT
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// The group screens receive the company's groups and a date range running from the tax
        /// year's start to the tax period's end. .Date drops any time part from both ends.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #region ToolStrip

        /// <summary>
        /// The check state is flipped by hand, copied into _showFC, and then the data is fetched
        /// again so the server receives the new flag. If the refresh throws, the button and flag
        /// stay toggled.
        /// </summary>
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
        #endregion

        #region GridEvents

        /// <summary>
        /// Updates the base's numeric summary for the cells now selected in the grid.
        /// </summary>
        private void dgvOB_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvOB);
        }
        #endregion

        #endregion

        public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        /// <summary>
        /// Reads the loaded options, so it needs a prior LoadLists, just as Title does.
        /// </summary>
        public override bool HasTrialBalance()
        {
            return ThisCalcOptions.TBAvailable;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, then lets the base
            // release its own resources.
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Builds the toolbar in this order: Go, a separator, Print, Export, a separator and the
        /// functional-currency button, above a grid that fills the rest. RTC and RTL sit under
        /// Royalties, so hiding Royalties in Workflow hides both.
        /// </summary>
        [SuppressMessage("ReSharper", "WrongIndentSize")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DTCViewOB));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnFC = new CheckedToolstripButton();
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
            this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrint = new System.Windows.Forms.ToolStripDropDownButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripDropDownButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.dgvOB = new OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOB)).BeginInit();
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
            this.tsMain.Size = new System.Drawing.Size(1042, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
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
            this.journalToolStripMenuItem,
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
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
            //
            // dtcToolStripMenuItem
            //
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            //
            // itlToolStripMenuItem
            //
            this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            this.itlToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.itlToolStripMenuItem.Text = "&CTL";
            this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
            //
            // royaltiesToolStripMenuItem
            //
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            //
            // rtcToolStripMenuItem
            //
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtcToolStripMenuItem.Text = "RT&C";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            //
            // rtlToolStripMenuItem
            //
            this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            this.rtlToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtlToolStripMenuItem.Text = "RT&L";
            this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
            //
            // reconToolStripMenuItem
            //
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.reconToolStripMenuItem.Text = "&Recon";
            this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
            //
            // glReconToolStripMenuItem
            //
            this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            this.glReconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.glReconToolStripMenuItem.Text = "&GL Recon";
            this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
            //
            // disclosureToolStripMenuItem
            //
            this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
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
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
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
            // journalToolStripMenuItem
            //
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
            //
            // trialBalanceToolStripMenuItem
            //
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            //
            // workbookToolStripMenuItem
            //
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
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
            this.btnPrint.Size = new System.Drawing.Size(54, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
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
            this.btnExport.Size = new System.Drawing.Size(62, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            //
            // selectCalculationsToolStripMenuItem
            //
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            //
            // tssFC
            //
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 25);

            // dgvOB
            // 
            this.dgvOB.AllowUserToAddRows = false;
            this.dgvOB.AllowUserToDeleteRows = false;
            this.dgvOB.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvOB.ColumnHeadersHeight = 15;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(32,31,53);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvOB.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvOB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvOB.Location = new System.Drawing.Point(0, 25);
            this.dgvOB.Name = "dgvOB";
            this.dgvOB.RowHeadersWidth = 21;
            this.dgvOB.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvOB.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvOB.Size = new System.Drawing.Size(1042, 647);
            this.dgvOB.TabIndex = 1;
            this.dgvOB.SelectionChanged += new System.EventHandler(this.dgvOB_SelectionChanged);
            //
            // DTCViewOB
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvOB);
            this.Controls.Add(this.tsMain);
            this.Name = "DTCViewOB";
            this.Size = new System.Drawing.Size(1042, 672);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvOB, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOB)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        /// <summary>
        /// Workflow suspends and resumes this strip's layout while it changes item states.
        /// </summary>
        private ToolStrip tsMain;
        private System.ComponentModel.IContainer components;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupCTLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripSeparator tssFC;
        /// <summary>
        /// A checkable toolbar button whose Checked state is flipped in btnFC_Click. Workflow
        /// enables it only when the options allow functional currency.
        /// </summary>
        private CheckedToolstripButton btnFC;
        /// <summary>
        /// Users cannot add or delete rows, selection is by cell, and each selection change updates
        /// the numeric summary.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvOB;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripDropDownButton btnPrint;
        private ToolStripDropDownButton btnExport;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
    }
}
