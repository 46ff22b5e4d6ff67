using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic {
    public static partial class CTLLogic {
        private static readonly LoggerAdapter _vecLog = LogManagerAdapter.GetLogger(typeof(CTLLogic));

#if OTHER_VERSION // another copy of this member: CTLLogic.DeleteLastYearAndGetXML.cs; this one is of another version (db.TaxPeriodAPI/OBCTLAPI declared nowhere)
        /// <summary>
        /// Returns quietly when the tax period or its last CTL year cannot be found.
        /// </summary>
        public static async Task DeleteLastYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo) {
            using (_vecLog.EnterTrace(1, new { db, taxPeriodID, lockInfo })) {
                var tp = await db.TaxPeriodAPI.GetAsync(taxPeriodID);
                if (tp == null) return;

                var ty = tp.TaxYear1;

                var lastYear = await ty.GetLastYearAsync(TaxYear.TaxYears.CTL);
                if (lastYear == null) return;

                // Only items whose TaxYear equals the last CTL year are removed; items of every
                // other year stay.
                var obCTL = await db.OBCTLAPI.GetObCTLForTaxPeriodAsync(taxPeriodID);
                if (obCTL == null) return;
                var itemYears = obCTL.OBCTLItems.Where(f => f.TaxYear == lastYear).ToList();
                if (itemYears.Any()) {
                    foreach (var delItem in itemYears) {
                        db.OBCTLItemAPI.Delete(delItem);
                    }
                }
                // Saves even when nothing was deleted. Unlike the other changes here, this one
                // does not refresh the lock.
                await db.SaveChangesAsync();
            }
        }
#endif

#if OTHER_VERSION // another copy of this member: CTLLogic.AddItem.cs; this one is of another version (db.TaxPeriodAPI/OBCTLAPI declared nowhere)
        public static async Task AddItem(IRenveFenDbContext db, int taxPeriodID, string name, LockInfo lockInfo) {
            using (_vecLog.EnterTrace(1, new { db, taxPeriodID, name, lockInfo })) {
                var tp = await db.TaxPeriodAPI.GetAsync(taxPeriodID);
                if (tp == null) return;

                var ty = tp.TaxYear1;
                var company = tp.Company1;

                // Builds the opening-balance grid with no server version service and no roles,
                // only to hand it to GridLogic.AddItem.
                var grid = await CreateCTLOBXML(db, null, taxPeriodID, lockInfo, null);
                // The lock is refreshed only when GridLogic.AddItem reports that the item was
                // added.
                if (await GridLogic.AddItem(db, taxPeriodID, grid, name, lockInfo)) {
                    // A failed lock refresh returns early, but the added item is not undone.
                    if (!await LockLogic.UpdateLock(db, taxPeriodID, lockInfo)) return;
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member: CTLLogic.DeleteItem.cs; this one is of another version (db.TaxPeriodAPI/OBCTLAPI declared nowhere)
        public static async Task DeleteItem(IRenveFenDbContext db, int taxPeriodID, long calculationItemID, LockInfo lockInfo) {
            using (_vecLog.EnterTrace(1, new { db, taxPeriodID, calculationItemID, lockInfo })) {
                var tp = await db.TaxPeriodAPI.GetAsync(taxPeriodID);
                if (tp == null) return;

                var ty = tp.TaxYear1;

                var obCTL = await db.OBCTLAPI.GetObCTLForTaxPeriodAsync(taxPeriodID);
                // A tax period without an opening-balance header, or without a matching item,
                // returns before the lock is refreshed.
                if (obCTL == null) return;

                var obItem = obCTL.OBCTLItems.FirstOrDefault(f => f.CalculationItemID == calculationItemID);
                if (obItem == null) return;

                // Only items with a positive CreatedByUserID are deleted; an item with zero or a
                // negative value stays in place, yet the lock below is still refreshed.
                if (obItem.CreatedByUserID > 0) {
                    db.OBCTLItemAPI.Delete(obItem);
                    await db.SaveChangesAsync();
                }

                await LockLogic.UpdateLock(db, taxPeriodID, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member: CTLLogic.AddMapping.cs; this one is of another version (db.TaxPeriodAPI/OBCTLAPI/ExcelMetaAPI declared nowhere)
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo) {
            using (_vecLog.EnterTrace(1, new { db, taxPeriodID, itemType, itemID, row, lockInfo })) {
                var tp = await db.TaxPeriodAPI.GetAsync(taxPeriodID);
                if (tp == null) return;

                ExcelMeta excelMeta;
                var obItem = await db.ObCTLItemDataAPI.GetAsync(itemID);
                if (obItem != null) {
                    excelMeta = obItem.ExcelMeta;
                    var meta = await db.ExcelMetaAPI.GetAsync(excelMeta.ExcelMetaID);
                    // The existing cell reference is shifted by OffsetCellRef on the tracked
                    // entity, so the change is written by the SaveChangesAsync below.
                    meta.CellRef = ExcelLogic.OffsetCellRef(meta.CellRef);
                } else {
                    // With no stored item for itemID, the id is read as a calculation item; if
                    // none exists either, calcItem is null and the next line throws.
                    var calcItem = await db.CalculationItemAPI.GetAsync(itemID);
                    excelMeta = new ExcelMeta(calcItem.DisplayText, false, ExcelLogic.GetCellRefForRow(row), calcItem.ChapterCode, calcItem.ParagraphNo, itemType);
                }
                // The cell item must be built from the entity returned by AddAsync rather than the
                // one passed in.
                excelMeta = await db.ExcelMetaAPI.AddAsync(excelMeta);
                var obCTL = await db.OBCTLAPI.GetObCTLForTaxPeriodAsync(taxPeriodID);
                if (obCTL == null) return;
                var cellItem = new CTLOBItem(obCTL, itemType, excelMeta);
                db.OBCTLItemAPI.Add(cellItem);
                await db.SaveChangesAsync();

                await LockLogic.UpdateLock(db, taxPeriodID, lockInfo);
            }
        }
#endif

        internal static bool UpdateMappedItemValuePassthrough(
            IRenveFenDbContext db,
            int taxPeriodId,
            CTLOBHeader obCTL,
            CTLItem ctlItem,
            ExcelMeta meta,
            CTLItem obItem,
            CalculationGroup itemCalcGroup,
            CalculationItem itemCalcItem,
            TaxYear currentYear,
            TaxYear valueYear,
            TaxYear lastAcceptedYear,
            TaxJournalHeader journalHeader,
            IEnumerable<TaxJournalItem> journalItems,
            IEnumerable<CompanyJournal> companyJournals,
            int decimalPlaces,
            decimal value,
            LockInfo lockInfo) {
            using (_vecLog.EnterTrace(2, new { db, taxPeriodId, obCTL, ctlItem, meta, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, value, lockInfo })) {
                // Items with CreatedByUserID of zero are not passed through; false tells the
                // caller no cell update was made, true means the update was handed on.
                if (ctlItem.CreatedByUserID == 0) return false;

                UpdateCellValuePassthrough(db, ctlItem, meta, taxPeriodId, value, string.Empty, string.Empty, string.Empty, obCTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                return true;
            }
        }

        internal static async Task<GridResult> CreateCTLOBXML(IRenveFenDbContext db, Services.IServerVersionInfoService serverVersionInfoService, int taxPeriodId, LockInfo lockInfo, string[] roles) {
            using (_vecLog.EnterTrace(1, new { db, serverVersionInfoService, taxPeriodId, lockInfo, roles })) {
                // Always asks CreateCTLXML for the opening-balance variant (true).
                return await CreateCTLXML(db, serverVersionInfoService, taxPeriodId, true, lockInfo, roles);
            }
        }
    }
}
