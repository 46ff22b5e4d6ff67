/*
 * Records controlled-foreign-company history events and maps a workbook value onto a CFC
 * calculation item. The history path either creates a new entity or loads an existing one by id,
 * overwrites its fields and audit stamps, and saves. The mapping path takes a screen lock, reads
 * the mapped row's value from the tax period's rendered workbook, stores the mapping and the
 * updated item value, saves, then recalculates the CFC whose calculation header matches the item.
 * A once-off lock is released whether or not these steps throw.
 */
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Framework.Model.Entities.ControlledForeignCompanyHistory;

using RenveFen.Tracer.Serilog.Traceable;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
 
namespace RenveFen.Logic.Calculations.Accrual.CFC {
    public static partial class CfcOperations {

        [Traceable(TracerLogger.TraceLevel.Trace)]
        public static async Task AddOrUpdateCfcHistoryEntry(IRenveFenDbContext db, ControlledForeignCompanyHistoryEntry requestData, LockInfo lockInfo) {
            // The stored integer Action is cast to EventEntry, and the request's Id is passed on,
            // so Id 0 inserts a new entry and a positive Id updates that row.
            await AddOrUpdateCfcHistoryEntry(db, requestData.ControlledForeignCompanyId, requestData.ActionDate, (EventEntry)requestData.Action, requestData.OwnershipPercentage, requestData.CfcQualification, lockInfo, requestData.Id);
        }

        [Traceable(TracerLogger.TraceLevel.Trace)]
        public static async Task AddOrUpdateCfcHistoryEntry(IRenveFenDbContext db, int cfcId, DateTime actionDate, EventEntry eventEntry, decimal ownershipPercentage, bool cfcQualification, LockInfo lockInfo, int historyEntryId = 0) {
            // A fresh entity is made first and replaced only when historyEntryId is positive;
            // SingleAsync throws unless exactly one row has that id, and zero or negative ids
            // create a new entry.
            var entry = db.ControlledForeignCompanyHistory.Create();
            if (historyEntryId > 0) {
                entry = await db.ControlledForeignCompanyHistory.SingleAsync(x => x.Id == historyEntryId);
            }


            entry.Action = (int)eventEntry;
            entry.ActionDate = actionDate;
            entry.OwnershipPercentage = ownershipPercentage;
            entry.ControlledForeignCompanyId = cfcId;
            entry.CfcQualification = cfcQualification;
            entry.ModifiedByUserID = lockInfo.UserID;
            entry.DateModified = DateTime.Now;
            
            // Only new entities get creator stamps and Add; a loaded entry keeps its original
            // creator and date, and is already tracked by the context.
            if (entry.Id == 0) {
                entry.CreatedByUserID = lockInfo.UserID;
                entry.DateCreated = DateTime.Now;
                
                db.ControlledForeignCompanyHistory.Add(entry);
            }

            await db.SaveChangesAsync();
        }

        [Traceable(TracerLogger.TraceLevel.Trace)]
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo) {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try {
                var ctItem = db.TrackCTCItem(itemId);
                var excelMetas = db.TrackExcelMetasByCalculationTypeAndID("TP", taxPeriodId).FilterByItemTypeSubtypeAndID("CFC", string.Empty, itemId);

                var cfcWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodId, lockInfo.UserID);

                var hiddenSheet = cfcWorkbook.RenderedWorkbook.GetHiddenMappingWorksheet();
                var usedRows = WorkbookUtils.GetUsedRows(hiddenSheet);
                // Item3 of the row's mapping info holds the cell value used as the mapped amount.
                var value = usedRows.GetMappingInfo(row).Item3;

                // Convert.ToDecimal returns 0 for null and throws for text that is not a number.
                var mappingValue = Convert.ToDecimal(value);

                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodId, itemType, itemId, row, lockInfo);

                UpdateMappedItemValuePassthrough(db, ctItem, excelMetas, mappingValue, lockInfo);

                // The mapping and item value are persisted before the recalculation starts.
                await db.SaveChangesAsync();

                // Single throws unless exactly one CFC calculation uses this item's calc header.
                var cfc = db.ControlledForeignCompanyCalculation.Single(x => x.CalculationCalcHeaderId == ctItem.CalcHeaderID);

                await CfcCalculation.CalculateCfc(db, cfc.Id, lockInfo);

            } finally {
                // Only once-off locks are released here; other locks stay with the caller.
                if (lockInfo.OnceOff) {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }


        }
    }
}
