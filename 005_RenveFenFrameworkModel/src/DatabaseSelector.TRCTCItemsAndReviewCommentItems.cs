//------------------------------------------------------------------------------
// RenveFen DB Context Selection
//------------------------------------------------------------------------------

using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Collections.Generic;
using RenveFen.Framework.Model.Entities;
using LazyCache;

namespace RenveFen.Framework.Model
{
    //------------------------------------------------------------------------------
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Entities returned here are tracked by the context, so edits to them are saved by the
        /// next SaveChanges; an unmatched ID yields an empty list.
        /// </summary>
        public static List<MergedReportClassifier> TrackMergedReportClassifiersByMergedReport(this IRenveFenDbContext db, int mergedReportID)
        {
            return db.MergedReportClassifier.Where(x => x.MergedReportID == mergedReportID).ToList();
        }

        public static List<TRReviewCommentItem> SelectTRReviewCommentItems(this IRenveFenDbContext db, int trReviewCommentID)
        {
            // Read-only counterpart of TrackTRReviewCommentItems: AsNoTracking leaves the items
            // detached, so changes to them are not persisted. Both return items in Sequence order.
            return db.TRReviewCommentItem.AsNoTracking().Where(x => x.TRReviewCommentID == trReviewCommentID).OrderBy(x => x.Sequence).ToList();
        }

        public static TRReviewCommentItem TrackTRReviewCommentItem(this IRenveFenDbContext db, long trReviewCommentItemID)
        {
            // SingleOrDefault throws if two rows share the ID. A missing row yields a new,
            // unattached item rather than null, so callers cannot test for null, and editing that
            // placeholder inserts nothing unless it is added to the set.
            return db.TRReviewCommentItem.SingleOrDefault(x => x.TRReviewCommentItemID == trReviewCommentItemID) ?? new TRReviewCommentItem();
        }

        public static List<TRReviewCommentItem> TrackTRReviewCommentItems(this IRenveFenDbContext db, long trReviewCommentID)
        {
            return db.TRReviewCommentItem.Where(x => x.TRReviewCommentID == trReviewCommentID).OrderBy(x => x.Sequence).ToList();
        }

        // =================================================================================================================================

        public static TRCTCItem SelectTRCTCItem(this IRenveFenDbContext db, long trCTCItemID)
        {
            // Same empty-object fallback as TrackTRCTCItem, but the result is detached, so changes
            // to it are not saved.
            return db.TRCTCItem.AsNoTracking().SingleOrDefault(x => x.TRCTCItemID == trCTCItemID) ?? new TRCTCItem();
        }

        public static List<TRCTCItem> SelectTRCTCItems(this IRenveFenDbContext db, int trYearID)
        {
            return db.TRCTCItem.AsNoTracking().Where(x => x.TRYearID == trYearID).ToList();
        }

        public static TRCTCItem SelectTRCTCItemGroupTotal(this IRenveFenDbContext db, int trYearID, string groupCode)
        {
            // A group's total row is the one for the year and group code with both
            // CalculationItemID and CompanyIncomeCategoryID null. The CalculationGroup navigation
            // is resolved in the query itself, and a second matching row makes SingleOrDefault
            // throw.
            return db.TRCTCItem.AsNoTracking().SingleOrDefault(x => 
                x.TRYearID == trYearID && 
                x.CalculationGroup.GroupCode == groupCode && 
                x.CalculationItemID == null &&
                x.CompanyIncomeCategoryID == null) 
                ?? new TRCTCItem();
        }

        public static List<TRCTCItem> SelectTRCTCItemsByCalculationGroup(this IRenveFenDbContext db, int calculationGroupID)
        {
            // No OrderBy here or below, so row order is whatever the database returns.
            return db.TRCTCItem.AsNoTracking().Where(x => x.CalculationGroupID == calculationGroupID).ToList();
        }
        public static List<TRCTCItem> SelectTRCTCItemsByCalculationItem(this IRenveFenDbContext db, long calculationItemID)
        {
            return db.TRCTCItem.AsNoTracking().Where(x => x.CalculationItemID == calculationItemID).ToList();
        }


        public static TRCTCItem TrackTRCTCItem(this IRenveFenDbContext db, long trCTCItemID)
        {
            // Tracked lookup: edits to a found item persist on SaveChanges.
            return db.TRCTCItem.SingleOrDefault(x => x.TRCTCItemID == trCTCItemID) ?? new TRCTCItem();
        }

    }
}
