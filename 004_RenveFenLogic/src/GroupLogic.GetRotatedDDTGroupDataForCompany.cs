/*
 * Builds one CompanyGroupRotatedDDTData for a company, group and date range through a long run of
 * reads against the same db context, each finishing before the next starts. It first fetches the
 * tax years and tax periods in the range. For the first period, and for each period picked per tax
 * year, it stores currencies, the group's DDT view, calculation-header data and tax journal data
 * in collections keyed by TaxPeriodID. It then writes an empty placeholder under key 0 in each
 * keyed collection. Last, it loads separate members for the period before the first one and for
 * the last period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        private static async Task<CompanyGroupRotatedDDTData> GetRotatedDDTGroupDataForCompany(
            IRenveFenDbContext db,
            Company company,
            int groupId,
            DateTime startDate,
            DateTime endDate)
        {
            // Only Company is set here. The keyed collections are written through their indexers
            // without being created in this method, so a new instance must already hold them.
            var data = new CompanyGroupRotatedDDTData { Company = company };

            // === Get relevant Tax Years
            data.TaxYears = await FetchHelper.SelectTaxYearsForGroupByCompanyAndDateRange(
                db,
                company.CompanyID,
                startDate,
                endDate);

            // === Get relevant Tax Periods
            var taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(
                db,
                company.CompanyID,
                startDate,
                endDate);

            // === Set Tax Period min, max
            data.FirstTaxPeriod = taxPeriods.FirstOrDefault() ?? new TaxPeriod();
            // With no periods in range, both ends become new TaxPeriod objects instead of null, so
            // every lookup below still runs with that object's default ID and start date. First
            // and last follow the order the fetch returned.
            data.LastTaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();

            // === Set Company Journals
            data.CompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, company.CompanyID);

            // === Set Currencies
            data.LocalCurrency[data.FirstTaxPeriod.TaxPeriodID] = FetchHelper.SelectLC(db, company.CompanyID, data.FirstTaxPeriod.StartDate);
            // For keyed periods, currencies are stored as the rows returned by SelectLC/SelectFC.
            // The previous and most-recent blocks further down instead resolve those rows to
            // currency records through SelectCurrency.
            data.FunctionalCurrency[data.FirstTaxPeriod.TaxPeriodID] = FetchHelper.SelectFC(db, company.CompanyID, data.FirstTaxPeriod.StartDate);

            // === Selecting DDT
            var ddtHeaderFirst = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, data.FirstTaxPeriod.TaxPeriodID);

            // === Selecting the DDT View for the Group
            var ddtViewFirst = GetDDTViewForGroup(db, ddtHeaderFirst.DDTHeaderID, groupId, data.FirstTaxPeriod.TaxPeriodID);

            // The items and mappings are copied to lists once. The group and item selections below
            // enumerate ddtViewFirst.DDTItem again rather than these lists.
            var ddtItemsFirst = ddtViewFirst.DDTItem.ToList();
            var ddtMappingsFirst = ddtViewFirst.DDTMapping.ToList();

            data.DDTItems[data.FirstTaxPeriod.TaxPeriodID] = ddtItemsFirst;
            data.DDTMappings[data.FirstTaxPeriod.TaxPeriodID] = ddtMappingsFirst;

            // === Selecting Calculation items
            data.DDTCalculationGroups[data.FirstTaxPeriod.TaxPeriodID] = ddtViewFirst.DDTItem
                .Select(x => x.CalculationGroup)
                .Distinct()
                .ToList();

            // Distinct uses the default equality of the element type, so separate objects with
            // equal values each remain unless that type overrides equality.
            data.DDTCItems[data.FirstTaxPeriod.TaxPeriodID] = ddtViewFirst.DDTItem
                .Select(x => x.CalculationItem)
                .Distinct()
                .ToList();

            // === Selecting Calc Header + DTC
            var calcHeaderFirst = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, data.FirstTaxPeriod.TaxPeriodID);
            // The calculation header's Id drives four reads: DTC items, the journal header, and
            // the DTC groups and items. Journal items alone are looked up by tax period.
            data.DTCItems[data.FirstTaxPeriod.TaxPeriodID] = await DatabaseSelector.SelectDTCItems(db, calcHeaderFirst.Id);

            // === Selecting Journal + Journal Items
            data.JournalHeader[data.FirstTaxPeriod.TaxPeriodID] = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderFirst.Id);
            data.JournalItems[data.FirstTaxPeriod.TaxPeriodID] = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, data.FirstTaxPeriod.TaxPeriodID);

            // === Selecting DTC Calculation Groups and Calculation Items
            data.DTCCalcGroups[data.FirstTaxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationGroupsDTCByHeader(
                db,
                calcHeaderFirst.Id);

            data.DTCCalcItems[data.FirstTaxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationItemsDTCByHeader(
                db,
                calcHeaderFirst.Id);

            // === Determining if Start Date matches the start of a Tax Year
            data.StartMatchesTaxYear = false;
            // True only when the first fetched period starts exactly on the first fetched tax
            // year's start, time of day included. With no tax years the flag stays false.
            if (data.TaxYears.Count > 0 && data.FirstTaxPeriod.StartDate == data.TaxYears[0].StartDate)
                data.StartMatchesTaxYear = true;

            // === Selecting Tax Year and Periods
            foreach (var taxYear in data.TaxYears)
            {
                // Despite the name, this picks the period with the latest EndDate that lies wholly
                // inside the tax year. It is null when no fetched period fits, and then nothing is
                // added below.
                var firstPeriodForTaxYear = taxPeriods
                    .Where(tp => tp.StartDate >= taxYear.StartDate && tp.EndDate <= taxYear.EndDate)
                    .OrderByDescending(tp => tp.EndDate)
                    .FirstOrDefault();

                // Clamps the year to the request, giving the overlap of the tax year and
                // [startDate, endDate]. Example: a year from 1 Jan to 31 Dec and a request from 1
                // Mar to 30 Jun give 1 Mar to 30 Jun. A request starting before 1 Jan keeps 1 Jan.
                // When startDate wins, its time part is kept.
                var startDateBasedOnRange = taxYear.StartDate.Date;
                if (startDate > taxYear.StartDate)
                    startDateBasedOnRange = startDate;

                // The comparison uses endDate.Date, but when it wins endDate itself is assigned,
                // so any time part on endDate goes into the range.
                var endDateBasedOnRange = taxYear.EndDate.Date;
                if (endDate.Date < endDateBasedOnRange)
                    endDateBasedOnRange = endDate;

                // The returned list is appended to below, so it must be mutable. It also becomes
                // the stored group for this tax year.
                var taxPeriodsForTaxYearPlus = await FetchHelper
                    .SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange(
                        db,
                        taxYear,
                        startDateBasedOnRange,
                        endDateBasedOnRange);

                // If that period is already in the fetched list it appears twice. The inner loop
                // then repeats every read for it, and the second pass writes the same keys again.
                if (firstPeriodForTaxYear != null)
                    taxPeriodsForTaxYearPlus.Add(firstPeriodForTaxYear);

                // Keyed by TaxYearID, unlike the per-period collections, which use TaxPeriodID.
                data.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID] = taxPeriodsForTaxYearPlus;

                // == Select Currencies, DDT, DDT Calc Items
                foreach (var taxPeriod in taxPeriodsForTaxYearPlus)
                {
                    // Currencies are looked up by company and the period's start date, not by
                    // period ID.
                    var localCurrency = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.StartDate);
                    data.LocalCurrency[taxPeriod.TaxPeriodID] = localCurrency;

                    var functionalCurrency = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.StartDate);
                    data.FunctionalCurrency[taxPeriod.TaxPeriodID] = functionalCurrency;

                    // The first-period variables are reused for each period. When this period is
                    // the first period, the entries written above under its ID are replaced by the
                    // same lookups.
                    ddtHeaderFirst = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
                    ddtViewFirst = GetDDTViewForGroup(db, ddtHeaderFirst.DDTHeaderID, groupId, taxPeriod.TaxPeriodID);
                    ddtItemsFirst = ddtViewFirst.DDTItem.ToList();
                    ddtMappingsFirst = ddtViewFirst.DDTMapping.ToList();

                    data.DDTItems[taxPeriod.TaxPeriodID] = ddtItemsFirst;
                    data.DDTMappings[taxPeriod.TaxPeriodID] = ddtMappingsFirst;

                    // === Selecting Calculation items
                    data.DDTCalculationGroups[taxPeriod.TaxPeriodID] = ddtViewFirst.DDTItem
                        .Select(x => x.CalculationGroup)
                        .Distinct()
                        .ToList();

                    data.DDTCItems[taxPeriod.TaxPeriodID] = ddtViewFirst.DDTItem
                        .Select(x => x.CalculationItem)
                        .Distinct()
                        .ToList();

                    // === Selecting Calc Header + DTC
                    calcHeaderFirst = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
                    // calcHeaderFirst is reassigned for each period, and its Id feeds the next
                    // four lookups just as for the first period.
                    data.DTCItems[taxPeriod.TaxPeriodID] = await DatabaseSelector.SelectDTCItems(db, calcHeaderFirst.Id);

                    // === Selecting Journal + Journal Items
                    data.JournalHeader[taxPeriod.TaxPeriodID] = DatabaseSelector.SelectTaxJournalHeaderByCalculation(
                        db,
                        calcHeaderFirst.Id);

                    data.JournalItems[taxPeriod.TaxPeriodID] = FetchHelper.SelectTaxJournalItemsByTaxPeriod(
                        db,
                        taxPeriod.TaxPeriodID);

                    // === Selecting DTC Calculation Groups and Calculation Items
                    data.DTCCalcGroups[taxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationGroupsDTCByHeader(
                        db,
                        calcHeaderFirst.Id);

                    data.DTCCalcItems[taxPeriod.TaxPeriodID] = FetchHelper.SelectCalculationItemsDTCByHeader(
                        db,
                        calcHeaderFirst.Id);
                }
            }

            // === Initializing empty container for all other data lists
            data.LocalCurrencyChangeTaxPeriodGroups[0] = new List<TaxPeriod>();
            // Together with the line above, this writes key 0 after every real period. Any entry
            // stored under key 0 earlier, such as one from an empty FirstTaxPeriod whose ID is 0,
            // is replaced by these empty values.
            data.LocalCurrency[0] = new CompanyCurrency();
            data.FunctionalCurrency[0] = new CompanyCurrency();
            data.DDTItems[0] = new List<DDTItem>();
            data.DDTMappings[0] = new List<DDTMapping>();
            data.DDTCalculationGroups[0] = new List<CalculationGroup>();
            data.DDTCItems[0] = new List<CalculationItem>();
            data.DTCItems[0] = new List<DTCItem>();
            data.JournalHeader[0] = new TaxJournalHeader();
            data.JournalItems[0] = new List<TaxJournalItem>();
            data.DTCCalcGroups[0] = new List<CalculationGroup>();
            data.DTCCalcItems[0] = new List<CalculationItem>();

            // === Selecting One before First Tax Period
            data.PreviousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(
                db,
                data.FirstTaxPeriod);

            // PreviousTaxPeriod is dereferenced at once, so the lookup must return an object even
            // when no earlier period exists.
            var lcPreviousTaxPeriod = FetchHelper.SelectLC(db, company.CompanyID, data.PreviousTaxPeriod.StartDate);
            // Here the LC row is resolved through its CurrencyID to the currency record, unlike
            // the keyed LocalCurrency entries.
            data.PreviousLocalCurrency = DatabaseSelector.SelectCurrency(db, lcPreviousTaxPeriod.CurrencyID);

            var fcPreviousTaxPeriod = FetchHelper.SelectFC(db, company.CompanyID, data.PreviousTaxPeriod.StartDate);
            data.PreviousFunctionalCurrency = DatabaseSelector.SelectCurrency(db, fcPreviousTaxPeriod.CurrencyID);

            data.PreviousDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(
                db,
                company.CompanyID,
                data.PreviousTaxPeriod.TaxPeriodID);

            // The previous period's DDT view, calculation header and journal reads mirror the
            // per-period reads. They land in Previous* members, not in the keyed collections.
            var ddtHeaderPrevious = GetDDTViewForGroup(db, data.PreviousDDT.DDTHeaderID, groupId, data.PreviousTaxPeriod.TaxPeriodID);
            data.PreviousDDTItems = ddtHeaderPrevious.DDTItem.ToList();
            data.PreviousDDTMappings = ddtHeaderPrevious.DDTMapping.ToList();

            var prevCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, data.PreviousTaxPeriod.TaxPeriodID);
            data.PreviousDTCItems = await DatabaseSelector.SelectDTCItems(db, prevCalcHeader.Id);
            data.PreviousDTCalcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, prevCalcHeader.Id);
            data.PreviousDTCalcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, prevCalcHeader.Id);
            data.PreviousJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, prevCalcHeader.Id);
            data.PreviousJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, data.PreviousTaxPeriod.TaxPeriodID);

            // Built by enumerating the view's DDTItem again, with the same default-equality
            // Distinct as for each period.
            data.PreviousDDTCalculationGroups = ddtHeaderPrevious.DDTItem
                .Select(x => x.CalculationGroup)
                .Distinct()
                .ToList();

            data.PreviousDDTCItems = ddtHeaderPrevious.DDTItem
                .Select(x => x.CalculationItem)
                .Distinct()
                .ToList();

            // === Selecting the last Tax Period
            var lcRecentTaxPeriod = FetchHelper.SelectLC(db, company.CompanyID, data.LastTaxPeriod.StartDate);
            // LastTaxPeriod is the last fetched element, so this "most recent" data follows the
            // fetch order. With an empty range it comes from a new TaxPeriod.
            data.MostRecentLocalCurrency = DatabaseSelector.SelectCurrency(db, lcRecentTaxPeriod.CurrencyID);

            var fcRecentTaxPeriod = FetchHelper.SelectFC(db, company.CompanyID, data.LastTaxPeriod.StartDate);
            data.MostRecentFunctionalCurrency = DatabaseSelector.SelectCurrency(db, fcRecentTaxPeriod.CurrencyID);

            data.MostRecentDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(
                db,
                company.CompanyID,
                data.LastTaxPeriod.TaxPeriodID);

            // The loop may already have stored this view under the same period key. This fetch
            // fills the MostRecent* members separately.
            var ddtHeaderRecent = GetDDTViewForGroup(db, data.MostRecentDDT.DDTHeaderID, groupId, data.LastTaxPeriod.TaxPeriodID);
            data.MostRecentDDTItems = ddtHeaderRecent.DDTItem.ToList();
            data.MostRecentDDTMappings = ddtHeaderRecent.DDTMapping.ToList();

            data.MostRecentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(
                db,
                data.LastTaxPeriod.TaxPeriodID);

            data.MostRecentDTCItems = await DatabaseSelector.SelectDTCItems(
                db,
                data.MostRecentCalculation.Id);

            // The mismatch flag is computed only for the most recent calculation header.
            data.MostRecentDTCMismatch = await DTCLogic.IsMismatch(
                db,
                data.MostRecentCalculation.Id);

            // Journal items for the last period are looked up by tax period, as in the loop.
            data.MostRecentJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(
                db,
                data.LastTaxPeriod.TaxPeriodID);

            // == Selecting CBCs
            data.CBCs = await FetchHelper.SelectCBCsByCompanyAndDateRange(
                db,
                company.CompanyID,
                startDate,
                endDate);

            // The CBC selection just above uses the caller's full startDate to endDate range, not
            // the per-year clamped ranges.
            return data;
        }
    }
}
