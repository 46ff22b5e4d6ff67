using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
#if OTHER_VERSION // the same logger is declared in CBCLogic.AddMapping.cs (built)
        /// <summary>
        /// One logger is shared by every update in this class.
        /// </summary>
        private static LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CBCLogic));
#endif
        /// <summary>
        /// Sets the profit before tax for one tax period under the screen lock and writes an audit
        /// entry. The value is stored without rounding.
        /// </summary>
        public static async Task UpdateProfitBeforeTax(IRenveFenDbContext db, int taxPeriodID, decimal profitBeforeTax, LockInfo lockInfo)
        {
            const string methodInfo = "UpdateProfitBeforeTax(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // The start is taken before the entry trace, so the measured time spans the whole
            // call.
            long startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodInfo, traceConfig, new[] { "db", "taxPeriodID", "profitBeforeTax", "lockInfo" }, new object[] { db, taxPeriodID, profitBeforeTax, lockInfo });
            try {
            // The lock is taken outside the inner try, so a failed acquisition never releases a
            // lock this call did not get.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The record is fetched tracked, so the change made through LogChange is what
                // SaveChangesAsync writes.
                var cBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);
                await GlobalLogic.GetDecimalPlaces(db);
                // The new value is set through LogChange rather than directly, so the audit entry
                // carries the transaction, the CBC record and the user. It has to happen before
                // SaveChangesAsync so the change is pending when the context is saved.
                LogLogic.LogChange(db.TransactionID, cBC.CBCID, lockInfo.UserID, cBC, e => e.ProfitBeforeTax = profitBeforeTax);
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                // A once-off lock is released before the exception is rethrown, so a failed save
                // does not leave the screen locked. If the release itself throws, that exception
                // replaces the original one. A lock that is not once-off is kept for the caller to
                // manage.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                throw;
            }
            // This release is reached only after the save succeeded. Together with the catch
            // above, a once-off lock is freed exactly once on either path.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            catch (Exception exception) {
                // Any failure, including lock acquisition and release, is traced with the
                // exception and elapsed time, then rethrown unchanged.
                Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            // On normal exit the trace is written with no result values, because the method
            // returns none.
            Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Sets the related-party figure for one tax period. It follows the same lock, audit and
        /// save sequence as the other updates, without rounding.
        /// </summary>
        public static async Task UpdateRelatedParty(IRenveFenDbContext db, int taxPeriodID, decimal relatedParty, LockInfo lockInfo)
        {
            const string methodInfo = "UpdateRelatedParty(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodInfo, traceConfig, new[] { "db", "taxPeriodID", "relatedParty", "lockInfo" }, new object[] { db, taxPeriodID, relatedParty, lockInfo });
            try {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var cBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);
                await GlobalLogic.GetDecimalPlaces(db);
                LogLogic.LogChange(db.TransactionID, cBC.CBCID, lockInfo.UserID, cBC, e => e.RelatedParty = relatedParty);
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                throw;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            catch (Exception exception) {
                Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Sets the unrelated-party figure for one tax period. This is the only update here that
        /// rounds the value.
        /// </summary>
        public static async Task UpdateUnrelatedParty(IRenveFenDbContext db, int taxPeriodID, decimal unrelatedParty, LockInfo lockInfo)
        {
            const string methodInfo = "UpdateUnrelatedParty(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodInfo, traceConfig, new[] { "db", "taxPeriodID", "unrelatedParty", "lockInfo" }, new object[] { db, taxPeriodID, unrelatedParty, lockInfo });
            try {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var cBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                // Only this update rounds: the figure is rounded to the configured number of
                // decimal places before it is recorded and stored. With 2 places, 1234.5678
                // becomes 1234.57. Math.Round defaults to banker's rounding, so 0.125 becomes
                // 0.12. The other figures are stored as passed.
                LogLogic.LogChange(db.TransactionID, cBC.CBCID, lockInfo.UserID, cBC, e => e.UnrelatedParty = Math.Round(unrelatedParty, decimalPlaces));
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                throw;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            catch (Exception exception) {
                Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Sets the stated capital for one tax period. The value is stored as passed.
        /// </summary>
        public static async Task UpdateStatedCapital(IRenveFenDbContext db, int taxPeriodID, decimal statedCapital, LockInfo lockInfo)
        {
            const string methodInfo = "UpdateStatedCapital(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodInfo, traceConfig, new[] { "db", "taxPeriodID", "statedCapital", "lockInfo" }, new object[] { db, taxPeriodID, statedCapital, lockInfo });
            try {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var cBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);
                await GlobalLogic.GetDecimalPlaces(db);
                LogLogic.LogChange(db.TransactionID, cBC.CBCID, lockInfo.UserID, cBC, e => e.StatedCapital = statedCapital);
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                throw;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            catch (Exception exception) {
                Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Sets the tangible assets for one tax period. The value is stored as passed.
        /// </summary>
        public static async Task UpdateTangibleAssets(IRenveFenDbContext db, int taxPeriodID, decimal tangibleAssets, LockInfo lockInfo)
        {
            const string methodInfo = "UpdateTangibleAssets(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = Stopwatch.GetTimestamp();
            Log.TraceEnter(methodInfo, traceConfig, new[] { "db", "taxPeriodID", "tangibleAssets", "lockInfo" }, new object[] { db, taxPeriodID, tangibleAssets, lockInfo });
            try {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var cBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);
                await GlobalLogic.GetDecimalPlaces(db);
                LogLogic.LogChange(db.TransactionID, cBC.CBCID, lockInfo.UserID, cBC, e => e.TangibleAssets = tangibleAssets);
                await db.SaveChangesAsync();
            }
            catch (Exception)
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                throw;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
            catch (Exception exception) {
                Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { exception });
                throw;
            }
            Log.TraceLeave(methodInfo, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
    }
}
