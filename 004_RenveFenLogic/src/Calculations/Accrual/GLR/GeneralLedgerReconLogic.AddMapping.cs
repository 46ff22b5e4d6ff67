/*
 * Links a row of the tax period's rendered workbook mapping sheet to a GLR item, storing the
 * mapped value on the item and recalculating its GLR header, and checks whether every DISBS and
 * DDT item awaiting mapping has a GLR mapping. AddMapping takes the screen lock before any work
 * and releases a once-off lock in the finally block, even when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using WorkbookLogic = RenveFen.Logic.WorkbookLogic;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        #region AddMapping

        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo)
        {
            // This call sits outside the try block, so if it throws, the finally block never runs
            // and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int scale = await GlobalLogic.GetDecimalPlaces(db);

                var item = DatabaseSelector.TrackGLRItem(db, itemId);
                var excelMetas = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodId)
                    .FilterByItemType("GLR")
                    .FilterByItem(itemId);

                var renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodId, lockInfo.UserID);
                // The value comes from the third element of the mapping info for the given row. It
                // is rounded to the configured decimal places, so with a scale of 2, 12.3456
                // becomes 12.35.
                var value = Convert.ToDecimal(renderedWorkbook.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows().GetMappingInfo(row).Item3);
                value = Math.Round(value, scale);

                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodId, itemType, itemId, row, lockInfo);

                UpdateMappedItemValuePassthrough(db, item, excelMetas, itemType, value, lockInfo);

                // Saving happens before the header recalculation, so a failed recalculation still
                // leaves the mapping and value stored.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateGLR(db, item.GLRHeaderID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        #endregion

        #region AllMapped

        public static async Task<bool> AllMapped(IRenveFenDbContext db, int glrHeaderId, int calcHeaderId)
        {
            var glrHeader = db.GLRHeader.Single(x => x.GLRHeaderID == glrHeaderId);

            var unmappedItems = await FetchHelper.SelectDISBSGLRItemsToMap(db, calcHeaderId, glrHeader.SplitDeferredTaxMappings);

            // Nothing to map counts as fully mapped, even when no mappings exist.
            if (unmappedItems.Item1.Count == 0 && unmappedItems.Item2.Count == 0)
            {
                return true;
            }

            var mappings = DatabaseSelector.SelectGLRMappings(db, glrHeaderId);

            // Items are still waiting here, so having no mappings at all means some remain
            // unmapped.
            if (mappings.Count == 0)
            {
                return false;
            }

            foreach (var mapping in mappings)
            {
                var matchFound = false;

                // Each mapping removes at most one DISBS item. Removing inside the foreach works
                // only because the loop breaks at once. DDT items are checked only when no DISBS
                // item matched.
                foreach (var disbs in unmappedItems.Item1)
                {
                    if (disbs.DISBSItemID == mapping.DISBSItemID)
                    {
                        unmappedItems.Item1.Remove(disbs);
                        matchFound = true;
                        break;
                    }
                }

                if (!matchFound)
                {
                    foreach (var ddt in unmappedItems.Item2)
                    {
                        if (ddt.DDTItemID == mapping.DDTItemID)
                        {
                            unmappedItems.Item2.Remove(ddt);
                            break;
                        }
                    }
                }
            }

            // For example, with two DISBS items and one matching mapping, one item is left and the
            // result is false.
            if (unmappedItems.Item1.Count > 0 || unmappedItems.Item2.Count > 0)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
