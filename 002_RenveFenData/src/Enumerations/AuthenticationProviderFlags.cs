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
        // Other names callers use: Renvefen for RenveFen; TraditionalLogin is the user-name-and-password
        // login, which is the RenveFen provider; Microsoft is the Microsoft Entra ID provider.
        Renvefen = RenveFen,
        TraditionalLogin = RenveFen,
        Microsoft = EntraID,
    }
}
