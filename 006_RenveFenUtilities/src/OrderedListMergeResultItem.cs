/*
 * Pairs one merged item with the state the merge gave it, both fixed at construction and read-only
 * afterwards.
 */
namespace RenveFen.Utilities;


public class OrderedListMergeResultItem<TItem>
{
    private readonly TItem item;

    private readonly OrderedListMergeResultItemState state;


    public OrderedListMergeResultItem(TItem item,
                                      OrderedListMergeResultItemState state)
    {
        this.item = item;
        this.state = state;
    }


    public TItem Item => item;
    public OrderedListMergeResultItemState State => state;
}
