/*
 * Moves one calculation item a single place earlier within its calculation group for a tax period
 * and renumbers that group's sequences. A lock is taken first. The item is then swapped with its
 * predecessor in sequence order, and each item is renumbered through a proxy that also
 * recalculates formulas. The changes are saved in one call, and a once-off lock is released in the
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
        public static async Task MoveItemUp(IRenveFenDbContext db, int taxPeriodID, long calculationItemID, LockInfo lockInfo)
        {
            // Taken before the try, so if acquiring fails the finally block does not run and no
            // lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);

            try
            {
                var rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);
                var calculationItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtcHeader.RTCHeaderID);
                var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);
                var calculationItemsByGroup = EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID)
                    .OrderBy(ci => ci.Sequence).ToList();

                // A lone item has nothing to swap with; returning here still runs the finally
                // block.
                if (calculationItemsByGroup.Count == 1)
                    return;

                var rtcItems = DatabaseSelector.SelectRTCItems(db, rtcHeader.RTCHeaderID);
                DatabaseSelector.SelectCalculationGroup(db, calculationItem.CalculationGroupID);
                var worksheetMappings = EnumerableFilter.FilterByType(DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID), "RTC");

                var listOfCalculationItems = new List<CalculationItem>();
                foreach (var item in calculationItemsByGroup)
                    listOfCalculationItems.Add(item);

                var indexPosition = listOfCalculationItems.IndexOf(calculationItem);
                // Zero means the item is already first in its group.
                if (indexPosition <= 0)
                    return;

                listOfCalculationItems.RemoveAt(indexPosition);
                // Example: [A, B, C] moving C at index 2 becomes [A, C, B].
                listOfCalculationItems.Insert(indexPosition - 1, calculationItem);

                for (var i = 0; i < listOfCalculationItems.Count; i++)
                {
                    InitHelper.ProxyWithCopyBack(listOfCalculationItems[i],
                        ci =>
                        {
                            // Sequences are rewritten as list position plus one, so [A, C, B]
                            // becomes 1, 2, 3 whatever the old values were.
                            ci.Sequence = i + 1;
                            return ci;
                        }, CalculationFormulaLogic.CalculateFormula);
                }

                // One save commits every renumbered item together.
                await db.SaveChangesAsync().ConfigureAwait(false);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);
            }
        }
    }
}
