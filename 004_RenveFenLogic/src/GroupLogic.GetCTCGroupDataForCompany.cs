/*
 * Gathers, for one company and a requested tax period, everything a CTC group computation reads
 * into one CompanyGroupCTCData object. It covers the company's groups, the last tax period of the
 * tax year up to the requested one, and that period's calc header with its income categories,
 * rates, groups and items. It can also hold DISBS view data, plus the LC/FC and FC/reporting
 * exchange rates and the CBC record. Steps run in a fixed order because later lookups key off
 * result.TaxPeriod and result.CalcHeader.
 */
using AutoMapper;
using Microsoft.SqlServer.Server;
using System;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic {
    public static partial class GroupLogic {

        internal static async Task<CompanyGroupCTCData> GetCTCGroupDataForCompany(IRenveFenDbContext db, Framework.Model.Entities.Company company, int? groupIdForDISBS, int taxPeriodID, int reportingCurrencyID) {

            CompanyGroupCTCData result = new CompanyGroupCTCData();
            result.Company = company;
            result.IsDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);
            result.Groups = await db.SelectGroupsByCompany(company.CompanyID);

            // Calc Data
            var tp = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            var ty = db.SelectTaxYear(tp.TaxYearID);
            // Fetches the periods from the start of the requested period's tax year to its end
            // date.
            var tps = await db.SelectTaxPeriodsForGroupByCompanyAndDateRange(company.CompanyID, ty.StartDate, tp.EndDate);
            // The last period is used; with none, a blank TaxPeriod stands in, so later lookups
            // use its default values.
            result.TaxPeriod = tps.LastOrDefault() ?? new Framework.Model.Entities.TaxPeriod();
            result.CalcHeader = await db.SelectCalcHeaderByTaxPeriod(result.TaxPeriod.TaxPeriodID);
            result.CalcCreatedAfter142 = VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, result.CalcHeader, 142);
            result.CalcCreatedAfter180 = VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, result.CalcHeader, 180);
            // The royalty check runs first, and both it and the company flag must hold.
            result.RoyaltyAvailable = (await ManagerLogic.IsRoyaltyValid(db, result.CalcHeader.DateCreated)) && company.UseRoyalty;

            result.CICs = db.SelectIncomeCategoriesByCalculation(result.CalcHeader.Id);
            // Each category's Company is set to the passed company object.
            foreach (var cic in result.CICs) {
                cic.Company = company;
            }
            // Rates are keyed by the header's own TaxPeriodId, not by result.TaxPeriod.
            result.CICRates = db.SelectCICRatesByTaxPeriod(result.CalcHeader.TaxPeriodId);
            result.CTCCalcGroups = db.SelectCalculationGroupsCTCByHeader(result.CalcHeader.Id);
            result.CTCCalcItems = db.SelectCalculationItemsCTCByHeader(result.CalcHeader.Id);
            result.CTCItems = db.SelectCTCItems(result.CalcHeader.Id);

            // When groupIdForDISBS is null, the DISBS lists are left unset.
            if (groupIdForDISBS.HasValue) {
                var disbs = db.SelectDISBSHeaderByCompanyTaxPeriod(company.CompanyID, result.TaxPeriod.TaxPeriodID);
                // SingleOrDefault throws if the group has more than one mapping.
                var dISBSViewGroupMapping = db.DISBSViewGroupMapping.SingleOrDefault(x => x.GroupId == groupIdForDISBS);

                // With no mapping, the first view under this company/period header is taken, or an
                // empty view. With a mapping, its view must exist or Single throws. The Includes
                // load items, their calc groups/items and mappings up front for the projections
                // below.
                var t = dISBSViewGroupMapping == null
                    ? db.DISBSView
                        .Include(x => x.DISBSItem)
                        .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                        .Include(x => x.DISBSMapping)
                        .FirstOrDefault(x => x.DISBSHeaderID == disbs.DISBSHeaderID)
                        ?? new Framework.Model.Entities.DISBSView()
                    : db.DISBSView
                        .Include(x => x.DISBSItem)
                        .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                        .Include(x => x.DISBSMapping)
                        .Single(x => x.DISBSViewID == dISBSViewGroupMapping.DISBSViewId);

                result.DISBSItems = t.DISBSItem.ToList();
                result.DISBSMappings = t.DISBSMapping.ToList();
                // Distinct lists each group shared by several items once; the same holds for items
                // below.
                result.DISBSCalcGroups = t.DISBSItem.Select(x => x.CalculationGroup).Distinct().ToList();
                result.DISBSCalcItems = t.DISBSItem.Select(x => x.CalculationItem).Distinct().ToList();
            }


            #region CIC and Fx Rates
            // Local and functional currencies are those in force at the chosen period's start.
            var lc = db.SelectLC(company.CompanyID, result.TaxPeriod.StartDate);
            var fc = db.SelectFC(company.CompanyID, result.TaxPeriod.StartDate);

            result.LCFCExchangeRate = await GlobalLogic.FetchExchangeRate(db, result.TaxPeriod.TaxPeriodID, lc.CurrencyID, fc.CurrencyID);
            result.FunctionalCurrency = db.SelectCurrency(fc.CurrencyID);

            result.FCRCExchangeRate = await GlobalLogic.FetchExchangeRate(db, result.TaxPeriod.TaxPeriodID, fc.CurrencyID, reportingCurrencyID);
            // This flag is forced false on the fetched FC-to-reporting rate.
            result.FCRCExchangeRate.IsHyperInflationary = false;

            result.CBC = db.SelectCBCByTaxPeriod(result.TaxPeriod.TaxPeriodID);
            #endregion CIC and Fx Rates

            return result;
        }

    }
}
