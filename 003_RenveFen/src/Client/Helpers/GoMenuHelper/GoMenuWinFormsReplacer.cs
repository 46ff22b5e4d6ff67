/*
 * Rebuilds the Go drop-down of a control's main tool strip. It first drops out early for
 * calculation selections that keep their current menu. Otherwise it picks a Provisional, TaxReturn
 * or Standard menu type and gathers company, calculation, tax period, lock and availability data
 * from the control. It then clears the button's items and attaches a new GoMenuWinForms built from
 * that data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.Helpers.GoMenuHelper.GoMenuWinForms;

namespace RenveFen.Client.Helpers.GoMenuHelper
{
    public static class GoMenuWinFormsReplacer
    {
        public static void ReplaceWinformGoMenu(RefreshControl control)
        {
            // A control that is not an ExportableControl becomes null here, and the null check
            // that follows ends the call quietly.
            DoMenuReplacement(control as ExportableControl);
        }

        private static void DoMenuReplacement(ExportableControl usercontrol)
        {
            // Only a direct child named "tsMain" that is a ToolStrip is used. A null control, a
            // missing child or another control type returns without any change.
            if (usercontrol?.Controls["tsMain"] is not ToolStrip ts) return;
            GoMenuTypes menu_type = GoMenuTypes.Standard;
            List<CalculationSelection> ProvisionalCalcs = [CalculationSelection.COMPANY_ADJUSTED, CalculationSelection.COMPANY_CURRENT_NON_ADJUSTED, CalculationSelection.COMPANY_CURRENT_ADJUSTED];
            List<CalculationSelection> TaxReturnCalcs = [CalculationSelection.GROUP_CURRENT_ADJUSTED, CalculationSelection.GROUP_CURRENT_NON_ADJUSTED, CalculationSelection.GROUP_FORECAST_ADJUSTED, CalculationSelection.GROUP_FORECAST_NON_ADJUSTED, CalculationSelection.GROUP_CURRENT_NON_ADJUSTED_ARMS_LENGTH, CalculationSelection.GROUP_FINAL_ADJUSTED];

            CalculationSelection calculationSelection = usercontrol.GetCalculationTypeSelection();

            // Filter out DEFAULT, GROUP, Adjusted and Forecast calculations first
            if (calculationSelection == CalculationSelection.COMPANY_DEFAULT ||
                calculationSelection == CalculationSelection.GROUP ||
                calculationSelection is CalculationSelection.GROUP_ADJUSTED or CalculationSelection.GROUP_FORECAST ||
                calculationSelection is CalculationSelection.COMPANY_FORECAST ||
                calculationSelection is CalculationSelection.Treaty_Adjusted or CalculationSelection.Treaty_Forecast ||
                calculationSelection is CalculationSelection.GROUP_CURRENT_ADJUSTED or CalculationSelection.GROUP_CURRENT_NON_ADJUSTED ||
                calculationSelection == CalculationSelection.NONE)
            {
                // For these selections the existing Go menu is left untouched.
                return;
            }

            // The provisional list is checked first, and any selection in neither list keeps
            // Standard. For example, COMPANY_CURRENT_ADJUSTED gives Provisional.
            if (ProvisionalCalcs.Contains(calculationSelection)) { menu_type = GoMenuTypes.Provisional; } else if (TaxReturnCalcs.Contains(calculationSelection)) { menu_type = GoMenuTypes.TaxReturn; }

            GeneralCalcOptions calcOptions = usercontrol.GetCalcOptions();
            bool tBalance = usercontrol.HasTrialBalance();

            // Only top-level items of the strip are searched, and an empty result skips the
            // rebuild.
            if (ts.Items.Find("btnGo", false) is { } dtbs && dtbs.Any())
            {


                Console.WriteLine($"Replace GO Menu:{usercontrol.Name} s:{DateTime.Now:hh:mm:ss.fff}");

                // This direct cast throws if the first item named btnGo is not a drop-down button.
                var btnGo    = (ToolStripDropDownButton)dtbs[0];
                btnGo.DropDownItems.Clear();
                int cid      = usercontrol.CalculationID;
                // LockID is read from this result without a null check, so GetLockInfo must return
                // an object.
                var lockInfo = usercontrol.GetLockInfo();
                var calc     = usercontrol.ThisCalculation;
                var groups   = usercontrol.ThisCompanyGroups;
                var tyear    = usercontrol.ThisTaxYear;
                var tperiod  = usercontrol.ThisTaxPeriod;
                bool royAvai = calcOptions.RoyaltyAvailable;
                bool cbcAvai = calcOptions.CBCAvailable;
                bool tbalAvai = tBalance;
                // Stays null when the control has no CBC group.
                int? cbcGroupId = usercontrol.CBCGroup?.ID;

                GoMenuWinForms gogo = new(btnGo, menu_type, usercontrol.ThisCompany, cid, lockInfo.LockID, calc,
                    groups, tyear, tperiod, royAvai, tbalAvai, calculationSelection, cbcAvai, cbcGroupId);

                // The Tag holds the new menu object, so it stays reachable from the button.
                btnGo.Tag = gogo;


                Console.WriteLine($"Replace GO Menu:{usercontrol.Name} E:{DateTime.Now:hh:mm:ss.fff}");
            }
        }
        #region PrivateVars

        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(GoMenuWinFormsReplacer));
        #endregion //PrivateVars
    }
}
