/*
 * Deletes DISBS items and split mapping items while holding a lock. Both methods take the lock
 * before their try block, capture any exception, release the lock when it is once-off, then
 * rethrow. DeleteItem removes the item's mappings, its worksheet mapping and possibly its
 * calculation item, saves, then recalculates the tax period. DeleteSplitItem removes and logs a
 * split item, saves, then resequences the remaining split items under the matching DISBS header.
 */
using ExceptionDispatchInfo = System.Runtime.ExceptionServices.ExceptionDispatchInfo;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Linq.Expressions;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using RenveFen.Data;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        #region Item
        public static async Task DeleteItem(
            IRenveFenDbContext db,
            int currentItemId,
            LockInfo lockInfo)
        {
            // This call is outside the try, so if it throws, the once-off lock release below never
            // runs.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception err = null;
            try
            {
                var itm = db.DISBSItem
                    .Include(x => x.CalculationItem)
                    .Include(x => x.DISBSMapping)
                    .Include(x => x.DISBSView.DISBSHeader)                    
                   .Single(x => x.DISBSItemID == currentItemId);

                // The tax period is read now because the item is removed before the recalculation
                // that needs it.
                var TaxPeriodID = itm.DISBSView.DISBSHeader.TaxPeriodID;

                if (itm.DISBSMapping.Count > 0)
                {
                    // Mappings are copied first so that removing them, which can change
                    // itm.DISBSMapping, does not alter the collection being enumerated.
                    var list = new List<DISBSMapping>();
                    foreach (var item in itm.DISBSMapping)
                    {
                        list.Add(item);
                    }
                    foreach (var item in list)
                    {
                        db.DISBSMapping.Remove(item);
                    }
                }

                var wksheetMapping = db.WorksheetMapping
                    .Where(x => (x.CalculationType == "TP") && (x.CalculationID == itm.DISBSView.DISBSHeaderID)
                        && (x.ItemType.Contains("DISBS"))).ToList()
                    .FilterDetail("DISBS", String.Empty, itm.DISBSItemID);

                // The worksheet mapping is removed only when its CreatedByUserID is nonzero. A
                // zero value leaves it in place.
                if (wksheetMapping.CreatedByUserID != 0)
                {
                    db.WorksheetMapping.Remove(wksheetMapping);
                }

                db.DISBSItem.Remove(itm);

                // The removal above is not saved yet, so this item is still counted. A count of 1
                // means no other item uses the calculation item. With two items sharing it, the
                // count is 2 and it is kept.
                if (db.DISBSItem.Count(x => x.CalculationItemID == itm.CalculationItemID) == 1)
                {
                    CalculationItem ci = db.CalculationItem.FirstOrDefault(x => x.CalculationItemID == itm.CalculationItemID);
                    if (ci != null) 
                    {
                        db.CalculationItem.Remove(ci); 
                    }
                }

                // All removals are saved together before the recalculation runs.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateDisbs(db, TaxPeriodID, lockInfo);
            }
            catch (Exception e)
            {
                // The error is held so the lock release below still runs.
                err = e;
            }
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
        }

        public static async Task DeleteSplitItem(
            IRenveFenDbContext db,
            int splitItemID,
            int taxPeriodID,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception err = null;
            try
            {
                var splitItem = db.TrackDISBSSplitMappingItem(splitItemID);
                db.DISBSSplitMappingItem.Remove(splitItem);
                LogLogic.LogDelete(db.TransactionID, splitItem, lockInfo.UserID);
                await db.SaveChangesAsync();

                // The calculation header supplies the company ID that, together with the tax
                // period, locates the DISBS header.
                var ch = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
                var dh = db.SelectDISBSHeaderByCompanyTaxPeriod(ch.CompanyId, taxPeriodID);

                // This runs after the save, so the deleted item is no longer among the items being
                // renumbered.
                db.SequenceDISBSSplitMappingItems(dh.DISBSHeaderID);
            }
            catch (Exception e)
            {
                err = e;
            }
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            if (err != null)
                ExceptionDispatchInfo.Capture(err).Throw();
        }
        #endregion
    }
}
