using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Xml.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
#if OTHER_VERSION // the copy built is DISBSLogic.DeleteItems.cs; this one reads DISBSItem.ParentItemID/RowType/Sequence (another model)
        public async static Task DeleteItem(IRenveFenDbContext db, int currentItemId, LockInfo lockInfo)
        {
            var dISBSItem = await db.DISBSItem.FirstOrDefaultAsync(f => f.DISBSItemID == currentItemId);

            //Determine if the next different item is a split so that we can move the
            //Transaction component items to their new parent
            int newCurrentItemId = dISBSItem.DISBSItemID;
            if (dISBSItem.ParentItemID != null)
            {
                newCurrentItemId = (int)dISBSItem.ParentItemID;
            }

            if (dISBSItem.RowType == DISBSType.DISBSItemType.Split.ToString())
            {
                // A split row's children carry its ID in ParentItemID; the first child by Sequence
                // takes over the deleted split's place and becomes top level, so the rest of the
                // group keeps an anchor.
                var nextItem = await db.DISBSItem.Where(w => w.ParentItemID == currentItemId).OrderBy(o => o.Sequence).FirstOrDefaultAsync();

                db.DISBSItem.Remove(dISBSItem);

                if(nextItem != null)
                {
                    // dISBSItem is still readable here because Remove only marks it deleted until
                    // SaveChangesAsync runs.
                    nextItem.Sequence = dISBSItem.Sequence;
                    nextItem.ParentItemID = null;
                    newCurrentItemId = (int)nextItem.DISBSItemID;
                    foreach (var sibling in await db.DISBSItem.Where(w => w.ParentItemID == currentItemId && w.DISBSItemID != newCurrentItemId).ToListAsync())
                    {
                        sibling.ParentItemID = newCurrentItemId;
                    }
                }
            }
            else
            {
                db.DISBSItem.Remove(dISBSItem);
            }

            await db.SaveChangesAsync();

            // After the save, the surviving row is moved up by one, swapping with whichever row
            // holds the sequence just below it. Example: removing sequence 5 promotes a child to
            // 5, which then swaps with the row at 4.
            if (newCurrentItemId != currentItemId)
            {
                await Logic.DISBSLogic.MoveItem(db, newCurrentItemId, -1, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.MoveItemAndViewMapping.cs
        public async static Task MoveItem(IRenveFenDbContext db, int currentItemId, int movementCount, LockInfo lockInfo)
        {
            var currentItem = await db.DISBSItem.Where(w => w.DISBSItemID == currentItemId).FirstAsync();
            int originalSequence = currentItem.Sequence;
            // The lookup is by Sequence within the item's own view; if no row holds the target
            // position the item still moves and a gap or duplicate can follow.
            var currentViewId = currentItem.DISBSViewID;
            var newPos = await db.DISBSItem.Where(w => w.Sequence == originalSequence + movementCount
                                                    && w.DISBSViewID == currentViewId).FirstOrDefaultAsync();
            if (newPos != null)
            {
                // Swapping positions keeps the two rows from sharing a sequence. Example: moving
                // the row at 3 by -1 puts it at 2 and the former row at 2 at 3.
                newPos.Sequence = originalSequence;
            }

            currentItem.Sequence = originalSequence + movementCount;

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.AddMappingAndSplitItem.cs
        public async static Task AddSplitItem(IRenveFenDbContext db, int viewId, string itemTitle, LockInfo lockInfo)
        {
            // New split rows are appended after the highest Sequence in the view; an empty view
            // starts at 1.
            var lastItem = await db.DISBSItem.Where(w => w.DISBSViewID == viewId).OrderByDescending(o => o.Sequence).FirstOrDefaultAsync();
            int nextSequence = 1;
            if (lastItem != null)
            {
                nextSequence = lastItem.Sequence + 1;
            }

            var newItem = db.DISBSItem.Create();
            newItem.DISBSViewID = viewId;
            newItem.RowType = DISBSType.DISBSItemType.Split.ToString();
            newItem.TitleString = itemTitle;
            newItem.Sequence = nextSequence;
            db.DISBSItem.Add(newItem);
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.UpdateSplitItem.cs
        public async static Task UpdateSplitItem(IRenveFenDbContext db, int disbsSplitMappingItemID, string description, LockInfo lockInfo)
        {
            var mappingItem = await db.DISBSSplitMapping.Where(w => w.DISBSSplitMappingItemID == disbsSplitMappingItemID).FirstOrDefaultAsync();
            mappingItem.PredecessorItemDescription = description;
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.DeleteItems.cs
        public async static Task DeleteSplitItem(IRenveFenDbContext db, int taxPeriodID, int splitItemID, LockInfo lockInfo)
        {
            var taxPeriod = await db.TaxPeriod.Where(w => w.TaxPeriodID == taxPeriodID).FirstAsync();
            // Removes every mapping of this split item within the period's DISBS view; other views
            // keep theirs.
            var splitItems = await db.DISBSSplitMapping.Where(w => w.DISBSViewID == taxPeriod.DISBSViewID
                                                                && w.DISBSSplitItemID == splitItemID).ToListAsync();

            foreach(var item in splitItems)
            {
                db.DISBSSplitMapping.Remove(item);
            }
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.MapItems.cs; this one reads DISBSSplitMapping.CTCItemID/DISBSSplitItemID, MapInfo.ItemID/ViewID (another model)
        public async static Task MapSplitItems(IRenveFenDbContext db, int splitItemID, List<MapInfo> icItems, LockInfo lockInfo)
        {
            foreach (var item in icItems)
            {
                // A mapping already present for the same split item, CTC item and view is not
                // added again, so repeated calls leave one row per pair.
                var existing = await db.DISBSSplitMapping.Where(w => w.DISBSSplitItemID == splitItemID
                                                                  && w.CTCItemID == item.ItemID
                                                                  && w.DISBSViewID == item.ViewID).ToListAsync();

                if (existing.Count == 0)
                {
                    var mappingItem = db.DISBSSplitMapping.Create();
                    mappingItem.CTCItemID = item.ItemID;
                    mappingItem.DISBSViewID = item.ViewID;
                    mappingItem.DISBSSplitItemID = splitItemID;
                    db.DISBSSplitMapping.Add(mappingItem);
                }
            }
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.UnmapSplitItemsAndUpdateCell.cs
        public async static Task UnmapSplitItems(IRenveFenDbContext db, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            foreach (var item in mapItems)
            {
                // FirstAsync throws when a requested pair has no mapping; the caller must pass
                // only mapped items. Only the first match per pair is removed.
                var mappingItem = await db.DISBSSplitMapping.Where(w => w.CTCItemID == item.ItemID
                                                                     && w.DISBSViewID == item.ViewID).FirstAsync();
                db.DISBSSplitMapping.Remove(mappingItem);
            }
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.UnmapAndPriorYearMapping.cs
        /// <summary>
        /// Links unmapped DISBS rows to CTC items in passes from strictest to loosest: item name,
        /// then name and title, then name, title and direct flag, then the prior period's mappings.
        /// Each pass saves before the next reloads, so rows matched earlier are excluded from later
        /// passes.
        /// </summary>
        public async static Task TryMapPriorYearItems(IRenveFenDbContext db, int viewId, bool overwrite)
        {
            //First, find and unmap existing prior year mapping from CTC items and DISBS items
            if(overwrite)
            {
                var unmappedItems = await db.CTCItemFlat.Where(w => w.PreviousDISBSItemID != null
                                                                 && w.ViewID == viewId).ToListAsync();

                foreach(var unmapped in unmappedItems)
                {
                    unmapped.PreviousDISBSItemID = null;

                    var disbsItem = await db.DISBSItem.Where(w => w.PreviousCTCItemID == unmapped.ItemID
                                                               && w.DISBSViewID == viewId).FirstOrDefaultAsync();
                    if(disbsItem != null)
                    {
                        disbsItem.PreviousCTCItemID = null;
                    }
                }

                await db.SaveChangesAsync();
            }

            //Get all of the CTC and DISBS items that are not already mapped
            var totalCTCItems = await db.CTCItemFlat.Where(w => w.PreviousDISBSItemID == null
                                                             && w.ViewID == viewId).ToListAsync();

            var totalDISBSItems = await db.DISBSItem.Where(w => w.PreviousCTCItemID == null
                                                             && w.DISBSViewID == viewId).ToListAsync();


            //Start with an exact `ItemName` match on both the CTC and DISBS items
            var exactMatchingUsingItemName = totalDISBSItems.Join(totalCTCItems, s => s.ItemName, i => i.ItemName, (s, i) => new { DISBSItem = s, CTCItem = i });

            foreach (var item in exactMatchingUsingItemName)
            {
                item.DISBSItem.PreviousCTCItemID = item.CTCItem.ItemID;
                item.CTCItem.PreviousDISBSItemID = item.DISBSItem.DISBSItemID;
            }
            await db.SaveChangesAsync();


            //Do the same exact match logic on the `ItemName` and `TitleString`
            var btView = await db.BookToTax.Where(w => w.ViewID == viewId).FirstAsync();

            // Later passes also require the CTC item's book/tax difference type to equal the
            // view's book-to-tax setting.
            totalCTCItems = await db.CTCItemFlat.Where(w => w.BookTaxDifference == btView.DifferenceType
                                                         && w.PreviousDISBSItemID == null
                                                         && w.ViewID == viewId).ToListAsync();

            totalDISBSItems = await db.DISBSItem.Where(w => w.PreviousCTCItemID == null
                                                         && w.DISBSViewID == viewId).ToListAsync();

            foreach(var t in totalDISBSItems)
            {
                // A null title becomes an empty string so that rows without a title can join CTC
                // items whose TitleString is an empty string; null keys never match in Join. This
                // change is tracked and saved with the row.
                t.TitleString = (t.TitleString == null) ? String.Empty : t.TitleString;
            }

            var exactMatchingUsingItemNameAndTitleString = totalDISBSItems.Join(totalCTCItems, s => new { s.ItemName, s.TitleString }
                                                                                             , i => new { i.ItemName, i.TitleString }
                                                                                             , (s, i) => new { DISBSItem = s, CTCItem = i });
            foreach (var item in exactMatchingUsingItemNameAndTitleString)
            {
                item.DISBSItem.PreviousCTCItemID = item.CTCItem.ItemID;
                item.CTCItem.PreviousDISBSItemID = item.DISBSItem.DISBSItemID;
            }
            await db.SaveChangesAsync();

            //Do the same exact match logic using the 'ItemName', 'TitleString', and 'Direct'
            totalCTCItems = await db.CTCItemFlat.Where(w => w.BookTaxDifference == btView.DifferenceType
                                                         && w.PreviousDISBSItemID == null
                                                         && w.Direct == true
                                                         && w.ViewID == viewId).ToListAsync();

            // This loops over the list loaded for the previous pass, so rows linked there are
            // still candidates here.
            foreach (var t in totalDISBSItems)
            {
                t.TitleString = (t.TitleString == null) ? String.Empty : t.TitleString;
                // A null Direct becomes 0 for the join key, and that value is saved on the row
                // too.
                t.Direct = (t.Direct == null) ? 0 : t.Direct;
            }

            var exactMatchingUsingItemNameAndTitleStringAndDirect = totalDISBSItems.Join(totalCTCItems, s => new { s.ItemName, s.TitleString, Direct = (int?)s.Direct }
                                                                                                       , i => new { i.ItemName, i.TitleString, Direct = (int?)(i.Direct == true ? 1 : 0) }
                                                                                                       , (s, i) => new { DISBSItem = s, CTCItem = i });
            foreach (var item in exactMatchingUsingItemNameAndTitleStringAndDirect)
            {
                item.DISBSItem.PreviousCTCItemID = item.CTCItem.ItemID;
                item.CTCItem.PreviousDISBSItemID = item.DISBSItem.DISBSItemID;
            }
            await db.SaveChangesAsync();

            //Match the rest hierarchically
            var tpCurrent = await (from tp in db.TaxPeriod
                                   join dmp in db.DISBSMappingProfile on tp.DISBSMappingProfile.DISBSMappingID equals dmp.DISBSMappingID
                                   where tp.TaxPeriodID == db.TaxPeriod.Where(w => w.DISBSViewID == viewId).Max(m => m.TaxPeriodID)
                                   select tp).FirstAsync();

            // The hierarchical pass runs only for periods not already mapped with CTC items.
            if (!tpCurrent.WasMappedWithCTCItems)
            {
                // The previous period is the first row other than the current one, taken without
                // any ordering or view filter.
                var tpPrevious = await (from tp in db.TaxPeriod
                                        join dmp in db.DISBSMappingProfile on tp.DISBSMappingProfile.DISBSMappingID equals dmp.DISBSMappingID
                                        where tp.TaxPeriodID != db.TaxPeriod.Where(w => w.DISBSViewID == viewId).Max(m => m.TaxPeriodID)
                                        select tp).FirstAsync();

                // Copies the previous period's DISBS-to-CTC mappings onto the DISBS rows as
                // prior-year links; rows already deleted are skipped.
                var disbsCTCItemIDs = db.DISBSMapping.Where(w => w.TaxPeriodID == tpPrevious.TaxPeriodID && w.CTCItemID != null).Select(s => new { DISBSItemID = s.DISBSItemID, CTCItemID = s.CTCItemID.Value }).ToList();

                foreach (var z in disbsCTCItemIDs)
                {
                    var di = db.DISBSItem.Where(w => w.DISBSItemID == z.DISBSItemID).FirstOrDefault();

                    if (di != null)
                    {
                        di.PreviousCTCItemID = z.CTCItemID;
                    }
                }

                var unifiedTBCCollection = (from p in db.Pair
                                        join tbc in db.TBCCollection on p.PairID equals tbc.Header1PairID
                                        where p.TaxPeriodID == db.TaxPeriod.Where(w => w.DISBSViewID == viewId).Max(m => m.TaxPeriodID)
                                        && p.ModuleType == ModuleType.UnifiedTB.ToString()
                                        select tbc).FirstOrDefault();

                var btcCollection = (from p in db.Pair
                                     join tbc in db.TBCCollection on p.PairID equals tbc.Header1PairID
                                     where p.TaxPeriodID == db.TaxPeriod.Where(w => w.DISBSViewID == viewId).Max(m => m.TaxPeriodID)
                                     && p.ModuleType == ModuleType.BookToTaxDisclosures.ToString()
                                     select tbc).FirstOrDefault();

                foreach (var x in disbsCTCItemIDs)
                {
                    // Both collections are used without a null check; an item absent from either
                    // one is skipped.
                    var unifiedItem = unifiedTBCCollection.UnifiedTBCNodes.Where(w => w.TBCItem.ItemID == x.CTCItemID).FirstOrDefault();
                    var btcItem = btcCollection.BookToTaxCollectionNodes.Where(w => w.TBCItem.ItemID == x.CTCItemID).FirstOrDefault();

                    if (btcItem != null && unifiedItem != null)
                    {
                        var ctcItem = (from tp in db.TaxPeriod
                                       join p in db.Pair on tp.TaxPeriodID equals p.TaxPeriodID
                                       join tbc in db.TBCCollection on p.PairID equals tbc.Header1PairID
                                       join e in db.TBCItem on tbc.Header1ItemID equals e.ItemID
                                       join code in db.ItemCode on e.ItemCodeID equals code.ItemCodeID
                                       where e.ItemID == unifiedItem.TBCItem.ItemID && p.ModuleType == ModuleType.UnifiedTB.ToString()
                                       select new
                                       {
                                           ItemID = e.ItemID,
                                           CodeDesc = code.CodeDescription,
                                           ItemName = e.ItemName,
                                           Index = e.Sequence,
                                           BookTaxDifference = e.BookAndTaxAmountDifferenceType,
                                           PairID = p.PairID,
                                           PreviousItemID = e.PreviousItemID
                                       }).FirstOrDefault();

                        String module = ModuleType.BookToTaxDisclosures.ToString();

                        var btc = (from tp in db.TaxPeriod
                                   join p in db.Pair on tp.TaxPeriodID equals p.TaxPeriodID
                                   join tbc in db.TBCCollection on p.PairID equals tbc.Header1PairID
                                   join e in db.TBCItem on tbc.Header1ItemID equals e.ItemID
                                   join code in db.ItemCode on e.ItemCodeID equals code.ItemCodeID
                                   where p.ModuleType == module
                                   orderby e.Sequence, code.CodeDescription, e.ItemName
                                   select new
                                   {
                                       ItemID = e.ItemID,
                                       CodeDesc = code.CodeDescription,
                                       ItemName = e.ItemName,
                                       Index = e.Sequence,
                                       BookTaxDifference = e.BookAndTaxAmountDifferenceType,
                                       PairID = p.PairID,
                                       PreviousItemID = e.PreviousItemID,
                                       Direct = e.DirectType
                                   });

                        var matchingBTCItem = btc.Where(c => c.Index == ctcItem.Index
                                                && c.BookTaxDifference == ctcItem.BookTaxDifference).FirstOrDefault();

                        // The projection is an anonymous type, so FirstOrDefault returns null when
                        // nothing matches rather than a row with ItemID 0; this branch is reached
                        // only when a row is found.
                        if (matchingBTCItem != null && matchingBTCItem.ItemID != 0)
                        {
                            // Only a row whose Sequence is unique among book-to-tax items links
                            // the CTC item to the DISBS item; when two or more share that index
                            // the match is ambiguous and the CTC item stays unmapped.
                            if (btc.Where(b => b.Index == ctcItem.Index).Count() == 1)
                            {
                                var dii = db.CTCItemFlat.Where(w => w.ItemID == x.CTCItemID).FirstOrDefault();
                                dii.PreviousDISBSItemID = x.DISBSItemID;
                            }
                        }
                    }
                }

                await db.SaveChangesAsync();
            }
        }
#endif

        /// <summary>
        /// Adds and saves a DISBS mapping at once, storing the CTC item either as the prior-year
        /// link or the current one, never both.
        /// </summary>
        public static DISBSMapping AddDISBSMappingPassthrough(IRenveFenDbContext db, int disbsViewId, long disbsItemID
                                                            , long ctcItemID, bool forPreviousYear, LockInfo lockInfo)
        {
            try
            {
                var mappedItem = db.DISBSMapping.Create();
                mappedItem.DISBSItemID = disbsItemID;
                mappedItem.DISBSViewID = disbsViewId;

                if (forPreviousYear)
                {
                    mappedItem.PreviousCTCItemID = ctcItemID;
                }
                else
                {
                    mappedItem.CTCItemID = ctcItemID;
                }

                db.DISBSMapping.Add(mappedItem);
                db.SaveChanges();
                return mappedItem;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is DISBSLogic.MapItems.cs
        /// <summary>
        /// Only the first entry of ctItems is used; an empty list throws.
        /// </summary>
        public static async Task MapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, long disbsItemID, List<MapInfo> ctItems, LockInfo lockInfo)
        {

            //Handle TB Passthrough Type - Direct Entry
            TaxPeriod btViewId = await db.TaxPeriod.Where(w => w.BookToTaxViewID == viewId).FirstOrDefaultAsync();
            if (btViewId != null)
            {
                DISBSMapping disbsMapping = Logic.DISBSLogic.AddDISBSMappingPassthrough(db, viewId, disbsItemID, ctItems.FirstOrDefault().ItemID, forPreviousYear, lockInfo);


                TBCCollection tbcCollection = await (from p in db.Pair
                                               join t in db.TBCCollection on p.PairID equals t.Header1PairID
                                               where p.TaxPeriodID == btViewId.TaxPeriodID
                                               && p.ModuleType == "TB"
                                               select t).FirstOrDefaultAsync();



                if (tbcCollection != null)
                {
                    // The first item matches on its own ID or on its prior-period ID, so links
                    // carried over from last year are found too.
                    if (tbcCollection.TBCNodes.Where(w => w.TBCItem.ItemID == ctItems.FirstOrDefault().ItemID
                                                               || w.TBCItem.PreviousItemID == ctItems.FirstOrDefault().ItemID).FirstOrDefault() != null)
                    {
                        String module = ModuleType.UnifiedTB.ToString();

                        TBCCollection unifiedTBCCollection = (from tp in db.TaxPeriod
                                                       join p in db.Pair on tp.TaxPeriodID equals p.TaxPeriodID
                                                       join tbc in db.TBCCollection on p.PairID equals tbc.Header1PairID
                                                       join t in db.TBCItem on tbc.Header1ItemID equals t.ItemID
                                                       join code in db.ItemCode on t.ItemCodeID equals code.ItemCodeID
                                                       where tp.TaxPeriodID == btViewId.TaxPeriodID
                                                       && p.ModuleType == module
                                                       select tbc).FirstOrDefault();

                        UnifiedTBCNode node = unifiedTBCCollection.UnifiedTBCNodes.Where(u => u.TBCItem.ItemID == ctItems.FirstOrDefault().ItemID
                                                           || u.TBCItem.PreviousItemID == ctItems.FirstOrDefault().ItemID).FirstOrDefault();
                        node.TBCItem.DISBSItemID = disbsItemID;

                        DISBSItem disbsItem = await db.DISBSItem.Where(t => t.DISBSItemID == disbsItemID).FirstAsync();
                        // The DISBS row's Direct flag follows the trial-balance item: 1 for
                        // direct, otherwise 0.
                        disbsItem.Direct = (node.TBCItem.DirectType == DirectType.Direct.ToString()) ? 1 : 0;
                    }
                }
            }

            //Handle BTC Passthrough Type - Book/Tax Column
            BookToTax BTCViewId = await db.BookToTax.Where(w => w.ViewID == viewId).FirstOrDefaultAsync();
            if (BTCViewId != null)
            {
                // For the book/tax column passthrough the CTC item is stored as the row's
                // prior-year link whatever forPreviousYear says.
                if(BTCViewId.PassthroughType == PassthroughType.BookTaxColumn.ToString())
                {
                    CTCItemFlat ctc = await db.CTCItemFlat.Where(w => w.ItemID == ctItems.FirstOrDefault().ItemID).FirstOrDefaultAsync();

                    DISBSItem disbs = await db.DISBSItem.Where(w => w.DISBSItemID == disbsItemID).FirstOrDefaultAsync();

                    if (disbs != null)
                    {
                        disbs.PreviousCTCItemID = ctc.ItemID;
                    }
                }
            }

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.UnmapAndPriorYearMapping.cs
        /// <summary>
        /// Only the first entry of mapItems is used, and its ItemID is matched against DISBS item
        /// IDs.
        /// </summary>
        public async static Task UnmapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            var tp = await db.TaxPeriod.Where(w => w.DISBSViewID == viewId).FirstOrDefaultAsync();
            TBCCollection tbcCollection = await (from p in db.Pair
                                           join t in db.TBCCollection on p.PairID equals t.Header1PairID
                                           where p.TaxPeriodID == tp.TaxPeriodID && p.ModuleType == "TB"
                                           select t).FirstOrDefaultAsync();

            // Clears the trial-balance node's link to the DISBS item before the mapping row is
            // removed.
            TBCNode tbcNode = tbcCollection.TBCNodes.Where(c => c.TBCItem.DISBSItemID == mapItems.FirstOrDefault().ItemID).FirstOrDefault();
            if (tbcNode != null)
            {
                tbcNode.TBCItem.DISBSItemID = null;
            }


            //Handle Unified All
            TaxPeriod taxPeriod = await db.TaxPeriod.Where(w => w.DISBSViewID == viewId).FirstOrDefaultAsync();
            if(taxPeriod != null)
            {
                TBCCollection unifiedTBCCollection = await (from p in db.Pair
                                                      join t in db.TBCCollection on p.PairID equals t.Header1PairID
                                                      where p.TaxPeriodID == taxPeriod.TaxPeriodID && p.ModuleType == ModuleType.UnifiedTB.ToString()
                                                      select t).FirstOrDefaultAsync();

                UnifiedTBCNode unifiedNode = unifiedTBCCollection.UnifiedTBCNodes.Where(c => c.TBCItem.DISBSItemID == mapItems.FirstOrDefault().ItemID).FirstOrDefault();
                if (unifiedNode != null)
                {
                    unifiedNode.TBCItem.DISBSItemID = null;
                }






                //Handle BTC
                if (taxPeriod != null)
                {
                    TBCCollection btcCollection = await (from p in db.Pair
                                                   join t in db.TBCCollection on p.PairID equals t.Header1PairID
                                                   where p.TaxPeriodID == taxPeriod.TaxPeriodID && p.ModuleType == ModuleType.BookToTaxDisclosures.ToString()
                                                   select t).FirstOrDefaultAsync();
                }
            }


            // Only one mapping row for the item is removed, even if more exist.
            DISBSMapping m = db.DISBSMapping.Where(w => w.DISBSItemID == mapItems.FirstOrDefault().ItemID).FirstOrDefault();
            if (m != null)
            {
                db.DISBSMapping.Remove(m);
            }


            var dr = db.CTCItemFlat.Where(w => w.DISBSItemID == mapItems.FirstOrDefault().ItemID).FirstOrDefault();
            if (dr != null)
            {
                dr.DISBSItemID = null;
            }

            DISBSItem disbsItem = await db.DISBSItem.Where(c => c.DISBSItemID == mapItems.FirstOrDefault().ItemID).FirstOrDefaultAsync();
            if (disbsItem != null)
            {
                disbsItem.PreviousCTCItemID = null;
            }



            // All changes from this method are saved together, so a failure leaves none of them
            // applied.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.CreateDISBSSplitMappingXML.cs; this one is another program (GridLogic, GridIDs, GridResult.Mode/XML)
        internal async static Task<GridResult> CreateDISBSSplitMappingXML(IRenveFenDbContext db, int viewId, LockInfo lockInfo, string[] roles)
        {
            GridResult result = new GridResult();
            GridLogic gridLogic = new GridLogic(db);

            string gridID = GridIDs.DISBSSplitMapping;

            result.Mode = "client";

            Logic.GridLogic.InitializeRoles(lockInfo, roles);

            result.XML = await gridLogic.CreateGridXMLAsync(gridID);

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.GetXml.cs
        public async static Task<string> GetDISBSSplitMappingXML(IRenveFenDbContext db, int viewId, LockInfo lockInfo, string[] roles)
        {
            GridResult result = await CreateDISBSSplitMappingXML(db, viewId, lockInfo, roles);

            return result.XML;
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.CreateDISBSMappingXML.cs; this one is another program (GridLogic, GridIDs, GridResult.Mode/XML)
        internal async static Task<GridResult> CreateDISBSMappingXML(IRenveFenDbContext db, int viewId, bool forPreviousYear, LockInfo lockInfo, string[] roles)
        {
            GridResult result = new GridResult();
            GridLogic gridLogic = new GridLogic(db);

            string gridID = GridIDs.DISBSMapping;

            result.Mode = "client";

            Logic.GridLogic.InitializeRoles(lockInfo, roles);

            result.XML = await gridLogic.CreateGridXMLAsync(gridID);

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.GetXml.cs
        public async static Task<string> GetDISBSMappingXML(IRenveFenDbContext db, int viewId, bool forPreviousYear, LockInfo lockInfo, string[] roles)
        {
            GridResult result = await CreateDISBSMappingXML(db, viewId, forPreviousYear, lockInfo, roles);

            return result.XML;
        }
#endif

        /// <summary>
        /// Null on both sides counts as unchanged; null on one side only, or two different values,
        /// counts as changed.
        /// </summary>
        private static bool _prevYearValueChanged(DISBSItem current, DISBSItem previous)
        {
            if(previous.PreviousYearValue == null && current.PreviousYearValue == null)
            {
                return false;
            }
            else if(previous.PreviousYearValue == null && current.PreviousYearValue != null)
            {
                return true;
            }
            else if(previous.PreviousYearValue != null && current.PreviousYearValue == null)
            {
                return true;
            }
            else if (previous.PreviousYearValue != current.PreviousYearValue)
            {
                return true;
            }

            return false;
        }

        private static bool _fcPrevYearValueChanged(DISBSItem current, DISBSItem previous)
        {
            if (previous.FCPreviousYearValue == null && current.FCPreviousYearValue == null)
            {
                return false;
            }
            else if (previous.FCPreviousYearValue == null && current.FCPreviousYearValue != null)
            {
                return true;
            }
            else if (previous.FCPreviousYearValue != null && current.FCPreviousYearValue == null)
            {
                return true;
            }
            else if (previous.FCPreviousYearValue != current.FCPreviousYearValue)
            {
                return true;
            }

            return false;
        }

#if OTHER_VERSION // the copy built is DISBSLogic.CreateDISBSXML.cs; this one is another program (GridLogic, GridIDs, GridResult.Mode/XML, CXUtilities exist nowhere): it returns a grid definition stored under a grid ID outside the repo
        internal async static Task<GridResult> CreateDISBSXML(
              IRenveFenDbContext db
            , RenveFen.Logic.Services.IServerVersionInfoService serverVersionInfoService
            , int taxPeriodID
            , int viewId
            , bool split
            , CurrencyType curType
            , int? reportingCurrencyID
            , DISBSType disbsType
            , LockInfo lockInfo
            , string[] roles)
        {
            GridResult result = new GridResult();

            // Federal and State have their own grids; every other type falls back to the foreign
            // grid.
            string gridID = disbsType == DISBSType.Federal ? GridIDs.DISBS
                                    : disbsType == DISBSType.State ? GridIDs.StateDISBS
                                    : GridIDs.ForeignDISBS;

            TaxPeriod tp = await db.TaxPeriod.Where(t => t.TaxPeriodID == taxPeriodID).FirstOrDefaultAsync();
            if (tp == null)
            {
                return result;
            }

            GridLogic gridLogic = new GridLogic(db);
            String xml = String.Empty;

            result.Mode = "client";

            Logic.GridLogic.InitializeRoles(lockInfo, roles);

            // On a version mismatch xml already holds the response, with a _version_ placeholder
            // that is filled with the server version below.
            if (gridLogic.ValidateClientServerVersions(ref xml, result.Mode))
            {
                xml = await gridLogic.CreateGridXMLAsync(gridID);
                // The grid definition's hash serves as its version, so the client receives the
                // full XML only when the server holds a different hash.
                byte[] clientHashBytes = CXUtilities.SHA256ComputeHash(xml);
                string clientVersion = Convert.ToBase64String(clientHashBytes);
                string serverVersion = await gridLogic.GetGridVersionAsync(clientHashBytes, clientVersion);

                if (clientVersion != serverVersion)
                {
                    result.Mode = "server";
                    result.XML = await gridLogic.CreateGridXMLAsync(gridID);
                }
                else
                {
                    // When the versions match, only the version is returned, and the client keeps
                    // the definition it already has.
                    result.XML = string.Concat("<root><response version=\"1\" id=\"\" /><version root=\"1\">", serverVersion, "</version></root>");
                }
            }
            else
            {
                result.XML = xml.Replace("_version_", serverVersionInfoService.CurrentVersionInfo.ServerVersion);
            }

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.GetXml.cs; this one reads GridResult.XML (exists nowhere)
        public async static Task<string> GetDISBSXML(
               IRenveFenDbContext db
             , Services.IServerVersionInfoService serverVersionInfoService
             , int taxPeriodID
             , int viewId
             , bool split
             , CurrencyType curType
             , int? reportingCurrencyID
             , DISBSType disbsType
             , LockInfo lockInfo
             , string[] roles)
        {
            GridResult result = await Logic.DISBSLogic.CreateDISBSXML(db, serverVersionInfoService, taxPeriodID, viewId, split
                                                                     , curType, reportingCurrencyID, disbsType, lockInfo, roles);

            return result.XML;
        }
#endif
    }
}
