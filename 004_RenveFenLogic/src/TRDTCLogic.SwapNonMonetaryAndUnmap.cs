using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		#region Methods
		public static async Task SwapNonMonetary(IRenveFenDbContext db, long itemID, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);

			Exception exception = null;

			// Any failure is held until the once-off screen lock is released below, so an error
			// never leaves the screen locked.
			try
			{
				TRDTCItem tRDTCItem = DatabaseSelector.TrackTRDTCItem(db, itemID);

				LogLogic.LogChange<TRDTCItem>(db.TransactionID, tRDTCItem.TRDTCItemID, lockInfo.UserID, tRDTCItem, i =>
				{
					i.IsNonMonetary = !i.IsNonMonetary;
				});

				// The toggled flag is saved before recalculating, so the journal and DTC
				// calculations read the new value from the database.
				await db.SaveChangesAsync().ConfigureAwait(false);

				// Order matters: the item's journal first, then the year's DTC totals, then the
				// year's journal built from them.
				await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo).ConfigureAwait(false);
				await TRCalculationLogic.CalculateTRDTC(db, tRDTCItem.TRYearID, lockInfo).ConfigureAwait(false);
				await TRCalculationLogic.CalculateTRJournal(db, tRDTCItem.TRYearID, lockInfo).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				exception = e;
			}

			if (lockInfo.OnceOff)
				await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);

			// Rethrowing through ExceptionDispatchInfo keeps the original stack trace after the
			// lock cleanup.
			if (exception != null)
				ExceptionDispatchInfo.Capture(exception).Throw();
		}



		/// <summary>
		/// Un Maps TRDTC Items.
		/// </summary>
		public static async Task UnmapItems(IRenveFenDbContext db, List<MapInfo> mapItems, LockInfo lockInfo)

		{

			await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
			Exception exception = null;
			try
			{

				foreach (var item in mapItems)
				{

					TRDTCMapping trdtcMapping = DatabaseSelector.TrackTRDTCMapping(db, item.ID);
					db.TRDTCMapping.Remove(trdtcMapping);
					LogLogic.LogDelete<TRDTCMapping>(db.TransactionID, trdtcMapping, lockInfo.UserID);
				}
				// One save for all mappings; if any lookup fails, none of the removals are saved.
				await db.SaveChangesAsync().ConfigureAwait(false);
			}
			catch (Exception e)
			{
				exception = e;
			}


			if (lockInfo.OnceOff)
				await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);

			if (exception != null)
				ExceptionDispatchInfo.Capture(exception).Throw();

		}

		#endregion
#if NOT_YET_COMPILING // another model: CalculationItem.TemplateColumn/CalculationColumn, TRDTCItem.AccountCode, CalculationGroup.CalculationType(ID), SwapSourceToDTC/SwapDTCToSource exist nowhere (its TRDTCLogic.ItemOperationsOtherVersion.cs copy is another model too)
		/// <summary>
		/// Hàm xử lý cập nhật bảng CalculationItem.
		/// </summary>
		public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo).ConfigureAwait(false);
			var CalculationResult = new List<string>();

			Exception exception = null;
			try
			{
				// Each cell is saved on its own, so cells processed before a failure stay saved.
				foreach (var cell in cellValues)
				{
					bool flag = false;
					var calcListItemDTC = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, cell.TaxYearID);
					var calcItem = EnumerableFilter.FilterItem(calcListItemDTC, cell.TemplateCalculationID);
					foreach (var item in EnumerableFilter.FilterByGroup(calcListItemDTC, calcItem.CalculationGroupID))
					{

						// A clash with any item in the same group skips the cell; its text is
						// added once per matching item, so it can appear more than once in the
						// result.
						if (item.DisplayText == cell.CellDisplaytext)
						{
							flag = true;
							CalculationResult.Add(cell.CellDisplaytext);
						}
					}
					if (flag)
						continue;
					var DTCItemList = await DatabaseSelector.SelectTRDTCItems(db, cell.TaxYearID);
					TRDTCItem tRDTCItem = DatabaseSelector.TrackTRDTCItem(db, cell.TemplateCalculationID);

					InitHelper.ProxyWithCopyBack<CalculationItem>(calcItem, SwapSourceToDTC, i =>
					{
						// The template column key has the form year_item_account, for example
						// 12_345_4000.
						i.TemplateColumn = tRDTCItem.TRYearID + "_" + tRDTCItem.TRDTCItemID + "_" + tRDTCItem.AccountCode;
						i.CalculationColumn = null;
					});

					foreach (var item in DTCItemList)
					{
						// Only the first item linked to this DTC item is switched back to its
						// calculation source.
						if (item.LinkedTRDTCItemID == tRDTCItem.TRDTCItemID)
						{
							CalculationItem linkedCalItem = DatabaseSelector.SelectCalculationItem(db, item.CalculationItemID);
							var linkedCalculationGroup = DatabaseSelector.SelectCalculationGroup(db, linkedCalItem.CalculationGroupID);
							InitHelper.ProxyWithCopyBack<CalculationItem>(linkedCalItem, SwapDTCToSource, i =>
							{
								i.CalculationColumn = linkedCalculationGroup.CalculationType + "_" + linkedCalculationGroup.CalculationTypeID;
								i.TemplateColumn = null;
							});
							break;
						}
					}

					await db.SaveChangesAsync().ConfigureAwait(false);
				}
			}
			catch (Exception e)
			{
				exception = e;
			}


			if (lockInfo.OnceOff)
				await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo).ConfigureAwait(false);

			if (exception != null)
				ExceptionDispatchInfo.Capture(exception).Throw();
			return CalculationResult;
		}
#endif
	}
}
