/*
 * Manages review comments and supporting documents for a tax year's calculations.
 * DeleteLastReviewComment acquires a lock first. It then finds the comment header for a
 * calculation type, filtered by group and item. It removes that header's last comment item, plus
 * the header itself when no items would remain, logs each removal and saves once. A once-off lock
 * is released in a finally block. The XML getters take section rows and data rows from their
 * Create helpers, wrap them under a root "u" and serialize without formatting, while GetDocument
 * returns a stored document's content split into strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        public static async Task DeleteLastReviewComment(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, LockInfo lockInfo)
        {
            // The lock is taken before any read; because this call sits outside the try, a failure
            // here skips the finally block and no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var calculationTypeEntity = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var entity = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, calculationTypeEntity.CalculationTypeID).FilterByItem(calculationGroupID, calculationItemID);
                // Work goes on only when the matched header has a non-zero CreatedByUserID;
                // otherwise nothing is changed or saved.
                if (entity.CreatedByUserID != 0)
                {
                    var comments = DatabaseSelector.SelectTRReviewCommentItems(db, entity.TRReviewCommentID);
                    // "Last" follows the order SelectTRReviewCommentItems returns; only that one
                    // item is ever a candidate, never earlier ones.
                    var comment = comments.LastOrDefault();
                    // Only the lock holder's own latest comment can be removed; if someone else
                    // wrote it, the thread is left untouched.
                    if (comment != null && comment.CreatedByUserID == lockInfo.UserID)
                    {
                        var item = DatabaseSelector.TrackTRReviewCommentItem(db, comment.TRReviewCommentItemID);
                        db.TRReviewCommentItem.Remove(item);
                        LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);
                        // A count of 1 means the item being removed is the only one, so the header
                        // goes in the same save; with 3 items the header stays with 2.
                        if (comments.Count == 1)// delete the header
                        {
                            var deleteTRReviewComment = DatabaseSelector.TrackTRReviewComment(db, entity.TRReviewCommentID);
                            db.TRReviewComment.Remove(deleteTRReviewComment);
                            LogLogic.LogDelete(db.TransactionID, deleteTRReviewComment, lockInfo.UserID);
                        }

                        // Saving happens only when something was removed, committing item and
                        // header deletions together.
                        await db.SaveChangesAsync();
                    }
                }
            }
            finally
            {
                // Once-off locks are released whether the delete succeeded, was skipped or threw.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<string> GetAllReviewCommentXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            (var sectionRows, var dataRows) = await CreateAllReviewCommentXML(db, trYearID, lockInfo);
            // Section rows come before data rows under the "u" root.
            var returnXML = new XmlList("u") { sectionRows, dataRows }.ToXML().ToString(SaveOptions.DisableFormatting).ToString();

            return returnXML;
        }

        public static async Task<string> GetCommentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            (var sectionRows, var dataRows) = await CreateCommentXML(db, trYearID, calculationGroupID, calculationItemID, lockInfo, roles);
            var returnXML = new XmlList("u") { sectionRows, dataRows }.ToXML().ToString(SaveOptions.DisableFormatting);

            return returnXML;
        }

        public static async Task<string[]> GetDocument(IRenveFenDbContext db, long trDocumentId)
        {
            var supportingDocument = await DatabaseSelector.SelectTRDocument(db, trDocumentId);
            // The stored content is split by FileUtils.SplitFile and the resulting array is
            // returned unchanged.
            return FileUtils.SplitFile(supportingDocument.SupportingDocument);
        }

        public static async Task<string> GetDocumentXML(IRenveFenDbContext db, int trYearID, string calculationType, LockInfo lockInfo, string[] roles)
        {
            (var sectionRows, var dataRows) = await CreateDocumentXML(db, trYearID, calculationType, lockInfo, roles);
            var returnXML = new XmlList("u") { sectionRows, dataRows }.ToXML().ToString(SaveOptions.DisableFormatting);

            return returnXML;
        }

        public static async Task<string> GetItemDocumentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            (var sectionRows, var dataRows) = await CreateItemDocumentXML(db, trYearID, calculationGroupID, calculationItemID, lockInfo, roles);
            var returnXML = new XmlList("u") { sectionRows, dataRows }.ToXML().ToString(SaveOptions.DisableFormatting);

            return returnXML;
        }
    }//end class
}//end namespace
