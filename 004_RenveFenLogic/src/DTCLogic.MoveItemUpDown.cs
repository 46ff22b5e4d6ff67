/*
 * Moves one DTC calculation item a single place within its calculation group and saves the new
 * order. Both methods take the lock, find the target through the header's DTC items, sort its
 * group by Sequence, move it in a working list, write list positions back as Sequence values and
 * save. A once-off lock is released in finally, so this also happens on early return or an
 * exception.
 */
#pragma warning disable
#nullable disable

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Forms;

using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using RenveFen.Logic;
using RenveFen.Logic.Global;
using AutoMapper;

namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{
		public static async Task MoveItemDown(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
		{
			// Taken before the try, so if acquiring the lock throws, the finally that releases it
			// never runs.
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
				{
					// The DTC item only supplies the group and calculation item IDs; the
					// calculation items themselves come from the same header's list.
					var (dtcItem, dtcCalcItems) = (EnumerableFilter.FilterItem(await DatabaseSelector.SelectDTCItems(db, calcHeaderID), currentItemID), FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID));
					var groupItems = EnumerableFilter.FilterByGroup(dtcCalcItems, dtcItem.CalculationGroupID);
					var calcItems = groupItems.OrderBy(ci => ci.Sequence).ToList();
					// A group of zero or one item has nothing to reorder; returning here still
					// runs the finally.
					if (calcItems.Count <= 1)
					{
						return;
					}
					var calcItem = EnumerableFilter.FilterItem(dtcCalcItems, dtcItem.CalculationItemID);
					int idx = 0;
					var calcGroup = DatabaseSelector.SelectCalculationGroup(db, calcItem.CalculationGroupID);
					var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
					var wsMappings = EnumerableFilter.FilterByType(DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId), "DTC");
					var tempList = new List<CalculationItem>();
					foreach (var item in calcItems)
					{
						tempList.Add(item);
					}
					// The item must be found in the group list, or RemoveAt gets -1.
					idx = tempList.IndexOf(calcItem);
					tempList.RemoveAt(idx);
					// After removal the list is one shorter. For [A,B,C,D], moving B (idx 1) gives
					// [A,C,D], and inserting at 2 gives [A,C,B,D]. Moving the last item D gives
					// [A,B,C], and Add keeps it last.
					if (idx + 1 < tempList.Count)
					{
						tempList.Insert(idx + 1, calcItem);
					}
					else
					{
						tempList.Add(calcItem);
					}
					// Each item's list position becomes its Sequence, so the group is renumbered
					// 0..n-1 even if the old values had gaps.
					for (int i = 0; i < tempList.Count; i++)
					{
						// The first callback looks up the tracked row by CalculationItemID; the
						// second assigns the position i.
						InitHelper.ProxyWithCopyBack(tempList[i], (c) =>
						{
							return db.CalculationItem.Find(c.CalculationItemID);
						}, (c) =>
						{
							c.Sequence = i;
						}
						);
					}
					// One save commits every renumbered row.
					await db.SaveChangesAsync();
				}
				finally { if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo); }
		}

		public static async Task MoveItemUp(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
				{
					var (dtcItem, dtcCalcItems) = (EnumerableFilter.FilterItem(await DatabaseSelector.SelectDTCItems(db, calcHeaderID), currentItemID), FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID));
					var groupItems = EnumerableFilter.FilterByGroup(dtcCalcItems, dtcItem.CalculationGroupID);
					var calcItems = groupItems.OrderBy(ci => ci.Sequence).ToList();
					if (calcItems.Count <= 1)
					{
						return;
					}
					var calcItem = EnumerableFilter.FilterItem(dtcCalcItems, dtcItem.CalculationItemID);
					int idx = 0;
					var calcGroup = DatabaseSelector.SelectCalculationGroup(db, calcItem.CalculationGroupID);
					var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
					var wsMappings = EnumerableFilter.FilterByType(DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId), "DTC");
					var tempList = new List<CalculationItem>();
					foreach (var item in calcItems)
					{
						tempList.Add(item);
					}
					idx = tempList.IndexOf(calcItem);
					tempList.RemoveAt(idx);
					// Moving the first item up wraps it to the end: [A,B,C,D] becomes [B,C,D,A].
					if (idx == 0)
					{
						tempList.Add(calcItem);
					}
					else
					{
						// For [A,B,C,D], moving C (idx 2) leaves [A,B,D], and inserting at 1 gives
						// [A,C,B,D].
						tempList.Insert(idx - 1, calcItem);
					}

					// Renumbered the same way as in MoveItemDown, from 0 in list order.
					for (int i = 0; i < tempList.Count; i++)
					{
						InitHelper.ProxyWithCopyBack(tempList[i], (c) =>
						{
							return db.CalculationItem.Find(c.CalculationItemID);
						}, (c) =>
						{
							c.Sequence = i;
						}
						);
					}
					await db.SaveChangesAsync();
				}
				finally { if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo); }
		}
	}
}
