namespace RenveFen.Utilities
{
    /// <summary>
    /// State of one entry in an OrderedListMergeResult: kept as it was, new in the merged list,
    /// deleted but kept as an update, or deleted.
    /// </summary>
    public enum OrderedListMergeResultItemState
    {
        Unchanged,
        Inserted,
        Updated,
        Deleted
    }
}
