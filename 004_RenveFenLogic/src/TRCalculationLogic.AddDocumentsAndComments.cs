/*
 * Adds supporting documents, document-to-calculation links and comments for a TR year. Every
 * method first takes the lock through AccessLogic.GetLockOrFail, builds a new entity, and passes
 * the entity and a setter lambda to LogLogic.LogChange under the context's TransactionID. A
 * finally block releases the screen lock when the lock is once-off. AddDocumentAndItem also sets
 * Active to false on the existing links it finds for the group or item, and numbers the new link
 * after them. Creation stamps come from ProjectDateTime, which cuts the local time to whole
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>The clock the stored creation stamps use: the time cut to whole seconds.</summary>
        private static class ProjectDateTime
        {
            /// <summary>
            /// Removes the part of the tick count below one second and keeps the Kind. For example,
            /// 10:15:42.738 becomes 10:15:42.000, and a Local value stays Local.
            /// </summary>
            internal static DateTime Truncate(DateTime value) => new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
        }

        /// <summary>
        /// Stores the joined document as a new TRDocument row and returns the key the database
        /// assigns on save.
        /// </summary>
        public static async Task<long> AddDocument(
            IRenveFenDbContext db,
            int trYearID,
            string fileName,
            string calculationType,
            string[] document,
            LockInfo lockInfo)
        {
            // The lock is awaited outside the try. If GetLockOrFail throws, the finally block does
            // not run, so no release is tried for a lock that was never taken.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Create Document
                var doc = FileUtils.JoinFile(document);
                long trDocumentID = 0;
                // The calculation type is looked up by its code, and only its CalculationTypeID is
                // copied onto the new row.
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var newTRDocument = db.TRDocument.Create();
                db.TRDocument.Add(newTRDocument);
                // The ID argument is read when the call is made, before the lambda sets any field
                // and before a database key exists.
                LogLogic.LogChange(
                        db.TransactionID, newTRDocument.TRDocumentID, lockInfo.UserID,
                        newTRDocument,
                            newTR =>
                            {
                                // Zero leaves the key for the database to fill in on save, which
                                // the read after SaveChangesAsync relies on.
                                newTR.TRDocumentID = 0;
                                newTR.TRYearID = trYearID;
                                newTR.FileName = fileName;
                                newTR.CalculationTypeID = calcType.CalculationTypeID;
                                newTR.SupportingDocument = doc;
                                // DateTime.Now gives local time. Truncation stores it to the
                                // second, for example 14:03:07.5 is stored as 14:03:07.
                                newTR.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newTR.CreatedByUserID = lockInfo.UserID;
                            });
                // The await must finish before TRDocumentID is read below.
                await db.SaveChangesAsync();

                // The row is saved first, so the ID read here is the one the database assigned.
                trDocumentID = newTRDocument.TRDocumentID;
                return trDocumentID;
            }
            finally
            {
                // A once-off lock is released whether the body returned or threw; any other lock
                // stays with the caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Creates a new document and one new link to it, and sets the links already found for the
        /// same target to inactive. All of this goes to the database in a single SaveChangesAsync.
        /// </summary>
        public static async Task AddDocumentAndItem(
            IRenveFenDbContext db,
            int trYearID,
            string fileName,
            int calculationGroupID,
            long? calculationItemID,
            string calculationType,
            string[] document,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {

                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var doc = FileUtils.JoinFile(document);

                // Create Document
                var newTRDocument = db.TRDocument.Create();
                db.TRDocument.Add(newTRDocument);
                LogLogic.LogChange(
                        db.TransactionID, newTRDocument.TRDocumentID, lockInfo.UserID,
                        newTRDocument,
                            newTR =>
                            {
                                newTR.TRDocumentID = 0;
                                newTR.TRYearID = trYearID;
                                newTR.FileName = fileName;
                                newTR.CalculationTypeID = calcType.CalculationTypeID;
                                newTR.SupportingDocument = doc;
                                newTR.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newTR.CreatedByUserID = lockInfo.UserID;
                            });

                // Get sequence and increment it.
                List<TRDocumentItem> list = new List<TRDocumentItem>();
                // A null calculationItemID fetches the links for the whole calculation group; a
                // value fetches only the links for that item within the group.
                if (calculationItemID == null)
                    list = DatabaseSelector.TrackTRDocumentItemsByTRYearAndCalculationGroup(db, trYearID, calculationGroupID);
                else
                    list = DatabaseSelector.TrackTRDocumentItemsByTRYearAndCalculationGroupItem(db, trYearID, calculationGroupID, calculationItemID);

                // The new link is numbered one past the links found. Three existing links give
                // Sequence 4; an empty list gives Sequence 1, and the loop below then does
                // nothing.
                int sequence = list.Count + 1;
               
                // Obsolete away all active Document Items after...
                for (int i = 0; i < list.Count; i++)
                {
                    TRDocumentItem trd = list[i];
                    // Each existing link gets its own LogChange call under the same TransactionID
                    // as the new rows, so the change is recorded per link.
                    LogLogic.LogChange(
                            db.TransactionID, trd.TRDocumentItemID, lockInfo.UserID,
                                trd,
                                item =>
                                {
                                    // Only the links in the fetched list are set inactive; other
                                    // rows for the year are not touched.
                                    item.Active = false; // the model retires a link by Active (it has no ValidToDate)
                                });
                }


                // Create Document Item
                var newTRDocumentItem = db.TRDocumentItem.Create();
                db.TRDocumentItem.Add(newTRDocumentItem);
                LogLogic.LogChange(
                        db.TransactionID, newTRDocumentItem.TRDocumentItemID, lockInfo.UserID,
                        newTRDocumentItem,
                            newTRItem =>
                            {
                                newTRItem.TRDocumentItemID = 0;
                                // The link points to the document object rather than to an ID,
                                // because the document has no key yet. The save fills in the
                                // foreign key once the document row is inserted.
                                newTRItem.TRDocument = newTRDocument;
                                newTRItem.TRYearID = trYearID;
                                newTRItem.CalculationGroupID = calculationGroupID;
                                newTRItem.CalculationItemID = calculationItemID;
                                newTRItem.Sequence = sequence;
                                newTRItem.CalculationTypeID = calcType.CalculationTypeID;
                                newTRItem.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newTRItem.CreatedByUserID = lockInfo.UserID;

                            });
                // One save writes the new document, the inactive links and the new link together.
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Links a document that already exists, given by its key (for example the value
        /// AddDocument returns), to a group or item. No Sequence is set here, and no existing links
        /// are changed.
        /// </summary>
        public static async Task AddDocumentToItem(
            IRenveFenDbContext db,
            int trYearID,
            string calculationType,
            int calculationGroupID,
            long? calculationItemID,
            long trDocumentID,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);

                // Create Document Item
                var newTRDocumentItem = db.TRDocumentItem.Create();
                db.TRDocumentItem.Add(newTRDocumentItem);
                LogLogic.LogChange(
                        db.TransactionID, newTRDocumentItem.TRDocumentItemID, lockInfo.UserID,
                        newTRDocumentItem,
                            newTRItem =>
                            {
                                newTRItem.TRDocumentItemID = 0;
                                // The foreign key is set directly, because the document row
                                // already exists in the database.
                                newTRItem.TRDocumentID = trDocumentID;
                                newTRItem.TRYearID = trYearID;
                                newTRItem.CalculationGroupID = calculationGroupID;
                                newTRItem.CalculationItemID = calculationItemID;
                                newTRItem.CalculationTypeID = calcType.CalculationTypeID;
                                newTRItem.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newTRItem.CreatedByUserID = lockInfo.UserID;

                            });
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Stores a free-text comment against a year, a calculation group and an optional item,
        /// tagged with the calculation type found by its code.
        /// </summary>
        public static async Task AddGeneralComment(
            IRenveFenDbContext db,
            int trYearID,
            string calculationType,
            int calculationGroupID,
            long? calculationItemID,
            string comment,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Create Comment
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var newTRComment = db.TRComment.Create();
                db.TRComment.Add(newTRComment);
                LogLogic.LogChange(
                        db.TransactionID, newTRComment.TRCommentID, lockInfo.UserID,
                        newTRComment,
                            newComment =>
                            {
                                newComment.TRCommentID = 0;
                                newComment.TRYearID = trYearID;
                                newComment.CalculationGroupID = calculationGroupID;
                                // A null item ID attaches the comment to the group as a whole.
                                newComment.CalculationItemID = calculationItemID;
                                newComment.CalculationTypeID = calcType.CalculationTypeID;
                                newComment.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newComment.CreatedByUserID = lockInfo.UserID;
                                // The comment text is stored exactly as passed in.
                                newComment.Comment = comment;
                            });
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Builds a TRComment with the year, group, optional item, creation stamp, user and text,
        /// and records it through LogLogic.LogChange.
        /// </summary>
        public static async Task AddStructuredComment(
            IRenveFenDbContext db,
            int trYearID,
            string calculationType,
            int calculationGroupID,
            long? calculationItemID,
            string comment,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Create Comment
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var newTRComment = db.TRComment.Create();
                db.TRComment.Add(newTRComment);
                LogLogic.LogChange(
                        db.TransactionID, newTRComment.TRCommentID, lockInfo.UserID,
                        newTRComment,
                            newComment =>
                            {
                                newComment.TRCommentID = 0;
                                newComment.TRYearID = trYearID;
                                newComment.CalculationGroupID = calculationGroupID;
                                newComment.CalculationItemID = calculationItemID;
                                newComment.DateCreated = ProjectDateTime.Truncate(DateTime.Now);
                                newComment.CreatedByUserID = lockInfo.UserID;
                                newComment.Comment = comment;
                            });
            }
            finally
            {
                // As in the other methods, a once-off lock is released here even when the body
                // throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
