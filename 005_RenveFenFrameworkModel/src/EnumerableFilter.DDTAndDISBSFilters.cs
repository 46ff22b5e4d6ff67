/*
 * Extension methods that pick entries out of in-memory collections of calculation, DDT and DISBS
 * entities by their ID fields. The two CTC methods add up a value over matching top-level rows.
 * Single-item lookups return a new empty entity instead of null when nothing matches, and list
 * filters remove duplicates and return a materialized list. The methods hold no state and can be
 * called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static decimal FilterItemLevelTotal(this IEnumerable<CTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // Only rows with ItemLevel 1 count; with a null calculationItemID, only rows whose own
            // item ID is also null match.
            var filteredList = items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.ItemLevel == 1);
            // When ContainsFakeIncomeCategory returns false, rows lacking an income category are
            // excluded. For example, level-1 values 10, 20 and 30 where the 30 row has no category
            // give 30.
            if (!ContainsFakeIncomeCategory(items))
            {
                filteredList = filteredList.Where(c => c.CompanyIncomeCategoryID.HasValue);
            }
            // Sum over an empty sequence yields 0, so no match gives 0 rather than an error.
            return filteredList.Select(ctcItem => ctcItem.CalculationValue).Sum();
        }

        /// <summary>
        /// Same filtering as FilterItemLevelTotal, but it sums FCCalculationValue instead of
        /// CalculationValue.
        /// </summary>
        public static decimal FilterItemLevelFCTotal(this IEnumerable<CTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            var filteredList = items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.ItemLevel == 1);
            if (!ContainsFakeIncomeCategory(items))
            {
                filteredList = filteredList.Where(c => c.CompanyIncomeCategoryID.HasValue);
            }
            return filteredList.Select(ctcItem => ctcItem.FCCalculationValue).Sum();
        }

        public static DDTItem FilterItem(this IEnumerable<DDTItem> items, long ddtItemID)
        {
            // SingleOrDefault throws if two items share the ID; no match gives a fresh DDTItem, so
            // callers never receive null.
            return items.Where(d => d.DDTItemID == ddtItemID).SingleOrDefault() ?? new DDTItem();
        }

        public static DDTItem FilterByCalculationGroupAndItem(this IEnumerable<DDTItem> items, int calculationGroupID, long calculationItemID)
        {
            return items.Where(d => d.CalculationGroupID == calculationGroupID && d.CalculationItemID == calculationItemID).SingleOrDefault() ?? new DDTItem();
        }


        public static List<DDTMapping> FilterByDDTItem(this IEnumerable<DDTMapping> items, long ddtItemID)
        {
            // Distinct uses the type's default equality, and ToList snapshots the result so later
            // changes to the source are not reflected.
            return items.Where(d => d.DDTItemID == ddtItemID).Distinct().ToList();
        }

        public static DISBSItem FilterItem(this IEnumerable<DISBSItem> items, long disbsItemID)
        {
            return items.Where(d => d.DISBSItemID == disbsItemID).SingleOrDefault() ?? new DISBSItem();
        }

        public static List<DISBSItem> FilterByCalculationGroup(this IEnumerable<DISBSItem> items, int calculationGroupID)
        {
            return items.Where(d => d.CalculationGroupID == calculationGroupID).Distinct().ToList();
        }

        public static DISBSItem FilterByCalculationGroupAndItem(this IEnumerable<DISBSItem> items, int calculationGroupID, long calculationItemID)
        {
            return items.Where(d => d.CalculationGroupID == calculationGroupID && d.CalculationItemID == calculationItemID).SingleOrDefault() ?? new DISBSItem();
        }

        public static List<DISBSMapping> FilterByDISBSItem(this IEnumerable<DISBSMapping> items, long disbsItemID)
        {
            return items.Where(d => d.DISBSItemID == disbsItemID).Distinct().ToList();
        }

        public static DISBSMapping FilterByCTCItem(this IEnumerable<DISBSMapping> items, long ctcItemID)
        {
            // FirstOrDefault tolerates several mappings for one CTC item and takes the first in
            // source order.
            return items.Where(d => d.CTCItemID == ctcItemID).FirstOrDefault() ?? new DISBSMapping();
        }

        public static List<DISBSSplitMapping> FilterByDISBSSplitMappingItem(this IEnumerable<DISBSSplitMapping> items, int disbsSplitMappingItemID)
        {
            return items.Where(d => d.DISBSSplitMappingItemID == disbsSplitMappingItemID).Distinct().ToList();
        }
    }
}
