/*
 * Deletes setup records (a currency, an income category, a provincial tax year or a company user
 * group), each under a lock. Every method takes the lock first, loads the record and any
 * dependants it handles as tracked entities, and marks them for removal. It then commits
 * everything with one save call. In a finally block it releases the screen lock only when the lock
 * is flagged once-off.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public static async Task DeleteCurrency(IRenveFenDbContext db, int currencyID, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If acquiring it throws, the finally block
            // never runs, so a lock that was never obtained is not released.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                Framework.Model.Entities.Currency rec;
                rec = RenveFen.Framework.Model.DatabaseSelector.TrackCurrency(db, currencyID);
                List<Framework.Model.Entities.ERHeader> erHeaders;
                erHeaders = await RenveFen.Framework.Model.DatabaseSelector.TrackERHeadersByCurrency(db, currencyID);
                // Each exchange-rate header's items are removed before the header itself, and
                // every header before the currency. Nothing reaches the database until the single
                // save call below.
                foreach (Framework.Model.Entities.ERHeader erHeader in erHeaders)
                {
                    List<Framework.Model.Entities.ERItem> erItems;
                    erItems = RenveFen.Framework.Model.DatabaseSelector.TrackERItems(db, erHeader.ERHeaderID);
                    foreach (Framework.Model.Entities.ERItem erItem in erItems)
                    {
                        db.ERItem.Remove(erItem);
                    }
                    db.ERHeader.Remove(erHeader);
                }

                db.Currency.Remove(rec);
                // This one save commits every staged removal (items, headers and currency)
                // together.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Runs whether or not the delete succeeded. When OnceOff is false the lock is left
                // in place for the caller to keep or release.
                if (lockInfo.OnceOff == true)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteIncomeCategory(IRenveFenDbContext db, int incomeCategoryID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                Framework.Model.Entities.IncomeCategory rec;
                rec = RenveFen.Framework.Model.DatabaseSelector.TrackIncomeCategory(db, incomeCategoryID);
                db.IncomeCategory.Remove(rec);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff == true)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteProvTaxYear(IRenveFenDbContext db, int provTaxYearId, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var rec = DatabaseSelector.TrackProvTaxYear(db, provTaxYearId);

                var provTaxPeriods = DatabaseSelector.TrackProvTaxPeriodsForTaxYear(db, provTaxYearId);

                foreach (var period in provTaxPeriods)
                {
                    // ProvHeader rows are queried directly by period ID rather than through a
                    // selector. ToList materialises them before the loop, so removals do not alter
                    // a live query result.
                    var provHeaders = db.ProvHeader.Where(x => x.ProvTaxPeriodID == period.ProvTaxPeriodID).ToList();
                    foreach (var provHeader in provHeaders)
                    {
                        db.ProvHeader.Remove(provHeader);
                    }
                    // Headers are removed ahead of their period, and periods ahead of the tax
                    // year, before the one save call.
                    db.ProvTaxPeriod.Remove(period);
                }

                db.ProvTaxYear.Remove(rec);

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff == true)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteCompanyUserGroup(IRenveFenDbContext db, int companyUserGroupID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                Framework.Model.Entities.CompanyUserGroup rec;
                rec = RenveFen.Framework.Model.DatabaseSelector.TrackCompanyUserGroup(db, companyUserGroupID);
                // Only the group row itself is removed; no dependent rows are loaded or deleted
                // here.
                db.CompanyUserGroup.Remove(rec);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff == true)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
