/*
 * Static entry points for scheduled jobs: a forced recalculation of all periods under a lock
 * identified as a scheduled task, a global startup run on a background task, and integration
 * definition checks inside one transaction. The recalculation builds its version service over the
 * unit of work's own DbContext and tags its lock with the superadmin user.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Services;

namespace RenveFen.Logic
{
    public static class ScheduledTasks
    {
        /// <summary>
        /// Returns the affected-row count that CalculationLogic reports; GetScheduledTaskLockInfo
        /// runs once per call.
        /// </summary>
        public static async Task<int> RecalculateForcedCalculations(UnitOfWorkFactory uow)
        {
            Serilog.Log.Information("Checking for forced recalculations...");
            // The shared-instance factory wraps uow.DbContext, so the version service queries
            // through the same context as the recalculation.
            ServerVersionInfoService versionService = new ServerVersionInfoService(new SingleSharedInstanceDbContextFactory(uow.DbContext));
            int affectedRows = await CalculationLogic.CheckAndRecalculateAllPeriodsIfForced(uow, versionService, GetScheduledTaskLockInfo(uow.DbContext));
            Serilog.Log.Information("Completed recalculations.");
            return affectedRows;
        }

        public static Task GlobalStartup(IRenveFenDbContext dbContext)
        {
            // The returned task is already started on the default scheduler; exceptions from
            // GlobalStartup surface only when the caller awaits it.
            Task task = new Task(() => GlobalLogic.GlobalStartup(dbContext));
            task.Start();
            return task;
        }

        public static async Task IntegrationDefinitionChecks(UnitOfWorkFactory uow)
        {
            // Both steps share one db and one ReadCommitted transaction, and the bad-reference fix
            // runs before unique references are assigned.
            await uow.DoWorkInTransactionAsync(async db =>
            {
                await DataIntegrationLogic.FixIntegrationDefinitionBadColumnReference(db);
                await DataIntegrationLogic.AssignIntegrationDefinitionUniqueColumnReferences(db);
            }, IsolationLevel.ReadCommitted);
        }

        /// <summary>
        ///  Generating lock info is mostly a response to the static/shared calculation context, but isn't necessary near term as we don't force concurrent performance.
        /// </summary>
        private static LockInfo GetScheduledTaskLockInfo(IRenveFenDbContext dbContext)
        {
            // Single throws unless exactly one user name starts with "superadmin"; for example,
            // "superadmin" and "superadmin2" together would fail.
            int superAdminStartsWithUserID = dbContext.User.Single(x => x.UserName.StartsWith("superadmin")).UserID;
            // A fresh Guid gives each call its own InstanceID.
            return new LockInfo()
            {
                CalculationType = "Company",
                UserID = superAdminStartsWithUserID,
                OnceOff = false,
                InstanceID = Guid.NewGuid(),
                MachineName = System.Environment.MachineName,
                Screen = "ScheduledTask"
            };
        }
    }
}
