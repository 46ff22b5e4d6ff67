namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Whether a reference value applies to stationary or mobile combustion, or to both.
    /// </summary>
    public enum StationaryOrMobile
    {
        Stationary,
        Mobile,
        Both,
        Other,
    }
}
