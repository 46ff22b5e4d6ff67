/*
 * Extension methods that pick ProvRTCItem rows out of a sequence by calculation group and,
 * optionally, company, income category or calculation item. A row's level is set by which of its
 * RTL and RTC group and item IDs are null. The list filters drop duplicate rows with Distinct
 * before materialising. The total filters sum CalculationValue or ProvCalculationValue without
 * Distinct, so a duplicated row counts twice. FilterItem looks up one RTLItem by ID.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static List<Entities.ProvRTCItem> FilterGroupLevelIncomeCategoryColumnItems(this IEnumerable<Entities.ProvRTCItem> items, int companyID, int calculationGroupID, int? companyIncomeCategoryID)
        {            
            // The cast makes the comparison lifted, so a null companyIncomeCategoryID matches only
            // rows whose category is also null. When RTLIncomeCategoryID is a plain int, a null
            // argument matches no row.
            return items.Where(c =>
                c.CompanyID == companyID &&
                c.CalculationGroupID == calculationGroupID &&
                (int?)c.RTLIncomeCategoryID == companyIncomeCategoryID &&
                c.RTLGroupID == null && c.RTLItemID == null
                ).Distinct().ToList();
        }
        
        public static List<Entities.ProvRTCItem> FilterItemLevelIncomeCategoryRowItems(this IEnumerable<Entities.ProvRTCItem> items, int companyID, int calculationGroupID, long calculationItemID)
        {
            return items.Where(c =>
                c.CompanyID == companyID &&
                c.CalculationGroupID == calculationGroupID && 
                c.CalculationItemID == calculationItemID
                ).Distinct().ToList();
        }

        /// <summary>
        /// Same as the per-company version but with no CompanyID test, so rows from every company
        /// in the group and item are returned together.
        /// </summary>
        public static List<Entities.ProvRTCItem> FilterItemLevelIncomeCategoryRowItemsAllCompanies(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID, long calculationItemID)
        {
            return items.Where(c =>
                c.CalculationGroupID == calculationGroupID &&
                c.CalculationItemID == calculationItemID
                ).Distinct().ToList();
        }

        public static List<Entities.ProvRTCItem> FilterGroupLevelRow(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID)
        {
            return items.Where(c =>
                c.CalculationGroupID == calculationGroupID && 
                c.RTLGroupID == null && c.RTLItemID == null && 
                c.RTCGroupID == null && c.RTCItemID == null
                ).Distinct().ToList();
        }

        /// <summary>
        /// A null calculationItemID matches rows whose RTCItemID is null, which takes in the
        /// group-level rows and any RTL-level rows beside them.
        /// </summary>
        public static List<Entities.ProvRTCItem> FilterItemLevelRow(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            return items.Where(c =>
                c.CalculationGroupID == calculationGroupID && 
                c.RTCGroupID == null && c.RTCItemID == calculationItemID
                ).Distinct().ToList();

        }

        /// <summary>
        /// Uses the same predicate as FilterGroupLevelRow. An empty match sums to 0.
        /// </summary>
        public static decimal FilterGroupLevelTotal(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID)
        {
            return items.Where(c =>
                c.CalculationGroupID == calculationGroupID && 
                c.RTLGroupID == null && c.RTLItemID == null && 
                c.RTCGroupID == null && c.RTCItemID == null
                ).Select(c => c.CalculationValue).Sum();
        }

        /// <summary>
        /// Same selection as FilterGroupLevelTotal, but it adds up the provisional value instead.
        /// </summary>
        public static decimal FilterGroupLevelProvTotal(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID)
        {
            return items.Where(c => 
                c.CalculationGroupID == calculationGroupID && 
                c.RTLGroupID == null && c.RTLItemID == null && 
                c.RTCGroupID == null && c.RTCItemID == null
                ).Select(c => c.ProvCalculationValue).Sum();
        }

        public static decimal FilterItemLevelTotal(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            return items.Where(c => 
                c.CalculationGroupID == calculationGroupID &&
                c.RTCGroupID == null && c.RTCItemID == calculationItemID
                ).Select(c => c.CalculationValue).Sum();

        }

        public static decimal FilterItemLevelProvTotal(this IEnumerable<Entities.ProvRTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            return items.Where(c =>
                c.CalculationGroupID == calculationGroupID &&
                c.RTCGroupID == null && c.RTCItemID == calculationItemID
                ).Select(c => c.ProvCalculationValue).Sum();

        }

        public static Entities.RTLItem FilterItem(this IEnumerable<Entities.RTLItem> items, long rtlItemID)
        {
            // SingleOrDefault throws if two rows share the ID. No match gives a new, empty RTLItem
            // rather than null.
            return items.Where(d => d.RTLItemID == rtlItemID).SingleOrDefault() ?? new Entities.RTLItem();
        }
    }
}
