/*
 * Applies a new rate to a TRDTC item and to the first item in the same year that links to it, and
 * records a history operation for each before their rates are overwritten. It first takes the
 * lock, then rounds the rate. If the change falls after the current year, it adds a "CTA"
 * operation against the closing rate. Otherwise it adds a "CTD" operation carrying a TD computed
 * from the opening CA and TB. It then saves and reruns the TRDTC, item journal and year journal
 * calculations, releasing a once-off lock at the end.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		#region Rate Change

		public static async Task DoRateChange(IRenveFenDbContext db, int trYearID, long itemID, decimal rate,
			string dtCRJournal, string trCRJournal, bool afterCurrentYear, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				int decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
				var dtDTCItem = DatabaseSelector.TrackTRDTCItem(db, itemID);
				var dtcItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);

				// Rounding before the history rows keeps the recorded new rate equal to the stored
				// one. For example, 12.3456 with 2 places becomes 12.35.
				rate = Math.Round(rate, decimalPlaces);

				TRDTCItem linkedItem = null;
				foreach (var item in dtcItems)
				{
					if (item.LinkedTRDTCItemID != null && item.LinkedTRDTCItemID == dtDTCItem.TRDTCItemID)
					{
						linkedItem = item;
						break;
					}
				}

				if (afterCurrentYear)
				{
					// The order number continues the item's existing history, so an item with
					// three rows gets 4.
					int orderNumber = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, dtDTCItem.TRDTCItemID).Count + 1;
					AddDTOperation(db, dtDTCItem.TRDTCItemID, orderNumber, "CTA",
						trCRJournal, null, null, dtDTCItem.ClosingRate, rate, lockInfo);

					if (linkedItem != null)
					{
						orderNumber = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, linkedItem.TRDTCItemID).Count + 1;
						AddDTOperation(db, linkedItem.TRDTCItemID, orderNumber, "CTA",
							trCRJournal, null, null, linkedItem.ClosingRate, rate, lockInfo);
					}
				}
				else
				{
					int orderNumber = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, dtDTCItem.TRDTCItemID).Count + 1;
					decimal td = DTCLogic.GetTD(dtDTCItem.OpeningCA, dtDTCItem.OpeningTB);
					AddDTOperation(db, dtDTCItem.TRDTCItemID, orderNumber, "CTD",
						trCRJournal, null, td, dtDTCItem.OpeningRate, rate, lockInfo);

					if (linkedItem != null)
					{
						orderNumber = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, linkedItem.TRDTCItemID).Count + 1;
						td = DTCLogic.GetTD(linkedItem.OpeningCA, linkedItem.OpeningTB);
						AddDTOperation(db, linkedItem.TRDTCItemID, orderNumber, "CTD",
							trCRJournal, null, td, linkedItem.OpeningRate, rate, lockInfo);
					}
				}

				LogLogic.LogChange(db.TransactionID, dtDTCItem.TRDTCItemID, lockInfo.UserID, dtDTCItem, ci =>
				{
					ci.OpeningRate = rate;
					ci.ClosingRate = rate;
					ci.DefaultJournal = dtCRJournal;
				});

				if (linkedItem != null)
				{
					InitHelper.ProxyWithCopyBack(linkedItem, li =>
					{
						li.OpeningRate = rate;
						li.ClosingRate = rate;
						return li;
					}, li =>
					{
						// The copy-back writes the proxy's rates onto the tracked entity, so the
						// save below persists them.
						DatabaseSelector.TrackTRDTCItem(db, li.TRDTCItemID).OpeningRate = li.OpeningRate;
						DatabaseSelector.TrackTRDTCItem(db, li.TRDTCItemID).ClosingRate = li.ClosingRate;
					});
				}

				// Saving first lets the recalculations that follow work from the new rates and
				// history rows.
				await db.SaveChangesAsync();

				await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
				await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);
				await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
			}
			finally
			{
				// Because this runs in finally, a once-off lock is removed even when an earlier
				// step throws.
				if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
			}
		}
		#endregion
	}
}
