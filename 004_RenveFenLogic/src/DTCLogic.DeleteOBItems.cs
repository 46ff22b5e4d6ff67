/*
 * Deletes a set of opening-balance DTC items under a screen lock: for each item, its calculation
 * item and its matching opening balance (when that has a non-zero creator) are removed, and the
 * group's remaining items are resequenced. All changes are saved once, then DTC and the tax
 * period's journal are recalculated in that order, and a once-off lock is released in the finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        /// <summary>
        /// Delete all DTCItems and their CalculationItems for the given IDs,
        /// together with user-created opening balances, resequence the remaining
        /// items, then recalculate DTC and the tax period's journals.
        /// </summary>
        public static async Task DeleteOBItems(IRenveFenDbContext db, int calcHeaderID, List<long> currentItemIDs, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if acquiring it fails the finally block never
            // runs and no lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                // The tax period supplies the TaxYearID used to find each item's opening balance
                // and the group's remaining items.
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);

                // ── Remove all existing OB items ─────────────────────────────
                foreach (var itemID in currentItemIDs)
                {
                    var dtcItem          = DatabaseSelector.TrackDTCItem(db, itemID);
                    var calcGroup        = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
                    // CalculationItemID is nullable, and .Value throws if an item has none.
                    var calculationItem  = DatabaseSelector.TrackCalculationItem(db, dtcItem.CalculationItemID.Value);
                    var dtcOpeningBalance = DatabaseSelector
                        .TrackDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID)
                        .FilterByCalculationGroupAndItem(dtcItem.CalculationGroupID, dtcItem.CalculationItemID);

                    // Balances with a CreatedByUserID of zero are left in place.
                    if (dtcOpeningBalance.CreatedByUserID != 0)
                        db.DTCOpeningBalance.Remove(dtcOpeningBalance);

                    db.DTCItem.Remove(dtcItem);
                    db.CalculationItem.Remove(calculationItem);

                    var items = FetchHelper.SelectCalculationItemsDTCOBByTaxYear(db, taxPeriod.TaxYearID)
                                   .FilterByGroup(calcGroup.CalculationGroupID);
                    ModifyHelper.SequenceCalculationItems(db, items);
                }

                // A single save persists every removal and resequence together, before either
                // recalculation runs.
                await db.SaveChangesAsync();

                // ── Recalculate DTC and journals ──────────────────────────────
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            finally
            {
                // Always release a once-off lock so the UI isn't left stuck
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
