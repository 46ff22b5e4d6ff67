using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Calculations;
using System.Linq;
using RenveFen.Logic.Global;
using System.Collections.Generic;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
#if NOT_YET_COMPILING // another model (254 errors): the new calculation lines copy CalculationItem.AnnexureID/Factor/FrisRef/IsEditable/Label/LineItemNumberId and DTCInfo.CalcItemAnnexure/CalcItemFactor/CalcItemFRISRef/CalcItemEditable/CalcItemLabel/CalcItemLineItemNo/Label; the history it re-distributes by ratio reads DTCHistory.OperationRatio/Rate/ClosingRate/MovementAmount/MovementNature/Nature/RecCapChange/CalculationID/Opening- and ClosingDeferredTax/TemporaryDifference/... (this model's DTCHistory holds only Sequence/Operation/Journal/From-/ToTD/From-/ToRate); the journals it recreates use CompanyJournal.DRValue/Rate/TaxJournalHeaderID/... and TaxJournalItem.DTCItemID/Description/CurrencyRecord/... - all exist nowhere; its other copy DTCLogic.OpeningBalancesAndChangesOtherVersion.cs is another program
        /// <summary>
        /// Performs a DTC split operation. It creates new <see cref="DTCItem"/> and
        /// <see cref="CalculationItem"/> records and then:
        /// - copies settings from the originals
        /// - re-distributes DTC history ratios proportionally
        /// - recreates tax journals for the new items
        /// - performs calculation recalculation via <see cref="CalculationLogic"/>
        /// </summary>
        /// <param name="db">DB context</param>
        /// <param name="calcHeaderID">calculation header id</param>
        /// <param name="itemID">original DTC item id</param>
        /// <param name="items">DTC info for the parts of the item that is split</param>
        /// <param name="linkedItems">DTC info for the parts of the linked item</param>
        /// <param name="lockInfo">lock and audit context</param>
        public async static Task DoSplit(IRenveFenDbContext db, int calcHeaderID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo)
        {
            // The lock is taken before the try, so a failed lock attempt never reaches the finally
            // block and never removes a screen lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                var percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
                var calcHdr = await RenveFen.Framework.Model.DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var taxJHeader = RenveFen.Framework.Model.DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
                var period = await RenveFen.Framework.Model.DatabaseSelector.SelectTaxPeriod(db, calcHdr.TaxPeriodId);
                var taxPLines = RenveFen.Framework.Model.FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
                var item = RenveFen.Framework.Model.DatabaseSelector.TrackDTCItem(db, itemID);
                var itemCalcGroup = RenveFen.Framework.Model.DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                var itemCalcItem = RenveFen.Framework.Model.DatabaseSelector.TrackCalculationItem(db, item.CalculationItemID);
                var linkedItem = RenveFen.Framework.Model.DatabaseSelector.SelectDTCItemByLinked(db, itemID);
                var linkedItemCalcGroup = RenveFen.Framework.Model.DatabaseSelector.SelectCalculationGroup(db, linkedItem.CalculationGroupID);
                var linkedItemCalcItem = RenveFen.Framework.Model.DatabaseSelector.TrackCalculationItem(db, linkedItem.CalculationItemID);
                var taxJItems = RenveFen.Framework.Model.DatabaseSelector.TrackTaxJournalItems(db, taxJHeader.TaxJournalHeaderID);
                var jnlCompanyJournals = RenveFen.Framework.Model.FetchHelper.SelectCompanyJournalsByJournal(db, taxJHeader.TaxJournalHeaderID);
                var dtcHistory = RenveFen.Framework.Model.FetchHelper.SelectDTCHistoryByCalculation(db, calcHeaderID);
                // The map starts with every linked part's LinkedID mapped to itself. Later split
                // parts then overwrite their own IDs with the new DTC item IDs.
                var itemLinkMapping = new Dictionary<long, long>();
                for (int i = 0; i < linkedItems.Length; i++)
                {
                    // LinkedID.Value throws InvalidOperationException if any linked part has no
                    // LinkedID.
                    itemLinkMapping[linkedItems[i].LinkedID.Value] = linkedItems[i].LinkedID.Value;
                }

                // Sequence adjust
                var itemOrig = InitHelper.CopyFrom(new DTCInfo(), item);
                var linkedItemOrig = new DTCInfo();
                // A linked DTC item with no creating user is treated as absent. In that case no
                // renumbering, splitting, history or journal work is done for the linked group.
                var linkedItemOrigExists = linkedItem.CreatedByUserID != 0;
                if (linkedItemOrigExists)
                {
                    InitHelper.CopyFrom(linkedItemOrig, linkedItem);
                }
                List<CalculationItem> calcItems = new List<CalculationItem>();
                // The lines are taken in their current sequence order, so the renumbering keeps
                // the relative order and closes any gaps.
                var taxPL = from ci in RenveFen.Framework.Model.EnumerableFilter.FilterByGroup(taxPLines, itemCalcGroup.CalculationGroupID)
                            orderby ci.Sequence
                            select ci;
                var newSequence = 0;
                foreach (var linedTaxPL in taxPL)
                {
                    int i = newSequence++;
                    CalculationItem ci = linedTaxPL;
                    InitHelper.ProxyWithCopyBack(ci, c => c, c =>
                    {
                        c.Sequence = i;
                    });
                    if (linedTaxPL.CalculationItemID == itemCalcItem.CalculationItemID)
                    {
                        // Each line is renumbered from zero. When the line being split is reached,
                        // it takes the next slot and items.Length slots are skipped, so the parts
                        // created below fit in without touching the lines after them.
                        itemCalcItem.Sequence = newSequence;
                        newSequence += items.Length;
                    }
                }
                // This restarts newSequence at the slot that was reserved for the split item.
                // Example: the group is ordered [A, B, C], B is split and items.Length is 3. A
                // gets 0 and B's itemCalcItem gets 2. Slots 2 to 4 are kept free, so C gets 5. The
                // parts are then numbered 2, 3 and 4.
                newSequence = itemCalcItem.Sequence;
                var linkedNewSequence = 0;
                if (linkedItemOrigExists)
                {
                    var linkedTaxPL = from ci in RenveFen.Framework.Model.EnumerableFilter.FilterByGroup(taxPLines, linkedItemCalcGroup.CalculationGroupID)
                                      orderby ci.Sequence
                                      select ci;
                    foreach (var linkedCalcItem in linkedTaxPL)
                    {
                        int i = linkedNewSequence++;
                        CalculationItem ci = linkedCalcItem;
                        InitHelper.ProxyWithCopyBack(ci, c => c, c =>
                        {
                            c.Sequence = i;
                        });
                        if (linkedCalcItem.CalculationItemID == linkedItemCalcItem.CalculationItemID)
                        {
                            // This has the same gap reservation as the main group, sized by
                            // linkedItems.Length. The linked parts are numbered from
                            // linkedNewSequence onward.
                            linkedItemCalcItem.Sequence = linkedNewSequence;
                            linkedNewSequence += linkedItems.Length;
                        }
                    }
                    linkedNewSequence = linkedItemCalcItem.Sequence;
                }
                // The renumbered sequences are saved before any new calculation lines are created
                // with sequences that fall in the reserved gap.
                await db.SaveChangesAsync();
                var newItems = new List<DTCItem>();
                var newLinkedItems = new List<DTCItem>();
                for (int i = 0; i < items.Length; ++i)
                {
                    var itemInfo = items[i];
                    // The first part reuses the existing DTC item. It is moved onto a new
                    // calculation line and given the first part's amounts. Only the later parts
                    // get new DTC items. So newItems[0] is always the original item.
                    if (i == 0)
                    {
                        int j = newSequence++;
                        var newCalcItem = db.CalculationItem.Create();
                        LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, t =>
                        {
                            t.CalculationGroupID = itemCalcGroup.CalculationGroupID;
                            t.Sequence = j;
                            t.Factor = itemOrig.CalcItemFactor;
                            t.IsEditable = itemOrig.CalcItemEditable;
                            t.AnnexureID = itemOrig.CalcItemAnnexure;
                            t.LineItemNumberId = itemOrig.CalcItemLineItemNo;
                            t.FrisRef = itemOrig.CalcItemFRISRef;
                            t.Label = itemOrig.CalcItemLabel;
                        });
                        calcItems.Add(newCalcItem);
                        LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, t =>
                        {
                            t.CalculationItemID = newCalcItem.CalculationItemID;
                            t.OpeningCA = itemInfo.OpeningCA;
                            t.OpeningTB = itemInfo.OpeningTB;
                            t.OpeningRate = itemInfo.OpeningRate;
                            t.ClosingCA = itemInfo.ClosingCA;
                            t.ClosingTB = itemInfo.ClosingTB;
                            t.ClosingRate = itemInfo.ClosingRate;
                        });
                        newItems.Add(item);
                    }
                    else
                    {
                        int j = newSequence++;
                        var newCalcItem = db.CalculationItem.Create();
                        LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, t =>
                        {
                            t.CalculationGroupID = itemCalcGroup.CalculationGroupID;
                            t.Sequence = j;
                            t.Factor = itemOrig.CalcItemFactor;
                            t.IsEditable = itemOrig.CalcItemEditable;
                            t.AnnexureID = itemOrig.CalcItemAnnexure;
                            t.LineItemNumberId = itemOrig.CalcItemLineItemNo;
                            t.FrisRef = itemOrig.CalcItemFRISRef;
                            // The first part keeps the original label. Later parts take their own
                            // label when one is given and fall back to the original label
                            // otherwise.
                            t.Label = itemInfo.Label ?? itemOrig.CalcItemLabel;
                        });
                        calcItems.Add(newCalcItem);
                        var newDTCItem = db.DTCItem.Create();
                        LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID, lockInfo.UserID, newDTCItem, t =>
                        {
                            t.CalculationItemID = newCalcItem.CalculationItemID;
                            t.OpeningCA = itemInfo.OpeningCA;
                            t.OpeningTB = itemInfo.OpeningTB;
                            t.OpeningRate = itemInfo.OpeningRate;
                            t.ClosingCA = itemInfo.ClosingCA;
                            t.ClosingTB = itemInfo.ClosingTB;
                            t.ClosingRate = itemInfo.ClosingRate;
                        });
                        // This records which new DTC item each incoming part ID became. Linked
                        // parts after the first use the map through their LinkedID to find the
                        // split part they mirror.
                        itemLinkMapping[itemInfo.ID] = newDTCItem.DTCItemID;
                        newItems.Add(newDTCItem);
                    }
                }
                // If no linked item exists, linkedItems is ignored and newLinkedItems stays empty.
                if (linkedItemOrigExists)
                {
                    for (int i = 0; i < linkedItems.Length; ++i)
                    {
                        var itemInfo = linkedItems[i];
                        if (i == 0)
                        {
                            int j = linkedNewSequence++;
                            // item.CalculationItemID already points at the new line created for
                            // the first part. So the first linked part copies settings from that
                            // new line, not from the old one.
                            var originalCalcItem = calcItems.FilterItem(item.CalculationItemID);
                            var newCalcItem = db.CalculationItem.Create();
                            LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, t =>
                            {
                                t.CalculationGroupID = linkedItemCalcGroup.CalculationGroupID;
                                t.Sequence = j;
                                t.Factor = originalCalcItem.Factor;
                                t.IsEditable = originalCalcItem.IsEditable;
                                t.AnnexureID = originalCalcItem.AnnexureID;
                                t.LineItemNumberId = originalCalcItem.LineItemNumberId;
                                t.FrisRef = originalCalcItem.FrisRef;
                                t.Label = itemInfo.Label ?? originalCalcItem.Label;
                            });
                            InitHelper.ProxyWithCopyBack(linkedItem, l => l, l =>
                            {
                                l.CalculationItemID = newCalcItem.CalculationItemID;
                                l.OpeningCA = itemInfo.OpeningCA;
                                l.OpeningTB = itemInfo.OpeningTB;
                                l.OpeningRate = itemInfo.OpeningRate;
                                l.ClosingCA = itemInfo.ClosingCA;
                                l.ClosingTB = itemInfo.ClosingTB;
                                l.ClosingRate = itemInfo.ClosingRate;
                            });
                            // As on the main side, newLinkedItems[0] is always the existing linked
                            // item, and any history or journals already held on it stay with it.
                            newLinkedItems.Add(linkedItem);
                        }
                        else
                        {
                            int j = linkedNewSequence++;
                            // A later linked part copies factor, annexure, line number and
                            // reference from the calculation line of the split part it is linked
                            // to. If a LinkedID is not a key in itemLinkMapping, the lookup
                            // throws.
                            var linkedDTCItem = newItems.FilterItem(itemLinkMapping[itemInfo.LinkedID.Value]);
                            var originalCalcItem = calcItems.FilterItem(linkedDTCItem.CalculationItemID);
                            var newCalcItem = db.CalculationItem.Create();
                            LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem, t =>
                            {
                                t.CalculationGroupID = linkedItemCalcGroup.CalculationGroupID;
                                t.Sequence = j;
                                t.Factor = originalCalcItem.Factor;
                                t.IsEditable = originalCalcItem.IsEditable;
                                t.AnnexureID = originalCalcItem.AnnexureID;
                                t.LineItemNumberId = originalCalcItem.LineItemNumberId;
                                t.FrisRef = originalCalcItem.FrisRef;
                                t.Label = itemInfo.Label ?? originalCalcItem.Label;
                            });
                            var newDTCItem = db.DTCItem.Create();
                            LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID, lockInfo.UserID, newDTCItem, t =>
                            {
                                t.CalculationItemID = newCalcItem.CalculationItemID;
                                t.OpeningCA = itemInfo.OpeningCA;
                                t.OpeningTB = itemInfo.OpeningTB;
                                t.OpeningRate = itemInfo.OpeningRate;
                                t.ClosingCA = itemInfo.ClosingCA;
                                t.ClosingTB = itemInfo.ClosingTB;
                                t.ClosingRate = itemInfo.ClosingRate;
                            });
                            newLinkedItems.Add(newDTCItem);
                        }
                    }
                }
                // We have to save our new calc and DTC items because of IDs being assigned to them by db generator
                await db.SaveChangesAsync();
                var originalDTCHistoryForItem = dtcHistory.FilterByDTCItem(item.DTCItemID);
                // If the split item has no history for this calculation, no history records are
                // made for the new parts.
                if (originalDTCHistoryForItem.Any())
                {
                    // Recompute DTC History ratios for new items
                    foreach (var historyRecord in originalDTCHistoryForItem)
                    {
                        var savedHistory = InitHelper.CopyFrom(new RenveFen.Data.DTCHistory(), historyRecord);
                        // Only PYA, REV, CTD, CTS and CTA records are split. Records with any
                        // other operation are left unchanged on the original item and get no
                        // copies for the new parts.
                        switch (historyRecord.Operation)
                        {
                            case "PYA":
                            case "REV":
                            case "CTD":
                            case "CTS":
                                for (int j = 0; j < newItems.Count; ++j)
                                {
                                    var thisItem = newItems[j];
                                    decimal ratio = default;
                                    var origOpening = GetDT(thisItem.OpeningCA, thisItem.OpeningTB, thisItem.OpeningRate);
                                    var origClosing = GetDT(thisItem.ClosingCA, thisItem.ClosingTB, thisItem.ClosingRate);
                                    // Opening DT == Closing DT, no difference adjustment, simple proportion
                                    if (origOpening == origClosing)
                                    {
                                        var sumClosingPropPart = GetDT(itemOrig.ClosingCA, itemOrig.ClosingTB, itemOrig.ClosingRate);
                                        // The ratios of the parts do not have to add up to 1 when
                                        // the parts mix the two branches.
                                        ratio = sumClosingPropPart == decimal.Zero ? decimal.Zero : origClosing / sumClosingPropPart;
                                    }
                                    else
                                    {
                                        var origDTDiff = origClosing - origOpening;
                                        var sumChangeInDif =
                                            GetDT(itemOrig.ClosingCA, itemOrig.ClosingTB, itemOrig.ClosingRate) -
                                            GetDT(itemOrig.OpeningCA, itemOrig.OpeningTB, itemOrig.OpeningRate);
                                        ratio = sumChangeInDif == decimal.Zero ? decimal.Zero : origDTDiff / sumChangeInDif;
                                    }
                                    // Original item, history record is existing
                                    if (j == 0)
                                    {
                                        InitHelper.ProxyWithCopyBack(historyRecord, h => h, h =>
                                        {
                                            h.OperationRatio = ratio;
                                        });
                                        continue;
                                    }
                                    // New item, new record
                                    var newHistory = db.DTCHistory.Create();
                                    LogLogic.LogChange(db.TransactionID, newHistory.DTCHistoryID, lockInfo.UserID, newHistory, t =>
                                    {
                                        t.DTCItemID = thisItem.DTCItemID;
                                        t.OperationRatio = ratio;
                                        t.Operation = historyRecord.Operation;
                                        t.CalculationID = historyRecord.CalculationID;
                                        t.CalculationItemID = thisItem.CalculationItemID;
                                        t.OpeningDeferredTax = savedHistory.OpeningDeferredTax;
                                        t.MovementAmount = savedHistory.MovementAmount;
                                        t.ClosingDeferredTax = savedHistory.ClosingDeferredTax;
                                        t.MovementNature = savedHistory.MovementNature;
                                        t.Nature = savedHistory.Nature;
                                        t.RecCapChange = savedHistory.RecCapChange;
                                        t.Rate = savedHistory.Rate;
                                        t.ClosingRate = savedHistory.ClosingRate;
                                        t.TaxableValue = savedHistory.TaxableValue;
                                        t.ClosingDeductibleAmount = savedHistory.ClosingDeductibleAmount;
                                        t.ClosingTemporaryDifference = savedHistory.ClosingTemporaryDifference;
                                        t.OpenTemporaryDifference = savedHistory.OpenTemporaryDifference;
                                        t.OpeningDeductible = savedHistory.OpeningDeductible;
                                        t.MovementDifference = savedHistory.MovementDifference;
                                    });
                                }
                                break;
                            // For CTA, the original record is left as it is for the first part.
                            // Each other part gets a copy with the same ratio and amounts, but its
                            // opening, taxable and temporary-difference values are zero. This
                            // copy, unlike the others, does not set CalculationItemID.
                            case "CTA":
                                for (int j = 0; j < newItems.Count; ++j)
                                {
                                    var thisItem = newItems[j];
                                    if (j != 0)
                                    {
                                        var newHistory = db.DTCHistory.Create();
                                        LogLogic.LogChange(db.TransactionID, newHistory.DTCHistoryID, lockInfo.UserID, newHistory, t =>
                                        {
                                            t.DTCItemID = thisItem.DTCItemID;
                                            t.OperationRatio = historyRecord.OperationRatio;
                                            t.Operation = historyRecord.Operation;
                                            t.CalculationID = historyRecord.CalculationID;
                                            t.OpeningDeferredTax = decimal.Zero;
                                            t.MovementAmount = historyRecord.MovementAmount;
                                            t.ClosingDeferredTax = historyRecord.ClosingDeferredTax;
                                            t.MovementNature = historyRecord.MovementNature;
                                            t.Nature = historyRecord.Nature;
                                            t.RecCapChange = historyRecord.RecCapChange;
                                            t.Rate = historyRecord.Rate;
                                            t.ClosingRate = historyRecord.ClosingRate;
                                            t.TaxableValue = decimal.Zero;
                                            t.ClosingDeductibleAmount = historyRecord.ClosingDeductibleAmount;
                                            t.ClosingTemporaryDifference = decimal.Zero;
                                            t.OpenTemporaryDifference = decimal.Zero;
                                            t.OpeningDeductible = decimal.Zero;
                                            t.MovementDifference = decimal.Zero;
                                        });
                                    }
                                }
                                break;
                        }
                    }
                }
                // Check if linked item needs split handling
                if (linkedItemOrigExists)
                {
                    // The linked item's history is split in the same way. The ratios are measured
                    // against linkedItemOrig, the linked item's values from before the split.
                    var originalLinkedDTCHistoryForItem = dtcHistory.FilterByDTCItem(linkedItem.DTCItemID);
                    if (originalLinkedDTCHistoryForItem.Any())
                    {
                        // Recompute DTC History ratios for new items
                        foreach (var historyRecord in originalLinkedDTCHistoryForItem)
                        {
                            var savedHistory = InitHelper.CopyFrom(new RenveFen.Data.DTCHistory(), historyRecord);
                            switch (historyRecord.Operation)
                            {
                                case "PYA":
                                case "REV":
                                case "CTD":
                                case "CTS":
                                    for (int j = 0; j < newLinkedItems.Count; ++j)
                                    {
                                        var thisItem = newLinkedItems[j];
                                        decimal ratio = default;
                                        var origOpening = GetDT(thisItem.OpeningCA, thisItem.OpeningTB, thisItem.OpeningRate);
                                        var origClosing = GetDT(thisItem.ClosingCA, thisItem.ClosingTB, thisItem.ClosingRate);
                                        // Opening DT == Closing DT, no difference adjustment, simple proportion
                                        if (origOpening == origClosing)
                                        {
                                            var sumClosingPropPart = GetDT(linkedItemOrig.ClosingCA, linkedItemOrig.ClosingTB, linkedItemOrig.ClosingRate);
                                            ratio = sumClosingPropPart == decimal.Zero ? decimal.Zero : origClosing / sumClosingPropPart;
                                        }
                                        else
                                        {
                                            var origDTDiff = origClosing - origOpening;
                                            var sumChangeInDif =
                                                GetDT(linkedItemOrig.ClosingCA, linkedItemOrig.ClosingTB, linkedItemOrig.ClosingRate) -
                                                GetDT(linkedItemOrig.OpeningCA, linkedItemOrig.OpeningTB, linkedItemOrig.OpeningRate);
                                            ratio = sumChangeInDif == decimal.Zero ? decimal.Zero : origDTDiff / sumChangeInDif;
                                        }
                                        // Original item, history record is existing
                                        if (j == 0)
                                        {
                                            InitHelper.ProxyWithCopyBack(historyRecord, h => h, h =>
                                            {
                                                h.OperationRatio = ratio;
                                            });
                                            continue;
                                        }
                                        // New item, new record
                                        var newHistory = db.DTCHistory.Create();
                                        LogLogic.LogChange(db.TransactionID, newHistory.DTCHistoryID, lockInfo.UserID, newHistory, t =>
                                        {
                                            t.DTCItemID = thisItem.DTCItemID;
                                            t.OperationRatio = ratio;
                                            t.Operation = historyRecord.Operation;
                                            t.CalculationID = historyRecord.CalculationID;
                                            t.CalculationItemID = thisItem.CalculationItemID;
                                            t.OpeningDeferredTax = savedHistory.OpeningDeferredTax;
                                            t.MovementAmount = savedHistory.MovementAmount;
                                            t.ClosingDeferredTax = savedHistory.ClosingDeferredTax;
                                            t.MovementNature = savedHistory.MovementNature;
                                            t.Nature = savedHistory.Nature;
                                            t.RecCapChange = savedHistory.RecCapChange;
                                            t.Rate = savedHistory.Rate;
                                            t.ClosingRate = savedHistory.ClosingRate;
                                            t.TaxableValue = savedHistory.TaxableValue;
                                            t.ClosingDeductibleAmount = savedHistory.ClosingDeductibleAmount;
                                            t.ClosingTemporaryDifference = savedHistory.ClosingTemporaryDifference;
                                            t.OpenTemporaryDifference = savedHistory.OpenTemporaryDifference;
                                            t.OpeningDeductible = savedHistory.OpeningDeductible;
                                            t.MovementDifference = savedHistory.MovementDifference;
                                        });
                                    }
                                    break;
                                case "CTA":
                                    for (int j = 0; j < newLinkedItems.Count; ++j)
                                    {
                                        var thisItem = newLinkedItems[j];
                                        if (j != 0)
                                        {
                                            var newHistory = db.DTCHistory.Create();
                                            LogLogic.LogChange(db.TransactionID, newHistory.DTCHistoryID, lockInfo.UserID, newHistory, t =>
                                            {
                                                t.DTCItemID = thisItem.DTCItemID;
                                                t.OperationRatio = historyRecord.OperationRatio;
                                                t.Operation = historyRecord.Operation;
                                                t.CalculationID = historyRecord.CalculationID;
                                                t.OpeningDeferredTax = decimal.Zero;
                                                t.MovementAmount = historyRecord.MovementAmount;
                                                t.ClosingDeferredTax = historyRecord.ClosingDeferredTax;
                                                t.MovementNature = historyRecord.MovementNature;
                                                t.Nature = historyRecord.Nature;
                                                t.RecCapChange = historyRecord.RecCapChange;
                                                t.Rate = historyRecord.Rate;
                                                t.ClosingRate = historyRecord.ClosingRate;
                                                t.TaxableValue = decimal.Zero;
                                                t.ClosingDeductibleAmount = historyRecord.ClosingDeductibleAmount;
                                                t.ClosingTemporaryDifference = decimal.Zero;
                                                t.OpenTemporaryDifference = decimal.Zero;
                                                t.OpeningDeductible = decimal.Zero;
                                                t.MovementDifference = decimal.Zero;
                                            });
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                var thisJournals = RenveFen.Framework.Model.EnumerableFilter.FilterByCalculationItem(taxJItems, itemCalcItem.CalculationItemID);
                foreach (var journal in thisJournals)
                {
                    var thisCJ = RenveFen.Framework.Model.EnumerableFilter.FilterItem(jnlCompanyJournals, journal.CompanyJournalID);
                    // Only journals whose company journal code matches REGEX_OLDJN are
                    // redistributed. All others stay on the calculation line as they are.
                    if (CalculationLogic.REGEX_OLDJN.IsMatch(thisCJ.Code))
                    {
                        // The amounts are read before any changes, because the first part
                        // overwrites the journal in place and every later part scales from these
                        // original values.
                        var drValue = journal.DRValue;
                        var ytdDRValue = journal.YearToDateDRValue;
                        // Close existing journal
                        var cjCode = thisCJ.Code.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        // Journals with an Adj_, Reval_ or JN_04 prefix, or those tied to a
                        // different tax period, are not split. Their amounts are zeroed, they are
                        // renamed, and no journals are created for the other parts.
                        if (cjCode.StartsWith("Adj_", StringComparison.Ordinal) || cjCode.StartsWith("Reval_", StringComparison.Ordinal) || cjCode.StartsWith("JN_04", StringComparison.Ordinal) || (journal.TaxPeriodID.HasValue && journal.TaxPeriodID != period.TaxPeriodID))
                        {
                            InitHelper.ProxyWithCopyBack(journal, t => t, t =>
                            {
                                t.DRValue = decimal.Zero;
                                t.YearToDateDRValue = decimal.Zero;
                            });
                            // The existing journal still points at the old calculation line, but
                            // its code now carries item.CalculationItemID, which is the first
                            // part's new line.
                            var journalCode = $"{cjCode}-({item.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                            InitHelper.ProxyWithCopyBack(thisCJ, j => j, j =>
                            {
                                j.Code = journalCode;
                            });
                            // Once a journal has been closed, the loop skips straight to the next
                            // journal, so the split below never runs for it.
                            continue;
                        }
                        // Create new journal
                        for (int i = 0; i < newItems.Count; ++i)
                        {
                            var thisItem = newItems[i];
                            decimal ratio = default;
                            var origOpening = GetDT(thisItem.OpeningCA, thisItem.OpeningTB, thisItem.OpeningRate);
                            var origClosing = GetDT(thisItem.ClosingCA, thisItem.ClosingTB, thisItem.ClosingRate);
                            // Opening DT == Closing DT, no difference adjustment, simple proportion
                            if (origOpening == origClosing)
                            {
                                var sumClosingPropPart = GetDT(itemOrig.ClosingCA, itemOrig.ClosingTB, itemOrig.ClosingRate);
                                ratio = sumClosingPropPart == decimal.Zero ? decimal.Zero : origClosing / sumClosingPropPart;
                            }
                            else
                            {
                                var origDTDiff = origClosing - origOpening;
                                var sumChangeInDif =
                                    GetDT(itemOrig.ClosingCA, itemOrig.ClosingTB, itemOrig.ClosingRate) -
                                    GetDT(itemOrig.OpeningCA, itemOrig.OpeningTB, itemOrig.OpeningRate);
                                ratio = sumChangeInDif == decimal.Zero ? decimal.Zero : origDTDiff / sumChangeInDif;
                            }
                            // First journal, update existing
                            if (i == 0)
                            {
                                InitHelper.ProxyWithCopyBack(journal, j => j, j =>
                                {
                                    j.DRValue = ratio * drValue;
                                    j.YearToDateDRValue = ratio * ytdDRValue;
                                });
                                var journalCode = $"{cjCode}-({item.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                                InitHelper.ProxyWithCopyBack(thisCJ, j => j, j =>
                                {
                                    j.Code = journalCode;
                                });
                                continue;
                            }
                            // New journal
                            if (drValue != decimal.Zero || ytdDRValue != decimal.Zero)
                            {
                                var JN_Group = db.CompanyJournal.Create();
                                // Codes made within the same second share the timestamp. They
                                // differ only by the calculation line ID in brackets.
                                var journalCode = $"{cjCode}-({thisItem.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                                LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, t =>
                                {
                                    t.Code = journalCode;
                                    // The currency code, the rates and the zeroed local, non-local
                                    // and US values are fixed for every journal created by the
                                    // split. Only DRValue and YearToDateDRValue carry the split
                                    // amounts.
                                    t.TaxJournalCurrencyCode = new byte[] { 36 };
                                    t.DRRate = 5;
                                    t.DRValue = ratio * drValue;
                                    t.Rate = 1;
                                    t.ShowOnTF = true;
                                    // Convert.ToInt32 throws OverflowException if the header or
                                    // period ID is beyond the range of int.
                                    t.TaxJournalHeaderID = Convert.ToInt32(taxJHeader.TaxJournalHeaderID);
                                    t.TaxPeriodID = Convert.ToInt32(period.TaxPeriodID);
                                    t.TYDRValue = decimal.Zero;
                                    t.TYLocalValue = decimal.Zero;
                                    t.TYNonLocalValue = decimal.Zero;
                                    t.USDRate = 1;
                                    t.USRate = decimal.Zero;
                                    t.USValue = decimal.Zero;
                                    t.YearToDateDRValue = ratio * ytdDRValue;
                                    t.YearToDateLocalValue = decimal.Zero;
                                    t.YearToDateNonLocalValue = decimal.Zero;
                                });
                                var savedJournal = db.TaxJournalItem.Create();
                                LogLogic.LogChange(db.TransactionID, savedJournal.TaxJournalItemID, lockInfo.UserID, savedJournal, t =>
                                {
                                    t.AssociateCompanyID = journal.AssociateCompanyID;
                                    t.CalculationGroupItemID = journal.CalculationGroupItemID;
                                    t.CalculationItemID = thisItem.CalculationItemID;
                                    t.CompanyCurrencyCode = journal.CompanyCurrencyCode;
                                    t.CompanyJournalID = JN_Group.CompanyJournalID;
                                    t.CurrencyRecord = journal.CurrencyRecord;
                                    t.Description = journal.Description;
                                    // The journal item takes its amounts from the company journal
                                    // made just above, so the two always hold the same scaled
                                    // values.
                                    t.DRValue = JN_Group.DRValue;
                                    t.DTCItemID = thisItem.DTCItemID;
                                    t.JournalCurrencyCode = journal.JournalCurrencyCode;
                                    // ParentDJNItemID links each new journal item back to the
                                    // journal it was split from.
                                    t.ParentDJNItemID = journal.TaxJournalItemID;
                                    t.TaxJournalHeaderID = taxJHeader.TaxJournalHeaderID;
                                    t.YTDDRValue = JN_Group.YearToDateDRValue;
                                });
                            }
                        }
                    }
                }
                if (linkedItemOrigExists)
                {
                    // The linked line's journals go through the same close-or-split rules. Their
                    // ratios are measured against linkedItemOrig, and the codes carry the linked
                    // calculation line IDs.
                    var thisJournals2 = RenveFen.Framework.Model.EnumerableFilter.FilterByCalculationItem(taxJItems, linkedItemCalcItem.CalculationItemID);
                    foreach (var journal in thisJournals2)
                    {
                        var thisCJ = RenveFen.Framework.Model.EnumerableFilter.FilterItem(jnlCompanyJournals, journal.CompanyJournalID);
                        if (CalculationLogic.REGEX_OLDJN.IsMatch(thisCJ.Code))
                        {
                            var drValue = journal.DRValue;
                            var ytdDRValue = journal.YearToDateDRValue;
                            // Close existing journal
                            var cjCode = thisCJ.Code.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (cjCode.StartsWith("Adj_", StringComparison.Ordinal) || cjCode.StartsWith("Reval_", StringComparison.Ordinal) || cjCode.StartsWith("JN_04", StringComparison.Ordinal) || (journal.TaxPeriodID.HasValue && journal.TaxPeriodID != period.TaxPeriodID))
                            {
                                InitHelper.ProxyWithCopyBack(journal, t => t, t =>
                                {
                                    t.DRValue = decimal.Zero;
                                    t.YearToDateDRValue = decimal.Zero;
                                });
                                var journalCode = $"{cjCode}-({linkedItem.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                                InitHelper.ProxyWithCopyBack(thisCJ, j => j, j =>
                                {
                                    j.Code = journalCode;
                                });
                                continue;
                            }
                            // Create new journal
                            for (int i = 0; i < newLinkedItems.Count; ++i)
                            {
                                var thisItem = newLinkedItems[i];
                                decimal ratio = default;
                                var origOpening = GetDT(thisItem.OpeningCA, thisItem.OpeningTB, thisItem.OpeningRate);
                                var origClosing = GetDT(thisItem.ClosingCA, thisItem.ClosingTB, thisItem.ClosingRate);
                                // Opening DT == Closing DT, no difference adjustment, simple proportion
                                if (origOpening == origClosing)
                                {
                                    var sumClosingPropPart = GetDT(linkedItemOrig.ClosingCA, linkedItemOrig.ClosingTB, linkedItemOrig.ClosingRate);
                                    ratio = sumClosingPropPart == decimal.Zero ? decimal.Zero : origClosing / sumClosingPropPart;
                                }
                                else
                                {
                                    var origDTDiff = origClosing - origOpening;
                                    var sumChangeInDif =
                                        GetDT(linkedItemOrig.ClosingCA, linkedItemOrig.ClosingTB, linkedItemOrig.ClosingRate) -
                                        GetDT(linkedItemOrig.OpeningCA, linkedItemOrig.OpeningTB, linkedItemOrig.OpeningRate);
                                    ratio = sumChangeInDif == decimal.Zero ? decimal.Zero : origDTDiff / sumChangeInDif;
                                }
                                // First journal, update existing
                                if (i == 0)
                                {
                                    InitHelper.ProxyWithCopyBack(journal, j => j, j =>
                                    {
                                        j.DRValue = ratio * drValue;
                                        j.YearToDateDRValue = ratio * ytdDRValue;
                                    });
                                    var journalCode = $"{cjCode}-({linkedItem.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                                    InitHelper.ProxyWithCopyBack(thisCJ, j => j, j =>
                                    {
                                        j.Code = journalCode;
                                    });
                                    continue;
                                }
                                // New journal
                                if (drValue != decimal.Zero || ytdDRValue != decimal.Zero)
                                {
                                    var JN_Group = db.CompanyJournal.Create();
                                    var journalCode = $"{cjCode}-({thisItem.CalculationItemID})-{DateTime.Now:yyMMddHHmmss}";
                                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, t =>
                                    {
                                        t.Code = journalCode;
                                        t.TaxJournalCurrencyCode = new byte[] { 36 };
                                        t.DRRate = 5;
                                        t.DRValue = ratio * drValue;
                                        t.Rate = 1;
                                        t.ShowOnTF = true;
                                        t.TaxJournalHeaderID = Convert.ToInt32(taxJHeader.TaxJournalHeaderID);
                                        t.TaxPeriodID = Convert.ToInt32(period.TaxPeriodID);
                                        t.TYDRValue = decimal.Zero;
                                        t.TYLocalValue = decimal.Zero;
                                        t.TYNonLocalValue = decimal.Zero;
                                        t.USDRate = 1;
                                        t.USRate = decimal.Zero;
                                        t.USValue = decimal.Zero;
                                        t.YearToDateDRValue = ratio * ytdDRValue;
                                        t.YearToDateLocalValue = decimal.Zero;
                                        t.YearToDateNonLocalValue = decimal.Zero;
                                    });
                                    var savedJournal = db.TaxJournalItem.Create();
                                    LogLogic.LogChange(db.TransactionID, savedJournal.TaxJournalItemID, lockInfo.UserID, savedJournal, t =>
                                    {
                                        t.AssociateCompanyID = journal.AssociateCompanyID;
                                        t.CalculationGroupItemID = journal.CalculationGroupItemID;
                                        t.CalculationItemID = thisItem.CalculationItemID;
                                        t.CompanyCurrencyCode = journal.CompanyCurrencyCode;
                                        t.CompanyJournalID = JN_Group.CompanyJournalID;
                                        t.CurrencyRecord = journal.CurrencyRecord;
                                        t.Description = journal.Description;
                                        t.DRValue = JN_Group.DRValue;
                                        t.DTCItemID = thisItem.DTCItemID;
                                        t.JournalCurrencyCode = journal.JournalCurrencyCode;
                                        t.ParentDJNItemID = journal.TaxJournalItemID;
                                        t.TaxJournalHeaderID = taxJHeader.TaxJournalHeaderID;
                                        t.YTDDRValue = JN_Group.YearToDateDRValue;
                                    });
                                }
                            }
                        }
                    }
                }
                // Everything is saved before recalculation, because the recalculation reads the
                // new lines, history and journals from the database.
                await db.SaveChangesAsync();
                // The recalculation order is first the split item's DTC journal, then the whole
                // calculation's deferred tax, then the period's journals, so each step reads
                // results written by the step before it.
                await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHdr.TaxPeriodId, lockInfo);
            }
            finally
            {
                // The screen lock is removed only for one-off locks, on success and on failure
                // alike. Any other lock stays with the caller after this method returns.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
#endif
    }
}
