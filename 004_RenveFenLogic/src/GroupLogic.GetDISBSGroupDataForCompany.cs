/*
 * Gathers, for one company and date range, the data group reporting needs into a single
 * CompanyGroupDISBSData. It loads the tax years and tax periods in range and picks the functional
 * currency in effect at the end date. For each tax year, it clips the range to the requested dates
 * and collects per tax period the group's DISBS view, its items, mappings, split and CTC
 * calculation data, each in dictionaries keyed by period ID. It then adds empty entries under key
 * 0, loads the same data for the period before the first one, and records the most recent DISBS
 * header, calculation and DTC mismatch flag for the last period. Every lookup goes through the
 * same db context, and each awaited call finishes before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.Spreadsheet;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using Stopwatch = System.Diagnostics.Stopwatch;

using RenveFen.Tracer;
using System.Diagnostics;
using Company = RenveFen.Framework.Model.Entities.Company;


namespace RenveFen.Logic
{
    /// Group Reporting Logic functions.
    public static partial class GroupLogic
    {
        #region ================= [RenveFen.Logic] STATIC BUILD EXCEL ==================

        /// <summary>
        /// Creates a CompanyGroupDISBSData object and populates it for the given 
        /// Company ID and date range.
        /// </summary>
        /// <param name="db">The IRenveFenDbContext object to use with queries.</param>
        /// <param name="company">The Company to generate the object for.</param>
        /// <param name="groupId">The DISBSGroup ID to use when filtering DISBSViews.</param>
        /// <param name="startDate">The begging date range to include.</param>
        /// <param name="endDate">The ending date to range to include.</param>
        /// <returns>The populated CompanyGroupDISBSData object.</returns>
        private static async Task<CompanyGroupDISBSData>
            GetDISBSGroupDataForCompany(IRenveFenDbContext db,
            Company company, int groupId, DateTime startDate, DateTime endDate)
        {
            // The result starts with only the company set; every other property is filled in by
            // the steps below.
            CompanyGroupDISBSData ret = new CompanyGroupDISBSData { Company = company };

            ret.TaxYears = await FetchHelper.SelectTaxYearsForGroupByCompanyAndDateRange
                (db, company.CompanyID, startDate, endDate);
            // All currency records for the company are fetched, and the functional-currency change
            // is chosen from them in memory.
            List<CompanyCurrency> changeCompanyCurrencies =
                await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, company.CompanyID);
            // Among currency changes flagged ChangeFC and effective on or before endDate, this
            // takes the one with the highest Sequence. If none qualify, FirstOrDefault returns
            // null and FunctionalCurrency stays null.
            var latestFunctionalCurrency = (from ch in changeCompanyCurrencies
                 where ch.ChangeFC
                 orderby ch.Sequence descending
                 where ch.StartDate.Value.Date <= endDate.Date
                 select ch).FirstOrDefault();
            if (latestFunctionalCurrency != null)
                ret.FunctionalCurrency = DatabaseSelector.SelectCurrency(db, latestFunctionalCurrency.CurrencyID);

            // The period list feeds three things: the first and last periods, the per-year search
            // for the latest period, and the previous-period lookup further down.
            var taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange
                (db, company.CompanyID, startDate, endDate);         // For our ranges.

            // With no periods in range, both ends fall back to a new empty TaxPeriod rather than
            // null, so later reads of their fields and IDs do not meet a null object.
            ret.FirstTaxPeriod = taxPeriods.FirstOrDefault() ?? new TaxPeriod();
            ret.LastTaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();
            ret.StartMatchesTaxYear = false;

            // StartMatchesTaxYear is true only when the first period starts at exactly the same
            // DateTime as the first tax year; an empty year list leaves it false.
            if (ret.TaxYears.Count > 0
                    && ret.FirstTaxPeriod.StartDate == ret.TaxYears[0].StartDate) {
                ret.StartMatchesTaxYear = true;
            }

            foreach (TaxYear taxYear in ret.TaxYears) {
                // Eligible periods end inside this tax year, with both bounds inclusive, and the
                // descending sort by end date makes the first of them the latest.
                var eligible = taxPeriods.Where(tp => tp.EndDate <= taxYear.EndDate && tp.EndDate >= taxYear.StartDate)
                                        .OrderByDescending(tp => tp.EndDate);
                var lastPerYear = eligible.FirstOrDefault(); // EndDate <= tc.EndDate
                // The query window is the tax year clipped to the requested range. For example, if
                // startDate falls three months after the year's start and endDate is after the
                // year's end, the window runs from startDate to the year's end.
                DateTime rangeStart = taxYear.StartDate.Date;
                if (startDate > taxYear.StartDate)
                    rangeStart = startDate;

                DateTime rangeEnd = taxYear.EndDate.Date;
                if (endDate.Date < rangeEnd)
                    rangeEnd = endDate;

                var taxPeriodsPerTC = await FetchHelper.SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange
                    (db, taxYear, rangeStart, rangeEnd);

                // This adds the latest period ending inside this tax year, even if the query
                // already returned it. It is null when no period ends within the year, and is then
                // not added. Repeated periods simply overwrite the same dictionary keys.
                if (lastPerYear != null)
                    taxPeriodsPerTC.Add(lastPerYear);
                // Tax-period groups are keyed by TaxYearID, while every dictionary filled inside
                // the inner loop is keyed by TaxPeriodID.
                ret.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID] = taxPeriodsPerTC;
                foreach (TaxPeriod taxPeriod in taxPeriodsPerTC) {
                    // A period that appears in more than one year's list is looked up again, and
                    // its later results replace the earlier ones.
                    DISBSHeader header =
                        DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
                    // The view is narrowed to the requested group, so items, mappings and split
                    // mapping items below all come from that group only.
                    DISBSView disbsView = GroupLogic.GetDISBSViewForGroup(db, header.DISBSHeaderID, groupId, taxPeriod.TaxPeriodID);
                    ret.DisbsETemplateItemsUsed[taxPeriod.TaxPeriodID] =
                        DatabaseSelector.SelectDISBSETemplateItemsUsedInCalc(db, disbsView.DISBSViewID);
                    ret.Split[taxPeriod.TaxPeriodID] =
                        await CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit(db, taxPeriod.TaxPeriodID, header.DISBSHeaderID);
                    var SIMI = disbsView.DISBSSplitMappingItem.ToList();
                    ret.SplitMappingItems[taxPeriod.TaxPeriodID] = SIMI;
                    var disbsViewItems = disbsView.DISBSItem.ToList();
                    ret.DISBSItems[taxPeriod.TaxPeriodID] = disbsViewItems;
                    // Calculation groups and items are taken from the view's DISBS items and
                    // de-duplicated, so each one appears once per period however many items share
                    // it.
                    ret.CalculationGroups[taxPeriod.TaxPeriodID] =
                        disbsView.DISBSItem.Select(x => x.CalculationGroup).Distinct().ToList();
                    ret.CalculationItems[taxPeriod.TaxPeriodID] =
                        disbsView.DISBSItem.Select(x => x.CalculationItem).Distinct().ToList();
                    ret.Mappings[taxPeriod.TaxPeriodID] = disbsView.DISBSMapping.ToList();
                    // The CTC data that follows hangs off the calculation header for the period,
                    // so every lookup after this one uses calc.Id.
                    var calc = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
                    ret.CTCItems[taxPeriod.TaxPeriodID] = DatabaseSelector.SelectCTCItems(db, calc.Id);
                    ret.CTCIncomeCategories[taxPeriod.TaxPeriodID] = FetchHelper.SelectIncomeCategoriesByCalculation(db, calc.Id);
                    // The calculation group with code CTC_V supplies the group ID that picks the
                    // tax-rate rows out of the period's CTC items on the next line.
                    var calcGroupTaxRateInfo = EnumerableFilter.FilterByCode(FetchHelper.SelectCalculationGroupsCTCByHeader(db, calc.Id), "CTC_V");
                    ret.CTCTaxRateItems[taxPeriod.TaxPeriodID] = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(ret.CTCItems[taxPeriod.TaxPeriodID], calcGroupTaxRateInfo.CalculationGroupID);
                    ret.CTCCalculationGroups[taxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calc.Id);
                    ret.CTCCalculationItems[taxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationItemsCTCByHeader(db, calc.Id);
                }
            }
            // These key-0 entries are written after the loop, so they replace anything the loop
            // stored under ID 0. The split holds a single entry mapping 0 to zero.
            ret.LocalCurrencyChangeTaxPeriodGroups[0] = new List<TaxPeriod>();
            ret.Split[0] = new Dictionary<int, decimal> { { 0, 0.0M } };
            ret.SplitMappingItems[0] = new List<DISBSSplitMappingItem>();
            ret.DISBSItems[0] = new List<DISBSItem>();
            ret.CalculationGroups[0] = new List<CalculationGroup>();
            ret.CalculationItems[0] = new List<CalculationItem>();
            ret.Mappings[0] = new List<DISBSMapping>();
            ret.CTCItems[0] = new List<CTCItem>();
            ret.CTCIncomeCategories[0] = new List<CompanyIncomeCategory>();
            ret.CTCTaxRateItems[0] = new List<CTCItem>();
            ret.CTCCalculationGroups[0] = new List<CalculationGroup>();
            ret.CTCCalculationItems[0] = new List<CalculationItem>();
            // The previous period is found relative to FirstTaxPeriod, so it depends on the
            // periods list computed above.
            ret.PreviousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, ret.FirstTaxPeriod);
            ret.PreviousDISBS =
                DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, ret.PreviousTaxPeriod.TaxPeriodID);

            // The previous period repeats the loop's per-period lookups with the same group
            // filter, but it stores single values in the Previous properties instead of dictionary
            // entries.
            DISBSView previousDisbsView =
                GroupLogic.GetDISBSViewForGroup(db, ret.PreviousDISBS.DISBSHeaderID, groupId, ret.PreviousTaxPeriod.TaxPeriodID);

            ret.PreviousDISBSItems = previousDisbsView.DISBSItem.ToList();
            ret.PreviousSplitMappingItems = previousDisbsView.DISBSSplitMappingItem.ToList();
            ret.PreviousDisbsETemplateItemsUsed =
                DatabaseSelector.SelectDISBSETemplateItemsUsedInCalc(db, previousDisbsView.DISBSViewID);
            ret.PreviousSplit = await CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit(db,
                ret.PreviousTaxPeriod.TaxPeriodID, ret.PreviousDISBS.DISBSHeaderID);
            ret.PreviousCalculationGroups = previousDisbsView.DISBSItem.Select(x =>
            x.CalculationGroup).Distinct().ToList();
            ret.PreviousCalculationItems = previousDisbsView.DISBSItem.Select(x =>
            x.CalculationItem).Distinct().ToList();
            ret.PreviousMappings = previousDisbsView.DISBSMapping.ToList();
            var previousCalc = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, ret.PreviousTaxPeriod.TaxPeriodID);
            ret.PreviousCTCItems = DatabaseSelector.SelectCTCItems(db, previousCalc.Id);
            ret.PreviousCTCIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, previousCalc.Id);
            // As in the loop, the CTC_V calculation group selects which previous CTC items count
            // as tax-rate rows.
            var previousCalcGroupTaxRateInfo = EnumerableFilter.FilterByCode(FetchHelper.SelectCalculationGroupsCTCByHeader(db, previousCalc.Id), "CTC_V");
            ret.PreviousCTCTaxRateItems = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(ret.PreviousCTCItems, previousCalcGroupTaxRateInfo.CalculationGroupID);
            ret.PreviousCTCCalculationGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, previousCalc.Id);
            ret.PreviousCTCCalculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, previousCalc.Id);

            // Most-recent data comes from LastTaxPeriod, the last period returned for the whole
            // range, not from the last tax year's window.
            ret.MostRecentDISBS =
                DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, ret.LastTaxPeriod.TaxPeriodID);
            ret.MostRecentCalculation =
                await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, ret.LastTaxPeriod.TaxPeriodID);
            // The mismatch flag is computed from the most recent calculation's ID, so it needs the
            // header fetched just above.
            ret.MostRecentDTCMismatch =
                await DTCLogic.IsMismatch(db, ret.MostRecentCalculation.Id);

            // CBCs on the Global Income Statement
            ret.CBCs = await FetchHelper.SelectCBCsByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);

            // The result holds per-period dictionaries for each period visited, the key-0
            // defaults, the previous-period values and the most-recent values.
            return ret;
        }

        #endregion

    }
}
