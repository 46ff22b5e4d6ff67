/*
 * Splits one tax-return DTC item into several items and, when the item has a linked counterpart,
 * splits that counterpart the same way. DoSplit takes a lock and renumbers calculation item
 * sequences to open a gap after the item being split. It then reuses the original TRDTCItem for
 * the first split and creates new TRDTCItem and CalculationItem rows for the rest. History records
 * and old-style journal lines on the original calculation items are copied or apportioned across
 * the splits by a movement ratio. Changes are saved in three batches, the TR calculations are
 * rerun, and a once-off screen lock is released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Remoting;
using RenveFen.Framework;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using System.Data.Entity;
using RenveFen.Logic.Calculations;

using EnumsNET;
namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// items holds the split rows for the item being split: items[0] overwrites the existing
        /// TRDTCItem, and each later entry becomes a new TRDTCItem with its own calculation item.
        /// linkedItems does the same for the linked record. Each entry's LinkedID is read with
        /// .Value while the link map is built, so a null LinkedID throws InvalidOperationException
        /// before anything is changed. Array order matters: it fixes the sequence numbers handed
        /// out, and it fixes which split keeps the existing record, history record and journal line
        /// (always index 0).
        /// </summary>
        public async static Task DoSplit(IRenveFenDbContext db, Int32 trYearID, Int64 itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo)
        {
            // Acquired before the try. If this call throws, the finally block never runs, so no
            // attempt is made to remove a screen lock that was never obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Everything after the lock is inside this try, so a once-off screen lock is released
            // whether the split finishes or throws part way. That includes a throw after one or
            // two of the three saves below have already run.
            try
            {
                Int32 decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                Int32 percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                DatabaseSelector.SelectTRYear(db, trYearID);

                // Loads the tax return's calculation items once. Both renumbering loops filter
                // this result by calculation group instead of reading again, so those loops see
                // the sequences as they stood before the split.
                var calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
                // The item being split, obtained through the Track selector and edited directly
                // further down. From the split 0 update onward its CalculationItemID points at a
                // newly created calculation item and no longer at itemCalcItem. Later steps depend
                // on which of the two IDs they read.
                var trDTCItem = DatabaseSelector.TrackTRDTCItem(db, itemID);
                var itemCalcGroup = DatabaseSelector.SelectCalculationGroup(db, trDTCItem.CalculationGroupID);
                // Stays the pre-split calculation item for the whole method. The journal pass
                // finds the journal lines to split by this item's ID, because trDTCItem no longer
                // carries that ID once split 0 has been written.
                var itemCalcItem = DatabaseSelector.TrackCalculationItem(db, trDTCItem.CalculationItemID);
                // The linked record is found from the split item's ID. The next line reads its
                // CalculationGroupID before any CreatedByUserID test, so this selector has to
                // return a non-null record even when the item has no real linked counterpart.
                var linkedTRDTCItem = DatabaseSelector.SelectTRDTCItemByLinked(db, itemID);
                var linkedItemCalcGroup = DatabaseSelector.SelectCalculationGroup(db, linkedTRDTCItem.CalculationGroupID);
                var linkedItemCalcItem = DatabaseSelector.TrackCalculationItem(db, linkedTRDTCItem.CalculationItemID);
                // Journal lines, company journals and history records are all read here, before
                // any change is made. The history and journal passes near the end therefore work
                // from the rows that existed before the split.
                var trJournalItems = DatabaseSelector.TrackTRJournalItems(db, trYearID);
                var companyJournals = FetchHelper.SelectCompanyJournalsByTaxReturn(db, trYearID);
                var trDTCHistory = FetchHelper.SelectTRDTCHistoryByTaxReturn(db, trYearID);


                // Maps a linked row's LinkedID to the TRDTCItemID of the split it pairs with. Each
                // LinkedID is first mapped to itself. The split loop then writes an entry keyed by
                // each later split's ID, holding the ID read from the new row. A LinkedID that
                // matches no split ID keeps its own value, and one that matches a split ID
                // resolves to that split's row.
                Dictionary<Int64, Int64> itemLinkMapping = new Dictionary<Int64, Int64>();
                // Runs over every linked row, including index 0. A duplicate LinkedID simply
                // rewrites the same key with the same value, so duplicates do not throw here.
                for (Int32 splitItem = 0; splitItem < linkedItems.Length; splitItem++)
                    itemLinkMapping[linkedItems[splitItem].LinkedID.Value] = linkedItems[splitItem].LinkedID.Value;

                // Snapshot of the item's values taken before split 0 overwrites trDTCItem. Every
                // ratio below divides by totals from this copy, so it has to be taken at this
                // point. Example: if the original closing GetDT is 400 and split 0 is later
                // written with a closing of 160, the ratios still divide by 400 and not by 160.
                var originalDTCInfo = InitHelper.CopyFrom<DTCInfo>(new DTCInfo(), trDTCItem );
                // Stays an empty DTCInfo when there is no linked item. In that case the linked
                // ratio totals are never computed, because every loop that would read them runs
                // over an empty newLinkedDTCInfo.
                DTCInfo originalLinkedDTCInfo = new DTCInfo();
                // A nonzero CreatedByUserID is the test this method uses everywhere for whether a
                // linked item exists. CopyFrom fills originalLinkedDTCInfo in place, and its
                // return value is not needed.
                if (linkedTRDTCItem.CreatedByUserID != 0)
                    InitHelper.CopyFrom<DTCInfo>(originalLinkedDTCInfo, linkedTRDTCItem);

                //-------------------------------------------------------------------------------
                // Old Dtc Item Reset Calc Sequence                           TRDTCITem
                //                                                       TRDTCItemHistory
                //

                //
                // Reset the sequence number on the Calculation Items for the original TRDTC item
                //
                Int32 newSequence = 0;
                // Renumbers every calculation item in the item's group to 1, 2, 3 and so on, in
                // current Sequence order. It leaves a gap of items.Length numbers right after the
                // item being split. Example: sequences 10, 20, 30 with the split item at 20 and
                // three splits give 10→1 and 20→2, newSequence then jumps to 5, and 30→6. Numbers
                // 3, 4 and 5 stay free for the three new calculation items.
                foreach (var cgi in calcItems.FilterByGroup(itemCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence))
                {
                    // Pre-increment, so numbering starts at 1 whatever the old sequences were, and
                    // any gaps or duplicates in the old values are flattened.
                    newSequence++;
                    // The action lambda captures the variable newSequence, not its current value.
                    // It therefore sees whatever newSequence holds at the moment ProxyWithCopyBack
                    // runs the action.
                    cgi.ProxyWithCopyBack(ci => ci,
                                          ci =>
                                          {
                                              ci.Sequence = newSequence;
                                          }
                                         );

                    // If this is the calc item for the item we are splitting
                    // Remap the sequence count
                    if (cgi.CalculationItemID == itemCalcItem.CalculationItemID)
                    {
                        // itemCalcItem is a separately obtained record with the same
                        // CalculationItemID as cgi. It is given the new number directly as well,
                        // so the rewind below can read the split item's renumbered position from
                        // it.
                        itemCalcItem.Sequence = newSequence;
                        // Has the same effect as newSequence += items.Length, reserving one number
                        // per split. With an empty items array no gap is left and the following
                        // items keep consecutive numbers.
                        for (Int32 thisSplit = 0; thisSplit < items.Length; thisSplit++)
                        {
                            newSequence++;
                        }
                    }
                }

                // Rewinds to the split item's own number so that the split loop's pre-increment
                // hands out the reserved gap in order. In the example above, splits 0, 1 and 2 get
                // 3, 4 and 5, while the pre-split calculation item keeps 2.
                newSequence = itemCalcItem.Sequence;

                //
                // Reset the sequence number on the Calculation Items for the original DTC item linked item
                //
                Int32 linkedNewSequence = 0;
                // Same renumbering for the linked item's group, leaving a gap of
                // linkedItems.Length numbers after the linked calculation item. With no linked
                // item the whole block is skipped and linkedNewSequence stays 0. Every later step
                // that would use it sits behind the same CreatedByUserID test.
                if (linkedTRDTCItem.CreatedByUserID != 0)
                {
                    // Filters the same pre-split calcItems result, this time by the linked item's
                    // group. If both items share one group, this pass renumbers that group a
                    // second time with the linked gap.
                    foreach (var cgi in calcItems.FilterByGroup(linkedItemCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        linkedNewSequence++;
                        // As above, the lambda captures linkedNewSequence itself, so it reads the
                        // value the variable holds when the action runs.
                        cgi.ProxyWithCopyBack(ci => ci,
                                              ci =>
                                              {
                                                  ci.Sequence = linkedNewSequence;
                                              }
                                             );

                        // If this is the calc item for the item we are splitting
                        // Remap the sequence count
                        if (cgi.CalculationItemID == linkedItemCalcItem.CalculationItemID)
                        {
                            // Records the linked calculation item's renumbered position so the
                            // rewind after the loop can start the linked splits right behind it.
                            linkedItemCalcItem.Sequence = linkedNewSequence;
                            // Reserves linkedItems.Length numbers, one for each linked split,
                            // including the one that reuses the existing linked record.
                            for (Int32 linkedSplit = 0; linkedSplit < linkedItems.Length; linkedSplit++)
                            {
                                linkedNewSequence++;
                            }
                        }
                    }

                    // Rewinds so that the linked split loop's pre-increment hands out the reserved
                    // numbers in linkedItems order. Example: linked item renumbered to 4 with two
                    // linked splits gives the splits 5 and 6.
                    linkedNewSequence = linkedItemCalcItem.Sequence;
                }

                // Save the Calculation changes
                await db.SaveChangesAsync();

                //=======================================================================================
 
                List<TRDTCItem> newDTCInfo = new List<TRDTCItem>();
                // Linked splits in linkedItems order. Index 0 is linkedTRDTCItem itself and the
                // later entries are new rows, mirroring newDTCInfo. The linked history and journal
                // passes read opening and closing values from these objects.
                List<TRDTCItem> newLinkedDTCInfo = new List<TRDTCItem>();
                // Every calculation item created for the main splits, in split order. The linked
                // loop looks up main split calculation items here by ID, so all entries have to be
                // added before that loop runs.
                List<CalculationItem> newCalcInfo = new List<CalculationItem>();

                // Walks the splits in order. Each pass takes the next number from the gap opened
                // above, so the order of items decides the display order of the new calculation
                // items.
                for (var i = 0; i < items.Length; i++)
                {

                    // Declared inside the loop body, so each iteration gets its own variable and
                    // every lambda below reads this split's row, not the last one.
                    var itemInfo = items[i];

                    // Add New Split Items

                    //-------------
                    // If this is the original record, update the item details that may have been changed in the split
                    // Else create new items
                    if (i == 0)
                    {
                        // Split 0 also gets a new calculation item and takes the first number of
                        // the gap (3 in the earlier example). The pre-split calculation item keeps
                        // its own number.
                        newSequence++;

                        // Create new CalculationItem
                        CalculationItem newCalcItem = db.CalculationItem.Create();
                        // Split 0's new calculation item is a Transaction item that can be deleted
                        // and uses DeleteOnlyCalculationItem. Later splits instead get Calculation
                        // items that cannot be deleted and use DeleteOnlySchedule. This item does
                        // not copy ReturnsAndSchedules or Why from the group, and its DTCType is
                        // set through its DTC navigation property.
                        LogLogic.LogChange<CalculationItem>(
                            db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID,
                            newCalcItem,
                            ci =>
                            {
                                //
                                // Set the NON Nullable Fields on Calculation Items here
                                //
                                // Group ID
                                ci.GroupID = itemCalcGroup.GroupID;
                                // Calc Group ID
                                ci.CalculationGroupID = itemCalcGroup.CalculationGroupID;
                                // Sequence
                                ci.Sequence = newSequence;
                                // Item Type
                                ci.ItemType = (Int32)CalculationItemTypes.Transaction;
                                // Show
                                ci.Show = true;
                                // Is Editable
                                ci.IsEditable = true;
                                // Is Deletable
                                ci.IsDeletable = true;
                                // Error Details
                                ci.ErrorDetails = String.Empty;
                                // Is Valid
                                ci.IsValid = false;
                                // Status
                                ci.Status = (Int32)ValidationStatus.NOTVALIDATED;
                                // Delete Rule
                                ci.DeleteRule = (Int32)CalculationItemDeleteRules.DeleteOnlyCalculationItem;
                                // Ata Tax Type Box
                                ci.AtaTaxTypeBox = (Int32)AssessmentBoxes.NONE;

                                // Column Type
                                ci.ColumnType = (Int32)CalculationItemColumnTypes.REGULAR;

                                // Show in History
                                ci.ShowInHistory = true;
                                // Locked
                                ci.Locked = false;

                                //
                                // Set the NON Nullable Fields on DTC Items here
                                //
                                ci.DTC.DTCType = "DTC";
                            }
                        );
                        // Added so the linked loop can find this calculation item through
                        // trDTCItem.CalculationItemID. The linked split 0 copies its type, delete
                        // rule and display settings.
                        newCalcInfo.Add(newCalcItem);

                        // Update Original TRDTCitem
                        LogLogic.LogChange<TRDTCItem>(
                            db.TransactionID, trDTCItem.TRDTCItemID, lockInfo.UserID,
                            trDTCItem,
                            trd =>
                            {
                                //
                                // Set the NON Nullable Fields on Calculation Items here
                                //
                                // Calculation Item
                                trd.CalculationItemID = newCalcItem.CalculationItemID;
                                // Account
                                trd.Account = itemInfo.Account;
                                // Tax Evasion
                                trd.TaxEvasion = itemInfo.TaxEvasion;
                                // Permanent Temporary
                                trd.PermanentTemporary = itemInfo.PermanentTemporary;
                                // Unrealised
                                trd.Unrealised = itemInfo.Unrealised;
                                // Unrealised Wholly External
                                trd.UnrealisedWhollyExternal = itemInfo.UnrealisedWhollyExternal;
                                // Unrealised Financial Asset
                                trd.UnrealisedFinancialAsset = itemInfo.UnrealisedFinancialAsset;
                                // FCTR
                                trd.FCTR = itemInfo.FCTR;
                                // Value
                                trd.Value = itemInfo.Value;
                                // Value FCTR
                                trd.ValueFCTR = itemInfo.ValueFCTR;
                                // Opening CA
                                trd.OpeningCA = itemInfo.OpeningCA;
                                // Opening TB
                                trd.OpeningTB = itemInfo.OpeningTB;
                                // Opening Rate
                                trd.OpeningRate = itemInfo.OpeningRate;
                                // YTD PYA
                                trd.YearToDatePYA = itemInfo.YearToDatePYA;
                                // YTD REV
                                trd.YearToDateREV = itemInfo.YearToDateREV;
                                // YTD CTD
                                trd.YearToDateCTD = itemInfo.YearToDateCTD;
                                // YTD CTS
                                trd.YearToDateCTS = itemInfo.YearToDateCTS;
                                // YTD CTA
                                trd.YearToDateCTA = itemInfo.YearToDateCTA;
                                // Closing CA
                                trd.ClosingCA = itemInfo.ClosingCA;
                                // Closing TB
                                trd.ClosingTB = itemInfo.ClosingTB;
                                // Closing Rate
                                trd.ClosingRate = itemInfo.ClosingRate;
                                // Data Extracted From
                                trd.DataExtractedFrom = itemInfo.DataExtractedFrom;
                                // Landed Cost
                                trd.LandedCost = itemInfo.LandedCost;
                                // Landed Cost FCTR
                                trd.LandedCostFCTR = itemInfo.LandedCostFCTR;

                                // The update that ends here repoints the existing TRDTCItem at
                                // split 0's new calculation item. It overwrites the item's
                                // account, flags, balances, rates, year-to-date amounts, landed
                                // costs, ADAsset and BenchmarkValue with items[0]. Its DTCType is
                                // not rewritten.
                                trd.ADAsset = itemInfo.ADAsset;

                                trd.BenchmarkValue = itemInfo.BenchmarkValue;
                            }
                        );
                        // The reused record sits at index 0 of newDTCInfo. The history and journal
                        // passes treat index 0 as the split that keeps the existing history record
                        // and journal line.
                        newDTCInfo.Add(trDTCItem);
                    }
                    else
                    {
                        // Next reserved number. Example: with three splits, split 1 gets 4 and
                        // split 2 gets 5.
                        newSequence++;

                        // Create new CalculationItem
                        CalculationItem newCalcItem = db.CalculationItem.Create();
                        // Calculation items for later splits are built as Calculation type in the
                        // split item's group. They take ReturnsAndSchedules and Why from the
                        // group, cannot be deleted, use DeleteOnlySchedule, start unvalidated, and
                        // show in history.
                        LogLogic.LogChange<CalculationItem>(
                            db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID,
                            newCalcItem,
                            ci =>
                            {
                                //
                                // Set the NON Nullable Fields on Calculation Items here
                                //
                                // Group ID
                                ci.GroupID = itemCalcGroup.GroupID;
                                // Calc Group ID
                                ci.CalculationGroupID = itemCalcGroup.CalculationGroupID;
                                // Sequence
                                ci.Sequence = newSequence;
                                // Item Type
                                ci.ItemType = (Int32)CalculationItemTypes.Calculation;
                                // Returns And Schedules
                                ci.ReturnsAndSchedules = itemCalcGroup.ReturnsAndSchedules;
                                // Why 
                                ci.Why = itemCalcGroup.Why;
                                // Show
                                ci.Show = true;
                                // Is Editable
                                ci.IsEditable = true;
                                // Is Deletable
                                ci.IsDeletable = false;
                                // Error Details
                                ci.ErrorDetails = String.Empty;
                                // Is Valid
                                ci.IsValid = false;
                                // Status
                                ci.Status = (Int32)ValidationStatus.NOTVALIDATED;
                                // Delete Rule
                                ci.DeleteRule = (Int32)CalculationItemDeleteRules.DeleteOnlySchedule;
                                // Ata Tax Type Box
                                ci.AtaTaxTypeBox = (Int32)AssessmentBoxes.NONE;

                                // Column Type
                                ci.ColumnType = (Int32)CalculationItemColumnTypes.REGULAR;

                                // Show in History
                                ci.ShowInHistory = true;
                                // Locked
                                ci.Locked = false;
                            }
                        );
                        // Kept in split order alongside newDTCInfo, so index i in both lists
                        // belongs to the same split.
                        newCalcInfo.Add(newCalcItem);

                        // Create new TRDTCItem
                        var newDT = db.TRDTCItem.Create();
                        // The new TRDTCItem takes the same fields from its split row as split 0
                        // does, plus DTCType. It is linked to the calculation item created just
                        // above.
                        LogLogic.LogChange<TRDTCItem>(
                            db.TransactionID, newDT.TRDTCItemID, lockInfo.UserID,
                            newDT,
                            dt =>
                            {

                                //
                                // Set the NON Nullable Fields on TRDTC Items here
                                //
                                // Calculation Item
                                dt.CalculationItemID = newCalcItem.CalculationItemID;
                                // Account
                                dt.Account = itemInfo.Account;
                                // Tax Evasion
                                dt.TaxEvasion = itemInfo.TaxEvasion;
                                // Permanent Temporary
                                dt.PermanentTemporary = itemInfo.PermanentTemporary;
                                // Unrealised
                                dt.Unrealised = itemInfo.Unrealised;
                                // Unrealised Wholly External
                                dt.UnrealisedWhollyExternal = itemInfo.UnrealisedWhollyExternal;
                                // Unrealised Financial Asset
                                dt.UnrealisedFinancialAsset = itemInfo.UnrealisedFinancialAsset;
                                // FCTR
                                dt.FCTR = itemInfo.FCTR;
                                // Value
                                dt.Value = itemInfo.Value;
                                // Value FCTR
                                dt.ValueFCTR = itemInfo.ValueFCTR;
                                // Opening CA
                                dt.OpeningCA = itemInfo.OpeningCA;
                                // Opening TB
                                dt.OpeningTB = itemInfo.OpeningTB;
                                // Opening Rate
                                dt.OpeningRate = itemInfo.OpeningRate;
                                // YTD PYA
                                dt.YearToDatePYA = itemInfo.YearToDatePYA;
                                // YTD REV
                                dt.YearToDateREV = itemInfo.YearToDateREV;
                                // YTD CTD
                                dt.YearToDateCTD = itemInfo.YearToDateCTD;
                                // YTD CTS
                                dt.YearToDateCTS = itemInfo.YearToDateCTS;
                                // YTD CTA
                                dt.YearToDateCTA = itemInfo.YearToDateCTA;
                                // Closing CA
                                dt.ClosingCA = itemInfo.ClosingCA;
                                // Closing TB
                                dt.ClosingTB = itemInfo.ClosingTB;
                                // Closing Rate
                                dt.ClosingRate = itemInfo.ClosingRate;
                                // Data Extracted From
                                dt.DataExtractedFrom = itemInfo.DataExtractedFrom;
                                // Landed Cost
                                dt.LandedCost = itemInfo.LandedCost;
                                // Landed Cost FCTR
                                dt.LandedCostFCTR = itemInfo.LandedCostFCTR;

                                dt.ADAsset = itemInfo.ADAsset;

                                dt.BenchmarkValue = itemInfo.BenchmarkValue;


                                //
                                // Set the NON Nullable Fields on DTC Items here
                                //
                                dt.DTCType = "DTC";
                            }
                        );

                        // Add to item mapping, we need to link the linked items
                        itemLinkMapping[itemInfo.ID] = newDT.TRDTCItemID;

                        // The mapping written just above replaces the identity entry for this
                        // split's ID. A linked row whose LinkedID equals itemInfo.ID then resolves
                        // to this new row's TRDTCItemID. Later splits are appended in items order,
                        // so newDTCInfo[i] corresponds to items[i].
                        newDTCInfo.Add(newDT);
                    }
                }

                //
                // Create the linked items
                //
                if (linkedTRDTCItem.CreatedByUserID != 0)
                {
                    // Runs only after every main split exists, because the linked splits look up
                    // main split data in newCalcInfo, newDTCInfo and itemLinkMapping.
                    for (var j = 0; j < linkedItems.Length; j++)
                    {
                        // Loop-local, like itemInfo, so each lambda below reads this linked row.
                        var linkedItemInfo = linkedItems[j];

                        // The first linked row reuses the existing linked record, and every later
                        // linked row becomes a new TRDTCItem, matching the main split rule.
                        if (j == 0)
                        {
                            // First reserved linked number, one above the linked calculation
                            // item's renumbered position.
                            linkedNewSequence++;

                            // trDTCItem.CalculationItemID was repointed at split 0's new
                            // calculation item, so this lookup finds that item in newCalcInfo. It
                            // only finds it if items had at least one row. The linked split 0 then
                            // inherits that item's type, secondary calc, bracket rule, delete
                            // rule, tax type box, column type, history flag and lock state.
                            CalculationItem originalCalcItem = newCalcInfo.FilterItem(trDTCItem.CalculationItemID);

                            // Create new CalculationItem
                            CalculationItem newCalcItem = db.CalculationItem.Create();
                            // Group, sequence, visibility and validation fields come from the
                            // linked side. Type and rules come from originalCalcItem, the main
                            // split 0 calculation item.
                            LogLogic.LogChange<CalculationItem>(
                                db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID,
                                newCalcItem,
                                ci =>
                                {
                                    //
                                    // Set the NON Nullable Fields on Calculation Items here
                                    //
                                    // Group ID
                                    ci.GroupID = linkedItemCalcGroup.GroupID;
                                    // Calc Group ID
                                    ci.CalculationGroupID = linkedItemCalcGroup.CalculationGroupID;
                                    // Sequence
                                    ci.Sequence = linkedNewSequence;
                                    // Item Type
                                    ci.ItemType = originalCalcItem.ItemType;
                                    // Secondary Calc
                                    ci.SecondaryCalc = originalCalcItem.SecondaryCalc;
                                    // Bracket Select Extra Rule
                                    ci.BracketSelectExtraRule = originalCalcItem.BracketSelectExtraRule;
                                    // Show
                                    ci.Show = true;
                                    // Is Editable
                                    ci.IsEditable = true;
                                    // Is Deletable
                                    ci.IsDeletable = true;
                                    // Error Details
                                    ci.ErrorDetails = String.Empty;
                                    // Is Valid
                                    ci.IsValid = false;
                                    // Status
                                    ci.Status = (Int32)ValidationStatus.NOTVALIDATED;
                                    // Delete Rule
                                    ci.DeleteRule = originalCalcItem.DeleteRule;
                                    // Ata Tax Type Box
                                    ci.AtaTaxTypeBox = originalCalcItem.AtaTaxTypeBox;

                                    // Column Type
                                    ci.ColumnType = originalCalcItem.ColumnType;

                                    // Show in History
                                    ci.ShowInHistory = originalCalcItem.ShowInHistory;
                                    // Locked
                                    ci.Locked = originalCalcItem.Locked;

                                    //
                                    // Set the NON Nullable Fields on DTC Items here
                                    //
                                    newCalcItem.DTC.DTCType = "DTC";
                                }
                            );

                            // Update linked items

                            linkedTRDTCItem.ProxyWithCopyBack(link => DatabaseSelector.TrackTRDTCItem(db, link.TRDTCItemID),
                                                              link => { 
                                                                        // The proxy selector fetches a tracked copy of the
                                                                        // linked record by its ID, and this action writes to
                                                                        // that copy. Only the calculation item link,
                                                                        // account, FCTR, values, balances, rates,
                                                                        // year-to-date amounts, source, landed costs,
                                                                        // ADAsset and BenchmarkValue are written. The tax
                                                                        // evasion, permanent/temporary and unrealised flags
                                                                        // of the linked record are not touched.
                                                                        link.CalculationItemID = newCalcItem.CalculationItemID;
                                                                        // Account
                                                                        link.Account = linkedItemInfo.Account;
                                                                        // FCTR
                                                                        link.FCTR = linkedItemInfo.FCTR;
                                                                        // Value
                                                                        link.Value = linkedItemInfo.Value;
                                                                        // Value FCTR
                                                                        link.ValueFCTR = linkedItemInfo.ValueFCTR;
                                                                        // Opening CA
                                                                        link.OpeningCA = linkedItemInfo.OpeningCA;
                                                                        // Opening TB
                                                                        link.OpeningTB = linkedItemInfo.OpeningTB;
                                                                        // Opening Rate
                                                                        link.OpeningRate = linkedItemInfo.OpeningRate;
                                                                        // YTD PYA
                                                                        link.YearToDatePYA = linkedItemInfo.YearToDatePYA;
                                                                        // YTD REV
                                                                        link.YearToDateREV = linkedItemInfo.YearToDateREV;
                                                                        // YTD CTD
                                                                        link.YearToDateCTD = linkedItemInfo.YearToDateCTD;
                                                                        // YTD CTS
                                                                        link.YearToDateCTS = linkedItemInfo.YearToDateCTS;
                                                                        // YTD CTA
                                                                        link.YearToDateCTA = linkedItemInfo.YearToDateCTA;
                                                                        // Closing CA
                                                                        link.ClosingCA = linkedItemInfo.ClosingCA;
                                                                        // Closing TB
                                                                        link.ClosingTB = linkedItemInfo.ClosingTB;
                                                                        // Closing Rate
                                                                        link.ClosingRate = linkedItemInfo.ClosingRate;
                                                                        // Data Extracted From
                                                                        link.DataExtractedFrom = linkedItemInfo.DataExtractedFrom;
                                                                        // Landed Cost
                                                                        link.LandedCost = linkedItemInfo.LandedCost;
                                                                        // Landed Cost FCTR
                                                                        link.LandedCostFCTR = linkedItemInfo.LandedCostFCTR;

                                                                        link.ADAsset = linkedItemInfo.ADAsset;

                                                                        link.BenchmarkValue = linkedItemInfo.BenchmarkValue;
                                                              } );
                            // The linked record object itself goes into index 0, not the tracked
                            // copy. The linked passes below read its opening and closing values
                            // and its CalculationItemID from this object.
                            newLinkedDTCInfo.Add(linkedTRDTCItem);
                        }
                        else
                        {
                            // Next reserved linked number. Example: linked calculation item at 4
                            // gives linked split 1 the number 6, after split 0's 5.
                            linkedNewSequence++;

                            CalculationItem origCalcItem = newCalcInfo.FilterItem(newDTCInfo.FilterItem(itemLinkMapping[linkedItemInfo.LinkedID.Value]).CalculationItemID);

                            // Create new CalculationItem
                            CalculationItem newCalcItem = db.CalculationItem.Create();
                            // Later linked splits get a Calculation item built like the main later
                            // splits, but in the linked group and with ReturnsAndSchedules and Why
                            // from the linked group.
                            LogLogic.LogChange<CalculationItem>(
                                db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID,
                                newCalcItem,
                                ci =>
                                {
                                    //
                                    // Set the NON Nullable Fields on Calculation Items here
                                    //
                                    // Group ID
                                    ci.GroupID = linkedItemCalcGroup.GroupID;
                                    // Calc Group ID
                                    ci.CalculationGroupID = linkedItemCalcGroup.CalculationGroupID;
                                    // Sequence
                                    ci.Sequence = linkedNewSequence;
                                    // Item Type
                                    ci.ItemType = (Int32)CalculationItemTypes.Calculation;
                                    // Returns And Schedules
                                    ci.ReturnsAndSchedules = linkedItemCalcGroup.ReturnsAndSchedules;
                                    // Why
                                    ci.Why = linkedItemCalcGroup.Why;
                                    // Show
                                    ci.Show = true;
                                    // Is Editable
                                    ci.IsEditable = true;
                                    // Is Deletable
                                    ci.IsDeletable = false;
                                    // Error Details
                                    ci.ErrorDetails = String.Empty;
                                    // Is Valid
                                    ci.IsValid = false;
                                    // Status
                                    ci.Status = (Int32)ValidationStatus.NOTVALIDATED;
                                    // Delete Rule
                                    ci.DeleteRule = (Int32)CalculationItemDeleteRules.DeleteOnlySchedule;
                                    // Ata Tax Type Box
                                    ci.AtaTaxTypeBox = (Int32)AssessmentBoxes.NONE;

                                    // Column Type
                                    ci.ColumnType = (Int32)CalculationItemColumnTypes.REGULAR;

                                    // Show in History
                                    ci.ShowInHistory = true;
                                    // Locked
                                    ci.Locked = false;
                                }
                            );

                            // Unlike the update of the existing linked record, the new linked row
                            // also takes the tax evasion, permanent/temporary and unrealised flags
                            // from its linked row, and gets DTCType set.
                            TRDTCItem linkedDT = db.TRDTCItem.Create();
                            LogLogic.LogChange<TRDTCItem>(
                                db.TransactionID, linkedDT.TRDTCItemID, lockInfo.UserID,
                                linkedDT,
                                dt =>
                                {

                                    //
                                    // Set the NON Nullable Fields on TRDTC Items here
                                    //
                                    // Calculation Item
                                    dt.CalculationItemID = newCalcItem.CalculationItemID;
                                    // Account
                                    dt.Account = linkedItemInfo.Account;
                                    // Tax Evasion
                                    dt.TaxEvasion = linkedItemInfo.TaxEvasion;
                                    // Permanent Temporary
                                    dt.PermanentTemporary = linkedItemInfo.PermanentTemporary;
                                    // Unrealised
                                    dt.Unrealised = linkedItemInfo.Unrealised;
                                    // Unrealised Wholly External
                                    dt.UnrealisedWhollyExternal = linkedItemInfo.UnrealisedWhollyExternal;
                                    // Unrealised Financial Asset
                                    dt.UnrealisedFinancialAsset = linkedItemInfo.UnrealisedFinancialAsset;
                                    // FCTR
                                    dt.FCTR = linkedItemInfo.FCTR;
                                    // Value
                                    dt.Value = linkedItemInfo.Value;
                                    // Value FCTR
                                    dt.ValueFCTR = linkedItemInfo.ValueFCTR;
                                    // Opening CA
                                    dt.OpeningCA = linkedItemInfo.OpeningCA;
                                    // Opening TB
                                    dt.OpeningTB = linkedItemInfo.OpeningTB;
                                    // Opening Rate
                                    dt.OpeningRate = linkedItemInfo.OpeningRate;
                                    // YTD PYA
                                    dt.YearToDatePYA = linkedItemInfo.YearToDatePYA;
                                    // YTD REV
                                    dt.YearToDateREV = linkedItemInfo.YearToDateREV;
                                    // YTD CTD
                                    dt.YearToDateCTD = linkedItemInfo.YearToDateCTD;
                                    // YTD CTS
                                    dt.YearToDateCTS = linkedItemInfo.YearToDateCTS;
                                    // YTD CTA
                                    dt.YearToDateCTA = linkedItemInfo.YearToDateCTA;
                                    // Closing CA
                                    dt.ClosingCA = linkedItemInfo.ClosingCA;
                                    // Closing TB
                                    dt.ClosingTB = linkedItemInfo.ClosingTB;
                                    // Closing Rate
                                    dt.ClosingRate = linkedItemInfo.ClosingRate;
                                    // Data Extracted From
                                    dt.DataExtractedFrom = linkedItemInfo.DataExtractedFrom;
                                    // Landed Cost
                                    dt.LandedCost = linkedItemInfo.LandedCost;
                                    // Landed Cost FCTR
                                    dt.LandedCostFCTR = linkedItemInfo.LandedCostFCTR;

                                    dt.ADAsset = linkedItemInfo.ADAsset;

                                    dt.BenchmarkValue = linkedItemInfo.BenchmarkValue;

                                    //
                                    // Set the NON Nullable Fields on DTC Items here
                                    //
                                    dt.DTCType = "DTC";
                                }
                            );
                            // Appended in linkedItems order, so newLinkedDTCInfo[j] corresponds to
                            // linkedItems[j].
                            newLinkedDTCInfo.Add(linkedDT);
                        }
                    }
                }

                // Save the new DTC and Calc items

                await db.SaveChangesAsync();

                //=======================================================================================

                //-------------------------------------------------------------------------------
                // Old Dtc Item History                                      TRDTCITem
                //                                                       TRDTCItemHistory
                //

                var histories = trDTCHistory.FilterByTRDTCItem(trDTCItem.TRDTCItemID);
                // Replicates each history record of the item across its splits. Only PYA, REV,
                // CTD, CTS and CTA records are handled; any other operation matches no case and is
                // left as it is. The existing record stays with the reused TRDTCItem.
                if (histories.Any())
                {
                    // histories is filtered from the pre-split history read, so history records
                    // created inside this loop are not visited again.
                    foreach (var historyRecord in histories)
                    {
                        // Snapshot of the record taken before anything is written, so every copy
                        // made for this record is filled from the same values.
                        DTCHistory savedHistory = InitHelper.CopyFrom<DTCHistory>(new DTCHistory(), historyRecord);

                        // Operation codes are compared as exact, case-sensitive strings.
                        switch (historyRecord.Operation)
                        {
                            // For these four operations, each split after the first gets a new
                            // history record that copies every listed field of the snapshot.
                            // Operation, date, ratio, amounts and adjustments are all carried over
                            // unchanged. Example: with three splits, one PYA record becomes three
                            // records with the same amounts.
                            case "PYA":
                            case "REV":
                            case "CTD":
                            case "CTS":
                                // Runs once per main split, including split 0, which keeps the
                                // existing record.
                                for (Int32 split = 0; split < newDTCInfo.Count; split++)
                                {
                                    var thisTRDTCItem = newDTCInfo[split];
                                    Decimal ratio = 0;


                                    Decimal init = DTCLogic.GetDT(thisTRDTCItem.OpeningCA, thisTRDTCItem.OpeningTB, thisTRDTCItem.OpeningRate);
                                    Decimal end = DTCLogic.GetDT(thisTRDTCItem.ClosingCA, thisTRDTCItem.ClosingTB, thisTRDTCItem.ClosingRate);

                                    //
                                    // Calculate the ratio of the original item amount to the split amount
                                    //    == Difference from previous balance to current balance
                                    //
                                    if (init == end)
                                    {
                                        Decimal total = DTCLogic.GetDT(originalDTCInfo.ClosingCA, originalDTCInfo.ClosingTB, originalDTCInfo.ClosingRate);

                                        ratio = (total == 0) ? 0 : (end / total);
                                    }
                                    else
                                    {
                                        Decimal differenceAmount = end - init;
                                        Decimal total = (DTCLogic.GetDT(originalDTCInfo.ClosingCA, originalDTCInfo.ClosingTB, originalDTCInfo.ClosingRate) - DTCLogic.GetDT(originalDTCInfo.OpeningCA, originalDTCInfo.OpeningTB, originalDTCInfo.OpeningRate));

                                        ratio = (total == 0) ? 0 : (differenceAmount / total);
                                    }


                                    // Split 0 keeps the existing record. It is passed to
                                    // ProxyWithCopyBack with an action that sets no field, so its
                                    // values stay as they were.
                                    if (split == 0)
                                    {
                                        historyRecord.ProxyWithCopyBack(hr => hr,
                                                                        hr => {
                                                                               });
                                    }
                                    else
                                    {
                                        // One new history record per later split, filled from the
                                        // snapshot and not from historyRecord.
                                        TRDTCHistory newHistoryRecord = db.TRDTCHistory.Create();
                                        LogLogic.LogChange<TRDTCHistory>(db.TransactionID, newHistoryRecord.TRDTCHistoryID, lockInfo.UserID, 
                                                                         newHistoryRecord, 
                                                                         hr => {
                                                                                //
                                                                                // Set the NON Nullable Fields on TRDTC History Items here
                                                                                //
                                                                                // Operation
                                                                                hr.Operation = savedHistory.Operation;
                                                                                // DateTime
                                                                                hr.DateTime = savedHistory.DateTime;
                                                                                // Ratio
                                                                                hr.Ratio = savedHistory.Ratio;
                                                                                // Current Year Amount
                                                                                hr.CurrentYearAmount = savedHistory.CurrentYearAmount;
                                                                                // Current YTD Amount
                                                                                hr.CurrentYTDAmount = savedHistory.CurrentYTDAmount;
                                                                                // Original Current Year Amount
                                                                                hr.OriginalCurrentYearAmount = savedHistory.OriginalCurrentYearAmount;
                                                                                // Original Current YTD Amount
                                                                                hr.OriginalCurrentYTDAmount = savedHistory.OriginalCurrentYTDAmount;
                                                                                // Is Prior YTD
                                                                                hr.IsPriorYTD = savedHistory.IsPriorYTD;
                                                                                // FCTR
                                                                                hr.FCTR = savedHistory.FCTR;
                                                                                // Current Year Opening Base Cost
                                                                                hr.CurrentYearOpeningBaseCost = savedHistory.CurrentYearOpeningBaseCost;
                                                                                // Current YTD Opening Base CY
                                                                                hr.CurrentYTDOpeningBaseCY = savedHistory.CurrentYTDOpeningBaseCY;
                                                                                // Country Current Year Closing Base Cost
                                                                                hr.CurrentYearClosingBaseCost = savedHistory.CurrentYearClosingBaseCost;
                                                                                // Current Year PNL Adjustment
                                                                                hr.CurrentYearPNLAdjustment = savedHistory.CurrentYearPNLAdjustment;
                                                                                // Current Year Increse Decrease Tax Adjusments
                                                                                hr.CurrentYearIncreaseDecreaseTaxAdjustments = savedHistory.CurrentYearIncreaseDecreaseTaxAdjustments;
                                                                                // Current Year Tax Effect Adjustment
                                                                                hr.CurrentYearTaxEffectAdjustment = savedHistory.CurrentYearTaxEffectAdjustment;
                                                                                // Current Year Costs for Sold Intangbles
                                                                                hr.CurrentYearCostsForSoldIntangbles = savedHistory.CurrentYearCostsForSoldIntangbles;
                                                                                // Current Year Opening Balance Adjustment
                                                                                hr.CurrentYearOpeningBalanceAdjustment = savedHistory.CurrentYearOpeningBalanceAdjustment;
                                                                                // Current Year Closing Balance Adjustment
                                                                                hr.CurrentYearClosingBalanceAdjustment = savedHistory.CurrentYearClosingBalanceAdjustment;
                                                                                // Current Year Transfer Balance Adjustment
                                                                                hr.CurrentYearTransferBalanceAdjustment = savedHistory.CurrentYearTransferBalanceAdjustment;
                                                                         });
                                    }
                                }
                                break;
                            // CTA records are copied only for splits after the first. Each copy
                            // takes the split's ClosingCA as CurrentYearAmount and its ClosingTB
                            // as CurrentYTDAmount, and every other field comes from the snapshot.
                            // Example: a split closing at CA 250 and TB 180 gets a CTA copy with
                            // those two amounts.
                            case "CTA":
                                for (Int32 split = 0; split < newDTCInfo.Count; split++)
                                {
                                    var thisTRDTCItem = newDTCInfo[split];

                                    // Split 0 is skipped because the existing CTA record already
                                    // belongs to the reused item, with its amounts unchanged.
                                    if (split != 0)
                                    {
                                        // Created from the split's closing figures as written in
                                        // the split loop, not from the original item's values.
                                        TRDTCHistory newHistoryRecord = db.TRDTCHistory.Create();
                                        LogLogic.LogChange<TRDTCHistory>(db.TransactionID, newHistoryRecord.TRDTCHistoryID, lockInfo.UserID,
                                                                         newHistoryRecord,
                                                                         hr =>
                                                                         {
                                                                             //
                                                                             // Set the NON Nullable Fields on TRDTC History Items here
                                                                             //
                                                                             // Operation
                                                                             hr.Operation = savedHistory.Operation;
                                                                             // DateTime
                                                                             hr.DateTime = savedHistory.DateTime;
                                                                             // Ratio
                                                                             hr.Ratio = savedHistory.Ratio;
                                                                             // Current Year Amount
                                                                             hr.CurrentYearAmount = thisTRDTCItem.ClosingCA;
                                                                             // Current YTD Amount
                                                                             hr.CurrentYTDAmount = thisTRDTCItem.ClosingTB;
                                                                             // Original Current Year Amount
                                                                             hr.OriginalCurrentYearAmount = savedHistory.OriginalCurrentYearAmount;
                                                                             // Original Current YTD Amount
                                                                             hr.OriginalCurrentYTDAmount = savedHistory.OriginalCurrentYTDAmount;
                                                                             // Is Prior YTD
                                                                             hr.IsPriorYTD = savedHistory.IsPriorYTD;
                                                                             // FCTR
                                                                             hr.FCTR = savedHistory.FCTR;
                                                                             // Current Year Opening Base Cost
                                                                             hr.CurrentYearOpeningBaseCost = savedHistory.CurrentYearOpeningBaseCost;
                                                                             // Current YTD Opening Base CY
                                                                             hr.CurrentYTDOpeningBaseCY = savedHistory.CurrentYTDOpeningBaseCY;
                                                                             // Country Current Year Closing Base Cost
                                                                             hr.CurrentYearClosingBaseCost = savedHistory.CurrentYearClosingBaseCost;
                                                                             // Current Year PNL Adjustment
                                                                             hr.CurrentYearPNLAdjustment = savedHistory.CurrentYearPNLAdjustment;
                                                                             // Current Year Increse Decrease Tax Adjusments
                                                                             hr.CurrentYearIncreaseDecreaseTaxAdjustments = savedHistory.CurrentYearIncreaseDecreaseTaxAdjustments;
                                                                             // Current Year Tax Effect Adjustment
                                                                             hr.CurrentYearTaxEffectAdjustment = savedHistory.CurrentYearTaxEffectAdjustment;
                                                                             // Current Year Costs for Sold Intangbles
                                                                             hr.CurrentYearCostsForSoldIntangbles = savedHistory.CurrentYearCostsForSoldIntangbles;
                                                                             // Current Year Opening Balance Adjustment
                                                                             hr.CurrentYearOpeningBalanceAdjustment = savedHistory.CurrentYearOpeningBalanceAdjustment;
                                                                             // Current Year Closing Balance Adjustment
                                                                             hr.CurrentYearClosingBalanceAdjustment = savedHistory.CurrentYearClosingBalanceAdjustment;
                                                                             // Current Year Transfer Balance Adjustment
                                                                             hr.CurrentYearTransferBalanceAdjustment = savedHistory.CurrentYearTransferBalanceAdjustment;
                                                                         });
                                    }
                                }
                                break;
                        } // Switch history operation
                    }
                }

                //-------------------------------------------------------------------------------
                // Old Linked Dtc Item History                               TRDTCITem
                //                                                       TRDTCItemHistory
                //
                histories = trDTCHistory.FilterByTRDTCItem(linkedTRDTCItem.TRDTCItemID);
                // Same replication for the linked record's history, across newLinkedDTCInfo. This
                // runs even with no linked item: newLinkedDTCInfo is then empty, so any matching
                // record yields no new rows.
                if (histories.Any())
                {
                    foreach (var historyRecord in histories)
                    {
                        // Snapshot taken before any write, as in the main pass.
                        DTCHistory savedHistory = InitHelper.CopyFrom<DTCHistory>(new DTCHistory(), historyRecord);

                        // Same operation codes and the same case-sensitive matching as the main
                        // history pass.
                        switch (historyRecord.Operation)
                        {
                            case "PYA":
                            case "REV":
                            case "CTD":
                            case "CTS":

                                // For PYA, REV, CTD and CTS, each linked split after the first
                                // gets a field-for-field copy of the snapshot.
                                for (Int32 split = 0; split < newLinkedDTCInfo.Count; split++)
                                {
                                    var thisTRDTCItem = newLinkedDTCInfo[split];

                                    Decimal ratio = 0;

                                    Decimal init = DTCLogic.GetDT(thisTRDTCItem.OpeningCA, thisTRDTCItem.OpeningTB, thisTRDTCItem.OpeningRate);
                                    Decimal end = DTCLogic.GetDT(thisTRDTCItem.ClosingCA, thisTRDTCItem.ClosingTB, thisTRDTCItem.ClosingRate);

                                    //
                                    // Calculate the ratio of the original item amount to the split amount
                                    //    == Difference from previous balance to current balance
                                    //
                                    if (init == end)
                                    {
                                        Decimal total = DTCLogic.GetDT(originalLinkedDTCInfo.ClosingCA, originalLinkedDTCInfo.ClosingTB, originalLinkedDTCInfo.ClosingRate);

                                        ratio = (total == 0) ? 0 : (end / total);
                                    }
                                    else
                                    {
                                        Decimal differenceAmount = end - init;
                                        Decimal total = (DTCLogic.GetDT(originalLinkedDTCInfo.ClosingCA, originalLinkedDTCInfo.ClosingTB, originalLinkedDTCInfo.ClosingRate) - DTCLogic.GetDT(originalLinkedDTCInfo.OpeningCA, originalLinkedDTCInfo.OpeningTB, originalLinkedDTCInfo.OpeningRate));

                                        ratio = (total == 0) ? 0 : (differenceAmount / total);
                                    }

                                    // The existing linked history record stays with the reused
                                    // linked record, and the proxy action changes no field.
                                    if (split == 0)
                                    {
                                        historyRecord.ProxyWithCopyBack(hr => hr,
                                                                        hr => {
                                                                               });
                                    }
                                    else
                                    {
                                        // One new history record per later linked split, filled
                                        // entirely from the snapshot.
                                        TRDTCHistory newHistoryRecord = db.TRDTCHistory.Create();
                                        LogLogic.LogChange<TRDTCHistory>(db.TransactionID, newHistoryRecord.TRDTCHistoryID, lockInfo.UserID,
                                                                         newHistoryRecord,
                                                                         hr =>
                                                                         {
                                                                             //
                                                                             // Set the NON Nullable Fields on TRDTC History Items here
                                                                             //
                                                                             // Operation
                                                                             hr.Operation = savedHistory.Operation;
                                                                             // DateTime
                                                                             hr.DateTime = savedHistory.DateTime;
                                                                             // Ratio
                                                                             hr.Ratio = savedHistory.Ratio;
                                                                             // Current Year Amount
                                                                             hr.CurrentYearAmount = savedHistory.CurrentYearAmount;
                                                                             // Current YTD Amount
                                                                             hr.CurrentYTDAmount = savedHistory.CurrentYTDAmount;
                                                                             // Original Current Year Amount
                                                                             hr.OriginalCurrentYearAmount = savedHistory.OriginalCurrentYearAmount;
                                                                             // Original Current YTD Amount
                                                                             hr.OriginalCurrentYTDAmount = savedHistory.OriginalCurrentYTDAmount;
                                                                             // Is Prior YTD
                                                                             hr.IsPriorYTD = savedHistory.IsPriorYTD;
                                                                             // FCTR
                                                                             hr.FCTR = savedHistory.FCTR;
                                                                             // Current Year Opening Base Cost
                                                                             hr.CurrentYearOpeningBaseCost = savedHistory.CurrentYearOpeningBaseCost;
                                                                             // Current YTD Opening Base CY
                                                                             hr.CurrentYTDOpeningBaseCY = savedHistory.CurrentYTDOpeningBaseCY;
                                                                             // Country Current Year Closing Base Cost
                                                                             hr.CurrentYearClosingBaseCost = savedHistory.CurrentYearClosingBaseCost;
                                                                             // Current Year PNL Adjustment
                                                                             hr.CurrentYearPNLAdjustment = savedHistory.CurrentYearPNLAdjustment;
                                                                             // Current Year Increse Decrease Tax Adjusments
                                                                             hr.CurrentYearIncreaseDecreaseTaxAdjustments = savedHistory.CurrentYearIncreaseDecreaseTaxAdjustments;
                                                                             // Current Year Tax Effect Adjustment
                                                                             hr.CurrentYearTaxEffectAdjustment = savedHistory.CurrentYearTaxEffectAdjustment;
                                                                             // Current Year Costs for Sold Intangbles
                                                                             hr.CurrentYearCostsForSoldIntangbles = savedHistory.CurrentYearCostsForSoldIntangbles;
                                                                             // Current Year Opening Balance Adjustment
                                                                             hr.CurrentYearOpeningBalanceAdjustment = savedHistory.CurrentYearOpeningBalanceAdjustment;
                                                                             // Current Year Closing Balance Adjustment
                                                                             hr.CurrentYearClosingBalanceAdjustment = savedHistory.CurrentYearClosingBalanceAdjustment;
                                                                             // Current Year Transfer Balance Adjustment
                                                                             hr.CurrentYearTransferBalanceAdjustment = savedHistory.CurrentYearTransferBalanceAdjustment;
                                                                         });
                                    }
                                }
                                break;
                            // Linked CTA copies take each later linked split's ClosingCA and
                            // ClosingTB as their current year and year-to-date amounts. The
                            // existing CTA record stays with split 0.
                            case "CTA":
                                for (Int32 split = 0; split < newLinkedDTCInfo.Count; split++)
                                {
                                    var thisTRDTCItem = newLinkedDTCInfo[split];

                                    // The first linked split is the reused linked record, which
                                    // already owns the existing CTA record.
                                    if (split != 0)
                                    {
                                        TRDTCHistory newHistoryRecord = db.TRDTCHistory.Create();
                                        LogLogic.LogChange<TRDTCHistory>(db.TransactionID, newHistoryRecord.TRDTCHistoryID, lockInfo.UserID,
                                                                         newHistoryRecord,
                                                                         hr =>
                                                                         {
                                                                             //
                                                                             // Set the NON Nullable Fields on TRDTC History Items here
                                                                             //
                                                                             // Operation
                                                                             hr.Operation = savedHistory.Operation;
                                                                             // DateTime
                                                                             hr.DateTime = savedHistory.DateTime;
                                                                             // Ratio
                                                                             hr.Ratio = savedHistory.Ratio;
                                                                             // Current Year Amount
                                                                             hr.CurrentYearAmount = thisTRDTCItem.ClosingCA;
                                                                             // Current YTD Amount
                                                                             hr.CurrentYTDAmount = thisTRDTCItem.ClosingTB;
                                                                             // Original Current Year Amount
                                                                             hr.OriginalCurrentYearAmount = savedHistory.OriginalCurrentYearAmount;
                                                                             // Original Current YTD Amount
                                                                             hr.OriginalCurrentYTDAmount = savedHistory.OriginalCurrentYTDAmount;
                                                                             // Is Prior YTD
                                                                             hr.IsPriorYTD = savedHistory.IsPriorYTD;
                                                                             // FCTR
                                                                             hr.FCTR = savedHistory.FCTR;
                                                                             // Current Year Opening Base Cost
                                                                             hr.CurrentYearOpeningBaseCost = savedHistory.CurrentYearOpeningBaseCost;
                                                                             // Current YTD Opening Base CY
                                                                             hr.CurrentYTDOpeningBaseCY = savedHistory.CurrentYTDOpeningBaseCY;
                                                                             // Country Current Year Closing Base Cost
                                                                             hr.CurrentYearClosingBaseCost = savedHistory.CurrentYearClosingBaseCost;
                                                                             // Current Year PNL Adjustment
                                                                             hr.CurrentYearPNLAdjustment = savedHistory.CurrentYearPNLAdjustment;
                                                                             // Current Year Increse Decrease Tax Adjusments
                                                                             hr.CurrentYearIncreaseDecreaseTaxAdjustments = savedHistory.CurrentYearIncreaseDecreaseTaxAdjustments;
                                                                             // Current Year Tax Effect Adjustment
                                                                             hr.CurrentYearTaxEffectAdjustment = savedHistory.CurrentYearTaxEffectAdjustment;
                                                                             // Current Year Costs for Sold Intangbles
                                                                             hr.CurrentYearCostsForSoldIntangbles = savedHistory.CurrentYearCostsForSoldIntangbles;
                                                                             // Current Year Opening Balance Adjustment
                                                                             hr.CurrentYearOpeningBalanceAdjustment = savedHistory.CurrentYearOpeningBalanceAdjustment;
                                                                             // Current Year Closing Balance Adjustment
                                                                             hr.CurrentYearClosingBalanceAdjustment = savedHistory.CurrentYearClosingBalanceAdjustment;
                                                                             // Current Year Transfer Balance Adjustment
                                                                             hr.CurrentYearTransferBalanceAdjustment = savedHistory.CurrentYearTransferBalanceAdjustment;
                                                                         });
                                    }
                                }
                                break;
                        } // Switch Operation
                    }
                }

                //-------------------------------------------------------------------------------
                // Old Dtc Item Calc Group                          CompanyJournal
                //                                                   TRJournalItem
                //                                                     TRDTCItem
                //

                var journalItems = trJournalItems.FilterByCalculationItem(itemCalcItem.CalculationItemID);
                // Journal lines are found by the pre-split calculation item ID held in
                // itemCalcItem, since trDTCItem now points at split 0's new calculation item. The
                // lines come from the tracked journal items read before any change.
                foreach (var trItem in journalItems)
                {
                    // Looks up the company journal that owns this line among the journals read up
                    // front.
                    var thisCJ = companyJournals.FilterItem(trItem.CompanyJournalID);

                    // Lines whose journal code does not match REGEX_OLDJN are left unchanged, and
                    // none of their amounts are split.
                    if (CalculationLogic.REGEX_OLDJN.IsMatch(thisCJ.Code))
                    {

                        //
                        // Old Journals, should be a REV and a Deferred / Sale with the original and new splits - this is a bit hard coded but it should be OK
                        //
                        var originalDRAmount = trItem.DRValue;
                        // Both amounts are captured before split 0 scales the line in place, so
                        // later splits take their share of the unscaled amount. Example: DR 1000
                        // with ratios 0.4 and 0.6 leaves 400 on the existing line and puts 600 on
                        // the new line, not 0.6 × 400.
                        var originalYTDAmount = trItem.YearToDateDRValue;
                        //
                        // We may have a Revaluation Journal linked to historic item (should only be one) - this needs to be split correctly
                        //
                        var oldJournalType = thisCJ.Code.Split(new String[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        // oldJournalType is the first non-empty dash-separated token of the code,
                        // e.g. "Reval_A" from "Reval_A-(12)-…". The StartsWith checks are ordinal
                        // and case-sensitive. Journals of these three kinds are not apportioned:
                        // the line's DR and YTD DR are set to zero and the journal is renamed.
                        if (oldJournalType.StartsWith("Adj_", StringComparison.Ordinal) || 
                            oldJournalType.StartsWith("Reval_", StringComparison.Ordinal) ||
                            oldJournalType.StartsWith("JN_04", StringComparison.Ordinal))
                        {
                            // Only the two DR amounts are zeroed; DRCode and any CR values are
                            // left as they were.
                            trItem.ProxyWithCopyBack(cr => cr,
                                                     cr => {
                                                             //
                                                             // Set the NON Nullable Fields on TRDTC Items here
                                                             //
                                                             // Dr Value
                                                             cr.DRValue = decimal.Zero;
                                                             // YTD Dr Value
                                                             cr.YearToDateDRValue = decimal.Zero;
                                                            });
                            // The new code is the type, the calculation item ID in brackets and a
                            // twelve-digit local timestamp running from two-digit year to second.
                            // trDTCItem.CalculationItemID is split 0's new calculation item here,
                            // so the journal code now names that item.
                            thisCJ.ProxyWithCopyBack(row => row,
                                                     row => {
                                                             //
                                                             // Set the NON Nullable Fields on TRDTC Items here
                                                             //
                                                             // Code
                                                             row.Code = $"{oldJournalType}-({trDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                                     });
                            // Skips the split loop, so no new journals or lines are created for
                            // these journal types.
                            continue;
                        }

                        // Split 0 scales the original line to its ratio share and marks it with DR
                        // code "N". Every further split gets a new journal and line worth its
                        // ratio share.
                        for (var split = 0; split < newDTCInfo.Count; split++)
                        {
                            //
                            // Split the original DR amounts
                            //

                            var thisTRDTCItem = newDTCInfo[split];

                            // ratio is the split's share of the original item. It is the share of
                            // the movement when the split's opening and closing GetDT values
                            // differ, otherwise the share of the original closing GetDT. It is
                            // zero when the divisor is zero, so a zero original yields zero
                            // amounts rather than a division error.
                            Decimal ratio = 0;

                            // GetDT turns a carrying amount, tax base and rate into one value. The
                            // split's opening and closing figures are read from the record as
                            // written in the split loop.
                            Decimal init = DTCLogic.GetDT(thisTRDTCItem.OpeningCA, thisTRDTCItem.OpeningTB, thisTRDTCItem.OpeningRate);
                            Decimal end = DTCLogic.GetDT(thisTRDTCItem.ClosingCA, thisTRDTCItem.ClosingTB, thisTRDTCItem.ClosingRate);

                            //
                            // Calculate the ratio of the original item amount to the split amount
                            //    == Difference from previous balance to current balance
                            //
                            if (init == end)
                            {
                                // Example: a split whose opening and closing GetDT are both 80,
                                // with an original closing GetDT of 400, gives 80 / 400 = 0.2.
                                Decimal total = DTCLogic.GetDT(originalDTCInfo.ClosingCA, originalDTCInfo.ClosingTB, originalDTCInfo.ClosingRate);

                                ratio = (total == 0) ? 0 : (end / total);
                            }
                            else
                            {
                                // Example: original opening 100 and closing 400 give a movement of
                                // 300. A split going from 40 to 160 moves 120, so ratio = 120 /
                                // 300 = 0.4. The ratios add up to 1 only when the splits'
                                // movements add up to the original's.
                                Decimal differenceAmount = end - init;
                                Decimal total = (DTCLogic.GetDT(originalDTCInfo.ClosingCA, originalDTCInfo.ClosingTB, originalDTCInfo.ClosingRate) - DTCLogic.GetDT(originalDTCInfo.OpeningCA, originalDTCInfo.OpeningTB, originalDTCInfo.OpeningRate));

                                // For split 0, the existing line takes DR code "N" and has both DR
                                // amounts multiplied by this ratio in place. Its journal is then
                                // renamed with split 0's calculation item ID and a timestamp.
                                ratio = (total == 0) ? 0 : (differenceAmount / total);
                            }

                            //
                            // if this is the first record, update the copies in the original reports - linked should be the same regardles
                            // 
                            if (split == 0)
                            {
                                // The original line takes DR code "N" and its DR amounts are
                                // scaled to this split's ratio share.
                                trItem.ProxyWithCopyBack(cr => cr,
                                                         cr => {
                                                                 //
                                                                 // Set the NON Nullable Fields on TRDTC Items here
                                                                 //
                                                                 // Dr Code
                                                                 cr.DRCode = "N";
                                                                 // Dr Value
                                                                 cr.DRValue = cr.DRValue * ratio;
                                                                 // YTD Dr Value
                                                                 cr.YearToDateDRValue = cr.YearToDateDRValue * ratio;
                                                                });
                                //
                                // Update Original Journal, we will replace the code with the date stamp to keep uinque
                                //
                                thisCJ.ProxyWithCopyBack(row => row,
                                                         row =>
                                                         {
                                                             //
                                                             // Set the NON Nullable Fields on TRDTC Items here
                                                             //
                                                             // Code
                                                             row.Code = $"{oldJournalType}-({trDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                                         });
                            }
                            else
                            {
                                //
                                // Split the old journals into a new journal group
                                //
                                if (originalDRAmount != decimal.Zero || originalYTDAmount != decimal.Zero)
                                {
                                    // Later splits get a new journal only when the line carried a
                                    // nonzero DR or YTD DR amount. The journal code uses the
                                    // split's own calculation item ID, e.g. type, then "(57)",
                                    // then the timestamp for a split whose calculation item ID is
                                    // 57.
                                    var journalCode = $"{oldJournalType}-({thisTRDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";

                                    // The new journal starts as a copy of thisCJ, so its other
                                    // columns, including reportable units, match the journal being
                                    // split. Code and NoAllocCode are then both set to
                                    // journalCode.
                                    var JN_Group = db.CompanyJournal.Create();
                                    LogLogic.LogChange<CompanyJournal>(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID,
                                                                       JN_Group,
                                                                       row => 
                                                                       {
                                                                         //
                                                                         // Set the NON Nullable Fields on TRDTC Group Journal Items here
                                                                         // Clone from group
                                                                         //

                                                                         //
                                                                         //  BEWARE
                                                                         //      Cloned from Group, but the current General Ledger columns will be the same so it OK as all we need
                                                                         // to clone is the Reportable Units to make this the same group
                                                                         //
                                                                         //
                                                                         row.CopyFrom(thisCJ);
                                                                         //
                                                                         // overwrite any non-nullable fields here
                                                                         //

                                                                         //
                                                                         // Code
                                                                         row.Code = journalCode;
                                                                         // No-Alloc Code
                                                                         row.NoAllocCode = journalCode;
                                                                        });
                                    // The new line copies the flags, category, year and
                                    // original-value fields of the line being split, and Changed
                                    // is set to false. Its DR amounts are originalDRAmount × ratio
                                    // and originalYTDAmount × ratio, e.g. 1000 × 0.6 = 600.
                                    var TRJI = db.TRJournalItem.Create();
                                    // Created and logged under the same transaction ID and user as
                                    // every other change in this method.
                                    LogLogic.LogChange<TRJournalItem>(db.TransactionID, TRJI.TRJournalItemID, lockInfo.UserID, 
                                                                      TRJI, 
                                                                      row =>
                                                                      {
                                                                          //
                                                                          // Set the NON Nullable Fields on TRDTC Items here
                                                                          //
                                                                          // Is User Override
                                                                          row.IsUserOverride = trItem.IsUserOverride;
                                                                          // Is Status Override
                                                                          row.IsStatusOverride = trItem.IsStatusOverride;
                                                                          // Accounting Record Category
                                                                          row.AccountingRecordCategory = trItem.AccountingRecordCategory;
                                                                          // Post Adjustment Year
                                                                          row.PostAdjustmentYear = trItem.PostAdjustmentYear;
                                                                          // Prior Year Adjustment
                                                                          row.IsPriorYearAdjustment = trItem.IsPriorYearAdjustment;
                                                                          // Changed
                                                                          row.Changed = false;
                                                                          // Unrealised
                                                                          row.Unrealised = trItem.Unrealised;
                                                                          // Unrealised Wholly External
                                                                          row.UnrealisedWhollyExternal = trItem.UnrealisedWhollyExternal;
                                                                          // Unrealised Financial Asset
                                                                          row.UnrealisedFinancialAsset = trItem.UnrealisedFinancialAsset;
                                                                          // Is Asset
                                                                          row.IsAsset = trItem.IsAsset;
                                                                          // Data Extracted From
                                                                          row.DataExtractedFrom = trItem.DataExtractedFrom;
                                                                          // Account is Blank
                                                                          row.AccountIsBlank = trItem.AccountIsBlank;
                                                                          // Item Has Been Altered
                                                                          row.ItemHasBeenAltered = trItem.ItemHasBeenAltered;
                                                                          // Split from Related Entity
                                                                          row.SplitFromRelatedEntity = trItem.SplitFromRelatedEntity;
                                                                          // Is YTD Base
                                                                          row.IsYTDBase = trItem.IsYTDBase;
                                                                          // Dr Is YTD
                                                                          row.DRIsYTD = trItem.DRIsYTD;
                                                                          // Cr Is YTD
                                                                          row.CRIsYTD = trItem.CRIsYTD;
                                                                          // Is Deferred Value PYA
                                                                          row.IsDeferredValuePYA = trItem.IsDeferredValuePYA;
                                                                          // YTD Original DR Value
                                                                          row.YearToDateOriginalDRValue = trItem.YearToDateOriginalDRValue;
                                                                          // Original DR Value
                                                                          row.OriginalDRValue = trItem.OriginalDRValue;
                                                                          // Direction Changed
                                                                          row.DirectionChanged = trItem.DirectionChanged;
                                                                          // Was Out Of Balance Not
                                                                          row.WasOutOfBalanceNot = trItem.WasOutOfBalanceNot;
                                                                          // All Zero Months
                                                                          row.AllZeroMonths = trItem.AllZeroMonths;

                                                                          //
                                                                          // Dr Value
                                                                          //
                                                                          row.DRValue = originalDRAmount * ratio;
                                                                          //
                                                                          // YTD Dr Value
                                                                          //
                                                                          row.YearToDateDRValue = originalYTDAmount * ratio;
                                                                      });
                                }
                            }
                        } // Next split, new dtcitem
                    }
                } // Next journal item on calc item

                //-------------------------------------------------------------------------------
                // Old Dtc Item Calc Group                          CompanyJournal
                //                                                   TRJournalItem
                //                                                     TRDTCItem
                //
                // The linked items are journal entry 0 entries where the DR item is a group 2, and the CR is group 1
                // We only split the DR items, as they need to be handled differently to the CR, and the amount is always the same as each pair,
                // and is the same as the original item, so we only need to split once for both obvious
                //
                //
                if (linkedTRDTCItem.CreatedByUserID != 0)
                {
                    // Same apportioning for journal lines on the linked item's pre-split
                    // calculation item. It uses the newLinkedDTCInfo splits and the linked
                    // original totals. Unlike the main pass, split 0's line keeps its DR code and
                    // only has its DR amounts scaled.
                    journalItems = trJournalItems.FilterByCalculationItem(linkedItemCalcItem.CalculationItemID);
                    // Only lines captured before the split are visited, so journals and lines
                    // created by the main pass are not picked up here.
                    foreach (var trItem in journalItems)
                    {
                        // Owning company journal, taken from the same up-front read as in the main
                        // pass.
                        var thisCJ = companyJournals.FilterItem(trItem.CompanyJournalID);

                        // Non-matching journal codes are left untouched, as in the main pass.
                        if (CalculationLogic.REGEX_OLDJN.IsMatch(thisCJ.Code))
                        {
                            //
                            // Old Journals, should be a REV and a Deferred / Sale with the original and new splits - this is a bit hard coded but it should be OK
                            //
                            var originalDRAmount = trItem.DRValue;
                            // Captured before the first linked split scales the line, so later
                            // linked splits take their share of the unscaled amounts.
                            var originalYTDAmount = trItem.YearToDateDRValue;

                            //
                            // We may have a Revaluation Journal linked to historic item (should only be one) - this needs to be split correctly
                            //
                            var oldJournalType = thisCJ.Code.Split(new String[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            // The same three journal types are zeroed and renamed instead of being
                            // split. The rename uses linkedTRDTCItem.CalculationItemID as it
                            // stands after the linked split 0 update above.
                            if (oldJournalType.StartsWith("Adj_", StringComparison.Ordinal) ||
                                oldJournalType.StartsWith("Reval_", StringComparison.Ordinal)||
                                oldJournalType.StartsWith("JN_04", StringComparison.Ordinal))
                            {
                                // Zeroes only the DR and YTD DR amounts of the linked line.
                                trItem.ProxyWithCopyBack(cr => cr,
                                                         cr => {
                                                                 //
                                                                 // Set the NON Nullable Fields on TRDTC Items here
                                                                 //
                                                                 // Dr Value
                                                                 cr.DRValue = decimal.Zero;
                                                                 // YTD Dr Value
                                                                 cr.YearToDateDRValue = decimal.Zero;
                                });
                                // Same code format as the main pass: type, bracketed calculation
                                // item ID, and a twelve-digit timestamp.
                                thisCJ.ProxyWithCopyBack(row => row,
                                                         row => {
                                                                 //
                                                                 // Set the NON Nullable Fields on TRDTC Items here
                                                                 //
                                                                 // Code
                                                                 row.Code = $"{oldJournalType}-({linkedTRDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                                         });
                                // Moves on to the next linked journal line without creating any
                                // new journals.
                                continue;
                            }

                            // One pass per linked split, in linkedItems order; index 0 is the
                            // existing linked record.
                            for (var thisSplit = 0; thisSplit < newLinkedDTCInfo.Count; thisSplit++)
                            {
                                //
                                // Split the original DR amounts
                                //

                                var thisTRDTCItem = newLinkedDTCInfo[thisSplit];

                                // Same ratio rules as the main pass, but the divisors come from
                                // originalLinkedDTCInfo, the linked record's values before the
                                // split.
                                Decimal ratio = 0;

                                // Opening and closing figures of this linked split, as written in
                                // the linked split loop.
                                Decimal init = DTCLogic.GetDT(thisTRDTCItem.OpeningCA, thisTRDTCItem.OpeningTB, thisTRDTCItem.OpeningRate);
                                Decimal end = DTCLogic.GetDT(thisTRDTCItem.ClosingCA, thisTRDTCItem.ClosingTB, thisTRDTCItem.ClosingRate);

                                //
                                // Calculate the ratio of the original item amount to the split amount
                                //    == Difference from previous balance to current balance
                                //
                                if (init == end)
                                {
                                    // Example: a linked split with equal opening and closing GetDT
                                    // of 50 and an original linked closing GetDT of 200 gives
                                    // 0.25.
                                    Decimal total = DTCLogic.GetDT(originalLinkedDTCInfo.ClosingCA, originalLinkedDTCInfo.ClosingTB, originalLinkedDTCInfo.ClosingRate);
                                    ratio = (total == 0) ? 0 : (end / total);
                                }
                                else
                                {
                                    // Example: original linked movement 200 → 500 is 300; a split
                                    // moving 60 gives ratio 0.2.
                                    Decimal differenceAmount = end - init;
                                    Decimal total = (DTCLogic.GetDT(originalLinkedDTCInfo.ClosingCA, originalLinkedDTCInfo.ClosingTB, originalLinkedDTCInfo.ClosingRate) - DTCLogic.GetDT(originalLinkedDTCInfo.OpeningCA, originalLinkedDTCInfo.OpeningTB, originalLinkedDTCInfo.OpeningRate));

                                    // Zero divisor gives a zero ratio. The first linked split then
                                    // scales its line's DR amounts to zero, and the later splits'
                                    // new lines get zero amounts.
                                    ratio = (total == 0) ? 0 : (differenceAmount / total);
                                }

                                //
                                // if this is the first record, update the copies in the original reports - linked should be the same regardles
                                // 
                                if (thisSplit == 0)
                                {
                                    //
                                    // The credit row is always repeated the same and against the linkedTRDTCItem, the DR rows are what needs to be split
                                    //  All we do here is split the below and update the codes to remap the items to their journal and they will be overwritted correcrtly later, now each DR is the same
                                    //
                                    trItem.ProxyWithCopyBack(cr => cr,
                                                             cr =>
                                                             {
                                                                 //
                                                                 // Set the NON Nullable Fields on TRDTC Items here
                                                                 //
                                                                 // Dr Value
                                                                 cr.DRValue = cr.DRValue * ratio;
                                                                 // YTD Dr Value
                                                                 cr.YearToDateDRValue = cr.YearToDateDRValue * ratio;
                                                             });

                                    //
                                    // Update Original Journal, we will replace the code with the date stamp to keep uinque
                                    //
                                    thisCJ.ProxyWithCopyBack(row => row,
                                                             row =>
                                                             {
                                                                 //
                                                                 // Set the NON Nullable Fields on TRDTC Items here
                                                                 //
                                                                 // Code
                                                                 row.Code = $"{oldJournalType}-({linkedTRDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                                         });
                                }
                                else
                                {
                                    //
                                    // Split the old journals into a new journal group
                                    //
                                    if (originalDRAmount != decimal.Zero || originalYTDAmount != decimal.Zero)
                                    {
                                        // Later linked splits get a journal named with their own
                                        // calculation item ID, but only when the line had a
                                        // nonzero DR or YTD DR amount.
                                        var journalCode = $"{oldJournalType}-({thisTRDTCItem.CalculationItemID})-{DateTime.Now.ToString("yyMMddHHmmss")}";

                                        // Starts as a copy of thisCJ, so the new journal belongs
                                        // to the same reporting group; Code and NoAllocCode are
                                        // then both set to journalCode.
                                        var JN_Group = db.CompanyJournal.Create();
                                        LogLogic.LogChange<CompanyJournal>(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID,
                                                                           JN_Group,
                                                                           row =>
                                                                           {
                                                                               //
                                                                               // Set the NON Nullable Fields on TRDTC Group Journal Items here
                                                                               // Clone from group
                                                                               //

                                                                               //
                                                                               //  BEWARE
                                                                               //      Cloned from Group, but the current General Ledger columns will be the same so it OK as all we need
                                                                               // to clone is the Reportable Units to make this the same group
                                                                               //
                                                                               //
                                                                               row.CopyFrom(thisCJ);
                                                                               //
                                                                               // overwrite any non-nullable fields here
                                                                               //

                                                                               //
                                                                               // Code
                                                                               row.Code = journalCode;
                                                                               // No-Alloc Code
                                                                               row.NoAllocCode = journalCode;
                                                                           });
                                        // The new linked line copies the flags and original-value
                                        // fields of the linked line and takes the unscaled amounts
                                        // multiplied by this split's ratio.
                                        var TRJI = db.TRJournalItem.Create();
                                        LogLogic.LogChange<TRJournalItem>(db.TransactionID, TRJI.TRJournalItemID, lockInfo.UserID,
                                                                          TRJI,
                                                                          row =>
                                                                          {
                                                                              //
                                                                              // Set the NON Nullable Fields on TRDTC Journal Items here
                                                                              //
                                                                              // Is User Override
                                                                              row.IsUserOverride = trItem.IsUserOverride;
                                                                              // Is Status Override
                                                                              row.IsStatusOverride = trItem.IsStatusOverride;
                                                                              // Accounting Record Category
                                                                              row.AccountingRecordCategory = trItem.AccountingRecordCategory;
                                                                              // Post Adjustment Year
                                                                              row.PostAdjustmentYear = trItem.PostAdjustmentYear;
                                                                              // Prior Year Adjustment
                                                                              row.IsPriorYearAdjustment = trItem.IsPriorYearAdjustment;
                                                                              // Changed
                                                                              row.Changed = false;
                                                                              // Unrealised
                                                                              row.Unrealised = trItem.Unrealised;
                                                                              // Unrealised Wholly External
                                                                              row.UnrealisedWhollyExternal = trItem.UnrealisedWhollyExternal;
                                                                              // Unrealised Financial Asset
                                                                              row.UnrealisedFinancialAsset = trItem.UnrealisedFinancialAsset;
                                                                              // Is Asset
                                                                              row.IsAsset = trItem.IsAsset;
                                                                              // Data Extracted From
                                                                              row.DataExtractedFrom = trItem.DataExtractedFrom;
                                                                              // Account is Blank
                                                                              row.AccountIsBlank = trItem.AccountIsBlank;
                                                                              // Item Has Been Altered
                                                                              row.ItemHasBeenAltered = trItem.ItemHasBeenAltered;
                                                                              // Split from Related Entity
                                                                              row.SplitFromRelatedEntity = trItem.SplitFromRelatedEntity;
                                                                              // Is YTD Base
                                                                              row.IsYTDBase = trItem.IsYTDBase;
                                                                              // Dr Is YTD
                                                                              row.DRIsYTD = trItem.DRIsYTD;
                                                                              // Cr Is YTD
                                                                              row.CRIsYTD = trItem.CRIsYTD;
                                                                              // Is Deferred Value PYA
                                                                              row.IsDeferredValuePYA = trItem.IsDeferredValuePYA;
                                                                              // YTD Original DR Value
                                                                              row.YearToDateOriginalDRValue = trItem.YearToDateOriginalDRValue;
                                                                              // Original DR Value
                                                                              row.OriginalDRValue = trItem.OriginalDRValue;
                                                                              // Direction Changed
                                                                              row.DirectionChanged = trItem.DirectionChanged;
                                                                              // Was Out Of Balance Not
                                                                              row.WasOutOfBalanceNot = trItem.WasOutOfBalanceNot;
                                                                              // All Zero Months
                                                                              row.AllZeroMonths = trItem.AllZeroMonths;

                                                                              //
                                                                              // Dr Value
                                                                              //
                                                                              row.DRValue = originalDRAmount * ratio;
                                                                              //
                                                                              // YTD Dr Value
                                                                              //
                                                                              row.YearToDateDRValue = originalYTDAmount * ratio;
                                                                          });
                                    }
                                }
                            } // Next split, new dtcitem
                        }
                    } // Next journal item on calc item
                }

                // Third save, covering the history records, journal edits, and new journals and
                // journal lines created above.
                await db.SaveChangesAsync();

                //
                // execute the relevant calculations
                //
                await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
                // Recalculation runs only after the last save. It runs in this order: the DTC
                // calculation for the tax year, then this journal calculation for the split item
                // by itemID, then the tax-year journal calculation below.
                await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);
                // Runs last, after the DTC and per-item journal calculations have completed.
                await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
            }
            finally 
            {
                //
                // Release the screen transaction lock
                //
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }


    }
}
