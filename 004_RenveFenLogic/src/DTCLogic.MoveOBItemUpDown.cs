using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        public static async Task MoveOBItemDown(
            IRenveFenDbContext db,
            int calcHeaderID,
            long currentItemID,
            LockInfo lockInfo
        )
        {
            // The lock is taken before the try, so a failed lock attempt skips the finally and
            // never removes a lock this call did not obtain.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                DTCItem dtcItem = DatabaseSelector.SelectDTCItem(db, currentItemID);
                List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
                // Only items in the same group as the moved item are reordered; sorting by
                // Sequence gives the current on-screen order before the swap.
                List<CalculationItem> list = calculationItems.FilterByGroup(dtcItem.CalculationGroupID).OrderBy<CalculationItem, int>(ci => ci.Sequence).ToList<CalculationItem>();
                // A group with a single item has nothing to swap with, so the method returns
                // without saving.
                if (list.Count == 1)
                    return;
                CalculationItem calculationItem = calculationItems.FilterItem(new long?(dtcItem.CalculationItemID.Value));
                List<CalculationItem> calculationItemList1 = new List<CalculationItem>();
                foreach (CalculationItem current in list)
                    calculationItemList1.Add(current);
                int index1 = calculationItemList1.IndexOf(calculationItem);
                calculationItemList1.RemoveAt(index1);
                // If the item is already last, index2 equals the shortened list's count, so Insert
                // appends it and the order is unchanged.
                int index2 = index1 + 1;
                calculationItemList1.Insert(index2, calculationItem);
                // Renumbers every item in the group from 1 upward, so sequences stay contiguous
                // after the move even if the stored values had gaps.
                for (int index3 = 0; index3 < calculationItemList1.Count; ++index3)
                    InitHelper.ProxyWithCopyBack<CalculationItem>(calculationItemList1[index3], ci => ci, ci => ci.Sequence = index3 + 1);
                await db.SaveChangesAsync();
            }
            finally
            {
                // A once-off lock lasts only for this action and is removed even when the move
                // throws or returns early.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task MoveOBItemUp(
            IRenveFenDbContext db,
            int calcHeaderID,
            long currentItemID,
            LockInfo lockInfo
        )
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                DTCItem dtcItem = DatabaseSelector.SelectDTCItem(db, currentItemID);
                List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
                List<CalculationItem> list = calculationItems.FilterByGroup(dtcItem.CalculationGroupID).OrderBy<CalculationItem, int>(ci => ci.Sequence).ToList<CalculationItem>();
                if (list.Count == 1)
                    return;
                CalculationItem calculationItem = calculationItems.FilterItem(new long?(dtcItem.CalculationItemID.Value));
                List<CalculationItem> calculationItemList1 = new List<CalculationItem>();
                foreach (CalculationItem current in list)
                    calculationItemList1.Add(current);
                // If the item is already first, index1 is 0 and index2 becomes -1, so Insert
                // throws and nothing is saved; the lock is still released by the finally block.
                int index1 = calculationItemList1.IndexOf(calculationItem);
                calculationItemList1.RemoveAt(index1);
                int index2 = index1 - 1;
                calculationItemList1.Insert(index2, calculationItem);
                // Renumbers every item in the group from 1 upward, so sequences stay contiguous
                // after the move even if the stored values had gaps.
                for (int index3 = 0; index3 < calculationItemList1.Count; ++index3)
                    InitHelper.ProxyWithCopyBack<CalculationItem>(calculationItemList1[index3], ci => ci, ci => ci.Sequence = index3 + 1);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if NOT_YET_COMPILING // another program: FetchHelper.SelectCalcHeaderAsync, DoesEmbeddingRatePaceExceedsMR, TPMessageBox, NativeDbUtils_Hack, LockInfo.LockType/LockedByName exist nowhere (uncalled)
        /// <summary>
        /// Embeds the item into its linked calculation, asking the user first when the embed rates
        /// would pass the initial rate; a -1 result from the check ends the action without
        /// embedding.
        /// </summary>
        public static async Task EmbedToLinkDTCChor(
            IRenveFenDbContext db,
            LockInfo lockInfo,
            long dtcItemID
        )
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                DTCItem dtcItem = DatabaseSelector.SelectDTCItem(db, dtcItemID);
                CalcHeader ch = await FetchHelper.SelectCalcHeaderAsync(db, dtcItem.CalcHeaderID);
                bool result;
                switch (await DoesEmbeddingRatePaceExceedsMR(db, dtcItemID))
                {
                    case -1:
                        return;
                    case 1:
                        result = await TPMessageBox.ShowInfoOkCancelAsync("The sum of Embed Rates in all DTC Items cannot exceed to the initial MR.\n\nDo you want to proceed?");
                        break;
                    default:
                        result = true;
                        break;
                }
                // Cancelling the confirmation leaves the calculation unchanged.
                if (result)
                    NativeDbUtils_Hack.EmbedToLinkDTCChor(db, ch.CalcHeaderID, lockInfo.LockType, lockInfo.LockedByName);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif
    }
}
