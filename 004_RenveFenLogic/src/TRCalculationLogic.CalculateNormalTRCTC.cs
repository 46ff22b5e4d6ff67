/*
 * Recalculates the CTC lines of one tax return year in local currency and functional currency,
 * then saves them. It loads the year, company, currencies, exchange rate, hyperinflation flag and
 * the year's TRCTC items, then walks the groups in the order A, B, D, E, C, F, G, H, I, W, J, V,
 * K, L, M, N. Each group's running local and FC totals are kept in locals, because later groups
 * such as C, F, J, K, L and N are built from them rather than read back from the database. A line
 * is passed to LogLogic.LogChange only when trCTCItemChange returns true for it. All logged
 * changes are persisted by the single SaveChangesAsync at the end, followed by the comment check.
 */
using MoreLinq;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Exceptions;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Helpers;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    [RenveFenTrace]
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// The year, its company and both currencies must resolve, since their members are read
        /// without null checks. lockInfo supplies only the user ID recorded with each logged
        /// change.
        /// </summary>
        public static async Task CalculateNormalTRCTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            // Used only to round the tax rate for line V.
            var percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // The year supplies CompanyID, EndDate and TaxRate for everything below, and TRYearID
            // for the final comment check.
            var year = DatabaseSelector.SelectTRYear(db, trYearID);
            var currentCompany = await DatabaseSelector.SelectCompany(db, year.CompanyID);
            // Both currencies are resolved as at the year end date, and the exchange rate below
            // converts from the first to the second.
            var localCurrency = FetchHelper.SelectLC(db, currentCompany.CompanyID, year.EndDate);
            var functionalCurrency = FetchHelper.SelectFC(db, currentCompany.CompanyID, year.EndDate);
            // When no approved accrual calculation is found, a new CalcHeader is used so that the
            // rate and tax period lookups still receive an object.
            var AccrualTax = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, currentCompany.CompanyID, year.EndDate) ?? new CalcHeader();
            // exchangeRateType comes back through the out parameter and is passed to every
            // AtAverageRate call, together with the hyperinflation flag.
            var exchangeRate = FetchHelper.FetchExchangeRate(db, AccrualTax.TaxPeriodId, localCurrency.CurrencyID, functionalCurrency.CurrencyID, out bool exchangeRateType);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, AccrualTax.TaxPeriodId);
            // The flag is evaluated at the tax period start date and affects every FC conversion
            // in the method.
            var isTaxPeriodHyperinflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, currentCompany.CompanyID, taxPeriod.StartDate);
            // The query is deferred and filtered by this year. Include loads CalculationItem, so
            // DisplayText can be read in the G and M loops.
            var trCTCItems = db.TRCTCItem.Include(x => x.CalculationItem).Where(x => x.TRYearID == trYearID);
            var calcGroups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);
            var calcItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
            // Falls back to a new TRFixedRebate, so the M loop can read CalculationItemID and
            // Percentage without a null check.
            var trFixedRebate = DatabaseSelector.SelectTRFixedRebatesByYear(db, trYearID).FirstOrDefault() ?? new TRFixedRebate();

            var containsAssessableLossLimitation = AssessableLossGeneralUtils.ContainsLimitationRow(calcGroups, calcItems);

            AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, currentCompany);

            // A - Profit / (loss) before tax per the statement of comprehensive income
            var calcGroup_CTC_A = EnumerableFilter.FilterByCode(calcGroups, "CTC_A");
            // A's local total is taken as stored on the group total item, not summed from its
            // items. Only its FC value is recomputed.
            var group_CTC_A_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_A.CalculationGroupID);

            decimal CTC_A_Total = group_CTC_A_TotalItem.NewCalculationValue;
            decimal FC_CTC_A_Total = 0;
            // value and fcValue are shared scratch variables that each group reuses for the amount
            // currently being logged.
            decimal value = 0;

            // For example, a stored A of 1000 is converted to whatever AtAverageRate returns for
            // the period's rate, and that result becomes the FC total for A.
            var fcValue = exchangeRate.AtAverageRate(group_CTC_A_TotalItem.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

            FC_CTC_A_Total = fcValue;

            if (trCTCItemChange(group_CTC_A_TotalItem, CTC_A_Total, FC_CTC_A_Total))
            {
                // The callback sets both columns of the change. The line ID and the user from
                // lockInfo go with it.
                LogLogic.LogChange(db.TransactionID, group_CTC_A_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_A_TotalItem, change => {
                    change.NewCalculationValue = CTC_A_Total;
                    change.NewFCCalculationValue = FC_CTC_A_Total;
                });
            }

            // B- Add: Tax expense components recorded in the statement of comprehensive income which are not deductible
            var calcGroup_CTC_B = EnumerableFilter.FilterByCode(calcGroups, "CTC_B");
            // In B, D and E each column item keeps its stored local value, and only its FC value
            // is recomputed. The group total item is then set to the sums of those items.
            var group_CTC_B_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_B.CalculationGroupID);

            decimal CTC_B_Total = 0;
            decimal FC_CTC_B_Total = 0;

            // Each item is checked and logged on its own before the group total, so a changed item
            // and a changed total are recorded as separate changes.
            foreach (var item in EnumerableFilter.FilterTotalColumnItems(trCTCItems, calcGroup_CTC_B.CalculationGroupID))
            {
                value = item.NewCalculationValue;
                // For example, items of 100 and 40 give a B total of 140, and the FC total is the
                // sum of the two converted amounts, not a conversion of 140.
                CTC_B_Total += value;

                fcValue = exchangeRate.AtAverageRate(item.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_B_Total += fcValue;

                if (trCTCItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, change =>
                    {
                        change.NewCalculationValue = value;
                        change.NewFCCalculationValue = fcValue;
                    });
                }
            }

            // The total item is compared against the fresh sums, so it is corrected even when none
            // of its items changed.
            if (trCTCItemChange(group_CTC_B_TotalItem, CTC_B_Total, FC_CTC_B_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_B_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_B_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_B_Total;
                    change.NewFCCalculationValue = FC_CTC_B_Total;
                });
            }

            // D- Add: Provisional tax expense recognised in the Statement of Comprehensive Income
            var calcGroup_CTC_D = EnumerableFilter.FilterByCode(calcGroups, "CTC_D");
            // D follows the same pattern as B. Its totals feed C below rather than being added to
            // F or J directly.
            var group_CTC_D_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_D.CalculationGroupID);

            decimal CTC_D_Total = 0;
            decimal FC_CTC_D_Total = 0;

            foreach (var item in EnumerableFilter.FilterTotalColumnItems(trCTCItems, calcGroup_CTC_D.CalculationGroupID))
            {
                value = item.NewCalculationValue;
                CTC_D_Total += value;

                fcValue = exchangeRate.AtAverageRate(item.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_D_Total += fcValue;

                if (trCTCItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, change =>
                    {
                        change.NewCalculationValue = value;
                        change.NewFCCalculationValue = fcValue;
                    });
                }
            }

            if (trCTCItemChange(group_CTC_D_TotalItem, CTC_D_Total, FC_CTC_D_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_D_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_D_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_D_Total;
                    change.NewFCCalculationValue = FC_CTC_D_Total;
                });
            }

            // E- Add: Mark-to-market movements in Other Comprehensive Income, according to tax legislation
            var calcGroup_CTC_E = EnumerableFilter.FilterByCode(calcGroups, "CTC_E");
            // E follows the same pattern. Like D, it only reaches F and J through C.
            var group_CTC_E_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_E.CalculationGroupID);

            decimal CTC_E_Total = 0;
            decimal FC_CTC_E_Total = 0;

            foreach (var item in EnumerableFilter.FilterTotalColumnItems(trCTCItems, calcGroup_CTC_E.CalculationGroupID))
            {
                value = item.NewCalculationValue;
                CTC_E_Total += value;

                fcValue = exchangeRate.AtAverageRate(item.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_E_Total += fcValue;

                if (trCTCItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, change =>
                    {
                        change.NewCalculationValue = value;
                        change.NewFCCalculationValue = fcValue;
                    });
                }
            }

            if (trCTCItemChange(group_CTC_E_TotalItem, CTC_E_Total, FC_CTC_E_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_E_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_E_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_E_Total;
                    change.NewFCCalculationValue = FC_CTC_E_Total;
                });
            }

            // C -Taxes
            var calcGroup_CTC_C = EnumerableFilter.FilterByCode(calcGroups, "CTC_C");
            var group_CTC_C_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_C.CalculationGroupID);

            // For example, D of 200 and E of -50 give C of 150, with the FC side summed the same
            // way from the FC totals.
            decimal CTC_C_Total = CTC_D_Total + CTC_E_Total;
            decimal FC_CTC_C_Total = FC_CTC_D_Total + FC_CTC_E_Total;

            if (trCTCItemChange(group_CTC_C_TotalItem, CTC_C_Total, FC_CTC_C_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_C_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_C_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_C_Total;
                    change.NewFCCalculationValue = FC_CTC_C_Total;
                });
            }

            // F - Profit / (loss) before tax per the income tax return
            var calcGroup_CTC_F = EnumerableFilter.FilterByCode(calcGroups, "CTC_F");
            // F is reported only. J below is rebuilt from A, B and C directly and does not read F.
            var group_CTC_F_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_F.CalculationGroupID);

            // Only F's total item is checked for null here. When it is absent, no F change is
            // logged and the later totals are unaffected.
            if (group_CTC_F_TotalItem != null)
            {
                // For example, A of 1000, B of 140 and C of 150 give F of 1290.
                var CTC_F_Total = CTC_A_Total + CTC_B_Total + CTC_C_Total;
                var FC_CTC_F_Total = FC_CTC_A_Total + FC_CTC_B_Total + FC_CTC_C_Total;

                if (trCTCItemChange(group_CTC_F_TotalItem, CTC_F_Total, FC_CTC_F_Total))
                {
                    LogLogic.LogChange(db.TransactionID, group_CTC_F_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_F_TotalItem, change =>
                    {
                        change.NewCalculationValue = CTC_F_Total;
                        change.NewFCCalculationValue = FC_CTC_F_Total;
                    });
                }
            }

            // G - (Add)/ Less: Controlled Foreign Company ('CFC') income / s 9 D income
            var calcGroup_CTC_G = EnumerableFilter.FilterByCode(calcGroups, "CTC_G");
            var group_CTC_G_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_G.CalculationGroupID);

            decimal CTC_G_Total = 0;
            decimal FC_CTC_G_Total = 0;

            // Computed once before the loop. Item1 feeds the "Calculated CFC Income" line here,
            // and Item2 feeds the "Calculated CFC 6quat rebate" line in group M.
            var calculatedCfc = CfcCalculation.CalculateCfcTotalForCtcCalc(db, trYearID, CfcParent.Calculated, currentCompany.CompanyID);

            foreach (var item in EnumerableFilter.FilterTotalColumnItems(trCTCItems, calcGroup_CTC_G.CalculationGroupID))
            {
                // Only an item whose DisplayText matches exactly is replaced. Every other G item
                // keeps its stored value.
                value = item.CalculationItem.DisplayText == "Calculated CFC Income"
                    ? calculatedCfc.Item1
                    : item.NewCalculationValue;
                CTC_G_Total += value;

                // As in the other groups, G converts the local value, so the FC column is derived
                // from the local amount chosen just above (which may be the calculated CFC income).
                fcValue = exchangeRate.AtAverageRate(value, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_G_Total += fcValue;

                if (trCTCItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, change =>
                    {
                        change.NewCalculationValue = value;
                        change.NewFCCalculationValue = fcValue;
                    });
                }
            }

            // if the total is changed in the group we fix it here...
            if (trCTCItemChange(group_CTC_G_TotalItem, CTC_G_Total, FC_CTC_G_Total))
            {
                // need to perform the calculation again in case any value in the column was changed
                value = CTC_G_Total;
                // The group total item takes the column sum already in CTC_G_Total, which the J
                // total below also uses.
                fcValue = FC_CTC_G_Total;

                LogLogic.LogChange(db.TransactionID, group_CTC_G_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_G_TotalItem, change =>
                {
                    change.NewCalculationValue = value;
                    // Both columns of this line get the column sums.
                    change.NewFCCalculationValue = fcValue;
                });
            }

            // H - Taxable credit gain from loan obligations
            var calcGroup_CTC_H = EnumerableFilter.FilterByCode(calcGroups, "CTC_H");
            var group_CTC_H_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_H.CalculationGroupID);

            // H, like A, takes its local total from the stored group total item and only
            // recomputes its FC value.
            decimal CTC_H_Total = group_CTC_H_TotalItem.NewCalculationValue;

            fcValue = exchangeRate.AtAverageRate(group_CTC_H_TotalItem.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

            decimal FC_CTC_H_Total = fcValue;

            if (trCTCItemChange(group_CTC_H_TotalItem, CTC_H_Total, FC_CTC_H_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_H_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_H_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_H_Total;
                    change.NewFCCalculationValue = FC_CTC_H_Total;
                });
            }

            decimal CTC_I_Total = 0;
            decimal FC_CTC_I_Total = 0;

            if (containsAssessableLossLimitation)
            {
                var data = GetAssessableLossLimitationDataForTaxReturnCtc(db, trYearID, currentCompany);
                AssessableLossLimitationCalculator.WriteValuesToTaxReturnCtc(db, trYearID, data);
                CTC_I_Total = data.AssessableLossAllowed;
                FC_CTC_I_Total = exchangeRate.AtAverageRate(data.AssessableLossAllowed, exchangeRateType, isTaxPeriodHyperinflationary);
            }
            else {
                // I - Less: Loss carried forward from previous year
                var calcGroup_CTC_I = EnumerableFilter.FilterByCode(calcGroups, "CTC_I");
                var group_CTC_I_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_I.CalculationGroupID);

                CTC_I_Total = group_CTC_I_TotalItem.NewCalculationValue;

                fcValue = exchangeRate.AtAverageRate(group_CTC_I_TotalItem.NewCalculationValue, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_I_Total = fcValue;

                if (trCTCItemChange(group_CTC_I_TotalItem, CTC_I_Total, FC_CTC_I_Total))
                {
                    LogLogic.LogChange(db.TransactionID, group_CTC_I_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_I_TotalItem, change =>
                    {
                        change.NewCalculationValue = CTC_I_Total;
                        change.NewFCCalculationValue = FC_CTC_I_Total;
                    });
                }
            }

            // W - (Add) claw-back of short term funding rebate
            var calcGroup_CTC_W = EnumerableFilter.FilterByCode(calcGroups, "CTC_W");
            var group_CTC_W_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_W.CalculationGroupID);

            // W's totals are fixed at zero in both columns, so this block can only log zeros for
            // the W total item.
            decimal CTC_W_Total = 0;
            decimal FC_CTC_W_Total = 0;

            // from legislation changes 29/09/21
            if (trCTCItemChange(group_CTC_W_TotalItem, CTC_W_Total, FC_CTC_W_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_W_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_W_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_W_Total;
                    change.NewFCCalculationValue = FC_CTC_W_Total;
                });
            }

            // J - Taxable Income
            var calcGroup_CTC_J = EnumerableFilter.FilterByCode(calcGroups, "CTC_J");
            var group_CTC_J_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_J.CalculationGroupID);

            decimal CTC_J_Total = CTC_A_Total + CTC_B_Total + CTC_C_Total + CTC_G_Total + CTC_H_Total + CTC_I_Total;
            decimal FC_CTC_J_Total = FC_CTC_A_Total + FC_CTC_B_Total + FC_CTC_C_Total + FC_CTC_G_Total + FC_CTC_H_Total + FC_CTC_I_Total;

            if (trCTCItemChange(group_CTC_J_TotalItem, CTC_J_Total, FC_CTC_J_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_J_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_J_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_J_Total;
                    change.NewFCCalculationValue = FC_CTC_J_Total;
                });
            }

            // V - Corporate income tax rate
            var calcGroup_CTC_V = EnumerableFilter.FilterByCode(calcGroups, "CTC_V");
            var group_CTC_V_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_V.CalculationGroupID);

            // The year's tax rate is rounded to the configured percentage places. The same rate is
            // used for FC, because a percentage does not depend on currency.
            decimal CTC_V_Rate = Math.Round(year.TaxRate, percentageDecimalPlaces);
            decimal FC_CTC_V_Rate = CTC_V_Rate;

            if (trCTCItemChange(group_CTC_V_TotalItem, CTC_V_Rate, FC_CTC_V_Rate))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_V_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_V_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_V_Rate;
                    change.NewFCCalculationValue = FC_CTC_V_Rate;
                });
            }

            // K - Normal tax
            var calcGroup_CTC_K = EnumerableFilter.FilterByCode(calcGroups, "CTC_K");
            var group_CTC_K_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_K.CalculationGroupID);

            // For example, J of 1000 and a rate of 27 give K of 270. The FC column applies the
            // same rate to FC_CTC_J_Total.
            decimal CTC_K_Total = CTC_J_Total * CTC_V_Rate / 100;
            decimal FC_CTC_K_Total = FC_CTC_J_Total * FC_CTC_V_Rate / 100;

            // Only a company that is neither for consolidation nor a division in this tax period
            // has K floored at zero. Otherwise a negative J leaves a negative K in place.
            if (!currentCompany.IsForConsolidation && !currentCompany.IsCompanyDivision(taxPeriod))
            {
                // Each column is floored on its own, so one column can be clamped while the other
                // is left as it is.
                if (CTC_K_Total < 0)
                {
                    CTC_K_Total = 0;
                }

                if (FC_CTC_K_Total < 0)
                {
                    FC_CTC_K_Total = 0;
                }
            }

            if (trCTCItemChange(group_CTC_K_TotalItem, CTC_K_Total, FC_CTC_K_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_K_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_K_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_K_Total;
                    change.NewFCCalculationValue = FC_CTC_K_Total;
                });
            }

            // L - Assessable loss as per the tax return
            var calcGroup_CTC_L = EnumerableFilter.FilterByCode(calcGroups, "CTC_L");
            var group_CTC_L_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_L.CalculationGroupID);

            decimal taxableLossOrIncome = CTC_I_Total - CTC_J_Total;
            decimal fcTaxableLossOrIncome = FC_CTC_I_Total - FC_CTC_J_Total;

            var newTotal = 0m;
            var newFCTotal = 0m;

            if (CTC_J_Total < 0)
            {
                newTotal = taxableLossOrIncome;
            }
            else {
                newTotal = CTC_I_Total;
            }

            // The FC choice looks at FC_CTC_J_Total, not the local J, so each column follows its
            // own sign.
            if (FC_CTC_J_Total < 0)
            {
                newFCTotal = fcTaxableLossOrIncome;
            }
            else {
                newFCTotal = FC_CTC_I_Total;
            }

            if (trCTCItemChange(group_CTC_L_TotalItem, newTotal, newFCTotal))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_L_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_L_TotalItem, change =>
                {
                    change.NewCalculationValue = newTotal;
                    change.NewFCCalculationValue = newFCTotal;
                });
            }

            // M - Less:Foreign tax credits
            var calcGroup_CTC_M = EnumerableFilter.FilterByCode(calcGroups, "CTC_M");
            var group_CTC_M_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_M.CalculationGroupID);

            decimal CTC_M_Total = 0;
            decimal FC_CTC_M_Total = 0;

            // Each M line may be replaced in two ways: by the fixed rebate percentage, or by the
            // calculated CFC rebate. Every M item must have a CalculationItemID, because .Value is
            // read on it.
            foreach (var item in EnumerableFilter.FilterTotalColumnItems(trCTCItems, calcGroup_CTC_M.CalculationGroupID))
            {
                decimal itemValue = item.NewCalculationValue;
                // only if it's a 6quat tax rebate - link to fix the display percentage
                if (trFixedRebate.CalculationItemID == item.CalculationItemID.Value)
                {
                    // The fixed rebate line's value is a percentage of K's stored
                    // NewCalculationValue, not of CTC_K_Total computed above. If K changed in this
                    // run, the rebate uses the value from before the change is applied. For
                    // example, a stored K of 1000 and a Percentage of 15 give 150.
                    itemValue = group_CTC_K_TotalItem.NewCalculationValue *
                        trFixedRebate.Percentage / 100;
                }
                // fixing values on add
                value = item.CalculationItem.DisplayText == "Calculated CFC 6quat rebate"
                    ? calculatedCfc.Item2
                    : itemValue;
                CTC_M_Total += value;

                // The FC value converts value, including when it was replaced by the calculated
                // CFC rebate, so both columns come from the same amount.
                fcValue = exchangeRate.AtAverageRate(value, exchangeRateType, isTaxPeriodHyperinflationary);

                FC_CTC_M_Total += fcValue;

                if (trCTCItemChange(item, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item, change =>
                    {
                        change.NewCalculationValue = value;
                        change.NewFCCalculationValue = fcValue;
                    });
                }
            }
            // M's total item is set to the sums of the lines as adjusted above, not as they were
            // stored.
            if (trCTCItemChange(group_CTC_M_TotalItem, CTC_M_Total, FC_CTC_M_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_M_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_M_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_M_Total;
                    change.NewFCCalculationValue = FC_CTC_M_Total;
                });
            }

            // N - Normal tax after foreign tax credits
            var calcGroup_CTC_N = EnumerableFilter.FilterByCode(calcGroups, "CTC_N");
            var group_CTC_N_TotalItem = EnumerableFilter.FilterGroupLevelTotalItem(trCTCItems, calcGroup_CTC_N.CalculationGroupID);

            // M is added to K, not subtracted, so credits are expected to carry their own sign.
            // For example, K of 270 and M of -50 give N of 220.
            decimal CTC_N_Total = CTC_K_Total + CTC_M_Total;
            decimal FC_CTC_N_Total = FC_CTC_K_Total + FC_CTC_M_Total;

            if (trCTCItemChange(group_CTC_N_TotalItem, CTC_N_Total, FC_CTC_N_Total))
            {
                LogLogic.LogChange(db.TransactionID, group_CTC_N_TotalItem.TRCTCItemID, lockInfo.UserID, group_CTC_N_TotalItem, change =>
                {
                    change.NewCalculationValue = CTC_N_Total;
                    change.NewFCCalculationValue = FC_CTC_N_Total;
                });
            }

            // Changes logged for every group are persisted together in this one call.
            // CheckValueChange for "TRCTC" runs only after the save has completed.
            await db.SaveChangesAsync();
            await CommentsLogic.CheckValueChange(db, year.TRYearID, "TRCTC");
        }
    }
}
