using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        
        public static async Task<string> GetCalculationOptionPack(IRenveFenDbContext db, int calculationId, int userId)
        {
            using (logger.TraceEnter(Tuple.Create("traceLevel", "1")))
            {
                var calculation = await db.SelectCalcHeader(calculationId);

                var groups = (await db.SelectGroupsByCompany(calculation.CompanyId));
                var numGroups = groups.Count;

                var company = await db.SelectCompany(calculation.CompanyId);
                var RTC = 0;
                if (company.UseRoyalty)
                {
                    RTC = 1;
                }

                // With 3 groups and royalty enabled this yields "Groups:3|RTC:1".
                var pack = $"Groups:{numGroups}|RTC:{RTC}";

                return pack;
            }
        }

        public static async Task<CalcHeader> GetClosestApprovedAccrualCalculation(IRenveFenDbContext db, int companyID, DateTime endDate)
        {
            using (logger.TraceEnter(Tuple.Create("traceLevel", "2")))
            {
                // Picks the tax period with the latest EndDate on or before endDate, inclusive;
                // null when the company has none that early.
                var taxPeriod = db.SelectTaxPeriodsByCompany(companyID).Where(tp => tp.EndDate <= endDate).OrderByDescending(tp => tp.EndDate).FirstOrDefault();
                if (taxPeriod == null)
                {
                    return null;
                }
                var state = db.SelectCalculationStateByName("Approved");
                var calculation = await db.SelectCalcHeaderByTaxPeriod(taxPeriod.TaxPeriodID);


                // Only the calculation of that single latest period is checked; an earlier
                // approved calculation is not searched for when this one is unapproved.
                if (calculation.CalculationStateId == state.CalculationStateID)
                {
                    return calculation;
                }
                return null;
            }
        }

#if NOT_YET_COMPILING // GetCombinedCtcData / GetCombinedRTCData: written for another model (GroupLogic.CreateCompanyCtcData/CreateCombinedCTCTableNew/CreateCompanyRtcData/CreateCombinedRTCTable with other signatures, db.SelectCalculationSetupParameterBy, GroupSetupParameter, db.SelectTaxPeriodsBy, db.SelectTemplateGroupsByCompanyLocking)
        public static async Task<Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>, SortedDictionary<string, SortedDictionary<string, DataRow>>, SortedDictionary<string,DataRow>, List<Workbook>>>
            GetCombinedCtcData(IRenveFenDbContext db, LockInfo lockInfo, int targetGroupId, int taxPeriodId,  bool miningCtc)
        {
            using (logger.TraceEnter(Tuple.Create("traceLevel", "2")))
            {

                var divisions = (await db.SelectCompaniesAccessibleByGroupAndUser(targetGroupId, lockInfo.UserID));
                var cdList = await divisions.ToAsyncEnumerable().SelectAwait(async d => await GroupLogic.CreateCompanyCtcData(db, d, null)).ToListAsync();
                // True only when the divisions use more than one distinct functional currency; an
                // empty or single-division list gives false.
                var diffCurrencies = cdList.Select(x => x.FunctionalCurrency.CurrencyID).Distinct().Count() > 1;
                // A division counts toward this flag only when its UseCombinedMappings setup
                // parameter is false; an empty division list yields true.
                var isAllMappings = await cdList.ToAsyncEnumerable().AllAwaitAsync(async cd => await db.SelectCalculationSetupParameterBy(cd.CalcHeader.CalculationId, GroupSetupParameter.UseCombinedMappings) == false);
                // Isolation is looked at only when every division passed the mapping check above;
                // otherwise this is false without inspecting any CIC.
                var isAnyIsolated = isAllMappings && cdList.Any(cd => cd.CICs.Any(cic => cic.IsIsolated));
                var result = await GroupLogic.CreateCombinedCTCTableNew(db, taxPeriodId, divisions, cdList, diffCurrencies, miningCtc, isAllMappings, isAnyIsolated, userId: lockInfo.UserID);
                return result;
            }
        }

        public static async Task<GroupLogic.CombinedRTC> GetCombinedRTCData(IRenveFenDbContext db, TaxPeriod taxPeriod, IEnumerable<Company> divisions, LockInfo lockInfo)
        {
            var taxPeriodInstance = db.SelectTaxPeriodsBy(taxPeriod.TaxPeriodID);

            var templateGroups = new List<TemplateGroup>();

            foreach (var division in divisions)
            {
                // Template groups from every division are pooled into one list, so each division's
                // RTC data is built against the groups of all divisions.
                var groups = (await db.SelectTemplateGroupsByCompanyLocking(division.CompanyID)).ToList();
                templateGroups.AddRange(groups);
            }

            var cdList = await divisions.ToAsyncEnumerable().SelectAwait(async d => await GroupLogic.CreateCompanyRtcData(db, d, templateGroups)).ToListAsync();

            // True only when more than one distinct functional currency appears across the
            // divisions.
            var diffCurrencies = cdList.Select(x => x.Company.FunctionalCurrency.CurrencyId).Distinct().Count() > 1;

            var result = await GroupLogic.CreateCombinedRTCTable(taxPeriodInstance, divisions, cdList, templateGroups, diffCurrencies, userId: lockInfo.UserID);

            return result;
        }
#endif

    }
}
