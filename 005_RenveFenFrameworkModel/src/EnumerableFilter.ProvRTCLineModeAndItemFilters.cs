/*
 * Looks up ProvRTCLineMode and ProvRTCItem entities in in-memory collections, each method applying
 * a single LINQ Where filter. Methods that return one entity fall back to a new empty instance
 * when nothing matches, so callers never get null and must tell a miss from a hit by its fields.
 * Methods that return lists apply Distinct, which uses the entities' own equality, and then build
 * a new List.
 */
#region Generated to help add Audit
#pragma warning disable
using System.Runtime.CompilerServices;
using RenveFen.Tracer.Serilog.Adapters;
#endregion

using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Takes the first match in sequence order and ignores later items with the same type and
        /// group, so the result depends on input order.
        /// </summary>
        public static ProvRTCLineMode FilterItemByTypeAndCalculationGroup(this IEnumerable<ProvRTCLineMode> items, int provEstimationTypeID, int calculationGroupID)
        {
            return items.Where(i => i.ProvEstimationTypeID == provEstimationTypeID && i.CalculationGroupID == calculationGroupID).FirstOrDefault() ?? new ProvRTCLineMode();
        }

        /// <summary>
        /// Items of any estimation type can match, so when one calculation item appears under
        /// several types, whichever comes first wins.
        /// </summary>
        public static ProvRTCLineMode FilterItemByCalculationItem(this IEnumerable<ProvRTCLineMode> items, long calculationItemID)
        {
            return items.Where(i => i.CalculationItemID == calculationItemID).FirstOrDefault() ?? new ProvRTCLineMode();
        }

        public static ProvRTCLineMode FilterItemByTypeAndCalculationItem(this IEnumerable<ProvRTCLineMode> items, int provEstimationTypeID, long calculationItemID)
        {
            return items.Where(i => i.ProvEstimationTypeID == provEstimationTypeID && i.CalculationItemID == calculationItemID).FirstOrDefault() ?? new ProvRTCLineMode();
        }

        public static List<ProvRTCLineMode> FilterAllItemsInGroup(this IEnumerable<ProvRTCLineMode> items, int calculationGroupID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID).Distinct().ToList();
        }

        /// <summary>
        /// SingleOrDefault throws InvalidOperationException when two or more items share the ID,
        /// unlike the FirstOrDefault lookups above.
        /// </summary>
        public static ProvRTCItem FilterItem(this IEnumerable<ProvRTCItem> items, long provRTCItemID)
        {
            return items.Where(i => i.ProvRTCItemID == provRTCItemID).SingleOrDefault() ?? new ProvRTCItem();
        }

        public static List<ProvRTCItem> FilterItemsByEstimationType(this IEnumerable<ProvRTCItem> items, int provEstimationTypeID)
        {
            return items.Where(i => i.ProvEstimationTypeID == provEstimationTypeID).Distinct().ToList();
        }

        /// <summary>
        /// Distinct runs before SingleOrDefault, so duplicates that are equal under the entity's
        /// equality collapse and only truly distinct matches throw. The nullable parameters use
        /// lifted equality, so a null argument matches only items whose value is also null.
        /// </summary>
        public static ProvRTCItem FilterDetailItem(this IEnumerable<ProvRTCItem> items, int companyID, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
        {
            return items.Where(i => i.IsGroupLevelIncomeCategory == false && i.HasDetails == false && i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID && i.CompanyID == companyID && i.CompanyIncomeCategoryID == companyIncomeCategoryID).Distinct().SingleOrDefault() ?? new ProvRTCItem();
        }

        public static List<ProvRTCItem> FilterGroupLevelIncomeCategoryRowItems(this IEnumerable<ProvRTCItem> items, int companyID, int calculationGroupID)
        {
            // Rows with a null CompanyIncomeCategoryID are excluded. The AllCompanies variant
            // below applies the same conditions without the company check.
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.IsGroupLevelIncomeCategory && i.HasDetails == false && i.CompanyIncomeCategoryID != null && i.CompanyID == companyID).Distinct().ToList();
        }

        public static List<ProvRTCItem> FilterGroupLevelIncomeCategoryRowItemsAllCompanies(this IEnumerable<ProvRTCItem> items, int calculationGroupID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.IsGroupLevelIncomeCategory && i.HasDetails == false && i.CompanyIncomeCategoryID != null).Distinct().ToList();
        }
                
        /// <summary>
        /// Unlike FilterDetailItem, this requires IsGroupLevelIncomeCategory to be true and does
        /// not compare CalculationItemID.
        /// </summary>
        public static ProvRTCItem FilterGroupLevelIncomeCategoryItem(this IEnumerable<ProvRTCItem> items, int companyID, int calculationGroupID, int? companyIncomeCategoryID)
        {
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.IsGroupLevelIncomeCategory && i.CompanyIncomeCategoryID == companyIncomeCategoryID && i.CompanyID == companyID && i.HasDetails == false).Distinct().SingleOrDefault() ?? new ProvRTCItem();
        }
    }
}
