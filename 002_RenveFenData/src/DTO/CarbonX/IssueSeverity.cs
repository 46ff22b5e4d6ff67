namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Severity of an issue found while changing a calculation state: a warning lets the change go ahead, a blocking issue stops it.
    /// </summary>
    public enum IssueSeverity
    {
        Warning,
        Blocking,
    }
}
