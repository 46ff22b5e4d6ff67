using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using RenveFen.Tracer.Serilog.Adapters;
using System.ServiceModel.Configuration;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using System.Diagnostics;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
#if OTHER_VERSION // the copy built is GlobalLogic.FetchExchangeRate.cs
        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, TaxPeriod taxPeriod,
            int originCurrencyId, int destinationCurrencyId)
        {
            const string methodId = "FetchExchangeRate(IRenveFenDbContext, TaxPeriod, Int32, Int32)";
            var methodTraceLevel = new Tuple<string, string>[0];
            var argNames = new[] { "db", "taxPeriod", "originCurrencyId", "destinationCurrencyId" };
            var argValues = new object[] { db, taxPeriod, originCurrencyId, destinationCurrencyId };
            long start = Stopwatch.GetTimestamp();
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);

            try
            {
                ExchangeRate exchangeRate = null;
                DateTime fromDate = taxPeriod.StartDate;
                DateTime toDate = taxPeriod.EndDate;

                // Both the start and end of the tax period are passed through, so the lookup
                // covers the whole period and not a single date.
                exchangeRate = await db.FetchExchangeRate(fromDate, toDate, originCurrencyId, destinationCurrencyId);

                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), argNames, argValues);
                return exchangeRate;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.FetchExchangeRate.cs
        /// <summary>
        /// Fetch exchange rate on given date period
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="originCurrencyId"></param>
        /// <param name="destinationCurrencyId"></param>
        /// <returns></returns>
        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, int companyId, DateTime startDate, DateTime endDate,
            int originCurrencyId, int destinationCurrencyId)
        {
            const string methodId = "FetchExchangeRate(IRenveFenDbContext, Int32, DateTime, DateTime, Int32, Int32)";
            var methodTraceLevel = new Tuple<string, string>[0];
            var argNames = new[] { "db", "companyId", "startDate", "endDate", "originCurrencyId", "destinationCurrencyId" };
            var argValues = new object[] { db, companyId, startDate, endDate, originCurrencyId, destinationCurrencyId };
            long start = Stopwatch.GetTimestamp();
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);

            try
            {
                ExchangeRate exchangeRate = null;

                // The companyId argument is only traced; the lookup itself goes by dates and
                // currency pair alone.
                exchangeRate = await db.FetchExchangeRate(startDate, endDate, originCurrencyId, destinationCurrencyId);

                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), argNames, argValues);
                return exchangeRate;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
        }
#endif

        /// <summary>
        /// Build up missing exchange rate lists
        /// STORY-4280 Exchange rate switching enhancements.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="allDates"></param>
        /// <param name="ocRates"></param>
        /// <param name="aveRates"></param>
        /// <param name="currencies"></param>
        /// Outputs were changed.
        public static void NormaliseMissingExchangeRateLists(IRenveFenDbContext db, List<string> allDates, out List<string> ocRates,
            out List<string> aveRates, out List<string> currencies)
        {
            const string methodId = "NormaliseMissingExchangeRateLists(IRenveFenDbContext, List`1, out List`1&, out List`1&, out List`1&)";
            var methodTraceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var argNames = new[] { "db", "allDates" };
            var argValues = new object[] { db, allDates };
            long start = 0;
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
            {
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);
                start = Stopwatch.GetTimestamp();
            }

            try
            {
                //083. Just remove all the duplicated dates.
                IEnumerable<string> dates = allDates.Distinct();

                //092. in T4280 the generated list contains now direction.

                //2024R1 new optimised generation
                ocRates = new List<string>();
                aveRates = new List<string>();

                //Current rates currency name
                currencies = new List<string>();

                foreach (string date in dates)
                {
                    //Get localCurrencyCode and fcCurrencyCode from allDates
                    //example: 01/04/2021|1|O|31/03/2024|USD|SGD
                    var dateComponents = date.Split('|');
                    // The lookups below are dereferenced without a null check, so an unknown
                    // currency code or a pair with no exchange-rate header throws and aborts the
                    // whole list.
                    Currency lcCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, dateComponents[4]);
                    Currency fcCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, dateComponents[5]);
                    ERHeader erheader = DatabaseSelector.SelectERHeaderByCurrencies(db, lcCurrency.CurrencyID, fcCurrency.CurrencyID).GetResultViaTask();
                    // DateTime.Parse uses the current culture. The keys are built with the "s"
                    // sortable format (2024-03-31T00:00:00), which parses the same way under any
                    // culture.
                    DateTime localCCStartDate = DateTime.Parse(dateComponents[0]);
                    DateTime localCCEndDate = DateTime.Parse(dateComponents[3]);

                    //Ensure the dates are entered in correct order.
                    if (dateComponents[2] == "C")
                    {
                        DateTime tmpDate = localCCStartDate;
                        localCCStartDate = localCCEndDate;
                        localCCEndDate = tmpDate;
                    }

                    // One item is looked up per key. A rate still at decimal.Zero counts as
                    // missing, so a zero rate can never be told apart from one that was never
                    // entered.
                    var erItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, erheader.ERHeaderID, localCCStartDate, localCCEndDate);

                    switch (dateComponents[2])
                    {
                        case "O":
                            // Opening and closing rates both go into ocRates, and only average
                            // rates go into aveRates.
                            if (erItem.OpeningRate == decimal.Zero)
                            {
                                string s = date;
                                // When the item is flagged as swapped, the key is rebuilt with the
                                // two currency codes reversed, e.g. "...|USD|SGD" becomes
                                // "...|SGD|USD", so the entry shows the direction the rate is
                                // stored in.
                                if (erItem.SwapOpening)
                                {
                                    s = dateComponents[0] + "|1|O|" + dateComponents[3] + "|" + dateComponents[5] + "|" + dateComponents[4];
                                }
                                ocRates.Add(s);
                                // The currency pair is always recorded in its unswapped order,
                                // even when the rate key was reversed.
                                currencies.Add(dateComponents[4] + "|" + dateComponents[5]);
                            }
                            break;
                        case "A":
                            if (erItem.AverageRate == decimal.Zero)
                            {
                                string s = date;
                                if (erItem.SwapAverage)
                                {
                                    s = dateComponents[0] + "|3|A|" + dateComponents[3] + "|" + dateComponents[5] + "|" + dateComponents[4];
                                }
                                aveRates.Add(s);
                                currencies.Add(dateComponents[4] + "|" + dateComponents[5]);
                            }
                            break;
                        case "C":
                            if ((erItem.ClosingRate == decimal.Zero))
                            {
                                string s = date;
                                if (erItem.SwapClosing)
                                {
                                    s = dateComponents[0] + "|2|C|" + dateComponents[3] + "|" + dateComponents[5] + "|" + dateComponents[4];
                                }
                                ocRates.Add(s);
                                currencies.Add(dateComponents[4] + "|" + dateComponents[5]);
                            }
                            break;
                    }
                }

                //Order the lists!
                ocRates = ocRates.Distinct().OrderBy(r => r).ToList();
                aveRates = aveRates.Distinct().OrderBy(r => r).ToList();
                currencies = currencies.Distinct().OrderBy(c => c).ToList();

            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            var resultNames = new[] { "ocRates", "aveRates", "currencies" };
            var resultValues = new object[] { ocRates, aveRates, currencies };
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, resultNames, resultValues))
                GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), resultNames, resultValues);
        }

        // To get missing exchange dates of a tax period
        internal static void GetMissingTaxPeriodExchangeDates(IRenveFenDbContext db,
            int taxPeriodId, int? reportingCurrencyId,
            out List<String> ocRates,
            out List<String> aveRates,
            out List<String> currencies
            )
        {
            const String methodId = @"GetMissingTaxPeriodExchangeDates(IRenveFenDbContext, Int32, Nullable`1, out List`1&, out List`1&, out List`1&)";
            var methodTraceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "db", "taxPeriodId", "reportingCurrencyId" };
            var argValues = new object[] { db, taxPeriodId, reportingCurrencyId };
            long start = 0;
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
            {
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);
                start = Stopwatch.GetTimestamp();
            }

            try
            {
                // Both fetchers are blocked on synchronously. The calc header and the tax period
                // must exist for taxPeriodId, or the dereferences below throw.
                CalcHeader calcHeader = RenveFen.Utilities.Extensions.TaskExtensions.GetResultViaTask(() => DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId));
                TaxPeriod taxPeriod = RenveFen.Utilities.Extensions.TaskExtensions.GetResultViaTask(() => DatabaseSelector.SelectTaxPeriod(db, taxPeriodId));
                TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

                #region variable declarations
                List<string> allDates = new List<string>();

                //Local
                CompanyCurrency cc = FetchHelper.SelectLC(db, calcHeader.CompanyId, taxPeriod.EndDate);
                Currency lcCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                //Foreign
                cc = FetchHelper.SelectFC(db, calcHeader.CompanyId, taxPeriod.EndDate);
                Currency fcCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                ERHeader erheader = DatabaseSelector.SelectERHeaderByCurrencies(db, lcCurrency.CurrencyID, fcCurrency.CurrencyID).GetResultViaTask();

                string currencyCode1;
                string currencyCode2;

                // The codes are put in the order the stored exchange-rate header runs: the
                // header's destination currency goes second. Keys built this way match the header
                // that NormaliseMissingExchangeRateLists looks up.
                if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
                {
                    if (erheader.DestinationCurrencyID == fcCurrency.CurrencyID)
                    {
                        currencyCode1 = lcCurrency.CurrencyCode;
                        currencyCode2 = fcCurrency.CurrencyCode;
                    }
                    else
                    {
                        currencyCode1 = fcCurrency.CurrencyCode;
                        currencyCode2 = lcCurrency.CurrencyCode;
                    }
                }
                else
                {
                    //Data Error - 2024R1
                    currencyCode1 = fcCurrency.CurrencyCode;
                    currencyCode2 = lcCurrency.CurrencyCode;
                }


                // The opening and average keys run from the tax year start to the period end, so
                // rates are requested year to date rather than for the single period.
                allDates.Add($"{taxYear.StartDate:s}|1|O|{taxPeriod.EndDate:s}|{currencyCode1}|{currencyCode2}");
                allDates.Add($"{taxYear.StartDate:s}|3|A|{taxPeriod.EndDate:s}|{currencyCode1}|{currencyCode2}");
                // The closing key deliberately lists the period end date first.
                // NormaliseMissingExchangeRateLists swaps the two dates back for "C" keys.
                allDates.Add($"{taxPeriod.EndDate:s}|2|C|{taxYear.StartDate:s}|{currencyCode1}|{currencyCode2}");
                #endregion variable declarations

                #region Conversion Currency
                if (reportingCurrencyId != null)
                {
                    //local cc to conversion cc
                    Currency conversionCurrency = DatabaseSelector.SelectCurrency(db, reportingCurrencyId.Value);
                    // The reporting-currency pair is keyed against the functional currency, not
                    // the local one.
                    ERHeader erheaderCC = DatabaseSelector.SelectERHeaderByCurrencies(db, fcCurrency.CurrencyID, conversionCurrency.CurrencyID).GetResultViaTask();

                    if (fcCurrency.CurrencyID != conversionCurrency.CurrencyID)
                    {
                        if (erheaderCC.DestinationCurrencyID == conversionCurrency.CurrencyID)
                        {
                            currencyCode1 = fcCurrency.CurrencyCode;
                            currencyCode2 = conversionCurrency.CurrencyCode;
                        }
                        else
                        {
                            currencyCode1 = conversionCurrency.CurrencyCode;
                            currencyCode2 = fcCurrency.CurrencyCode;
                        }
                    }
                    else
                    {
                        //Data Error - 2024R1
                        currencyCode1 = conversionCurrency.CurrencyCode;
                        currencyCode2 = fcCurrency.CurrencyCode;
                    }

                    allDates.Add($"{taxYear.StartDate:s}|1|O|{taxPeriod.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    allDates.Add($"{taxYear.StartDate:s}|3|A|{taxPeriod.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    allDates.Add($"{taxPeriod.EndDate:s}|2|C|{taxYear.StartDate:s}|{currencyCode1}|{currencyCode2}");
                }
                #endregion Conversion Currency

                var taxYearPrevious = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxYear.TaxYearID);

                // A display only year is when we have a long year and need to display the previous year too.
                if (taxYearPrevious != null && !taxYearPrevious.DisplayOnly)
                {
                    var taxPeriodLast = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYearPrevious.TaxYearID);
                    if (taxPeriodLast != null)
                    {
                        cc = FetchHelper.SelectLC(db, calcHeader.CompanyId, taxPeriodLast.EndDate);
                        Currency lcPrevCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                        //Foreign
                        cc = FetchHelper.SelectFC(db, calcHeader.CompanyId, taxPeriodLast.EndDate);
                        Currency fcPrevCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                        // This direction check tests the header for the previous year's currency pair.
                        if (lcPrevCurrency.CurrencyID != fcPrevCurrency.CurrencyID)
                        {
                            ERHeader erheaderPrev = DatabaseSelector.SelectERHeaderByCurrencies(db, lcPrevCurrency.CurrencyID, fcPrevCurrency.CurrencyID).GetResultViaTask();
                            if (erheaderPrev.DestinationCurrencyID == fcPrevCurrency.CurrencyID)
                            {
                                currencyCode1 = lcPrevCurrency.CurrencyCode;
                                currencyCode2 = fcPrevCurrency.CurrencyCode;
                            }
                            else
                            {
                                currencyCode1 = fcPrevCurrency.CurrencyCode;
                                currencyCode2 = lcPrevCurrency.CurrencyCode;
                            }
                        }
                        else
                        {
                            //Data Error - 2024R1
                            currencyCode1 = fcPrevCurrency.CurrencyCode;
                            currencyCode2 = lcPrevCurrency.CurrencyCode;
                        }
    
                        // The previous year only contributes opening and average keys; no closing
                        // key is added for it.
                        allDates.Add($"{taxYearPrevious.StartDate:s}|1|O|{taxPeriodLast.EndDate:s}|{currencyCode1}|{currencyCode2}");
                        allDates.Add($"{taxYearPrevious.StartDate:s}|3|A|{taxPeriodLast.EndDate:s}|{currencyCode1}|{currencyCode2}");

                        #region Conversion Currency

                        if (reportingCurrencyId != null)
                        {
                            //local cc to conversion cc
                            Currency conversionCurrency = DatabaseSelector.SelectCurrency(db, reportingCurrencyId.Value);
                            ERHeader erheaderCC = DatabaseSelector.SelectERHeaderByCurrencies(db, fcPrevCurrency.CurrencyID, conversionCurrency.CurrencyID).GetResultViaTask();

                            if (fcPrevCurrency.CurrencyID != conversionCurrency.CurrencyID)
                            {
                                if (erheaderCC.DestinationCurrencyID == conversionCurrency.CurrencyID)
                                {
                                    currencyCode1 = fcPrevCurrency.CurrencyCode;
                                    currencyCode2 = conversionCurrency.CurrencyCode;
                                }
                                else
                                {
                                    currencyCode1 = conversionCurrency.CurrencyCode;
                                    currencyCode2 = fcPrevCurrency.CurrencyCode;
                                }
                            }
                            else
                            {
                                //Data Error - 2024R1
                                currencyCode1 = conversionCurrency.CurrencyCode;
                                currencyCode2 = fcPrevCurrency.CurrencyCode;
                            }

                            allDates.Add($"{taxYearPrevious.StartDate:s}|1|O|{taxPeriodLast.EndDate:s}|{currencyCode1}|{currencyCode2}");
                            allDates.Add($"{taxYearPrevious.StartDate:s}|3|A|{taxPeriodLast.EndDate:s}|{currencyCode1}|{currencyCode2}");
                        }

                        #endregion Conversion Currency
                    }
                }

                GlobalLogic.NormaliseMissingExchangeRateLists(db, allDates, out ocRates, out aveRates, out currencies);
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            var resultNames = new[] { "ocRates", "aveRates", "currencies" };
            var resultValues = new object[] { ocRates, aveRates, currencies };
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, resultNames, resultValues))
                GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), resultNames, resultValues);
        }

        internal static void GetMissingTaxReturnExchangeDates(IRenveFenDbContext db,
            int taxReturnYearId, int? reportingCurrencyId,
            out List<String> ocRates,
            out List<String> aveRates,
            out List<String> currencies
            )
        {
            const String methodId = @"GetMissingTaxReturnExchangeDates(IRenveFenDbContext, Int32, Nullable`1, out List`1&, out List`1&, out List`1&)";
            var methodTraceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var argNames = new[] { "db", "taxReturnYearId", "reportingCurrencyId" };
            var argValues = new object[] { db, taxReturnYearId, reportingCurrencyId };
            long start = 0;
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
            {
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);
                start = Stopwatch.GetTimestamp();
            }

            try
            {
                #region variable declarations
                // Tax return years use their own start and end dates directly, with no period
                // inside the year.
                TRYear trYear = DatabaseSelector.SelectTRYear(db, taxReturnYearId);

                List<string> allDates = new List<string>();

                //Local
                CompanyCurrency cc = FetchHelper.SelectLC(db, trYear.CompanyID, trYear.EndDate);
                Currency lcCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                //Foreign
                cc = FetchHelper.SelectFC(db, trYear.CompanyID, trYear.EndDate);
                Currency fcCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                // This fetches the header through ERHeaderFetcher rather than DatabaseSelector,
                // but it is keyed on the same local/functional currency pair.
                ERHeader erheader = RenveFen.Utilities.Extensions.TaskExtensions.GetResultViaTask(() => DatabaseSelector.SelectERHeaderByCurrencies(db, lcCurrency.CurrencyID, fcCurrency.CurrencyID));

                string currencyCode1;
                string currencyCode2;

                if (lcCurrency.CurrencyID != fcCurrency.CurrencyID)
                {
                    if (erheader.DestinationCurrencyID == fcCurrency.CurrencyID)
                    {
                        currencyCode1 = lcCurrency.CurrencyCode;
                        currencyCode2 = fcCurrency.CurrencyCode;
                    }
                    else
                    {
                        currencyCode1 = fcCurrency.CurrencyCode;
                        currencyCode2 = lcCurrency.CurrencyCode;
                    }
                }
                else
                {
                    //Data Error - 2024R1
                    currencyCode1 = fcCurrency.CurrencyCode;
                    currencyCode2 = lcCurrency.CurrencyCode;
                }

                allDates.Add($"{trYear.StartDate:s}|1|O|{trYear.EndDate:s}|{currencyCode1}|{currencyCode2}");
                allDates.Add($"{trYear.StartDate:s}|3|A|{trYear.EndDate:s}|{currencyCode1}|{currencyCode2}");
                allDates.Add($"{trYear.EndDate:s}|2|C|{trYear.StartDate:s}|{currencyCode1}|{currencyCode2}");
                #endregion variable declarations

                #region Conversion Currency
                if (reportingCurrencyId != null)
                {
                    //local cc to conversion cc
                    Currency conversionCurrency = DatabaseSelector.SelectCurrency(db, reportingCurrencyId.Value);
                    ERHeader erheaderCC = RenveFen.Utilities.Extensions.TaskExtensions.GetResultViaTask(() => DatabaseSelector.SelectERHeaderByCurrencies(db, fcCurrency.CurrencyID, conversionCurrency.CurrencyID));

                    if (fcCurrency.CurrencyID != conversionCurrency.CurrencyID)
                    {
                        if (erheaderCC.DestinationCurrencyID == conversionCurrency.CurrencyID)
                        {
                            currencyCode1 = fcCurrency.CurrencyCode;
                            currencyCode2 = conversionCurrency.CurrencyCode;
                        }
                        else
                        {
                            currencyCode1 = conversionCurrency.CurrencyCode;
                            currencyCode2 = fcCurrency.CurrencyCode;
                        }
                    }
                    else
                    {
                        //Data Error - 2024R1
                        currencyCode1 = conversionCurrency.CurrencyCode;
                        currencyCode2 = fcCurrency.CurrencyCode;
                    }

                    allDates.Add($"{trYear.StartDate:s}|1|O|{trYear.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    allDates.Add($"{trYear.StartDate:s}|3|A|{trYear.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    allDates.Add($"{trYear.EndDate:s}|2|C|{trYear.StartDate:s}|{currencyCode1}|{currencyCode2}");
                }
                #endregion Conversion Currency

                // Work out the last dates from the previous Tax Return Year - Needed for cross year for AOB.
                var TRYearPrevious = DatabaseSelector.SelectTRYearPreviousByTRYear(db, taxReturnYearId);
                if (TRYearPrevious != null)
                {
                    cc = FetchHelper.SelectLC(db, trYear.CompanyID, TRYearPrevious.EndDate);
                    Currency lcPrevCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                    //Foreign
                    cc = FetchHelper.SelectFC(db, trYear.CompanyID, TRYearPrevious.EndDate);
                    Currency fcPrevCurrency = DatabaseSelector.SelectCurrency(db, cc.CurrencyID);

                    if (lcPrevCurrency.CurrencyID != fcPrevCurrency.CurrencyID)
                    {
                        // As in the tax period version, the previous year's direction is tested
                        // against the header for the previous year's currency pair.
                        ERHeader erheaderPrev = DatabaseSelector.SelectERHeaderByCurrencies(db, lcPrevCurrency.CurrencyID, fcPrevCurrency.CurrencyID).GetResultViaTask();
                        if (erheaderPrev.DestinationCurrencyID == fcPrevCurrency.CurrencyID)
                        {
                            currencyCode1 = lcPrevCurrency.CurrencyCode;
                            currencyCode2 = fcPrevCurrency.CurrencyCode;
                        }
                        else
                        {
                            currencyCode1 = fcPrevCurrency.CurrencyCode;
                            currencyCode2 = lcPrevCurrency.CurrencyCode;
                        }
                    }
                    else
                    {
                        //Data Error - 2024R1
                        currencyCode1 = fcPrevCurrency.CurrencyCode;
                        currencyCode2 = lcPrevCurrency.CurrencyCode;
                    }
                    allDates.Add($"{TRYearPrevious.StartDate:s}|1|O|{TRYearPrevious.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    allDates.Add($"{TRYearPrevious.StartDate:s}|3|A|{TRYearPrevious.EndDate:s}|{currencyCode1}|{currencyCode2}");

                    #region Conversion Currency

                    if (reportingCurrencyId != null)
                    {
                        //local cc to conversion cc
                        Currency conversionCurrency = DatabaseSelector.SelectCurrency(db, reportingCurrencyId.Value);
                        ERHeader erheaderCC = DatabaseSelector.SelectERHeaderByCurrencies(db, fcPrevCurrency.CurrencyID, conversionCurrency.CurrencyID).GetResultViaTask();

                        if (fcPrevCurrency.CurrencyID != conversionCurrency.CurrencyID)
                        {
                            if (erheaderCC.DestinationCurrencyID == conversionCurrency.CurrencyID)
                            {
                                currencyCode1 = fcPrevCurrency.CurrencyCode;
                                currencyCode2 = conversionCurrency.CurrencyCode;
                            }
                            else
                            {
                                currencyCode1 = conversionCurrency.CurrencyCode;
                                currencyCode2 = fcPrevCurrency.CurrencyCode;
                            }
                        }
                        else
                        {
                            //Data Error - 2024R1
                            currencyCode1 = conversionCurrency.CurrencyCode;
                            currencyCode2 = fcPrevCurrency.CurrencyCode;
                        }
                        allDates.Add($"{TRYearPrevious.StartDate:s}|1|O|{TRYearPrevious.EndDate:s}|{currencyCode1}|{currencyCode2}");
                        allDates.Add($"{TRYearPrevious.StartDate:s}|3|A|{TRYearPrevious.EndDate:s}|{currencyCode1}|{currencyCode2}");
                    }

                    #endregion Conversion Currency
                }

                GlobalLogic.NormaliseMissingExchangeRateLists(db, allDates, out ocRates, out aveRates, out currencies);
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                    GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            var resultNames = new[] { "ocRates", "aveRates", "currencies" };
            var resultValues = new object[] { ocRates, aveRates, currencies };
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, resultNames, resultValues))
                GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), resultNames, resultValues);
        }

#if OTHER_VERSION // the copy built is GlobalLogic.OverviewXml.cs; this one is written for another program (CalcHeader.CalcDate/ExistenceUser/IsSilver..., XmlList.AddCandidateValue, CalcStatus, Config exist nowhere)
        internal static async Task<XmlList> CreateOverviewXml(IRenveFenDbContext db, int currentUserId, DateTime startDateFilter, DateTime endDateFilter)
        {
            const String methodId = @"CreateOverviewXml(IRenveFenDbContext, Int32, DateTime, DateTime)";
            var methodTraceLevel = new Tuple<string, string>[0];
            var argNames = new[] { "db", "currentUserId", "startDateFilter", "endDateFilter" };
            var argValues = new object[] { db, currentUserId, startDateFilter, endDateFilter };
            long start = Stopwatch.GetTimestamp();
            if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                GlobalLogicTracer.TraceEnter(methodId, methodTraceLevel, argNames, argValues);

            // The whole build runs on a thread-pool task, and the .Result calls inside block that
            // task rather than the caller.
            return await Task<XmlList>.Factory.StartNew(() =>
            {
                try
                {
                    #region Select relevant companies from database
                    // First select all currently set companies in the abstract XmlList.
                    var companies = DatabaseSelector.SelectCompanies(db).Result;

                    #endregion Select relevant companies from database

                    #region Select relevant calculation headers from database
                    //companies within the filter dates can have more than one initialisation/calculation
                    var calcHeaders = DatabaseSelector.SelectCalcHeaders(db).Result;
                    // Only headers for the configured tax return year are kept. They are sorted
                    // newest first by ID, so the first header seen per company is its latest.
                    var calcHeadersLatest = calcHeaders
                        .Where(v => v.TaxReturnYearID == Config.TaxReturnYear.Id)
                        .OrderByDescending(v => v.CalcHeaderID)
                        .ToList();

                    Dictionary<int, CalcHeader> calcHeadersLatestDict = new Dictionary<int, CalcHeader>();
                    foreach (CalcHeader item in calcHeadersLatest)
                    {
                        //removes old calculation.
                        if (!calcHeadersLatestDict.ContainsKey(item.CompanyId))
                        {
                            calcHeadersLatestDict.Add(item.CompanyId, item);
                        }
                    }
                    #endregion Select relevant calculation headers from database
                    //handle the calcHeadersLatest with the following info.
                    Dictionary<string, object> modCDict = new Dictionary<string, object>();
                    Dictionary<string, object> modBDict = new Dictionary<string, object>();

                    XmlList xmlList = new XmlList("CompanyList");
                    #region Load company XmlList children company elements information
                    foreach (var company in companies)
                    {
                        #region XmlList
                        XmlList xl = new XmlList("Company");
                        xl.AddCandidateValue("attr/CompanyID", company.CompanyID);
                        xl.AddCandidateValue("attr/CompanyCode", company.CompanyCode);
                        xl.AddCandidateValue("attr/CompanyName", company.CompanyName);
                        xl.AddCandidateValue("attr/CompanyTypeCode", company.CompanyTypeCode);
                        xl.AddCandidateValue("attr/CountryCode", company.CountryCode);
                        xl.AddCandidateValue("attr/FunctionalCurrencyCode", company.FunctionalCurrencyCode);
                        xl.AddCandidateValue("attr/GeptipID", company.GeptipID);

                        // Abstract companies get an empty CalcDate, a fixed RepresentativeID and
                        // no status or calculation children.
                        if (company.IsAbstract)
                        {
                            xl.AddCandidateValue("attr/CalcDate", "");
                            xl.AddCandidateValue("attr/RepresentativeID", "2");
                        }
                        else
                        {
                            // Non-abstract companies without a header for this year are emitted
                            // with their company attributes only.
                            if (calcHeadersLatestDict.ContainsKey(company.CompanyID))
                            {
                                var calcHeader = calcHeadersLatestDict[company.CompanyID];
                                xl.AddCandidateValue("attr/CalcDate", calcHeader.CalcDate);

                                #region Calcheader Statuses

                                XmlList statusList = new XmlList(CalcStatus.Calculation.ToString()) //This allows you to add a name to the element itself
                                {
                                    { "attr/CalcStatusCode", CalcStatus.Calculation.ToString() },
                                    { "attr/CalculationType", calcHeader.CalculationType.ToString() },
                                    { "attr/ExistenceDate", calcHeader.ExistenceDate },
                                    { "attr/EnteredDate", calcHeader.CalcDate },
                                    { "attr/Representative", calcHeader.CalcUser },
                                    { "attr/CompletedDate", calcHeader.CompletedDate },
                                    { "attr/CompletingPerson", calcHeader.CompletedUser },
                                    { "attr/ExistenceUser", calcHeader.ExistenceUser },
                                    { "attr/ConfirmedUser", calcHeader.ConfirmedUser },
                                    { "attr/ConfirmedDate", calcHeader.ConfirmedDate },
                                    {"attr/PrevCalcHeaderID", calcHeader.PreviousCalcHeaderID?.ToString() ?? "0" } // added for #4115
                                };
                                xl.Add(statusList);
                                #endregion Calcheader Statuses

                                Dictionary<string, object> calStatusDict;

                                #region Mod B
                                if (calcHeader.IsSilver)
                                {
                                    // modBDict and modCDict cache results per tax return year ID
                                    // across all companies. The first company with a given year
                                    // fills the cache and later companies skip the lookup, and the
                                    // cached entries are never added to the XML here.
                                    if (!modBDict.ContainsKey(calcHeader.TaxReturnYearId.ToString()))
                                    {

                                        TRYear taxReturnYearPrevious = DatabaseSelector.SelectTRYearPreviousByCompanyAndPreviousTaxYear(db, calcHeader.CompanyId);
                                        if (taxReturnYearPrevious != null)
                                        {
                                            //query the previous calcHeader, to get the previous previous.
                                            //There is only one version. filter by: TaxReturnYearID and  status = aggregated
                                            CalcHeader calcHeader2 = DatabaseSelector.SelectCalcHeaderByTaxReturnAndCompanyIdAndTemplateId(db, taxReturnYearPrevious.TaxReturnYearID, calcHeader.CompanyId, vals.TemplateModB);
                                            if (calcHeader2 != null)
                                            {
                                                // The aggregating user and date come from the
                                                // furthest step reached: confirmed first, then
                                                // existence, then completed, then the original
                                                // calculation.
                                                var aggregartedBy = calcHeader2.ConfirmingUserID != null ? calcHeader2.ConfirmingUser.Username : calcHeader2.ExistenceUserID != null ? calcHeader2.ExistenceUser.Username : calcHeader2.CompletedUserID != null ? calcHeader2.CompletedUser.Username : calcHeader2.CalcUser.Username;
                                                var aggregartedDt = calcHeader2.ConfirmingUserID != null ? calcHeader2.ConfirmedDate : calcHeader2.ExistenceUserID != null ? calcHeader2.ExistenceDate : calcHeader2.CompletedUserID != null ? calcHeader2.CompletedDate : calcHeader2.CalcDate;
                                                if (calcHeader2.IsSilver)
                                                {
                                                    calStatusDict = new Dictionary<string, object>();
                                                    calStatusDict.Add("attr/CalcStatusCode", CalcStatus.Silver.ToString());
                                                    calStatusDict.Add("attr/SilverRepresentativeUserId", calcHeader2.SilverUserID);
                                                    calStatusDict.Add("attr/SilverDate", calcHeader2.SilverDate);
                                                    calStatusDict.Add("attr/EnteredDate", calcHeader2.CalcDate);
                                                    calStatusDict.Add("attr/Representative", calcHeader2.CalcUser);
                                                    calStatusDict.Add("attr/CompletedDate", calcHeader2.CompletedDate);
                                                    calStatusDict.Add("attr/CompletingPerson", calcHeader2.CompletedUser);
                                                    calStatusDict.Add("attr/ExistenceUser", calcHeader2.ExistenceUser);
                                                    calStatusDict.Add("attr/ConfirmedUser", calcHeader2.ConfirmedUser);
                                                    calStatusDict.Add("attr/ConfirmedDate", calcHeader2.ConfirmedDate);
                                                    calStatusDict.Add("attr/AggregatedBy", aggregartedBy);
                                                    calStatusDict.Add("attr/AggregatedDate", aggregartedDt);
                                                    modBDict.Add(calcHeader.TaxReturnYearId.ToString(), calStatusDict);
                                                }
                                                else if (!calcHeader2.IsSilver)
                                                {
                                                    calStatusDict = new Dictionary<string, object>();
                                                    calStatusDict.Add("attr/CalcStatusCode", CalcStatus.OnGoing.ToString());
                                                    calStatusDict.Add("attr/EnteredDate", calcHeader2.CalcDate);
                                                    calStatusDict.Add("attr/Representative", calcHeader2.CalcUser);
                                                    calStatusDict.Add("attr/CompletedDate", calcHeader2.CompletedDate);
                                                    calStatusDict.Add("attr/CompletingPerson", calcHeader2.CompletedUser);
                                                    calStatusDict.Add("attr/ExistenceUser", calcHeader2.ExistenceUser);
                                                    calStatusDict.Add("attr/ConfirmedUser", calcHeader2.ConfirmedUser);
                                                    calStatusDict.Add("attr/ConfirmedDate", calcHeader2.ConfirmedDate);
                                                    modBDict.Add(calcHeader.TaxReturnYearId.ToString(), calStatusDict);
                                                }

                                            }
                                        }

                                    }
                                }
                                #endregion Mod B

                                #region Mod C
                                // Unlike Mod B, this block runs whether or not the header is
                                // silver.
                                if (!modCDict.ContainsKey(calcHeader.TaxReturnYearId.ToString()))
                                {
                                    var taxReturnYearPrevious = DatabaseSelector.SelectTRYearPreviousByTRYear(db, calcHeader.TaxReturnYearId);
                                    if (taxReturnYearPrevious != null)
                                    {
                                        //this calcHeader is the previous calc header
                                        //it can have multiple calc headers due to user initialised a new calculation, we can only take one of them the rest are archived
                                        //filter only C calcHeaders with above TaxReturnYearID, CompanyID and current co-ords
                                        CalcHeader calcHeader2 = DatabaseSelector.SelectCalcHeadersByTaxReturnAndCompanyIdAndTemplateId(db, taxReturnYearPrevious.TaxReturnYearID, calcHeader.CompanyId, vals.TemplateModC);
                                        if (calcHeader2 != null)
                                        {

                                            calStatusDict = new Dictionary<string, object>();
                                            calStatusDict.Add("attr/CalcStatusCode", CalcStatus.Silver.ToString());
                                            calStatusDict.Add("attr/SilverRepresentativeUserId", calcHeader2.SilverUserID);
                                            calStatusDict.Add("attr/SilverDate", calcHeader2.SilverDate);
                                            calStatusDict.Add("attr/EnteredDate", calcHeader2.CalcDate);
                                            calStatusDict.Add("attr/Representative", calcHeader2.CalcUser);
                                            calStatusDict.Add("attr/CompletedDate", calcHeader2.CompletedDate);
                                            calStatusDict.Add("attr/CompletingPerson", calcHeader2.CompletedUser);
                                            calStatusDict.Add("attr/ExistenceUser", calcHeader2.ExistenceUser);
                                            calStatusDict.Add("attr/ConfirmedUser", calcHeader2.ConfirmedUser);
                                            calStatusDict.Add("attr/ConfirmedDate", calcHeader2.ConfirmedDate);
                                            modCDict.Add(calcHeader.TaxReturnYearId.ToString(), calStatusDict);
                                        }
                                    }
                                }
                                #endregion Mod C

                                #region load the xl with calcheader info
                                XmlList optList = new XmlList
                                {
                                    { "attr/CalcHeaderID", calcHeader.CalcHeaderId },
                                    { "attr/FileName", calcHeader.FilenameFull },
                                    { "attr/IsClosed", calcHeader.IsClosed ? "Y" : "N" },
                                    { "attr/CalcClass", calcHeader.CalcClass },
                                    { "attr/Type", (calcHeader.IsDeferred) ? "D" : "" },
                                    { "attr/CurrencyCode", calcHeader.CurrencyCode },
                                    { "attr/CurrencyID", calcHeader.CurrencyId },
                                    { "attr/ReportingCurrencyCode", calcHeader.ReportingCurrencyCode },
                                    { "attr/ReportingCurrencyID", calcHeader.ReportingCurrencyId },
                                    { "attr/DiscussionsComplete", calcHeader.DiscussionsComplete ? "Y" : "N" },
                                    { "attr/DiscussionsInProgress", calcHeader.DiscussionsInProgress ? "Y" : "N" }
                                };
                                xl.Add(optList);
                                #endregion load the xl with calcheader info

                            }
                        }

                        // Every company is appended, in the order SelectCompanies returned them.
                        xmlList.Add(xl);
                        #endregion XmlList
                    }
                    #endregion

                    if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, argNames, argValues))
                        GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), argNames, argValues);
                    return xmlList;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (GlobalLogicTracer.ShouldTrace(methodId, methodTraceLevel, exceptionNames, exceptionValues))
                        GlobalLogicTracer.TraceLeave(methodId, methodTraceLevel, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    throw;
                }
            });
        }
#endif
    }
}
