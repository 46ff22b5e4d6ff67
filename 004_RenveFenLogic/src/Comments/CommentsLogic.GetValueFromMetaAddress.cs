/*
 * Turns a comment item's MetaAddress into a decimal value, read from either RTL or CTL data for
 * the item's own tax period. Both methods run the same chain of checks: "CrossTotal" is handed to
 * a filter helper, the "PPTotal|" and "GrandColTotal|" prefixes sum one year's items,
 * "GrandCrossTotal" sums every year found, and an empty address reads a single item by ID. Any
 * other address yields null.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        public async static Task<decimal?> GetValueFromMetaAddress(TaxPeriod thisPeriod, CalcHeader thisCalcHeader, TaxYear thisYear, ModelDataSource db, DetailedCommentItemViewModel item, bool isRefined, RTCHeader rtcHeader)
        {
            // A "CrossTotal" address with a null CalculationGroupID matches no later branch and
            // falls through to return null.
            if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID != null)
            {
                // The header is found by item.TaxPeriodID, not by the thisPeriod argument.
                var altRTLHeader = await db.RTLHeader.FirstOrDefaultAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var rtlItems = DatabaseSelector.SelectRTLItems(db, altRTLHeader.RTLHeaderID);

                return rtlItems.FilterRTLItemTotal(item.CalculationGroupID.Value, item.CalculationItemID);
            }
            else if (item.MetaAddress.StartsWith("PPTotal|"))
            {
                // The year ID is the text left after removing the prefix, so "PPTotal|12" gives
                // 12; text that is not numeric makes Convert.ToInt32 throw a FormatException.
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", ""));
                // FirstAsync throws InvalidOperationException when the period has no header.
                var altRTLHeader = await db.RTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var rtlItems = DatabaseSelector.SelectRTLItems(db, altRTLHeader.RTLHeaderID);

                // A year with no matching items sums to 0 rather than null.
                return rtlItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);

            }
            else if (item.MetaAddress.StartsWith("GrandColTotal|"))
            {
                // This produces the same sum as the "PPTotal|" branch; only the prefix differs.
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("GrandColTotal|", ""));
                var altRTLHeader = await db.RTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var rtlItems = DatabaseSelector.SelectRTLItems(db, altRTLHeader.RTLHeaderID);

                return rtlItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);

            }
            else if (item.MetaAddress == "GrandCrossTotal")
            {
                var rtlHeader = await db.RTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);

                // The distinct year IDs are read straight from the RTLItem table for this header,
                // not through SelectRTLItems.
                var listYearIDs = await db.RTLItem.Where(x => x.RTLHeaderID == rtlHeader.RTLHeaderID).Select(y => y.TaxYearID).Distinct().ToListAsync();
                // Each year's items are summed and then added together, so years 3 and 5 give
                // sum(year 3) + sum(year 5); an empty year list gives 0.
                return listYearIDs.Sum(yearID =>
                {
                    var rtlItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);

                    return rtlItems.Where(x => x.TaxYearID == yearID).Sum(y => y.Value);
                });
            }
            else if (item.MetaAddress.Length == 0)
            {
                // An empty address means item.ItemID is an RTLItemID; if no such row exists,
                // control falls through to return null.
                var thisRTLItem = await db.RTLItem.FirstOrDefaultAsync(x => x.RTLItemID == item.ItemID);

                if (thisRTLItem != null)
                    return thisRTLItem.Value;
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetValueFromMetaAddress branch for branch, but reads CTLHeader and CTLItem rows
        /// and uses the CTL filter helper for cross totals.
        /// </summary>
        public async  static Task<decimal?> GetValueFromCTLMetaAddress(TaxPeriod thisPeriod, CalcHeader thisCalcHeader, TaxYear thisYear, ModelDataSource db, DetailedCommentItemViewModel item, bool isRefined, CTLHeader ctlHeader)
        {
            if (item.MetaAddress == "CrossTotal" && item.CalculationGroupID != null)
            {
                var thisItlHeader = await db.CTLHeader.FirstOrDefaultAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var ctlItems = DatabaseSelector.SelectCTLItems(db, thisItlHeader.CTLHeaderID);

                return ctlItems.FilterCTLItemTotal(item.CalculationGroupID.Value, item.CalculationItemID);
            }
            else if (item.MetaAddress.StartsWith("PPTotal|"))
            {
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("PPTotal|", ""));
                // As in the RTL version, FirstAsync throws when the period has no CTL header.
                var thisItlHeader = await db.CTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var ctlItems = DatabaseSelector.SelectCTLItems(db, thisItlHeader.CTLHeaderID);

                return ctlItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);

            }
            else if (item.MetaAddress.StartsWith("GrandColTotal|"))
            {
                var yearColumn = Convert.ToInt32(item.MetaAddress.Replace("GrandColTotal|", ""));
                var thisItlHeader = await db.CTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);
                var ctlItems = DatabaseSelector.SelectCTLItems(db, thisItlHeader.CTLHeaderID);

                return ctlItems.Where(x => x.TaxYearID == yearColumn).Sum(y => y.Value);

            }
            else if (item.MetaAddress == "GrandCrossTotal")
            {
                var itlHeader = await db.CTLHeader.FirstAsync(x => x.TaxPeriodID == item.TaxPeriodID);

                // The year list comes directly from CTLItem, while the summed values come from
                // SelectCTLItems, which is re-run once for each year.
                var listYearIDs = await db.CTLItem.Where(x => x.CTLHeaderID == itlHeader.CTLHeaderID).Select(y => y.TaxYearID).Distinct().ToListAsync();
                return listYearIDs.Sum(yearID =>
                {
                    var ctlItems = DatabaseSelector.SelectCTLItems(db, itlHeader.CTLHeaderID);

                    return ctlItems.Where(x => x.TaxYearID == yearID).Sum(y => y.Value);
                });
            }
            else if (item.MetaAddress.Length == 0)
            {
                // An empty address treats item.ItemID as a CTLItemID.
                var thisCTLItem = await db.CTLItem.FirstOrDefaultAsync(x => x.CTLItemID == item.ItemID);

                if (thisCTLItem != null)
                    return thisCTLItem.Value;
            }
            return null;
        }
    }
}
