namespace RenveFen.Data
{
    /// <summary>
    /// The calculations chosen for printing or export, one flag each; the selection is sent to the server
    /// (GlobalLogic.GetPrintCalculationData) and tested with HasFlag.
    /// </summary>
    [System.Flags]
    public enum CalculationSelection
    {
        None = 0,
        CBCR = 1 << 0,
        CTL = 1 << 1,
        CompanyCalculation = 1 << 2,
        ConsolidatedTaxCalculation = 1 << 3,
        ControlledForeignCompany = 1 << 4,
        DTCOpeningBalance = 1 << 5,
        DTCViaAccruals = 1 << 6,
        DTR = 1 << 7,
        EV = 1 << 8,
        GL = 1 << 9,
        GLRecon = 1 << 10,
        Journals = 1 << 11,
        MirsImport = 1 << 12,
        NOLIOnDDTS = 1 << 13,
        NOLIOnDISBS = 1 << 14,
        OBECconsolidation = 1 << 15,
        OBR = 1 << 16,
        ProvisionCTC = 1 << 17,
        ProvisionRTC = 1 << 18,
        ProvisionSummary = 1 << 19,
        RTL = 1 << 20,
        RecomputedTaxCalculation = 1 << 21,
        TaxReturnCTC = 1 << 22,
        TaxReturnDTC = 1 << 23,
        TaxReturnJournals = 1 << 24,
        TaxReturnRTC = 1 << 25,
        USMultiStateTaxApportionment = 1 << 26,
        GroupCurrentTaxLiability = 1 << 27,
        GroupDisclosureDeferredTax = 1 << 28,
        GroupDisclosureIncomeStatement = 1 << 29,
        GroupCountryByCountryReport = 1 << 30,
    }
}
