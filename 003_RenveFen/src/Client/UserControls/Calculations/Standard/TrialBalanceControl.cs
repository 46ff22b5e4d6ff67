/*
 * Extends the base trial balance control for calculation type "TP" by adding a set of items to the
 * Go menu. Each item's click handler opens a related screen through Program.MainTCForm, passing
 * the current company, calculation and lock IDs, and sends any exception to Program.HandleError.
 * FormSetup fills in the lock details and an identity dictionary, and RefreshForm reloads only
 * when a calculation-state notification names this tax period. The royalties and group submenus
 * are stored in fields during AddGoMenuItems so that Workflow can later show or hide them from
 * ThisCalcOptions, which means AddGoMenuItems must run before Workflow.
 */
using RenveFen.Tracer.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraBars;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Client.UserControls.Calculations.Standard;

[TraceLevel(TracingLevel.EnterExit)]
public class TrialBalanceControl : Base.TrialBalanceControl
    {
        /// <summary>
        /// Kept as a field rather than a local because Workflow changes its visibility after the
        /// menu is built; the disclosure submenu never changes, so it stays a local.
        /// </summary>
        private BarSubItem royaltiesMenu;
        private BarSubItem groupMenu;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose(bool).
        /// </summary>
        private IContainer components = null;
        public TrialBalanceControl()
        {
            InitializeComponent();
            // Set after InitializeComponent so the control is built before its calculation type is
            // assigned.
            CalculationType = "TP";
        }

        protected override void AddGoMenuItems()
        {
            // Runs first so the base menu items come before the ones added here in btnGo.
            base.AddGoMenuItems();

            // Additions are wrapped in BeginUpdate/EndUpdate, and EndUpdate sits in finally so
            // that an exception while building items cannot leave barMenu stuck in update mode.
            try
            {
                barMenu.BeginUpdate();

                /////// CTC
                BarButtonItem barButtonCTC = new BarButtonItem(bmMergedReport, "&CTC");
                barButtonCTC.ItemClick += btnCTC_Click;
                btnGo.AddItem(barButtonCTC);

                /////// DTC
                BarButtonItem barButtonDTC = new BarButtonItem(bmMergedReport, "&DTC");
                barButtonDTC.ItemClick += btnDTC_Click;
                btnGo.AddItem(barButtonDTC);

                /////// CTL
                BarButtonItem barButtonCTL = new BarButtonItem(bmMergedReport, "&CTL");
                barButtonCTL.ItemClick += btnCTL_Click;
                btnGo.AddItem(barButtonCTL);

                #region Royalties

                // This submenu is added to btnGo empty and then filled with AddItem; the
                // disclosure and group submenus instead receive their children as a constructor
                // array.
                royaltiesMenu = new BarSubItem(bmMergedReport, "&Royalties");
                btnGo.AddItem(royaltiesMenu);

                #region RTC

                BarButtonItem barButtonRTC = new BarButtonItem(bmMergedReport, "&RTC");
                barButtonRTC.ItemClick += btnRTC_Click;
                royaltiesMenu.AddItem(barButtonRTC);

                #endregion

                #region RTL

                // The caption has no ampersand, so unlike most items here this one gets no
                // keyboard access key; the same holds for "Recon".
                BarButtonItem barButtonRTL = new BarButtonItem(bmMergedReport, "RTL");
                barButtonRTL.ItemClick += btnRTL_Click;
                royaltiesMenu.AddItem(barButtonRTL);

                #endregion

                #endregion

                /////// Recon
                BarButtonItem barButtonRecon = new BarButtonItem(bmMergedReport, "Recon");
                barButtonRecon.ItemClick += btnRecon_Click;
                btnGo.AddItem(barButtonRecon);

                /////// GL Recon
                BarButtonItem barButtonGLR = new BarButtonItem(bmMergedReport, "&GL Recon");
                barButtonGLR.ItemClick += btnGLR_Click;
                btnGo.AddItem(barButtonGLR);

                /////// Disclosure
                #region Disclosure

                #region Company

                BarButtonItem barIncomeStatement = new BarButtonItem(bmMergedReport, "&Income Statement");
                // Company-level income statement item; it opens the DISBS screen for the current
                // calculation.
                barIncomeStatement.ItemClick += btnDISBS_Click;

                BarButtonItem barDeferredTax = new BarButtonItem(bmMergedReport, "&Deferred Tax");
                barDeferredTax.ItemClick += btnDDT_Click;

                // Both company disclosure items are placed under one submenu, which is then
                // attached to btnGo.
                BarSubItem disclosureMenu = new BarSubItem(bmMergedReport, "Disc&losure",
                    new BarItem[] { barIncomeStatement, barDeferredTax });
                btnGo.AddItem(disclosureMenu);
                #endregion

                #region Group

                // Shares its caption with the company item but calls a group handler, which works
                // from the company's groups and a date range rather than from CalculationID.
                BarButtonItem groupInc = new BarButtonItem(bmMergedReport, "&Income Statement");
                groupInc.ItemClick += btnGDISBS_Click;

                BarButtonItem groupDefTax = new BarButtonItem(bmMergedReport, "&Deferred Tax");
                groupDefTax.ItemClick += btnGDDT_Click;

                BarButtonItem groupCurLiab = new BarButtonItem(bmMergedReport, "Current Tax &Liability");
                groupCurLiab.ItemClick += btnGCTL_Click;

                // Assigned to the field so Workflow can hide the whole group submenu when groups
                // are not available.
                groupMenu = new BarSubItem(bmMergedReport, "Grou&p", new BarItem[] { groupInc, groupDefTax, groupCurLiab });
                btnGo.AddItem(groupMenu);
                #endregion

                #endregion

                #region Journal
                BarButtonItem barButtonJournal = new BarButtonItem(bmMergedReport, "&Journal");
                barButtonJournal.ItemClick += btnJournal_Click;
                btnGo.AddItem(barButtonJournal);
                #endregion

                #region Workbook
                // Target-typed new, the same as the explicit constructor used for the other items.
                BarButtonItem barButtonWorkbook = new(bmMergedReport, "&Workbook");
                barButtonWorkbook.ItemClick += btnWorkbook_Click;
                btnGo.AddItem(barButtonWorkbook);
                #endregion
            }
            finally
            {
                barMenu.EndUpdate();
            }
        }

        #region Calc Screens
        private void btnCTC_Click(object sender, EventArgs e)
        {
            try
            {
                // This is the only handler that reads the ID from ThisCalculation rather than
                // CalculationID, and it passes no lock ID.
                Program.MainTCForm.ShowCTC(this.CurrentCompanyID, this.ThisCalculation.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnRTC_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTC(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        
        private void btnDTC_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other screens, DTC also receives whether opening balances were
                // entered, along with a trailing false flag.
                Program.MainTCForm.ShowDTC(this.CurrentCompanyID, this.CalculationID, this.ThisCalculation.OpeningBalancesEntered, this.ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        
        private void btnCTL_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTL(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        
        private void btnRTL_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnRecon_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnGLR_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Disclosure
        private void btnDISBS_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDDT_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Group
        private void btnGDISBS_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from the start of the tax year to the end of the current tax
                // period, not from the period's start. .Date drops the time part of both bounds.
                Program.MainTCForm.ShowGroupDISBS(this.CurrentCompanyID, this.ThisCompanyGroups,
                    this.ThisTaxYear.StartDate.Date, this.ThisTaxPeriod.EndDate.Date, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void btnGDDT_Click(object sender, EventArgs e)
        {
            try
            {
                // Same arguments and date range as the group income statement handler.
                Program.MainTCForm.ShowGroupDDT(this.CurrentCompanyID, this.ThisCompanyGroups, 
                    this.ThisTaxYear.StartDate.Date, this.ThisTaxPeriod.EndDate.Date, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnGCTL_Click(object sender, EventArgs e)
        {
            try
            {
                // Same arguments and date range as the other two group handlers.
                Program.MainTCForm.ShowGroupCTL(this.CurrentCompanyID, this.ThisCompanyGroups, 
                    this.ThisTaxYear.StartDate.Date, this.ThisTaxPeriod.EndDate.Date, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        private void btnJournal_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnWorkbook_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(this.CurrentCompanyID, this.CalculationID, this.ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }


    /// <summary>
    /// The title comes from the calculation options, not from a fixed string.
    /// </summary>
    public override string Title => ThisCalcOptions.Title;

    protected override void FormSetup()
        {
            // Base setup runs first, so the IDs read below are expected to be set by then.
            base.FormSetup();

            this.LockInfo.LockID = CurrentLockID;
            // The lock is recorded against the company rather than the calculation, so ItemID
            // holds the company ID cast to long, and Screen marks it as the trial balance.
            this.LockInfo.CalculationType = "Company";
            this.LockInfo.ItemID = (long) this.CurrentCompanyID;
            this.LockInfo.Screen = "TB";

            // The TaxPeriodID entry holds CalculationID, which is the same value RefreshForm
            // compares against the incoming "TaxPeriodID" key.
            this._identity = new Dictionary<string, string>()
            {
                { "CompanyID", this.CurrentCompanyID.ToString() },
                { "TaxPeriodID", this.CalculationID.ToString() },
                { "Window", "TrialBalance" }
            };
        }

    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                // Base refresh handling always runs; the checks below only decide whether a full
                // DoRefresh is added on top of it.
                base.RefreshForm(sender, e);

                bool isCalcStateChange = false;
                // Both keys must be present, and a null Objects map is treated as "not a state
                // change".
                if (e.Objects != null && e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
                {
                    string source = e.Objects["TaxPeriodID"];
                    // The comparison is done on strings. For example, if CalculationID is 42, a
                    // notification carrying TaxPeriodID "42" triggers DoRefresh, while "43" leaves
                    // the form unchanged.
                    if (source == CalculationID.ToString())
                    {
                        isCalcStateChange = true;
                    }
                }

                if (isCalcStateChange)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

    /// <summary>
    /// Depends on AddGoMenuItems having already assigned royaltiesMenu and groupMenu; if they were
    /// still null, these lines would throw.
    /// </summary>
    protected override void Workflow()
        {
            base.Workflow();

            // OnlyInCustomizing hides the submenu during normal use but keeps it available in
            // DevExpress bar customization mode, so the item is never removed from the menu.
            this.royaltiesMenu.Visibility = ThisCalcOptions.RoyaltyAvailable ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;
            this.groupMenu.Visibility = ThisCalcOptions.GroupsAvailable ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;
        }

    /// <summary>
    /// Returns the same options object that drives Title, HasTrialBalance and Workflow's menu
    /// visibility.
    /// </summary>
    public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

    public override CalculationSelection GetCalculationTypeSelection()
        {
            // This control always reports itself as the primary calculation selection.
            return CalculationSelection.Primary;
        }


    public override bool HasTrialBalance()
        {
            // Whether a trial balance exists is decided by the options flag rather than by any
            // data loaded here.
            return ThisCalcOptions.TBAvailable;
        }

    protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose, not during finalization; base
            // disposal always follows.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    /// <summary>
    /// All this sets up is the components container; the menu items are created in AddGoMenuItems
    /// instead.
    /// </summary>
    private void InitializeComponent()
        {
            components = new Container();
        }
    }
