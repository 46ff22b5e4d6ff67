/*
 * Deletes deferred tax items for a tax return year and changes the opening balances of a single
 * item, with every public method taking a lock before its work and releasing it in finally when
 * the lock is once-off. Deletion removes each item's worksheet mappings, mappings, history, the
 * item and its calculation item, saving and resequencing after each one. An adjustment writes a
 * history operation holding the old and new temporary differences, overwrites the opening
 * balances, saves, and then recalculates. Each method ends by recalculating the item figures
 * first, then the deferred tax journals, then the tax return journal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using System.Data.Entity;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		/// <summary>
		/// Items are deleted one at a time in the order of currentItemIDs, and the lists used for
		/// lookups are reloaded after each deletion.
		/// </summary>
		public static async Task DeleteItems(IRenveFenDbContext db, int trYearID, List<long> currentItemIDs, LockInfo lockInfo)
		{
			// The lock is taken outside the try, so if it cannot be taken the finally block does
			// not run and no lock is released.
			await AccessLogic.GetLockOrFail(db, lockInfo);

			try
			{
				DatabaseSelector.SelectTRYear(db, trYearID);

				// For each item, one worksheet mapping is looked up per detail category.
				string[] detailCategories = { "CCA", "CTB", "FCCCA" };

				List<TRDTCItem> items = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
				List<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

				foreach (long itemID in currentItemIDs)
				{
					TRDTCItem item = items.FilterItem(itemID);
					CalculationGroup group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
					// Every item must have a calculation item, because a null CalculationItemID
					// makes .Value throw.
					CalculationItem calcItem = calcItems.FilterItem(item.CalculationItemID.Value);

					List<TRDTCMapping> currentMappings = DatabaseSelector.TrackTRDTCMappingsByDTCItem(db, item.TRDTCItemID);
					List<TRDTCHistory> currentHistory = DatabaseSelector.TrackTRDTCHistoryByDTCItem(db, itemID);

					// The worksheet mappings are queried again for each item, so mappings already
					// marked for removal in an earlier iteration are loaded from the current
					// context.
					List<WorksheetMapping> dtcWSMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID).FilterByType("TRDTC");

					foreach (string s in detailCategories)
					{
						WorksheetMapping wsMapping = dtcWSMappings.FilterDetail("TRDTC", s, item.TRDTCItemID);
						// A mapping is removed only when its CreatedByUserID is non-zero.
						if (wsMapping.CreatedByUserID != 0)
						{
							db.WorksheetMapping.Remove(wsMapping);
							LogLogic.LogDelete(db.TransactionID, wsMapping, lockInfo.UserID);
						}
					}

					if (currentMappings.Count > 0)
					{
						foreach (TRDTCMapping mapping in currentMappings)
						{
							db.TRDTCMapping.Remove(mapping);
							LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
						}
					}

					if (currentHistory.Count > 0)
					{
						foreach (TRDTCHistory hs in currentHistory)
						{
							db.TRDTCHistory.Remove(hs);
							LogLogic.LogDelete(db.TransactionID, hs, lockInfo.UserID);
						}
					}

					// The item is removed through a tracked instance loaded by its id, not through
					// the instance taken from the items list.
					TRDTCItem itemToDelete = DatabaseSelector.TrackTRDTCItem(db, item.TRDTCItemID);
					db.TRDTCItem.Remove(itemToDelete);
					LogLogic.LogDelete(db.TransactionID, itemToDelete, lockInfo.UserID);

					CalculationItem calcItemToDelete = DatabaseSelector.TrackCalculationItem(db, calcItem.CalculationItemID);
					db.CalculationItem.Remove(calcItemToDelete);
					LogLogic.LogDelete(db.TransactionID, calcItemToDelete, lockInfo.UserID);

					// The save runs before the group is requeried, so the items left for
					// resequencing do not include the deleted one.
					await db.SaveChangesAsync();

					// Only the group of the deleted item is resequenced.
					calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID).FilterByGroup(group.CalculationGroupID);
					ModifyHelper.SequenceCalculationItems(db, calcItems);

					// The lists are reloaded so that the next id is looked up against data that
					// reflects this deletion.
					items = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
					calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
				}

				// Recalculation runs once, after all items are deleted, and covers every deferred
				// tax journal in the year.
				await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
				await TRCalculationLogic.CalculateAllTRDTJournals(db, trYearID, lockInfo);
				await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
			}
			finally
			{
				// Locks that are not once-off stay in place for the caller to release.
				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}

		/// <summary>
		/// When isFC is true, only FCOpeningCA is changed. Otherwise OpeningCA and OpeningTB are
		/// changed, and adjustmentType chooses the text of the history operation.
		/// </summary>
		public static async Task DoAdjustment(IRenveFenDbContext db, int trYearID, long itemID, bool isFC, decimal openingCA, decimal openingTB, string dtCRJournal, string adjCRJournal, DTCOBAdjustType adjustmentType, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);

			try
			{
				int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

				TRYear taxReturn = DatabaseSelector.SelectTRYear(db, trYearID);
				TRDTCItem dtcItem = DatabaseSelector.TrackTRDTCItem(db, itemID);

				CalculationGroup group = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);
				List<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, taxReturn.CompanyID);

				if (isFC)
				{
					// The new operation number follows the existing history, so an item with two
					// history rows gets operation 3.
					int operationNr = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, dtcItem.TRDTCItemID).Count + 1;

					// The old difference is taken from the stored balances before LogChange below
					// overwrites the carrying amount, so these steps must stay in this order.
					decimal td = DTCLogic.GetTD(dtcItem.FCOpeningCA, dtcItem.FCOpeningTB);
					// The new difference uses the stored foreign currency tax base, so in this
					// branch only the carrying amount can change the difference.
					decimal newOpeningTD = DTCLogic.GetTD(openingCA, dtcItem.FCOpeningTB);

					// A foreign currency operation is recorded with no journal.
					AddDTOperation(db, dtcItem.TRDTCItemID, operationNr, "FPYA", null, td, newOpeningTD, null, dtcItem.OpeningRate, lockInfo);

					LogLogic.LogChange(db.TransactionID, dtcItem.TRDTCItemID, lockInfo.UserID, dtcItem, ti => ti.FCOpeningCA = openingCA);
				}
				else
				{
					// If adjustmentType matches none of the three cases, the operation is recorded
					// with empty text.
					string operationText = string.Empty;
					if (adjustmentType == DTCOBAdjustType.PriorYearReversal)
					{
						operationText = "REV";
					}
					else if (adjustmentType == DTCOBAdjustType.PriorYearAdjustment)
					{
						operationText = "PYA";
					}
					else if (adjustmentType == DTCOBAdjustType.Intercompany)
					{
						operationText = "ICO";
					}

					int operationNr = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, dtcItem.TRDTCItemID).Count + 1;

					decimal td = DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);
					decimal newOpeningTD = DTCLogic.GetTD(openingCA, openingTB);

					AddDTOperation(db, dtcItem.TRDTCItemID, operationNr, operationText, adjCRJournal, td, newOpeningTD, null, dtcItem.OpeningRate, lockInfo);

					string defaultJournalIfMissing = "Deferred tax income statement";
                    if (adjustmentType == DTCOBAdjustType.Intercompany)
                    {
						defaultJournalIfMissing = "Intercompany";
                    }

					LogLogic.LogChange(db.TransactionID, dtcItem.TRDTCItemID, lockInfo.UserID, dtcItem, ti =>
					{
						ti.OpeningCA = openingCA;
						ti.OpeningTB = openingTB;
					});
				}

				// A single save commits both the history row and the changed balances.
				await db.SaveChangesAsync();

				await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
				// Only this item's deferred tax journal is recalculated, whereas deletion
				// recalculates every journal.
				await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);
				await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
			}
			finally
			{
				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}

		/// <summary>
		/// No data is changed here; the method only runs the same three recalculations, in the same
		/// order, under the lock.
		/// </summary>
		public static async Task DoReversal(IRenveFenDbContext db, int trYearID, long itemID, bool afterCurrentYear, decimal rate, string trCRJournal, string dtCRJournal, LockInfo lockInfo)
		{
			await AccessLogic.GetLockOrFail(db, lockInfo);

			try
			{
				await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
				await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);
				await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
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
