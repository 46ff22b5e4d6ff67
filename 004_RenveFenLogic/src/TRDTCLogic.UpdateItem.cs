/*
 * Applies pasted grid values to TRDTC items while holding a lock, then recalculates what depends
 * on them. Each pasted row loads its tracked item, updates it with the configured decimal places,
 * saves, and recalculates that item's journal. After the loop, the TRDTC and the TR journal are
 * recalculated for the year of the last item handled.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.TraceAttributes;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        [Trace(Level = Tracer.TracerLevel.ERROR)]
        public static async Task UpdateItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try, so failing to get it skips the lock removal in
            // finally.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                //needed to recalc journal and TR
                TRDTCItem trdtcItem = new TRDTCItem();

                // With an empty list, the year-level recalculations below run with a blank item's
                // TRYearID.
                foreach (var pst in cellValues)
                {
                    // Each row replaces trdtcItem, so the year recalculations after the loop use
                    // only the last row's year.
                    trdtcItem = DatabaseSelector.TrackTRDTCItem(db, pst.CalculationItemID);

                    int _decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                    UpdateItemPassthrough(db, trdtcItem, pst.IsFC, pst.CCA, pst.CTB, pst.CRJournal, _decimalPlaces, lockInfo);
                    await db.SaveChangesAsync();

                    //this calculates the item's journal, which then recalculates the item into the TRDTC
                    await TRCalculationLogic.CalculateTRDTJournal(db, trdtcItem.TRDTCItemID, lockInfo);
                }

                //recalculate after journal entry
                await TRCalculationLogic.CalculateTRDTC(db, trdtcItem.TRYearID, lockInfo);
                //calculate TR calc
                await TRCalculationLogic.CalculateTRJournal(db, trdtcItem.TRYearID, lockInfo);

            }
            finally
            {
                // Runs on success or exception, but only once-off locks are released here.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
