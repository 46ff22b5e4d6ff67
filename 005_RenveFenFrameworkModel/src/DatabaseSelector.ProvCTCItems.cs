/*
 * Extension methods on IRenveFenDbContext read the ProvCTCLineMode and ProvCTCItem sets, filtered
 * by key, provision header, estimation type, calculation group or calculation item. Each Select
 * method applies AsNoTracking, so its entities are detached and the context does not save edits to
 * them. Each Track method leaves tracking on, so a caller can change the returned entities and
 * save them through the same context. Both single-record lookups return a fresh entity instead of
 * null when the key is missing. Every query runs at once through ToList or SingleOrDefault, so no
 * deferred query leaves a method.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {

        #region Provision CTC Line Modes

        public static List<ProvCTCLineMode> SelectProvCTCLineModesByCalculationItem(this IRenveFenDbContext db,
                                                                                      long calculationItemID)
        {
            // CalculationItemID is nullable, so the HasValue test keeps rows with no calculation
            // item out of the result; an ID that matches nothing gives an empty list rather than
            // null.
            var result = db.ProvCTCLineMode
                           .AsNoTracking()
                           .Where(x => x.CalculationItemID.HasValue &&
                                       x.CalculationItemID.Value == calculationItemID
                                 )
                           .ToList();

            return result;
        }

        /// <summary>
        /// Select a ProvCTCLineMode record.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="provCTCLineModeID"></param>
        /// <returns></returns>
        public static ProvCTCLineMode TrackProvCTCLineMode(this IRenveFenDbContext db,
                                                           long provCTCLineModeID)
        {
            // SingleOrDefault throws if more than one row has this key. When no row matches, the
            // new ProvCTCLineMode is not attached to the context, so the caller must add it before
            // SaveChanges will insert it.
            var result = db.ProvCTCLineMode
                           .SingleOrDefault( x => x.ProvCTCLineModeID == provCTCLineModeID ) ?? new ProvCTCLineMode( );

            return result;
        }


        public static List<ProvCTCLineMode> TrackProvCTCLineModesForProvHeader(this IRenveFenDbContext db,
                                                                               int provHeaderID)
        {
            // With no AsNoTracking, the context tracks these rows, so changes the caller makes to
            // them are written on that context's next SaveChanges.
            var result = db.ProvCTCLineMode
                .Where(x => x.ProvHeaderID == provHeaderID)
                .ToList();

            return result;
        }


        public static List<ProvCTCLineMode> TrackProvCTCLineModesForProvHeaderByEstimationType(this IRenveFenDbContext db,
                                                                                               int provHeaderID,
                                                                                               int provEstimationTypeID)
        {
            // Both conditions must hold, so the result is the header's line modes limited to one
            // estimation type.
            var result = db.ProvCTCLineMode
                .Where(x => x.ProvHeaderID == provHeaderID && 
                            x.ProvEstimationTypeID == provEstimationTypeID)
                .ToList();

            return result;
        }

        #endregion


        #region ProvCTCItem

        public static List<ProvCTCItem> SelectAllProvCTCItems(this IRenveFenDbContext db)
        {
            // No filter is applied, so the whole table is loaded into memory.
            var result = db.ProvCTCItem
                           .AsNoTracking()
                           .ToList();

            return result;
        }


        /// <summary>
        /// Select a ProvCTCItem record.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="provCTCItemID"></param>
        /// <returns></returns>
        public static ProvCTCItem SelectProvCTCItem(this IRenveFenDbContext db,
                                                    long provCTCItemID)
        {
            // Uses the same empty-entity fallback as TrackProvCTCLineMode, but whether or not a
            // row is found, the result is never tracked.
            var result = db.ProvCTCItem
                           .AsNoTracking( )
                           .SingleOrDefault(x => x.ProvCTCItemID == provCTCItemID) ?? new ProvCTCItem();

            return result;
        }


        public static List<ProvCTCItem> SelectProvCTCItemsForProvHeader(this IRenveFenDbContext db,
                                                                        int provHeaderID)
        {
            // AsNoTracking after Where works the same as before it, because the query only runs at
            // ToList.
            var result = db.ProvCTCItem
                .Where(x => x.ProvHeaderID == provHeaderID)
                .AsNoTracking()
                .ToList();

            return result;
        }


        public static List<ProvCTCItem> SelectProvCTCItemsForProvHeaderByEstimationType(this IRenveFenDbContext db,
                                                                                        int provHeaderID,
                                                                                        int provEstimationTypeID)
        {
            var result = db.ProvCTCItem
                .Where(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID)
                .AsNoTracking()
                .ToList();

            return result;
        }


        public static List<ProvCTCItem> SelectProvCTCItemsByCalculationGroup(this IRenveFenDbContext db,
                                                                             int calculationGroupID)
        {
            // A group ID with no items gives an empty list.
            var result = db.ProvCTCItem
                           .Where(x => x.CalculationGroupID == calculationGroupID)
                           .AsNoTracking()
                           .ToList();

            return result;
        }


        public static List<ProvCTCItem> SelectProvCTCItemsByCalculationItem(this IRenveFenDbContext db,
                                                                            long calculationItemID)
        {
            // Applies the same filter as SelectProvCTCLineModesByCalculationItem, so rows with a
            // null CalculationItemID never match, and returns detached items.
            var result = db.ProvCTCItem
                           .Where(x => x.CalculationItemID.HasValue && 
                                       x.CalculationItemID.Value == calculationItemID)
                           .AsNoTracking()
                           .ToList();

            return result;
        }

        #endregion


    }
}
