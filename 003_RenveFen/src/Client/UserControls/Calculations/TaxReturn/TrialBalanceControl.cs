#region Usings

using DevExpress.XtraBars;
using System;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;

#endregion Usings

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public class TrialBalanceControl : Base.TrialBalanceControl
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TrialBalanceControl));

        #region Public members

        public TrialBalanceControl()
        {
            InitializeComponent();

            // Marks this trial balance as belonging to a tax return calculation.
            CalculationType = "TR";
        }

        /// <summary>
        /// This adds the go menu items
        /// </summary>
        protected override void AddGoMenuItems ()
        {
            // The base items are added first, so these entries appear after them in the Go menu.
            base.AddGoMenuItems();

            try
            {
                // Menu changes are batched between BeginUpdate and EndUpdate; the finally block
                // makes sure EndUpdate runs even if adding an item throws, so the bar is not left
                // frozen.
                barMenu.BeginUpdate ();

                var btnCTC = new BarButtonItem(bmMergedReport, "&CTC");
                btnCTC.ItemClick += this.btnCTC_Click;
                btnGo.AddItem(btnCTC);

                var btnDTC = new BarButtonItem(bmMergedReport, "&DTC");
                btnDTC.ItemClick += this.btnDTC_Click;
                btnGo.AddItem(btnDTC);

                // Kept in a field so Workflow can show or hide the whole submenu, which holds both
                // the RTC and Journal entries.
                royaltiesMenu = new BarSubItem(bmMergedReport, "&Royalties");
                btnGo.AddItem(royaltiesMenu);

                var btnRTC = new BarButtonItem(bmMergedReport, "&RTC");
                btnRTC.ItemClick += this.btnRTC_Click;
                royaltiesMenu.AddItem(btnRTC);

                var btnJournal = new BarButtonItem(bmMergedReport, "&Journal");
                btnJournal.ItemClick += this.btnJournal_Click;
                royaltiesMenu.AddItem(btnJournal);

                var btnWorkbook = new BarButtonItem(bmMergedReport, "&Workbook");
                btnWorkbook.ItemClick += this.btnWorkbook_Click;
                btnGo.AddItem(btnWorkbook);
            }
            finally
            {
                barMenu.EndUpdate ();
            }
        }
        /// <summary>
        /// This is the event handler for the CTC go menu item.
        /// </summary>
        /// <param name="sender"> The item that was clicked</param>
        /// <param name="e">Event args</param>
        private void btnCTC_Click(object sender, EventArgs e)
        {
            try
            {
                // Navigation failures are passed to the shared error handler instead of escaping
                // the click event.
                Program.MainTCForm.ShowTRCTC(CurrentCompanyID, CalculationID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// This is the event handler for the DTC go menu item
        /// </summary>
        /// <param name="sender">>The item that was clicked</param>
        /// <param name="e">Event args</param>
        private void btnDTC_Click(object sender, EventArgs e)
        {
            try
            {
                // DTC, Journal and Workbook take the lock ID of this screen, while CTC and RTC are
                // opened without it.
                Program.MainTCForm.ShowTRDTC(CurrentCompanyID, CalculationID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// This is a menu item on the trial balance for RTC
        /// </summary>
        /// <param name="sender">the item that was clicked</param>
        /// <param name="e">the event</param>
        private void btnRTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRRTC(CurrentCompanyID, CalculationID, Guid.Empty, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// This is a menu item on the trial balance for the journal
        /// </summary>
        /// <param name="sender">the object clicked</param>
        /// <param name="e">the event</param>
        private void btnJournal_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRJournal (CurrentCompanyID, CalculationID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// This is a menu item on the trial balance for the workbook
        /// </summary>
        /// <param name="sender">the object clicked</param>
        /// <param name="e">the event</param>
        private void btnWorkbook_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        public override string Title
        {
            // The title comes from the calculation options, so it follows whatever those options
            // hold when it is read.
            get { return ThisCalcOptions.Title; }
        }

        /// <summary>
        /// This handles the forms setup
        /// </summary>
        protected override void FormSetup()
        {
            base.FormSetup();

            // Lock details tie this screen to the company rather than the tax return year, under
            // the screen code "TTB".
            LockInfo.LockID = CurrentLockID;
            LockInfo.CalculationType = "Company";
            LockInfo.ItemID = CurrentCompanyID;
            LockInfo.Screen = "TTB";

            // Identity keys let other windows recognise this one by company, tax return year and
            // window kind.
            _identity = new System.Collections.Generic.Dictionary<string, string>
            {
                { "CompanyID", CurrentCompanyID.ToString() },
                { "TRYearID", CalculationID.ToString() },
                { "Window", "TRTrialBalance"}
            };
        }

        /// <summary>
        /// This handles the form refresh
        /// </summary>
        /// <param name="sender">Origonator</param>
        /// <param name="e">Event arguments</param>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            bool refresh;

            try
            {
                // The base refresh always runs first, even when this screen then decides the event
                // is not for it.
                base.RefreshForm(sender, e);
                // Starts false on every call so a refresh happens only when both the state-change
                // key and a matching year are present; a null Objects map means no refresh.
                refresh = false;
               
                // Only refresh for a calculation state change that applies to us
                if ((e.Objects != null) && (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") == true))
                {
                  // A state change for a different tax return year is ignored; the year ID is
                  // compared as a string, so the sender must put it in the same ToString form as
                  // CalculationID.
                  if (e.Objects.ContainsKey("TRYearID") && (e.Objects["TRYearID"] == CalculationID.ToString()))
                        refresh = true;
                }
                // Refresh the form if the calculation matches
                if (refresh)
                    DoRefresh ();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// This handles the workflow
        /// </summary>
        protected override void Workflow()
        {
            base.Workflow ();
            // Royalties submenu is shown only when the calculation options report royalties as
            // available; it is hidden rather than removed, so it must already exist from
            // AddGoMenuItems before Workflow runs.
            royaltiesMenu.Visibility = (ThisCalcOptions.RoyaltyAvailable == true)? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        public override GeneralCalcOptions GetCalcOptions ()
        {
            return ThisCalcOptions;
        }
        
        public override CalculationSelection GetCalculationTypeSelection ()
        {
            return CalculationSelection.TaxReturn;
        }

        public override bool HasTrialBalance ()
        {
            // Whether a trial balance exists is decided by the calculation options, not by this
            // control.
            return ThisCalcOptions.TBAvailable;
        }
        #endregion Public members


        #region Protected members

        /// <summary>
        /// Disposes of any components
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true; the base class is
            // always disposed afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Protected members


        #region Private members

        /// <summary>
        /// Components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// This performs the component initialisation
        /// </summary>
        private void InitializeComponent ()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// The royalties
        /// </summary>
        private BarSubItem royaltiesMenu;

        #endregion Private members
    }
}
