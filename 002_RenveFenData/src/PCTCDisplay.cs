namespace RenveFen.Data
{
    /// <summary>
    /// What a provisional current tax calculation displays.
    /// </summary>
    public enum PCTCDisplay
    {
        All,
        AMT,
        ActualAdjusted,
        ActualPlusBudget,
        BudgetForecast,
        BudgetPlusForecast,
        EBTTE,
        Es1,
        Forecast,
        Foreign,
        P0003,
        PCTCActual,
        PCTCRevert,
        US,
    }
}
