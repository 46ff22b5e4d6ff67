namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Which calculation or group report a MissingExchangeRates check is for; it decides the server route that lists
    /// the missing exchange rates (see MissingExchangeRates.LoadXML).
    /// </summary>
    public enum ERCalculationSelection
    {
        Calculations,
        TaxPeriod,
        TaxReturn,
        BalanceTransition,
        CTC,
        CTC_Accrual,
        Combined_CTC,
        CombinedRTC,
        CTL,
        CTLEstimated,
        CTLFixed,
        Cfc,
        DDT,
        DISBS,
        DTC,
        ExchangeRate_GLR,
        GloBEInformationReturn,
        Group,
        GroupCTL,
        GroupSummary,
        Group_CTC,
        TCCalc,
        TOTAL_JOURNAL,
        TRCalc,
        TRJournal,
        TaxEngine
    }
}
