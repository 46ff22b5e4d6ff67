namespace RenveFen.Data
{
    /// <summary>
    /// Type of a disclosure income statement / balance sheet item or rate.
    /// </summary>
    public enum DISBSType
    {
        Normal,
        Actual,
        DISBSItemType,
        Federal,
        Percentage,
        PercentageWithStartingRate,
        StartingRate,
        State,
        Value,
    }
}
