using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region "For Comments and Comment Item"
        /// <summary>
        /// Adds a review comment item to a calculation group or item, creating the comment header
        /// when none exists yet.
        /// </summary>
        public static async Task AddReviewComment(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, int? calcHeaderId, string comment, LockInfo lockInfo)
        {
            // The edit lock must be held before any comment rows are created; this call fails
            // instead of writing without the lock.
            await AccessLogic.GetLockOrFail(db,lockInfo);
            try
            {
                // Get calclation type
                var calcType = Framework.Model.DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                var reviewComment =
                    Framework.Model.EnumerableFilter.FilterByItem(Framework.Model.DatabaseSelector
                        .SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(db, taxPeriodID,
                            calcType.CalculationTypeID, calcHeaderId), calculationGroupID, calculationItemID);
                var reviewCommentItems = new List<CalcReviewCommentItem>();
                // A comment header that has never been saved has no creator, which is how a
                // missing header is told apart from an existing one; only an existing header has
                // comment items to load.
                var isNewCalculation = reviewComment.CreatedByUserID == 0;
                if (!isNewCalculation)
                {
                    // Get Comment Items
                    reviewCommentItems = Framework.Model.DatabaseSelector.SelectCalcReviewCommentItems(db,reviewComment.Id);
                }
                if (isNewCalculation)
                {
                    // Create new header
                    reviewComment = db.CalcReviewComment.Create();
                    db.CalcReviewComment.Add(reviewComment);
                    LogLogic.LogChange(db.TransactionID, reviewComment.Id, lockInfo.UserID, reviewComment,
                        rc =>
                        {
                            rc.CalculationTypeId = calcType.CalculationTypeID;
                            rc.TaxPeriodId = taxPeriodID;
                            rc.CalculationItemID = calculationItemID;
                            rc.CalculationGroupID = calculationGroupID;
                            rc.CalcHeaderId = calcHeaderId;
                        }
                    );
                }

                int sequence = 1;

                if (reviewCommentItems.Count > 0)
                {
                    // The next sequence is one past the highest existing sequence, not the item
                    // count, so gaps do not cause reuse: sequences 1, 2 and 5 give 6. With no
                    // items the sequence starts at 1.
                    sequence = reviewCommentItems.Max(rc => rc.Sequence) + 1;
                }
                // Create comment item
                CalcReviewCommentItem reviewCommentItem = db.CalcReviewCommentItem.Create();
                db.CalcReviewCommentItem.Add(reviewCommentItem);
                LogLogic.LogChange(db.TransactionID, reviewCommentItem.Id,lockInfo.UserID,  reviewCommentItem,
                    rci =>
                    {
                        rci.Sequence = sequence;
                        rci.Comment = comment;
                        rci.CreatedByUserID = lockInfo.UserID;
                        // The item is linked to the header itself, so a new header created above
                        // gets its Id when both are saved.
                        rci.CalcReviewComment = reviewComment;
                        rci.Source = "Client";
                        rci.DateCreated = DateTime.Now;
                    }
                );
                await db.SaveChangesAsync();
            }
            finally
            {
                // A once-off lock is released even if adding the comment throws, so a failed save
                // does not leave the screen locked.
                if(lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        #endregion

        #region Calculation Helper

#if NOT_YET_COMPILING // CalculateAllDTCJournals: this is the copy that posts the DTC journals, but it needs CalculateJournal02 (CalculationLogic.CalculateJournal02.cs, written for another CompanyJournal model) and GetPreviousCalculationItemIDs (CalculationLogic.ItemChangeHelpers.cs, #if: CompanyJournal.IsPosted/PeriodNumber); CalculationLogic.DTCJournals.cs's copy (trace only) is built meanwhile
        /// <summary>
        /// Rebuilds the DTC journals for a calculation from its DTC items, the company's journals,
        /// and each item's history.
        /// </summary>
        public static async Task CalculateAllDTCJournals(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            var calc = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);
            // Journals are rebuilt only when the calculation's creation date qualifies for the new
            // journal method; otherwise nothing is changed or saved.
            if (await ManagerLogic.IsNewJnlMethodValid(db, calc.DateCreated))
            {
                var dtcs = await DatabaseSelector.SelectDTCItems(db, calcHeaderId);
                var calcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderId);
                var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderId);

                var taxJnlHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calc.Id);
                var taxJnlItems = DatabaseSelector.SelectTaxJournalItems(db, taxJnlHeader.TaxJournalHeaderID);
                var cmpJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calc.CompanyId);

                var year1 = await DatabaseSelector.SelectTaxPeriod(db, calc.TaxPeriodId);
                var year2 = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, year1);
                var yr1 = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, year2.TaxPeriodID);
                var t1 = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, yr1.Id);
                var t1i =  DatabaseSelector.SelectTaxJournalItems(db, t1.TaxJournalHeaderID);
                // Prior-year journal items are cleared when the previous period belongs to a
                // different tax year, so only credits from the same tax year can be carried into
                // this calculation's journals.
                if (year1.TaxYearID != year2.TaxYearID)
                {
                    //IRAS rule on carry-back of tax credits (FDIS, GST)
                    //ie can only utilize tax credits from previous YA
                    t1i = new List<TaxJournalItem>();
                }

                var dtcHist = FetchHelper.SelectDTCHistoryByCalculation(db, calcHeaderId);

                foreach(var dtc in dtcs)
                {
                    // DTC items without a calculation item are skipped, since the journals are
                    // keyed by the calculation item.
                    if(dtc.CalculationItemID != null){
                        CalculationGroup cg = EnumerableFilter.FilterItem(calcGroups, dtc.CalculationGroupID);
                        CalculationItem  ci = EnumerableFilter.FilterItem(calcItems, dtc.CalculationItemID);
                        var prevItems = GetPreviousCalculationItemIDs((long)dtc.CalculationItemID, cmpJournals, taxJnlItems);
                        CalculateJournal02(db, calc.CompanyId, calc.TaxPeriodId, taxJnlHeader.TaxJournalHeaderID, dtc, cg.GroupCode, ci.CalculationItemID, taxJnlItems, cmpJournals, prevItems, lockInfo);
                        // The map is rebuilt for each DTC item so that one item's history
                        // processing cannot change the flags seen by the next item.
                        var txnMap = new System.Collections.Generic.Dictionary<string, bool>() {
                            { "PYA",  true},
                            { "REV",  true},
                            { "ICO",  true},
                            { "FPYA", true},
                            { "CTD",  true},
                            { "CTA",  true},
                            { "CTS",  true},
                        };
                        foreach (var evt in EnumerableFilter.FilterByDTCItem(dtcHist, dtc.DTCItemID))
                        {
                            ProcessHistoryEvent(db, calc.CompanyId, calc.TaxPeriodId, taxJnlHeader.TaxJournalHeaderID, dtc, evt, cg.GroupCode, ci.CalculationItemID, t1i, prevItems, txnMap, lockInfo);
                        }
                    }
                }
                // All journal changes for every DTC item are saved together in one call at the
                // end.
                await db.SaveChangesAsync();
            }
        }
#endif

#if NOT_YET_COMPILING // ReInsertCBC (only copy): written for another model (CBC.Id/CalculationHeaderID/Amount/YearOfAssessment, CalcHeader.TaxYearStamp)
        public static async Task ReInsertCBC(IRenveFenDbContext db, int cbcID, LockInfo lockInfo)
        {
            var cbc = db.CBC.First(row => row.Id == cbcID);
            if (cbc != null)
            {
                LogLogic.LogChange(db.TransactionID, cbc.Id, lockInfo.UserID, new CBC(), null);
            }

            // The logged change for the existing row is saved before the header is read and the
            // replacement row is logged.
            await db.SaveChangesAsync();

            var clcHeader = await DatabaseSelector.SelectCalcHeader(db, cbc.CalculationHeaderID);

            // The replacement row copies the amount and takes its year of assessment from the
            // calculation header's tax year stamp.
            LogLogic.LogChange<CBC>(db.TransactionID, 0, lockInfo.UserID,
                                    new CBC()
                                    {
                                        CalculationHeaderID = clcHeader.Id,
                                        Amount = cbc.Amount,
                                        YearOfAssessment = clcHeader.TaxYearStamp,
                                    });
        }
#endif

        #endregion

        /// <summary>
        /// The shared step of the DTC, RTC, RTL and CTL detach helpers, first written as _detachCTLItem for the
        /// CTL (which moves only the review comments): every item of the group gets a new
        /// calculation item (saved at once, so its key can be used), the period's comments,
        /// document links and review comments of the calculation type move to it, and
        /// moveItemRows moves the caller's own rows from the old id to the new one. Without
        /// moveCommentsAndDocuments (the RTL and CTL) only the review comments move.
        /// Returns the new id of calculationItemID.
        /// </summary>
        internal static long DetachGroupItems(IRenveFenDbContext db, IEnumerable<CalculationItem> groupItems, long calculationItemID,
            int taxPeriodID, string calculationTypeCode, LockInfo lockInfo, Action<long, long> moveItemRows, bool moveCommentsAndDocuments = true)
        {
            var calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationTypeCode);
            var comments = moveCommentsAndDocuments ? DatabaseSelector.SelectCalcCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationType.CalculationTypeID) : new List<CalcComment>();
            var documents = moveCommentsAndDocuments ? DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalcType(db, taxPeriodID, calculationType.CalculationTypeID) : new List<CalcDocumentItem>();
            var reviews = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationType.CalculationTypeID);

            var result = calculationItemID;
            foreach (var ci in groupItems.OrderBy(ci => ci.Sequence))
            {
                ci.ProxyWithCopyBack(
                    x => DatabaseSelector.TrackCalculationItem(db, x.CalculationItemID),
                    x => x.CreatedByUserID = lockInfo.UserID);

                var newItem = db.CalculationItem.Create();
                db.CalculationItem.Add(newItem);
                LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, x =>
                {
                    x.CalculationGroupID = ci.CalculationGroupID;
                    x.DisplayText = ci.DisplayText;
                    x.Sequence = ci.Sequence;
                    x.CreatedByUserID = lockInfo.UserID;
                });
                db.SaveChanges();

                if (ci.CalculationItemID == calculationItemID)
                {
                    result = newItem.CalculationItemID;
                }

                var oldID = ci.CalculationItemID;
                var newID = newItem.CalculationItemID;
                moveItemRows(oldID, newID);

                foreach (var comment in comments.Where(c => c.CalculationItemID == oldID))
                {
                    comment.ProxyWithCopyBack(
                        x => DatabaseSelector.TrackCalcComment(db, x.Id),
                        x => x.CalculationItemID = newID);
                }

                foreach (var document in documents.Where(d => d.CalculationItemID == oldID))
                {
                    document.ProxyWithCopyBack(
                        x => DatabaseSelector.TrackCalcDocumentItem(db, x.Id),
                        x => x.CalculationItemID = newID);
                }

                foreach (var review in reviews.Where(r => r.CalculationItemID == oldID))
                {
                    review.ProxyWithCopyBack(
                        x => DatabaseSelector.TrackCalcReviewComment(db, x.Id),
                        x => x.CalculationItemID = newID);
                }
            }

            db.SaveChanges();
            return result;
        }

        /// <summary>
        /// The shared step of the CTC and RTC UpdateCalculationGroup, taken when the previous
        /// calculation also holds the renamed group: calcGroup's CreatedByUserID is cleared, a new
        /// group copying its values is added and saved, and the calculation's items, the caller's
        /// own rows (moveTypeRows, given the new group id), and the period's comments, document links
        /// and review comments of the calculation type that are in group oldGroupID move to it; then
        /// all is saved. Returns the new group (tracked).
        /// </summary>
        internal static async Task<CalculationGroup> SplitGroupFromPrevious(IRenveFenDbContext db, CalculationGroup calcGroup, long oldGroupID,
            IEnumerable<CalculationItem> calcItems, int taxPeriodID, int calculationTypeID, LockInfo lockInfo, Action<int> moveTypeRows)
        {
            LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, s => { s.CreatedByUserID = 0; });

            var newCalcGroup = db.CalculationGroup.Create();
            db.CalculationGroup.Add(newCalcGroup);
            LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, s => { s.CopyValuesFrom(calcGroup); s.CalculationGroupID = 0; s.CreatedByUserID = 0; });
            await db.SaveChangesAsync();

            var newGroupID = newCalcGroup.CalculationGroupID;

            foreach (var item in calcItems)
            {
                if (item.CalculationGroupID == oldGroupID)
                    LogLogic.LogChange(db.TransactionID, item.CalculationItemID, lockInfo.UserID, item, i => { i.CalculationGroupID = newGroupID; });
            }

            moveTypeRows(newGroupID);

            foreach (var item in DatabaseSelector.SelectCalcCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationTypeID))
            {
                if (item.CalculationGroupID == oldGroupID)
                    LogLogic.LogChange(db.TransactionID, item.Id, lockInfo.UserID, item, p => DatabaseSelector.TrackCalcComment(db, p.Id), i => { i.CalculationGroupID = newGroupID; });
            }

            foreach (var item in DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalcType(db, taxPeriodID, calculationTypeID))
            {
                if (item.CalculationGroupID == oldGroupID)
                    LogLogic.LogChange(db.TransactionID, item.Id, lockInfo.UserID, item, p => DatabaseSelector.TrackCalcDocumentItem(db, p.Id), i => { i.CalculationGroupID = newGroupID; });
            }

            foreach (var item in DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calculationTypeID))
            {
                if (item.CalculationGroupID == oldGroupID)
                    LogLogic.LogChange(db.TransactionID, item.Id, lockInfo.UserID, item, i => { i.CalculationGroupID = newGroupID; });
            }

            await db.SaveChangesAsync();
            return newCalcGroup;
        }
    }
}
