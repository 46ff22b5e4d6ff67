/*
 * Changes a CBC record's number of unrelated parties under a lock: it takes the lock, loads the
 * CBC for the tax period, sets the count through a logged edit and saves it, and it removes the
 * screen lock afterwards when the lock is once-off.
 */
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using Tracer = RenveFen.Tracer.Serilog.Adapters.ITraceAdapter;
using TracerManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
        public static async Task UpdateUnrelatedParty(IRenveFenDbContext db, int taxPeriodID, decimal unrelatedParty, LockInfo lockInfo)
        {
            // The lock is taken before the try, so the finally block runs only after this call has
            // returned.
            await AccessLogic.GetLockOrFail(db, lockInfo); 
            try
            {

               var cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

               await GlobalLogic.GetDecimalPlaces(db);

               LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, editedCBC =>
               {
                   // Convert.ToInt32 rounds a decimal to the nearest integer, with halves going to
                   // the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4; a value outside the
                   // Int32 range throws OverflowException.
                   editedCBC.NumberOfUnrelatedParties = Convert.ToInt32(unrelatedParty);
               });
               await db.SaveChangesAsync();
            }
            finally
            {
               if (lockInfo.OnceOff)
               {
                   await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
               }
            }

        }
    }
}
