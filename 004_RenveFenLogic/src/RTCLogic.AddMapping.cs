/*
 * Adds a mapping between an item and a tax period workbook row, wrapped in entry and exit tracing.
 * A lock is acquired before any workbook work, the mapping is created, and then it is updated
 * using the ID the create step returns.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Cache;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {

        /// <summary>
        /// Static logger for RTCLogic, used for the entry and exit traces below.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(RTCLogic));

        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            // Raw timestamp handed to both TraceLeave calls so elapsed time is reported on success
            // and on failure.
            long startTicks = Stopwatch.GetTimestamp();
            log.TraceEnter($"{nameof(AddMapping)}(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", traceConfig, new[] { nameof(lockInfo), nameof(itemType), nameof(itemID), nameof(row) }, new object[] { lockInfo, itemType, itemID, row });

            try
            {
                // Acquired outside the inner try, so a failed lock skips the finally and never
                // removes a lock it did not obtain.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var decimals = await GlobalLogic.GetDecimalPlaces(db);
                    var rendered = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodID, lockInfo.UserID);
                    Math.Round(
                        Convert.ToDecimal(WorkbookUtils.GetMappingInfo(WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(rendered.RenderedWorkbook)), row).Item3),
                        decimals
                    );

                    // The returned ID is what UpdateMapping needs, so these two calls must run in
                    // this order.
                    long mappingID = WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);

                    await WorkbookLogic.UpdateMapping(db, mappingID, lockInfo);
                }
                finally
                {
                    // Runs whether the mapping succeeds or throws, but releases only once-off
                    // locks.
                    if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                log.TraceLeave($"{nameof(AddMapping)}(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", traceConfig, startTicks, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                // Bare throw keeps the original stack trace after the exception is traced.
                throw;
            }

            log.TraceLeave($"{nameof(AddMapping)}(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
