/*
 * Applies pasted transitional-credit values to each row's tax-year TRRTC header under a lock,
 * rounding each value and saving row by row. Afterwards it recalculates TRRTC and the journal
 * once. A once-off lock is released in the finally block on every exit from the try.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MoreLinq.Extensions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        public static async Task<bool> UpdateTransitionalCreditUnrefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            var result = false;
            // The lock is taken before the try, so if this call fails the finally block does not
            // run.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            var taxYearList = cellValues;
            // Holds the last processed row's TaxYearID, which both recalculations use; rows for
            // years 5 then 7 recalculate year 7.
            var taxYear = 0;
            try
            {
                foreach (XmlDataGridMultiplePaste item in taxYearList)
                {
                    taxYear = item.TaxYearID;
                    var objHeader = DatabaseSelector.TrackTRRTCHeaderByTRYear(db, item.TaxYearID);

                    // A zero creator marks a header not yet created; returning here skips later
                    // rows and the recalculations, while earlier rows stay saved.
                    if (objHeader.CreatedByUserID == 0)
                    {
                        return false; //Not created yet
                    }

                    var decimals = await GlobalLogic.GetDecimalPlaces(db);
                    // With 2 decimal places, 12.3456 becomes 12.35.
                    item.CellValue = Math.Round(item.CellValue, decimals);

                    var updateResult = UpdateTransitionalCreditUnrefinedPassthrough(db, objHeader, item.CellValue, lockInfo); ;
                    //sets the tracking objects
                    if (updateResult == false)
                    {
                        return false;
                    }
                    // Each row is saved separately, so a later failure leaves earlier rows
                    // committed.
                    await db.SaveChangesAsync();
                    objHeader = null;

                }
                taxYearList = null;
                await TRCalculationLogic.CalculateTRRTC(db, taxYear, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, taxYear, lockInfo);
                result = true;
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }

            return result;
        }
    }
}
