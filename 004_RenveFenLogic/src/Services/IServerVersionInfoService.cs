using System;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Data.Services
{
    /// <summary>
    /// Answers which database migrations have been applied (read from the migration history).
    /// </summary>
    public interface IVersionInfoService
    {
        bool IsMigrationApplied(string migrationId);

        bool IsMigrationAppliedBeforeDate(string migrationId, DateTime date);
    }
}

namespace RenveFen.Logic.Services
{
    using RenveFen.Data.Services;
    using TRYear = RenveFen.Framework.Model.Entities.TRYear;
    using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

    /// <summary>
    /// Version information of the running server and of the calculations stored in its database.
    /// Implemented by <see cref="ServerVersionInfoService"/>; handed to the logic methods by the web layer.
    /// </summary>
    public interface IServerVersionInfoService : IVersionInfoService
    {
        bool AccrualCalculationHasSpecificCalculationTemplateGroup(TaxPeriod taxPeriod, string groupCode);

        bool TaxReturnCalculationHasSpecificCalculationTemplateGroup(TRYear taxReturnYear, string groupCode);

        bool IsOCIEquityChangeApplicableToAccrualCalculation(TaxPeriod taxPeriod);

        bool IsOCIEquityChangeApplicableToTaxReturnCalculation(TRYear taxReturnYear);

        /// <summary>The server's version information, read once from the logic assembly.</summary>
        ServerVersionInfo CurrentVersionInfo { get; }

        /// <summary>The server's product version text (empty when the assembly carries none).</summary>
        string GetServerProductVersion();

        /// <summary>A key that changes with the server version and the last applied migration, for version-bound caches.</summary>
        string GetServerVersionInfoKey();
    }

    /// <summary>Version numbers of the running server.</summary>
    public class ServerVersionInfo
    {
        public ServerVersionInfo(string serverVersion, string productVersion)
        {
            ServerVersion = serverVersion;
            ProductVersion = productVersion;
        }

        public string ServerVersion { get; }

        public string ProductVersion { get; }
    }
}
