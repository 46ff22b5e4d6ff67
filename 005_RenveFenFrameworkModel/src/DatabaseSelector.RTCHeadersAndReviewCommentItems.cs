/*
 * Looks up RTC headers and calc review comment items through extension methods on the database
 * context, in two kinds. Select methods read with AsNoTracking, so their results are detached
 * snapshots. Track methods leave tracking on, so edits to the returned entities can be saved
 * through the same context. Single-entity lookups never return null: a missing row yields a new,
 * empty entity that the context does not track.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model;

public static partial class DatabaseSelector
{
    #region NoTrack
    /// <summary>
    /// Finds the RTC header through its calc header's tax period; if two RTC headers join to that
    /// period, SingleOrDefault throws rather than picking one.
    /// </summary>
    public static RTCHeader SelectRTCHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
    {
        var rtcHeader = (from rtch in db.RTCHeader.AsNoTracking()
                         join ch in db.CalcHeader.AsNoTracking() on rtch.CalcHeaderID equals ch.Id
                         where ch.TaxPeriodId == taxPeriodID
                         select rtch).SingleOrDefault()
                        ?? new RTCHeader();

        return rtcHeader;
    }
    #endregion
    #region Tracking
    public static RTCHeader TrackRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
    {
        var rtcHeader = db.RTCHeader.SingleOrDefault(x => x.RTCHeaderID == rtcHeaderID)
                        ?? new RTCHeader();
        return rtcHeader;
    }

    public static RTCHeader TrackRTCHeaderByCalcHeader(this IRenveFenDbContext db, int calcHeaderID)
    {
        var rtcHeader = db.RTCHeader.SingleOrDefault(x => x.CalcHeaderID == calcHeaderID)
                        ?? new RTCHeader();
        return rtcHeader;
    }    

    /// <summary>
    /// Uses the same join as the read-only lookup, but the result stays tracked, so changes reach
    /// the database on save.
    /// </summary>
    public static RTCHeader TrackRTCHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
    {
        var rtcHeader = (from rtch in db.RTCHeader
                         join ch in db.CalcHeader on rtch.CalcHeaderID equals ch.Id
                         where ch.TaxPeriodId == taxPeriodID
                         select rtch).SingleOrDefault()
                        ?? new RTCHeader();

        return rtcHeader;
    }

    public static List<CalcReviewCommentItem> SelectCalcReviewCommentItems(this IRenveFenDbContext db, int calcReviewCommentID)
    {
        // Ordering by Sequence returns items sorted by that value, so sequences 3, 1, 2 come back
        // as 1, 2, 3; no match gives an empty list.
        var commentItems = db.CalcReviewCommentItem.AsNoTracking()
            .Where(x => x.CalcReviewCommentId == calcReviewCommentID)
            .OrderBy(x => x.Sequence).ToList();
        return commentItems;
    }

    public static CalcReviewCommentItem TrackCalcReviewCommentItem(this IRenveFenDbContext db, long calcReviewCommentItemID)
    {
        var calcReviewCommentItem = db.CalcReviewCommentItem.SingleOrDefault(x => x.Id == calcReviewCommentItemID)
                        ?? new CalcReviewCommentItem();
        return calcReviewCommentItem;
    }

    public static List<CalcReviewCommentItem> TrackCalcReviewCommentItems(this IRenveFenDbContext db, long calcReviewCommentID)
    {
        var commentItems = db.CalcReviewCommentItem
            .Where(x => x.CalcReviewCommentId == calcReviewCommentID)
            .OrderBy(x => x.Sequence).ToList();
        return commentItems;
    }
    #endregion

    #region CalcReviewComment

    public static List<CalcReviewComment> SelectAllCalcReviewComments(this IRenveFenDbContext db)
    {
        // Loads every row of the table untracked, with no filter or ordering.
        var comments = db.CalcReviewComment.AsNoTracking().ToList();
        return comments;
    }
    #endregion CalcReviewComment
}
