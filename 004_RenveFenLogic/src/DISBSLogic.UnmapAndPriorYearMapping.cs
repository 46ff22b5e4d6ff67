/*
 * Keeps DISBS mapping rows in step between current-year calculation items and items from the last
 * tax period of the previous tax year. TryMapPriorYearItems adds a prior-year mapping for each
 * mapped DISBS item by matching calculation items, then saves once. UnmapItems takes a lock,
 * deletes chosen mappings, saves, recalculates the view's tax period and releases a once-off lock
 * even on failure.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using DevExpress.Spreadsheet;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO.Compression;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        /// <summary>
        /// With overwrite false, DISBS items that already have a prior-year mapping are left alone;
        /// otherwise their prior-year rows are replaced.
        /// </summary>
        public static async Task TryMapPriorYearItems(IRenveFenDbContext db, int viewId, bool overwrite)
        {
            var disbsView = await db.DISBSView
                .Include(x => x.DISBSHeader.TaxPeriod)
                .SingleAsync(x => x.DISBSViewID == viewId);
            var header = disbsView.DISBSHeader;

            // A row counts as current-year when PreviousCTCItemID is null and as prior-year when
            // CTCItemID is null, so these two queries split the view's rows.
            var disbsMaps = db.DISBSMapping
                .Include(x => x.CTCItem_CTCItemID.CalculationGroup)
                .Include(x => x.CTCItem_CTCItemID.CalculationItem)
                .Where(x => x.DISBSViewID == viewId && x.PreviousCTCItemID == null)
                .ToList();

            var disbsPriorMaps = db.DISBSMapping
                .Include(x => x.PreviousCTCItem.CalculationGroup)
                .Include(x => x.PreviousCTCItem.CalculationItem)
                .Where(x => x.DISBSViewID == viewId && x.CTCItemID == null)
                .ToList();

            var previousYear = db.SelectTaxYearPreviousByTaxYear(header.TaxPeriod.TaxYearID);
            var previousYearLastTaxPeriod = db.SelectTaxPeriodLastForTaxYear(previousYear.TaxYearID);

            db.FetchCTDISBSItemsToMap(previousYearLastTaxPeriod.TaxPeriodID)
                .Select(x => x.CTCItemID).ToList();

            // Candidates are CTC_B items of the previous year's last period that have a
            // calculation item and no company income category.
            var ctDISBSMap = db.CTCItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.CalculationGroup.GroupCode == "CTC_B" &&
                    x.CalculationItemID != null &&
                    x.CompanyIncomeCategoryID == null &&
                    x.CalcHeader.TaxPeriodId == previousYearLastTaxPeriod.TaxPeriodID)
                .OrderBy(x => x.CalculationGroup.Sequence)
                .ThenBy(x => x.CalculationItem.Sequence)
                .ToList();

            foreach (var disbsMapping in disbsMaps)
            {
                var priorMaps = disbsPriorMaps.Where(x =>
                    x.DISBSItemID == disbsMapping.DISBSItemID).ToList();

                if (priorMaps.Any() && !overwrite) continue;

                // SingleOrDefault throws if two candidates share a calculation item, which aborts
                // the run before anything is saved.
                var CTDISBSItem = ctDISBSMap
                    .SingleOrDefault(x =>
                        x.CalculationItemID == disbsMapping.CTCItem_CTCItemID.CalculationItemID);

                if (CTDISBSItem == null) continue;

                // Old rows are deleted only after a replacement is found, so an unmatched item
                // keeps its existing prior-year mapping even with overwrite true.
                db.DISBSMapping.RemoveRange(priorMaps);

                var disbsMap = db.DISBSMapping.Create();
                db.DISBSMapping.Add(disbsMap);

                disbsMap.DISBSViewID = viewId;
                disbsMap.PreviousCTCItemID = CTDISBSItem.CTCItemID;
                disbsMap.DISBSItemID = disbsMapping.DISBSItemID;
            }

            await db.SaveChangesAsync();
        }

        public static async Task UnmapItems(IRenveFenDbContext db, int viewId, bool overwrite, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            Exception exception = null;

            try
            {
                var disbsView = db.DISBSView
                    .Include(x => x.DISBSHeader)
                    .Single(x => x.DISBSViewID == viewId);

                foreach (var item in mapItems)
                {
                    var disbsMap = db.TrackDISBSMapping(item.ID);

                    db.DISBSMapping.Remove(disbsMap);
                }

                await db.SaveChangesAsync();

                // Totals depend on the mappings, so recalculation runs only after the deletions
                // are saved.
                await CalculationLogic.CalculateDisbs(db, disbsView.DISBSHeader.TaxPeriodID, lockInfo);
            }
            catch (Exception ex)
            {
                // Holding the exception lets the once-off lock be released before it propagates.
                exception = ex;
            }

            if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // Rethrows with the original stack trace intact.
            if (exception != null) ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
