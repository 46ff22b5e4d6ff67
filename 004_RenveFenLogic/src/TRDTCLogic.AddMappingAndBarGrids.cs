using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using MoreLinq;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// Maps a deferred tax item to a row of the rendered reconciliation workbook and stores the
        /// row's value on the item. The dependent journals are then recalculated. The caller must
        /// be able to take the screen lock, or this method fails before anything changes.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int trYearID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If it cannot be taken, the finally block
            // does not run, so a lock held by someone else is never released here.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                DatabaseSelector.SelectTRYear(db, trYearID);

                var dbItem = DatabaseSelector.TrackTRDTCItem(db, itemID);

                var mappingContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);

                var renderedWorkbook = mappingContainer.RenderedWorkbook;

                // Get value from rendered report.
                var mappedItemValue = Convert.ToDecimal(renderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows().GetMappingInfo(row).Item3);

                // The value is rounded to the configured number of decimal places before it is
                // stored. For example, with 2 places, 1234.5678 becomes 1234.57, and a midpoint is
                // rounded to even.
                mappedItemValue = Math.Round(mappedItemValue, decimalPlaces);

                WorkbookLogic.AddMappingPassthrough(db, "TR", trYearID, itemType, itemID, row, lockInfo);

                UpdateMappedItemValuePassthrough(db, dbItem, decimalPlaces, itemType, mappedItemValue, lockInfo);

                // The mapping and the new item value must be saved before the calculations run,
                // because the calculations work from the saved state.
                await db.SaveChangesAsync();

                // The order matters. The item's own journal is recalculated first, then the year's
                // TRDTC totals, then the year's TR journal, so each step uses the result of the
                // one before it.
                await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);

                await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);

                await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
            }
            finally
            {
                // A once-off lock exists only for this call, so it is released whether the call
                // succeeds or throws. A longer-lived screen lock stays in place.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if NOT_YET_COMPILING // LoadBarGrid/PrintBarGrid/LoadTRESGrid/PrintTRESGrid: written for another model (db.TRYears/Groups/TRDTCMappings, GridUtils, BusinessSettings, RenveFenCalculationType, GridResult.RowList exist nowhere); no other copy
        /// <summary>
        /// Builds the deferred tax item grid for one tax reconciliation year. The items are
        /// rendered into a "TRDTC" workbook sheet and read back as columns and rows. HasData says
        /// whether the selected calculation has been run, and Locked says whether this user may
        /// edit.
        /// </summary>
        public static async Task<GridResult> LoadBarGrid(IRenveFenDbContext db, long itemID, int trYearID, LockInfo lockInfo, string[] roles, DTCOBAdjustType adjustmentType, bool inFC = false, decimal openingCA = 0, decimal openingTB = 0)
        {
            var trYear = db.TRYears.Find(trYearID);
            var calcToRender = await db.CalculationStates.FirstOrDefaultAsync(x => x.CalculationTypeID == RenveFenCalculationType.TaxReconciliation
                && x.ID == trYearID && x.IsCurrent);
            var calcs = await db.CalculationGroups.ToListAsync();

            var companyIncomeCategories = await db.CompanyIncomeCategories.ToListAsync();

            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            string locale = string.IsNullOrEmpty(GridUtils.LOCALE) ? BusinessSettings.GetLocale(db) : GridUtils.LOCALE;

            var groups = await db.Groups.ToListAsync();

            var items = await LoadTRDTCItems(db);

            // Adjusted keeps only non-final items and Final keeps only final items. Any other
            // value keeps the full list. Role filtering runs afterwards, on whichever subset is
            // left.
            items = adjustmentType == DTCOBAdjustType.Adjusted ? items.Where(x => x.IsFinal == false).ToList() : adjustmentType == DTCOBAdjustType.Final ? items.Where(x => x.IsFinal == true).ToList() : items;

            items = items.FilterByRoles(roles);
            
            var mappings = await db.TRDTCMappings.Where(x => x.TRYearID == trYearID).ToListAsync();

            var baseCurrency = BusinessSettings.GetBaseCurrency(db);
            var currencies = await db.Currencies.ToListAsync();
            // Takes the rate of the company's currency. If no currency matches the company's
            // CurrencyID, FirstOrDefault returns 0.
            decimal baseRate = currencies.Where(x => x.ID == trYear.Company.CurrencyID).Select(x => x.Rate).FirstOrDefault();

            var bCalc = false;
            var bLocked = false;
            var lockItem = await db.Locks.FindAsync(RenveFenCalculationType.CASummary, trYearID);

            var user = await db.Users.FindAsync(lockInfo.UserID);

            var calcType = RenveFenCalculationType.TaxReconciliation;

            // An itemID of 0 means no item is selected, so the status comes from the tax
            // reconciliation calculation. Otherwise a "CA" journal item takes its status from the
            // CASummary calculation.
            if (itemID == 0)
            {
                calcType = RenveFenCalculationType.TaxReconciliation;
            }
            else
            {
                var dbItem = db.TRDTCItems.Find(itemID);
                if(dbItem.JournalType == "CA")
                {
                    calcType = RenveFenCalculationType.CASummary;
                }
                else
                {
                    calcType = RenveFenCalculationType.TaxReconciliation;
                }

            }

            var currentCalculation = await db.CurrentCalculations.FindAsync(calcType, trYearID);

            bCalc = CalculationStatusLogic.IsCalculated(currentCalculation);
            // Locked is true when another user holds the CASummary lock for this year. It is also
            // true when a Consultant opens a company whose locking access is OnlyMe and that
            // belongs to another user. && binds tighter than ||, so these are two separate
            // grounds.
            bLocked = (lockItem?.IsLocked ?? false) && (lockItem.UserID != lockInfo.UserID) || user.Role == Role.Consultant && (trYear.Company.LockingAccessLevel == GroupAccessLevel.OnlyMe && trYear.Company.UserID != lockInfo.UserID);

            var xmlStr = WorkbookUtils.GetWorkbookStringFromStream(SpreadsheetUtils.GetMemoryStreamForExport(items, groups, calcs, companyIncomeCategories, inFC, baseCurrency, currencies, baseRate, decimalPlaces, openingCA, openingTB, locale, adjustmentType));
            var json = WorkbookUtils.GetJToken(xmlStr);

            var columns = BuildColumnList(json.GetSheet("TRDTC"));

            var grid = new GridResult
            {
                HasData = bCalc,
                Locked = bLocked,
                ColumnList = columns
            };

            grid.RowList = new RowList(json.GetRowGroupsForGrid("TRDTC").BuildRowList2(), columns);

            if (grid.RowList.Count == 0)
            {
                // When the rendered sheet gives no rows, the grid is filled with a fixed number of
                // rows, so the client still gets a grid of that size.
                grid.RowList = new RowList(94);
            }

            // Styles are ordered by cell and then by version, so entries for the same cell keep a
            // stable order.
            var styles = db.RenveFenStyles
                .Where(x => x.SheetName == "TRDTC")
                .OrderBy(x => x.Row)
                .ThenBy(x => x.Column)
                .ThenBy(x => x.MajorVersion)
                .ThenBy(x => x.MinorVersion).ToList();

            grid.StyleList = styles.ToRenveFenStyleList();

            grid.LockSummary = await LockLogic.GetLockSummary(db, lockInfo);

            grid.LockSummaryDictionary = await LockLogic.GetLockSummaryDictionary(db, lockInfo, RenveFenCalculationType.TaxReconciliation);

            return grid;
        }

        /// <summary>
        /// This is the print version of LoadBarGrid. It renders the same TRDTC sheet, but it has no
        /// lock or calculation state and no fallback empty rows. Its styles are not ordered.
        /// </summary>
        public static async Task<PrintData> PrintBarGrid(IRenveFenDbContext db, string[] roles, long itemID, int trYearID, LockInfo lockInfo, DTCOBAdjustType? adjustmentType, bool inFC = false, decimal openingCA = 0, decimal openingTB = 0)
        {
            var trYear = db.TRYears.Find(trYearID);
            var calcToRender = await db.CalculationStates.FirstOrDefaultAsync(x => x.CalculationTypeID == RenveFenCalculationType.TaxReconciliation
                && x.ID == trYearID && x.IsCurrent);
            var calcs = await db.CalculationGroups.ToListAsync();


            var companyCurrencyId = trYear.Company.CurrencyID;
            var companyIncomeCategories = await db.CompanyIncomeCategories.ToListAsync();

            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            string locale = string.IsNullOrEmpty(GridUtils.LOCALE) ? BusinessSettings.GetLocale(db) : GridUtils.LOCALE;

            var groups = await db.Groups.ToListAsync();

            var items = await LoadTRDTCItems(db);

            // adjustmentType is nullable here. A null value matches neither branch, so all items
            // are kept.
            items = adjustmentType == DTCOBAdjustType.Adjusted ? items.Where(x => x.IsFinal == false).ToList() : adjustmentType == DTCOBAdjustType.Final ? items.Where(x => x.IsFinal == true).ToList() : items;

            items = items.FilterByRoles(roles);

            var mappings = await db.TRDTCMappings.Where(x => x.TRYearID == trYearID).ToListAsync();

            var baseCurrency = BusinessSettings.GetBaseCurrency(db);
            var currencies = await db.Currencies.ToListAsync();
            decimal baseRate = currencies.Where(x => x.ID == trYear.Company.CurrencyID).Select(x => x.Rate).FirstOrDefault();

            var xmlStr = WorkbookUtils.GetWorkbookStringFromStream(SpreadsheetUtils.GetMemoryStreamForExport(items, groups, calcs, companyIncomeCategories, inFC, baseCurrency, currencies, baseRate, decimalPlaces, openingCA, openingTB, locale, adjustmentType));

            var json = WorkbookUtils.GetJToken(xmlStr);

            var printData1 = new PrintData
            {
                ColumnList = BuildColumnList(json.GetSheet("TRDTC")),
                StyleList = db.RenveFenStyles.Where(x => x.SheetName == "TRDTC").ToRenveFenStyleList()
            };

            printData1.RowList = new RowList(json.GetRowGroupsForGrid("TRDTC").BuildRowList2(), printData1.ColumnList);

            return printData1;
        }

        /// <summary>
        /// Builds the "TRES" grid. It is rendered with the year's tax rate and the company
        /// currency. The workbook XML is also returned to the client in Xml.
        /// </summary>
        public static async Task<GridResult> LoadTRESGrid(IRenveFenDbContext db, long itemID, int trYearID, LockInfo lockInfo, string[] roles, DTCOBAdjustType adjustmentType, bool inFC = false, decimal openingCA = 0, decimal openingTB = 0)
        {
            TRYear trYear = db.TRYears.Find(trYearID);
            CalculationState calcToRender = await db.CalculationStates.FirstOrDefaultAsync(x => x.CalculationTypeID == RenveFenCalculationType.TaxReconciliation
                && x.ID == trYearID && x.IsCurrent);
            List<CalculationGroup> calcs = await db.CalculationGroups.ToListAsync();


            var companyCurrencyId = trYear.Company.CurrencyID;
            var companyIncomeCategories = await db.CompanyIncomeCategories.ToListAsync();
            // FindAsync returns null when the company's currency is missing, so reading Rate from
            // it below would then throw.
            var currency = await db.Currencies.FindAsync(companyCurrencyId);

            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            string locale = string.IsNullOrEmpty(GridUtils.LOCALE) ? BusinessSettings.GetLocale(db) : GridUtils.LOCALE;

            List<Group> groups = await db.Groups.ToListAsync();

            List<TRDTCItem> items = await LoadTRDTCItems(db);

            items = adjustmentType == DTCOBAdjustType.Adjusted ? items.Where(x => x.IsFinal == false).ToList() : adjustmentType == DTCOBAdjustType.Final ? items.Where(x => x.IsFinal == true).ToList() : items;

            items = items.FilterByRoles(roles);

            List<TRDTCMapping> mappings = await db.TRDTCMappings.Where(x => x.TRYearID == trYearID).ToListAsync();

            decimal baseRate = currency.Rate;

            // TaxRate is stored as a percentage and is turned into a fraction here. For example,
            // 28 becomes 0.28.
            var taxRate = trYear.TaxRate / 100m;

            var bCalc = false;
            var bLocked = false;
            var lockItem = await db.Locks.FindAsync(RenveFenCalculationType.CASummary, trYearID);

            User user = await db.Users.FindAsync(lockInfo.UserID);

            var calcType = RenveFenCalculationType.TaxReconciliation;

            if (itemID == 0)
            {
                calcType = RenveFenCalculationType.TaxReconciliation;
            }
            else
            {
                var dbItem = db.TRDTCItems.Find(itemID);
                if (dbItem.JournalType == "CA")
                {
                    calcType = RenveFenCalculationType.CASummary;
                }
                else
                {
                    calcType = RenveFenCalculationType.TaxReconciliation;
                }

            }

            CurrentCalculation currentCalculation = await db.CurrentCalculations.FindAsync(calcType, trYearID);

            bCalc = CalculationStatusLogic.IsCalculated(currentCalculation);
            bLocked = (lockItem?.IsLocked ?? false) &&  (lockItem.UserID != lockInfo.UserID) || user.Role == Role.Consultant && (trYear.Company.LockingAccessLevel == GroupAccessLevel.OnlyMe && trYear.Company.UserID != lockInfo.UserID);

            // bCalc is passed into the render, so the sheet contents depend on whether the
            // calculation has been run.
            var xmlStr = (WorkbookUtils.GetWorkbookStringFromStream(SpreadsheetUtils.GetMemoryStreamForTRESExport(items, groups, calcs, companyIncomeCategories, bCalc, inFC, baseRate, currency, decimalPlaces, openingCA, openingTB, locale, adjustmentType, taxRate)));

            var json = WorkbookUtils.GetJToken(xmlStr);

            var columns = BuildTRESColumnList(json.GetSheet("TRES"));

            var grid = new GridResult
            {
                Xml = xmlStr,
                HasData = bCalc,
                Locked = bLocked,
                ColumnList = columns
            };

            grid.RowList = new RowList(json.GetRowGroupsForGrid("TRES").BuildTRESRowList(), columns);

            if (grid.RowList.Count == 0)
            {
                // When the TRES sheet gives no rows, the grid is filled with a fixed number of
                // rows, the same as in the TRDTC grid.
                grid.RowList = new RowList(69);
            }

            var styles = await db.RenveFenStyles
                .Where(x => x.SheetName == "TRES")
                .OrderBy(x => x.Row)
                .ThenBy(x => x.Column)
                .ThenBy(x => x.MajorVersion)
                .ThenBy(x => x.MinorVersion)
                .ToListAsync();

            grid.StyleList = styles.ToRenveFenStyleList();

            grid.LockSummary = await LockLogic.GetLockSummary(db, lockInfo);

            grid.LockSummaryDictionary = await LockLogic.GetLockSummaryDictionary(db, lockInfo, RenveFenCalculationType.TaxReconciliation);

            return grid;
        }

        /// <summary>
        /// This is the print version of LoadTRESGrid. Its calculation status always comes from the
        /// tax reconciliation calculation, whatever itemID is given, and it does no lock check.
        /// </summary>
        public static async Task<PrintData> PrintTRESGrid(IRenveFenDbContext db, string[] roles, long itemID, int trYearID, LockInfo lockInfo, DTCOBAdjustType? adjustmentType, bool inFC = false, decimal openingCA = 0, decimal openingTB = 0)
        {
            TRYear trYear = db.TRYears.Find(trYearID);
            CalculationState calcToRender = await db.CalculationStates.FirstOrDefaultAsync(x => x.CalculationTypeID == RenveFenCalculationType.TaxReconciliation
                && x.ID == trYearID && x.IsCurrent);
            List<CalculationGroup> calcs = await db.CalculationGroups.ToListAsync();


            var companyCurrencyId = trYear.Company.CurrencyID;
            var companyIncomeCategories = await db.CompanyIncomeCategories.ToListAsync();
            var currency = await db.Currencies.FindAsync(companyCurrencyId);

            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            string locale = string.IsNullOrEmpty(GridUtils.LOCALE) ? BusinessSettings.GetLocale(db) : GridUtils.LOCALE;

            List<Group> groups = await db.Groups.ToListAsync();

            List<TRDTCItem> items = await LoadTRDTCItems(db);

            items = adjustmentType == DTCOBAdjustType.Adjusted ? items.Where(x => x.IsFinal == false).ToList() : adjustmentType == DTCOBAdjustType.Final ? items.Where(x => x.IsFinal == true).ToList() : items;

            items = items.FilterByRoles(roles);

            List<TRDTCMapping> mappings = await db.TRDTCMappings.Where(x => x.TRYearID == trYearID).ToListAsync();

            decimal baseRate = currency.Rate;

            var taxRate = trYear.TaxRate / 100m;

            var bCalc = false;

            CurrentCalculation currentCalculation = await db.CurrentCalculations.FindAsync(RenveFenCalculationType.TaxReconciliation, trYearID);

            bCalc = CalculationStatusLogic.IsCalculated(currentCalculation);
            
            var xmlStr = (WorkbookUtils.GetWorkbookStringFromStream(SpreadsheetUtils.GetMemoryStreamForTRESExport(items, groups, calcs, companyIncomeCategories, bCalc, inFC, baseRate, currency, decimalPlaces, openingCA, openingTB, locale, adjustmentType, taxRate)));

            var json = WorkbookUtils.GetJToken(xmlStr);

            var columns = BuildTRESColumnList(json.GetSheet("TRES"));

            var printData1 = new PrintData
            {
                ColumnList = columns,
                StyleList = db.RenveFenStyles.Where(x => x.SheetName == "TRES").ToRenveFenStyleList()
            };

            printData1.RowList = new RowList(json.GetRowGroupsForGrid("TRES").BuildTRESRowList(), columns);

            return printData1;
        }
#endif
    }
}
