/*
 * Recomputes every row of one tax period's deferred-tax disclosure, here called DDT, and saves the
 * changed rows in a single call at the end. It first loads the current CTC calculation and its DDT
 * header and views, plus the previous year's counterparts, tax journal items, DTC items, opening
 * balances, currencies and exchange rates. For each view, the DDT_A rows are computed in Sequence
 * order from filtered journal sums, and running totals feed the sequence-12 sub-total. The DDT_B
 * and DDT_C rows take mapped DTC totals, and they get previous-year figures only when a version
 * and state-history check passes. A row is written only when ddtItemChange reports a difference,
 * and CommentsLogic.CheckValueChange runs after the save.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using LockInfo = RenveFen.Data.LockInfo;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Method to calculate DDT.
        /// </summary>
        public static async Task CalculateDDT(IRenveFenDbContext db, Int32 taxPeriodID, LockInfo lockInfo)
        {
            await GlobalLogic.GetDecimalPlaces(db);
            // Single throws unless exactly one calculation header of type CTC exists for the
            // period, so a missing or duplicated CTC calculation stops the whole run here.
            // CalculationState is eagerly included because the DDT_B/DDT_C gate later reads its
            // StateName and CalculationStateID.
            CalcHeader currentCalculation = db.CalcHeader.Include(x => x.CalculationState).Single(x => x.TaxPeriodId == taxPeriodID && x.CalculationTypeId == (int)CalculationTypes.CTC);
            // The DDT header is found by the company of that calculation and the period, and its
            // DDTHeaderID is the filter that selects which views are recalculated below.
            DDTHeader currentDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, currentCalculation.CompanyId, taxPeriodID);
            TaxPeriod taxPeriod1 = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            // The items are eager-loaded with their CalculationGroup, CalculationItem and the
            // view's DDTMapping, because every loop below filters on GroupCode, orders by Sequence
            // or sums through the mapping. ToList materialises the views so the loop works on an
            // in-memory list.
            IList<DDTView> ddtViews = db.DDTView.Include(x => x.DDTItem).Include(x => x.DDTItem.Select(y => y.CalculationGroup)).Include(x => x.DDTItem.Select(y => y.CalculationItem)).Include(x => x.DDTMapping).Where(x => x.DDTHeaderID == currentDDT.DDTHeaderID).ToList();
            // taxYear supplies the TaxYearID for the opening balances summed in case 1, and the
            // start date passed to the local-currency change check.
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod1.TaxYearID);

            // get previous year calculations, check for valid previous year data
            TaxYear previousTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, taxPeriod1.TaxYearID);
            // The last tax period of the previous tax year is the anchor for all previous-year
            // data: its ID selects the previous DDT header, the previous calculation header and
            // the previous-year exchange rate.
            TaxPeriod previousYearTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousTaxYear.TaxYearID);
            // A period whose CreatedByUserID is 0 is treated as holding no real data. This flag
            // alone decides whether DDT_A previous-year FC values are recomputed by converting the
            // previous local value, or left as stored.
            bool hasPreviousYearValidData = previousYearTaxPeriod.CreatedByUserID != 0;
            DDTHeader previousYearDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, currentCalculation.CompanyId, previousYearTaxPeriod.TaxPeriodID);
            // The same CreatedByUserID test on the previous DDT header decides whether a
            // previous-year view is loaded at all, and it is the fallback gate for DDT_B/DDT_C
            // previous values when the calculation is not approved.
            bool hasPreviousYearDDT = previousYearDDT.CreatedByUserID != 0;
            // Only the Id of this previous calculation header is used, to load the previous DTC
            // items that feed the DDT_B/DDT_C previous-year totals.
            CalcHeader previousCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, previousYearTaxPeriod.TaxPeriodID);

            DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, currentCalculation.CompanyId, "Disclosure on Deferred Tax");
            // All journal filtering below works on the items of this one tax journal header, which
            // belongs to the current calculation, and on the company journal list loaded just
            // after.
            TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, currentCalculation.Id);
            IList<TaxJournalItem> taxJournalItemList = DatabaseSelector.SelectTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
            // The company journals serve two purposes: FilterByType picks journal types by their
            // code string, and FilterItem looks up each item's journal to read its Code and its
            // DR/CR display texts.
            IList<CompanyJournal> companyJournalList = DatabaseSelector.SelectCompanyJournalsByCompany(db, currentCalculation.CompanyId);
            // The current and previous DTC items are read only by the DDT_B and DDT_C mapping
            // totals, never by the DDT_A cases.
            List<DTCItem> currentDTCItem = await DatabaseSelector.SelectDTCItems(db, currentCalculation.Id);
            List<DTCItem> previousDTCItem = await DatabaseSelector.SelectDTCItems(db, previousCalculation.Id);
            // These opening balances are summed, both local and FC, as the starting figure of case
            // 1.
            IList<DTCOpeningBalance> dtcob = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYear.TaxYearID);

            // The group currency is taken as of the current period's end date and the previous one
            // as of the previous tax year's end date, so each year's rate lookup uses the currency
            // pair valid in that year.
            CompanyCurrency groupCurrency = FetchHelper.SelectLC(db, currentCalculation.CompanyId, taxPeriod1.EndDate);
            CompanyCurrency previousGroupCurrency = FetchHelper.SelectLC(db, currentCalculation.CompanyId, previousTaxYear.EndDate);
            CompanyCurrency foreignCurrency = FetchHelper.SelectFC(db, currentCalculation.CompanyId, taxPeriod1.EndDate);
            CompanyCurrency previousForeignCurrency = FetchHelper.SelectFC(db, currentCalculation.CompanyId, previousTaxYear.EndDate);

            bool isCurrentYearHyper = false;
            bool isPreviousYearHyper = false;
            // The rate set for the current period between groupCurrency and foreignCurrency is
            // used by every current-year FC conversion in DDT_A. Its out flag isCurrentYearHyper
            // is passed into each conversion.
            ERItem exchangeRate = FetchHelper.FetchExchangeRate(db, taxPeriodID, groupCurrency.CurrencyID, foreignCurrency.CurrencyID, out isCurrentYearHyper);

            // This hyperinflation flag is checked as of the period start and passed only to
            // AtAverageRate, next to the rate's own flag.
            bool isFCAHyper = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, currentCalculation.CompanyId, taxPeriod1.StartDate);

            // The previous-year rate set converts previous-year local values to FC, and only where
            // hasPreviousYearValidData is true.
            ERItem previousYearExchangeRate = FetchHelper.FetchExchangeRate(db, previousYearTaxPeriod.TaxPeriodID, previousGroupCurrency.CurrencyID, previousForeignCurrency.CurrencyID, out isPreviousYearHyper);

            // isFCValid selects between the two branches of case 9: a direct FC figure from the
            // JN_18 journal, or a local sum converted at the average rate.
            bool isFCValid = await ManagerLogic.IsFCValid(db, taxPeriod1.StartDate);

            // All three are filled by the tuple assignment below. isLocalCurChange switches on the
            // extra rate lookups and the case 1 conversion, and previousLC is the source currency
            // of the first of those rates.
            bool isLocalCurChange;
            CompanyCurrency thisLC;
            CompanyCurrency previousLC;
            (isLocalCurChange, thisLC, previousLC) = await FetchHelper.IsLocalCurrencyChange(db, currentCalculation.CompanyId, taxPeriod1.TaxPeriodID, taxYear.StartDate);

            // These defaults, an empty ERItem and false flags, are read only in case 1 under
            // isLocalCurChange, and the if-block below overwrites them in exactly that situation.
            bool lastYearStartToCloseIsHyper = false;
            ERItem lastYearStartToClose = new ERItem();
            bool lastYearCurrentToCloseIsHyper = false;
            ERItem lastYearCurrentToClose = new ERItem();

            if (isLocalCurChange)
            {
                // Picks the first company tax period whose start year and end year equal those of
                // the current period. FirstOrDefault yields null when no period matches.
                TaxPeriod previousTaxPeriod15 = FetchHelper.SelectTaxPeriodsByCompany(db, currentCalculation.CompanyId)
                    .FirstOrDefault(tp => tp.StartDate.Year == taxPeriod1.StartDate.Year && tp.EndDate.Year == taxPeriod1.EndDate.Year);

                // The rates for a currency change come from the period before the one found above.
                TaxPeriod previousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, previousTaxPeriod15);

                // The two rates form a chain: the first converts between previousLC and
                // groupCurrency, and the second between groupCurrency and foreignCurrency. Case 1
                // applies them one after the other.
                lastYearStartToClose = FetchHelper.FetchExchangeRate(db, previousTaxPeriod.TaxPeriodID, previousLC.CurrencyID, groupCurrency.CurrencyID, out lastYearStartToCloseIsHyper);
                lastYearCurrentToClose = FetchHelper.FetchExchangeRate(db, previousTaxPeriod.TaxPeriodID, groupCurrency.CurrencyID, foreignCurrency.CurrencyID, out lastYearCurrentToCloseIsHyper);
            }

            // new list of journals for various calculations
            List<TaxJournalItem> goodwillInd = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_02_CTC"));
            // goodwillInd gathers the items of three CTC journal types. In spite of its name it is
            // the input of cases 2, 4, 5, 6, 7 and 8, and each of these picks its own subset by
            // the journal's display texts.
            goodwillInd.AddRange(EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_11_CTC")));
            goodwillInd.AddRange(EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "Reval_CTC")));

            // goodwillNonInd is the NCTC counterpart. Every case that reads goodwillInd also reads
            // this list, with the same test and the same DRValue/YearToDateDRValue rule.
            List<TaxJournalItem> goodwillNonInd = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_02_NCTC"));
            goodwillNonInd.AddRange(EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_11_NCTC")));
            goodwillNonInd.AddRange(EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "Reval_NCTC")));

            // JN_04 items are read only by case 10, which applies no display-text filter to them.
            List<TaxJournalItem> equityCommentJournal = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_04"));
            // The Adj_ items give the local value of case 11, and the JN_16 items add FC amounts
            // directly to that case's FC value.
            List<TaxJournalItem> adjJournals = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "Adj_"));
            List<TaxJournalItem> header16Journals = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_16"));
            // The JN_15 lists feed single cases: kcyFair feeds case 9 (non-FC branch), kcyInvest
            // case 2, kcyEarn case 5 and kcyGain case 7. All except kcyFair are summed by DRValue
            // with no Code check.
            List<TaxJournalItem> kcyFair = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_15_F"));
            List<TaxJournalItem> kcyInvest = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_15_I"));
            List<TaxJournalItem> kcyEarn = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_15_E"));
            List<TaxJournalItem> kcyGain = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_15_G"));
            // A single tax journal item of the JN_19 journal supplies the FC figure of case 3, and
            // the JN_18 item below supplies the FC figure of case 9 when isFCValid is true.
            CompanyJournal dtaJournal = EnumerableFilter.FilterItem(companyJournalList, "JN_19");
            TaxJournalItem dtaTaxJournal = EnumerableFilter.FilterByHeaderAndCompanyJournal(taxJournalItemList, taxJournalHeader.TaxJournalHeaderID, dtaJournal.CompanyJournalID);

            CompanyJournal dtlJournal = EnumerableFilter.FilterItem(companyJournalList, "JN_18");
            TaxJournalItem dtlTaxJournal = EnumerableFilter.FilterByHeaderAndCompanyJournal(taxJournalItemList, taxJournalHeader.TaxJournalHeaderID, dtlJournal.CompanyJournalID);
            // The JN_28 items are added in full to case 6 with no display-text test, only the
            // DRValue/YearToDateDRValue choice by Code.
            List<TaxJournalItem> deferredTaxAfterDeconRelevant = EnumerableFilter.FilterByCompanyJournals(taxJournalItemList, EnumerableFilter.FilterByType(companyJournalList, "JN_28"));

            // Any journal whose DR or CR display text equals one of these strings is skipped in
            // cases 2, 5 and 6. Those amounts are counted only by case 7 ("Goodwill") or case 8
            // (the associate text). Case 4 does not use this exclusion.
            string[] goodwillAssociate = { "Goodwill", "Associate - unrealised profit inventory" };

            // Each view is processed on its own: the running totals are reset per view, so each
            // view's sub-total covers only that view's DDT_A rows.
            foreach (DDTView ddtView in ddtViews)
            {
                // topTotal and topTotalPrev become the local current and previous values of
                // sequence 12, and topTotalFCReconLastYear is its FC previous value before any
                // reconversion. topTotalFCRecon is accumulated by the same cases.
                decimal topTotal = 0;
                decimal topTotalPrev = 0;
                decimal topTotalFCRecon = 0;
                decimal topTotalFCReconLastYear = 0;

                // When a previous DDT header exists, this loads the first view under it. The same
                // query runs for every current view, so each current view is matched against that
                // one previous view by CalculationItemID.
                DDTView previousYearView = !hasPreviousYearDDT ? null : db.DDTView.Include(x => x.DDTItem).Include(x => x.DDTItem.Select(y => y.CalculationGroup)).Include(x => x.DDTItem.Select(y => y.CalculationItem)).Include(x => x.DDTMapping).FirstOrDefault(x => x.DDTHeaderID == previousYearDDT.DDTHeaderID);
                bool hasPreviousYearView = previousYearView != null;

                // Ordering by Sequence puts case 12 after sequences 1–11 have added to the running
                // totals. An item whose Sequence is not 1–12 matches no case and is left
                // unchanged.
                foreach (DDTItem ddt in ddtView.DDTItem.Where(x => x.CalculationGroup.GroupCode == "DDT_A").OrderBy(x => x.CalculationItem.Sequence))
                {
                    // The previous values are nullable so that "no previous figure" differs from
                    // zero. GetValueOrDefault counts null as 0 when adding to the totals, but a
                    // null is still written to the row.
                    decimal newCurrentValue = 0;
                    decimal? newPrevValue = null;
                    decimal fcNewCurrentValue = 0;
                    decimal? fcNewPrevValue = null;
                    switch (ddt.CalculationItem.Sequence)
                    {
                        // Case 1 sums every loaded opening balance. For example, balances of 100,
                        // 200 and -50 give tempDiff = 250, and their FCOpeningDT values likewise
                        // give tempDiff2.
                        case 1: //AA    Temporary difference

                            decimal tempDiff = 0;
                            decimal tempDiff2 = 0;

                            foreach (DTCOpeningBalance dt in dtcob)
                            {
                                tempDiff = tempDiff + dt.OpeningDT;
                                tempDiff2 = tempDiff2 + dt.FCOpeningDT;
                            }

                            // When the local currency changed, the summed local amount is moved
                            // into the current group currency at the closing rate of the first
                            // chained rate.
                            if (isLocalCurChange) { tempDiff = lastYearStartToClose.AtClosingRate(tempDiff, lastYearStartToCloseIsHyper); }
                            newCurrentValue = tempDiff;
                            // This fallback order is shared by most DDT_A cases: start from the
                            // stored PreviousYearValue, then take the previous-year view's
                            // CurrentYearValue when that view exists, so this year's previous
                            // figure equals last year's current figure.
                            newPrevValue = ddt.PreviousYearValue;

                            if (hasPreviousYearView)
                            {
                                // Single throws if the previous view does not hold exactly one
                                // item with the same CalculationItemID, so the two years' views
                                // must carry matching items.
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }
                            //Convert to corresponding fc reporting value
                            if (isLocalCurChange)
                            {
                                // tempDiff already holds the amount in group currency here, so the
                                // second chained rate carries it on into foreignCurrency. This
                                // replaces the summed FCOpeningDT total.
                                tempDiff2 = lastYearCurrentToClose.AtClosingRate(tempDiff, lastYearCurrentToCloseIsHyper);
                            }
                            fcNewCurrentValue = tempDiff2;
                            fcNewPrevValue = ddt.FCPreviousYearValue;

                            // Unlike cases 2–11, which use the average rate, case 1 converts the
                            // previous value at the previous year's opening rate. Without valid
                            // previous-year data the stored FCPreviousYearValue stays.
                            if (hasPreviousYearValidData && newPrevValue.HasValue) { fcNewPrevValue = previousYearExchangeRate.AtOpeningRate(newPrevValue.Value, isPreviousYearHyper); }

                            // Case 1 adds to the local running totals, so it is part of the
                            // sequence-12 sub-total.
                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            // The four values are written only when ddtItemChange returns true.
                            // InitHelper.ProxyWithCopyBack runs the lambda that assigns all four
                            // at once, so unchanged rows are left as they are before
                            // SaveChangesAsync.
                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            // The FC running totals are added to whether or not the row was
                            // written.
                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 2 sums the CTC and NCTC items whose journal has "Deferred tax
                        // income statement" as its DR or CR text, unless the journal is in the
                        // goodwillAssociate list. It then adds all kcyInvest items by DRValue.
                        case 2: //AB    Customized temporary difference category

                            decimal tempDiff3 = 0;

                            // Goodwill Ind
                            foreach (TaxJournalItem goodwillItem in goodwillInd)
                            {
                                // Each item's company journal is looked up by CompanyJournalID so
                                // that its display texts and Code can be tested.
                                CompanyJournal goodwillJournal = EnumerableFilter.FilterItem(companyJournalList, goodwillItem.CompanyJournalID);

                                if (!goodwillAssociate.Contains(goodwillJournal.DRDisplayText) && !goodwillAssociate.Contains(goodwillJournal.CRDisplayText))
                                {
                                    // This is an exact, case-sensitive comparison, so a display
                                    // text that differs only in case or spacing is not counted.
                                    if (goodwillJournal.DRDisplayText == "Deferred tax income statement" || goodwillJournal.CRDisplayText == "Deferred tax income statement")
                                    {
                                        // The Code test picks the amount. With DRValue 40 and
                                        // YearToDateDRValue 120, a journal whose Code matches
                                        // REGEX_NEWJN adds 40, and any other adds 120.
                                        if (REGEX_NEWJN.IsMatch(goodwillJournal.Code))
                                        {
                                            tempDiff3 += goodwillItem.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff3 += goodwillItem.YearToDateDRValue;
                                        }
                                    }
                                }
                            }
                            // Goodwill Non Ind
                            foreach (TaxJournalItem goodwillItem in goodwillNonInd)
                            {
                                // The NCTC items go through exactly the same exclusion,
                                // display-text and Code rules as the CTC items above.
                                CompanyJournal goodwillJournal = EnumerableFilter.FilterItem(companyJournalList, goodwillItem.CompanyJournalID);

                                if (!goodwillAssociate.Contains(goodwillJournal.DRDisplayText) && !goodwillAssociate.Contains(goodwillJournal.CRDisplayText))
                                {
                                    if (goodwillJournal.DRDisplayText == "Deferred tax income statement" || goodwillJournal.CRDisplayText == "Deferred tax income statement")
                                    {
                                        if (REGEX_NEWJN.IsMatch(goodwillJournal.Code))
                                        {
                                            tempDiff3 += goodwillItem.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff3 += goodwillItem.YearToDateDRValue;
                                        }
                                    }
                                }
                            }

                            // The kcyInvest items are added by DRValue alone. No Code test is
                            // applied to them.
                            tempDiff3 += kcyInvest.Sum(item => item.DRValue);

                            newCurrentValue = tempDiff3;
                            newPrevValue = ddt.PreviousYearValue;

                            fcNewPrevValue = ddt.FCPreviousYearValue;

                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }
                            //Convert to corresponding fc reporting value

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            // The previous FC value is recomputed from the previous local value
                            // only when the previous-year period has valid data and a previous
                            // value exists. Otherwise the stored FCPreviousYearValue is kept. The
                            // current FC value just above uses the current average rate with both
                            // hyperinflation flags.
                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 3 keeps the stored local current value and takes only the FC
                        // current figure, the FCYearToDateDRValue of the JN_19 item, with no
                        // conversion. With a previous view, both previous values come from that
                        // view's current values. This row adds to the FC totals but not to
                        // topTotal or topTotalPrev.
                        case 3: //AC    KCY - DTA

                            decimal kcyDTA = dtaTaxJournal.FCYearToDateDRValue;

                            newCurrentValue = ddt.CurrentYearValue;
                            newPrevValue = ddt.PreviousYearValue;

                            fcNewCurrentValue = kcyDTA;
                            fcNewPrevValue = ddt.FCPreviousYearValue;

                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                                newPrevValue = prevDDT.CurrentYearValue;
                                fcNewPrevValue = prevDDT.FCCurrentYearValue;
                            }

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;
                        // Case 4 counts a CTC or NCTC item when its journal's DR or CR text starts
                        // with "OCI -" in any letter case, or equals "OCI" exactly. "oci - hedge"
                        // matches, "OCIX" and "oci" do not. The goodwillAssociate exclusion is not
                        // applied here.
                        case 4: //AD    Tax impact of OCI items

                            decimal tempDiff5 = 0;

                            foreach (TaxJournalItem ociItem in goodwillInd)
                            {
                                CompanyJournal ociJournal = EnumerableFilter.FilterItem(companyJournalList, ociItem.CompanyJournalID);

                                if (ociJournal.DRDisplayText.StartsWith("OCI -", StringComparison.OrdinalIgnoreCase)
                                    || ociJournal.CRDisplayText.StartsWith("OCI -", StringComparison.OrdinalIgnoreCase)
                                    || ociJournal.DRDisplayText == "OCI" || ociJournal.CRDisplayText == "OCI")
                                {
                                    if (REGEX_NEWJN.IsMatch(ociJournal.Code))
                                    {
                                        tempDiff5 += ociItem.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff5 += ociItem.YearToDateDRValue;
                                    }
                                }
                            }
                            foreach (TaxJournalItem ociItem in goodwillNonInd)
                            {
                                CompanyJournal ociJournal = EnumerableFilter.FilterItem(companyJournalList, ociItem.CompanyJournalID);

                                if (ociJournal.DRDisplayText.StartsWith("OCI -", StringComparison.OrdinalIgnoreCase)
                                    || ociJournal.CRDisplayText.StartsWith("OCI -", StringComparison.OrdinalIgnoreCase)
                                    || ociJournal.DRDisplayText == "OCI" || ociJournal.CRDisplayText == "OCI")
                                {
                                    if (REGEX_NEWJN.IsMatch(ociJournal.Code))
                                    {
                                        tempDiff5 += ociItem.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff5 += ociItem.YearToDateDRValue;
                                    }
                                }
                            }

                            newCurrentValue = tempDiff5;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            // Only the local previous value comes from the previous view. The FC
                            // previous value is then reconverted from it, or left as stored when
                            // there is no valid previous-year data.
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 5 counts the non-excluded CTC and NCTC items whose journal has the
                        // exact DR or CR text "Equity", then adds every kcyEarn item by DRValue.
                        case 5: //AE    Difference between tax and acc values of revalued equity journals

                            decimal tempDiff6 = 0;

                            foreach (TaxJournalItem equityNonInd in goodwillInd)
                            {
                                CompanyJournal equityJournal = EnumerableFilter.FilterItem(companyJournalList, equityNonInd.CompanyJournalID);

                                if (!goodwillAssociate.Contains(equityJournal.DRDisplayText) && !goodwillAssociate.Contains(equityJournal.CRDisplayText))
                                {
                                    if (equityJournal.DRDisplayText == "Equity" || equityJournal.CRDisplayText == "Equity")
                                    {
                                        if (REGEX_NEWJN.IsMatch(equityJournal.Code))
                                        {
                                            tempDiff6 += equityNonInd.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff6 += equityNonInd.YearToDateDRValue;
                                        }
                                    }
                                }
                            }
                            foreach (TaxJournalItem equityAdjust in goodwillNonInd)
                            {
                                CompanyJournal equityJournal = EnumerableFilter.FilterItem(companyJournalList, equityAdjust.CompanyJournalID);

                                if (!goodwillAssociate.Contains(equityJournal.DRDisplayText) && !goodwillAssociate.Contains(equityJournal.CRDisplayText))
                                {
                                    if (equityJournal.DRDisplayText == "Equity" || equityJournal.CRDisplayText == "Equity")
                                    {
                                        if (REGEX_NEWJN.IsMatch(equityJournal.Code))
                                        {
                                            tempDiff6 += equityAdjust.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff6 += equityAdjust.YearToDateDRValue;
                                        }
                                    }
                                }
                            }
                            foreach (TaxJournalItem equityCommentItem in kcyEarn)
                            {
                                tempDiff6 += equityCommentItem.DRValue;
                            }

                            newCurrentValue = tempDiff6;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 6 counts the non-excluded CTC and NCTC items whose journal has the
                        // exact DR or CR text "Intercompany", then adds all JN_28 items, with only
                        // the Code test choosing between DRValue and YearToDateDRValue.
                        case 6: //AF    Difference on intercompany balances

                            decimal tempDiff7 = 0;

                            foreach (TaxJournalItem intercoItem in goodwillInd)
                            {
                                CompanyJournal intercoJournal = EnumerableFilter.FilterItem(companyJournalList, intercoItem.CompanyJournalID);

                                if (!goodwillAssociate.Contains(intercoJournal.DRDisplayText) && !goodwillAssociate.Contains(intercoJournal.CRDisplayText))
                                {
                                    if (intercoJournal.DRDisplayText == "Intercompany" || intercoJournal.CRDisplayText == "Intercompany")
                                    {
                                        if (REGEX_NEWJN.IsMatch(intercoJournal.Code))
                                        {
                                            tempDiff7 += intercoItem.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff7 += intercoItem.YearToDateDRValue;
                                        }
                                    }
                                }
                            }
                            foreach (TaxJournalItem intercoItem in goodwillNonInd)
                            {
                                CompanyJournal intercoJournal = EnumerableFilter.FilterItem(companyJournalList, intercoItem.CompanyJournalID);

                                if (!goodwillAssociate.Contains(intercoJournal.DRDisplayText) && !goodwillAssociate.Contains(intercoJournal.CRDisplayText))
                                {
                                    if (intercoJournal.DRDisplayText == "Intercompany" || intercoJournal.CRDisplayText == "Intercompany")
                                    {
                                        if (REGEX_NEWJN.IsMatch(intercoJournal.Code))
                                        {
                                            tempDiff7 += intercoItem.DRValue;
                                        }
                                        else
                                        {
                                            tempDiff7 += intercoItem.YearToDateDRValue;
                                        }
                                    }
                                }
                            }
                            foreach (TaxJournalItem adjItem in deferredTaxAfterDeconRelevant)
                            {
                                CompanyJournal adjJournal = EnumerableFilter.FilterItem(companyJournalList, adjItem.CompanyJournalID);

                                if (REGEX_NEWJN.IsMatch(adjJournal.Code))
                                {
                                    tempDiff7 += adjItem.DRValue;
                                }
                                else
                                {
                                    tempDiff7 += adjItem.YearToDateDRValue;
                                }
                            }

                            newCurrentValue = tempDiff7;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 7 picks up exactly the "Goodwill" journals that cases 2, 5 and 6
                        // exclude, from both CTC and NCTC items, and then adds every kcyGain item
                        // by DRValue.
                        case 7: //AG    Goodwill impact

                            decimal tempDiff8 = 0;

                            foreach (TaxJournalItem otherIncJournalItems in goodwillInd)
                            {
                                CompanyJournal otherIncJournal = EnumerableFilter.FilterItem(companyJournalList, otherIncJournalItems.CompanyJournalID);

                                if (otherIncJournal.DRDisplayText == "Goodwill" || otherIncJournal.CRDisplayText == "Goodwill")
                                {
                                    if (REGEX_NEWJN.IsMatch(otherIncJournal.Code))
                                    {
                                        tempDiff8 += otherIncJournalItems.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff8 += otherIncJournalItems.YearToDateDRValue;
                                    }
                                }
                            }
                            foreach (TaxJournalItem otherIncJournalItems in goodwillNonInd)
                            {
                                CompanyJournal otherIncJournal = EnumerableFilter.FilterItem(companyJournalList, otherIncJournalItems.CompanyJournalID);

                                if (otherIncJournal.DRDisplayText == "Goodwill" || otherIncJournal.CRDisplayText == "Goodwill")
                                {
                                    if (REGEX_NEWJN.IsMatch(otherIncJournal.Code))
                                    {
                                        tempDiff8 += otherIncJournalItems.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff8 += otherIncJournalItems.YearToDateDRValue;
                                    }
                                }
                            }
                            foreach (TaxJournalItem adjItem in kcyGain)
                            {
                                tempDiff8 += adjItem.DRValue;
                            }

                            newCurrentValue = tempDiff8;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 8 picks up the "Associate - unrealised profit inventory" journals
                        // that cases 2, 5 and 6 exclude, from both CTC and NCTC items, with the
                        // usual Code rule.
                        case 8: //AH    Associate - unrealised profit inventory

                            decimal tempDiff10 = 0;

                            foreach (TaxJournalItem salesInvJournalItems in goodwillInd)
                            {
                                CompanyJournal salesInvJournal = EnumerableFilter.FilterItem(companyJournalList, salesInvJournalItems.CompanyJournalID);

                                if (salesInvJournal.DRDisplayText == "Associate - unrealised profit inventory" || salesInvJournal.CRDisplayText == "Associate - unrealised profit inventory")
                                {
                                    if (REGEX_NEWJN.IsMatch(salesInvJournal.Code))
                                    {
                                        tempDiff10 += salesInvJournalItems.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff10 += salesInvJournalItems.YearToDateDRValue;
                                    }
                                }
                            }
                            foreach (TaxJournalItem salesInvJournalItems in goodwillNonInd)
                            {
                                CompanyJournal salesInvJournal = EnumerableFilter.FilterItem(companyJournalList, salesInvJournalItems.CompanyJournalID);

                                if (salesInvJournal.DRDisplayText == "Associate - unrealised profit inventory" || salesInvJournal.CRDisplayText == "Associate - unrealised profit inventory")
                                {
                                    if (REGEX_NEWJN.IsMatch(salesInvJournal.Code))
                                    {
                                        tempDiff10 += salesInvJournalItems.DRValue;
                                    }
                                    else
                                    {
                                        tempDiff10 += salesInvJournalItems.YearToDateDRValue;
                                    }
                                }
                            }

                            newCurrentValue = tempDiff10;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 9 has two branches. With isFCValid it behaves like case 3: the FC
                        // current value comes straight from the JN_18 item, local values stay as
                        // stored, and nothing is added to the local totals. Otherwise it sums
                        // kcyFair by YearToDateDRValue (no Code test), converts at the average
                        // rate and adds to topTotal.
                        case 9: //AI    Tax effect on withheld taxes

                            if (isFCValid)
                            {
                                decimal tempDiff9 = dtlTaxJournal.FCYearToDateDRValue;
                                newCurrentValue = ddt.CurrentYearValue;
                                newPrevValue = ddt.PreviousYearValue;
                                fcNewCurrentValue = tempDiff9;
                                fcNewPrevValue = ddt.FCPreviousYearValue;
                                if (hasPreviousYearView)
                                {
                                    DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                    newPrevValue = prevDDT.CurrentYearValue;
                                    fcNewPrevValue = prevDDT.FCCurrentYearValue;
                                }
                            }
                            else
                            {
                                // YearToDateDRValue is always used for kcyFair, even where other
                                // cases would switch to DRValue by Code.
                                decimal withheldTaxesEffect = kcyFair.Sum(dtf => dtf.YearToDateDRValue);

                                newCurrentValue = withheldTaxesEffect;
                                newPrevValue = ddt.PreviousYearValue;
                                fcNewPrevValue = ddt.FCPreviousYearValue;
                                if (hasPreviousYearView)
                                {
                                    DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                    newPrevValue = prevDDT.CurrentYearValue;
                                }
                                fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                                if (hasPreviousYearValidData && newPrevValue.HasValue)
                                {
                                    fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                                }

                                topTotal += newCurrentValue;
                                topTotalPrev += newPrevValue.GetValueOrDefault();
                            }

                            // The write check and the FC running totals apply to whichever branch
                            // ran above.
                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();
                            break;

                        // Case 10 sums every JN_04 item with no display-text filter, choosing
                        // between DRValue and YearToDateDRValue by the journal's Code.
                        case 10: //AJ    Other items - required
                            decimal otherItems = 0;
                            foreach (TaxJournalItem otherItem in equityCommentJournal)
                            {
                                CompanyJournal otherItemJournal = EnumerableFilter.FilterItem(companyJournalList, otherItem.CompanyJournalID);
                                if (REGEX_NEWJN.IsMatch(otherItemJournal.Code))
                                {
                                    otherItems += otherItem.DRValue;
                                }
                                else
                                {
                                    otherItems += otherItem.YearToDateDRValue;
                                }
                            }
                            newCurrentValue = otherItems;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // Case 11 takes its local value from the Adj_ items. Its FC value is the
                        // average-rate conversion of that local value, plus the JN_16 items' own
                        // FC amounts.
                        case 11: //AK    Other Items - rate differences
                            decimal otherRateDiff = 0;

                            foreach (TaxJournalItem adjItem in adjJournals)
                            {
                                CompanyJournal otherItemJournal = EnumerableFilter.FilterItem(companyJournalList, adjItem.CompanyJournalID);

                                if (REGEX_NEWJN.IsMatch(otherItemJournal.Code))
                                {
                                    otherRateDiff += adjItem.DRValue;
                                }
                                else
                                {
                                    otherRateDiff += adjItem.YearToDateDRValue;
                                }
                            }
                            //Update Values for Current and Prev
                            newCurrentValue = otherRateDiff;
                            newPrevValue = ddt.PreviousYearValue;
                            fcNewPrevValue = ddt.FCPreviousYearValue;
                            if (hasPreviousYearView)
                            {
                                DDTItem prevDDT = previousYearView.DDTItem.Single(x => x.CalculationItemID == ddt.CalculationItemID);
                                newPrevValue = prevDDT.CurrentYearValue;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue, isCurrentYearHyper, isFCAHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtAverageRate(newPrevValue.Value, isPreviousYearHyper, isFCAHyper);
                            }

                            // The JN_16 amounts are added after the conversion, so they enter
                            // unconverted. For example, a local 200 that converts to 180, plus
                            // JN_16 FC amounts of 15, gives fcNewCurrentValue = 195.
                            foreach (TaxJournalItem otherFCItems in header16Journals)
                            {
                                CompanyJournal otherFCItemJournal = EnumerableFilter.FilterItem(companyJournalList, otherFCItems.CompanyJournalID);
                                if (REGEX_NEWJN.IsMatch(otherFCItemJournal.Code))
                                {
                                    fcNewCurrentValue += otherFCItems.FCDRValue;
                                }
                                else
                                {
                                    fcNewCurrentValue += otherFCItems.FCYearToDateDRValue;
                                }
                            }

                            topTotal += newCurrentValue;
                            topTotalPrev += newPrevValue.GetValueOrDefault();

                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            topTotalFCRecon += fcNewCurrentValue;
                            topTotalFCReconLastYear += fcNewPrevValue.GetValueOrDefault();

                            break;

                        // The sub-total uses the running totals of sequences 1–11 in this view. If
                        // cases 1, 2 and 4 added 100, -30 and 20, and the rest added nothing, the
                        // current value is 90. The FC current value is 90 at the current closing
                        // rate, not the sum of the FC rows.
                        case 12: //AL    Sub-total A
                            newCurrentValue = topTotal;
                            newPrevValue = topTotalPrev;
                            // The FC previous value starts as the sum of the rows' FC previous
                            // values. When valid previous-year data exists it is replaced by
                            // converting topTotalPrev at the previous year's closing rate.
                            fcNewPrevValue = topTotalFCReconLastYear;
                            fcNewCurrentValue = exchangeRate.AtClosingRate(newCurrentValue, isCurrentYearHyper);

                            if (hasPreviousYearValidData && newPrevValue.HasValue)
                            {
                                fcNewPrevValue = previousYearExchangeRate.AtClosingRate(newPrevValue.Value, isPreviousYearHyper);
                            }

                            // No running totals are updated after the sub-total, so a DDT_A item
                            // sequenced after 12 would not be included in it.
                            if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                                {
                                    x.CurrentYearValue = newCurrentValue;
                                    x.PreviousYearValue = newPrevValue;
                                    x.FCCurrentYearValue = fcNewCurrentValue;
                                    x.FCPreviousYearValue = fcNewPrevValue;
                                });

                            break;
                    }
                }

                // The DDT_B rows are computed from the mapping, not from journals, and are
                // processed in Sequence order.
                IOrderedEnumerable<DDTItem> numbers = ddtView.DDTItem.Where(x => x.CalculationGroup.GroupCode == "DDT_B").OrderBy(x => x.CalculationItem.Sequence);

                // joinDate is the creation date of the Version row whose VersionNumber is 160. It
                // is null when no such row exists, and SingleOrDefault throws if more than one
                // does.
                DateTime? joinDate = db.Version.SingleOrDefault(x => x.VersionNumber == 160m)?.DateCreated;
                // The gate stays false, so no previous values are loaded, unless that version row
                // exists and its date is not later than the current local time.
                bool hasPreviousYearValidDataDDTB = false;

                if (joinDate.HasValue && joinDate <= DateTime.Now)
                {
                    // For an approved calculation, the gate requires the latest state-history
                    // change into the current state to be on or after joinDate. For any other
                    // state it follows hasPreviousYearDDT.
                    if(currentCalculation.CalculationState.StateName == "Approved")
                    {
                        // First throws when no history row records the change into the current
                        // state, so an approved calculation needs at least one such row.
                        hasPreviousYearValidDataDDTB = db.CalculationStateHistory
                            .Where(x => x.CalcHeaderID == currentCalculation.Id && x.NewStateID == currentCalculation.CalculationState.CalculationStateID)
                            .OrderByDescending(x => x.ChangeDateTime)
                            .Take(1)
                            .First()
                            .ChangeDateTime >= joinDate.Value;
                    }
                    else
                    {
                        hasPreviousYearValidDataDDTB = hasPreviousYearDDT;
                    }
                }
                // Each DDT_B row gets its current local and FC totals from the DTC items that its
                // DDTMapping entries link to.
                foreach (DDTItem ddt in numbers)
                {
                    decimal newCurrentValue = GetDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, currentDTCItem);
                    decimal fcNewCurrentValue = GetFCDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, currentDTCItem);
                    //Update Values for Current and Prev

                    decimal newPrevValue = 0;
                    // The previous values default to 0, not to the stored values, so when the gate
                    // is false, any previous figures already on the row are overwritten with 0.
                    decimal fcNewPrevValue = 0;

                    if (hasPreviousYearValidDataDDTB)
                    {
                        // The previous totals use the previous calculation's DTC items with the
                        // extra true argument, and they run only when the gate above is true.
                        decimal prevtotal = GetDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, previousDTCItem, true);
                        decimal fcprevtotal = GetFCDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, previousDTCItem, true);

                        newPrevValue = prevtotal;
                        fcNewPrevValue = fcprevtotal;
                    }

                    // As in DDT_A, the row is rewritten only when ddtItemChange reports a
                    // difference.
                    if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                        InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                        {
                            x.CurrentYearValue = newCurrentValue;
                            x.PreviousYearValue = newPrevValue;
                            x.FCCurrentYearValue = fcNewCurrentValue;
                            x.FCPreviousYearValue = fcNewPrevValue;
                        });
                }

                // The DDT_C rows follow exactly the DDT_B rules, including the same previous-year
                // gate computed once for this view.
                IOrderedEnumerable<DDTItem> mappedGroup3 = ddtView.DDTItem.Where(x => x.CalculationGroup.GroupCode == "DDT_C").OrderBy(x => x.CalculationItem.Sequence);
                foreach (DDTItem ddt in mappedGroup3)
                {
                    decimal newCurrentValue = GetDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, currentDTCItem);
                    decimal fcNewCurrentValue = GetFCDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, currentDTCItem);
                    //Update Values for Current and Prev

                    decimal newPrevValue = 0;
                    decimal fcNewPrevValue = 0;

                    if (hasPreviousYearValidDataDDTB)
                    {
                        decimal prevtotal = GetDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, previousDTCItem, true);
                        decimal fcprevtotal = GetFCDDTMappedTotal(ddt.DDTItemID, ddtView.DDTMapping, previousDTCItem, true);

                        newPrevValue = prevtotal;
                        fcNewPrevValue = fcprevtotal;
                    }

                    if (ddtItemChange(ddt, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                        InitHelper.ProxyWithCopyBack<DDTItem>(ddt, x => x, x =>
                        {
                            x.CurrentYearValue = newCurrentValue;
                            x.PreviousYearValue = newPrevValue;
                            x.FCCurrentYearValue = fcNewCurrentValue;
                            x.FCPreviousYearValue = fcNewPrevValue;
                        });
                }
            }

            // All row changes from every view are saved in this one call. If anything above
            // throws, none of this run's changes are saved by this method.
            await db.SaveChangesAsync();

            // clear info and warning comments on the screen when user refreshes
            await CommentsLogic.CheckValueChange(db, taxPeriodID, "DDT");
        }
    }
}
