using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

using TraceAttribute = RenveFen.Tracer.Serilog.TraceAttribute;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
#if OTHER_VERSION // other version of SelectRTLOpeningBalance; the copy built is the extension method in FetchHelper.RTLBalancesAndHistory.cs
        /// <summary>
        /// Select the 'closing balance' or 'opening balance' of the provided RTLHeader
        /// </summary>
        [Trace]
        public static async Task<decimal> SelectRTLOpeningBalance(IRenveFenDbContext db, int rtlHeaderID)
        {
            RTLHeader rtlHeader    = DatabaseSelector.SelectRTLHeader(db, rtlHeaderID);
            TaxPeriod taxPeriod    = await DatabaseSelector.SelectTaxPeriod(db, rtlHeader.TaxPeriodID);
            // The opening balance of a period is the closing balance of the last tax period of the
            // year before the period's own year, so every period in one year gets the same opening
            // balance.
            TaxYear taxYearPrev    = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxPeriod.TaxYearID);
            TaxPeriod taxPeriodEnd = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYearPrev.TaxYearID);
            decimal   result;

            // A last period with CreatedByUserID 0 is taken to mean the previous year has no
            // recorded ledger, so the opening balance falls back to the company's RTLOB closing
            // balance.
            if (taxPeriodEnd.CreatedByUserID != 0)
            {
                result = await SelectRTLClosingBalanceByTaxPeriod(db, taxPeriodEnd.TaxPeriodID);
            }
            else
            {
                RTLOBHeader rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, rtlHeader.CompanyID);

                result = DatabaseSelector.SelectRTLOBClosingBalance(db, rtlobHeader.RTLOBHeaderID);
            }

            return result;
        }
#endif

        /// <summary>
        /// Select the 'closing balance' or 'opening balance' of the provided TaxPeriod
        /// </summary>
        [Trace]
        public static async Task<decimal> SelectRTLOpeningBalanceByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // Looks up the ledger header for the period, then takes the same path as a direct
            // header lookup.
            RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

            return await SelectRTLOpeningBalance(db, rtlHeader.RTLHeaderID);
        }

        [Trace]
        public static async Task<ReferenceCode> SelectReferenceCodeByTypeAndCode(this IRenveFenDbContext db, string referenceType,
                                                                                                       string referenceCode)
        {
            // SingleOrDefaultAsync gives null when no code matches and throws when the type and
            // code pair matches more than one row.
            return await db.ReferenceCode
                           .Join(db.ReferenceType, rc => rc.ReferenceTypeID, rt => rt.ReferenceTypeID, (rc, rt) => new { rc, rt })
                           .Where(rc_rt => rc_rt.rt.Code == referenceType && rc_rt.rc.Code == referenceCode)
                           .Select(rc_rt => rc_rt.rc)
                           .SingleOrDefaultAsync();
        }

        /// <summary>
        /// Select all years in the Group of the Provided Company, excluding year where Company was not in the Group
        /// </summary>
        [Trace]
        public static async Task<List<TRYear>> SelectTRYearsForGroupByCompany(this IRenveFenDbContext db, int companyID)
        {
            // retrieve all years for the group
            List<TRYear> taxReturnYears = DatabaseSelector.SelectTRYearsByCompany(db, companyID);
            Company      company        = await DatabaseSelector.SelectCompany(db, companyID);

            // remove years before the participant was acquired 
            if (company.AcquisitionDate.HasValue)
            {
                DateTime dtAcquisition = company.AcquisitionDate.Value.Date;

                // A year is kept when it ends on or after the acquisition day, so the year in
                // which the company was acquired is still listed even if it started earlier.
                taxReturnYears = taxReturnYears.Where(txry => txry.EndDate.Date >= dtAcquisition).ToList();
            }

            // remove years after the participant was disposed off
            if (company.DisposalDate.HasValue)
            {
                // Unlike the acquisition check, this compares the full DateTime values, so a time
                // part on either EndDate or DisposalDate counts; a year ending on the disposal day
                // but later in the day is dropped.
                taxReturnYears = taxReturnYears.Where(txry => txry.EndDate <= company.DisposalDate).ToList();
            }

            return taxReturnYears.OrderBy(txry => txry.EndDate)
                                 .ToList();
        }

        /// <summary>
        /// Select all years in the Group of the Provided Company and within a date range, excluding year where Company was not in the Group
        /// </summary>
        [Trace]
        public static async Task<List<TRYear>> SelectTRYearsForGroupByCompanyAndDateRange(this IRenveFenDbContext db, int companyID, DateTime startDate,
                                                                                                                                DateTime endDate)
        {
            // select all years in the Group of the Provided Company, excluding year where Company was not in the Group
            List<TRYear> taxReturnYears = await SelectTRYearsForGroupByCompany(db, companyID);

            // Only years lying wholly inside the range are kept; a year that overlaps startDate or
            // endDate only in part is excluded. The result is ordered by StartDate, not EndDate as
            // in the caller.
            return taxReturnYears.Where(txry => txry.StartDate >= startDate &&
                                                txry.EndDate   <= endDate)
                                               .Distinct()
                                               .OrderBy(txry => txry.StartDate)
                                               .ToList();
        }

#if NOT_YET_COMPILING // SelectTaxPeriodsForTaxJournalHeader: a Return entity, CalcHeader.ReturnID/StartDate/EndDate and five DatabaseSelector selects (SelectCalcHeaderByTaxJournalHeader, SelectTaxPeriodsByReturn, ...) exist nowhere; nothing calls it
        /// <summary>
        /// Select the TaxPeriods of the provided journal.
        /// </summary>
        [Trace]
        public static async Task<List<TaxPeriod>> SelectTaxPeriodsForTaxJournalHeader(IRenveFenDbContext db, int taxJournalHeaderID)
        {
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxJournalHeader(db, taxJournalHeaderID);

            // a calculation may be done either:
            // 1) for a single return
            // 2) for a single company
            // 3) for a whole group
            if (calcHeader.ReturnID.HasValue)
            {
                return DatabaseSelector.SelectTaxPeriodsByCalcHeader(db, calcHeader.CalcHeaderID)
                                                      .OrderBy(tp => tp.EndDate)
                                                      .ToList();
            }
            else
            {
                // select all participant companies
                List<Company> companies = await DatabaseSelector.SelectTRCompaniesByCalcHeader(db, calcHeader.CalcHeaderID);

                // select all year in the provided range
                List<TRYear> taxReturnYears = await SelectTRYearsForGroupByCompanyAndDateRange(db, calcHeader.CompanyID, calcHeader.StartDate.Value,
                                                                                                                             calcHeader.EndDate.Value);
                List<TaxPeriod> results = new List<TaxPeriod>();

                // A period can be added more than once if two companies resolve to the same
                // Return; the list is not de-duplicated.
                foreach (Company company in companies)
                {
                    foreach (TRYear taxReturnYear in taxReturnYears)
                    {
                        Return @return = DatabaseSelector.SelectReturnByCompanyAndTaxReturnYear(db, company.CompanyID, taxReturnYear.TRYearID);

                        // A company may have no return for a year in the range; such years add no
                        // periods.
                        if (@return != null)
                        {
                            results.AddRange(DatabaseSelector.SelectTaxPeriodsByReturn(db, @return.ReturnID));
                        }
                    }
                }

                // Periods from all companies are merged and ordered only by EndDate, so periods
                // ending on the same date keep no defined company order.
                return results.OrderBy(tp => tp.EndDate)
                              .ToList();
            }
        }
#endif
    }
}
