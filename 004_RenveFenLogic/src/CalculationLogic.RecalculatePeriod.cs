using MoreLinq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Attributes;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        [TraceLogger]
        public static async Task RecalculatePeriod(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, TaxPeriod taxPeriod, LockInfo lockInfo)
        {
            Log.Debug("Recalculating period [{description}] for company {company} with id [{id}]", taxPeriod.Description, taxPeriod.TaxYear.Company.CompanyName, taxPeriod.TaxPeriodID);

            var calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriod.TaxPeriodID);

            // The lock is taken on the company that owns the calculation header, not on the
            // period.
            lockInfo.ItemID = calcHeader.CompanyId;

            await AccessLogic.TryGetLock(db, lockInfo);

            // Current tax is calculated first, then deferred tax journals, deferred tax and
            // finally the period journal, each step running on the results of the ones before it.
            await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
            await CalculationLogic.CalculateAllDTCJournals(db, calcHeader.Id, lockInfo);
            await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
            await CalculationLogic.CalculateJournal(db, taxPeriod.TaxPeriodID, lockInfo);

            // The screen lock is released only when every step succeeds; a failure leaves it held.
            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);

            Log.Debug("Period [{description}] for company {company} with id [{id}] recalculated and unlocked!", taxPeriod.Description, taxPeriod.TaxYear.Company.CompanyName, taxPeriod.TaxPeriodID);
        }

#if NOT_YET_COMPILING // RecalculateTaxYearDesignatedEntity waits on CalculateTRRtcDesignatedEntity / CalculateTRCtcDesignatedEntity, whose only copies (CalculationLogic.CalculateTRRtcDesignatedEntity.cs / CalculationLogic.CalculateTRCtcDesignatedEntity.cs) are written for another model
        [TraceLogger]
        public static async Task RecalculateTaxYearDesignatedEntity(IRenveFenDbContext db, int taxYearId, LockInfo lockInfo)
        {
            await CalculateTRRtcDesignatedEntity(db, taxYearId, lockInfo);
            await CalculateTRCtcDesignatedEntity(db, taxYearId, lockInfo);
            // The designated-entity calculations run twice in the same order; the second pass
            // works on figures written by the first.
            await CalculateTRRtcDesignatedEntity(db, taxYearId, lockInfo);
            await CalculateTRCtcDesignatedEntity(db, taxYearId, lockInfo);
        }
#endif

        [TraceLogger]
        public static async Task RemoveDocumentFromItem(IRenveFenDbContext db, string calculationType, long calcDocumentItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;

            try
            {
                var calcType = db.SelectCalculationTypeByCode(calculationType);
                var calcDocumentItem = db.TrackCalcDocumentItem(calcDocumentItemID);

                var items = db.SelectCalcDocumentItemsByTaxPeriodAndCalcType(calcDocumentItem.TaxPeriodId, calcType.CalculationTypeID).FilterByDocument(calcDocumentItem.CalcDocumentId).ToList();

                // Removing the item being deleted leaves only its siblings on the same document,
                // so an empty list means the document has no items left.
                items.RemoveAll(i => i.Id == calcDocumentItemID);

                db.CalcDocumentItem.Remove(calcDocumentItem);

                LogLogic.LogDelete(db.TransactionID, calcDocumentItem, lockInfo.UserID);

                // The parent document is deleted together with its last item, in the same save.
                if (items.Count == 0)
                {
                    var document = db.TrackCalcDocument(calcDocumentItem.CalcDocumentId);
                    db.CalcDocument.Remove(document);

                    LogLogic.LogDelete(db.TransactionID, document, lockInfo.UserID);
                }

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            // The lock is released before any captured failure is rethrown, so a once-off lock is
            // freed even when the delete or save fails.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            // ExceptionDispatchInfo rethrows with the original stack trace intact, unlike a plain
            // throw of the captured exception.
            if (exception != null) ExceptionDispatchInfo.Capture(exception).Throw();
        }

        /// <summary>
        /// Sets the review comment to reviewed or unreviewed.
        /// </summary>
        [TraceLogger]
        public static async Task SetReviewCommentState(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, int? calcHeaderId, long? calculationItemID, bool state, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var exception = default(object);

            try
            {
                var calcType = db.SelectCalculationTypeByCode(calculationType);
                var calcReviewComment = db.SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(taxPeriodID, calcType.CalculationTypeID, calcHeaderId).FilterByItem(calculationGroupID, calculationItemID);

                // A comment with a zero creator ID is not updated and nothing is saved.
                if (calcReviewComment.CreatedByUserID != 0)
                {
                    var trackedCalcReviewComment = db.TrackCalcReviewComment(calcReviewComment.Id);

                    LogLogic.LogChange(db.TransactionID, trackedCalcReviewComment.Id, lockInfo.UserID, trackedCalcReviewComment,
                        x =>
                        {
                            x.IsClosed = state;
                            // Marking a comment unreviewed also clears the reviewer.
                            x.ReviewedByUserID = state ? lockInfo.UserID : (int?)null;
                        });

                    await db.SaveChangesAsync();
                }
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }

            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            // Same rethrow as for document removal: the once-off lock is already released, then
            // the original stack is preserved.
            if (exception != null) ExceptionDispatchInfo.Capture((System.Exception)exception).Throw();
        }
    }
}
