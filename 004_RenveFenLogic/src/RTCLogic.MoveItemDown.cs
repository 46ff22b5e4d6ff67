/*
 * Holds two operations on RTC calculation data for a tax period. HasMismatch loads the period's
 * RTC items in the RTC_H and RTC_K groups once, then, for each royalty income category split,
 * compares the rounded sum of TAX items with the rounded sum of REC items. MoveItemDown takes a
 * lock, moves one calculation item one place later within its group's Sequence order, renumbers
 * the whole group and saves. It releases the lock in a finally block when the lock is once-off.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
        /// <summary>
        /// Returns true when, for any royalty income category split, the rounded tax total of the
        /// RTC source items differs from the rounded audit total.
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="taxPeriodId">The RTC tax period identifier</param>
        /// <returns>True when a tax total differs from its audit total</returns>
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, long taxPeriodId)
        {
            // Both totals are rounded to this precision, so tiny differences don't count: with 2
            // places, 10.004 and 10.001 both become 10.00 and match.
            var decimalPlaces = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetDecimalPlaces(db);

            // A period with no RTC items has nothing to compare and reports no mismatch without
            // loading the header.
            if (!db.RTCItem.Any(x => x.RTCHeader.CalcHeader.TaxPeriodId == taxPeriodId))
                return false;

            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, (int)taxPeriodId);

            var royaltyCics = GetRoyaltyCICSplit(FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id));

            var groupCodes = new List<string> { "RTC_H", "RTC_K" };

            // Materialised once with its navigation data, so every split below filters this same
            // in-memory list.
            var allSourceItems = db.RTCItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.RTCHeader.CalcHeader.TaxPeriodId == taxPeriodId && groupCodes.Contains(x.CalculationGroup.GroupCode))
                .ToList();

            foreach (var split in royaltyCics.Keys)
            {
                // EntityID is cast to int below to be matched against these category ids; items
                // without a CalculationItem are excluded.
                var cicIds = royaltyCics[split].Select(x => x.CompanyIncomeCategoryID).Distinct().ToList();

                var expectedTax = Math.Round(allSourceItems
                    .Where(x => x.CalculationItem != null && x.CalculationItem.CalculationItemType.EntityTypeCode == "TAX" && cicIds.Contains((int)x.CalculationItem.EntityID))
                    .Sum(x => x.CalculationValue), decimalPlaces);

                var expectedAudit = Math.Round(allSourceItems
                    .Where(x => x.CalculationItem != null && x.CalculationItem.CalculationItemType.EntityTypeCode == "REC" && cicIds.Contains((int)x.CalculationItem.EntityID))
                    .Sum(x => x.CalculationValue), decimalPlaces);

                // The first split whose totals differ ends the check; later splits are not
                // examined.
                if (expectedTax != expectedAudit)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Moves a calculation item down within its calculation group so the order of the group is resequenced.
        /// </summary>
        /// <param name="db">Database context.</param>
        /// <param name="taxPeriodID">Tax period id.</param>
        /// <param name="calculationItemID">Calculation item id.</param>
        /// <param name="lockInfo">Lock info.</param>
        /// <returns>A task that completes when the item has been moved.</returns>
        public static async Task MoveItemDown(IRenveFenDbContext db, int taxPeriodID, long calculationItemID, LockInfo lockInfo)
        {
            // Taken before the try, so a failed lock attempt never reaches the finally that
            // removes the lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calcHeader = RenveFen.Framework.Model.DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);
                var rtcHeaders = FetchHelper.SelectCalculationItemsRTCByHeader(db, calcHeader.RTCHeaderID);
                var item = EnumerableFilter.FilterItem(rtcHeaders, calculationItemID);

                var itemsForSort = rtcHeaders.FilterByGroup(item.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                // A group of one has nothing to move; the return still runs the finally block.
                if (itemsForSort.Count == 1)
                    return;

                DatabaseSelector.SelectRTCItems(db, calcHeader.RTCHeaderID);
                DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                var worksheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID).FilterByType("RTC");

                var listForSort = new List<CalculationItem>();
                foreach (var tempItem in itemsForSort)
                {
                    listForSort.Add(tempItem);
                }

                var indexCurrentCalculationItem = listForSort.IndexOf(item);

                listForSort.RemoveAt(indexCurrentCalculationItem);
                // Example: group [A,B,C] moving B (index 1): removal gives [A,C], insert at
                // min(2,2)=2 gives [A,C,B]. Moving last item C: removal gives [A,B], insert at
                // min(3,2)=2 leaves it last.
                listForSort.Insert(Math.Min(indexCurrentCalculationItem + 1, listForSort.Count), item);

                // Every item is renumbered to its list position 0..n-1, replacing any gaps or
                // duplicates in the old Sequence values.
                for (var i = 0; i < listForSort.Count; i++)
                {
                    var currentItem = listForSort[i];
                    InitHelper.ProxyWithCopyBack(currentItem, fetchedItem => db.CalculationItem.Find(fetchedItem.CalculationItemID), proxy => proxy.Sequence = i);
                }

                // One save persists all new Sequence values together.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released here, after success, early return or an
                // exception alike; other locks stay held.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
