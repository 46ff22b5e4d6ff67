namespace RenveFen.Data
{
    /// <summary>
    /// The type of calculation a task, request or activity belongs to (member names as the callers use them).
    /// </summary>
    public enum CalculationType
    {
        CTC,
        Provisional,
        CarbonTaxCalculation,
        TAXRETURN,
        DDT,
    }
}
