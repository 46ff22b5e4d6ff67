using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{

    /// <summary>
    /// Serves as a repository of database functions that 
    /// are identical across solutions. Only contains those functions
    /// that are independent to any one solution, i.e., get 
    /// all companies, get CalcHeaders.
    /// </summary>
    public static partial class DatabaseSelector
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));

        // Async versions
#if OTHER_VERSION // other version of SelectCompany; the copy built is the extension method in DatabaseSelector.WorksheetMappingsAndCompanies.cs
        public static async Task<Company> SelectCompany(IRenveFenDbContext db, int companyID)
        {
            using (logger.BeginTraceScope("SelectCompany(IRenveFenDbContext, Int32)", "traceLevel", "1"))
            {
                // Never returns null: an unknown id yields a new, unsaved Company with default
                // values, so callers cannot test for null to detect a missing company. The data
                // provider is loaded eagerly here; the by-name lookup does not load it.
                return await db.Company.Include(x => x.carbonx_DataProvider).FirstOrDefaultAsync(x => x.CompanyID == companyID) ?? new Company();
            }
        }
#endif

        public static async Task<CalcHeader> SelectCalcHeaderFirstByCompany(this IRenveFenDbContext db, int companyID)
        {
            using (logger.BeginTraceScope("SelectCalcHeaderFirstByCompany(IRenveFenDbContext, Int32)", "traceLevel", "1"))
            {
                // Only CTC calculations count. Ordering by DateCreated ascending makes the first
                // row the earliest; returns null if the company has none.
                var firstCalcHeaderByCompany = await db.CalcHeader
                    .Where(x => x.CalculationTypeId == (int)CalculationTypes.CTC &&
                    x.CompanyId == companyID)
                    .OrderBy(x => x.DateCreated).FirstOrDefaultAsync();
                return firstCalcHeaderByCompany;
            }
        }

        public static async Task<CalcHeader> SelectCalcHeaderLastByCompany(this IRenveFenDbContext db, int companyID)
        {
            using (logger.BeginTraceScope("SelectCalcHeaderLastByCompany(IRenveFenDbContext, Int32)", "traceLevel", "1"))
            {
                // Same filter as the first-header lookup, descending, so the newest CTC header is
                // returned, or null.
                var lastCalcHeaderByCompany = await db.CalcHeader
                    .Where(x => x.CalculationTypeId == (int)CalculationTypes.CTC &&
                    x.CompanyId == companyID)
                   .OrderByDescending(x => x.DateCreated).FirstOrDefaultAsync();
                return lastCalcHeaderByCompany;
            }
        }

        public static async Task<Company> SelectCompanyByCompanyName(IRenveFenDbContext db, string companyName)
        {
            using (logger.BeginTraceScope("SelectCompanyByCompanyName(IRenveFenDbContext, String)", "traceLevel", "1"))
            {
                // SingleOrDefaultAsync throws if more than one company has this name, and returns
                // null when none does, unlike the empty Company returned by id.
                return await db.Company.SingleOrDefaultAsync(x => x.CompanyName == companyName);
            }
        }

#if OTHER_VERSION // other version of SelectCompanyCurrenciesByCompany; the copy built is the extension method in DatabaseSelector.CompanyCurrenciesAndGroups.cs
        public static async Task<List<CompanyCurrency>> SelectCompanyCurrenciesByCompany(IRenveFenDbContext db, int companyID)
        {
            using (logger.BeginTraceScope("SelectCompanyCurrenciesByCompany(IRenveFenDbContext, Int32)", "traceLevel", "1"))
            {
                // Ordered by Sequence so callers can rely on the list position matching the
                // configured currency order.
                return await db.CompanyCurrency.Where(x => x.CompanyID == companyID).OrderBy(x => x.Sequence).ToListAsync();
            }
        }
#endif

        public static async Task<List<CalcHeader>> SelectCtcCalcHeadersByTaxPeriods(this IRenveFenDbContext db, List<int> taxPeriodIDs)
        {
            using (logger.BeginTraceScope("SelectCtcCalcHeadersByTaxPeriods(IRenveFenDbContext, List`1)", "traceLevel", "1"))
            {
                // An empty id list returns an empty result without querying the database.
                if (taxPeriodIDs.Count == 0)
                {
                    return new List<CalcHeader>();
                }
                // Contains on the id list is translated into a SQL IN list, so its length grows
                // the query text. Results come back in no defined order.
                var ctcCalcHeaders = await db.CalcHeader.Where(x => x.CalculationTypeId == (int)CalculationTypes.CTC && taxPeriodIDs.Contains(x.TaxPeriodId)).ToListAsync();
                return ctcCalcHeaders;
            }
        }

        public static async Task<List<DTCItem>> SelectDtcItems(IRenveFenDbContext db, int calcHeaderID)
        {
            using (logger.BeginTraceScope("SelectDtcItems(IRenveFenDbContext, Int32)", "traceLevel", "1"))
            {
                return await db.DTCItem.Where(x => x.CalcHeaderID == calcHeaderID).ToListAsync();
            }
        }
    }
}
