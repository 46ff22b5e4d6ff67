/*
 * Collects designated entity assessable loss data for a tax consolidated (CTC) return and builds
 * the recalculation that follows from it. GetAssessableLossIncomeCategoryDataTRC_Async maps other
 * companies' designated entity columns onto this company's income categories and same-period
 * headers. GetTRCDesignatedEntityData_Async wraps the combined CTC data with a delegate that reads
 * "Capex utilised" amounts. CalculateTRCAssessableLossDistributedDownEffects_Async totals offset
 * amounts onto the CTC header item and returns a delegate that reruns the TRBaseTaxCalc script
 * through CalculateTRCTC when the caller invokes it.
 */
using System.Data;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using System.Linq;
using System.Data.Entity.Core.Objects;
using System;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data;
using System.Collections.Generic;
using RenveFen.Framework;
using static RenveFen.Logic.CalculationLogic;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Holds one target year and CTC header with the combined CTC data, the per-category
        /// assessable loss data and a delegate that sums utilised amounts; the constructor reads
        /// TRYearID and TRCTCHeaderID from the two headers, so both must be non-null.
        /// </summary>
        public class TRCAssessableLossCTCDesignatedEntityData
            : CTCDesignatedEntityData
        {
            public TRCAssessableLossCTCDesignatedEntityData(
                TRCAssessableLossIncomeCategoryCalculatedData[] assessableLossIncomeCategoryData,
                TRYear targetCalcHeader,
                TRCTCHeader targetCtcHeader,
                decimal? totalDesignatedEntityAdjustedProfitOrLoss,
                Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> combinedCtcData,
                Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>), decimal> sumUtilised
                ) : base(targetCalcHeader.TRYearID, targetCtcHeader.TRCTCHeaderID, combinedCtcData)
            {
                // May be null, as GetTRCDesignatedEntityData_Async passes null here.
                AssessableLossIncomeCategoryData = assessableLossIncomeCategoryData;

                TargetCalcHeader = targetCalcHeader;

                TargetCtcHeader = targetCtcHeader;

                // Nullable; GetTRCDesignatedEntityData_Async passes default, leaving it null.
                TotalDesignatedEntityAdjustedProfitOrLoss = totalDesignatedEntityAdjustedProfitOrLoss;

                SumUtilised = sumUtilised;
            }

            public TRCAssessableLossIncomeCategoryCalculatedData[] AssessableLossIncomeCategoryData { get; }

            public TRYear TargetCalcHeader { get; }

            public TRCTCHeader TargetCtcHeader { get; }

            public decimal? TotalDesignatedEntityAdjustedProfitOrLoss { get; }

            /// <summary>
            /// Item1 of the tuple is a source income category ID, as both delegates built in this
            /// class's callers use it.
            /// </summary>
            public Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>), decimal> SumUtilised { get; }
        }

        /// <summary>
        /// Adds the utilised amount worked out for one income category to the limitation data,
        /// which goes unchanged to the base constructor.
        /// </summary>
        public class TRCAssessableLossIncomeCategoryCalculatedData
            : AssessableLossLimitationIncomeCategoryCalculatedData
        {
            public TRCAssessableLossIncomeCategoryCalculatedData(
                AssessableLossLimitationIncomeCategoryData assessableLossLimitationData,
                decimal calculatedUtilised
                ) : base(assessableLossLimitationData)
            {
                this.CalculatedUtilised = calculatedUtilised;
            }

            public decimal CalculatedUtilised { get; }
        }

        public static async Task<List<DesignatedEntityCalcAssessableLossIncomeCategoryData>> GetAssessableLossIncomeCategoryDataTRC_Async(
            IRenveFenDbContext db,
            TRYear targetCalcHeader,
            int groupId,
            Company thisCompany,
            CompanyIncomeCategoryCache companyIncomeCategoryCache,
            List<CompanyIncomeCategory> targetIncomeCategories,
            List<TRYear> matchingTaxPeriodCtcHeaders,
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData
            )
        {
            // Only companies on the "EP & DC" calculation sheet get designated entity data; every
            // other company gets null, not an empty list, so callers must check for null.
            if (thisCompany.CalculationSheetCode != "EP & DC")
            {
                return null;
            }

            // Reads the designated entity columns for this year and group, then drops columns with
            // no extended properties and columns belonging to this company, so only other
            // entities' categories are mapped.
            var data = (await
new DesignatedEntitiesDataProvider(db)
                .GetCtcDEData(targetCalcHeader.TRYearID, groupId)
                )
                .Where(x => x.ExtendedProperties.Count > 0 && (int)x.ExtendedProperties["CompanyId"] != thisCompany.CompanyID)
                .Select<DataColumn, DesignatedEntityCalcAssessableLossIncomeCategoryData>(x =>
                {
                    var companyId = (int)x.ExtendedProperties["CompanyId"];
                    var incomeCategoryId = (int)x.ExtendedProperties["IncomeCategoryId"];
                    var mineNo = (int)x.ExtendedProperties["MineNo"];
                    var useRoyalty = (bool)x.ExtendedProperties["UseRoyalty"];
                    // The rate is optional in the column's properties and falls back to zero when
                    // absent.
                    var goldMiningTaxRate = x.ExtendedProperties.Contains("GoldMiningTaxRate") ? (decimal)x.ExtendedProperties["GoldMiningTaxRate"] : decimal.Zero;
                    // A mine number above zero marks mine-level data; the royalty flag passed on
                    // is true only when UseRoyalty is also set.
                    var isMineLevel = mineNo > 0;

                    var sourceIncomeCategory = companyIncomeCategoryCache.Find(companyId, incomeCategoryId);

                    // Source and target categories are paired by text: the target's
                    // CategoryDescription must equal the source's IncomeCategoryIdentifier, and
                    // Single throws unless exactly one target matches.
                    var targetIncomeCategory = targetIncomeCategories.Single(y => y.CategoryDescription == sourceIncomeCategory.IncomeCategoryIdentifier);

                    // Finds the same-period header of the source company; Single throws if that
                    // company has no header or more than one.
                    var matchingTaxPeriodCtcHeaderId = matchingTaxPeriodCtcHeaders.Single(y => y.CompanyID == companyId).TRYearID;

                    // The getter reads NewCalculationValue from the item as a TRCTCItem, and the
                    // setter writes one value to both NewCalculationValue and
                    // NewFCCalculationValue so the two columns stay equal.
                    var result = new DesignatedEntityCalcAssessableLossIncomeCategoryData(
                        companyId,
                        incomeCategoryId,
                        mineNo,
                        goldMiningTaxRate,
                        targetIncomeCategory.CompanyIncomeCategoryID,
                        matchingTaxPeriodCtcHeaderId,
                        (calcItem) => (calcItem as TRCTCItem).NewCalculationValue,
                        (calcItem, value) =>
                        {
                            (calcItem as TRCTCItem).NewCalculationValue = value;
                            (calcItem as TRCTCItem).NewFCCalculationValue = value;
                        },
                        targetIncomeCategory.CategoryDescription,
                        (useRoyalty && isMineLevel),
                        sourceIncomeCategory.MineTypeID
                    );

                    return result;
                })
                .ToList();

            // Empty when no column passes the filter.
            return data;
        }

        public static async Task<TRCAssessableLossCTCDesignatedEntityData> GetTRCDesignatedEntityData_Async(
            IRenveFenDbContext db,
            TRYear targetCalcHeader,
            int groupId,
            Company thisCompany,
            CompanyIncomeCategoryCache companyIncomeCategoryCache,
            List<CompanyIncomeCategory> targetIncomeCategories,
            List<TRYear> matchingTaxPeriodCtcHeaders,
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData,
            LockInfo lockInfo,
            Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> combinedCtcData,
            ICalcItemCache<TRRTCItem> rtcItemCache,
            TRRTCHeader targetRtcHeader,
            TRCTCHeader targetCtcHeader,
            List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData
        )
        {
            // Income category data is left null and the total left at null; SumUtilised reads the
            // "Capex utilised" value of section "CTC_P" for the source category ID in tuple Item1,
            // ignoring the other two tuple items.
            var retVal = new TRCAssessableLossCTCDesignatedEntityData(null, targetCalcHeader, targetCtcHeader, default, combinedCtcData, x => ChinaCompanySheetCalculator.SumUtilisedInAssessableLossIncomeCategoryLabel
                               (
                                   combinedCtcData.Item1,
                                   "CTC_P",
                                   $"Capex utilised",
                                   x.Item1
                               )
                             .Value);


            return retVal;
        }


        /// <summary>
        /// Calculates the assessable loss distributed down effects in the tax consolidated return.
        /// </summary>
        /// <param name="ctcDesignatedEntityData">The CTC designated entity data.</param>
        /// <param name="assessableLossLimitationCompanyData">The assessable loss limitation company data.</param>
        /// <returns>
        /// An awaitable delegate to kick off distributed changes after CTC calculation.
        /// </returns>
        public static async Task<Func<Task>> CalculateTRCAssessableLossDistributedDownEffects_Async(
            IRenveFenDbContext db,
            CTCDesignatedEntityData ctcDesignatedEntityData,
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData,
            LockInfo lockInfo,
            ICalcItemCache<TRRTCItem> rtcItemCache
            )
        {
            // Each entry's TargetIncomeCategoryId must match exactly one of the company's income
            // categories, otherwise Single throws here, before any recalculation delegate is
            // built.
            var assessableLossIncomeCategoryCalculatedData =
                ctcDesignatedEntityData
                .AssessableLossIncomeCategoryData
                .Select(x => new AssessableLossLimitationIncomeCategoryCalculatedData(
                    assessableLossLimitationCompanyData.AllIncomeCategories.Single(y => y.IncomeCategoryId == x.TargetIncomeCategoryId)
                    ))
                .ToList();

            // Nothing runs yet; this only wraps a TRBaseTaxCalc run for the target year.
            var atomicTask = new Func<Task>(async () =>
            {
                await TRCalculationLogic.CalculateTRCTC(db, ctcDesignatedEntityData.TargetCalcHeader.Id, lockInfo);
            });

            var companyData = assessableLossLimitationCompanyData;

            {
                // Same lookup as the SumUtilised delegate built in
                // GetTRCDesignatedEntityData_Async, done through
                // CalculationLogic.GetValueFromCombinedCtcData.
                decimal sumUtilised((int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>) x) =>
                    CalculationLogic.GetValueFromCombinedCtcData(ctcDesignatedEntityData.CombinedCtcData.Item1, "CTC_P", $"Capex utilised", x.Item1).Value;

                // Maps the source category ID to its target category through
                // AssessableLossIncomeCategoryData, then negates the RTC_J "Add company royalty
                // adjustment" value on the RTC header; an adjustment of 1,500 gives -1,500.
                decimal getMiningTaxCreditOffsetWithCompanyLevelAdjustmentCapped(
                    (int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>) x
                    ) =>
                    -rtcItemCache.Find(ctcDesignatedEntityData.TargetRtcHeaderId, "RTC_J", "Add company royalty adjustment", ctcDesignatedEntityData.AssessableLossIncomeCategoryData.Single(y => y.SourceIncomeCategoryId == x.Item1).TargetIncomeCategoryId).NewCalculationValue;

                // The lambda runs at once, for section "CTC_P" and a label of "Apply to offset tax
                // " followed by a suffix built from the residing income category and the losses
                // application sequence.
                var calculatedUtilised = (
                                              new Func<(string, string, ICalcItemCache<ICalcItemWithIncomeCategory>), decimal>((x) =>
                                              {
                                                  var retVal = 0m;
                                                  // Adds the CalculationValue of the matching item for
                                                  // each target income category; categories with no
                                                  // item add nothing, so items of 200 and 300 with a
                                                  // third missing give 500.
                                                  foreach (var assessableLossData in ctcDesignatedEntityData.AssessableLossIncomeCategoryData)
                                                  {
                                                      var calcItem = x.Item3
                                                          .Find(
                                                                ctcDesignatedEntityData.TargetCalcHeader.Id,
                                                                x.Item1,
                                                                x.Item2,
                                                                assessableLossData.TargetIncomeCategoryId
                                                            );

                                                      if (calcItem != null)
                                                      {
                                                          retVal = (retVal) + calcItem.CalculationValue;
                                                      }
                                                  }

                                                  (x.Item3.Find(ctcDesignatedEntityData.TargetCalcHeader.Id, x.Item1, x.Item2) as TRCTCItem).NewCalculationValue = (decimal)retVal;
                                                  (x.Item3.Find(ctcDesignatedEntityData.TargetCalcHeader.Id, x.Item1, x.Item2) as TRCTCItem).NewFCCalculationValue = (decimal)retVal;

                                                  // By this point the total has been written to the
                                                  // item with the same section and label but no income
                                                  // category, in both NewCalculationValue and
                                                  // NewFCCalculationValue.
                                                  return (decimal)retVal;
                                              })(("CTC_P", $"Apply to offset tax {ChinaCompanySheetCalculator.GenerateSuffixForAssessableLossSection(companyData.ResidingIncomeCategoryId, companyData.LossesApplicationSequence)}", null))
                                              );

                // Distribute new value back down
                atomicTask += new Func<Task>(async () =>
                {
                    // The += makes atomicTask a multicast delegate, so invoking it runs
                    // CalculateTRCTC twice, once for each registration and in order; because
                    // CalculateTRCTC never awaits, each script run finishes before the next
                    // begins.
                    await TRCalculationLogic.CalculateTRCTC(db, ctcDesignatedEntityData.TargetCalcHeader.Id, lockInfo);
                });
            }

            // No recalculation happens until the caller invokes the returned delegate.
            return atomicTask;
        }

        public static async Task CalculateTRCTC(IRenveFenDbContext db, int targetCalcHeaderID, LockInfo lockInfo)
        {
            try
            {
                db.Helper.ExecuteScriptAlways(@"TRBaseTaxCalc", new Dictionary<string, object> { { "@TargetCalcHeaderId", targetCalcHeaderID } });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
