/*
 * Removes the current user's most recent review comment item for one calculation item, and also
 * the review comment itself when that item was its only one. The caller's lock is acquired first.
 * The comment is then looked up by tax period, calculation type and an optional calculation
 * header, and narrowed by group and item. Each deletion is audited through LogLogic under the
 * context's transaction ID and committed in one save. A once-off lock is released afterwards
 * whether the work succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using AutoMapper;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        public static async Task DeleteLastReviewComment(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, int? calcHeaderId, long? calculationItemID, LockInfo lockInfo)
        {
            if (log.IsLevelEnabled(LogLevel.TRACE_1))
            {
                log.TraceEnter(nameof(DeleteLastReviewComment), Tuple.Create("traceLevel", "1"));
            }

            try
            {
                // The lock is acquired before the inner try, so if this call fails the once-off
                // release below is skipped and only the outer catch runs.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var calculationTypeEntity = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);

                    // With no header ID the lookup covers every header in the tax period and
                    // calculation type.
                    var calcReviewComments = calcHeaderId == null 
                        ? DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationTypeEntity.CalculationTypeID) 
                        : DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(db, taxPeriodID, calculationTypeEntity.CalculationTypeID, calcHeaderId);

                    var calcReviewComment = calcReviewComments.FilterByItem(calculationGroupID, calculationItemID);

                    // If the matched comment's CreatedByUserID is 0, nothing is removed and
                    // nothing is saved.
                    if (calcReviewComment.CreatedByUserID != 0)
                    {
                        var calcReviewCommentItems = DatabaseSelector.SelectCalcReviewCommentItems(db, calcReviewComment.Id);

                        var lastCommentItem = calcReviewCommentItems.LastOrDefault();
                        // Only the user holding the lock may remove the last item, and "last"
                        // follows the order that SelectCalcReviewCommentItems returns.
                        if (lastCommentItem != null && lastCommentItem.CreatedByUserID == lockInfo.UserID)
                        {
                            var entity = DatabaseSelector.TrackCalcReviewCommentItem(db, lastCommentItem.Id);
                            db.CalcReviewCommentItem.Remove(entity);
                            LogLogic.LogDelete(db.TransactionID, entity, lockInfo.UserID);

                            // Delete CalcReviewComment as well if there is only 1 CommentItem because it would mean that no reviewer has provided a comment yet
                            if (calcReviewCommentItems.Count == 1)
                            {
                                // Count was taken before the removal, so a value of 1 means the
                                // item just removed was the only one.
                                var calcReviewCommentEntity = DatabaseSelector.TrackCalcReviewComment(db, calcReviewComment.Id);
                                db.CalcReviewComment.Remove(calcReviewCommentEntity);
                                LogLogic.LogDelete(db.TransactionID, calcReviewCommentEntity, lockInfo.UserID);
                            }

                            // A single save commits the item removal and any comment removal
                            // together.
                            await db.SaveChangesAsync();
                        }
                    }
                }
                finally
                {
                    // This runs in finally so that a once-off lock does not outlive the call even
                    // when the deletion throws.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsLevelEnabled(LogLevel.TRACE_1))
                {
                    log.TraceLeave(nameof(DeleteLastReviewComment), Tuple.Create("traceLevel", "1"), ex);
                }

                // The exception is rethrown unchanged after tracing, so the normal TraceLeave
                // below runs only on success.
                throw;
            }

            if (log.IsLevelEnabled(LogLevel.TRACE_1))
            {
                log.TraceLeave(nameof(DeleteLastReviewComment), Tuple.Create("traceLevel", "1"));
            }
        }
    }
}
