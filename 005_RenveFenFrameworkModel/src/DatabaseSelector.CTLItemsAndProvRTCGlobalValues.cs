/*
 * Extension methods on IRenveFenDbContext that query CTL headers and items and ProvRTCGlobalValue
 * rows through Entity Framework. Select methods use AsNoTracking, so changes to their results are
 * not saved; Track methods leave tracking on, so edits can be saved through the same context.
 * Single-row lookups return a new, unattached, empty entity when nothing matches, and throw if
 * more than one row matches.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region CTL
        public static CTLOBHeader TrackCTLOBHeaderByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Callers cannot test for null here, so they must check key fields to tell a new
            // header from a stored one.
            return db.CTLOBHeader.SingleOrDefault(x => x.CompanyID == companyID) ?? new CTLOBHeader();
        }

        public static List<CTLItem> SelectCTLItems(this IRenveFenDbContext db, int itlHeaderID)
        {
            return db.CTLItem.AsNoTracking().Where(x => x.CTLHeaderID == itlHeaderID).ToList();
        }

        public static decimal SelectCTLClosingBalance(this IRenveFenDbContext db, int itlHeaderID)
        {
            // DefaultIfEmpty(0) makes a header with no items sum to 0 rather than fail on a null
            // aggregate; items of 10 and -4 give 6.
            return db.CTLItem.AsNoTracking()
                             .Where(x => x.CTLHeaderID == itlHeaderID)
                             .Select(x => x.Value).DefaultIfEmpty(0).Sum();
        }

        public static CTLItem TrackCTLItem(this IRenveFenDbContext db, long itlItemID)
        {
            // Matches by the item's own key, not by header, so at most one row is expected.
            return db.CTLItem.Where(x => x.CTLItemID == itlItemID).SingleOrDefault() ?? new CTLItem();
        }

        public static List<CTLItem> TrackCTLItems(this IRenveFenDbContext db, int itlHeaderID)
        {
            // Returns an empty list, never null, when the header has no items.
            return db.CTLItem.Where(x => x.CTLHeaderID == itlHeaderID).ToList();
        }
        #endregion

        #region SelectProvRTCGlobalValue

        public static ProvRTCGlobalValue SelectProvRTCGlobalValue(this IRenveFenDbContext db, int provRTCGlobalValueID)
        {
            return db.ProvRTCGlobalValue.AsNoTracking().SingleOrDefault(x => x.ProvRTCGlobalValueID == provRTCGlobalValueID) ?? new ProvRTCGlobalValue();
        }

        public static List<ProvRTCGlobalValue> SelectProvRTCGlobalValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            return db.ProvRTCGlobalValue.AsNoTracking().Where(x => x.ProvHeaderID == provHeaderID).ToList();
        }

        public static ProvRTCGlobalValue SelectProvRTCGlobalValueForProvHeaderAndProvEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            // The header and estimation type pair is treated as unique; a duplicate pair throws.
            return db.ProvRTCGlobalValue.AsNoTracking().SingleOrDefault(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvRTCGlobalValue();
        }

        public static ProvRTCGlobalValue TrackProvRTCGlobalValue(this IRenveFenDbContext db, int provRTCGlobalValueID)
        {
            return db.ProvRTCGlobalValue.SingleOrDefault(x => x.ProvRTCGlobalValueID == provRTCGlobalValueID) ?? new ProvRTCGlobalValue();
        }

        public static List<ProvRTCGlobalValue> TrackProvRTCGlobalValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            return db.ProvRTCGlobalValue.Where(x => x.ProvHeaderID == provHeaderID).ToList();
        }
        #endregion
    }
}
