namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Labels of a CarbonX calculation, reference table or output choice (member names as the callers use them).
    /// </summary>
    public enum CalculationLabel
    {
        Default,
        Basic,
        Calculated,
        CalculationLabel2006,
        Carbon,
        CarbonTax,
        Carbon_Tax_Act_Table,
        DA_180_TAX_RETURN_A,
        DFFE_Methodological_Guidelines_Table,
        Emissions,
        FCL,
        MonthPeriod,
        Network,
        RetainedCapital,
        Sagers,
        Section4_1,
        Section4_2,
        ThisMonth,
    }
}
