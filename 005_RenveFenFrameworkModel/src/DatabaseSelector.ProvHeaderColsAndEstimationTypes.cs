using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Contains helper extension methods for the repetitious retrieval of multiple or individual rows of selected data entity types.
    /// </summary>
    public static partial class DatabaseSelector
    {
        #region "Object Retrievals - ProvCTCItem"

        /// <summary>
        /// Tracks a provision CTC item.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provCTCItemID">The provision CTC item identifier.</param>
        /// <returns></returns>
        public static ProvCTCItem TrackProvCTCItem(this IRenveFenDbContext db, long provCTCItemID)
        {
            // The result is attached to the context, so edits are saved by SaveChanges. When no
            // row has this ID, a new unattached ProvCTCItem is returned instead of null; saving it
            // requires adding it to the context first. Duplicate IDs make SingleOrDefault throw.
            return (db.ProvCTCItem.SingleOrDefault(x => x.ProvCTCItemID == provCTCItemID) ?? new ProvCTCItem());
        }

        /// <summary>
        /// Gets the provision items for a provision header.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The provision header identifier.</param>
        /// <returns></returns>
        public static List<ProvCTCItem> TrackProvCTCItemsForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Returns an empty list, never null, when the header has no items. Each item in the
            // list is tracked by the context.
            return (db.ProvCTCItem.Where(x => x.ProvHeaderID == provHeaderID).ToList());
        }

        /// <summary>
        /// Gets the provision items for a provision header and estimation type.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The provision header identifier.</param>
        /// <param name="provEstimationTypeID">The provision estimation type identifier.</param>
        /// <returns></returns>
        public static List<ProvCTCItem> TrackProvCTCItemsForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            // Both the header and the estimation type must match. No match yields an empty list.
            return (db.ProvCTCItem.Where(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID).ToList());
        }
        #endregion

        #region "ProvHeaderCol Object Selects"
        /// <summary>
        /// Selects from provision header col.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderColID">The provision header col identifier.</param>
        /// <returns></returns>
        public static ProvHeaderCol SelectProvHeaderCol(this IRenveFenDbContext db, int provHeaderColID)
        {
            // AsNoTracking returns a detached copy, so changes to it are not saved unless it is
            // attached. Use TrackProvHeaderCol for edits.
            return (db.ProvHeaderCol.AsNoTracking().SingleOrDefault(x => x.ProvHeaderColID == provHeaderColID) ?? new ProvHeaderCol());
        }

        /// <summary>
        /// Selects from provision header col.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The provision header identifier.</param>
        /// <returns></returns>
        public static List<ProvHeaderCol> SelectProvHeaderColsForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Detached rows, so changes are not saved. Returns an empty list when the header has
            // no columns.
            return (db.ProvHeaderCol.AsNoTracking().Where(x => x.ProvHeaderID == provHeaderID).ToList());
        }
        #endregion

        #region "ProvHeaderCol Object Tracks"
        /// <summary>
        /// Tracks the provision header col.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderColID">The provision header col identifier.</param>
        /// <returns></returns>
        public static ProvHeaderCol TrackProvHeaderCol(this IRenveFenDbContext db, int provHeaderColID)
        {
            // Tracked counterpart of SelectProvHeaderCol: a found column is attached for editing,
            // while a missing one comes back as a new, unattached ProvHeaderCol.
            return (db.ProvHeaderCol.SingleOrDefault(x => x.ProvHeaderColID == provHeaderColID) ?? new ProvHeaderCol());
        }

        /// <summary>
        /// Tracks the provision header col.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The provision header identifier.</param>
        /// <returns></returns>
        public static List<ProvHeaderCol> TrackProvHeaderColsForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Tracked rows, so edits are saved by SaveChanges on the same context.
            return (db.ProvHeaderCol.Where(x => x.ProvHeaderID == provHeaderID).ToList());
        }
        #endregion

        #region "Object Retrievals - Lookups"
        #region "Extension Method: SelectMineType - Mine Type Selector"
        /// <summary>
        /// Gets all of the mine types.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <returns></returns>
        public static List<MineType> SelectAllMineTypes(this IRenveFenDbContext db)
        {
            // Returns rows from raw SQL as untracked objects. Returns an empty list when the query
            // finds none.
            return (db.Database.SqlQuery<MineType>(MINETYPES_SELECT_ALL).ToList());
        }

        /// <summary>
        /// Selects the mine type.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="mineTypeID">The mine type identifier.</param>
        /// <returns></returns>
        public static MineType SelectMineType(this IRenveFenDbContext db, int mineTypeID)
        {
            // The SQL query bypasses change tracking, so the returned mine type is read-only. No
            // match yields an empty MineType instead of null, and more than one row throws.
            return (db.Database.SqlQuery<MineType>(MINETYPE_SELECT, mineTypeID).SingleOrDefault() ?? new MineType());
        }
        #endregion

        #region "Extension Method: SelectProvEstimationType - Estimation Type Selector"
        /// <summary>
        /// Selects from all ProvEstimationTypes.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <returns></returns>
        public static List<ProvEstimationType> SelectAllProvEstimationTypes(this IRenveFenDbContext db)
        {
            // Untracked results from raw SQL.
            return (db.Database.SqlQuery<ProvEstimationType>(PROVESTIMATIONTYPES_SELECT_ALL).ToList());
        }

		/// <summary>
		/// Selects the provison estimation type by provStateID.
		/// </summary>
		/// <param name="db">The database.</param>
		/// <param name="provStateID">The provison estimation type identifier.</param>
		/// <returns></returns>
		public static ProvEstimationType SelectProvEstimationType(this IRenveFenDbContext db, int provStateID)
        {
            // Despite the parameter name, the value is passed as the single argument to
            // PROVESTIMATIONTYPE_SELECT. SingleOrDefault throws if the query returns more than one
            // row, and a missing row yields an empty ProvEstimationType rather than null.
            return (db.Database.SqlQuery<ProvEstimationType>(PROVESTIMATIONTYPE_SELECT, provStateID).SingleOrDefault() ?? new ProvEstimationType());
        }
		#endregion

		#endregion
	}
}
