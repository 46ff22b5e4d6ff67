using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Trả về 1 item qua TrDTCItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static TRDTCItem FilterItem(this IEnumerable<TRDTCItem> items, long trDTCItemID)
        {
            // A duplicate TRDTCItemID throws rather than returning the first match. A miss returns
            // a new TRDTCItem that is not added to the collection, so callers must not expect
            // changes to it to persist.
            return items
                    .Where(t => t.TRDTCItemID == trDTCItemID)
                    .SingleOrDefault() ?? new TRDTCItem();
        }
        /// <summary>
        /// Trả về 1 item qua calculationGroupID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static TRDTCItem FilterByCalculationGroup(this IEnumerable<TRDTCItem> items, int calculationGroupID)
        {
            // SingleOrDefault throws InvalidOperationException when more than one item shares the
            // group. So this only suits groups with exactly one row, not groups that also hold
            // their line items.
            return items
                    .Where(t => t.CalculationGroupID == calculationGroupID)
                    .SingleOrDefault() ?? new TRDTCItem();
        }
        /// <summary>
        /// Trả về 1 item qua calculationGroupID và calculationItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static TRDTCItem FilterByCalculationGroupAndItem(this IEnumerable<TRDTCItem> items, int calculationGroupID, long calculationItemID)
        {
            // CalculationItemID is nullable. A lifted comparison against a long is never true for
            // null, so group header rows never match here.
            return items
                    .Where(t => t.CalculationGroupID == calculationGroupID &&
                    t.CalculationItemID == calculationItemID)
                    .SingleOrDefault() ?? new TRDTCItem();
        }
        /// <summary>
        /// Trả về 1 item liên kết với TrDTCItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static TRDTCItem FilterLinkedItem(this IEnumerable<TRDTCItem> items, long trDTCItemID)
        {
            // Two items linking to the same id make SingleOrDefault throw. No link returns a new
            // empty item.
            return items.Where(t => t.LinkedTRDTCItemID == trDTCItemID).SingleOrDefault() ?? new TRDTCItem();
        }
        /// <summary>
        /// Trả về toàn bộ TaxCalculationGroup (các item không có CalculationItemID)
        /// </summary>
        public static List<TRDTCItem> FilterAllGroups(this IEnumerable<TRDTCItem> items)
        {
            // Distinct uses the entity's default equality comparer, so it removes only items that
            // comparer treats as equal.
            return items.Where(c => c.CalculationItemID == null).Distinct().ToList();
        }
        /// <summary>
        /// Trả về toàn bộ item trong calculationGroup
        /// </summary>
        public static List<TRDTCItem> FilterAllItemsInGroup(this IEnumerable<TRDTCItem> items, int calculationGroupID)
        {
            // The result includes the group's header row as well as its line items when both carry
            // this TaxCalculationGroupID.
            return items.Where(i => i.CalculationGroupID == calculationGroupID).Distinct().ToList();
        }
        /// <summary>
        /// Trả về CalculationItemIDs của calculationGroup.
        /// </summary>
        public static List<long> FilterCalculationIDsByGroup(this IEnumerable<TRDTCItem> items, int calculationGroupID)
        {
            // The group header row, which FilterAllGroups treats as having no CalculationItemID,
            // is left out.
            return items
                    .Where(t => t.CalculationGroupID == calculationGroupID && t.CalculationItemID != null)
                    .Select(i => i.CalculationItemID.Value)
                    .Distinct().ToList();
        }

        /// <summary>
        /// Trả về 1 item qua DTCItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static DTCItem FilterItem(this IEnumerable<DTCItem> items, long dtcItemID)
        {
            // A duplicate DTCItemID throws. A miss returns a detached new DTCItem, never null.
            return items
                    .Where(t => t.DTCItemID == dtcItemID)
                    .SingleOrDefault() ?? new DTCItem();
        }
        /// <summary>
        /// Trả về 1 item qua calculationGroupID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static DTCItem FilterByCalculationGroup(this IEnumerable<DTCItem> items, int calculationGroupID)
        {
            // SingleOrDefault throws InvalidOperationException when more than one item shares the
            // group, so this works only for single-row groups.
            return items
                    .Where(t => t.CalculationGroupID == calculationGroupID)
                    .SingleOrDefault() ?? new DTCItem();
        }
        /// <summary>
        /// Trả về 1 item qua calculationGroupID và calculationItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static DTCItem FilterByCalculationGroupAndItem(this IEnumerable<DTCItem> items, int calculationGroupID, long calculationItemID)
        {
            return items
                    .Where(t => t.CalculationGroupID == calculationGroupID &&
                    t.CalculationItemID == calculationItemID)
                    .SingleOrDefault() ?? new DTCItem();
        }
        /// <summary>
        /// Trả về 1 item liên kết với DTCItemID, hoặc item mới nếu không tìm thấy
        /// </summary>
        public static DTCItem FilterLinkedItem(this IEnumerable<DTCItem> items, long dtcItemID)
        {
            return items.Where(t => t.LinkedDTCItemID == dtcItemID).SingleOrDefault() ?? new DTCItem();
        }

        /// <summary>
        /// Trả về toàn bộ TaxCalculationGroup (các item không có CalculationItemID)
        /// </summary>
        public static List<DTCItem> FilterAllGroups(this IEnumerable<DTCItem> items)
        {
            return items.Where(c => c.CalculationItemID == null).Distinct().ToList();
        }
    }
}
