using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations;
using static RenveFen.Logic.Calculations.Global.GlobalLogic;
using static RenveFen.Logic.Comments.CommentsLogic;
using static RenveFen.Framework.Model.Entities.ExcelMeta;

namespace RenveFen.Logic
{
    /// <summary>
    /// process and logic to be used for the DISBS input tab
    /// </summary>
    public static partial class DISBSLogic
    {
        #region master functions
#if OTHER_VERSION // the copy built is DISBSLogic.ItemsAndDeleteView.cs
        /// <summary>
        /// update the calculation item in the calculation item, disbs view and disbs items tables
        /// </summary>
        public static async Task UpdateCalculationItem(IRenveFenDbContext db, int viewId, long calculationGroupId, long calculationItemId, string displayText, LockInfo lockInfo)
        {
            Exception exception = null;

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);


                var newCalc = new
                {
                    newCalculationItemId = 0L
                };

                var calculationItems = db.DISBSItem.Where(x => x.CalculationGroupID == calculationGroupId && x.DISBSViewID == viewId)
                                                   .Select(x => x.CalculationItem).Distinct().ToList();

                // The name check is exact and case sensitive, and it includes the item being
                // renamed, so keeping the same text is rejected too.
                if (calculationItems.Select(x => x.DisplayText).Contains(displayText))
                {
                    throw new ValidationException("There is already an existing item in this group with the same description.");
                }

                var oldCalc = calculationItems.FilterItem(calculationItemId);

                // The old text and group are captured before detaching, because the comment rename
                // needs both the old and the new item.
                var oldCalcConcat = oldCalc.DisplayText;
                var oldCalcGroupID = oldCalc.CalculationGroupID;

                
                    // The rename is applied to the item DetachCalculationItem returns, not to
                    // calculationItemId itself.
                    newCalc = new
                    {
                        newCalculationItemId = DetachCalculationItem(db, viewId, calculationItemId, lockInfo)
                    };

                    #region update the display text of the calcitem
                    var calculationItem = db.CalculationItem.Single(x => x.CalculationItemID == newCalc.newCalculationItemId);

                    calculationItem.DisplayText = displayText;

                    calculationItem.ModifiedByUserID = lockInfo.UserID;
                    calculationItem.DateModified = DateTime.Now;
                    #endregion

                    #region update comments
                    var view = db.DISBSView.FirstOrDefault(x => x.DISBSViewID == viewId);

                    if (view != null)
                    {
                        var disbs = db.DISBSHeader.FirstOrDefault(x => x.DISBSHeaderID == view.DISBSHeaderID);

                        // Comments move from the old item ID to the new one under the period found
                        // through the view's header.
                        CommentsLogic.RenameCommentItemName(db, disbs.TaxPeriodID, calculationItemId, newCalc.newCalculationItemId, displayText, oldCalcGroupID, oldCalcConcat);
                    }
                    #endregion

                    await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // A once-off lock is released on success and on failure alike; any other lock is
                // left for the caller to release.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            // The exception is held and rethrown only after the finally block, so the lock removal
            // never hides the original error.
            if (exception != null)
                throw exception;
        }
#endif

        /// <summary>
        /// unmap DISBS split mappings when split mappings are removed in the split mapping matrix
        /// </summary>
        public static async Task UnmapSplitItems(IRenveFenDbContext db, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            Exception exception = null;

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                foreach (var mapItem in mapItems)
                {
                    // Each mapping is tracked before Remove so the deletion, and the logged entry,
                    // refer to the loaded entity.
                    var mapping = DatabaseSelector.TrackDISBSSplitMapping(db, mapItem.ID);

                    db.DISBSSplitMapping.Remove(mapping);

                    LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                }

                // A single save removes all mappings together; an empty list saves nothing.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// update the disbs item cell
        /// </summary>
        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, long currentItemID, decimal value, bool prevYear, bool fc, LockInfo lockInfo)
        {
            Exception exception = null;
            var state = true;

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                // Single throws when no DISBS item has this ID; the header is included because its
                // TaxPeriodID drives the Excel meta lookup and the recalculation.
                var item = db.DISBSItem.Include(x => x.DISBSView.DISBSHeader).Single(x => x.DISBSItemID == currentItemID);

                // An item whose CreatedByUserID is 0 is left unchanged and the method returns
                // false instead of throwing.
                if (item.CreatedByUserID == 0)
                {
                    state = false;
                }
                else
                {
                    var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                    // Rounding comes before the comparison, so a value that only differs beyond
                    // the configured decimal places counts as unchanged. With 2 places, 10.004
                    // becomes 10.00 and matches a stored 10.00.
                    value = Math.Round(value, decimalPlaces);

                    // For the prior year the fc flag chooses between the FC and the plain previous
                    // year value; for the current year it is not used in this check. An unchanged
                    // value returns false with no save and no recalculation.
                    if ((prevYear && ((fc && value == item.FCPreviousYearValue) || (!fc && value == item.PreviousYearValue))) ||
                        (!prevYear && value == item.CurrentYearValue))
                    {
                        state = false;
                    }
                    else
                    {
                        var excelMeta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", item.DISBSView.DISBSHeader.TaxPeriodID).FilterByItemTypeSubtypeAndID("DISBS", "", currentItemID);

                        UpdateCellValuePassthrough(db, item, excelMeta, value, prevYear, fc, lockInfo);

                        // Changes are saved before CalculateDisbs runs, so the recalculation works
                        // from the new cell value.
                        await db.SaveChangesAsync();

                        await CalculationLogic.CalculateDisbs(db, item.DISBSView.DISBSHeader.TaxPeriodID, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure also sets the result to false, though the exception is rethrown
                // after the lock is released.
                exception = ex;
                state = false;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception != null)
                throw exception;

            return state;
        }
        #endregion
    }
}
