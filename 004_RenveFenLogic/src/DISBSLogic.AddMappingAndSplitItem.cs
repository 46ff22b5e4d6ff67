using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Data;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        #region Add

#if OTHER_VERSION // the copy built is DISBSLogic.ItemsAndDeleteView.cs
        public static async Task AddItem(IRenveFenDbContext db, int calculationGroupId, int viewId, string itemTitle, LockInfo lockInfo)
        {
            // The lock is taken before the try block so that a failed acquisition never reaches
            // the finally block and releases a lock this call does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Only the distinct calculation items already linked to this group and view are
                // loaded. The title is then compared in memory with exact, case-sensitive string
                // equality, so "Fees" and "fees" both pass. An empty group never rejects a title.
                var itemExists = db.DISBSItem
                    .Where(x => x.CalculationGroupID == calculationGroupId && x.DISBSViewID == viewId)
                    .Select(x => x.CalculationItem)
                    .Distinct()
                    .ToList()
                    .Select(x => x.DisplayText)
                    .Contains(itemTitle);

                if (itemExists)
                {
                    throw new ValidationException("There is already an existing item in this group with the same description.");
                }

                var calculationItem = db.CalculationItem.Create();
                calculationItem.CalculationGroupID = calculationGroupId;
                calculationItem.DisplayText = itemTitle;
                // This fixed high sequence is meant to place the new item after the existing ones.
                calculationItem.Sequence = 999999;
                calculationItem.ForTemplate = true;
                calculationItem.CreatedByUserID = lockInfo.UserID;
                calculationItem.DateCreated = DateTime.Now;
                calculationItem.ModifiedByUserID = lockInfo.UserID;
                calculationItem.DateModified = calculationItem.DateCreated;
                db.CalculationItem.Add(calculationItem);

                var item = db.DISBSItem.Create();
                item.CalculationGroupID = calculationGroupId;
                item.CalculationItem = calculationItem;
                item.CurrentYearValue = 0m;
                item.PreviousYearValue = null;
                item.CreatedByUserID = lockInfo.UserID;
                item.DateCreated = DateTime.Now;
                item.ModifiedByUserID = lockInfo.UserID;
                item.DateModified = item.DateCreated;
                item.DISBSViewID = viewId;
                db.DISBSItem.Add(item);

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
#endif

        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                var disbsItem = db.TrackDISBSItem(itemID);
                var excelMeta = db.TrackExcelMetasByCalculationTypeAndID("TP", taxPeriodID).FilterByItemTypeSubtypeAndID("DISBS", string.Empty, itemID);

                var workbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodID, lockInfo.UserID);

                var mappingWorksheet = workbookContainer.RenderedWorkbook.GetHiddenMappingWorksheet();
                var rows = mappingWorksheet.GetUsedRows();
                var rowInfo = rows.GetMappingInfo(row);
                // Item3 of the mapping row holds the cell value. Convert.ToDecimal throws if that
                // value cannot be read as a number.
                var value = Convert.ToDecimal(rowInfo.Item3);

                // Math.Round on a decimal uses banker's rounding by default, so midpoints go to
                // the even digit. With 2 places, 2.345 becomes 2.34 and 2.355 becomes 2.36.
                value = Math.Round(value, decimalPlaces);

                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);

                DISBSLogic.UpdateCellValuePassthrough(db, disbsItem, excelMeta, value, false, false, lockInfo);

                // The mapping and cell value are saved before CalculateDisbs runs, so the
                // recalculation sees the new mapping.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateDisbs(db, taxPeriodID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task AddSplitItem(IRenveFenDbContext db, int viewId, string itemTitle, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var splitMappingItem = db.DISBSSplitMappingItem.Create();
                db.DISBSSplitMappingItem.Add(splitMappingItem);
                LogLogic.LogChange(db.TransactionID, splitMappingItem.DISBSSplitMappingItemID, lockInfo.UserID, splitMappingItem, x =>
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.DISBSViewID = viewId;
                    x.Description = itemTitle;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                });

                // The split items of the view are resequenced after each addition so their order
                // stays contiguous.
                ModifyHelper.SequenceDISBSSplitMappingItems(db, viewId);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if NOT_YET_COMPILING // another model: DISBSView.CreatedByUserID/DateCreated/ModifiedByUserID/DateModified/DisplayText/Sequence, ModifyHelper.SequenceDISBSViews exist nowhere
        public static async Task<int> AddView(IRenveFenDbContext db, string newViewTitle, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var newJournalViewId = 0;

            try
            {
                var view = db.DISBSView.Create();
                LogLogic.LogChange(db.TransactionID, view.DISBSViewID, lockInfo.UserID, view, x =>
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                    x.DisplayText = newViewTitle;
                    // This placeholder sequence is set before SequenceDISBSViews renumbers the
                    // views, so the new view starts after the existing ones.
                    x.Sequence = 999999;
                });

                ModifyHelper.SequenceDISBSViews(db);

                await db.SaveChangesAsync();

                // The ID is read only after SaveChangesAsync because the database assigns it.
                // Before saving it still holds the entity's default.
                newJournalViewId = view.DISBSViewID;
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }

            return newJournalViewId;
        }
#endif
        #endregion
    }
}
