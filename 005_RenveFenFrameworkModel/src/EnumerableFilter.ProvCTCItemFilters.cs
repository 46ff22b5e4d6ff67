using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        #region Clean Distincts

        /// <summary>
        /// Distinct relies on ProvCTCItem's equality, so duplicates are removed only as far as that
        /// equality treats them as equal.
        /// </summary>
        public static List<ProvCTCItem> FilterItemsByCompany(
            this IEnumerable<ProvCTCItem> items, int companyID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID)
                .Distinct()
                .ToList();
            return result;
        }

        #region Summary Level CTC Item Handling
#if NOT_YET_COMPILING // FilterGroupLevelTotalItemNoCompany: 'ProvCTCItem' has no 'CalculationItemDisplayLevelID'
        public static ProvCTCItem FilterGroupLevelTotalItemNoCompany(
           this IEnumerable<ProvCTCItem> items, int calculationGroupID)
        {
            // SingleOrDefault throws if more than one distinct total line (display level 1) exists
            // for the group across all companies; otherwise an empty item stands in for a missing
            // one.
            var result = items
                .Where(h => h.CalculationGroupID == calculationGroupID && h.CalculationItemDisplayLevelID == 1)
                .Distinct()
                 .ToList()
                .SingleOrDefault() ?? new ProvCTCItem();
            return result;
        }
#endif
#if NOT_YET_COMPILING // FilterGroupLevelTotalItem: 'ProvCTCItem' has no 'CalculationItemDisplayLevelID'
        /// <summary>
        /// Throws InvalidOperationException when more than one distinct line matches; no match
        /// yields a new empty ProvCTCItem, so callers never receive null.
        /// </summary>
        public static ProvCTCItem FilterGroupLevelTotalItem(
            this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                    && h.CalculationGroupID == calculationGroupID
                    && h.CalculationItemDisplayLevelID == 1)
                .Distinct()
                .SingleOrDefault() ?? new ProvCTCItem();
            return result;
        }
#endif

#if NOT_YET_COMPILING // FilterGroupLevelIncomeCategoryRowItems: 'ProvCTCItem' has no 'CompanyIncomeCategoryIDColumn' (exists nowhere; nothing calls this overload)
        /// <summary>
        /// Row lines have CalculationColumnID of zero or more and a non-null column category.
        /// SummaryLevelCalculationInSumID of -1 marks group-level lines.
        /// </summary>
        public static List<ProvCTCItem> FilterGroupLevelIncomeCategoryRowItems(
            this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                            && h.CalculationGroupID == calculationGroupID
                            && h.SummaryLevelCalculationInSumID == -1
                            && h.CalculationColumnID > -1
                            && h.CompanyIncomeCategoryIDColumn != null)
                .Distinct()
                  .ToList();
            return result;
        }
#endif

        /// <summary>
        /// Nullable comparison: a null companyIncomeCategoryID matches lines whose
        /// CompanyIncomeCategoryID is also null, not every line.
        /// </summary>
        public static ProvCTCItem FilterGroupLevelIncomeCategoryItem(
            this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID, int? companyIncomeCategoryID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                            && h.CalculationGroupID == calculationGroupID
                            && h.SummaryLevelCalculationInSumID == -1
                            && h.CalculationColumnID > -1
                            && h.CompanyIncomeCategoryID == companyIncomeCategoryID)
                .Distinct()
                .SingleOrDefault() ?? new ProvCTCItem();
            return result;
        }

        /// <summary>
        /// Total column lines: negative CalculationColumnID at group level, for any category.
        /// </summary>
        public static List<ProvCTCItem> FilterTotalColumnItems(
            this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                            && h.CalculationGroupID == calculationGroupID
                            && h.SummaryLevelCalculationInSumID == -1
                            && h.CalculationColumnID < 0)
                .Distinct()
                .ToList();
            return result;
        }
#if NOT_YET_COMPILING // FilterIncomeCategoryColumnItems: 'ProvCTCItem' has no 'CompanyIncomeCategoryIDColumn' (exists nowhere; nothing calls this overload)
        /// <summary>
        /// Column lines are those with CalculationColumnID below zero. A null category picks lines
        /// whose column category is null.
        /// </summary>
        public static List<ProvCTCItem> FilterIncomeCategoryColumnItems(
    this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID, int? companyIncomeCategoryID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                            && h.CalculationGroupID == calculationGroupID
                            && h.SummaryLevelCalculationInSumID == -1
                            && h.CalculationColumnID < 0
                            && h.CompanyIncomeCategoryIDColumn == companyIncomeCategoryID)
                .Distinct()
                .ToList();
            return result;
        }
#endif
        #endregion

        #region Detail Level CTC Item Handling

#if NOT_YET_COMPILING // FilterItemLevelTotalItemNoCompany: 'ProvCTCItem' has no 'CalculationItemDisplayLevelID'
        /// <summary>
        /// Matches every company. Throws if two companies each hold a total line for this item.
        /// </summary>
        public static ProvCTCItem FilterItemLevelTotalItemNoCompany(
                  this IEnumerable<ProvCTCItem> items, int calculationGroupID,
                  long? calculationItemID)
        {
            var result = items
                .Where(h => h.CalculationGroupID == calculationGroupID
                    && h.CalculationItemDisplayLevelID == 1
                    && h.CalculationItemID == calculationItemID)
                .Distinct()
                .SingleOrDefault() ?? new ProvCTCItem();
            return result;
        }
#endif
#if NOT_YET_COMPILING // FilterItemLevelTotalItem: 'ProvCTCItem' has no 'CalculationItemDisplayLevelID'
        /// <summary>
        /// Throws on more than one distinct match; returns an empty item when none match.
        /// </summary>
        public static ProvCTCItem FilterItemLevelTotalItem(
            this IEnumerable<ProvCTCItem> items, int companyID,
            int calculationGroupID, long? calculationItemID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                    && h.CalculationGroupID == calculationGroupID
                    && h.CalculationItemDisplayLevelID == 1
                    && h.CalculationItemID == calculationItemID)
                .Distinct()
                .SingleOrDefault() ?? new ProvCTCItem();
            return result;
        }
#endif

#if NOT_YET_COMPILING // FilterItemLevelIncomeCategoryRowItems: 'ProvCTCItem' has no 'CompanyIncomeCategoryIDColumn' (exists nowhere; nothing calls this overload)
        /// <summary>
        /// Item-level row lines are those whose SummaryLevelCalculationInSumID equals their own
        /// CalculationItemID, with that ID equal to calculationItemID.
        /// </summary>
        public static List<ProvCTCItem> FilterItemLevelIncomeCategoryRowItems(
            this IEnumerable<ProvCTCItem> items, int companyID, int calculationGroupID,
            long? calculationItemID)
        {
            var result = items
                .Where(h => h.CompanyID == companyID
                    && h.CalculationGroupID == calculationGroupID
                    && h.SummaryLevelCalculationInSumID == h.CalculationItemID
                    && h.CalculationColumnID > -1
                    && h.CalculationItemID == calculationItemID
                    && h.CompanyIncomeCategoryIDColumn != null)
                .Distinct()
                  .ToList();
            return result;
        }
#endif
        #endregion
        #endregion
    }
}
