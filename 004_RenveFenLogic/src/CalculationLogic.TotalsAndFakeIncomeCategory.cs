using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Accrual;
using RenveFen.Utilities;
using Calculation = RenveFen.Logic.Calculations.Accrual.Calculation;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    // Maths:  Values are to be held in localcurrency by default
    // If a deferred item is in foreign currency it should have a tax base amount that is only for presentation.

    public static partial class CalculationLogic
    {
        #region DTC

        /// <summary>
        /// Amounts and balances accumulate, but each rate field is overwritten, so the total ends
        /// up holding the rates of the last item summed.
        /// </summary>
        private static void SumDTCGrandTotal(DTCItemTotals itemTotal, DTCItemTotals item)
        {
            itemTotal.ClosingCA += item.ClosingCA;
            itemTotal.ClosingRate = item.ClosingRate;
            itemTotal.ClosingTB += item.ClosingTB;

            itemTotal.FCClosingCA += item.FCClosingCA;
            itemTotal.FCClosingTB += item.FCClosingTB;
            itemTotal.FCOpeningCA += item.FCOpeningCA;
            itemTotal.FCOpeningTB += item.FCOpeningTB;

            itemTotal.OpeningCA += item.OpeningCA;
            itemTotal.OpeningTB += item.OpeningTB;
            itemTotal.OpeningRate = item.OpeningRate;
            itemTotal.OriginalClosingCA += item.OriginalClosingCA;
            itemTotal.OriginalClosingTB += item.OriginalClosingTB;
            itemTotal.OriginalClosingRate = item.OriginalClosingRate;
            itemTotal.OriginalOpeningCA += item.OriginalOpeningCA;
            itemTotal.OriginalOpeningTB += item.OriginalOpeningTB;
            itemTotal.OriginalOpeningRate = item.OriginalOpeningRate;

            itemTotal.ClosingTD += item.ClosingTD;
            itemTotal.ClosingDT += item.ClosingDT;
            itemTotal.OpeningDT += item.OpeningDT;
            itemTotal.OpeningTD += item.OpeningTD;
            itemTotal.MovementCTC += item.MovementCTC;
            itemTotal.MovementTD += item.MovementTD;
            itemTotal.CalculatedOB += item.CalculatedOB;
        }

#if OTHER_VERSION // CalculateDTC: the copy built is CalculationLogic.CalculateDTC.cs (calc2); this one calls CalculateDTC_Rework below, written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext)
        /// <summary>
        /// Entry point that just awaits the reworked calculation, so callers see its exceptions
        /// unchanged.
        /// </summary>
        public static async Task CalculateDTC(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            Task task;

            task = CalculateDTC_Rework(db, calcHeaderID, lockInfo);

            await task;
        }
#endif

#if NOT_YET_COMPILING // CalculateDTC_Rework: written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext)
        /// <summary>
        /// Loads the header, period, currencies and items once, runs the calculation, then undoes
        /// any placeholder income category.
        /// </summary>
        public static async Task CalculateDTC_Rework(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            // This does the initial pull for rates and tax periods
            var calculationHeader = await db.GetCalcHeader(calcHeaderId);
            var taxPeriod = await db.GetTaxPeriodEntity(calculationHeader.TaxPeriodId);

            var lcc = await db.GetCompanyCurrency(calculationHeader.TaxPeriod.PresentationCurrenyId);

            // With no foreign currency on the header, currency id 0 is requested.
            var fcc = await db.GetCompanyCurrency(calculationHeader.ForeignCurrencyId ?? 0);

            // This is a method to get all the companies income categories and if none it will add a generic dummy
            var companyIncomeCategories = await db.GetCompanyIncomeCategoriesEntitiesWithFake(calculationHeader.CompanyId).ToListAsync();

            // The ctc items - this just grab all the items
            var ctcItems = await db.GetCTCItems(calcHeaderId);

            // This sets the first item to placeholder if none is present
            SetupFakeIncomeCategoryIfRequired(companyIncomeCategories, ctcItems);

            // NOTE: this allows us to not refetch CTCItems and TaxPeriods
            await CalculateDTC_Rework(db, calcHeaderId, lockInfo, calculationHeader, taxPeriod, lcc, fcc, ctcItems);

            // Must run after the calculation so items assigned the placeholder category go back to
            // having none before anything later reads them.
            CleanupFakeIncomeCategory(companyIncomeCategories, ctcItems);
        }
#endif

#if NOT_YET_COMPILING // CalculateDTC_Rework: written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext); other copy: CalculationLogic.CalculateDTCRework.cs
        /// <summary>
        /// The caller supplies the already loaded header, period, currencies and items, so they are
        /// not fetched again here.
        /// </summary>
        public static async Task CalculateDTC_Rework(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo, CalcHeader calculationHeader, TaxPeriod taxPeriod, CompanyCurrency lcc, CompanyCurrency fcc, List<CTCItem> ctcCalculationItems)
        {
            // This wierdness allows us to reuse the CalculationHeader within the calculations without it begin multithreaded issues
            var calcHeaders = new[]
            {
                calculationHeader,
                new CalcHeader
                {
                    TaxPeriodId = calculationHeader.TaxPeriodId,
                    ClosingRate = calculationHeader.ClosingRate,
                    OpeningRate = calculationHeader.OpeningRate,
                    WorkUp = true
                }
            };

            // The work-up closing rate comes from the header's own period month and year for the
            // local to foreign currency pair.
            var workUpClosingExchangeRate = new ExchangeRate(await db.GetMonthlyRate(calculationHeader.TaxPeriod.CalendarYear, calculationHeader.TaxPeriod.CalendarMonth,
                lcc.CurrencyID, fcc.CurrencyID));

            // Below makes the deferred tax balances
            var deferredTaxReport = new CalculateDeferredTax(db, calcHeaders, ctcCalculationItems, lockInfo, taxPeriod.CalendarMonth, taxPeriod.CalendarYear, workUpClosingExchangeRate, lcc.CurrencyID).Calculate();

            // This takes the CTC items and start to roll the balances through
            var ctcHeaderItem = ctcCalculationItems.SingleOrDefault(x => !x.CompanyIncomeCategoryID.HasValue);
            if (ctcHeaderItem == null)
            {
                var storedHeaderItem = await db.GetCTCHeaderItem(calcHeaderId);
                ctcHeaderItem = ctcCalculationItems.Single(x => x.CTCItemID == storedHeaderItem.CTCItemID);
            }
            // Movement data is loaded only when this returns true; otherwise an empty list is
            // used, so the movement sums below come to zero.
            var ctcMovementCalculationType = await db.GetCTCMovementCalculationTypePossible(ctcHeaderItem);
            var ctcMovement = ctcMovementCalculationType ? await db.GetCTCMovements(calcHeaderId) : new List<CTCMovement>();

            // This which relates to CTC deferred tax treatment relates to income categories and a tax rate
            var calculationItemList = from companyIncomeCategory in db.GetCompanyIncomeCategoriesEntities(calculationHeader.CompanyId)
                                      join rate in db.GetAllRateTypeValues(taxPeriod) on companyIncomeCategory.ApplicableRateID equals rate.RateTypeID
                                      join ctc in ctcCalculationItems on companyIncomeCategory.CompanyIncomeCategoryID equals ctc.CompanyIncomeCategoryID
                                      select new
                                      {
                                           Category = companyIncomeCategory,
                                           RateValue = rate.Value,
                                           RateDescription = rate.Description,
                                           CTCReport = ctc
                                      };

            // The closing rate is taken from the tax period's month and year, which can differ
            // from the work-up rate above.
            var exchangeRateClosing = new ExchangeRate(await db.GetMonthlyRate(taxPeriod.CalendarYear, taxPeriod.CalendarMonth, lcc.CurrencyID, fcc.CurrencyID));

            // The previous context carries the movements and the company's last header before this
            // period's month and year, for carrying foreign currency values forward.
            var previousContext = new CalculationLogicPreviousContext(ctcMovement, await db.GetCalcHeaderForCompanyBeforeYearMonth(calculationHeader.CompanyId, taxPeriod.CalendarMonth, taxPeriod.CalendarYear));

            // This is a lazy projection, so every enumeration builds new CalculationData objects
            // over the same CTC items.
            var ctcReportItems = ctcCalculationItems.Select(
                r => new CalculationData
                {
                    CTCItem = r
                });

            // A non-zero header value takes the normal path; a zero value takes the special path,
            // which negates or re-signs item values instead of summing them.
            if (ctcHeaderItem.CalculationValue != 0)
            {
                await CalculateNormalCTC(db, calcHeaderId, lockInfo);
            }
            else
            {
                await CalculateSpecialCTC(db, calcHeaderId, lockInfo);
            }

            // Make so the DTC method the normal / calc
            // This is the place where the accrual for income category and is taken and added to the list
            var incomeCategoryCalculationItems = calculationItemList.Select(r => CreateIncomeCategoryCalculationItem(r.Category, r.CTCReport.CalculatedAccrual, r.RateValue, r.RateDescription));

            // CTC items go in first and income category items after them. The loops and saves
            // below run in that order.
            var calculationItemsForDTC = new List<CalculationData>();

            // Mixed DTC and CTC Reports Calculations
            // This adds a copy of the current deferred income ( accrual ) to the CTC Items
            calculationItemsForDTC.AddRange(ctcCalculationItems.Select(
                r => new CalculationData
                {
                    CTCItem = r,
                    DTCIncomeCategory = r.CompanyIncomeCategoryID.HasValue ? null : calculationItemsForDTC.Select(x => x.DTCIncomeCategory).FirstOrDefault(x => x != null),
                    DTCBalance = deferredTaxReport.GetOpeningBalance(r),
                    DTCItem = deferredTaxReport.GetOpeningDTC(r)
                }));

            // Income category items are added after the CTC items. Each enumeration reruns the
            // query, the join and the rate lookup.
            calculationItemsForDTC.AddRange(incomeCategoryCalculationItems);

            // All opening totals must be set before any closing totals are worked out in the next
            // loop.
            foreach (var calculationItemForDtc in calculationItemsForDTC)
            {
                var ctcAdjustments = await db.GetCTCItemAdjustmentEntities(calcHeaderId, calculationItemForDtc.CTCItem.GeneralLedgerAccount);

                // This is doing a balance times sum of the two rates
                calculationItemForDtc.CalculateCTCDTCOpeningTotals(ctcReportItems, ctcAdjustments, lcc, fcc);
            }

            // Only the first slot receives the grand total below.
            var dtcBalIndividualTotals = new[]
            {
                new DTCItemTotals(), new DTCItemTotals()
            };

            foreach (var calculationItemForDtc in calculationItemsForDTC)
            {
                var ctcAdjustments = await db.GetCTCItemAdjustmentEntities(calcHeaderId, calculationItemForDtc.CTCItem.GeneralLedgerAccount);

                // This is doing a balance times sum of the two rates
                var calculativeBalance = calculationItemForDtc.CalculateCTCDTCTotals(lockInfo, deferredTaxReport, ctcReportItems, exchangeRateClosing, lcc, fcc);

                // Used to get the non deferred foreign currency values figures
                calculativeBalance = previousContext.IsCarryOverForeignCurrencyUpdateApplicable(calculationItemForDtc.CTCItem, calculationItemForDtc.DTCBalance, calculativeBalance, calcHeaderId);

                // The original tax base is read per item for this period and passed in with the
                // item's closing rate.
                var originalTB = await db.GetCTCItemCalculationTB_Back(calculationItemForDtc.CTCItem, taxPeriod);

                // Order matters: the balance is updated first, then the category and deferred
                // income updates use the same calculative balance.
                calculationItemForDtc.UpdateBalance(calculativeBalance, originalTB, calculationItemForDtc.DTCBalance.ClosingRate, ctcAdjustments, lcc);
                calculationItemForDtc.UpdateDeferredIncomeCategory(calculativeBalance, lcc);
                calculationItemForDtc.UpdateDeferredIncome(calculativeBalance, calculationItemForDtc.TaxBaseAmount, calculationItemForDtc.DTCItem, taxPeriod, ctcHeaderItem, lcc, fcc, lockInfo, ctcMovement, ctcAdjustments, previousContext);
            }

            // The full CTC is the absolute header value less the local amounts of CTC movements.
            // For example, a header of -900 with movements of 100 and 50 gives 750.
            var fullCTC = Math.Abs(ctcHeaderItem.CalculationValue) - ctcMovement.Where(x => x.CTCItemIncomeCategory.IsCTC).Sum(r => r.AmountLocal);
            // The accounting CTC uses the absolute header value with no movement deduction, so it
            // is 900 in the same example.
            var accontingCTC = Math.Abs(ctcHeaderItem.CalculationValue);
            var containers = await db.GetCTCReportDTCContainerEntities(calcHeaderId);

            // The plain containers are recalculated before the normalised ones, and both share the
            // same container list.
            await ReCalculateDeferredContainers(
                calculationItemsForDTC,
                ctcMovement,
                ctcReportItems,
                containers,
                ctcMovementCalculationType,
                accontingCTC,
                fullCTC,
                lockInfo);

            await ReCalculateNormalisedDeferredContainers(
                calculationItemsForDTC,
                ctcMovement,
                ctcReportItems,
                ctcHeaderItem,
                containers,
                ctcMovementCalculationType,
                accontingCTC,
                fullCTC,
                lockInfo);

            // Removes the item logs kept under this host and the lock's groups, stamping each with
            // the user before it is deleted.
            foreach (var dtcItemLog in await db.GetDTCItemLogs(Utils.GetHostName() + " - groups: " + string.Join(",", lockInfo.Groups)))
            {
                db.SetUpdateModifyLogable(dtcItemLog, lockInfo.UserID);
                await db.DeleteAsync(dtcItemLog);
            }

            // Totals are taken from the items' DTC rows once the containers have been
            // recalculated.
            foreach (var calculationItemForDtc in calculationItemsForDTC)
            {
                if (calculationItemForDtc.DTCItem != null)
                {
                    SumDTCGrandTotal(dtcBalIndividualTotals[0], calculationItemForDtc.DTCItem);
                }
            }

            // DTC calc is done now we update the balances for the report ( DTC via new balance ), the below is for new and update balance items

            foreach (var calculationItem in calculationItemsForDTC)
            {
                // A zero closing balance is deleted only if it belongs to this header. Zero
                // balances from earlier headers fall through and are updated.
                if (calculationItem.DTCBalance.ClosingCA == 0 && calculationItem.DTCBalance.CalcHeaderID == calcHeaderId)
                {
                    await db.DeleteAsync(calculationItem.DTCBalance);
                }
                else
                {
                    // An IDDB of 0 marks a balance that has not been stored yet, so it is inserted
                    // and its DTC item is attached to it.
                    if (calculationItem.DTCBalance.IDDB == 0)
                    {
                        await db.InsertAsync(calculationItem.DTCBalance);
                        if (calculationItem.DTCItem != null)
                        {
                            calculationItem.DTCBalance.Items.Add(calculationItem.DTCItem);
                        }
                    }
                    else
                    {
                        await db.UpdateAsync(calculationItem.DTCBalance);
                    }
                }
            }

            // Delete Residiual DTC Items, these are DTC Items from this calc sheet, for old calc items
            // This is the deferred calc item deletion
            // Item totals
            await db.CreateDeleteDTCBalanceForCalc(calcHeaderId).ExecuteAsync();

            // Fake First Items on Sum and On save will recreate
            await db.CreateDTCItemDeleteForCalc(calcHeaderId).ExecuteAsync();

            foreach (var calculationItem in calculationItemsForDTC)
            {
                // Items without a DTC row have nothing to save, so their CTC accrual is left as it
                // is.
                if (calculationItem.DTCItem == null)
                {
                    continue;
                 }

                // New or changed DTC rows that have no calculation item id but do belong to a
                // stored CTC item are skipped and not saved.
                if (calculationItem.DTCItem.CTCReportCalculationItemID == 0 && calculationItem.CTCItem.CTCItemID != 0 &&
                     (calculationItem.DTCItem.IsDirty() || calculationItem.DTCItem.IsNew()))
                {
                    continue;
                }

                db.SetUpdateModifyLogable(calculationItem.DTCItem, lockInfo.UserID);
                
                await db.InsertOrReplaceAsync(calculationItem.DTCItem);
                // The CTC item's accrual is set to the saved balance's closing deferred tax.
                calculationItem.CTCItem.CalculatedAccrual = calculationItem.DTCBalance.ClosingDT;
                calculationItem.CTCItem.ModifiedByUserID = lockInfo.UserID;
                await db.InsertOrReplaceAsync(calculationItem.CTCItem);
            }
        }
#endif

        #endregion

        #region CTC

        private static bool CtcItemChange(CTCItem ctcItem, decimal newValue, decimal newFCValue)
        {
            // Reports a change if either the local or the foreign value differs.
            var ans =  (newValue != ctcItem.CalculationValue || newFCValue != ctcItem.FCCalculationValue);

            return ans;
        }

        /// <summary>
        /// The modifier and timestamp change only when a value changes, so rerunning with the same
        /// figures leaves audit fields untouched.
        /// </summary>
        private static void Update(this CTCItem ctcItem, decimal calculationValue, decimal fcValue, LockInfo lockInfo)
        {
            if (CtcItemChange(ctcItem, calculationValue, fcValue))
            {
                ctcItem.CalculationValue = calculationValue;
                ctcItem.FCCalculationValue = fcValue;
                ctcItem.ModifiedByUserID = lockInfo.UserID;
                ctcItem.DateModified = DateTime.Now;
            }
        }

#if NOT_YET_COMPILING // CalculateNormalCTC_First: written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext)
        public static async Task CalculateNormalCTC_First(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            // One exchange rate, taken from the calculation header, is used for every item in this
            // pass.
            var exchangeRate = new ExchangeRate(await db.GetCalculationExchangeRate(calcHeaderID));
            var historicContext = await db.GetCTCItemHistoricCalcContext(calcHeaderID);
            var ctcHeaderItem = await db.GetCTCHeaderItem(calcHeaderID);

            var initialOpeningCAs = await db.GetCTCItemsInitalOpeningCA(calcHeaderID);
            var initialOpeningCAFCs = await db.GetCTCItemsInitalOpeningFCCA(calcHeaderID);

            foreach (var ctcItem in initialOpeningCAs)
            {
                var fc = historicContext.GetOrDefault(ctcItem.GeneralLedgerAccount);
                // The original opening balance is converted at the opening rate.
                var opening = ctcItem.OriginalOpeningCA * exchangeRate.OpeningRate;

                decimal adjustedOpening;

                if (fc != null)
                {
                    // With history, the foreign value is the converted opening divided by the
                    // earlier foreign closing balance. A zero divisor gives 0 instead of a divide
                    // by zero.
                    adjustedOpening = fc.FCClosingCA == 0 ? 0 : opening / fc.FCClosingCA;
                }
                else
                {
                    adjustedOpening = opening;
                }

                await ctcItem.Update(opening, adjustedOpening, lockInfo, db);
            }

            // Materialised once so the loop does not enumerate the query again.
            var initialOpeningCAFCsList = initialOpeningCAFCs.ToList();

            foreach (var ctcItem in initialOpeningCAFCsList)
            {
                var opening = ctcItem.OriginalFCOpeningCA * exchangeRate.OpeningRate;
                await ctcItem.Update(opening, ctcItem.OriginalFCOpeningCA, lockInfo, db);
            }

            if (ctcHeaderItem.OriginalOpeningCA != 0)
            {
                // A non-zero original opening balance means the header is rebuilt from the opening
                // items. Otherwise it is rebuilt from the closing items.
                ctcHeaderItem.CalculationValue = initialOpeningCAs.Sum(i => i.CalculationValue);
                ctcHeaderItem.FCCalculationValue = initialOpeningCAs.Sum(i => i.FCCalculationValue);

                await ctcHeaderItem.Update(ctcHeaderItem.CalculationValue, ctcHeaderItem.FCCalculationValue, lockInfo, db);
            }
            else
            {
                var closingCAs = await db.GetCTCItemsFinalClosingCA(calcHeaderID);
                var closingCAFum = closingCAs.Sum(i => i.CalculationValue);
                var closingCAFCFum = closingCAs.Sum(i => i.FCCalculationValue);

                ctcHeaderItem.CalculationValue = closingCAFum;
                ctcHeaderItem.FCCalculationValue = closingCAFCFum;

                await ctcHeaderItem.Update(ctcHeaderItem.CalculationValue, ctcHeaderItem.FCCalculationValue, lockInfo, db);
            }
        }
#endif

#if NOT_YET_COMPILING // CalculateNormalCTC: written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext); other copy: CalculationLogic.CalculateNormalCTC.cs
        public static async Task CalculateNormalCTC(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            if (lockInfo == null)
            {
                // A missing lock is rejected up front because each item update records its user.
                throw new NullReferenceException(nameof(lockInfo));
            }

            var exchangeRate = new ExchangeRate(await db.GetCalculationExchangeRate(calcHeaderId));

            var ctcHeaderItem = await db.GetCTCHeaderItem(calcHeaderId);
            var ctcItems = await db.GetCTCItems(calcHeaderId);
            var ctcMovementCalculationType = await db.GetCTCMovementCalculationTypePossible(ctcHeaderItem);
            Calculation.Totals totals;

            // With movement calculation, the header total is the sum across transfers, retained
            // earnings and temporary differences. Without it, the plain CTC items are used.
            if (ctcMovementCalculationType)
            {
                var movementCalculationType = await db.GetCTCMovementCalculationType(ctcHeaderItem);
                var movementCalculationMode = await db.GetCTCMovementCalculationMode(ctcHeaderItem);

                var transfers = await db.GetCalculationTransferEntities(
                    calcHeaderId,
                    movementCalculationType,
                    movementCalculationMode).ToListAsync();

                var retainedEarnings = await db.GetCalculationRetainedEarningItemEntities(
                    calcHeaderId,
                    calcHeaderId,
                    movementCalculationType,
                    movementCalculationMode).ToListAsync();

                var temporaryDifferences = await db.GetCalulationTemporaryDifferenceItemEntities(
                    calcHeaderId,
                    calcHeaderId,
                    movementCalculationType,
                    movementCalculationMode).ToListAsync();

                totals = SumAndUpdateItems(
                    lockInfo,
                    exchangeRate,
                    ctcHeaderItem,
                    transfers);

                totals += SumAndUpdateItems(
                    lockInfo,
                    exchangeRate,
                    ctcHeaderItem,
                    retainedEarnings);

                totals += SumAndUpdateItems(
                    lockInfo,
                    exchangeRate,
                    ctcHeaderItem,
                    temporaryDifferences);
            }
            else
            {
                totals = SumAndUpdateItems(
                    lockInfo,
                    exchangeRate,
                    ctcHeaderItem,
                    ctcItems);
            }

            // The header takes the combined totals. Its own Update then finds no change, so its
            // audit fields are not stamped here.
            ctcHeaderItem.CalculationValue = totals.TotalCalculationValue;
            ctcHeaderItem.FCCalculationValue = totals.TotalCalculationFCValue;

            ctcHeaderItem.Update(
                ctcHeaderItem.CalculationValue, 
                ctcHeaderItem.FCCalculationValue, 
                lockInfo);
        }
#endif

#if NOT_YET_COMPILING // SumAndUpdateItems: ExchangeRate.AtAverageRate(value) of this version (called only by the CTC members above)
        /// <summary>
        /// Adds up local values and converts each at the average rate for the foreign value,
        /// storing that on the item. For example, items of 100 and -40 give a local total of 60.
        /// </summary>
        private static Calculation.Totals SumAndUpdateItems(LockInfo lockInfo, ExchangeRate exchangeRate, CTCItem ctcHeaderItem, List<CTCItem> subItems)
        {
            decimal totalCalculationValue = 0;
            decimal totalCalculationFCValue = 0;

            foreach (var ctcItem in subItems)
            {
                totalCalculationValue += ctcItem.CalculationValue;
                decimal fc = exchangeRate.AtAverageRate(ctcItem.CalculationValue);
                totalCalculationFCValue += fc;

                ctcItem.Update(ctcItem.CalculationValue, fc, lockInfo);
            }

            // An empty list falls back to the header's own value converted at the average rate, so
            // each empty group adds the header's value to the running total again.
            if (subItems.Count == 0)
            {
                totalCalculationValue = ctcHeaderItem.CalculationValue;
                totalCalculationFCValue = exchangeRate.AtAverageRate(ctcHeaderItem.CalculationValue);
            }

            var ans = new Calculation.Totals(totalCalculationValue, totalCalculationFCValue);

            return ans;
        }
#endif

#if NOT_YET_COMPILING // SumAndUpdateItems: see above
        /// <summary>
        /// Same as above, with the list supplied by a delegate that runs once.
        /// </summary>
        private static Calculation.Totals SumAndUpdateItems(LockInfo lockInfo, ExchangeRate exchangeRate, CTCItem ctcHeaderItem, Func<List<CTCItem>> itemFunc)
        {
            var ans = SumAndUpdateItems(lockInfo, exchangeRate, ctcHeaderItem, itemFunc());

            return ans;
        }
#endif

#if NOT_YET_COMPILING // CalculateSpecialCTC: written for another model (db.GetCalcHeader/GetCTCItems/GetCTCMovements/GetCalculationExchangeRate..., CalcHeader.ClosingRate/WorkUp, TaxPeriod.CalendarYear, CalculationData, CalculationLogicPreviousContext)
        /// <summary>
        /// Returns true only when the closing CA, closing PL, opening CA or opening PL group has a
        /// non-zero sum. The other groups are flipped without changing the result.
        /// </summary>
        public static async Task<bool> CalculateSpecialCTC(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            bool ctcCalculated = false;

            var exchangeRate = new ExchangeRate(await db.GetCalculationExchangeRate(calcHeaderID));

            #region Closing CA
            {
                var closingCAs = await db.GetCTCItemsFinalClosingCA(calcHeaderID);
                var closingCAFum = closingCAs.Sum(i => i.CalculationValue);
                var closingCAFCFum = closingCAs.Sum(i => i.FCCalculationValue);

                // A group is flipped only when its local values sum to non-zero. A group that nets
                // to zero is left as it is.
                if (closingCAFum != 0)
                {
                    foreach (var ctcItem in closingCAs)
                    {
                        await ctcItem.Update(-ctcItem.CalculationValue, -exchangeRate.AtAverageRate(ctcItem.CalculationValue), lockInfo, db);
                    }

                    ctcCalculated = true;
                }
            }
            #endregion

            #region Closing PL
            {
                var closingPLs = await db.GetCTCItemsLocalCurrencyClosingCA(calcHeaderID);
                var closingPLFum = closingPLs.Sum(i => i.CalculationValue);
                var closingPLFCFum = closingPLs.Sum(i => i.FCCalculationValue);

                if (closingPLFum != 0)
                {
                    foreach (var ctcItem in closingPLs)
                    {
                        await ctcItem.Update(-ctcItem.CalculationValue, -exchangeRate.AtAverageRate(ctcItem.CalculationValue), lockInfo, db);
                    }

                    ctcCalculated = true;
                }
            }
            #endregion

            #region Original Closing CA
            {
                var closingCAs = await db.GetCTCItemsFinalOriginalClosingCA(calcHeaderID);
                var closingCAFum = closingCAs.Sum(i => i.OriginalClosingCA);
                foreach (var ctcItem in closingCAs)
                {
                    // The opening-rate value is used only when the item has no stored foreign
                    // closing balance.
                    var newValue = exchangeRate.AtOpeningRate(ctcItem.OriginalClosingCA);

                    if (ctcItem.OriginalClosingFCCA != 0)
                    {
                        await ctcItem.Update(-ctcItem.OriginalClosingCA, -ctcItem.OriginalClosingFCCA, lockInfo, db);
                    }
                    else
                    {
                        await ctcItem.Update(-ctcItem.OriginalClosingCA, -newValue, lockInfo, db);
                    }
                }
            }
            #endregion

            #region Opening CA
            {
                var openingCAs = await db.GetCTCItemsFinalOpeningCA(calcHeaderID);
                var openingCAFum = openingCAs.Sum(i => i.CalculationValue);
                var openingCAFCFum = openingCAs.Sum(i => i.FCCalculationValue);

                if (openingCAFum != 0)
                {
                    foreach (var ctcItem in openingCAs)
                    {
                        await ctcItem.Update(-ctcItem.CalculationValue, -exchangeRate.AtAverageRate(ctcItem.CalculationValue), lockInfo, db);
                    }

                    ctcCalculated = true;
                }
            }

            #endregion

            #region Opening PL
            {
                var openingPLs = await db.GetCTCItemsLocalCurrencyOpeningCA(calcHeaderID);
                var openingPLFum = openingPLs.Sum(i => i.CalculationValue);
                var openingPLFCFum = openingPLs.Sum(i => i.FCCalculationValue);

                if (openingPLFum != 0)
                {
                    foreach (var ctcItem in openingPLs)
                    {
                        await ctcItem.Update(-ctcItem.CalculationValue, -exchangeRate.AtAverageRate(ctcItem.CalculationValue), lockInfo, db);
                    }
                    ctcCalculated = true;
                }
            }
            #endregion

            #region Local Currency Movement
            {
                var localCurrencyMovements = await db.GetCTCItemsLocalCurrencyMovements(calcHeaderID);
                var localCurrencyMovementTotal = localCurrencyMovements.Sum(i => i.CalculationValue);
                var localCurrencyMovementFCTotal = localCurrencyMovements.Sum(i => i.FCCalculationValue);

                foreach (var ctcItem in localCurrencyMovements)
                {
                    await ctcItem.Update(-ctcItem.CalculationValue, -exchangeRate.AtAverageRate(ctcItem.CalculationValue), lockInfo, db);
                }
            }

            #endregion

            #region Local Currency U turn Closing
            {
                var localCurrencyMovements = await db.GetCTCItemsLocalCurrencyUTurnClosing(calcHeaderID);
                var localCurrencyMovementTotal = localCurrencyMovements.Sum(i => i.CalculationValue);
                var localCurrencyMovementFCTotal = localCurrencyMovements.Sum(i => i.FCCalculationValue);

                foreach (var ctcItem in localCurrencyMovements)
                {
                    // U turn closing values are forced positive whatever their sign. For example,
                    // -250 becomes 250, with the foreign side converted and then made positive.
                    await ctcItem.Update(Math.Abs(ctcItem.CalculationValue), Math.Abs(exchangeRate.AtAverageRate(ctcItem.CalculationValue)), lockInfo, db);
                }
            }

            #endregion

            #region Local Currency U turn Opening
            {
                var localCurrencyMovements = await db.GetCTCItemsLocalCurrencyUTurnOpening(calcHeaderID);
                var localCurrencyMovementTotal = localCurrencyMovements.Sum(i => i.CalculationValue);
                var localCurrencyMovementFCTotal = localCurrencyMovements.Sum(i => i.FCCalculationValue);

                foreach (var ctcItem in localCurrencyMovements)
                {
                    // U turn opening values are forced negative. For example, 250 becomes -250.
                    await ctcItem.Update(-Math.Abs(ctcItem.CalculationValue), -Math.Abs(exchangeRate.AtAverageRate(ctcItem.CalculationValue)), lockInfo, db);
                }
            }

            #endregion

            return ctcCalculated;
        }
#endif

        #endregion

        #region Income Category

        /// <summary>
        /// The placeholder, with id -1000, is added only when the company has no categories.
        /// </summary>
        public static void SetupFakeIncomeCategoryIfRequired(List<CompanyIncomeCategory> companyIncomeCategories, List<CTCItem> ctcItems)
        {
            if (!companyIncomeCategories.Any())
            {
                companyIncomeCategories.Add(new CompanyIncomeCategory
                {
                    CompanyIncomeCategoryID = -1000,
                    CategoryDescription = "Placeholder"
                });
            }

            // Items are reassigned only if none already carry -1000, so running this twice does
            // not reassign them again.
            if (IsFakeIncomeCategoryCalculation(companyIncomeCategories) && !ctcItems.Any(x => x.CompanyIncomeCategoryID == -1000))
            {
                foreach (var companyIncomeCategory in ctcItems)
                {
                    // Every item, the header item included, gets the first category.
                    companyIncomeCategory.CompanyIncomeCategory = companyIncomeCategories[0];
                    companyIncomeCategory.CompanyIncomeCategoryID = companyIncomeCategories[0].CompanyIncomeCategoryID;
                }
            }
        }

        /// <summary>
        /// Only acts when the list is the single placeholder. It clears each item's category and
        /// empties the list, so the list cannot be reused afterwards.
        /// </summary>
        public static void CleanupFakeIncomeCategory(List<CompanyIncomeCategory> companyIncomeCategories, List<CTCItem> ctcItems)
        {
            if (IsFakeIncomeCategoryCalculation(companyIncomeCategories))
            {
                foreach (var ctcItem in ctcItems)
                {
                    ctcItem.CompanyIncomeCategory = null;
                    ctcItem.CompanyIncomeCategoryID = null;
                }

                companyIncomeCategories.Clear();
            }
        }

        #endregion
    }
}
