using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Framework.Model
{
    using Entities;


    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class EnumerableFilter.
    /// </summary>
    public static partial class EnumerableFilter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Filters the income category items.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <param name="companyIncomeCategoryID">
        /// The company income category ID.
        /// </param>
        /// <returns>List{TRCTCItem}.</returns>
        [ExecutionTimeAspect]
        public static List<TRCTCItem> FilterIncomeCategoryColumnItems(
            this IEnumerable<TRCTCItem> items,
            int calculationGroupID,
            int? companyIncomeCategoryID)
        {
            // A null companyIncomeCategoryID selects the rows with no category, which are the
            // total rows. Distinct relies on TRCTCItem equality, which is reference equality
            // unless overridden.
            return
                items.Where(
                    c =>
                    c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID == companyIncomeCategoryID)
                    .Distinct()
                    .ToList();
        }

        /// <summary>
        /// Filters group total.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <returns>Decimal.</returns>
        [ExecutionTimeAspect]
        public static decimal FilterGroupLevelTotal(this IEnumerable<TRCTCItem> items, int calculationGroupID)
        {
            // The items' rows with no income category form the group total; the group total row
            // itself (no calculation item) is left out. An empty match sums to zero.
            return
                items.Where(c => c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID == null && c.CalculationItemID != null).Select(c => c.NewCalculationValue).Sum();
        }

        /// <summary>
        /// Filters group total foreign currency value.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <returns>Decimal.</returns>
        [ExecutionTimeAspect]
        public static decimal FilterGroupLevelFCTotal(this IEnumerable<TRCTCItem> items, int calculationGroupID)
        {
            return
                items.Where(c => c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID == null && c.CalculationItemID != null).Select(c => c.NewFCCalculationValue).Sum();
        }

        /// <summary>
        /// Filters item level total.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item ID.
        /// </param>
        /// <returns>Decimal.</returns>
        [ExecutionTimeAspect]
        public static decimal FilterItemLevelTotal(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // A null calculationItemID also matches rows with no item. This adds the group-level
            // row to the sum.
            return
                items.Where(
                    c =>
                    c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID == null
                    && c.CalculationItemID == calculationItemID).Select(c => c.NewCalculationValue).Sum();
        }

        /// <summary>
        /// Filters item level total for foreign currency value.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item ID.
        /// </param>
        /// <returns>Decimal.</returns>
        [ExecutionTimeAspect]        
        public static decimal FilterItemLevelFCTotal(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            return
                items.Where(
                    c =>
                    c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID == null
                    && c.CalculationItemID == calculationItemID).Select(c => c.NewFCCalculationValue).Sum();
        }

        /// <summary>
        /// Contains fake income category.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <returns>Boolean.</returns>
        [ExecutionTimeAspect]
        public static bool ContainsFakeIncomeCategory(this IEnumerable<CTCItem> items)
        {
            // Only the first row with a non-null category decides the result. A placeholder that
            // appears after another category is never seen.
            var item = items.FirstOrDefault(x => x.CompanyIncomeCategory != null);

            if (item == null)
            {
                return false;
            }
            // -1000 marks the placeholder income category. An empty sequence, or one with no
            // category at all, gives false.
            return item.CompanyIncomeCategory.CompanyIncomeCategoryID == -1000;
        }

        /// <summary>
        /// Filters the item.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="ctcItemID">
        /// The CTC item ID.
        /// </param>
        /// <returns>CTCItem.</returns>
        [ExecutionTimeAspect]
        public static CTCItem FilterItem(this IEnumerable<CTCItem> items, long ctcItemID)
        {
            // Duplicate ids make SingleOrDefault throw. A missing id gives a new empty CTCItem,
            // never null.
            return items.Where(x => x.CTCItemID == ctcItemID).SingleOrDefault() ?? new CTCItem();
        }

        /// <summary>
        /// Filters the CTC item by income category.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="companyIncomeCategoryID">
        /// The company income category ID.
        /// </param>
        /// <returns>CTCItem.</returns>
        [ExecutionTimeAspect]
        public static CTCItem FilterByCompanyIncomeCategory(this IEnumerable<CTCItem> items, int companyIncomeCategoryID)
        {
            // The same rule applies as for lookup by id: two rows with one category throw, and
            // none gives an empty CTCItem.
            return items.Where(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID).SingleOrDefault() ?? new CTCItem();
        }

        /// <summary>
        /// Filters group total item.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <returns>CTCItem.</returns>
        [ExecutionTimeAspect]
        public static CTCItem FilterGroupLevelTotalItem(this IEnumerable<CTCItem> items, int calculationGroupID)
        {
            // Without a placeholder category, every row in the group matches this rule. If the
            // group has more than one row, SingleOrDefault then throws. The rule only holds when
            // the placeholder is present.
            Func<CTCItem, bool> getSingleBasic =
                x => x.CalculationGroup.CalculationGroupID == calculationGroupID;

            // The placeholder test looks only at the first row in the whole sequence that has a
            // category, not at rows in this group. A group's rule can therefore change with rows
            // from other groups.
            if (!items.ContainsFakeIncomeCategory())
            {
                // Without the placeholder, the total row is the one with no calculation item and
                // no income category. A second matching row makes SingleOrDefault throw instead of
                // picking one.
                getSingleBasic = x => x.CalculationItemID == null
                    && x.CompanyIncomeCategoryID == null
                    && x.CalculationGroup.CalculationGroupID == calculationGroupID;
            }

            // When nothing matches, a new empty CTCItem comes back instead of null, so callers
            // must not read null as not found. The same holds for the other row lookups.
            return items.SingleOrDefault(getSingleBasic) ?? new CTCItem();
        }

        /// <summary>
        /// Filters item level total item.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        /// <param name="calculationGroupID">
        /// The calculation group ID.
        /// </param>
        /// <param name="calculationItemID">
        /// The calculation item ID.
        /// </param>
        /// <returns>CTCItem.</returns>
        [ExecutionTimeAspect]
        public static CTCItem FilterItemLevelTotalItem(
            this IEnumerable<CTCItem> items,
            int calculationGroupID,
            long? calculationItemID)
        {
            // With the placeholder, the income category is not checked, so the item's category
            // rows also match. More than one match throws.
            Func<CTCItem, bool> getSingleBasic =
                x => x.CalculationGroup.CalculationGroupID == calculationGroupID
                     && x.CalculationItemID == calculationItemID;

            if (!items.ContainsFakeIncomeCategory())
            {
                // A null calculationItemID matches rows with no item, so this can select the group
                // total row.
                getSingleBasic = x => x.CalculationItemID == calculationItemID
                     && x.CompanyIncomeCategoryID == null
                     && x.CalculationGroup.CalculationGroupID == calculationGroupID;
            }

            return items.SingleOrDefault(getSingleBasic) ?? new CTCItem();
        }
        #endregion
    }
}
