/*
 * Writes group-level capex and royalty adjustments into a target calculation header from each
 * source entity's RTC items, then triggers recalculation. For each adjustment record it reads
 * source values through the cache and the supplied lookup delegates, and writes breakdown rows
 * plus an adjustment row for the target income category. The royalty pass runs only when the cache
 * does not hold ProvRTCItem, and only after the target and RTC have been recalculated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Comments;


namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task DoDesignatedEntityRtcCalc(
        IRenveFenDbContext db,
        int taxPeriodId,
        List<RoyaltyAdjustmentCalcData> royaltyAdjustmentCalcData,
        Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>), ICalcItemWithIncomeCategory> getGrossSalesItemFromSourceIncomeCategoryId,
        Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>), ICalcItemWithIncomeCategory> getCapexUtilisedItemFromSourceIncomeCategoryId,
        Func<Task> recalculateTarget,
        Func<Task> recalculateRtcAfterCapexAdjustment,
        ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache,
        int targetCalcHeaderId
    )
        {
            // Each record maps one source header and income category onto a target income
            // category, so every record fills its own set of target rows.
            foreach (var i in royaltyAdjustmentCalcData)
            {
                var royaltyCalculator = i.GetValue(calcItemCache.Find(i.SourceCalcHeaderId, "RTC_H", null, i.SourceIncomeCategoryId));
                var capexUtiliser = i.GetValue(getCapexUtilisedItemFromSourceIncomeCategoryId((i.SourceIncomeCategoryId, calcItemCache)));
                // Utilised minus claimed: with 80 utilised and 100 claimed from RTC_H, the
                // adjustment is -20.
                var capexAdjustment = capexUtiliser - royaltyCalculator;

                i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Capex_Adjustment_Breakdown", "Capex claimed per mine per division", i.TargetIncomeCategoryId), royaltyCalculator);
                i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Capex_Adjustment_Breakdown", "Capex utlised per mine per division", i.TargetIncomeCategoryId), capexUtiliser);
                i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Capex_Adjustment_Breakdown", "Company capex royalty adjustment per mine", i.TargetIncomeCategoryId), capexAdjustment);
                // The same difference goes to the breakdown row and to the adjustment row for the
                // target income category.
                i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Capex_Adjustment", null, i.TargetIncomeCategoryId), capexAdjustment);
            }
            // Persists the capex writes before the recalculation delegates run.
            await db.SaveChangesAsync();

            if (calcItemCache.CalcItemType != typeof(ProvRTCItem))
            {
                await recalculateTarget();
                // These two recalculations run before the royalty reads so the source RTC_J
                // figures reflect the capex adjustment.
                await recalculateRtcAfterCapexAdjustment();
                foreach (var i in royaltyAdjustmentCalcData)
                {
                    var royaltyCalculated = i.GetValue(calcItemCache.Find(i.SourceCalcHeaderId, "RTC_J", "Gross sales @ royalty percentage", i.SourceIncomeCategoryId));
                    var companyRoyaltyRateAdjustmentCalculator = i.GetValue(getGrossSalesItemFromSourceIncomeCategoryId((i.SourceIncomeCategoryId, calcItemCache)));
                    // With a combined figure of 150 and 120 calculated per division, the
                    // adjustment is 30.
                    var royaltyAdjustment = companyRoyaltyRateAdjustmentCalculator - royaltyCalculated;

                    i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Royalty_Adjustment_Breakdown", "Royalty calculated per division", i.TargetIncomeCategoryId), royaltyCalculated);
                    i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Royalty_Adjustment_Breakdown", "Royalty calculated combined RTC (excl. royalty adj)", i.TargetIncomeCategoryId), companyRoyaltyRateAdjustmentCalculator);
                    i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_Group_Royalty_Adjustment_Breakdown", "Royalty adjustment per division", i.TargetIncomeCategoryId), royaltyAdjustment);
                    i.WriteValue(calcItemCache.Find(targetCalcHeaderId, "RTC_J", "Add company royalty adjustment", i.TargetIncomeCategoryId), royaltyAdjustment);
                }
            }

            // When the royalty pass was skipped, this save has no new writes from this method.
            await db.SaveChangesAsync();
            // A tax period id of zero or less skips the RTC value-change check.
            if (taxPeriodId > 0)
            {
                await CommentsLogic.CheckValueChange(db, taxPeriodId, "RTC");
            }
            // Runs a final recalculation of the target after all adjustment rows are written.
            await recalculateTarget();
        }
    }
}
