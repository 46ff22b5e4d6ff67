/*
 * Recalculates a controlled foreign company's CTC worksheet and totals its CFC imputation and
 * rebate amounts. CalculateCfc loads the calculation with its company, tax period, currency and
 * ownership history, and gets the exchange rate and hyperinflation flag. It then walks the CFC_*
 * calculation groups in a fixed order through ProcessCalculationGroup. Each call sums or derives a
 * group total in local currency and converts it at the average rate, and later groups read the
 * items returned by earlier calls. After one save it starts either the linked CTC recalculation or
 * the TR CTC recalculation for the tax year.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic.Calculations.Accrual.CFC;

public static class CfcCalculation
{
    /// <summary>
    /// Returns the CFC summary totals for the parent entity, with the summed ImputationAmount as
    /// Item1 and the summed RebateAmount as Item2; companyId is not read.
    /// </summary>
    public static Tuple<decimal, decimal> CalculateCfcTotalForCtcCalc(
        IRenveFenDbContext db, int parentEntityId, CfcParent parentType, int companyId)
    {
        Logger.TraceEnter();

        try
        {
            var dtoCfcList = CfcData.GetCfcSummary(db, parentEntityId, parentType).ToList();
            var imputationAmount = dtoCfcList.Sum(x => x.ImputationAmount);
            var rebateAmount = dtoCfcList.Sum(x => x.RebateAmount);

            // Sum over an empty list already yields zero, so an empty summary gives (0, 0) either
            // way.
            var result = dtoCfcList.Any()
                ? new Tuple<decimal, decimal>(imputationAmount, rebateAmount)
                : new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);

            Logger.TraceExitObject(result);
            return result;
        }
        catch (Exception ex)
        {
            // The exception is traced and then rethrown with a bare throw, which keeps the
            // original stack trace; every method here follows the same pattern.
            Logger.Trace($"$exception = {ex}");
            throw;
        }
    }

    /// <summary>
    /// True when either the local or the foreign-currency value differs from what the item holds;
    /// callers use it to skip LogChange for items whose values would not change.
    /// </summary>
    private static bool CtcItemChange(CTCItem ctcItem, decimal newValue, decimal newFcValue)
    {
        Logger.TraceEnter();

        try
        {
            var result = newValue != ctcItem.CalculationValue || newFcValue != ctcItem.FCCalculationValue;
            Logger.TraceExitObject(result);
            return result;
        }
        catch (Exception ex)
        {
            Logger.Trace($"$exception = {ex}");
            throw;
        }
    }

    /// <summary>
    /// Finds the calculation group for the code and returns the first of its items that has no
    /// CalculationItemID, or null when the group has none; sum_taxable_income, db and lockInfo are
    /// only written to the trace.
    /// </summary>
    private static CTCItem ProcessAssessableLossLimitation(IRenveFenDbContext db, LockInfo lockInfo, string code,
        decimal sum_taxable_income, List<CalculationGroup> calculationGroups, List<CTCItem> calculationItems)
    {
        // Only the runtime types of the object parameters are traced, not their contents.
        Logger.Trace($"ENTER: ProcessAssessableLossLimitation | \n\tparams: db: {db?.GetType()}, lockInfo: {lockInfo?.GetType()}, code: {code}, sum_taxable_income: {sum_taxable_income}, calculationGroups: {calculationGroups?.GetType()}, calculationItems: {calculationItems?.GetType()}");

        try
        {
            var calcluationGroup = calculationGroups.FilterByCode(code);

            // The list is materialised before FirstOrDefault, so the item comes from the in-memory
            // tracked list passed in.
            var result = calculationItems
                .Where(x => x.CalculationGroupID == calcluationGroup.CalculationGroupID)
                .ToList()
                .FirstOrDefault(x => !x.CalculationItemID.HasValue);


            Logger.Trace($"EXIT: ProcessAssessableLossLimitation | \n\tresult: {result?.GetType()}");
            return result;
        }
        catch (Exception ex)
        {
            Logger.Trace($"$exception = {ex}");
            throw;
        }
    }

    /// <summary>
    /// Works out one group's total, writes the local and foreign values to the group-level item
    /// through LogChange when they change, and returns that item so later groups can read it.
    /// </summary>
    private static CTCItem ProcessCalculationGroup(IRenveFenDbContext db, LockInfo lockInfo, string code,
        List<CalculationGroup> calculationGroups, List<CTCItem> calculationItems, ERItem exchangeRate,
        bool swapExchange, bool isHi, Func<decimal, decimal> calculation = null,
        Func<decimal, decimal> fcCalculation = null)
    {
        Logger.Trace($"ENTER: ProcessCalculationGroup | \n\tparams: db: {db?.GetType()}, lockInfo: {lockInfo?.GetType()}, code: {code}, calculationGroups: {calculationGroups?.GetType()}, calculationItems: {calculationItems?.GetType()}, exchangeRate: {exchangeRate?.GetType()}, swapExchange: {swapExchange}, isHi: {isHi}, calculation: {calculation?.GetType()}, fcCalculation: {fcCalculation?.GetType()}");

        try
        {
            // With no lambdas, the group keeps its summed or existing total unchanged, and the FC
            // value is just the average-rate conversion.
            if (calculation == null) calculation = x => x;
            if (fcCalculation == null) fcCalculation = x => x;
            var calcluationGroup = calculationGroups.FilterByCode(code);
            var ctcItem = calculationItems.FilterGroupLevelTotalItem(calcluationGroup.CalculationGroupID);
            // When the group has no total-column items, the starting total is the value already
            // stored on the group-level item.
            var total = ctcItem.CalculationValue;
            var totalColumnItems = calculationItems.FilterTotalColumnItems(calcluationGroup.CalculationGroupID);

            if (totalColumnItems.Any())
            {
                // When total-column items exist, the stored value is discarded and rebuilt from
                // them; e.g. sub-items of 100 and 50 give a total of 150.
                total = 0;
                foreach (var subItem in totalColumnItems)
                {
                    total += subItem.CalculationValue;

                    // Only the FC value of a sub-item is recomputed, at the average rate; its
                    // local CalculationValue is written back unchanged.
                    var subItemFcValue = exchangeRate.AtAverageRate(subItem.CalculationValue, swapExchange, isHi);

                    if (CtcItemChange(subItem, subItem.CalculationValue, subItemFcValue))
                        LogLogic.LogChange(db.TransactionID, subItem.CTCItemID, lockInfo.UserID, subItem, x =>
                        {
                            x.CalculationValue = subItem.CalculationValue;
                            x.FCCalculationValue = subItemFcValue;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                }
            }

            // Most lambdas passed in ignore their argument and return a value built from earlier
            // groups, so for those groups the summed total is replaced entirely.
            total = calculation(total);

            total = calculation(total);

            // The FC total is converted from the local total first and then passed to
            // fcCalculation, so a lambda that ignores its argument sets the FC value directly
            // instead of converting it.
            var fcTotal = exchangeRate.AtAverageRate(total, swapExchange, isHi);
            fcTotal = fcCalculation(fcTotal);

            if (CtcItemChange(ctcItem, total, fcTotal))
                LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, x =>
                {
                    x.CalculationValue = total;
                    x.FCCalculationValue = fcTotal;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            Logger.Trace($"EXIT: ProcessCalculationGroup | \n\tresult: {ctcItem?.GetType()}");
            return ctcItem;
        }
        catch (Exception ex)
        {
            Logger.Trace($"$exception = {ex}");
            throw;
        }
    }

    /// <summary>
    /// Recomputes every CFC group for one ControlledForeignCompanyCalculation, saves, then triggers
    /// the downstream CTC or TR CTC calculation.
    /// </summary>
    public static async Task CalculateCfc(IRenveFenDbContext db, int cfcCalcId, LockInfo lockInfo)
    {
        Logger.TraceEnter();

        try
        {
            #region CFC Item Retrieval

            var taxablePercisionPersentage = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // Single throws unless exactly one calculation has this id; the includes load every
            // navigation property read below.
            var cfcCalc = db.ControlledForeignCompanyCalculation
                .Include(x => x.ControlledForeignCompany.ControlledForeignCompanyHistory)
                .Include(x => x.ControlledForeignCompany.LinkedForeignCompany)
                .Include(x => x.CtcCalcHeader)
                .Include(x => x.TRYear)
                .Include(x => x.Currency)
                .Include(x => x.CalculationCalcHeader.Company)
                .Include(x => x.CalculationCalcHeader.TaxPeriod)
                .Single(x => x.Id == cfcCalcId);

            var cfc = cfcCalc.ControlledForeignCompany;
            // Picks the latest history entry dated on or before the tax period end; First throws
            // when there is none, so a calculation needs ownership history by that date.
            var lastHistoryEntry = cfc.ControlledForeignCompanyHistory.Where(x => x.ActionDate <= cfcCalc.CalculationCalcHeader.TaxPeriod.EndDate)
                .OrderByDescending(x => x.ActionDate).First();
            var calcHeader = cfcCalc.CalculationCalcHeader;
            var company = calcHeader.Company;
            var taxPeriod = calcHeader.TaxPeriod;
            var foractivityCode = cfcCalc.GetCurrency(db);
            var lcCompCode = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            bool swapXRate;
            // swapXRate and isHi are passed unchanged to every AtAverageRate call, so all groups
            // convert with the same rate and settings.
            var exchangeRateRec = FetchHelper.FetchExchangeRate(db, taxPeriod.TaxPeriodID, foractivityCode.CurrencyID, lcCompCode.CurrencyID, out swapXRate);
            var isHi = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, company.CompanyID, taxPeriod.StartDate);
            // Every group reads and updates this one list of items, so values written by one call
            // are visible to the calls after it.
            var ctcItemsTracked = db.TrackCTCItems(calcHeader.Id);
            var calculationGroups = db.SelectCalculationGroupsCTCByHeader(calcHeader.Id);

            // The call order is a dependency order: each lambda reads items returned by earlier
            // calls, so a group must be processed after every group its lambda reads.
            var cfcA = ProcessCalculationGroup(db, lockInfo, "CFC_A", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            var cfcB = ProcessCalculationGroup(db, lockInfo, "CFC_B", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            var cfcD = ProcessCalculationGroup(db, lockInfo, "CFC_D", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            var cfcE = ProcessCalculationGroup(db, lockInfo, "CFC_E", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            // CFC_C is the sum of CFC_D and CFC_E, both in local and in foreign currency, which is
            // why D and E are processed first.
            var cfcC = ProcessCalculationGroup(db, lockInfo, "CFC_C", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi, x => cfcD.CalculationValue + cfcE.CalculationValue, x => cfcD.FCCalculationValue + cfcE.FCCalculationValue);
            var cfcF = ProcessCalculationGroup(db, lockInfo, "CFC_F", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            var cfcG = ProcessCalculationGroup(db, lockInfo, "CFC_G", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            // CFC_H adds groups A, B, C and F.
            var cfcH = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_H",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcA.CalculationValue + cfcB.CalculationValue + cfcC.CalculationValue + cfcF.CalculationValue,
                x => cfcA.FCCalculationValue + cfcB.FCCalculationValue + cfcC.FCCalculationValue + cfcF.FCCalculationValue);
            var cfcI = ProcessCalculationGroup(db, lockInfo, "CFC_I", calculationGroups, ctcItemsTracked, exchangeRateRec, swapXRate, isHi);
            // The sum of CFC_I and CFC_H is passed to the CFC_J lookup.
            var sum_taxable_income = cfcI.CalculationValue + cfcH.CalculationValue;
            // CFC_J is only looked up, not recalculated; its item is read by the CFC_K lambdas.
            var cfcJ = ProcessAssessableLossLimitation(db, lockInfo, "CFC_J", sum_taxable_income, calculationGroups, ctcItemsTracked);

            var cfcHTELoss = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_LOSS",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            // A full FBE exemption zeroes CFC_K; a partial one takes CFC_G; otherwise it is H + I
            // + J.
            var cfcK = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_K",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcCalc.IsFullFBEExemption
                    ? decimal.Zero
                    : cfcCalc.IsPartialFBEExemption
                        ? cfcG.CalculationValue
                        : cfcH.CalculationValue + cfcI.CalculationValue + cfcJ.CalculationValue,
                x => cfcCalc.IsFullFBEExemption
                    ? decimal.Zero
                    : cfcCalc.IsPartialFBEExemption
                        ? cfcG.FCCalculationValue
                        : cfcH.FCCalculationValue + cfcI.FCCalculationValue + cfcJ.FCCalculationValue);


            var taxRate = taxPeriod.TaxRate;
            // CFC_L applies the period's tax rate, given as a percentage, to a positive CFC_K;
            // e.g. K = 1000 at 28 gives 280. The FC branch also tests the local CFC_K, so both
            // sides are zeroed together.
            var cfcL = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_L",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcK.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcK.CalculationValue * (taxRate / 100),
                x => cfcK.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcK.FCCalculationValue * (taxRate / 100));

            var cfcM = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_M",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            // CFC_N is CFC_L plus CFC_M, or zero when CFC_L is not positive; its item is not kept,
            // since nothing later reads it.
            ProcessCalculationGroup(db,
                lockInfo,
                "CFC_N",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcL.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcL.CalculationValue + cfcM.CalculationValue,
                x => cfcL.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcL.FCCalculationValue + cfcM.FCCalculationValue);

            var cfcHteRebates = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_REBATES",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            var cfcU = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_U",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            // CFC_S multiplies CFC_U by CFC_M.
            var cfcS = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_S",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcU.CalculationValue * cfcM.CalculationValue,
                x => cfcU.FCCalculationValue * cfcM.FCCalculationValue);

            // Both values of CFC_T are the ownership percentage from the latest history entry, so
            // its FC value is not a currency conversion.
            var cfcT = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_T",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => lastHistoryEntry.OwnershipPercentage,
                x => lastHistoryEntry.OwnershipPercentage);

            // CFC_V is U × K × T/100 unless a full FBE exemption applies or CFC_K is not positive;
            // e.g. U = 1, K = 1000, T = 40 gives 400. The FC branch uses the local CFC_T because T
            // is a percentage.
            ProcessCalculationGroup(db,
                lockInfo,
                "CFC_V",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcCalc.IsFullFBEExemption
                    ? decimal.Zero
                    : cfcK.CalculationValue <= decimal.Zero
                        ? decimal.Zero
                        : cfcU.CalculationValue * cfcK.CalculationValue *
                          (cfcT.CalculationValue / 100),
                x => cfcCalc.IsFullFBEExemption
                    ? decimal.Zero
                    : cfcK.FCCalculationValue <= decimal.Zero
                        ? decimal.Zero
                        : cfcU.FCCalculationValue * cfcK.FCCalculationValue *
                          (cfcT.CalculationValue / 100));

            // CFC_W scales CFC_S by the ownership percentage in CFC_T.
            ProcessCalculationGroup(db,
                lockInfo,
                "CFC_W",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcS.CalculationValue * (cfcT.CalculationValue / 100),
                x => cfcS.FCCalculationValue * (cfcT.CalculationValue / 100));

            // CFC_HTE_SUBTOTAL adds groups A, B and C, leaving out F, which CFC_H includes.
            var cfcHteSubtotal = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_SUBTOTAL",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcA.CalculationValue + cfcB.CalculationValue + cfcC.CalculationValue,
                x => cfcA.FCCalculationValue + cfcB.FCCalculationValue + cfcC.FCCalculationValue);

            // The net income adds the HTE loss group to the subtotal and CFC_I.
            var cfcHteNetincome = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_NETINCOME",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteSubtotal.CalculationValue + cfcI.CalculationValue + cfcHTELoss.CalculationValue,
                x => cfcHteSubtotal.FCCalculationValue + cfcI.FCCalculationValue + cfcHTELoss.FCCalculationValue);

            // As with CFC_L, the tax rate applies only to positive net income; zero or negative
            // income gives zero tax.
            var cfcHteTax = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_TAX",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteNetincome.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcHteNetincome.CalculationValue * (taxRate / 100),
                x => cfcHteNetincome.FCCalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcHteNetincome.FCCalculationValue * (taxRate / 100));

            // The FC branch tests the local HTE tax value, so the rebates are added on both sides
            // only when local tax is positive.
            var cfcHteTaxpayable = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_TAXPAYABLE",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteTax.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcHteTax.CalculationValue + cfcHteRebates.CalculationValue,
                x => cfcHteTax.CalculationValue <= decimal.Zero
                    ? decimal.Zero
                    : cfcHteTax.FCCalculationValue + cfcHteRebates.FCCalculationValue);

            var cfcHteA = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_A",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            var cfcHteB = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_B",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            var cfcHteOtherTaxes = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_OTHERTAXES",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            var cfcHteH = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_H",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            var cfcHteG = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_G",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            // CFC_HTE_C is A plus the gap between |H| and |G|, floored at zero; e.g. H = -300 and
            // G = 100 add 200, while H = 50 and G = 80 add nothing.
            var cfcHteC = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_C",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteA.CalculationValue +
                     (Math.Abs(cfcHteH.CalculationValue) - Math.Abs(cfcHteG.CalculationValue) < decimal.Zero
                         ? decimal.Zero
                         : Math.Abs(cfcHteH.CalculationValue) - Math.Abs(cfcHteG.CalculationValue)),
                x => cfcHteA.FCCalculationValue +
                     (Math.Abs(cfcHteH.FCCalculationValue) - Math.Abs(cfcHteG.FCCalculationValue) < decimal.Zero
                         ? decimal.Zero
                         : Math.Abs(cfcHteH.FCCalculationValue) - Math.Abs(cfcHteG.FCCalculationValue)));

            var cfcHteD = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_D",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi);

            // HTE total taxes add CFC_HTE_B and the other-taxes group; the item is not kept, since
            // nothing later reads it.
            ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_TOTALTAXES",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteB.CalculationValue + cfcHteOtherTaxes.CalculationValue,
                x => cfcHteB.FCCalculationValue + cfcHteOtherTaxes.FCCalculationValue);

            // When CFC_HTE_A is zero, C × D is used, which also avoids dividing by zero. Otherwise
            // C/A × B is used, e.g. A = 1000, C = 1200, B = 250 and other taxes 10 give 310. With
            // no FC lambda, the FC value is the converted local total.
            var cfcHteE = ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_E",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteA.CalculationValue == decimal.Zero
                    ? cfcHteC.CalculationValue * cfcHteD.CalculationValue + cfcHteOtherTaxes.CalculationValue
                    : cfcHteC.CalculationValue / cfcHteA.CalculationValue * cfcHteB.CalculationValue +
                      cfcHteOtherTaxes.CalculationValue);

            // CFC_HTE_F expresses CFC_HTE_E as a percentage of tax payable, e.g. 310 of 1000 gives
            // 31. A zero tax payable gives the fixed 999999999999999 when E is positive and zero
            // otherwise.
            ProcessCalculationGroup(db,
                lockInfo,
                "CFC_HTE_F",
                calculationGroups,
                ctcItemsTracked,
                exchangeRateRec,
                swapXRate,
                isHi,
                x => cfcHteTaxpayable.CalculationValue == decimal.Zero
                    ? cfcHteE.CalculationValue > decimal.Zero
                        ? 999999999999999
                        : decimal.Zero
                    : cfcHteE.CalculationValue / cfcHteTaxpayable.CalculationValue * 100);

            // One save after all groups are processed, so the downstream calculation below reads
            // the updated values.
            await db.SaveChangesAsync();

            // A calculation linked to a CTC header recalculates that header; otherwise the TR CTC
            // for the calculation's TR year is recalculated.
            if (cfcCalc.CtcCalcHeader != null)
                await CalculationLogic.CalculateCTC(db, cfcCalc.CtcCalcHeaderId.Value, lockInfo);
            else
                await TRCalculationLogic.CalculateTRCTC(db, cfcCalc.TRYear.TRYearID, lockInfo);

            #endregion
        }
        catch (Exception ex)
        {
            Logger.Trace($"$exception = {ex}");
            throw;
        }
    }

    /// <summary>
    /// A static logger shared by every method in the class, created once for the CfcCalculation
    /// type.
    /// </summary>
    private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CfcCalculation));
}
