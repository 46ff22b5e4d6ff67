using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using CBC = RenveFen.Framework.Model.Entities.CBC;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
        /// <summary>
        /// Applies one change to the CBC of the tax period under the caller's screen lock: the
        /// record is tracked, the change goes through LogLogic.LogChange so it is logged against
        /// the transaction and user, and it is saved. A once-off lock is released afterwards,
        /// also when the change throws.
        /// </summary>
        private static async Task UpdateCbcProperty(IRenveFenDbContext db, int taxPeriodId, Action<CBC> update, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodId);
                LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, update);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
