/*
 * Builds the data for a review-comments screen of a TR year, and deletes single documents or
 * general comments while holding a screen lock. CreateReviewCommentXML loads the calculation type,
 * year, company, states and the matching review comment with its items, then tries to take the
 * lock. Only when the lock is obtained does it ask whether the year is editable and whether review
 * comments are allowed. It returns copied tag objects plus an empty grid. Each delete method first
 * requires the lock, removes the tracked entity, logs the delete, saves, and releases a once-off
 * lock in a finally block.
 */
using Serilog.Parsing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// One logger shared by the methods in this file; each method wraps its body in a
        /// TraceMethod scope that records its parameters.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRCalculationLogic));

        /// <summary>
        /// Returns the screen content as a "d" tag list and a grid; roles are passed on to the
        /// editability and review-permission checks.
        /// </summary>
        public static async Task<GridResult> CreateReviewCommentXML(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            CalculationType typeEntity;
            RenveFen.Framework.Model.Entities.TRYear item;
            RenveFen.Framework.Model.Entities.Company company;
            List<CalculationState> allStates;
            CalculationState state;
            TRReviewComment trReviewComment;
            List<TRReviewCommentItem> trReviewCommentItems;
            // Both flags stay false unless the lock is obtained, so a caller without the lock gets
            // a read-only screen.
            bool editable = false;
            bool allowReviewComments = false;
            bool allowMasterFileEdits;
            RenveFen.Framework.Model.Entities.Lock lockEntity;

            using (logger.TraceMethod("CreateReviewCommentXML(IRenveFenDbContext, Int32, String, Int32, Nullable`1, LockInfo, String[])")
                .AddParameters(nameof(db), db)
                .AddParameters(nameof(calculationType), calculationType)
                .AddParameters(nameof(trYearID), trYearID)
                .AddParameters(nameof(calculationGroupID), calculationGroupID)
                .AddParameters(nameof(calculationItemID), calculationItemID)
                .AddParameters(nameof(lockInfo), lockInfo)
                .AddParameters(nameof(roles), roles))
            {
                typeEntity = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                item = DatabaseSelector.SelectTRYear(db, trYearID);
                company = await DatabaseSelector.SelectCompany(db, item.CompanyID);
                allStates = DatabaseSelector.SelectAllCalculationStates(db);
                state = allStates.FilterItem(item.CalculationStateID);
                List<TRReviewComment> trReviewComments = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, typeEntity.CalculationTypeID);
                trReviewComment = trReviewComments.FilterByItem(calculationGroupID, calculationItemID);
                // The matching comment's ID is read with no null check, so a comment must exist
                // for this group and item.
                trReviewCommentItems = DatabaseSelector.SelectTRReviewCommentItems(db, trReviewComment.TRReviewCommentID);

                (allowMasterFileEdits, lockEntity) = await AccessLogic.TryGetLock(db, lockInfo);
                // Loads the lock's creator for display, so lockEntity must be non-null on both
                // paths.
                User lockCreator = await DatabaseSelector.SelectUser(db, lockEntity.CreatedByUserID);

                if (allowMasterFileEdits == true)
                {
                    editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
                    // The current item count is passed in along with the roles and the year's
                    // state.
                    allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, item.CalculationStateID, allStates, trReviewCommentItems.Count);
                }

                CalcType calcType = new CalcType() { Value = "TR_CTC_Review_Comments" };
                calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
                calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
                calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

                RenveFen.Data.Lock lockObj = new RenveFen.Data.Lock()
                {
                    UserName = lockCreator.FirstName + " " + lockCreator.LastName,
                    LockInfo = allowMasterFileEdits == true ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockEntity),
                    LockExpiry = LockLogic.GetLockExpiry(lockEntity)
                };

                CalcType calcTypeTag = calcType;
                // Entity fields are copied onto the already populated lock object, which becomes
                // the lock tag.
                RenveFen.Data.Lock lockTag = InitHelper.CopyFrom(lockObj, lockEntity);

                CurrentCalculation currentCalculation = new CurrentCalculation()
                {
                    StateName = state.StateName,
                    Editable = editable,
                    AllowReviewComments = allowReviewComments
                };

                RenveFen.Data.TRYear trYearTag = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), item);
                RenveFen.Data.Company companyTag = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
                RenveFen.Data.ReviewComment reviewCommentTag = InitHelper.CopyFrom(new RenveFen.Data.ReviewComment(), trReviewComment);

                List<User> users = await DatabaseSelector.SelectAllUsers(db);

                // Each comment item is copied, given its author's full name from the users list,
                // and nested as an "rcl" list under the review comment tag.
                XmlList itemComments = new XmlList("rcl");
                foreach (TRReviewCommentItem itemComment in trReviewCommentItems)
                {
                    ReviewCommentItem reviewCommentItem = InitHelper.CopyFrom(new RenveFen.Data.ReviewCommentItem(), itemComment);
                    // The author is looked up in the full user list loaded above, and the result
                    // is used with no null check.
                    User u = users.FilterItem(reviewCommentItem.UserID);
                    reviewCommentItem.UserName = u.FirstName + " " + u.LastName;
                    itemComments.Add(reviewCommentItem);
                }
                reviewCommentTag.Children.Add(itemComments);

                RenveFen.Data.Grid.ColumnList colList = new RenveFen.Data.Grid.ColumnList();
                RenveFen.Data.Grid.RowList rowList = new RenveFen.Data.Grid.RowList();
                RenveFen.Data.Grid.PrintData prop = new RenveFen.Data.Grid.PrintData();
                RenveFenStyleList styleList = new RenveFen.Data.Grid.RenveFenStyleList();

                // Tags are added in a fixed order: calc type, lock, current calculation, year,
                // company, review comment.
                XmlList tagList = new XmlList("d");
                tagList.Add(calcTypeTag);
                tagList.Add(lockTag);
                tagList.Add(currentCalculation);
                tagList.Add(trYearTag);
                tagList.Add(companyTag);
                tagList.Add(reviewCommentTag);

                // The grid has no columns, rows or styles; all the screen content travels in the
                // tags.
                RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid()
                {
                    PrintData = prop,
                    Styles = styleList,
                    Columns = colList,
                    Rows = rowList,
                };

                return new GridResult(tagList, grid);
            }
        }

        public static async Task DeleteDocument(IRenveFenDbContext db, long trDocumentID, LockInfo lockInfo)
        {
            using (logger.TraceMethod("DeleteDocument(IRenveFenDbContext, Int64, LockInfo)")
                .AddParameters(nameof(db), db)
                .AddParameters(nameof(trDocumentID), trDocumentID)
                .AddParameters(nameof(lockInfo), lockInfo))
            {
                // The lock is taken before the try block, so if this call fails the finally block
                // does not run and no once-off lock is removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // The document must be tracked by the context so that Remove and
                    // SaveChangesAsync delete it.
                    RenveFen.Framework.Model.Entities.TRDocument trDocument = DatabaseSelector.TrackTRDocument(db, trDocumentID);

                    db.TRDocument.Remove(trDocument);
                    // The delete is logged with the context's transaction ID and the acting user
                    // before the changes are saved.
                    LogLogic.LogDelete<RenveFen.Framework.Model.Entities.TRDocument>(db.TransactionID, trDocument, lockInfo.UserID);
                    await db.SaveChangesAsync();
                }
                finally
                {
                    // A once-off lock is released whether the delete succeeded or threw.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteGeneralComment(IRenveFenDbContext db, long trCommentID, LockInfo lockInfo)
        {
            using (logger.TraceMethod("DeleteGeneralComment(IRenveFenDbContext, Int64, LockInfo)")
                .AddParameters(nameof(db), db)
                .AddParameters(nameof(trCommentID), trCommentID)
                .AddParameters(nameof(lockInfo), lockInfo))
            {
                // Follows the same lock, remove, log and save sequence as DeleteDocument, applied
                // to a general comment.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    RenveFen.Framework.Model.Entities.TRComment comment = DatabaseSelector.TrackTRComment(db, trCommentID);
                    db.TRComment.Remove(comment);
                    LogLogic.LogDelete<RenveFen.Framework.Model.Entities.TRComment>(db.TransactionID, comment, lockInfo.UserID);
                    await db.SaveChangesAsync();
                }
                finally
                {
                    // As in DeleteDocument, a once-off lock is released even when the delete
                    // fails.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
