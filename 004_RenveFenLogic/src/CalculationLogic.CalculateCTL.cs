/*
 * Recalculates the local-currency (LC) and foreign-currency (FC) values of a period's CTL items,
 * then derives an FC balancing item per tax year and, in the main path, an FC figure posted to the
 * JN_17 tax journal. When the CTL header has a non-zero CreatedByUserID, each FC value is built
 * from the prior tax year's stored item plus the LC change translated at the opening or average
 * rate. The main path then adds the opening balance and journal movements to produce the JN_17
 * value, saves, and runs CalculateCBC and CalculateDisbs. Otherwise the CTLOB items are translated
 * directly at the period rates with no prior-period input. Every item update goes through
 * LogLogic.LogChange with a setter lambda, and only when the matching change check returns true.
 */
using AutoMapper;
using DevExpress.Data;
using DevExpress.Utils.DragDrop;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using LockInfo = RenveFen.Data.LockInfo;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using DevExpress.XtraEditors;
using DevExpress.Utils.Menu;
using System.Security.Cryptography;
using Newtonsoft.Json;
using EnumsNET;
using RenveFen.Logic.Calculations.Global;
using System.Data.Entity.Core.Objects;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Edits CTL or CTLOB entities inside db's transaction (db.TransactionID) on behalf of
        /// lockInfo.UserID. Only the main path calls SaveChangesAsync. An early return skips the
        /// rest of the method.
        /// </summary>
        public static async Task CalculateCTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            #region Get Funcs
            // A zero CreatedByUserID on the header selects the CTLOB branch further down.
            // Throughout this method the same test on a looked-up row is used to detect "no row
            // found".
            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);


            if (ctlHeader.CreatedByUserID != 0)
            {
                var groupsCTL = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID);

                // The company's latest calculation header. It is compared with this period below
                // to decide whether the list of tax years needs checking.
                var ctcARCalculation = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, ctlHeader.CompanyID);


                var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                // At least one entry is needed here, because the next condition reads
                // FirstOrDefault().TaxYearID directly.
                var taxYears = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctlHeader.CTLHeaderID);

                //If this calc is for a different tax year there is the chance that the list of tax years has changed
                if (ctcARCalculation.TaxPeriodId == taxPeriodID && thisTaxPeriod.TaxYearID != taxYears.FirstOrDefault().TaxYearID)
                {
                    // Runs before the items and the tax-year history are read below, so those
                    // reads see whatever this call changes in the tax-year list.
                    await CalculationLogic.CheckCTLTaxYearList(db, thisTaxPeriod.TaxPeriodID, thisTaxPeriod.TaxYearID, groupsCTL, lockInfo);
                }

                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                var itemsCTL = DatabaseSelector.TrackCTLItems(db, ctlHeader.CTLHeaderID);

                var ctcCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                // Total of the CTC_N group in this period's calculation. Negated, it becomes the
                // current-year LC value of CTL_B.
                var ctcARCISIITotal = DatabaseSelector.SelectCTCItemGroupTotal(db, ctcCalculation.Id, "CTC_N");

                var companyJournal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, ctcCalculation.Id);
                var taxJournalItems = DatabaseSelector.SelectTaxJournalItems(db, companyJournal.TaxJournalHeaderID);
                var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, ctlHeader.CompanyID);
                var lastTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
                // Stays a fresh item unless the previous period falls in the same tax year. The
                // JN_17 movement at the end subtracts this item's FCDRValue.
                TaxJournalItem itlJN17 = new TaxJournalItem();

                var cjJN17 = companyJournals.FilterItem("JN_17");

                // Only within one tax year is last period's JN_17 posting the base for this
                // period's movement. A new tax year keeps the fresh item.
                if (thisTaxPeriod.TaxYearID == lastTaxPeriod.TaxYearID)
                {
                    var lastCTCARCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);
                    var lastCompanyJournal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, lastCTCARCalculation.Id);
                    var lastTaxJournalItems = DatabaseSelector.SelectTaxJournalItems(db, lastCompanyJournal.TaxJournalHeaderID);

                    itlJN17 = lastTaxJournalItems.FilterByHeaderAndCompanyJournal(lastCompanyJournal.TaxJournalHeaderID, cjJN17.CompanyJournalID);
                }

                var lc = FetchHelper.SelectLC(db, ctlHeader.CompanyID, thisTaxPeriod.EndDate);
                var fc = FetchHelper.SelectFC(db, ctlHeader.CompanyID, thisTaxPeriod.EndDate);
                // Rate set for this period between the company's LC and FC currencies. It provides
                // the opening, average and closing translations used below.
                var ratesLCFC = await GlobalLogic.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, lc.CurrencyID, fc.CurrencyID);

                var itemsA = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID);

                var lastCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);

                var lastItemsCTL = DatabaseSelector.SelectCTLItems(db, lastCTLHeader.CTLHeaderID);
                

                var prevTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, thisTaxPeriod.TaxYearID);
                // Falls back to an empty TaxPeriod if the previous tax year has no last period, so
                // the header lookup below still receives an ID instead of a null object.
                var priorTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, prevTaxYear.TaxYearID) ?? new TaxPeriod();
                var priorCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, priorTaxPeriod.TaxPeriodID);

                // Items and groups of the prior tax year's final CTL header. Every "last" value in
                // the loop is read from these.
                var lastTaxYearItems = DatabaseSelector.SelectCTLItems(db, priorCTLHeader.CTLHeaderID);
                var groupsCTLLast = FetchHelper.SelectCalculationGroupsCTLByHeader(db, priorCTLHeader.CTLHeaderID);

                var currencyChangeResult = await FetchHelper.IsLocalCurrencyChange(db, ctlHeader.CompanyID, thisTaxPeriod.TaxPeriodID, null);

                // Only currencyChange is used below. When it is true, prior LC values are rescaled
                // by lc.SpotRate before they are compared with current ones.
                var (currencyChange, FCLocalCurrency, LCLocalCurrency) = currencyChangeResult;


                var taxYearList = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctlHeader.CTLHeaderID);
                // The last entry of the history list. In CTL_A only items of this tax year add to
                // lcCTLTotal and totalFC.
                var firstTaxYear = taxYearList.LastOrDefault();
                var taxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);
                var priorYear = taxYear.Description;

                // Per tax year LC and FC sums that later balance the CTL_I items. Add throws if
                // taxYearList repeats a TaxYearID.
                var yearTypeTotal = new Dictionary<int, decimal>();
                var yearFCTypeTotal = new Dictionary<int, decimal>();

                // Every history year starts at zero. The += updates below use the indexer, which
                // throws if an item's TaxYearID is not one of these keys.
                foreach (var tyl in taxYearList)
                {
                    yearTypeTotal.Add(tyl.TaxYearID, 0);
                    yearFCTypeTotal.Add(tyl.TaxYearID, 0);
                }

                // fcGLJournal first collects the current-year CTL_B FC values and then the
                // translated journals. lcCTLTotal is translated at closing rate at the end.
                decimal fcGLJournal = 0;
                decimal lcCTLTotal = 0;
                decimal totalFC = 0;

                //Calculate
                foreach (var groupCTL in groupsCTL)
                {
                    // Groups without calculation items of their own are processed per tax-year
                    // history entry by group code. Groups with items are processed per item and
                    // per year, in Sequence order.
                    var itemCTLsPerG = itemsA.FilterByGroup(groupCTL.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    if (!itemCTLsPerG.Any())
                    {
                        // CTL_C and CTL_I are skipped on this path. CTL_I is balanced after the
                        // loop from the per-year totals.
                        if (groupCTL.GroupCode != "CTL_C" && groupCTL.GroupCode != "CTL_I")
                        {
                            foreach (var itemCTL in itemsCTL.FilterHistoryByGroup(taxYearList, groupCTL.CalculationGroupID))
                            {
                                var lcValue = 0m;
                                var fcValue = 0m;

                                if (groupCTL.GroupCode == "CTL_A")
                                {
                                    // Prior-year value of the same group, tax year and calculation
                                    // item.
                                    var valueLastItem = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(groupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);
                                    var lcLastUpliftValue = valueLastItem.Value;
                                    var fcLastUpliftValue = valueLastItem.FCValue;
                                    // No matching row under the current group ID, so the group is
                                    // mapped by its code to the prior header's group and the
                                    // lookup is retried.
                                    if (valueLastItem.CreatedByUserID == 0)
                                    {
                                        var lastGroupCTL = groupsCTLLast.FilterByCode(groupCTL.GroupCode);
                                        var valueLast = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(lastGroupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);

                                        lcLastUpliftValue = valueLast.Value;
                                        fcLastUpliftValue = valueLast.FCValue;
                                    }

                                    if (currencyChange)
                                    {
                                        var value = lcLastUpliftValue;
                                        // Example: a prior LC of 1,000 with a SpotRate of 0.5
                                        // becomes 500, and that value is compared with the current
                                        // LC value.
                                        lcLastUpliftValue = (value * (decimal)lc.SpotRate);
                                    }

                                    lcValue = itemCTL.Value;
                                    var uplift = lcValue - lcLastUpliftValue;
                                    var lcLastUpliftValueOpening = ratesLCFC.AtOpeningRate(uplift);
                                    // FC = prior FC + LC uplift at opening rate. Example: current
                                    // 1,200, prior 1,000, prior FC 800; if the opening rate turns
                                    // 200 into 160, FC is 960.
                                    fcValue = (fcLastUpliftValue + lcLastUpliftValueOpening);

                                    // LogChange gets the tracked item and a lambda that sets both
                                    // values. It runs only when itlItemChange returns true for the
                                    // new pair.
                                    if (itlItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, itemCTL.CTLItemID, lockInfo.UserID, itemCTL, ctlItem =>
                                        {
                                            ctlItem.Value = lcValue;
                                            ctlItem.FCValue = fcValue;
                                        });
                                    }

                                    // CTL_A values count toward the overall totals only for
                                    // firstTaxYear, though every year still feeds yearTypeTotal
                                    // below.
                                    if (itemCTL.TaxYearID == firstTaxYear.TaxYearID)
                                    {
                                        lcCTLTotal += lcValue;
                                        totalFC += fcValue;
                                    }
                                }
                                else if (groupCTL.GroupCode == "CTL_B")
                                {
                                    // CTL_B is matched by group and tax year only, without the
                                    // calculation item ID.
                                    var valueLastItem = lastTaxYearItems.FilterByGroupAndTaxYear(groupCTL.CalculationGroupID, itemCTL.TaxYearID);
                                    var lcLastValue = valueLastItem.Value;
                                    var fcLastValue = valueLastItem.FCValue;

                                    if (valueLastItem.CreatedByUserID == 0)
                                    {
                                        var lastGroupCTL = groupsCTLLast.FilterByCode(groupCTL.GroupCode);
                                        var valueLast = lastTaxYearItems.FilterByGroupAndTaxYear(lastGroupCTL.CalculationGroupID, itemCTL.TaxYearID);

                                        lcLastValue = valueLast.Value;
                                        fcLastValue = valueLast.FCValue;
                                    }

                                    if (currencyChange)
                                    {
                                        var value = lcLastValue;
                                        lcLastValue = (value * (decimal)lc.SpotRate);
                                    }

                                    lcValue = itemCTL.Value;
                                    // For the current tax year this difference is discarded. The
                                    // movement and the LC value both become minus the CTC_N total;
                                    // for example, a total of 500 gives an LC value of -500.
                                    var movement = itemCTL.Value - lcLastValue;
                                    if(itemCTL.TaxYearID == taxYear.TaxYearID)
                                    {
                                        movement = ctcARCISIITotal.CalculationValue * -1;
                                        lcValue = movement;
                                    }

                                    var lcLastValueAvg = ratesLCFC.AtAverageRate(movement);

                                    // The current year's FC is only its average-rate movement.
                                    // Earlier years add the average-rate movement to the prior FC
                                    // value.
                                    if (itemCTL.TaxYearID == taxYear.TaxYearID)
                                    {
                                        fcValue = lcLastValueAvg;
                                    }
                                    else
                                    {
                                        fcValue = (fcLastValue + lcLastValueAvg);
                                    }

                                    if (itlItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, itemCTL.CTLItemID, lockInfo.UserID, itemCTL, ctlItem =>
                                        {
                                            ctlItem.Value = lcValue;
                                            ctlItem.FCValue = fcValue;
                                        });
                                    }

                                    lcCTLTotal += lcValue;
                                    totalFC += fcValue;

                                    // Only the current tax year's CTL_B FC feeds the JN_17
                                    // calculation, before the journal components are added.
                                    if (itemCTL.TaxYearID == taxYear.TaxYearID)
                                    {
                                        fcGLJournal += fcValue;
                                    }
                                }
                                else
                                {
                                    // Every other group code follows the same pattern as CTL_A,
                                    // except that the uplift is translated at the average rate and
                                    // all tax years count toward the totals.
                                    var valueLastItem = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(groupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);
                                    var lcLastUpliftValue = valueLastItem.Value;
                                    var fcLastUpliftValue = valueLastItem.FCValue;
                                    if (valueLastItem.CreatedByUserID == 0)
                                    {
                                        var lastGroupCTL = groupsCTLLast.FilterByCode(groupCTL.GroupCode);
                                        var valueLast = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(lastGroupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);

                                        lcLastUpliftValue = valueLast.Value;
                                        fcLastUpliftValue = valueLast.FCValue;
                                    }

                                    if (currencyChange)
                                    {
                                        var value = lcLastUpliftValue;
                                        lcLastUpliftValue = (value * (decimal)lc.SpotRate);
                                    }

                                    lcValue = itemCTL.Value;
                                    var uplift = lcValue - lcLastUpliftValue;
                                    var lcLastUpliftRateAvg = ratesLCFC.AtAverageRate(uplift);
                                    fcValue = (fcLastUpliftValue + lcLastUpliftRateAvg);
                                    if (itlItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, itemCTL.CTLItemID, lockInfo.UserID, itemCTL, ctlItem =>
                                        {
                                            ctlItem.Value = lcValue;
                                            ctlItem.FCValue = fcValue;
                                        });
                                    }

                                    lcCTLTotal += lcValue;
                                    totalFC += fcValue;
                                }

                                // These per-year sums include all groups processed here and are
                                // the input for the CTL_I balancing step.
                                yearTypeTotal[itemCTL.TaxYearID] += lcValue;
                                yearFCTypeTotal[itemCTL.TaxYearID] += fcValue;
                            }
                        }
                    }
                    else
                    {
                        foreach (var itemCTLPerG in itemCTLsPerG)
                        {
                            // Groups with calculation items take every tax-year history entry of
                            // each item.
                            foreach (var itemCTL in itemsCTL.FilterHistoryByGroupAndItem(taxYearList, groupCTL.CalculationGroupID, itemCTLPerG.CalculationItemID))
                            {
                                // Same prior-year lookup and group-code fallback as the item-less
                                // groups.
                                var valueLastItem = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(groupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);
                                var lcLastUpliftValue = valueLastItem.Value;
                                var fcLastUpliftValue = valueLastItem.FCValue;
                                if (valueLastItem.CreatedByUserID == 0)
                                {
                                    var lastGroupCTL = groupsCTLLast.FilterByCode(groupCTL.GroupCode);
                                    var valueLast = lastTaxYearItems.FilterByGroupTaxYearAndCalculationItem(lastGroupCTL.CalculationGroupID, itemCTL.TaxYearID, itemCTL.CalculationItemID);

                                    lcLastUpliftValue = valueLast.Value;
                                    fcLastUpliftValue = valueLast.FCValue;
                                }

                                if (currencyChange)
                                {
                                    var value = lcLastUpliftValue;
                                    lcLastUpliftValue = (value * (decimal)lc.SpotRate);
                                }

                                var lcValue = itemCTL.Value;
                                var uplift = lcValue - lcLastUpliftValue;
                                var lcLastUpliftRateAvg = ratesLCFC.AtAverageRate(uplift);
                                // FC = prior FC + LC uplift at average rate, as for the other
                                // group codes on the item-less path.
                                var fcValue = (fcLastUpliftValue + lcLastUpliftRateAvg);
                                if (itlItemChange(itemCTL, lcValue, fcValue))
                                {
                                    LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, itemCTL.CTLItemID, lockInfo.UserID, itemCTL, ctlItem =>
                                    {
                                        ctlItem.Value = lcValue;
                                        ctlItem.FCValue = fcValue;
                                    });
                                }

                                lcCTLTotal += lcValue;
                                totalFC += fcValue;

                                yearTypeTotal[itemCTL.TaxYearID] += lcValue;
                                yearFCTypeTotal[itemCTL.TaxYearID] += fcValue;
                            }
                        }
                    }
                }

                //Calculation Item I
                var calcGroupI = groupsCTL.FilterByCode("CTL_I");
                // CTL_I rows for the history years of this header. Each receives the FC balancing
                // figure for its tax year.
                var ctlItemsHist = FetchHelper.SelectCTLItemsHistoryByCTLHeaderAndGroup(db, ctlHeader.CTLHeaderID, calcGroupI.CalculationGroupID);

                foreach (var itlItem in ctlItemsHist)
                {
                    var lcValue = itlItem.Value;
                    // FC balancing figure = the year's LC total at closing rate minus the FC
                    // already assigned that year. Example: LC 1,000 closes at 900 and FC so far is
                    // 870, giving 30.
                    var fcGL = ratesLCFC.AtClosingRate(yearTypeTotal[itlItem.TaxYearID]) - yearFCTypeTotal[itlItem.TaxYearID];

                    if (itlItemChange(itlItem, lcValue, fcGL))
                    {
                        //Update Record
                        var record = db.CTLItem.FirstOrDefault(z => z.CTLItemID == itlItem.CTLItemID);

                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, itlItem.CTLItemID, lockInfo.UserID, record, ctlItem =>
                        {
                            ctlItem.Value = lcValue;
                            ctlItem.FCValue = fcGL;
                        });

                    }

                    // CTL_I LC and FC values join the overall totals, so lcCTLTotal covers all
                    // processed groups before the closing-rate translation.
                    lcCTLTotal += lcValue;
                    totalFC += fcGL;
                }

                #endregion

                #region GL & Journal
                //Journal Movements

                decimal? openingBalanceLC = await FetchHelper.SelectCTLOpeningBalance(db, ctlHeader.CTLHeaderID);

                // With no opening balance the method returns at once. Nothing is saved here, and
                // neither the JN_17 posting, the dependent calculations nor CheckValueChange run.
                if (!openingBalanceLC.HasValue)
                {
                    return;
                }

                var openingBalanceLCValue = openingBalanceLC.Value;
                // The opening LC balance is translated at the opening rate. The journal movements
                // below use the average rate.
                var openingBalanceFC = ratesLCFC.AtOpeningRate(openingBalanceLCValue);

                fcGLJournal += openingBalanceFC;

                //JN_05
                var jn05Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_05")).Sum(itla => itla.YearToDateDRValue);
                // Sum of year-to-date debit values of JN_05 journal items in this period's
                // journal, translated once.
                var jn05FCsum = ratesLCFC.AtAverageRate(jn05Sum);
                fcGLJournal += jn05FCsum;

                //JN_09 & JN_10
                var jn09Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_09"));
                var jn10Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_10"));
                // JN_09 and JN_10 LC sums are added together before a single average-rate
                // translation.
                var jn0910Sum = jn09Sum.Sum(itlr => itlr.YearToDateDRValue);
                jn0910Sum += jn10Sum.Sum(itlp => itlp.YearToDateDRValue);
                var jn0910FCSum = ratesLCFC.AtAverageRate(jn0910Sum);
                fcGLJournal += jn0910FCSum;

                //JN_06, JN_07 & JN_08
                var jn06Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_06"));
                var jn07Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_07"));
                var jn08Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_08"));
                // JN_06, JN_07 and JN_08 are likewise summed in LC first and translated once.
                var jn060708Sum = jn06Sum.Sum(itlp => itlp.YearToDateDRValue);
                jn060708Sum += jn07Sum.Sum(itlip => itlip.YearToDateDRValue);
                jn060708Sum += jn08Sum.Sum(itlio => itlio.YearToDateDRValue);
                var jn060708FCSum = ratesLCFC.AtAverageRate(jn060708Sum);
                fcGLJournal += jn060708FCSum;

                //JN_13
                var jn13Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_13")).Sum(itlp => itlp.YearToDateDRValue);
                var jn13FCSum = ratesLCFC.AtAverageRate(jn13Sum);
                fcGLJournal += jn13FCSum;

                //JN_14
                var jn14Sum = taxJournalItems.FilterByCompanyJournals(companyJournals.FilterByType("JN_14")).Sum(itlp => itlp.YearToDateDRValue);
                var jn14FCSum = ratesLCFC.AtAverageRate(jn14Sum);
                fcGLJournal += jn14FCSum;

                // The JN_17 figure is the closing-rate value of the whole LC total minus every FC
                // component gathered above. Example: closing 5,000 minus components of 4,700 gives
                // 300.
                fcGLJournal = ratesLCFC.AtClosingRate(lcCTLTotal) - fcGLJournal;
                // Period movement: this year-to-date figure less last period's JN_17 FCDRValue.
                // Example: 300 - 120 = 180; in a new tax year the fresh item from the start is
                // used instead.
                decimal fcGLMovement = fcGLJournal - itlJN17.FCDRValue;

                var itlCompanyJournal = taxJournalItems.FilterByHeaderAndCompanyJournal(companyJournal.TaxJournalHeaderID,
                    cjJN17.CompanyJournalID);

                // Fetches the JN_17 item of the current journal header as a tracked entity.
                var itlTaxJournal = DatabaseSelector.TrackTaxJournalItem(db, itlCompanyJournal.TaxJournalItemID);

                // No existing row, so a new entity instance is created through the TaxJournalItem
                // set.
                if (itlTaxJournal.CreatedByUserID == 0)
                {
                    itlTaxJournal = db.TaxJournalItem.Create();
                }

                var SaveItlTaxJournal = true;
                // Nothing is written when both figures are zero and the item already reads as
                // zero. A non-zero item is still written, which resets it to zero.
                if(fcGLMovement == 0 && fcGLJournal == 0)
                {
                    if(itlTaxJournal.IsZero())
                        SaveItlTaxJournal = false;
                }

                if(SaveItlTaxJournal) { 
                    // The same JournalItemChange call is used twice: first as the test on the
                    // current item, then inside the LogChange lambda on the item being changed.
                    if (JournalItemChange(itlTaxJournal, null, null, null, null, fcGLMovement, fcGLMovement, fcGLJournal, fcGLJournal))
                    {
                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.TaxJournalItem>(db.TransactionID, itlTaxJournal.TaxJournalItemID, lockInfo.UserID, itlTaxJournal,
                            journalItem => JournalItemChange(journalItem, null, null, null, null, fcGLMovement, fcGLMovement, fcGLJournal, fcGLJournal));
                    }        
                }

                // Saves before the CBC and Disbs calculations run on the same context, so they
                // start after this period's CTL and JN_17 changes are persisted.
                await db.SaveChangesAsync();

                //Calculate Current Tax Liability CBC
                var cbcHeader = DatabaseSelector.SelectCBCByTaxPeriod(db, taxPeriodID);
                // The CBC header for this tax period is recalculated next, followed by the Disbs
                // calculation for the same period.
                await CalculationLogic.CalculateCBC(db, cbcHeader.CBCID, lockInfo);

                //Calculate Witholding Tax Q CBC
                await CalculationLogic.CalculateDisbs(db, taxPeriodID, lockInfo);

                #endregion
            }
            else //No Changes Made Copy Last Calc
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

                #region Return Funcs
                // This path works on the company's CTLOB header and items instead of the CTL
                // header used above.
                var ctcCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, ctcCalculation.CompanyId);
                var ctlobItems = DatabaseSelector.TrackCTLOBItems(db, ctlobHeader.CTLOBHeaderID);

                // Groups come from the company's template named "Current Tax Liability", while the
                // items come from the CTLOB header.
                var calcTemplateCTL = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, ctcCalculation.CompanyId, "Current Tax Liability");
                var groupsCTL = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calcTemplateCTL.CalculationTemplateID);
                var itemsCTL = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, ctlobHeader.CTLOBHeaderID);

                var ctcARCISIITotal = DatabaseSelector.SelectCTCItemGroupTotal(db, ctcCalculation.Id, "CTC_N");

                var lc = FetchHelper.SelectLC(db, ctcCalculation.CompanyId, thisTaxPeriod.EndDate);
                var fc = FetchHelper.SelectFC(db, ctcCalculation.CompanyId, thisTaxPeriod.EndDate);
                var ratesLCFC = await GlobalLogic.FetchExchangeRate(db, taxPeriodID, lc.CurrencyID, fc.CurrencyID);

                // Per tax-year totals are keyed by the CTLOB history years. As above, the +=
                // updates throw for an item year missing from this list.
                var taxYearList = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, ctlobHeader.CTLOBHeaderID);
                var taxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

                var yearTypeTotal = new Dictionary<int, decimal>();
                var yearFCTypeTotal = new Dictionary<int, decimal>();

                foreach (var tyl in taxYearList)
                {
                    yearTypeTotal.Add(tyl.TaxYearID, 0);
                    yearFCTypeTotal.Add(tyl.TaxYearID, 0);
                }

                //Calculate
                foreach (var groupCTL in groupsCTL)
                {
                    var itemCTLsPerG = itemsCTL.FilterByGroup(groupCTL.CalculationGroupID).OrderBy(ci => ci.Sequence);
                    // The same structure as the main path: groups without items go through their
                    // history entries by code, and CTL_C and CTL_I are skipped.
                    if (!itemCTLsPerG.Any())
                    {
                        if (groupCTL.GroupCode != "CTL_C" && groupCTL.GroupCode != "CTL_I")
                        {
                            foreach (var itemCTL in ctlobItems.FilterHistoryByGroup(taxYearList, groupCTL.CalculationGroupID))
                            {
                                var lcValue = 0m;
                                var fcValue = 0m;

                                if (groupCTL.GroupCode == "CTL_A")
                                {
                                    lcValue = itemCTL.Value;
                                    // No prior-year base is used here. CTL_A is the straight
                                    // opening-rate translation of its LC value.
                                    fcValue = ratesLCFC.AtOpeningRate(lcValue);

                                    if (itlobItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLOBItem>(db.TransactionID, itemCTL.CTLOBItemID, lockInfo.UserID, itemCTL, ctlobItem =>
                                        {
                                            ctlobItem.Value = lcValue;
                                            ctlobItem.FCValue = fcValue;
                                        });
                                    }

                                }
                                else if (groupCTL.GroupCode == "CTL_B")
                                {
                                    lcValue = itemCTL.Value;
                                    if (itemCTL.TaxYearID == taxYear.TaxYearID)
                                    {
                                        // The current tax year's CTL_B value is replaced by minus
                                        // the CTC_N total, as in the main path.
                                        lcValue = ctcARCISIITotal.CalculationValue * -1;
                                    }

                                    // FC is the average-rate translation of the whole LC value
                                    // rather than of a movement.
                                    fcValue = ratesLCFC.AtAverageRate(lcValue);

                                    if (itlobItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLOBItem>(db.TransactionID, itemCTL.CTLOBItemID, lockInfo.UserID, itemCTL, ctlobItem =>
                                        {
                                            ctlobItem.Value = lcValue;
                                            ctlobItem.FCValue = fcValue;
                                        });
                                    }

                                }
                                else
                                {
                                    lcValue = itemCTL.Value;
                                    // Every other group code is also translated at the average
                                    // rate.
                                    fcValue = ratesLCFC.AtAverageRate(lcValue);

                                    if (itlobItemChange(itemCTL, lcValue, fcValue))
                                    {
                                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLOBItem>(db.TransactionID, itemCTL.CTLOBItemID, lockInfo.UserID, itemCTL, ctlobItem =>
                                        {
                                            ctlobItem.Value = lcValue;
                                            ctlobItem.FCValue = fcValue;
                                        });
                                    }

                                }

                                // Only the per-year sums are kept on this path. There is no
                                // overall total and no journal figure.
                                yearTypeTotal[itemCTL.TaxYearID] += lcValue;
                                yearFCTypeTotal[itemCTL.TaxYearID] += fcValue;
                            }
                        }
                    }
                    else
                    {
                        foreach (var itemCTL in itemCTLsPerG)
                        {
                            foreach (var itemCHItrl in ctlobItems.FilterHistoryByGroupAndItem(taxYearList, groupCTL.CalculationGroupID, itemCTL.CalculationItemID))
                            {
                                var lcValue = itemCHItrl.Value;
                                // Items of groups that have calculation items are each translated
                                // at the average rate for every history year.
                                var fcValue = ratesLCFC.AtAverageRate(lcValue);

                                if (itlobItemChange(itemCHItrl, lcValue, fcValue))
                                {
                                    LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLOBItem>(db.TransactionID, itemCHItrl.CTLOBItemID, lockInfo.UserID, itemCHItrl, ctlobItem =>
                                    {
                                        ctlobItem.Value = lcValue;
                                        ctlobItem.FCValue = fcValue;
                                    });
                                }

                                yearTypeTotal[itemCHItrl.TaxYearID] += lcValue;
                                yearFCTypeTotal[itemCHItrl.TaxYearID] += fcValue;
                            }
                        }
                    }
                }

                var groupCI = groupsCTL.FilterByCode("CTL_I");
                // CTL_I rows are taken from the tracked CTLOB items instead of a separate history
                // query.
                var ctlItemsHist = ctlobItems.FilterHistoryByGroup(taxYearList, groupCI.CalculationGroupID);

                foreach (var itemsCHItr1 in ctlItemsHist)
                {
                    var lcValue = itemsCHItr1.Value;
                    // Same balancing rule as the main path: the closing-rate value of the year's
                    // LC total minus the year's FC total.
                    var fcGL = ratesLCFC.AtClosingRate(yearTypeTotal[itemsCHItr1.TaxYearID]) - yearFCTypeTotal[itemsCHItr1.TaxYearID];

                    if (itlobItemChange(itemsCHItr1, lcValue, fcGL))
                    {
                        LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLOBItem>(db.TransactionID, itemsCHItr1.CTLOBItemID, lockInfo.UserID, itemsCHItr1, ctlobItem =>
                        {
                            ctlobItem.Value = lcValue;
                            ctlobItem.FCValue = fcGL;
                        });
                    }

                }

                #endregion
            }
            // Reached by both branches, but not after the early return for a missing opening
            // balance.
            await CommentsLogic.CheckValueChange(db, taxPeriodID, "CTL");
        }
    }
}
