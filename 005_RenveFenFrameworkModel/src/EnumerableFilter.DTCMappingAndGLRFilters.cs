using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        private static LoggerAdapter trace = new LoggerAdapter(typeof(EnumerableFilter));

        /// <summary>
        /// Get all item of the same group
        /// </summary>
        public static List<DTCItem> FilterAllItemsInGroup(this IEnumerable<DTCItem> items, int calculationGroupID)
        {
            // Distinct relies on the entity's own equality to drop repeats. Input order is kept.
            return items
                .Where(i =>
                    i.CalculationGroupID == calculationGroupID)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Filter list of valid calculationIDs by calculationGroup
        /// </summary>
        public static List<long> FilterCalculationIDsByGroup(this IEnumerable<DTCItem> items, int calculationGroupID)
        {
            // Group rows with no CalculationItemID are left out. The result holds each ID once.
            return items
                .Where(i =>
                    i.CalculationGroupID == calculationGroupID && i.CalculationItemID != null)
                .Select(i => i.CalculationItemID.Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Filter TRDTC by TRDTCItem
        /// </summary>
        public static List<TRDTCMapping> FilterByTRDTCItem(this IEnumerable<TRDTCMapping> items, long trDTCItemID)
        {
            return items.Where(i => i.TRDTCItemID == trDTCItemID).Distinct().ToList();
        }

        public static List<DTCMapping> FilterByDTCItem(this IEnumerable<DTCMapping> items, long dtcItemID)
        {
            return items.Where(i => i.DTCItemID == dtcItemID).Distinct().ToList();
        }

        /// <summary>
        /// Filter all TRDTC versions by TRDTCItem ordered by sequence
        /// </summary>
        public static List<TRDTCHistory> FilterByTRDTCItem(this IEnumerable<TRDTCHistory> items, long trDTCItemID)
        {
            // Ordering comes after Distinct, and OrderBy is stable, so versions with equal
            // Sequence keep their input order.
            return items.Where(i => i.TRDTCItemID == trDTCItemID).Distinct().OrderBy(i => i.Sequence).ToList();
        }

        public static List<DTCHistory> FilterByDTCItem(this IEnumerable<DTCHistory> items, long dtcItemID)
        {
            // Same rule as the TRDTC history filter: distinct, then stable order by Sequence.
            return items.Where(i => i.DTCItemID == dtcItemID).Distinct().OrderBy(i => i.Sequence).ToList();
        }

        /// <summary>
        /// Filter DTCOpeningBalance by calculationGroup and Item ID
        /// </summary>
        public static DTCOpeningBalance FilterByCalculationGroupAndItem(this IEnumerable<DTCOpeningBalance> items, int calculationGroupID, long? calculationItemID)
        {
            // SingleOrDefault throws if more than one balance matches the pair. When none matches,
            // an empty record is returned instead of null. A null calculationItemID matches only
            // balances whose item ID is also null.
            return items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID).SingleOrDefault() ?? new DTCOpeningBalance();
        }

        /// <summary>
        /// Filter list of valid calculationIDs by calculationGroup
        /// </summary>
        public static List<long> FilterCalculationIDsByGroup(this IEnumerable<DTCOpeningBalance> items, int calculationGroupID)
        {
            // Balances with no CalculationItemID are left out. Distinct removes repeated IDs, so
            // each item appears once.
            return items
                .Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID != null)
                .Select(i => i.CalculationItemID.Value)
                .Distinct()
                .ToList();
        }

        public static GLRItem FilterItem(this IEnumerable<GLRItem> items, long glrItemID)
        {
            // Throws if the ID appears more than once. When nothing matches, an empty GLRItem is
            // returned instead of null.
            return items.Where(i => i.GLRItemID == glrItemID).SingleOrDefault() ?? new GLRItem();
        }

        public static List<GLRJournal> FilterDRByGLRItem(this IEnumerable<GLRJournal> items, long glrItemID)
        {
            return items
                .Where(i => i.DRItemID == glrItemID)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Unlike FilterDRByGLRItem, this keeps duplicate journals as they appear in the input.
        /// </summary>
        public static List<GLRJournal> FilterAnyByGLRItem(this IEnumerable<GLRJournal> items, long glrItemID)
        {
            return items
                .Where(i => (i.DRItemID == glrItemID || i.CRItemID == glrItemID))
                .ToList();
        }
    }
}
