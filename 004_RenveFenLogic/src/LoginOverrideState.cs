namespace RenveFen.Logic
{
    /// <summary>
    /// Outcome of <see cref="AccessLogic.AssertLogin"/>: the user's session was logged in, took over
    /// (overrode) another session's login, or could do neither and must log out.
    /// </summary>
    public enum LoginOverrideState
    {
        LoggedIn,
        Override,
        Logout,
    }
}
