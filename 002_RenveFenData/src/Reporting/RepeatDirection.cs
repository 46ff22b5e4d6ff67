namespace RenveFen.Data.Reporting
{
    /// <summary>
    /// Direction in which a repeating report element is laid out.
    /// </summary>
    public enum RepeatDirection
    {
        Vertical,
    }
}
