/*
 * Extension methods on the context that load DISBS and DTC entities by key or by calculation
 * header. Methods named Select use AsNoTracking, so edits to what they return are not saved, while
 * Track methods keep change tracking on so edits persist when the same context saves. Single-row
 * lookups use SingleOrDefault, which throws when more than one row matches, and return a freshly
 * constructed entity instead of null when none does. List lookups return an empty list when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model {
    public static partial class DatabaseSelector {
        /// <summary>
        /// When no row matches, the new instance that is returned is never added to the context, so
        /// a later save does not insert it.
        /// </summary>
        public static DISBSItem SelectDISBSItem(this IRenveFenDbContext db, long disbsItemID) {
            return db.DISBSItem.AsNoTracking().SingleOrDefault(x => x.DISBSItemID == disbsItemID) 
                ?? new DISBSItem();
        }

        public static DISBSItem TrackDISBSItem(this IRenveFenDbContext db, long disbsItemID) {
            return db.DISBSItem.SingleOrDefault(x => x.DISBSItemID == disbsItemID)
                ?? new DISBSItem();
        }

        public static DISBSMapping TrackDISBSMapping(this IRenveFenDbContext db, long disbsMappingID) {
            return db.DISBSMapping.SingleOrDefault(x => x.DISBSMappingID == disbsMappingID)
                ?? new DISBSMapping();
        }

        public static List<DISBSMapping> TrackDISBSMappingsByDISBSItem(this IRenveFenDbContext db, long disbsItemID) {
            return db.DISBSMapping.Where(x => x.DISBSItemID == disbsItemID)
                .ToList();
        }

        public static DISBSSplitMapping TrackDISBSSplitMapping(this IRenveFenDbContext db, long disbsSplitMappingID) {
            return db.DISBSSplitMapping.SingleOrDefault(x => x.DISBSSplitMappingID == disbsSplitMappingID)
                ?? new DISBSSplitMapping();
        }

        public static DISBSSplitMappingItem TrackDISBSSplitMappingItem(this IRenveFenDbContext db, long disbsSplitMappingItemID) {
            return db.DISBSSplitMappingItem.SingleOrDefault(x => x.DISBSSplitMappingItemID == disbsSplitMappingItemID)
                ?? new DISBSSplitMappingItem();
        }

        public static DTCItem SelectDTCItem(this IRenveFenDbContext db, long dtcItemID) {
            return db.DTCItem.AsNoTracking().SingleOrDefault(x => x.DTCItemID == dtcItemID)
                ?? new DTCItem();
        }

        /// <summary>
        /// This looks up by LinkedDTCItemID, not the primary key, so two items sharing one linked
        /// ID make SingleOrDefault throw InvalidOperationException.
        /// </summary>
        public static DTCItem SelectDTCItemByLinked(this IRenveFenDbContext db, long linkedDTCItemID) {
            return db.DTCItem.AsNoTracking().SingleOrDefault(x => x.LinkedDTCItemID == linkedDTCItemID)
                ?? new DTCItem();
        }

        /// <summary>
        /// This is the only asynchronous query here; ToListAsync is the Entity Framework extension,
        /// and the list is empty when the header has no items.
        /// </summary>
        public static async Task<List<DTCItem>> SelectDTCItems(this IRenveFenDbContext db, int calcHeaderID) {
            return await db.DTCItem.AsNoTracking().Where(x => x.CalcHeaderID == calcHeaderID).ToListAsync();
        }

        public static DTCItem TrackDTCItem(this IRenveFenDbContext db, long dtcItemID) {
            return db.DTCItem.SingleOrDefault(x => x.DTCItemID == dtcItemID)
                ?? new DTCItem();
        }

        /// <summary>
        /// Every returned item is tracked, so changes to any of them are written on the context's
        /// next save.
        /// </summary>
        public static List<DTCItem> TrackDTCItems(this IRenveFenDbContext db, int calcHeaderID) {
            return db.DTCItem.Where(x => x.CalcHeaderID == calcHeaderID)
                .ToList();
        }

        public static List<DTCMapping> SelectDTCMappings(this IRenveFenDbContext db, int calcHeaderID) {
            return db.DTCMapping.AsNoTracking().Where(x => x.CalcHeaderID == calcHeaderID)
                .ToList();
        }
    }
}
