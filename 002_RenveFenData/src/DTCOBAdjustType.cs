namespace RenveFen.Data
{
    /// <summary>
    /// Kind of adjustment of a deferred tax opening balance item.
    /// </summary>
    public enum DTCOBAdjustType
    {
        None,
        ADJ_ROW,
        Adjusted,
        Adjustment,
        Both,
        CALCULATED_ROW,
        CS,
        Final,
        IC,
        InterCompany,
        Intercompany,
        OpeningBalanceAdjustment,
        PriorYearAdjustment,
        PriorYearReversal,
        Revaluation,
        Revalue,
        ValuationAdjustment,
    }
}
