/*
 * Detaches a CTC calculation item from its calculation group by recreating every member of that
 * group as a new ungrouped item and moving the member's dependent data onto the new ids. It takes
 * the caller's lock first, then loads the header, the items and the related CTC items, comments,
 * document items, review comments and fixed rebates once. It then walks the group in sequence
 * order, saving each new item before copying that member's children and repointing its provisional
 * rows. The new id of the requested item is returned and any failure inside the work yields -1.
 * Once the lock is taken, a once-off lock is released in every case.
 */
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;

//-------------------------------------------------

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        /// <summary>
        /// Detaches a calculation item from its group.
        /// </summary>
        /// <param name="db">The context that that will be used.</param>
        /// <param name="calcHeaderID">CalcHeader ID of the calculation item.</param>
        /// <param name="calculationItemID">ID of the calculation item to be detached.</param>
        /// <param name="lockInfo">Contains data about pertinent to lock mechanisms to use.</param>
        /// <returns>The newly assigned ID of the calculation item.</returns>
        public static async Task<long> _detachCalculationItem(
            IRenveFenDbContext db, int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            // Holds the result as a boxed value so the try, the catch and the final return can
            // share it. It must always hold a boxed long, because the unboxing cast at the end
            // throws InvalidCastException on any other boxed type, such as a boxed int.
            object o;
            // Starts as the requested id, so that id is returned unchanged when no group member
            // matches it. It is replaced with the new id once the matching member has been
            // recreated and saved.
            long id = calculationItemID;

            // The lock is taken outside the try. An exception from this call therefore reaches the
            // caller instead of producing -1, and the finally block that removes a once-off lock
            // does not run.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Get the calculation item.
                //
                CalcHeader calcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);
                // The item is looked up among the items of the header returned for the previous
                // calculation, not among those of calcHeaderID itself. This copy is used only for
                // the existence check below.
                CalculationItem toDetach = EnumerableFilter.FilterItem<CalculationItem>(
                    FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeader.Id), calculationItemID);

                // A zero creator id marks an item that was never saved. Returning here still
                // passes through the finally block, so a once-off lock is released and the id
                // comes back unchanged.
                if (toDetach.CreatedByUserID == 0)
                {
                    // This never existed in the database (no need to go further).
                    //
                    return calculationItemID;
                }

                // The CTC calculation type's id selects the comment, document and review rows that
                // belong to this calculation type within the header's tax period.
                CalculationType calcType = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");

                CalcHeader lExportedCalcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                List<CalculationItem> lCITemp = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);
                // This is the requested item within calcHeaderID's own items. Its group id decides
                // which members are recreated in the loop below.
                CalculationItem calcItem = EnumerableFilter.FilterItem<CalculationItem>(
                    lCITemp, calculationItemID);

                // The related rows are loaded once before the loop and then matched to each member
                // by CalculationItemID, rather than queried again for each member.
                List<CTCItem> ctcItemList = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                // Comments, document items and review comments are keyed by tax period and
                // calculation type. These lists can therefore hold rows for items outside this
                // group, which the loop skips by matching item ids.
                List<CalcComment> calcCommentList = DatabaseSelector
                    .SelectCalcCommentsByTaxPeriodAndCalcType(
                        db, lExportedCalcHeader.TaxPeriodId,
                        calcType.CalculationTypeID);
                List<CalcDocumentItem> calcDocumentItemList = DatabaseSelector
                    .SelectCalcDocumentItemsByTaxPeriodAndCalcType(
                        db, lExportedCalcHeader.TaxPeriodId,
                        calcType.CalculationTypeID);
                List<CalcReviewComment> calcReviewCommentList = DatabaseSelector
                    .SelectCalcReviewCommentsByTaxPeriodAndCalcType(
                        db, lExportedCalcHeader.TaxPeriodId,
                        calcType.CalculationTypeID);
                List<FixedRebate> fixedRebateList = DatabaseSelector
                    .SelectFixedRebatesByCalculation(db, calcHeaderID);
                // Provisional line modes and items are loaded per group member in the loop below
                // and repointed there.
                // Every member of the group is recreated, not only the detached one, so each new
                // item leaves the group and keeps its original sequence order.
                IOrderedEnumerable<CalculationItem> sortedCalcItemsInGroup =
                    lCITemp
                    .FilterByGroup(calcItem.CalculationGroupID)
                    .OrderBy(ci => ci.Sequence);
                // Example: take a group whose members have ids 10 (sequence 2) and 11 (sequence
                // 1), and detach 10. The loop processes 11 first and then 10. After the loop, id
                // holds the new id created for 10, and both new items are ungrouped.
                foreach (CalculationItem ci in sortedCalcItemsInGroup)
                {
                    // ProxyWithCopyBack is given the existing member, a factory that creates a
                    // CalculationItem from the context, and an action that stamps the current user
                    // and time as creator and modifier.
                    InitHelper.ProxyWithCopyBack(
                        ci,
                        cil => db.CalculationItem.Create(),
                        new Action<CalculationItem>((item) =>
                        {
                            item.SetCreatedByUserID(lockInfo.UserID);
                            item.SetModifiedByUserID(lockInfo.UserID);
                            item.SetDateCreated(DateTime.Now);
                            item.SetDateModified(DateTime.Now);
                        }));

                    // The new item is saved right after it is filled in, so its id and the child
                    // copies below are keyed on the id assigned by the database.
                    CalculationItem newItem = db.CalculationItem.Create();
                    LogLogic.LogChange(
                        db.TransactionID,
                        newItem.CalculationItemID,
                        lockInfo.UserID,
                        newItem,
                        new Action<CalculationItem>((item) =>
                        {
                        // Copy in all values.
                        //
                        item.SetCalcHeaderID(ci.CalcHeaderID);
                        // Clearing the group id is what takes the copy out of the group. All other
                        // copied values stay as they were on the original member, including the
                        // parent, the display flags and the amounts.
                        item.SetCalculationGroupID(null);
                        item.SetSequence(ci.Sequence);
                        item.SetCalculationGroupLetter(ci.CalculationGroupLetter);
                        item.SetCalculationItemLetter(ci.CalculationItemLetter);
                        item.SetCurrentMonth(ci.CurrentMonth);
                        item.SetSameMonthPriorYear(ci.SameMonthPriorYear);
                        item.SetYearToDate(ci.YearToDate);
                        item.SetPriorYearToDate(ci.PriorYearToDate);
                        item.SetDisplayMode(ci.DisplayMode);
                        item.SetParentItemID(ci.ParentItemID);
                        item.SetDisplayCurrentMonth(ci.DisplayCurrentMonth);
                        item.SetDisplaySameMonthPriorYear(ci.DisplaySameMonthPriorYear);
                        item.SetDisplayYearsToDate(ci.DisplayYearsToDate);
                        item.SetDisplayPriorYearToDate(ci.DisplayPriorYearToDate);
                        item.SetIsPriorYearYTDLocked(ci.IsPriorYearYTDLocked);
                        }));
                    // Saving here makes the database assign newItem's id. The child copies below
                    // and the id returned for the detached item both depend on that id.
                    await db.SaveChangesAsync();

                    // Remember the new calculation item id.
                    //
                    var isDetachedItem = ci.CalculationItemID == calculationItemID;

                    if (isDetachedItem)
                    {
                        id = newItem.CalculationItemID;
                    }

                    // Only CTC items attached to the current member are copied. Each copy points
                    // at newItem's id and is stamped with the current user and time as creator and
                    // modifier.
                    IEnumerable<CTCItem> ctcItemListSelectedByCalcItemID =
                        ctcItemList
                        .Where((c) => c.CalculationItemID == ci.CalculationItemID);
                    foreach (var it in ctcItemListSelectedByCalcItemID)
                    {
                        InitHelper.ProxyWithCopyBack(
                            it,
                            (ctcItem) => db.CTCItem.Create(),
                            new Action<CTCItem>((ctcItem) =>
                            {
                                ctcItem.SetCalcHeaderID(it.CalcHeaderID);
                                ctcItem.SetCalculationItemID(newItem.CalculationItemID);
                                ctcItem.SetBatchDPContributionNo(it.BatchDPContributionNo);
                                ctcItem.SetReceivedDate(it.ReceivedDate);
                                ctcItem.SetInterestRate(it.InterestRate);
                                ctcItem.SetContributionType(it.ContributionType);
                                ctcItem.SetMember(it.Member);
                                ctcItem.SetSalaryAmt(it.SalaryAmt);
                                ctcItem.SetSalaryRate(it.SalaryRate);
                                ctcItem.SetFund(it.Fund);
                                ctcItem.SetFundRate(it.FundRate);
                                ctcItem.SetIR5Amt(it.IR5Amt);
                                ctcItem.SetIR5Rate(it.IR5Rate);
                                ctcItem.SetDotAmt(it.DotAmt);
                                ctcItem.SetDotRate(it.DotRate);
                                ctcItem.SetOtherAmt(it.OtherAmt);
                                ctcItem.SetPenaltyAmt(it.PenaltyAmt);
                                ctcItem.SetPenaltyStatusCode(it.PenaltyStatusCode);
                                ctcItem.SetIR5PenaltyAmt(it.IR5PenaltyAmt);
                                ctcItem.SetIR5PenaltyStatusCode(it.IR5PenaltyStatusCode);
                                ctcItem.SetDateFrom(it.DateFrom);
                                ctcItem.SetDateTo(it.DateTo);
                                ctcItem.SetPercentError(it.PercentError);
                                ctcItem.SetCreatedByUserID(lockInfo.UserID);
                                ctcItem.SetModifiedByUserID(lockInfo.UserID);
                                ctcItem.SetDateCreated(DateTime.Now);
                                ctcItem.SetDateModified(DateTime.Now);
                            }));
                    }

                    foreach (var calcComment in calcCommentList)
                    {
                        // Rows without an item id belong to no item and are skipped. The null
                        // check also keeps .Value from throwing InvalidOperationException.
                        if (calcComment.CalculationItemID != null)
                        {   if (calcComment.CalculationItemID.Value == ci.CalculationItemID) {
                            // The copied comment keeps its tax period, calculation type and
                            // comment document but is attached to newItem. Only the modifier
                            // fields are stamped here, not the creator fields.
                            InitHelper.ProxyWithCopyBack(
                                calcComment,
                                (cc) => db.CalcComment.Create(),
                                new Action<CalcComment>((cc) =>
                                 {
                                     cc.SetTaxPeriodID(calcComment.TaxPeriodID);
                                     cc.SetCalculationTypeID(calcComment.CalculationTypeID);
                                     cc.SetCalculationItemID(newItem.CalculationItemID);
                                     cc.SetCommentDocumentID(calcComment.CommentDocumentID);
                                     cc.SetModifiedByUserID(lockInfo.UserID);
                                     cc.SetDateModified(DateTime.Now);
                                 }));
                            }
                        }
                    }
                    foreach (var calcDocumentItem in calcDocumentItemList)
                    {
                        // Document items are matched the same way as comments: null item ids are
                        // skipped, and only rows of the current member are copied onto newItem.
                        if (calcDocumentItem.CalculationItemID != null)
                        {   if (calcDocumentItem.CalculationItemID.Value == ci.CalculationItemID) {
                            InitHelper.ProxyWithCopyBack(
                                calcDocumentItem,
                                (cd) => db.CalcDocumentItem.Create(),
                                new Action<CalcDocumentItem>((cd) =>
                                 {
                                     cd.SetCalcDocumentID(calcDocumentItem.CalcDocumentID);
                                     cd.SetCalculationItemID(newItem.CalculationItemID);
                                     cd.SetModifiedByUserID(lockInfo.UserID);
                                     cd.SetDateModified(DateTime.Now);
                                 }));
                        }
                    }
                    }
                    // Review comments follow the same rule. Each copy keeps its review document
                    // and moves to newItem.
                    foreach (var calcReviewComment in calcReviewCommentList)
                    {
                        if (calcReviewComment.CalculationItemID != null)
                        {
                            if (calcReviewComment.CalculationItemID.Value == ci.CalculationItemID) {
                            InitHelper.ProxyWithCopyBack(
                                calcReviewComment,
                                (crc) => db.CalcReviewComment.Create(),
                                new Action<CalcReviewComment>((crc) =>
                                 {
                                     crc.SetTaxPeriodID(calcReviewComment.TaxPeriodID);
                                     crc.SetCalculationTypeID(calcReviewComment.CalculationTypeID);
                                     crc.SetCalculationItemID(newItem.CalculationItemID);
                                     crc.SetReviewDocumentID(calcReviewComment.ReviewDocumentID);
                                     crc.SetModifiedByUserID(lockInfo.UserID);
                                     crc.SetDateModified(DateTime.Now);
                                 }));
                        }
                    }
                    }
                    // Fixed rebates come from calcHeaderID's own list. The copy keeps every amount
                    // and the adjustment reason, and it is stamped as newly created by the current
                    // user.
                    foreach (var fixedRebate in fixedRebateList)
                    {
                        if (fixedRebate.CalculationItemID == ci.CalculationItemID)
                        {
                            InitHelper.ProxyWithCopyBack(
                                fixedRebate,
                                (fr) => db.FixedRebate.Create(),
                                new Action<FixedRebate>((fr) =>
                                 {
                                     fr.SetCalcHeaderID(fixedRebate.CalcHeaderID);
                                     fr.SetCalculationItemID(newItem.CalculationItemID);
                                     fr.SetFixedRebateAllocAmt(fixedRebate.FixedRebateAllocAmt);
                                     fr.SetProvRebateClaimedAmt(fixedRebate.ProvRebateClaimedAmt);
                                     fr.SetPrevRebateClaimedAmt(fixedRebate.PrevRebateClaimedAmt);
                                     fr.SetRebateAdjustment(fixedRebate.RebateAdjustment);
                                     fr.SetRebateAdjustmentReason(fixedRebate.RebateAdjustmentReason);
                                     fr.SetCreatedByUserID(lockInfo.UserID);
                                     fr.SetModifiedByUserID(lockInfo.UserID);
                                     fr.SetDateCreated(DateTime.Now);
                                     fr.SetDateModified(DateTime.Now);
                                 }));
                        }
                    }
                    // Unlike the rows above, provisional line modes are not copied. The existing
                    // rows are loaded for each member and changed in place to point at newItem.
                    foreach (var provCTCLinMode in DatabaseSelector
                        .SelectProvCTCLineModesByCalculationItem(db, ci.CalculationItemID))
                    {
                        provCTCLinMode.CalculationItemID = newItem.CalculationItemID;
                        provCTCLinMode.ModifiedByUserID = lockInfo.UserID;
                        provCTCLinMode.DateModified = DateTime.Now;
                    }
                    // Provisional items are repointed the same way, so every row returned here
                    // refers to the new id afterwards.
                    foreach (var provCTCItm in DatabaseSelector
                        .SelectProvCTCItemsByCalculationItem(db, ci.CalculationItemID))
                    {
                        provCTCItm.CalculationItemID = newItem.CalculationItemID;
                        provCTCItm.ModifiedByUserID = lockInfo.UserID;
                        provCTCItm.DateModified = DateTime.Now;
                    }
                    // Commits this member's pending changes before the next member is handled. If
                    // a later member fails, the changes already saved for earlier members stay in
                    // place, because the catch below does not undo them.
                    await db.SaveChangesAsync();
                }

                // This is reached only after every group member has been processed. If no member
                // matched the requested id, id still equals calculationItemID.
                o = id;
            }
            catch
            {
                // Any exception inside the try becomes -1L, so callers see -1 rather than the
                // exception. The value is typed long so the final unboxing succeeds.
                o = -1L;
            }
            finally
            {
                // A once-off lock is released on success, on the early return and on failure
                // alike. Any other lock is left in place.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }

            // Unboxes the stored long, which is one of three values: the new id, the unchanged
            // requested id, or -1.
            return (long)o;
        }
    }
}
