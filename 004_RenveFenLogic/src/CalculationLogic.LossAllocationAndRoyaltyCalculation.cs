using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static RenveFen.Logic.RTCLogic;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region GoldMiningLossAllocationData

        internal partial class GoldMiningLossAllocationData<T>
        {
            public Dictionary<T, decimal> LossAllocation { get; set; }
            public Dictionary<T, decimal> Income { get; set; }

            public GoldMiningLossAllocationData()
            {
                AssessableLoss = new Dictionary<T, decimal>();
                LossAllocation = new Dictionary<T, decimal>();
                Income = new Dictionary<T, decimal>();
            }

            /// <summary>
            /// Every column starts at zero in all three dictionaries, so lookups by any listed
            /// column never miss. Existing keys are overwritten, and keys not in the list are kept.
            /// </summary>
            public void SetColumns(IEnumerable<T> columns)
            {
                Columns = new List<T>(columns);

                foreach (T column in columns)
                {
                    AssessableLoss[column] = 0;
                    LossAllocation[column] = 0;
                    Income[column] = 0;
                }
            }
        }

        #endregion

        #region GoldMiningLossAllocationCalculation

        /// <summary>
        /// Represents a set of income/expense/profit/loss items that are ready for Mining(Gold) Loss Allocation calculations
        /// </summary>
        /// <remarks>
        /// This simulates a relationship from tbl_GrossIncomeDetailDistribution to tbl_GrossIncomeDetail, where we duplicate the loss into
        /// a virtual entry for "negative profit", which is how we calculate loss allocations for each entity.
        /// </remarks>
        public class GoldMiningLossAllocationCalculation : IEnumerable<GoldMiningLossAllocationCalculation.GoldMiningLossAllocationItem>
        {
            /// <summary>
            /// Represents one item of gold mining income or expense, used for the GoldMiningLossAllocationCalculation class.
            /// </summary>
            /// <remarks>
            /// This simulates a recurive relationship for tbl_GrossIncomeDetailDistribution.
            /// </remarks>
            public class GoldMiningLossAllocationItem
            {
                private readonly GoldMiningLossAllocationCalculation _parentData;

                private GoldMiningLossAllocationItem(decimal income, string itemIdentifier, string groupIdentifier, GoldMiningLossAllocationCalculation parentData)
                {
                    Income = income;
                    ItemIdentifier = itemIdentifier;
                    GroupIdentifier = groupIdentifier;
                    _parentData = parentData;
                }

                public decimal Income { get; }

                /// <summary>
                /// Zero income counts as profit but contributes nothing, so it never enters the
                /// loss share.
                /// </summary>
                public decimal Profit => (Income >= 0) ? Income : 0;

                public decimal Loss => (Income < 0) ? Income : 0;

                public string ItemIdentifier { get; }

                public string GroupIdentifier { get; }

                public decimal LossAllocation
                {
                    get
                    {
                        // Items without positive income take no share of the loss. Returning early
                        // also avoids dividing by a zero group profit.
                        if (Profit == 0)
                        {
                            return 0;
                        }
                        // Share of the group's total loss in proportion to this item's profit.
                        // Example: group loss -60, this profit 30, group profit 90, giving -20.
                        // TotalProfitByGroup is non-zero here because Profit is positive.
                        decimal calculated = _parentData.TotalLossByGroup(GroupIdentifier) * (Profit / _parentData.TotalProfitByGroup(GroupIdentifier));
                        // Loss and allocation are both negative, so Max caps the allocation at
                        // -Profit. An item is never pushed below zero, even when the group's
                        // losses exceed its profits.
                        return Math.Max(Profit * -1, calculated);
                    }
                }

                public decimal LossProvision
                {
                    get
                    {
                        // Only loss items carry a provision. Returning early avoids dividing by a
                        // zero group loss.
                        if (Loss == 0)
                        {
                            return 0;
                        }
                        // Spreads the group's allocated loss over loss items in proportion to each
                        // item's loss. Loss is non-zero here, so TotalLossByGroup is non-zero as
                        // well.
                        return _parentData.TotalLossAllocationByGroup(GroupIdentifier) * (Loss / _parentData.TotalLossByGroup(GroupIdentifier));
                    }
                }

                public decimal RemainingProfit => Profit + LossAllocation;

                public decimal RemainingLoss => Loss - LossProvision;

                public decimal RemainingIncome => RemainingProfit + RemainingLoss;

                static GoldMiningLossAllocationItem()
                {
                    // Creation goes through this delegate so the outer class can build items while
                    // the constructor stays private. That keeps every item bound to a parent
                    // calculation.
                    _newItem = (income, itemIdentifier, groupIdentifier, parent) => new GoldMiningLossAllocationItem(income, itemIdentifier, groupIdentifier, parent);
                }
            }

            private static Func<decimal, string, string, GoldMiningLossAllocationCalculation, GoldMiningLossAllocationItem> _newItem;

            static GoldMiningLossAllocationCalculation()
            {
                // Forces the item's static constructor to run before the outer class uses
                // _newItem, so the factory is never null.
                RuntimeHelpers.RunClassConstructor(typeof(GoldMiningLossAllocationItem).TypeHandle);
            }

            public decimal TotalProfitByGroup(string groupIdentifier)
            {
                return this.Where(x => x.GroupIdentifier == groupIdentifier).Sum(x => x.Profit);
            }

            public decimal TotalLossByGroup(string groupIdentifier)
            {
                return this.Where(x => x.GroupIdentifier == groupIdentifier).Sum(x => x.Loss);
            }

            public decimal TotalLossAllocationByGroup(string groupIdentifier)
            {
                return this.Where(x => x.GroupIdentifier == groupIdentifier).Sum(x => x.LossAllocation);
            }

            public decimal TotalRemainingLossByGroup(string groupIdentifier)
            {
                return this.Where(x => x.GroupIdentifier == groupIdentifier).Sum(x => x.RemainingLoss);
            }

            public decimal TotalRemainingProfitByGroup(string groupIdentifier)
            {
                return this.Where(x => x.GroupIdentifier == groupIdentifier).Sum(x => x.RemainingProfit);
            }

            public IEnumerator<GoldMiningLossAllocationItem> GetEnumerator()
            {
                return _collectionImplementation.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void AddItem(decimal income, string itemIdentifier, string groupIdentifier)
            {
                InternalAddItem(income, itemIdentifier, groupIdentifier);
                ReduceToZero();
            }

            public GoldMiningLossAllocationItem this[string itemIdentifier]
            {
                get
                {
                    // Returns null when no item has the identifier. Virtual entries are included
                    // in the search.
                    return this.SingleOrDefault(x => x.ItemIdentifier == itemIdentifier);
                }
            }

            public void Clear()
            {
                _collectionImplementation.Clear();
            }

            public int Count => _collectionImplementation.Count;

            private void InternalAddItem(decimal income, string itemIdentifier, string groupIdentifier)
            {
                // Identifiers must be unique because the indexer uses SingleOrDefault. A duplicate
                // would make that lookup throw.
                if (this.Any(x => x.ItemIdentifier == itemIdentifier))
                {
                    throw new ArgumentException("ItemIdentifier must be unique");
                }
                _collectionImplementation.Add(_newItem(income, itemIdentifier, groupIdentifier, this));
            }

            private readonly List<GoldMiningLossAllocationItem> _collectionImplementation = new List<GoldMiningLossAllocationItem>();

            /// <summary>
            /// Folds each group's remaining loss into its profitable items by adding synthetic
            /// "virtual-" entries. It runs after every AddItem, so the result always reflects the
            /// full current set, not only the last addition.
            /// </summary>
            private void ReduceToZero()
            {
                // Earlier virtual entries are dropped first, so repeated calls do not stack
                // allocations. Real item identifiers must never start with "virtual-", or they
                // would be removed here too.
                _collectionImplementation.RemoveAll(x => x.ItemIdentifier.StartsWith("virtual-")); // remove previous calculations - remember, we want the final value after all is said and done.
                // Each group becomes one item in a scratch calculation whose single group is
                // "Total". Computing LossAllocation and LossProvision there spreads net group
                // losses across net group profits.
                var virtualCalcStack = new GoldMiningLossAllocationCalculation();
                foreach (var calc in this.GroupBy(x => x.GroupIdentifier))
                {
                    // The item identifier is the group key. Groups can therefore be looked up by
                    // identifier in the scratch set, and the virtual entries below are filed back
                    // under that group.
                    virtualCalcStack.InternalAddItem(calc.Sum(y => y.RemainingIncome), calc.Key, "Total");
                }

                // Example: group A nets +100, group B nets +300 and group C nets -200. A gets -50,
                // B gets -150, and C gets a provision of -200, added here as +200, so that C nets
                // to zero.
                foreach (var calc in virtualCalcStack)
                {
                    if (calc.LossAllocation != 0)
                    {
                        // The allocation is negative or zero, so this entry lowers the group's
                        // total by the share of loss it absorbs.
                        InternalAddItem(calc.LossAllocation, $"virtual-{Guid.NewGuid()}", calc.ItemIdentifier);
                    }

                    if (calc.LossProvision != 0)
                    {
                        // The provision has the same sign as the loss, so it is negated here. The
                        // added entry then cancels the part of the loss that was allocated.
                        InternalAddItem(calc.LossProvision * -1, $"virtual-{Guid.NewGuid()}".ToString(), calc.ItemIdentifier);
                    }
                }
            }
        }
        #endregion

        #region RoyaltyCalculation

        /// <summary>
        /// Represents a set of royalty items that are ready for Royalty (Mining Right) calculations
        /// </summary>
        public partial class RoyaltyCalculation<T> : IEnumerable<RoyaltyCalculation<T>.RoyaltyDataPerIncomeCategory>
        {
            /// <summary>
            /// The multiplier for refined minerals (12.5), used in the Royalty Percentage formula.
            /// </summary>
            private static readonly decimal REFINED_ROYALTY_FACTOR = 12.5M;

            /// <summary>
            /// The multiplier for unrefined minerals (9), used in the Royalty Percentage formula.
            /// </summary>

            private static readonly decimal UNREFINED_ROYALTY_FACTOR = 9M;

            /// <summary>
            /// The royalty percentage limit for refined minerals (4.5%), not including the minimum royatly percentage (0.5%) which is added on.
            /// </summary>
            private static readonly decimal REFINED_MAXIMUM_PERCENTAGE_EXCLUDING_MINIMUM = 0.045M;

            /// <summary>
            /// The royalty percentage limit for unrefined minerals (6.5%), not including the minimum royatly percentage (0.5%) which is added on.
            /// </summary>
            private static readonly decimal UNREFINED_MAXIMUM_PERCENTAGE_EXCLUDING_MINIMUM = 0.065M;

            /// <summary>
            /// The minimum royalty percentage (0.5%).
            /// </summary>
            private static readonly decimal ROYALTY_MINIMUM_PERCENTAGE = 0.005M;

            private readonly List<RoyaltyDataPerIncomeCategory> _collectionImplementation = new List<RoyaltyDataPerIncomeCategory>();

            public decimal RoyaltyPercentageMinimum { get; }

            public decimal TransitionalCredit { get; }

            public int PercentageDecimalPlaceLimitForRoyalties { get; }
            #region "RoyaltyDataPerIncomeCategory"

            private static Func<T, decimal, decimal, decimal, decimal, RTCIncomeType, RoyaltyCalculation<T>, RoyaltyDataPerIncomeCategory> _newItem;

            static RoyaltyCalculation()
            {
                // Runs the nested item type's static constructor up front, so its factory delegate
                // is assigned before anything uses it.
                RuntimeHelpers.RunClassConstructor(typeof(RoyaltyDataPerIncomeCategory).TypeHandle);
            }

            #endregion

            /// <summary>
            /// A limit of 0 means results are not rounded at all.
            /// </summary>
            public RoyaltyCalculation(decimal transitionalCredit, int percentageDecimalPlaceLimitForRoyalties = 0)
            {
                RoyaltyPercentageMinimum = 0.005M;
                TransitionalCredit = transitionalCredit;
                PercentageDecimalPlaceLimitForRoyalties = percentageDecimalPlaceLimitForRoyalties;
            }

            /// <summary>
            /// Every public total is rounded here, including intermediate values read by other
            /// methods. Rounding can therefore build up across nested calls.
            /// </summary>
            private decimal ReturnValueHandling(decimal returnValue)
            {
                if (PercentageDecimalPlaceLimitForRoyalties == 0)
                    return returnValue;

                // Math.Round with no mode uses banker's rounding. For example, 0.0125 at 3 places
                // becomes 0.012.
                return Math.Round(returnValue, PercentageDecimalPlaceLimitForRoyalties);
            }

            /// <summary>
            /// Calculates the royalty percentage of an entity for a specific income type, excluding the minimum royalty percentage.
            /// </summary>
            /// <param name="incomeType">The income type to calculate the royalty percentage for.</param>
            /// <returns>The royalty percentage.</returns>
            public decimal EntityRoyaltyPercentageExcludingMinimumByIncomeType(RTCIncomeType incomeType)
            {
                decimal returnValue;
                // Zero or negative gross sales give no variable rate, which also prevents a
                // division by zero below.
                if (TotaledGrossSalesByIncomeType(incomeType) <= 0)
                {
                    returnValue = 0.0M;
                }
                else
                {
                    decimal royRate = incomeType == RTCIncomeType.Refined ? REFINED_ROYALTY_FACTOR : UNREFINED_ROYALTY_FACTOR;
                    decimal royMax = incomeType == RTCIncomeType.Refined ? REFINED_MAXIMUM_PERCENTAGE_EXCLUDING_MINIMUM : UNREFINED_MAXIMUM_PERCENTAGE_EXCLUDING_MINIMUM;

                    // Rate = EBIT / (gross sales × factor). Example, refined: EBIT 250 and sales
                    // 1000 give 250 / 12500 = 0.02.
                    decimal calc = (TotaledEBITByIncomeType(incomeType) / (TotaledGrossSalesByIncomeType(incomeType) * royRate));

                    // Negative EBIT is floored to zero, so only the minimum rate applies.
                    if (calc < 0)
                    {
                        calc = 0;
                    }

                    // Caps the rate at 0.045 for refined and 0.065 for unrefined. Any income type
                    // other than Refined takes the unrefined factor and cap.
                    returnValue = (calc > royMax) ? royMax : calc;
                }

                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Calculates the royalty percentage of an entity for a specific income type, including the minimum royalty percentage.
            /// </summary>
            /// <param name="incomeType">The income type to calculate the royalty percentage for.</param>
            /// <returns>The royalty percentage.</returns>
            public decimal EntityRoyaltyPercentageByIncomeType(RTCIncomeType incomeType)
            {
                // Adds the 0.5% minimum set in the constructor, so the rate is never below 0.005,
                // even when gross sales are zero or negative.
                var rVal = RoyaltyPercentageMinimum + EntityRoyaltyPercentageExcludingMinimumByIncomeType(incomeType);
                return ReturnValueHandling(rVal);
            }

            /// <summary>
            /// The overall royalty percentage for an income type: the summed gross royalty expense of
            /// the items (each at its own royalty percentage) over the summed gross sales. With no
            /// positive gross sales it is the entity percentage, which is then the minimum.
            /// </summary>
            /// <param name="incomeType">The income type to calculate the royalty percentage for.</param>
            /// <returns>The overall royalty percentage.</returns>
            public decimal OverallRoyaltyPercentageByIncomeType(RTCIncomeType incomeType)
            {
                decimal grossSales = TotaledGrossSalesByIncomeType(incomeType);
                if (grossSales <= 0)
                    return EntityRoyaltyPercentageByIncomeType(incomeType);

                return ReturnValueHandling(TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageByIncomeType(incomeType) / grossSales);
            }

            /// <summary>
            /// Totals the gross sales of an entity along a certain income type.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The total gross sales along the given income type.</returns>
            public decimal TotaledGrossSalesByIncomeType(RTCIncomeType incomeType)
            {
                // Summed over the items whose type matches. An empty set or a type with no items
                // gives 0.
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.GrossSales);
                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Totals the EBIT of an entity along a certain income type.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The total EBIT along the given income type.</returns>
            public decimal TotaledEBITByIncomeType(RTCIncomeType incomeType)
            {
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.EBIT);
                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Gets the royalty expense for a certain income type, based off the royalty percentage.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The royalty expense for the given income type.</returns>
            public decimal EntityGrossRoyaltyExpenseByIncomeType(RTCIncomeType incomeType)
            {
                // Uses the entity-wide rate applied to total sales. The per-item totals are summed
                // separately, and the difference method compares the two.
                decimal calculation = TotaledGrossSalesByIncomeType(incomeType) * EntityRoyaltyPercentageByIncomeType(incomeType);
                return ReturnValueHandling(calculation);
            }

            /// <summary>
            /// Gets the gross royalty expense for the royalty percentage of a specific income category.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The gross royalty expense for royalty percentage for the given income type.</returns>
            public decimal TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageByIncomeType(RTCIncomeType incomeType)
            {
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.GrossRoyaltyExpenseBasedOnRoyaltyPercentage);
                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Gets the gross royalty expense for the royalty percentage excluding the minimum, for a specific income category.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The gross royalty expense for royalty percentage excluding the minimum, for the given income type.</returns>
            public decimal TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType(RTCIncomeType incomeType)
            {
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.GrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimum);
                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Gets the gross royalty expense for the royalty percentage minimum, for a specific income category.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The gross royalty expense for royalty percentage minimum, for the given income type.</returns>
            public decimal TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimumByIncomeType(RTCIncomeType incomeType)
            {
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.GrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimum);
                return ReturnValueHandling(returnValue);
            }

            /// <summary>
            /// Gets the royalty expense after considering the transitional credit for a specific income type.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The royalty expense after considering the transitional expense for a given income type.</returns>
            public decimal EntityGrossRoyaltyExpenseWithTransitionalCreditByIncomeType(RTCIncomeType incomeType)
            {
                // The transitional credit is added with its sign as given. It is not scaled per
                // income type, so each type receives the full credit.
                decimal calculation = EntityGrossRoyaltyExpenseByIncomeType(incomeType) + TransitionalCredit;
                return ReturnValueHandling(calculation);
            }

            /// <summary>
            /// Gets the difference between the calculated gross royalty expense, and the gross royalty expense based on the royalty percentage.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The difference between the calculated gross royalty expense, and the gross royalty expense based on the royalty percentage, for the given income type.</returns>
            public decimal EntityGrossRoyaltyExpenseDifferenceByIncomeType(RTCIncomeType incomeType)
            {
                // Gap between the expense from the entity-level rate and the sum of the per-item
                // expenses. Each side is rounded before the two are subtracted.
                decimal calculation = EntityGrossRoyaltyExpenseByIncomeType(incomeType) - TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageByIncomeType(incomeType);
                return ReturnValueHandling(calculation);
            }

            /// <summary>
            /// Gets the gross royalty expense along with the adjustment, for a specific income category.
            /// </summary>
            /// <param name="incomeType">The income type to perform the calculation on.</param>
            /// <returns>The gross royalty expense along with the adjustment, for the given income type.</returns>
            public decimal TotaledGrossRoyaltyExpenseWithAdjustmentByIncomeType(RTCIncomeType incomeType)
            {
                var returnValue = this.Where(x => x.IncomeType == incomeType).Sum(x => x.GrossRoyaltyExpenseWithAdjustment);
                return ReturnValueHandling(returnValue);
            }

            public IEnumerator<RoyaltyDataPerIncomeCategory> GetEnumerator()
            {
                return _collectionImplementation.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        #endregion
    }
}
