/*
 * Extension methods on the context that read GLR headers, items, journals and mappings and DTC
 * opening balances, each as one standalone query with no shared state. Most Select methods return
 * untracked data (AsNoTracking or raw SQL), while Track methods return entities the context
 * tracks, so edits to them are saved with the context. Single-row lookups give a new, empty entity
 * instead of null when nothing matches, so callers must check its key rather than test for null.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region Operations
        /// <summary>
        /// Tracked, with an empty list when the tax year has no rows.
        /// </summary>
        public static List<DTCOpeningBalance> TrackDTCOpeningBalancesByTaxYear(this IRenveFenDbContext db, int taxYearID) =>
            db.DTCOpeningBalance
                .Where(x => x.TaxYearID == taxYearID)
                .ToList();

        /// <summary>
        /// Raw SQL from GLRHEADER_SELECT, so the header is not tracked. SingleOrDefault throws if
        /// the query returns more than one row.
        /// </summary>
        public static GLRHeader SelectGLRHeader(this IRenveFenDbContext db, int glrHeaderID) =>
            db.Database.SqlQuery<GLRHeader>(GLRHEADER_SELECT, glrHeaderID)
                .SingleOrDefault() ?? new GLRHeader();

        public static GLRHeader SelectGLRHeaderByCompanyTaxPeriod(this IRenveFenDbContext db, int companyID, int taxPeriodID) =>
            db.Database.SqlQuery<GLRHeader>(GLRHEADER_SELECT_BY_COMPANY_TAXPERIOD, companyID, taxPeriodID)
                .SingleOrDefault() ?? new GLRHeader();

        /// <summary>
        /// The blank GLRItem returned on no match is not attached to the context, so saving the
        /// context does not store it.
        /// </summary>
        public static GLRItem SelectGLRItem(this IRenveFenDbContext db, long glrItemID) =>
            db.GLRItem
                .AsNoTracking()
                .SingleOrDefault(x => x.GLRItemID == glrItemID)
                ?? new GLRItem();

        /// <summary>
        /// Sorted by Sequence, as TrackGLRItems is, so both return items in the same order.
        /// </summary>
        public static List<GLRItem> SelectGLRItems(this IRenveFenDbContext db, int glrHeaderID) =>
            db.GLRItem
                .AsNoTracking()
                .Where(x => x.GLRHeaderID == glrHeaderID)
                .OrderBy(x => x.Sequence)
                .ToList();

        public static GLRItem TrackGLRItem(this IRenveFenDbContext db, long glrItemID) =>
            db.GLRItem
                .SingleOrDefault(x => x.GLRItemID == glrItemID)
                ?? new GLRItem();

        public static List<GLRItem> TrackGLRItems(this IRenveFenDbContext db, int glrHeaderID) =>
            db.GLRItem
                .Where(x => x.GLRHeaderID == glrHeaderID)
                .OrderBy(x => x.Sequence)
                .ToList();

        /// <summary>
        /// The tracked GLR items that the GLR worksheet mappings point at (ItemID is the GLRItemID) whose mapping type, the
        /// part of the mapping's ItemType after "GLR:" (e.g. "GLR:FO"), is one of <paramref name="itemTypes"/>. The ids are
        /// read in pages of 1000, so a long mapping list never makes one oversized IN list.
        /// </summary>
        public static List<GLRItem> TrackGLRItemsPaginated(this IRenveFenDbContext db, List<WorksheetMapping> glrMappings, string[] itemTypes)
        {
            const int pageSize = 1000;
            // ElementAtOrDefault(1) gives null for an ItemType with no colon, which matches no
            // item type. Distinct keeps an item shared by several mappings from being loaded
            // twice.
            var glrItemIDs = glrMappings
                .Where(m => m.ItemType != null && itemTypes.Contains(m.ItemType.Split(':').ElementAtOrDefault(1)))
                .Select(m => m.ItemID)
                .Distinct()
                .ToList();
            var items = new List<GLRItem>();
            // For 2500 ids the pages start at 0, 1000 and 2000 and hold 1000, 1000 and 500 ids,
            // one query each. Results come back in page order, not by Sequence.
            for (var page = 0; page < glrItemIDs.Count; page += pageSize)
            {
                var pageIDs = glrItemIDs.Skip(page).Take(pageSize).ToList();
                items.AddRange(db.GLRItem.Where(x => pageIDs.Contains(x.GLRItemID)).ToList());
            }
            return items;
        }

        /// <summary>
        /// Eager-loads the credit and debit items. Unlike the other Select methods it does not call
        /// AsNoTracking, so the journals and their items are tracked.
        /// </summary>
        public static List<GLRJournal> SelectGLRJournals(this IRenveFenDbContext db, int glrHeaderID) =>
            db.GLRJournal
                .Include(j => j.CRItem)
                .Include(j => j.DRItem)
                .Where(j => j.GLRHeaderID == glrHeaderID)
                .ToList();

        public static GLRJournal TrackGLRJournal(this IRenveFenDbContext db, long glrJournalID) =>
            db.GLRJournal
                .SingleOrDefault(x => x.GLRJournalID == glrJournalID)
                ?? new GLRJournal();

        public static List<GLRJournal> TrackGLRJournals(this IRenveFenDbContext db, int glrHeaderID) =>
            db.GLRJournal
                .Where(x => x.GLRHeaderID == glrHeaderID)
                .ToList();

        public static List<GLRMapping> SelectGLRMappings(this IRenveFenDbContext db, int glrHeaderID) =>
            db.GLRMapping
                .AsNoTracking()
                .Where(x => x.GLRHeaderID == glrHeaderID)
                .ToList();
        #endregion
    }
}
