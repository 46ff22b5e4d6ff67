/*
 * Moves one DTC item and its linked partner item between paired calculation groups, then rebuilds
 * the data that depends on them. SwapItem takes the lock and loads everything up front: the
 * header, its DTC items, groups, calculation items, mappings, tax journal lines and company
 * journals. It acts only when the item's group is DTC_A or DTC_C, and the partner flips between
 * DTC_B and DTC_D. After reassigning groups it deletes the item's mappings and, when the new
 * journal method applies, matching tax journal lines. It then renumbers the affected groups,
 * saves, and runs three recalculations in a fixed order. A once-off lock is released in the
 * finally block whether or not the work succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        /// <summary>
        /// itemID does two jobs here: it selects the item from the header's DTC item list, and it
        /// looks up the DTC item linked to that item. lockInfo supplies the user ID that is
        /// recorded on every update and deletion log.
        /// </summary>
        public static async Task SwapItem(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If acquiring it fails, the finally block
            // never runs and no screen lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                List<DTCItem> dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                DTCItem dtcItem = EnumerableFilter.FilterItem(dtcItems, itemID);
                // These collections are loaded before any change is made. Later group lookups by
                // code and the sequence renumbering all work from this snapshot.
                IEnumerable<CalculationGroup> calcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
                IEnumerable<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);

                // The item's current group is read by its ID. Its GroupCode decides which group
                // the item moves to.
                CalculationGroup calcGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                CalculationItem calcItem = EnumerableFilter.FilterItem(calcItems, dtcItem.CalculationItemID);

                // The mappings are fetched through a tracking call so that they can be removed
                // from the context further down.
                var dtcMappings = DatabaseSelector.TrackDTCMappingsByDTCItem(db, dtcItem.DTCItemID);

                var taxJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, calcHeader.TaxPeriodId);
                var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calcHeader.CompanyId);

                // The partner item is found through its link to the swapped item's ID. Its
                // calculation item is loaded through a tracking call because it may be moved to a
                // new group later.
                DTCItem linkedDtcItem = DatabaseSelector.SelectDTCItemByLinked(db, itemID);
                CalculationGroup linkedCalcGroup = DatabaseSelector.SelectCalculationGroup(db, linkedDtcItem.CalculationGroupID);
                CalculationItem linkedCalcItem = DatabaseSelector.TrackCalculationItem(db, linkedDtcItem.CalculationItemID);

                // Whether the new journal method applies depends on the header's creation date.
                // This flag gates both passes that delete tax journal lines.
                bool isnewJnl = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

                // The item's group is mapped to its pair: DTC_A becomes DTC_C and DTC_C becomes
                // DTC_A. Any other code leaves this empty, so the whole body is skipped and only
                // the lock release in finally runs.
                string newCalcGroupCode = string.Empty;
                if (calcGroup.GroupCode == "DTC_A")
                {
                    newCalcGroupCode = "DTC_C";
                }
                else if (calcGroup.GroupCode == "DTC_C")
                {
                    newCalcGroupCode = "DTC_A";
                }

                if (!string.IsNullOrEmpty(newCalcGroupCode))
                {
                    CalculationGroup newCalcGroup = EnumerableFilter.FilterByCode(calcGroups, newCalcGroupCode);

                    // The partner's pairing is worked out on its own: DTC_B becomes DTC_D and
                    // DTC_D becomes DTC_B. Any other code leaves this empty, which skips both
                    // blocks that move the linked item and its calculation item.
                    string newLinkedCalcGroupCode = string.Empty;
                    if (linkedCalcGroup.GroupCode == "DTC_B")
                    {
                        newLinkedCalcGroupCode = "DTC_D";
                    }
                    else if (linkedCalcGroup.GroupCode == "DTC_D")
                    {
                        newLinkedCalcGroupCode = "DTC_B";
                    }

                    CalculationGroup newLinkedCalcGroup = EnumerableFilter.FilterByCode(calcGroups, newLinkedCalcGroupCode);

                    #region DTC Items
                    // The first delegate points the item at the new group. The second passes the
                    // result to UpdateDTCItem under the current transaction and user.
                    InitHelper.ProxyWithCopyBack(dtcItem,
                        ti =>
                        {
                            ti.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            return ti;
                        },
                        ti =>
                        {
                            ti.IsCloned = ti.IsCloned;
                            RenveFen.Framework.Model.DatabaseUpdater.UpdateDTCItem(db, ti, db.TransactionID, lockInfo.UserID);
                        });
                    #endregion

                    #region DTC Mappings
                    // Each mapping of the swapped item is removed from the context and logged as a
                    // deletion. The removal reaches the database at the next SaveChangesAsync.
                    if (dtcMappings.Count > 0)
                    {
                        foreach (DTCMapping item in dtcMappings)
                        {
                            db.DTCMapping.Remove(item);
                            LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);
                        }
                    }
                    #endregion

                    #region Clear if Category A
                    // This pass deletes tax journal lines that meet three conditions: they are in
                    // the header's tax period, their company journal code matches REGEX_NEWJN, and
                    // their calculation item equals the swapped item's. Lines with no calculation
                    // item ID never match.
                    if (isnewJnl)
                    {
                        // Matches are collected and dropped from the in-memory list only after the
                        // loop, so the collection is not changed while foreach is enumerating it.
                        // The list then no longer holds these lines when the linked item's pass
                        // runs.
                        List<TaxJournalItem> removed = new List<TaxJournalItem>();
                        foreach (TaxJournalItem item in taxJournalItems)
                        {
                            if (item.TaxPeriodID == calcHeader.TaxPeriodId)
                            {
                                CompanyJournal journal = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);

                                if (CalculationLogic.REGEX_NEWJN.IsMatch(journal.Code))
                                {
                                    if (item.CalculationItemID.HasValue && dtcItem.CalculationItemID.HasValue && item.CalculationItemID.Value == dtcItem.CalculationItemID.Value)
                                    {
                                        removed.Add(item);

                                        // The line is fetched again by ID through a tracking call
                                        // so that the entity removed is the one the context
                                        // tracks.
                                        TaxJournalItem updatedItem = DatabaseSelector.TrackTaxJournalItem(db, item.TaxJournalItemID);

                                        db.TaxJournalItem.Remove(updatedItem);
                                        LogLogic.LogDelete(db.TransactionID, updatedItem, lockInfo.UserID);
                                    }
                                }
                            }
                        }

                        foreach (TaxJournalItem item in removed)
                        {
                            taxJournalItems.Remove(item);
                        }
                    }
                    #endregion

                    #region Swap linked DTC
                    // The linked item moves only when its CreatedByUserID is non-zero and a
                    // partner group code was found. The same condition guards the linked
                    // calculation item update further down.
                    if (linkedDtcItem.CreatedByUserID != 0 && !string.IsNullOrEmpty(newLinkedCalcGroupCode))
                    {
                        InitHelper.ProxyWithCopyBack(linkedDtcItem,
                            ti =>
                            {
                                ti.CalculationGroupID = newLinkedCalcGroup.CalculationGroupID;
                                return ti;
                            },
                            ti =>
                            {
                                ti.IsCloned = ti.IsCloned;
                                RenveFen.Framework.Model.DatabaseUpdater.UpdateDTCItem(db, ti, db.TransactionID, lockInfo.UserID);
                            });
                    }

                    // The swapped item's calculation item follows the DTC item into the new group.
                    InitHelper.ProxyWithCopyBack(calcItem,
                        ci =>
                        {
                            ci.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            return ci;
                        },
                        ci =>
                        {
                            RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                        });

                    // This save commits the group moves and the mapping and journal deletions
                    // before any sequences are renumbered.
                    await db.SaveChangesAsync();
                    #endregion

                    #region Reorder items of old groups
                    // Both the group the item left and the group it joined are sorted by their
                    // current Sequence and renumbered 1..n.
                    var oldItems = EnumerableFilter.FilterByGroup(calcItems, calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    var newLinkedItems = EnumerableFilter.FilterByGroup(calcItems, newCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                    for (var i = 0; i < oldItems.Count; i++)
                    {
                        var sequencingCalcItem = oldItems[i];
                        var newSequence = i + 1;

                        // Only items whose position differs from their Sequence are updated. For
                        // example, sorted sequences 1, 2, 4 give new values 1, 2, 3, so only the
                        // third item is written, with Sequence set to 3 in the second delegate.
                        if (sequencingCalcItem.Sequence != newSequence)
                        {
                            InitHelper.ProxyWithCopyBack(sequencingCalcItem,
                                ci => { return ci; },
                                ci =>
                                {
                                    ci.Sequence = newSequence;
                                    RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                                });
                        }
                    }

                    for (var i = 0; i < newLinkedItems.Count; i++)
                    {
                        var sequencingCalcItem = newLinkedItems[i];
                        var dtcGroupSequence = sequencingCalcItem.Sequence;
                        var newSequence = i + 1;

                        if (dtcGroupSequence != newSequence)
                        {
                            InitHelper.ProxyWithCopyBack(sequencingCalcItem,
                                ci => { return ci; },
                                ci =>
                                {
                                    ci.Sequence = newSequence;
                                    RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                                });
                        }
                    }
                    #endregion

                    #region Update Linked CalcItem
                    // This applies the same guard as the linked DTC item move, so the partner's
                    // calculation item changes group only when the partner item itself changed.
                    if (linkedDtcItem.CreatedByUserID != 0 && !string.IsNullOrEmpty(newLinkedCalcGroupCode))
                    {
                        InitHelper.ProxyWithCopyBack(linkedCalcItem,
                            ci =>
                            {
                                ci.CalculationGroupID = newLinkedCalcGroup.CalculationGroupID;
                                return ci;
                            },
                            ci =>
                            {
                                RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                            });

                        // The linked calculation item's group change is saved before its journal
                        // lines are cleared and its groups renumbered.
                        await db.SaveChangesAsync();

                        // This repeats the journal rule from the first pass, keyed this time on
                        // the linked item's calculation item ID. It runs over the list already
                        // reduced by the first pass.
                        if (isnewJnl)
                        {
                            List<TaxJournalItem> removed = new List<TaxJournalItem>();
                            foreach (TaxJournalItem item in taxJournalItems)
                            {
                                if (item.TaxPeriodID == calcHeader.TaxPeriodId)
                                {
                                    CompanyJournal journal = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);

                                    if (CalculationLogic.REGEX_NEWJN.IsMatch(journal.Code))
                                    {
                                        if (item.CalculationItemID.HasValue && linkedDtcItem.CalculationItemID.HasValue && item.CalculationItemID.Value == linkedDtcItem.CalculationItemID.Value)
                                        {
                                            removed.Add(item);

                                            TaxJournalItem updatedItem = DatabaseSelector.TrackTaxJournalItem(db, item.TaxJournalItemID);

                                            db.TaxJournalItem.Remove(updatedItem);
                                            LogLogic.LogDelete(db.TransactionID, updatedItem, lockInfo.UserID);
                                        }
                                    }
                                }
                            }

                            foreach (TaxJournalItem item in removed)
                            {
                                taxJournalItems.Remove(item);
                            }
                        }

                        // The partner's old and new groups are renumbered to 1..n in the same way
                        // as the swapped item's groups.
                        var oldLinkedItems = EnumerableFilter.FilterByGroup(calcItems, linkedCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                        var newItems = EnumerableFilter.FilterByGroup(calcItems, newLinkedCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                        for (var i = 0; i < oldLinkedItems.Count; i++)
                        {
                            var sequencingCalcItem = oldLinkedItems[i];
                            var dtcGroupSequence = sequencingCalcItem.Sequence;
                            var newSequence = i + 1;

                            if (dtcGroupSequence != newSequence)
                            {
                                InitHelper.ProxyWithCopyBack(sequencingCalcItem,
                                    ci => { return ci; },
                                    ci =>
                                    {
                                        ci.Sequence = newSequence;
                                        RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                                    });
                            }
                        }

                        for (var i = 0; i < newItems.Count; i++)
                        {
                            var sequencingCalcItem = newItems[i];
                            var dtcGroupSequence = sequencingCalcItem.Sequence;
                            var newSequence = i + 1;

                            if (dtcGroupSequence != newSequence)
                            {
                                InitHelper.ProxyWithCopyBack(sequencingCalcItem,
                                    ci => { return ci; },
                                    ci =>
                                    {
                                        ci.Sequence = newSequence;
                                        RenveFen.Framework.Model.DatabaseUpdater.UpdateCalculationItem(db, ci, db.TransactionID, lockInfo.UserID);
                                    });
                            }
                        }
                    }
                    #endregion

                    // All sequence updates are saved before the recalculations read the data.
                    await db.SaveChangesAsync();

                    #region Recalc opening journal
                    // The recalculations run in order: first the DTC journal for the swapped item,
                    // then the DTC figures for the header, then the journal for the header's tax
                    // period.
                    await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);
                    #endregion

                    #region Recalc DTC
                    await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                    #endregion

                    #region Recalc journal
                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                    #endregion
                }
            }
            finally
            {
                // A once-off screen lock is removed after both success and an exception. Locks
                // without OnceOff stay in place for the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
