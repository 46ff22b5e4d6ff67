/*
 * Holds the lists a merge produces, set once through the constructor and read back through
 * get-only properties. Nothing here computes or checks them, so any agreement between the plain
 * lists and the per-item FullResult rests on whoever builds the object.
 */
using System.Collections.Generic;

namespace RenveFen.Utilities;


public class OrderedListMergeResult<TItem>
{
    private readonly IReadOnlyList<TItem> deletedItems;
    private readonly IReadOnlyList<TItem> deletedItemsWithoutPreservedItems;
    private readonly IReadOnlyList<TItem> insertedItems;
    private readonly IReadOnlyList<TItem> mergedResult;
    private readonly IReadOnlyList<OrderedListMergeResultItem<TItem>> fullResult;


    public OrderedListMergeResult(IReadOnlyList<TItem>                      deletedItems,
                                  IReadOnlyList<TItem>                      deletedItemsWithoutPreservedItems,
                                  IReadOnlyList<TItem>                      insertedItems,
                                  IReadOnlyList<TItem>                      mergedResult,
                                  IReadOnlyList<OrderedListMergeResultItem<TItem>> fullResult)
    {
        // References are stored as given, without copying or null checks, so a null argument
        // returns as a null property and later edits to a caller's mutable list show through here.
        this.deletedItems = deletedItems;
        this.deletedItemsWithoutPreservedItems = deletedItemsWithoutPreservedItems;
        this.insertedItems = insertedItems;
        this.mergedResult = mergedResult;
        this.fullResult = fullResult;
    }


    public IReadOnlyList<TItem> DeletedItems => deletedItems;
    public IReadOnlyList<TItem> DeletedItemsWithoutPreservedItems => deletedItemsWithoutPreservedItems;
    public IReadOnlyList<TItem> InsertedItems => insertedItems;
    public IReadOnlyList<TItem> MergedResult => mergedResult;
    public IReadOnlyList<OrderedListMergeResultItem<TItem>> FullResult => fullResult;
}
