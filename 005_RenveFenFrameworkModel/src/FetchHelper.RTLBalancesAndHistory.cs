using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using Microsoft.Extensions.Caching.Memory;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns a list of RTLItem Entities for an RTLHeader, CalculationGroup excluding CalculationItem of null
        /// </summary>
        public static List<RTLItem> SelectRTLItemsHistoryByRTLHeaderAndGroup(
            this IRenveFenDbContext db,
            int itlHeaderID,
            int calculationGroupID)
        {
            // Rows with no CalculationItem are the group-level entries. The newest tax year comes
            // first.
            return db.RTLItem
                .Where(ii => ii.CalculationItemID == null && ii.RTLHeaderID == itlHeaderID && ii.CalculationGroupID == calculationGroupID)
                .OrderByDescending(ii => ii.TaxYear.EndDate).ToList();
        }
        /// <summary>
        /// Retrieves a list of RTLItem Entities for an RTLHeader, CalculationGroup, and CalculationItem
        /// </summary>
        public static List<RTLItem> SelectRTLItemsHistoryByRTLHeaderGroupAndItem(
             this IRenveFenDbContext db,
             int itlHeaderID,
             int calculationGroupID,
             long? calculationItemID)
        {
            // The same ordering applies here, newest tax year first. Passing a null
            // calculationItemID selects the group-level rows.
            return db.RTLItem
                .Where(ii => ii.RTLHeaderID == itlHeaderID && ii.CalculationGroupID == calculationGroupID && ii.CalculationItemID == calculationItemID)
                .OrderByDescending(ii => ii.TaxYear.EndDate).ToList();
        }

        public static async Task<decimal> SelectRTLOpeningBalance(this IRenveFenDbContext db, int rtlHeaderID)
        {
            return await Task.FromResult(0.00m);
        }

#if OTHER_VERSION // other version of SelectRTLOpeningBalanceByTaxPeriod (its body is written for the other entity set); the copy built is the one in FetchHelper.RTLOpeningBalanceAndTRYearsForGroup.cs
        public static async Task<decimal> SelectRTLOpeningBalanceByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // get the first year
            var firstTaxPeriod = await DatabaseSelector.SelectTaxPeriodByIdAsync(db, taxPeriodID);

            // get the opening balance
            return firstTaxPeriod.RTLOpeningBalance;
        }
#endif

#if OTHER_VERSION // other version of SelectRTLClosingBalanceByTaxPeriod (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        /// <summary>
        /// Takes the first matching closing value across every RTLHeader of the period's company,
        /// in no defined order. A null Value counts as 0, and having no match at all also returns
        /// 0.
        /// </summary>
        public static async Task<decimal> SelectRTLClosingBalanceByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // get the first year
            var firstTaxPeriod = await DatabaseSelector.SelectTaxPeriodByIdAsync(db, taxPeriodID);

            // get the closing balance
            return await db.RTLHeader.Where(ri => ri.CompanyID == firstTaxPeriod.CompanyID)
                .SelectMany(ri => ri.RTLItems.Where(rt => rt.TaxPeriodID == firstTaxPeriod.TaxPeriodID && rt.CalculationGroup.GroupCode == RTLCalculation.CGC_BALANCE && rt.CalculationItem.ItemCode == RTLCalculation.CIC_CLOSING).Select(rt => rt.Value ?? 0))
                .FirstOrDefaultAsync();
        }
#endif

        /// <summary>
        /// The earliest tax year by StartDate counts as the first year. With no history, an empty
        /// TaxYear stands in, so its default TaxYearID is used in the filter and the sum normally
        /// comes out as 0.
        /// </summary>
        public static decimal SelectRTLOBOpeningBalance(this IRenveFenDbContext db, int rtlHeaderID)
        {
            // get the first year
            var firstTaxYear = SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, rtlHeaderID).OrderBy(ty => ty.StartDate).FirstOrDefault()
                ?? new TaxYear();

            // get the opening balance
            return db.RTLOBItem.Where(ri => ri.RTLOBHeaderID == rtlHeaderID && ri.TaxYearID == firstTaxYear.TaxYearID && ri.CalculationGroup.GroupCode == "RTLOB_A")
                .Sum(ri => (decimal?)ri.Value) ?? 0;
        }

        public static decimal SelectRTLOBOpeningBalanceByCompany(this IRenveFenDbContext db, int companyID)
        {
            // get the RTLOB header associated with the company
            var rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, companyID);

            // get the opening balance
            return FetchHelper.SelectRTLOBOpeningBalance(db, rtlobHeader.RTLOBHeaderID);
        }

        /// <summary>
        /// Sums every RTLOBItem of the company's headers, across all groups and tax years. A
        /// company with no items gives 0.
        /// </summary>
        public static decimal SelectRTLOBClosingBalanceByCompany(this IRenveFenDbContext db, int companyID)
        {
            // get the closing balance
            return db.RTLOBItem.Where(ri => ri.RTLOBHeader.CompanyID == companyID).Sum(ri => (decimal?)ri.Value) ?? 0;
        }

        /// <summary>
        /// Gets all of the archived taskheaders for a user
        /// </summary>
        public static List<TaskHeader> SelectTaskHeadersArchivedByUser(this IRenveFenDbContext db, int userID)
        {
            // The userID is bound as a positional query parameter rather than pasted into the SQL
            // text.
            return db.Database.SqlQuery<TaskHeader>(TASKHEADERS_SELECT_ARCHIVED_BY_USER, userID).ToList();
        }
    }
}
