namespace RenveFen.Data.Grid
{
    /// <summary>
    /// Where a grid cell draws its indicator.
    /// </summary>
    public enum IndicatorAlignment
    {
        None,
        Left,
        Right,
        Center,
        BottomRight,
    }
}
