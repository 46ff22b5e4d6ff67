/*
 * Extension methods on IRenveFenDbContext that look up provision header values, column values and
 * global values by ID, by parent ID, or by parent and estimation type. Select methods query with
 * AsNoTracking, so the context ignores edits to their results. Track methods leave change tracking
 * on, so edits are written by a later save on the same context. Single-row lookups never return
 * null.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static ProvRTCGlobalValue TrackProvRTCGlobalValueForProvHeaderAndProvEstimationType(this IRenveFenDbContext db, int provHeaderID,
            int provEstimationTypeID)
        {
            // SingleOrDefault throws if two rows share this header and estimation type. If no row
            // matches, a new, unattached ProvRTCGlobalValue is returned, so edits to it are not
            // saved unless it is added to the context.
            var result = db.ProvRTCGlobalValue.SingleOrDefault(x => x.ProvHeaderID == provHeaderID 
                && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvRTCGlobalValue();
            return result;
        }

        public static ProvHeaderValue SelectProvHeaderValue(this IRenveFenDbContext db, int provHeaderValueID)
        {
            // Without AsNoTracking the context would track the entity, and edits to it would be
            // saved.
            var result = db.ProvHeaderValue.AsNoTracking().SingleOrDefault(x => x.ProvHeaderValueID == provHeaderValueID) ?? new ProvHeaderValue();
            return result;
        }

        public static List<ProvHeaderValue> SelectProvHeaderValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Returns an empty list, not null, when the header has no values.
            var result = db.ProvHeaderValue.AsNoTracking().Where(x => x.ProvHeaderID == provHeaderID).ToList();
            return result;
        }

        public static ProvHeaderValue SelectProvHeaderValueForProvHeaderAndProvEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            // A missing row gives a new instance rather than null, so callers detect "not found"
            // from its property values.
            var result = db.ProvHeaderValue.AsNoTracking().SingleOrDefault(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvHeaderValue();
            return result;
        }

        public static ProvHeaderValue TrackProvHeaderValue(this IRenveFenDbContext db, int provHeaderValueID)
        {
            // This is a tracked lookup, so the caller can change the result and save it through
            // the same context.
            var result = db.ProvHeaderValue.SingleOrDefault(x => x.ProvHeaderValueID == provHeaderValueID) ?? new ProvHeaderValue();
            return result;
        }

        public static List<ProvHeaderValue> TrackProvHeaderValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Every returned entity is tracked, so later edits to any of them are saved together.
            var result = db.ProvHeaderValue.Where(x => x.ProvHeaderID == provHeaderID).ToList();
            return result;
        }

        public static ProvHeaderValue TrackProvHeaderValueForProvHeaderAndProvEstimationType(this IRenveFenDbContext db, int provHeaderID,
            int provEstimationTypeID)
        {
            // Throws if the pair matches more than one row.
            var result = db.ProvHeaderValue.SingleOrDefault(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvHeaderValue();
            return result;
        }

        public static ProvHeaderColValue SelectProvHeaderColValue(this IRenveFenDbContext db, int provHeaderColValueID)
        {
            // An unknown ID gives a new column value, not null.
            var result = db.ProvHeaderColValue.AsNoTracking().SingleOrDefault(x => x.ProvHeaderColValueID == provHeaderColValueID) ?? new ProvHeaderColValue();
            return result;
        }

        public static List<ProvHeaderColValue> SelectProvHeaderColValuesForProvHeaderCol(this IRenveFenDbContext db, int provHeaderColID)
        {
            var result = db.ProvHeaderColValue.AsNoTracking().Where(x => x.ProvHeaderColID == provHeaderColID).ToList();
            return result;
        }

        public static ProvHeaderColValue SelectProvHeaderColValueForProvHeaderColAndProvEstimationType(this IRenveFenDbContext db, int provHeaderColID, int provEstimationTypeID)
        {
            // Throws on duplicates for this column and estimation type.
            var result = db.ProvHeaderColValue.AsNoTracking().SingleOrDefault(x => x.ProvHeaderColID == provHeaderColID && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvHeaderColValue();
            return result;
        }
    }
}
