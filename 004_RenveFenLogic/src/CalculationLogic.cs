using AutoMapper;
using DevExpress.Spreadsheet;
using MoreLinq;
using Newtonsoft.Json.Linq;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Logic.Calculations.Accrual.Calculation;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using RenveFen.Logic.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        internal static Regex CODE_REGEX1 = new Regex(@"^CTC_I_(Gross_Dividends_Received_Breakdown|Gold_Mining_Tax_Rates_Breakdown|Non_Gold_Mining_Income_Taxable_Rates_Breakdown|Concession_Income_Taxable_At_Reduced_Rate_Breakdown|Y_Factor_Breakdown)$");
        internal static Regex CODE_REGEX2 = new Regex(@"^CTC_(TII_Reconciliation|PA)_Breakdown$");
        internal static readonly Regex REGEX_NEWJN = new Regex(@"^CTC_Company_Assessable_Loss_Breakdown_\d+$");
        internal static readonly Regex REGEX_OLDJN = new Regex(@"^CTC_Assessable_Loss_Adjustment_Breakdown_\d+$");

        // the list of CFC company calculation status
        private static readonly List<ControlledForeignCompanyCalculationStatus> _cfcSummary = new List<ControlledForeignCompanyCalculationStatus>();

#if NOT_YET_COMPILING // CTCItem has no parent reference (CTCItemRef) in the 005 model; used nowhere
        /// <summary>
        /// Matches an item to its parent when CTCItemRef equals the given ID.
        /// </summary>
        private static readonly Func<CTCItem, int, bool> _subItemPredicate = (x, y) => x.CTCItemRef == y;
#endif
        /// <summary>
        /// Round-trips DateTime.MinValue through text, so the value depends on what the current
        /// culture can parse back.
        /// </summary>
        private static readonly DateTime _minDate = DateTime.Parse(DateTime.MinValue.ToString());

#if NOT_YET_COMPILING // the CTC code dependencies and map: CTCCodes and the CTCCalculation.Calculate* methods the map names (CalculatePalauAllowedTaxpayerBreakdown, CalculateDesignatedEntities, ...) exist nowhere
        private static readonly Dictionary<CTCCodes, Totals> _values = new Dictionary<CTCCodes, Totals>();

        #region CTC Dependencies

        /// <summary>
        /// Maps each code to the codes it depends on. CTC_I_ relies on every breakdown, including
        /// the Y factor, and the Y factor relies on the others except dividends.
        /// </summary>
        private static readonly Dictionary<CTCCodes, List<CTCCodes>> ctcDependencies = new Dictionary<CTCCodes, List<CTCCodes>>()
        {
            [CTCCodes.CTC_I_] = new List<CTCCodes>
            {
                CTCCodes.CTC_I_Gold_Mining_Tax_Rates_Breakdown,                 // I_2
                CTCCodes.CTC_I_Non_Gold_Mining_Income_Taxable_Rates_Breakdown,  // I_3
                CTCCodes.CTC_I_Export_Processing_Zone_Income_Breakdown,         // I_4
                CTCCodes.CTC_I_PBA_131_Non_Exluded_Dividends_Breakdown,         // I_5_1
                CTCCodes.CTC_I_Special_Economic_Zone_Income_Breakdown,          // I_5_2
                CTCCodes.CTC_I_Concession_Income_Taxable_Rates_Breakdown,       // I_7
                CTCCodes.CTC_I_Y_Factor_Breakdown,                              // I_12
                CTCCodes.CTC_I_Gross_Dividends_Received_Breakdown               // I_13
            },
            [CTCCodes.CTC_I_Y_Factor_Breakdown] = new List<CTCCodes>
            {
                CTCCodes.CTC_I_Gold_Mining_Tax_Rates_Breakdown,                 // I_2
                CTCCodes.CTC_I_Non_Gold_Mining_Income_Taxable_Rates_Breakdown,  // I_3
                CTCCodes.CTC_I_Export_Processing_Zone_Income_Breakdown,         // I_4
                CTCCodes.CTC_I_PBA_131_Non_Exluded_Dividends_Breakdown,         // I_5_1
                CTCCodes.CTC_I_Special_Economic_Zone_Income_Breakdown,          // I_5_2
                CTCCodes.CTC_I_Concession_Income_Taxable_Rates_Breakdown        // I_7
            }
        };

        private static readonly DependencyGraph<CTCCodes> ctcDependencyGraph = new DependencyGraph<CTCCodes>(
            ctcDependencies ?? new Dictionary<CTCCodes, List<CTCCodes>>()
        );

        /// <summary>
        /// The calculation order. Each breakdown precedes the codes that depend on it, ending with
        /// the Y factor and then CTC_I_.
        /// </summary>
        private static readonly List<CTCCodes> _ctcDependencyList = new List<CTCCodes>
        {
            CTCCodes.CTC_I_PBA_131_Non_Exluded_Dividends_Breakdown,
            CTCCodes.CTC_I_Special_Economic_Zone_Income_Breakdown,
            CTCCodes.CTC_I_Concession_Income_Taxable_Rates_Breakdown,
            CTCCodes.CTC_I_Export_Processing_Zone_Income_Breakdown,
            CTCCodes.CTC_I_Non_Gold_Mining_Income_Taxable_Rates_Breakdown,
            CTCCodes.CTC_I_Gross_Dividends_Received_Breakdown,
            CTCCodes.CTC_I_Gold_Mining_Tax_Rates_Breakdown,
            CTCCodes.CTC_I_Y_Factor_Breakdown,
            // CTC_I_ must be calculated last
            CTCCodes.CTC_I_
        };
        #endregion

#endif
        private const int DESIGNATED_ENTITY_DECIMAL_PLACES = 13;
#if NOT_YET_COMPILING // (CTC code map, see above)
        /// <summary>
        /// Maps each code to the CTCCalculation method that works out its totals.
        /// </summary>
        private static readonly IReadOnlyDictionary<CTCCodes, Func<CTCCalculation, Totals>> _ctcCalculationLogic =
            new Dictionary<CTCCodes, Func<CTCCalculation, Totals>>
            {
                // CTC_PA  - Palau (CTC400)
                { CTCCodes.CTC_PA, calc => calc.CalculatePalauAllowedTaxpayerBreakdown() },

                // Company assessable loss, assessable loss brought forward
                { CTCCodes.CTC_D, calc => calc.CalculateAssessableLossBroughtForwardSummary() },
                // Assessable loss brought forward breakdown
                { CTCCodes.CTC_D1, calc => calc.CalculateAssessableLossBroughtForwardRemainingSummary() },
                // Company assessable loss breakdown
                { CTCCodes.CTC_E1, calc => calc.CalculateAssessableLossBalancingSummary() },

                // Divisional loss brought forward
                { CTCCodes.CTC_M1, calc => calc.CalculateDivisionalAssessableLossBroughtForwardSummary() },
                // Divisonal assessable loss brought forward breakdown
                { CTCCodes.CTC_M2, calc => calc.CalculateDivisionalAssessableLossBroughtForwardRemainingSummary() },
                // Divisonal assessable loss balancing
                { CTCCodes.CTC_M3, calc => calc.CalculateDivisionalAssessableLossBalancingSummary() },

                // Assessable loss or assessable loss (current year)
                { CTCCodes.CTC_K, calc => calc.CalculateTaxYearAssessableLossTracking() },
                // Divisional assessable loss or gold divisional assessable loss
                { CTCCodes.CTC_M, calc => calc.CalculateTaxYearAssessableLossTracking() },

                // New style - CTC_B - Gold mining activity tax - current tax year
                { CTCCodes.CTC_B, calc => calc.CalculateCTC_B_BreakdownCTC_B_SubBreakdown() },
                // New style - CTC_C - Normal tax - current tax year
                { CTCCodes.CTC_C, calc => calc.CalculateCTC_C_BreakdownCTC_C_SubBreakdown() },
                // New style - CTC_F - Non-gold mining activity tax - current tax year
                { CTCCodes.CTC_F, calc => calc.CalculateCTC_F_BreakdownCTC_F_SubBreakdown() },
                // New style - CTC_G - Special economic zone activity tax - current tax year
                { CTCCodes.CTC_G, calc => calc.CalculateCTC_G_SubBreakdown() },

                // New style - CTC_B_2 - Gold mining activity tax - assessable loss brought forward
                { CTCCodes.CTC_B_2, calc => calc.CalculateCTC_B2_SubBreakdown() },
                // New style - CTC_C_2 - Normal tax - assessable loss brought forward
                { CTCCodes.CTC_C_2, calc => calc.CalculateCTC_C2_SubBreakdown() },
                // New style - CTC_F_2 - Non-gold mining activity tax - assessable loss brought forward
                { CTCCodes.CTC_F_2, calc => calc.CalculateCTC_F2_SubBreakdown() },
                // New style - CTC_G_2 - Special economic zone activity tax - assessable loss brought forward
                { CTCCodes.CTC_G_2, calc => calc.CalculateCTC_G2_SubBreakdown() },

                // Most of the breakdown for CTC_H - tax on taxable income (determination of tax)[e.g. total]
                { CTCCodes.CTC_H, calc => calc.CalculateDeterminationOfTaxBreakdown() },

                // New style - CTC_I - Total withholding tax
                { CTCCodes.CTC_I, calc => calc.CalculateWithheldTaxBreakdown() },

                // CTC_I_2 - Gold mining taxable income - Actual
                { CTCCodes.CTC_I_Gold_Mining_Tax_Rates_Breakdown, calc => calc.CalculateWithheldGoldMiningTaxBreakdown() },
                // CTC_I_3 - Final non gold mining taxable income
                { CTCCodes.CTC_I_Non_Gold_Mining_Income_Taxable_Rates_Breakdown, calc => calc.CalculateWithheldNonGoldMiningTaxBreakdown() },
                // CTC_I_4 - Export processing zone income for investment deduction
                { CTCCodes.CTC_I_Export_Processing_Zone_Income_Breakdown, calc => calc.CalculateWithheldEPZIncomeBreakdown() },
                // CTC_I_5_1 - PBA 131 non exlcuded dividends
                { CTCCodes.CTC_I_PBA_131_Non_Exluded_Dividends_Breakdown, calc => calc.CalculateWithheldPBA131NonExcludedDividendsBreakdown() },
                // CTC_I_5_2 - Special economic zone income for investment deduction
                { CTCCodes.CTC_I_Special_Economic_Zone_Income_Breakdown, calc => calc.CalculateWithheldSpecialEconomicZoneIncomeBreakdown() },
                // CTC_I_7 - Concession income taxable at reduced rate
                { CTCCodes.CTC_I_Concession_Income_Taxable_Rates_Breakdown, calc => calc.CalculateWithheldConcessionIncomeBreakdown() },
                // CTC_I_12 - Y factor
                { CTCCodes.CTC_I_Y_Factor_Breakdown, calc => calc.CalculateWithheldYFactorBreakdown() },
                // CTC_I_13 - Gross dividends received by shareholders
                { CTCCodes.CTC_I_Gross_Dividends_Received_Breakdown, calc => calc.CalculateWithheldGrossDividendsReceivedBreakdown() },

                // CTC_L - Local losses
                { CTCCodes.CTC_L, calc => calc.CalculateLocalLossesBreakdown() },

                // New style - CTC_O_2 - Company income (state amount and article) - current tax year
                { CTCCodes.CTC_O_2, calc => calc.CalculateCompanyIncome() },
                // New style - CTC_O_1 - Net income before fundemental deductions (revenue item - deductions) - current tax year
                { CTCCodes.CTC_O_1, calc => calc.CalculateNetIncome() },
                // New style - CTC_O_3 - Income exempt under 32 of CF(by the amount specified in state tax incentive) - current tax year
                { CTCCodes.CTC_O_3, calc => calc.CalculateIncomeExempt() },
                // New style - CTC_O_4 - Assessable income for income retained - current tax year
                { CTCCodes.CTC_O_4, calc => calc.CalculateAssessableIncome() },
                // New style - CTC_O_5 - Less fundemental deductions (deductions from before) - current tax year
                { CTCCodes.CTC_O_5, calc => calc.CalculateFundamentalDeductions() },
                // New style - CTC_O_6 - Assessable Income - current tax year
                { CTCCodes.CTC_O_6, calc => calc.CalculateAssessableIncomeAssessableLoss() },
                // New style - CTC_O_7 - Add investment deduction amount (IDRC001) - current tax year
                { CTCCodes.CTC_O_7, calc => calc.CalculateInvestmentDeduction() },
                // New style - CTC_O_9 - Gross Income from a special asset transaction - current tax year
                { CTCCodes.CTC_O_9, calc => calc.CalculateGrossIncomeSpecialAssetDeductions() },
                // New style - CTC_O_10 -  Default special asset deduction (SAD033) - current tax year
                { CTCCodes.CTC_O_10, calc => calc.CalculateMinimumAmountSpecialAssetDeductions() },
                // New style - CTC_O_11 - Less current special asset deductions - current tax year
                { CTCCodes.CTC_O_11, calc => calc.CalculateAssessableIncomeLessSpecialAssetDeductions(canCarryoverLoss: true) },
                // New style - CTC_O_12 - Assessable loss for the year - current tax year
                { CTCCodes.CTC_O_12, calc => calc.CalculateAssessedLoss() },
                // New style - CTC_O_13 - Less accelerated depreciation deductions - current tax year
                { CTCCodes.CTC_O_13, calc => calc.CalculateAcceleratedDepreciation() },
                // New style - CTC_O_14 - Assessable loss brought forwards from previous years - current tax year
                { CTCCodes.CTC_O_14, calc => calc.CalculateAssessableLossBroughtForward() },
                // New style - CTC_O_15 - Less assessable loss brought forward (limited to CTC_A_1) - current tax year
                { CTCCodes.CTC_O_15, calc => calc.CalculateLessAssessableLossBroughtForward() },
                // New style - CTC_O_16 - Assessable Income (Series 2 only) - current tax year
                { CTCCodes.CTC_O_16, calc => calc.CalculateAssessableIncomeSeries2Tax() },
                { CTCCodes.CTC_CFC_PI_REFERENCE_IN, calc => calc.CalculateControlledForeignCompany(25, 40) },
                { CTCCodes.CTC_CFC_PI_REFERENCE_IN_NO_DIVIDENDS, calc => calc.CalculateControlledForeignCompany(25) },
                { CTCCodes.CTC_A_3, calc => calc.CalculateAggregateIncomeDividends() },
                { CTCCodes.CTC_CFC_DEBUG_PI, calc => calc.CalculateDebugPassiveIncome() },
                // CTC_Z - Tax transparant entities
                { CTCCodes.CTC_Z, calc => calc.CalculateTaxTransparentEntities() },

                // CTC_Z1 - Tax transparant entities breakdown
                { CTCCodes.CTC_Z1, calc => calc.CalculateTaxTransparentEntitiesBreakdown() },

                // Controlled foreign companies
                { CTCCodes.CTC_CFC1_2, calc => calc.CalculateControlledForeignCompaniesChecks() },
                { CTCCodes.CTC_CFC1_3, calc => calc.CalculateControlledForeignCompanies() },
                { CTCCodes.CTC_CFC_PI_303_Exemption, calc => calc.Calculate303Exemption() },

                // Designated entities
                { CTCCodes.CTC_DE1, calc => calc.CalculateDesignatedEntities() },

                #region CFC Ring Fencing Loss + PI

                { CTCCodes.CTC_CFC2_3, (calc) => calc.CalculateControlledForeignCompanyCurrentAssessableLossesTotalPieChart() },

                { CTCCodes.CTC_CFC1_4, (calc) => calc.CalculateControlledForeignCompanyAssessableLimitation() },

                { CTCCodes.CTC_CFC4_5, calc => calc.CalculateControlledForeignCompanyLossBalancing() },

                { CTCCodes.CTC_CFC2_5, calc => calc.CalculateControlledForeignCompanyLossBroughtForward() },

                { CTCCodes.CTC_CFC2_4, calc => calc.CalculateControlledForeignCompanyBroughtForwardSummary() },

                #region Hardcoded CFC Functions

                { CTCCodes.CTC_CFC3_3, (calc) => calc.CalculateControlledForeignCompanyAssessableLosses() },

                { CTCCodes.CTC_CFC3_1, calc => calc.CalculateControlledForeignCompanyCurrentYearAssessableSurplus() },

                { CTCCodes.CTC_CFC3_2, calc => calc.CalculateControlledForeignCompanyCurrentYearAssessableLosses() },

                { CTCCodes.CTC_CFC1_1c, (calc) => calc.CalculateControlledForeignCompanyBroughtForwardTotalSummary() },

                #endregion
                #endregion
            };

        #region CTC_I_ (Withholding) Breakdown Logic

        /// <summary>
        /// Same logic as the CTC_I entry in the map above.
        /// </summary>
        private static readonly Func<CTCCalculation, Totals> CTC_I_Logic = calc => calc.CalculateWithheldTaxBreakdown();

        #endregion
#endif

#if OTHER_VERSION // DeleteTaxYear / DeleteTaxPeriod: built from CalculationLogic.DeleteTaxYear.cs / CalculationLogic.DeleteTaxPeriod.cs
        /// <summary>
        /// This outcode deletes a Tax Year and its Tax Periods, and extends the neighbouring Tax Year over its dates
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="taxYearId">The taxYearId</param>
        /// <returns>False if one of the Tax Periods could not be deleted, otherwise true.</returns>
        public static async Task<bool> DeleteTaxYear(IRenveFenDbContext db, int taxYearId)
        {
            // Delete Tax Periods
            var taxPeriodIDs = db.TaxPeriod.Where(x => x.TaxYearID == taxYearId && x.Active).Select(x => x.TaxPeriodID).ToList();

            // Periods are deactivated one at a time, each saving its own changes. A failure
            // returns before the year is touched, but periods handled earlier stay deactivated.
            foreach (var taxPeriodID in taxPeriodIDs)
            {
                bool success = await DeleteTaxPeriod(db, taxPeriodID);
                if (!success)
                    return false;
            }

            // Delete Tax Year
            var taxYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == taxYearId);
            if (taxYear != null)
            {
                // The year is deactivated rather than removed, so it keeps its dates and rows.
                taxYear.Active = false;

                // Only other active years of the same entity are candidates, so an already
                // deactivated year never absorbs the removed dates.
                var taxYears = db.TaxYear.Where(x => x.EntityID == taxYear.EntityID && x.TaxYearID != taxYear.TaxYearID && x.Active).ToList();

                foreach (var yr in taxYears)
                {
                    // we will adjust the start and end of the eyar that we are deleting
                    if (yr.EndDate == taxYear.StartDate.AddDays(-1))
                    {
                        yr.EndDate = taxYear.EndDate;
                        // Only one neighbour is extended. The loop stops at the first adjacent
                        // year, so if both a previous and a following year exist, whichever is
                        // enumerated first takes the whole gap.
                        break;
                    }
                    else if (yr.StartDate == taxYear.EndDate.AddDays(1))
                    {
                        yr.StartDate = taxYear.StartDate;
                        break;
                    }
                }

                // Saves the year's deactivation together with the neighbour's changed date in a
                // single call.
                db.SaveChanges();
            }

            // Also returned when no year with this ID exists, so true does not prove that a year
            // was deactivated.
            return true;
        }


        /// <summary>
        /// This outcode deletes a Tax Period and its amendment tracking data.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="taxPeriodId">The taxPeriodId</param>
        /// <returns>True once the Tax Period has been deleted.</returns>
        public static async Task<bool> DeleteTaxPeriod(IRenveFenDbContext db, int taxPeriodId)
        {
            // Delete the AmendmentTrackerItems first
            var taxPeriodItemIDs = db.TaxPeriodItem.Where(x => x.TaxPeriodID == taxPeriodId).Select(x => x.TaxPeriodItemID);
            // The item IDs stay a deferred query, so Entity Framework resolves this as a single
            // subquery against the period's items rather than loading the IDs first.
            var amendmentTrackerItems = db.AmendmentTrackerItem.Where(x => taxPeriodItemIDs.Contains(x.TaxPeriodItemID));
            db.AmendmentTrackerItem.RemoveRange(amendmentTrackerItems);
            // Tracker items are removed and saved before their trackers, so no tracker item is
            // left pointing at a deleted tracker.
            db.SaveChanges();

            // Then delete AmendmentTrackers
            var amendmentTrackers = db.AmendmentTracker.Where(x => x.TaxPeriodID == taxPeriodId);
            // Trackers are only staged for removal here. They are saved by the final SaveChanges
            // together with the period changes.
            if (amendmentTrackers.Count() > 0)
                db.AmendmentTracker.RemoveRange(amendmentTrackers);

            // Now delete the Tax Periods
            var taxPeriod = db.TaxPeriod.Where(x => x.TaxPeriodID == taxPeriodId).FirstOrDefault();

            if (taxPeriod != null)
            {
                // The period is deactivated, not deleted, which keeps the TaxPeriodItem rows it
                // owns.
                taxPeriod.Active = false;

                // Candidate neighbours are the other active periods of the same year.
                var taxPeriods = db.TaxPeriod.Where(x => x.TaxYearID == taxPeriod.TaxYearID && x.TaxPeriodID != taxPeriod.TaxPeriodID && x.Active).ToList();

                foreach (var prd in taxPeriods)
                {
                    // we will adjust the start and end of the period that we are deleting
                    if (prd.EndDate == taxPeriod.StartDate.AddDays(-1))
                    {
                        prd.EndDate = taxPeriod.EndDate;
                        break;
                    }
                    else if (prd.StartDate == taxPeriod.EndDate.AddDays(1))
                    {
                        prd.StartDate = taxPeriod.StartDate;
                        break;
                    }
                }
            }

            // Runs even when no period matched, so the removal of the trackers is still saved.
            db.SaveChanges();

            // Always true; a missing period is not reported.
            return true;
        }



#endif
        /// <summary>
        /// Makes sure the corporate tax computation template holds the assessable loss groups and items
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        public static void CheckBaseTemplateExtraSection(IRenveFenDbContext db, LockInfo lockInfo)
        {
            try
            {
                #region A - CTC Template Base Update: Add the entire "Company Assessable Loss Breakdown" Group if it doesn't exist

                var CTC_JN_Group1 = db.TemplateGroup.FirstOrDefault(x => x.GroupCode == "CTC_Company_Assessable_Loss_Breakdown");
                // The group is only created when its code is absent. That keeps this method
                // idempotent, so it can run on every start without shifting sequences again.
                if (CTC_JN_Group1 == null)
                {
                    // Only move sequences if we need to add a new group - if we already have the group then we mustn't do this
                    foreach (var row in db.TemplateGroup.Where(x => x.TemplateID == 1 && x.Sequence >= 29).ToList())
                    {
                        row.Sequence = row.Sequence + 1;
                        db.SaveChanges();
                    }

                    CTC_JN_Group1 = new TemplateGroup
                    {
                        TemplateID = 1,
                        GroupCode = "CTC_Company_Assessable_Loss_Breakdown",
                        DisplayText = "Company Assessable Loss Breakdown",
                        Hidden = false,
                        Active = true,
                        AllowChildren = true,
                        AllowSpecialIncome = true,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        DateModified = DateTime.Now,
                        Sequence = 29
                    }; db.TemplateGroup.Add(CTC_JN_Group1); db.SaveChanges();

                    // The three items take sequences 1 to 3 in the new group. Each is saved
                    // straight away, in the order shown.
                    TemplateItem JN_G1_ItemRow1 = new TemplateItem { TemplateGroupID = CTC_JN_Group1.TemplateGroupID, DisplayText = "Assessable loss allowed", Sequence = 1, Active = true, CreatedByUserID = lockInfo.UserID, ModifiedByUserID = lockInfo.UserID, DateCreated = DateTime.Now, DateModified = DateTime.Now }; db.TemplateItem.Add(JN_G1_ItemRow1); db.SaveChanges();
                    TemplateItem JN_G1_ItemRow2 = new TemplateItem { TemplateGroupID = CTC_JN_Group1.TemplateGroupID, DisplayText = "Divisonal assessable loss brought forward", Sequence = 2, Active = true, CreatedByUserID = lockInfo.UserID, ModifiedByUserID = lockInfo.UserID, DateCreated = DateTime.Now, DateModified = DateTime.Now }; db.TemplateItem.Add(JN_G1_ItemRow2); db.SaveChanges();
                    TemplateItem JN_G1_ItemRow3 = new TemplateItem { TemplateGroupID = CTC_JN_Group1.TemplateGroupID, DisplayText = "Assessable loss limitation", Sequence = 3, Active = true, CreatedByUserID = lockInfo.UserID, ModifiedByUserID = lockInfo.UserID, DateCreated = DateTime.Now, DateModified = DateTime.Now }; db.TemplateItem.Add(JN_G1_ItemRow3); db.SaveChanges();

                    Log.Verbose("CTC Template Base Updated: Added Group: Company Assessable Loss Breakdown");
                }
                #endregion

                #region B - CTC Template Base Update: Add the Group Item: "Company assessable loss limitation" to "CTC_Assessable_Loss_Adjustment_Breakdown"

                var CTC_JN2_Group1 = db.TemplateGroup.FirstOrDefault(x => x.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown");

                // The item is only added when the adjustment group already exists. The group is
                // never created here.
                if (CTC_JN2_Group1 != null)
                {
                    // The item is matched by display text, so renaming it would lead to a second
                    // copy being inserted on the next run.
                    var JN2_G1_ItemRow2 = db.TemplateItem.FirstOrDefault(x => x.TemplateGroupID == CTC_JN2_Group1.TemplateGroupID && x.DisplayText == "Company assessable loss limitation");
                    if (JN2_G1_ItemRow2 == null)
                    {
                        // Only move sequences if we need to add a new group item - if we already have the item then we mustn't do this
                        foreach (var i in db.TemplateItem.Where(x => x.TemplateGroupID == CTC_JN2_Group1.TemplateGroupID && x.Sequence >= 2).ToList())
                        {
                            i.Sequence = i.Sequence + 1;
                            db.SaveChanges();
                        }

                        JN2_G1_ItemRow2 = new TemplateItem
                        {
                            TemplateGroupID = CTC_JN2_Group1.TemplateGroupID,
                            DisplayText = "Company assessable loss limitation",
                            Sequence = 2,
                            DateCreated = DateTime.Now,
                            DateModified = DateTime.Now,
                            CreatedByUserID = lockInfo.UserID,
                            ModifiedByUserID = lockInfo.UserID,
                            Active = true
                        };

                        db.TemplateItem.Add(JN2_G1_ItemRow2);
                        db.SaveChanges();

                        Log.Verbose("CTC Template Base Updated: Added Group Item:' Company assessable loss limitation' to CTC_Assessable_Loss_Adjustment_Breakdown");
                    }
                }
                #endregion

                #region C - CTC Template Base Update: Add the Group Item: "Gold mine assessable loss limitation" to "CTC_Gold_Mining_Tax_Rates_Breakdown"

                var CTC_G1_group = db.TemplateGroup.FirstOrDefault(x => x.GroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown");
                // Same pattern as above for the gold mining group: the group must already exist,
                // the item is looked up by text, and items from sequence 2 are shifted.
                if (CTC_G1_group != null)
                {
                    var G1_ItemRow2 = db.TemplateItem.FirstOrDefault(x => x.TemplateGroupID == CTC_G1_group.TemplateGroupID && x.DisplayText == "Gold mine assessable loss limitation");
                    if (G1_ItemRow2 == null)
                    {
                        // Only move sequences if we need to add a new group item - if we already have the item then we mustn't do this
                        foreach (var i in db.TemplateItem.Where(x => x.TemplateGroupID == CTC_G1_group.TemplateGroupID && x.Sequence >= 2).ToList())
                        {
                            i.Sequence = i.Sequence + 1;
                            db.SaveChanges();
                        }

                        G1_ItemRow2 = new TemplateItem
                        {
                            TemplateGroupID = CTC_G1_group.TemplateGroupID,
                            DisplayText = "Gold mine assessable loss limitation",
                            Sequence = 2,
                            DateCreated = DateTime.Now,
                            DateModified = DateTime.Now,
                            CreatedByUserID = lockInfo.UserID,
                            ModifiedByUserID = lockInfo.UserID,
                            Active = true
                        };

                        db.TemplateItem.Add(G1_ItemRow2);
                        db.SaveChanges();

                        Log.Verbose("CTC Template Base Updated: Added Group Item: 'Gold mine assessable loss limitation' to CTC_Gold_Mining_Tax_Rates_Breakdown");
                    }
                }
                #endregion
            }
            catch
            {
                // Rethrows unchanged. Anything already saved, such as shifted sequences, is not
                // rolled back.
                throw;
            }
        }




#if NOT_YET_COMPILING // CheckAndRecalculateAllPeriodsIfForced .. AddGhostCellsToDatabase: written for another model (UnitOfWorkFactory.Create, Company.Entity, TaxYear.EntityID, db.AmendmentTracker, LockInfo.Now/RootLogID/AppIdentifier, CalculationLockLogic, Lock.ParentObjectID, IServerVersionInfoService.IsForced, ToCalx, CTCItem.CompanyID/CTCNo...); other copies: CalculationLogic.CheckAndRecalculateIfForced.cs (CheckAndRecalculate*: built), CalculationLogic.RecalculatePeriod.cs (RecalculatePeriod: built), CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs (GetLocksForMultiplePeriods: built), CalculationLogic.PatchCalxWithAssessableLossLimitations.cs (PatchCalxWithAssessableLossLimitations: listed out); AddGhostCellsToDatabase stands only here
        /// <summary>
        /// Recalculates the tracked Tax Periods of all active companies when a recalculation is forced
        /// </summary>
        /// <param name="uow">The UnitOfWorkFactory</param>
        /// <param name="versionInfoService">versioning service to log version and module usage</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        /// <returns>The number of Tax Periods checked</returns>
        public static async Task<int> CheckAndRecalculateAllPeriodsIfForced(UnitOfWorkFactory uow, IServerVersionInfoService versionInfoService, LockInfo lockInfo)
        {
            // One context serves the whole scan. Nested queries run while the outer company query
            // is still being enumerated.
            using (var db = uow.Create().Get<IRenveFenDbContext>() as IRenveFenDbContext)
            {
                int count = 0;
                // Only active companies whose entity is not marked inactive are visited.
                foreach (var company in db.Company.Where(x => x.Active && !x.Entity.Inactive))
                {
                    // Periods are matched to the company through the entity of their tax year.
                    foreach (var taxPeriod in db.TaxPeriod.Where(x => x.TaxYear.EntityID == company.EntityID && x.Active))
                    {
                        // Get AmendmentTracker for the Tax Period
                        var tracker = db.AmendmentTracker.FirstOrDefault(x => x.TaxPeriodID == taxPeriod.TaxPeriodID);
                        // check if the tracker exists for the Current tax period or if the the user has sealed a Period 
                        // or if the user is an amendment tracker (period selection)

                        if (tracker != null && ((tracker.CurrentTaxPeriodID == taxPeriod.TaxPeriodID || (tracker.SealedTaxPeriodID == taxPeriod.TaxPeriodID) || tracker.IsAmendment)))
                        {
                            // Counts every qualifying period, whether or not it ends up
                            // recalculated. The returned total is the number of periods checked.
                            count += 1;
                            // Periods are handled one after another. An exception from any period
                            // stops the remaining ones, because it is rethrown.
                            await CheckAndRecalculatePeriodIfForced(db, versionInfoService, taxPeriod, lockInfo);
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Get the locks for multiple periods in a single query instead of N sequential queries.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="periods">The Tax Periods to look up</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        /// <returns>Dictionary Of Locks</returns>
        private static async Task<Dictionary<TaxPeriod, (LockInfo lockInfo, Lock lock_)>> GetLocksForMultiplePeriods(IRenveFenDbContext db, IEnumerable<TaxPeriod> periods, LockInfo lockInfo)
        {
            // The IDs are copied into an array so the Contains below can become a single IN
            // clause.
            var periodIds = periods.Select(p => p.TaxPeriodID).ToArray();
            // The end of the lock window, computed from LockDelta minutes, is not used further in
            // this method.
            var expandDT = lockInfo.Now.AddMinutes(CalculationLockLogic.LockDelta);

            // Fetches every matching lock for all the periods in one round trip, instead of one
            // query per period.
            var locks = await db.Lock
                .Join(
                    db.TaxPeriod,
                    l => l.ParentObjectID,
                    p => p.TaxPeriodID.ToString(),
                    (l, p) => new { Lock = l, TaxPeriod = p }
                )
                .Where(x => periodIds.Contains(x.TaxPeriod.TaxPeriodID)
                         && x.Lock.ParentObjectDescriptor == "TaxPeriod"
                         && x.Lock.Active
                         && x.Lock.Inactive == null
                         && x.Lock.CalculationComplete == false)
                .ToListAsync();

            var result = new Dictionary<TaxPeriod, (LockInfo lockInfo, Lock lock_)>();

            foreach (var lockItem in locks)
            {
                var period = lockItem.TaxPeriod;
                var lockRecord = lockItem.Lock;

                // This lookup still runs once for each lock found.
                LockInfo lockInfoAcquiringLock = CalculationLockLogic.GetCurrentLockUserIDForTaxPeriod(period.TaxPeriodID, db);

                // Periods without an open lock have no entry. A later lock for the same period
                // object overwrites an earlier one.
                result[period] = (lockInfoAcquiringLock, lockRecord);
            }

            return result;
        }



        /// <summary>
        ///  Logic for CTC to check and recalculate if forced
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="versionInfoService">versioning service to log version and module usage</param>
        /// <param name="taxPeriod">The TaxPeriod</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        private static async Task CheckAndRecalculatePeriodIfForced(IRenveFenDbContext db, IServerVersionInfoService versionInfoService, TaxPeriod taxPeriod, LockInfo lockInfo)
        {
            try
            {
                // Only recalculate if the version info service is forced
                if (versionInfoService.IsForced())
                {
                    var existingLockAndInfo = CalculationLockLogic.GetCurrentLockAndInfoForTaxPeriod(taxPeriod.TaxPeriodID, db);
                    // check to see if the tax period is currently locked by the same person, and we are on the online module
                    if (existingLockAndInfo.lock_ != null && existingLockAndInfo.lockInfo.UserID == lockInfo.UserID && existingLockAndInfo.lockInfo.AppIdentifier == ERenvefen.renvefen.ToString())
                    {
                        await RecalculatePeriod(db, versionInfoService, taxPeriod, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                RenveFen.Framework.Tools.Format.Log($"Error in CheckAndRecalculatePeriodIfForced: {ex.Message}");
                // Logged and rethrown, so the caller stops processing further periods.
                throw;
            }
        }


        /// <summary>
        /// Locks the Tax Period, recalculates its calculations and CFCs and unlocks it again.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="versionInfoService">versioning service to log version and module usage</param>
        /// <param name="taxPeriod">The TaxPeriod</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        public static async Task RecalculatePeriod(IRenveFenDbContext db, IServerVersionInfoService versionInfoService, TaxPeriod taxPeriod, LockInfo lockInfo)
        {
            // The caller's root log ID is reused when present, so both calculation runs log under
            // one root entry.
            Guid rootLogID = lockInfo.RootLogID ?? Guid.NewGuid();

            // try lock at tax period level
            var (_, wasLocked) = CalculationLockLogic.LockTaxPeriod(taxPeriod.TaxPeriodID, lockInfo, db);

            if (!wasLocked)
            {
                // lock successful so we need to recalculate
                try
                {
                    // Calculations run before the CFC calculations. Both run under the same tax
                    // period lock.
                    await CalculationLogic.CalculateCalcsForPeriod(taxPeriod.TaxPeriodID, rootLogID: rootLogID);
                    await CalculationLogic.CalculateCFCForPeriod(taxPeriod.TaxPeriodID, rootLogID: rootLogID);

                    // Unlock
                    CalculationLockLogic.UnLockTaxPeriod(taxPeriod.TaxPeriodID, db, lockInfo);
                }
                catch (Exception ex)
                {
                    // Unlock
                    CalculationLockLogic.UnLockTaxPeriod(taxPeriod.TaxPeriodID, db, lockInfo);
                    Log.Error($"Error in RecalculatePeriod: {ex.Message}");
                    // Rethrown after unlocking and logging, so the failure still reaches the
                    // caller.
                    throw;
                }
            }
            else
            {
                // An already locked period is only logged and skipped; no exception is thrown.
                RenveFen.Framework.Tools.Format.Log($"{lockInfo.UserID} Failed to lock tax period {taxPeriod.TaxPeriodID} with app {lockInfo.AppIdentifier}");
            }
        }


        /// <summary>
        /// Builds the calx contents of the Tax Period with its assessable loss limitations.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="taxPeriodID">The TaxPeriodID</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        /// <returns>The calx contents</returns>
        public async static Task<string> PatchCalxWithAssessableLossLimitations(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            string newContents = string.Empty;

            try
            {
                // Delegates entirely to ToCalx. The method's name refers to limitations, but it
                // adds no patching of its own.
                newContents = CalculationLogic.ToCalx(db, taxPeriodID, lockInfo);
                return newContents;
            }
            catch
            {
                throw;
            }
        }






        #region AddGhostCellsToDatabase Function

        /// <summary>
        /// Used on CTC Calcs to add the Ghost Cells to the database
        /// </summary>
        /// <param name="db"></param>
        /// <param name="itemList"></param>
        /// <param name="lockInfo"></param>
        private static void AddGhostCellsToDatabase(IRenveFenDbContext db, List<CTCItem> itemList, LockInfo lockInfo)
        {
            try
            {
                foreach (CTCItem item in itemList)
                {
                    // Every item is stamped with the calling user and the current time,
                    // overwriting any audit values it already had.
                    item.CreatedByUserID = lockInfo.UserID;
                    item.ModifiedByUserID = lockInfo.UserID;
                    item.DateCreated = DateTime.Now;
                    item.DateModified = DateTime.Now;
                    db.CTCItem.Add(item);
                }
                // A single save adds all the items, so an empty list saves nothing new.
                db.SaveChanges();
            }
            catch
            {
                throw;
            }
        }


        #endregion



#endif
#if NOT_YET_COMPILING // GetAllOpenCalcs: written for another model (Lock.ParentObjectID/ParentObjectDescriptor, TaxYear.EntityID); other copy: CalculationLogic.FinalizeCreationAndOpenCalcs.cs
        /// <summary>
        /// Function to get all 'open calcs'. Return a list of open calcs grouped by entityID
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <returns>List of open calculations grouped by EntityID to update number of calculations available</returns>
        public static async Task<Dictionary<string, int>> GetAllOpenCalcs(IRenveFenDbContext db)
        {
            try
            {
                // Only active locks on tax periods are counted. Completed calculations are not
                // filtered out here.
                List<Lock> activeLocks = await db.Lock
                    .Where(x => x.Active && x.ParentObjectDescriptor == "TaxPeriod")
                    .ToListAsync();

                Dictionary<string, int> ret = new Dictionary<string, int>();
                // Both totals are seeded at zero and are never incremented here, so they always
                // return 0.
                ret["CompanyCount"] = 0;
                ret["ArchiveCount"] = 0;

                int parsed;
                foreach (Lock lockValue in activeLocks)
                {
                    // ParentObjectID is stored as text, so it is trimmed before parsing.
                    var parentObjectIdString = lockValue.ParentObjectID.Trim();

                    if (int.TryParse(parentObjectIdString, out parsed))
                    {
                        var period = await db.TaxPeriod
                            .FirstOrDefaultAsync(x => x.TaxPeriodID == parsed);

                        if (period == null)
                            continue;

                        // Locks on inactive periods are not counted.
                        if (period.Active)
                        {
                            // A missing tax year gives a null entity ID, whose ToString is the
                            // empty string, so such locks share one key.
                            var entityId = (await db.TaxYear
                                .FirstOrDefaultAsync(x => x.TaxYearID == period.TaxYearID))?.EntityID;

                            // Keys are entity IDs as strings, so they sit in the same dictionary
                            // as the fixed count keys.
                            if (!ret.ContainsKey(entityId.ToString()))
                                ret[entityId.ToString()] = 0;

                            // Each active lock adds one for the entity of its period. Two locks on
                            // the same period count twice.
                            ret[entityId.ToString()]++;
                        }
                    }
                    else
                    {
                        // A non-numeric ParentObjectID stops the whole count instead of being
                        // skipped.
                        throw new Exception($"Invalid ParentObjectID: {parentObjectIdString}");
                    }
                }

                return ret;
            }
            catch
            {
                throw;
            }
        }


#endif
#if NOT_YET_COMPILING // CloneCalculations: written for another model (CTCItem.CompanyID/CTCItemRef/CTCNo/DisplayText/Manual..., db.CTCDataTransaction); other copy: CalculationLogic.CloneCalculations.cs
        #region CloneCalculations

        /// <summary>
        /// This outcode clones (duplicates) the calculation items of one company to another.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext interface</param>
        /// <param name="sourceCompanyID">The companyID of the source Company</param>
        /// <param name="destinationCompanyID">The companyID of the destination Company</param>
        /// <param name="lockInfo">This is where the lockInfo can be found and is the parameter that has the UserID value in it.</param>
        public static async Task CloneCalculations(IRenveFenDbContext db, int sourceCompanyID, int destinationCompanyID, LockInfo lockInfo)
        {
            // Look up the source records
            var sourceItems = db.CTCItem.Where(x => x.CompanyID == sourceCompanyID && x.Active).ToList();

            // Now delete any transactions against our target company
            var transactions = db.CTCDataTransaction.Where(x => x.CompanyID == destinationCompanyID && x.Active).ToList();
            // The destination company's transactions are soft-deleted, marked inactive with a
            // timestamp, rather than removed.
            foreach (var t in transactions)
            {
                t.Active = false;
                t.Inactive = DateTime.Now;
            }

            // Now remove any CTCItems
            var existingItems = db.CTCItem.Where(x => x.CompanyID == destinationCompanyID && x.Active).ToList();
            // Existing items of the destination are soft-deleted the same way, so the copy
            // replaces them instead of being merged with them.
            foreach (var item in existingItems)
            {
                item.Active = false;
                item.Inactive = DateTime.Now;
            }

            // Now write out the new items
            var newItems = new List<CTCItem>();
            var idMap = new Dictionary<int, CTCItem>();
            foreach (var item in sourceItems)
            {
                // CTCItemRef is copied first and pointed at the new parent once the new items
                // have been saved and given their IDs.
                var newItem = new CTCItem
                {
                    CompanyID = destinationCompanyID,
                    CTCItemRef = item.CTCItemRef,
                    CTCNo = item.CTCNo,
                    DisplayText = item.DisplayText,
                    Manual = item.Manual,
                    ManualValue = item.ManualValue,
                    AccountingValue = item.AccountingValue,
                    Sequence = item.Sequence,
                    Hidden = item.Hidden,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,
                    DateCreated = DateTime.Now,
                    DateModified = DateTime.Now,
                    Active = true
                };
                newItems.Add(newItem);
                idMap[item.CTCItemID] = newItem;
            }

            db.CTCItem.AddRange(newItems);
            // One save applies the deactivations and the inserts together. When the source has no
            // active items, the destination is simply cleared.
            db.SaveChanges();

            foreach (var item in sourceItems)
            {
                CTCItem parent;
                if (item.CTCItemRef != null && idMap.TryGetValue((int)item.CTCItemRef, out parent))
                    idMap[item.CTCItemID].CTCItemRef = parent.CTCItemID;
            }
            db.SaveChanges();
        }
        #endregion
#endif
    }
}
