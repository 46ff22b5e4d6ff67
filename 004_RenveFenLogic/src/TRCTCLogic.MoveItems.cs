/*
 * Checks whether two CTC values recorded for a tax-return year agree, and moves a CTC calculation
 * item one place up or down within its calculation group. Each move first takes the lock described
 * by lockInfo, then copies the group's items in Sequence order. It shifts the chosen item by one
 * position, writes each item's list index back as its Sequence and saves. A once-off lock is
 * released in the finally block, so early returns and exceptions still release it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using static RenveFen.Framework.Model.DatabaseSelector;
using static RenveFen.Logic.AccessLogic;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        /// <summary>
        /// For the financial year, has the CTC been matched between the CTC component and the Assessment Outcomes component?
        /// </summary>
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, int trYearId)
        {
            // The decimal places are used to round both values so that tiny fractional differences
            // don't count as a mismatch. For example, with 2 places, 100.004 and 100.001 both
            // round to 100.00 and match.
            var decimals = await GlobalLogic.GetDecimalPlaces(db);
            var groupCodes = new List<string> { "CTC_O", "CTC_P" };
            // Only rows with no company income category are considered, which leaves the single
            // total row per group that the Single calls below expect.
            var items = db.TRCTCItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.TRYearID == trYearId
                && groupCodes.Contains(x.CalculationGroup.GroupCode)
                && x.CompanyIncomeCategoryID == null).ToList();

            // Single throws if there is not exactly one CTC_O row for the year.
            var limitUsed = Math.Round(items.Single(x => x.CalculationGroup.GroupCode == "CTC_O").NewCalculationValue, decimals);
            // The CTC_P row is the one whose calculation item has Sequence 6. Rows without a
            // calculation item are skipped so that the Sequence access cannot hit a null.
            var limit = Math.Round(items.Single(x => x.CalculationGroup.GroupCode == "CTC_P" && x.CalculationItem != null && x.CalculationItem.Sequence == 6).NewCalculationValue, decimals);

            return limitUsed != limit;
        }

        /// <summary>
        /// MoveItemDown
        /// </summary>
        public static async Task MoveItemDown(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If this call throws, the finally block never
            // runs.
            await GetLockOrFail(db, lockInfo);

            try
            {
                var ctcItem = DatabaseSelector.SelectTRCTCItems(db, trYearID).FilterItem(currentItemID);
                var items = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
                var groupItems = items.FilterByGroup(ctcItem.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                // A group with one item has nowhere to move, so the method returns without saving.
                if (groupItems.Count == 1) return;

                // CalculationItemID.Value throws if this CTC row has no linked calculation item.
                var item = items.FilterItem(ctcItem.CalculationItemID.Value);
                var group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);

                var ty = DatabaseSelector.SelectTRYear(db, trYearID);
                var mappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID).FilterByType("TRCTC");

                var newList = new List<CalculationItem>();
                foreach (var groupItem in groupItems)
                    newList.Add(groupItem);

                var oldSequence = newList.IndexOf(item);
                // A negative index means the item is not in the group. An index of Count - 1 means
                // it is already last, so with three items, index 2 cannot move down.
                if (oldSequence < 0 || oldSequence >= newList.Count - 1) return;
                newList.RemoveAt(oldSequence);
                // Removing the item and reinserting it one index later swaps it with the next
                // item.
                newList.Insert(oldSequence + 1, item);

                // Now we overwrite
                for (int i = 0; i < newList.Count; i++)
                    InitHelper.ProxyWithCopyBack(newList[i], ci => ci, (o) => o.Sequence = i);

                // Persists the renumbered items. After the loop, Sequence runs from 0 to n-1 in
                // the new order.
                await db.SaveChangesAsync();
            }
            finally // We want to remove the lock if one exists
            {
                // Only once-off locks are removed here. Other locks stay held by the caller.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// MoveItemUp
        /// </summary>
        public static async Task MoveItemUp(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
        {
            await GetLockOrFail(db, lockInfo);

            try
            {
                var ctcItem = DatabaseSelector.SelectTRCTCItems(db, trYearID).FilterItem(currentItemID);
                var items = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
                var groupItems = items.FilterByGroup(ctcItem.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                // Same early exit as the move down: a single item cannot change position.
                if (groupItems.Count == 1) return;

                var item = items.FilterItem(ctcItem.CalculationItemID.Value);
                var group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);

                var ty = DatabaseSelector.SelectTRYear(db, trYearID);
                var mappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID).FilterByType("TRCTC");

                var newList = new List<CalculationItem>();
                foreach (var groupItem in groupItems)
                    newList.Add(groupItem);

                // Remember that the list was filtered for CTC items only
                var oldSequence = newList.IndexOf(item);
                // An index of 0 means the item is already first, and -1 means it is not in the
                // group.
                if (oldSequence <= 0) return;
                newList.RemoveAt(oldSequence);
                // Reinserting at the previous index swaps the item with the one above it. For
                // example, index 2 becomes index 1.
                newList.Insert(oldSequence - 1, item);

                // Now we overwrite
                for (int i = 0; i < newList.Count; i++)
                    InitHelper.ProxyWithCopyBack(newList[i], ci => ci, (o) => o.Sequence = i);

                // Saves the renumbered sequences in the same way as the move down.
                await db.SaveChangesAsync();
            }
            finally // We want to remove the lock if one exists
            {
                // The once-off lock is released even after an early return or an exception.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
