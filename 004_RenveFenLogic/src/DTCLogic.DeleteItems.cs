/*
 * Deletes a list of DTC items from one calculation header, along with the records that hang off
 * them, while holding a lock. A first pass detaches each item's calculation item. A second pass
 * works on freshly loaded lists: for each item it removes the DTC worksheet mappings, in some
 * cases the opening balance and tax journal items, then the mappings, histories, the DTC item and
 * its calculation item, saves, and resequences the group. After the loop the DTC calculation and
 * the tax period's journal are recalculated. A once-off lock is released in the finally block
 * whether the deletion succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        public static async Task DeleteItems(IRenveFenDbContext db, int calcHeaderID, bool firstCalculation, List<long> currentItemIDs, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if acquiring it throws, the finally block
            // never runs and no screen lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                // Cycle codes checked for DTC worksheet mappings in the second pass.
                var cycles = new[] { "CCA", "CTB", "FCCCA" };

                foreach (var currentItemID in currentItemIDs)
                {
                    var dtcItem = DatabaseSelector.SelectDTCItem(db, currentItemID);
                    var calcItem = DatabaseSelector.SelectCalculationItem(db, dtcItem.CalculationItemID!.Value);

                    // Every item is detached before any item is deleted.
                    await _detachCalculationItem(db, calcHeaderID, calcItem.CalculationItemID, lockInfo);
                }

                // The lists are reloaded after the detach pass, so the second pass sees the state
                // detaching left behind.
                var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);

                foreach (var currentItemID in currentItemIDs)
                {
                    var dtcItem = dtcItems.FilterItem(currentItemID);

                    var calcGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                    var calcItem = calcItems.FilterItem(dtcItem.CalculationItemID!.Value);
                    var openingBalances = DatabaseSelector.TrackDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID);
                    var mappings = DatabaseSelector.TrackDTCMappingsByDTCItem(db, dtcItem.DTCItemID);
                    var histories = DatabaseSelector.TrackDTCHistoryByDTCItem(db, currentItemID);
                    var filteredItems = calcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).Where(ci => ci.Sequence > calcItem.Sequence);
                    var worksheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId).FilterByType("DTC");

                    foreach (var cycle in cycles)
                    {
                        // Only a mapping whose CreatedByUserID is not the default value is removed
                        // and logged. One that fails this check is skipped.
                        var worksheetMapping = worksheetMappings.FilterDetail("DTC", cycle, dtcItem.DTCItemID);

                        if (worksheetMapping.CreatedByUserID != default)
                        {
                            db.WorksheetMapping.Remove(worksheetMapping);
                            LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                        }
                    }

                    var openingBalance = openingBalances.FilterByCalculationGroupAndItem(dtcItem.CalculationGroupID, dtcItem.CalculationItemID);

                    // The opening balance is cleared on a first calculation, or when both opening
                    // amounts are zero. For example, with OpeningCA 0 and OpeningTB 150 on a later
                    // calculation, the balance is kept.
                    if (firstCalculation || (openingBalance.OpeningCA == decimal.Zero &&
                        openingBalance.OpeningTB == decimal.Zero))
                    {
                        if (openingBalance.CreatedByUserID != default)
                        {
                            db.DTCOpeningBalance.Remove(openingBalance);
                            LogLogic.LogDelete(db.TransactionID, openingBalance, lockInfo.UserID);
                        }

                        if (firstCalculation)
                        {
                            foreach(var item in FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, calcHeader.TaxPeriodId))
                            {
                                // Journal items of the tax period are matched on calculation item
                                // ID. An item with a null ID on either side is never removed.
                                if(item.CalculationItemID != null && dtcItem.CalculationItemID != null && (long)item.CalculationItemID == (long)dtcItem.CalculationItemID)
                                {
                                    var journalItem = DatabaseSelector.TrackTaxJournalItem(db, item.TaxJournalItemID);

                                    db.TaxJournalItem.Remove(journalItem);
                                    LogLogic.LogDelete(db.TransactionID, journalItem, lockInfo.UserID);
                                }
                            }
                        }
                    }

                    if (mappings.Count > 0)
                    {
                        foreach (var mapping in mappings)
                        {
                            db.DTCMapping.Remove(mapping);
                            LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                        }
                    }

                    if (histories.Count > 0)
                    {
                        foreach (var history in histories)
                        {
                            db.DTCHistory.Remove(history);
                            LogLogic.LogDelete(db.TransactionID, history, lockInfo.UserID);
                        }
                    }

                    // The tracked entity from TrackDTCItem is removed, not the dtcItem taken from
                    // the loaded list.
                    var trackDTCItem = DatabaseSelector.TrackDTCItem(db, dtcItem.DTCItemID);
                    db.DTCItem.Remove(trackDTCItem);
                    LogLogic.LogDelete(db.TransactionID, trackDTCItem, lockInfo.UserID);

                    var trackCalcItem = DatabaseSelector.TrackCalculationItem(db, calcItem.CalculationItemID);
                    db.CalculationItem.Remove(trackCalcItem);
                    LogLogic.LogDelete(db.TransactionID, trackCalcItem, lockInfo.UserID);

                    // Changes are saved once per item, before the group's remaining calculation
                    // items are resequenced.
                    await db.SaveChangesAsync();

                    // The group is re-read after saving, so resequencing sees the list with the
                    // deleted item already gone.
                    var calcItemGroup = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID).FilterByGroup(calcGroup.CalculationGroupID);
                    ModifyHelper.SequenceCalculationItems(db, calcItemGroup);

                    // The lists are reloaded so the next item's FilterItem lookups see the saved
                    // deletions and the new sequence numbers.
                    dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                    calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
                }

                // Recalculation runs once, after every item has been deleted: the DTC calculation
                // first, then the tax period's journal.
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
