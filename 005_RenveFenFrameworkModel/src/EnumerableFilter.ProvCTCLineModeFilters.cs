using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Core.Aspects;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Each single-record lookup returns a new empty entity instead of null, so callers should
    /// check key fields rather than null.
    /// </summary>
    public static partial class EnumerableFilter
    {
        #region - Currency

        [Trace]
        public static CompanyCurrency FilterLC(this IEnumerable<CompanyCurrency> items, int companyID, DateTime startDate)
        {
            // A record with a null EndDate is open-ended; both bounds are inclusive, so a record
            // ending on startDate still matches. When periods overlap, the highest Sequence wins;
            // with none, an empty CompanyCurrency is returned, never null.
            return items
                .Where(c =>
                    c.CompanyID == companyID &&
                    c.StartDate <= startDate &&
                    (c.EndDate == null || c.EndDate >= startDate))
                .OrderByDescending(c => c.Sequence)
                .FirstOrDefault()
                ?? new CompanyCurrency();
        }

        [Trace]
        public static CompanyCurrency FilterFC(this IEnumerable<CompanyCurrency> items, int companyID, DateTime startDate)
        {
            // Same filter and ordering as FilterLC, applied to the list passed in.
            return items
                .Where(c =>
                    c.CompanyID == companyID &&
                    c.StartDate <= startDate &&
                    (c.EndDate == null || c.EndDate >= startDate))
                .OrderByDescending(c => c.Sequence)
                .FirstOrDefault()
                ?? new CompanyCurrency();
        }

        #endregion

        #region - LineMode

#if NOT_YET_COMPILING // FilterItem: 'ProvCTCLineMode' has no 'ProvCTCItemID' (a line mode is keyed by header, estimation type, group and item); nothing calls this overload
        [Trace]
        public static ProvCTCLineMode FilterItem(this IEnumerable<ProvCTCLineMode> items, long provCTCItemID)
        {
            // SingleOrDefault throws InvalidOperationException when two line modes share the item
            // ID, so duplicates surface as an error rather than being silently picked; zero
            // matches yield an empty record.
            return items
                .Where(c =>
                    c.ProvCTCItemID == provCTCItemID)
                .SingleOrDefault()
                ?? new ProvCTCLineMode();
        }
#endif

        [Trace]
        public static List<ProvCTCLineMode> FilterItemsByCalculationType(this IEnumerable<ProvCTCLineMode> items, int provEstimationTypeID)
        {
            // Distinct uses the type's own equality; unless ProvCTCLineMode overrides it, only
            // repeated references are removed, not equal-valued copies. An empty list is returned
            // when nothing matches.
            return items
                .Where(c => c.ProvEstimationTypeID == provEstimationTypeID)
                .Distinct()
                .ToList();
        }

        [Trace]
        public static ProvCTCLineMode FilterItemByCalculationGroup(this IEnumerable<ProvCTCLineMode> items, int calculationGroupID)
        {
            // Takes the first match in source order, so the result depends on how the caller
            // ordered the list.
            return items
                .Where(c => c.CalculationGroupID == calculationGroupID)
                .FirstOrDefault()
                ?? new ProvCTCLineMode();
        }

        [Trace]
        public static ProvCTCLineMode FilterItemByTypeAndCalculationGroup(this IEnumerable<ProvCTCLineMode> items, int provEstimationTypeID, int calculationGroupID)
        {
            return items
                .Where(c =>
                    c.ProvEstimationTypeID == provEstimationTypeID &&
                    c.CalculationGroupID == calculationGroupID)
                .FirstOrDefault()
                ?? new ProvCTCLineMode();
        }

        [Trace]
        public static ProvCTCLineMode FilterItemByCalculationItem(this IEnumerable<ProvCTCLineMode> items, long calculationItemID)
        {
            return items
                .Where(c => c.CalculationItemID == calculationItemID)
                .FirstOrDefault()
                ?? new ProvCTCLineMode();
        }

        [Trace]
        public static ProvCTCLineMode FilterItemByTypeAndCalculationItem(this IEnumerable<ProvCTCLineMode> items, int provEstimationTypeID, long calculationItemID)
        {
            return items
                .Where(c =>
                    c.ProvEstimationTypeID == provEstimationTypeID &&
                    c.CalculationItemID == calculationItemID)
                .FirstOrDefault()
                ?? new ProvCTCLineMode();
        }

        [Trace]
        public static List<ProvCTCLineMode> FilterAllItemsInGroup(this IEnumerable<ProvCTCLineMode> items, int calculationGroupID)
        {
            return items
                .Where(c => c.CalculationGroupID == calculationGroupID)
                .Distinct()
                .ToList();
        }

        #endregion

        #region - Structure line

        [Trace]
        public static ProvCTCItem FilterItem(this IEnumerable<ProvCTCItem> items, long provCTCItemID)
        {
            // Same rule as the line-mode lookup: a duplicated ProvCTCItemID throws instead of
            // returning one of them.
            return items
                .Where(c =>
                    c.ProvCTCItemID == provCTCItemID)
                .SingleOrDefault()
                ?? new ProvCTCItem();
        }

        [Trace]
        public static List<ProvCTCItem> FilterItemsByEstimationType(this IEnumerable<ProvCTCItem> items, int provEstimationTypeID)
        {
            return items
                .Where(c => c.ProvEstimationTypeID == provEstimationTypeID)
                .Distinct()
                .ToList();
        }

        #endregion
    }
}
