/*
 * Possible outcomes of an update check, from no update required to not supported.
 */
namespace RenveFen.Client.Forms
{
    public enum UpdateCheckResult
    {
        NoUpdateRequired,
        ServerUpdateRequired,
        UpdateDeclined,
        UpdateInstallNeeded,
        NotSupported
    }
}
