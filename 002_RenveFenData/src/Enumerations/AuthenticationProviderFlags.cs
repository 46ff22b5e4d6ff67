namespace RenveFen.Data.Enumerations
{
    /// <summary>
    /// The sign-in ways allowed for a user, one flag per AuthenticationProviders member (see AuthenticationProviderExtensions.ToFlag).
    /// </summary>
    [System.Flags]
    public enum AuthenticationProviderFlags
    {
        None = 0,
        RenveFen = 1,
        EntraID = 2,
        ActiveDirectory = 4,
    }
}
