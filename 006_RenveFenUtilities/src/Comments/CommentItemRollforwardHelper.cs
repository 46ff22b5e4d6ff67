/*
 * Bridges old item IDs, keyed together with a calculation type, to new item objects.
 * AddBridgeMapping appends pairs to a per-instance list that GetNewItem scans, so each pair must
 * be added before it is requested.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Comments
{
    public class CommentItemRollforwardHelper
    {
		private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CommentItemRollforwardHelper));

		public class ItemBridgeMap
		{
			public string CalculationType;

			public long? oldItemID;

			public object newItem;

			public ItemBridgeMap(string calcType, long? oldID, object newID)
			{
				this.CalculationType = calcType;
				this.oldItemID = oldID;
				this.newItem = newID;
			}
		}

		List<ItemBridgeMap> itemBridges = new List<ItemBridgeMap>();

		public void AddBridgeMapping(string calcType, long? oldID, object newID)
		{
			try
			{
				var itemBridgeMap = new ItemBridgeMap(calcType, oldID, newID);
				this.itemBridges.Add(itemBridgeMap);
			}
			catch (System.Exception _exception)
			{
				throw;
			}
		}

		public T GetNewItem<T>(string calcType, long? id)
		{
			T returnID;
			try
			{
				// First throws when no pair matches, and when duplicates exist the earliest added
				// wins; a null id matches an entry whose oldItemID is null, and the cast throws if
				// newItem is not a T.
				returnID = (T)this.itemBridges.First(x => x.CalculationType == calcType && x.oldItemID == id).newItem;
			}
			catch (System.Exception _exception)
			{
				throw;
			}
			return returnID;
		}
	}
}
