using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Data.DTO;

using System.Data.Entity;
using System.Collections.Generic;
using RenveFen.Logic.Global;

using MoreLinq;
using RenveFen.Tracer.Serilog.Adapters;

using static RenveFen.Logic.AccessLogic;
using static RenveFen.Framework.Model.DatabaseSelector;
using static RenveFen.Logic.CalculationLogic;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        private static LoggerAdapter _Log = LogManagerAdapter.GetLogger(typeof(CTCLogic));

        public static async Task UpdateFixedRebatePercentage(IRenveFenDbContext db, int fixedRebateID, decimal percentage, LockInfo lockInfo)
        {
            _Log.TraceEnter(Tuple.Create("traceLevel", "1"));

            await GetLockOrFail(db, lockInfo);
            // Holds any failure from the try block so the lock release below still runs before it
            // is rethrown.
            Exception errorToThrow = null;

            try
            {
                var fixedRebate = DatabaseSelector.TrackFixedRebate(db, fixedRebateID);
                LogLogic.LogChange(db.TransactionID, fixedRebate.FixedRebateID, lockInfo.UserID, fixedRebate, x => x.Percentage = percentage);
                await db.SaveChangesAsync();

                // The header is read here because the journal needs its tax period.
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, fixedRebate.CalcHeaderID);
				await CalculationLogic.CalculateCTC(db, fixedRebate.CalcHeaderID, lockInfo);
				await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            catch (Exception ex)
            {
                errorToThrow = ex;
            }

            // A once-off lock is released whether or not the update succeeded, so the captured
            // error is rethrown only after the lock is removed.
            if (lockInfo.OnceOff == true)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            if (errorToThrow != null)
                throw errorToThrow;

            _Log.TraceLeave(Tuple.Create("traceLevel", "1"));
        }

#if NOT_YET_COMPILING // written for another model: CTCItem.IncomeStatementDestination/IsZeroDeduction/CtcAmountA/CtcAmountB, XmlDataGridMultiplePaste.CTCItemID/CtcAmountA/CtcAmountB exist nowhere (UpdateIncomeStatementDestination, updatevalue)
        public static async Task<bool> UpdateIncomeStatementDestination(IRenveFenDbContext db, long itemId, IncomeStatementDestination newIncomeStatementDestination, LockInfo lockInfo)
        {
            _Log.TraceEnter(Tuple.Create("traceLevel", "1"));
            var result = false;

            await GetLockOrFail(db, lockInfo);

            try
            {
                var ctcItem = db.CTCItem.Include(x => x.CalcHeader).Single(x => x.CTCItemID == itemId);

                // Every item sharing the same calculation item and calc header is moved together,
                // not only the one selected by itemId.
                db.CTCItem.Where(x => x.CalculationItemID == ctcItem.CalculationItemID && x.CalcHeaderID == ctcItem.CalcHeaderID).ForEach(x => 
                {
                    LogLogic.LogChange(db.TransactionID, x.CTCItemID, lockInfo.UserID, x, y => y.IncomeStatementDestination = newIncomeStatementDestination);
                    // Items sent to Income always lose the zero-deduction flag.
                    if (newIncomeStatementDestination == IncomeStatementDestination.Income)
                        x.IsZeroDeduction = false;
                });

                await db.SaveChangesAsync();

                await CalculationLogic.CalculateCTC(db, ctcItem.CalcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, ctcItem.CalcHeader.TaxPeriodId, lockInfo);
                result = true;
            }
            finally
            {
				// As with the rebate update, a once-off lock is released whether or not the move succeeded.
				if (lockInfo.OnceOff == true)
					await LockLogic.RemoveScreenLock(db, lockInfo);
            }

            _Log.TraceLeave(nameof(result), result, Tuple.Create("traceLevel", "1"));
            return result;
        }

        public async static Task<List<string>> UpdateAndCalculationCTC(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            var calculationItemIDs = new List<string>();
            await GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var item in cellValues)
                {
                    // Single throws if the ID is absent, leaving earlier edits unsaved.
                    var ctcitem = db.CTCItem.Where(x => x.CTCItemID == item.CTCItemID).Single();
                    updatevalue(item, ctcitem);
                    // One ID is added per pasted cell, so duplicates appear when several cells hit the
                    // same calculation item.
                    calculationItemIDs.Add(ctcitem.CalculationItemID);
                }

                await db.SaveChangesAsync();

                // The header of the first pasted cell is used for the whole batch, so all cells are
                // expected to share one CalcHeaderID; an empty list yields the default ID.
                var calcHeader = await SelectCalcHeader(db, cellValues.Select(x => x.CalcHeaderID).FirstOrDefault());

                await CalculationLogic.CalculateCTC(db, cellValues.Select(x => x.CalcHeaderID).FirstOrDefault(), lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff == true)
                    await LockLogic.RemoveScreenLock(db, lockInfo);
            }
            
            return calculationItemIDs;
        }

        private static void updatevalue(XmlDataGridMultiplePaste item, CTCItem ctcitem)
        {
            // Amounts are rounded to two places, for example 12.345 becomes 12.34 under the
            // default banker's rounding; a missing value clears the field.
            ctcitem.CtcAmountA = item.CtcAmountA.HasValue == true ? Math.Round(item.CtcAmountA.Value, 2) : (decimal?)null;
            ctcitem.CtcAmountB = item.CtcAmountB.HasValue == true ? Math.Round(item.CtcAmountB.Value, 2) : (decimal?)null;
        }
#endif
    }
}
