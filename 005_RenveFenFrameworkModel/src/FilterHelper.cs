using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Every filter here is an inner join of the list against the second sequence, followed by
    /// Distinct. The result keeps the order of the source list, except the CTL and RTL group
    /// filters, which sort by Sequence. Empty inputs give an empty list, and a null argument throws
    /// ArgumentNullException. Distinct uses the type's own equality. Repeats of the same instance
    /// produced by the join are always removed, but separate objects are removed only if they
    /// compare equal.
    /// </summary>
    public static class FilterHelper
    {

        /// <summary>
        /// This method filters calculation items by calculation template ID.
        /// </summary>
        /// <param name="calculationItems">list of calculation items.</param>
        /// <param name="calculationTemplateID">calculation template id to filter.</param>
        /// <param name="calculationGroups">list of calculatiomn groups.</param>
        public static List<CalculationItem> FilterCalculationItemsByTemplate(this List<CalculationItem> calculationItems, int calculationTemplateID, IEnumerable<CalculationGroup> calculationGroups)
        {
            // Join is an inner join. An item whose group is missing from calculationGroups is
            // dropped before the template test. An item matched by several groups comes out once
            // per match, so Distinct is needed to collapse those repeats.
            return calculationItems
                       .Join(calculationGroups, ci => ci.CalculationGroupID, cg => cg.CalculationGroupID, (ci, cg) => new { ci, cg })
                       .Where(a => a.cg.CalculationTemplateID == calculationTemplateID)
                       .Select(a => a.ci)
                       .Distinct()
                       .ToList();
        }

        /// <summary>
        /// This method filters calculation item for calculation template its type CTC. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="ctcItems">list of ctc items.</param>
        public static List<CalculationItem> FilterCalculationItemsCTCByCTCItems(this List<CalculationItem> calculationItems, IEnumerable<CTCItem> ctcItems)
        {
            return calculationItems
                       .Join(ctcItems, ci => (long?)ci.CalculationItemID, cti => cti.CalculationItemID, (ci, cti) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation item for calculation template its type DTC. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="dtCalculationItems">list of dtc items.</param>
        public static List<CalculationItem> FilterCalculationItemsDTCByDTCItems(this List<CalculationItem> calculationItems, IEnumerable<DTCItem> dtCalculationItems)
        {
            // The cast to long? serves the same purpose as in the CTC filter. DTC items with a
            // null CalculationItemID are left out.
            return calculationItems
                       .Join(dtCalculationItems, ci => (long?)ci.CalculationItemID, dti => dti.CalculationItemID, (ci, dti) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation item for calculation template its type CTL. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="itlItems">list of ctl items.</param>
        public static List<CalculationItem> FilterCalculationItemsCTLByCTLItems(this List<CalculationItem> calculationItems, IEnumerable<CTLItem> itlItems)
        {
            // The cast to long? serves the same purpose as in the CTC filter. CTL items with a
            // null CalculationItemID match no item.
            return calculationItems
                       .Join(itlItems, ci => (long?)ci.CalculationItemID, itli => itli.CalculationItemID, (ci, itli) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation item for calculation template its type RTL. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="rtlItems">list of rtl items.</param>
        public static List<CalculationItem> FilterCalculationItemsRTLByRTLItems(this List<CalculationItem> calculationItems, IEnumerable<RTLItem> rtlItems)
        {
            // The cast to long? serves the same purpose as in the CTC filter. RTL items with a
            // null CalculationItemID match no item.
            return calculationItems
                       .Join(rtlItems, ci => (long?)ci.CalculationItemID, rtli => rtli.CalculationItemID, (ci, rtli) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation item for calculation template its type DDT. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="ddtItems">list of ddt items.</param>
        public static List<CalculationItem> FilterCalculationItemsDDTByDDTItems(this List<CalculationItem> calculationItems, IEnumerable<DDTItem> ddtItems)
        {
            // There is no cast here, unlike the CTC, DTC, CTL and RTL filters.
            // DDTItem.CalculationItemID must have the same type as
            // CalculationItem.CalculationItemID for the join to compile.
            return calculationItems
                       .Join(ddtItems, ci => ci.CalculationItemID, ddti => ddti.CalculationItemID, (ci, ddti) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation item for calculation template its type DISBS. 
        /// </summary>
        /// <param name="calculationItems">list of calculation item.</param>
        /// <param name="disbsItems"> list of disb items.</param>
        public static List<CalculationItem> FilterCalculationItemsDISBSByDISBSItems(this List<CalculationItem> calculationItems, IEnumerable<DISBSItem> disbsItems)
        {
            // As with DDT, the key types match without a cast. Each DISBS row that points at an
            // item adds one copy of it, and Distinct then removes those copies.
            return calculationItems
                       .Join(disbsItems, ci => ci.CalculationItemID, disbsi => disbsi.CalculationItemID, (ci, disbsi) => ci)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type CTC. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="ctcItems">list of ctc items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsCTCByCTCItems(this List<CalculationGroup> calculationGroups, IEnumerable<CTCItem> ctcItems)
        {
            // Each CTC item names one group, so a group used by several CTC items is joined
            // several times. Distinct keeps it once, and the output follows the order of
            // calculationGroups.
            return calculationGroups
                       .Join(ctcItems, cg => cg.CalculationGroupID, cti => cti.CalculationGroupID, (cg, cti) => cg)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type DTC. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="dtCalculationItems">list od dt items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsDTCByDTCItems(this List<CalculationGroup> calculationGroups, IEnumerable<DTCItem> dtCalculationItems)
        {
            // A group with no DTC item pointing at it is dropped. A group with several DTC items
            // is returned once.
            return calculationGroups
                       .Join(dtCalculationItems, cg => cg.CalculationGroupID, dti => dti.CalculationGroupID, (cg, dti) => cg)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type CTL. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="itlItems">list  of itl items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsCTLByCTLItems(this List<CalculationGroup> calculationGroups, IEnumerable<CTLItem> itlItems)
        {
            // Distinct runs before OrderBy, so each group is sorted once by Sequence. OrderBy is
            // stable, so groups with equal Sequence keep the order they had in calculationGroups.
            return calculationGroups
                       .Join(itlItems, cg => cg.CalculationGroupID, itli => itli.CalculationGroupID, (cg, itli) => cg)
                       .Distinct().OrderBy(cg => cg.Sequence)
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type RTL. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="rtlItems">list  of rtl items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsRTLByRTLItems(this List<CalculationGroup> calculationGroups, IEnumerable<RTLItem> rtlItems)
        {
            // Sorted by Sequence like the CTL filter. The DTC, CTC, DDT and DISBS group filters
            // return groups in source order instead.
            return calculationGroups
                       .Join(rtlItems, cg => cg.CalculationGroupID, rtli => rtli.CalculationGroupID, (cg, rtli) => cg)
                       .Distinct().OrderBy(cg => cg.Sequence)
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type DDT. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="ddtItems">list of ddt items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsDDTByDDTItems(this List<CalculationGroup> calculationGroups, IEnumerable<DDTItem> ddtItems)
        {
            // A group with no DDT item is dropped. A group with several DDT items is returned
            // once, in source order.
            return calculationGroups
                       .Join(ddtItems, cg => cg.CalculationGroupID, ddti => ddti.CalculationGroupID, (cg, ddti) => cg)
                       .Distinct()
                       .ToList();
        }
        /// <summary>
        /// This method filters calculation group for calculation template its type DISBS. 
        /// </summary>
        /// <param name="calculationGroups">list of calculation groups.</param>
        /// <param name="disbsItems">list of disbs items.</param>
        public static List<CalculationGroup> FilterCalculationGroupsDISBSByDISBSItems(this List<CalculationGroup> calculationGroups, IEnumerable<DISBSItem> disbsItems)
        {
            // A group with no DISBS item is dropped. A group with several DISBS items is returned
            // once, in source order.
            return calculationGroups
                       .Join(disbsItems, cg => cg.CalculationGroupID, disbsi => disbsi.CalculationGroupID, (cg, disbsi) => cg)
                       .Distinct()
                       .ToList();
        }
    }
}
