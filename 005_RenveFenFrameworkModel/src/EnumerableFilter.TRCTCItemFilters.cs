using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// class define the extension methods that filter item lists based on the given criteria
    /// </summary>
    public static partial class EnumerableFilter
    {
        #region FilterByTRReviewComment

        /// <summary>
        /// filter the item by given TRReviewComment and convert to a list
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="trReviewCommentID">TRReviewComment</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static List<TRReviewCommentItem> FilterByTRReviewComment(this IEnumerable<TRReviewCommentItem> items, long trReviewCommentID)
        {
            // Distinct runs before OrderBy, so rows that compare equal are removed first and the
            // remaining ones are ordered by Sequence. How two rows compare depends on the Equals
            // of TRReviewCommentItem; without an override, only the same instance counts as a
            // duplicate. An empty input or an unknown ID gives an empty list, never null.
            var item = items
            .Where(i => i.TRReviewCommentID == trReviewCommentID)
            .Distinct()
            .OrderBy(c => c.Sequence)
            .ToList();

            return item;
        }
        #endregion FilterByTRReviewComment

        #region FilterItem
        /// <summary>
        /// filter the item by given CTCItemID
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="ctcItemID">CategoryItemID</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static TRCTCItem FilterItem(this IEnumerable<TRCTCItem> items, long ctcItemID)
        {
            // SingleOrDefault throws InvalidOperationException when more than one row has this
            // CTCItemID, so duplicate IDs surface as an exception rather than a silent pick. With
            // no match the caller gets a new empty TRCTCItem instead of null, so a blank row can
            // be read without a null check.
            var item = items.Where(i => i.TRCTCItemID == ctcItemID).SingleOrDefault() ?? new TRCTCItem();

            return item;
        }
        #endregion FilterItem

        #region FilterGroupLevelTotalItem

        /// <summary>
        /// filter the total item by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static TRCTCItem FilterGroupLevelTotalItem(this IEnumerable<TRCTCItem> items, int calculationGroupID)
        {
            // IsGroupLevelRow is a nullable-style comparison with true, so rows where the flag is
            // false or null are left out. A group should hold at most one group level total row,
            // because a second one makes SingleOrDefault throw.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.IsGroupLevelRow == true
            && r.IsTotalRow == true
            )
            .SingleOrDefault() ?? new TRCTCItem();

            return item;
        }
        #endregion FilterGroupLevelTotalItem

        #region FilterItemLevelTotalItem

        /// <summary>
        /// filter the total item by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static TRCTCItem FilterItemLevelTotalItem(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // Passing a null calculationItemID matches only rows whose CalculationItemID is null.
            // More than one item level total row for the same group and item throws from
            // SingleOrDefault.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.CalculationItemID == calculationItemID
            && r.IsItemLevelRow == true
            && r.IsTotalRow == true
            )
            .SingleOrDefault() ?? new TRCTCItem();

            return item;
        }
        #endregion FilterItemLevelTotalItem

        #region FilterDetailItem

        /// <summary>
        /// filter the detail item by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static TRCTCItem FilterDetailItem(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
        {
            // Detail rows are the ones that are neither item level nor total. Null arguments match
            // only rows whose field is also null, because lifted equality in C# treats two nulls
            // as equal. For example, a null companyIncomeCategoryID finds the detail row with no
            // income category.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.CalculationItemID == calculationItemID
            && r.IsItemLevelRow == false
            && r.IsTotalRow == false
            && r.CompanyIncomeCategoryID == companyIncomeCategoryID
            )
            .SingleOrDefault() ?? new TRCTCItem();

            return item;
        }
        #endregion FilterDetailItem

        #region FilterGroupLevelIncomeCategoryRowItems

        /// <summary>
        /// filter the group level income category items by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static List<TRCTCItem> FilterGroupLevelIncomeCategoryRowItems(this IEnumerable<TRCTCItem> items, int calculationGroupID)
        {
            // This returns every non-total group level row of the group, one per income category
            // in normal data. The list is empty when the group has none.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.IsGroupLevelRow == true
            && r.IsTotalRow == false
            )
            .Distinct()
            .ToList();

            return item;
        }
        #endregion FilterGroupLevelIncomeCategoryRowItems

        #region FilterGroupLevelIncomeCategoryItem

        /// <summary>
        /// filter the income category item by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static TRCTCItem FilterGroupLevelIncomeCategoryItem(this IEnumerable<TRCTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
        {
            // This picks the single non-total group level row for one income category. A null
            // category matches only the row whose category is null.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.CompanyIncomeCategoryID == companyIncomeCategoryID
            && r.IsGroupLevelRow == true
            && r.IsTotalRow == false
            )
            .SingleOrDefault() ?? new TRCTCItem();

            return item;
        }
        #endregion FilterGroupLevelIncomeCategoryItem

        #region FilterItemLevelIncomeCategoryRowItems

        /// <summary>
        /// filter the item level income category items by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static List<TRCTCItem> FilterItemLevelIncomeCategoryRowItems(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // The total row is excluded here, while FilterItemLevelRow keeps it. Callers pick
            // between the two depending on whether the item total belongs in the result.
            var item = items
            .Where(r =>
            r.CalculationGroupID == calculationGroupID
            && r.CalculationItemID == calculationItemID
            && r.IsItemLevelRow == true
            && r.IsTotalRow == false
            )
            .Distinct()
            .ToList();

            return item;
        }
        #endregion FilterItemLevelIncomeCategoryRowItems

        #region FilterItemLevelRow

        /// <summary>
        /// filter the item level rows by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static List<TRCTCItem> FilterItemLevelRow(this IEnumerable<TRCTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // No IsTotalRow condition, so the item level total row comes back together with the
            // income category rows of the same item.
            var item = items
            .Where(r => r.CalculationGroupID == calculationGroupID
            && r.CalculationItemID == calculationItemID
            && r.IsItemLevelRow == true
            )
            .Distinct()
            .ToList();

            return item;
        }
        #endregion FilterItemLevelRow

        #region FilterTotalColumnItems

        /// <summary>
        /// filter the total item by a calculation group id
        /// </summary>
        /// <param name="items">item list</param>
        /// <param name="calculationGroupID">a filter of a calculation group id</param>
        /// <returns>return the item</returns>
        /// <exception cref="System.Exception">something wrong when filtering the item</exception>
        public static List<TRCTCItem> FilterTotalColumnItems(this IEnumerable<TRCTCItem> items, int calculationGroupID)
        {
            // Only total rows that are neither item level nor group level are kept; these are the
            // totals left once the item and group totals are excluded. The result is a list
            // because more than one such row may exist in a group.
            var item = items.Where(r => r.CalculationGroupID == calculationGroupID
            && r.IsItemLevelRow == false
            && r.IsTotalRow == true
            && r.IsGroupLevelRow == false)
            .Distinct()
            .ToList();

            return item;
        }
        #endregion FilterTotalColumnItems
    }
}
