namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Source of a net calorific value: the IPCC standard value, a supplier value, or a tier 3 value.
    /// </summary>
    public enum NCVTier
    {
        IPCCStandard,
        SupplierProvided,
        Tier3,
        // The lower-case name some callers use for Tier3.
        tier3 = Tier3,
    }
}
