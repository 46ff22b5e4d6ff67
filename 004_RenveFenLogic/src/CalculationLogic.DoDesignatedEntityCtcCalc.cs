using DevExpress.Data.Mask;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Comments;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
		/// <summary>
		/// Delegates supply every source-level figure: the optional loss limitation per category
		/// (null switches all limitation steps off), capex utilised per mine, divisional taxable
		/// income, the royalty adjustment and the group total operation. recalculateTarget reruns
		/// the target calculation after each save. Every write goes through the income-category
		/// data object against items found in calcItemCache, and the final results depend on the
		/// passes below running in their written order.
		/// </summary>
		public static async Task DoDesignatedEntityCtcCalc(this IRenveFenDbContext db, int targetHeaderId, List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData,
			Func<Task> recalculateTarget, Func<DesignatedEntityCalcAssessableLossIncomeCategoryData, AssessableLossLimitationIncomeCategoryCalculatedData> getAssessableLossLimitationIncomeCategoryData,
			Func<(int, ICalcItemCache<ICalcItemWithIncomeCategory>, Func<ICalcItemWithIncomeCategory, decimal>), decimal> getCapexUtilisedPerMineFromSourceIncomeCategory, Func<(int sourceHeaderId, int sourceIncomeCategoryId, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, Func<ICalcItemWithIncomeCategory, decimal> getValue), decimal> getDivisionalTaxableIncome,
			Func<(string calcItemGroup, string calcItem, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache), decimal> doGroupTotalOperation, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache,
			Func<(int sourceRowHeaderId, ICalcItemCache<ICalcItemWithIncomeCategory> calcItemCache, Func<ICalcItemWithIncomeCategory, decimal> getValue), decimal> getCompanyRoyaltyAdjustmentFromSourceIncomeCategory)
		{
			// Keyed by MineNo as given and filled in the fourth pass for gold-mine categories. It
			// is read by column identifier in the fifth and final passes, where a category that
			// belongs to no gold mine yields null and therefore zero values.
			var goldMiningTaxCalc = new GoldMiningTaxCalc();
			// Keyed by MineNo converted to int. It receives each mining category's income after
			// company adjustments in the first pass, and the second pass reads its ring-fenced
			// allocation results per column.
			var goldMiningLossAllocationCalc = new GoldMiningLossAllocationCalc();
			// First pass: for each category, combine the brought-forward loss, the optional loss
			// limitation, and the capex and royalty adjustments into divisional taxable income
			// after company adjustments. Brought-forward loss comes from the named CTC_I item or,
			// failing that, from the unnamed CTC_I item. The cast result is dereferenced, so one
			// of the two lookups must return an item.
			foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
			{
				// BF
				var assessableLossBroughtForward = ((ICalculationValueItem)(calcItemCache.Find(targetHeaderId, "CTC_I", "Assessable loss brought forward", incomeCategoryData.TargetIncomeCategoryId)
					?? calcItemCache.Find(targetHeaderId, "CTC_I", null, incomeCategoryData.TargetIncomeCategoryId))).CalculationValue;

				// ALL
				var assessableLossLimited = decimal.Zero;
				// The same null check gates the limitation group totals, the gold-mine loss
				// limitation accumulation and its write-out further down. A caller without loss
				// limitation skips all of them, and assessableLossLimited stays zero.
				if (getAssessableLossLimitationIncomeCategoryData != null) // Some implementations have loss limitation
				{
					// Computed once per category and reused for every write in this branch.
					var assessableLossLimitationIncomeCategoryData = getAssessableLossLimitationIncomeCategoryData(incomeCategoryData);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Company_Assessable_Loss_Breakdown", "Assessable loss allowed", incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossAllowed);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Company_Assessable_Loss_Breakdown", "Assessable loss limitation", incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossLimitation);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Company assessable loss limitation", incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossLimitation);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_I", "Assessable loss limited", incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossLimitation);
					// The unnamed CTC_I item receives the limitation plus the brought-forward
					// value read at the top of the loop. When that read fell back to this same
					// item, reading before writing means the sum uses the item's prior value, not
					// the new one.
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_I", null, incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossLimitation + assessableLossBroughtForward);
					// The divisional brought-forward figure from the limitation data only goes to
					// the company breakdown; the sums in this method use the CTC_I value read at
					// the top.
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Company_Assessable_Loss_Breakdown", "Divisonal assessable loss brought forward", incomeCategoryData.TargetIncomeCategoryId), assessableLossLimitationIncomeCategoryData.AssessableLossBroughtForward);
					// Kept for the grand total below, so the limitation enters companyCalcH
					// directly.
					assessableLossLimited = assessableLossLimitationIncomeCategoryData.AssessableLossLimitation;
				}

				//Adjust CAPEX to per Mine (Block CF issue)
				var divisionCapexAdjustment = decimal.Zero;
				// The capex adjustment runs only when HasMiningIncome is true; other categories
				// keep a zero adjustment.
				if (incomeCategoryData.HasMiningIncome == true)
				{
					// Capex claimed is read from the unnamed CTC_O item on the source header and
					// source income category, not from the target.
					var capexClaimedPerMineInSourceLevel = incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_O", null, incomeCategoryData.SourceIncomeCategoryId)); 
					var capexUtilisedInSourceLevel = getCapexUtilisedPerMineFromSourceIncomeCategory((incomeCategoryData.SourceIncomeCategoryId, calcItemCache, incomeCategoryData.GetValue));
					// Utilised minus claimed: claimed 500 and utilised 300 give -200, which lowers
					// the company figure.
					divisionCapexAdjustment = capexUtilisedInSourceLevel - capexClaimedPerMineInSourceLevel;
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Group_Capex_Adjustment_Breakdown", "Capex claimed per mine per division", incomeCategoryData.TargetIncomeCategoryId), capexClaimedPerMineInSourceLevel);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Group_Capex_Adjustment_Breakdown", "Capex utlised per mine per division", incomeCategoryData.TargetIncomeCategoryId), capexUtilisedInSourceLevel);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Group_Capex_Adjustment_Breakdown", "Company capex adjustment per mine", incomeCategoryData.TargetIncomeCategoryId), divisionCapexAdjustment);
                    // The same adjustment also goes to the unnamed CTC_GroupCapexAdjustment item,
                    // which is totalled after this loop.
                    incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_GroupCapexAdjustment", null, incomeCategoryData.TargetIncomeCategoryId), divisionCapexAdjustment);
                }

				//Calculate divisionTaxableIncome
				var sourceDivisionCalcH = decimal.Zero;
				// Divisional taxable income comes from the source header through the delegate,
				// which reads values via this category's GetValue.
				sourceDivisionCalcH = getDivisionalTaxableIncome((incomeCategoryData.SourceHeaderId, incomeCategoryData.SourceIncomeCategoryId, calcItemCache, incomeCategoryData.GetValue));
				// For caches of any item type other than ProvCTCItem, the brought-forward loss is
				// added: source income 1000 with brought-forward -400 gives 600. ProvCTCItem
				// caches keep the delegate's figure unchanged.
				if (calcItemCache.CalcItemType != typeof(ProvCTCItem))
				{
					sourceDivisionCalcH += assessableLossBroughtForward;
				}

				//Last part - Adjust royalties (Block CN issue)
				var royaltyAdjustment = (incomeCategoryData.HasRoyalties == true) ? getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((incomeCategoryData.SourceIncomeCategoryId, calcItemCache, incomeCategoryData.GetValue)) : 0;

				//Grand Total
				var companyCalcH = sourceDivisionCalcH + royaltyAdjustment + divisionCapexAdjustment + assessableLossLimited;

				// companyCalcH sums divisional income and the royalty, capex and limited-loss
				// adjustments: 600 + 50 - 200 + 0 gives 450. These breakdown writes record each
				// part and that sum for this category.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income", incomeCategoryData.TargetIncomeCategoryId), sourceDivisionCalcH);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Company capex adjustment", incomeCategoryData.TargetIncomeCategoryId), divisionCapexAdjustment);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Company royalty adjustment", incomeCategoryData.TargetIncomeCategoryId), royaltyAdjustment);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income post company adjustments", incomeCategoryData.TargetIncomeCategoryId), companyCalcH);
				// Mining categories register their post-adjustment income with the loss allocation
				// calculator under their mine number and column. The second pass can then allocate
				// across divisions of the same mine.
				if (incomeCategoryData.HasMiningIncome == true)
				{
					// A mine is added only once; later categories with the same mine number set
					// their own column's income on the existing entry.
					if (!goldMiningLossAllocationCalc.ContainsMine(Convert.ToInt32(incomeCategoryData.MineNo)))
					{
						goldMiningLossAllocationCalc.AddMine(Convert.ToInt32(incomeCategoryData.MineNo));
					}
					goldMiningLossAllocationCalc[Convert.ToInt32(incomeCategoryData.MineNo)].SetIncomeForDivision(incomeCategoryData.ColumnIdentifier, companyCalcH);
				}
			}

			//Group Sum
			if (getAssessableLossLimitationIncomeCategoryData != null)// Some implementations have loss limitation
			{
				// These totals run after the first pass, so every category's breakdown items are
				// written before they are summed. The set matches the items written inside the
				// loss limitation branch above.
				doGroupTotalOperation((calcItemGroup: "CTC_Company_Assessable_Loss_Breakdown", calcItem: "Assessable loss allowed", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Company_Assessable_Loss_Breakdown", calcItem: "Divisonal assessable loss brought forward", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Company_Assessable_Loss_Breakdown", calcItem: "Assessable loss limitation", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Company assessable loss limitation", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_I", calcItem: null, calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_I", calcItem: "Assessable loss brought forward", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_I", calcItem: "Assessable loss limited", calcItemCache: calcItemCache));
			}
			else
			{
				// Without loss limitation only the unnamed CTC_I item is totalled, since the named
				// limitation items were not written in this run.
				doGroupTotalOperation((calcItemGroup: "CTC_I", calcItem: null, calcItemCache: calcItemCache));
			}
			
			// Capex items are totalled in both branches, even though only categories with mining
			// income wrote them in the first pass.
			doGroupTotalOperation((calcItemGroup: "CTC_Group_Capex_Adjustment_Breakdown", calcItem: "Capex claimed per mine per division", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Group_Capex_Adjustment_Breakdown", calcItem: "Capex utlised per mine per division", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Group_Capex_Adjustment_Breakdown", calcItem: "Company capex adjustment per mine", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_GroupCapexAdjustment", calcItem: null, calcItemCache: calcItemCache));

			// These four totals cover the items every category wrote at the end of the first pass.
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisional taxable income", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Company capex adjustment", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Company royalty adjustment", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisional taxable income post company adjustments", calcItemCache: calcItemCache));

			
			// Second pass: it needs every mine's divisions registered by the first pass, because
			// the ring-fenced result for one column depends on the other columns of its mine.
			foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
			{
				if (incomeCategoryData.HasMiningIncome == true)
				{
					// Each result is read from the mine entry found by this category's column
					// identifier and written under the matching breakdown item.
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisions profitable (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId), goldMiningLossAllocationCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier).IsDivisionProfitableResult(incomeCategoryData.ColumnIdentifier));
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisions loss making (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId), goldMiningLossAllocationCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier).IsDivisionLossMakingResult(incomeCategoryData.ColumnIdentifier));
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of loss making divisions to profitable divisions (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId), goldMiningLossAllocationCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier).AllocationOfLossMakingDivisionsToProfitableDivisionsResult(incomeCategoryData.ColumnIdentifier));
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of profitable divisions to loss making divisions (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId), goldMiningLossAllocationCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier).AllocationOfProfitableDivisionsToLossMakingDivisionsResult(incomeCategoryData.ColumnIdentifier));
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after ring-fenced mining allocations", incomeCategoryData.TargetIncomeCategoryId), goldMiningLossAllocationCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier).DivisionalTotalIncomeAfterAllocation(incomeCategoryData.ColumnIdentifier));
				}
				else
				{
					// Non-mining categories take no ring-fenced allocation. Their income after
					// ring-fenced allocations is their post-company-adjustment value, read back
					// from the item written in the first pass.
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after ring-fenced mining allocations", incomeCategoryData.TargetIncomeCategoryId),
						incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income post company adjustments", incomeCategoryData.TargetIncomeCategoryId)));
				}

				// Read back from the item just written, so both branches feed the same kind of
				// value into the sign split below.
				var totalTaxableIncomeAfterRingFencedIndemnification = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after ring-fenced mining allocations", incomeCategoryData.TargetIncomeCategoryId));
				// Sorts the value into one of four buckets by mining flag and sign and leaves the
				// other three at zero. A mining category at -300 gets minesLoss -300, and a
				// non-mining category at 200 gets nonMinesProfit 200. A zero value ends up as zero
				// in every bucket.
				decimal minesProfit = incomeCategoryData.HasMiningIncome == true ? totalTaxableIncomeAfterRingFencedIndemnification >= 0 ? totalTaxableIncomeAfterRingFencedIndemnification : decimal.Zero : decimal.Zero;
				decimal minesLoss = incomeCategoryData.HasMiningIncome == true ? totalTaxableIncomeAfterRingFencedIndemnification < 0 ? totalTaxableIncomeAfterRingFencedIndemnification : decimal.Zero : decimal.Zero;
				decimal nonMinesProfit = incomeCategoryData.HasMiningIncome == true ? decimal.Zero : totalTaxableIncomeAfterRingFencedIndemnification > decimal.Zero ? totalTaxableIncomeAfterRingFencedIndemnification : decimal.Zero;
				decimal nonMinesLoss = incomeCategoryData.HasMiningIncome == true ? decimal.Zero : totalTaxableIncomeAfterRingFencedIndemnification < decimal.Zero ? totalTaxableIncomeAfterRingFencedIndemnification : decimal.Zero;
				// All four buckets are written for each category, so the group totals below cover
				// every category.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines profitable", incomeCategoryData.TargetIncomeCategoryId), minesProfit);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines loss making", incomeCategoryData.TargetIncomeCategoryId), minesLoss);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining profitable", incomeCategoryData.TargetIncomeCategoryId), nonMinesProfit);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining loss making", incomeCategoryData.TargetIncomeCategoryId), nonMinesLoss);
			}
			// Totals of the ring-fenced results, taken after all categories wrote them in the
			// second pass.
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisions profitable (ring-fenced)", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisions loss making (ring-fenced)", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of loss making divisions to profitable divisions (ring-fenced)", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of profitable divisions to loss making divisions (ring-fenced)", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisional taxable income after ring-fenced mining allocations", calcItemCache: calcItemCache));

			// Groups

			var minesProfitGroupTotal = doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Mines profitable", calcItemCache: calcItemCache))
				+ doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Mines loss making", calcItemCache: calcItemCache));
			// This total and the mines total above are net figures: each adds a profit-bucket
			// total to a loss-bucket total, and the losses are negative. Mining profit of 100 and
			// mining loss of -130 give -30.
			var nonMinesProfitGroupTotal = doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Non-mining profitable", calcItemCache: calcItemCache))
				+ doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Non-mining loss making", calcItemCache: calcItemCache));

			// When one side nets a loss and the other a profit, the smaller magnitude is the
			// amount that can be offset. Mines at -30 and non-mining at 50 give -30 here and zero
			// on the next line. The sign records the direction: negative for a mining loss set
			// against non-mining profit, positive for the opposite.
			var ifMiningLossAndNonMiningProfit = minesProfitGroupTotal < decimal.Zero && nonMinesProfitGroupTotal > decimal.Zero ? (-Math.Min(Math.Abs(minesProfitGroupTotal), Math.Abs(nonMinesProfitGroupTotal))) : 0;
			var ifMiningProfitAndNonMiningLoss = minesProfitGroupTotal > decimal.Zero && nonMinesProfitGroupTotal < decimal.Zero ? Math.Min(Math.Abs(minesProfitGroupTotal), Math.Abs(nonMinesProfitGroupTotal)) : 0;
			// These group-level values go to items found without an income category id, written
			// through the first category's WriteValue. First throws on an empty list, so at least
			// one category is required.
			assessableLossIncomeCategoryData.First().WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "If mining loss and non-mining profit - identify value"), ifMiningLossAndNonMiningProfit);
			assessableLossIncomeCategoryData.First().WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "If mining profit and non-mining loss - identify value"), ifMiningProfitAndNonMiningLoss);

			// Third pass: allocate losses within the mining group and within the non-mining group,
			// using the bucket totals produced after the second pass.
			foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
			{
				//Allocations
				var totalTaxableIncomeAfterRingFencedIndemnification = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after ring-fenced mining allocations", incomeCategoryData.TargetIncomeCategoryId));
				decimal minesProfit = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines profitable", incomeCategoryData.TargetIncomeCategoryId));
				decimal minesLoss = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines loss making", incomeCategoryData.TargetIncomeCategoryId));
				// Lookups without an income category id give the bucket's group-level value, which
				// the allocation formulas below use as totals.
				decimal minesProfitGroupTotalInner = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines profitable"));
				decimal minesLossGroupTotalInner = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Mines loss making"));
				decimal nonMinesProfit = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining profitable", incomeCategoryData.TargetIncomeCategoryId));
				decimal nonMinesLoss = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining loss making", incomeCategoryData.TargetIncomeCategoryId));
				decimal nonMinesProfitGroupTotalInner = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining profitable"));
				decimal nonMinesLossGroupTotalInner = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Non-mining loss making"));

				// Zero when either group total is zero, and zero when mining nets a loss. When
				// mining nets a profit or breaks even, each loss-making mine has its loss
				// cancelled, and each profitable mine bears a share of the total loss in
				// proportion to its profit. With totals 100 and -40, a loss mine at -40 gets 40,
				// and a profit mine at 25 gets 25/100 * -40 = -10.
				decimal allocationOfProfitableMinesToLossMakingMines = minesProfitGroupTotalInner * minesLossGroupTotalInner == 0 ? 0 : minesProfitGroupTotalInner + minesLossGroupTotalInner >= 0 ? minesLoss < 0 ? -minesLoss : minesProfitGroupTotalInner == 0 ? 0 : minesProfit / minesProfitGroupTotalInner * minesLossGroupTotalInner : 0;
				// Mirror case, used only when mining nets a loss: each profitable mine's profit is
				// cancelled, and each loss mine absorbs a share of the total profit in proportion
				// to its loss. With totals 30 and -90, a profit mine at 30 gets -30, and a loss
				// mine at -45 gets -45/-90 * 30 = 15. At most one of these two formulas is
				// non-zero for a given set of totals.
				decimal allocationOfLossMakingMinesToProfitableMines = minesLossGroupTotalInner * minesProfitGroupTotalInner == 0 ? 0 : minesProfitGroupTotalInner + minesLossGroupTotalInner < 0 ? minesProfit > 0 ? -minesProfit : minesLossGroupTotalInner == 0 ? 0 : minesLoss / minesLossGroupTotalInner * minesProfitGroupTotalInner : 0;

				// Mining categories sum their bucket values and both allocations; non-mining
				// categories pass their ring-fenced value through unchanged.
				decimal minesTaxableIncomeAfterAllocations = incomeCategoryData.HasMiningIncome == true ? (minesProfit + minesLoss + allocationOfProfitableMinesToLossMakingMines + allocationOfLossMakingMinesToProfitableMines) : totalTaxableIncomeAfterRingFencedIndemnification;

				// Same rules as the two mining formulas, applied to the non-mining buckets and
				// totals. For a mining category those buckets are zero, so both results come out
				// zero.
				decimal allocationOfNonMiningProfitToNonMiningLosses = nonMinesProfitGroupTotalInner * nonMinesLossGroupTotalInner == 0 ? 0 : nonMinesProfitGroupTotalInner + nonMinesLossGroupTotalInner >= 0 ? nonMinesLoss < 0 ? -nonMinesLoss : nonMinesProfitGroupTotalInner == 0 ? 0 : nonMinesProfit / nonMinesProfitGroupTotalInner * nonMinesLossGroupTotalInner : 0;
				decimal allocationOfNonMiningLossesToNonMiningProfit = nonMinesLossGroupTotalInner * nonMinesProfitGroupTotalInner == 0 ? 0 : nonMinesProfitGroupTotalInner + nonMinesLossGroupTotalInner < 0 ? nonMinesProfit > 0 ? -nonMinesProfit : nonMinesLossGroupTotalInner == 0 ? 0 : nonMinesLoss / nonMinesLossGroupTotalInner * nonMinesProfitGroupTotalInner : 0;
				// Mining categories keep their inter-mine result; non-mining categories take their
				// bucket values plus the two non-mining allocations.
				decimal totalTaxableIncomeAfterRingFencedIndemnificationAfterNominalAllocations = incomeCategoryData.HasMiningIncome == true ? minesTaxableIncomeAfterAllocations : nonMinesProfit + nonMinesLoss + allocationOfNonMiningProfitToNonMiningLosses + allocationOfNonMiningLossesToNonMiningProfit;

				// Each allocation is written under a breakdown item, and the fourth pass reads
				// these items back by name.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of loss making mines to profitable mines", incomeCategoryData.TargetIncomeCategoryId), allocationOfProfitableMinesToLossMakingMines);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of profitable mines to loss making mines", incomeCategoryData.TargetIncomeCategoryId), allocationOfLossMakingMinesToProfitableMines);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after inter-mine mining allocations", incomeCategoryData.TargetIncomeCategoryId), minesTaxableIncomeAfterAllocations);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of non-mining profit to non-mining losses", incomeCategoryData.TargetIncomeCategoryId), allocationOfNonMiningProfitToNonMiningLosses);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of non-mining losses to non-mining profits", incomeCategoryData.TargetIncomeCategoryId), allocationOfNonMiningLossesToNonMiningProfit);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after non-mining allocations", incomeCategoryData.TargetIncomeCategoryId), totalTaxableIncomeAfterRingFencedIndemnificationAfterNominalAllocations);
			}
			// Totals of the third-pass items, taken before the fourth pass reads the per-category
			// values back.
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of loss making mines to profitable mines", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of profitable mines to loss making mines", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisional taxable income after inter-mine mining allocations", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of non-mining profit to non-mining losses", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Allocation of non-mining losses to non-mining profits", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Divisional taxable income after non-mining allocations", calcItemCache: calcItemCache));

			// Fourth pass: offset a net loss on one side, mining or non-mining, against net profit
			// on the other. It then records the reallocated losses and accumulates the gold-mine
			// figures.
			foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
			{
				var divisionalTaxableIncomeAfterNonMiningAllocations = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after non-mining allocations", incomeCategoryData.TargetIncomeCategoryId));
				var divisionalTaxableIncomeAfterInterMineMiningAllocations = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Divisional taxable income after inter-mine mining allocations", incomeCategoryData.TargetIncomeCategoryId));
				var allocationOfProfitableMinesToLossMakingMines = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of profitable mines to loss making mines", incomeCategoryData.TargetIncomeCategoryId));
				var allocationOfLossMakingMinesToProfitableMines = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of loss making mines to profitable mines", incomeCategoryData.TargetIncomeCategoryId));

				// Applies only when ifMiningLossAndNonMiningProfit is negative, which requires a
				// negative mining total and a positive non-mining total, so neither divisor is
				// zero. With mines at -30, non-mining at 50 and an offset of -30, a mining
				// category at -30 gets -(-30)/(-30) * (-30) = 30. A non-mining category at 50 gets
				// 50/50 * (-30) = -30, leaving 0 and 20.
				decimal miningLossAndNonMiningProfitAllocation = incomeCategoryData.HasMiningIncome == true
					? ifMiningLossAndNonMiningProfit < decimal.Zero ? -divisionalTaxableIncomeAfterInterMineMiningAllocations / minesProfitGroupTotal * ifMiningLossAndNonMiningProfit : decimal.Zero
					: ifMiningLossAndNonMiningProfit < decimal.Zero ? divisionalTaxableIncomeAfterNonMiningAllocations / nonMinesProfitGroupTotal * ifMiningLossAndNonMiningProfit : decimal.Zero;
				// Mirror case when ifMiningProfitAndNonMiningLoss is positive, which requires a
				// positive mining total and a negative non-mining total. With mines at 40,
				// non-mining at -10 and an offset of 10, a mining category at 40 gets -40/40 * 10
				// = -10, and a non-mining category at -10 gets -10/-10 * 10 = 10.
				decimal miningProfitAndNonMiningLossAllocation = incomeCategoryData.HasMiningIncome == true
					? ifMiningProfitAndNonMiningLoss > decimal.Zero ? -divisionalTaxableIncomeAfterInterMineMiningAllocations / minesProfitGroupTotal * ifMiningProfitAndNonMiningLoss : decimal.Zero
					: ifMiningProfitAndNonMiningLoss > decimal.Zero ? divisionalTaxableIncomeAfterNonMiningAllocations / nonMinesProfitGroupTotal * ifMiningProfitAndNonMiningLoss : decimal.Zero;
				// Starts from the non-mining allocation result, which for mining categories equals
				// their inter-mine result, and then adds both cross-group offsets.
				decimal totalAfterTradeLossAllocation = divisionalTaxableIncomeAfterNonMiningAllocations + miningLossAndNonMiningProfitAllocation + miningProfitAndNonMiningLossAllocation;
				// Split by sign, so the group totals below give total profit and total losses
				// separately.
				decimal profit = totalAfterTradeLossAllocation > decimal.Zero ? totalAfterTradeLossAllocation : decimal.Zero;
				decimal losses = totalAfterTradeLossAllocation < decimal.Zero ? totalAfterTradeLossAllocation : decimal.Zero;
				// Collects every allocation moved into or out of this category by the ring-fenced,
				// inter-mine, non-mining and cross-group steps.
				decimal assessableLossReallocated = allocationOfLossMakingMinesToProfitableMines + allocationOfProfitableMinesToLossMakingMines + miningLossAndNonMiningProfitAllocation + miningProfitAndNonMiningLossAllocation
					+ incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of loss making divisions to profitable divisions (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId))
					+ incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of profitable divisions to loss making divisions (ring-fenced)", incomeCategoryData.TargetIncomeCategoryId))
					+ incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of non-mining profit to non-mining losses", incomeCategoryData.TargetIncomeCategoryId))
					+ incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Allocation of non-mining losses to non-mining profits", incomeCategoryData.TargetIncomeCategoryId));

				// Only mining categories whose MineType is GoldMine feed the gold tax calculator.
				// Categories with the same MineNo accumulate into one entry, created on first
				// sight with that category's GoldMiningTaxRate.
				if (incomeCategoryData.HasMiningIncome == true)
				{
					var goldMiningRevenueItem = calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_V", "Revenue from gold mining operations", incomeCategoryData.SourceIncomeCategoryId);
					if (incomeCategoryData.MineType == MineTypeEnum.GoldMine)
					{
						if (!goldMiningTaxCalc.ContainsMine(incomeCategoryData.MineNo))
						{
							goldMiningTaxCalc.AddMine(incomeCategoryData.MineNo, incomeCategoryData.GoldMiningTaxRate);
						}
						// Unlike the first pass, this reads only the named brought-forward item
						// with no fallback. The cast result is dereferenced, so that item must
						// exist for gold-mine categories.
						goldMiningTaxCalc[incomeCategoryData.MineNo].AssessableLossBroughtForwardAdjustment += ((ICalculationValueItem)calcItemCache.Find(targetHeaderId, "CTC_I", "Assessable loss brought forward", incomeCategoryData.TargetIncomeCategoryId)).CalculationValue;
						goldMiningTaxCalc[incomeCategoryData.MineNo].CapexAdjustment += incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Company capex adjustment", incomeCategoryData.TargetIncomeCategoryId));
						// The royalty delegate is called again under the same HasRoyalties
						// condition instead of reusing the first-pass value.
						goldMiningTaxCalc[incomeCategoryData.MineNo].RoyaltyAdjustment += incomeCategoryData.HasRoyalties == true ? getCompanyRoyaltyAdjustmentFromSourceIncomeCategory((incomeCategoryData.SourceIncomeCategoryId, calcItemCache, incomeCategoryData.GetValue)) : decimal.Zero;
						goldMiningTaxCalc[incomeCategoryData.MineNo].Revenue += incomeCategoryData.GetValue(goldMiningRevenueItem);
						// Profit is the delegate's divisional taxable income without the
						// brought-forward addition. That adjustment is kept separately and added
						// back when the gold mine profit is written.
						goldMiningTaxCalc[incomeCategoryData.MineNo].Profit += getDivisionalTaxableIncome((incomeCategoryData.SourceHeaderId, incomeCategoryData.SourceIncomeCategoryId, calcItemCache, incomeCategoryData.GetValue));
						goldMiningTaxCalc[incomeCategoryData.MineNo].TotalAfterTradeLossAllocation += totalAfterTradeLossAllocation;
						// The column is recorded against the mine; the later lookups go by column
						// identifier.
						goldMiningTaxCalc[incomeCategoryData.MineNo].ApplicableColumns.Add(incomeCategoryData.ColumnIdentifier);
						if (getAssessableLossLimitationIncomeCategoryData != null) // Some implementations have loss limitation
						{
							// Loss limitation is accumulated only when the limitation delegate is
							// present, matching the gated write in the fifth pass.
							goldMiningTaxCalc[incomeCategoryData.MineNo].LossLimitation += incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_I", "Assessable loss limited", incomeCategoryData.TargetIncomeCategoryId));
						}
					}
				}

				// Per-category results of this pass. The named breakdown item and the unnamed
				// CTC_AssessableLossReallocated item both receive the reallocated value.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "If mining profit and non-mining loss - allocation of values", incomeCategoryData.TargetIncomeCategoryId), miningProfitAndNonMiningLossAllocation);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "If mining loss and non-mining profit - allocation of values", incomeCategoryData.TargetIncomeCategoryId), miningLossAndNonMiningProfitAllocation);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Total after trade loss allocation", incomeCategoryData.TargetIncomeCategoryId), totalAfterTradeLossAllocation);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Profit", incomeCategoryData.TargetIncomeCategoryId), profit);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Losses", incomeCategoryData.TargetIncomeCategoryId), losses);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Assessable loss reallocated", incomeCategoryData.TargetIncomeCategoryId), assessableLossReallocated);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_AssessableLossReallocated", null, incomeCategoryData.TargetIncomeCategoryId), assessableLossReallocated);
			}
			// Totals of the fourth-pass items. The returned totals for trade-loss allocation and
			// losses are kept for the recognised-loss split.
			doGroupTotalOperation((calcItemGroup: "CTC_AssessableLossReallocated", calcItem: null, calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "If mining profit and non-mining loss - allocation of values", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "If mining loss and non-mining profit - allocation of values", calcItemCache: calcItemCache));
			var totalAfterTradeLossAllocationGroupTotal = doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Total after trade loss allocation", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Profit", calcItemCache: calcItemCache));
			var lossesGroupTotal = doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Losses", calcItemCache: calcItemCache));

			// Fifth pass: spread any net group loss over the loss-making categories and write each
			// category's gold-mine figures.
			foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
			{
				var losses = incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Losses", incomeCategoryData.TargetIncomeCategoryId));
				// Applies only when the group total after trade-loss allocation is negative; the
				// losses total is then no greater than that total, so the divisor is not zero.
				// Losses of -60 and -20 (total -80) with a group total of -50 give 60/-80 * -50 =
				// 37.5 and 12.5. Together these are 50, the size of the net loss; categories with
				// no loss get zero.
				var assessableLossRecognised = totalAfterTradeLossAllocationGroupTotal < decimal.Zero ? -losses / lossesGroupTotal * totalAfterTradeLossAllocationGroupTotal : decimal.Zero;

				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Assessable loss recognised", incomeCategoryData.TargetIncomeCategoryId), assessableLossRecognised);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_AssessableLossRecognised", null, incomeCategoryData.TargetIncomeCategoryId), assessableLossRecognised);

				// Null when this category's column belongs to no gold mine, and each write below
				// then falls back to zero.
				var goldMiningTaxCalcData = goldMiningTaxCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier);

				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine revenue", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.Revenue ?? decimal.Zero);
				// Adds the brought-forward adjustment back to the accumulated profit. When there
				// is no mine data, the lifted sum is null and zero is written.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine profit", incomeCategoryData.TargetIncomeCategoryId), (goldMiningTaxCalcData?.Profit + goldMiningTaxCalcData?.AssessableLossBroughtForwardAdjustment) ?? decimal.Zero);
				if (getAssessableLossLimitationIncomeCategoryData != null) // Some implementations have loss limitation
				{
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine assessable loss limitation", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.LossLimitation ?? decimal.Zero);
				}
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine capex adjustment", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.CapexAdjustment ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine royalty adjustment", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.RoyaltyAdjustment ?? decimal.Zero);
				// These values are read from the per-mine object; this pass only copies them out
				// per column.
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine profit after adjustments", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.ProfitAfterAdjustments ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "X", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.X ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "170/X", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.Ratio ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Y", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.Y ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Gold mine profit after losses allocated", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.ProfitAfterLossesAllocated ?? decimal.Zero);
				incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Gold_Mining_Tax_Rates_Breakdown", "Tax calculated per mine", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.TaxCalculated ?? decimal.Zero);
			}
			// Totals of the fifth-pass items. Afterwards the context is saved and
			// recalculateTarget runs, so the target calculation picks up every value written so
			// far.
			doGroupTotalOperation((calcItemGroup: "CTC_AssessableLossRecognised", calcItem: null, calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Assessable loss reallocated", calcItemCache: calcItemCache));
			doGroupTotalOperation((calcItemGroup: "CTC_Assessable_Loss_Adjustment_Breakdown", calcItem: "Assessable loss recognised", calcItemCache: calcItemCache));

			// SaveChanges() here before going back to CTS
			await db.SaveChangesAsync();

			// This will recalculate CTS taking in consideration writen values from above
			await recalculateTarget();

			// The income tax adjustment stage runs only for caches whose item type is not
			// ProvCTCItem, after the save and recalculation above.
			if (calcItemCache.CalcItemType != typeof(ProvCTCItem))
			{
				// Categories without gold-mine data get zero for every value in this loop, and the
				// zeros are still written.
				foreach (var incomeCategoryData in assessableLossIncomeCategoryData)
				{
					var goldMiningTaxCalcData = goldMiningTaxCalc.GetByColumnIdentifier(incomeCategoryData.ColumnIdentifier);

					// Reads items written in the fourth and fifth passes. The final taxable income
					// is the recognised loss plus the total after trade-loss allocation, for
					// example 37.5 + (-60) = -22.5.
					decimal taxableIncomeAfterAdjustments = goldMiningTaxCalcData == null ? decimal.Zero : incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Total after trade loss allocation", incomeCategoryData.TargetIncomeCategoryId));
					decimal assessableLossRecognised = goldMiningTaxCalcData == null ? decimal.Zero : incomeCategoryData.GetValue(calcItemCache.Find(targetHeaderId, "CTC_Assessable_Loss_Adjustment_Breakdown", "Assessable loss recognised", incomeCategoryData.TargetIncomeCategoryId));
					decimal taxableIncomeAfterAdjustmentsFinal = goldMiningTaxCalcData == null ? decimal.Zero : assessableLossRecognised + taxableIncomeAfterAdjustments;

					decimal taxRateY = goldMiningTaxCalcData?.Y ?? decimal.Zero;
					// Y is divided by 100, so it acts as a percentage: income of 1000 with Y of 20
					// gives 200.
					decimal taxExpense = goldMiningTaxCalcData == null ? decimal.Zero : taxableIncomeAfterAdjustmentsFinal * taxRateY / 100;

					// The existing expense comes from the unnamed CTC_K item on the source header
					// and source income category.
					decimal incomeTaxExpense = goldMiningTaxCalcData == null ? decimal.Zero : incomeCategoryData.GetValue(calcItemCache.Find(incomeCategoryData.SourceHeaderId, "CTC_K", null, incomeCategoryData.SourceIncomeCategoryId));
					// Calculated minus existing: 200 against 150 gives an adjustment of 50.
					decimal incomeTaxAdjustment = goldMiningTaxCalcData == null ? decimal.Zero : taxExpense - incomeTaxExpense;

					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "Gold mine taxable income after adjustments", incomeCategoryData.TargetIncomeCategoryId), taxableIncomeAfterAdjustmentsFinal);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "Tax rate Y", incomeCategoryData.TargetIncomeCategoryId), goldMiningTaxCalcData?.Y ?? decimal.Zero);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "Tax expense calculated", incomeCategoryData.TargetIncomeCategoryId), taxExpense);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "Tax expense per income category", incomeCategoryData.TargetIncomeCategoryId), incomeTaxExpense);
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "Income tax adjustment per gold mine", incomeCategoryData.TargetIncomeCategoryId), incomeTaxAdjustment);
					// The adjustment is written both to the breakdown and to the unnamed
					// CTC_IncomeTaxAdjustment item, which is totalled next.
					incomeCategoryData.WriteValue(calcItemCache.Find(targetHeaderId, "CTC_IncomeTaxAdjustment", null, incomeCategoryData.TargetIncomeCategoryId), incomeTaxAdjustment);
				}
				// These totals run after every category is written. The context is then saved
				// before the value-change check and the second recalculation.
				doGroupTotalOperation((calcItemGroup: "CTC_IncomeTaxAdjustment", calcItem: null, calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", calcItem: "Gold mine taxable income after adjustments", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", calcItem: "Tax expense calculated", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", calcItem: "Tax expense per income category", calcItemCache: calcItemCache));
				doGroupTotalOperation((calcItemGroup: "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", calcItem: "Income tax adjustment per gold mine", calcItemCache: calcItemCache));

				// SaveChanges() here before going back to CTS
				await db.SaveChangesAsync();

				// Loads the target header only for its tax period id; First throws if no header
				// has this id.
				var calcHeader = db.CalcHeader.First(x => x.Id == targetHeaderId);
				// Runs after the save with the tax period and the CTC string, before the target is
				// recalculated a second time.
				await CommentsLogic.CheckValueChange(db, calcHeader.TaxPeriodId, "CTC");

				// This will recalculate CTS taking in consideration writen values from above
				await recalculateTarget();
			}
		}
    }
}
