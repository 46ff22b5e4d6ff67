using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data.Services;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Utilities;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Services
{
    /// <summary>
    /// Provides access to database migration information, allowing checks for specific migrations.
    /// </summary>
    [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.All)]
    public partial class ServerVersionInfoService : IServerVersionInfoService, IVersionInfoService
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly SemaphoreLocker _migrationInfoLock;
        private List<RenveFenHistoryRow> _migrationInfos;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerVersionInfoService"/> class.
        /// </summary>
        /// <param name="dbContextFactory">The factory used to instantiate the RenveFenDbContext.</param>
        public ServerVersionInfoService(IDbContextFactory dbContextFactory)
        {
            _migrationInfoLock = new SemaphoreLocker();
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Determines whether a specific migration has been applied to the database.
        /// </summary>
        /// <param name="migrationId">The ID of the migration to check.</param>
        /// <returns>True if the migration has been applied, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool IsMigrationApplied(string migrationId)
        {
            return GetMigrationInfos().Any(x => x.MigrationId == migrationId);
        }

        /// <summary>
        /// Determines whether a specific migration was applied before a given date.
        /// </summary>
        /// <param name="migrationId">The ID of the migration to check.</param>
        /// <param name="date">The date to compare against.</param>
        /// <returns>True if the migration was applied before the specified date, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool IsMigrationAppliedBeforeDate(string migrationId, DateTime date)
        {
            // SingleOrDefault throws if the history holds the same migration ID twice, so this
            // check depends on migration IDs being unique in the history.
            var migrationInfo = GetMigrationInfos().SingleOrDefault(x => x.MigrationId == migrationId);

            // A migration missing from the history is treated as not applied, never as an error.
            if (migrationInfo == null)
                return false;

            // The comparison is inclusive, so a migration applied at exactly the given moment
            // counts as applied before it.
            return migrationInfo.DateApplied <= date;
        }

        /// <summary>
        /// Determines whether the CTC calculation was performed with a required calculation template group.
        /// </summary>
        /// <param name="taxPeriod">The tax period associated with the entity.</param>
        /// <param name="groupCode">The calculation template group code to check.</param>
        /// <returns>True if the group is present in the calculation, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool AccrualCalculationHasSpecificCalculationTemplateGroup(TaxPeriod taxPeriod, string groupCode)
        {
            // This query runs against the database on every call and is not cached, unlike the
            // migration history.
            var ctcItem = _dbContextFactory.GetContextInstance().CTCItem
                .Where(x => x.CalcHeader.TaxPeriodId == taxPeriod.TaxPeriodID)
                .Any(x => x.CalculationGroup.GroupCode == groupCode);

            return ctcItem;
        }

        /// <summary>
        /// Checks if a specific calculation template group was applied in the tax return for the specified year.
        /// </summary>
        /// <param name="taxReturnYear">The tax return year.</param>
        /// <param name="groupCode">The calculation template group code to verify.</param>
        /// <returns>True if the group code is found, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool TaxReturnCalculationHasSpecificCalculationTemplateGroup(TRYear taxReturnYear, string groupCode)
        {
            // This is filtered only by tax return year, so any calculation item for that year with
            // the group makes the result true.
            var trcTcItem = _dbContextFactory.GetContextInstance().TRCTCItem
                .Where(x => x.TRYearID == taxReturnYear.TRYearID)
                .Any(x => x.CalculationGroup.GroupCode == groupCode);

            return trcTcItem;
        }

        /// <summary>
        /// Retrieves the list of migration information from the database, ensuring thread safety.
        /// </summary>
        /// <returns>A collection of <see cref="RenveFenHistoryRow"/> objects representing applied migrations.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Rows)]
        private IEnumerable<RenveFenHistoryRow> GetMigrationInfos()
        {
            // The lock makes concurrent first calls load the history rows only once, and the null
            // check inside it means later calls return the cached list without touching the
            // database.
            return _migrationInfoLock.Lock(() =>
            {
                // The history rows are read once per service instance and cached, so migrations
                // applied later in the lifetime of this instance are not seen.
                if (_migrationInfos == null)
                {
                    var dbContext = _dbContextFactory.GetContextInstance();
                    _migrationInfos = dbContext.GetAllHistoryRows().ToList();
                }

                return _migrationInfos;
            });
        }

        /// <summary>
        /// Determines whether the OCI (Other Comprehensive Income) Equity Change is applicable for a specific tax period.
        /// </summary>
        /// <param name="taxPeriod">The tax period associated with the entity.</param>
        /// <returns>True if the OCI Equity Change migration was applied before the entity was created or a specific template group exists, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool IsOCIEquityChangeApplicableToAccrualCalculation(TaxPeriod taxPeriod)
        {
            var dateCreated = taxPeriod.DateCreated;
            // A period created after the migration was applied gets equity-change handling. An
            // older period qualifies only through its stored calculation items.
            var migrationApplied = IsMigrationAppliedBeforeDate("202407171936523_OCIEquityChanges", dateCreated);
            var hasTemplateGroup = AccrualCalculationHasSpecificCalculationTemplateGroup(taxPeriod, "CTC_Income_Recognised");

            // Both checks always run because their results are taken first, so the template group
            // query hits the database even when the migration check already returned true.
            return migrationApplied || hasTemplateGroup;
        }

        /// <summary>
        /// Determines whether the OCI (Other Comprehensive Income) Equity Change is applicable for a specific tax return year.
        /// </summary>
        /// <param name="taxReturnYear">The tax return year associated with the entity.</param>
        /// <returns>True if the OCI Equity Change migration was applied before the entity was created or a specific template group exists, otherwise false.</returns>
        [RenveFen.Tracer.Serilog.Attributes.Trace(TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel.Calls)]
        public bool IsOCIEquityChangeApplicableToTaxReturnCalculation(TRYear taxReturnYear)
        {
            var dateCreated = taxReturnYear.DateCreated;
            // This uses the same migration ID and group code as the accrual check, so the two
            // rules stay in step only while both literals are kept identical.
            var migrationApplied = IsMigrationAppliedBeforeDate("202407171936523_OCIEquityChanges", dateCreated);
            var hasTemplateGroup = TaxReturnCalculationHasSpecificCalculationTemplateGroup(taxReturnYear, "CTC_Income_Recognised");

            return migrationApplied || hasTemplateGroup;
        }
    }
}
