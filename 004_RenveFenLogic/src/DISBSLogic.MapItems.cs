/*
 * Recalculates DISBS data for a tax period and reports unmapped views, and records item mappings
 * for a view or for a split item. Both mapping methods first take the lock through
 * AccessLogic.GetLockOrFail and do their work inside try. In finally they remove the screen lock
 * only when lockInfo.OnceOff is set, so a one-time lock is dropped even when the work throws.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        public static async Task<CalculationApprovalDto> IsMismatch(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            bool firstRun = await CalculationLogic.CalculateDisbs(db, taxPeriodID, lockInfo);

            // The flag returned by the recalculation is passed negated, so which views are queried
            // depends on the outcome of that call.
            var result = await CalculationLogic.GetUnmappedViews(db, taxPeriodID, !firstRun);

            return result;
        }

        public static async Task MapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, long disbsItemID, List<MapInfo> ctItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Single throws unless exactly one view has this ID. The header is included
                // because its TaxPeriodID drives the recalculation after mapping.
                var view = db.DISBSView.Include(x => x.DISBSHeader).Single(x => x.DISBSViewID == viewId);

                foreach (var ctItem in ctItems)
                {
                    AddDISBSMappingPassthrough(db, viewId, disbsItemID, ctItem.ID, forPreviousYear, lockInfo);
                }

                await CalculationLogic.CalculateDisbs(db, view.DISBSHeader.TaxPeriodID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }


        public static async Task MapSplitItems(IRenveFenDbContext db, int splitItemID, List<MapInfo> icItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Single throws if no view, or more than one, holds this split item, which stops
                // the method before any mapping is added.
                var disbsView = db.DISBSView.Single(x => x.DISBSSplitMappingItem.Any(y => y.DISBSSplitMappingItemID == splitItemID));

                foreach (var icItem in icItems)
                {
                    var splitMapping = db.DISBSSplitMapping.Create();
                    db.DISBSSplitMapping.Add(splitMapping);
                    LogLogic.LogChange(db.TransactionID, splitMapping.DISBSSplitMappingID, lockInfo.UserID, splitMapping, x =>
                    {
                        x.DISBSSplitMappingItemID = splitItemID;
                        x.CompanyIncomeCategoryID = (int)icItem.ID;
                        x.Amount = icItem.Amount;
                    });
                }

                // All mappings added in the loop are written in one save. An empty icItems list
                // still reaches this save and the finally.
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
