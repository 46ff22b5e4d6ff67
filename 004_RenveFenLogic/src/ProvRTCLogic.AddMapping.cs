/*
 * Adds a mapping between a provision header and an item at a given workbook row while holding an
 * edit lock. It takes the lock or fails, loads the user's cached rendered workbook for the "PH"
 * calculation type, and reads that row's entry from the hidden mapping worksheet. It then creates
 * the mapping through WorkbookLogic and updates it by the returned ID. A once-off lock is released
 * afterwards, even if a step throws.
 */
using System;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Cache;
using RenderedWorkbookContainer = RenveFen.Framework.Cache.RenderedWorkbookContainer;
using CalcType = RenveFen.Data.CalcType;
using RenveFen.Logic.Helpers;
using RenveFen.Logic.Calculations.Global;
using DevExpress.Office.Utils;

namespace RenveFen.Logic
{
    public static partial class ProvRTCLogic
    {
        /// <summary>
        /// lockInfo.UserID also selects whose cached workbook is read.
        /// </summary>
        public static async System.Threading.Tasks.Task AddMapping(Framework.Model.IRenveFenDbContext db, int provHeaderID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            // This shouldn't cause a concurrency problem as they can't do anything without refreshing
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                // Fix the top half of the double as we will catch it on the
                // next calc.
                var renderedWorkbookC = (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "PH", provHeaderID, lockInfo.UserID));
                var workbook = renderedWorkbookC.RenderedWorkbook;
                var mappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(workbook);
                var mappingInfo = WorkbookUtils.GetMappingInfo(WorkbookUtils.GetUsedRows(mappingWorksheet), row);
                decimal sectionOne = Convert.ToDecimal(mappingInfo.Item3);

                decimal roundedSectionOne = Math.Round(sectionOne, decimalPlaces);


                // UpdateMapping must run after this call, using the ID it returns.
                long mappingID = WorkbookLogic.AddMappingPassthrough(
                    db, "PH", provHeaderID, itemType, itemID, row, lockInfo
                );

                await WorkbookLogic.UpdateMapping(db, mappingID, lockInfo);
            }
            finally
            {
                // Other locks stay with the caller. This is in finally so an exception after the
                // lock was taken still frees it.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
