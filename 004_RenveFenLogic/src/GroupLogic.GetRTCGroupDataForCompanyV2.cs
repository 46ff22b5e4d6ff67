using System;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;



namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Gets the groups, last tax period, calculation header, income categories, RTC data and CBC of a company for the given date range.
        /// </summary>

        internal static async Task<CompanyGroupRTCData> GetRTCGroupDataForCompanyV2(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            // Groups are loaded before anything else; they depend only on the company, not on the
            // date range.
            var data = new CompanyGroupRTCData
            {
                Company = company,
                Groups = (await FetchHelper.SelectGroupsByCompany(db, company.CompanyID))
            };

            // When no tax period falls in the range, an empty TaxPeriod stands in so the lookups
            // below still run and match nothing instead of throwing.
            data.TaxPeriod = (await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate)).LastOrDefault() ?? new TaxPeriod();
            // SingleOrDefaultAsync throws if more than one type-1 calculation exists for the
            // period; zero gives null.
            data.CalcHeader = await db.CalcHeader.SingleOrDefaultAsync(x => x.CalculationTypeId == (int)CalculationTypes.CTC &&
                                                                x.TaxPeriodId == data.TaxPeriod.TaxPeriodID);

            // An empty header keeps every later query keyed on its Id from dereferencing null.
            data.CalcHeader = data.CalcHeader ?? new CalcHeader();

            data.CalcCreatedAfterVersion180 = Global.VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, data.CalcHeader, 180);

            // The join only filters categories to those used by this calculation's items; Distinct
            // removes the repeats one category gets per item.
            data.CICs = (from cic in db.CompanyIncomeCategory
                         join cti in db.CTCItem on cic.CompanyIncomeCategoryID equals cti.CompanyIncomeCategoryID
                         where cti.CalcHeaderID == data.CalcHeader.Id
                         select new { cic, cti }).Select(x => x.cic).Distinct().OrderBy(cic => cic.CategoryCode).ThenBy(cic => cic.Sequence).ToList();
            data.RTC = (await db.RTCHeader.SingleOrDefaultAsync(x => x.CalcHeaderID == data.CalcHeader.Id)) ?? new RTCHeader();
            data.RTCCalcGroups = (from cg in db.CalculationGroup.Include(x => x.CalculationItem)
                                  join rti in db.RTCItem on cg.CalculationGroupID equals rti.CalculationGroupID
                                  where rti.RTCHeaderID == data.RTC.RTCHeaderID
                                  select new { cg, rti }).Select(x => x.cg).Distinct().OrderBy(cg => cg.Sequence).ToList();
            // Built in memory from the groups loaded with Include, so no further query is sent.
            data.RTCCalcItems = (from cg in data.RTCCalcGroups
                                 from ci in cg.CalculationItem
                                 select ci).Distinct().OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence).ToList();
            data.RTCItems = db.RTCItem.Where(x => x.RTCHeaderID == data.RTC.RTCHeaderID).ToList();
            // Like the other lookups, a missing record becomes an empty CBC rather than null.
            data.CBC = db.CBC.SingleOrDefault(x => x.TaxPeriodID == data.TaxPeriod.TaxPeriodID) ?? new CBC();

            return data;
        }

#if NOT_YET_COMPILING // another version: CompanyGroup/Group hold no GroupGuid anywhere in 005, and nothing calls GetUserGroups
        /// <summary>
        /// Gets the Company Groups for a specific company in a single line group_concat separated list of GUIDs
        /// </summary>
        public static async Task<string> GetUserGroups(IRenveFenDbContext db, int companyID)
        {
            var groups = await FetchHelper.SelectCompanyGroupsByCompany(db, companyID);

            // Yields an empty string when the company has no groups.
            return string.Join(";", groups.Select(g => g.GroupGuid).ToList());
        }
#endif
    }
}
