using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using LogManagerAdapter = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using RenveFen.Tracer.Serilog.Adapters;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
#if OTHER_VERSION // another copy of this member (logger) is built from GroupLogic.LoggerField.cs
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(nameof(GroupLogic));
#endif
        internal static async Task<CompanyGroupCTLData> GetCTLGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            logger.TraceEnter("GetCTLGroupDataForCompany(IRenveFenDbContext, Company, DateTime, DateTime)");
            try
            {
                // build data object
                var companyGroupCTLData = new CompanyGroupCTLData
                {
                    Company = company,

                    TaxYears = await FetchHelper.SelectTaxYearsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate)
                };

                var functionalCurrency = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, company.CompanyID);
                // Takes the currency change with the highest Sequence that is flagged ChangeFC and
                // whose TaxPeriodID is no later than the end date. With no such row,
                // FirstOrDefault returns null and FunctionalCurrency stays null.
                var latestFunctionalCurrency = functionalCurrency.Where(ch => ch.ChangeFC).OrderByDescending(ch => ch.Sequence).FirstOrDefault(tp => tp.StartDate <= endDate.Date);
                if (latestFunctionalCurrency != null)
                    companyGroupCTLData.FunctionalCurrency = DatabaseSelector.SelectCurrency(db, latestFunctionalCurrency.CurrencyID);

                var taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);

                // With no periods in the range, blank TaxPeriod objects stand in here, so the
                // later lookups by FirstTaxPeriod and LastTaxPeriod run with a zero ID and do not
                // dereference null.
                companyGroupCTLData.FirstTaxPeriod = taxPeriods.FirstOrDefault() ?? new TaxPeriod();
                companyGroupCTLData.LastTaxPeriod = taxPeriods.LastOrDefault() ?? new TaxPeriod();

                companyGroupCTLData.StartMatchesTaxYear = false;
                // True only when the first period in the range starts on the same date as the
                // first tax year. With no tax years it stays false.
                if (companyGroupCTLData.TaxYears.Count > 0)
                    if (companyGroupCTLData.FirstTaxPeriod.StartDate == companyGroupCTLData.TaxYears[0].StartDate)
                        companyGroupCTLData.StartMatchesTaxYear = true;

                foreach (var taxYear in companyGroupCTLData.TaxYears)
                {
                    // The latest-ending period of this tax year that falls within the range.
                    var lastTaxPeriod = taxPeriods.Where(tp => tp.TaxYearID == taxYear.TaxYearID).OrderByDescending(tp => tp.EndDate).FirstOrDefault();

                    companyGroupCTLData.LastTaxPeriods[taxYear.TaxYearID] = lastTaxPeriod ?? new TaxPeriod();

                    // The range is clipped to this tax year. For example, a year from 1 Jan to 31
                    // Dec with a range of 1 Mar to 30 Jun gives 1 Mar to 30 Jun. The start
                    // comparison uses the full DateTime, but the end comparison uses only its
                    // date.
                    var rangeStart = taxYear.StartDate.Date;
                    if (startDate > taxYear.StartDate)
                        rangeStart = startDate;
                    var rangeEnd = taxYear.EndDate.Date;
                    if (endDate.Date < rangeEnd)
                        rangeEnd = endDate;

                    var lastLocalCurrencyTaxPeriod = await FetchHelper.SelectTaxPeriodsLCChangeGroupsByTaxYearAndDateRange(db, taxYear, rangeStart, rangeEnd);
                    // The year's last tax period always joins its local-currency change groups, so
                    // it gets journal items, calculation headers and a CTC_N total too. When the
                    // year has no periods in the range, lastTaxPeriod is null and nothing is added.
                    if (lastTaxPeriod != null)
                        lastLocalCurrencyTaxPeriod.Add(lastTaxPeriod);
                    companyGroupCTLData.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID] = lastLocalCurrencyTaxPeriod;
                    foreach (var taxPeriod in lastLocalCurrencyTaxPeriod)
                    {
                        companyGroupCTLData.JournalItems[taxPeriod.TaxPeriodID] = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, taxPeriod.TaxPeriodID);
                        
                    }
                }
                // blank entries for zero ctl issue
                companyGroupCTLData.LastTaxPeriods[0] = new TaxPeriod();
                // Key 0 gets an empty entry so that lookups with a zero ID, such as those coming
                // from the blank TaxPeriod used as a fallback, find an empty value rather than a
                // missing key.
                companyGroupCTLData.LocalCurrencyChangeTaxPeriodGroups[0] = new List<TaxPeriod>();
                companyGroupCTLData.JournalItems[0] = new List<TaxJournalItem>();

                for (int i = 0; i < companyGroupCTLData.TaxYears.Count; i++)
                {
                    var taxYear = companyGroupCTLData.TaxYears[i];
                    var lastTaxPeriod = companyGroupCTLData.LastTaxPeriods[taxYear.TaxYearID];

                    // Groups are read by tax year ID, so each year needs its entries from the
                    // first loop; both loops walk TaxYears in the same order.
                    var taxPeriodIDs = companyGroupCTLData.LocalCurrencyChangeTaxPeriodGroups[taxYear.TaxYearID].Select(tp => tp.TaxPeriodID).ToList();
                    var calculations = await DatabaseSelector.SelectCtcCalcHeadersByTaxPeriods(db, taxPeriodIDs);
                    companyGroupCTLData.LocalCurrencyChangeCalculations[taxYear.TaxYearID] = calculations;

                    // The CTL for each year is taken from that year's last tax period.
                    var ctl = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);
                    companyGroupCTLData.CTLs[taxYear.TaxYearID] = ctl;

                    foreach (var calc in companyGroupCTLData.LocalCurrencyChangeCalculations[taxYear.TaxYearID])
                    {
                        // Keyed by tax period, so a calculation for a period seen in an earlier
                        // year overwrites the total stored for it.
                        companyGroupCTLData.CTC_N[calc.TaxPeriodId] =
                            DatabaseSelector.SelectCTCItemGroupTotal(db, calc.Id, "CTC_N");
                    }
                }

                // blank entries for zero ctl issue
                companyGroupCTLData.LocalCurrencyChangeCalculations[0] = new List<CalcHeader>();
                companyGroupCTLData.CTC_N[0] = new CTCItem();

                companyGroupCTLData.CTLOB = DatabaseSelector.SelectCTLOBHeaderByCompany(db, company.CompanyID);

                companyGroupCTLData.CompanyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, company.CompanyID);

               

                // The period just before the first period in the range, used for comparison with
                // the previous calculation.
                companyGroupCTLData.PreviousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, companyGroupCTLData.FirstTaxPeriod);
                
                companyGroupCTLData.PreviousJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, companyGroupCTLData.PreviousTaxPeriod.TaxPeriodID);
                
                //THIS IS the previous calculation for comparison 
                var lastCalculations = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, companyGroupCTLData.PreviousTaxPeriod.TaxPeriodID);
                
                //THIS IS the CTC to Compare
                companyGroupCTLData.PreviousCTC_N=  DatabaseSelector.SelectCTCItemGroupTotal(db, lastCalculations.Id, "CTC_N");
                
                // The CTL, its calculation groups and items, and the CTL items all come from the
                // last period in the range.
                companyGroupCTLData.MostRecentCTL = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, companyGroupCTLData.LastTaxPeriod.TaxPeriodID);
                companyGroupCTLData.MostRecentCTLCalcGroups =FetchHelper.SelectCalculationGroupsCTLByHeader(db, companyGroupCTLData.MostRecentCTL.CTLHeaderID);
                companyGroupCTLData.MostRecentCTLCalcItems =
                    FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, companyGroupCTLData.MostRecentCTL.CTLHeaderID);
                companyGroupCTLData.MostRecentCTLItems = DatabaseSelector.SelectCTLItems(db, companyGroupCTLData.MostRecentCTL.CTLHeaderID);
               
                // for CBC Check:
                var recentCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, companyGroupCTLData.LastTaxPeriod.TaxPeriodID);
                companyGroupCTLData.MostRecentCalculation = recentCalculation;
            
                var cbcs = await FetchHelper.SelectCBCsByCompanyAndDateRange(db, company.CompanyID, startDate, endDate);
                companyGroupCTLData.CBCs = cbcs;
                
                return companyGroupCTLData;
            }
            catch (Exception e)
            {
                // The message and stack trace are logged and the exception is rethrown as is.
                logger.TraceLeave($"{e.Message}{e.StackTrace}");
                throw;
            }
        }

        public static async Task<string> GetCTLMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            logger.TraceEnter("GetCTLMissingGroupExchangeRateXML(IRenveFenDbContext, Int32, DateTime, DateTime, LockInfo)");
            try
            {
                (XmlList dataXml, Grid dataGrid) = await CreateCTLMissingGroupExchangeRateXML(db, groupID, startDate, endDate, lockInfo);
                // An empty string is returned unless both the data and a grid with rows came back.
                if (dataXml != null && dataGrid?.Rows != null)
                {
                    // Data and grid are wrapped under one "u" root and serialized without
                    // formatting, so the string is a single line.
                    var fullCtlXml = new XmlList("u");
                    fullCtlXml.Add(dataXml);
                    fullCtlXml.Add(dataGrid);
                    return fullCtlXml.ToXML().ToString(SaveOptions.DisableFormatting);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                logger.TraceLeave($"{e.Message}{e.StackTrace}");
                throw;
            }
        }

#if NOT_YET_COMPILING // waits on CreateCombinedCTCXML: GroupLogic.CreateCombinedCTCXML.cs (listed out) needs five names that exist nowhere (GetDesignatedEntityGoldMiningTaxRateCheck, IsDesignatedEntityAlreadyConsolidated, IsDesignatedEntityCICWithGoldMiningRate, db.SelectUnrefinedCategoriesForCompany, Workbook.Merge) and CreateCombinedCTCTableNew of GroupLogic.CreateCombinedCTCTableNew.cs (listed out: CICRate.IsCreatedFromCalc exists nowhere, and it needs CreateCombinedRTCTable of GroupLogic.CreateCombinedRTCTable.cs, whose royalty figures on CompanyIncomeCategory and CombinedIncomeTaxDesignatedLogic exist nowhere); GroupLogicExtended.cs's copy is of another program version
        public static async Task<string> GetCombinedCTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, bool showDetail, int currentUserID, bool returnCapexBreakdowns)
        {
            logger.TraceEnter("GetCombinedCTCXML(IRenveFenDbContext, Int32, Int32, Boolean, Int32, Boolean)");
            try
            {
                (XmlList dataXml, Grid dataGrid) = await CreateCombinedCTCXML(db, groupID, taxPeriodID, returnCapexBreakdowns: returnCapexBreakdowns, currentUserID: currentUserID, showDetail: showDetail);

                // Unlike the missing-rate XML, there is no null check here, so the results are
                // always wrapped and returned.
                var fullCtlXml = new XmlList("u");

                fullCtlXml.Add(dataXml);
                fullCtlXml.Add(dataGrid);

                return fullCtlXml.ToXML().ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception e)
            {
                logger.TraceLeave($"{e.Message}{e.StackTrace}");
                throw;
            }
        }
#endif
    }
}
