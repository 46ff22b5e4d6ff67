namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// One package the server lists in Access/GetPackages (the upgrades it expects). The client only fetches the
    /// list at sign-in to check that the server answers; it reads nothing from the entries.
    /// </summary>
    public class PackageInfoDto
    {
    }
}
