/*
 * Works out a decimal value for a comment store item from the RTC records of the item's tax
 * period, picking one of three ways by the form of its MetaAddress. "CrossTotal|" addresses with a
 * calculation group add up CalculationValue over the company's income categories. "CrossTotal>"
 * addresses read one named field from the RTC header. An empty address looks up a single RTC item
 * by the item's ItemID. Each query is awaited in turn on the given context.
 */
using System;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        /// <summary>
        /// The result is null when no single RTC item is found or the address fits no branch. An
        /// unknown "CrossTotal&gt;" name gives 0 instead.
        /// </summary>
        public static async Task<decimal?> GetNumberFromCommentStoreItem(CommentStoreItems item, ApplicationDbContext db)
        {
            // METHOD 1
            // CALC GROUP: CROSSTOTAL & METAADDRESS "CrossTotal|*"
            // Get RTC for current Tax Period to get sum of "CalculationValue" for current Tax Year
            if (item.MetaAddress.StartsWith("CrossTotal|") && item.CalculationGroupID != null)
            {
                // The text after the first '|' must be exactly "Refined": "CrossTotal|Refined"
                // gives true, while "CrossTotal|Unrefined" or any other text gives false.
                var isRefined = item.MetaAddress.Split('|')[1] == "Refined";
                // The calc header, period, year and RTC header are chained. The year supplies the
                // company, and the RTC header is reached through the calc header.
                var thisCalcHeader = await db.CalcHeader.FirstOrDefaultAsync(x => x.TaxPeriodId == item.TaxPeriodID);
                var thisPeriod = await db.TaxPeriod.FirstOrDefaultAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var thisYear = await db.TaxYear.FirstOrDefaultAsync(x => x.TaxYearID == thisPeriod.TaxYearID);

                var rtcHeader = await db.RTCHeader.FirstOrDefaultAsync(x => x.CalcHeaderID == thisCalcHeader.Id);

                // The cast to bool? means categories whose IsRefined is null match neither flag.
                var incomeCategories = await db.CompanyIncomeCategory
                    .Where(
                    x =>
                    x.CompanyID == thisYear.CompanyID
                    && x.IsRefined == (bool?)isRefined
                    ).ToListAsync();

                decimal payableTotal = 0;
                // Runs one query per category, and a category without a matching RTC item adds
                // nothing. For example, values 100 and 50 plus one missing item give 150, and no
                // categories at all give 0.
                foreach (var _incomeCat in incomeCategories)
                {
                    var rtcItem = await db.RTCItem.FirstOrDefaultAsync(
                            y =>
                            y.RTCHeaderID == rtcHeader.RTCHeaderID
                            && y.CalculationGroupID == item.CalculationGroupID
                            && y.CalculationItemID == item.CalculationItemID
                            && y.CompanyIncomeCategoryID == (int?)_incomeCat.CompanyIncomeCategoryID);
                    if (rtcItem != null)
                    {
                        payableTotal += rtcItem.CalculationValue;
                    }
                }
                return payableTotal;
            }
            // METHOD 2
            // CALC GROUP: CROSSTOTAL & METAADDRESS "CrossTotal>*"
            // Get RTC for current Tax Period to get current value of "RoyaltyPctExclMinRefined"
            else if (item.MetaAddress.StartsWith("CrossTotal>"))
            {
                // FirstAsync throws when nothing matches, unlike the FirstOrDefaultAsync calls in
                // the branch above.
                var thisCalcHeader = await db.CalcHeader.FirstAsync(x => x.TaxPeriodId == item.TaxPeriodID);
                var rtcHeader = await db.RTCHeader.FirstAsync(x => x.CalcHeaderID == thisCalcHeader.Id);

                // "CrossTotal>RoyaltyPctRefined" gives "RoyaltyPctRefined".
                var address = item.MetaAddress.Split('>')[1];
                decimal returnDecimal = 0;
                switch (address)
                {
                    case "RoyaltyPctExclMinRefined":
                        returnDecimal = rtcHeader.RoyaltyPctExclMinRefined;
                        break;
                    case "RoyaltyPctExclMinUnrefined":
                        returnDecimal = rtcHeader.RoyaltyPctExclMinUnrefined;
                        break;
                    case "RoyaltyPctRefined":
                        returnDecimal = rtcHeader.RoyaltyPctRefined;
                        break;
                    case "RoyaltyPctUnrefined":
                        returnDecimal = rtcHeader.RoyaltyPctUnrefined;
                        break;
                    case "TransitionalCreditRefined":
                        returnDecimal = rtcHeader.TransitionalCreditRefined;
                        break;
                    case "TransitionalCreditUnrefined":
                        returnDecimal = rtcHeader.TransitionalCreditUnrefined;
                        break;
                    default:
                        break;
                }
                return returnDecimal;
            }
            // METHOD 3
            // CALC GROUP: ANY
            // Get RTC for current Tax Period to get a valie of "CalculationValue" from current item
            else if (String.IsNullOrEmpty(item.MetaAddress))
            {
                // ItemID is compared against RTCItemID as a nullable long.
                var value = await db.RTCItem.FirstOrDefaultAsync(
                    x =>
                    x.RTCItemID == (Int64?)item.ItemID
                    );

                if(value != null)
                {
                    return value.CalculationValue;
                }
                else
                {
                    return null;
                }                
            }

            // Reached by a "CrossTotal|" address without a CalculationGroupID and by any other
            // non-empty address.
            return null;
        }
    }
}
