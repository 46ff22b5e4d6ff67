/*
 * Under a lock taken through AccessLogic, the method loads the CTL header, its calculation items
 * and the item with the same ID under the previous tax period's CTL header. Only when that
 * previous item has a nonzero CreatedByUserID does it create a new calculation item for each item
 * in the requested item's group, mark the related CTL items and CTL review comments for deletion,
 * and save everything in one call. In the finally block the lock is released only when it is
 * once-off.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DevExpress.Data.Filtering;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        // ─── Detach CTL Item ──────────────────────────────────────────────────────

        /// <summary>
        /// Detaches the specified calculation item from the supplied CTL header.
        /// When the matching item of the previous tax period was created by a user, every
        /// calculation item of the same group is copied to a new item, the related CTL items
        /// and review comments are updated and the changes are saved.
        /// Returns the ID of the new item, or the supplied ID when nothing was changed.
        /// </summary>
        public static async Task<long> _detachCTLItem(this IRenveFenDbContext db, int ctlHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if getting it fails, the finally block never
            // runs and no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var renveFenDb = db;
                var ctlHeader       = DatabaseSelector.SelectCTLHeader(renveFenDb, ctlHeaderID);
                var ctlHeaders      = FetchHelper.SelectCalculationItemsCTLByCTLHeader(renveFenDb, ctlHeaderID);
                var ctlHeaderItem   = EnumerableFilter.FilterItem(ctlHeaders, calculationItemID);
                var taxPeriod       = await DatabaseSelector.SelectTaxPeriod(renveFenDb, ctlHeader.TaxPeriodID);
                var prevTaxPeriod   = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(renveFenDb, taxPeriod);
                var ctlHeaderPrev   = DatabaseSelector.SelectCTLHeaderByTaxPeriod(renveFenDb, prevTaxPeriod.TaxPeriodID);
                var ctlHeaderPrevItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsCTLByCTLHeader(renveFenDb, ctlHeaderPrev.CTLHeaderID), calculationItemID);
                var ctlItems        = DatabaseSelector.SelectCTLItems(renveFenDb, ctlHeaderID);
                long returnValue    = calculationItemID;
                CalculationItem requestedCopy = null;

                // With CreatedByUserID of zero nothing is written, and the caller gets back the
                // calculationItemID it passed in.
                if (ctlHeaderPrevItem.CreatedByUserID != 0)
                {
                    // Ordering by Sequence makes the new items get created and logged in the
                    // group's order.
                    foreach (var ci in EnumerableFilter.FilterByGroup(ctlHeaders, ctlHeaderItem.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        // The second callback sets RecalcStatus and the default TaxCalcMethod on
                        // the proxy, which is later mapped onto the new entity through ci.Proxy.
                        InitHelper.ProxyWithCopyBack(ci, item => item,
                            item =>
                            {
                                item.RecalcStatus   = RecalcStatus.NotRequired;
                                item.TaxCalcMethod  = FetchHelper.SelectTaxCalcMethodDefault(db);
                            });

                        var newItem = renveFenDb.CalculationItem.Create();

                        // newItem.CalculationItemID is read here, before SaveChangesAsync, so the
                        // logged ID is whatever the newly created entity holds at that point.
                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, item =>
                        {
                            renveFenDb.CalculationItem.Add(item);
                            item.MapFromProxy(ci.Proxy);
                            // Each property recorded in ChangedProperties is flagged as modified
                            // on the new entity.
                            ci.ChangedProperties.ForEach(item.SetModified);
                        });

                        // This keeps the new item made from the requested ID so that its key can
                        // be returned after saving.
                        if (ci.CalculationItemID == calculationItemID)
                            requestedCopy = newItem;

                        // Every CTL item that points at the current group item is flagged
                        // RecStatus.Delete.
                        foreach (var ctlItem in ctlItems.Where(i => i.CalculationItemID == ci.CalculationItemID))
                        {
                            InitHelper.ProxyWithCopyBack(ctlItem, item => item, item => item.RecStatus = RecStatus.Delete);
                        }

                        // Remove review comments for the tax period & calc type
                        var calcType = DatabaseSelector.SelectCalculationTypeByCode(renveFenDb, "CTL");
                        // This runs inside the group loop, so the same comments are looked up and
                        // flagged once for each group item.
                        foreach (var comment in DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(renveFenDb, ctlHeader.TaxPeriodID, calcType.CalculationTypeID))
                            InitHelper.ProxyWithCopyBack(comment, item => item, item => item.RecStatus = RecStatus.Delete);
                    }

                    // A single save commits the new items and all deletion flags together.
                    await renveFenDb.SaveChangesAsync();
                    // requestedCopy stays null when the requested ID is not in the group, and the
                    // supplied ID is then returned.
                    if (requestedCopy != null) returnValue = requestedCopy.CalculationItemID;
                }

                return returnValue;
            }
            finally
            {
                // Locks that are not once-off stay held after the method returns.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
