/*
 * Extension methods that narrow in-memory sequences of GLR mappings, CTL headers and CTL items by
 * their IDs, returning a list, a single match or a decimal total. The single-match lookups use
 * SingleOrDefault and fall back to a newly constructed entity, so callers get a non-null object
 * when nothing matches but an exception when several do. The history helpers list the distinct tax
 * years present and order one group's items by tax-year end date.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static List<GLRMapping> FilterByGLRItem(this IEnumerable<GLRMapping> items, long glrItemID)
        {
            // Distinct relies on GLRMapping's own equality, so duplicates are removed only as far
            // as that equality defines them.
            return items.Where(i => i.GLRItemID == glrItemID).Distinct().ToList();
        }

        public static CTLHeader FilterItem(this IEnumerable<CTLHeader> items, int taxPeriodID)
        {
            // An empty CTLHeader stands in for a missing period, while two headers sharing the
            // TaxPeriodID throw InvalidOperationException.
            return items.Where(i => i.TaxPeriodID == taxPeriodID).SingleOrDefault() ?? new CTLHeader();
        }

        public static CTLItem FilterItem(this IEnumerable<CTLItem> items, long itlItemID)
        {
            return items.Where(i => i.CTLItemID == itlItemID).SingleOrDefault() ?? new CTLItem();
        }

        public static CTLItem FilterByGroupAndTaxYear(this IEnumerable<CTLItem> items, int  calculationGroupID, int taxYearID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID).SingleOrDefault() ?? new CTLItem();
        }

        public static CTLItem FilterByGroupTaxYearAndCalculationItem(this IEnumerable<CTLItem> items,
                                                                     int calculationGroupID,
                                                                     int taxYearID,
                                                                     long? calculationItemID)
        {
            // Lifted equality on the nullable ID means passing null matches only items whose
            // CalculationItemID is also null.
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID && i.CalculationItemID == calculationItemID).SingleOrDefault() ?? new CTLItem();
        }

        public static decimal FilterCTLItemTotal(this IEnumerable<CTLItem> items, int calculationGroupID, long? calculationItemID)
        {
            // Summing no matches yields 0, so an unknown group looks the same as items whose
            // values cancel, such as 5 and -5.
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID).Select(i => i.Value).Sum();
        }

        public static decimal FilterFCCTLItemTotal(this IEnumerable<CTLItem> items, int calculationGroupID, long? calculationItemID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID).Select(i => i.FCValue).Sum();
        }

        public static decimal FilterClosingBalance(this IEnumerable<CTLItem> items)
        {
            // Every item passed in is added with no filtering, so the caller decides which items
            // make up the balance.
            return items.Select(i => i.Value).Sum();
        }

        public static decimal FilterFCClosingBalance(this IEnumerable<CTLItem> items)
        {
            return items.Select(i => i.FCValue).Sum();
        }

        public static List<int> FilterHistoryRange(this IEnumerable<CTLItem> items)
        {
            return items.Select(i => i.TaxYearID).Distinct().ToList();
        }

        public static List<CTLItem> FilterHistoryByGroup(this IEnumerable<CTLItem> items, IEnumerable<TaxYear> itlTaxYears, int calculationGroupID)
        {
            // The inner join drops items whose TaxYearID has no TaxYear. If a TaxYearID repeats in
            // itlTaxYears, an item is paired more than once, and Distinct removes those repeats
            // only as far as CTLItem's equality recognises them.
            return items.Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i, y) => new { i, y })
                        .Where(a => a.i.CalculationGroupID == calculationGroupID)
                        .OrderByDescending(a => a.y.EndDate)
                        .Select(a => a.i)
                        .Distinct()
                        .ToList();
        }
    }
}
