namespace RenveFen.Data
{
    /// <summary>
    /// The kind of journal row: a group heading, an item, a debit line or an ad hoc journal.
    /// </summary>
    public enum JournalItemType
    {
        Group,
        Item,
        DR,
        AdHoc,
    }
}
