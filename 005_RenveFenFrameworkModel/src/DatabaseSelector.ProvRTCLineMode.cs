using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Framework.Model
{
    using Entities;

    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Tracks the prov rtc line mode.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provRTCLineModeID">The prov RTC line mode identifier.</param>
        public static ProvRTCLineMode TrackProvRTCLineMode(this IRenveFenDbContext db, long provRTCLineModeID)
        {

            // Returns a new, unsaved record when no row matches, so callers cannot tell "not
            // found" from null; SingleOrDefault throws if more than one row carries the ID. The
            // found record is change-tracked, so edits are saved by the context's next save.
            return db.ProvRTCLineMode.SingleOrDefault(x => x.ProvRTCLineModeID == provRTCLineModeID) ?? new ProvRTCLineMode();
        }

        /// <summary>
        /// Tracks the prov rtc line modes for prov header.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The prov header identifier.</param>
        public static List<ProvRTCLineMode> TrackProvRTCLineModesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {

            // Records stay tracked, so callers can change them and save through the same context.
            // An unknown header gives an empty list.
            return db.ProvRTCLineMode.Where(x => x.ProvHeaderID == provHeaderID).ToList();
        }

        /// <summary>
        /// Tracks the prov rtc line modes for prov header by estimation type.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The prov header identifier.</param>
        /// <param name="provEstimationTypeID">The prov estimation type identifier.</param>
        public static List<ProvRTCLineMode> TrackProvRTCLineModesForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {

            // Both filters must match; an empty list results when none do.
            return db.ProvRTCLineMode.Where(x =>
                x.ProvHeaderID == provHeaderID &&
                x.ProvEstimationTypeID == provEstimationTypeID
            ).ToList();
        }

        /// <summary>
        /// Selects all prov RTC items.
        /// </summary>
        /// <param name="db">The database.</param>
        public static List<ProvRTCItem> SelectAllProvRTCItems(this IRenveFenDbContext db)
        {

            // Loads every item into memory as detached copies; the list is empty when the table
            // is.
            return db.ProvRTCItem.AsNoTracking().ToList();
        }

        /// <summary>
        /// Selects the prov RTC item.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provRTCItemID">The prov RTC item identifier.</param>
        public static ProvRTCItem SelectProvRTCItem(this IRenveFenDbContext db, long provRTCItemID)
        {

            // AsNoTracking returns a detached copy, so changes made to it are not saved by the
            // context; use TrackProvRTCItem to edit. A missing ID gives an empty item, never null.
            return db.ProvRTCItem.AsNoTracking().SingleOrDefault(x => x.ProvRTCItemID == provRTCItemID) ?? new ProvRTCItem();
        }

        /// <summary>
        /// Selects the prov RTC items for prov header.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The prov header identifier.</param>
        public static List<ProvRTCItem> SelectProvRTCItemsForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {

            // Detached copies; an unknown header gives an empty list rather than null.
            return db.ProvRTCItem.AsNoTracking().Where(x => x.ProvHeaderID == provHeaderID).ToList();
        }

        /// <summary>
        /// Selects the prov RTC items for prov header by estimation type.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provHeaderID">The prov header identifier.</param>
        /// <param name="provEstimationTypeID">The prov estimation type identifier.</param>
        public static List<ProvRTCItem> SelectProvRTCItemsForProvHeaderByEstimationType(this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {

            return db.ProvRTCItem.AsNoTracking().Where(x =>
                x.ProvHeaderID == provHeaderID &&
                x.ProvEstimationTypeID == provEstimationTypeID
            ).ToList();
        }

        /// <summary>
        /// Selects the prov RTC items by calculation group.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calculationGroupID">The calculation group identifier.</param>
        public static List<ProvRTCItem> SelectProvRTCItemsByCalculationGroup(this IRenveFenDbContext db, int calculationGroupID)
        {

            // Filters on the group alone, across all provision headers.
            return db.ProvRTCItem.AsNoTracking().Where(x => x.CalculationGroupID == calculationGroupID).ToList();
        }

        /// <summary>
        /// Selects the prov RTC items by calculation item.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="calculationItemID">The calculation item identifier.</param>
        public static List<ProvRTCItem> SelectProvRTCItemsByCalculationItem(this IRenveFenDbContext db, long calculationItemID)
        {

            // CalculationItemID is nullable; items with no calculation item are never returned,
            // even though no long ID can match a null.
            return db.ProvRTCItem.AsNoTracking().Where(x => x.CalculationItemID.HasValue && x.CalculationItemID.Value == calculationItemID).ToList();
        }

        /// <summary>
        /// Tracks the prov RTC item.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="provRTCItemID">The prov RTC item identifier.</param>
        public static ProvRTCItem TrackProvRTCItem(this IRenveFenDbContext db, long provRTCItemID)
        {

            // Tracked like TrackProvRTCLineMode: edits to the returned item are saved on the next
            // save, and a missing ID yields a fresh, untracked empty item rather than null.
            return db.ProvRTCItem.SingleOrDefault(x => x.ProvRTCItemID == provRTCItemID) ?? new ProvRTCItem();
        }

    }
}
