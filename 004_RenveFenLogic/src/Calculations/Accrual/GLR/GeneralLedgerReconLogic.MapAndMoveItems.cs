/*
 * Updates the items of a GLR header: it sets the passthrough flag on items of selected types, maps
 * disbursement items onto one item and recalculates, and moves one item a place up or down in the
 * sequence. The map and move methods first take a lock through AccessLogic.GetLockOrFail. Their
 * finally block removes the screen lock when lockInfo.OnceOff is set, so a once-off lock is
 * released even when the work throws. Changes are made on entities the context tracks and are
 * stored by SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Finds the header's tax period, loads the tracked worksheet mappings for it under "TP"
        /// and keeps only those of type "GLR". It then sets the flag on the matching items and
        /// saves them.
        /// </summary>
        public static async Task UpdateDataItemsWithNewValue(IRenveFenDbContext db, int glrHeaderId, bool newValue)
        {
            GLRHeader glrHeaderEntity = DatabaseSelector.SelectGLRHeader(db, glrHeaderId);
            List<WorksheetMapping> workSheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", glrHeaderEntity.TaxPeriodID);
            List<WorksheetMapping> glrMappings = EnumerableFilter.FilterByType(workSheetMappings, "GLR").ToList();
            // SetItemsValue does not save, so the save below is what stores the new flag values.
            SetItemsValue(db, newValue, glrMappings, glrHeaderEntity.GLRHeaderID);
            _ = await db.SaveChangesAsync();
        }

        /// <summary>
        /// Sets UsePassthrough on the tracked items with type codes FO, FT, O or T that belong to
        /// the given mappings. The caller must save the changes.
        /// </summary>
        private static void SetItemsValue(IRenveFenDbContext db, bool newValue, List<WorksheetMapping> glrMappings, int glrHeaderId)
        {
            string[] itemTypes = new string[] { "FO", "FT", "O", "T" };
            List<GLRItem> items = DatabaseSelector.TrackGLRItemsPaginated(db, glrMappings, itemTypes);
            foreach (var item in items)
            {
                item.UsePassthrough = newValue;
            }
        }

        public static async Task MapItems(IRenveFenDbContext db, int glrHeaderID, long glrItemID, List<MapInfo> disbsItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var disbsItem in disbsItems)
                {
                    // The name holds parts split by "##=##", and the second part picks the
                    // passthrough argument. For example, "x##=##ddt" gives ["x","ddt"], which
                    // passes true. A name with no second part makes itemType[1] throw, and the
                    // finally block still releases a once-off lock.
                    string[] itemType = disbsItem.Name.Split(new string[] { "##=##" }, StringSplitOptions.RemoveEmptyEntries);
                    AddGLRMappingPassthrough(db, glrHeaderID, glrItemID, disbsItem.ID, itemType[1] == "ddt", lockInfo);
                }
                // Recalculates once, after all mappings have been added, not once per item.
                await CalculationLogic.CalculateGLR(db, glrHeaderID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task MoveItemDown(IRenveFenDbContext db, int glrHeaderId, long currentItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var items = DatabaseSelector.SelectGLRItems(db, glrHeaderId);
                // A single item cannot change place, so nothing is written in that case.
                if (items.Count != 1)
                {
                    var currentItem = EnumerableFilter.FilterItem(items, currentItemID);
                    var glrHeader = DatabaseSelector.SelectGLRHeader(db, glrHeaderId);
                    var workSheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", glrHeader.TaxPeriodID);
                    var glrMappings = EnumerableFilter.FilterByType(workSheetMappings, "GLR").ToList();
                    string[] itemTypes = new string[] { "FO", "FT", "O", "T" };

                    var itemsList = new List<GLRItem>();
                    foreach (var item in items)
                    {
                        itemsList.Add(item);
                    }

                    int index = itemsList.IndexOf(currentItem);
                    itemsList.RemoveAt(index);
                    // Math.Min keeps the last item where it is. With three items and the current
                    // one at index 2, the list holds two after the removal, and Min(3, 2) puts it
                    // back at index 2.
                    itemsList.Insert(Math.Min(index + 1, itemsList.Count), currentItem);

                    for (int i = 0; i < itemsList.Count; i++)
                    {
                        // Renumbers every item in its new order, so Sequence runs 1..n with no
                        // gaps. Each entity is looked up in the context by GLRItemID and given i +
                        // 1.
                        InitHelper.ProxyWithCopyBack(itemsList[i], item => db.GLRItem.Find(item.GLRItemID), item =>
                        {
                            item.Sequence = i + 1;
                        });
                    }

                    // Stores the new sequence values of all items in one save.
                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task MoveItemUp(IRenveFenDbContext db, int glrHeaderID, long currentItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var items = DatabaseSelector.SelectGLRItems(db, glrHeaderID);
                if (items.Count != 1)
                {
                    var currentItem = EnumerableFilter.FilterItem(items, currentItemID);
                    var glrHeader = DatabaseSelector.SelectGLRHeader(db, glrHeaderID);
                    var workSheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", glrHeader.TaxPeriodID);
                    var glrMappings = EnumerableFilter.FilterByType(workSheetMappings, "GLR").ToList();
                    string[] itemTypes = new string[] { "FO", "FT", "O", "T" };

                    var itemsList = new List<GLRItem>();
                    foreach (var item in items)
                    {
                        itemsList.Add(item);
                    }

                    int index = itemsList.IndexOf(currentItem);
                    itemsList.RemoveAt(index);
                    // Math.Max keeps the first item where it is. An item at index 0 is put back at
                    // Max(-1, 0) = 0.
                    itemsList.Insert(Math.Max(index - 1, 0), currentItem);

                    for (int i = 0; i < itemsList.Count; i++)
                    {
                        // Gives each item a Sequence of i + 1 in the new order, on the context's
                        // entity found by GLRItemID.
                        InitHelper.ProxyWithCopyBack(itemsList[i], item => db.GLRItem.Find(item.GLRItemID), item =>
                        {
                            item.Sequence = i + 1;
                        });
                    }

                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
