/*
 * Recomputes the deferred tax (DTC) items of one calculation and posts its two currency-effect
 * journal lines, JN_19 and JN_18. It first fetches exchange rates, journal items for the period,
 * the previous calculation's journal and the tax year's opening balances. Then it writes temporary
 * differences and deferred tax onto each item and rolls them into per-group totals and a grand
 * total row. Both journal values are kept as a cumulative figure plus a movement against the
 * previous calculation. All changes are tracked on one context and saved once, after which the
 * comment check, DDT and disbursement steps run in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Utilities;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Every entity change below is made on tracked objects from db and persisted only by the
        /// single SaveChangesAsync near the end. ctcCalculationItems is passed through to
        /// GetMappedTotal, and lockInfo.UserID stamps each modified DTC item and each logged
        /// journal change.
        /// </summary>
        private async static Task CalculateDTC_Rework(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo, CalcHeader calculationHeader, TaxPeriod taxPeriod, CompanyCurrency lcc, CompanyCurrency fcc, List<CTCItem> ctcCalculationItems)
        {
            // Pre-fetch exchange rates
            TaxYear thisTaxYear = taxPeriod.TaxYear;
            bool valueChangeRate = false;
            // The out flag valueChangeRate is passed with every later call on conversionRate, so
            // all opening, closing and average conversions in this method share it.
            var conversionRate = FetchHelper.FetchExchangeRate(db, taxPeriod, lcc.CurrencyID, fcc.CurrencyID, out valueChangeRate);

            // Check for a hyperinflationary functional currency
            bool isHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, calculationHeader.CompanyId, taxPeriod.StartDate);

            // Get the Journal
            TaxJournalHeader journal = db.TaxJournalHeader.SingleOrDefault(x => x.CalcHeaderID == calcHeaderId) ?? new TaxJournalHeader();

            // Journal items for the year on year adjustments
            var journalItemsForDTCMovements = RenveFen.Framework.Model.FetchHelper.SelectTaxJournalItemsForDTCMovementsByTaxPeriod(db, calculationHeader.TaxPeriodId);

            // Each of these item sets is summed separately below and becomes its own deduction in
            // effectER.
            var journalItemsForDTCRateChange = RenveFen.Framework.Model.FetchHelper.SelectTaxJournalItemsForDTCRateChangeByTaxPeriod(db, calculationHeader.TaxPeriodId);

            var journalItemsForDTCPYA = RenveFen.Framework.Model.FetchHelper.SelectTaxJournalItemsForDTCPYAByTaxPeriod(db, calculationHeader.TaxPeriodId);

            var journalItemsForDTCIntercompany = RenveFen.Framework.Model.FetchHelper.SelectTaxJournalItemsForDTCIntercompanyByTaxPeriod(db, calculationHeader.TaxPeriodId);

            // PYA of FC movements in DTCItem to LC.  Used to convert to LC current period values.
            List<TaxJournalItem> journalItemsForDTCPYAinFC = new List<TaxJournalItem>();
            // With a single currency the list stays empty, so the Sum at the year-on-year step
            // adds zero.
            if (lcc.CurrencyID != fcc.CurrencyID)
            {
                // These amounts are already in FC and are added to dtcYearOnYear without
                // conversion.
                journalItemsForDTCPYAinFC = RenveFen.Framework.Model.FetchHelper.SelectTaxJournalItemsForDTCPYAinFCByTaxPeriod(db, calculationHeader.TaxPeriodId);
            }

            // Loaded once and reused, both to find the JN_18 and JN_19 journals and to resolve
            // each year-on-year item's journal code through FilterItem.
            var companyJournals = db.CompanyJournal.Where(x => x.CompanyID == calculationHeader.CompanyId).ToList();
            // A missing JN_18 or JN_19 journal falls back to a new CompanyJournal object, so the
            // item lookup still runs instead of failing on null.
            CompanyJournal cj_JN_18 = companyJournals.SingleOrDefault(x => x.Code == "JN_18") ?? new CompanyJournal();
            TaxJournalItem journalJN_18Item = RenveFen.Framework.Model.DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, journal.TaxJournalHeaderID, cj_JN_18.CompanyJournalID);
            CompanyJournal cj_JN_19 = companyJournals.SingleOrDefault(x => x.Code == "JN_19") ?? new CompanyJournal();
            TaxJournalItem journalJN_19Item = RenveFen.Framework.Model.DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, journal.TaxJournalHeaderID, cj_JN_19.CompanyJournalID);

            // Mapped DTC items
            var mappedDtcItems = db.DTCMapping.Where(x => x.CalcHeaderID == calcHeaderId).ToList();

            // Check for CTC Calculation Items
            var hasCtcCalculationItems = (from cic in db.CompanyIncomeCategory
                                          join cti in db.CTCItem
                                          on cic.CompanyIncomeCategoryID equals cti.CompanyIncomeCategoryID
                                          select new
                                          {
                                              // Only the existence result is kept; the ordering
                                              // and Distinct do not change whether Any finds a
                                              // row. It is true when any CTCItem of this
                                              // calculation joins to a company income category.
                                              cic,
                                              cti
                                          }).Where(x => x.cti.CalcHeaderID == calcHeaderId)
                                          .OrderBy(x => x.cic.CategoryCode).ThenBy(x => x.cic.Sequence)
                                          .Select(x => x.cic).Distinct().Any();

            // Check for local currency changes
            bool isLocalCurrencyChange;
            // The helper returns a tuple: Item1 is the change flag, Item2 the current local
            // currency and Item3 the functional currency used for the prior-period rate below.
            CompanyCurrency currLC;
            var localCurrencyChangeResult = await FetchHelper.IsLocalCurrencyChange(db, calculationHeader.CompanyId, taxPeriod.TaxPeriodID, thisTaxYear.StartDate);
            isLocalCurrencyChange = localCurrencyChangeResult.Item1;
            currLC = localCurrencyChangeResult.Item2;
            var currFC = localCurrencyChangeResult.Item3;

            // Pre-fetch prior year rates if needed
            bool fcdtaValueChangeRate = false;
            // These rates and flags keep their defaults unless the local currency changed, and
            // they are only read in that branch.
            var fcdtaOpeningConvRate = new ERItem();
            bool fcdtaOpeningValueChangeRate = false;
            var fcdtaOpeningConvClosingRate = new ERItem();
            bool fcdtaClosingValueChangeRate = false;
            var fcdtaClosingConvFCRate = new ERItem();
            // On a local currency change, the period running from the tax year start to this
            // period's end is found, then its previous period, and three rates are read at that
            // previous period: FC to new LC, LC to FC, and the previous FC to the current FC.
            if (isLocalCurrencyChange)
            {
                var taxPeriodList = FetchHelper.SelectTaxPeriodsByCompany(db, calculationHeader.CompanyId);
                var fcdtaAmountConvTaxPeriods = taxPeriodList.FirstOrDefault(x => x.StartDate == thisTaxYear.StartDate && x.EndDate == taxPeriod.EndDate);
                var fcdtaAmountConvPreviousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, fcdtaAmountConvTaxPeriods);
                // LC Closing
                fcdtaOpeningConvRate = FetchHelper.FetchExchangeRate(db, fcdtaAmountConvPreviousTaxPeriod.TaxPeriodID, currFC.CurrencyID, lcc.CurrencyID, out fcdtaOpeningValueChangeRate);
                // Together with the rate above, this gives a two-step chain that takes the opening
                // amount into LC and then into FC.
                fcdtaOpeningConvClosingRate = FetchHelper.FetchExchangeRate(db, fcdtaAmountConvPreviousTaxPeriod.TaxPeriodID, lcc.CurrencyID, fcc.CurrencyID, out fcdtaClosingValueChangeRate);
                // FC Closing
                var prevFC = FetchHelper.SelectFC(db, calculationHeader.CompanyId, fcdtaAmountConvPreviousTaxPeriod.EndDate);
                fcdtaClosingConvFCRate = FetchHelper.FetchExchangeRate(db, fcdtaAmountConvPreviousTaxPeriod.TaxPeriodID, prevFC.CurrencyID, fcc.CurrencyID, out fcdtaValueChangeRate);
            }

            // These are the tracked items whose fields are overwritten in the group loop.
            var dtcItems = db.DTCItem.Where(x => x.CalcHeaderID == calcHeaderId).ToList();

            decimal effectHR;
            decimal movementEffectHR;
            decimal effectER;
            decimal movementEffectER;

            // Context
            var calculationHeader_ZJT = await RenveFen.Framework.Model.FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderId);
            var prevCalculation = calculationHeader_ZJT;

            // Journal Entry Object
            var journal_ZJT = db.TaxJournalHeader.Include(x => x.TaxJournalItem).SingleOrDefault(x => x.CalcHeaderID == prevCalculation.Id) ?? new TaxJournalHeader();

            // Journal Entry Objects
            var jn_18Item_ZJT = journal_ZJT.TaxJournalItem.SingleOrDefault(x => x.CompanyJournal.Code == "JN_18") ?? new TaxJournalItem();
            // When the previous journal lacks an item, a new TaxJournalItem is used so the
            // FCDRValue subtractions below still have an object to read.
            var jn_19Item_ZJT = journal_ZJT.TaxJournalItem.SingleOrDefault(x => x.CompanyJournal.Code == "JN_19") ?? new TaxJournalItem();

            // Get the original DT items, for opening amounts
            var originalDtcItems = db.DTCItem.Where(x => x.CalcHeaderID == calcHeaderId).Include(x => x.CalculationGroup).Include(x => x.CalculationItem).ToList();
            var originalDtcOpeningAmounts = originalDtcItems.Select(x => x.CalculationGroup).ToList();
            var originalDtcHistAmounts = originalDtcItems.Select(x => x.CalculationItem).ToList();

            // The tax year's opening balances sum into an opening deferred tax (OpeningDT) and an
            // FC opening figure (FCOpeningDT), which feed the FX appreciation below.
            decimal fcdtaOpening_ZJT = 0;
            decimal fcdtaClosing_ZJT = 0;
            var openingBalances = db.DTCOpeningBalance.Where(x => x.TaxYearID == thisTaxYear.TaxYearID).ToList();
            foreach (var openingBalance in openingBalances)
            {
                fcdtaOpening_ZJT += openingBalance.OpeningDT;
                fcdtaClosing_ZJT += openingBalance.FCOpeningDT;
            }

            // For single currency, all these amounts should be the same.
            if (lcc.CurrencyID == fcc.CurrencyID)
            {
                // With one currency, both sums take the LC opening total, so the closing figure
                // matches the opening.
                fcdtaClosing_ZJT = fcdtaOpening_ZJT;
            }

            // This is a deferred Where over the in-memory list. It is enumerated twice, once for
            // the LC closing DT here and once for the FC closing DT further down.
            var grp = dtcItems.Where(dti => dti.CalculationItemID != null);

            // Loop through each active DTC item to summarise the DT
            decimal fcdtaClosingHistOverride = 0;
            foreach (var dtcItem in grp)
            {
                // The closing DT uses each item's ClosingCA, ClosingTB and ClosingRate. The sum is
                // later converted at the closing rate.
                fcdtaClosingHistOverride += DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingRate);
            }

            // Calculate the FX appreciation
            decimal effectHRConv1_ZJT = 0;
            if (isLocalCurrencyChange)
            {
                // The FC opening total is restated from the previous FC into the current FC at the
                // prior-period rate.
                fcdtaClosing_ZJT = fcdtaClosingConvFCRate.AtClosingRate(fcdtaClosing_ZJT, fcdtaValueChangeRate);
                var fcdtaOpeningAmountConv = fcdtaOpeningConvRate.AtClosingRate(fcdtaOpening_ZJT, fcdtaOpeningValueChangeRate);
                // The opening LC total is converted FC to LC and then LC to FC through the two
                // prior-period rates.
                effectHRConv1_ZJT = fcdtaOpeningConvClosingRate.AtClosingRate(fcdtaOpeningAmountConv, fcdtaClosingValueChangeRate);
            }
            else
            {
                // Without a currency change, the opening DT total is simply converted at this
                // period's opening rate.
                effectHRConv1_ZJT = conversionRate.AtOpeningRate(fcdtaOpening_ZJT, valueChangeRate);
            }

            // Calculate the FX appreciation
            decimal effectHRConv2_ZJT = 0;
            // The closing DT total at the closing rate is the counterpart of effectHRConv1_ZJT.
            // Their difference drives effectER.
            effectHRConv2_ZJT = conversionRate.AtClosingRate(fcdtaClosingHistOverride, valueChangeRate);

            // Both dictionaries are keyed by CalculationGroupID. One holds the processed items and
            // the other the group code, which orders the totals loop and names new totals rows.
            var sortedOpeningAmounts = new Dictionary<int, List<DTCItem>>();
            var sortedGroupsNames = new Dictionary<int, string>();
            // Loop over the groups and histories in the calculate tab, as only these should appear in the calculation 
            foreach (var group in originalDtcOpeningAmounts)
            {
                // Initialise the group, for any histories that are missed later
                sortedOpeningAmounts[group.CalculationGroupID] = new List<DTCItem>();
                sortedGroupsNames[group.CalculationGroupID] = group.GroupCode;
                // Loop over the histories in the current group
                foreach (var hist in EnumerableFilter.FilterByGroup(originalDtcHistAmounts, group.CalculationGroupID).OrderBy(ci => ci.Sequence))
                {
                    // This looks up the DTC item belonging to this group and history item. Each
                    // history is taken in Sequence order.
                    var dtcItem = EnumerableFilter.FilterByCalculationGroupAndItem(dtcItems, group.CalculationGroupID, hist.CalculationItemID);

                    // Non-monetary items are only converted when local and functional currency are the same.
                    if (dtcItem.IsNonMonetary)
                    {
                        if (lcc.CurrencyID == fcc.CurrencyID)
                        {
                            conversionRate.AtClosingRate(dtcItem.ClosingCA, valueChangeRate);
                            conversionRate.AtOpeningRate(dtcItem.OpeningCA, valueChangeRate);
                        }
                        else
                        {
                            _ = dtcItem.FCClosingCA;
                            _ = dtcItem.FCOpeningCA;
                        }
                    }
                    else
                    {
                        // Always use the current year's rate - where amounts are carried over
                        conversionRate.AtClosingRate(dtcItem.ClosingCA, valueChangeRate);
                        conversionRate.AtOpeningRate(dtcItem.OpeningCA, valueChangeRate);
                    }

                    conversionRate.AtClosingRate(dtcItem.ClosingTB, valueChangeRate);
                    conversionRate.AtOpeningRate(dtcItem.OpeningTB, valueChangeRate);

                    // The FC closing values are computed alongside the LC values for the same
                    // item.
                    var fcclosingTD = DTCLogic.GetTD(dtcItem.FCClosingCA, dtcItem.FCClosingTB);
                    var closingTD = DTCLogic.GetTD(dtcItem.ClosingCA, dtcItem.ClosingTB);
                    var fcclosingDT = DTCLogic.GetDT(dtcItem.FCClosingCA, dtcItem.FCClosingTB, dtcItem.ClosingRate);
                    var closingDT = DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingRate);
                    DTCLogic.GetTD(dtcItem.FCOpeningCA, dtcItem.FCOpeningTB);
                    var openingTD = DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);
                    DTCLogic.GetDT(dtcItem.FCOpeningCA, dtcItem.FCOpeningTB, dtcItem.OpeningRate);
                    var openingDT = DTCLogic.GetDT(dtcItem.OpeningCA, dtcItem.OpeningTB, dtcItem.OpeningRate);
                    // The movement is closing TD minus a fresh opening TD from OpeningCA and
                    // OpeningTB. For example, a closing TD of 800 against an opening TD of 500
                    // gives 300.
                    var movementTD = closingTD - DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);

                    // LC CTC Mapping is going to be converted into FC.  So it's like FX.  It reverses out the TD for the movement.
                    var mappedTotal = DTCLogic.GetMappedTotal(dtcItem.DTCItemID, mappedDtcItems, ctcCalculationItems, hasCtcCalculationItems);
                    // The opening balance is backed out from the closing TD by removing the mapped
                    // CTC total. For example, a closing TD of 1000 with 300 mapped gives 700.
                    var calculatedOB = closingTD - mappedTotal;

                    // These writes go straight onto the tracked entity and are saved with
                    // everything else at the end.
                    dtcItem.ClosingTD = closingTD;
                    dtcItem.ClosingDT = closingDT;
                    dtcItem.OpeningDT = openingDT;
                    dtcItem.OpeningTD = openingTD;
                    dtcItem.MovementCTC = mappedTotal;
                    dtcItem.MovementTD = movementTD;
                    dtcItem.CalculatedOB = calculatedOB;
                    dtcItem.ModifiedByUserID = lockInfo.UserID;
                    dtcItem.DateModified = DateTime.Now;

                    sortedOpeningAmounts[group.CalculationGroupID].Add(dtcItem);
                }
            }

            // Initialise and update the group totals
            var grandTotalRows = db.DTCItemTotals.Where(x => x.CalcHeaderID == calcHeaderId).ToList();
            // Other groups get key 0 and DTC_B and DTC_D get key 1. OrderBy is stable, so groups
            // A, B, C, D are visited as A, C, B, D.
            foreach (var subSortedAmounts in sortedOpeningAmounts.OrderBy(x => sortedGroupsNames[x.Key] == "DTC_B" || sortedGroupsNames[x.Key] == "DTC_D" ? 1 : 0))
            {
                var grandTotalRow = grandTotalRows.FirstOrDefault(x => x.CalculationGroupID == subSortedAmounts.Key);
                if (grandTotalRow == null)
                {
                    grandTotalRow = new DTCItemTotals()
                    {
                        CalcHeaderID = calcHeaderId,
                        CalculationGroupID = subSortedAmounts.Key,
                        GroupCode = sortedGroupsNames[subSortedAmounts.Key],
                    };
                    db.DTCItemTotals.Add(grandTotalRow);
                    grandTotalRows.Add(grandTotalRow);
                }
                // The row is zeroed before summing, so rerunning the calculation replaces the
                // totals rather than adding to them.
                ZeroDTCTotalItem(grandTotalRow);

                // Calculated the totals at the bottom
                foreach (var dtcItem in subSortedAmounts.Value)
                {
                    SumDTCItem(grandTotalRow, dtcItem);
                }

                // DTC_B also takes in the DTC_A row as it stands at this point. The loop takes
                // DTC_B and DTC_D last, so DTC_A has already been zeroed and summed.
                if (grandTotalRow.GroupCode == "DTC_B")
                {
                    var aGroupRow = grandTotalRows.FirstOrDefault(x => x.GroupCode == "DTC_A");
                    SumDTCGrandTotal(grandTotalRow, aGroupRow);
                }

                if (grandTotalRow.GroupCode == "DTC_D")
                {
                    var cGroupRow = grandTotalRows.FirstOrDefault(x => x.GroupCode == "DTC_C");
                    SumDTCGrandTotal(grandTotalRow, cGroupRow);
                }
            }

            // Get the grand total row
            DTCItemTotals grandTotalRow_ZJT = grandTotalRows.FirstOrDefault(x => x.CalculationGroupID == null);
            if (grandTotalRow_ZJT == null)
            {
                grandTotalRow_ZJT = new DTCItemTotals()
                {
                    CalcHeaderID = calcHeaderId,
                    CalculationGroupID = null,
                    GroupCode = "GrandTotal",
                };
                // The new row is not added to grandTotalRows, so the loop below never sums the
                // grand total into itself.
                db.DTCItemTotals.Add(grandTotalRow_ZJT);
            }
            ZeroDTCTotalItem(grandTotalRow_ZJT);
            foreach (var dtcItemTotals in grandTotalRows)
            {
                // Only DTC_B and DTC_D are summed here, because they already contain DTC_A and
                // DTC_C respectively.
                if (dtcItemTotals.GroupCode == "DTC_B" || dtcItemTotals.GroupCode == "DTC_D")
                {
                    SumDTCGrandTotal(grandTotalRow_ZJT, dtcItemTotals);
                }
            }

            // Most recent closing history amount
            decimal closingTB = 0;
            foreach (var dtcItem in grp)
            {
                // The FC closing DT sum uses the FC carrying amount and tax base with the same
                // closing rate.
                closingTB += DTCLogic.GetDT(dtcItem.FCClosingCA, dtcItem.FCClosingTB, dtcItem.ClosingRate);
            }

            if (lcc.CurrencyID == fcc.CurrencyID)
            {
                // With a single currency, the FC sum is replaced by the LC closing DT total
                // computed earlier.
                closingTB = fcdtaClosingHistOverride;
            }

            // For example, an FC closing of 500 and a converted opening of 450 give fcdtaMovement
            // 50. A closingTB of 620 and a converted closing of 600 give 20, so effectHR is 20 -
            // 50 = -30. If the previous JN_19 FCDRValue was -10, movementEffectHR is -20.
            var fcdtaMovement = fcdtaClosing_ZJT - effectHRConv1_ZJT;
            var ctcDRValueFCTotals = closingTB - effectHRConv2_ZJT;
            // Movement in temporary differences which bear no tax (HR) = closing deferred taxes - opening deferred taxes
            effectHR = ctcDRValueFCTotals - fcdtaMovement;
            movementEffectHR = effectHR - jn_19Item_ZJT.FCDRValue;

            // Cumulative tax impact
            // Create JN_19
            journalJN_19Item = RenveFen.Framework.Model.DatabaseSelector.TrackTaxJournalItem(db, journalJN_19Item.TaxJournalItemID);

            if (journalJN_19Item.CreatedByUserID == 0)
            {
                journalJN_19Item = db.TaxJournalItem.Create();
            }
            bool isVisible = true;
            // The line is skipped only when both values are zero and the item already holds zeros.
            // Otherwise even a zero result is written over older non-zero values.
            if (movementEffectHR == 0 && effectHR == 0 && EnumerableFilter.IsZero(journalJN_19Item))
            {
                isVisible = false;
            }
            if (isVisible)
            {
                // Determines whether an update action needs to be performed
                if (CalculationLogic.JournalItemChange(journalJN_19Item, null, null, null, null, movementEffectHR, movementEffectHR, effectHR, effectHR))
                {
                    // The LC value fields get the movement against the previous calculation, the
                    // FC value fields get the cumulative effect, and all four amount fields are
                    // cleared.
                    LogLogic.LogChange(db.TransactionID, journalJN_19Item.TaxJournalItemID, lockInfo.UserID, journalJN_19Item, item =>
                    {
                        item.LCAmount = null;
                        item.LCYearToDateAmount = null;
                        item.FCAmount = null;
                        item.FCYearToDateAmount = null;
                        item.LCYearToDateDRValue = movementEffectHR;
                        item.LCDRValue = movementEffectHR;
                        item.FCDRValue = effectHR;
                        item.FCYearToDateDRValue = effectHR;
                    });
                }
            }

            // YEAR ON YEAR
            //DTC Year on Year Items - Deduct currency conversion items from JN 20, as it will be accounted for in JN18-19
            decimal fcdtaAmountConvFc = 0;
            // For each movement item, a journal whose code matches REGEX_NEWJN adds its DRValue
            // and any other adds its YearToDateDRValue. The same rule applies in the three loops
            // below.
            var dtcEntriesMovements = journalItemsForDTCMovements;
            foreach (var dtcEntryMovement in dtcEntriesMovements)
            {
                var companyJournal = EnumerableFilter.FilterItem(companyJournals, dtcEntryMovement.CompanyJournalID);
                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                {
                    fcdtaAmountConvFc += dtcEntryMovement.DRValue;
                }
                else
                {
                    fcdtaAmountConvFc += dtcEntryMovement.YearToDateDRValue;
                }
            }
            // Year-on-year sums are converted at the average rate, which is the one conversion
            // here that takes the hyperinflation flag.
            decimal fcdtaAmountConvClosing = conversionRate.AtAverageRate(fcdtaAmountConvFc, valueChangeRate, isHyperInflationary);

            // Year on Year Adjustment (Line JN20) Rate Change
            decimal fcdtaAmountConvFcPeriod = 0;
            var dtcEntriesRateChange = journalItemsForDTCRateChange;
            foreach (var dtcEntryRateChange in dtcEntriesRateChange)
            {
                var companyJournal = EnumerableFilter.FilterItem(companyJournals, dtcEntryRateChange.CompanyJournalID);
                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                {
                    fcdtaAmountConvFcPeriod += dtcEntryRateChange.DRValue;
                }
                else
                {
                    fcdtaAmountConvFcPeriod += dtcEntryRateChange.YearToDateDRValue;
                }
            }

            // Year on Year Adjustment (Line JN20) Amount Conversion
            decimal fcdtaAmountConv = conversionRate.AtAverageRate(fcdtaAmountConvFcPeriod, valueChangeRate, isHyperInflationary);

            //JN20 - Year on Year Prior Year Adjustment
            decimal dtcYearToDateDRValue = 0;
            var dtcEntriesPYA = journalItemsForDTCPYA;
            foreach (var dtcEntryPYA in dtcEntriesPYA)
            {
                var companyJournal = EnumerableFilter.FilterItem(companyJournals, dtcEntryPYA.CompanyJournalID);
                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                {
                    dtcYearToDateDRValue += dtcEntryPYA.DRValue;
                }
                else
                {
                    dtcYearToDateDRValue += dtcEntryPYA.YearToDateDRValue;
                }
            }
            decimal dtcYearOnYear = conversionRate.AtAverageRate(dtcYearToDateDRValue, valueChangeRate, isHyperInflationary);
            // The PYA items already held in FC are added after the average-rate conversion rather
            // than converted with it.
            dtcYearOnYear += journalItemsForDTCPYAinFC.Sum(fcdta => fcdta.FCYearToDateDRValue);

            // JN21 - Year on Year Intercompany Transaction Adjustment
            decimal fcdtaYearOnYearIntercompany = 0;
            var dtcEntriesIntercompany = journalItemsForDTCIntercompany;
            foreach (var dtcEntryIntercompany in dtcEntriesIntercompany)
            {
                var companyJournal = EnumerableFilter.FilterItem(companyJournals, dtcEntryIntercompany.CompanyJournalID);
                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                {
                    fcdtaYearOnYearIntercompany += dtcEntryIntercompany.DRValue;
                }
                else
                {
                    fcdtaYearOnYearIntercompany += dtcEntryIntercompany.YearToDateDRValue;
                }
            }
            decimal fcdtaYearOnYearInterco = conversionRate.AtAverageRate(fcdtaYearOnYearIntercompany, valueChangeRate, isHyperInflationary);

            // The FX effect is the change between the opening and closing conversions, less the
            // four year-on-year conversions. For example, 600 - 450 - 40 - 20 - 10 - 5 gives 75.
            // If the previous JN_18 held 60, movementEffectER is 15.
            effectER = effectHRConv2_ZJT - effectHRConv1_ZJT - fcdtaAmountConvClosing - fcdtaAmountConv - dtcYearOnYear - fcdtaYearOnYearInterco;
            movementEffectER = effectER - jn_18Item_ZJT.FCDRValue;

            // Year on Year (YoY) Adjustments
            // Create JN_18
            journalJN_18Item = RenveFen.Framework.Model.DatabaseSelector.TrackTaxJournalItem(db, journalJN_18Item.TaxJournalItemID);
            // The same tracking, creation and visibility steps as for JN_19 apply here to JN_18.
            if (journalJN_18Item.CreatedByUserID == 0)
            {
                journalJN_18Item = db.TaxJournalItem.Create();
            }
            isVisible = true;
            if (movementEffectER == 0 && effectER == 0 && EnumerableFilter.IsZero(journalJN_18Item))
            {
                isVisible = false;
            }
            if (isVisible)
            {
                // Determines whether an update action needs to be performed
                if (CalculationLogic.JournalItemChange(journalJN_18Item, null, null, null, null, movementEffectER, movementEffectER, effectER, effectER))
                {
                    // The field layout matches JN_19: movement in the LC value fields, cumulative
                    // effect in the FC value fields, and amounts cleared.
                    LogLogic.LogChange(db.TransactionID, journalJN_18Item.TaxJournalItemID, lockInfo.UserID, journalJN_18Item, item =>
                    {
                        item.LCAmount = null;
                        item.LCYearToDateAmount = null;
                        item.FCAmount = null;
                        item.FCYearToDateAmount = null;
                        item.LCYearToDateDRValue = movementEffectER;
                        item.LCDRValue = movementEffectER;
                        item.FCDRValue = effectER;
                        item.FCYearToDateDRValue = effectER;
                    });
                }
            }
            // This one save persists the item fields, the totals rows and both journal lines
            // together.
            await db.SaveChangesAsync();

            // The comment check and the DDT and disbursement calculations run only after the save,
            // in this order, for the same tax period.
            await RenveFen.Logic.Comments.CommentsLogic.CheckValueChange(db, taxPeriod.TaxPeriodID, "DTC");
            await CalculateDDT(db, taxPeriod.TaxPeriodID, lockInfo);
            await CalculateDisbs(db, taxPeriod.TaxPeriodID, lockInfo);
        }
    }
}
