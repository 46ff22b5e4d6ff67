using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using ControlledForeignCompany = RenveFen.Framework.Model.Entities.ControlledForeignCompany;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
	public static partial class CfcOperations {
		/// <summary>
		/// Deletes a CFC from the database, along with all its dependent data.
		/// </summary>
		/// <param name="db">The database context.</param>
		/// <param name="cfcId">The ID of the CFC to delete.</param>
		/// <returns>True if CFC is deleted successfully, False otherwise.</returns>
		public static async Task<bool> DeleteCfc(IRenveFenDbContext db, int cfcId)
		{
			// Check that there's only one calculation for this CFC
			if ((await db.ControlledForeignCompanyCalculation.CountAsync(x => x.ControlledForeignCompanyId == cfcId)) > 1)
			{
				// A CFC with more than one calculation is left untouched and reported as not
				// deleted.
				return false;
			}

			// GET ALL ITEMS RELATED TO THE CFC
			ControlledForeignCompany cfc = db.ControlledForeignCompany
				.Include(x => x.CalculationTemplate.Select(y => y.CalculationGroup.Select(z => z.CalculationItem)))
				.Include(x => x.ControlledForeignCompanyCalculation.Select(y => y.CalculationCalcHeader.CTCItem))
				.Include(x => x.ControlledForeignCompanyCalculation.Select(y => y.CalculationCalcHeader.CalculationStateHistory))
				.Include(x => x.ControlledForeignCompanyHistory)
				.Include(x => x.ParentCompany)
				.Single(x => x.Id == cfcId);

			// REMOVE ALL DEPENDENT ROWS
			db.ControlledForeignCompanyHistory.RemoveRange(cfc.ControlledForeignCompanyHistory);
			// Only the first calculation's header is cleared; the count check above guarantees at
			// most one calculation exists, and First throws if there are none.
			db.CTCItem.RemoveRange(cfc.ControlledForeignCompanyCalculation.First().CalculationCalcHeader.CTCItem);
			db.CalculationStateHistory.RemoveRange(cfc.ControlledForeignCompanyCalculation.First().CalculationCalcHeader.CalculationStateHistory);
			// The header's CTC items and state history are removed first so that no rows reference
			// the header when it is deleted.
			db.CalcHeader.Remove(cfc.ControlledForeignCompanyCalculation.First().CalculationCalcHeader);
			db.ControlledForeignCompanyCalculation.Remove(cfc.ControlledForeignCompanyCalculation.First());
			// Items and groups are taken from every template, and every template is
			// removed on the next lines.
			db.CalculationItem.RemoveRange(cfc.CalculationTemplate.SelectMany(t => t.CalculationGroup).SelectMany(x => x.CalculationItem).ToList());
			db.CalculationGroup.RemoveRange(cfc.CalculationTemplate.SelectMany(t => t.CalculationGroup).ToList());
			db.CalculationTemplate.RemoveRange(cfc.CalculationTemplate);

			// All dependents are marked for removal before the CFC itself, and one
			// SaveChangesAsync commits everything together.
			db.ControlledForeignCompany.Remove(cfc);

			await db.SaveChangesAsync();

			return true;
		}


		/// <summary>
		/// Delete specified entry from history
		/// </summary>
		/// <param name="db">Database context</param>
		/// <param name="historyEntryId">ID of the history entry to delete</param>
		/// <returns>Nothing</returns>
		public static async Task DeleteCfcHistoryEntry(IRenveFenDbContext db, int historyEntryId)
		{
			// This runs directly against the database, bypassing the change tracker and
			// SaveChanges; an unknown ID deletes nothing.
			await db.ControlledForeignCompanyHistory.Where(x => x.Id == historyEntryId).DeleteFromQueryAsync();
		}

		/// <summary>
		/// Finds the calculation ID for a calculation item
		/// </summary>
		/// <param name="db">Database context</param>
		/// <param name="itemID">ID of the calculation item</param>
		/// <returns>The calculation ID the item is in, or -1 if the item is not found</returns>
		public static async Task<int> GetCFCCalulationIDFromItemID(IRenveFenDbContext db, int itemID)
		{
			int result = -1;

			// The calculation ID is the item's CalcHeaderID, so a header ID stands for the
			// calculation.
			CTCItem item = await db.CTCItem.FirstOrDefaultAsync(x => x.CTCItemID == itemID);
			if (item != null)
				result = item.CalcHeaderID;

			return result;
		}

		/// <summary>
		/// Change the name of a cfc
		/// </summary>
		public static async Task RenameCfc(IRenveFenDbContext db, int cfcId, string newName)
		{
			// SingleAsync throws when no CFC has this ID, rather than returning silently.
			ControlledForeignCompany cfc = await db.ControlledForeignCompany.SingleAsync(x => x.Id == cfcId);
			cfc.Name = newName;

			await db.SaveChangesAsync();
		}

#if NOT_YET_COMPILING // written for another model (CalculationGroup.LastLocked/LockedBy/CalculationGroup1/2/IsIncomeExpenseGrouping, LockInfoFormatProvider, LockInfo.LockedDate, AddCalculationItem exist nowhere); no caller
		/// <summary>
		/// Add a group to the template
		/// </summary>
		/// <param name="db"></param>
		/// <param name="parentType">The CFC parent type to add to</param>
		/// <param name="lockInfo">Info about group lock status</param>
		public static async Task AddCfcCalculationItemGroup(IRenveFenDbContext db, CfcParent parentType, int parentEntityId, LockInfo lockInfo)
		{
			CalculationGroup group = null;
			List<CalculationItem> incomeItems = null;
			List<CalculationItem> expenseItems = null;
			bool isMorganised = false;

			if (parentType == CfcParent.CalculationGroup)
			{
				// An unknown parent group ends the method with no changes made.
				group = await db.CalculationGroup.FirstOrDefaultAsync(x => x.Id == parentEntityId);
				if (group == null)
					return;

				group.LastLocked = string.Format(
					new LockInfoFormatProvider(),
					"{0:IC}'{1}'{0:Default}{0:TC} on {2:d}{0:Default}{0:TC}",
					group.LastModifier,
					group.LockedBy,
					lockInfo.LockedDate);

				// Both group references are cleared on the tracked parent before saving.
				group.CalculationGroup2 = null;
				group.CalculationGroup1 = null;

				if (group.IsIncomeExpenseGrouping)
				{
					isMorganised = true;
					// The cast assumes IsIncome and IsExpense are set on every item of an
					// income/expense grouping; a null value throws.
					incomeItems = group.CalculationItem.Where(x => (bool) x.IsIncome).ToList();
					expenseItems = group.CalculationItem.Where(x => (bool) x.IsExpense).ToList();
				}
			}

			// A top-level group gets line "1" and state 1 under the template given by
			// parentEntityId; a child group continues its parent's line number and takes state 2.
			CalculationGroup newGroup = new CalculationGroup
			{
				IsChildGroup = true,
				LineNoPlus1 = group != null ? group.LineNoPlus1.Increment(null) : "1",
				ParentGroupID = group != null ? (int?) group.Id : null,
				CTCGroupStateID = parentType == CfcParent.CalculationGroup ? 2 : 1,
				GroupLock = lockInfo.LockedDate,
				GroupLockId = lockInfo.LockedByUserId,
				TemplateID = group != null ? group.TemplateID : parentEntityId,
			};

			db.CalculationGroup.Add(newGroup);
			await db.SaveChangesAsync();

			if (isMorganised)
			{
				// Both item tasks share one context and run concurrently before the final save.
				List<Task> itemTasks = new List<Task>();

				itemTasks.Add(AddCalculationItem(db, null, newGroup.Id, lockInfo, "Income items:", null, null, incomeItems, null, false));
				itemTasks.Add(AddCalculationItem(db, null, newGroup.Id, lockInfo, "Expense items:", null, null, expenseItems, null, false));

				await Task.WhenAll(itemTasks);
			}
			else
			{
				await AddCalculationItem(db, null, newGroup.Id, lockInfo);
			}

			await db.SaveChangesAsync();
		}
#endif
	}
}
