using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using CBC = RenveFen.Framework.Model.Entities.CBC;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CBCLogic));

        /// <summary>
        /// Builds the single trace option pair. Level "1" is used by the field updates and "2" by
        /// the dispatcher.
        /// </summary>
        private static Tuple<string, string>[] TraceConfig(string level)
        {
            return new[] { Tuple.Create("traceLevel", level) };
        }

        /// <summary>
        /// Sets income tax accrued for the period's CBC record under a screen lock, audits the
        /// change and saves. Entry and exit, including failures, are traced with timing.
        /// </summary>
        public static async Task UpdateIncomeTaxAccrued(IRenveFenDbContext db, int taxPeriodID, decimal incomeTaxAccrued, LockInfo lockInfo)
        {
            const string method = "UpdateIncomeTaxAccrued(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            // The start timestamp is taken before the entry trace, so the elapsed time also covers
            // that trace call.
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(method, TraceConfig("1"), new[] { "db", "taxPeriodID", "incomeTaxAccrued", "lockInfo" }, new object[] { db, taxPeriodID, incomeTaxAccrued, lockInfo });

            try
            {
                // The lock is acquired outside the inner try. If it fails, the finally never runs,
                // so a lock this call never held is not removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // The entity is loaded as tracked, so the assignment made through LogChange is
                    // picked up by SaveChangesAsync.
                    CBC cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

                    await GlobalLogic.GetDecimalPlaces(db);

                    // The new value is passed as a setter so that LogChange applies it to the
                    // tracked entity under this transaction and user. The save below then writes
                    // that change.
                    LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, c => c.IncomeTaxAccrued = incomeTaxAccrued);

                    await db.SaveChangesAsync();
                }
                finally
                {
                    // A once-off lock is released whether the save succeeded or threw. A lock that
                    // is not once-off stays held for the caller to release.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                // A failure is traced with the exception and its elapsed ticks, then rethrown with
                // a bare throw so the original stack trace is kept. The normal exit trace below is
                // skipped in that case.
                logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task UpdateIncomeTaxPaid(IRenveFenDbContext db, int taxPeriodID, decimal incomeTaxPaid, LockInfo lockInfo)
        {
            const string method = "UpdateIncomeTaxPaid(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(method, TraceConfig("1"), new[] { "db", "taxPeriodID", "incomeTaxPaid", "lockInfo" }, new object[] { db, taxPeriodID, incomeTaxPaid, lockInfo });

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    CBC cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

                    await GlobalLogic.GetDecimalPlaces(db);

                    LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, c => c.IncomeTaxPaid = incomeTaxPaid);

                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), null, null);
        }

#if OTHER_VERSION // the copy built is CBCLogic.RevenueAndCapitalUpdates.cs
        public static async Task UpdateProfitBeforeTax(IRenveFenDbContext db, int taxPeriodID, decimal profitBeforeTax, LockInfo lockInfo)
        {
            const string method = "UpdateProfitBeforeTax(IRenveFenDbContext, Int32, Decimal, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(method, TraceConfig("1"), new[] { "db", "taxPeriodID", "profitBeforeTax", "lockInfo" }, new object[] { db, taxPeriodID, profitBeforeTax, lockInfo });

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    CBC cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

                    await GlobalLogic.GetDecimalPlaces(db);

                    LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, c => c.ProfitBeforeTax = profitBeforeTax);

                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), null, null);
        }
#endif

        public static async Task UpdateNumberOfEmployees(IRenveFenDbContext db, int taxPeriodID, int numberOfEmployees, LockInfo lockInfo)
        {
            const string method = "UpdateNumberOfEmployees(IRenveFenDbContext, Int32, Int32, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(method, TraceConfig("1"), new[] { "db", "taxPeriodID", "numberOfEmployees", "lockInfo" }, new object[] { db, taxPeriodID, numberOfEmployees, lockInfo });

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    CBC cbc = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

                    // Unlike the decimal updates, this one does not read the decimal places first.
                    LogLogic.LogChange(db.TransactionID, cbc.CBCID, lockInfo.UserID, cbc, c => c.NumberOfEmployees = numberOfEmployees);
                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            logger.TraceLeave(method, TraceConfig("1"), startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Routes a coded item tag to the matching single-field update for the tax period. Each
        /// routed update takes its own lock, audits the change and saves. The return is always true
        /// when no exception escapes.
        /// </summary>
        public static async Task<bool> UpdateMappedItemValue(IRenveFenDbContext db, int taxPeriodId, string itemType, decimal value, LockInfo lockInfo)
        {
            const string method = "UpdateMappedItemValue(IRenveFenDbContext, Int32, String, Decimal, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            // The dispatcher traces at level 2 and each field update at level 1, so one routed
            // call writes two nested enter and leave pairs.
            logger.TraceEnter(method, TraceConfig("2"), new[] { "db", "taxPeriodId", "itemType", "value", "lockInfo" }, new object[] { db, taxPeriodId, itemType, value, lockInfo });

            try
            {
                var parsedTag = SelectHelper.DecodeTag(itemType);

                // Only the second part of the decoded tag picks the update. A code that matches no
                // case changes nothing, takes no lock and still returns true. The match is exact
                // and case-sensitive.
                switch (parsedTag.Item2)
                {
                    case "ITP":
                        await UpdateIncomeTaxPaid(db, taxPeriodId, value, lockInfo);
                        break;
                    case "PBT":
                        await UpdateProfitBeforeTax(db, taxPeriodId, value, lockInfo);
                        break;
                    case "ITA":
                        await UpdateIncomeTaxAccrued(db, taxPeriodId, value, lockInfo);
                        break;
                    case "URP":
                        await UpdateUnrelatedParty(db, taxPeriodId, value, lockInfo);
                        break;
                    case "RP":
                        await UpdateRelatedParty(db, taxPeriodId, value, lockInfo);
                        break;
                    case "SC":
                        await UpdateStatedCapital(db, taxPeriodId, value, lockInfo);
                        break;
                    case "AE":
                        await UpdateAccumulatedEarnings(db, taxPeriodId, value, lockInfo);
                        break;
                    case "NOE":
                        // The decimal is cast to int by truncating toward zero, so 12.9 becomes 12
                        // and -3.7 becomes -3. A value outside the Int32 range throws
                        // OverflowException before any lock is taken.
                        await UpdateNumberOfEmployees(db, taxPeriodId, (int)value, lockInfo);
                        break;
                    case "TA":
                        await UpdateTangibleAssets(db, taxPeriodId, value, lockInfo);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave(method, TraceConfig("2"), startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }

            // The success exit records the returned true under an unnamed slot.
            logger.TraceLeave(method, TraceConfig("2"), startTicks, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { true });
            return true;
        }
    }
}
