/*
 * Read-only and tracked lookups of RTL headers and RTC items, written as extension methods on the
 * database context. Methods named Select query with AsNoTracking, so their results are detached
 * from the context, while Track methods return entities the context tracks. The single-result
 * methods return a new empty entity instead of null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static RTLHeader SelectFirstRTLHeaderByCompany(this IRenveFenDbContext db, Int32 companyID)
        {
            // The inner join on TaxPeriod is used only to order by StartDate, so the
            // earliest-starting period's header comes first; headers with no matching tax period
            // are dropped.
            var resultList =
            (
                from rh in db.RTLHeader.AsNoTracking()

                join tp in db.TaxPeriod.AsNoTracking()
                on rh.TaxPeriodID equals tp.TaxPeriodID

                where
                    rh.CompanyID == companyID

                orderby tp.StartDate

                select rh
            )
            .FirstOrDefault<RTLHeader>();

            // Callers always get an object, so "not found" appears as a fresh unsaved RTLHeader
            // rather than null.
            return resultList ?? new RTLHeader();
        }

        public static List<RTLHeader> SelectRTLHeadersByCompany(this IRenveFenDbContext db, Int32 companyID)
        {
            return db.RTLHeader.AsNoTracking().Where<RTLHeader>(x => x.CompanyID == companyID).ToList<RTLHeader>();
        }

        public static RTLHeader TrackRTLHeader(this IRenveFenDbContext db, Int32 rtlHeaderID)
        {
            // SingleOrDefault throws if more than one row matches; the returned entity is tracked,
            // so edits to it are seen by the context's change tracking.
            return db.RTLHeader.SingleOrDefault<RTLHeader>(x => x.RTLHeaderID == rtlHeaderID) 
                ?? new RTLHeader();
        }

        public static RTLHeader TrackRTLHeaderByTaxPeriod(this IRenveFenDbContext db, Int32 taxPeriodID)
        {
            // This throws if two headers share the same tax period.
            return db.RTLHeader.SingleOrDefault<RTLHeader>(x => x.TaxPeriodID == taxPeriodID) 
                ?? new RTLHeader();
        }

        public static RTCItem SelectRTCItem(this IRenveFenDbContext db, Int64 rtcItemId)
        {
            return db.RTCItem.AsNoTracking().SingleOrDefault(x => x.RTCItemID.Equals(rtcItemId))
                ?? new RTCItem();
        }

        public static List<RTCItem> SelectRTCItems(this IRenveFenDbContext db, Int32 rtcHeaderId)
        {
            return db.RTCItem.AsNoTracking().Where(x => x.RTCHeaderID.Equals(rtcHeaderId)).ToList();
        }

        public static List<RTCItem> SelectRTCItemsByGroupAndItem(this IRenveFenDbContext db, Int32 rtcHeaderId, Int32 calculationGroupId, Int64 calculationItemId)
        {
            // Rows whose CalculationItemID or CompanyIncomeCategoryID is null are excluded.
            return db.RTCItem.AsNoTracking().Where(x =>
                    x.RTCHeaderID.Equals(rtcHeaderId) &&
                    x.CalculationGroupID.Equals(calculationGroupId) &&
                    x.CalculationItemID.HasValue &&
                    x.CalculationItemID.Value.Equals(calculationItemId) &&
                    x.CompanyIncomeCategoryID.HasValue).ToList();
        }

        public static RTCItem TrackRTCItem(this IRenveFenDbContext db, Int64 rtcItemID)
        {
            return db.RTCItem.SingleOrDefault(x => x.RTCItemID.Equals(rtcItemID)) ?? new RTCItem();
        }

        public static List<RTCItem> TrackRTCItems(this IRenveFenDbContext db, Int32 rtcHeaderID)
        {
            // Returns an empty list, not null, when the header has no items.
            return db.RTCItem.Where(x => x.RTCHeaderID.Equals(rtcHeaderID)).ToList();
        }
    }
}
