namespace RenveFen.Data
{
    /// <summary>
    /// How the assessable loss brought forward is entered.
    /// </summary>
    public enum AssessableLossBroughtForwardInputMethod
    {
        Manual,
        ABLEntryAPerCTCApproach,
        GlobalInput,
        PerCompany,
        PerEntity,
    }
}
