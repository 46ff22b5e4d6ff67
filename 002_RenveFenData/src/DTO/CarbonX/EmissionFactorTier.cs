namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// The IPCC tier an emission factor reference value belongs to.
    /// </summary>
    public enum EmissionFactorTier
    {
        NotAvailable,
        Tier1,
        Tier3,
        // The lower-case name some callers use for Tier3.
        tier3 = Tier3,
    }
}
