/*
 * Recalculates one tax-return year's deferred tax items in the second currency and writes two
 * derived journal items: the one under company journal code JN_19 (effectHR) and the one under
 * JN_18 (effectER). Rates and flags come from the tax period of the closest approved accrual
 * calculation. If there is no such calculation, nothing is read further or saved. Each item's CA
 * and TB values are translated first, then opening and closing totals are compared to derive both
 * effects. Both journal items and changed DTC items are persisted by one SaveChangesAsync at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

// ReSharper disable LoopCanBeConvertedToQuery

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {

        #region -- Calculations --

        /// <summary>
        /// The only use of lockInfo is its UserID, written to the change log for each journal item
        /// that changes.
        /// </summary>
        public async static Task CalculateTRDTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            CompanyCurrency currLC = FetchHelper.SelectLC(db, trYear.CompanyID, trYear.EndDate);
            CompanyCurrency currFC = FetchHelper.SelectFC(db, trYear.CompanyID, trYear.EndDate);
            CalcHeader calcHeader = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, trYear.CompanyID, trYear.EndDate);

            // With no approved accrual calculation on or before the year end there is no tax
            // period to take rates from, so the method returns without saving anything.
            if (calcHeader != null)
            {
                bool isRestricted = false;
                // This one rate item, from local to foreign currency, drives every AtOpeningRate,
                // AtClosingRate and AtAverageRate call below, and isRestricted is passed along
                // with it each time.
                var er = FetchHelper.FetchExchangeRate(db, calcHeader.TaxPeriodId, currLC.CurrencyID, currFC.CurrencyID, out isRestricted);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                // The hyperinflation flag is read at the calculation's tax period start and feeds
                // only the AtAverageRate calls.
                var isLocalCurrencyHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, trYear.CompanyID, taxPeriod.StartDate);

                // OI: 
                List<TRJournalItem> jiDTMovementsListDTOI = FetchHelper.SelectTRJournalItemsForDTMovementsByTaxReturn(db, trYearID);
                List<TRJournalItem> jiDTCRateDiffsListDTOI = FetchHelper.SelectTRJournalItemsForDTRateChangeByTaxReturn(db, trYearID);
                List<TRJournalItem> jiDTPYAListDTOI = FetchHelper.SelectTRJournalItemsForDTPYAByTaxReturn(db, trYearID);

                // The list stays empty when both currencies are the same, so the loop that adds
                // its FC values adds nothing.
                List<TRJournalItem> jiDTPYAinFCListDTOI = new List<TRJournalItem>();
                if (currLC.CurrencyID != currFC.CurrencyID)
                {
                    // Note: PYA of DT on initial recognition not calculation
                    jiDTPYAinFCListDTOI = FetchHelper.SelectTRJournalItemsForDTPYAinFCByTaxReturn(db, trYearID);
                }

                // CY:
                CompanyJournal cj_JN_18 = DatabaseSelector.SelectCompanyJournalByCompanyAndCode(db, trYear.CompanyID, "JN_18");
                // This item is re-fetched as a tracked entity before the exchange-difference
                // result is written to it.
                TRJournalItem jiDTExchDiffDTOI = DatabaseSelector.SelectTRJournalItemByYearAndCompanyJournal(db, trYearID, cj_JN_18.CompanyJournalID);
                CompanyJournal cj_JN_19 = DatabaseSelector.SelectCompanyJournalByCompanyAndCode(db, trYear.CompanyID, "JN_19");
                TRJournalItem jiDTCRateChangeInc = DatabaseSelector.SelectTRJournalItemByYearAndCompanyJournal(db, trYearID, cj_JN_19.CompanyJournalID);

                // Each movement journal item's CompanyJournalID is looked up in this list to test
                // its code against REGEX_NEWJN.
                var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);

                // Item1 is the change flag and Item3 is the prior local currency; Item2 is not
                // used here.
                var currencyChanged = await FetchHelper.IsLocalCurrencyChange(db, trYear.CompanyID, calcHeader.TaxPeriodId, trYear.StartDate);

                var isLocalCurrencyChange = currencyChanged.Item1;

                var currLCPrior = currencyChanged.Item3;

                // These defaults are only read in the currency-change branches; otherwise er
                // handles all conversions.
                var oiERisRestricted = false;
                var oiERItem = new ERItem();
                var oiOpeningERisRestricted = false;
                var oiOpeningERItem = new ERItem();
                var oiClosingERisRestricted = false;
                var oiClosingERItem = new ERItem();

                if (isLocalCurrencyChange)
                {
                    var tps = FetchHelper.SelectTaxPeriodsByCompany(db, trYear.CompanyID);
                    // The first period ending before this year's start is taken in the order the
                    // list is returned, and the period before that supplies all three rates.
                    var lastTaxPeriod = tps.FirstOrDefault(y => y.EndDate < trYear.StartDate);
                    var taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, lastTaxPeriod); 
                    oiERItem = FetchHelper.FetchExchangeRate(db, taxPeriodPrevious.TaxPeriodID, currLCPrior.CurrencyID, currLC.CurrencyID, out oiERisRestricted);
                    oiOpeningERItem = FetchHelper.FetchExchangeRate(db, taxPeriodPrevious.TaxPeriodID, currLC.CurrencyID, currFC.CurrencyID, out oiOpeningERisRestricted);

                    // The currency returned by SelectFC at the previous period's end is the source
                    // currency for the closing-rate item.
                    CompanyCurrency lcPrior = FetchHelper.SelectFC(db, trYear.CompanyID, taxPeriodPrevious.EndDate);
                    oiClosingERItem = FetchHelper.FetchExchangeRate(db, taxPeriodPrevious.TaxPeriodID, lcPrior.CurrencyID, currFC.CurrencyID, out oiClosingERisRestricted);
                }

                var dtItemList = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
                var cgList = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
                var ciList = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

                // Opening totals include every DTC item, while the closing total below counts only
                // items with a CalculationItemID.
                decimal sumOpeningDT = 0;
                decimal sumFCOpeningDT = 0;
                foreach (var dti in dtItemList)
                {
                    sumOpeningDT += dti.OriginalOpeningDT;
                    sumFCOpeningDT += dti.OriginalFCOpeningDT;
                }
                // With one currency, the FC opening total is simply the local opening total.
                if (currLC.CurrencyID == currFC.CurrencyID)
                {
                    sumFCOpeningDT = sumOpeningDT;
                }

                decimal sumClosingDT = 0;
                foreach (var dti in dtItemList.Where(dti => dti.CalculationItemID != null))
                {
                    sumClosingDT += dti.ClosingDT;
                }

                decimal sumOpeningFCDT = 0;
                // On a currency change, local opening DT goes from the prior local currency to the
                // current one, then to foreign currency. For example, 100 at oiERItem 2 gives 200,
                // then at oiOpeningERItem 0.5 gives 100.
                if (isLocalCurrencyChange)
                {
                    sumFCOpeningDT = oiClosingERItem.AtClosingRate(sumFCOpeningDT, oiClosingERisRestricted);
                    var local = oiERItem.AtClosingRate(sumOpeningDT, oiERisRestricted);
                    sumOpeningFCDT = oiOpeningERItem.AtClosingRate(local, oiOpeningERisRestricted);
                }
                else
                {
                    // Without a currency change, the opening total is translated with er's opening
                    // rate.
                    sumOpeningFCDT = er.AtOpeningRate(sumOpeningDT, isRestricted);
                }

                decimal sumClosingFCDT = er.AtClosingRate(sumClosingDT, isRestricted);

                foreach (var cg in cgList)
                {
                    // Items are visited group by group, in Sequence order within each group.
                    foreach (var ci in ciList.FilterByGroup(cg.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        var dtItem = dtItemList.FilterByCalculationGroupAndItem(cg.CalculationGroupID, ci.CalculationItemID);

                        var fcCCAValue = 0.0m;
                        var fcCTBValue = 0.0m;
                        var fcOCAValue = 0.0m;
                        var fcOTBValue = 0.0m;

                        // DTC Item
                        if (dtItem.IsNonMonetary)
                        {
                            // Non-monetary items keep their stored FC carrying amounts when the
                            // currencies differ and are only re-translated when the currencies are
                            // the same. Monetary items always use er.
                            if (currLC.CurrencyID == currFC.CurrencyID)
                            {
                                fcCCAValue = er.AtClosingRate(dtItem.ClosingCA, isRestricted);
                                fcOCAValue = er.AtOpeningRate(dtItem.OpeningCA, isRestricted);
                            }
                            else
                            {
                                fcCCAValue = dtItem.FCClosingCA;
                                fcOCAValue = dtItem.FCOpeningCA;
                            }
                        }
                        else
                        {
                            fcCCAValue = er.AtClosingRate(dtItem.ClosingCA, isRestricted);
                            fcOCAValue = er.AtOpeningRate(dtItem.OpeningCA, isRestricted);
                        }

                        // Tax base values are always translated, whatever the item type.
                        fcCTBValue = er.AtClosingRate(dtItem.ClosingTB, isRestricted);
                        fcOTBValue = er.AtOpeningRate(dtItem.OpeningTB, isRestricted);

                        //Save DTC Item only if has been changed to decrease saving cost
                        if (trDTCItemChange(dtItem,
                                    dtItem.ClosingCA,
                                    dtItem.ClosingTB,
                                    dtItem.OpeningCA,
                                    dtItem.OpeningTB,
                                    fcCCAValue,
                                    fcCTBValue,
                                    fcOCAValue,
                                    fcOTBValue))
                        {
                            // Only when trDTCItemChange returns true is the item handed on, with a
                            // lookup of its row by TRDTCItemID and a callback that attaches it to
                            // the context.
                            InitHelper.ProxyWithCopyBack(dtItem, trDTCItem => db.TRDTCItem.FirstOrDefault(x => x.TRDTCItemID.Equals(trDTCItem.TRDTCItemID)), (trDTCItem) =>
                            {
                                db.TRDTCItem.Attach(trDTCItem);
                             });
                        }
                    }
                }

                var sumClosingCurrentFCDT = 0.0m;

                // This is the same filter as the local closing sum, so both closing totals cover
                // the same items.
                foreach (var dtItem in dtItemList.Where(dti => dti.CalculationItemID != null))
                {
                    sumClosingCurrentFCDT += dtItem.FCClosingDT;
                }

                if (currLC.CurrencyID == currFC.CurrencyID)
                {
                    sumClosingCurrentFCDT = sumClosingDT;
                }

                // Each effect is stored FC minus re-translated FC. For example, opening 110 − 100
                // = 10 and closing 130 − 120 = 10 give effectHR = 10 − 10 = 0.
                var sumEffectOpeningFCDT = sumFCOpeningDT - sumOpeningFCDT;
                var sumEffectClosingFCDT = sumClosingCurrentFCDT - sumClosingFCDT;

                decimal effectHR = sumEffectClosingFCDT - sumEffectOpeningFCDT;
                decimal movementEffectHR = effectHR;

                //Save HR only if has been changed to decrease saving cost                    
                jiDTCRateChangeInc = DatabaseSelector.TrackTRJournalItem(db, jiDTCRateChangeInc.TRJournalItemID);
                // A CreatedByUserID of 0 is treated as no stored item, and a fresh entity is
                // created in its place.
                if (jiDTCRateChangeInc.CreatedByUserID == 0)
                {
                    jiDTCRateChangeInc = db.TRJournalItem.Create();
                }
                bool save = true;
                // An all-zero result is not written when the item is already zero, which avoids a
                // write with no effect.
                if (movementEffectHR == 0 && effectHR == 0 && jiDTCRateChangeInc.IsZero())
                {
                    // There is not need to rewrite all zero movements if the journal item doesn't exist
                    save = false;
                }

                if (save)
                {
                    // The four leading arguments are null and both movement and effect slots get
                    // the same value. A log entry is made only when this call returns true.
                    if (TRJournalItemChange(jiDTCRateChangeInc,
                                            null,
                                            null,
                                            null,
                                            null,
                                            movementEffectHR,
                                            movementEffectHR,
                                            effectHR,
                                            effectHR))
                    {
                        // The log call gets the context's transaction ID, the locking user and a
                        // callback that attaches the item to the context.
                        LogLogic.LogChange(db.TransactionID, jiDTCRateChangeInc.TRJournalItemID, lockInfo.UserID, jiDTCRateChangeInc, (attachedItem) => db.TRJournalItem.Attach(attachedItem));
                    }
                }

                decimal DRValueYearToDateOI = 0.0m;

                // Journals whose code matches REGEX_NEWJN add their DRValue and all others add
                // YearToDateDRValue. The next two loops use the same rule.
                foreach (var ji in jiDTMovementsListDTOI)
                {
                    CompanyJournal cj = companyJournals.FilterItem(ji.CompanyJournalID);
                    if (REGEX_NEWJN.IsMatch(cj.Code))
                    {
                        DRValueYearToDateOI += ji.DRValue;
                    }
                    else
                    {
                        DRValueYearToDateOI += ji.YearToDateDRValue;
                    }
                }

                // Movements are translated at the average rate, taking the hyperinflation flag
                // into account.
                var jiDTCRateChangeOIInLC = er.AtAverageRate(DRValueYearToDateOI, isRestricted, isLocalCurrencyHyperInflationary);

                decimal DRValueYearToDateRateDiffOI = 0.0m;

                foreach (var ji in jiDTCRateDiffsListDTOI)
                {
                    CompanyJournal cj = companyJournals.FilterItem(ji.CompanyJournalID);
                    if (REGEX_NEWJN.IsMatch(cj.Code))
                    {
                        DRValueYearToDateRateDiffOI += ji.DRValue;
                    }
                    else
                    {
                        DRValueYearToDateRateDiffOI += ji.YearToDateDRValue;
                    }
                }

                var sumDTCRateDifOIInLC = er.AtAverageRate(DRValueYearToDateRateDiffOI, isRestricted, isLocalCurrencyHyperInflationary);

                decimal DRValueYearToDatePYAOI = 0.0m;

                foreach (var ji in jiDTPYAListDTOI)
                {
                    CompanyJournal cj = companyJournals.FilterItem(ji.CompanyJournalID);
                    if (REGEX_NEWJN.IsMatch(cj.Code))
                    {
                        DRValueYearToDatePYAOI += ji.DRValue;
                    }
                    else
                    {
                        DRValueYearToDatePYAOI += ji.YearToDateDRValue;
                    }
                }

                var jiDTCPYAOIInLC = er.AtAverageRate(DRValueYearToDatePYAOI, isRestricted, isLocalCurrencyHyperInflationary);

                // FC values are added as they are, with no rate applied, to the already translated
                // prior-year total.
                foreach (var ji in jiDTPYAinFCListDTOI)
                {
                    CompanyJournal cj = companyJournals.FilterItem(ji.CompanyJournalID);
                    if (REGEX_NEWJN.IsMatch(cj.Code))
                    {
                        jiDTCPYAOIInLC += ji.FCDRValue;
                    }
                    else
                    {
                        jiDTCPYAOIInLC += ji.FCYearToDateDRValue;
                    }
                }

                // The exchange difference is the FC change in DT not explained by translated
                // movements. For example, 120 − 100 − 15 − 2 − 1 = 2.
                decimal effectER = sumClosingFCDT - sumOpeningFCDT - jiDTCRateChangeOIInLC - sumDTCRateDifOIInLC - jiDTCPYAOIInLC;
                decimal movementEffectER = effectER;

                //Save ER only if has been changed to decrease saving cost  
                jiDTExchDiffDTOI = DatabaseSelector.TrackTRJournalItem(db, jiDTExchDiffDTOI.TRJournalItemID);
                // As for the rate-change item, a CreatedByUserID of 0 leads to a newly created
                // entity.
                if (jiDTExchDiffDTOI.CreatedByUserID == 0)
                {
                    jiDTExchDiffDTOI = db.TRJournalItem.Create();
                }
                save = true;
                // A zero result over an item that is already zero is skipped.
                if (movementEffectER == 0 && effectER == 0 && jiDTExchDiffDTOI.IsZero())
                {
                    // There is not need to rewrite all zero movements if the journal item doesn't exist
                    save = false;
                }

                if (save)
                {
                    // The call has the same shape as the rate-change write, with effectER in both
                    // the movement and effect slots.
                    if (TRJournalItemChange(jiDTExchDiffDTOI,
                                           null,
                                           null,
                                           null,
                                           null,
                                           movementEffectER,
                                           movementEffectER,
                                           effectER,
                                           effectER))
                    {
                        // Only items that TRJournalItemChange reports as changed are logged.
                        LogLogic.LogChange(db.TransactionID, jiDTExchDiffDTOI.TRJournalItemID, lockInfo.UserID, jiDTExchDiffDTOI, (attachedItem) => db.TRJournalItem.Attach(attachedItem));
                    }
                }

                // This single save persists the changed DTC items and both journal items together.
                await db.SaveChangesAsync();
            }
        }

        #endregion -- Calculations --
    }
}
