/*
 * Extension and static query helpers on IRenveFenDbContext that read company currencies, CBC rows
 * and CTL balances, most of them inside a trace scope from the shared logger. The balance lookups
 * chain together: the by-period opening balance resolves the CTL header, looks up the last tax
 * period of the previous tax year, and takes either that period's closing balance or the company's
 * CTLOB closing balance. A CreatedByUserID of zero selects the CTLOB fallback on both the header
 * and the tax period.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Static logger shared by every traced method here; each opens a scope named after itself
        /// at trace level 1.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(FetchHelper));

        /// <summary>
        /// Item1 is true when a local-currency change falls inside the window. Item2 is that change
        /// and Item3 the currency in force before it. When Item1 is false, both items are new,
        /// empty CompanyCurrency objects.
        /// </summary>
        public static async Task<Tuple<bool, CompanyCurrency, CompanyCurrency>> IsLocalCurrencyChange(this IRenveFenDbContext db, int companyID, int taxPeriodID, DateTime? startDate)
        {
            using (_logger.TraceMethod("IsLocalCurrencyChange", ("traceLevel", "1")))
            {
                var changeLC = new CompanyCurrency();
                var nonChangeLC = new CompanyCurrency();
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                var companyCurrencyList = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyID);
                // A null startDate becomes DateTime.MinValue, so every dated change before the
                // period end qualifies; both bounds are exclusive. Example: startDate 1 Jan,
                // period end 31 Dec, changes dated 1 Mar (Sequence 2) and 1 Jun (Sequence 3) gives
                // the 1 Jun change.
                var foundChangeLC = companyCurrencyList.Where(clc => clc.ChangeLC && clc.StartDate.HasValue && (clc.StartDate > startDate.GetValueOrDefault() && clc.StartDate < taxPeriod.EndDate)).OrderByDescending(clc => clc.Sequence).FirstOrDefault();
                if (foundChangeLC != null)
                {
                    changeLC = foundChangeLC;
                    // Entries without a StartDate compare false here, so the undated ChangeLC
                    // entry is only reached by the fallback below; Item3 stays null if neither
                    // lookup matches.
                    nonChangeLC = companyCurrencyList.Where(clc => clc.StartDate < foundChangeLC.StartDate).OrderByDescending(clc => clc.Sequence).FirstOrDefault();
                    if (nonChangeLC == null)
                        nonChangeLC = companyCurrencyList.Find(clc => clc.ChangeLC == true && !clc.StartDate.HasValue);
                    return Tuple.Create(true, changeLC, nonChangeLC);
                }
                return Tuple.Create(false, changeLC, nonChangeLC);
            }
        }

        /// <summary>
        /// The CBCs of every tax period in the company's tax years (a CBC row is kept per tax period).
        /// </summary>
        public static List<CBC> SelectCBCsByCompany(this IRenveFenDbContext db, int companyID)
        {
            return db.CBC.AsNoTracking().Where(cbc => cbc.TaxPeriod.TaxYear.CompanyID == companyID).ToList();
        }

        public static async Task<List<CBC>> SelectCBCsByCompanyAndDateRange(this IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
        {
            using (_logger.TraceMethod("SelectCBCsByCompanyAndDateRange", ("traceLevel", "1")))
            {
                // An empty period list returns early without loading any CBC rows.
                var taxPeriodList = await SelectTaxPeriodsForGroupByCompanyAndDateRange(db, companyID, startDate, endDate);
                if (taxPeriodList.Count == 0)
                    return new List<CBC>();
                // All of the company's CBCs are materialised first, so this join on TaxPeriodID
                // runs in memory.
                return SelectCBCsByCompany(db, companyID).Join(taxPeriodList, cbc => cbc.TaxPeriodID, tp => tp.TaxPeriodID, (cbc, tp) => cbc).ToList();
            }
        }

        public static async Task<decimal?> SelectCTLClosingBalanceByTaxPeriod(IRenveFenDbContext db, int taxPeriodId)
        {
            using (_logger.TraceMethod("SelectCTLClosingBalanceByTaxPeriod", ("traceLevel", "1")))
            {
                // A CTL header with CreatedByUserID zero takes the company's CTLOB closing
                // balance, found through the calc header's CompanyId, instead of summing the
                // period's CTL items.
                if (DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId).CreatedByUserID == 0)
                {
                    var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                    var cTLOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
                    return (decimal?)DatabaseSelector.SelectCTLOBClosingBalance(db, cTLOBHeader.CTLOBHeaderID);
                }
                return (decimal?)db.CTLItem.Where(x => x.CTLHeader.TaxPeriodID == taxPeriodId).Sum(x => x.Value);
            }
        }

        public static async Task<decimal?> SelectCTLOpeningBalance(IRenveFenDbContext db, int ctlHeaderId)
        {
            using (_logger.TraceMethod("SelectCTLOpeningBalance", ("traceLevel", "1")))
            {
                var ctlHeader = DatabaseSelector.SelectCTLHeader(db, ctlHeaderId);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, ctlHeader.TaxPeriodID);
                var taxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxPeriod.TaxYearID);
                var taxPeriod2 = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYear.TaxYearID);
                decimal? result;
                // The previous year's last period decides the source; a non-zero creator sends it
                // through the closing-balance lookup, which may itself fall back to the CTLOB
                // balance.
                if (taxPeriod2.CreatedByUserID != 0)
                {
                    result = await SelectCTLClosingBalanceByTaxPeriod(db, taxPeriod2.TaxPeriodID);
                }
                else
                {
                    var cTLOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, ctlHeader.CompanyID);
                    result = (decimal?)DatabaseSelector.SelectCTLOBClosingBalance(db, cTLOBHeader.CTLOBHeaderID);
                }
                return result;
            }
        }

        public static async Task<decimal?> SelectCTLOpeningBalanceByTaxPeriod(IRenveFenDbContext db, int taxPeriodId)
        {
            using (_logger.TraceMethod("SelectCTLOpeningBalanceByTaxPeriod", ("traceLevel", "1")))
            {
                var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId);
                return await SelectCTLOpeningBalance(db, ctlHeader.CTLHeaderID);
            }
        }

        public static async Task<CalcHeader> SelectCalcHeaderByPreviousTaxYear(IRenveFenDbContext db, int taxYearId)
        {
            using (_logger.TraceMethod("SelectCalcHeaderByPreviousTaxYear", ("traceLevel", "1")))
            {
                // Steps back one tax year, then returns that year's last calc header.
                var previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxYearId).TaxYearID;
                return await SelectCalcHeaderLastByTaxYear(db, previousTaxYear);
            }
        }
    }
}
