using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RenveFen.Logic.Services
{
    /// <summary>
    /// The server's own version numbers: taken from the logic assembly the server runs.
    /// </summary>
    public partial class ServerVersionInfoService
    {
        private static readonly Lazy<ServerVersionInfo> currentVersionInfo = new Lazy<ServerVersionInfo>(ReadVersionInfo);

        public ServerVersionInfo CurrentVersionInfo => currentVersionInfo.Value;

        public string GetServerProductVersion()
        {
            return CurrentVersionInfo.ProductVersion;
        }

        /// <summary>
        /// Server version joined with the last applied migration, so a cache keyed on it is dropped
        /// when either the server or the database is upgraded.
        /// </summary>
        public string GetServerVersionInfoKey()
        {
            var lastMigration = GetMigrationInfos().OrderBy(x => x.MigrationId, StringComparer.Ordinal).LastOrDefault();
            return CurrentVersionInfo.ServerVersion + "|" + (lastMigration?.MigrationId ?? string.Empty);
        }

        private static ServerVersionInfo ReadVersionInfo()
        {
            var assembly = typeof(ServerVersionInfoService).Assembly;
            var version = assembly.GetName().Version?.ToString() ?? string.Empty;
            var productVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (string.IsNullOrEmpty(productVersion) && !string.IsNullOrEmpty(assembly.Location))
            {
                productVersion = FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
            }

            return new ServerVersionInfo(version, productVersion ?? string.Empty);
        }
    }
}
