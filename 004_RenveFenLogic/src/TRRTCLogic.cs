using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
#if OTHER_VERSION // the copy built is TRRTCLogic.AddItemsAndMapping.cs; this one is of another model: TRRTCItemMaps/Locations/VtaTables/DataModule/RecordLogic/Bravelin names exist nowhere in 005/002
        // add mapping
        public static async Task AddMapping(IRenveFenDbContext db, int trYearID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            // Left joins through location, header, item and group keep a map row in the result
            // only when the header year and row match and the group is not locked. A missing group
            // gives a null lock status, which still passes the not-locked test.
            var query = from t in db.TRRTCItemMaps
                        from s in db.TRRTCLocationMaps.Where(sm => sm.TRRTCLocationMapID == t.TRRTCLocationMapID).DefaultIfEmpty()
                        from l in db.Locations.Where(sm => sm.LocationID == s.LocationID).DefaultIfEmpty()
                        from h in db.TRRTCHeader.Where(hm => hm.TRRTCHeaderID == l.TRRTCHeaderID).DefaultIfEmpty()
                        from i in db.TRRTCItem.Where(im => im.TRRTCItemID == t.TRRTCItemID).DefaultIfEmpty()
                        from g in db.TRRTCCalculationGroups.Where(gm => gm.TRRTCCalculationGroupID == i.TRRTCCalculationGroupID).DefaultIfEmpty()
                        where h.TRYearID == trYearID && g.LockStatusType != LockStatusType.Locked && ((itemType == TRRTCItemType.TransitionalCreditRefined && s.TransitionalCreditRefinedRow == row) || 
                        (itemType == TRRTCItemType.TransitionalCreditUnrefined && s.TransitionalCreditUnrefinedRow == row))
                        select t;

            // The joins can return the same map more than once, so duplicates are dropped by ID
            // before the loop writes each map.
            var distinctTRRTCItemMaps = query.ToList().DistinctBy(l => l.TRRTCItemMapID);

            var transactionID = db.TransactionID;

            foreach (var trrtcItemMap in distinctTRRTCItemMaps)
            {
                // Only the row column for the given item type is cleared. The map's other row
                // column is left as it is.
                if (itemType == TRRTCItemType.TransitionalCreditRefined)
                {
                    trrtcItemMap.TransitionalCreditRefinedRow = null;
                }
                else
                {
                    trrtcItemMap.TransitionalCreditUnrefinedRow = null;
                }

                db.TRRTCItemMaps.AddOrUpdate(transactionID, trrtcItemMap);
            }

            // The given item's maps then take the row in the same column.
            foreach (var trrtcItemMap in db.TRRTCItemMaps.Where(m => m.TRRTCItemID == itemID).ToList())
            {
                if (itemType == TRRTCItemType.TransitionalCreditRefined)
                {
                    trrtcItemMap.TransitionalCreditRefinedRow = row;
                }
                else
                {
                    trrtcItemMap.TransitionalCreditUnrefinedRow = row;
                }

                db.TRRTCItemMaps.AddOrUpdate(transactionID, trrtcItemMap);
            }

            // One save covers every cleared and every newly mapped map.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.GetRTCXMLAndDeleteItems.cs (this one reads TRRTCItemMaps/VtaTables and other names that exist nowhere)
        // has mismatch
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, long trYearId)
        {
            // A mismatch is any refined row for the year whose net adjustment differs from its
            // gross longhand adjustment. Rows of other value types are ignored.
            var query = from v in db.VtaTables
                        where v.TRYearID == trYearId && v.PropertyTaxValueType == PropertyTaxValueType.Refined &&
                        v.NETAdjustment != v.GrossLonghandAdjustment
                        select v.VtaTableID;

            // Returns false when the year has no refined rows.
            return await query.AnyAsync();
        }
#endif

        // update mapped item value passthrough
        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, TRRTCItem item, decimal value, LockInfo lockInfo)
        {
            // A zero creator ID is treated as "not a real record". The caller gets false and
            // nothing is written.
            if (item.CreatedByUserID == 0)
                return false;

            UpdateCellValuePassthrough(db, item, value, lockInfo);

            return true;
        }

        // update mapped transitional credit refined passthrough
        internal static bool UpdateMappedTransitionalCreditRefinedPassthrough(IRenveFenDbContext db, TRRTCHeader trrtcHeader, decimal value, LockInfo lockInfo)
        {
            if (trrtcHeader.CreatedByUserID == 0)
                return false;

            UpdateTransitionalCreditRefinedPassthrough(db, trrtcHeader, value, lockInfo);

            return true;
        }

        // update mapped transitional credit unrefined passthrough
        internal static bool UpdateMappedTransitionalCreditUnrefinedPassthrough(IRenveFenDbContext db, TRRTCHeader trrtcHeader, decimal value, LockInfo lockInfo)
        {
            if (trrtcHeader.CreatedByUserID == 0)
                return false;

            UpdateTransitionalCreditUnrefinedPassthrough(db, trrtcHeader, value, lockInfo);

            return true;
        }

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.CellAndRefinedCreditUpdates.cs (this one reads DataModule/RecordLogic/Bravelin names that exist nowhere)
        // update cell value
        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                // The field name is expected to look like "<id>_<column>". Only the part before
                // the first underscore forms the key; for example, "42_Value" gives the key "I42".
                // A name with no underscore uses the whole name.
                var parts = cellValue.FieldName.Split('_');

                var key = "I" + parts[0];

                // Cells whose key is not a record for this user are skipped silently, and the rest
                // of the paste still goes ahead.
                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCItem).Name, key, lockInfo.UserID))
                    continue;

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCItem>(key, lockInfo.UserID);

                if (module == null)
                    continue;

                var item = module.Entity;

                // Text that does not convert to a decimal becomes 0, so a bad paste sets the value
                // to zero rather than being skipped.
                var newValue = cellValue.Value.ToValue<decimal>(0);

                // An unchanged value writes no change log entry.
                if (newValue == item.NewCalculationValue)
                    continue;

                LogLogic.LogChange<TRRTCItem>(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item, _ =>
                {
                    _.NewCalculationValue = newValue;
                    // A pasted value is marked as preparer-sourced. The passthrough path below
                    // leaves the source as it is.
                    _.BravelinSource = BravelinSourceType.Preparer;
                });
            }

            // Nothing is saved here. The logged changes stay in the context until the caller
            // saves.
            return true;
        }
#endif

        // update cell value passthrough
        static void UpdateCellValuePassthrough(IRenveFenDbContext db, TRRTCItem item, decimal newValue, LockInfo lockInfo)
        {
            if (newValue == item.NewCalculationValue)
                return;

            LogLogic.LogChange<TRRTCItem>(db.TransactionID, item.TRRTCItemID, lockInfo.UserID, item, _ =>
            {
                _.NewCalculationValue = newValue;
            });
        }

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.CellAndRefinedCreditUpdates.cs (this one reads DataModule/RecordLogic/Bravelin names that exist nowhere)
        // update transitional credit refined
        public static async Task<bool> UpdateTransitionalCreditRefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                // Every underscore is removed rather than splitting on it, so "12_3" gives the key
                // "THS123". This key rule differs from the one used for item cells.
                var key = "THS" + cellValue.FieldName.Replace("_", "");

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCHeader>(key, lockInfo.UserID);

                // The load comes before the record check here, which is the reverse of the
                // item-cell order. Either failing skips the cell.
                if (module == null)
                    continue;

                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCHeader).Name, key, lockInfo.UserID))
                    continue;

                var trrtchHeader = module.Entity;

                // A header with a zero creator ends the whole paste with false. Cells after it are
                // not processed, and changes already logged for earlier cells stay in the context.
                if (trrtchHeader.CreatedByUserID == 0)
                    return false;

                // Text that does not convert to a decimal becomes 0.
                var newValue = cellValue.Value.ToValue<decimal>(0);

                if (newValue == trrtchHeader.NewTransitionalCreditRefined)
                    continue;

                LogLogic.LogChange<TRRTCHeader>(db.TransactionID, trrtchHeader.TRRTCHeaderID, lockInfo.UserID, trrtchHeader, _ => 
                {
                    _.NewTransitionalCreditRefined = newValue;
                    _.BravelinSource = BravelinSourceType.Preparer;
                });
            }

            return true;
        }
#endif

        // update transitional credit refined passthrough
        static bool UpdateTransitionalCreditRefinedPassthrough(IRenveFenDbContext db, TRRTCHeader trrtcHeader, decimal newValue, LockInfo lockInfo)
        {
            // Returns false only for a zero creator. An unchanged value still counts as success
            // and returns true.
            if (trrtcHeader.CreatedByUserID == 0)
                return false;

            if (newValue == trrtcHeader.NewTransitionalCreditRefined)
                return true;

            LogLogic.LogChange<TRRTCHeader>(db.TransactionID, trrtcHeader.TRRTCHeaderID, lockInfo.UserID, trrtcHeader, _ => 
            {
                _.NewTransitionalCreditRefined = newValue;
            });

            return true;
        }

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.UpdateTransitionalCreditUnrefined.cs (this one reads DataModule/RecordLogic/Bravelin names that exist nowhere)
        // update transitional credit unrefined
        public static async Task<bool> UpdateTransitionalCreditUnrefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                // Uses the same key rule as the refined paste: every underscore is removed.
                var key = "THS" + cellValue.FieldName.Replace("_", "");

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCHeader>(key, lockInfo.UserID);

                if (module == null)
                    continue;

                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCHeader).Name, key, lockInfo.UserID))
                    continue;

                var trrtchHeader = module.Entity;

                // As with the refined paste, a zero creator stops the remaining cells and returns
                // false.
                if (trrtchHeader.CreatedByUserID == 0)
                    return false;

                var newValue = cellValue.Value.ToValue<decimal>(0);

                if (newValue == trrtchHeader.NewTransitionalCreditUnrefined)
                    continue;

                LogLogic.LogChange<TRRTCHeader>(db.TransactionID, trrtchHeader.TRRTCHeaderID, lockInfo.UserID, trrtchHeader, _ => 
                {
                    _.NewTransitionalCreditUnrefined = newValue;
                    _.BravelinSource = BravelinSourceType.Preparer;
                });
            }

            return true;
        }
#endif

        // update transitional credit unrefined passthrough
        static bool UpdateTransitionalCreditUnrefinedPassthrough(IRenveFenDbContext db, TRRTCHeader trrtcHeader, decimal newValue, LockInfo lockInfo)
        {
            if (trrtcHeader.CreatedByUserID == 0)
                return false;

            if (newValue == trrtcHeader.NewTransitionalCreditUnrefined)
                return true;

            LogLogic.LogChange<TRRTCHeader>(db.TransactionID, trrtcHeader.TRRTCHeaderID, lockInfo.UserID, trrtcHeader, _ => 
            {
                _.NewTransitionalCreditUnrefined = newValue;
            });

            return true;
        }

#if OTHER_VERSION // the copy built is TRRTCLogic.MoveItemsAndUpdateGroup.cs (this one reads RecordLogic/DataModule/TRRTCCalculationGroup, which exist nowhere)
        // update calculation group
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                // The field name is used as the ID with no splitting, so "7" gives "TCG7". The
                // record check uses the view-model type name, while the load uses the entity type.
                var key = "TCG" + cellValue.FieldName;

                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCCalculationGroupVM).Name, key, lockInfo.UserID))
                    continue;

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCCalculationGroup>(key, lockInfo.UserID);

                if (module == null)
                    continue;

                var trrtcCalculationGroup = module.Entity;

                var newTitle = cellValue.Value;

                // Titles are compared with ordinal string equality, so a change in case alone is
                // still logged.
                if (newTitle == trrtcCalculationGroup.Title)
                    continue;

                // Not saved here. The caller must save.
                LogLogic.LogChange<TRRTCCalculationGroup>(db.TransactionID, trrtcCalculationGroup.TRRTCCalculationGroupID, lockInfo.UserID, trrtcCalculationGroup, _ => 
                {
                    _.Title = newTitle;
                });
            }
        }
#endif

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.CellAndRefinedCreditUpdates.cs (this one reads DataModule/RecordLogic/Bravelin names that exist nowhere)
        // update calculation item
        public static async Task UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                // The key format and view-model check are the same as the delete and move methods
                // use, so an item ID passes through as "TCI<id>".
                var key = "TCI" + cellValue.FieldName;

                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCCalculationItemVM).Name, key, lockInfo.UserID))
                    continue;

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCItem>(key, lockInfo.UserID);

                if (module == null)
                    continue;

                var trrtcItem = module.Entity;

                var newTitle = cellValue.Value;

                if (newTitle == trrtcItem.Title)
                    continue;

                LogLogic.LogChange<TRRTCItem>(db.TransactionID, trrtcItem.TRRTCItemID, lockInfo.UserID, trrtcItem, _ => 
                {
                    _.Title = newTitle;
                });
            }
        }
#endif

#if OTHER_VERSION // the copy built is TRRTCLogic.AddItemsAndMapping.cs (this one reads TRRTCCalculationGroups/TRRTCItemMaps/GeneratedYears/Bravelin names that exist nowhere)
        // add items
        public static async Task AddItems(IRenveFenDbContext db, int trYearID, int calculationGroupID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            TRRTCCalculationGroup trrtcCalculationGroup = null;

            // Groups are walked in display order, with the ID breaking ties, so the first match
            // found is deterministic.
            var ttGroups = db.TRRTCCalculationGroups
                .Where(l => l.TRYearID == trYearID)
                .OrderBy(l => l.Order)
                .ThenBy(l => l.TRRTCCalculationGroupID);

            foreach (var tGroup in ttGroups)
            {
                if (tGroup.TRRTCCalculationGroupID == calculationGroupID)
                {
                    trrtcCalculationGroup = tGroup;
                    break;
                }

                var ttItems = db.TRRTCItem
                    .Where(l => l.TRRTCCalculationGroupID == tGroup.TRRTCCalculationGroupID);

                foreach (var ttItem in ttItems)
                {
                    if (ttItem.TRRTCItemID == calculationGroupID)
                    {
                        trrtcCalculationGroup = tGroup;
                        break;
                    }
                }

                if (trrtcCalculationGroup != null)
                    break;
            }

            // Defaults to 0 when the year has no generated-year row.
            var generatedYearsID = db.GeneratedYears
                .Where(l => l.TRYearID == trYearID)
                .Select(l => l.GeneratedYearID)
                .FirstOrDefault();

            // Defaults to false when there is no header, or when the header's flag is null. In
            // that case no maps or order values are added.
            var hasTransitionalCredits = db.TRRTCHeader
                .Where(l => l.TRYearID == trYearID)
                .Select(l => l.HasTransitionalCredits)
                .FirstOrDefault() ?? false;

            var count = 0;

            var transactionID = db.TransactionID;

            for (; count < itemCount; count++)
            {
                var item = new TRRTCItem();

                // trrtcCalculationGroup stays null if no group matched in the loop above.
                item.TRRTCCalculationGroupID = trrtcCalculationGroup.TRRTCCalculationGroupID;
                item.Title = itemTitle;
                // Order starts at 0. It is changed below only when transitional credits are on.
                item.Order = 0;
                item.BravelinSource = BravelinSourceType.Preparer;
                item.GeneratedYearsID = generatedYearsID;
                item.ExpenseDetailType = ExpenseDetailType.No;
                item.ExpenseType = ExpenseType.Other;

                db.TRRTCItem.AddOrUpdate(transactionID, item);

                if (!hasTransitionalCredits)
                    continue;

                var trrtcItemMap = new TRRTCItemMap();

                // The item ID is read straight after AddOrUpdate, before any save. It holds
                // whatever value the add has assigned by that point.
                trrtcItemMap.TRRTCItemID = item.TRRTCItemID;

                db.TRRTCItemMaps.AddOrUpdate(transactionID, trrtcItemMap);

                // The new order is one more than the group's current item count, as seen through
                // the navigation collection at that moment.
                var newOrder = trrtcCalculationGroup.TRRTCItems.Count() + 1;

                LogLogic.LogChange<TRRTCItem>(transactionID, item.TRRTCItemID, lockInfo.UserID, item, _ =>
                {
                    if (item.Order != newOrder)
                        _.Order = (int)newOrder;
                });
            }
            // A single save commits all the new items, maps and order changes together.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy that fits the model is TRRTCLogic.GetRTCXMLAndDeleteItems.cs (this one reads TRRTCItemMaps/VtaTables and other names that exist nowhere)
        // delete items
        public static async Task DeleteItems(IRenveFenDbContext db, int trYearID, List<long> calculationItemIDs, LockInfo lockInfo)
        {
            // Each ID is checked on its own. IDs that are not records, or that fail to load, are
            // skipped without stopping the batch.
            foreach (var calculationItemID in calculationItemIDs)
            {
                var key = "TCI" + calculationItemID;

                if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCCalculationItemVM).Name, key, lockInfo.UserID))
                    continue;

                var dataModule = new DataModule(db);

                var module = await dataModule.ItemLoadAsync<TRRTCItem>(key, lockInfo.UserID);

                if (module == null)
                    continue;

                var removableTrrtcItem = module.Entity;

                var removableTrrtcItemID = removableTrrtcItem.TRRTCItemID;

                var transactionID = db.TransactionID;

                var deletedOrder = removableTrrtcItem.Order;

                // Items below the deleted one in the same group move up by one, so the order stays
                // contiguous. For example, deleting order 2 out of 1–4 turns 3 and 4 into 2 and 3.
                var query = from l in db.TRRTCItem
                            where l.TRRTCCalculationGroupID == removableTrrtcItem.TRRTCCalculationGroupID && l.Order > deletedOrder
                            orderby l.Order
                            select l;

                // Materialised before the loop so the change logging does not run while the query
                // is still open.
                var trrtcItems = query.ToList();

                foreach (var trrtcItem in trrtcItems)
                {
                    LogLogic.LogChange<TRRTCItem>(transactionID, trrtcItem.TRRTCItemID, lockInfo.UserID, trrtcItem, _ => 
                    {
                        _.Order--;
                    });
                }

                // This is a soft delete: the row stays, flagged as deleted.
                removableTrrtcItem.IsDeleted = true;

                db.TRRTCItem.AddOrUpdate(transactionID, removableTrrtcItem);
            }

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is TRRTCLogic.MoveItemsAndUpdateGroup.cs (this one reads RecordLogic/TRRTCCalculationItemVM and TRRTCItem.Order, which exist nowhere)
        // move item up
        public static async Task MoveItemUp(IRenveFenDbContext db, int trYearID, long calculationItemID, LockInfo lockInfo)
        {
            var key = "TCI" + calculationItemID;

            if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCCalculationItemVM).Name, key, lockInfo.UserID))
                return;

            var trrtcItem = await db.TRRTCItem.Where(l => l.TRRTCItemID == calculationItemID).FirstOrDefaultAsync();

            // The item above is the one in the same group with order one less. If there is none,
            // the item is already at the top and nothing changes.
            var previousItem = await db.TRRTCItem.Where(l => l.TRRTCCalculationGroupID == trrtcItem.TRRTCCalculationGroupID && l.Order == trrtcItem.Order - 1).FirstOrDefaultAsync();

            if (previousItem == null)
                return;

            var transactionID = db.TransactionID;

            // The field name is appended to the list of directly modified fields, and the old
            // order is recorded before logging, so the log can show the prior value.
            trrtcItem.DirectlyModifiedFields += "Order";
            trrtcItem.InitialValue_Order = trrtcItem.Order;

            LogLogic.LogChange<TRRTCItem>(transactionID, trrtcItem.TRRTCItemID, lockInfo.UserID, trrtcItem, _ => 
            {
                // The two items swap places. This one goes up one and the previous one goes down
                // one, so order stays unique within the group.
                _.Order = trrtcItem.Order - 1;
            });

            previousItem.DirectlyModifiedFields += "Order";
            previousItem.InitialValue_Order = previousItem.Order;

            LogLogic.LogChange<TRRTCItem>(transactionID, previousItem.TRRTCItemID, lockInfo.UserID, previousItem, _ => 
            {
                _.Order = previousItem.Order + 1;
            });

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is TRRTCLogic.MoveItemsAndUpdateGroup.cs (this one reads RecordLogic/TRRTCCalculationItemVM and TRRTCItem.Order, which exist nowhere)
        // move item down
        public static async Task MoveItemDown(IRenveFenDbContext db, int trYearID, long calculationItemID, LockInfo lockInfo)
        {
            var key = "TCI" + calculationItemID;

            if (!await RecordLogic.IsRecordAsync(db, typeof(TRRTCCalculationItemVM).Name, key, lockInfo.UserID))
                return;

            var trrtcItem = await db.TRRTCItem.Where(l => l.TRRTCItemID == calculationItemID).FirstOrDefaultAsync();

            // If no item in the group has order one higher, this item is already last and nothing
            // changes.
            var nextItem = await db.TRRTCItem.Where(l => l.TRRTCCalculationGroupID == trrtcItem.TRRTCCalculationGroupID && l.Order == trrtcItem.Order + 1).FirstOrDefaultAsync();

            if (nextItem == null)
                return;

            var transactionID = db.TransactionID;

            trrtcItem.DirectlyModifiedFields += "Order";
            trrtcItem.InitialValue_Order = trrtcItem.Order;

            LogLogic.LogChange<TRRTCItem>(transactionID, trrtcItem.TRRTCItemID, lockInfo.UserID, trrtcItem, _ => 
            {
                // This is the mirror of the move up: this item goes down one and the next item
                // goes up one, and both are saved in one call.
                _.Order = trrtcItem.Order + 1;
            });

            nextItem.DirectlyModifiedFields += "Order";
            nextItem.InitialValue_Order = nextItem.Order;

            LogLogic.LogChange<TRRTCItem>(transactionID, nextItem.TRRTCItemID, lockInfo.UserID, nextItem, _ => 
            {
                _.Order = nextItem.Order - 1;
            });

            await db.SaveChangesAsync();
        }
#endif
    }
}
