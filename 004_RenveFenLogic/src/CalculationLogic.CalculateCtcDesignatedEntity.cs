/*
 * Runs the designated-entity CTC calculation for one tax period. It loads the period's data, and
 * when the company is South African and its CTC header has a limitation row, it builds assessable
 * loss limitation data. Under global input it first zeroes the CTC_I items; under per-entity input
 * it reallocates brought-forward losses over them and rebuilds the data. It then passes
 * DoDesignatedEntityCtcCalc a set of callbacks, including a limitation delegate that stays null
 * outside that South African path.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data;
using RenveFen.Framework.Model.Custom;
using RenveFen.Logic.Helpers;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// lockInfo may be null; it is passed to the data load and to the setting of shareholder
        /// adjustment J items.
        /// </summary>
        public static async Task CalculateCtcDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo = null)
        {
            //Get required data
            CTCDesignatedEntityData ctcDesignatedEntityData = await GetCTCDesignatedEntityData(db, taxPeriodId, lockInfo);

            // Both caches are shared by the limitation data fetches, the limitation delegate and
            // the CTC calculation callbacks.
            var rtcItemCache = new CalcItemCache<RTCItem>(db);
            var ctcItemCache = new CalcItemCache<CTCItem>(db);
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData = null;

            // Stays null unless both the jurisdiction and the limitation-row checks pass.
            Func<DesignatedEntityCalcAssessableLossIncomeCategoryData,
                AssessableLossLimitationIncomeCategoryCalculatedData>
                GetDesignatedEntityAssessableLossCalculatedData = null;

            // If the company is in the South African jurisdiction - then perform the relevant
            //      additional calculation processing
            var companyData = db.Company.FirstOrDefault(x => x.CompanyID == ctcDesignatedEntityData.TargetCalcHeader.CompanyId);

            var isSouthAfricanCompany = AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, companyData);
            var containsLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRowCtc(db, ctcDesignatedEntityData.TargetCalcHeader.Id);

            // Both conditions are already evaluated above, so the single & only combines them.
            if (isSouthAfricanCompany & containsLimitationRow)
            {
                // If the input method is global input then zero out the CTC_I items
                if (companyData.AssessableLossBroughtForwardInputMethod ==
                    AssessableLossBroughtForwardInputMethod.GlobalInput)
                {
                    // BEFORE CALCULATING, INITIALIZE CTC_I Items to 0
                    var itemList = db.CTCItem
                        .Include(x => x.CalculationGroup)
                        .Include(x => x.CalculationItem)
                        .Where(x => x.CalcHeaderID == ctcDesignatedEntityData.TargetCalcHeader.Id &&
                                    x.CalculationGroup.GroupCode == "CTC_I").ToList();
                    // The items are tracked entities, so setting the value here and saving below
                    // writes the zeroes to the database.
                    foreach (var item in itemList)
                        item.CalculationValue = decimal.Zero;

                    // Saves the zeroes before the limitation data below is gathered.
                    await db.SaveChangesAsync();
                }

                // Built from the target CTC header, the target RTC header and the income category
                // data, through the shared caches.
                assessableLossLimitationCompanyData =
                    GetCTCDesignatedEntityAssessableLossLimitationData(ctcDesignatedEntityData.TargetCalcHeader.Id,
                        ctcDesignatedEntityData.TargetRtcHeaderId, ctcDesignatedEntityData.AssessableLossIncomeCategoryData, ctcItemCache, rtcItemCache);

                // IF the company is using per entity then reallocate CTC_I Items
                if (companyData.AssessableLossBroughtForwardInputMethod ==
                    AssessableLossBroughtForwardInputMethod.PerEntity)
                {
                    // Loads the CTC_I items again for the reallocation, with their group and
                    // calculation item included.
                    var itemList = db.CTCItem
                        .Include(x => x.CalculationGroup)
                        .Include(x => x.CalculationItem)
                        .Where(x => x.CalcHeaderID == ctcDesignatedEntityData.TargetCalcHeader.Id &&
                                    x.CalculationGroup.GroupCode == "CTC_I").ToList();

                    // Items with no calculation item are skipped, and each calculation item
                    // appears once.
                    var calculationItemList = itemList.Where(x => x.CalculationItem != null)
                        .Select(x => x.CalculationItem).Distinct().ToList();
                    // All items come from the CTC_I group, so the first item's group stands for
                    // the group. First throws when the list is empty.
                    var calculationGroup = itemList.First().CalculationGroup;

                    AssessableLossLimitationCalculator.ReallocateEntityAssessableLossBroughtForward(db,
                        assessableLossLimitationCompanyData, calculationItemList, itemList,
                        calculationGroup, ctcDesignatedEntityData);

                    // Rebuilt from the same inputs after the reallocation.
                    assessableLossLimitationCompanyData =
                        GetCTCDesignatedEntityAssessableLossLimitationData(ctcDesignatedEntityData.TargetCalcHeader.Id,
                            ctcDesignatedEntityData.TargetRtcHeaderId, ctcDesignatedEntityData.AssessableLossIncomeCategoryData, ctcItemCache, rtcItemCache);
                }

                // For one income category's data, computes the limitation before CTC adjustments,
                // then derives the figures after those adjustments.
                GetDesignatedEntityAssessableLossCalculatedData =
            (designatedEntityAssessableLossIncomeCategoryData) =>
                {
                    var assessableLossLimitationInitialData = AssessableLossLimitationCalculator
                        .CalculateLimitationBeforeCtcAdjustments(designatedEntityAssessableLossIncomeCategoryData,
                            ctcDesignatedEntityData.TargetRtcHeaderId, ctcItemCache, rtcItemCache);

                    var assessableLossLimitationUpdatedData =
                        AssessableLossLimitationCalculator.CalculateLimitationAfterCtcAdjustments(
                            assessableLossLimitationInitialData);

                    return assessableLossLimitationUpdatedData;
                };
            }

            await DoDesignatedEntityCtcCalc(db, ctcDesignatedEntityData.TargetCalcHeader.Id, ctcDesignatedEntityData.AssessableLossIncomeCategoryData,
                async () =>
                {
                    // The J items are set and saved only when the header's company is South
                    // African.
                    if (CalculateTFLogic.IsCompanyInSouthAfrica(db, ctcDesignatedEntityData.TargetCalcHeader.Id))
                    {
                        CalculateTFLogic.SetShareholderAdjustmentJItems(
                            db, ctcDesignatedEntityData.TargetCalcHeader.Id,
                            lockInfo);
                        await db.SaveChangesAsync();
                    }
                },
                (tuple) => ((ICalculationValueItem)tuple.cache.Find(tuple.ctcItemId,
                    "CTC_J", calcHeaderId: tuple.calcHeaderId)).CalculationValue,
                (tuple) => CTCLogic.ComputeJContribution(tuple.cache, tuple.item),
                (tuple) => // function "calculateLimitation"
                {
                    // Returns zero when the item is not in the cache.
                    if (tuple.cache[tuple.ctcItemId] == null) { return 0M; }

                    var incomeItem = tuple.cache[tuple.ctcItemId];

                    var itemIncomeCategory = incomeItem as IIncomeCategory;

                    if (itemIncomeCategory != null &&
                        incomeItem != null &&
                        incomeItem.CalculationGroup.IsIncomeGroup() &&
                        tuple.assessableLossIncomeCategoryCalculatedData != null)
                    {
                        // Sums the rounded brought-forward loss of each row whose income category
                        // matches the item's, with a missing value counting as zero. For example,
                        // rows of 1200.4 and 300.6 round to 1200 and 301, which gives 1501.
                        return (from l in tuple.assessableLossIncomeCategoryCalculatedData.AssessableLossLimitationRowData
                                where l.IncomeCategoryId == itemIncomeCategory.IncomeCategoryId
                                select Math.Round(l.AssessableLossBroughtForward.GetValueOrDefault())).Sum();
                    }

                    // Items that do not implement IIncomeCategory, that are outside an income
                    // group, or that have no calculated data contribute zero.
                    return 0M;
                }
                , ctcItemCache, GetDesignatedEntityAssessableLossCalculatedData);
        }
    }
}
