using MoreLinq;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CTCHeader = RenveFen.Framework.Model.Entities.CalcHeader;
using static RenveFen.Logic.Helpers.AssessableLossLimitationCalculator;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Adds one comment item to a review thread. When reviewComment is null a new thread is
        /// created for this line and saved first, so its generated Id exists before the item refers
        /// to it. The method has no await, so it runs synchronously.
        /// </summary>
        public static async Task AddReviewComment(
            IRenveFenDbContext db,
            int taxPeriodID,
            int calculationGroupID,
            long? calculationItemID,
            int? calcHeaderId,
            string comment,
            LockInfo lockInfo,
            CalculationType calcType,
            CalcReviewComment reviewComment,
            int sequence
        )
        {
            // An existing thread is reused as passed; taxPeriodID, calculationGroupID,
            // calculationItemID, calcHeaderId and calcType are then ignored.
            if (reviewComment == null)
            {
                reviewComment = new CalcReviewComment();
                reviewComment.TaxPeriodId = taxPeriodID;
                reviewComment.CalculationTypeId = calcType.CalculationTypeID;
                reviewComment.CalculationGroupID = calculationGroupID;
                reviewComment.CalculationItemID = calculationItemID;
                reviewComment.CalcHeaderId = calcHeaderId;
                reviewComment.IsClosed = false;
                reviewComment.CreatedByUserID = lockInfo.UserID;
                // DateModified copies DateCreated rather than reading the clock again, so a new
                // record shows identical created and modified times.
                reviewComment.DateCreated = DateTime.Now;
                reviewComment.ModifiedByUserID = lockInfo.UserID;
                reviewComment.DateModified = reviewComment.DateCreated;
                db.CalcReviewComment.Add(reviewComment);
                // This save must come before the item is built; without it reviewComment.Id would
                // still be the unsaved default and the item would point at no thread.
                db.SaveChanges();
            }
            var reviewCommentItem = new CalcReviewCommentItem();
            reviewCommentItem.CalcReviewCommentId = reviewComment.Id;
            // The sequence is stored as given; nothing here checks it for duplicates or gaps
            // within the thread.
            reviewCommentItem.Sequence = sequence;
            reviewCommentItem.Comment = comment;

            reviewCommentItem.CreatedByUserID = lockInfo.UserID;
            reviewCommentItem.DateCreated = DateTime.Now;
            reviewCommentItem.ModifiedByUserID = lockInfo.UserID;
            reviewCommentItem.DateModified = reviewCommentItem.DateCreated;
            db.CalcReviewCommentItem.Add(reviewCommentItem);
            db.SaveChanges();
        }

        /// <summary>
        /// Changes only the text and audit fields of an item the context is expected to track; an
        /// untracked item would not be saved by SaveChanges.
        /// </summary>
        public static async Task EditReviewComment(IRenveFenDbContext db, CalcReviewCommentItem reviewCommentItem, string comment, LockInfo lockInfo)
        {
            reviewCommentItem.Comment = comment;
            reviewCommentItem.ModifiedByUserID = lockInfo.UserID;
            reviewCommentItem.DateModified = DateTime.Now;
            db.SaveChanges();
        }

        /// <summary>
        /// Opens or closes a whole thread; the same method reopens it when state is false.
        /// </summary>
        public static async Task SetIsClosed(IRenveFenDbContext db, CalcReviewComment reviewComment, bool state, LockInfo lockInfo)
        {
            reviewComment.IsClosed = state;
            reviewComment.ModifiedByUserID = lockInfo.UserID;
            reviewComment.DateModified = DateTime.Now;
            db.SaveChanges();
        }

#if NOT_YET_COMPILING // designated-entity ("EP & DC" sheet) code written for another version: Company.CalculationSheetCode, DesignatedEntitiesDataProvider, ChinaCompanySheetCalculator exist nowhere, CTCDesignatedEntityData (CalculationLogic.RoyaltyAndIncomeRecognisedData.cs) has another constructor (no CTC header id, 6-part data), AssessableLossLimitationCompanyData has no ResidingIncomeCategoryId/LossesApplicationSequence; called nowhere else
        /// <summary>
        /// Builds one entry per designated-entity column from the other companies in the group.
        /// Only companies on the "EP &amp; DC" sheet take part; any other sheet gets null, not an
        /// empty list, so callers must check for null.
        /// </summary>
        public static async Task<List<DesignatedEntityCalcAssessableLossIncomeCategoryData>> GetAssessableLossIncomeCategoryDataCTC_Async(
            IRenveFenDbContext db,
            CalcHeader targetCalcHeader,
            int groupId,
            Company thisCompany,
            CompanyIncomeCategoryCache companyIncomeCategoryCache,
            List<CompanyIncomeCategory> targetIncomeCategories,
            List<CalcHeader> matchingTaxPeriodCtcHeaders
        )
        {
            if (thisCompany.CalculationSheetCode != "EP & DC")
            {
                return null;
            }
            var taxPeriodId = targetCalcHeader.TaxPeriod.TaxPeriodID;

            // The calling company's own columns are removed. Each remaining column must carry
            // CompanyId, IncomeCategoryId, MineNo, UseRoyalty and GoldMiningTaxRate in
            // ExtendedProperties; a missing key or a wrong boxed type throws while the list is
            // built.
            var data = (await
new DesignatedEntitiesDataProvider(db)
                .GetCtcDEData(taxPeriodId, groupId)
                )
                .Where(x => (int)x.ExtendedProperties["CompanyId"] != thisCompany.CompanyID)
                .Select(x =>
            {
                var companyId = (int)x.ExtendedProperties["CompanyId"];
                var incomeCategoryId = (int)x.ExtendedProperties["IncomeCategoryId"];
                var mineNo = (int)x.ExtendedProperties["MineNo"];
                var useRoyalty = (bool)x.ExtendedProperties["UseRoyalty"];
                var goldMiningTaxRate = (decimal)x.ExtendedProperties["GoldMiningTaxRate"];
                // Any non-zero MineNo counts as mine level here, negatives included; the TRC
                // version uses MineNo > 0.
                var isMineLevel = mineNo != 0;

                var sourceIncomeCategory = companyIncomeCategoryCache.Find(companyId, incomeCategoryId);

                // Categories are matched across companies by description text. Single throws if
                // the target company has none or several with that description.
                var targetIncomeCategory = targetIncomeCategories.Single(y => y.CategoryDescription == sourceIncomeCategory.IncomeCategoryIdentifier);

                // Each source company must have exactly one matching CTC header in the period, or
                // Single throws.
                var matchingTaxPeriodCtcHeaderId = matchingTaxPeriodCtcHeaders.Single(y => y.CompanyId == companyId).Id;


                // A missing item reads as 0. Present values are rounded to
                // DESIGNATED_ENTITY_DECIMAL_PLACES; with 2 places, 12.345 becomes 12.34 because
                // Math.Round uses banker's rounding by default.
                decimal ResolveCalcItem(ICalcItemWithIncomeCategory calcItem)
                {
                    decimal calcVal = default;

                    if (calcItem != null)
                    {
                        calcVal = Math.Round(calcItem.CalculationValue, DESIGNATED_ENTITY_DECIMAL_PLACES);
                    }

                    return calcVal;
                }

                void SetCalcItemValue(ICalcItemWithIncomeCategory calcItem, decimal value)
                {
                    // A non-CTCItem or null argument gets a fresh CTCItem that is never attached
                    // or returned, so the value is discarded in that case.
                    var ctcItem = (calcItem as CTCItem) ?? new CTCItem();
                    ctcItem.CalculationValue = Math.Round(value, DESIGNATED_ENTITY_DECIMAL_PLACES);
                    ctcItem.FCCalculationValue = Math.Round(value, DESIGNATED_ENTITY_DECIMAL_PLACES);
                }

                var result = new DesignatedEntityCalcAssessableLossIncomeCategoryData(
                    companyId,
                    incomeCategoryId,
                    mineNo,
                    goldMiningTaxRate,
                    targetIncomeCategory.CompanyIncomeCategoryID,
                    matchingTaxPeriodCtcHeaderId,
                    ResolveCalcItem,
                    SetCalcItemValue,
                    sourceIncomeCategory.IncomeCategoryIdentifier,
                    (useRoyalty && isMineLevel),
                    sourceIncomeCategory.MineTypeID
                    );

                return result;
            })
                .ToList();

            return data;
        }

        /// <summary>
        /// Carries a CTC header's designated-entity inputs together with the delegate that sums
        /// utilised amounts per company.
        /// </summary>
        public class CalcAssessableLossCTCDesignatedEntityData : CTCDesignatedEntityData
        {
            public CalcAssessableLossCTCDesignatedEntityData(
                CalcAssessableLossIncomeCategoryCalculatedData[] assessableLossIncomeCategoryData,
                CalcHeader targetCalcHeader,
                CTCHeader targetCtcHeader,
                decimal? totalDesignatedEntityAdjustedProfitOrLoss,
                Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> combinedCtcData,
                Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>), decimal> sumUtilised
            ) : base(targetCalcHeader.Id, targetCtcHeader.Id, combinedCtcData)
            {
                AssessableLossIncomeCategoryData = assessableLossIncomeCategoryData;

                TargetCalcHeader = targetCalcHeader;

                TargetCtcHeader = targetCtcHeader;

                TotalDesignatedEntityAdjustedProfitOrLoss = totalDesignatedEntityAdjustedProfitOrLoss;

                SumUtilised = sumUtilised;
            }

            public CalcAssessableLossIncomeCategoryCalculatedData[] AssessableLossIncomeCategoryData { get; }

            public CalcHeader TargetCalcHeader { get; }

            public CTCHeader TargetCtcHeader { get; }

            public decimal? TotalDesignatedEntityAdjustedProfitOrLoss { get; }

            public Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>?, Func<ICalcItemWithIncomeCategory?, decimal>), decimal> SumUtilised { get; }
        }

#endif
        public class CalcAssessableLossIncomeCategoryCalculatedData : AssessableLossLimitationIncomeCategoryCalculatedData
        {
            public CalcAssessableLossIncomeCategoryCalculatedData(
                AssessableLossLimitationIncomeCategoryData assessableLossLimitationData,
                decimal calculatedUtilised
                ) : base(assessableLossLimitationData)
            {
                this.CalculatedUtilised = calculatedUtilised;
            }

            public decimal CalculatedUtilised { get; }
        }

#if NOT_YET_COMPILING // designated-entity ("EP & DC" sheet) code written for another version: Company.CalculationSheetCode, DesignatedEntitiesDataProvider, ChinaCompanySheetCalculator exist nowhere, CTCDesignatedEntityData (CalculationLogic.RoyaltyAndIncomeRecognisedData.cs) has another constructor (no CTC header id, 6-part data), AssessableLossLimitationCompanyData has no ResidingIncomeCategoryId/LossesApplicationSequence; called nowhere else
        /// <summary>
        /// Recalculates the CTC on the database, totals the "Apply to offset tax" items across the
        /// target income categories, writes that total onto the summary item, and returns a
        /// delegate that recalculates again when the caller invokes it.
        /// </summary>
        public static async Task<Func<Task>> CalculateCtcAssessableLossDistributedDownEffects_Async(
            IRenveFenDbContext db,
            CTCDesignatedEntityData ctcDesignatedEntityData,
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData,
            LockInfo lockInfo,
            CalcItemCache<RTCItem> rtcItemCache
            )
        {
            // This recalculation must run before the caches are read, so the totals below start
            // from current database figures.
            await CalculateCTC(db, ctcDesignatedEntityData.TargetCalcHeader.Id, lockInfo);

            // Each designated-entity category must match exactly one company category by target
            // id, or Single throws.
            var assessableLossIncomeCategoryCalculatedData =
                ctcDesignatedEntityData
                .AssessableLossIncomeCategoryData
                .Select(x => new AssessableLossLimitationIncomeCategoryCalculatedData(
                    assessableLossLimitationCompanyData.AllIncomeCategories.Single(y => y.IncomeCategoryId == x.TargetIncomeCategoryId)
                    ))
                .ToList();

            var targetCompanyData = assessableLossLimitationCompanyData;

            int incomeCategoryId;
            int lossesApplicationSequence;
            int residingIncomeCategoryId;
            decimal calculatedUtilised;
            {
                incomeCategoryId = targetCompanyData.ResidingIncomeCategoryId;

                lossesApplicationSequence = targetCompanyData.LossesApplicationSequence;

                residingIncomeCategoryId = incomeCategoryId;
                {
                    decimal sumUtilised(ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>, Func<ICalcItemWithIncomeCategory, decimal>> x) =>
                           GetValueFromCombinedCtcData(ctcDesignatedEntityData.CombinedCtcData.Item1, "CTC_P", "Capex utilised", x.Item1).Value;

                    decimal getMiningTaxCreditOffsetWithCompanyLevelAdjustmentCapped(ValueTuple<int, ICalcItemCache<ICalcItemWithIncomeCategory>, Func<ICalcItemWithIncomeCategory, decimal>> x) =>
                           -rtcItemCache.Find(ctcDesignatedEntityData.TargetRtcHeaderId, "RTC_J", "Add company royalty adjustment", (ctcDesignatedEntityData.AssessableLossIncomeCategoryData.Single(y => y.SourceIncomeCategoryId == x.Item1).TargetIncomeCategoryId)).CalculationValue;

                    calculatedUtilised = (
                                          new Func<(string, string, ICalcItemCache<ICalcItemWithIncomeCategory>), decimal>(x =>
                                          {
                                              // Items missing from the cache add nothing to the
                                              // total. For example, categories with 100 and 250
                                              // plus one missing item give 350.
                                              var total = 0m;
                                              foreach (var item in ctcDesignatedEntityData.AssessableLossIncomeCategoryData)
                                              {
                                                  var calcItem = x.Item3.Find(ctcDesignatedEntityData.TargetCalcHeader.Id, x.Item1, x.Item2, item.TargetIncomeCategoryId);

                                                  if (calcItem != null)
                                                  {
                                                      total += calcItem.CalculationValue;
                                                  }
                                              }

                                              var calculatedUtilisedHere = total;

                                              // This lookup has no income category, so it finds
                                              // the summary line. If that line is missing, the
                                              // total is returned but not stored.
                                              var ctcItem = x.Item3.Find(ctcDesignatedEntityData.TargetCalcHeader.Id, x.Item1, x.Item2) as CTCItem;

                                              if (ctcItem != null)
                                              {
                                                  ctcItem.CalculationValue = calculatedUtilisedHere;
                                                  ctcItem.FCCalculationValue = calculatedUtilisedHere;
                                              }

                                              return calculatedUtilisedHere;
                                          })(("CTC_P", $"Apply to offset tax {ChinaCompanySheetCalculator.GenerateSuffixForAssessableLossSection(residingIncomeCategoryId, lossesApplicationSequence)}", new CalcItemCache<CTCItem>(db)))
                                          );
                }
            }

            // The second recalculation is deferred so the caller can save the updated summary
            // values first and choose when to redistribute them.
            var atomicTask = new Func<Task>(async () =>
            {
                await CalculateCTC(db, ctcDesignatedEntityData.TargetCalcHeader.Id, lockInfo);
            });

            return atomicTask;
        }

        public static async Task<CalcAssessableLossCTCDesignatedEntityData> GetCTCDesignatedEntityData_Async(
            IRenveFenDbContext db,
            CalcHeader targetCalcHeader,
            int groupId,
            Company thisCompany,
            CompanyIncomeCategoryCache companyIncomeCategoryCache,
            List<CompanyIncomeCategory> targetIncomeCategories,
            List<CalcHeader> matchingTaxPeriodCtcHeaders,
            AssessableLossLimitationCompanyData assessableLossLimitationCompanyData,
            LockInfo lockInfo,
            Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> combinedCtcData,
            CalcItemCache<RTCItem> rtcItemCache,
            CTCHeader targetCtcHeader,
            List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData
        )
        {
            #region Sums up utilised losses based on where they are in bottom tables
            // Utilised capex per company is read from the combined "CTC_P" rows. The cache and
            // retrieval members of the tuple are ignored.
            decimal sumUtilised((int companyId, ICalcItemCache<ICalcItemWithIncomeCategory> rtcCache, Func<ICalcItemWithIncomeCategory, decimal> retriev) pair) => ChinaCompanySheetCalculator.SumUtilisedInAssessableLossIncomeCategoryLabel
                              (
                                  combinedCtcData.Item1,
                                  "CTC_P",
                                  $"Capex utilised",
                                  pair.companyId
                              )
                            .Value;
            #endregion Sums up utilised losses based on where they are in bottom tables

            // The income category data and the adjusted profit or loss are left as null and
            // default here. Consumers must not assume either is set.
            return new CalcAssessableLossCTCDesignatedEntityData(null, targetCalcHeader, targetCtcHeader, default, combinedCtcData, sumUtilised);
        }

#endif
        /// <summary>
        /// Runs the BaseTaxCalc script for one header. It always returns true because any failure
        /// is rethrown. "throw ex" resets the stack trace to this method.
        /// </summary>
        public static async Task<bool> CalculateCTC(IRenveFenDbContext db, int targetCalcHeaderID, LockInfo lockInfo)
        {
            try
            {
                db.Helper.ExecuteScriptAlways(@"BaseTaxCalc",
                    new Dictionary<string, object> { { "@TargetCalcHeaderId", targetCalcHeaderID } });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Debug.WriteLine("Finished stored proc.");
            }

            return true;
        }
    }
}
