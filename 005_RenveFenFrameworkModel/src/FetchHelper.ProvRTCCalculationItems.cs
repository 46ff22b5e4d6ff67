/*
 * Loads the calculation items linked to a provision header through ProvRTCItem rows, or to a
 * tax-return year through TRCTCItem rows, as extension methods on the database context. Each query
 * joins, removes duplicates, then orders by group and sequence.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CalculationItem> SelectCalculationItemsProvRTCByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // AsNoTracking on both sets returns detached entities for read-only use; the join
            // yields one row per linked ProvRTCItem, so Distinct collapses an item linked twice
            // into one entry.
            var query = (from ci in db.CalculationItem.AsNoTracking()
                         join prtci in db.ProvRTCItem.AsNoTracking() on ci.CalculationItemID equals prtci.CalculationItemID
                         where prtci.ProvHeaderID == provHeaderID
                         select ci).Distinct()
                         .OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence)
                         .ToList();
            return query;
        }

        public static List<CalculationItem> TrackCalculationItemsProvRTCByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Without AsNoTracking the returned entities are tracked by the context, so edits to
            // them can be saved through it.
            var query = (from ci in db.CalculationItem
                         join prtci in db.ProvRTCItem on ci.CalculationItemID equals prtci.CalculationItemID
                         where prtci.ProvHeaderID == provHeaderID
                         select ci).Distinct()
                         .OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence)
                         .ToList();
            return query;
        }

        public static List<CalculationItem> SelectCalculationItemsCTCByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            // Ordering comes after Distinct so it holds on the final list; no matching year gives
            // an empty list.
            var query = (from ci in db.CalculationItem
                         join trcti in db.TRCTCItem on ci.CalculationItemID equals trcti.CalculationItemID
                         where trcti.TRYearID == trYearID
                         select ci).Distinct()
                         .OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence)
                         .ToList();
            return query;
        }
    }
}
