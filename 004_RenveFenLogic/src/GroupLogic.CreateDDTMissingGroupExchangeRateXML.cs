/*
 * Builds the list of exchange-rate lines that a group's companies need over a date range, and
 * turns the ones found missing into an XML grid result. A first pass loads tax-year data for each
 * company and flags companies with no tax years. A second pass walks the remaining companies and,
 * for each pairing of local, functional and reporting currency, adds a pipe-delimited line: two
 * dates, a chain number and letter, and a source and destination currency code. The lines are
 * deduplicated and split into global, group and entity lists. XML is returned only when the global
 * or group list has entries.
 */
using MoreLinq;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using Z.EntityFramework.Extensions;
using static RenveFen.Framework.Model.DatabaseSelector;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
	public static partial class GroupLogic
	{
        /// <summary>
        /// Returns a GridResult holding an XmlList with one CalcType plus the missing-rate XML, or
        /// two nulls when no global or group rate is missing. lockInfo is used only for its UserID,
        /// which limits the companies to those that user can access. Each await completes before
        /// the next call starts, so db is never used by two operations at once.
        /// </summary>
        public static async Task<GridResult> CreateDDTMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            global::RenveFen.Framework.Model.Entities.Group group = DatabaseSelector.SelectGroup(db, groupID);
            // The group's reporting currency is the fixed far end of every functional-to-reporting
            // pair built below, and all companies share it.
            Currency reportingCurrency = DatabaseSelector.SelectCurrency(db, group.ReportingCurrencyID);

            // Chain 1: Home to LC [1 line] (per CompanyGroup)
            // Chain 2: LC to FC    [1 line] (per CompanyGroup)
            // Chain 3: Start exchange Rates [2 lines] (per CompanyGroup & TaxYear group - with different local currencies)
            // Chain 3: FC to Reporting Currency [2 lines] (per CompanyGroup)
            // Chain 4: LC to FC [2 lines] (per CompanyGroup & TaxYear group - with different functional currencies)
            // Chain 4: FC to Reporting Currency [2 lines] (per CompanyGroup)
            // Chain 5: LC to Reporting Currency [2 lines] (per CompanyGroup)

            List<Company> companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, lockInfo.UserID);
            // This list is built in the same order as companies, so the second pass visits
            // companies in the order they were fetched.
            List<CompanyGroupCTLData> companyGroupCTLData = new List<CompanyGroupCTLData>();
            // Maps CompanyID to whether the fetched data had no tax years, and the second pass
            // reads this flag instead of the count. If two companies share an ID, the later
            // company's flag applies to both.
            Dictionary<int, bool> companyGroupCTLDataIsEmpty = new Dictionary<int, bool>();
            for (int i = 0; i < companies.Count; i++)
            {
                // Do in this order so all the inserts to e_ExchangeRateHeader are done first then the calls
                CompanyGroupCTLData data = await GetCTLGroupDataForCompany(db, companies[i], startDate, endDate);
                companyGroupCTLData.Add(data);
                // The flag is set to false first so that every company gets an entry. The second
                // pass indexes this dictionary directly, and a missing key would throw.
                companyGroupCTLDataIsEmpty[companies[i].CompanyID] = false;
                if (data.TaxYears.Count == 0)
                {
                    companyGroupCTLDataIsEmpty[companies[i].CompanyID] = true;
                }
            }

            // Every string added here has six pipe-separated fields: a date, a chain number, a
            // letter, a second date, a source currency code and a destination currency code. Dates
            // use the "s" format, yyyy-MM-ddTHH:mm:ss, so equal dates give equal text, and the
            // Distinct call at the end relies on that.
            List<string> outputRates = new List<string>();

            // Do completing in a separate pass so that all the records all exist in the db
            for (int i = 0; i < companyGroupCTLData.Count; i++)
            {
                CompanyGroupCTLData data = companyGroupCTLData[i];

                // Skipping empty companies here guarantees that TaxYears holds at least one entry
                // below. So firstTaxYear, finalTaxYear and TaxYears[0] are never null or out of
                // range.
                if (companyGroupCTLDataIsEmpty[data.Company.CompanyID] == true)
                {
                    continue;
                }

                // These two strings are reused by every pair below. Each branch sets both of them
                // before each Add, so no value from an earlier pair reaches a later line.
                string chain1Source = string.Empty;
                string chain1Destination = string.Empty;
                // Sorting picks the earliest-starting year whatever the list order. The local and
                // functional currencies are then looked up as they stood on that year's start
                // date.
                TaxYear firstTaxYear = data.TaxYears.OrderBy(x => x.StartDate).FirstOrDefault(); // the year with no previous tax year (TaxYear holds no HasPreviousTaxYear)
                CompanyCurrency chain1LC = FetchHelper.SelectLC(db, companyGroupCTLData[i].Company.CompanyID, firstTaxYear.StartDate);
                Currency localCurrency = DatabaseSelector.SelectCurrency(db, chain1LC.CurrencyID);
                CompanyCurrency chain1FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, firstTaxYear.StartDate);
                Currency functionalCurrency = DatabaseSelector.SelectCurrency(db, chain1FC.CurrencyID);
                ERHeader chain1EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrency.CurrencyID, functionalCurrency.CurrencyID);

                // Every pair in this method follows this direction rule. The line runs from the
                // first currency to the second only when the two differ and the header found for
                // them has the second as its destination; otherwise it is written reversed.
                // Example: with LC EUR and FC USD, a header with destination USD gives EUR then
                // USD, and a header with destination EUR gives USD then EUR. When LC equals FC,
                // the same code fills both fields.
                if (localCurrency.CurrencyID != functionalCurrency.CurrencyID && chain1EXC.DestinationCurrencyID == functionalCurrency.CurrencyID)
                {
                    chain1Source = localCurrency.CurrencyCode;
                    chain1Destination = functionalCurrency.CurrencyCode;
                }
                else
                {
                    chain1Source = functionalCurrency.CurrencyCode;
                    chain1Destination = localCurrency.CurrencyCode;
                }

                // Chain 1 lines, marked 1|O, cover the first tax year from its start to the end of
                // FirstTaxPeriod. One is added here for LC to FC, and one below for FC to
                // reporting.
                outputRates.Add(string.Format("{0}|1|O|{1}|{2}|{3}",
                    firstTaxYear.StartDate.ToString("s"),
                    data.FirstTaxPeriod.EndDate.ToString("s"),
                    chain1Source,
                    chain1Destination));

                ERHeader chain1FXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, functionalCurrency.CurrencyID, reportingCurrency.CurrencyID);
                // The same direction rule applies between the first year's functional currency and
                // the group reporting currency.
                if (functionalCurrency.CurrencyID != reportingCurrency.CurrencyID && chain1FXC.DestinationCurrencyID == reportingCurrency.CurrencyID)
                {
                    chain1Source = functionalCurrency.CurrencyCode;
                    chain1Destination = reportingCurrency.CurrencyCode;
                }
                else
                {
                    chain1Source = reportingCurrency.CurrencyCode;
                    chain1Destination = functionalCurrency.CurrencyCode;
                }

                outputRates.Add(string.Format("{0}|1|O|{1}|{2}|{3}",
                    firstTaxYear.StartDate.ToString("s"),
                    data.FirstTaxPeriod.EndDate.ToString("s"),
                    chain1Source,
                    chain1Destination));

                // Will always multiple courses of action based off the number of Tax Years

                if (data.TaxYears.Count == 1)
                {
                    // With exactly one tax year, currencies are read at that year's start, which
                    // is the date firstTaxYear used. So this LC and FC match chain 1's pair.
                    CompanyCurrency chain3and5LC = FetchHelper.SelectLC(db, companyGroupCTLData[i].Company.CompanyID, data.TaxYears[0].StartDate);
                    Currency chain3and5LocalCurrency = DatabaseSelector.SelectCurrency(db, chain3and5LC.CurrencyID);
                    CompanyCurrency chain3and5FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, data.TaxYears[0].StartDate);
                    Currency chain3and5CC = DatabaseSelector.SelectCurrency(db, chain3and5FC.CurrencyID);

                    // The pair found here feeds both the 3|A line and the 2|C line below.
                    ERHeader chain3or5EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain3and5LocalCurrency.CurrencyID, chain3and5CC.CurrencyID);
                    if (chain3and5LocalCurrency.CurrencyID != chain3and5CC.CurrencyID && chain3or5EXC.DestinationCurrencyID == chain3and5CC.CurrencyID)
                    {
                        chain1Source = chain3and5LocalCurrency.CurrencyCode;
                        chain1Destination = chain3and5CC.CurrencyCode;
                    }
                    else
                    {
                        chain1Source = chain3and5CC.CurrencyCode;
                        chain1Destination = chain3and5LocalCurrency.CurrencyCode;
                    }

                    // Chain 3 lines (3|A) run from the year start to the end of the last period.
                    // The matching 2|C line holds the same two dates in reverse order, with the
                    // last period's end first.
                    outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                        data.TaxYears[0].StartDate.ToString("s"),
                        data.LastTaxPeriod.EndDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                        data.LastTaxPeriod.EndDate.ToString("s"),
                        data.TaxYears[0].StartDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    // For the single year, FC to reporting currency gets only a 2|C line here. Its
                    // 3|A lines come from the currency-change loop below.
                    ERHeader chain5EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain3and5CC.CurrencyID, reportingCurrency.CurrencyID);
                    if (chain3and5CC.CurrencyID != reportingCurrency.CurrencyID && chain5EXC.DestinationCurrencyID == reportingCurrency.CurrencyID)
                    {
                        chain1Source = chain3and5CC.CurrencyCode;
                        chain1Destination = reportingCurrency.CurrencyCode;
                    }
                    else
                    {
                        chain1Source = reportingCurrency.CurrencyCode;
                        chain1Destination = chain3and5CC.CurrencyCode;
                    }

                    outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                        data.LastTaxPeriod.EndDate.ToString("s"),
                        data.TaxYears[0].StartDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    // Each local-currency change group in the year adds a 3|A line from the year
                    // start to that group's end, using the functional currency as it stood at the
                    // group's start. Two groups ending on the same date with the same FC produce
                    // the same string, which Distinct later merges.
                    foreach (var localCurrencyChangeTaxPeriodGroup in data.LocalCurrencyChangeTaxPeriodGroups[data.TaxYears[0].TaxYearID])
                    {
                        // Chain 4 & 5
                        CompanyCurrency chain4and5FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, localCurrencyChangeTaxPeriodGroup.StartDate);
                        Currency chain4and5CC = DatabaseSelector.SelectCurrency(db, chain4and5FC.CurrencyID);

                        ERHeader chain4EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain4and5CC.CurrencyID, reportingCurrency.CurrencyID);
                        if (chain4and5CC.CurrencyID != reportingCurrency.CurrencyID && chain4EXC.DestinationCurrencyID == reportingCurrency.CurrencyID)
                        {
                            chain1Source = chain4and5CC.CurrencyCode;
                            chain1Destination = reportingCurrency.CurrencyCode;
                        }
                        else
                        {
                            chain1Source = reportingCurrency.CurrencyCode;
                            chain1Destination = chain4and5CC.CurrencyCode;
                        }

                        outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                            data.TaxYears[0].StartDate.ToString("s"),
                            localCurrencyChangeTaxPeriodGroup.EndDate.ToString("s"),
                            chain1Source,
                            chain1Destination));
                    }
                }
                else
                {
                    // Chain 3&5
                    for (int taxYearIndex = 0; taxYearIndex < data.TaxYears.Count; taxYearIndex++)
                    {
                        // With several years, each year gets its own LC-to-FC 3|A line, ending at
                        // that year's own last period from LastTaxPeriods rather than at the
                        // single LastTaxPeriod. This branch adds no 2|C lines.
                        TaxYear taxYear = data.TaxYears[taxYearIndex];
                        CompanyCurrency chain3and5LC = FetchHelper.SelectLC(db, companyGroupCTLData[i].Company.CompanyID, taxYear.StartDate);
                        Currency chain3and5LocalCurrency = DatabaseSelector.SelectCurrency(db, chain3and5LC.CurrencyID);
                        CompanyCurrency chain3and5FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, taxYear.StartDate);
                        Currency chain3and5CC = DatabaseSelector.SelectCurrency(db, chain3and5FC.CurrencyID);

                        ERHeader chain3EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain3and5LocalCurrency.CurrencyID, chain3and5CC.CurrencyID);
                        if (chain3and5LocalCurrency.CurrencyID != chain3and5CC.CurrencyID && chain3EXC.DestinationCurrencyID == chain3and5CC.CurrencyID)
                        {
                            chain1Source = chain3and5LocalCurrency.CurrencyCode;
                            chain1Destination = chain3and5CC.CurrencyCode;
                        }
                        else
                        {
                            chain1Source = chain3and5CC.CurrencyCode;
                            chain1Destination = chain3and5LocalCurrency.CurrencyCode;
                        }

                        outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                            data.TaxYears[taxYearIndex].StartDate.ToString("s"),
                            data.LastTaxPeriods[taxYear.TaxYearID].EndDate.ToString("s"),
                            chain1Source,
                            chain1Destination));

                        // These are the same per-group FC-to-reporting lines as in the single-year
                        // branch, repeated for every year.
                        foreach (var localCurrencyChangeTaxPeriodGroup in data.LocalCurrencyChangeTaxPeriodGroups[data.TaxYears[taxYearIndex].TaxYearID])
                        {
                            // Chain 4 & 5
                            CompanyCurrency chain4and5FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, localCurrencyChangeTaxPeriodGroup.StartDate);
                            Currency chain4and5CC = DatabaseSelector.SelectCurrency(db, chain4and5FC.CurrencyID);

                            ERHeader chain4EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain4and5CC.CurrencyID, reportingCurrency.CurrencyID);
                            if (chain4and5CC.CurrencyID != reportingCurrency.CurrencyID && chain4EXC.DestinationCurrencyID == reportingCurrency.CurrencyID)
                            {
                                chain1Source = chain4and5CC.CurrencyCode;
                                chain1Destination = reportingCurrency.CurrencyCode;
                            }
                            else
                            {
                                chain1Source = reportingCurrency.CurrencyCode;
                                chain1Destination = chain4and5CC.CurrencyCode;
                            }

                            outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                                data.TaxYears[taxYearIndex].StartDate.ToString("s"),
                                localCurrencyChangeTaxPeriodGroup.EndDate.ToString("s"),
                                chain1Source,
                                chain1Destination));
                        }
                    }
                }

                // When StartMatchesTaxYear is false, the first year gets extra 3|A lines ending at
                // PreviousTaxPeriod's end, plus 2|C lines, for both LC to FC and FC to reporting.
                if (data.StartMatchesTaxYear == false)
                {
                    CompanyCurrency chain3and5LC = FetchHelper.SelectLC(db, companyGroupCTLData[i].Company.CompanyID, data.TaxYears[0].StartDate);
                    Currency chain3and5LocalCurrency = DatabaseSelector.SelectCurrency(db, chain3and5LC.CurrencyID);
                    CompanyCurrency chain3and5FC = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, data.TaxYears[0].StartDate);
                    Currency chain3and5CC = DatabaseSelector.SelectCurrency(db, chain3and5FC.CurrencyID);

                    // The currencies are read at the first year's start, the same date chain 1 and
                    // the single-year branch used, so the pair matches theirs.
                    ERHeader chain3EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain3and5LocalCurrency.CurrencyID, chain3and5CC.CurrencyID);
                    if (chain3and5LocalCurrency.CurrencyID != chain3and5CC.CurrencyID && chain3EXC.DestinationCurrencyID == chain3and5CC.CurrencyID)
                    {
                        chain1Source = chain3and5LocalCurrency.CurrencyCode;
                        chain1Destination = chain3and5CC.CurrencyCode;
                    }
                    else
                    {
                        chain1Source = chain3and5CC.CurrencyCode;
                        chain1Destination = chain3and5LocalCurrency.CurrencyCode;
                    }

                    outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                        data.TaxYears[0].StartDate.ToString("s"),
                        data.PreviousTaxPeriod.EndDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    // For a single-year company this string equals the LC-to-FC 2|C line from the
                    // single-year branch, so Distinct keeps one copy.
                    outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                        data.LastTaxPeriod.EndDate.ToString("s"),
                        data.TaxYears[0].StartDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    // Chain 5

                    ERHeader chain5EXC = await DatabaseSelector.SelectERHeaderByCurrencies(db, chain3and5CC.CurrencyID, reportingCurrency.CurrencyID);
                    // This repeats the FC-to-reporting pair for the first year; its 2|C line
                    // duplicates the single-year branch's for one-year companies.
                    if (chain3and5CC.CurrencyID != reportingCurrency.CurrencyID && chain5EXC.DestinationCurrencyID == reportingCurrency.CurrencyID)
                    {
                        chain1Source = chain3and5CC.CurrencyCode;
                        chain1Destination = reportingCurrency.CurrencyCode;
                    }
                    else
                    {
                        chain1Source = reportingCurrency.CurrencyCode;
                        chain1Destination = chain3and5CC.CurrencyCode;
                    }

                    outputRates.Add(string.Format("{0}|3|A|{1}|{2}|{3}",
                        data.TaxYears[0].StartDate.ToString("s"),
                        data.PreviousTaxPeriod.EndDate.ToString("s"),
                        chain1Source,
                        chain1Destination));

                    outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                        data.LastTaxPeriod.EndDate.ToString("s"),
                        data.TaxYears[0].StartDate.ToString("s"),
                        chain1Source,
                        chain1Destination));
                }

                // This is the latest-starting year. For a single-year company it is the same year
                // as firstTaxYear.
                TaxYear finalTaxYear = data.TaxYears.OrderBy(x => x.StartDate).LastOrDefault(); // the year with no next tax year (TaxYear holds no HasNextTaxYear)

                // Currencies are looked up at the final year's start. A company whose LC or FC
                // changed between years therefore gets closing lines for its latest pair, while
                // chain 1 used its earliest pair.
                CompanyCurrency chain1LCFinal = FetchHelper.SelectLC(db, companyGroupCTLData[i].Company.CompanyID, finalTaxYear.StartDate);
                Currency localCurrencyFinal = DatabaseSelector.SelectCurrency(db, chain1LCFinal.CurrencyID);
                CompanyCurrency chain1FCFinal = FetchHelper.SelectFC(db, companyGroupCTLData[i].Company.CompanyID, finalTaxYear.StartDate);
                Currency functionalCurrencyFinal = DatabaseSelector.SelectCurrency(db, chain1FCFinal.CurrencyID);
                ERHeader chain1EXCFinal = await DatabaseSelector.SelectERHeaderByCurrencies(db, localCurrencyFinal.CurrencyID, functionalCurrencyFinal.CurrencyID);

                if (localCurrencyFinal.CurrencyID != functionalCurrencyFinal.CurrencyID && chain1EXCFinal.DestinationCurrencyID == functionalCurrencyFinal.CurrencyID)
                {
                    chain1Source = localCurrencyFinal.CurrencyCode;
                    chain1Destination = functionalCurrencyFinal.CurrencyCode;
                }
                else
                {
                    chain1Source = functionalCurrencyFinal.CurrencyCode;
                    chain1Destination = localCurrencyFinal.CurrencyCode;
                }

                // The closing 2|C lines pair LastTaxPeriod's end with the final year's start. With
                // one tax year they repeat strings added earlier; for example, this LC-to-FC line
                // equals the single-year branch's 2|C line.
                outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                    data.LastTaxPeriod.EndDate.ToString("s"),
                    finalTaxYear.StartDate.ToString("s"),
                    chain1Source,
                    chain1Destination));

                // The FC-to-reporting closing line follows the same direction rule, using the
                // final year's functional currency.
                ERHeader chain1FXCFinal = await DatabaseSelector.SelectERHeaderByCurrencies(db, functionalCurrencyFinal.CurrencyID, reportingCurrency.CurrencyID);
                if (functionalCurrencyFinal.CurrencyID != reportingCurrency.CurrencyID && chain1FXCFinal.DestinationCurrencyID == reportingCurrency.CurrencyID)
                {
                    chain1Source = functionalCurrencyFinal.CurrencyCode;
                    chain1Destination = reportingCurrency.CurrencyCode;
                }
                else
                {
                    chain1Source = reportingCurrency.CurrencyCode;
                    chain1Destination = functionalCurrencyFinal.CurrencyCode;
                }

                outputRates.Add(string.Format("{0}|2|C|{1}|{2}|{3}",
                    data.LastTaxPeriod.EndDate.ToString("s"),
                    finalTaxYear.StartDate.ToString("s"),
                    chain1Source,
                    chain1Destination));
            }

            // Only exact string matches collapse, across branches and across companies. Example:
            // two companies with the same currencies and dates contribute one line.
            outputRates = outputRates.Distinct().ToList();

            // We can grab the missing lists here and use them!
            List<string> global_rates = new List<string>();
            List<string> group_rates = new List<string>();
            List<string> entity_rates = new List<string>();
            // The deduplicated strings go to GlobalLogic, which fills the three out lists. The
            // empty lists created above are replaced by whatever it assigns.
            GlobalLogic.NormaliseMissingExchangeRateLists(db, outputRates, out global_rates, out group_rates, out entity_rates);

            // Only the global and group lists decide this. A result with entity entries alone
            // still returns two nulls and no XML.
            if (global_rates.Count == 0 && group_rates.Count == 0)
            {
                return new GridResult(null, null);
            }

            // We need to return the Global and Group lists first, and then the Entity Lists
            CalcType calcType = new CalcType
            {
                Value = "DDT_Missing_Rates",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // The list holds only the CalcType. Its number, percentage and exchange-rate formats
            // are read from db just before it is built.
            XmlList xmlList = new XmlList("d");
            xmlList.Add(calcType);

            // The entity list is passed along here even though it plays no part in deciding
            // whether the XML is built.
            return new GridResult(xmlList, await GlobalLogic.CreateMissingExchangeRateXml(db, global_rates, group_rates, entity_rates));
        }
	}
}
