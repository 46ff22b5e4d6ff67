/*
 * Adds calculation items to a group under the TR RTC header of a tax return year, and adds a
 * workbook mapping for that year. Both methods take the lock through AccessLogic.GetLockOrFail
 * before their try block, so a failure there skips the finally. Inside the try, every change runs
 * under that lock. The finally then releases the screen lock only for once-off locks, whether the
 * body succeeded or threw.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        /// <summary>
        /// Creates itemCount calculation items in one group, each with one TRRTCItem, and, when the
        /// group allows special income, one more TRRTCItem per income category. With 3 items and 2
        /// categories that is 3 calculation items and 3 + 6 = 9 TRRTCItems. All are saved together,
        /// then the group is resequenced.
        /// </summary>
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int trYearID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Get the TR RTC header from the database
                TRRTCHeader trrtc = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);
                // Holds the header's items across all groups; only the chosen group's items are
                // used to check names.
                List<CalculationItem> current = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trrtc.TRRTCHeaderID);
                CalculationGroup group = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);
                List<CompanyIncomeCategory> categories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);

                // Setup the template logic for the new items
                List<CalculationItem> list = current.FilterByGroup(calculationGroupID);

                // Add desired item(s) to the TR RTC header list
                for (int i = 0; i < itemCount; i++)
                {
                    // Generate unique name
                    string newName = itemTitle;
                    // Tries the bare title first, then appends 2, 3 and so on until no item in the
                    // group has that exact DisplayText. With "Cost" and "Cost2" taken, this gives
                    // "Cost3". The loop has no upper bound.
                    for (int j = 1; true; j++)
                    {
                        if (j == 1) newName = itemTitle;
                        else newName = $"{itemTitle}{j}";
                        if (!list.Any(row => row.DisplayText == newName)) break;
                    }

                    // Add new ITR RTC item
                    CalculationItem newItem = db.CalculationItem.Create();
                    db.CalculationItem.Add(newItem);
                    // The property assignments go to LogLogic.LogChange as a delegate, next to the
                    // transaction and user, rather than being set directly on the entity.
                    LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, item =>
                    {
                        item.DisplayText = newName;
                        item.CalculationGroupID = calculationGroupID;
                        item.CreatedByUserID = lockInfo.UserID;
                        item.DateCreated = DateTime.Now;
                        item.ModifiedByUserID = lockInfo.UserID;
                        item.DateModified = item.DateCreated;
                    });
                    // Adding the new item to the list lets later iterations of this call see its
                    // name, so two items from one call cannot share a name.
                    list.Add(newItem);

                    TRRTCItem trrtcItem = db.TRRTCItem.Create();
                    db.TRRTCItem.Add(trrtcItem);
                    // Links the new item to the return header; the item's sequence stays 0 until
                    // the resequence after saving replaces the placeholder order.
                    LogLogic.LogChange(db.TransactionID, trrtcItem.TRRTCItemID, lockInfo.UserID, trrtcItem, item =>
                    {
                        // The link uses the unsaved newItem object rather than an ID, because
                        // nothing has been saved yet.
                        item.CalculationItem = newItem;
                        item.TRRTCHeaderID = trrtc.TRRTCHeaderID;
                        item.CalculationGroupID = calculationGroupID;
                        item.CompanyRefinedStatus = 0;
                        item.CreatedByUserID = lockInfo.UserID;
                        item.DateCreated = DateTime.Now;
                        item.ModifiedByUserID = lockInfo.UserID;
                        item.DateModified = item.DateCreated;
                    });

                    // These rows repeat the plain row's fields but add CompanyIncomeCategoryID,
                    // giving each category its own row for the same calculation item.
                    if (group.AllowSpecialIncome)
                    {
                        if (categories.Count > 0)
                        {
                            foreach (CompanyIncomeCategory companyIncomeCategory in categories)
                            {
                                TRRTCItem item2 = db.TRRTCItem.Create();
                                db.TRRTCItem.Add(item2);
                                LogLogic.LogChange(db.TransactionID, item2.TRRTCItemID, lockInfo.UserID, item2, item =>
                                {
                                    item.CalculationItem = newItem;
                                    item.TRRTCHeaderID = trrtc.TRRTCHeaderID;
                                    item.CalculationGroupID = calculationGroupID;
                                    item.CompanyIncomeCategoryID = companyIncomeCategory.CompanyIncomeCategoryID;
                                    item.CompanyRefinedStatus = 0;
                                    item.CreatedByUserID = lockInfo.UserID;
                                    item.DateCreated = DateTime.Now;
                                    item.ModifiedByUserID = lockInfo.UserID;
                                    item.DateModified = item.DateCreated;
                                });
                            }
                        }
                    }
                }
                // One save covers all items and rows created above.
                await db.SaveChangesAsync();

                // Resequence
                list = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trrtc.TRRTCHeaderID).FilterByGroup(calculationGroupID);
                ModifyHelper.SequenceCalculationItems(db, list);
            }
            finally
            {
                // Locks that are not once-off stay held after this call returns.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Adds a mapping for the given item and worksheet row through WorkbookLogic, then updates
        /// the mapping it just created, all under the caller's lock.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int trYearID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                
                RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
                Worksheet mappingWorksheet = container.RenderedWorkbook.GetHiddenMappingWorksheet();
                var usedRows = mappingWorksheet.GetUsedRows();
                var info = usedRows.GetMappingInfo(row);
                decimal value = Math.Round(Convert.ToDecimal(info.Item3), decimalPlaces);
                // The ID returned here is the one that UpdateMapping needs, so these two calls
                // must stay in this order.
                long newID = WorkbookLogic.AddMappingPassthrough(db, "TR", trYearID, itemType, itemID, row, lockInfo);
                await WorkbookLogic.UpdateMapping(db, newID, lockInfo);
            }
            finally
            {
                // This releases the lock only for once-off locks, whether the mapping calls
                // succeeded or threw.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
