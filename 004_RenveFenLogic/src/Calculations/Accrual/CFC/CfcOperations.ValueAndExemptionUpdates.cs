/*
 * Keeps a controlled-foreign-company calculation current after user edits. One path writes a new
 * value into a CTC item cell and reruns the CFC calculation. Another sets the three FBE exemption
 * flags and reruns it. A third toggles whether linked company values are used, pulling them in
 * when switched on. Each method wraps its body in trace enter and leave calls, filling the
 * parameter arrays with the return value or exception for the trace written in finally.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        #region Private fields
        /// <summary>
        /// Static logger for this class, used for the enter and leave traces below.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CfcOperations));
        #endregion Private fields
        #region Public methods
        public static async Task<bool> UpdateCellValueBeforeChanges(IRenveFenDbContext db, long currentItemId, decimal newValue, LockInfo lockInfo)
        {
            // The timestamp is taken first so that TraceLeave can measure the elapsed time against
            // the second timestamp it receives.
            long __methodStart_ = System.Diagnostics.Stopwatch.GetTimestamp();
            bool __returnValue = default(bool);
            // These arrays stay null until success or an exception fills them, and TraceLeave
            // receives whatever state they are in.
            string[] __logParameterNames = null;
            object[] __logValues = null;
            Logger.TraceEnter("UpdateCellValueBeforeChanges(IRenveFenDbContext, Int64, Decimal, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __logParameterNames, __logValues);
            try
            {
                // The lock is taken before anything is read, and this call sits outside the inner
                // try, so if it throws the once-off screen lock removal in the inner finally does
                // not run.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                  // Single throws when no item or more than one item matches, so a missing item
                  // ends in an exception rather than a false result.
                  var item = db.CTCItem.Include(x => x.CalculationGroup)
                    .Single(x => x.CTCItemID == currentItemId);
                  // Items whose CreatedByUserID is zero are left untouched and the method returns
                  // false; only other items receive the new value and a recalculation.
                  if (item.CreatedByUserID != 0)
                  {
                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, item.CalcHeaderID);
                    // The excel metadata is narrowed to the "TP" calculation type for the header's
                    // tax period, then to item type "CFC" with an empty subtype and this item's
                    // id.
                    var cfcExcelMeta = db.TrackExcelMetasByCalculationTypeAndID("TP", calcHeader.TaxPeriodId).FilterByItemTypeSubtypeAndID("CFC", string.Empty, currentItemId);

                    UpdateCellValuePassthrough(db, item, cfcExcelMeta, newValue, lockInfo);
                    // The new cell value is saved before the CFC calculation for the same calc
                    // header is looked up and recalculated.
                    await db.SaveChangesAsync();

                    // Single requires exactly one CFC calculation per calc header and throws
                    // otherwise.
                    var cfcCalc = db.ControlledForeignCompanyCalculation.Single(x => x.CalculationCalcHeaderId == item.CalcHeaderID);
                    await CfcCalculation.CalculateCfc(db, cfcCalc.Id, lockInfo);
                    __returnValue = true;
                  }
                  else
                  {
                    __returnValue = false;
                  }
                }
                finally
                {
                    // Once-off locks are released whether the update succeeded, returned false or
                    // threw, while other locks stay with the caller.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }

                // A null name marks the single entry as the method's return value in the leave
                // trace.
                __logParameterNames = new string[] { null };
                __logValues = new object[] { __returnValue };
                return __returnValue;
            }
            catch (System.Exception __unhandledException)
            {
                // The exception is recorded for the leave trace, and the bare throw rethrows it
                // with its original stack.
                __logParameterNames = new string[] { "$exception" };
                __logValues = new object[] { __unhandledException };
                throw;
            }
            finally
            {
                Logger.TraceLeave("UpdateCellValueBeforeChanges(IRenveFenDbContext, Int64, Decimal, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __methodStart_, System.Diagnostics.Stopwatch.GetTimestamp(), __logParameterNames, __logValues);
            }
        }

        public static async Task UpdateFbeExemptions(IRenveFenDbContext db, int cfcCalcId, bool fbeExemption1, bool fbeExemption2, bool fbeExemption3, LockInfo lockInfo)
        {
            long __methodStart_ = System.Diagnostics.Stopwatch.GetTimestamp();
            string[] __logParameterNames = null;
            object[] __logValues = null;
            Logger.TraceEnter("UpdateFbeExemptions(IRenveFenDbContext, Int32, Boolean, Boolean, Boolean, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __logParameterNames, __logValues);
            try
            {
              var cfcCalc = db.ControlledForeignCompanyCalculation.Single(x=>x.Id == cfcCalcId);
              // The calculation's int Id is widened to long and reused as the item id for the
              // change log entry.
              long currentItemId = cfcCalc.Id;

              // LogChange receives the loaded entity and a delegate that assigns the three flags,
              // and this method makes no SaveChangesAsync call of its own before recalculating.
              LogLogic.LogChange<ControlledForeignCompanyCalculation>(db.TransactionID, currentItemId, lockInfo.UserID, cfcCalc, newValuesBlock => 
  {
    newValuesBlock.FBEExemption1 = fbeExemption1;
    newValuesBlock.FBEExemption2 = fbeExemption2;
    newValuesBlock.FBEExemption3 = fbeExemption3;
  });

              await CfcCalculation.CalculateCfc(db, cfcCalc.Id, lockInfo);
            }
            catch (System.Exception __unhandledException)
            {
                __logParameterNames = new string[] { "$exception" };
                __logValues = new object[] { __unhandledException };
                throw;
            }
            finally
            {
                Logger.TraceLeave("UpdateFbeExemptions(IRenveFenDbContext, Int32, Boolean, Boolean, Boolean, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __methodStart_, System.Diagnostics.Stopwatch.GetTimestamp(), __logParameterNames, __logValues);
            }
        }

        public static async Task UpdateForeignCompanyValueUsage(IRenveFenDbContext db, int controlledForeignCompanyCalculationId, LockInfo lockInfo)
        {
            long __methodStart_ = System.Diagnostics.Stopwatch.GetTimestamp();
            string[] __logParameterNames = null;
            object[] __logValues = null;
            Logger.TraceEnter("UpdateForeignCompanyValueUsage(IRenveFenDbContext, Int32, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __logParameterNames, __logValues);
            try
            {
                var calculation = db.ControlledForeignCompanyCalculation.Single(x => x.Id == controlledForeignCompanyCalculationId);
                // The flag is flipped, not set: false becomes true and linked values are then
                // loaded, while true becomes false and only the flag changes.
                calculation.UseLinkedCompanyValues = !calculation.UseLinkedCompanyValues;

                // The toggled flag is saved before any linked values are fetched, and switching it
                // off leaves the current values as they are.
                await db.SaveChangesAsync();

                if (calculation.UseLinkedCompanyValues)
                {
                    await UpdateForeignCompanyValues(db, controlledForeignCompanyCalculationId, lockInfo);
                }
            }
            catch (System.Exception __unhandledException)
            {
                __logParameterNames = new string[] { "$exception" };
                __logValues = new object[] { __unhandledException };
                throw;
            }
            finally
            {
                Logger.TraceLeave("UpdateForeignCompanyValueUsage(IRenveFenDbContext, Int32, LockInfo)", new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, __methodStart_, System.Diagnostics.Stopwatch.GetTimestamp(), __logParameterNames, __logValues);
            }
        }
        #endregion Public methods
    }
}
