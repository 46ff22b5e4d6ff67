using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;


namespace RenveFen.Logic
{
    /// <summary>
    /// Deferred tax calculation (DTC) operations that run under a screen lock obtained through
    /// AccessLogic.
    /// </summary>
    public static partial class DTCLogic
    {
#if OTHER_VERSION // the copy built is DTCLogic.ItemOperations.cs; this one reads DTCItem.Status/Code, Constants.StatusLookup, AmendStatus, AmendCalcStatus (exist nowhere)
        /// <summary>
        /// Tries to rollback the item status.
        /// </summary>
        public static async Task RollbackItem(IRenveFenDbContext db, long dtcItemID, LockInfo lockInfo)
        {
            // Runs before the try block, so if the lock cannot be obtained, no lock is released
            // and nothing is rolled back.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;

            try
            {
                // Get the entities we are concerned with
                var dtcItem = DatabaseSelector.TrackDTCItem(db, dtcItemID);
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, dtcItem.CalcHeaderID);

                // Rollback only applies to calculations created under the new journal method; for
                // older ones this method changes nothing and still releases the lock.
                if (await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated))
                {
                    var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                    // Assumes the item has a CalculationItemID; if it is null, .Value throws and
                    // that exception is rethrown after the lock is released.
                    var calculationItem = DatabaseSelector.SelectCalculationItem(db, dtcItem.CalculationItemID.Value);
                    var dtcHistoryList = DatabaseSelector.TrackDTCHistoryByDTCItem(db, dtcItemID);
                    var allowedCompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calcHeader.CompanyId);
                    var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                    var taxJournalItemList = DatabaseSelector
                        .SelectTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);

                    // Log changes
                    LogLogic.LogChange(db.TransactionID, dtcItem.DTCItemID, lockInfo.UserID, dtcItem, item =>
                    {
                        item.Status = Constants.StatusLookup.Amended;
                        // Prefixes the two amend markers, separated by spaces, to the existing
                        // code.
                        item.Code = AmendStatus.DeliverableHasBeenAmended + ' ' + AmendCalcStatus.CalculationSheetStatusFailedImported + ' ' + item.Code;
                    });

                    // Remove existing DTC history
                    foreach (var dtcHistory in dtcHistoryList)
                    {
                        db.DTCHistory.Remove(dtcHistory);
                        LogLogic.LogDelete(db.TransactionID, dtcHistory, lockInfo.UserID);
                    }

                    // Remove relevant tax journal items
                    allowedCompanyJournals.RemoveAll(cj => !CalculationLogic.REGEX_NEWJN.IsMatch(cj.Code));

                    foreach (var companyJournal in allowedCompanyJournals)
                    {
                        // Always true after the RemoveAll above, which kept only codes matching
                        // REGEX_NEWJN.
                        if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJournal.Code))
                        {
                            var filtered = taxJournalItemList
                                .FilterByCompanyJournalAndTaxPeriod(companyJournal.CompanyJournalID, calcHeader.TaxPeriodId);

                            foreach (var journalItem in filtered)
                            {
                                // Only journal lines in the calculation's tax period that belong
                                // to this item's calculation line are removed.
                                if (journalItem.TaxPeriodID == calcHeader.TaxPeriodId &&
                                    dtcItem.CalculationItemID != null &&
                                    journalItem.CalculationItemID == dtcItem.CalculationItemID)
                                {
                                    // The selected items may not be tracked, so each one is
                                    // fetched as tracked before removal.
                                    var taxJournalItem = DatabaseSelector.TrackTaxJournalItem(db, journalItem.TaxJournalItemID);

                                    db.TaxJournalItem.Remove(taxJournalItem);
                                    LogLogic.LogDelete(db.TransactionID, taxJournalItem, lockInfo.UserID);
                                }
                            }
                        }
                    }

                    // The history and journal deletions are saved before recalculating, so the
                    // recalculation steps below work from the reduced data.
                    await db.SaveChangesAsync();

                    // Recalculate everything
                    await WorkbookLogic.UpdateAllCalcMappings(db, calcHeader.TaxPeriodId, lockInfo);
                    // Mappings are updated first, then DTC, then journals, which are built from
                    // the DTC results.
                    await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                }
            }
            catch (Exception ex)
            {
                // Something bad happened... :(
                exception = ex;
            }

            // Release the screen lock
            if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // Rethrow any exception once the lock has been released
            if (exception != null) ExceptionDispatchInfo.Capture(exception).Throw();
        }
#endif
    }
}
