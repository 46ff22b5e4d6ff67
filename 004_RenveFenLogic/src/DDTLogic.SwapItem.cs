/*
 * Moves one DDT item between the "DDT_B" and "DDT_C" calculation groups of its view, then
 * recalculates the view's tax period. The caller's lock is taken first, and a one-off lock is
 * released in a finally block whether or not the swap succeeds. The item's calculation item goes
 * through DetachCalculationItem before the group changes. Entry, exit and failure are traced when
 * tracing is on, and exceptions are rethrown.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DDTLogic));

        #region SwapItem
        public static async Task SwapItem(IRenveFenDbContext db, int currentItemId, LockInfo lockInfo)
        {
            if (log.IsTraceEnabled())
            {
                log.TraceEnterFormat("SwapItem(IRenveFenDbContext, Int32, LockInfo)", Tuple.Create("traceLevel", "1"));
            }
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var currentItem = db.DDTItem
                    .Include(x => x.DDTView.DDTHeader)
                    .Include(x => x.CalculationGroup)
                    .Include(x => x.CalculationItem).Single(x => x.DDTItemID == currentItemId);

                    // Joins on CalculationGroupID to collect the group of every item in the same
                    // view, so a group appears once per item that uses it.
                    var ddtCalculationGroupB = db.CalculationGroup.Join(
                    db.DDTItem, calcGroup => calcGroup.CalculationGroupID, ddtItem => ddtItem.CalculationGroupID, (calcGroup, ddtItem) => new { CalculationGroup = calcGroup, DDTItem = ddtItem }
                    ).Where(x => x.DDTItem.DDTViewID == currentItem.DDTViewID).Select(x => x.CalculationGroup).ToList();

                    var calcGroupDDTB = ddtCalculationGroupB.FilterByCode("DDT_B");
                    var calcGroupDDTC = ddtCalculationGroupB.FilterByCode("DDT_C");

                    // Any code other than "DDT_B" selects DDT_B, so a DDT_B item goes to DDT_C and
                    // every other item goes to DDT_B.
                    var newCalcGroup = currentItem.CalculationGroup.GroupCode == "DDT_B" ? calcGroupDDTC : calcGroupDDTB;

                    var itemId = DetachCalculationItem(db, currentItem.DDTViewID, currentItem.CalculationItemID, lockInfo);

                    // If the returned id differs from the loaded one, the item is read again so
                    // the assignments below act on its current calculation item.
                    if (itemId != currentItem.CalculationItemID)
                    {
                        currentItem = db.DDTItem
                        .Include(x => x.DDTView.DDTHeader)
                        .Include(x => x.CalculationGroup)
                        .Include(x => x.CalculationItem)
                        .Single(x => x.DDTItemID == currentItemId);
                    }


                    currentItem.CalculationGroup = newCalcGroup;
                    currentItem.CalculationItem.CalculationGroup = newCalcGroup;
                    currentItem.CalculationItem.Sequence = 999999;

                    // Saving comes before CalculateDDT so that the recalculation sees the new
                    // group.
                    await db.SaveChangesAsync();

                    await CalculationLogic.CalculateDDT(db, currentItem.DDTView.DDTHeader.TaxPeriodID, lockInfo);
                }
                finally
                {
                    // A one-off lock is released here even on failure, while other locks stay with
                    // the caller.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }

                if (log.IsTraceEnabled())
                {
                    log.TraceLeave("SwapItem(IRenveFenDbContext, Int32, LockInfo)", Tuple.Create("traceLevel", "1"));
                }
            }
            catch (Exception ex)
            {
                if (log.IsTraceEnabled())
                {
                    log.TraceLeave("SwapItem(IRenveFenDbContext, Int32, LockInfo)", ex, Tuple.Create("traceLevel", "1"));
                }
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
        #endregion
    }
}
