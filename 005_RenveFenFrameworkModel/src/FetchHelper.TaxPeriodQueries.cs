using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Rows are materialized with ToList, so the list is detached from the context and later
        /// changes to it are not tracked.
        /// </summary>
        public static List<TaxJournalItem> SelectTaxJournalItemsForDTCPYAByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            List<TaxJournalItem> value = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_DTC_PYA_BY_TAXPERIOD,
                                                taxPeriodID).ToList();
            return value;
        }

        public static List<TaxJournalItem> SelectTaxJournalItemsForDTCPYAinFCByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            List<TaxJournalItem> value = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_DTC_FCPYA_BY_TAXPERIOD,
                                                taxPeriodID).ToList();
            return value;
        }

        public static List<TaxJournalItem> SelectTaxJournalItemsForDTCIntercompanyByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            List<TaxJournalItem> value = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_DTC_INTERCOMPANY_BY_TAXPERIOD,
                                                taxPeriodID).ToList();
            return value;
        }

        public static List<TaxPeriod> SelectTaxPeriodsByCompany(this IRenveFenDbContext db, int companyID)
        {
            List<TaxPeriod> value = db.Database.SqlQuery<TaxPeriod>(TAXPERIODS_SELECT_BY_COMPANY,
                                        companyID).ToList();
            return value;
        }

        /// <summary>
        /// The query is awaited, so the calling thread is not blocked while the result set is read.
        /// </summary>
        public static async Task<List<TaxPeriod>> SelectTaxPeriodsForGroupByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Execute SELECT asynchronously (non-blocking). Await completes when SQL result set available.
            List<TaxPeriod> value = (await db.Database.SqlQuery<TaxPeriod>(TAXPERIODS_SELECT_BY_COMPANY,
                                        companyID).ToListAsync());
            return value;
        }

        public static async Task<List<TaxPeriod>> SelectTaxPeriodsForGroupByCompanyAndDateRange(this IRenveFenDbContext db,
            int companyID, DateTime startDate, DateTime endDate)
        {
            // startDate and endDate are not passed to the query; the company's periods are filtered
            // to those overlapping the range after they are read.
            List<TaxPeriod> value = (await db.Database.SqlQuery<TaxPeriod>(TAXPERIODS_SELECT_BY_COMPANY,
                                        companyID).ToListAsync())
                                        .Where(p => p.StartDate <= endDate && p.EndDate >= startDate).ToList();
            return value;
        }

        public static async Task<List<TaxPeriod>> SelectTaxPeriodsByJournal(this IRenveFenDbContext db, int taxJournalHeaderID)
        {
            // The periods of the journal's company, read through its calculation as the FetchHelper.TaxPeriodQueriesOtherVersion.cs copy does (the
            // builders fill no TaxJournalHeader.CompanyID); the by-company query takes the company id.
            int companyID = db.TaxJournalHeader.Where(h => h.TaxJournalHeaderID == taxJournalHeaderID).Select(h => h.CalcHeader.CompanyId).FirstOrDefault();
            return await db.SelectTaxPeriodsForGroupByCompany(companyID);
        }

        public static TaxPeriod SelectTaxPeriodPreviousByTaxPeriod(this IRenveFenDbContext db, TaxPeriod taxPeriod)
        {
            // The company is taken from the period's tax year, so periods from all of that
            // company's years are searched, not just this year's.
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            List<TaxPeriod> taxPeriods = SelectTaxPeriodsByCompany(db, taxYear.CompanyID);
            // Extra: The New ?? accounts for the potential of no Tax Periods found in a Rollforward scenario for the new year, where the user needs to create the next tax period
            TaxPeriod value = taxPeriods.Where(p => p.EndDate < taxPeriod.EndDate).OrderByDescending(p => p.EndDate).FirstOrDefault() ?? new TaxPeriod();
            return value;
        }

        public static TaxPeriod SelectTaxPeriodNextByTaxPeriod(this IRenveFenDbContext db, TaxPeriod taxPeriod)
        {
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            List<TaxPeriod> taxPeriods = SelectTaxPeriodsByCompany(db, taxYear.CompanyID);
            // Extra: The New ?? accounts for the potential of no Tax Periods found in a Rollforward scenario for the new year, where the user needs to create the next tax period
            TaxPeriod value = taxPeriods.Where(p => p.StartDate > taxPeriod.StartDate).OrderBy(p => p.StartDate).FirstOrDefault() ?? new TaxPeriod();
            return value;
        }

        public static TaxPeriod SelectTaxPeriodFirstByCompany(this IRenveFenDbContext db, int companyID)
        {
            List<TaxPeriod> taxPeriods = SelectTaxPeriodsByCompany(db, companyID);
            // Extra: The New ?? accounts for the potential of no Tax Periods found in a Rollforward scenario for the new year, where the user needs to create the next tax period
            TaxPeriod value = taxPeriods.OrderBy(p => p.StartDate).FirstOrDefault() ?? new TaxPeriod();
            return value;
        }

        public static async Task<List<TaxPeriod>> SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange(this IRenveFenDbContext db, 
            TaxYear taxYear, DateTime startDate, DateTime endDate)
        {
            // Only taxYear.CompanyID is used, and the date range is not applied.
            List<TaxPeriod> value = (await db.Database.SqlQuery<TaxPeriod>($"{TAXPERIODS_SELECT_BY_COMPANY}",
                                        taxYear.CompanyID).ToListAsync());
            return value;
        }

        public static TaxPeriod SelectTaxPeriodForCompanyEarliestPreviousByEndDate(this IRenveFenDbContext db, int companyID, DateTime endDate)
        {
            List<TaxPeriod> taxPeriods = SelectTaxPeriodsByCompany(db, companyID);
            // Extra: The New ?? accounts for the potential of no Tax Periods found in a Rollforward scenario for the new year, where the user needs to create the next tax period
            TaxPeriod value = taxPeriods.Where(tp => tp.EndDate < endDate).OrderByDescending(tp => tp.EndDate).FirstOrDefault() ?? new TaxPeriod();
            return value;
        }

        public static async Task<List<TaxYear>> SelectTaxYearsForGroupByCompanyAndDateRange(this IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
        {
            // Tax years whose StartDate year lies between the years of startDate and endDate are
            // returned, along with two narrower matches that depend on whether StartDate has a
            // nonzero hour. Both compare only against @p1 and @p2, which bind companyID, startDate
            // and endDate in that order.
            List<TaxYear> value = (await db.Database.SqlQuery<TaxYear>(
                "SELECT * FROM dbo.tbl_TaxYear A WHERE CompanyID=@p0 AND (YEAR(StartDate) BETWEEN YEAR(@p1) AND YEAR(@p2) OR (DATEPART(HOUR, StartDate)!=0 AND ((YEAR(@p1)!=YEAR(@p2) AND cast(@p1 as date)<= dateadd(day, -(365-DATEPART(DAYOFYEAR, StartDate)), dateadd(year, -(YEAR(@p2)-YEAR(@p1)), @p2)) OR YEAR(@p1)=YEAR(@p2) AND @p1<StartDate+1) AND @p2>=StartDate)) OR (YEAR(A.StartDate) >= YEAR (@p1) AND DATEPART(HOUR, A.StartDate)=0 AND (YEAR(@p1)=YEAR(@p2) AND @p1=dateadd(year, -(YEAR(@p2)-YEAR (A.StartDate)), @p2) OR YEAR(@p1)!=YEAR(@p2) AND cast(@p1 as date)<=dateadd(year, -(YEAR(@p2)-YEAR(A.StartDate)), @p2)) AND @p2>=A.StartDate))",
                companyID, startDate, endDate).ToListAsync());
            return value;
        }
    }
}
