/*
 * Maps an item to a row of a tax period's cached rendered workbook while holding a lock. It reads
 * that row's value from the hidden mapping sheet, saves the mapping, then updates the item with
 * the value.
 */
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
	public static partial class CBCLogic
	{
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CBCLogic));

		private static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo)
		{
			Log.TraceEnter(1);

			try
			{
				// Awaited outside the inner try, so the finally below runs only after this call
				// returns.
				await AccessLogic.GetLockOrFail(db, lockInfo);

				try
				{
					RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
						db,
						"TP",
						taxPeriodId,
						lockInfo.UserID);

					// Read before the mapping is added; Convert.ToDecimal throws on a non-numeric
					// Item3.
					decimal itemVal = Convert.ToDecimal(WorkbookUtils.GetMappingInfo(
						WorkbookUtils.GetUsedRows(
							WorkbookUtils.GetHiddenMappingWorksheet(container.RenderedWorkbook)), row).Item3);

					WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodId, itemType, itemId, row, lockInfo);
					await db.SaveChangesAsync();

					await UpdateMappedItemValue(db, taxPeriodId, itemType, itemVal, lockInfo);
				}
				finally
				{
					// Once-off locks are released whether the mapping steps succeed or throw.
					if (lockInfo.OnceOff)
						await Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
			catch (Exception ex)
			{
				Log.TraceLeave(1, "$exception", ex);

				// Rethrowing skips the closing TraceLeave below, which logs success only.
				throw;
			}

			Log.TraceLeave(1);
		}
	}
}
