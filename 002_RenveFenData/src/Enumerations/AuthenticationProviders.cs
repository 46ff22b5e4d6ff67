namespace RenveFen.Data.Enumerations
{
    /// <summary>
    /// Ways a user can sign in.
    /// </summary>
    public enum AuthenticationProviders
    {
        RenveFen,
        EntraID,
        ActiveDirectory,
        OfflineMode,
    }
}
