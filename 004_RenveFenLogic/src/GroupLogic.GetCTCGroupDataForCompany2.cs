/*
 * Assembles the data for one company's CTC group calculation: designated-entity status, group
 * memberships, the tax period to use, that period's CTC calculation header with its income
 * categories, rates, groups and items, optional DISBS view data, exchange rates and CBC data. All
 * queries run in sequence on one context, and each step after the period is chosen is keyed off
 * the selected TaxPeriod and its CTC CalcHeader.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Data.Entity.SqlServer;

using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using System.Data;
using RenveFen.Logic.Global;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// groupIdForDISBS decides whether DISBS data is loaded at all; reportingCurrencyID is
        /// passed unchanged as the target currency of the second exchange-rate lookup.
        /// </summary>
        internal static async Task<CompanyGroupCTCData> GetCTCGroupDataForCompany2(IRenveFenDbContext db, Company company, int? groupIdForDISBS, int taxPeriodID, int reportingCurrencyID = -1)
        {
            var companyGroupCTCData = new CompanyGroupCTCData()
            {
                Company = company,
                IsDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID),
                Groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID)
            };

            // Single throws unless exactly one period has this id; its TaxYear bounds the search
            // below.
            var tax_period = db.TaxPeriod.Include(x => x.TaxYear).Single(x => x.TaxPeriodID == taxPeriodID);
            var tax_year = tax_period.TaxYear;

            // Stays an unexecuted query; each filter below narrows it, and it runs only at the
            // FirstOrDefault.
            var all_tax_periods = db.TaxPeriod.Include(x => x.CalcHeader).Where(x => x.TaxYear.CompanyID == company.CompanyID);

            // Periods are kept if they start on or after the acquisition day or straddle it, so
            // the period in which the company was acquired still counts.
            if (company.AcquisitionDate.HasValue)
                all_tax_periods = all_tax_periods.Where(x =>
                      // starts on or after the acquisition
                      DbFunctions.TruncateTime(x.StartDate) >= company.AcquisitionDate.Value.Date ||

                      // spans the acquisition date
                      DbFunctions.TruncateTime(x.StartDate) <= company.AcquisitionDate.Value.Date &&
                      x.EndDate >= company.AcquisitionDate.Value.Date
                );

            // A period must end by the disposal day, so one that straddles disposal is dropped.
            if (company.DisposalDate.HasValue)
                all_tax_periods = all_tax_periods.Where(x =>
                    DbFunctions.TruncateTime(x.EndDate) <= company.DisposalDate.Value.Date
                );

            // Caps candidates at the requested period's end and keeps those starting in the tax
            // year or spanning its start; e.g. a period from three months before to three months
            // after the year start passes the second branch.
            all_tax_periods = 
                all_tax_periods.Where(x =>
                    DbFunctions.TruncateTime(x.EndDate) <= tax_period.EndDate.Date &&

                    // partial years specific condition
                    (DbFunctions.TruncateTime(x.StartDate) >= tax_year.StartDate ||
                     
                     DbFunctions.TruncateTime(x.StartDate) <= tax_year.StartDate &&
                     x.EndDate >= tax_year.StartDate.Date)
                );

            // Picks the latest-starting surviving period, or null if none survive.
            companyGroupCTCData.TaxPeriod = all_tax_periods.OrderByDescending(x => x.StartDate).FirstOrDefault();

            // The ?. guards only a missing period; Single throws if the period has no CTC header
            // or more than one.
            companyGroupCTCData.CalcHeader = companyGroupCTCData.TaxPeriod?.CalcHeader.Single(x => x.CalculationTypeId == (int)CalculationTypes.CTC);
            companyGroupCTCData.CalcCreatedAfter142 = companyGroupCTCData.CalcHeader != null && VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, companyGroupCTCData.CalcHeader, 142);
            // The && order means IsRoyaltyValid is awaited only when a header exists, and royalty
            // also needs the company's UseRoyalty flag.
            companyGroupCTCData.RoyaltyAvailable = companyGroupCTCData.CalcHeader != null && await ManagerLogic.IsRoyaltyValid(db, companyGroupCTCData.CalcHeader.DateCreated) && company.UseRoyalty;

            companyGroupCTCData.CICs = FetchHelper.SelectIncomeCategoriesByCalculation(db, companyGroupCTCData.CalcHeader.Id);
            companyGroupCTCData.CICRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, companyGroupCTCData.CalcHeader.TaxPeriodId);

            companyGroupCTCData.CTCCalcGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, companyGroupCTCData.CalcHeader.Id);
            companyGroupCTCData.CTCCalcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, companyGroupCTCData.CalcHeader.Id);

            companyGroupCTCData.CTCItems = DatabaseSelector.SelectCTCItems(db, companyGroupCTCData.CalcHeader.Id);

            // DISBS collections are left unset when no group id is given.
            if (groupIdForDISBS.HasValue)
            {
                var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, companyGroupCTCData.TaxPeriod.TaxPeriodID);
                // SingleOrDefault throws if the group has more than one view mapping.
                var disbsViewGroupMapping = db.DISBSViewGroupMapping.SingleOrDefault(x => x.GroupId == groupIdForDISBS);
                DISBSView diview;
                if (disbsViewGroupMapping == null)
                {
                    // Without a mapping, the first view of the company's DISBS header for the
                    // period is used, or an empty view if none exists.
                    diview = db.DISBSView
                            .Include(x => x.DISBSItem)
                            .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                            .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                            .Include(x => x.DISBSMapping)
                            .FirstOrDefault(x => x.DISBSHeaderID == disbs.DISBSHeaderID) ?? new DISBSView();
                }
                else
                {
                    // A mapped view must exist, as Single throws otherwise.
                    diview = db.DISBSView
                            .Include(x => x.DISBSItem)
                            .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                            .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                            .Include(x => x.DISBSMapping)
                            .Single(x => x.DISBSViewID == disbsViewGroupMapping.DISBSViewId);
                }

                companyGroupCTCData.DISBSItems = diview.DISBSItem.ToList();
                companyGroupCTCData.DISBSMappings = diview.DISBSMapping.ToList();
                // Several DISBS items can share one calculation group or item, so Distinct keeps
                // each once.
                companyGroupCTCData.DISBSCalcGroups = diview.DISBSItem.Select(x => x.CalculationGroup).Distinct().ToList();
                companyGroupCTCData.DISBSCalcItems = diview.DISBSItem.Select(x => x.CalculationItem).Distinct().ToList();
            }

            // Local and functional currencies are taken as of the selected period's start.
            var lc = FetchHelper.SelectLC(db, company.CompanyID, companyGroupCTCData.TaxPeriod.StartDate);
            var fc = FetchHelper.SelectFC(db, company.CompanyID, companyGroupCTCData.TaxPeriod.StartDate);

            // Rates chain local to functional, then functional to reporting.
            companyGroupCTCData.LCFCExchangeRate = await GlobalLogic.FetchExchangeRate(db, companyGroupCTCData.TaxPeriod.TaxPeriodID, lc.CurrencyID, fc.CurrencyID);
            companyGroupCTCData.FunctionalCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);
            companyGroupCTCData.FCRCExchangeRate = await GlobalLogic.FetchExchangeRate(db, companyGroupCTCData.TaxPeriod.TaxPeriodID, fc.CurrencyID, reportingCurrencyID);

            // The functional-to-reporting rate is marked not hyperinflationary whatever the fetch
            // returned.
            companyGroupCTCData.FCRCExchangeRate.IsHyperInflationary = false;

            companyGroupCTCData.CBC = DatabaseSelector.SelectCBCByTaxPeriod(db, companyGroupCTCData.TaxPeriod.TaxPeriodID);
            return companyGroupCTCData;
        }
    }
}
