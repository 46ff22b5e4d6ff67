using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Model;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region DO

#if OTHER_VERSION // the copy built is DTCLogic.DoStatusChange.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Applies a change of status to one worksheet item under the calculation header lock. Does
        /// nothing when the header is not a Worksheet calculation.
        /// </summary>
        public static async Task DoStatusChange(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, decimal openingCA, decimal openingTB, decimal rate,
            string scJournalName, string scDRJournal, string scCRJournal, string dtCRJournal, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, openingCA, openingTB, rate,
                scJournalName, scDRJournal, scCRJournal, dtCRJournal, lockInfo };
            var parameterNames = new string[] { "db", "calcHeaderID", "itemID", "openingCA", "openingTB", "rate",
                "scJournalName", "scDRJournal", "scCRJournal", "dtCRJournal", "lockInfo" };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                // The header is locked before the item is read, so the item cannot change under
                // another lock holder while this runs.
                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                // Any other calculation type returns silently without saving, rather than
                // throwing.
                if (calcHeader.CalculationType == CalculationType.Worksheet)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == itemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleOrDefaultAsync();

                    // The item must belong to a group of this header; an ID from another
                    // calculation is reported as not found.
                    if (item == null)
                        throw new ArgumentException("Calculation item with id " + itemID.ToString() + " not found for #" + calcHeaderID.ToString());

                    // The snapshot is taken before the change so CheckAtSaveTime can compare the
                    // item against its state at load time.
                    var itemSnapshot = LockObject.TakeSnapshot(item, lockInfo);

                    item.DifferenceChangeOfStatus(scJournalName, scDRJournal, scCRJournal,
                        rate, true, openingCA, openingTB, dtCRJournal);

                    LockObject.CheckAtSaveTime(item, itemSnapshot, lockInfo);

                    // Parity is checked after the lock check and before saving, so a failing check
                    // leaves nothing written.
                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                // The error is logged with elapsed time and all arguments, then rethrown with its
                // original stack.
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.DoRateChange.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Applies a tax rate change to one worksheet item under the header lock; only Worksheet
        /// calculations are changed.
        /// </summary>
        public static async Task DoRateChange(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, decimal rate, string trJournalName, string trDRJournal, string trCRJournal,
            string dtJournalName, string dtDRJournal, string dtCRJournal, bool afterCurrentYear, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, itemID, rate, trJournalName, trDRJournal, trCRJournal, dtJournalName, dtDRJournal, dtCRJournal, afterCurrentYear, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(itemID), nameof(rate), nameof(trJournalName), nameof(trDRJournal), nameof(trCRJournal), 
                nameof(dtJournalName), nameof(dtDRJournal), nameof(dtCRJournal), nameof(afterCurrentYear), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.Worksheet)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == itemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleOrDefaultAsync();

                    if (item == null)
                        throw new ArgumentException("Calculation item with id " + itemID.ToString() + " not found for #" + calcHeaderID.ToString());

                    var itemSnapshot = LockObject.TakeSnapshot(item, lockInfo);

                    item.CreateDTRateChange(rate, trJournalName, trDRJournal, trCRJournal, dtJournalName, dtDRJournal, dtCRJournal, afterCurrentYear);

                    LockObject.CheckAtSaveTime(item, itemSnapshot, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if NOT_YET_COMPILING // another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Sets hardship amounts and allowed flags on the item's differences and their linked
        /// partners from the split grid, then saves once at the end.
        /// </summary>
        public static async Task DoSplit(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, items, linkedItems, lockInfo };
            var parameterNames = new string[] { "db", "calcHeaderID", "itemID", "items", "linkedItems", "lockInfo" };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.Worksheet)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == itemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleOrDefaultAsync();

                    if (item == null)
                        throw new ArgumentException("Calculation item with id " + itemID.ToString() + " not found for #" + calcHeaderID.ToString());

                    int count = 0;
                    var itemSnapshot = LockObject.TakeSnapshot(item, lockInfo);

                    foreach (var diff in item.Differences)
                    {
                        // The items array is indexed by flat row ID, not by position: each
                        // difference takes the row whose ID equals the running offset, and First
                        // throws if no such row exists.
                        var myItem = items.First(x => x.ID == count);

                        diff.DifferenceHardshipAmount = myItem.DifferenceHardshipAmount;

                        switch (myItem.SplitAllowed)
                        {
                            case SplitType.AcceptToNA:
                                // AcceptToNA and AcceptToA store the allowed amount as 0 or 1,
                                // acting as a flag; NoA leaves the existing value untouched.
                                diff.DifferenceAllowedAmount = Decimal.Zero;
                                break;

                            case SplitType.AcceptToA:
                                diff.DifferenceAllowedAmount = Decimal.One;
                                break;

                            case SplitType.NoA:
                            default:
                                break;
                        }

                        // Advances the offset past this difference's own row, one row per OB
                        // adjustment and one row per linked item. Example: 2 adjustments and 3
                        // linked items move the offset by 6, so the next difference reads ID 6.
                        count += diff.DTCOBAdjustments.Count() + 1 + (linkedItems != null ? linkedItems.Length : 0);
                    }

                    if (linkedItems != null)
                    {
                        int lc = 0;

                        // Linked items are matched to differences by position, so the two counts
                        // must agree exactly; a mismatch throws before any linked value is
                        // applied.
                        if (linkedItems.Length != item.Differences.Count())
                            throw new ArgumentOutOfRangeException(item.Differences.Count().ToString() + " differences but " + linkedItems.Length.ToString() + " linked items");

                        foreach (var diff in item.Differences)
                        {
                            Int64 diffID = diff.Id;

                            var addDiffs = (from ad in db.DeferredTaxCalculationItemDifferences
                                            where ad.AdjustDifferenceId == diffID
                                            select ad).ToList();

                            // Each difference must have exactly one adjusting difference pointing
                            // at it, because the hardship amount is copied to that one partner;
                            // zero or several partners throw.
                            if (addDiffs.Count != 1)
                                throw new ArgumentOutOfRangeException(addDiffs.Count.ToString() + " diffs for " + diffID.ToString() + " - should be 1");

                            var myItem = linkedItems[lc];

                            diff.DifferenceHardshipAmount = myItem.DifferenceHardshipAmount;
                            // The hardship amount is written to both the difference and its
                            // adjusting partner so the pair keeps the same value.
                            addDiffs[0].DifferenceHardshipAmount = myItem.DifferenceHardshipAmount;

                            switch (myItem.SplitAllowed)
                            {
                                case SplitType.AcceptToNA:
                                    diff.DifferenceAllowedAmount = Decimal.Zero;
                                    break;

                                case SplitType.AcceptToA:
                                    diff.DifferenceAllowedAmount = Decimal.One;
                                    break;

                                case SplitType.NoA:
                                default:
                                    break;
                            }

                            lc++;
                        }
                    }

                    // Apportionments are rechecked only after every difference and linked partner
                    // has been updated, so the check sees the final split.
                    item.CheckApportionments();

                    LockObject.CheckAtSaveTime(item, itemSnapshot, lockInfo);
                    // The split can change what the lock must cover, so the lock is re-evaluated
                    // after the save-time snapshot check.
                    WorksheetLogic.CheckNeedsLockUpdate(item, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.UpdateOBItem.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Updates the opening values of one item on an opening-balance calculation. SingleAsync
        /// throws if the item is not in this header.
        /// </summary>
        public static async Task UpdateOBItem(IRenveFenDbContext db, int calcHeaderID, bool isFC, Int64 itemID, decimal openingCA, decimal openingTB, decimal openingRate, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, isFC, itemID, openingCA, openingTB, openingRate, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(isFC), nameof(itemID), nameof(openingCA), nameof(openingTB), nameof(openingRate), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == itemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleAsync();

                    var aw = LockObject.TakeSnapshot(item, lockInfo);

                    item.CreateOBUpdate(isFC, openingCA, openingTB, openingRate);

                    LockObject.CheckAtSaveTime(item, aw, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.SwapNonMonetaryAndUnmap.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// The header is not given by the caller but read from the item's group, so the item is
        /// loaded before any lock is taken.
        /// </summary>
        public static async Task SwapOBNonMonetary(IRenveFenDbContext db, Int64 itemID, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, itemID, lockInfo };
            var parameterNames = new string[] { "db", "itemID", "lockInfo" };

            try
            {
                var item = await (from i in db.DeferredTaxCalculationItems
                                  where i.Id == itemID
                                  select i)
                        .SingleOrDefaultAsync();

                // item is null when the ID does not exist, so this line throws before the header
                // check.
                int calcHeaderID = item.CalculationGroup.DeferredTaxCalculationId;

                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    var iw = LockObject.TakeSnapshot(item, lockInfo);

                    item.OB_SwapNonMonetary();

                    LockObject.CheckAtSaveTime(item, iw, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.UpdateOBItem.cs
        /// <summary>
        /// Relinks an opening-balance item to another calculation item and display text under the
        /// header lock.
        /// </summary>
        public static async Task UpdateOBCalculationItem(IRenveFenDbContext db, int calcHeaderID, Int64 dtCalculationItemID, Int64 calculationItemID, string displayText, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, dtCalculationItemID, calculationItemID, displayText, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(dtCalculationItemID), nameof(calculationItemID), nameof(displayText), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == dtCalculationItemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleAsync();

                    var iw = LockObject.TakeSnapshot(item, lockInfo);

                    WorksheetEntities.WorksheetItemChange(item, calculationItemID, displayText);

                    LockObject.CheckAtSaveTime(item, iw, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.AddOBItems.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Adds itemCount empty differences to the group's item, creating the item first when the
        /// group has none.
        /// </summary>
        public static async Task AddOBItems(IRenveFenDbContext db, int calcHeaderID, int calculationGroupID, Int64? linkedItemID, string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, calculationGroupID, linkedItemID, itemTitle, newRate, itemCount, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(calculationGroupID), nameof(linkedItemID), nameof(itemTitle), nameof(newRate), nameof(itemCount), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    // SingleOrDefault throws if the group already holds more than one item for
                    // this header.
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.DeferredTaxCalculationId == calcHeaderID
                                      where x.CalculationGroupId == calculationGroupID
                                      select x)
                            .SingleOrDefaultAsync();

                    if (item == null)
                    {
                        // This query uses the same filter as the one above, which just returned
                        // null, so lastItem is null here and the new item gets Number 1.
                        var lastItem = await (from x in db.DeferredTaxCalculationItems
                                              where x.DeferredTaxCalculationId == calcHeaderID
                                              where x.CalculationGroupId == calculationGroupID
                                              orderby x.Number descending
                                              select x)
                            .FirstOrDefaultAsync();

                        int lastNumber = 0;

                        if (lastItem != null)
                            lastNumber = lastItem.Number;

                        item = new DeferredTaxCalculationItem(db);

                        item.DeferredTaxCalculationId = calcHeaderID;
                        item.CalculationGroupId = calculationGroupID;
                        item.Number = lastNumber + 1;
                        item.Title = itemTitle;

                        // Default flags are set before the fields below, so the explicit values
                        // below take precedence over any defaults they touch.
                        CalcHeaderEntities.SetDefaultFlags(item, db);

                        item.DeferredTaxIn = DeferredTaxIn.OB;
                        // Value throws if the header's Journal1 is null, so an opening-balance
                        // header must have a journal before items can be added.
                        item.TaxInitialRecognitionJournalId = (await db.GetCalcHeaderFieldValueAsync<int?>(calcHeaderID, p => p.Journal1)).Value;
                        item.TaxRate = newRate;

                        // Current amount and tax base both point at the same linked item; a null
                        // linkedItemID leaves both unlinked.
                        item.CurrentAmountCalculationItemId = linkedItemID;
                        item.TaxBaseCalculationItemId = linkedItemID;

                        db.DeferredTaxCalculationItems.Add(item);

                        // The header snapshot is taken after the item is added, so the
                        // linked-header update below is checked against the header's lock.
                        var aw = LockObject.TakeSnapshot(item.DeferredTaxCalculationHeader, lockInfo);

                        item.DeferredTaxCalculationHeader.CheckUpdateLinkedDTCH();

                        LockObject.CheckAtSaveTime(item.DeferredTaxCalculationHeader, aw, lockInfo);
                    }

                    // Zero or a negative itemCount adds no differences but still saves a newly
                    // created item.
                    for (int i = 0; i < itemCount; i++)
                    {
                        var diff = new DeferredTaxCalculationItemDifference(db);

                        diff.DeferredTaxCalculationItem = item;
                        diff.DeferredTaxCalculationHeader = item.DeferredTaxCalculationHeader;

                        item.Differences.Add(diff);
                    }

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.DeleteOBItems.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Deletes each listed item, saving after each one, so a failure part way leaves earlier
        /// deletions committed.
        /// </summary>
        public static async Task DeleteOBItems(IRenveFenDbContext db, int calcHeaderID, List<Int64> currentItemIDs, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, currentItemIDs, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(currentItemIDs), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    foreach (var currentItemID in currentItemIDs)
                    {
                        var item = await (from x in db.DeferredTaxCalculationItems
                                          where x.Id == currentItemID
                                          where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                          select x)
                                .SingleAsync();

                        var aw = LockObject.TakeSnapshot(item.DeferredTaxCalculationHeader, lockInfo);

                        // Worksheet-origin items and opening-balance items from another journal
                        // are refused; other DeferredTaxIn values pass through to deletion.
                        if (item.DeferredTaxIn == DeferredTaxIn.Profit)
                            throw new InvalidOperationException("A Worksheet item cannot be deleted");
                        else if (item.DeferredTaxIn == DeferredTaxIn.OB && item.Journal1Id != item.DeferredTaxCalculationHeader.Journal1Id)
                            throw new InvalidOperationException("You may only delete Opening Balance items from the journal " + item.DeferredTaxCalculationHeader.Journal1Name);

                        item.DeferredTaxCalculationHeader.CheckUpdateLinkedDTCH();

                        LockObject.CheckAtSaveTime(item.DeferredTaxCalculationHeader, aw, lockInfo);

                        // The linked header is updated and lock-checked before the item is
                        // removed.
                        db.DeferredTaxCalculationItems.Remove(item);

                        await db.SaveChangesAsync();
                    }
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.MoveOBItemUpDown.cs
        /// <summary>
        /// Moves an item up within the ordering of the whole calculation; both the group's items
        /// and all items are loaded for MoveUp.
        /// </summary>
        public static async Task MoveOBItemUp(IRenveFenDbContext db, int calcHeaderID, Int64 currentItemID, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, currentItemID, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(currentItemID), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == currentItemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleAsync();

                    // Items in the same group as the moved item.
                    var items = await (from i in db.DeferredTaxCalculationItems
                                              where i.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                              where i.CalculationGroupId == item.CalculationGroupId
                                              select i)
                            .ToListAsync();

                    var allItems = await (from i in db.DeferredTaxCalculationItems
                            where i.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                            select i)
                        .ToListAsync();

                    // Sorted in memory by group number then item number, giving the display order
                    // across groups. Example: group 1 item 3 comes before group 2 item 1.
                    allItems = allItems.OrderBy(i => i.CalculationGroup.Number).ThenBy(i=>i.Number).ToList();

                    var aw = LockObject.TakeSnapshot(item.DeferredTaxCalculationHeader, lockInfo);

                    item.MoveUp(items, allItems);

                    item.DeferredTaxCalculationHeader.CheckUpdateLinkedDTCH();

                    LockObject.CheckAtSaveTime(item.DeferredTaxCalculationHeader, aw, lockInfo);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.MoveOBItemUpDown.cs
        /// <summary>
        /// Same as MoveOBItemUp, but moves the item down.
        /// </summary>
        public static async Task MoveOBItemDown(IRenveFenDbContext db, int calcHeaderID, Int64 currentItemID, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, currentItemID, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(currentItemID), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == currentItemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleAsync();

                    var items = await (from i in db.DeferredTaxCalculationItems
                                       where i.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                       where i.CalculationGroupId == item.CalculationGroupId
                                       select i)
                            .ToListAsync();

                    var allItems = await (from i in db.DeferredTaxCalculationItems
                                          where i.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                          select i)
                        .ToListAsync();

                    allItems = allItems.OrderBy(i => i.CalculationGroup.Number).ThenBy(i => i.Number).ToList();

                    var aw = LockObject.TakeSnapshot(item.DeferredTaxCalculationHeader, lockInfo);

                    item.MoveDown(items, allItems);

                    item.DeferredTaxCalculationHeader.CheckUpdateLinkedDTCH();

                    LockObject.CheckAtSaveTime(item.DeferredTaxCalculationHeader, aw, lockInfo);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.AcceptDTOB.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Accepts the opening balances after checking that every active item has a derivable other
        /// fund or PPE, and records whether any item had either.
        /// </summary>
        public static async Task AcceptDTOB(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();

            var parameters = new object[] { db, calcHeaderID, lockInfo };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(lockInfo) };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.DeferredTaxOpeningBalance)
                {
                    // This snapshot covers the whole accept step and is checked again just before
                    // saving.
                    var cw = LockObject.TakeSnapshot(calcHeader, lockInfo);

                    bool hasOF = false, hasPPE = false;

                    // Active items are OB items posted to the header's own journal.
                    var activeItems = await (from i in db.DeferredTaxCalculationItems
                                             where i.DeferredTaxIn == DeferredTaxIn.OB 
                                             where i.Journal1 == i.DeferredTaxCalculationHeader.Journal1
                                             where i.DeferredTaxCalculationHeader.Id == calcHeaderID
                                             select i)
                        .ToListAsync();

                    // Retrospective items are OB items from another journal whose second journal
                    // is the header's journal; their existence alone lets the accept go ahead.
                    var retrospectiveItems = await (from i in db.DeferredTaxCalculationItems
                                                    where i.DeferredTaxIn == DeferredTaxIn.OB
                                                    where i.Journal2Id == i.DeferredTaxCalculationHeader.Journal1Id
                                                    where i.Journal1Id != i.DeferredTaxCalculationHeader.Journal1Id
                                                    where i.DeferredTaxCalculationHeader.Id == calcHeaderID
                                                    select i)
                        .ToListAsync();

                    // With no active or retrospective items the header is not accepted, but the
                    // lock check and save still run.
                    if (activeItems.Any() || retrospectiveItems.Any())
                    {
                        foreach (var ai in activeItems)
                        {
                            decimal OF = ai.GetNominalOtherFundAmount();
                            decimal PPE = ai.GetNominalPPEAmount();

                            // no other fund option found if:
                            // no comment was initialised - this should never happen as the user should not be given the opportunity to enter Yes/No without selecting one of the comments
                            // the condition insists on 'never' reversing, and a zero value for OF or PPE,
                            // otherwise it will assume the sprocs have correctly initialised the data in the ATBS table

                            // also note that the all the conditions are shown as separate lines for clarity, even though they could be combined

                            if ((ai.GetAdditionsToBaseComment() != GenericCommentString.NoComment) &&
                                (!(ai.GetReversalOnDisposalComment()).StartsWith(GenericCommentString.NeverYesNoPrefix)) &&
                                ((OF + PPE) == decimal.Zero))
                            {
                                // A tax rate of exactly 1 selects the current tax wording for the
                                // message; any other rate uses the deferred tax wording.
                                if (decimal.One == ai.TaxRate)
                                    throw new ArgumentException(ERMessageString.GetInternationalTaxTypeName(Enums.TaxTypeEnum.CurrentTax) + " the other fund could not be derived for the Opening Balances items - this could be because:\n" +
                                        "- the matching journal '" + ThinClientLib.IndividualSessionSettings.OBJournalCopyFormID + "' and '" + ThinClientLib.IndividualSessionSettings.OBJournalCopyToID + "' could not be found in " + ERMessageString.GetInternationalTaxTypeName(Enums.TaxTypeEnum.CurrentTax) + " and difference type '" + ThinClientLib.IndividualSessionSettings.OBAdditionsToBase1_Val + "' could not be found in the mapping '" + ThinClientLib.IndividualSessionSettings.OBAdditionsToBaseMap_Val + "'\n" +
                                        "- leaving 'IT Full Provision Required' blank while other fund or PPE exist\n" +
                                        "- comment code '" + GenericCommentString.NeverYesNoPrefix + "' has been used with 0 values for OF and PPE.");
                                else
                                    throw new ArgumentException(ERMessageString.GetInternationalTaxTypeName(Enums.TaxTypeEnum.DeferredTax) + " the other fund could not be derived for the Opening Balances items - this could be because:\n" +
                                        "- the matching journal '" + ThinClientLib.IndividualSessionSettings.OBJournalCopyFormID + "' and '" + ThinClientLib.IndividualSessionSettings.OBJournalCopyToID + "' could not be found in " + ERMessageString.GetInternationalTaxTypeName(Enums.TaxTypeEnum.DeferredTax) + " and difference type '" + ThinClientLib.IndividualSessionSettings.OBAdditionsToBase1_Val + "' could not be found in the mapping '" + ThinClientLib.IndividualSessionSettings.OBAdditionsToBaseMap_Val + "'\n" +
                                        "- leaving 'DT Full Provision Required' blank while other fund or PPE exist\n" +
                                        "- comment code '" + GenericCommentString.NeverYesNoPrefix + "' has been used with 0 values for OF and PPE.");
                            }

                            // Flags become true on the first non-zero value and stay true; they
                            // are passed to AcceptOB below.
                            if (!hasOF && (OF != decimal.Zero))
                                hasOF = true;

                            if (!hasPPE && (PPE != decimal.Zero))
                                hasPPE = true;
                        }

                        var headerSnapshot = LockObject.TakeSnapshot(calcHeader, lockInfo);

                        CalcHeaderEntities.AcceptOB(calcHeader, hasOF, hasPPE);

                        LockObject.CheckAtSaveTime(calcHeader, headerSnapshot, lockInfo);
                    }

                    LockObject.CheckAtSaveTime(calcHeader, cw, lockInfo);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.DoAdjustment.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Applies an opening-balance adjustment of the given type to one worksheet item under the
        /// header lock.
        /// </summary>
        public static async Task DoAdjustment(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, bool isFC, decimal openingCA, decimal openingTB,
            string adjJournalName, string adjDRJournal, string adjCRJournal, string dtJournalName, string dtDRJournal, string dtCRJournal, DTCOBAdjustType adjustmentType, LockInfo lockInfo)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, isFC, openingCA, openingTB,
                adjJournalName, adjDRJournal, adjCRJournal, dtJournalName, dtDRJournal, dtCRJournal, adjustmentType, lockInfo };
            var parameterNames = new string[] { "db", "calcHeaderID", "itemID", "isFC", "openingCA", "openingTB",
                "adjJournalName", "adjDRJournal", "adjCRJournal", "dtJournalName", "dtDRJournal", "dtCRJournal", "adjustmentType", "lockInfo" };

            try
            {
                #region single object handling

                if (calcHeaderID <= 0)
                    throw new ArgumentException(nameof(calcHeaderID) + " not assigned");

                var calcHeader = await WorksheetLogic.LockSingleAsync(db, calcHeaderID, lockInfo);

                if (calcHeader.CalculationType == CalculationType.Worksheet)
                {
                    var item = await (from x in db.DeferredTaxCalculationItems
                                      where x.Id == itemID
                                      where x.CalculationGroup.DeferredTaxCalculationId == calcHeaderID
                                      select x)
                              .SingleOrDefaultAsync();
                    if (item == null)
                        throw new ArgumentException("Calculation item with id " + itemID.ToString() + " not found for #" + calcHeaderID.ToString());

                    var aw = LockObject.TakeSnapshot(item, lockInfo);

                    item.DoAdjustment(isFC, openingCA, openingTB,
                        adjJournalName, adjDRJournal, adjCRJournal, dtJournalName, dtDRJournal, dtCRJournal, adjustmentType);

                    LockObject.CheckAtSaveTime(item, aw, lockInfo);

                    CheckDTInputParity(item);

                    await db.SaveChangesAsync();
                }

                #endregion
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

        #endregion
        #region Virtual columns

#if OTHER_VERSION // the copy built is DTCLogic.CreateDTOBXML.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Builds the opening-balance grid for a tax period. The eight parts are loaded in parallel
        /// over the same db context.
        /// </summary>
        internal static async Task<GridResult> CreateDTOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, taxPeriodID, showFC, lockInfo, roles };
            var parameterNames = new string[] { "db", "taxPeriodID", "showFC", "lockInfo", "roles" };

            try
            {
                string xmlGroup = null;
                string xmlItem = null;
                string xmlDifference = null;
                string xmlAfterInitial = null;
                string xmlAfterInitialDifference = null;
                string xmlRetrospective = null;
                string xmlRetrospectiveDifference = null;
                string xmlRateChanges = null;

                // The FC_ prefix selects the foreign-currency ID column names when showFC is set.
                string prefix = showFC ? "FC_" : "";

                int calcHeaderID = await db.GetTPFieldValueAsync<int>(taxPeriodID, p => p.DTWrksOPENDTCalculationId);

                await Task.WhenAll(new List<Task>()
                {
                    Task.Run(async () => xmlGroup = await GetGroupXML(db, calcHeaderID, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlItem = await GetItemXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlDifference = await GetDifferenceXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.OB), prefix + "Opening_Deferred_Tax_Item_ID", "Current_Amount")),
                    Task.Run(async () => xmlAfterInitial = await GetAfterInitialXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlAfterInitialDifference = await GetDifferenceXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.ADT), prefix + "AdjustmentForDT_Deferred_Tax_Item_ID", "AdjustForDT_Current_Amount")),
                    Task.Run(async () => xmlRetrospective = await GetRetrospectiveXML(db, calcHeaderID, showFC)),
                    Task.Run(async () => xmlRetrospectiveDifference = await GetDifferenceXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.RDT), prefix + "RetrospectiveDT_Deferred_Tax_Item_ID", "RetrospectiveDT_Current_Amount")),
                    Task.Run(async () => xmlRateChanges = await GetRateChangesXML(db, calcHeaderID)),
                });

                // Items and Differences are parallel arrays: opening, after-initial and
                // retrospective, in that order, so each item part lines up with its difference
                // part.
                return new GridResult()
                {
                    Groups = new string[] { xmlGroup },
                    Items = new string[] { xmlItem, xmlAfterInitial, xmlRetrospective },
                    Differences = new string[] { xmlDifference, xmlAfterInitialDifference, xmlRetrospectiveDifference },
                    RateChanges = xmlRateChanges
                };
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Serialises the opening-balance grid to JSON with default settings.
        /// </summary>
        public static async Task<string> GetDTOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            #region single object handling

            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, taxPeriodID, showFC, lockInfo, roles };
            var parameterNames = new string[] { "db", "taxPeriodID", "showFC", "lockInfo", "roles" };

            try
            {
                var result = await CreateDTOBXML(db, taxPeriodID, showFC, lockInfo, roles);
                var settings = new JsonSerializerSettings();

                return JsonConvert.SerializeObject(result, settings);
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }

            #endregion
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateDTViewOBXML.cs
        /// <summary>
        /// Same layout as CreateDTOBXML, but reads the view calculation ID for the tax period and
        /// uses the view queries.
        /// </summary>
        internal static async Task<GridResult> CreateDTViewOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, taxPeriodID, showFC, lockInfo, roles };
            var parameterNames = new string[] { "db", "taxPeriodID", "showFC", "lockInfo", "roles" };

            try
            {
                string xmlGroup = null;
                string xmlItem = null;
                string xmlDifference = null;
                string xmlAfterInitial = null;
                string xmlAfterInitialDifference = null;
                string xmlRetrospective = null;
                string xmlRetrospectiveDifference = null;
                string xmlRateChanges = null;

                string prefix = showFC ? "FC_" : "";

                int calcHeaderID = await db.GetTPFieldValueAsync<int>(taxPeriodID, p => p.DT2Wrks_VIEWOPENDeferredTaxCalculationID);

                await Task.WhenAll(new List<Task>()
                {
                    Task.Run(async () => xmlGroup = await GetGroupViewXML(db, calcHeaderID, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlItem = await GetItemViewXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlDifference = await GetDifferenceViewXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.OB), prefix + "Opening_Deferred_Tax_Item_ID", "Current_Amount")),
                    Task.Run(async () => xmlAfterInitial = await GetAfterInitialViewXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance)),
                    Task.Run(async () => xmlAfterInitialDifference = await GetDifferenceViewXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.ADT), prefix + "AdjustmentForDT_Deferred_Tax_Item_ID", "AdjustForDT_Current_Amount")),
                    Task.Run(async () => xmlRetrospective = await GetRetrospectiveViewXML(db, calcHeaderID, showFC)),
                    Task.Run(async () => xmlRetrospectiveDifference = await GetDifferenceViewXML(db, calcHeaderID, showFC, CalculationType.DeferredTaxOpeningBalance, (c => c.DeferredTaxIn == DeferredTaxIn.RDT), prefix + "RetrospectiveDT_Deferred_Tax_Item_ID", "RetrospectiveDT_Current_Amount")),
                    Task.Run(async () => xmlRateChanges = await GetRateChangesViewXML(db, calcHeaderID)),
                });

                return new GridResult()
                {
                    Groups = new string[] { xmlGroup },
                    Items = new string[] { xmlItem, xmlAfterInitial, xmlRetrospective },
                    Differences = new string[] { xmlDifference, xmlAfterInitialDifference, xmlRetrospectiveDifference },
                    RateChanges = xmlRateChanges
                };
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs
        /// <summary>
        /// Serialises the view grid to JSON with default settings.
        /// </summary>
        public static async Task<string> GetDTViewOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            #region single object handling

            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, taxPeriodID, showFC, lockInfo, roles };
            var parameterNames = new string[] { "db", "taxPeriodID", "showFC", "lockInfo", "roles" };

            try
            {
                var result = await CreateDTViewOBXML(db, taxPeriodID, showFC, lockInfo, roles);
                var settings = new JsonSerializerSettings();

                return JsonConvert.SerializeObject(result, settings);
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }

            #endregion
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateAdjustmentXML.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Builds the worksheet grid filtered to items whose first difference is in the Adjustment
        /// group and whose DeferredTaxIn is OB.
        /// </summary>
        internal static async Task<GridResult> CreateAdjustmentXML(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(itemID), nameof(inFC), nameof(adjustmentType), nameof(openingCA), nameof(openingTB), nameof(lockInfo), nameof(roles) };

            try
            {
                string xmlGroup = null;
                string xmlItem = null;
                string xmlDifference = null;

                await Task.WhenAll(new List<Task>()
                {
                    Task.Run(async () => xmlGroup = await GetGroupXML(db, calcHeaderID, CalculationType.Worksheet)),
                    Task.Run(async () => xmlItem = await GetItemXML(db, calcHeaderID, inFC, CalculationType.Worksheet)),
                    Task.Run(async () => xmlDifference = await GetDifferenceXML(db, calcHeaderID, inFC, CalculationType.Worksheet, (c => c.Differences.FirstOrDefault().DeferredTaxCalculationItemDifferenceGroupCode == (short)DifferenceGroupCodeEnum.Adjustment && c.DeferredTaxIn == DeferredTaxIn.OB), inFC ? "FC_Difference_ID" : "Difference_ID", "Current_Amount"))
                });

                return new GridResult()
                {
                    Groups = new string[] { xmlGroup },
                    Items = new string[] { xmlItem },
                    Differences = new string[] { xmlDifference }
                };
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);

                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetGridXml.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        public static async Task<string> GetAdjustmentXML(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
        {
            #region single object handling

            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(itemID), nameof(inFC), nameof(adjustmentType), nameof(openingCA), nameof(openingTB), nameof(lockInfo), nameof(roles) };

            try
            {
                var result = await CreateAdjustmentXML(db, calcHeaderID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles);
                var settings = new JsonSerializerSettings();

                return JsonConvert.SerializeObject(result, settings);
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }

            #endregion
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateSplitXML.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        /// <summary>
        /// Builds the worksheet grid with differences limited to the one item being split; amounts
        /// are always in local currency.
        /// </summary>
        internal static async Task<GridResult> CreateSplitXML(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, items, linkedItems, lockInfo, roles };
            var parameterNames = new string[] { "db", "calcHeaderID", "itemID", "items", "linkedItems", "lockInfo", "roles" };

            try
            {
                string xmlGroup = null;
                string xmlItem = null;
                string xmlDifference = null;

                await Task.WhenAll(new List<Task>()
                {
                    Task.Run(async () => xmlGroup = await GetGroupXML(db, calcHeaderID, CalculationType.Worksheet)),
                    Task.Run(async () => xmlItem = await GetItemXML(db, calcHeaderID, false, CalculationType.Worksheet)),
                    Task.Run(async () => xmlDifference = await GetDifferenceXML(db, calcHeaderID, false, CalculationType.Worksheet, (c => c.Id == itemID), "Difference_ID", "Current_Amount"))
                });

                return new GridResult()
                {
                    Groups = new string[] { xmlGroup },
                    Items = new string[] { xmlItem },
                    Differences = new string[] { xmlDifference }
                };
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.GetChangeXml.cs; this one is of another program: LockObject, Logger, WorksheetLogic, CheckDTInputParity, CalculationType members, db.DeferredTaxCalculationItems/DeferredTaxCalculationItemDifferences exist nowhere
        public static async Task<string> GetSplitXML(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, string[] roles)
        {
            #region single object handling

            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, items, linkedItems, lockInfo, roles };
            var parameterNames = new string[] { "db", "calcHeaderID", "itemID", "items", "linkedItems", "lockInfo", "roles" };

            try
            {
                var result = await CreateSplitXML(db, calcHeaderID, itemID, items, linkedItems, lockInfo, roles);
                var settings = new JsonSerializerSettings();

                return JsonConvert.SerializeObject(result, settings);
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }

            #endregion
        }
#endif

#if OTHER_VERSION // the copy built is DTCLogic.CreateRateChangeXML.cs
        /// <summary>
        /// Builds the worksheet grid with rate-change differences for one item; currentYear selects
        /// which year the difference query covers.
        /// </summary>
        internal static async Task<GridResult> CreateRateChangeXML(IRenveFenDbContext db, int calcHeaderID, Int64 itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            var parameters = new object[] { db, calcHeaderID, itemID, currentYear, rate, lockInfo, roles };
            var parameterNames = new string[] { nameof(db), nameof(calcHeaderID), nameof(itemID), nameof(currentYear), nameof(rate), nameof(lockInfo), nameof(roles) };

            try
            {
                string xmlGroup = null;
                string xmlItem = null;
                string xmlDifference = null;

                await Task.WhenAll(new List<Task>()
                {
                    Task.Run(async () => xmlGroup = await GetGroupXML(db, calcHeaderID, CalculationType.Worksheet)),
                    Task.Run(async () => xmlItem = await GetItemXML(db, calcHeaderID, false, CalculationType.Worksheet)),
                    Task.Run(async () => xmlDifference = await GetDifferenceRateChangeXML(db, calcHeaderID, currentYear, CalculationType.Worksheet, item => item.Id == itemID, "Difference_ID", "Current_Amount")),
                });

                return new GridResult()
                {
                    Groups = new string[] { xmlGroup },
                    Items = new string[] { xmlItem },
                    Differences = new string[] { xmlDifference }
                };
            }
            catch (Exception err)
            {
                await Logger.LogAsync(err, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds, parameters, parameterNames);
                throw;
            }
        }
#endif

        #endregion
    }
}
