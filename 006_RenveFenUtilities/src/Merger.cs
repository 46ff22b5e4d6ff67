namespace RenveFen.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	/// <summary>
	/// Compares an old (left) and new (right) list by key; R must be comparable so keys can be
	/// sorted and equatable so they can be hashed.
	/// </summary>
	public class Merger<T, R> where R : IComparable<R>, IEquatable<R>
	{
		readonly Func<T, R> getKey;
		readonly Predicate<R> isBlank;
		readonly List<T> leftList, rightList;
		ReadOnlyCollection<R> newKeys, deletedKeys, duplicateKeys, movedKeys;

		public MergerResults GetResults()
		{
			return new MergerResults(NewKeys, DeletedKeys, DuplicateKeys, MovedKeys);
		}

		public Func<T, R> GetKey
		{
			get { return getKey; }
		}

		public Predicate<R> IsBlank
		{
			get { return isBlank; }
		}

		public event EventHandler<IndexedItemEventArgs<T>> ItemSaved;

		public event EventHandler<IndexedItemEventArgs<T>> ItemRestored;

		public event EventHandler<IndexedItemEventArgs<T>> ItemAdded;

		public event EventHandler<ItemMovedEventArgs<T>> ItemMoved;

		public event EventHandler<ItemDeletedEventArgs<T>> ItemDeleted;

		public event EventHandler<IndexedItemEventArgs<T>> ItemCopied;

		public List<T> LeftList
		{
			get { return leftList; }
		}

		public List<T> RightList
		{
			get { return rightList; }
		}

		public ReadOnlyCollection<R> NewKeys
		{
			get { return newKeys; }

			private set { newKeys = value; }
		}

		public ReadOnlyCollection<R> DeletedKeys
		{
			get { return deletedKeys; }

			private set { deletedKeys = value; }
		}

		public ReadOnlyCollection<R> DuplicateKeys
		{
			get { return duplicateKeys; }

			private set { duplicateKeys = value; }
		}

		public ReadOnlyCollection<R> MovedKeys
		{
			get { return movedKeys; }

			private set { movedKeys = value; }
		}

		public class MergerResults
		{
			public MergerResults(ReadOnlyCollection<R> newKeys, ReadOnlyCollection<R> deletedKeys, ReadOnlyCollection<R> duplicateKeys, ReadOnlyCollection<R> movedKeys)
			{
				NewKeys = newKeys;
				DeletedKeys = deletedKeys;
				DuplicateKeys = duplicateKeys;
				MovedKeys = movedKeys;
			}

			public ReadOnlyCollection<R> NewKeys { get; }

			public ReadOnlyCollection<R> DeletedKeys { get; }

			public ReadOnlyCollection<R> DuplicateKeys { get; }

			public ReadOnlyCollection<R> MovedKeys { get; }
		}

		/// <summary>
		///     Merger class constructor
		/// </summary>
		/// <param name="leftList">The OLD data list</param>
		/// <param name="rightList">The NEW data list</param>
		/// <param name="getKey">Function to get the key from an item</param>
		public Merger(List<T> leftList, List<T> rightList, Func<T, R> getKey, Predicate<R> isBlank)
		{
			// The lists are copied, so later changes to the caller's lists do not affect the
			// analysis or the merge.
			this.leftList = new List<T>(leftList);
			this.rightList = new List<T>(rightList);
			this.getKey = getKey;
			this.isBlank = isBlank;

			// This is where our work is done
			AnalyseData();
		}

		void AnalyseData()
		{
			// Keys in their list order, used for positions
			var leftOrder = LeftList.Select(v => GetKey(v)).Where(v => ! IsBlank(v)).ToList();
			var rightOrder = RightList.Select(v => GetKey(v)).Where(v => ! IsBlank(v)).ToList();

			// Get list of keys from OldData
			var leftKeys = leftOrder.OrderBy(v => v).ToList();

			// Get list of keys from NewData
			var rightKeys = rightOrder.OrderBy(v => v).ToList();

			// Create a hashset of left keys (old)
			var leftKeySet = new HashSet<R>(leftKeys);
			// Create a hashset of right keys (new)
			var rightKeySet = new HashSet<R>(rightKeys);

			// Find deleted keys (i.e., from old data not in new data)
			DeletedKeys = new ReadOnlyCollection<R>(leftKeys.Where(v => ! rightKeySet.Contains(v)).Distinct().ToList());
			// Find new keys (i.e., from new data not in old data)
			NewKeys = new ReadOnlyCollection<R>(rightKeys.Where(v => ! leftKeySet.Contains(v)).Distinct().ToList());

			var duplicateKeys = new List<R>();
			var movedKeys = new List<R>();

			// Create a dictionary for fast lookups of key positions
			var leftKeyPositions = new Dictionary<R, int>();
			var rightKeyPositions = new Dictionary<R, int>();
			var rightKeyCount = new Dictionary<R, int>();

			// Only the first position of a repeated key is kept.
			for (var i = 0; i < leftOrder.Count; i++)
			{
				if (! leftKeyPositions.ContainsKey(leftOrder[i]))
					leftKeyPositions[leftOrder[i]] = i;
			}

			for (var i = 0; i < rightOrder.Count; i++)
			{
				var key = rightOrder[i];
				if (! rightKeyPositions.ContainsKey(key))
					rightKeyPositions[key] = i;
				if (rightKeyCount.ContainsKey(key))
					rightKeyCount[key]++;
				else
					rightKeyCount[key] = 1;
			}

			// Find moved and duplicate keys
			foreach (var key in rightKeys.Where(v => leftKeySet.Contains(v)).Distinct())
			{
				// A key is a duplicate only when it occurs more than once on the new side and is
				// also on the old side.
				if (rightKeyCount[key] > 1)
					duplicateKeys.Add(key);
				if (leftKeyPositions[key] != rightKeyPositions[key])
					movedKeys.Add(key);
			}

			DuplicateKeys = new ReadOnlyCollection<R>(duplicateKeys);
			MovedKeys = new ReadOnlyCollection<R>(movedKeys);
		}

		/// <summary>
		///     Raises the <see cref="ItemSaved" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="IndexedItemEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="IndexedItemEventArgs{T}.Index" /> value will contain the old index of the operation.
		/// </param>
		protected virtual void OnItemSaved(IndexedItemEventArgs<T> e)
		{
			var handler = ItemSaved;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Raises the <see cref="ItemRestored" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="IndexedItemEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="IndexedItemEventArgs{T}.Index" /> value will contain the new index of the operation.
		/// </param>
		protected virtual void OnItemRestored(IndexedItemEventArgs<T> e)
		{
			var handler = ItemRestored;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Raises the <see cref="ItemAdded" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="IndexedItemEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="IndexedItemEventArgs{T}.Index" /> value will contain the new index of the operation.
		/// </param>
		protected virtual void OnItemAdded(IndexedItemEventArgs<T> e)
		{
			var handler = ItemAdded;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Raises the <see cref="ItemMoved" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="ItemMovedEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="ItemMovedEventArgs{T}.NewIndex" /> value will contain the new index of the operation.
		/// </param>
		protected virtual void OnItemMoved(ItemMovedEventArgs<T> e)
		{
			var handler = ItemMoved;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Raises the <see cref="ItemDeleted" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="ItemDeletedEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="ItemDeletedEventArgs{T}.OldIndex" /> value will contain the old index of the operation.
		/// </param>
		protected virtual void OnItemDeleted(ItemDeletedEventArgs<T> e)
		{
			var handler = ItemDeleted;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Raises the <see cref="ItemCopied" /> event.
		/// </summary>
		/// <param name="e">
		///     An <see cref="IndexedItemEventArgs{T}" /> that contains the event data. Note that the
		///     <see cref="IndexedItemEventArgs{T}.Index" /> value will contain the new index of the operation.
		/// </param>
		protected virtual void OnItemCopied(IndexedItemEventArgs<T> e)
		{
			var handler = ItemCopied;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		///     Merges the left and right lists and raises the relevant events for each item processed.
		/// </summary>
		/// <remarks>
		///     This is the full merge function that will process all comparisons and then raise events for each
		///     step taken to merge the data sets.
		/// </remarks>
		public Tuple<List<T>, SortedDictionary<int, T>, SortedDictionary<int, T>> MergeData(List<R> deletedKeysToKeep = null, Func<T, T> processKeptDeletedItem = null)
		{
			var deletedKeySet = new HashSet<R>(DeletedKeys);
			var deletedKeysToKeepSet = deletedKeysToKeep != null ? new HashSet<R>(deletedKeysToKeep) : null;
			var restoreCount = deletedKeysToKeepSet == null ? 0 : LeftList.Select(v => GetKey(v)).Count(key => ! IsBlank(key) && deletedKeySet.Contains(key) && deletedKeysToKeepSet.Contains(key));

			// Runs from the last index down, so deletions are reported highest index first and
			// earlier indexes stay valid while handlers remove rows.
			for (var index = LeftList.Count - 1; index >= 0; index--)
			{
				var item = LeftList[index];
				var key = GetKey(item);
				if (IsBlank(key) || !deletedKeySet.Contains(key))
					continue;
				if (deletedKeysToKeepSet?.Contains(key) == true)
				{
					OnItemDeleted(new ItemDeletedEventArgs<T>(item, index, true));
					// restoreCount counts down, so saved rows are numbered in ascending order to
					// match restoringIndex below, which numbers the restored rows in ascending new order.
					restoreCount--;
					OnItemSaved(new IndexedItemEventArgs<T>(item, index, restoreCount));
					continue;
				}

				OnItemDeleted(new ItemDeletedEventArgs<T>(item, index, false));
			}

			var mergePlan = BuildMergePlan(deletedKeysToKeep, processKeptDeletedItem);
			var currentIndexes = LeftList.Select((item, index) => new { item, index })
				.Where(x => !deletedKeySet.Contains(GetKey(x.item)))
				.Select(x => x.index)
				.ToList();

			var plannedOriginalIndexes = mergePlan.Rows
				.Where(r => !r.IsNew && !r.IsKeptDeleted && r.OriginalIndex.HasValue)
				.Select(r => r.OriginalIndex.Value)
				.ToList();

			// Walks the planned order and, wherever it differs, moves the run of left rows that
			// already follow each other into place as one block. Example: current [0,1,2] and
			// planned [1,2,0] raise a single move of two rows, from index 1 to index 0.
			for (var orderIndex = 0; orderIndex < plannedOriginalIndexes.Count; orderIndex++)
			{
				if (currentIndexes[orderIndex] == plannedOriginalIndexes[orderIndex])
					continue;

				// Searching from orderIndex onward skips the slots already put in order.
				var oldIndex = currentIndexes.IndexOf(plannedOriginalIndexes[orderIndex], orderIndex);
				var count = 1;
				while (orderIndex + count < plannedOriginalIndexes.Count &&
						oldIndex + count < currentIndexes.Count &&
						currentIndexes[oldIndex + count] == plannedOriginalIndexes[orderIndex + count])
					count++;
				// The move is applied to currentIndexes too, so later comparisons see the order
				// the event handlers have been told about.
				var moved = currentIndexes.GetRange(oldIndex, count);
				currentIndexes.RemoveRange(oldIndex, count);
				currentIndexes.InsertRange(orderIndex, moved);
				var movedItem = LeftList[moved[0]];
				OnItemMoved(new ItemMovedEventArgs<T>(movedItem, oldIndex, orderIndex, count));
			}

			// Events are raised in new-list order: restored, added or copied, one per plan row.
			var restoringIndex = 0;
			for (var newIndex = 0; newIndex < mergePlan.Rows.Count; newIndex++)
			{
				var row = mergePlan.Rows[newIndex];
				if (row.IsKeptDeleted)
				{
					OnItemRestored(new IndexedItemEventArgs<T>(row.Item, newIndex, restoringIndex));
					restoringIndex++;
					continue;
				}

				if (row.IsNew)
				{
					OnItemAdded(new IndexedItemEventArgs<T>(row.Item, newIndex));
					continue;
				}

				OnItemCopied(new IndexedItemEventArgs<T>(row.Item, newIndex));
			}

			// Returns the merged items, the new items by their merged index, and the original kept
			// deleted items by their merged index.
			var result = new Tuple<List<T>, SortedDictionary<int, T>, SortedDictionary<int, T>>(
				mergePlan.Rows.Select(r => r.Item).ToList(),
				mergePlan.NewItems,
				mergePlan.DeletedItems);

			return result;
		}

		/// <summary>
		/// Builds the merged order: right rows in their order, each paired with a remaining left
		/// row of the same key, with chosen deleted left rows put back near where they stood among
		/// the active left rows. Events are not raised here.
		/// </summary>
		public MergePlan BuildMergePlan(List<R> deletedKeysToKeep = null, Func<T, T> processKeptDeletedItem = null)
		{
			var deletedKeySet = new HashSet<R>(DeletedKeys);
			var deletedKeysToKeepSet = deletedKeysToKeep != null ? new HashSet<R>(deletedKeysToKeep) : null;

			var baseLeftRows = new List<ActiveLeftRow>();
			var deletedKeptRows = new List<KeptDeletedRow>();

			// A left row is either skipped for a blank key, kept as deleted, dropped as deleted,
			// or active; active rows are numbered in order by ActiveIndex.
			for (var originalIndex = 0; originalIndex < LeftList.Count; originalIndex++)
			{
				var item = LeftList[originalIndex];
				var key = GetKey(item);
				if (IsBlank(key))
					continue;

				if (deletedKeySet.Contains(key))
				{
					if (deletedKeysToKeepSet?.Contains(key) == true)
					{
						// Without a process callback the kept row holds the same item as the
						// original.
						var processedItem = processKeptDeletedItem != null ? processKeptDeletedItem(item) : item;
						// BaseIndex is the number of active left rows before this one, which
						// decides where it goes back in.
						deletedKeptRows.Add(new KeptDeletedRow(item, processedItem, originalIndex, baseLeftRows.Count));
					}
					continue;
				}

				var activeLeftRow = new ActiveLeftRow(item, originalIndex, baseLeftRows.Count);
				baseLeftRows.Add(activeLeftRow);
			}

			var queuesByKey = new Dictionary<R, Queue<ActiveLeftRow>>();
			foreach (var activeLeftRow in baseLeftRows)
			{
				var key = GetKey(activeLeftRow.Item);
				if (!queuesByKey.TryGetValue(key, out var queue))
				{
					queue = new Queue<ActiveLeftRow>();
					queuesByKey[key] = queue;
				}

				queue.Enqueue(activeLeftRow);
			}

			var plannedRows = new List<PlannedRightRow>(RightList.Count);
			foreach (var item in RightList)
			{
				var key = GetKey(item);
				if (IsBlank(key))
					continue;

				// Duplicate keys are matched first-come, first-served: the nth right row with a
				// key takes the nth remaining left row with that key, and any extra right rows
				// count as new.
				if (queuesByKey.TryGetValue(key, out var queue) && queue.Count > 0)
				{
					var activeLeftRow = queue.Dequeue();
					plannedRows.Add(new PlannedRightRow(item, activeLeftRow.OriginalIndex, activeLeftRow.ActiveIndex));
					continue;
				}

				plannedRows.Add(new PlannedRightRow(item, null, null));
			}

			var baseLeftCount = baseLeftRows.Count;
			// Each active left row defaults to the end of the planned rows, so a left row that no
			// right row claims puts kept deleted rows after everything.
			var baseInsertionPoints = Enumerable.Repeat(plannedRows.Count, baseLeftCount).ToArray();
			var nextBaseInsertion = 0;
			// Records, for each active left row in turn, the planned index where it first becomes
			// the next one due. Example: planned rows [new, L0, new, L1] give points [0, 2], so
			// rows kept before L0 go ahead of the leading new row.
			for (var plannedIndex = 0; plannedIndex < plannedRows.Count; plannedIndex++)
			{
				var plannedRow = plannedRows[plannedIndex];
				if (nextBaseInsertion < baseLeftCount && baseInsertionPoints[nextBaseInsertion] == plannedRows.Count)
					baseInsertionPoints[nextBaseInsertion] = plannedIndex;

				if (plannedRow.IsNew)
					continue;

				nextBaseInsertion++;
			}

			var keptDeletedInsertionsByBaseIndex = deletedKeptRows
				.GroupBy(r => r.BaseIndex)
				.ToDictionary(g => g.Key, g => g.ToList());

			var rows = plannedRows
				.Select(row => new MergePlanRow(row.Item, row.OriginalIndex, row.IsNew, false))
				.ToList();

			// Insertion runs from the highest base index down, so inserting at a later point never
			// shifts the points still to be used.
			foreach (var insertion in keptDeletedInsertionsByBaseIndex.OrderByDescending(kvp => kvp.Key))
			{
				// A base index equal to the active count means the kept row came after the last
				// active left row, so it goes at the very end.
				var insertionIndex = insertion.Key == baseLeftCount ? rows.Count : baseInsertionPoints[insertion.Key];
				foreach (var keptRow in insertion.Value)
				{
					rows.Insert(
						insertionIndex,
						new MergePlanRow(keptRow.ProcessedItem, keptRow.OriginalIndex, false, isKeptDeleted: true));
					// Rows kept under the same base index stay in their original left order.
					insertionIndex++;
				}
			}

			var newItems = new SortedDictionary<int, T>();
			var deletedItems = new SortedDictionary<int, T>();
			// Queued per original index so that each kept row is paired with its unprocessed
			// original item, not the one returned by the process callback.
			var keptDeletedByOriginalIndex = deletedKeptRows
				.GroupBy(r => r.OriginalIndex)
				.ToDictionary(g => g.Key, g => new Queue<KeptDeletedRow>(g));

			for (var newIndex = 0; newIndex < rows.Count; newIndex++)
			{
				var row = rows[newIndex];
				if (row.IsNew)
				{
					newItems[newIndex] = row.Item;
					continue;
				}

				if (row.IsKeptDeleted && row.OriginalIndex.HasValue)
					deletedItems[newIndex] = keptDeletedByOriginalIndex[row.OriginalIndex.Value].Dequeue().OriginalItem;
			}

			var plan = new MergePlan(rows, newItems, deletedItems);

			return plan;
		}

		public class MergePlanRow
		{
			public MergePlanRow(T item, int? originalIndex, bool isNew, bool isKeptDeleted)
			{
				Item = item;
				OriginalIndex = originalIndex;
				IsNew = isNew;
				IsKeptDeleted = isKeptDeleted;
			}

			public T Item { get; }

			public int? OriginalIndex { get; }

			public bool IsNew { get; }

			public bool IsKeptDeleted { get; }
		}

		public class MergePlan
		{
			public MergePlan(List<MergePlanRow> rows, SortedDictionary<int, T> newItems, SortedDictionary<int, T> deletedItems)
			{
				Rows = rows;
				NewItems = newItems;
				DeletedItems = deletedItems;
			}

			public List<MergePlanRow> Rows { get; }

			public SortedDictionary<int, T> NewItems { get; }

			public SortedDictionary<int, T> DeletedItems { get; }
		}

		sealed class ActiveLeftRow
		{
			public ActiveLeftRow(T item, int originalIndex, int activeIndex)
			{
				Item = item;
				OriginalIndex = originalIndex;
				ActiveIndex = activeIndex;
			}

			public T Item { get; }

			public int OriginalIndex { get; }

			public int ActiveIndex { get; }
		}

		sealed class KeptDeletedRow
		{
			public KeptDeletedRow(T originalItem, T processedItem, int originalIndex, int baseIndex)
			{
				OriginalItem = originalItem;
				ProcessedItem = processedItem;
				OriginalIndex = originalIndex;
				BaseIndex = baseIndex;
			}

			public T OriginalItem { get; }

			public T ProcessedItem { get; }

			public int OriginalIndex { get; }

			public int BaseIndex { get; }
		}

		sealed class PlannedRightRow
		{
			public PlannedRightRow(T item, int? originalIndex, int? activeIndex)
			{
				Item = item;
				OriginalIndex = originalIndex;
				ActiveIndex = activeIndex;
			}

			public T Item { get; }

			/// <summary>
			/// A right row with no matching left row is new.
			/// </summary>
			public bool IsNew => !OriginalIndex.HasValue;

			public int? OriginalIndex { get; }

			public int? ActiveIndex { get; }
		}
	}
}
