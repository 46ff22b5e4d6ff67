/*
 * A workbook grid window for one calculation, built on the base workbook control. The constructor
 * sets the calculation type, which `GetXmlData` later sends to the server to fetch the workbook
 * XML. `FormSetup` fills in the lock details and identity after the base setup. `Workflow` builds
 * the go menu and hides its workbook button. `RefreshForm` reloads only for state-change events
 * aimed at this calculation, and `SwitchToMapping` opens a detail screen chosen by a tag prefix.
 */
#region Using Directives

using DevExpress.Export;
using DevExpress.Spreadsheet;
using SourceGrid;
using System;
using System.Collections.Generic;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GoMenuHelper;
using RenveFen.Data.CalcOptions;
using RenveFen.Framework;

#endregion

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public class WorkbookControl : Base.WorkbookControl
    {
        #region Declarations

        private System.ComponentModel.IContainer components;

        #endregion
        #region Constructors

        public WorkbookControl()
        {
            InitializeComponent();
            // This runs after `InitializeComponent`, and `GetXmlData` posts the value as
            // "CalculationType".
            CalculationType = "TP";
        }

        #endregion

        #region SourceGrid Overridables
        protected override void AddGoMenuItems()
        {
            base.AddGoMenuItems();
        }

        /// <summary>
        /// Title for the Grid Window
        /// </summary>
        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        protected override void FormSetup()
        {
            base.FormSetup();

            // The lock is scoped to the company rather than the calculation: the calculation type
            // is "Company", the item is the company ID, and the screen is "Wbk".
            LockInfo.LockID = CurrentLockId;
            LockInfo.CalculationType = "Company";
            LockInfo.ItemID = CurrentCompanyId;
            LockInfo.Screen = "Wbk";

            // `CalculationID` is stored under the "TaxPeriodID" key, the same key `RefreshForm`
            // matches incoming events against.
            _identity = new Dictionary<string, string>
            {
                { "CompanyID", CurrentCompanyId.ToString() },
                { "TaxPeriodID", CalculationID.ToString() },
                { "Window", "Workbook" }
            };
        }

        protected override void RefreshForm(object sender, Helpers.Events.RefreshWindowEventArgs e)
        {
            try
            {
                // The base refresh always runs first, whatever the event carries.
                base.RefreshForm(sender, e);

                bool bRefresh = false;
                // Both keys must be present, and the match is a string comparison. For example, a
                // state-change event with "TaxPeriodID" set to "42" refreshes only a window whose
                // `CalculationID` is 42.
                if (e.Objects != null && e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
                {
                    if (e.Objects["TaxPeriodID"] == CalculationID.ToString())
                    {
                        bRefresh = true;
                    }
                }

                if (bRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                // Errors from the base refresh or `DoRefresh` are reported at medium severity and
                // are not rethrown.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        protected override string GetXmlData()
        {
            // Sends the calculation type and ID, the current lock info and the user's roles, and
            // returns the server's string response as the workbook XML.
            return Utils.ServerPostCall<string>("Workbook/GetWorkbookXML", new Dictionary<string, object>
            {
                { "CalculationType", CalculationType },
                { "CalculationID", CalculationID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }

            });
        }

        protected override void LoadLists()
        {
            base.LoadLists();
        }

        protected override void Workflow()
        {
            // The null check builds the go menu once and reuses it on later calls. `CBCGroup?.ID`
            // passes null when there is no CBC group.
            if (myGoMenu == null) myGoMenu = new GoMenuWinForms(base.GetBaseGoMenuAnchor(), GoMenuWinForms.GoMenuTypes.Standard, ThisCompany, CalculationID, ThisLock.ID, ThisCalculation, ThisCompanyGroups, ThisTaxYear, ThisTaxPeriod, ThisCalcOptions.RoyaltyAvailable, ThisCalcOptions.TBAvailable, RenveFen.Data.CalculationSelection.Workbook, ThisCalcOptions.CBCAvailable, CBCGroup?.ID);
            // The workbook button is hidden before the base workflow runs.
            myGoMenu.HideWorkbookButton();
            base.Workflow();
        }

        protected override void SwitchToMapping(Tuple<string, string> tagParts, long itemID)
        {
            // `Item1` picks the target screen; `Item2` is passed as the tag to the screens that
            // accept one. A prefix with no matching case does nothing.
            string tag = tagParts.Item2;
            switch (tagParts.Item1)
            {
                case "DTC":
                    // Only DTC also receives whether opening balances have been entered.
                    Program.MainTCForm.ShowDTC(CurrentCompanyId, CalculationID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, itemID, tag);
                    break;
                case "RTC":
                    Program.MainTCForm.ShowRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, tag);
                    break;
                // RTCH opens the same RTC screen with the same arguments as RTC.
                case "RTCH":
                    Program.MainTCForm.ShowRTC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, tag);
                    break;
                case "CTC":
                    // CTC takes `ThisCalculation.ID` instead of `CalculationID`, and no lock ID.
                    Program.MainTCForm.ShowCTC(CurrentCompanyId, ThisCalculation.ID, itemID);
                    break;
                case "CTL":
                    Program.MainTCForm.ShowCTL(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                    break;
                case "RTL":
                    Program.MainTCForm.ShowRTL(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                    break;
                case "CBC":
                    Program.MainTCForm.ShowCBC(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, tag);
                    break;
                case "GLR":
                    Program.MainTCForm.ShowGLR(CurrentCompanyId, CalculationID, ThisLock.ID, itemID, tag);
                    break;
                case "DISBS":
                    Program.MainTCForm.ShowDISBS(CurrentCompanyId, CalculationID, ThisLock.ID, itemID);
                    break;
                case "CFC":
                    // Before opening, the item ID is mapped to its CFC calculation ID by a server
                    // call.
                    int cfcCalcID = Utils.ServerPostCall<int>("CFC/GetCFCCalulationIDFromItemID", new Dictionary<string, object>
                    {
                        { "ItemID", itemID }
                    });

                    Program.MainTCForm.ShowCFC(CurrentCompanyId, cfcCalcID, itemID);
                    break;
            }
        }
        #endregion

        #region Form Events

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on explicit disposal; the base dispose
            // always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(3, 18, 3, 18);
            this.Name = "WorkbookControl";
            this.Size = new System.Drawing.Size(1333, 958);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
