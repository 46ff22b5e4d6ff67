namespace RenveFen.Logic.CarbonX
{
    /// <summary>How serious a <see cref="CalculationIssue"/> is: a warning leaves the result usable, an error does not.</summary>
    public enum CalculationIssueSeverity
    {
        Warning,
        Error,
    }
}
