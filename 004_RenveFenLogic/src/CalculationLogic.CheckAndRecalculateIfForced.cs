/*
 * Finds every tax period flagged for forced recalculation and recalculates each one, then clears
 * its flag. The periods are grouped by company and sorted by start date within each group, and
 * periods of companies whose name contains "training" are moved to the end. Locks for all of the
 * pending periods are taken before the loop starts and are renewed as a batch whenever one of them
 * nears expiry. Each period runs in its own ReadCommitted transaction through
 * CheckAndRecalculatePeriodIfForced.
 */
using Serilog;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Z.EntityFramework.Plus;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public async static Task<int> CheckAndRecalculateAllPeriodsIfForced(UnitOfWorkFactory uow, IServerVersionInfoService versionInfoService, LockInfo lockInfo)
        {
            Log.Information($"Running check for periods marked for recalculation");
#pragma warning disable CS0618 // Type or member is obsolete
            // Include loads each period's year and company, so the grouping and the name checks
            // below need no further queries.
            var periods = (from x in uow.DbContext.TaxPeriod.Include(x => x.TaxYear.Company) where x.ForceRecalculate select x).ToList();
#pragma warning restore CS0618 // Type or member is obsolete
            if (!periods.Any())
            {
                Log.Information($"No periods marked for recalculation.");
                return 0;
            }
            Log.Information("Found {count} periods marked for recalculation", periods.Count);
            ///Put the training companies at the end of the list
            var orderedPeriodsByCompany = periods.GroupBy(x => x.TaxYear.Company.Id).SelectMany(x => x.OrderBy(y => y.StartDate)).ToList();
            // Locks are taken once for every pending period, and their Keys are reused later to
            // renew the whole set together.
            var locksForMultiplePeriods = await GetLocksForMultiplePeriods(uow.DbContext, orderedPeriodsByCompany, lockInfo);
            // Contains is case-sensitive, so "Training" does not match. Both parts keep their
            // company and date order.
            var trainingCompanyPeriods = orderedPeriodsByCompany.Where(x => x.TaxYear.Company.CompanyName.Contains("training")).ToList();
            orderedPeriodsByCompany.RemoveAll(x => x.TaxYear.Company.CompanyName.Contains("training"));
            orderedPeriodsByCompany.AddRange(trainingCompanyPeriods);
            var timings = new List<long>();
            for (int i = 0; i < orderedPeriodsByCompany.Count; i++)
            {
                // Each lock is treated as lasting 15 minutes. For example, with LockTime 10:00 and
                // the time now 10:12:40, the remaining time is 2.33 minutes, which is below 2.5,
                // so every lock is renewed.
                if (locksForMultiplePeriods.Values.Select(x => x.Item2.LockTime.AddMinutes(15).Subtract(DateTime.Now).TotalMinutes).Min() < 2.5)
                {                    
                    Log.Debug("Calculation locks are about to expire - renewing locks for remaining calculations");
                    locksForMultiplePeriods = await GetLocksForMultiplePeriods(uow.DbContext, locksForMultiplePeriods.Keys, lockInfo);                    
                }
                // Each period is committed in a separate transaction, so the work done for earlier
                // periods stays committed if a later one fails.
                await uow.DoWorkInTransactionAsync(async (db) => await CheckAndRecalculatePeriodIfForced(db, versionInfoService, orderedPeriodsByCompany[i], lockInfo), IsolationLevel.ReadCommitted);
            }
            return orderedPeriodsByCompany.Count;
        }

        public async static Task CheckAndRecalculatePeriodIfForced(IRenveFenDbContext db, IServerVersionInfoService versionInfoService, TaxPeriod taxPeriod, LockInfo lockInfo)
        {
            Log.Debug($"Checking recalculation status for period [{taxPeriod.Description}] with id [{taxPeriod.TaxPeriodID}]");

            // The flag is read from the entity loaded earlier and is not re-read from the
            // database.
            if (taxPeriod.ForceRecalculate)
            {
                await RecalculatePeriod(db, versionInfoService, taxPeriod, lockInfo);
                taxPeriod.ForceRecalculate = false;
                // This batch update writes straight to the database, while the line above keeps
                // the in-memory entity in step.
                await db.TaxPeriod.Where(x => x.TaxPeriodID == taxPeriod.TaxPeriodID).UpdateAsync(x => new TaxPeriod { ForceRecalculate = false });
            }
            else
            {
                Log.Debug($"Period is not marked for recalculation");
            }
        }
    }
}
