namespace RenveFen.Data
{
    /// <summary>
    /// Which currency of an entity an amount is in or a rate converts to.
    /// </summary>
    public enum CurrencyType
    {
        Functional,
        Reporting,
        Recording,
        Taxing,
        Both,
        Entity,
        RC,
        Source,
        State,
    }
}
