using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;


using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task<CreateRTLCalculationResult> CreateRtlCalculation(IRenveFenDbContext db, int previousCalculationId, Company company, int companyId,  TaxPeriod newTaxPeriod, List<CalculationTemplate> companyCalculationTemplates, List<CalculationGroup> companyCalculationGroups, List<CalculationItem> companyCalculationItems, Dictionary<int, int> calcGroupMapping, Dictionary<long, long?> calcItemMapping, TaxPeriod previousTaxPeriod, CommentItemRollforwardHelper commentItemRollforwardHelper, LockInfo lockInfo)
        {
            return CreateRTLCalculationResult.Success();
        }

        #region Gold Mining

        /// <summary>
        /// Fills three levels of gold mining ratio and rate: per income category, per mine, and for
        /// all gold categories together. When gold categories span more than one mine, the mine and
        /// total values are set to -1 rather than calculated.
        /// </summary>
        internal static GoldMiningResultInfo CalculateGoldMiningInfo(GoldMiningCalcData calcData, bool zeroRateForICBasedOnMine = true)
        {
            GoldMiningResultInfo result = new GoldMiningResultInfo();
            bool scenario1ForMultiMines = false;

            // These two maps get keys only for categories with mining income and a mine number
            // above zero. Line 80 adds to them for every gold category, so each gold category must
            // meet that condition or the += throws KeyNotFoundException.
            var _mineToProfit = new Dictionary<int, decimal>();
            var _mineToRevenue = new Dictionary<int, decimal>();

            foreach (var ic in calcData.IncomeCategories)
            {
                result.RatioPerIncomeCategory[ic.CompanyIncomeCategoryID] = decimal.Zero;
                result.TaxRatePerIncomeCategory[ic.CompanyIncomeCategoryID] = decimal.Zero;

                // The ContainsKey guard seeds each mine once. Several categories sharing a mine
                // number then add into one running total instead of resetting it.
                if (ic.HasMiningIncome && ic.MineNumber > 0 && !result.RatioPerMine.ContainsKey(ic.MineNumber))
                {
                    _mineToProfit[ic.MineNumber] = decimal.Zero;
                    _mineToRevenue[ic.MineNumber] = decimal.Zero;

                    result.RatioPerMine[ic.MineNumber] = decimal.Zero;
                    result.TaxRatePerMine[ic.MineNumber] = decimal.Zero;
                }
            }

            // if multiple-mine data then go with Scenario1 regardless of correct calculation
            if (calcData.IncomeCategories.Where(x => x.HasMiningIncome && x.MineTypeID == MineTypeEnum.Gold).Select(x => x.MineNumber).Distinct().Count() > 1)
            {
                scenario1ForMultiMines = true;
            }


            foreach (var ic in calcData.IncomeCategories)
            {
                if (ic.MineTypeID == MineTypeEnum.Gold)
                {
                    // Profit and Revenue must hold an entry for every gold category id, or the
                    // indexer throws. A category with no entry in GoldMiningTaxrate is calculated
                    // with a rate of zero.
                    var ratioAndRate = GetGoldMiningRatioAndRate(calcData.Profit[ic.CompanyIncomeCategoryID], calcData.Revenue[ic.CompanyIncomeCategoryID], calcData.GoldMiningTaxrate.TryGetValue(ic.CompanyIncomeCategoryID, out decimal _goldMiningTaxrate) ? _goldMiningTaxrate : decimal.Zero);
                    result.RatioPerIncomeCategory[ic.CompanyIncomeCategoryID] = ratioAndRate.Ratio;
                    result.TaxRatePerIncomeCategory[ic.CompanyIncomeCategoryID] = ratioAndRate.Rate;
                }
                else
                {
                    // Tax rate and ratio per income category from Gold Mining tax are always zero if company income category is other mining income
                    result.RatioPerIncomeCategory[ic.CompanyIncomeCategoryID] = decimal.Zero;
                    result.TaxRatePerIncomeCategory[ic.CompanyIncomeCategoryID] = decimal.Zero;
                }


                if (ic.MineTypeID == MineTypeEnum.Gold)
                {
                    var _profitFromMining = calcData.Profit[ic.CompanyIncomeCategoryID];
                    _mineToProfit[ic.MineNumber] += _profitFromMining;
                    result.TotalProfit += _profitFromMining;

                    var _revenue = calcData.Revenue[ic.CompanyIncomeCategoryID];
                    _mineToRevenue[ic.MineNumber] += _revenue;
                    result.TotalRevenue += _revenue;
                }
            }


            foreach (var mine in _mineToProfit.Keys)
            {
                var _profit = _mineToProfit[mine];
                var _revenue = _mineToRevenue[mine];
                decimal _goldMiningTaxrate;
                if (!scenario1ForMultiMines)
                {
                    // One rate applies to every mine: the value of the first entry in
                    // GoldMiningTaxrate, or zero when it is empty. It is not looked up by mine or
                    // category.
                    _goldMiningTaxrate = calcData.GoldMiningTaxrate.Any() ? calcData.GoldMiningTaxrate.First().Value : decimal.Zero;
                }
                else
                {
                    _goldMiningTaxrate = decimal.Zero;
                }

                var mineRatioAndRate = GetGoldMiningRatioAndRate(_profit, _revenue, _goldMiningTaxrate);
                // In multi-mine mode, -1 marks the mine values as not calculated. Readers must not
                // treat it as a real ratio or rate.
                result.RatioPerMine[mine] = scenario1ForMultiMines ? decimal.MinusOne : mineRatioAndRate.Ratio;
                result.TaxRatePerMine[mine] = scenario1ForMultiMines ? decimal.MinusOne : mineRatioAndRate.Rate;
            }

            if (zeroRateForICBasedOnMine)
            {
                foreach (var ic in calcData.IncomeCategories)
                {
                    // A category's rate is zeroed when its mine's ratio is below 5. For example, a
                    // mine ratio of 4.9 gives the category a rate of 0, while 5 keeps it. In
                    // multi-mine mode every mine ratio is -1, so all mining categories end with a
                    // zero rate. The key is always present because this test matches the seeding
                    // condition at line 44.
                    if (ic.HasMiningIncome && ic.MineNumber > 0 && result.RatioPerMine[ic.MineNumber] < new decimal(5))
                    {
                        result.TaxRatePerIncomeCategory[ic.CompanyIncomeCategoryID] = decimal.Zero;
                    }
                }
            }

            decimal _totalProfit = result.TotalProfit;
            decimal _totalRevenue = result.TotalRevenue;
            decimal _gmTaxrate;
            if (!scenario1ForMultiMines)
            {
                _gmTaxrate = calcData.GoldMiningTaxrate.Any() ? calcData.GoldMiningTaxrate.First().Value : decimal.Zero;
            }
            else
            {
                _gmTaxrate = decimal.Zero;
            }

            var totalRatioAndRate = GetGoldMiningRatioAndRate(_totalProfit, _totalRevenue, _gmTaxrate);
            // Uses the same -1 marker as the per-mine values.
            result.TotalRatio = scenario1ForMultiMines ? decimal.MinusOne : totalRatioAndRate.Ratio;
            result.TotalGoldMiningTaxRate = scenario1ForMultiMines ? decimal.MinusOne : totalRatioAndRate.Rate;

            return result;
        }

        /// <summary>
        /// Spreads the loss allocation of positive-income categories over the categories that have
        /// an assessable loss, in proportion to each loss. This writes into
        /// calcData.LossAllocation, so the caller's object is changed as well as the returned one.
        /// </summary>
        internal static GoldMiningLossAllocationData<T> CalculateGoldMiningLossAllocation<T>(GoldMiningLossAllocationData<T> calcData)
        {
            var res = new GoldMiningLossAllocationData<T>();
            res.SetColumns(calcData.Columns);

            var _totalLossesToRemove = default(decimal);
            var _totalAssessableLosses = default(decimal);

            // Done in 15-provincial-tax-base-multiplier-calculation.html rule ML, rule NQ(index 7), col K
            foreach (var _iCategoryId in calcData.Columns)
            {
                // Every category adds to the assessable-loss total, positive ones included. Only
                // categories with positive income add to the losses to remove.
                _totalAssessableLosses += calcData.AssessableLoss[_iCategoryId];
                if (calcData.Income[_iCategoryId] > decimal.Zero)
                {
                    _totalLossesToRemove += calcData.LossAllocation[_iCategoryId];
                }
            }

            // Done in 15-provincial-tax-base-multiplier-calculation.html rule NQ(index 7), col L / rule NQ(index 8), col D
            foreach (var _iCategoryId in calcData.Columns)
            {
                if (calcData.AssessableLoss[_iCategoryId] < decimal.Zero)
                {
                    // For example, losses of -100 and -300 give a total of -400. With -200 to
                    // remove, the factor is 0.5, giving -50 and -150. A total assessable loss of
                    // exactly zero with any negative loss throws DivideByZeroException.
                    calcData.LossAllocation[_iCategoryId] = calcData.AssessableLoss[_iCategoryId] * (_totalLossesToRemove / _totalAssessableLosses);
                    // Clamps the share so it never exceeds the category's own loss. The sign is
                    // flipped afterwards, so -50 is stored as 50.
                    if (calcData.LossAllocation[_iCategoryId] < calcData.AssessableLoss[_iCategoryId])
                    {
                        calcData.LossAllocation[_iCategoryId] = calcData.AssessableLoss[_iCategoryId];
                    }
                    calcData.LossAllocation[_iCategoryId] = decimal.MinusOne * calcData.LossAllocation[_iCategoryId];
                }
            }

            // Done in 15-provincial-tax-base-multiplier-calculation.html rule NQ(index 8), col E & F & G respectively
            foreach (var _iCategoryId in calcData.Columns)
            {
                // Loss categories become the loss plus the positive allocation, so -100 + 50 gives
                // -50. Categories without a loss are reported as zero, and so is non-positive
                // income.
                res.AssessableLoss[_iCategoryId] = calcData.AssessableLoss[_iCategoryId] >= decimal.Zero ? decimal.Zero : (calcData.AssessableLoss[_iCategoryId] + calcData.LossAllocation[_iCategoryId]);
                res.Income[_iCategoryId] = calcData.Income[_iCategoryId] <= decimal.Zero ? decimal.Zero : (calcData.Income[_iCategoryId] + calcData.LossAllocation[_iCategoryId]);
                res.LossAllocation[_iCategoryId] = calcData.LossAllocation[_iCategoryId];
            }
            return res;
        }

        #endregion

        #region RTC Extensions

        /// <summary>
        /// Exact decimal comparison. A change in scale alone, such as 1.0 against 1.00, is not a
        /// change, because decimal equality ignores scale.
        /// </summary>
        private static bool rtcItemChange(RTCItem rtcItem, decimal newValue)
        {
            var result = false;

            // New Value different than existing one. No rounding needed on this function

            if (newValue != rtcItem.CalculationValue)
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region RTC
#if OTHER_VERSION // CalculateRTC: the copy built is CalculationLogic.CalculateRTC.cs (this one has an empty body)
        public static async Task CalculateRTC(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
        }
#endif
        #endregion RTC

        #region RTL
#if OTHER_VERSION // CreateRTL: the copy built is CalculationLogic.CreateRTL.cs (calc2; this one has an empty body returning null)
        public static async Task<RTLOBHeader> CreateRTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            return null;
        }
#endif

#if OTHER_VERSION // ContinueRTL: the copy built is CalculationLogic.ContinueRTL.cs (calc2); this one is written for another model (RTLHeader.QualifiedCompany/RTLGroups/RTLItems, db.Cts)
        public static async Task<Tuple<RTLHeader, Dictionary<long, RTLItem>>> ContinueRTL(IRenveFenDbContext db, int taxPeriodID, int previousRTLHeaderID, LockInfo lockInfo)
        {
            var entityDecimalPlaces = DESIGNATED_ENTITY_DECIMAL_PLACES;

            // The previous header must belong to taxPeriodID and match previousRTLHeaderID. When
            // nothing matches, the result is null and line 222 throws NullReferenceException.
            var previousRTLHeader = await db.Set<RTLHeader>()
                                                .Where(r => r.QualifiedCompany.TaxPeriodID == taxPeriodID)
                                                .Where(r => r.RTLHeaderID == previousRTLHeaderID)
                                                .OrderByDescending(r => r.RTLHeaderID)
                                                .Take(1)
                                                .SingleOrDefaultAsync(db.Cts);
			// ToDictionary throws ArgumentException if the previous header has two items with the
			// same CalculationTemplateID.
			var previousRTLItems = previousRTLHeader.RTLItems.ToDictionary(f => (long)f.CalculationTemplateID);
			var previousGroup = previousRTLHeader.RTLGroups.FirstOrDefault();

			int? qualifiedCompanyID = previousRTLHeader.QualifiedCompanyID;

			// The target is the newest header for the same qualified company. If that is the
			// previous header itself, every value already matches and nothing is reported as
			// updated.
			var rtlHeader = await db.Set<RTLHeader>()
								.Include(r => r.RTLGroups)
								.Include(r => r.RTLItems)
								.Where(r => r.QualifiedCompanyID == qualifiedCompanyID)
								.OrderByDescending(r => r.RTLHeaderID)
								.Take(1).SingleOrDefaultAsync(db.Cts);

			var updatedRTLItems = new Dictionary<long, RTLItem>();

			// First throws InvalidOperationException when the target header has no groups.
			var rtlGroup = rtlHeader.RTLGroups.First();
			{
				/////////////////////////////////////////////////////
				// There's no increase/decrease in tax year list
				// for this era
				// This logic is reworked on
				// MaintainRTLGroupTaxYearStatus function
				/////////////////////////////////////////////////////

				// l24(index 23) Date: Copy cell from previous era
				rtlHeader.QualifiedCompany.LimitationPeriodEndDate = previousRTLHeader.QualifiedCompany.LimitationPeriodEndDate;
				// l25(index 24) Date: Allow user to set manually
				rtlHeader.QualifiedCompany.TaxAttributeSurrenderPeriodEndDate = previousRTLHeader.QualifiedCompany.TaxAttributeSurrenderPeriodEndDate;
				// p25(index 25) TF
				rtlHeader.QualifiedCompany.Subsection412Election = previousRTLHeader.QualifiedCompany.Subsection412Election;


				// Copy out all items
				foreach (var group in rtlHeader.RTLGroups)
				{
					// Only items whose template also existed in the previous header are touched.
					// New templates keep their current values.
					foreach (var item in group.RTLItems)
					{
						if (previousRTLItems.ContainsKey(item.CalculationTemplateID))
						{
							// Copy out user input
							var isItemUpdated = rtlItemChange(item, previousRTLItems[item.CalculationTemplateID].Value);

							if (isItemUpdated)
							{
								item.Value = previousRTLItems[item.CalculationTemplateID].Value;
								// Add throws if the same template id appears in two groups and
								// both differ from the previous value.
								updatedRTLItems.Add(item.CalculationTemplateID, item);
							}
						}
					}
                }
                
			}

			// The dictionary holds only the items whose value actually changed, keyed by template
			// id.
			return new Tuple<RTLHeader, Dictionary<long, RTLItem>>(rtlHeader, updatedRTLItems);
        }
#endif

        public static async Task CheckRTLTaxYearList(IRenveFenDbContext db, int taxPeriodID, int taxYearID, List<CalculationGroup> rtlCalcGroups, LockInfo lockInfo)
        {
        }

        /// <summary>
        /// Same exact comparison as rtcItemChange, applied to RTLItem.Value.
        /// </summary>
        private static bool rtlItemChange(RTLItem rtlItem, decimal newValue)
        {
            var result = false;

            // New Value different than existing one. No rounding needed on this function

            if (newValue != rtlItem.Value)
            {
                result = true;
            }

            return result;
        }

        private static bool rtlobItemChange(RTLOBItem rtlItem, decimal newValue)
        {
            var result = false;

            // New Value different than existing one. No rounding needed on this function

            if (newValue != rtlItem.Value)
            {
                result = true;
            }

            return result;
        }

#if OTHER_VERSION // CalculateRTL: the copy built is CalculationLogic_sp.cs (this one has an empty body)
        public static async Task CalculateRTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
        }
#endif
        #endregion

        private static async Task UpdateExchangeRates(IRenveFenDbContext db, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
        }      

        public static async Task HandleLocalCurrencyChange(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
        }

        #region GM Rollback

#if OTHER_VERSION // GetClosestApprovedAccrualCalculation: the copy built is CalculationLogic.OptionPackAndClosestAccrual.cs (calc2); this one is written for another model (QualifiedCompany.CalcHeaders, CalculationApprovalStatusEnum, CalcHeader.CalculationHeaderId/CalculationApprovalStatus, db.Cts)
        /// <summary>
        /// Retrieves a calculation from the QualifiedCompany entity for the two most recent calculation headers, and identifies the closest accrual calculation.
        /// </summary>
        /// <param name="db">The database interface.</param>
        /// <param name="companyID">The ID of the company.</param>
        /// <param name="endDate">The end date used to find applicable calculations.</param>
        /// <returns>The CalcHeader for the closest approved calculation after the given date. Can be the current calculation.</returns>
        internal static async Task<CalcHeader> GetClosestApprovedAccrualCalculation(IRenveFenDbContext db, int companyID, DateTime endDate)
        {
            // Dates are compared at two levels. A period qualifies first by its assessment year
            // end on or before endDate. It then qualifies by the first day of the month after its
            // period month, also on or before endDate. Only Status2Approved headers are kept.
            // The surviving approved header with the latest period date is returned, or null
            // when none survives.
            var closest = await db.Set<QualifiedCompany>().AsNoTracking()
                                                   //Find out which company we are concerned with.
                                                   .Where(qc => qc.CompanyID == companyID)
                                                   //Find the calculation linked to the quilifieed company within the desired end date.
                                                   .SelectMany(qc => qc.CalcHeaders.Where(ch => qc.TaxPeriod.AssessmentYearEndDate <= endDate)
                                                                               .Select(ch => new
                                                                               {
                                                                                   ch.CalculationHeaderId,
                                                                                   ch.CalculationApprovalStatus,
                                                                                   qc.TaxPeriod.PeriodYear,
                                                                                   qc.TaxPeriod.PeriodMonth,
                                                                               }))
                                                   .Select(res => new
                                                   {
                                                       Item = new
                                                       {
                                                           res.CalculationHeaderId,
                                                           res.CalculationApprovalStatus
                                                       },
                                                       Date = DbFunctions.AddMonths(DbFunctions.CreateDateTime(res.PeriodYear, res.PeriodMonth, 1, 0, 0, 0), 1)
                                                   })
                                                   .Where(obj => obj.Date <= endDate && obj.Item.CalculationApprovalStatus == CalculationApprovalStatusEnum.Status2Approved)
                                                   .OrderByDescending(obj => obj.Date)
                                                   .ThenByDescending(obj => obj.Item.CalculationHeaderId)
                                                   .Select(res => res.Item).FirstOrDefaultAsync(db.Cts);
            return closest == null ? null : new CalcHeader
            {
                CalculationHeaderId = closest.CalculationHeaderId,
                CalculationApprovalStatus = closest.CalculationApprovalStatus
            };
        }
#endif
        #endregion
    }
}
