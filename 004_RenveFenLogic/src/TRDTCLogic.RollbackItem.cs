using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using EF = RenveFen.Framework.Model.EnumerableFilter;
using DS = RenveFen.Framework.Model.DatabaseSelector;

namespace RenveFen.Logic
{

    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Finds the linked DTC item and recalculates the DTC items that are mapped to the linked <see cref="CompanyJournal"/> via the linked <see cref="CalculationGroup"/>.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trDTCItemID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task RollbackItem(IRenveFenDbContext db, long trDTCItemID, LockInfo lockInfo)
        {
            // Stops here if the lock cannot be obtained, so nothing is read or changed without it.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var dtcItem = DS.TrackTRDTCItem(db, trDTCItemID);

                var taxYear = DS.SelectTRYear(db, dtcItem.TRYearID);

                string[] tbCalculations = { "CCA", "CTB", "FCCCA" };

                var calculationGroup = DS.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                // The DTC item must have a calculation item here; reading Value throws
                // InvalidOperationException when it is null.
                var calculationItem = DS.SelectCalculationItem(db, dtcItem.CalculationItemID.Value);

                /* List<TRDTCHistory> retrieved now (BEFORE deletion) in preparation for deleting them subsequently
                 */
                var dtcHistories = DS.TrackTRDTCHistoryByDTCItem(db, trDTCItemID);

                /* List<CompanyJournal> retrieved now (BEFORE deletion) in preparation for clearing their journal items subsequently
                 */
                var companyJournals = DS.SelectCompanyJournalsByCompany(db, taxYear.CompanyID);

                var trJournalItems = DS.SelectTRJournalItems(db, dtcItem.TRYearID);

                var calculationItemID = dtcItem.CalculationItemID;

                // Logs the calculation item link as cleared on the DTC item, using the values read
                // before anything is removed.
                LogLogic.LogChange(db.TransactionID, dtcItem.TRDTCItemID, lockInfo.UserID, dtcItem, item => item.CalculationItemID = null);

                /* Clear DTCHistory
                 */
                foreach (var dtcHistory in dtcHistories)
                {
                    db.TRDTCHistory.Remove(dtcHistory);
                    LogLogic.LogDelete(db.TransactionID, dtcHistory, lockInfo.UserID);
                }

                // Only company journals whose code matches REGEX_NEWJN are kept for clearing.
                companyJournals.RemoveAll(cj => !TRCalculationLogic.REGEX_NEWJN.IsMatch(cj.Code));

                /* Clear journal items linked to the calculation item of the DTC item.
                 */
                foreach (var cj in companyJournals)
                {
                    if (TRCalculationLogic.REGEX_NEWJN.IsMatch(cj.Code))
                    {
                        foreach (var trji in EF.FilterByCompanyJournal(trJournalItems, cj.CompanyJournalID))
                        {
                            if (calculationItemID.HasValue && trji.CalculationItemID == calculationItemID)
                            {
                                // Journal items were read untracked, so each one is loaded again
                                // as tracked before it can be removed.
                                TRJournalItem item = DS.TrackTRJournalItem(db, trji.TRJournalItemID);
                                db.TRJournalItem.Remove(item);
                                LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);
                            }
                        }
                    }
                }

                // Saves the deletions before the mappings and recalculations run, since those
                // steps read the database and must not see the removed history or journal items.
                await db.SaveChangesAsync();

                /* The following tasks are performed in dependency order.
                 */
                await WorkbookLogic.UpdateAllTRMappings(db, dtcItem.TRYearID, lockInfo, null);

                // Deferred-tax items are recalculated first, then their journals, then the return
                // journals, because each step works from the results of the one before.
                await TRCalculationLogic.CalculateTRDTC(db, dtcItem.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRDTJournal(db, dtcItem.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, dtcItem.TRYearID, lockInfo);
            }
            finally
            {
                // A one-off screen lock is released whether the rollback succeeds or throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
