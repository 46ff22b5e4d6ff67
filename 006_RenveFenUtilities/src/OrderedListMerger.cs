/*
 * Compares an original and a new keyed collection and builds a merged, ordered view that marks
 * each item's change state. Both inputs are sorted and materialised through a caller-supplied
 * ordering delegate. Their keys are then compared to find deleted and inserted keys, and deleted
 * keys named in the keep list are held apart from the rest. A combined list of the new items plus
 * the deleted originals is re-sorted and tagged Inserted, Deleted, Updated or Unchanged. A
 * separate result list is built from the original items, with unpreserved deletions removed and
 * insertions added. The two public overloads only choose the ordering: by key, or for string keys
 * by length and then by key.
 */
namespace RenveFen.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    ///     Defines the <see cref="OrderedListMerger" />.
    /// </summary>
    public static class OrderedListMerger
    {
        /// <summary>
        ///     Defines the log.
        /// </summary>
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(OrderedListMerger));

        /// <summary>
        ///     Merges the original collection with the new collection using the given ordering operation.
        /// </summary>
        /// <typeparam name="TItem">.</typeparam>
        /// <typeparam name="TKey">.</typeparam>
        /// <param name="originalCollection">.</param>
        /// <param name="newCollection">.</param>
        /// <param name="deletedKeysToKeep">.</param>
        /// <param name="getKey">.</param>
        /// <param name="orderingOperation">.</param>
        /// <param name="mergeRowLimit">.</param>
        /// <returns>The <see cref="OrderedListMergeResult{TItem}" />.</returns>
        /// <exception cref="ArgumentException">.</exception>
        public static OrderedListMergeResult<TItem> Merge<TItem, TKey>(
            IEnumerable<TItem> originalCollection,
            IEnumerable<TItem> newCollection,
            IEnumerable<TKey> deletedKeysToKeep,
            Func<TItem, TKey> getKey,
            Func<IEnumerable<TItem>, Func<TItem, TKey>, IOrderedEnumerable<TItem>> orderingOperation,
            int? mergeRowLimit = null)
        {
            // A null keep list is treated as empty, so every deleted key is then removed from the
            // final result list.
            IEnumerable<TKey> deletedKeysToKeepList = deletedKeysToKeep ??
                                                      new List<TKey>();
            Func<TItem, TKey> getKeyFunc = getKey;
            // Each input is ordered and materialised once, so the later passes reuse the same
            // sorted items instead of enumerating the sources again.
            List<TItem> originalCollectionList = orderingOperation(originalCollection, getKey).ToList();
            List<TItem> newCollectionList = orderingOperation(newCollection, getKey).ToList();

            List<TKey> originalKeys = originalCollectionList.Select(x =>
                getKeyFunc(x)).ToList();
            List<TKey> newKeys = newCollectionList.Select(x =>
                getKeyFunc(x)).ToList();

            // Only the new collection must have unique keys, judged by the key type's default
            // equality. Keys 1,2,2 give a distinct count of 2 against a count of 3 and throw.
            // Duplicate keys in the original collection are allowed.
            if (newKeys.Distinct().Count() != newKeys.Count)
                throw new ArgumentException("New collection does not contain unique keys.");

            // Keys are compared by presence alone. Originals A,B,C against new B,D give deleted
            // keys A,C and inserted key D, whatever the items' other contents.
            List<TKey> deletedKeys = originalKeys.Where(x =>
                !newKeys.Contains(x)).Distinct()
                .ToList();
            List<TKey> insertedKeys = newKeys.Where(x =>
                    !originalKeys.Contains(x)).Distinct()
                .ToList();
            // With a keep list of {C}, only A remains here, and these are the keys removed from
            // the final list at the end.
            List<TKey> deletedKeysWithoutPreservedKeys = deletedKeys.Where(x
                    => !deletedKeysToKeepList.Contains(x)).ToList();

            IReadOnlyList<TItem> deletedItems = originalCollectionList.Where(x =>
                    deletedKeys.Contains(getKeyFunc(x)))
                .ToList().AsReadOnly();
            // Holds the original items whose deleted keys are not in the keep list, which is item
            // A in the running example.
            IReadOnlyList<TItem> deletedItemsToKeep = originalCollectionList.Where(x =>
                    deletedKeysWithoutPreservedKeys.Contains(getKeyFunc(x)))
                .ToList().AsReadOnly();
            IReadOnlyList<TItem> insertedItems = newCollectionList.Where(x =>
                    insertedKeys.Contains(getKeyFunc(x)))
                .ToList()
                .AsReadOnly();

            List<TItem> mergeItems = new List<TItem>(newCollectionList);
            List<OrderedListMergeResultItem<TItem>> allItems =
                new List<OrderedListMergeResultItem<TItem>>();

            // Deleted originals are appended so the combined list shows them beside the new items.
            // An item whose key is in both collections appears only as its new version.
            mergeItems.AddRange(originalCollectionList.Where(x =>
                deletedKeys.Contains(getKeyFunc(x))));

            mergeItems = orderingOperation(mergeItems, getKeyFunc).ToList();

            foreach (TItem mergeCandidate in mergeItems)
            {
                // The checks below match whole items by the item type's equality, not by key. In
                // the example, A is Deleted, C (a kept key) is Updated, D is Inserted and B is
                // Unchanged.
                OrderedListMergeResultItemState lkState =
                    OrderedListMergeResultItemState.Unchanged;

                if (insertedItems.Contains(mergeCandidate))
                    lkState = OrderedListMergeResultItemState.Inserted;
                else if (deletedItems.Contains(mergeCandidate))
                    lkState = deletedItemsToKeep.Contains(mergeCandidate)
                        ? OrderedListMergeResultItemState.Deleted
                        : OrderedListMergeResultItemState.Updated;

                allItems.Add(new OrderedListMergeResultItem<TItem>(mergeCandidate, lkState));
            }

            // The final list starts from the original items, so a key present in both collections
            // keeps its original item, not the new one. In the example, B and C plus D sort to
            // B,C,D.
            originalCollectionList.RemoveAll(x =>
                deletedKeysWithoutPreservedKeys.Contains(getKeyFunc(x)));
            originalCollectionList.AddRange(newCollectionList.Where(x =>
                insertedKeys.Contains(getKeyFunc(x))));
            originalCollectionList = orderingOperation(originalCollectionList, getKeyFunc).ToList();

            OrderedListMergeResult<TItem> result = new OrderedListMergeResult<TItem>(deletedItems,
                deletedItemsToKeep, insertedItems, originalCollectionList.AsReadOnly(),
                allItems.AsReadOnly());

            return result;
        }

        /// <summary>
        ///     Merges the collections ordering by key length and then by key.
        /// </summary>
        /// <typeparam name="TItem">.</typeparam>
        /// <param name="originalCollection">.</param>
        /// <param name="newCollection">.</param>
        /// <param name="deletedKeysToKeep">.</param>
        /// <param name="getKey">.</param>
        /// <param name="mergeRowLimit">.</param>
        /// <returns>The <see cref="OrderedListMergeResult{TItem}" />.</returns>
        public static OrderedListMergeResult<TItem> MergeWithStringKey<TItem>(
            IEnumerable<TItem> originalCollection,
            IEnumerable<TItem> newCollection,
            IEnumerable<string> deletedKeysToKeep,
            Func<TItem, string> getKey,
            int? mergeRowLimit = null)
        {
            return Merge(originalCollection, newCollection,
                deletedKeysToKeep, getKey, (items, getKeyFunc) =>
                {
                    // Shorter keys sort first, so "B9" comes before "B10"; keys of equal length
                    // then sort by the default string comparison.
                    return items.OrderBy(x =>
                        getKeyFunc(x).Length).ThenBy(getKey);
                }, mergeRowLimit);
        }

        /// <summary>
        ///     Merges the collections ordering by key.
        /// </summary>
        /// <typeparam name="TItem">.</typeparam>
        /// <typeparam name="TKey">.</typeparam>
        /// <param name="originalCollection">.</param>
        /// <param name="newCollection">.</param>
        /// <param name="deletedKeysToKeep">.</param>
        /// <param name="getKey">.</param>
        /// <param name="mergeRowLimit">.</param>
        /// <returns>The <see cref="OrderedListMergeResult{TItem}" />.</returns>
        public static OrderedListMergeResult<TItem> Merge<TItem, TKey>(
            IEnumerable<TItem> originalCollection,
            IEnumerable<TItem> newCollection,
            IEnumerable<TKey> deletedKeysToKeep,
            Func<TItem, TKey> getKey,
            int? mergeRowLimit = null)
        {
            return Merge(originalCollection, newCollection,
                deletedKeysToKeep, getKey, (items, getKeyFunc) =>
                {
                    // Sorts by the key type's default comparer, so a key type with no ordering
                    // throws when the sorted sequence is first materialised.
                    return items.OrderBy(getKeyFunc);
                }, mergeRowLimit);
        }
    }
}
