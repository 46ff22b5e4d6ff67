/*
 * Extension methods that narrow CTLOB and RTLOB entity collections by company, calculation group,
 * tax year or calculation item. The list filters return ordered results, the single-item lookups
 * return an empty entity instead of null, and the decimal methods total Value over the matching
 * RTLOB items.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Returns each TaxYearID once, in the order it is first seen; empty input gives an empty
        /// list.
        /// </summary>
        public static List<int> FilterHistoryRange(this IEnumerable<CTLOBItem> items)
        {
            return
                items
                .Select(i => i.TaxYearID)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The inner join drops items whose TaxYearID has no match in itlTaxYears. Results come
        /// newest EndDate first, and Distinct keeps that order while removing repeats, such as when
        /// one tax year ID appears twice in itlTaxYears.
        /// </summary>
        public static List<CTLOBItem> FilterHistoryByGroup(this IEnumerable<CTLOBItem> items, IEnumerable<Entities.TaxYear> itlTaxYears, int calculationGroupID)
        {
            return
                items
                .Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i, y) => new { i, y })
                .Where(a => a.i.CalculationGroupID == calculationGroupID)
                .OrderByDescending(a => a.y.EndDate)
                .Select(a => a.i)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Works like FilterHistoryByGroup, with an extra match on CalculationItemID.
        /// </summary>
        public static List<CTLOBItem> FilterHistoryByGroupAndItem(this IEnumerable<CTLOBItem> items, IEnumerable<Entities.TaxYear> itlTaxYears, int calculationGroupID, long calculationItemID)
        {
            return
                items
                .Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i, y) => new { i, y })
                .Where(a => a.i.CalculationGroupID == calculationGroupID)
                .Where(a => a.i.CalculationItemID == calculationItemID)
                .OrderByDescending(a => a.y.EndDate)
                .Select(a => a.i)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// SingleOrDefault throws if more than one header has this company ID. No match yields a
        /// new CTLOBHeader, so callers never receive null.
        /// </summary>
        public static CTLOBHeader FilterByCompany(this IEnumerable<CTLOBHeader> items, int companyID)
        {
            var result =
                items
                .Where(i => i.CompanyID == companyID)
                .SingleOrDefault();

            return result ?? new CTLOBHeader();
        }

        public static RTLOBItem FilterItem(this IEnumerable<RTLOBItem> items, long rtlobItemID)
        {
            var result =
                items
                .Where(i => i.RTLOBItemID == rtlobItemID)
                .SingleOrDefault();

            return result ?? new RTLOBItem();
        }

        /// <summary>
        /// Group and tax year together must identify at most one item, or SingleOrDefault throws.
        /// </summary>
        public static RTLOBItem FilterByGroupAndTaxYear(this IEnumerable<RTLOBItem> items, int calculationGroupID, int taxYearID)
        {
            var result =
                items
                .Where(i => i.CalculationGroupID == calculationGroupID)
                .Where(i => i.TaxYearID == taxYearID)
                .SingleOrDefault();

            return result ?? new RTLOBItem();
        }

        /// <summary>
        /// Under lifted nullable equality, a null calculationItemID matches only items whose
        /// CalculationItemID is also null.
        /// </summary>
        public static RTLOBItem FilterByGroupTaxYearAndCalculationItem(this IEnumerable<RTLOBItem> items, int calculationGroupID, int taxYearID, long? calculationItemID)
        {
            var result =
                items
                .Where(i => i.CalculationGroupID == calculationGroupID)
                .Where(i => i.TaxYearID == taxYearID)
                .Where(i => i.CalculationItemID == calculationItemID)
                .SingleOrDefault();

            return result ?? new RTLOBItem();
        }

        /// <summary>
        /// Sums Value over items matching both keys. The nullable item ID compares as in the method
        /// above, and no match gives 0.
        /// </summary>
        public static decimal FilterRTLOBItemTotal(this IEnumerable<RTLOBItem> items, int calculationGroupID, long? calculationItemID)
        {
            return items
                .Where(i => i.CalculationGroupID == calculationGroupID)
                .Where(i => i.CalculationItemID == calculationItemID)
                .Select(i => i.Value)
                .Sum();
        }

        /// <summary>
        /// Totals Value across every given item with no filtering. An empty sequence gives 0.
        /// </summary>
        public static decimal FilterClosingBalance(this IEnumerable<RTLOBItem> items)
        {
            return items
                .Select(i => i.Value)
                .Sum();
        }
    }
}
