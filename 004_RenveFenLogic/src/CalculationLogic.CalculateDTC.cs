/*
 * Recalculates the deferred tax (DTC) schedule of one calculation header and posts the two
 * exchange-difference journal items that go with it. The method loads the period, currencies,
 * exchange rates and journal items first. The LC equation then converts, rounds and rewrites each
 * DTC item, and rebuilds the group totals and the grand total. The FC equation compares translated
 * opening and closing balances to derive the JN_19 and JN_18 journal values. Everything is saved
 * in one SaveChangesAsync call before the value-change check and the DDT and Disbs recalculations
 * run on the same tax period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using System.Data.Entity;
using static RenveFen.Framework.Model.DatabaseSelector;
using static RenveFen.Framework.Model.EnumerableFilter;
using static RenveFen.Framework.Model.FetchHelper;
using static RenveFen.Logic.Calculations.Global.GlobalLogic;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Steps must stay in this order: totals are summed from the items the LC loop has just
        /// rewritten, and the journal effects need the opening and closing figures computed before
        /// them.
        /// </summary>
        public static async Task CalculateDTC(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            // Precision used by every Math.Round on the DTC item amounts below.
            int decimals = await GetDecimalPlaces(db);

            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var taxPeriod = await SelectTaxPeriod(db, calcHeader.TaxPeriodId);

            var thisTaxPeriod = taxPeriod;
            var taxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

            var currLC = FetchHelper.SelectLC(db, calcHeader.CompanyId, thisTaxPeriod.EndDate);
            var currFC = FetchHelper.SelectFC(db, calcHeader.CompanyId, thisTaxPeriod.EndDate); // FC rate

            // erHR converts between LC and FC for this period; its first-period flag is passed to
            // every AtOpeningRate, AtClosingRate and AtAverageRate call that uses it.
            var erHR = FetchHelper.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, currLC.CurrencyID, currFC.CurrencyID, out bool erHRFirstTaxPeriod);

            // Only the AtAverageRate calls of the FC equation use this flag.
            bool hyperinflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, calcHeader.CompanyId, thisTaxPeriod.StartDate);

            var journal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
            var dtcForMovements = FetchHelper.SelectTaxJournalItemsForDTCMovementsByTaxPeriod(db, calcHeader.TaxPeriodId);
            var dtcRateChanges = FetchHelper.SelectTaxJournalItemsForDTCRateChangeByTaxPeriod(db, calcHeader.TaxPeriodId);
            var dtcPYAs = FetchHelper.SelectTaxJournalItemsForDTCPYAByTaxPeriod(db, calcHeader.TaxPeriodId);
            var dtcIntercompanies = FetchHelper.SelectTaxJournalItemsForDTCIntercompanyByTaxPeriod(db, calcHeader.TaxPeriodId);

            // Stays empty when LC and FC are the same currency, so the Sum added to averageResult3
            // is then zero.
            var dtcFCPYAs = new List<TaxJournalItem>();
            if (currLC.CurrencyID != currFC.CurrencyID)
            {
                dtcFCPYAs = FetchHelper.SelectTaxJournalItemsForDTCPYAinFCByTaxPeriod(db, calcHeader.TaxPeriodId);
            }

            // Journal JN_18 holds the exchange-rate effect (effectER) and JN_19 the HR effect
            // (effectHR); both are looked up for the current journal and for the previous
            // calculation's journal.
            var cj_JN_18 = DatabaseSelector.SelectCompanyJournalByCompanyAndCode(db, calcHeader.CompanyId, "JN_18");
            var dtc_jn_18 = DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, journal.TaxJournalHeaderID, cj_JN_18.CompanyJournalID);

            var cj_JN_19 = DatabaseSelector.SelectCompanyJournalByCompanyAndCode(db, calcHeader.CompanyId, "JN_19");
            var dtc_jn_19 = DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, journal.TaxJournalHeaderID, cj_JN_19.CompanyJournalID);

            var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calcHeader.CompanyId);

            var mappedItems = DatabaseSelector.TrackDTCMappings(db, calcHeaderID);
            var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
            // Passed to GetMappedTotal and decides how the mapped CTC movement is totalled.
            bool hasCTCMappingsOfIC = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID).Count > 0;
            // IDs of CTC items that may still be mapped; any mapping whose CTCUsedID is not in
            // this list is removed in the item loop.
            List<long> availableCtcMappings = FetchHelper.SelectCTCItemsForDTCMappingByCalcHeader(db, calcHeader.Id).Select(x => x.CTCItemID).ToList();

            // Item1 says whether the local currency changed; Item2 and Item3 give the previous
            // currency and the previous FC.
            var resultLclfcLC = await FetchHelper.IsLocalCurrencyChange(db, calcHeader.CompanyId, thisTaxPeriod.TaxPeriodID, taxYear.StartDate);
            bool isLocalCurrencyChange = resultLclfcLC.Item1;
            CompanyCurrency previousCurrency = resultLclfcLC.Item2;
            CompanyCurrency previousFC = resultLclfcLC.Item3;

            // These rates keep their empty defaults unless the local currency changed, and are
            // only read in that case.
            bool erLClcFirstTaxPeriod = false;
            var erLClc = new ERItem();

            bool erFClcFirstTaxPeriod = false;
            var erFClc = new ERItem();

            bool erHRlcFirstTaxPeriod = false;
            var erHRlc = new ERItem();

            if (isLocalCurrencyChange)
            {
                var firstTaxPeriodOfYear = FetchHelper.SelectTaxPeriodsByCompany(db, calcHeader.CompanyId).FirstOrDefault(tp => tp.TaxYearID == taxYear.TaxYearID); // the 005 TaxPeriod has no CurrentYear flag: the periods of this calculation's tax year
                // The rates below come from the period before the first period of the tax year,
                // that is, the last period before the change applies.
                var lcTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, firstTaxPeriodOfYear);

                // Three rates: previous FC to the current LC, current LC to current FC, and the FC
                // at the end of that period to the current FC.
                erLClc = FetchHelper.FetchExchangeRate(db, lcTaxPeriod.TaxPeriodID, previousFC.CurrencyID, currLC.CurrencyID, out erLClcFirstTaxPeriod);
                erFClc = FetchHelper.FetchExchangeRate(db, lcTaxPeriod.TaxPeriodID, currLC.CurrencyID, currFC.CurrencyID, out erFClcFirstTaxPeriod);

                CompanyCurrency lcFC = FetchHelper.SelectFC(db, calcHeader.CompanyId, lcTaxPeriod.EndDate);
                erHRlc = FetchHelper.FetchExchangeRate(db, lcTaxPeriod.TaxPeriodID, lcFC.CurrencyID, currFC.CurrencyID, out erHRlcFirstTaxPeriod);
            }

            // All DTC rows of this header; both the LC loop and the closing sums work from this
            // list.
            var dbCalcItems = db.DTCItem.Where(x => x.CalcHeaderID == calcHeaderID).ToList();

            // The previous calculation's JN_18 and JN_19 items supply the FCDRValue amounts that
            // turn the year-to-date effects into movements for this period.
            var previousCalcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);
            var previousJournal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, previousCalcHeader.Id);
            var dtc_jn_18_previousTaxPeriod = DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, previousJournal.TaxJournalHeaderID, cj_JN_18.CompanyJournalID);
            var dtc_jn_19_previousTaxPeriod = DatabaseSelector.SelectTaxJournalItemByJournalAndCompanyJournal(db, previousJournal.TaxJournalHeaderID, cj_JN_19.CompanyJournalID);

            var dtcCalcItemGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
            var dtcCalcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);

            decimal lcOpening = 0;
            decimal fcOpening = 0;
            // Opening deferred tax for the whole tax year, in LC and in FC, summed over every
            // opening balance row.
            foreach (var dtcOB in DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYear.TaxYearID))
            {
                lcOpening += dtcOB.OpeningDT;
                fcOpening += dtcOB.FCOpeningDT;
            }

            // With a single currency the FC opening is the LC opening, so later differences are
            // not skewed by a separate FC figure.
            if (currLC.CurrencyID == currFC.CurrencyID) fcOpening = lcOpening;

            // closingDTC is used in both LC and FC equations. Do not change it.
            var closingDTC = dbCalcItems.Where(dti => dti.CalculationItemID != null).Aggregate(0M, (sum, dti) => sum + DTCLogic.GetDT(dti.ClosingCA, dti.ClosingTB, dti.ClosingRate));
            var lcClosing = 0M; // lc closing dtc

            if (isLocalCurrencyChange)
            {
                // After a currency change, the FC opening is moved to the current FC. The LC
                // opening is taken through the old FC into the current LC and then converted with
                // erFClc.
                fcOpening = erHRlc.AtClosingRate(fcOpening, erHRlcFirstTaxPeriod);

                var fcLC = erLClc.AtClosingRate(lcOpening, erLClcFirstTaxPeriod);
                lcClosing = erFClc.AtClosingRate(fcLC, erFClcFirstTaxPeriod);
            }
            else
            {
                // Without a change, lcClosing is just the year's LC opening translated at erHR's
                // opening rate.
                lcClosing = erHR.AtOpeningRate(lcOpening, erHRFirstTaxPeriod);
            }


            var closingDTCFC = 0M; // closing of fc rate
            // The closing DTC translated at the period's closing rate; both the HR and the ER
            // equations use it.
            closingDTCFC = erHR.AtClosingRate(closingDTC, erHRFirstTaxPeriod);


            // =============== LC EQUATION ==============

            var dtcGroups = new Dictionary<int, List<DTCItem>>();
            // Group codes keyed by group ID, used for ordering the totals pass and for labelling
            // new totals rows.
            var dtcGroups_GroupCode = new Dictionary<int, string>();
            foreach (CalculationGroup group in dtcCalcItemGroups)
            {
                dtcGroups[group.CalculationGroupID] = new List<DTCItem>();
                dtcGroups_GroupCode[group.CalculationGroupID] = group.GroupCode;

                // Items are added to the group list in Sequence order.
                foreach (CalculationItem ci in EnumerableFilter.FilterByGroup(dtcCalcItems, group.CalculationGroupID).OrderBy(ci => ci.Sequence))
                {
                    var dtcItem = EnumerableFilter.FilterByCalculationGroupAndItem(dbCalcItems, group.CalculationGroupID, ci.CalculationItemID);

                    var lcClosingCA = 0M;
                    var lcClosingTB = 0M;
                    var lcOpeningCA = 0M;
                    var lcOpeningTB = 0M;
                    // Non-monetary carrying amounts keep their stored FC values when the
                    // currencies differ; otherwise the CA is converted at erHR. Tax bases are
                    // always converted.
                    if (dtcItem.IsNonMonetary)
                    {
                        if (currLC.CurrencyID == currFC.CurrencyID)
                        {
                            lcClosingCA = erHR.AtClosingRate(dtcItem.ClosingCA, erHRFirstTaxPeriod);
                            lcOpeningCA = erHR.AtOpeningRate(dtcItem.OpeningCA, erHRFirstTaxPeriod);
                        }
                        else
                        {
                            lcClosingCA = dtcItem.FCClosingCA;
                            lcOpeningCA = dtcItem.FCOpeningCA;
                        }
                    }
                    else
                    {
                        lcClosingCA = erHR.AtClosingRate(dtcItem.ClosingCA, erHRFirstTaxPeriod);
                        lcOpeningCA = erHR.AtOpeningRate(dtcItem.OpeningCA, erHRFirstTaxPeriod);
                    }

                    lcClosingTB = erHR.AtClosingRate(dtcItem.ClosingTB, erHRFirstTaxPeriod);
                    lcOpeningTB = erHR.AtOpeningRate(dtcItem.OpeningTB, erHRFirstTaxPeriod);

                    var mappings = EnumerableFilter.FilterByDTCItem(mappedItems, dtcItem.DTCItemID);

                    // Mappings whose used CTC is no longer available for mapping are flagged and
                    // removed. The
                    // PendingDeletion flag is set before RemoveRange so that code still holding
                    // these objects can tell they are going away.
                    var mappingsToRemove = mappings.Where(map => map.CTCUsedID != null && !availableCtcMappings.Contains(map.CTCUsedID.Value)).ToList();
                    mappingsToRemove.ForEach(map => map.PendingDeletion = true);
                    db.DTCMapping.RemoveRange(mappingsToRemove);

                    // TD and DT values are derived from the unrounded amounts, before the rounding
                    // below is applied.
                    var fcClosingTD = DTCLogic.GetTD(dtcItem.FCClosingCA, dtcItem.FCClosingTB);
                    var closingTD = DTCLogic.GetTD(dtcItem.ClosingCA, dtcItem.ClosingTB);

                    var fcClosingDT = DTCLogic.GetDT(dtcItem.FCClosingCA, dtcItem.FCClosingTB, dtcItem.ClosingRate);
                    var closingDT = DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingRate);

                    var fcOpeningTD = DTCLogic.GetTD(dtcItem.FCOpeningCA, dtcItem.FCOpeningTB);
                    var openingTD = DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);

                    var fcOpeningDT = DTCLogic.GetDT(dtcItem.FCOpeningCA, dtcItem.FCOpeningTB, dtcItem.OpeningRate);
                    var openingDT = DTCLogic.GetDT(dtcItem.OpeningCA, dtcItem.OpeningTB, dtcItem.OpeningRate);

                    // Same operands as openingTD, so the movement equals closingTD minus
                    // openingTD.
                    var movementTD = closingTD - DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);

                    // Total of the CTC items mapped to this DTC item, taken from mappedItems after
                    // the removals above were flagged.
                    var movementCTC = DTCLogic.GetMappedTotal(dtcItem.DTCItemID, mappedItems, ctcItems, hasCTCMappingsOfIC);

                    // Opening balance implied by the closing difference less the mapped movement,
                    // e.g. closingTD 500 and movementCTC 120 give 380.
                    var calculatedOB = closingTD - movementCTC;

                    dtcItem.ClosingCA = Math.Round(dtcItem.ClosingCA, decimals);
                    dtcItem.ClosingTB = Math.Round(dtcItem.ClosingTB, decimals);
                    dtcItem.OpeningCA = Math.Round(dtcItem.OpeningCA, decimals);
                    dtcItem.OpeningTB = Math.Round(dtcItem.OpeningTB, decimals);
                    // The FC fields are overwritten with the converted and rounded values computed
                    // above, not with their previous contents.
                    dtcItem.FCClosingCA = Math.Round(lcClosingCA, decimals);
                    dtcItem.FCClosingTB = Math.Round(lcClosingTB, decimals);
                    dtcItem.FCOpeningCA = Math.Round(lcOpeningCA, decimals);
                    dtcItem.FCOpeningTB = Math.Round(lcOpeningTB, decimals);
                    dtcItem.ClosingTD = closingTD;
                    dtcItem.ClosingDT = closingDT;
                    dtcItem.OpeningDT = openingDT;
                    dtcItem.OpeningTD = openingTD;
                    dtcItem.MovementCTC = movementCTC;
                    dtcItem.MovementTD = movementTD;
                    dtcItem.CalculatedOB = calculatedOB;

                    // =============
                    // NEW AUDIT START
                    // =============
                    dtcItem.ModifiedByUserID = lockInfo.UserID;
                    // Local server time.
                    dtcItem.DateModified = DateTime.Now;
                    // =============
                    // NEW AUDIT END
                    // =============

                    dtcGroups[group.CalculationGroupID].Add(dtcItem);
                }
            }

            // Existing totals rows for this header; rows missing for a group are created in the
            // loop below.
            var totals = db.DTCItemTotals.Where(x => x.CalcHeaderID == calcHeaderID).ToList();

            foreach (var items in dtcGroups.OrderBy(x => dtcGroups_GroupCode[x.Key] == "DTC_B" || dtcGroups_GroupCode[x.Key] == "DTC_D" ? 1 : 0))
            {
                var totalsItem = totals.FirstOrDefault(x => x.CalculationGroupID == items.Key);
                if (totalsItem == null)
                {
                    totalsItem = new DTCItemTotals
                    {
                        CalcHeaderID = calcHeaderID,
                        CalculationGroupID = items.Key,
                        GroupCode = dtcGroups_GroupCode[items.Key]
                    };
                    db.DTCItemTotals.Add(totalsItem);
                    // Adding the new row to the local list lets the DTC_A/DTC_C lookups and the
                    // grand-total loop find it before it is saved.
                    totals.Add(totalsItem);
                }

                // Totals are cleared before summing, so a rerun rebuilds them instead of adding to
                // earlier values.
                ZeroDTCTotalItem(totalsItem);

                foreach (var item in items.Value)
                {
                    SumDTCItem(totalsItem, item);
                }
                // DTC_B also takes in the DTC_A totals, and DTC_D takes in DTC_C. The loop takes
                // DTC_B and DTC_D last, so the A and C groups are already summed.
                if (totalsItem.GroupCode == "DTC_B")
                {
                    var totalsItemA = totals.FirstOrDefault(x => x.GroupCode == "DTC_A");
                    SumDTCGrandTotal(totalsItem, totalsItemA);
                }

                if (totalsItem.GroupCode == "DTC_D")
                {
                    var totalsItemA = totals.FirstOrDefault(x => x.GroupCode == "DTC_C");
                    SumDTCGrandTotal(totalsItem, totalsItemA);
                }
            }

            // The grand-total row is the one with no group ID. It is not added to the totals list,
            // so the loop below never sums it into itself.
            var totalsGandTotalItem = totals.FirstOrDefault(x => x.CalculationGroupID == null);

            if (totalsGandTotalItem == null)
            {
                totalsGandTotalItem = new DTCItemTotals
                {
                    CalcHeaderID = calcHeaderID,
                    CalculationGroupID = null,
                    GroupCode = "GrandTotal"
                };
                db.DTCItemTotals.Add(totalsGandTotalItem);
            }

            // Only DTC_B and DTC_D are summed here, because they already include DTC_A and DTC_C;
            // adding all four would count A and C twice.
            ZeroDTCTotalItem(totalsGandTotalItem);

            foreach (var total in totals)
            {
                if (total.GroupCode == "DTC_B" || total.GroupCode == "DTC_D")
                {
                    SumDTCGrandTotal(totalsGandTotalItem, total);
                }
            }


            // =============== FC EQUATION ==============

            // Closing Equation

            var closingFC1 = 0M;
            // FC closing DTC from the FC carrying amounts and tax bases, using each item's closing
            // rate.
            foreach (var dbItem in dbCalcItems.Where(dti => dti.CalculationItemID != null))
            {
                closingFC1 += DTCLogic.GetDT(dbItem.FCClosingCA, dbItem.FCClosingTB, dbItem.ClosingRate);
            }

            // With a single currency, the FC closing is forced to the LC closing DTC, the same
            // rule as for fcOpening above.
            if (currLC.CurrencyID == currFC.CurrencyID)
            {
                closingFC1 = closingDTC;
            }

            // HR effect is the change in the FC-versus-translated gap. For example, fcOpening 100
            // and lcClosing 90 give 10; closingFC1 160 and closingDTCFC 140 give 20; effectHR is
            // 10.
            var openingDifference = fcOpening - lcClosing;
            var closingDifference = closingFC1 - closingDTCFC;
            var effectHR = closingDifference - openingDifference;
            // effectHR is year to date. The previous period's FCDRValue is subtracted to get this
            // period's movement, e.g. 10 minus 4 gives 6.
            var movementEffectHR = effectHR - dtc_jn_19_previousTaxPeriod.FCDRValue;

            dtc_jn_19 = DatabaseSelector.TrackTaxJournalItem(db, dtc_jn_19.TaxJournalItemID);
            // An item with CreatedByUserID 0 counts as not yet stored and is replaced by a fresh
            // entity.
            if (dtc_jn_19.CreatedByUserID == 0) dtc_jn_19 = db.TaxJournalItem.Create();

            bool hasRows = true;
            // Turn off journal item if not needed
            if (movementEffectHR == 0M && effectHR == 0M && EnumerableFilter.IsZero(dtc_jn_19))
            {
                hasRows = false;
            }

            if (hasRows)
            {
                // The same amounts go into the LC and FC debit fields. A change is logged, with
                // the JN_19 company journal stamped on it, only when JournalItemChange returns
                // true.
                if (JournalItemChange(dtc_jn_19,
                    debitValue: movementEffectHR,
                    foreignCurrencyDebitValue: movementEffectHR,
                    yearToDateDebitValue: effectHR,
                    foreignCurrencyYearToDateDebitValue: effectHR))
                {
                    LogLogic.LogChange(db.TransactionID, dtc_jn_19.TaxJournalItemID, lockInfo.UserID, dtc_jn_19, item => item.CompanyJournalID = cj_JN_19.CompanyJournalID);
                }
            }

            var resultDRAmount = 0M;

            foreach (var item in dtcForMovements)
            {
                var companyJ = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);
                // Journals whose code matches REGEX_NEWJN add their period DRValue; all others add
                // their year-to-date DR value. The three loops below follow the same rule.
                if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJ.Code))
                {
                    resultDRAmount += item.DRValue;
                }
                else
                {
                    resultDRAmount += item.YearToDateDRValue;
                }
            }

            // Movement total translated at the period's average rate, with the hyperinflationary
            // flag deciding how.
            var averageResult = erHR.AtAverageRate(resultDRAmount, erHRFirstTaxPeriod, hyperinflationary);

            var rateChanges = 0M;

            foreach (var item in dtcRateChanges)
            {
                var companyJ = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);
                if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJ.Code))
                {
                    rateChanges += item.DRValue;
                }
                else
                {
                    rateChanges += item.YearToDateDRValue;
                }
            }

            var averageResult2 = erHR.AtAverageRate(rateChanges, erHRFirstTaxPeriod, hyperinflationary);


            var pyaChanges = 0M;
            foreach (var item in dtcPYAs)
            {
                var companyJ = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);
                if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJ.Code))
                {
                    pyaChanges += item.DRValue;
                }
                else
                {
                    pyaChanges += item.YearToDateDRValue;
                }
            }

            var averageResult3 = erHR.AtAverageRate(pyaChanges, erHRFirstTaxPeriod, hyperinflationary);

            // FC PYA items are already in FC and are added without conversion.
            averageResult3 += dtcFCPYAs.Sum(fcdta => fcdta.FCYearToDateDRValue);

            var intercompanyDTCResult = 0M;
            foreach (var item in dtcIntercompanies)
            {
                var companyJ = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);
                if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJ.Code))
                {
                    intercompanyDTCResult += item.DRValue;
                }
                else
                {
                    intercompanyDTCResult += item.YearToDateDRValue;
                }
            }

            var averageResult5 = erHR.AtAverageRate(intercompanyDTCResult, erHRFirstTaxPeriod, hyperinflationary);

            // ER effect is the translated closing less the translated opening and each averaged
            // movement. For example, 140 − 90 − 30 − 5 − 0 − 5 gives 10.
            var effectER = closingDTCFC - lcClosing - averageResult - averageResult2 - averageResult3 - averageResult5;
            // Made a period movement in the same way as the HR effect, using the previous JN_18
            // FCDRValue.
            var movementEffectER = effectER - dtc_jn_18_previousTaxPeriod.FCDRValue;

            dtc_jn_18 = DatabaseSelector.TrackTaxJournalItem(db, dtc_jn_18.TaxJournalItemID);
            // Same create-if-new rule as for JN_19.
            if (dtc_jn_18.CreatedByUserID == 0) dtc_jn_18 = db.TaxJournalItem.Create();

            hasRows = true;
            // Turn off journal item if not needed
            if (movementEffectER == 0M && effectER == 0M && EnumerableFilter.IsZero(dtc_jn_18))
            {
                hasRows = false;
            }

            if (hasRows)
            {
                // Logged with the JN_18 company journal only when the item actually changed.
                if (JournalItemChange(dtc_jn_18,
                       debitValue: movementEffectER,
                       foreignCurrencyDebitValue: movementEffectER,
                       yearToDateDebitValue: effectER,
                       foreignCurrencyYearToDateDebitValue: effectER))
                {
                    LogLogic.LogChange(db.TransactionID, dtc_jn_18.TaxJournalItemID, lockInfo.UserID, dtc_jn_18, item => item.CompanyJournalID = cj_JN_18.CompanyJournalID);
                }
            }

            // Item updates, totals, mapping removals and journal changes are all saved here,
            // before the dependent steps below run.
            await db.SaveChangesAsync();

            // ========== VALUE CHANGE HANDLING ========

            await CommentsLogic.CheckValueChange(db, thisTaxPeriod.TaxPeriodID, "DTC");

            // DDT and Disbs are recalculated for the same tax period, in this order, after the DTC
            // figures have been saved.
            await CalculateDDT(db, thisTaxPeriod.TaxPeriodID, lockInfo);

            await CalculateDisbs(db, thisTaxPeriod.TaxPeriodID, lockInfo);
        }
    }
}
