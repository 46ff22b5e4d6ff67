/*
 * Provides lock-guarded editor actions for TRDTC items: mapping a DT item to a list of CT items,
 * and moving an item's calculation item one place down or up within its calculation group. Each
 * method takes a lock through AccessLogic.GetLockOrFail, does its work, saves once, and in a
 * finally block removes the screen lock when the lock is once-off. The move methods copy the
 * group's items in Sequence order, shift the current item, then renumber every item before saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		#region methods

		#region popup editor methods

		public static async Task MapItems(IRenveFenDbContext db, int trYearID, long trDTItemID, System.Collections.Generic.List<MapInfo> trCTItems, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				// Each mapped item is added through AddDTMappingPassthrough, and the whole batch
				// is persisted by the single save below.
				foreach (MapInfo mapInfo in trCTItems)
					AddDTMappingPassthrough(db, trYearID, trDTItemID, mapInfo.ID, lockInfo);

				await db.SaveChangesAsync();
			}
			finally
			{
				// Runs even when mapping or saving throws, so a once-off lock is released on
				// failure as well as success.
				if (lockInfo.OnceOff)
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}

		#endregion

		#region setup editor methods

		public static async Task MoveItemDown(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				TRDTCItem currentItem = (await db.SelectTRDTCItems(trYearID)).FilterItem(currentItemID);
				List<CalculationItem> cItemsByTR = db.SelectCalculationItemsDTCByTaxReturn(trYearID);
				List<CalculationItem> sortedItemsByGroup = cItemsByTR
					.FilterByGroup(currentItem.CalculationGroupID)
					.OrderBy(ci => ci.Sequence)
					.ToList();

				// A group with only one item has nothing to reorder, so nothing is saved, but the
				// finally block still releases a once-off lock.
				if (sortedItemsByGroup.Count != 1)
				{
					CalculationItem currentCI = cItemsByTR.FilterItem(currentItem.CalculationItemID.Value);
					db.SelectCalculationGroup(currentCI.CalculationGroupID);
					db.SelectTRYear(trYearID);
					db.TrackWorksheetMappingsByCalculationTypeAndID("TR", trYearID).FilterByType("TRDTC");

					List<CalculationItem> reorderedCalItemsForGroup = new List<CalculationItem>();
					foreach (var calculationItem in sortedItemsByGroup)
						reorderedCalItemsForGroup.Add(calculationItem);

					int index = reorderedCalItemsForGroup.IndexOf(currentCI);
					reorderedCalItemsForGroup.RemoveAt(index);
					// Example: with [A,B,C,D] and B at index 1, removal gives [A,C,D] and
					// insertion at Min(2,3) gives [A,C,B,D]. The last item, D at index 3, is
					// reinserted at Min(4,3)=3 and stays last.
					reorderedCalItemsForGroup.Insert(System.Math.Min(index + 1, reorderedCalItemsForGroup.Count), currentCI);

					// Each item in the new order is passed with a lambda that sets its Sequence to
					// i + 1.
					for (int i = 0; i < reorderedCalItemsForGroup.Count; i++)
						InitHelper.ProxyWithCopyBack(reorderedCalItemsForGroup[i],(CalculationItem ci) => 
						{ 
							ci.Sequence = i + 1; 
							return ci; 
						});
					
					
					await db.SaveChangesAsync();
				}
			}
			finally
			{
				if (lockInfo.OnceOff)
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}

		public static async Task MoveItemUp(IRenveFenDbContext db, int trYearID, long currentItemID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				TRDTCItem currentItem = (await db.SelectTRDTCItems(trYearID)).FilterItem(currentItemID);
				List<CalculationItem> cItemsByTR = db.SelectCalculationItemsDTCByTaxReturn(trYearID);
				List<CalculationItem> sortedItemsByGroup = cItemsByTR
						.FilterByGroup(currentItem.CalculationGroupID)
						.OrderBy(ci => ci.Sequence)
						.ToList();

				if (sortedItemsByGroup.Count != 1)
				{
					CalculationItem currentCI = cItemsByTR.FilterItem(currentItem.CalculationItemID);
					db.SelectCalculationGroup(currentCI.CalculationGroupID);
					db.SelectTRYear(trYearID);
					db.TrackWorksheetMappingsByCalculationTypeAndID("TR", trYearID).FilterByType("TRDTC");

					List<CalculationItem> reorderedCalItemsForGroup = new List<CalculationItem>();
					foreach (var calculationItem in sortedItemsByGroup)
						reorderedCalItemsForGroup.Add(calculationItem);

					int index = reorderedCalItemsForGroup.IndexOf(currentCI);
					reorderedCalItemsForGroup.RemoveAt(index);
					// Example: C at index 2 in [A,B,C,D] is reinserted at index 1, giving
					// [A,C,B,D]. The first item is reinserted at Max(-1,0)=0 and stays first.
					reorderedCalItemsForGroup.Insert(System.Math.Max(index - 1, 0), currentCI);

					for (int i = 0; i < reorderedCalItemsForGroup.Count; i++)
						InitHelper.ProxyWithCopyBack(reorderedCalItemsForGroup[i],(ci) => { ci.Sequence = i + 1; return ci; });
					
					await db.SaveChangesAsync();
				}
			}
			finally
			{
				if (lockInfo.OnceOff)
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}

		#endregion

		#endregion
	}
}
