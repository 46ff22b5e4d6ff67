namespace RenveFen.Data
{
    /// <summary>
    /// How royalty capital expenditure is ring-fenced across mines.
    /// </summary>
    public enum RoyaltyCapexRingFencingMethod
    {
        None,
        AllMinesInHoldCo,
        ByCompany,
        Consolidated,
        Group,
        Parent,
        RingFenced,
        Section367E,
    }
}
