using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using DevExpress;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;

using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
        #region InsertUpdateDelete

        #region Update


        /// <summary>
        /// This function will update the cells of an RTC sheet
        /// </summary>
        public static async Task<bool> UpdateTransitionalCreditUnrefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if it fails, the finally block never
            // removes a lock this call does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int taxPeriodId = 0;

                foreach (XmlDataGridMultiplePaste cellValue in cellValues)
                {
                    var rtcHeader = db.TrackRTCHeaderByTaxPeriod(cellValue.TaxPeriodID);
                    taxPeriodId = cellValue.TaxPeriodID;
                    // A header with CreatedByUserID 0 is treated as absent. The method returns
                    // false, but cells saved earlier in the loop stay committed and no
                    // recalculation runs.
                    if (rtcHeader.CreatedByUserID == 0) return false;

                    // round the values

                    int decimalPlaces = await Calculations.Global.GlobalLogic.GetDecimalPlaces(db);
                    // The value is rounded before it is stored. For example, 12.345 rounded to 2
                    // places gives 12.34, because Math.Round on a decimal defaults to banker's
                    // rounding.
                    cellValue.CellValue = Math.Round(cellValue.CellValue, decimalPlaces);

                    // When the passthrough update fails, the method stops before saving this cell.
                    // Earlier cells stay saved.
                    if (!UpdateTransitionalCreditUnrefinedPassthrough(db, rtcHeader, cellValue.CellValue, lockInfo))
                        return false;

                    // Commit changes to database

                    await db.SaveChangesAsync();
                }

                // The sheet and the journal are recalculated once after the whole paste, and only
                // for the tax period of the last pasted cell. If the list is empty, this runs with
                // a tax period of 0.
                await CalculationLogic.CalculateRTC(db, taxPeriodId, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodId, lockInfo);
                return true;
            }
            finally
            {
                // A lock taken only for this one call is released in the finally block, so it is
                // freed on a return of false or on an exception as well as on success.
                if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion Update
        #endregion InsertUpdateDelete

        public enum RTCIncomeType
        {
            Refined = 0,
            Unrefined = 1
        }

        #region CalcAsync

#if OTHER_VERSION // copytargetignore, CalculationItem.CalculationItemStatusID/CalculationItemLockID/CalculationItemLockedFlag exist nowhere; the copy built is the one below, on the model of _detachCTLItem (ITLLogic.UpdateFunctions.cs)
        public static async Task<long> _detachCalculationItem(IRenveFenDbContext db,
            int rtcHeaderID,
            long calculationItemID,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                long newCalculationItemID = calculationItemID;

                var rtcHeader = db.SelectRTCHeader(rtcHeaderID);
                var calcHeader = await db.SelectCalcHeader(rtcHeader.CalcHeaderID);
                var previous = await db.SelectCalcHeaderPreviousByCalculation(calcHeader.Id);
                var previousRtc = db.SelectRTCHeaderByCalcHeader(previous.Id);

                // Read the items before we go inserting stuff.

                if (db.SelectCalculationItemsRTCByHeader(previousRtc.RTCHeaderID).FilterItem(calculationItemID).CreatedByUserID != 0)
                {
                    var calculationType = db.SelectCalculationTypeByCode("RTC");

                    var calculationItemListQuery = db.SelectCalculationItemsRTCByHeader(rtcHeader.RTCHeaderID);
                    var calcItem = calculationItemListQuery.FilterItem(calculationItemID);

                    var items = db.SelectRTCItems(rtcHeader.RTCHeaderID);

                    var comments = db.SelectCalcCommentsByTaxPeriodAndCalcType(calcHeader.TaxPeriodId, calculationType.CalculationTypeID);
                    var documents = db.SelectCalcDocumentItemsByTaxPeriodAndCalcType(calcHeader.TaxPeriodId, calculationType.CalculationTypeID);
                    var reviews = db.SelectCalcReviewCommentsByTaxPeriodAndCalcType(calcHeader.TaxPeriodId, calculationType.CalculationTypeID);

                    // Every item in the group is copied, not only the requested one, and in
                    // Sequence order so the copies keep the group's order.
                    foreach (var ci in calculationItemListQuery.FilterByGroup(calcItem.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        ci.ProxyWithCopyBack(ci => ci
                        .copytargetignore(nameof(ci.CalculationItemStatusID))
                        .copytargetignore(nameof(ci.CalculationItemLockID)));

                        var newItem = db.CalculationItem.Create();

                        // The new item starts unlocked and in progress whatever the source item's
                        // lock and status were, because those two fields are excluded from the
                        // copy.
                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, i =>
                        {
                            i.GetType().GetProperty(nameof(CalculationItem.CalculationItemLockedFlag)).SetValue(i, (byte)CalculationItemLockedFlagType.Unlocked);
                            i.GetType().GetProperty(nameof(CalculationItem.CalculationItemStatusID)).SetValue(i, (byte)CalculationItemStatusType.InProgress);
                        });

                        // Only the copy of the requested item supplies the id returned to the
                        // caller.
                        if (ci.CalculationItemID == calculationItemID)
                        {
                            newCalculationItemID = newItem.CalculationItemID;
                        }

                        // The RTC lines, comments, documents and reviews attached to this source
                        // item are copied with their CalculationItemID excluded, so they can be
                        // linked to the new item.
                        foreach (var item in items.Where(item => item.CalculationItemID == ci.CalculationItemID))
                        {
                            item.ProxyWithCopyBack(i => i.copytargetignore(nameof(i.CalculationItemID)));
                        }

                        foreach (var comment in comments)
                        {
                            if (comment.CalculationItemID != null && comment.CalculationItemID.Value == ci.CalculationItemID)
                            {
                                comment.ProxyWithCopyBack(i => i.copytargetignore(nameof(i.CalculationItemID)));
                            }
                        }

                        foreach (var document in documents)
                        {
                            if (document.CalculationItemID != null && document.CalculationItemID.Value == ci.CalculationItemID)
                            {
                                document.ProxyWithCopyBack(i => i.copytargetignore(nameof(i.CalculationItemID)));
                            }
                        }

                        foreach (var review in reviews)
                        {
                            if (review.CalculationItemID != null && review.CalculationItemID.Value == ci.CalculationItemID)
                            {
                                review.ProxyWithCopyBack(i => i.copytargetignore(nameof(i.CalculationItemID)));
                            }
                        }

                        // Saving once per group item means a failure partway through leaves the
                        // items copied so far in the database.
                        await db.SaveChangesAsync();
                    }
                }

                return newCalculationItemID;
            }
            finally
            {
                // A one-off lock is released whether the copy succeeds or throws.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Detaches a calculation item of the RTC from the previous calculation, as _detachCTLItem
        /// does for the CTL: when the previous calculation's matching item was user-created, every
        /// item of its group gets a new calculation item, and this calculation's RTC items,
        /// comments, document links and review comments are moved to it. Returns the new id of the
        /// given item, or the given id when nothing is copied.
        /// </summary>
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db,
            int rtcHeaderID,
            long calculationItemID,
            LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var result = calculationItemID;

            try
            {
                var rtcHeader = DatabaseSelector.SelectRTCHeader(db, rtcHeaderID);
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, rtcHeader.CalcHeaderID);
                var previousCalcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeader.Id);
                var previousRTCHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, previousCalcHeader.Id);

                var calculationItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtcHeaderID);
                var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);

                var oldCalcItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsRTCByHeader(db, previousRTCHeader.RTCHeaderID), calculationItemID);

                if (oldCalcItem.CreatedByUserID != 0)
                {
                    var rtcItems = DatabaseSelector.SelectRTCItems(db, rtcHeaderID);

                    result = CalculationLogic.DetachGroupItems(db, EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID),
                        calculationItemID, calcHeader.TaxPeriodId, "RTC", lockInfo, (oldID, newID) =>
                        {
                            foreach (var item in rtcItems.Where(i => i.CalculationItemID == oldID))
                            {
                                item.ProxyWithCopyBack(
                                    x => DatabaseSelector.TrackRTCItem(db, x.RTCItemID),
                                    x => x.CalculationItemID = newID);
                            }
                        });
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            return result;
        }
        #endregion CalcAsync
    }
}
