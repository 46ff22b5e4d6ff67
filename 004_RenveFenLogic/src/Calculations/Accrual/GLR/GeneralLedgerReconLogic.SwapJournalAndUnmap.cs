using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using UnitsNet;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        #region Split Deferred Tax Mappings

        public async static Task SetSplitDeferredTaxMappings(IRenveFenDbContext db, int glrHeaderId, bool newValue, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception wrapperException = null;
            try
            {
                // The included paths are the navigation properties the filter below reads, so it runs
                // on loaded entities.
                var header = await db.GLRHeader
                    .Include(x => x.GLRMapping.Select(y => y.DISBSItem.CalculationItem))
                    .Include(x => x.GLRMapping.Select(y => y.DISBSItem.CalculationGroup))
                    .Include(x => x.GLRMapping.Select(y => y.DDTItem))
                    .SingleAsync(x => x.GLRHeaderID == glrHeaderId);

                header.SplitDeferredTaxMappings = newValue;
                // Turning the split on removes mappings to the combined "Deferred tax (liability) /
                // asset" line in group DISBS_D. Turning it off removes every mapping with a DDT item.
                // A mapping with no DISBSItem gives null in the first test and is kept.
                var mappings = newValue 
                    ? header.GLRMapping.Where(x => x.DISBSItem?.CalculationGroup.GroupCode == "DISBS_D" && x.DISBSItem?.CalculationItem.DisplayText == "Deferred tax (liability) / asset").ToList()
                    : header.GLRMapping.Where(x => x.DDTItem != null).ToList();

                foreach (var mapping in mappings)
                {
                    LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                }
                db.GLRMapping.RemoveRange(mappings);
                await db.SaveChangesAsync();
            }
            catch (Exception x)
            {
                wrapperException = x;
            }
            if (lockInfo.OnceOff)
            {
                await LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (wrapperException != null)
            {
                ExceptionDispatchInfo.Capture(wrapperException).Throw();
            }
        }

        #endregion

        public async static Task SwapGLRJournal(IRenveFenDbContext db, long itemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception wrapperException = null;
            GLRJournal sourceJournal = null;
            try
            {
                sourceJournal = DatabaseSelector.TrackGLRJournal(db, itemID);
                // The toggle is applied inside LogChange so the change and its log entry come from
                // the same call. Calling the method twice restores the original direction.
                LogLogic.LogChange(db.TransactionID, sourceJournal.GLRJournalID, lockInfo.UserID, sourceJournal, jrnl =>
                {
                    jrnl.Swap = !jrnl.Swap;
                });
                await db.SaveChangesAsync();
                // Recalculation runs only after the toggle is saved. The header ID is read from
                // the loaded journal.
                await CalculationLogic.CalculateGLR(db, sourceJournal.GLRHeaderID, lockInfo);
            }
            catch (Exception x)
            {
                // The exception is held rather than thrown here so that a once-off screen lock is
                // released on failure as well as on success.
                wrapperException = x;
            }
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (wrapperException != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, even
                // though the exception was held while the lock was released.
                ExceptionDispatchInfo.Capture(wrapperException).Throw();
            }
        }

        public async static Task UnmapItems(IRenveFenDbContext db, int glrHeaderID, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception wrapperException = null;
            try
            {
                foreach (var item in mapItems)
                {
                    var mapping = DatabaseSelector.TrackGLRMapping(db, item.ID);
                    db.GLRMapping.Remove(mapping);

                    LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                }
                // One save after the loop commits all removals together, so a failed lookup
                // part-way leaves none of them saved.
                await db.SaveChangesAsync();
                await CalculationLogic.CalculateGLR(db, glrHeaderID, lockInfo);
            }
            catch (Exception x)
            {
                wrapperException = x;
            }
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (wrapperException != null)
            {
                ExceptionDispatchInfo.Capture(wrapperException).Throw();
            }
        }

#if NOT_YET_COMPILING // no caller; written for another model (XmlDataGridMultiplePaste.ID/FieldCaption/SelectedItemValuePair, GLRItem.GLRExpenseTypeID/GLRIncomeTypeID exist nowhere)
        public async static Task SetIncomeExpenseTypes(IRenveFenDbContext db, LockInfo lockInfo, List<XmlDataGridMultiplePaste> cellValues)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception wrapperException = null;
            // Only the header of the last cell is recalculated. An empty paste list saves nothing
            // and skips recalculation.
            int? latestGLRHeaderID = null;

            try
            {
                GLRItem item;
                foreach (var cell in cellValues)
                {
                    item = DatabaseSelector.TrackGLRItem(db, cell.ID);
                    // Any caption other than "IE Type" sets the income type, not the expense type.
                    if (cell.FieldCaption == "IE Type")
                        item.GLRExpenseTypeID = (int)cell.SelectedItemValuePair.Value;
                    else
                        item.GLRIncomeTypeID = (int)cell.SelectedItemValuePair.Value;

                    LogLogic.LogChange(db.TransactionID, item.GLRItemID, lockInfo.UserID, item);
                    latestGLRHeaderID = item.GLRHeaderID;
                }

                await db.SaveChangesAsync();

                if (latestGLRHeaderID.HasValue)
                {
                    await CalculationLogic.CalculateGLR(db, latestGLRHeaderID.Value, lockInfo);
                }
            }
            catch (Exception x)
            {
                wrapperException = x;
            }
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (wrapperException != null)
            {
                ExceptionDispatchInfo.Capture(wrapperException).Throw();
            }
        }
#endif
    }
}
