/*
 * Swaps one DTC item between the paired calculation groups DTC_A and DTC_C and, when it qualifies,
 * moves its linked opposite item between DTC_B and DTC_D, all under a screen lock. It first reads
 * the year, items, groups, calc items, mappings and journal lines, then, only if a swap applies,
 * reassigns group IDs, deletes the item's mappings and matching journal lines with a log entry for
 * each, and renumbers sequences in every affected group. After saving, it reruns the DTC and
 * journal calculations. The finally block releases the lock only when it is once-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        public static async Task SwapItem(IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if acquiring it throws, the finally never runs
            // and never removes a lock this call did not obtain.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var trYear = DatabaseSelector.SelectTRYear(db, trYearID);
                var trdtcItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
                var item = trdtcItems.FilterItem(itemID);
                var calcGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
                var calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

                // This is the group the item belongs to before the swap, read by ID; it decides
                // the target group below and is renumbered afterwards.
                var calcGroupPre = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                var calcItemPre = calcItems.FilterItem(item.CalculationItemID);

                // track current mappings
                var pastMappings = DatabaseSelector.TrackTRDTCMappingsByDTCItem(db, item.TRDTCItemID);

                // track all journal items
                var trJournalItems = DatabaseSelector.SelectTRJournalItems(db, trYearID);
                // track all jn codes
                var journalCodes = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);

                // track opposite item
                var linkedItem = DatabaseSelector.SelectTRDTCItemByLinked(db, itemID);
                // track linked calcgroup
                var linkedCalcGroup = DatabaseSelector.SelectCalculationGroup(db, linkedItem.CalculationGroupID);
                // track linked calcitem
                var linkedCalcItem = DatabaseSelector.TrackCalculationItem(db, linkedItem.CalculationItemID);

                // trYearReports is loaded here, but the swap logic below works only from the
                // groups, calc items, mappings and journal lines.
                var trYearReports = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID).FilterByType("TRDTC");

                var source_sequence = calcItemPre.Sequence;
                var target_sequence = linkedCalcItem.Sequence;

                // determine the new calc group
                var newCalcGroupCode = string.Empty;
                // Only DTC_A and DTC_C map to each other; for any other code newCalcGroupCode
                // stays empty, the guard below skips every write and recalculation, and only the
                // finally block runs.
                if (calcGroupPre.GroupCode == "DTC_A")
                    newCalcGroupCode = "DTC_C";
                else if (calcGroupPre.GroupCode == "DTC_C")
                    newCalcGroupCode = "DTC_A";

                if (!string.IsNullOrEmpty(newCalcGroupCode))
                {
                    var newCalcGroup = calcGroups.FilterByCode(newCalcGroupCode);
                    // determine new linked group
                    var newLinkedCalcGroupCode = string.Empty;
                    // This mapping works the same way for the linked item: DTC_B and DTC_D swap,
                    // and any other code leaves the string empty, which the guards before both
                    // linked updates check.
                    if (linkedCalcGroup.GroupCode == "DTC_B")
                        newLinkedCalcGroupCode = "DTC_D";
                    else if (linkedCalcGroup.GroupCode == "DTC_D")
                        newLinkedCalcGroupCode = "DTC_B";

                    var newLinkedCalcGroup = calcGroups.FilterByCode(newLinkedCalcGroupCode);

                    // set new calcgroup in tc item
                    InitHelper.ProxyWithCopyBack(item, (t) => DatabaseSelector.TrackTRDTCItem(db, t.TRDTCItemID).Set(p => p.CalculationGroupID, newCalcGroup.CalculationGroupID));

                    // Every existing mapping of the item is deleted and logged under the current
                    // transaction and the lock's user.
                    if (pastMappings.Count != 0)
                    {
                        // remove past mappings
                        foreach (var mapping in pastMappings)
                        {
                            db.TRDTCMapping.Remove(mapping);
                            LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                        }
                    }
                    // get jn's to remove
                    var jItemsToRemove = new List<TRJournalItem>();
                    foreach (var tji in trJournalItems)
                    {
                        var jn = journalCodes.FilterItem(tji.CompanyJournalID);
                        // Only lines whose company journal code matches REGEX_NEWJN are
                        // candidates; the item's own calc item ID must also equal the line's, and
                        // a null on either side never matches.
                        if (TRCalculationLogic.REGEX_NEWJN.IsMatch(jn.Code))
                        {
                            var isMatch = tji.CalculationItemID != null && item.CalculationItemID != null && tji.CalculationItemID == item.CalculationItemID;
                            if (isMatch)
                            {
                                // Lines are gathered in a separate list and pruned from
                                // trJournalItems after the loop, so the collection being
                                // enumerated is not changed during the foreach.
                                jItemsToRemove.Add(tji);
                                var toRem = DatabaseSelector.TrackTRJournalItem(db, tji.TRJournalItemID);
                                db.TRJournalItem.Remove(toRem);
                                LogLogic.LogDelete(db.TransactionID, toRem, lockInfo.UserID);
                            }
                        }
                    }
                    // remove the above
                    foreach (var j in jItemsToRemove)
                    {
                        // Pruning the local list keeps the linked pass below from finding and
                        // deleting the same lines a second time.
                        trJournalItems.Remove(j);
                    }

                    // The linked item moves only when its CreatedByUserID is nonzero and its group
                    // was DTC_B or DTC_D.
                    if (linkedItem.CreatedByUserID != 0 && !string.IsNullOrEmpty(newLinkedCalcGroupCode))
                    {
                        // set new calcgroup in linked item
                        InitHelper.ProxyWithCopyBack(linkedItem, (t) => DatabaseSelector.TrackTRDTCItem(db, t.TRDTCItemID).Set(p => p.CalculationGroupID, newLinkedCalcGroup.CalculationGroupID));
                    }

                    // set new calcgroup in calc item
                    InitHelper.ProxyWithCopyBack(calcItemPre, (t) => t.Set(p => p.CalculationGroupID, newCalcGroup.CalculationGroupID));

                    // sequence calcitems for calc group pre
                    var preCalcGroupItems = calcItems.FilterByGroup(calcGroupPre.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    // The source and target groups are both read from the calc items loaded at the
                    // start and ordered by their current Sequence.
                    var postCalcGroupItems = calcItems.FilterByGroup(newCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                    // The group reassignments and deletions made so far are saved before the
                    // sequences are renumbered.
                    await db.SaveChangesAsync();

                    for (var p = 0; p < preCalcGroupItems.Count; p++)
                    {
                        var ci = preCalcGroupItems[p];
                        // Sequences are closed up to 1..n in their existing order, so 1, 3, 4
                        // becomes 1, 2, 3. Only items whose value changes are written.
                        var newSequence = p + 1;

                        if (ci.Sequence != newSequence)
                        {
                            InitHelper.ProxyWithCopyBack(ci, (t) => t.Set(s => s.Sequence, newSequence));
                        }
                    }

                    for (var p = 0; p < postCalcGroupItems.Count; p++)
                    {
                        var ci = postCalcGroupItems[p];
                        var newSequence = p + 1;

                        if (ci.Sequence != newSequence)
                        {
                            InitHelper.ProxyWithCopyBack(ci, (t) => t.Set(s => s.Sequence, newSequence));
                        }
                    }

                    if (linkedItem.CreatedByUserID != 0 && !string.IsNullOrEmpty(newLinkedCalcGroupCode))
                    {
                        // set new calcgroup in linked calcitem
                        InitHelper.ProxyWithCopyBack(linkedCalcItem, (t) => t.Set(p => p.CalculationGroupID, newLinkedCalcGroup.CalculationGroupID));

                        // The linked calc item's new group is saved before the second journal
                        // pass, which repeats the first but matches on the linked item's calc
                        // item.
                        await db.SaveChangesAsync();

                        // get linked jn's to remove
                        jItemsToRemove = new List<TRJournalItem>();
                        foreach (var tji in trJournalItems)
                        {
                            var jn = journalCodes.FilterItem(tji.CompanyJournalID);
                            if (TRCalculationLogic.REGEX_NEWJN.IsMatch(jn.Code))
                            {
                                // The same rules as the first pass apply here: the code must match
                                // REGEX_NEWJN and both IDs must be non-null and equal.
                                var isMatch = tji.CalculationItemID != null && linkedItem.CalculationItemID != null && tji.CalculationItemID == linkedItem.CalculationItemID;
                                if (isMatch)
                                {
                                    jItemsToRemove.Add(tji);
                                    var toRem = DatabaseSelector.TrackTRJournalItem(db, tji.TRJournalItemID);
                                    db.TRJournalItem.Remove(toRem);
                                    LogLogic.LogDelete(db.TransactionID, toRem, lockInfo.UserID);
                                }
                            }
                        }

                        foreach (var j in jItemsToRemove)
                        {
                            trJournalItems.Remove(j);
                        }

                        // The linked item's old and new groups are renumbered in the same way as
                        // the primary pair above.
                        var calcItemsPost = calcItems.FilterByGroup(linkedCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                        var calcItemsPostLinked = calcItems.FilterByGroup(newLinkedCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                        for (var p = 0; p < calcItemsPost.Count; p++)
                        {
                            var sequencingCalcItem = calcItemsPost[p];
                            var newSequence = p + 1;

                            if (sequencingCalcItem.Sequence != newSequence)
                            {
                                InitHelper.ProxyWithCopyBack(sequencingCalcItem, (t) => t.Set(s => s.Sequence, newSequence));
                            }
                        }

                        for (var p = 0; p < calcItemsPostLinked.Count; p++)
                        {
                            var ci = calcItemsPostLinked[p];
                            var newSequence = p + 1;

                            if (ci.Sequence != newSequence)
                            {
                                InitHelper.ProxyWithCopyBack(ci, (t) => t.Set(s => s.Sequence, newSequence));
                            }
                        }
                    }

                    // This saves the pending sequence updates and the second set of deletions
                    // before any recalculation runs.
                    await db.SaveChangesAsync();

                    // The recalculations run in a fixed order: the year's DTC figures first, then
                    // the journals tied to this item, then the year's TR journals.
                    await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);

                    /// update any journals with a linked jn code
                    await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);

                    await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
                }
            }
            finally
            {
                // Only once-off locks are released here; any other lock stays in place for its
                // holder, and this runs even when the swap throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
