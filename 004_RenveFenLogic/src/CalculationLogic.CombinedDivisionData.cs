/*
 * Builds combined calculation tables across several divisions or companies for one tax period or
 * return year, and two smaller results: a comment XML string and a summed grid amount. Each RTC
 * method first looks up one template by fixed name and its groups. It then loads, for each
 * division, the company group and that group's RTC data, and passes the collected list to
 * GroupLogic with the locking user's ID. The TRC CTC method loads each accessible company's data
 * and works out three flags before GroupLogic builds its table.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task<GroupLogic.CombinedRTC> GetCombinedRtc(IRenveFenDbContext db, LockInfo lockInfo, TaxPeriod taxPeriod, IEnumerable<Company> divisions)
        {
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db,taxPeriod.TaxYearID);

            // SelectTemplateByName takes the fixed template name; TemplateID is then read from the
            // result without a check.
            var template = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
            var templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

            //Step 2: Create the combined RTC dataSource
            var combinedRTCData = await divisions.ToAsyncEnumerable().SelectAwait(async division => await divisionsToCompanyGroupRTCData(division)).ToListAsync();

            // Local function capturing db and taxPeriod; each division is resolved to its company
            // group, whose ID keys the RTC data for this period.
            async ValueTask<GroupLogic.CompanyGroupRTCData> divisionsToCompanyGroupRTCData(Company division)
            {
                var companyGroup = await DatabaseSelector.SelectCompanyGroupByDivisionAsync(db, division.CompanyID);
                var rtcData = await GroupLogic.GetRTCDataAsync(db, companyGroup.CompanyGroupID, taxPeriod.TaxPeriodID);
                return new GroupLogic.CompanyGroupRTCData
                {
                    CompanyGroup = companyGroup,
                    Division = division,
                    RoyaltyRTCData = rtcData
                };
            }

            return await GroupLogic.CreateCombinedRTCTable(db, taxPeriod, templateGroups, combinedRTCData, lockInfo.UserID);
        }
        public static async Task<Tuple<SortedDictionary<string, List<System.Data.DataRow>>, System.Data.DataRow, Dictionary<int, bool>>> GetCombinedTRCtcData(IRenveFenDbContext db, LockInfo lockInfo, TRYear trYear, int targetGroupId, bool miningCtc)
        {
            // Only companies in the target group that the locking user can access are included,
            // and that same list is passed on to the table builder.
            var groups = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, targetGroupId, lockInfo.UserID);

            var combinedTcData = await groups.ToAsyncEnumerable().SelectAwait(async company => await groupToCompanyGroupTCData(company)).ToListAsync();


            // True when the companies span more than one functional currency, e.g. currencies A,
            // A, B give two distinct IDs and so true; a single company always gives false.
            var isFxGains = combinedTcData.Select(x => x.FunctionalCurrency.CurrencyID).Distinct().Count() > 1;
            // Each company group's country currency is fetched in turn and compared with ID 646;
            // AllAwaitAsync returns true for an empty list, so no accessible companies makes this
            // flag true.
            var isPresentCurrencySAR = await combinedTcData.ToAsyncEnumerable().AllAwaitAsync(async crtdata => (await FetchHelper.SelectCurrencyByCountryId(db, crtdata.CompanyGroup.CountrySetupID)).CurrencyID == 646);

            // Set only when the previous flag holds and at least one company has an isolated CIC.
            var hasIsolatedCategory = isPresentCurrencySAR && combinedTcData.Any(cd => cd.CICs.Any(cic => cic.IsIsolated));

            async ValueTask<GroupLogic.CompanyGroupTRCTCData> groupToCompanyGroupTCData(Company company)
            {
                // Wraps CompanyToData so the selection above can await it per company.
                return await GroupLogic.CompanyToData(db, company, trYear);
            }

            var result = await GroupLogic.CreateCombinedTRCTCTableNew(db, trYear, groups, combinedTcData, isFxGains, miningCtc,
                isPresentCurrencySAR, hasIsolatedCategory, lockInfo.UserID);
            return result;
        }

        public static async Task<GroupLogic.CombinedTRRTC> GetCombinedTRRtc(IRenveFenDbContext db, LockInfo lockInfo, TRYear trYear, IEnumerable<Company> divisions)
        {
            var template = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
            var templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

            //Step 2: Create the combined RTC dataSource
            var combinedRTCData = await divisions.ToAsyncEnumerable().SelectAwait(async division => await DivisionsToCompanyGroupRTCData(division)).ToListAsync();

            async ValueTask<GroupLogic.CompanyGroupTRRTCData> DivisionsToCompanyGroupRTCData(Company division)
            {
                var companyGroup = await DatabaseSelector.SelectCompanyGroupByDivisionAsync(db, division.CompanyID);
                // Same shape as the tax-period version, but RTC data is keyed by the return year's
                // ID.
                var rtcData = await GroupLogic.GetTRRTCDataAsync(db, companyGroup.CompanyGroupID, trYear.TRYearID);

                return new GroupLogic.CompanyGroupTRRTCData
                {
                    CompanyGroup = companyGroup,
                    Division = division,
                    RoyaltyRTCData = rtcData
                };
            }

            return await GroupLogic.CreateCombinedTRRTCTable(db, trYear, templateGroups, combinedRTCData, lockInfo.UserID);
        }

        public static async Task<string> GetCommentXML(IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {

            var s = await CreateCommentXML(db, taxPeriodID, calculationGroupID, calculationItemID, lockInfo, roles);
            // The comment data's LocalData and Grid become the two children of a list rooted at
            // "u", serialised without indentation.
            var result = new Utilities.XmlList("u")
            {
                s.LocalData,
                s.Grid
            }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);

            return result;
        }

        public static async Task<decimal> GetTatalReturnAmount(IRenveFenDbContext db, int taxPeriodId, bool currentYear)
        {
            var calcHeader = await FetchHelper.SelectCalculationHeaderByTaxPeriod(db, taxPeriodId);
            
            // No calculation header for the period means nothing to sum, so 0 is returned.
            if (calcHeader == null)return 0;

            var query = db.CalculationGridRemarks
                .Where(x => x.CalculationHeader.TaxPeriodID == taxPeriodId && !x.IsDeleted
                && x.CalculationFormColumn.FormColumn.ColumnType != Framework.Model.Entities.ColumnType.Computed);

            // currentYear picks calculation group 11, otherwise 13; the filters above apply in
            // both cases.
            if (currentYear)
                query = query.Where(x => x.CalculationFormColumn.CalculationForm.CalculationGroupID == 11);
            else
                query = query.Where(x => x.CalculationFormColumn.CalculationForm.CalculationGroupID == 13);

            // The nullable cast makes Sum return null on no rows, coalesced to 0; a null
            // AppliedValueClone counts as 0, so 5, null, 3 sum to 8.
            var sumTransferPricing = query.Sum(x => (decimal?)(x.AppliedValueClone ?? 0)) ?? 0;

            return sumTransferPricing;

        }
    }
}
