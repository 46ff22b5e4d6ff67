/*
 * Handles the comment and document edits of a TR calculation: one method returns the review
 * comments as XML, and the others delete a document item or change a comment row. Each method that
 * writes first takes the screen lock with AccessLogic.GetLockOrFail. It then reads and edits
 * tracked rows inside a try block and saves them with SaveChangesAsync. In finally it removes the
 * screen lock when lockInfo.OnceOff is set, so a one-off lock is released even when the edit
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        #region GetReviewCommentXML        
        public static async Task<string> GetReviewCommentXML(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[]? roles)
        {
            // CreateReviewCommentXML builds the header and the grid. No lock is taken here;
            // lockInfo and roles are only passed on.
            var (reviewCommentHeaderXML, reviewCommentGrid) = await CreateReviewCommentXML(db, trYearID, calculationType, calculationGroupID, calculationItemID, lockInfo, roles);

            // Both parts go under one root element named u. DisableFormatting keeps indentation
            // whitespace out of the returned string.
            var result = new XmlList("u");
            result.Add(reviewCommentHeaderXML);
            result.Add(reviewCommentGrid);

            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }
        #endregion
        #region RemoveDocumentFromItem
        public static async Task RemoveDocumentFromItem(IRenveFenDbContext db, string calculationType, long trDocumentItemID, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so a failed lock attempt never reaches the
            // finally that removes a once-off lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var needingCancelCalculationType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var trDocumentItem = DatabaseSelector.TrackTRDocumentItem(db, trDocumentItemID);
                // Collects the items of the same year and calculation type that belong to the same
                // document. Items of other calculation types are not in this list.
                var allDocumentsForThatCalcType = DatabaseSelector.SelectTRDocumentItemsByTRYearAndCalcType(db, trDocumentItem.TRYearID, needingCancelCalculationType.CalculationTypeID).FilterByDocument(trDocumentItem.TRDocumentID);
                // Drops the item being deleted from the in-memory list, so the count below holds
                // only its siblings.
                allDocumentsForThatCalcType.RemoveAll(x => x.TRDocumentItemID == trDocumentItemID);

                db.TRDocumentItem.Remove(trDocumentItem);
                LogLogic.LogDelete(db.TransactionID, trDocumentItem, lockInfo.UserID);

                // The parent document is deleted together with its last item. With two items,
                // removing one leaves a count of 1 and keeps the document; removing the other
                // leaves 0 and deletes it.
                if (allDocumentsForThatCalcType.Count == 0)
                {
                    var trDocument = DatabaseSelector.TrackTRDocument(db, trDocumentItem.TRDocumentID);
                    db.TRDocument.Remove(trDocument);
                    LogLogic.LogDelete(db.TransactionID, trDocument, lockInfo.UserID);
                }

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
        #region SetReviewCommentState
        public static async Task SetReviewCommentState(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, bool state, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var reviewComment = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, calcType.CalculationTypeID).FilterByItem(calculationGroupID, calculationItemID);

                // A review comment with CreatedByUserID 0 is left unchanged and nothing is saved,
                // but the lock is still released in finally.
                if (reviewComment.CreatedByUserID != 0)
                {
                    // The row from FilterByItem is fetched again by its ID through
                    // TrackTRReviewComment before it is changed.
                    var trReviewComment = DatabaseSelector.TrackTRReviewComment(db, reviewComment.TRReviewCommentID);
                    // The IsClosed edit is handed to LogChange as a lambda, along with the row ID
                    // and the user.
                    LogLogic.LogChange(db.TransactionID, trReviewComment.TRReviewCommentID, lockInfo.UserID, trReviewComment, rowToEdit =>
                    {
                        rowToEdit.IsClosed = state;
                    });

                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
        #region UpdateGeneralComment
        public static async Task UpdateGeneralComment(IRenveFenDbContext db, long trCommentID, string comment, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var trComment = DatabaseSelector.TrackTRComment(db, trCommentID);
                // Replaces the whole comment text of the row found by ID, going through LogChange
                // like the other edits.
                LogLogic.LogChange(db.TransactionID, trComment.TRCommentID, lockInfo.UserID, trComment, rowToEdit => rowToEdit.Comment = comment);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
        #region UpdateReviewComment
        public static async Task UpdateReviewComment(IRenveFenDbContext db, long trReviewCommentItemID, string comment, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Edits one review comment item by its own ID, not the TRReviewComment row whose
                // IsClosed SetReviewCommentState sets.
                var reviewComment = DatabaseSelector.TrackTRReviewCommentItem(db, trReviewCommentItemID);
                LogLogic.LogChange(db.TransactionID, reviewComment.TRReviewCommentItemID, lockInfo.UserID, reviewComment, rowToEdit => rowToEdit.Comment = comment);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
        #endregion
    }
}
