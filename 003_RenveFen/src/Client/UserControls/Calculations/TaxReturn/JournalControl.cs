/*
 * Shows the journal of one tax return year for one company in a grid, with a toolbar to open
 * related calculations, print, export and switch to functional currency. On load the control takes
 * its calculation ID and lock details from the properties the caller set. DoRefresh then posts to
 * "TRJournal/GetViewerXML", and LoadLists reads the options, currencies and year back out of
 * LocalData under the keys ProcessUpdateLocalData writes. It then sets the toolbar and redraws the
 * grid. RefreshForm listens for broadcasts from related windows and the exchange rate manager, and
 * reloads only after CanShow passes the missing exchange rate check, closing the window otherwise.
 * The functional-currency flag flows into both the server request and the print/export options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public class JournalControl : ExportableControl
    {
        #region	Data/properties
        /// <summary>
        /// Supplies only the initial lock ID, copied into LockInfo in OnLoad; after each server
        /// reply LoadLists replaces LockInfo.LockID with ThisLock.ID, and this property is not
        /// updated.
        /// </summary>
        public Guid CurrentLockID
        {
            get { return mLockID; }
            set { mLockID = value; }
        }

        /// <summary>
        /// Used as the lock item in OnLoad and passed to every navigation call and the missing
        /// exchange rate check.
        /// </summary>
        public  int CurrentCompanyID
        {
            get { return mCurrentCompanyID; }
            set { mCurrentCompanyID = value; }
        }

        /// <summary>
        /// The ID of the tax return year that is the current focus.
        /// </summary>
        public  int CurrentTRYearID
		{
            // Compared as its default decimal string against "TRYearID" entries in CanBringToFront
            // and RefreshForm, so a sender must format the ID the same way, e.g. 42 matches only
            // "42".
            get { return mCurrentTRYearID; }
            set { mCurrentTRYearID = value; }
        }

        private	Guid				mLockID;
        private	int					mCurrentCompanyID;
        private	int					mCurrentTRYearID;
        /// <summary>
        /// Null until LoadLists first runs; Title, Workflow, the selectors, GetCalcOptions and
        /// HasTrialBalance all read it, so they depend on a completed refresh.
        /// </summary>
        private	GeneralCalcOptions	ThisCalcOptions;
        /// <summary>
        /// ThisLC and ThisFC are compared by ID in RefreshForm to decide whether an exchange rate
        /// change concerns this journal.
        /// </summary>
        private	Currency			ThisLC;
        private Currency            ThisFC;
        private	TRYear				ThisTRYear;
        /// <summary>
        /// False by default and toggled only by btnFC_Click; sent to the server as "ShowFC" and to
        /// print/export as "True" or "False".
        /// </summary>
        private	bool				_showFC;
        #endregion

        #region	Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalControl"/> class.
        /// </summary>
        public JournalControl()
        {
            // Must run before BindToDataGridView, because dgvJournal is created inside
            // InitializeComponent.
            InitializeComponent();
            base.CalculationType = "TR";
            BindToDataGridView(dgvJournal);
        }
        #endregion

        #region Control event handlers
        /// <summary>
        /// Fixed to TRJournal; its ToString is the grid key passed to the comments controller, and
        /// GetCalculationTypeSelection returns it.
        /// </summary>
        protected override	RenveFen.Data.CalculationSelection	CurrentCalculationType
        {
            get { return RenveFen.Data.CalculationSelection.TRJournal; }
        }
        #endregion

        #region	Override methods

        /// <summary>
        /// The title of this calculation window.
        /// </summary>
        public override string Title
        {
            get { return ThisCalcOptions.Title; }
        }

        /// <summary>
        /// Order matters: CalculationID and LockInfo are set before DoRefresh because LoadLists
        /// sends LockInfo to the server. Comment registration comes after, because it needs
        /// ThisCalcOptions. Any exception is reported through Program.HandleError rather than
        /// rethrown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                CalculationID = CurrentTRYearID;

                // The lock is taken at company level, with the company ID as the item and "TJnl"
                // as the screen tag.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TJnl";
                DoRefresh();

                // Placed after DoRefresh because ThisCalcOptions is still null before the first
                // load.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvJournal, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// LoadLists must run first: PopulateGrid and the base refresh rely on the options and data
        /// it has just fetched.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid();
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base match wins; this control adds its own match only when the base declines.
            var ret = base.CanBringToFront(matchList);
            try
            {
                if (!ret)
                {
                    // Matches a request such as
                    // {"RequestedWindowType":"TRJournal","TRYearID":"42"} when this control shows
                    // year 42; a null or incomplete dictionary leaves the base result unchanged.
                    if ((matchList != null) && (matchList.ContainsKey("RequestedWindowType")) &&
                        (matchList["RequestedWindowType"] == "TRJournal") && (matchList.ContainsKey("TRYearID")))
                    {
                        if (matchList["TRYearID"] == CurrentTRYearID.ToString())
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
            return ret;
        }

        /// <summary>
        /// Any matching trigger sets shouldRefresh: a mapping-values update that IsMatch accepts,
        /// an exchange rate change between this journal's two currencies, or a listed window naming
        /// this year. The refresh step then runs once.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                var shouldRefresh = false;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                    {
                        shouldRefresh = true;
                    }
                    var window = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];
                        // Any Window value outside this list returns before the refresh step, even
                        // if the mapping-values check above already matched.
                        if (window != "TRCTC" && window != "TRRTC" &&
                            window != "TRDTC" && window != "TRDTCJournalEditor" && window != "ExchangeRateManager")
                        {
                            return;
                        }

                        #region ExchangeRateManager

                        if (window == "ExchangeRateManager")
                        {
                            // int.Parse throws if either ID is missing or not numeric; the outer
                            // catch reports it. With local currency 3 and functional currency 7,
                            // both 3→7 and 7→3 trigger a refresh, while 3→5 does not.
                            var originCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                            var destinationCurrencyID = int.Parse(e.Objects["DestinationCurrencyID"]);
                            if ((originCurrencyID == ThisLC.ID && destinationCurrencyID == ThisFC.ID) ||
                                (originCurrencyID == ThisFC.ID && destinationCurrencyID == ThisLC.ID))
                            {
                                shouldRefresh = true;
                            }
                        } 
                        #endregion
                        // Checked only when a Window key is present, since it sits inside that
                        // branch; the window variable is reused to hold the year ID string.
                        if (e.Objects.ContainsKey("TRYearID"))
                        {
                            window = e.Objects["TRYearID"];
                            if (window == CurrentTRYearID.ToString())
                            {
                                shouldRefresh = true;
                            }
                        }
                    }
                }
                if (shouldRefresh)
                {
                    // A refresh first re-runs the missing exchange rate check; if the user
                    // cancels, the window is closed by ScreenId instead of being redrawn.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    }
                    else
                    {
                        DoRefresh();
                    }
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// The four keys written here must match the casts in LoadLists. With null data only the
        /// base entries are returned, and none of these keys are added.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            if (data == null) return localData;

            localData["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            // The local and functional currencies are parsed as their own types but read back in
            // LoadLists as Currency.
            localData["LocalCurrency"] = data.ParseAndCreateFromXML<LocalCurrency>();
            localData["FunctionalCurrency"] = data.ParseAndCreateFromXML<FunctionalCurrency>();
            localData["TRYear"] = data.ParseAndCreateFromXML<TRYear>();
            return localData;
        }

        protected override object GetPrintExportOptions()
        {
            // The current functional-currency choice travels with print and export, keyed by this
            // calculation type.
            var ret = new Dictionary<RenveFen.Data.CalculationSelection, string> {{RenveFen.Data.CalculationSelection.TRJournal, _showFC.ToString()}};
            return ret;
        }
                
        /// <summary>
        /// This function is called as a result of the user clicking the 'Select Calculations..' to print a
        /// selection of a calculations.
        /// </summary>
        /// <returns>The calculations selected</returns>
        protected override RenveFen.Data.CalculationSelection GetSelectPrintCalculations()
        {
            // The royalty calculation is offered only when the options allow royalties.
            var selector = new TRCalculationSelector {AllowRTC = ThisCalcOptions.RoyaltyAvailable};
            // Any dialog result other than OK returns 0, the enum's zero value, standing for no
            // selection.
            if (selector.ShowDialog(this) != DialogResult.OK) return 0;
            
            return selector.SelectedCalculations;
        }

		/// <summary>
		/// This function is called as a result of the user clicking the 'Select Calculations..' to export a
		/// selection of a calculations.
		/// </summary>
		/// <returns>The calculations selected</returns>
		protected override RenveFen.Data.CalculationSelection GetSelectExportCalculations()
		{
			// Same as the print selector, except the workbook may also be chosen for export.
			var selector = new TRCalculationSelector
			               {
				               AllowRTC = ThisCalcOptions.RoyaltyAvailable,
				               AllowWorkbook = true
			               };
			if (selector.ShowDialog(this) != DialogResult.OK) return 0;
			
			return selector.SelectedCalculations;
		}

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type value become spaces: company "Co", type
            // "TR_Journal" and year "FY1" give "Co - TR Journal - FY1.xlsx".
            var ret = (ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTRYear.Description + ".xlsx");
            return ret;
        }

        protected override string GetWorkbookExportFileName()
        {
            // With company "Co" and year "FY1" this gives "Co - Workbook - FY1.xlsx".
            var ret = ThisCompany.Name + " - Workbook - " + ThisTRYear.Description + ".xlsx";
            return ret;
        }

        protected override string GetCombinedExportFileName()
        {
            // With company "Co" and year "FY1" this gives "Co - TR - FY1.xlsx".
            var ret = ThisCompany.Name + " - TR - " + ThisTRYear.Description + ".xlsx";
            return ret;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Determines whether this form can be displayed
        /// </summary>
        /// <param name="parent">The parent form to show as the owner of any modal dialog boxes.</param>
        /// <returns>true if the from can show, false otherwise.</returns>
        public bool CanShow(IWin32Window parent)
        {
            // Check for missing exchange rates
            var missingExchangeRates = new MissingExchangeRates
            {
                CurrentCalculationType = ERCalculationSelection.TRJournal,
                CurrentCalculationID = CurrentTRYearID,
                CurrentCompanyID = CurrentCompanyID
            };
            // Only Cancel blocks showing; every other dialog result lets the window show or
            // refresh.
            if (missingExchangeRates.MaybeShow(parent) == DialogResult.Cancel) return false;

            return true;
        }

        /// <summary>
        /// Loads any lists for this calculation type
        /// </summary>
        private void LoadLists()
        {
            // Sends the year, the functional-currency flag, the current lock details and the
            // user's roles, and hands the string reply to ParseReceivedXML.
            ParseReceivedXML(Utils.ServerPostCall<string>
                                 ("TRJournal/GetViewerXML",
                                  new Dictionary<string, object>
                                  {{"TRYearID", CurrentTRYearID}, {"ShowFC", _showFC}, {"LockInfo", LockInfo}, {"Roles", Program.Roles}}));
            // Adopts the lock from the reply, so later server calls and the navigation handlers
            // use ThisLock.ID rather than the ID first set on CurrentLockID.
            LockInfo.LockID = ThisLock.ID;

            // Each cast uses a key that ProcessUpdateLocalData writes; renaming a key in one place
            // and not the other breaks the load.
            ThisCalcOptions = (GeneralCalcOptions) LocalData["CalcOptions"];
            ThisLC = (Currency) LocalData["LocalCurrency"];
            ThisFC = (Currency) LocalData["FunctionalCurrency"];
            ThisTRYear = (TRYear) LocalData["TRYear"];
            // Called last because it reads the ThisCalcOptions just assigned.
            Workflow();
        }

        /// <summary>
        /// Sets up the workflow for the user interface elements
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout is resumed in finally, so a failure while reading the options still
                // leaves the toolbar able to lay out.
                tsMain.SuspendLayout();
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                // The button's enabled state follows AllowFC on every refresh, so it can change
                // when the server options change.
                btnFC.Enabled = ThisCalcOptions.AllowFC;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Populate the grid for display
        /// </summary>
        private void PopulateGrid()
        {
            DrawGrid(dgvJournal, true, false);
        }
        #endregion

        #region	Control Event Handlers
        /// <summary>
        /// Handles the Click event of the ctcToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other navigation handlers, this call passes no lock ID.
                Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CurrentTRYearID, false);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes the lock ID from the latest server reply, not CurrentLockID.
                Program.MainTCForm.ShowTRRTC(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the dtcToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRDTC(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the trialBalanceToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRTrialBalance(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the workbookToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, false);
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnPrint control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the click event of the selectPrintCalculationsToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch(Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        #endregion

		#region Toolbar Event Handlers

        /// <summary>
        /// Announces if the user has toggled the Functional Currency button
        /// </summary>
        /// <param name="sender">The toolstrip control that has announced</param>
        /// <param name="e">The event arguments</param>
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                // The checked state is flipped here by hand and copied into _showFC before
                // DoRefresh, so the new value reaches the server request and later print/export
                // options.
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        #endregion

		#region	Override methods
		/// <summary>
		/// Handles changes in the selection of cells in the datagridview
		/// </summary>
		/// <param name="sender">The dgvJournal object</param>
		/// <param name="e">The event arguments</param>
		private void dgvJournal_SelectionChanged(object sender, EventArgs e)
		{
			// Runs on every cell selection change, including changes caused when DrawGrid redraws
			// the grid.
			SetNumOp(dgvJournal);
		}
		#endregion

		#region General
        /// <summary>
        /// Get the calc options for this control
        /// </summary>
        /// <returns>GeneralCalcOptions object containing the calc options</returns>
        public override GeneralCalcOptions GetCalcOptions()
        {
            // Returns null if called before the first refresh has loaded the options.
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

		/// <summary>
		/// Is a trial balance available?
		/// </summary>
		/// <returns>boolean denoting that the trial balance is available</returns>
		public override bool HasTrialBalance()
		{
            return ThisCalcOptions.TBAvailable;
        }

        protected override void Dispose(bool disposing)
		{
            // Disposes the designer's component container only on an explicit dispose, then lets
            // the base release the rest.
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		#endregion

		#region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssFC;
        private RenveFen.Client.Helpers.Components.CheckedToolstripButton btnFC;
        /// <summary>
        /// Filled by DrawGrid in PopulateGrid and registered with the comments controller in
        /// OnLoad; users cannot add or delete rows.
        /// </summary>
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvJournal;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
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
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
                    this.royaltiesToolStripMenuItem,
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
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                    this.rtcToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.royaltiesToolStripMenuItem.Text = "&Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtcToolStripMenuItem.Text = "RTC";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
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
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 25);
            this.tssFC.Visible = false;
            // 
            // btnFC
            // 
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(134, 22);
            this.btnFC.Text = "Functional Currency";
            this.btnFC.Visible = false;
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
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(32)), ((System.Byte)(31)), ((System.Byte)(53)));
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
