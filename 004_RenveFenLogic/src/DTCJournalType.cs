namespace RenveFen.Logic
{
    /// <summary>Whether a deferred-tax journal code belongs to the current tax calculation (CTC) journals or not.</summary>
    public enum DTCJournalType
    {
        CTC,
        NonCTC,
    }
}
