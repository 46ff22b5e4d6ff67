/*
 * Moves a CTC calculation item one step within its calculation group by renumbering the whole
 * group. Each method takes the lock and finds the CTC item by ID among the header's CTC items. It
 * then keeps the header's CTC calculation items that share that item's group, sorted by Sequence,
 * moves the linked calculation item one slot and saves Sequence values 0 to n-1. The finally block
 * releases a once-off screen lock, and this also happens on the early return for a one-item group.
 */
using System; 
using System.Collections.Concurrent; 
using System.Collections.Generic; 
using System.Data; 
using System.Data.Entity; 
using System.Linq; 
using System.Threading.Tasks; 
 
using Newtonsoft.Json; 
 
using RenveFen.Data; 
using RenveFen.Framework.Model; 
using RenveFen.Framework.Model.Entities; 
using RenveFen.Utilities; 
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
 
namespace RenveFen.Logic 
{ 
	public static partial class CTCLogic 
	{ 
		/// <summary>
		/// Moves the item one slot later in its group; the last item stays last.
		/// </summary>
		public static async Task MoveItemDown(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo) 
		{ 
			// This call runs before the try, so if taking the lock fails, the finally block and
			// its lock release are skipped.
			await AccessLogic.GetLockOrFail(db, lockInfo); 
			try 
			{ 
				CTCItem ctcItem = RenveFen.Framework.Model.EnumerableFilter.FilterItem(RenveFen.Framework.Model.DatabaseSelector.SelectCTCItems(db, calcHeaderID), currentItemID); 
				List<CalculationItem> allCtcCalculationItems = RenveFen.Framework.Model.FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID); 
				List<CalculationItem> lstOfCalcItems = new List<CalculationItem>(allCtcCalculationItems.FilterByGroup(ctcItem.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList()); 
				// A group of one has nothing to swap with, and returning here still runs the
				// finally block.
				if (lstOfCalcItems.Count == 1) 
				{ 
					return; 
				} 
				@CalculationItem calcItem = RenveFen.Framework.Model.EnumerableFilter.FilterItem(allCtcCalculationItems, (long?) ctcItem.CalculationItemID.Value); 
				RenveFen.Framework.Model.DatabaseSelector.SelectCalculationGroup(db, calcItem.CalculationGroupID); 
				@CalcHeader cll = await RenveFen.Framework.Model.DatabaseSelector.SelectCalcHeader(db, calcHeaderID); 
				var wsmDef = RenveFen.Framework.Model.EnumerableFilter.FilterByType(RenveFen.Framework.Model.DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", cll.TaxPeriodId), "CTC"); 
				List<CalculationItem> sortCalcItems = new List<CalculationItem>(); 
				foreach (CalculationItem item in lstOfCalcItems) 
				{ 
					sortCalcItems.Add(item); 
				} 
				// The calculation item must be in the group list, because IndexOf returns -1
				// otherwise and RemoveAt then throws.
				int idx = sortCalcItems.IndexOf(calcItem); 
				sortCalcItems.RemoveAt(idx); 
				// After the removal the list is one shorter, so the clamp keeps the last item in
				// place. Example: with [A,B,C], moving B gives idx 1, then [A,C], then insert at
				// 2, giving [A,C,B]. Moving C gives idx 2, then [A,B], then insert at
				// Math.Min(3,2)=2, so the order is unchanged.
				sortCalcItems.Insert(Math.Min(idx + 1, sortCalcItems.Count), calcItem); 
				// Every item in the group gets its position as Sequence, not only the two that
				// swapped, so gaps or repeated values become 0..n-1.
				for (int i = 0; i < sortCalcItems.Count; i++) 
				{ 
					@CalculationItem item1 = sortCalcItems[i]; 
					InitHelper.ProxyWithCopyBack(item1, x => db.CalculationItem.Attach(x), x => 
					{ 
						x.Sequence = i; 
						db.Entry(x).State = EntityState.Modified; 
					}); 
				} 
				// All the sequence changes are written in one save.
				await db.SaveChangesAsync(); 
				lstOfCalcItems = null; 
				calcItem = null; 
			} 
			finally 
			{ 
				// Only once-off locks are removed here; other locks are left in place.
				if (lockInfo.OnceOff) 
				{ 
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo); 
				} 
			} 
		} 

		/// <summary>
		/// Works like MoveItemDown but moves the item one slot earlier; the first item stays first.
		/// </summary>
		public static async Task MoveItemUp(IRenveFenDbContext db, int calcHeaderID, long currentItemID, LockInfo lockInfo) 
		{ 
			await AccessLogic.GetLockOrFail(db, lockInfo); 
			try 
			{ 
				CTCItem ctcItem = RenveFen.Framework.Model.EnumerableFilter.FilterItem(RenveFen.Framework.Model.DatabaseSelector.SelectCTCItems(db, calcHeaderID), currentItemID); 
				List<CalculationItem> allCtcCalculationItems = RenveFen.Framework.Model.FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID); 
				List<CalculationItem> lstOfCalcItems = new List<CalculationItem>(allCtcCalculationItems.FilterByGroup(ctcItem.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList()); 
				if (lstOfCalcItems.Count == 1) 
				{ 
					return; 
				} 
				@CalculationItem calcItem = RenveFen.Framework.Model.EnumerableFilter.FilterItem(allCtcCalculationItems, (long?) ctcItem.CalculationItemID.Value); 
				RenveFen.Framework.Model.DatabaseSelector.SelectCalculationGroup(db, calcItem.CalculationGroupID); 
				@CalcHeader cll = await RenveFen.Framework.Model.DatabaseSelector.SelectCalcHeader(db, calcHeaderID); 
				var wsmDef = RenveFen.Framework.Model.EnumerableFilter.FilterByType(RenveFen.Framework.Model.DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", cll.TaxPeriodId), "CTC"); 
				List<CalculationItem> sortCalcItems = new List<CalculationItem>(); 
				foreach (CalculationItem item in lstOfCalcItems) 
				{ 
					sortCalcItems.Add(item); 
				} 
				int idx = sortCalcItems.IndexOf(calcItem); 
				sortCalcItems.RemoveAt(idx); 
				// Example: with [A,B,C], moving B gives idx 1, then [A,C], then insert at 0,
				// giving [B,A,C]. Moving A gives idx 0, then insert at Math.Max(-1,0)=0, so the
				// order is unchanged.
				sortCalcItems.Insert(Math.Max(idx - 1, 0), calcItem); 
				for (int i = 0; i < sortCalcItems.Count; i++) 
				{ 
					@CalculationItem item1 = sortCalcItems[i]; 
					InitHelper.ProxyWithCopyBack(item1, x => db.CalculationItem.Attach(x), x => 
					{ 
						x.Sequence = i; 
						db.Entry(x).State = EntityState.Modified; 
					}); 
				} 
				await db.SaveChangesAsync(); 
				lstOfCalcItems = null; 
				calcItem = null; 
			} 
			finally 
			{ 
				if (lockInfo.OnceOff) 
				{ 
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo); 
				} 
			} 
		} 
	} 
} 
