/*
 * Extension methods on IRenveFenDbContext that read CTCItem and DDTHeader rows by ID, by
 * calculation header, or by group. The Select methods other than
 * SelectCTCItemsIncludingCalculationItem use AsNoTracking, so their results are detached
 * snapshots. The Track methods and that Include variant leave entities tracked, so edits reach the
 * database on a later save. Single-row lookups return a new empty entity instead of null when
 * nothing matches.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SimpleInjector;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// SingleOrDefault throws if more than one row matches. On no match the fallback new
        /// CTCItem() means callers get a non-null object and must look at its fields to tell it
        /// from a real row.
        /// </summary>
        public static CTCItem SelectCTCItem(this IRenveFenDbContext db, long ctcItemID)
        {
            return db.CTCItem
                     .AsNoTracking()
                     .SingleOrDefault(x => x.CTCItemID == ctcItemID) ?? new CTCItem();
        }

        public static List<CTCItem> SelectCTCItems(this IRenveFenDbContext db, int calcHeaderID)
        {
            return db.CTCItem
                     .AsNoTracking()
                     .Where(x => x.CalcHeaderID == calcHeaderID)
                     .ToList();
        }

        /// <summary>
        /// Without AsNoTracking, the returned items and their eagerly loaded CalculationItem are
        /// tracked by the context.
        /// </summary>
        public static List<CTCItem> SelectCTCItemsIncludingCalculationItem(this IRenveFenDbContext db,
            int calcHeaderId)
        {
            return db.CTCItem
                     .Include(x => x.CalculationItem)
                     .Where(x => x.CalcHeaderID == calcHeaderId)
                     .ToList();
        }

        /// <summary>
        /// Selects the row for one named item within a group and skips per-income-category rows by
        /// requiring CompanyIncomeCategoryID to be null. The navigation properties in the filter
        /// become joins in the query.
        /// </summary>
        public static CTCItem SelectCTCItemGroupItemTotal(this IRenveFenDbContext db, int calcHeaderId, string groupCode,
            string groupItemDisplayText)
        {
            return db.CTCItem
                     .AsNoTracking()
                     .SingleOrDefault(x => x.CalcHeaderID == calcHeaderId &&
                                           x.CalculationGroup.GroupCode == groupCode &&
                                           x.CompanyIncomeCategoryID == null &&
                                           x.CalculationItem.DisplayText == groupItemDisplayText) ?? new CTCItem();
        }

        /// <summary>
        /// The group total is the row with neither an item nor an income category set. Two such
        /// rows for the same header and group code would make SingleOrDefault throw.
        /// </summary>
        public static CTCItem SelectCTCItemGroupTotal(this IRenveFenDbContext db, int calcHeaderID, string groupCode)
        {
            return db.CTCItem
                     .AsNoTracking()
                     .SingleOrDefault(x => x.CalcHeaderID == calcHeaderID &&
                                           x.CalculationGroup.GroupCode == groupCode &&
                                           x.CalculationItemID == null &&
                                           x.CompanyIncomeCategoryID == null) ?? new CTCItem();
        }

        /// <summary>
        /// The new CTCItem returned on no match is not attached to the context, so saving changes
        /// does not persist it.
        /// </summary>
        public static CTCItem TrackCTCItem(this IRenveFenDbContext db, long ctcItemID)
        {
            return db.CTCItem
                     .SingleOrDefault(x => x.CTCItemID == ctcItemID) ?? new CTCItem();
        }

        /// <summary>
        /// Loads each item's CalculationItem in the same query and keeps all results tracked for
        /// updates.
        /// </summary>
        public static List<CTCItem> TrackCTCItems(this IRenveFenDbContext db, int calcHeaderID)
        {
            return db.CTCItem
                     .Where(x => x.CalcHeaderID == calcHeaderID)
                     .Include(x => x.CalculationItem)
                     .ToList();
        }

        public static DDTHeader SelectDDTHeader(this IRenveFenDbContext db, int ddtHeaderID)
        {
            return db.DDTHeader
                     .AsNoTracking()
                     .SingleOrDefault(x => x.DDTHeaderID == ddtHeaderID) ?? new DDTHeader();
        }
    }
}
