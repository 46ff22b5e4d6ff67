using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region private members

        private static readonly LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(DTCLogic));

#if OTHER_VERSION // another model: CalcReviewComment.CalcReviewCommentIDFWD/Detail/RTFDetail/Review/Status, CalculationItem.CalcHeader/CalcTaxPeriod/CalculationItemStatus/DTCApply/Total/TaxJournals, DTCItem.TaxAdjustment, TaxJournalItem.TaxJournalRunActionID exist nowhere; the copy built is the one below, on the model of _detachCTLItem (ITLLogic.UpdateFunctions.cs)
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db, int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            const string methodInfo = "_detachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)";
            var traceLevel2 = new[] { Tuple.Create("traceLevel", "2") };
            var mtd = Stopwatch.GetTimestamp();
            _tracer.TraceEnter(methodInfo, traceLevel2,
                new[] { "db", "calcHeaderID", "calculationItemID", "lockInfo" },
                new object[] { db, calcHeaderID, calculationItemID, lockInfo });

            // Every successful return passes through here so that leave tracing records the
            // returned ID along with the timing measured from mtd.
            long TraceResult(long result)
            {
                _tracer.TraceLeave(methodInfo, traceLevel2, mtd, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
                return result;
            }

            try
            {
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                var dtcItems = DatabaseSelector.TrackDTCItems(db, calcHeaderID);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                var openingBalances = DatabaseSelector.TrackDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID);
                var calcItem = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                var previousHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);
                // previousHeader must exist here; a calculation with no previous header fails on
                // the Id access before anything is changed.
                var previousItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsDTCByHeader(db, previousHeader.Id), calculationItemID);

                long newID = calculationItemID;

                // A previous item with no creating user ends the method early with the original
                // ID, before any change is logged or saved.
                if (previousItem.CreatedByUserID == 0)
                {
                    return TraceResult(newID);
                }

                // Navigation properties and child collections are cleared on the original item;
                // the review comments and journal lines are moved to the new item further down,
                // and only those matching the detached ID are moved.
                LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, item =>
                {
                    item.CalcHeader = null;
                    item.CalculationItemStatus = null;
                    item.ReviewerComments.Clear();
                    item.TaxJournals.Clear();
                });

                var newCalcItem = db.CalculationItem.Create();
                LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, item =>
                {
                    // Group 0 marks the record as a DTC item rather than a member of a corporate
                    // income tax group.
                    item.CalculationGroupID = 0; // InverseColmnGroup is 0, for DTC
                    item.Description = "Removed from Corporate Income Tax";
                    item.TaxJournalMultiplier = 1;

                    item.CalcHeader = calcHeader;
                    item.ParentCalculationItem = null;
                    item.CalculationItemStatus = null;
                    item.CalcTaxPeriod = taxPeriod;
                });

                // The ID is read after LogChange has run on the new record, so the returned value
                // and the reassignments below all use the ID as it stands at that point.
                newID = newCalcItem.CalculationItemID;

                // SingleOrDefault throws if two DTC items point at the same calculation item, and
                // a missing one makes dtItem null for the LogChange that follows.
                var dtItem = dtcItems.SingleOrDefault(f => f.CalculationItemID == calculationItemID);
                LogLogic.LogChange(db.TransactionID, dtItem.DTCItemID, lockInfo.UserID, dtItem, item =>
                {
                    item.CalculationItemID = newCalcItem.CalculationItemID;
                });
                var openingBalance = openingBalances.FirstOrDefault(f => f.CalculationItemID == calculationItemID);
                if (openingBalance != null)
                {
                    LogLogic.LogChange(db.TransactionID, openingBalance.DTCOpeningBalanceID, lockInfo.UserID, openingBalance, item =>
                    {
                        item.CalculationItemID = newCalcItem.CalculationItemID;
                    });
                }

                long? linkedCalculationItemID = null;
                CalculationItem newLinkedCalcItem = null;

                // A counterpart is recognised only by a TaxAdjustment exactly equal to the negated
                // Total, so an item with Total 150 matches a DTC item with adjustment -150; with
                // several matches only the first is taken, and a zero Total matches any item whose
                // adjustment is zero.
                var linkedDtcItem = dtcItems.FirstOrDefault(f => f.TaxAdjustment == -calcItem.Total);
                if (linkedDtcItem != null)
                {
                    // DTC item is a linked item; convert it to 2 calc items

                    // Track the linked calculation item, because this will need to be edited too.
                    var linkedCalculationItem = DatabaseSelector.TrackCalculationItem(db, linkedDtcItem.CalculationItemID);

                    var linkedCalculationGroup = DatabaseSelector.SelectCalculationGroup(db, linkedCalculationItem.CalculationGroupID);

                    // Modify this item to remove the link
                    LogLogic.LogChange(db.TransactionID, linkedCalculationItem.CalculationItemID, lockInfo.UserID, linkedCalculationItem, item =>
                    {
                        item.DTCApply = false;
                    });

                    linkedCalculationItemID = linkedCalculationItem.CalculationItemID;

                    //Create a new item and link it to this item
                    newLinkedCalcItem = db.CalculationItem.Create();
                    LogLogic.LogChange(db.TransactionID, newLinkedCalcItem.CalculationItemID, lockInfo.UserID, newLinkedCalcItem, item =>
                    {
                        item.CalculationGroupID = 0; // InverseColmnGroup is 0, for DTC
                        item.DTCApply = false;
                        item.Description = "Assessable";
                        // The new counterpart carries the opposite sign of the detached item's
                        // total, so the pair still nets to zero.
                        item.Total = calcItem.Total * -1;

                        // Like the main new item, the counterpart is attached to the calculation header.
                        item.CalcHeader = calcHeader;
                        item.ParentCalculationItem = null;
                        item.CalculationItemStatus = null;
                        item.CalcTaxPeriod = taxPeriod;
                    });

                    // The DTC item will be assigned to this new calc item instead
                    LogLogic.LogChange(db.TransactionID, linkedDtcItem.DTCItemID, lockInfo.UserID, linkedDtcItem, item =>
                    {
                        item.CalculationItemID = newLinkedCalcItem.CalculationItemID;
                    });

                    var linkedOpeningBalance = openingBalances.FirstOrDefault(f => f.CalculationItemID == linkedDtcItem.CalculationItemID);
                    if (linkedOpeningBalance != null)
                    {
                        LogLogic.LogChange(db.TransactionID, linkedOpeningBalance.DTCOpeningBalanceID, lockInfo.UserID, linkedOpeningBalance, item =>
                        {
                            item.CalculationItemID = newLinkedCalcItem.CalculationItemID;
                        });
                    }
                }


                var calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "DTC");
                var reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriod.TaxPeriodID, calculationType.CalculationTypeID);

                foreach (var reviewComment in reviewComments)
                {
                    // The null check comes first so that comments not bound to any item are never
                    // moved.
                    if (reviewComment.CalculationItemID != null && reviewComment.CalculationItemID == calculationItemID)
                    {
                        // The comment belongs to the calculation item being detached; update the CalculationItemID
                        InitHelper.ProxyWithCopyBack(reviewComment, reviewComment1 => new CalcReviewComment
                        {
                            CalculationItemID = newID,
                            Status = reviewComment1.Status,
                            Review = reviewComment1.Review,
                            Detail = reviewComment1.Detail,
                            RTFDetail = reviewComment1.RTFDetail,
                            Created = reviewComment1.Created,
                            CreatedBy = reviewComment1.CreatedBy
                        },
                        comment =>
                        {
                            LogLogic.LogChange(db.TransactionID, comment.CalcReviewCommentIDFWD, lockInfo.UserID);

                            LogLogic.LogChange(db.TransactionID, reviewComment.CalcReviewCommentID, lockInfo.UserID, reviewComment, loggedReviewComment =>
                            {
                                loggedReviewComment.CalculationItem = null;
                            });
                        });
                    }
                }

                // Journal lines are matched by the original IDs, never the new ones, so a line
                // belongs to at most one of the two branches; the run action is cleared so the
                // moved line is no longer tied to its earlier journal run.
                foreach (var taxJournalItem in FetchHelper.TrackTaxJournalItemsByTaxPeriod(db, calcHeader.TaxPeriodId))
                {
                    if (taxJournalItem.CalculationItemID != null && taxJournalItem.CalculationItemID == calculationItemID)
                    {
                        // The journal item belongs to the calculation item being detached; update the CalculationItemID
                        LogLogic.LogChange(db.TransactionID, taxJournalItem.TaxJournalItemID, lockInfo.UserID, taxJournalItem, item =>
                        {
                            item.CalculationItemID = newCalcItem.CalculationItemID;
                            // Clearing the navigation stops the tracked reference from overriding
                            // the new foreign key when the context saves.
                            item.CalculationItem = null;
                            item.TaxJournalRunActionID = null;
                        });
                    }
                    else if (linkedCalculationItemID.HasValue && taxJournalItem.CalculationItemID != null && taxJournalItem.CalculationItemID == linkedCalculationItemID.Value)
                    {
                        // The journal item belongs to the linked calculation item; update the CalculationItemID
                        LogLogic.LogChange(db.TransactionID, taxJournalItem.TaxJournalItemID, lockInfo.UserID, taxJournalItem, item =>
                        {
                            item.CalculationItemID = newLinkedCalcItem.CalculationItemID;
                            item.CalculationItem = null;
                            item.TaxJournalRunActionID = null;
                        });
                    }
                }

                // Every logged change above is written in this one save, so an exception before
                // this point leaves the database untouched.
                await db.SaveChangesAsync();

                return TraceResult(newID);
            }
            catch (Exception ex)
            {
                // The exception is traced on the way out and rethrown unchanged, so callers still
                // see the original failure and stack.
                _tracer.TraceLeave(methodInfo, traceLevel2, mtd, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });

                throw;
            }
        }
#endif

        /// <summary>
        /// Detaches a calculation item of the DTC from the previous calculation, as _detachCTLItem
        /// does for the CTL: when the previous calculation's matching item was user-created, every
        /// item of its group gets a new calculation item, and this calculation's DTC items, the tax
        /// year's DTC opening balances, the period's DTC comments, document links and review
        /// comments, and the period's tax journal items are moved to it. Returns the new id of the
        /// given item, or the given id when nothing is copied. The caller holds the lock.
        /// </summary>
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db, int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var previousCalcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);

            var oldCalcItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsDTCByHeader(db, previousCalcHeader.Id), calculationItemID);

            var result = calculationItemID;

            if (oldCalcItem.CreatedByUserID != 0)
            {
                var calculationItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
                var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                var openingBalances = DatabaseSelector.TrackDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID);
                var journalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, calcHeader.TaxPeriodId);

                result = CalculationLogic.DetachGroupItems(db, EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID),
                    calculationItemID, calcHeader.TaxPeriodId, "DTC", lockInfo, (oldID, newID) =>
                    {
                        foreach (var item in dtcItems.Where(i => i.CalculationItemID == oldID))
                        {
                            item.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackDTCItem(db, x.DTCItemID),
                                x => x.CalculationItemID = newID);
                        }

                        foreach (var openingBalance in openingBalances.Where(o => o.CalculationItemID == oldID))
                        {
                            openingBalance.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackDTCOpeningBalance(db, x.DTCOpeningBalanceID),
                                x => x.CalculationItemID = newID);
                        }

                        foreach (var journalItem in journalItems.Where(j => j.CalculationItemID == oldID))
                        {
                            journalItem.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackTaxJournalItem(db, x.TaxJournalItemID),
                                x => x.CalculationItemID = newID);
                        }
                    });
            }

            return result;
        }

        #endregion private members
    }
}
