/*
 * Two DDTLogic operations, each taking a lock through AccessLogic.GetLockOrFail before doing any
 * work. Each releases a screen lock in a finally block when lockInfo.OnceOff is set, so the lock
 * is freed even if the work throws. One renames a calculation item in a group and view after
 * rejecting duplicate display text. The other rounds and stores a cell value, saves it, and then
 * recalculates the tax period of the item's header.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        public async static Task UpdateCalculationItem(IRenveFenDbContext db, int viewId, long calculationItemId, long calculationGroupId, string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The distinct items are loaded with ToList, so Contains runs in memory with
                // default, case-sensitive string equality; "Rent" and "rent" do not count as
                // duplicates.
                if (db.DDTItem.Where(x => x.CalculationGroupID == calculationGroupId && x.DDTViewID == viewId).Select(x => x.CalculationItem).Distinct().ToList().Select(x => x.DisplayText).Contains(displayText))
                    throw new ValidationException("There is already an existing item in this group with the same description.");

                // The rename is applied to the item whose id DetachCalculationItem returns, not
                // directly to calculationItemId.
                long newCalculationItemId = DetachCalculationItem(db, viewId, calculationItemId, lockInfo);

                var calculationItem = db.CalculationItem.Single(x => x.CalculationItemID == newCalculationItemId);
                calculationItem.DisplayText = displayText;
                calculationItem.ModifiedByUserID = lockInfo.UserID;
                calculationItem.DateModified = DateTime.Now;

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

        public static async Task UpdateCellValue(IRenveFenDbContext db, int currentItemID, decimal value, bool fc, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Math.Round below uses banker's rounding: with 2 places, 12.345 becomes 12.34.
                int decimalPlaces = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetDecimalPlaces(db);

                var current = db.DDTItem.Include(x => x.DDTView).Single(x => x.DDTItemID == currentItemID);
                
                LogLogic.LogChange(db.TransactionID, current.DDTItemID, lockInfo.UserID, current, x => 
                {
                    x.TableName = "DDTItem";

                    // fc chooses the FC current-year column; otherwise the plain current-year
                    // value is written.
                    if (fc)
                        x.FCCurrentYearValue = Math.Round(value, decimalPlaces);
                    else
                        x.CurrentYearValue = Math.Round(value, decimalPlaces);
                });
                
                // Saving first means the new value is stored before CalculateDDT is called for the
                // header's tax period.
                await db.SaveChangesAsync();

                var header = DatabaseSelector.SelectDDTHeader(db, current.DDTView.DDTHeaderID);
                
                await CalculationLogic.CalculateDDT(db, header.TaxPeriodID, lockInfo);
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
