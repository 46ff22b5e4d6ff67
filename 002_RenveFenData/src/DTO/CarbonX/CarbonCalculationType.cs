namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// The kind of carbon calculation an activity or IPCC code is calculated with.
    /// </summary>
    public enum CarbonCalculationType
    {
        None,
        Unknown,
        Combustion,
        CombustionStationary,
        Direct,
        Fugitive,
        Indirect,
        Manual,
        Mobile,
        MobileCombustion,
        NonBiogenicMobile,
        NonBiogenicStationary,
        Stationary,
    }
}
