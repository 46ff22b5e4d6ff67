using DevExpress.Spreadsheet;
using Workbook = DevExpress.Spreadsheet.Workbook;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public partial class RoyaltyCalculation<T> : IEnumerable<RoyaltyCalculation<T>.RoyaltyDataPerIncomeCategory>
        {
            public class RoyaltyDataPerIncomeCategory
            {
                private readonly RoyaltyCalculation<T> _parentData;
                private readonly decimal _grossSales;
                private readonly decimal _ebit;
                private readonly decimal _royaltyRecouped;
                private readonly decimal _companyRoyaltyAdjustment;

                static RoyaltyDataPerIncomeCategory()
                {
                    // Factory held in a static field so the outer collection can build items
                    // through the private constructor; it is set once per closed generic type T.
                    _newItem = new Func<T, decimal, decimal, decimal, decimal, RTCLogic.RTCIncomeType, RoyaltyCalculation<T>, RoyaltyDataPerIncomeCategory>((incomeCategoryIdentifier, grossSales, ebit, companyRoyaltyAdjustment, royaltyRecouped, incomeType, parentData) => new RoyaltyDataPerIncomeCategory(incomeCategoryIdentifier, grossSales, ebit, companyRoyaltyAdjustment, royaltyRecouped, incomeType, parentData));
                }

                /// <summary>
                /// Private so items are only created through AddItem, which enforces unique
                /// identifiers and ties each item to its parent for totals and rounding.
                /// </summary>
                private RoyaltyDataPerIncomeCategory(T incomeCategoryIdentifier, decimal grossSales, decimal ebit, decimal companyRoyaltyAdjustment, decimal royaltyRecouped, RTCLogic.RTCIncomeType incomeType, RoyaltyCalculation<T> parentData)
                {
                    IncomeCategoryIdentifier = incomeCategoryIdentifier;
                    this._companyRoyaltyAdjustment = companyRoyaltyAdjustment;
                    this._royaltyRecouped = royaltyRecouped;
                    this._grossSales = grossSales;
                    this._ebit = ebit;
                    IncomeType = incomeType;
                    this._parentData = parentData;
                }

                public T IncomeCategoryIdentifier { get; }

                public decimal CompanyRoyaltyAdjustment
                {
                    get
                    {
                        // A limit of 0 means no rounding; the raw value is returned, not rounded
                        // to whole units. The same rule applies to the three getters below.
                        if (_parentData.PercentageDecimalPlaceLimitForRoyalties == 0)
                        {
                            return _companyRoyaltyAdjustment;
                        }

                        // Rounding happens on every read, so all derived properties work from the
                        // rounded inputs rather than the stored ones.
                        return Math.Round(_companyRoyaltyAdjustment, _parentData.PercentageDecimalPlaceLimitForRoyalties);
                    }
                }

                public decimal RoyaltyRecouped
                {
                    get
                    {
                        if (_parentData.PercentageDecimalPlaceLimitForRoyalties == 0)
                        {
                            return _royaltyRecouped;
                        }

                        return Math.Round(_royaltyRecouped, _parentData.PercentageDecimalPlaceLimitForRoyalties);
                    }
                }

                public decimal GrossSales
                {
                    get
                    {
                        if (_parentData.PercentageDecimalPlaceLimitForRoyalties == 0)
                        {
                            return _grossSales;
                        }

                        return Math.Round(_grossSales, _parentData.PercentageDecimalPlaceLimitForRoyalties);
                    }
                }

                public decimal EBIT
                {
                    get
                    {
                        if (_parentData.PercentageDecimalPlaceLimitForRoyalties == 0)
                        {
                            return _ebit;
                        }

                        return Math.Round(_ebit, _parentData.PercentageDecimalPlaceLimitForRoyalties);
                    }
                }

                public RTCLogic.RTCIncomeType IncomeType { get; }

                /// <summary>
                /// The minimum is shared by every category and comes from the parent, not per item.
                /// </summary>
                public decimal RoyaltyPercentageMinimum => _parentData.RoyaltyPercentageMinimum;

                public decimal RoyaltyPercentageExcludingMinimum
                {
                    get
                    {
                        decimal results;

                        // Zero or negative gross sales short-circuit to a zero rate, which also
                        // guards the division below against zero.
                        if (GrossSales <= 0)
                        {
                            results = 0;
                        }
                        else
                        {
                            const decimal rtrRatio = 12.5M;
                            const decimal rtrRatioMinimum = 0.045M;
                            const decimal otherEntityRatio = 9;
                            const decimal otherEntityRatioMinimum = 0.065M;

                            decimal ratio;
                            decimal ratioMinimum;
                            // Only RTR uses 12.5 and 0.045; every other income type falls through
                            // to 9 and 0.065.
                            if (IncomeType == RTCLogic.RTCIncomeType.Refined)
                            {
                                ratio = rtrRatio;
                                ratioMinimum = rtrRatioMinimum;
                            }
                            else
                            {
                                ratio = otherEntityRatio;
                                ratioMinimum = otherEntityRatioMinimum;
                            }

                            // Variable part of the rate: EBIT over (gross sales times ratio),
                            // capped at the ratio minimum. Example RTR: EBIT 250, sales 1000 gives
                            // 250/12500 = 0.02, under the 0.045 cap, so 0.02. With EBIT 1000 it
                            // gives 0.08, which is capped to 0.045. Negative EBIT gives a negative
                            // rate here, which callers treat as zero expense.
                            var tmpValue = EBIT / (GrossSales * ratio);
                            results = tmpValue > ratioMinimum ? ratioMinimum : tmpValue;
                        }

                        return _parentData.ReturnValueHandling(results);
                    }
                }

                public decimal RoyaltyPercentage
                {
                    get
                    {
                        // Total rate is the shared minimum plus the capped variable part, so with
                        // RTR it never exceeds the minimum plus 0.045.
                        var result = RoyaltyPercentageMinimum + RoyaltyPercentageExcludingMinimum;
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimum
                {
                    get
                    {
                        // Zero or negative sales give zero expense rather than a negative amount.
                        decimal result = GrossSales <= 0 ? 0 : GrossSales * RoyaltyPercentageMinimum;
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimum
                {
                    get
                    {
                        // A negative variable rate (from negative EBIT) yields zero, so a loss
                        // never reduces the expense below the minimum-based part.
                        decimal result = RoyaltyPercentageExcludingMinimum <= 0 ? 0 : GrossSales * RoyaltyPercentageExcludingMinimum;
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseBasedOnRoyaltyPercentage
                {
                    get
                    {
                        decimal result = GrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimum +
                        GrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimum;

                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseAdjustment
                {
                    get
                    {
                        decimal result;
                        // When no category of this income type has a positive variable expense but
                        // the entity-level difference is non-zero, the difference is spread in
                        // proportion to each category's minimum-based expense instead.
                        if (_parentData.TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType(IncomeType) == 0
                            && _parentData.EntityGrossRoyaltyExpenseDifferenceByIncomeType(IncomeType) != 0)
                        {
                            decimal totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimumByIncomeType = _parentData.TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimumByIncomeType(IncomeType);

                            // Divide by zero check
                            if (totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimumByIncomeType != 0)
                            {
                                // Share of the difference is this category's part of the type
                                // total. Example: minimum expense 30 of a type total 120,
                                // difference 40, gives 30/120*40 = 10. Divide before multiply
                                // keeps the same order as the branch below, so rounding matches.
                                result = GrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimum /
                                         totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageMinimumByIncomeType *
                                         _parentData.EntityGrossRoyaltyExpenseDifferenceByIncomeType(IncomeType);
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        else if (GrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimum <= 0)
                        {
                            result = 0;
                        }
                        else
                        {
                            decimal totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType = _parentData.TotaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType(IncomeType);

                            // Divide by zero check
                            if (totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType != 0)
                            {
                                // Same proportional split as above but weighted by the variable
                                // (excluding-minimum) expense. Example: 50 of 200 with difference
                                // 40 gives 10.
                                result = GrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimum /
                                         totaledGrossRoyaltyExpenseBasedOnRoyaltyPercentageExcludingMinimumByIncomeType *
                                         _parentData.EntityGrossRoyaltyExpenseDifferenceByIncomeType(IncomeType);
                            }
                            else
                            {
                                result = 0;
                            }
                        }

                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseWithAdjustment
                {
                    get
                    {
                        decimal result = GrossRoyaltyExpenseBasedOnRoyaltyPercentage + GrossRoyaltyExpenseAdjustment;
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit
                {
                    get
                    {
                        if (_parentData.EntityGrossRoyaltyExpenseByIncomeType(IncomeType) == 0)
                        {
                            return 0;
                        }

                        // Rescales this category's adjusted expense by the entity ratio of
                        // post-credit to pre-credit expense for the income type. Example: 100 of
                        // an entity total 400, post-credit total 300, gives 100/400*300 = 75. A
                        // zero entity total returns 0 above to avoid dividing by zero.
                        var result = (GrossRoyaltyExpenseWithAdjustment / _parentData.EntityGrossRoyaltyExpenseByIncomeType(IncomeType)) * _parentData.EntityGrossRoyaltyExpenseWithTransitionalCreditByIncomeType(IncomeType);
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment
                {
                    get
                    {
                        // Company adjustment is added after the transitional-credit allocation, so
                        // it is never scaled by the credit ratio.
                        decimal result = GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit + CompanyRoyaltyAdjustment;
                        return _parentData.ReturnValueHandling(result);
                    }
                }

                public decimal NetRoyaltyExpense
                {
                    get
                    {
                        // Recoupment is added last; NetRoyaltyExpenseByIncomeType sums this value
                        // across categories of one type.
                        decimal result = GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment + RoyaltyRecouped;
                        return _parentData.ReturnValueHandling(result);
                    }
                }
            }

            public decimal NetRoyaltyExpenseByIncomeType(RTCLogic.RTCIncomeType incomeType)
            {
                decimal result = _collectionImplementation.Where(x => x.IncomeType == incomeType).Sum(x => x.NetRoyaltyExpense);
                return ReturnValueHandling(result);
            }

            public void AddItem(T incomeCategoryIdentifier, decimal grossSales, decimal ebit, decimal companyRoyaltyAdjustment, decimal royaltyRecouped, RTCLogic.RTCIncomeType incomeType)
            {
                InternalAddItem(incomeCategoryIdentifier, grossSales, ebit, companyRoyaltyAdjustment, royaltyRecouped, incomeType);
            }

            private void InternalAddItem(T incomeCategoryIdentifier, decimal grossSales, decimal ebit, decimal companyRoyaltyAdjustment, decimal royaltyRecouped, RTCLogic.RTCIncomeType incomeType)
            {
                // Uniqueness is checked on the identifier alone, across all income types, though
                // GetItem also filters by income type. Equals is called on stored identifiers, so
                // a null identifier already stored would throw here.
                if (_collectionImplementation.Any(x => x.IncomeCategoryIdentifier.Equals(incomeCategoryIdentifier)))
                    throw new ArgumentException("incomeCategoryIdentifier must be unique");

                _collectionImplementation.Add(_newItem(incomeCategoryIdentifier, grossSales, ebit, companyRoyaltyAdjustment, royaltyRecouped,
                    incomeType, this));
            }

#if OTHER_VERSION // built from CalculationLogic.LossAllocationAndRoyaltyCalculation.cs
            public IEnumerator<RoyaltyDataPerIncomeCategory> GetEnumerator() => _collectionImplementation.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
#endif

            /// <summary>
            /// SingleOrDefault returns null when no item matches; uniqueness in AddItem keeps it
            /// from finding more than one.
            /// </summary>
            public RoyaltyDataPerIncomeCategory GetItem(RTCLogic.RTCIncomeType incomeType, T incomeCategoryIdentifier) => _collectionImplementation.SingleOrDefault(x => x.IncomeType == incomeType && x.IncomeCategoryIdentifier.Equals(incomeCategoryIdentifier));

            /// <summary>
            /// Clearing leaves parent settings untouched; only the items are dropped.
            /// </summary>
            public void Clear() => _collectionImplementation.Clear();

            public int Count => _collectionImplementation.Count;
        }

        public class IncomeRecognisedSplitInformation
        {
            public IncomeRecognisedSplitInformation(IEnumerable<IncomeRecognisedItem> items)
            {
                // An empty or null sequence is rejected so every split has at least one line. The
                // message carries only the parameter name.
                if (items == null || !items.Any())
                    throw new ArgumentException(nameof(items));

                Items = items.ToList().AsReadOnly();
                // One line per destination, each holding every item for it; grouping order follows
                // first appearance in the items.
                Lines = Items
                        .GroupBy(x => x.Destination)
                        .Select(x => new IncomeRecognisedSplitLine(x.Key, x))
                        .ToList()
                        .AsReadOnly();
            }

            public IReadOnlyList<IncomeRecognisedItem> Items { get; }
            public IReadOnlyList<IncomeRecognisedSplitLine> Lines { get; }
        }

        public class IncomeRecognisedSplitLine
        {
            public IncomeRecognisedSplitLine(IncomeStatementDestination incomeStatementDestination, IEnumerable<IncomeRecognisedItem> lineItems)
            {
                // Lines are never empty, so Value and RebateApportionment always sum at least one
                // item.
                if (lineItems == null || !lineItems.Any())
                    throw new ArgumentException(nameof(lineItems));

                IncomeStatementDestination = incomeStatementDestination;
                LineItems = lineItems.ToList().AsReadOnly();
            }

            public IncomeStatementDestination IncomeStatementDestination { get; }
            public IReadOnlyList<IncomeRecognisedItem> LineItems { get; }
            /// <summary>
            /// Sums are recomputed on each read from the copied read-only list.
            /// </summary>
            public decimal Value => LineItems.Sum(x => x.Value);
            public decimal RebateApportionment => LineItems.Sum(x => x.RebateApportionment);
        }

        public class IncomeRecognisedItem
        {
            public IncomeRecognisedItem(IncomeStatementDestination destination, CompanyIncomeCategory companyIncomeCategory,
                decimal value, decimal rebateApportionment)
            {
                // A missing category maps to id -1 and the name "None" so items without a category
                // can still be grouped and shown.
                if (companyIncomeCategory == null)
                {
                    IncomeCategoryId = -1;
                    IncomeCategoryName = "None";
                }
                else
                {
                    IncomeCategoryId = companyIncomeCategory.CompanyIncomeCategoryID;
                    IncomeCategoryName = companyIncomeCategory.CategoryDescription;
                }

                Destination = destination;
                Value = value;
                RebateApportionment = rebateApportionment;
            }

            public int IncomeCategoryId { get; }
            public string IncomeCategoryName { get; }
            public IncomeStatementDestination Destination { get; }
            public decimal Value { get; }
            public decimal RebateApportionment { get; }
        }

        public class CTCDesignatedEntityData
        {
            public CTCDesignatedEntityData(List<DesignatedEntityCalcAssessableLossIncomeCategoryData> assessableLossIncomeCategoryData,
                CalcHeader targetCalcHeader,
                int targetRtcHeaderId,
                Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>,
                    SortedDictionary<string, SortedDictionary<string, DataRow>>, SortedDictionary<string, DataRow>,
                    List<Workbook>> combinedCtcData)
            {
                AssessableLossIncomeCategoryData = assessableLossIncomeCategoryData;
                TargetCalcHeader = targetCalcHeader;
                TargetRtcHeaderId = targetRtcHeaderId;
                CombinedCtcData = combinedCtcData;
            }

            public List<DesignatedEntityCalcAssessableLossIncomeCategoryData> AssessableLossIncomeCategoryData { get; }
            public CalcHeader TargetCalcHeader { get; }
            public int TargetRtcHeaderId { get; }
            public Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>, SortedDictionary<string, SortedDictionary<string, DataRow>>, SortedDictionary<string, DataRow>, List<Workbook>> CombinedCtcData { get; }
        }

        public class AssessableLossLimitationIncomeCategoryCalculatedData
        {
            public AssessableLossLimitationIncomeCategoryCalculatedData(AssessableLossLimitationCalculator.AssessableLossLimitationIncomeCategoryData originalIncomeCategoryData, AssessableLossLimitationCalculator.AssessableLossLimitationIncomeCategoryData totalIncomeCategoryData)
            {
                // Both records must describe the same income category; the result is the
                // difference between the total and the original values.
                if (originalIncomeCategoryData.IncomeCategoryId != totalIncomeCategoryData.IncomeCategoryId)
                {
                    throw new ArgumentException($"Data appears to refer to two different income categories.");
                }

                RelatedIncomeCategoryId = originalIncomeCategoryData.IncomeCategoryId;
                // Null limitation or allowed values count as zero on either side; the
                // brought-forward amount is not nullable and is subtracted directly. Example:
                // total 500, original null gives 500.
                AssessableLossLimitation = totalIncomeCategoryData.AssessableLossLimitation.GetValueOrDefault() - originalIncomeCategoryData.AssessableLossLimitation.GetValueOrDefault();
                AssessableLossBroughtForward = totalIncomeCategoryData.AssessableLossBroughtForward - originalIncomeCategoryData.AssessableLossBroughtForward;
                AssessableLossAllowed = totalIncomeCategoryData.AssessableLossAllowed.GetValueOrDefault() - originalIncomeCategoryData.AssessableLossAllowed.GetValueOrDefault();
            }

            /// <summary>
            /// Single-record form copies values as they are, with nulls taken as zero.
            /// </summary>
            public AssessableLossLimitationIncomeCategoryCalculatedData(AssessableLossLimitationCalculator.AssessableLossLimitationIncomeCategoryData incomeCategoryData)
            {
                RelatedIncomeCategoryId = incomeCategoryData.IncomeCategoryId;
                AssessableLossLimitation = incomeCategoryData.AssessableLossLimitation.GetValueOrDefault();
                AssessableLossBroughtForward = incomeCategoryData.AssessableLossBroughtForward;
                AssessableLossAllowed = incomeCategoryData.AssessableLossAllowed.GetValueOrDefault();
            }

            public int RelatedIncomeCategoryId { get; }
            public decimal AssessableLossLimitation { get; }
            public decimal AssessableLossBroughtForward { get; }
            public decimal AssessableLossAllowed { get; }
        }

        /// <summary>
        /// Pairs a ratio with a rate; being a struct, it is copied on assignment and its default
        /// has both values zero.
        /// </summary>
        public struct GoldMiningRatioAndRate
        {
            public decimal Ratio { get; }
            public decimal Rate { get; }

            public GoldMiningRatioAndRate(decimal ratio, decimal rate)
            {
                Ratio = ratio;
                Rate = rate;
            }
        }
    }
}
