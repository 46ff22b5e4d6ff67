namespace RenveFen.Logic.Calculations.Migrations
{
    /// <summary>Where new calculation groups go relative to the target group they are placed by.</summary>
    public enum InsertionPosition
    {
        AfterTargetEntity,
        BeforeTargetEntity,
    }
}
