/*
 * Query helpers on the database context for a company's groups and for a tax period's RTL closing
 * balance. The group selectors load the company's groups and then either keep the tax payers or
 * pass a date test to GertOrderedDivisionGroups, one overload per kind of date source. The balance
 * comes either from summing the period's RTL items or from the company's RTL opening-balance
 * records.
 */
using MoreLinq;
using System.Data.Entity;
using System.Linq;
using System;
using System.Collections.Generic;
using RenveFen.Framework.Model.Entities;
using System.Threading.Tasks;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static async Task<List<Group>> SelectGroupsWhichAreTaxPayersByCompany(this IRenveFenDbContext db,
            int companyID)
        {
            // The tax-payer filter and the sort by GroupName run in memory on the awaited list,
            // not in the database query.
            var groups = await SelectGroupsByCompany(db, companyID);

            return groups.Where(g => g.IsTaxPayer).OrderBy(g => g.GroupName).ToList();
        }

        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db,
            int companyID, DateTime dateTime)
        {
            // Only the start side drops the time of day, so a group that started at 09:00 on the
            // same day as a dateTime of 10:30 still passes.
            return await GertOrderedDivisionGroups(db, companyID, c => c.DateInWhichItStartedYieldingTaxableCapital.Date <= dateTime.Date&& dateTime.Date <= c.BusinessIsClosedOn);
        }

        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db,
            int companyID, TaxPeriod taxPeriod)
        {
            // The period's StartDate is compared as stored, while the group's start date has its
            // time removed.
            return await GertOrderedDivisionGroups(db, companyID, c =>
                c.DateInWhichItStartedYieldingTaxableCapital.Date <= taxPeriod.StartDate &&
                taxPeriod.StartDate <= c.BusinessIsClosedOn);
        }

        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db,
            int companyID, TRYear trYear)
        {
            return await GertOrderedDivisionGroups(db, companyID, c => c.DateInWhichItStartedYieldingTaxableCapital.Date <= trYear.StartDate && trYear.StartDate <= c.BusinessIsClosedOn);
        }

        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db,
            int companyID, ProvTaxYear provTaxYear)
        {
            return await GertOrderedDivisionGroups(db, companyID, c => c.DateInWhichItStartedYieldingTaxableCapital.Date <= provTaxYear.StartDate.Date && provTaxYear.StartDate.Date <= c.BusinessIsClosedOn);
        }

        public static async Task<decimal> SelectRTLClosingBalanceByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            var rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
            decimal rtlBalance;

            // A non-zero CreatedByUserID means the header was saved by a user, so its items give
            // the balance; otherwise the balance comes from the opening-balance records.
            if (rtlHeader.CreatedByUserID != 0)
            {
                // The cast to decimal? lets Sum over no rows return null, which ?? turns into 0.
                rtlBalance = db.RTLItem.Where(ri => ri.RTLHeader.TaxPeriodID == taxPeriodID)
                    .Select(ri => (decimal?)ri.Value).Sum() ?? default;
            } else
            {
                // The tax period's calculation header supplies the company whose RTL
                // opening-balance header is looked up.
                var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                var compRtlOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db ,calcHeader.CompanyId);

                rtlBalance = DatabaseSelector.SelectRTLOBClosingBalance(db, compRtlOBHeader.RTLOBHeaderID);
            }

            return rtlBalance;
        }
    }
}
