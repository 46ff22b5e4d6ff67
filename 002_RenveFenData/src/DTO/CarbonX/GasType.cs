namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Greenhouse gases an emission is calculated for. N20 and CARBON_DI_OXIDE are the names some callers use for N2O and CO2.
    /// </summary>
    public enum GasType
    {
        CO2,
        CH4,
        N2O,
        N20 = N2O,
        CARBON_DI_OXIDE = CO2,
    }
}
