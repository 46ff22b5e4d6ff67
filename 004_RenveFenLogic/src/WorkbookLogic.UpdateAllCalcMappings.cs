/*
 * Copies numbers from the hidden mapping worksheet of a period's rendered accrual workbook onto
 * the matching accrual items, then recalculates the journals and CTC. UpdateAllCalcMappings first
 * takes a lock and, in a finally block, releases a once-off screen lock. It loads either all
 * accrual mappings of the period or only the rows named in a MappingAlterations, and clears their
 * references. It then reads each mapped cell, applies sign, percentage and rounding, and hands the
 * value to the logic class picked by the mapping's decoded item type. Mappings whose update
 * returns false are gathered, and their workbook rows are removed after the recalculations have
 * run.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual;
using RenveFen.Logic.Calculations.Accrual.GLR;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Passing null for alteredMappings processes every accrual mapping of the tax period. A
        /// non-null alteredMappings limits the run to rows listed in its ValueChanges or Deletions,
        /// and returns at once when both lists are empty.
        /// </summary>
        public static async System.Threading.Tasks.Task UpdateAllCalcMappings(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, MappingAlterations alteredMappings)
        {
            // This call sits before the try, so if it throws, the finally below never runs and no
            // screen lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Both lists start empty so that either branch below can replace them.
                // workbookMappings decides whether any work is done, and accrualMappings is the
                // list the loop walks.
                List<WorksheetMapping> workbookMappings = new List<WorksheetMapping>();
                List<WorksheetMapping> accrualMappings = new List<WorksheetMapping>();

                // Should alteredMappings equal null, then this is the first time the mappings are saved, upon creation of the calculation
                // for a particular period. This would entail removing all items from the collections which should be based on this initial state;
                // this is mainly with regards to the Worksheet Mappings (Title cells are kept in an array). Each "item" added is just that bit less to work through
                // upon load.
                if (alteredMappings != null)
                {
                    // Nothing changed, so the method returns without touching the workbook. The
                    // return is inside the try, so a once-off lock is still released.
                    if (alteredMappings.Deletions.Count == 0 && alteredMappings.ValueChanges.Count == 0)
                        return;

                    // Contains on the two row lists becomes a membership test in the query, so
                    // only the changed or deleted rows of this period are loaded. Ordering by
                    // ItemType and then ItemID makes the loop handle mappings grouped by type.
                    workbookMappings = db.WorksheetMapping
                        .Where(x => x.CalculationType == WorkbookLogic.CALCULATION_TYPE_ACCRUAL &&
                            x.CalculationID == taxPeriodID && (alteredMappings.ValueChanges.Contains(x.WorksheetRow) ||
                            alteredMappings.Deletions.Contains(x.WorksheetRow)))
                        .OrderBy(x => x.ItemType)
                        .ThenBy(x => x.ItemID)
                        .ToList();

                    // The query above already keeps only accrual mappings, so this filter keeps
                    // every loaded row.
                    accrualMappings = workbookMappings.Where(m => m.CalculationType == CALCULATION_TYPE_ACCRUAL).ToList();
                    var taxMappings = workbookMappings.Where(m => m.CalculationType == CALCULATION_TYPE_ACCRUAL).ToList();

                    // Only the loaded rows are passed, which scopes the reference removal to the
                    // altered mappings rather than the whole period.
                    await RemoveReferences(db, CALCULATION_TYPE_ACCRUAL, taxPeriodID, lockInfo.UserID, taxMappings);
                }
                else
                {
                    // On the first save, references are cleared with no list given, and this
                    // happens before the full mapping set is read.
                    await RemoveReferences(db, CALCULATION_TYPE_ACCRUAL, taxPeriodID, lockInfo.UserID, null);

                    workbookMappings = db.WorksheetMapping
                        .Where(x => x.CalculationType == CALCULATION_TYPE_ACCRUAL && x.CalculationID == taxPeriodID)
                        .OrderBy(x => x.ItemType)
                        .ThenBy(x => x.ItemID)
                        .ToList();

                    // In this branch, both variables refer to the same list instance.
                    accrualMappings = workbookMappings;
                }

                // With no mappings, no workbook is rendered and no recalculation is run.
                if (workbookMappings.Count > 0)
                {
                    // The same precision is used to round every mapped value, and it is also
                    // passed on to the DTC, CTL and RTL updates.
                    var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                    // The rendered workbook is fetched for this user. Its hidden sheet supplies
                    // the cell values, and the same container is later handed to
                    // RemoveMappingRows.
                    var renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, CALCULATION_TYPE_ACCRUAL, taxPeriodID, lockInfo.UserID);

                    // Only the count of this result is used, as a guard that mappings exist in the
                    // database before the sheet is read.
                    var hiddenMappingsSheetWithHeader = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, CALCULATION_TYPE_ACCRUAL, taxPeriodID);

                    if (hiddenMappingsSheetWithHeader.Count != 0)
                    {
                        var hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbookContainer.RenderedWorkbook);
                        var usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);
                        // Title rows are dropped so that only data rows can be matched against a
                        // mapping's WorksheetRow.
                        var usedRowsWithoutTitles = usedRows.Where(m => !WorkbookUtils.IsSpecialRowEmpty(m)).ToList();

                        // All tracked metas for the calculation are loaded once, then split by
                        // item type for the CTC, DTC, CTL, DISBS and GLR areas.
                        var trackedExcelMetas = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, CALCULATION_TYPE_ACCRUAL, taxPeriodID);

                        // The calculation header supplies the Id, CompanyId, TaxPeriodId and
                        // DateCreated used by the lookups and calls that follow.
                        var accrualCalc = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                        // CTC
                        var ctcItems = DatabaseSelector.TrackCTCItems(db, accrualCalc.Id);
                        // All lookups below are made up front, before the loop, so each area's
                        // items are found in memory by ItemID instead of being queried per
                        // mapping.
                        var ctcItemMetas = EnumerableFilter.FilterByItemType(trackedExcelMetas, "CTC");

                        // RTC
                        var rtc = DatabaseSelector.TrackRTCHeaderByTaxPeriod(db, taxPeriodID);
                        var rtcItems = DatabaseSelector.TrackRTCItems(db, rtc.RTCHeaderID);

                        // DTC
                        var dtcItems = DatabaseSelector.TrackDTCItems(db, accrualCalc.Id);
                        var dtcItemMetas = EnumerableFilter.FilterByItemType(trackedExcelMetas, "DTC");
                        // The DTC groups are needed to find each DTC item's group by its
                        // CalculationGroupID inside the loop.
                        var dtcCalculationGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, accrualCalc.Id);

                        // TJ
                        var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, accrualCalc.Id);
                        // These lists start empty and are reloaded inside the CTL and RTL cases.
                        // Each call therefore sees the journal state left by the previous save.
                        var taxJournalItems = new List<TaxJournalItem>();
                        var companyJournals = new List<CompanyJournal>();

                        // CTL
                        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                        var ctl = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
                        var ctlItems = DatabaseSelector.TrackCTLItems(db, ctl.CTLHeaderID);
                        var ctlItemMetas = EnumerableFilter.FilterByItemType(trackedExcelMetas, "CTL");
                        var ctlCalculationGroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctl.CTLHeaderID);
                        var ctlHistoryTaxYears = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctl.CTLHeaderID);
                        // An empty TaxYear is the default when the CTL opening balance is not
                        // accepted or has no last accepted year.
                        TaxYear deferredTaxBalanceActiveTaxYear = new TaxYear();

                        var ctlOB = DatabaseSelector.SelectCTLOBHeaderByCompany(db, accrualCalc.CompanyId);

                        // The active year is loaded only when the opening balance is accepted and
                        // names a last accepted tax year.
                        if (ctlOB.IsAccepted && ctlOB.LastAcceptedTaxYearID != null)
                            deferredTaxBalanceActiveTaxYear = DatabaseSelector.SelectTaxYear(db, ctlOB.LastAcceptedTaxYearID.Value);

                        // The first and last entries of the history list are taken as returned.
                        // For an empty history, new TaxYear objects stand in, so later member
                        // access does not meet null.
                        var beforeFirstCTLTaxYear = ctlHistoryTaxYears.FirstOrDefault() ?? new TaxYear();
                        var lastCTLTaxYear = ctlHistoryTaxYears.LastOrDefault() ?? new TaxYear();
                        var ctlAGroup = EnumerableFilter.FilterByCode(ctlCalculationGroups, "CTL_A");
                        // The CTL_A items are limited to that group and to the last year in the
                        // CTL history.
                        var ctlAItems = EnumerableFilter.FilterByGroupAndTaxYear(ctlItems, ctlAGroup.CalculationGroupID, lastCTLTaxYear.TaxYearID);

                        // RTL
                        var rtl = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
                        var rtlItems = DatabaseSelector.TrackRTLItems(db, rtl.RTLHeaderID);
                        var rtlCalculationGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtl.RTLHeaderID);
                        var rtlHistoryTaxYears = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtl.RTLHeaderID);
                        // As with CTL, an empty TaxYear remains unless the RTL opening balance is
                        // accepted with a last accepted year.
                        TaxYear drtlActiveTaxYear = new TaxYear();

                        var rtlOB = DatabaseSelector.SelectRTLOBHeaderByCompany(db, accrualCalc.CompanyId);

                        if (rtlOB.IsAccepted && rtlOB.LastAcceptedTaxYearID != null)
                            drtlActiveTaxYear = DatabaseSelector.SelectTaxYear(db, rtlOB.LastAcceptedTaxYearID.Value);

                        var beforeFirstRTLTaxYear = rtlHistoryTaxYears.FirstOrDefault() ?? new TaxYear();
                        var lastRTLTaxYear = rtlHistoryTaxYears.LastOrDefault() ?? new TaxYear();
                        var rtlAGroup = EnumerableFilter.FilterByCode(rtlCalculationGroups, "RTL_A");
                        // The RTL_A items are limited to that group and to the last RTL history
                        // year.
                        var rtlAItems = EnumerableFilter.FilterByGroupAndTaxYear(rtlItems, rtlAGroup.CalculationGroupID, lastRTLTaxYear.TaxYearID);

                        // DISBS
                        var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, accrualCalc.CompanyId, taxPeriodID);
                        // The items are selected through their DISBSView, keeping those whose view
                        // belongs to this DISBS header.
                        var disbsItems = db.DISBSItem.Where(x => x.DISBSView.DISBSHeaderID == disbs.DISBSHeaderID).ToList();
                        var disbsItemMetas = EnumerableFilter.FilterByItemType(trackedExcelMetas, "DISBS");

                        // GLR
                        var glr = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, accrualCalc.CompanyId, accrualCalc.TaxPeriodId);
                        var glrItems = DatabaseSelector.TrackGLRItems(db, glr.GLRHeaderID);
                        var glrItemMetas = EnumerableFilter.FilterByItemType(trackedExcelMetas, "GLR");

                        // CBC
                        var cbc = DatabaseSelector.SelectCBCByTaxPeriod(db, taxPeriodID);

                        // Other
                        var isJournalUsingNewMethod = await ManagerLogic.IsNewJnlMethodValid(db, accrualCalc.DateCreated);

                        // mappingRemoved and mappingRemovedRanges are filled together, so entries
                        // at the same index belong to the same mapping.
                        var mappingRemoved = new List<WorksheetMapping>();
                        var mappingRemovedRanges = new List<CellRange>();
                        var dtcItemsAffected = new List<long>();
                        var requiredToRecalculate = new RequiresRecalculationAreas();

                        foreach (var wm in accrualMappings)
                        {
                            // The match keeps the first used row whose top-left row index minus
                            // one equals WorksheetRow. For example, WorksheetRow 4 matches a range
                            // whose TopLeft.Row is 5. If no row matches, the range is null.
                            var mappedRange = usedRowsWithoutTitles.FirstOrDefault(m => wm.WorksheetRow == m.TopLeft.Row - 1);

                            // The value stays zero when no row matched or the cell is not a clean
                            // number, and zero is then still written to the item.
                            decimal result = 0;

                            // Situations like inputting text into a column which should contain numbers, will result in an Invalid Cast exception
                            // meaning that trying to get the value of that cell will crash the entire calculation until the invalid cast has been rectified.
                            // this additional check makes sure that this doesn't happen and all cells are checked if they contain numbers.
                            if (mappedRange != null)
                            {
                                // The numeric value is read only when the cell holds a number and
                                // no error value. Any other cell leaves the result at zero rather
                                // than stopping the whole run.
                                if (!mappedRange[0, 0].Value.IsError && mappedRange[0, 0].Value.IsNumeric)
                                {
                                    var numericValue = mappedRange[0, 0].Value.NumericValue;
                                    // The double from the cell becomes a decimal before the sign
                                    // and percentage steps, so the arithmetic below is decimal.
                                    var mappedValue = Convert.ToDecimal(numericValue);

                                    // Worked example: a cell of 1234.5 with SignChange set becomes
                                    // -1234.5, and with Percentage 40 it becomes -1234.5 * 40 /
                                    // 100 = -493.8.
                                    if (wm.SignChange)
                                        mappedValue = -1 * mappedValue;

                                    // A Percentage of exactly 100 skips the scaling, leaving the
                                    // value unchanged.
                                    if (wm.Percentage != 100)
                                        mappedValue = mappedValue * wm.Percentage / 100;

                                    result = mappedValue;
                                }
                            }

                            // Decimal Math.Round without a mode rounds midpoints to even. With 2
                            // places, 0.125 becomes 0.12 and 0.135 becomes 0.14.
                            result = Math.Round(result, decimalPlaces);

                            // The tag's first part picks the area below, and its second part is
                            // used only to pick the RTCH subtype. An unknown first part matches no
                            // case, so nothing is written and the mapping is not marked for
                            // removal.
                            var itemTag = SelectHelper.DecodeTag(wm.ItemType);

                            switch (itemTag.Item1)
                            {
                                case "CTC":
                                    requiredToRecalculate.AddArea("CTC");
                                    var ctcItem = EnumerableFilter.FilterItem(ctcItems, wm.ItemID);
                                    var ctcItemMeta = EnumerableFilter.FilterByItemTypeSubtypeAndID(ctcItemMetas, "CTC", string.Empty, wm.ItemID);

                                    // A false return marks the mapping for removal, and its range
                                    // is stored at the same index, even when that range is null.
                                    if (CTCLogic.UpdateMappedItemValuePassthrough(db, ctcItem, ctcItemMeta, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    break;

                                case "RTC":
                                    requiredToRecalculate.AddArea("RTC");
                                    var rtcItem = EnumerableFilter.FilterItem(rtcItems, wm.ItemID);

                                    // RTC items are updated without an item meta, unlike CTC.
                                    if (RTCLogic.UpdateMappedRtcItemValuePassthrough(db, rtcItem, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    break;

                                // RTCH values are written onto the RTC header itself rather than
                                // onto an item, under the RTC recalculation area.
                                case "RTCH":
                                    requiredToRecalculate.AddArea("RTC");
                                    // Only the RTCH_TCR and RTCH_TCU subtypes are handled. Any
                                    // other subtype writes nothing and marks nothing for removal.
                                    switch (itemTag.Item2)
                                    {
                                        case "RTCH_TCR":
                                            if (RTCLogic.UpdateMappedTransitionalCreditRefinedPassthrough(db, rtc, result, lockInfo) == false)
                                            {
                                                mappingRemoved.Add(wm);
                                                mappingRemovedRanges.Add(mappedRange);
                                            }
                                            break;

                                        case "RTCH_TCU":
                                            if (RTCLogic.UpdateMappedTransitionalCreditUnrefinedPassthrough(db, rtc, result, lockInfo) == false)
                                            {
                                                mappingRemoved.Add(wm);
                                                mappingRemovedRanges.Add(mappedRange);
                                            }
                                            break;
                                    }
                                    break;

                                case "DTC":
                                    requiredToRecalculate.AddArea("DTC");
                                    var dtcItem = EnumerableFilter.FilterItem(dtcItems, wm.ItemID);
                                    var dtcItemMeta = EnumerableFilter.FilterByItem(dtcItemMetas, wm.ItemID);
                                    // The item's group is found from its CalculationGroupID, so
                                    // dtcItem must be found first.
                                    var dtcCalculationGroup = EnumerableFilter.FilterItem(dtcCalculationGroups, dtcItem.CalculationGroupID);

                                    // The DTC update also receives the calculation header, the tax
                                    // journal header ID, the precision, the journal-method flag
                                    // and the raw ItemType.
                                    if (DTCLogic.UpdateMappedItemValuePassthrough(db, accrualCalc, dtcItem, dtcItemMeta, dtcCalculationGroup, taxJournalHeader.TaxJournalHeaderID, decimalPlaces, isJournalUsingNewMethod, wm.ItemType, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    else
                                    {
                                        // Only DTC items whose update succeeded have their IDs
                                        // recorded.
                                        dtcItemsAffected.Add(dtcItem.DTCItemID);
                                    }
                                    break;

                                case "CTL":
                                    requiredToRecalculate.AddArea("CTL");
                                    var ctlItem = EnumerableFilter.FilterItem(ctlItems, wm.ItemID);
                                    var ctlItemMeta = EnumerableFilter.FilterByItemTypeSubtypeAndID(ctlItemMetas, "CTL", string.Empty, wm.ItemID);
                                    var ctlCalculationGroup = EnumerableFilter.FilterItem(ctlCalculationGroups, ctlItem.CalculationGroupID);
                                    // When the item has no CalculationItemID, an empty
                                    // CalculationItem is passed instead of querying with a null
                                    // ID.
                                    var ctlCalculationItem = ctlItem.CalculationItemID == null
                                        ? new CalculationItem()
                                        : DatabaseSelector.SelectCalculationItem(db, (long)ctlItem.CalculationItemID);

                                    // Journal items and company journals are reloaded for every
                                    // CTL mapping. Each update therefore works against rows saved
                                    // by the previous CTL or RTL mapping.
                                    taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
                                    companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, accrualCalc.CompanyId);
                                    var ctlYear = DatabaseSelector.SelectTaxYear(db, ctlItem.TaxYearID);

                                    if (CTLLogic.UpdateMappedItemValuePassthrough(db, taxPeriodID, ctlOB, ctlItem, ctlItemMeta, ctlAItems, ctlCalculationGroup, ctlCalculationItem, beforeFirstCTLTaxYear, ctlYear, deferredTaxBalanceActiveTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }

                                    // Changes are saved after every CTL mapping, not only at the
                                    // end of the loop as most other areas are. The next reload
                                    // then sees this mapping's effect.
                                    await db.SaveChangesAsync();
                                    break;

                                case "RTL":
                                    requiredToRecalculate.AddArea("RTL");
                                    var rtlItem = EnumerableFilter.FilterItem(rtlItems, wm.ItemID);
                                    var rtlCalculationgroup = EnumerableFilter.FilterItem(rtlCalculationGroups, rtlItem.CalculationGroupID);
                                    // As for CTL, a missing CalculationItemID gives an empty
                                    // CalculationItem.
                                    var rtlCalculationItem = rtlItem.CalculationItemID == null
                                        ? new CalculationItem() :
                                        DatabaseSelector.SelectCalculationItem(db, (long)rtlItem.CalculationItemID);

                                    taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
                                    companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, accrualCalc.CompanyId);
                                    var rtlYear = DatabaseSelector.SelectTaxYear(db, rtlItem.TaxYearID);

                                    // The RTL update takes no item meta, and it takes the RTL
                                    // opening balance and the years derived from the RTL history.
                                    if (RTLLogic.UpdateMappedItemValuePassthrough(db, taxPeriodID, rtlOB, rtlItem, rtlAItems, rtlCalculationgroup, rtlCalculationItem, beforeFirstRTLTaxYear, rtlYear, drtlActiveTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }

                                    // The same per-mapping save as CTL is done, so later RTL or
                                    // CTL mappings read the current journal state.
                                    await db.SaveChangesAsync();
                                    break;

                                case "DISBS":
                                    requiredToRecalculate.AddArea("DISBS");
                                    var disbsItem = EnumerableFilter.FilterItem(disbsItems, wm.ItemID);
                                    var disbsItemMeta = EnumerableFilter.FilterByItemTypeSubtypeAndID(disbsItemMetas, "DISBS", string.Empty, wm.ItemID);

                                    if (DISBSLogic.UpdateMappedItemValuePassthrough(db, disbsItem, disbsItemMeta, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    break;

                                case "GLR":
                                    requiredToRecalculate.AddArea("GLR");
                                    var glrItem = EnumerableFilter.FilterItem(glrItems, wm.ItemID);
                                    var glrItemMeta = EnumerableFilter.FilterByItem(glrItemMetas, wm.ItemID);

                                    // The GLR update also receives the mapping's ItemType,
                                    // alongside the item and its meta.
                                    if (GeneralLedgerReconLogic.UpdateMappedItemValuePassthrough(db, glrItem, glrItemMeta, wm.ItemType, result, lockInfo) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    break;

                                case "CBC":
                                    requiredToRecalculate.AddArea("CBC");
                                    // The CBC update is awaited and addressed by tax period and
                                    // ItemType, not by an item loaded before the loop.
                                    if ((await CBCLogic.UpdateMappedItemValue(db, taxPeriodID, wm.ItemType, result, lockInfo)) == false)
                                    {
                                        mappingRemoved.Add(wm);
                                        mappingRemovedRanges.Add(mappedRange);
                                    }
                                    break;
                            }
                        }

                        // Pending changes from all cases are saved before the recalculations, so
                        // they read the values just written.
                        await db.SaveChangesAsync();
                        // The three recalculations run in this order: the DTC journals for the
                        // calculation, then the journal for the tax period, then CTC.
                        await CalculationLogic.CalculateAllDTCJournals(db, accrualCalc.Id, lockInfo);
                        await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                        await CalculationLogic.CalculateCTC(db, accrualCalc.Id, lockInfo);

                        if (mappingRemoved.Count > 0)
                        {
                            // Only mappings whose update returned false are passed, with their
                            // ranges at matching indexes, and only after the recalculations have
                            // run.
                            await RemoveMappingRows(db, renderedWorkbookContainer, mappingRemovedRanges, mappingRemoved, lockInfo.UserID);
                        }
                    }
                }
            }
            finally
            {
                // A once-off lock is released whether the method completes, returns early or
                // throws after the lock was taken.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
