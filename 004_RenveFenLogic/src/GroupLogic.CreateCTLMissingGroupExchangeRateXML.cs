/*
 * Works out which exchange rates a group's accessible companies need for a date range and returns
 * an editable grid for the rates that must be added or updated. The method first loads the group,
 * its reporting currency and per-company tax data, then walks each company that has tax years. For
 * each one it builds pipe-separated rate keys for the local-to-foreign and foreign-to-reporting
 * currency pairs at the opening, across each tax year, at any extra opening when the range start
 * does not line up with a tax year, and at the final year. The keys are de-duplicated and compared
 * with stored rates by GlobalLogic, which yields the add, update and delete lists. The grid is
 * built from those lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer;
using RenveFen.Logic.Calculations.Global;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Every data read goes through db and is awaited or run in sequence, so the whole build
        /// runs one company at a time on one context. A result with both parts null means nothing
        /// has to be added or updated. lockInfo is used only for its UserID, which limits the
        /// companies that are looked at.
        /// </summary>
        public async static Task<GridResult> CreateCTLMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            // The group is read only for ReportingCurrencyID, so every key for the
            // foreign-to-reporting pair uses this one reporting currency whatever the company.
            RenveFen.Framework.Model.Entities.Group group = DatabaseSelector.SelectGroup(db, groupID);
            Currency reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);

            // Only companies the group and this user can both reach are looked at. If the list is
            // empty, no keys are built and the method returns the empty result.
            List<Company> companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, lockInfo.UserID);

            // The per-company data is collected in full before any key is built. The loop below
            // indexes data and doNotCalcDict in step through the company ID.
            List<CompanyGroupCTLData> data = new List<CompanyGroupCTLData>();
            // Maps CompanyID to a skip flag. Every company gets an entry, so the lookup in the
            // next loop always finds its key.
            Dictionary<int, bool> doNotCalcDict = new Dictionary<int, bool>();
            foreach (Company company in companies)
            {
                CompanyGroupCTLData ctlData = await GetCTLGroupDataForCompany(db, company, startDate, endDate);
                data.Add(ctlData);

                doNotCalcDict[company.CompanyID] = false;

                // A company with no tax years in the range would have nothing to index in
                // TaxYears[0] or the year lookups below, so it is flagged and skipped.
                if (ctlData.TaxYears.Count == 0)
                {
                    doNotCalcDict[company.CompanyID] = true;
                }
            }

            List<string> missingFxRates = new List<string>();
            for (int x = 0; x < data.Count; x++)
            {
                // Skipped companies add no keys at all, including none for the final year.
                if (doNotCalcDict[data[x].Company.CompanyID])
                {
                    continue;
                }

                // Picks the first tax year whose span includes startDate. Its StartDate is used as
                // the opening date for the two keys below.
                TaxYear taxYear = data[x].TaxYears.Where(p => p.StartDate <= startDate && p.EndDate >= startDate).FirstOrDefault();

                // CTL Opening only
                string fromCurrency = string.Empty;
                string toCurrency = string.Empty;
                // SelectLC and SelectFC are both asked for the currency in force on a given date.
                // The same lookup is repeated below with other dates, because a company's
                // currencies can differ from one year or period to the next.
                CompanyCurrency startCurrency = FetchHelper.SelectLC(db, data[x].Company.CompanyID, taxYear.StartDate);
                Currency localCurrency = DatabaseSelector.SelectCurrency(db, startCurrency.CurrencyID);
                CompanyCurrency startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, taxYear.StartDate);
                Currency foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                // The ERHeader for the pair decides which way the key is written. With local ID 5
                // and foreign ID 7 and a header whose destination is 7, the key reads local code
                // then foreign code. Any other destination reverses the order.
                ERHeader erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, foreignCurrency.CurrencyID);
                // When both IDs are equal, the && stops before erh is read, and from and to both
                // become the same code.
                if (localCurrency.CurrencyID != foreignCurrency.CurrencyID && erh.DestinationCurrencyID == foreignCurrency.CurrencyID)
                {
                    fromCurrency = localCurrency.CurrencyCode;
                    toCurrency = foreignCurrency.CurrencyCode;
                }
                else
                {
                    fromCurrency = foreignCurrency.CurrencyCode;
                    toCurrency = localCurrency.CurrencyCode;
                }
                // Each key has the form first date|number|letter|second date|from code|to code,
                // and the dates use the "s" pattern yyyy-MM-ddTHH:mm:ss. The number and letter are
                // literal fields that are compared as part of the text.
                missingFxRates.Add(string.Format("{0}|1|O|{1}|{2}|{3}", taxYear.StartDate.ToString("s"), data[x].FirstTaxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));

                // The header is looked up again for the foreign-to-reporting pair. The same
                // destination test picks the direction, and the pair collapses to the reporting
                // code twice when the foreign and reporting currencies match.
                erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                {
                    fromCurrency = foreignCurrency.CurrencyCode;
                    toCurrency = reportingCurrency.CurrencyCode;
                }
                else
                {
                    fromCurrency = reportingCurrency.CurrencyCode;
                    toCurrency = foreignCurrency.CurrencyCode;
                }
                // This key has the same dates and fields as the one above. It differs only in the
                // currency codes, so both are kept after de-duplication unless the pairs come out
                // the same.
                missingFxRates.Add(string.Format("{0}|1|O|{1}|{2}|{3}", taxYear.StartDate.ToString("s"), data[x].FirstTaxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));

                // With exactly one tax year, the keys are built from TaxYears[0] and
                // LastTaxPeriod. With more years, each year uses its own entry in LastTaxPeriods.
                if (data[x].TaxYears.Count == 1)
                {
                    // CTL Period
                    startCurrency = FetchHelper.SelectLC(db, data[x].Company.CompanyID, data[x].TaxYears[0].StartDate);
                    localCurrency = DatabaseSelector.SelectCurrency(db, startCurrency.CurrencyID);
                    startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, data[x].TaxYears[0].StartDate);
                    foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                    erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, foreignCurrency.CurrencyID);
                    if (localCurrency.CurrencyID != foreignCurrency.CurrencyID && erh.DestinationCurrencyID == foreignCurrency.CurrencyID)
                    {
                        fromCurrency = localCurrency.CurrencyCode;
                        toCurrency = foreignCurrency.CurrencyCode;
                    }
                    else
                    {
                        fromCurrency = foreignCurrency.CurrencyCode;
                        toCurrency = localCurrency.CurrencyCode;
                    }
                    // Spans from the year's start to the end of the range's last tax period, for
                    // the local/foreign pair.
                    missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[0].StartDate.ToString("s"), data[x].LastTaxPeriod.EndDate.ToString("s"),
                                                                            fromCurrency, toCurrency));

                    // The dates are reversed here: the end of the last tax period comes first and
                    // the year start second. In the one-year case this text matches the final-year
                    // key built later, so Distinct keeps one of them.
                    missingFxRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}", data[x].LastTaxPeriod.EndDate.ToString("s"), data[x].TaxYears[0].StartDate.ToString("s"),
                                                                           fromCurrency, toCurrency));

                    // The foreign currency here still comes from the year start. It is only
                    // replaced inside the loop below.
                    erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                    if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                    {
                        fromCurrency = foreignCurrency.CurrencyCode;
                        toCurrency = reportingCurrency.CurrencyCode;
                    }
                    else
                    {
                        fromCurrency = reportingCurrency.CurrencyCode;
                        toCurrency = foreignCurrency.CurrencyCode;
                    }
                    // Same dates as the key at 111, but for the foreign/reporting pair. It also
                    // matches its final-year twin when the final year is TaxYears[0].
                    missingFxRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}", data[x].LastTaxPeriod.EndDate.ToString("s"), data[x].TaxYears[0].StartDate.ToString("s"),
                                                                            fromCurrency, toCurrency));

                    // Indexes by TaxYearID, so the group data must hold an entry for the year,
                    // even an empty one, or the indexer throws. For each listed period, the
                    // foreign currency is looked up at that period's start, and a key spans from
                    // the year start to the period end.
                    foreach (TaxPeriod taxPeriod in data[x].LocalCurrencyChangeTaxPeriodGroups[data[x].TaxYears[0].TaxYearID])
                    {
                        startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, taxPeriod.StartDate);
                        foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                        erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                        if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                        {
                            fromCurrency = foreignCurrency.CurrencyCode;
                            toCurrency = reportingCurrency.CurrencyCode;
                        }
                        else
                        {
                            fromCurrency = reportingCurrency.CurrencyCode;
                            toCurrency = foreignCurrency.CurrencyCode;
                        }

                        missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[0].StartDate.ToString("s"), taxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));
                    }
                }
                else // tax years > 1
                {
                    // Every year in the range gets its own local/foreign key. Unlike the one-year
                    // branch, no pair of reversed-date keys is added per year; the only such keys
                    // come from the final-year block.
                    for (int y = 0; y < data[x].TaxYears.Count; y++)
                    {
                        TaxYear taxYear1 = data[x].TaxYears[y];

                        // CTL Period
                        startCurrency = FetchHelper.SelectLC(db, data[x].Company.CompanyID, taxYear1.StartDate);
                        localCurrency = DatabaseSelector.SelectCurrency(db, startCurrency.CurrencyID);
                        startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, taxYear1.StartDate);
                        foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                        erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, foreignCurrency.CurrencyID);
                        if (localCurrency.CurrencyID != foreignCurrency.CurrencyID && erh.DestinationCurrencyID == foreignCurrency.CurrencyID)
                        {
                            fromCurrency = localCurrency.CurrencyCode;
                            toCurrency = foreignCurrency.CurrencyCode;
                        }
                        else
                        {
                            fromCurrency = foreignCurrency.CurrencyCode;
                            toCurrency = localCurrency.CurrencyCode;
                        }
                        // LastTaxPeriods is keyed by TaxYearID, and each year has to be present in
                        // it for this lookup to succeed.
                        TaxPeriod lastTaxPeriodInTaxYear = data[x].LastTaxPeriods[taxYear1.TaxYearID];

                        // With three years, this line adds three keys, one per year start, each
                        // ending at that year's last period.
                        missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[y].StartDate.ToString("s"), lastTaxPeriodInTaxYear.EndDate.ToString("s"), fromCurrency, toCurrency));

                        // Each period listed for this year adds a foreign/reporting key from the
                        // year start to the period end, using the foreign currency in force at the
                        // period's start.
                        foreach (TaxPeriod taxPeriod in data[x].LocalCurrencyChangeTaxPeriodGroups[data[x].TaxYears[y].TaxYearID])
                        {
                            startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, taxPeriod.StartDate);
                            foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                            erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                            if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                            {
                                fromCurrency = foreignCurrency.CurrencyCode;
                                toCurrency = reportingCurrency.CurrencyCode;
                            }
                            else
                            {
                                fromCurrency = reportingCurrency.CurrencyCode;
                                toCurrency = foreignCurrency.CurrencyCode;
                            }

                            missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[y].StartDate.ToString("s"), taxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));
                        }
                    }
                }

                // CTL PECA or CTA Opening
                if (!data[x].StartMatchesTaxYear)
                {
                    // This block runs when StartMatchesTaxYear is false. It anchors on TaxYears[0]
                    // and PreviousTaxPeriod, so PreviousTaxPeriod must be set in that case.
                    startCurrency = FetchHelper.SelectLC(db, data[x].Company.CompanyID, data[x].TaxYears[0].StartDate);
                    localCurrency = DatabaseSelector.SelectCurrency(db, startCurrency.CurrencyID);
                    startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, data[x].TaxYears[0].StartDate);
                    foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                    erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, foreignCurrency.CurrencyID);
                    if (localCurrency.CurrencyID != foreignCurrency.CurrencyID && erh.DestinationCurrencyID == foreignCurrency.CurrencyID)
                    {
                        fromCurrency = localCurrency.CurrencyCode;
                        toCurrency = foreignCurrency.CurrencyCode;
                    }
                    else
                    {
                        fromCurrency = foreignCurrency.CurrencyCode;
                        toCurrency = localCurrency.CurrencyCode;
                    }
                    // Spans from the first year's start to the end of PreviousTaxPeriod, for the
                    // local/foreign pair.
                    missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[0].StartDate.ToString("s"), data[x].PreviousTaxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));

                    // The same span, for the foreign-to-reporting pair. The foreign currency is
                    // the one read at 200.
                    erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                    if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                    {
                        fromCurrency = foreignCurrency.CurrencyCode;
                        toCurrency = reportingCurrency.CurrencyCode;
                    }
                    else
                    {
                        fromCurrency = reportingCurrency.CurrencyCode;
                        toCurrency = foreignCurrency.CurrencyCode;
                    }
                    missingFxRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}", data[x].TaxYears[0].StartDate.ToString("s"), data[x].PreviousTaxPeriod.EndDate.ToString("s"), fromCurrency, toCurrency));
                }

                // The final tax year is the one that contains endDate. If none does,
                // FirstOrDefault returns null and the next line throws.
                TaxYear finalTaxYear = data[x].TaxYears.Where(p => p.StartDate <= endDate && p.EndDate >= endDate).FirstOrDefault();
                // Currencies are read as at the final year's start, not at endDate, so a change
                // later in that year does not affect these two keys.
                startCurrency = FetchHelper.SelectLC(db, data[x].Company.CompanyID, finalTaxYear.StartDate);
                localCurrency = DatabaseSelector.SelectCurrency(db, startCurrency.CurrencyID);
                startFcurrency = FetchHelper.SelectFC(db, data[x].Company.CompanyID, finalTaxYear.StartDate);
                foreignCurrency = DatabaseSelector.SelectCurrency(db, startFcurrency.CurrencyID);
                erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, foreignCurrency.CurrencyID);
                if (localCurrency.CurrencyID != foreignCurrency.CurrencyID && erh.DestinationCurrencyID == foreignCurrency.CurrencyID)
                {
                    fromCurrency = localCurrency.CurrencyCode;
                    toCurrency = foreignCurrency.CurrencyCode;
                }
                else
                {
                    fromCurrency = foreignCurrency.CurrencyCode;
                    toCurrency = localCurrency.CurrencyCode;
                }
                // The dates come first the end of LastTaxPeriod, then the final year's start, the
                // same shape as the reversed keys in the one-year branch.
                missingFxRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}", data[x].LastTaxPeriod.EndDate.ToString("s"), finalTaxYear.StartDate.ToString("s"), fromCurrency, toCurrency));

                erh = await DatabaseSelector.SelectERHeaderByCurrencies(db, foreignCurrency.CurrencyID, reportingCurrency.CurrencyID);
                if (foreignCurrency.CurrencyID != reportingCurrency.CurrencyID && erh.DestinationCurrencyID == reportingCurrency.CurrencyID)
                {
                    fromCurrency = foreignCurrency.CurrencyCode;
                    toCurrency = reportingCurrency.CurrencyCode;
                }
                else
                {
                    fromCurrency = reportingCurrency.CurrencyCode;
                    toCurrency = foreignCurrency.CurrencyCode;
                }
                // This is the last key for the company. Every non-skipped company adds at least
                // four keys here and in the opening block before de-duplication.
                missingFxRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}", data[x].LastTaxPeriod.EndDate.ToString("s"), finalTaxYear.StartDate.ToString("s"), fromCurrency, toCurrency));
            }

            // Remove duplicates
            missingFxRates = missingFxRates.Distinct().ToList();

            //// Actions
            List<string> addMissing = new List<string>();
            List<string> updateMissing = new List<string>();
            List<string> deleteMissing = new List<string>();
            // Whatever the three lists held before is replaced through the out parameters, so only
            // what NormaliseMissingExchangeRateLists returns is used.
            GlobalLogic.NormaliseMissingExchangeRateLists(db, missingFxRates, out addMissing, out updateMissing, out deleteMissing);
            // Deletions alone do not produce a grid. If only deleteMissing has entries, the empty
            // result is returned and those entries are not acted on here.
            if (addMissing.Count == 0 && updateMissing.Count == 0)
            {
                // Both parts of the result are null, with no format settings built.
                return new GridResult(null, null);
            }

            // Grid setting for inline row editing
            CalcType calcType = new CalcType();
            // The formats are read from db one after another and sent with the grid for inline row
            // editing.
            calcType.Value = "CTL_Missing_Rates";
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            // ctList holds only this one CalcType entry, which is returned next to the grid.
            XmlList ctList = new XmlList("d");
            ctList.Add(calcType);

            // Handle Rate data
            RenveFen.Data.Grid.Grid grid = await GlobalLogic.CreateMissingExchangeRateXml(db, addMissing, updateMissing, deleteMissing);

            //Finally return result **********************************************************************
            return new GridResult(ctList, grid);
        }
    }
}
