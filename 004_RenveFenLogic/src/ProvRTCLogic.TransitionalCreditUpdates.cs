/*
 * Applies pasted grid cells to tracked global RTC records and then recalculates. Each method first
 * checks the caller's screen lock. For every RTCSpecific cell, it loads the record for that cell's
 * header and estimation type, rounds the value, passes it to a passthrough update and saves. One
 * recalculation follows the loop, and a once-off lock is released in the finally block. The
 * refined and unrefined methods differ only in which passthrough they call.
 */
namespace RenveFen.Logic {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Threading.Tasks;
    using RenveFen.Data;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Logic.Global;

    public static partial class ProvRTCLogic {
        public static async Task<bool> UpdateTransitionalCreditRefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) {
            // First validate that this user has a lock on this screen.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try {
                // Holds the header of the last processed cell; if no cell is RTCSpecific it stays
                // 0 and the recalculation receives 0.
                int pr = 0;
                foreach (XmlDataGridMultiplePaste cellItem in cellValues) {
                    if (!(cellItem is RTCSpecific)) continue;
                    pr = cellItem.ProvHeaderID;
                    var globalRTC = DatabaseSelector.TrackProvRTCGlobalValueForProvHeaderAndProvEstimationType(db, cellItem.ProvHeaderID, ((RTCSpecific)cellItem).ProvEstimationTypeID);
                    // A zero creator ID counts as no usable record, so the method returns false
                    // without recalculating; cells saved earlier in the loop stay saved.
                    if (globalRTC.CreatedByUserID == 0) {
                        return false;
                    }
                    // The rounded value is written back into the cell, e.g. with 2 decimal places
                    // 12.3456 becomes 12.35.
                    cellItem.CellValue = Math.Round(cellItem.CellValue, await GlobalLogic.GetDecimalPlaces(db));

                    if (!UpdateTransitionalCreditRefinedPassthrough(db, globalRTC, cellItem.CellValue, lockInfo)) {
                        return false;
                    }

                    // Saving per cell commits each change before the next cell is processed.
                    await db.SaveChangesAsync();
                }

                // Runs once, only for the last header seen, even if the cells came from several
                // headers.
                await ProvCalculationLogic.CalculateProvRTC(db, pr, lockInfo, false);
                return true;

            } finally {
                // Runs on every exit from the try block, including a false return or an exception.
                if (lockInfo.OnceOff) {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<bool> UpdateTransitionalCreditUnrefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) {
            // First validate that this user has a lock on this screen.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            int pr = 0;
            try {
                foreach (XmlDataGridMultiplePaste cellItem in cellValues) {
                    if (!(cellItem is RTCSpecific)) continue;
                    pr = cellItem.ProvHeaderID;

                    var globalRTC = DatabaseSelector.TrackProvRTCGlobalValueForProvHeaderAndProvEstimationType(db, cellItem.ProvHeaderID, ((RTCSpecific)cellItem).ProvEstimationTypeID);
                    if (globalRTC.CreatedByUserID == 0) {
                        return false;
                    }
                    cellItem.CellValue = Math.Round(cellItem.CellValue, await GlobalLogic.GetDecimalPlaces(db));

                    // This call is the only difference from the refined method.
                    if (!UpdateTransitionalCreditUnrefinedPassthrough(db, globalRTC, cellItem.CellValue, lockInfo)) {
                        return false;
                    }

                    await db.SaveChangesAsync();
                }

                await ProvCalculationLogic.CalculateProvRTC(db, pr, lockInfo, false);
                return true;

            } finally {
                if (lockInfo.OnceOff) {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
