namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// Kind of row an RTCItem holds in its schedule, as the RTCItem filters in EnumerableFilter
    /// read it: a plain item row, an income category row, the income category total of the group,
    /// or a totals row.
    /// </summary>
    public enum RTCRowType
    {
        Row = 0,
        RowIncomeCategory = 1,
        RowIncomeCategoryTotalGroup = 2,
        Totals = 3
    }
}
