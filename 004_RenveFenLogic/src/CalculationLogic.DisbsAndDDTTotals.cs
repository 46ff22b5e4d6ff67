#pragma warning disable CA1305 // Specify IFormatProvider
#pragma warning disable CA5394
#pragma warning disable UR0001 // Uses object initializer to set properties
#pragma warning disable UR0081 // Use null coalescing assignment
#pragma warning disable UEXC0001 // Exceptions should not be raised from property getters
#pragma warning disable CA5558 // Type is not deserialization-safe
#pragma warning disable CA5391
#pragma warning disable UF0220 // Add/update Doxygen comment
#pragma warning disable CA5379
#pragma warning disable CA5374

namespace RenveFen.Logic
{
    using global::RenveFen.Data;
    using global::RenveFen.Data.DTO;
    using global::RenveFen.Framework.Model;
    using global::RenveFen.Framework.Model.Entities;
    using global::RenveFen.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
    using global::RenveFen.Utilities.Extensions;
    using global::RenveFen.Tracer.Serilog.Adapters;

    public static partial class CalculationLogic
    {
        #region Disbs
        /// <summary>
        /// Converts the mapped tax-computation values of one disclosure line into their tax effect.
        /// Rates are percentages, so a value of 1000 at rate 25 adds 250. If the mapping, item or
        /// category list is null, the result is 0.
        /// </summary>
        public static Decimal GetDisbsMappedTotal(Int64 disbsItemId, IEnumerable<DISBSMapping> mappedItems, IEnumerable<CTCItem> ctItems, Func<CTCItem, Decimal> ctValue, IEnumerable<CompanyIncomeCategory> incomeCategories, IEnumerable<CTCItem> taxRateItems, Boolean forPreviousYear, Decimal taxRate)
        {
            try
            {
                var r0 = default(Decimal);
                if (mappedItems is null || ctItems is null || incomeCategories is null)
                {
                    return r0;
                }
                var ctItemsList = ctItems.ToList();
                var incomeCategoriesList = incomeCategories.ToList();
                var taxRateItemsList = taxRateItems.ToList();

                // The previous-year flag only chooses which mapping column (CTCItemID or
                // PreviousCTCItemID) picks the item. A missing ID is looked up as 0.
                foreach (var item in mappedItems.FilterByDISBSItem(disbsItemId))
                {
                    CTCItem ctcItem;
                    if (forPreviousYear == false)
                    {
                        ctcItem = ctItemsList.FilterItem(item.CTCItemID ?? default);
                    }
                    else
                    {
                        ctcItem = ctItemsList.FilterItem(item.PreviousCTCItemID ?? default);
                    }
                    // Only items with the Normal destination add to the total. All other
                    // destinations add nothing.
                    if (ctcItem.Destination == IncomeStatementDestination.Normal)
                    {
                        // When the company has income categories, each category's detail item is
                        // weighted by that category's own rate, and the single taxRate argument is
                        // not used. For example, 400 at 20 plus 600 at 30 gives 80 + 180 = 260.
                        if (incomeCategoriesList.Any())
                        {
                            foreach (var category in incomeCategoriesList)
                            {
                                var taxRateItem = taxRateItemsList.FilterByCompanyIncomeCategory(category.CompanyIncomeCategoryID);
                                var detailItem = ctItemsList.FilterDetailItem(ctcItem.CalculationGroupID, ctcItem.CalculationItemID, category.CompanyIncomeCategoryID);
                                r0 += ctValue(detailItem) * taxRateItem.CalculationValue / 100;
                            }
                        }
                        else
                        {
                            // Without categories, the whole item value is taken at the single rate
                            // passed in.
                            r0 += ctValue(ctcItem) * taxRate / 100;
                        }
                    }
                }
                return r0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports whether any of the four stored figures differs from its newly computed value.
        /// The current-year figures are compared directly. For a previous-year figure, a stored
        /// null with a new value counts as a change, but a stored value with a new null does not.
        /// </summary>
        private static Boolean DisbsItemChange(DISBSItem disbsItem, Decimal newCurrentYear, Decimal? newPreviousYear, Decimal fcNewCurrentYear, Decimal? fcNewPreviousYear)
        {
            try
            {
                Boolean hasChanged = disbsItem.CurrentYearValue != newCurrentYear;

                if (disbsItem.PreviousYearValue is null)
                {
                    if (newPreviousYear.HasValue)
                    {
                        hasChanged = true;
                    }
                }
                else if (newPreviousYear.HasValue)
                {
                    // Both sides hold values here, so the figures are compared as numbers.
                    if (disbsItem.PreviousYearValue.Value != newPreviousYear.Value)
                    {
                        hasChanged = true;
                    }
                }
                if (disbsItem.FCCurrentYearValue != fcNewCurrentYear)
                {
                    hasChanged = true;
                }
                if (disbsItem.FCPreviousYearValue is null)
                {
                    if (fcNewPreviousYear.HasValue)
                    {
                        hasChanged = true;
                    }
                }
                else if (fcNewPreviousYear.HasValue)
                {
                    if (disbsItem.FCPreviousYearValue.Value != fcNewPreviousYear.Value)
                    {
                        hasChanged = true;
                    }
                }
                return hasChanged;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if OTHER_VERSION // GetUnmappedViews: the copy built is CalculationLogic.GetUnmappedViews.cs (calc2); this one is written for another model: CalculationApprovalDto.DISBSIds/DTCIds/DDTIds, db.GetUnmapped*
        public static async Task<CalculationApprovalDto> GetUnmappedViews(IRenveFenDbContext db, Int32 taxPeriodId, Boolean mismatch = false)
        {
            try
            {
                // Gathers the unmapped IDs for the three report kinds in one result. The
                // disclosure-line views are not filtered by tax period, but the other two lists
                // are.
                return new CalculationApprovalDto() { DISBSIds = (await db.GetUnmappedViews()).ToList(), DTCIds = (await db.GetUnmappedDTC(taxPeriodId, mismatch)).ToList(), DDTIds = (await db.GetUnmappedDDT(taxPeriodId)).ToList() };
            }
            catch (Exception)
            {
                throw;
            }
        }
#endif

#if OTHER_VERSION // CalculateDisbs: the copy built is CalculationLogic.CalculateDisbs.cs; this one is written for another model (TaxPeriod.TaxComputationItem, DISBSView.TaxPeriodID, db.DISBSItemHelper)
        /// <summary>
        /// Recomputes the figures of every mapped disclosure line in the tax period from its mapped
        /// tax-computation items. Changed lines are updated in memory and passed to the helper.
        /// Returns true if at least one line changed.
        /// </summary>
        public static async Task<Boolean> CalculateDisbs(IRenveFenDbContext db, Int32 taxPeriodId, LockInfo lockInfo)
        {
            try
            {
                TaxPeriod taxPeriod = db.TaxPeriod.Include(x => x.TaxComputationItem).FilterTaxPeriod(taxPeriodId);
                // Note: this will result in new changes which will not be cleaned, so that make sure that we don't save the db context
                // right after this
                var ctItems = taxPeriod.TaxComputationItem.ToArray();
                Boolean hasChanged = false;
                var isCurrentTaxPeriod = taxPeriodId == taxPeriod.Company.CurrentTaxPeriodID;
                Boolean hasPreviousTaxPeriodReference;
                TaxPeriod? previousTaxPeriod;
                // Previous-year figures are only recomputed for the company's current tax period.
                // For any other period the stored previous-year figures are carried forward
                // unchanged.
                if (isCurrentTaxPeriod)
                {
                    hasPreviousTaxPeriodReference = taxPeriod.PreviousYearTaxPeriodID.HasValue;
                    // With no reference the ID becomes -1, so the query finds no period and
                    // previousTaxPeriod stays null.
                    Int32 previousTaxPeriodId = taxPeriod.PreviousYearTaxPeriodID ?? -1;
                    previousTaxPeriod = db.TaxPeriod.Where(x => x.TaxPeriodID == previousTaxPeriodId).Include(x => x.TaxComputationItem).FirstOrDefault();
                }
                else
                {
                    hasPreviousTaxPeriodReference = false;
                    previousTaxPeriod = null;
                }
                var previousCtItems = previousTaxPeriod?.TaxComputationItem?.ToArray();
                DISBSItem[] disbsItems = db.DISBSItem.Where(x => x.DISBSView.TaxPeriodID == taxPeriodId).ToArray();
                foreach (var disbsItem in disbsItems)
                {
                    // Lines without mappings are skipped and keep whatever values they already
                    // hold.
                    if (disbsItem.DISBSMapping.Any() == false)
                    {
                        continue;
                    }
                    var takeItems = ctItems.Where(x => disbsItem.DISBSMapping.Select(x => x.CTCItemID).Contains(x.CTCItemID));
                    // The nullable cast and the fallback make a line with no matching items total
                    // 0.
                    Decimal newCurrentYear = takeItems.Sum(x => (Decimal?)x.CurrentYear) ?? 0;
                    Decimal? newPreviousYear;
                    if (isCurrentTaxPeriod && hasPreviousTaxPeriodReference && previousCtItems?.Any() == true)
                    {
                        var takePrevItems = previousCtItems.Where(x => disbsItem.DISBSMapping.Select(x => x.CTCItemID).Contains(x.CTCItemID));
                        // The previous-year figure is read from the PreviousYear column of the
                        // previous period's items, matched by the current mapping's CTCItemID.
                        newPreviousYear = takePrevItems.Sum(x => (Decimal?)x.PreviousYear ?? 0);
                    }
                    else
                    {
                        newPreviousYear = disbsItem.PreviousYearValue;
                    }

                    // Only items that carry a currency count toward the functional-currency
                    // totals.
                    var takeFCItems = takeItems.Where(x => x.CurrencyID.HasValue);
                    var fcNewCurrentYear = takeFCItems.Sum(x => (Decimal?)x.FCCurrentYear ?? 0);

                    Decimal? fcNewPreviousYear;
                    // hasPreviousTaxPeriodReference is only set for the current tax period, so
                    // this needs the same conditions as the local-currency branch above.
                    if (hasPreviousTaxPeriodReference && previousCtItems?.Any() == true)
                    {
                        var takePrevFCItems = previousCtItems.Where(x => x.CurrencyID.HasValue && disbsItem.DISBSMapping.Select(x => x.CTCItemID).Contains(x.CTCItemID));

                        fcNewPreviousYear = takePrevFCItems?.Sum(x => (Decimal?)x.FCPreviousYear ?? 0);
                    }
                    else
                    {
                        fcNewPreviousYear = disbsItem.FCPreviousYearValue;
                    }

                    // Getting into the edge where only one of is null
                    if (DisbsItemChange(disbsItem, newCurrentYear, newPreviousYear, fcNewCurrentYear, fcNewPreviousYear))
                    {
                        // Set value
                        disbsItem.CurrentYearValue = newCurrentYear;
                        // Null previous-year results are stored as 0. On the next run a stored 0
                        // against a new null is not counted as a change.
                        disbsItem.PreviousYearValue = newPreviousYear ?? 0;
                        // A negative or zero functional-currency total is stored as 0.
                        disbsItem.FCCurrentYearValue = fcNewCurrentYear <= 0 ? 0 : fcNewCurrentYear;
                        disbsItem.FCPreviousYearValue = fcNewPreviousYear ?? 0;
                        // Hands the changed line to the helper together with the lock information.
                        // If there is no helper, the change stays only in the context.
                        db.DISBSItemHelper?.Add(disbsItem, true, true, lockInfo);
                        hasChanged = true;
                    }
                }
                return hasChanged;
            }
            catch (Exception)
            {
                throw;
            }
        }
#endif

#if OTHER_VERSION // built from CalculationLogic.DisbsTaxExpenseAndDocuments.cs / CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs
        /// <summary>
        /// Builds, per currency, the share that one mapped item's functional-currency value has in
        /// the total of items with the same calculation group, calculation item and currency. For
        /// example, 300 out of 1200 gives 0.25.
        /// </summary>
        public static async Task<Dictionary<Int32, Decimal>> GetFunctionalCurrencyDisbsIncomeSplit(IRenveFenDbContext db, Int32 disbsViewId, Int32 taxPeriodId)
        {
            try
            {
                CTCItem[] ctItems = db.CTCItem.Where(x => x.TaxPeriodID == taxPeriodId).ToArray();
                DISBSItem[] disbsForView = db.DISBSItem.Where(x => x.DISBSViewID == disbsViewId).Include(x => x.DISBSMapping).ToArray();
                Dictionary<Int32, Decimal> functionalCurrencyValues = new Dictionary<Int32, Decimal>();

                foreach (var item in disbsForView)
                {
                    foreach (DISBSMapping mappedItem in item.DISBSMapping)
                    {
                        CTCItem? ctItem = ctItems.FirstOrDefault(x => x.CTCItemID == mappedItem.CTCItemID);
                        if (ctItem != null && ctItem.CurrencyID != null)
                        {
                            // Only the first mapped item found for a currency sets its share.
                            // Later items in the same currency are ignored.
                            if (functionalCurrencyValues.ContainsKey(ctItem.CurrencyID.Value) == false)
                            {
                                var fcTotal = ctItems.Where(x => x.CalculationItemID == item.CalculationItemID && x.CalculationGroupID == item.CalculationGroupID && x.CurrencyID == ctItem.CurrencyID).Sum(x => x.FCCurrentYear);
                                if (fcTotal != 0)
                                {
                                    functionalCurrencyValues[ctItem.CurrencyID.Value] = ctItem.FCCurrentYear / fcTotal;
                                }
                            }
                        }
                    }
                }
                return functionalCurrencyValues;
            }
            catch (Exception)
            {
                throw;
            }
        }
#endif

        /// <summary>
        /// Calculate Disbs Group total for previous year.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>The total value.</returns>
        public static Decimal GetDisbsGroupTotalPreviousYear(IRenveFenDbContext db, Int32 groupId)
        {
            try
            {
                // The sum over nullable values is null when no line has a value, so it falls back
                // to 0.
                return db.DISBSItem.Where(x => x.CalculationGroupID == groupId).Sum(x => x.PreviousYearValue) ?? 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Calculate Disbs Group total for current year.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>The total value.</returns>
        public static Decimal GetDisbsGroupTotalCurrentYear(IRenveFenDbContext db, Int32 groupId)
        {
            try
            {
                return db.DISBSItem.Where(x => x.CalculationGroupID == groupId).Sum(x => (Decimal?)x.CurrentYearValue) ?? 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if OTHER_VERSION // built from CalculationLogic.DisbsTaxExpenseAndDocuments.cs / CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs
        /// <summary>
        /// Calculate Disbs Tax Expense.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="taxPeriodId">The tax period id.</param>
        /// <param name="currentYear">Retrive current year value.</param>
        /// <returns>The calculated total value.</returns>
        public static async Task<Decimal> GetDisbsTaxExpense(IRenveFenDbContext db, Int32 taxPeriodId, Boolean currentYear)
        {
            try
            {
                // The value column, current or previous year, is chosen by the extension according
                // to the currentYear flag.
                return await db.DISBSItem.Where(x => x.DISBSView.TaxPeriodID == taxPeriodId && x.SubmissionItemID == SubmissionItem.TaxExpense).CalculateDisbsItemValue(currentYear);
            }
            catch (Exception)
            {
                throw;
            }
        }
#endif

#if OTHER_VERSION // built from CalculationLogic.DisbsTaxExpenseAndDocuments.cs / CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs
        /// <summary>
        /// Calculate Disbs Total Tax Expense.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="taxPeriodId">The tax period id.</param>
        /// <param name="currentYear">Retrive current year value.</param>
        /// <returns>The calculated total value.</returns>
        public static async Task<Decimal> GetDisbsTotalTaxExpense(IRenveFenDbContext db, Int32 taxPeriodId, Boolean currentYear)
        {
            try
            {
                return await db.DISBSItem.Where(x => x.DISBSView.TaxPeriodID == taxPeriodId && x.SubmissionItemID == SubmissionItem.TotalTaxExpense).CalculateDisbsItemValue(currentYear);
            }
            catch (Exception)
            {
                throw;
            }
        }
#endif
        #endregion
        #region DDT

        /// <summary>
        /// Sums the deferred tax of every item mapped to the given line, in local currency. Null
        /// inputs return 0. The previous flag chooses between DTCItemID and PreviousDTCItemID.
        /// </summary>
        public static Decimal GetDDTMappedTotal(Int64 ddtItemId, IEnumerable<DDTMapping> mappedItems, IEnumerable<DTCItem> dtItems, Boolean forPreviousDtc = false)
        {
            try
            {
                var r0 = default(Decimal);
                if (mappedItems is null || dtItems is null)
                {
                    return r0;
                }
                foreach (var item in mappedItems.FilterByDDTItem(ddtItemId))
                {
                    DTCItem dtcItem;
                    if (forPreviousDtc == false)
                    {
                        dtcItem = dtItems.FilterItem(item.DTCItemID ?? default);
                    }
                    else
                    {
                        dtcItem = dtItems.FilterItem(item.PreviousDTCItemID ?? default);
                    }
                    r0 += DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingRate);
                    // Adds at most one linked item, the first whose LinkedDTCItemID points at the
                    // mapped item. Any further linked items are not counted.
                    foreach (var linkedDtcItem in dtItems)
                    {
                        if (linkedDtcItem.LinkedDTCItemID == dtcItem.DTCItemID)
                        {
                            r0 += DTCLogic.GetDT(linkedDtcItem.ClosingCA, linkedDtcItem.ClosingTB, linkedDtcItem.ClosingRate);
                            break;
                        }
                    }
                }
                return r0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like GetDDTMappedTotal, but uses the functional-currency carrying amounts and tax
        /// bases while still applying ClosingRate.
        /// </summary>
        public static Decimal GetFCDDTMappedTotal(Int64 ddtItemID, IEnumerable<DDTMapping> mappedItems, IEnumerable<DTCItem> dtItems, Boolean forPreviousDtc = false)
        {
            try
            {
                var r0 = default(Decimal);
                if (mappedItems is null || dtItems is null)
                {
                    return r0;
                }
                foreach (var item in mappedItems.FilterByDDTItem(ddtItemID))
                {
                    DTCItem dtcItem;
                    if (forPreviousDtc == false)
                    {
                        dtcItem = dtItems.FilterItem(item.DTCItemID ?? default);
                    }
                    else
                    {
                        dtcItem = dtItems.FilterItem(item.PreviousDTCItemID ?? default);
                    }
                    r0 += DTCLogic.GetDT(dtcItem.FCClosingCA, dtcItem.FCClosingTB, dtcItem.ClosingRate);
                    // As in the local-currency total, only the first linked item is added.
                    foreach (var linkedDtcitem in dtItems)
                    {
                        if (linkedDtcitem.LinkedDTCItemID == dtcItem.DTCItemID)
                        {
                            r0 += DTCLogic.GetDT(linkedDtcitem.FCClosingCA, linkedDtcitem.FCClosingTB, linkedDtcitem.ClosingRate);
                            break;
                        }
                    }
                }
                return r0;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
