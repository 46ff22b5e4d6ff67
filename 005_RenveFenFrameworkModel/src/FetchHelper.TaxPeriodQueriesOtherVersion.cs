/*
 * Loads a company's tax periods and tax years, narrowing them by a tax journal, by the company's
 * acquisition and disposal dates, or by a date range. The group methods build on one another.
 * SelectTaxPeriodsForGroupByCompany applies the ownership window, the date-range method keeps
 * overlapping periods from that list, and the currency-change and tax-year methods both start from
 * the date-range result. Lookups are awaited in turn, so calls on one context run one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Utilities;
using RenveFen.Framework.Extensions;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model {
    /// <summary>
    /// Select query helper methods
    /// </summary>
    public static partial class FetchHelper {

        /// <summary>
        /// Follows the journal header to its calc header to find the company. It then keeps only
        /// those company periods that at least one non-foreign-currency journal item points to,
        /// with newest end date first.
        /// </summary>
        public static async Task<List<RenveFen.Framework.Model.Entities.TaxPeriod>> SelectTaxPeriodsByJournal(
            IRenveFenDbContext db,
            int taxJournalHeaderID) {
            var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeader(db, taxJournalHeaderID);
            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, taxJournalHeader.CalcHeaderID);
            var taxPeriods = SelectTaxPeriodsByCompany(db, calcHeader.CompanyId);
            var taxJournalItems = DatabaseSelector.SelectTaxJournalItems(db, taxJournalHeaderID);

            /* Select TaxPeriods for each TaxJournalItem */
            var result = (from tp in taxPeriods
                          join tji in taxJournalItems on tp.TaxPeriodID equals tji.TaxPeriodID
                          select new { tp, tji }
            ).Where(a => !a.tji.IsForeignCurrency)
            .Select(c => c.tp)
            .Distinct()
            .OrderByDescending(c => c.EndDate)
            .ToList();

            return result;
        }

        public static async Task<List<RenveFen.Framework.Model.Entities.TaxPeriod>> SelectTaxPeriodsForGroupByCompany(IRenveFenDbContext db, int companyID) {
            var taxPeriods = SelectTaxPeriodsByCompany(db, companyID);
            var company = await DatabaseSelector.SelectCompany(db, companyID);
            if (company.AcquisitionDate != null) {
                // The acquisition date is cut to midnight, so a period that starts on the
                // acquisition day is kept even when the acquisition carries a time of day.
                var startDate = company.AcquisitionDate.Value.Date;
                taxPeriods = taxPeriods.Where(tp => tp.StartDate >= startDate).ToList();
            }

            if (company.DisposalDate != null) {
                // The disposal date is not truncated, so the period in which disposal happens
                // still passes because it starts on or before that moment.
                taxPeriods = taxPeriods.Where(tp => tp.StartDate <= (company.DisposalDate)).ToList();
            }
            var result = taxPeriods.OrderBy(tp => tp.EndDate).ToList();
            return result;
        }

        public static async Task<List<RenveFen.Framework.Model.Entities.TaxPeriod>>
            SelectTaxPeriodsForGroupByCompanyAndDateRange(IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate) {
            var taxPeriods = await SelectTaxPeriodsForGroupByCompany(db, companyID);
            // Keeps periods that overlap the inclusive range. A period ending exactly on
            // startDate, or starting exactly on endDate, still counts.
            var companyTaxPeriods = taxPeriods.Where(tp => tp.StartDate <= endDate).Where(tp => tp.EndDate >= startDate).Distinct()
                .OrderBy(tp => tp.StartDate).ToList();
            return companyTaxPeriods;
        }

        public static async Task<List<TaxPeriod>> SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange(
            IRenveFenDbContext db,
            TaxYear taxYear, 
            DateTime startDate, 
            DateTime endDate) {
            var newTaxPeriods = new List<TaxPeriod>();
            var tps = await SelectTaxPeriodsForGroupByCompanyAndDateRange(db, taxYear.CompanyID, startDate, endDate);
            var taxPeriods = tps as List<TaxPeriod> ?? tps.ToList();
            if (taxPeriods.Count == 0)
                return newTaxPeriods;

            // Currencies without a start date are dropped, and the rest are walked in
            // sequence order, so the result follows that order and may hold the same period twice.
            var companyCurrencies = (await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, taxYear.CompanyID))
                .Where(cc => cc.StartDate != null).OrderBy(cc => cc.Sequence);
            if (!companyCurrencies.Any())
                return newTaxPeriods;

            // For each currency, the periods are walked in start-date order. With periods A, B and
            // C and a currency starting on B's start date, A is added, since it is the last period
            // before the change. Nothing is added when the currency starts on the first period or
            // on no period start.
            foreach (CompanyCurrency companyCurrency in companyCurrencies) {
                TaxPeriod previousTp = null;
                foreach (TaxPeriod taxPeriod in taxPeriods) {
                    if (taxPeriod.StartDate == companyCurrency.StartDate.Value && previousTp != null) {
                        newTaxPeriods.Add(previousTp);
                        break;
                    }

                    previousTp = taxPeriod;
                }
            }

            return newTaxPeriods;
        }

        public static async Task<List<TaxYear>>
            SelectTaxYearsForGroupByCompanyAndDateRange(
            IRenveFenDbContext db,
            int companyID, DateTime startDate, DateTime endDate) {
            var tps = await SelectTaxPeriodsForGroupByCompanyAndDateRange(db, companyID, startDate, endDate);
            var taxPeriods = tps as List<TaxPeriod> ?? tps.ToList();
            var taxYears = new List<TaxYear>();
            if (taxPeriods.Count <= 0)
                return taxYears;
            foreach (TaxPeriod taxPeriod in taxPeriods) {
                // This runs one lookup per period. Contains stops a year shared by several periods
                // from being listed twice, and the list keeps period start-date order.
                var ty = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
                if (!taxYears.Contains(ty))
                    taxYears.Add(ty);
            }

            return taxYears;
        }
    }
}
