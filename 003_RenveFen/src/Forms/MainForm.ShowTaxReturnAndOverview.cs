/*
 * Opens the tax-return windows (combined RTC, DTC, journal, trial balance and workbook) and the
 * overview pane as tabbed documents in the main form, and handles some menu clicks. Each Show
 * method builds an options dictionary that identifies the requested window and passes it to
 * BringWindowToFront. Only when that call returns false does the method create the control, set
 * its lock, company and year, call Initialise and hand it to AddDocument. Some controls are added
 * only if CanShow allows it. The DTC and workbook overloads then send a navigation refresh through
 * Program.DoRefresh, so the window moves to an item or cell whether it was reused or just created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Serilog;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList.Nodes;
using RenveFen;
using RenveFen.Logic;
using RenveFen.Data;
using RenveFen.Data.Logic;
using RenveFen.Framework;
using RenveFen.Framework.Data;
using RenveFen.Framework.Logic;
using RenveFen.Controls;
using RenveFen.Forms.Wizards;
using RenveFen.Forms.Dialogs;
using RenveFen.Handlers;
using RenveFen.Helpers;
using RenveFen.Helpers.Entities;
using RenveFen.Helpers.Logic;
using RenveFen.Helpers.Objects;
using RenveFen.Logic.Helpers;
using RenveFen.Resources;
using RenveFen.UserControls;
using RenveFen.UserControls.Security;
using RenveFen.UserControls.Calculations;
using RenveFen.UserControls.Calculations.Global;
using RenveFen.UserControls.Calculations.Financials;
using RenveFen.UserControls.Calculations.TaxReturn;
using RenveFen.UserControls.Logs;
using RenveFen.UserControls.Perform;
using RenveFen.UserControls.Global;
using RenveFen.UserControls.Taxes;
using RenveFen.UserControls.Base;
using UnitsNet;
using UnitsNet.Serialization.JsonNet;
using DevExpress.Data.Filtering;

namespace RenveFen.Forms
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Uses the single group directly when the list holds exactly one. Otherwise, including an
        /// empty list, it asks the user through a selector limited to taxpayer groups. If that
        /// dialog is not confirmed, prmGroupID stays null and no window opens. companyID is used
        /// only by the selector.
        /// </summary>
        public void ShowTRCombinedRTC(int companyID, int trYearID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID)
        {
            int? prmGroupID = null;
            if (groups.Count == 1)
            {
                prmGroupID = groups[0].ID;
            }
            else
            {
                var frmGroupSelector = new RenveFen.Forms.Dialogs.GroupSelector(true);
                frmGroupSelector.CurrentCompanyID = companyID;
                frmGroupSelector.SelectionType = RenveFen.Forms.Dialogs.GroupSelector.GroupSelectionType.TaxPayersOnly;
                if (frmGroupSelector.ShowDialog(this) == DialogResult.OK)
                {
                    prmGroupID = frmGroupSelector.SelectedGroup.ID;
                }
            }

            if (prmGroupID != null)
            {
                // The window is matched by group and period end date. The "O" round-trip format
                // gives the same date the same string each time, so repeated requests find the
                // existing window instead of opening a duplicate.
                var options = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "CombinedTRRTC" },
                    { "GroupID", prmGroupID.ToString() },
                    { "TaxPeriodEndDate", endDate.ToString("O") }
                };
                if (!BringWindowToFront(options))
                {
                    // Every Current* value is set before Initialise, so initialisation sees the
                    // group, year and period. AddDocument runs only if CanShow(this) returns true.
                    var ctlRTCCombControl = new CombRTCControl();
                    ctlRTCCombControl.CurrentLockID = lockID;
                    ctlRTCCombControl.CurrentGroupID = prmGroupID.Value;
                    ctlRTCCombControl.CurrentTRYearID = trYearID;
                    ctlRTCCombControl.CurrentStartDate = startDate;
                    ctlRTCCombControl.CurrentEndDate = endDate;
                    ctlRTCCombControl.Initialise();
                    if (ctlRTCCombControl.CanShow(this))
                    {
                        AddDocument(ctlRTCCombControl);
                    }
                }
            }
        }

        /// <summary>
        /// Passes itemID 0 and an empty qualifier, which makes the full overload skip the
        /// navigation refresh.
        /// </summary>
        public void ShowTRDTC(int companyID, int trYearID, Guid lockID)
        {
            ShowTRDTC(companyID, trYearID, lockID, 0, string.Empty);
        }

        public void ShowTRDTC(int companyID, int trYearID, Guid lockID, long itemID, string qualifier)
        {
            // Only the window type and year take part in matching, so companyID and lockID play no
            // part in deciding whether an existing DTC window is reused.
            var options = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "TRDTC" },
                    { "TRYearID", trYearID.ToString() }
                };
            if (!BringWindowToFront(options))
            {
                var trdtcControl = new DTCControl();
                trdtcControl.CurrentLockID = lockID;
                trdtcControl.CurrentCompanyID = companyID;
                trdtcControl.CurrentTRYearID = trYearID;

                trdtcControl.Initialise();
                if (trdtcControl.CanShow(this))
                {
                    AddDocument(trdtcControl);
                    // CheckMapping runs only after the control has been added as a document, and
                    // only for a newly created window.
                    trdtcControl.CheckMapping();
                }
                else
                {
                    // Returns early when the control declines to show, so no navigation request is
                    // sent for a window that does not exist.
                    return;
                }
            }

            // Navigation is requested for a reused window as well as a new one. An itemID of 0
            // means no target. The DTC-NAVIGATE refresh carries the year, item and qualifier.
            if (itemID != 0)
            {
                Program.DoRefresh(new RefreshData("MainForm-ShowTRDTC")
                {
                    { "TRDTC-NAVIGATE" },
                    { "TRYearID", trYearID.ToString() },
                    { "ItemID", itemID.ToString() },
                    { "Qualifier", qualifier }
                });
            }
        }

        public void ShowTRJournal(int companyID, int trYearID, Guid lockID)
        {
            var options = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "TRJournal" },
                    { "TRYearID", trYearID.ToString() }
                };
            if (!BringWindowToFront(options))
            {
                var trjournalControl = new RenveFen.UserControls.Calculations.TaxReturn.JournalControl();
                trjournalControl.CurrentLockID = lockID;
                trjournalControl.CurrentCompanyID = companyID;
                trjournalControl.CurrentTRYearID = trYearID;

                trjournalControl.Initialise();
                if (trjournalControl.CanShow(this))
                {
                    AddDocument(trjournalControl);
                }
            }
        }

        public void ShowTRTrialBalance(int companyID, int trYearID, Guid lockID)
        {
            // CalculationType "TR" together with the year as CalculationID keeps this
            // trial-balance window apart from others of the same window type that use other
            // calculation types.
            var options = new Dictionary<string, string>
            {
                { "RequestedWindowType", "TrialBalance" },
                { "CalculationType", "TR" },
                { "CalculationID", trYearID.ToString() }
            };
            if (!BringWindowToFront(options))
            {
                var trialBalanceControl = new TrialBalanceControl();
                trialBalanceControl.CurrentLockID = lockID;
                trialBalanceControl.CurrentCompanyID = companyID;
                trialBalanceControl.CalculationID = trYearID;
                trialBalanceControl.Initialise();
                // The trial balance control is added straight after Initialise, with no CanShow
                // check in between.
                AddDocument(trialBalanceControl);
            }
        }

        public void ShowTRWorkbook(int companyID, int trYearID, Guid lockID)
        {
            ShowTRWorkbook(companyID, trYearID, lockID, string.Empty);
        }

        /// <summary>
        /// sheetLocation names the cell to jump to. A null, empty or whitespace value opens or
        /// refocuses the workbook without navigating.
        /// </summary>
        public void ShowTRWorkbook(int companyID, int trYearID, Guid lockID, string sheetLocation)
        {
            var options = new Dictionary<string, string>
            {
                { "RequestedWindowType", "Workbook" },
                { "CalculationType", "TR" },
                { "CalculationID", trYearID.ToString() }
            };

            if (!BringWindowToFront(options))
            {
                var workbookControl = new WorkbookControl();
                workbookControl.CurrentLockId = lockID;
                workbookControl.CurrentCompanyId = companyID;
                workbookControl.CalculationID = trYearID;
                workbookControl.Initialise();
                AddDocument(workbookControl);
            }

            if (!string.IsNullOrWhiteSpace(sheetLocation))
            {
                // Broadcasts WORKBOOK-NAVIGATE keyed by calculation type and ID, so it reaches the
                // workbook whether it was already open or was just added.
                Program.DoRefresh(new RefreshData("MainForm-ShowTRWorkbook")
                {
                    { "WORKBOOK-NAVIGATE" },
                    { "CalculationType", "TR"},
                    { "CalculationID", trYearID.ToString() },
                    { "Cell", sheetLocation },
                });
            }
        }

        #region Navbar

        /// <summary>
        /// Runs the tax calculation wizard modally. When the wizard reports a new calculation ID,
        /// the calculation opens through Program.MainTCForm.ShowCTC, which expects
        /// NewCalculationCompanyID to hold a value as well. Any exception goes to
        /// Program.HandleError.
        /// </summary>
        private void MenuItemOnItemClick_FileOpen(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                var wizTaxCalcWizard = new RenveFen.Forms.Wizards.TaxCalculationWizard();
                wizTaxCalcWizard.ShowDialog(this);
                if (wizTaxCalcWizard.NewCalculationID.HasValue)
                {
                    Program.MainTCForm.ShowCTC(wizTaxCalcWizard.NewCalculationCompanyID.Value, wizTaxCalcWizard.NewCalculationID.Value);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Creates the overview only when no overview window is found. The new document is pinned
        /// with its pin button hidden, then focused, activated and selected in tvMain.
        /// </summary>
        public void ShowOverview()
        {
            try
            {
                var options1 = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "Overview" }
                };
                if (!BringWindowToFront(options1))
                {
                    var overviewControl = new OverviewControl();
                    // The result of AddDocument is cast with as, so the following property and
                    // Pinned calls depend on it being a Document.
                    var overviewDocument = AddDocument(overviewControl) as Document;
                    overviewDocument.Properties.ShowPinButton = DevExpress.Utils.DefaultBoolean.False;
                    overviewDocument.Pinned = true;
                    overviewDocument.Form.Focus();
                    overviewDocument.Manager.View.ActivateDocument(overviewControl);
                    (tvMain.Controller as IBaseViewController).Activate(overviewDocument);
                    tvMain.Controller.Select(overviewDocument);
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Calls BringWindowToFront with the same options again after ShowOverview. When an
        /// overview already exists, the lookup therefore runs twice.
        /// </summary>
        private void MenuItemOnItemClick_Overview(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowOverview();
            var options1 = new Dictionary<string, string>
            {
                { "RequestedWindowType", "Overview" }
            };
            BringWindowToFront(options1);
        }

        private void MenuItemOnItemClick_NewCompany(System.Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // The masked comparison is true only when both Ctrl and Shift are held; Alt or
                // other keys do not change the result. That combination opens NewCompanyWizard2,
                // and any other click opens NewCompanyWizard.
                if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) == (Keys.Control | Keys.Shift))
                {
                    var wizNewCompany2 = new RenveFen.Forms.Wizards.NewCompanyWizard2();
                    // Both wizards report new companies through ctcCompanyWizard_CompanyCreated.
                    // The handler must be attached before ShowDialog, because the modal call
                    // returns only after the wizard closes.
                    wizNewCompany2.CompanyCreated += ctcCompanyWizard_CompanyCreated;
                    wizNewCompany2.ShowDialog(this);
                }
                else
                {
                    var wizNewCompany = new RenveFen.Forms.Wizards.NewCompanyWizard();
                    wizNewCompany.CompanyCreated += ctcCompanyWizard_CompanyCreated;
                    wizNewCompany.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion
    }
}
