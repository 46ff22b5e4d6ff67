using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        //using database, not local, because this will be in a query
        internal static async Task<bool> DTIsMismatch(IRenveFenDbContext db, int trYearID)
        {
            // Any mapping whose two percentage fields differ counts as a mismatch; a year with no
            // current-tax items or no mappings yields false.
            var mismatch = await db.TRCTCItem.Where(x => x.TRYearID == trYearID).SelectMany(x => x.TRDTCMapping).AnyAsync(x => x.Percentages1 != x.Percentages2);
            return mismatch;
        }

        internal static bool AllDTMapped(IRenveFenDbContext db, int trYearID, bool consolidation)
        {
            var ctitems = FetchHelper.SelectTRCTCItemsForDTCMappingByTaxReturn(db, trYearID);
            // A year with no current-tax items to map counts as fully mapped, even when no
            // mappings exist.
            if (ctitems.Count == 0) return true;
            var items = DatabaseSelector.SelectTRDTCMappings(db, trYearID);
            // Items exist but nothing is mapped, so at least one item is unmapped.
            if (items.Count == 0) return false;

            foreach (var mappedItem in items)
            {
                foreach (var ctItem in ctitems)
                {
                    // Each mapping strikes off at most one matching current-tax item, so several
                    // mappings to the same item still leave only that one item removed.
                    if (ctItem.TRCTCItemID == mappedItem.TRCTCItemID)
                    {
                        // Removing from the list being scanned is allowed only because the inner
                        // loop breaks straight after; without the break the enumeration would
                        // throw on the next step.
                        ctitems.Remove(ctItem);
                        break;
                    }
                }
            }
            // True only when every current-tax item was matched by some mapping; the consolidation
            // flag has no effect on the result.
            return ctitems.Count <= 0;
        }

        /// <summary>
        /// Sums the current-tax values mapped to one deferred-tax item. With special income, an
        /// item that has a calculation item contributes its level total instead of its own value;
        /// e.g. own value 10 with level total 40 adds 40.
        /// </summary>
        private static decimal GetDTMappedTotal(long trDTCItemID, IEnumerable<TRDTCMapping> mappedItems, IEnumerable<TRCTCItem> ctItems, bool specialIncome)
        {
            var value = 0m;
            var mappings = mappedItems.FilterByTRDTCItem(trDTCItemID);
            foreach (var mapping in mappings)
            {
                var ctitem = ctItems.FilterItem(mapping.TRCTCItemID);
                if (!ctitem.CalculationItemID.HasValue)
                {
                    value += ctitem.NewCalculationValue;
                }
                else
                {
                    if (specialIncome)
                    {
                        value += ctItems.FilterItemLevelTotal(ctitem.CalculationGroupID, ctitem.CalculationItemID);
                    }
                    else
                    {
                        value += ctitem.NewCalculationValue;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Same rule as the non-FC total, but summing the foreign-currency values and level totals.
        /// </summary>
        private static decimal GetDTFCMappedTotal(long trDTCItemID, IEnumerable<TRDTCMapping> mappedItems, IEnumerable<TRCTCItem> ctItems, bool specialIncome)
        {
            var value = 0m;
            var mappings = mappedItems.FilterByTRDTCItem(trDTCItemID);
            foreach (var mapping in mappings)
            {
                var ctitem = ctItems.FilterItem(mapping.TRCTCItemID);
                if (!ctitem.CalculationItemID.HasValue)
                {
                    value += ctitem.NewFCCalculationValue;
                }
                else
                {
                    if (specialIncome)
                    {
                        value += ctItems.FilterItemLevelFCTotal(ctitem.CalculationGroupID, ctitem.CalculationItemID);
                    }
                    else
                    {
                        value += ctitem.NewFCCalculationValue;
                    }
                }
            }
            return value;
        }

#if OTHER_VERSION // the copy built is TRDTCLogic.AddMappingAndBarGrids.cs; this one calls GetDTCItem(row, db), which exists nowhere
        public static async Task AddMapping(IRenveFenDbContext db, int trYearID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            // Only the second part of the decoded tag selects the branch; any other tag adds no
            // mapping.
            var tag = SelectHelper.DecodeTag(itemType).Item2;
            switch (tag)
            {
                case "CA":
                    //just need to create a map, no source items
                    var mapCA = AddDTMappingPassthrough(db, trYearID, await GetDTCItem(row, db), itemID, lockInfo);
                    break;
                case "CTA":
                case "FCCTA":
                    var mapCTA = AddDTMappingPassthrough(db, trYearID, await GetDTCItem(row, db), itemID, lockInfo);
                    break;
            }
        }
#endif

        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, TRDTCItem trDTItem, int decimalPlaces, string itemType, decimal value, LockInfo lockInfo)
        {
            // An item with no creating user is left untouched and reported as not updated.
            if (trDTItem.CreatedByUserID == 0)
            {
                return false;
            }
            var tag = SelectHelper.DecodeTag(itemType).Item2;
            var defaultJournal = trDTItem.DefaultJournal;
            // Used as the journal only for the non-FC branches; the FC branch passes an empty
            // journal.
            if (string.IsNullOrEmpty(defaultJournal)) defaultJournal = "Deferred tax income statement";

            switch (tag)
            {
                case "CCA":
                    //closing CA
                    UpdateItemPassthrough(db, trDTItem, false, value, trDTItem.ClosingTB,
                        defaultJournal, decimalPlaces, lockInfo);
                    break;
                case "CTB":
                    //calculated value
                    UpdateItemPassthrough(db, trDTItem, false, trDTItem.ClosingCA, value,
                        defaultJournal, decimalPlaces, lockInfo);
                    break;
                case "FCCCA":
                    //closing CA (FC)
                    UpdateItemPassthrough(db, trDTItem, true, value, 0, string.Empty, decimalPlaces, lockInfo);
                    break;
            }

            // True even when the tag matched no case and nothing was written.
            return true;
        }

#if OTHER_VERSION // the copy built is TRDTCLogic.DeleteItemsAndAdjustments.cs (this one has an empty body)
        public static async Task DoAdjustment(IRenveFenDbContext db, int trYearID, long itemID, bool isFC, decimal openingCA, decimal openingTB,
            string adjCRJournal, string dtCRJournal, DTCOBAdjustType adjustmentType, LockInfo lockInfo)
        {
        }
#endif

        public static TRDTCMapping AddDTMappingPassthrough(IRenveFenDbContext db, int trYearID, long trDTItemID, long trCTItemID, LockInfo lockInfo)
        {
            var map = db.TRDTCMapping.Create();
            db.TRDTCMapping.Add(map);
            // Fields are set through the change log so the new mapping's initial values are
            // recorded in history.
            LogLogic.LogChange(db.TransactionID, map.TRDTCMappingID, lockInfo.UserID, map, item =>
            {
                item.TRDTCItemID = trDTItemID;
                item.TRCTCItemID = trCTItemID;
                // Both percentages start equal, so a fresh mapping never raises the mismatch
                // check.
                item.Percentages1 = 100; //default for mapping
                item.Percentages2 = 100;
            });

            return map;
        }

#if OTHER_VERSION // the copy built is TRDTCLogic.MapAndMoveItems.cs (same loop, taken under the screen lock)
        public static async Task MapItems(IRenveFenDbContext db, int trYearID, long trDTItemID, List<MapInfo> trCTItems, LockInfo lockInfo)
        {
            foreach (var ctItem in trCTItems)
            {
                // A missing ID becomes 0, creating a mapping to current-tax item 0.
                var map = AddDTMappingPassthrough(db, trYearID, trDTItemID, ctItem.ID, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // the copy that fits the model is TRDTCLogic.SwapNonMonetaryAndUnmap.cs (MapInfo carries no TRCTCItem)
        public static async Task UnmapItems(IRenveFenDbContext db, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            foreach (var mapItem in mapItems)
            {
                // The deferred-tax item is taken from the first mapping, so only one mapping per
                // entry is removed; an entry with no mappings throws here.
                var trDTItemID = mapItem.TRCTCItem.TRDTCMappings.FirstOrDefault().TRDTCItemID;
                db.TRDTCMapping.Remove(mapItem.TRCTCItem.TRDTCMappings.FirstOrDefault(x => x.TRDTCItemID == trDTItemID));
            }
        }
#endif

        private static void AddDTOperation(IRenveFenDbContext db, long trDTCItemID, int sequence, string operation, string journal, decimal? fromTD, decimal? toTD, decimal? fromRate, decimal? toRate, LockInfo lockInfo)
        {
            var hist = db.TRDTCHistory.Create();
            db.TRDTCHistory.Add(hist);
            LogLogic.LogChange(db.TransactionID, hist.TRDTCHistoryID, lockInfo.UserID, hist, item =>
            {
                item.TRDTCItemID = trDTCItemID;
                item.Sequence = sequence;
                item.Operation = operation;
                item.Journal = journal;
                item.FromTD = fromTD;
                item.ToTD = toTD;
                item.FromRate = fromRate;
                item.ToRate = toRate;
            });
        }

#if OTHER_VERSION // the copy that fits the model is TRDTCLogic.UpdateItem.cs (this one reads XmlDataGridMultiplePaste.FieldName/CellID/Difference, DoAdjustmentCore, Constant that exist nowhere)
        public static async Task UpdateItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var item in cellValues)
            {
                switch (item.FieldName)
                {
                    case "CAClosingF":
                        {
                            var trData = await db.TRDTCItem.Include(x => x.TaxReturn.TaxPayerYear.Year)
                                .Where(t => t.TRDTCItemID == item.CellID).FirstOrDefaultAsync().ConfigureAwait(false);
                            if (trData != null)
                            {
                                // The difference between the pasted value and the current closing
                                // carrying amount is stored back on the cell; CellValue must parse
                                // as a decimal or this throws.
                                item.Difference = Decimal.Subtract(Decimal.Parse(item.CellValue), trData.ClosingCA).ToString();//convert to numerical

                                // Opening carrying amount and tax base are passed as the
                                // adjustment base for the non-FC case.
                                await DoAdjustmentCore(db, trData.TRYearID, item.CellID, false,
                                    trData.OpeningCA, trData.OpeningTB, Constant.DefaultCRCAJournal,
                                    trData.DefaultJournal, DTCOBAdjustType.Both, lockInfo).ConfigureAwait(false);
                            }
                            break;
                        }
                    case "CAClosingFC":
                        {
                            var trData = await db.TRDTCItem.Include(x => x.TaxReturn.TaxPayerYear.Year)
                                .Where(t => t.TRDTCItemID == item.CellID).FirstOrDefaultAsync().ConfigureAwait(false);
                            if (trData != null)
                            {
                                item.Difference = Decimal.Subtract(Decimal.Parse(item.CellValue), trData.ClosingFCCA).ToString();//convert to numerical

                                // FC adjustments pass zero opening values.
                                await DoAdjustmentCore(db, trData.TRYearID, item.CellID, true, 0, 0,
                                    Constant.DefaultCRCAJournal, trData.DefaultJournal,
                                    DTCOBAdjustType.Both, lockInfo).ConfigureAwait(false);
                            }
                            break;
                        }
                    case "TIDeferredTax":
                        {
                            var trData = await db.TRDTCItem.Include(x => x.TaxReturn.TaxPayerYear.Year)
                                .Where(t => t.TRDTCItemID == item.CellID).FirstOrDefaultAsync().ConfigureAwait(false);
                            if (trData != null)
                            {
                                // The difference is measured against the closing tax base, not the
                                // carrying amount.
                                item.Difference = Decimal.Subtract(Decimal.Parse(item.CellValue), trData.ClosingTB).ToString();//convert to numerical

                                // Opening carrying amount and tax base are passed as the
                                // adjustment base, as for a carrying-amount paste.
                                await DoAdjustmentCore(db, trData.TRYearID, item.CellID, false, trData.OpeningCA, trData.OpeningTB,
                                    Constant.DefaultCRCAJournal, trData.DefaultJournal,
                                    DTCOBAdjustType.Both, lockInfo).ConfigureAwait(false);
                            }
                            break;
                        }
                }
            }

        }
#endif

        public static void UpdateItemPassthrough(IRenveFenDbContext db, TRDTCItem item, bool isFC,
            decimal closingCA, decimal closingTB, string crJournal, int decimalPlaces, LockInfo lockInfo)
        {
            LogLogic.LogChange(db.TransactionID, item.TRDTCItemID, lockInfo.UserID, item, dtItem =>
            {
                item.IsFC = isFC;
                // Both closing values are rounded to the return's decimal places before being
                // logged and stored.
                item.ClosingCA = Math.Round(closingCA, decimalPlaces);
                item.ClosingTB = Math.Round(closingTB, decimalPlaces);
                item.CRJournalFromTB = crJournal;
            });
        }
    }
}
