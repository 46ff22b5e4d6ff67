namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Marks the emission factor reference tables (CO2, CH4 and N2O).
    /// </summary>
    public interface IEmissionFactorReferenceTableDto
    {
    }
}
