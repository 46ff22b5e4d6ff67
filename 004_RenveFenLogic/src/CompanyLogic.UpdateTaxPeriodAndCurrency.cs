/*
 * Edits a tax period or a company currency's start date under a screen lock, logging each change
 * before saving it. A currency date change then recalculates every affected period in start-date
 * order. Both public methods take the lock before the try block, so a failed lock skips the
 * finally. Inside the try, a once-off lock is released even when the update or recalculation
 * throws.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities.Exceptions;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        /// <summary>
        /// Saves the new description and end date through LogLogic.LogChange. It does not
        /// recalculate any period.
        /// </summary>
        public static async Task UpdateTaxPeriod(IRenveFenDbContext db,int taxPeriodID,string description,DateTime endDate,LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                TaxPeriod taxPeriod = DatabaseSelector.TrackTaxPeriod(db, taxPeriodID);
                LogLogic.LogChange(db.TransactionID, taxPeriod.TaxPeriodID, lockInfo.UserID, taxPeriod, tp => { tp.Description = description; tp.EndDate = endDate; });
                await db.SaveChangesAsync();
            }
            finally
            {
                // Compared with == true, so any other lock value keeps the screen lock held after
                // the call.
                if (lockInfo.OnceOff == true)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }


        public static async Task UpdateCompanyCurrency(IRenveFenDbContext db,int currencyID, int companyCurrencyID, DateTime? effectiveDate, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                CompanyCurrency companyCurrency = DatabaseSelector.TrackCompanyCurrency(db,companyCurrencyID);
                // A local-currency change may not take effect within an existing period; any
                // period spanning the effective date blocks it.
                if (companyCurrency.ChangeLC && effectiveDate.HasValue && FetchHelper.SelectTaxPeriodsByCompany(db, companyCurrency.CompanyID).Where(tp => tp.StartDate <= effectiveDate.Value && tp.EndDate >= effectiveDate.Value).Any())
                    throw new ValidationException("The local currency cannot be changed within an existing tax period.");
                // StartDate can be set to null here, and that case drives the full recalculation
                // below.
                LogLogic.LogChange(db.TransactionID, companyCurrency.CompanyCurrencyID, lockInfo.UserID, companyCurrency, c => { c.StartDate = effectiveDate; });
                await db.SaveChangesAsync();

                // The change is saved before the recalculation starts. A null effective date
                // recalculates from Company.MIN_DATE, which covers the company's whole history.
                // Otherwise only periods ending on or after that date are recalculated.
                if (effectiveDate == null)
                    await _recalculateForward(db, companyCurrency.CompanyID, RenveFen.Data.Company.MIN_DATE,lockInfo);
                else
                    await _recalculateForward(db, companyCurrency.CompanyID, effectiveDate.Value,lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff == true)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }



        /// <summary>
        /// Periods are ordered by start date, so earlier periods are recalculated before later
        /// ones. ToList loads them all before the loop runs its own queries and saves against the
        /// same context.
        /// </summary>
        private static async Task _recalculateForward(IRenveFenDbContext db,int companyID, DateTime startDate,LockInfo lockInfo)
        {
            foreach(var taxPeriod in FetchHelper.SelectTaxPeriodsByCompany(db,companyID)
                                     .Where(tp => tp.EndDate >= startDate)
                                     .OrderBy(tp => tp.StartDate).ToList())
            {
                GlobalLogic.GetMissingTaxPeriodExchangeDates(db,taxPeriod.TaxPeriodID,null,out var missingFunctionalRateDates,out var missingPresentationRateDates,out var missiongReportingRateDates);
                // A period with missing functional or presentation exchange-rate dates is skipped
                // without error. Missing reporting-rate dates are fetched but never block the
                // calculation.
                if (missingFunctionalRateDates.Count == 0 && missingPresentationRateDates.Count == 0)
                {
                    // Each selected period runs CTC, all DTC journals, DTC and then the journal,
                    // in that fixed order.
                    var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
                    await CalculationLogic.CalculateCTC(db,calcHeader.Id, lockInfo);
                    await CalculationLogic.CalculateAllDTCJournals(db,calcHeader.Id, lockInfo);
                    await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                    await CalculationLogic.CalculateJournal(db, taxPeriod.TaxPeriodID, lockInfo);
                }
            }
        }
    }
}
