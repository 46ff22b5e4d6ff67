/*
 * Builds one company's DDT analysis data for a group over a date range and returns it as a
 * CompanyGroupDDTData. It loads the tax years, the functional currency and the tax periods in the
 * range, then pulls a DDT view through GetDDTViewForGroup for the first period and for each
 * LC-change period of every tax year. Those results are stored in per-period dictionaries keyed by
 * TaxPeriodID. It then adds the period before the first one and the last period, plus calculation,
 * DTC and CBC data tied to the last period. Every query goes through the one db context in
 * sequence, each awaited before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        //  This is the main procedure that serves the analysis page on the group view tab. 
        private static async Task<CompanyGroupDDTData> GetDDTGroupDataForCompany(
            IRenveFenDbContext db,
            int groupId,
            Company company,
            DateTime startDate,
            DateTime endDate
            )
        {
            // The company is set first so the page can show it even when the later lookups return
            // empty results.
            CompanyGroupDDTData data = new CompanyGroupDDTData() { Company = company };

            //  Select the tax years
            data.TaxYears = await FetchHelper.SelectTaxYearsForGroupByCompanyAndDateRange(
                db, 
                company.CompanyID, 
                startDate, 
                endDate);

            //  Get the number of FC Changes and/or the last FC Change
            IOrderedEnumerable<CompanyCurrency> ccs = 
                (await DatabaseSelector.SelectCompanyCurrenciesByCompany(
                    db,
                    company.CompanyID)
                    ).Where(ch => ch.ChangeFC)
                    .OrderByDescending(ch => ch.Sequence);

            // ccs holds only ChangeFC rows with the highest Sequence first, so this picks the
            // latest change that has started by endDate. With Sequence 3 starting after endDate
            // and Sequence 2 starting before it, Sequence 2 wins.
            CompanyCurrency cc = ccs
                .Where(cur => cur.ChangeFC && cur.StartDate <= endDate)
                .FirstOrDefault();
            if (cc != null)
            {
                data.FunctionalCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);
            }

            // The first and last entries of this list are taken as the range's boundary periods,
            // so its order matters.
            List<TaxPeriod> taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);

            // An empty TaxPeriod stands in when the range has no periods, so the lookups below
            // still get an ID instead of a null period.
            data.FirstTaxPeriod = taxPeriods.FirstOrDefault() ?? new TaxPeriod();
            data.LastTaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();

            DDTHeader dh = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, data.FirstTaxPeriod.TaxPeriodID);
            var ddt = GetDDTViewForGroup(db, dh.DDTHeaderID, groupId, data.FirstTaxPeriod.TaxPeriodID);
            // Dictionary indexers overwrite, so if this period also turns up in the LC loop, the
            // later write replaces this one.
            data.DDTItems[data.FirstTaxPeriod.TaxPeriodID] = ddt.DDTItem.ToList();
            data.DDTMappings[data.FirstTaxPeriod.TaxPeriodID] = ddt.DDTMapping.ToList();
            data.CalculationGroups[data.FirstTaxPeriod.TaxPeriodID] = ddt.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();
            data.CalculationItems[data.FirstTaxPeriod.TaxPeriodID] = ddt.DDTItem.Select(x => x.CalculationItem).Distinct().ToList();

            data.StartMatchesTaxYear = false;
            // Only the first selected tax year is compared: the flag is true when the range's
            // first period opens on that year's start date.
            if (data.TaxYears.Count > 0 && data.FirstTaxPeriod.StartDate == data.TaxYears[0].StartDate)
            {
                data.StartMatchesTaxYear = true;
            }

            foreach (TaxYear ty in data.TaxYears)
            {
                // This is the latest LC-change period of this year that ends by endDate. It is
                // appended after the year's group list.
                TaxPeriod lastTp = taxPeriods
                    .Where(tp => tp.TaxYearID == ty.TaxYearID && tp.ChangeLC && tp.EndDate <= endDate)
                    .OrderByDescending(tp => tp.EndDate)
                    .FirstOrDefault();

                // The window is the overlap of the tax year and the requested range. For a Jan
                // 1–Dec 31 year and a Mar 15–Jun 30 range, it runs Mar 15 to Jun 30.
                DateTime startDtLC = ty.StartDate.Date;
                if (startDate > ty.StartDate) { startDtLC = startDate; }

                DateTime endDtLC = ty.EndDate.Date;
                if (endDate.Date < endDtLC) { endDtLC = endDate; }

                var taxPeriodsLC = await FetchHelper.SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange(db, ty, startDtLC, endDtLC);
                if (lastTp != null)
                {
                    // If this period is already in the list, its dictionary entries are simply
                    // written twice with the same key.
                    taxPeriodsLC.Add(lastTp);
                }
                data.LocalCurrencyChangeTaxPeriodGroups[ty.TaxYearID] = taxPeriodsLC;
                // Each LC-change period gets its own header lookup and DDT view, split the same
                // way as for the first period.
                foreach (TaxPeriod tpLC in taxPeriodsLC)
                {
                    dh = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, tpLC.TaxPeriodID);
                    ddt = GetDDTViewForGroup(db, dh.DDTHeaderID, groupId, tpLC.TaxPeriodID);
                    data.DDTItems[tpLC.TaxPeriodID] = ddt.DDTItem.ToList();
                    data.DDTMappings[tpLC.TaxPeriodID] = ddt.DDTMapping.ToList();
                    data.CalculationGroups[tpLC.TaxPeriodID] = ddt.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();
                    data.CalculationItems[tpLC.TaxPeriodID] = ddt.DDTItem.Select(x => x.CalculationItem).Distinct().ToList();
                }
            }

            // Key 0 is given empty lists, replacing anything stored under 0 above, so consumers
            // can look up 0 without a missing-key error.
            data.LocalCurrencyChangeTaxPeriodGroups[0] = new List<TaxPeriod>();
            data.DDTItems[0] = new List<DDTItem>();
            data.DDTMappings[0] = new List<DDTMapping>();
            data.CalculationGroups[0] = new List<CalculationGroup>();
            data.CalculationItems[0] = new List<CalculationItem>();

            // Get the last tax period ddt items so that the new items can be shown in the gridview
            data.PreviousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, data.FirstTaxPeriod);
            // The previous period is found relative to the first period of the range, not the
            // last.
            data.PreviousDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, data.PreviousTaxPeriod.TaxPeriodID);
            ddt = GetDDTViewForGroup(db, data.PreviousDDT.DDTHeaderID, groupId, data.PreviousTaxPeriod.TaxPeriodID);
            data.PreviousDDTItems = ddt.DDTItem.ToList();
            data.PreviousCalculationGroups = ddt.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();
            data.PreviousCalculationItems = ddt.DDTItem.Select(x => x.CalculationItem).Distinct().ToList();

            // The most recent view keeps items and mappings but does not keep distinct groups or
            // items.
            data.MostRecentDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, data.LastTaxPeriod.TaxPeriodID);
            ddt = GetDDTViewForGroup(db, data.MostRecentDDT.DDTHeaderID, groupId, data.LastTaxPeriod.TaxPeriodID);
            data.MostRecentDDTItems = ddt.DDTItem.ToList();
            data.MostRecentDDTMappings = ddt.DDTMapping.ToList();

            //  This breaks the lowest boundary the group->company hierarchy and will probably need to be sub procedured.
            data.MostRecentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, data.LastTaxPeriod.TaxPeriodID);
            // Opening balances are looked up by the last period's tax year. The DTC items and
            // mismatch flag use the calculation header loaded just above.
            data.MostRecentDTCOpeningBalances = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, data.LastTaxPeriod.TaxYearID);
            data.MostRecentDTCItems = await DatabaseSelector.SelectDTCItems(db, data.MostRecentCalculation.Id);
            data.MostRecentDTCMismatch = await DTCLogic.IsMismatch(db, data.MostRecentCalculation.Id);
            // CBCs use the full requested range rather than any single period.
            data.CBCs = await FetchHelper.SelectCBCsByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);
            return data;
        }
    }
}
