/*
 * Adds and removes user-defined rows in the income tax liability (ITL) history group, and maps a
 * workbook cell value onto an ITL item. Each public method takes the screen lock first, and its
 * finally block releases that lock when it is once-off. Adding and deleting choose between two
 * paths. If the company's opening-balance ITL header is accepted, the work happens on the
 * per-period ITL header. Otherwise it happens on the opening-balance header, and only for the
 * company's first calculation period. Both paths save changes, then recalculate the ITL and the
 * tax journal. They return early without recalculating when there is nothing to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        /// <summary>
        /// Creates a calculation item named name in the "ITL_H" group and gives it a zero-valued
        /// row for every historical tax year. A duplicate display text in that group raises a
        /// ValidationException before anything is created.
        /// </summary>
        public static void AddItem(IRenveFenDbContext db, int taxPeriodID, string name, LockInfo lockInfo)
        {
            // Fails here if the lock cannot be taken, so the finally block never runs for a lock
            // this call does not hold.
            AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                CalcHeader calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                ITLOBHeader obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);
                // An accepted opening balance means the history now belongs to the period's own
                // ITL header rather than the opening-balance header.
                if (obITL.IsAccepted == true)
                {
                    ITLHeader itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);
                    List<TaxYear> historicalYears = FetchHelper.SelectTaxYearsForITLHistoryByITLHeader(db, itlHeader.ITLHeaderID);
                    CalculationGroup itlCalcGroup = FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID)
                        .FilterByCode("ITL_H");
                    foreach (CalculationItem calcItemItl in FetchHelper.SelectCalculationItemsITLByITLHeaderAndGroup(db, itlHeader.ITLHeaderID, itlCalcGroup.CalculationGroupID))
                    {
                        // Matching is an exact, case-sensitive string comparison on DisplayText,
                        // so "Tax" and "tax" count as different items.
                        if (calcItemItl.DisplayText == name)
                        {
                            throw new ValidationException("There is already an existing item in this group with the same description.");
                        }
                    }
                    // With no historical years the method returns before creating anything. The
                    // finally block still runs, but no recalculation happens.
                    if (historicalYears.LastOrDefault() == null)
                        return;
                    // The sequence of 999999 places the new item after the existing ones, and the
                    // resequencing call below then renumbers the group in order.
                    CalculationItem newCalcItem = CreateHelper.CreateCalculationItem(db, itlCalcGroup.CalculationGroupID, null, name, 999999, true, null, lockInfo, true);
                    ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, itlCalcGroup.CalculationGroupID);
                    foreach (TaxYear hYear in historicalYears)
                    {
                        // Both values start at zero; users or mappings fill them in later.
                        CreateHelper.CreateITLItem(db, itlHeader.ITLHeaderID, itlCalcGroup.CalculationGroupID, newCalcItem.CalculationItemID, hYear.TaxYearID, 0, 0, lockInfo, false);

                    }
                    db.SaveChanges();
                }
                else
                {
                    CalcHeader firstCalcInPeriodId = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyID);
                    ITLHeader itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);
                    // This path continues only when this is the company's first calculation period
                    // and the period's ITL header has CreatedByUserID equal to 0. Any other case
                    // returns without changes.
                    if (firstCalcInPeriodId.TaxPeriodID != taxPeriodID || itlHeader.CreatedByUserID != 0)
                        return;
                    List<TaxYear> historicalYears = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, obITL.ITLOBHeaderID);
                    // The opening-balance group comes from the company's calculation template
                    // found by the name "Income Tax Liability", not from the ITL header.
                    CalculationTemplate obITLTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyID, "Income Tax Liability");
                    CalculationGroup obITLCalcGroup = DatabaseSelector.SelectCalculationGroupsByTemplate(db, obITLTemplate.CalculationTemplateID)
                        .FilterByCode("ITL_H");
                    foreach (CalculationItem calcItemObITL in FetchHelper.SelectCalculationItemsITLOBByITLOBHeaderAndGroup(db, obITL.ITLOBHeaderID, obITLCalcGroup.CalculationGroupID))
                    {
                        if (calcItemObITL.DisplayText == name)
                        {
                            throw new ValidationException("There is already an existing item in this group with the same description.");
                        }
                    }
                    if (historicalYears.LastOrDefault() == null)
                        return;
                    CalculationItem obItemCalcItem = CreateHelper.CreateCalculationItem(db, obITLCalcGroup.CalculationGroupID, null, name, 999999, true, null, lockInfo, true);
                    ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, obITLCalcGroup.CalculationGroupID);
                    foreach (TaxYear hYear in historicalYears)
                    {
                        CreateHelper.CreateITLOBItem(db, obITL.ITLOBHeaderID, obITLCalcGroup.CalculationGroupID, obItemCalcItem.CalculationItemID, hYear.TaxYearID, 0, 0, lockInfo, false);
                    }
                    db.SaveChanges();
                }
                // Recalculation runs after SaveChanges, so it works from the stored rows, and the
                // journal is calculated after the ITL it depends on.
                CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
                CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Removes a calculation item from the history group, along with its per-year rows. On the
        /// accepted path it also removes each row's ITL worksheet mapping.
        /// </summary>
        public static void DeleteItem(IRenveFenDbContext db, int taxPeriodID, long calculationItemID, LockInfo lockInfo)
        {
            AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                CalcHeader calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                ITLOBHeader obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);
                if (obITL.IsAccepted == true)
                {
                    ITLHeader itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);
                    // The value returned by _detachITLItem is the key passed to FilterItem to
                    // locate the calculation item whose rows are removed.
                    long companyID = _detachITLItem(db, itlHeader.ITLHeaderID, calculationItemID, lockInfo);
                    var itemToDetach = FetchHelper.SelectCalculationItemsITLByITLHeader(db, itlHeader.ITLHeaderID)
                        .FilterItem(companyID);
                    // The rows are loaded through tracking calls so that the Remove calls below
                    // act on entities the context already tracks.
                    var itlItems = DatabaseSelector.TrackITLItems(db, itlHeader.ITLHeaderID);
                    var historicalYears = FetchHelper.SelectTaxYearsForITLHistoryByITLHeader(db, itlHeader.ITLHeaderID);

                    CalculationGroup itlCalcGroup = FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID)
                        .FilterByCode("ITL_H");
                    var excelMetas = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", itlHeader.TaxPeriodID)
                        .FilterByType("ITL");

                    foreach (TaxYear hYear in historicalYears)
                    {
                        var itlItem = itlItems.FilterByGroupTaxYearAndCalculationItem(itemToDetach.CalculationGroupID, hYear.TaxYearID, itemToDetach.CalculationItemID);
                        // Only rows with a non-zero CreatedByUserID are removed; rows where it is
                        // 0 are left in place. The mapping check below uses the same rule.
                        if (itlItem.CreatedByUserID != 0)
                        {
                            // Mappings are matched on type "ITL", an empty subtype and the ITL
                            // item's ID. The mapping is removed before its item.
                            var excelMeta = excelMetas.FilterDetail("ITL", string.Empty, itlItem.ITLItemID);
                            if (excelMeta.CreatedByUserID != 0)
                            {
                                db.WorksheetMapping.Remove(excelMeta);
                                LogLogic.LogDelete(db.TransactionID, excelMeta, lockInfo.UserID);
                                // Removing the entity from the local lists as well keeps later
                                // years in this loop from matching a row that is already marked
                                // for deletion.
                                excelMetas.Remove(excelMeta);
                            }
                            db.ITLItem.Remove(itlItem);
                            LogLogic.LogDelete(db.TransactionID, itlItem, lockInfo.UserID);
                            itlItems.Remove(itlItem);
                        }
                    }
                    // The calculation item goes last, after the rows that reference it. Every
                    // delete is logged under the context's transaction ID with the acting user.
                    var calcItemToRemove = DatabaseSelector.TrackCalculationItem(db, itemToDetach.CalculationItemID);
                    db.CalculationItem.Remove(calcItemToRemove);
                    LogLogic.LogDelete(db.TransactionID, calcItemToRemove, lockInfo.UserID);
                    db.SaveChanges();
                }
                else
                {
                    CalcHeader firstCalcInPeriodId = DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyID);
                    ITLHeader itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);
                    // Uses the same first-period guard as AddItem. Opening-balance rows have no
                    // worksheet mappings to clear.
                    if (firstCalcInPeriodId.TaxPeriodID != taxPeriodID || itlHeader.CreatedByUserID != 0)
                        return;
                    var itemToDetach = FetchHelper.SelectCalculationItemsITLOBByITLOBHeader(db, obITL.ITLOBHeaderID)
                        .FilterItem(calculationItemID);
                    var itemsInHeader = DatabaseSelector.TrackITLOBItems(db, obITL.ITLOBHeaderID);
                    var historicalYears = FetchHelper.SelectTaxYearsForITLOBHistoryByITLOBHeader(db, obITL.ITLOBHeaderID);

                    CalculationTemplate obITLTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyID, "Income Tax Liability");
                    CalculationGroup obITLCalcGroup = DatabaseSelector.SelectCalculationGroupsByTemplate(db, obITLTemplate.CalculationTemplateID)
                        .FilterByCode("ITL_H");
                    foreach (TaxYear hYear in historicalYears)
                    {
                        var itemInHeader = itemsInHeader.FilterByGroupTaxYearAndCalculationItem(itemToDetach.CalculationGroupID, hYear.TaxYearID, itemToDetach.CalculationItemID);
                        if (itemInHeader.CreatedByUserID != 0)
                        {
                            db.ITLOBItem.Remove(itemInHeader);
                            LogLogic.LogDelete(db.TransactionID, itemInHeader, lockInfo.UserID);
                            itemsInHeader.Remove(itemInHeader);
                        }
                    }
                    var calcItemToRemove = DatabaseSelector.TrackCalculationItem(db, itemToDetach.CalculationItemID);
                    db.CalculationItem.Remove(calcItemToRemove);
                    LogLogic.LogDelete(db.TransactionID, calcItemToRemove, lockInfo.UserID);
                    db.SaveChanges();
                }

                CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
                CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Reads the value at the given mapping-sheet row of the period's stored workbook and
        /// records the mapping for the ITL item itemID. It then pushes the rounded value into that
        /// item and recalculates.
        /// </summary>
        public static void AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // The number of decimal places set here is used both to round the cell value and
                // by the value update further down.
                var decimalPlaces = GlobalLogic.GetDecimalPlaces(db);

                CalcHeader calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                TaxJournalHeader journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.CalcHeaderID);
                List<TaxJournalItem> journalItems = DatabaseSelector.TrackTaxJournalItems(db, journalHeader.TaxJournalHeaderID);
                List<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calcHeader.CompanyID);

                ITLItem itlItem = DatabaseSelector.TrackITLItem(db, itemID);
                // The mapping is looked up before AddMappingPassthrough runs, so meta reflects
                // what was stored before this call.
                ExcelMeta meta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodID)
                    .FilterByItemTypeSubtypeAndID("ITL", string.Empty, itemID);
                ITLHeader itlHeader = DatabaseSelector.SelectITLHeader(db, itlItem.ITLHeaderID);
                ITLOBHeader obITL = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

                List<CalculationGroup> itlCalcGroups = FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID);
                CalculationGroup itlCalcGroup = itlCalcGroups.FilterItem(itlItem.CalculationGroupID);
                CalculationItem itlCalcItem = DatabaseSelector.SelectCalculationItem(db, itlItem.CalculationItemID);
                List<ITLItem> itlItems = DatabaseSelector.SelectITLItems(db, itlHeader.ITLHeaderID);

                List<TaxYear> historicalYears = FetchHelper.SelectTaxYearsForITLHistoryByITLHeader(db, itlHeader.ITLHeaderID);
                // The last historical year is the current one. Its TaxYearID is read directly, so
                // the period needs at least one historical year.
                TaxYear currentHistoricalYear = historicalYears.LastOrDefault();

                var aCalcGroup = itlCalcGroups.FilterByCode("ITL_A");
                // The row for the current year in the "ITL_A" group is passed on as the obItem
                // argument.
                var aItem = itlItems.FilterByGroupAndTaxYear(aCalcGroup.CalculationGroupID, currentHistoricalYear.TaxYearID);

                TaxYear hYear = DatabaseSelector.SelectTaxYear(db, itlItem.TaxYearID);
                // An empty TaxYear stands in when the opening balance is not accepted. When it is
                // accepted, LastAcceptedTaxYearID is cast to int and must therefore have a value.
                TaxYear lastAcceptedTaxYear = new TaxYear();
                if (obITL.IsAccepted == true)
                    lastAcceptedTaxYear = DatabaseSelector.SelectTaxYear(db, (int)obITL.LastAcceptedTaxYearID);

                TaxYear hYearFirst = historicalYears.FirstOrDefault();
                var ws = DatabaseSelector.SelectWorkbookByCalculationTypeAndID(db, "TP", taxPeriodID);
                // The workbook is rebuilt from the stored original file bytes, not taken from a
                // live sheet.
                var wb = WorkbookUtils.OpenWorkbook(ws.OriginalFile);
                var mapWs = WorkbookUtils.GetMappingWorksheet(wb);
                var activeRows = WorkbookUtils.GetUsedRows(mapWs);
                var val = WorkbookUtils.GetMappingInfo(activeRows, row);
                // The third element of the mapping info for the row is the cell value. For
                // example, 1234.567 with two decimal places rounds to 1234.57 before use.
                var decVal = Convert.ToDecimal(val.Item3);
                decVal = Math.Round(decVal, decimalPlaces);
                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);

                // The first historical year is passed as currentYear and the item's own tax year
                // as valueYear.
                UpdateMappedItemValuePassthrough(db, taxPeriodID, obITL, itlItem, meta, aItem, itlCalcGroup, itlCalcItem, hYearFirst, hYear, lastAcceptedTaxYear, journalHeader, journalItems, companyJournals, decimalPlaces, decVal, lockInfo);
                db.SaveChanges();
                CalculationLogic.CalculateITL(db, taxPeriodID, lockInfo);
                CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Applies a mapped value to an ITL item through UpdateCellValuePassthrough, passing three
        /// empty strings. It returns true when the update was made.
        /// </summary>
        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, int taxPeriodID, ITLOBHeader obITL, ITLItem itlItem, ExcelMeta meta, ITLItem obItem, CalculationGroup itemCalcGroup, CalculationItem itemCalcItem, TaxYear currentYear, TaxYear valueYear, TaxYear lastAcceptedYear, TaxJournalHeader journalHeader, IEnumerable<TaxJournalItem> journalItems, IEnumerable<CompanyJournal> companyJournals, int decimalPlaces, decimal value, LockInfo lockInfo)
        {
            // Items with CreatedByUserID equal to 0 are not updated and give false. The caller
            // then decides what to do; AddMapping ignores the result.
            if (itlItem.CreatedByUserID != 0)
            {
                UpdateCellValuePassthrough(db, itlItem, meta, taxPeriodID, value, string.Empty, string.Empty, string.Empty, obITL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                return true;
            }
            return false;
        }
    }
}
