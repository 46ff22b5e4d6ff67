using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Tracks a specific ProvHeaderColValue entity by its ID.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="provHeaderColValueID">The ID of the ProvHeaderColValue to track.</param>
        /// <returns>The requested ProvHeaderColValue entity or a new instance if not found.</returns>
        public static ProvHeaderColValue TrackProvHeaderColValue(this IRenveFenDbContext db, int provHeaderColValueID)
        {
            // SingleOrDefault throws if more than one row matches; a miss returns a new detached
            // entity with default key values, so callers cannot tell "not found" from a blank
            // record except by checking the ID.
            return db.ProvHeaderColValue.SingleOrDefault(x => x.ProvHeaderColValueID == provHeaderColValueID) ?? new ProvHeaderColValue();
        }

        /// <summary>
        /// Tracks all ProvHeaderColValue entities associated with a specific ProvHeaderCol.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="provHeaderColID">The ID of the ProvHeaderCol.</param>
        /// <returns>A list of matching ProvHeaderColValue entities.</returns>
        public static List<ProvHeaderColValue> TrackProvHeaderColValuesForProvHeaderCol(this IRenveFenDbContext db, int provHeaderColID)
        {
            // Returns an empty list, never null, when the column has no values; the results are
            // tracked, so edits are saved on the next SaveChanges.
            return db.ProvHeaderColValue.Where(x => x.ProvHeaderColID == provHeaderColID).ToList();
        }

        /// <summary>
        /// Tracks a specific ProvHeaderColValue entity by both its ProvHeaderColID and ProvEstimationTypeID.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="provHeaderColID">The ID of the ProvHeaderCol.</param>
        /// <param name="provEstimationTypeID">The ID of the ProvEstimationType.</param>
        /// <returns>The requested ProvHeaderColValue entity or a new instance if not found.</returns>
        public static ProvHeaderColValue TrackProvHeaderColValueForProvHeaderColAndProvEstimationType(this IRenveFenDbContext db, int provHeaderColID, int provEstimationTypeID)
        {
            // The pair of column and estimation type is expected to identify at most one row; a
            // duplicate makes SingleOrDefault throw rather than pick one. A miss yields a new,
            // unattached instance whose ProvHeaderColID and ProvEstimationTypeID are not set from
            // the arguments.
            return db.ProvHeaderColValue.SingleOrDefault(x => x.ProvHeaderColID == provHeaderColID && x.ProvEstimationTypeID == provEstimationTypeID) ?? new ProvHeaderColValue();
        }

        /// <summary>
        /// Selects all RTLOBItem entities associated with a specific RTLOBHeader, without tracking.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobHeaderID">The ID of the RTLOBHeader.</param>
        /// <returns>A list of RTLOBItem entities.</returns>
        public static List<RTLOBItem> SelectRTLOBItems(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // Results are detached, so changes to these items are not persisted; TrackRTLOBItems
            // returns the same rows attached to the context.
            return db.RTLOBItem.AsNoTracking().Where(x => x.RTLOBHeaderID == rtlobHeaderID).ToList();
        }

        /// <summary>
        /// Calculates the total RTLOB value for all items of a specific RTLOBHeader, without tracking.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobHeaderID">The ID of the RTLOBHeader.</param>
        /// <returns>The sum of all Value fields in the corresponding RTLOBItems.</returns>
        public static decimal SelectRTLOBClosingBalance(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // DefaultIfEmpty(0m) makes a header with no items sum to 0 instead of failing, since
            // EF translates Sum over an empty set to SQL NULL, which cannot be materialized into a
            // non-nullable decimal.
            return db.RTLOBItem.AsNoTracking().Where(x => x.RTLOBHeaderID == rtlobHeaderID).Select(x => x.Value).DefaultIfEmpty(0m).Sum();
        }

        /// <summary>
        /// Tracks a specific RTLOBItem by its ID.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobItemID">The ID of the RTLOBItem.</param>
        /// <returns>The corresponding RTLOBItem entity or a new instance if not found.</returns>
        public static RTLOBItem TrackRTLOBItem(this IRenveFenDbContext db, long rtlobItemID)
        {
            // The ID is a long here while header IDs are int. The fallback item is not added to
            // the context, so it is only saved if the caller adds it.
            return db.RTLOBItem.SingleOrDefault(x => x.RTLOBItemID == rtlobItemID) ?? new RTLOBItem();
        }

        /// <summary>
        /// Tracks all RTLOBItems associated with a specific RTLOBHeader.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobHeaderID">The ID of the RTLOBHeader.</param>
        /// <returns>A list of RTLOBItem entities.</returns>
        public static List<RTLOBItem> TrackRTLOBItems(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            return db.RTLOBItem.Where(x => x.RTLOBHeaderID == rtlobHeaderID).ToList();
        }

        /// <summary>
        /// Selects all RTLOBHeader entities without tracking.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <returns>A list of RTLOBHeader entities.</returns>
        public static List<RTLOBHeader> SelectAllRTLOBHeaders(this IRenveFenDbContext db)
        {
            return db.RTLOBHeader.AsNoTracking().ToList();
        }

        /// <summary>
        /// Selects a specific RTLOBHeader by its ID, without tracking.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobHeaderID">The ID of the RTLOBHeader.</param>
        /// <returns>The corresponding RTLOBHeader entity or a new instance if not found.</returns>
        public static RTLOBHeader SelectRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // AsNoTracking means edits to the returned header are not saved by SaveChanges; use
            // TrackRTLOBHeader when the header will be modified.
            return db.RTLOBHeader.AsNoTracking().SingleOrDefault(x => x.RTLOBHeaderID == rtlobHeaderID) ?? new RTLOBHeader();
        }

        /// <summary>
        /// Selects the RTLOBHeader for a specific company by the CompanyID, without tracking.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="companyID">The ID of the Company.</param>
        /// <returns>The corresponding RTLOBHeader entity or a new instance if not found.</returns>
        public static RTLOBHeader SelectRTLOBHeaderByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Each company is expected to own at most one header; a second header for the same
            // company makes this throw. A miss returns an empty header whose CompanyID is left at
            // its default.
            return db.RTLOBHeader.AsNoTracking().SingleOrDefault(x => x.CompanyID == companyID) ?? new RTLOBHeader();
        }

        /// <summary>
        /// Tracks a specific RTLOBHeader by its ID.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="rtlobHeaderID">The ID of the RTLOBHeader.</param>
        /// <returns>The corresponding RTLOBHeader entity or a new instance if not found.</returns>
        public static RTLOBHeader TrackRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // A returned new instance is not attached; saving it requires adding it to the context
            // first.
            return db.RTLOBHeader.SingleOrDefault(x => x.RTLOBHeaderID == rtlobHeaderID) ?? new RTLOBHeader();
        }
    }
}
