/*
 * Copies a DDT view, with its items and item mappings, into a new view under the same header, then
 * reruns the DDT calculation for that header's tax period. The source view is loaded once with its
 * related rows, and the copies are built in memory. Copies are linked by navigation properties and
 * saved together in one call. The new view's id is read only after that save.
 */
using AutoMapper;
using System;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Data;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System.Transactions;

namespace RenveFen.Logic
{
	public static partial class DDTLogic
	{
		/// <summary>
		/// Clone the current DDT view into a new view
		/// </summary>
		/// <param name="viewId">View id</param>
		/// <param name="newName">New name for the new view</param>
		/// <param name="lockInfo">Lock info object</param>
		/// <returns>Created DDT view id</returns>
		public static async Task<int> CloneDDTView(IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
		{
			// Loads the items and mappings eagerly so the loops below work in memory. Single
			// throws if no view has this id.
			var ddtView = db.DDTView.Include(x => x.DDTHeader).Include(x => x.DDTItem.Select(y => y.CalculationGroup)).Include(x => x.DDTItem.Select(y => y.CalculationItem)).Include(x => x.DDTMapping)
				.Single(x => x.DDTViewID == viewId);
			// Names must be unique only within one header. SingleOrDefault throws if duplicates
			// already exist.
			if (db.DDTView.SingleOrDefault(x => x.DDTHeaderID == ddtView.DDTHeaderID && x.Name == newName) != null)
				throw new ArgumentException($"A view with that name already exists.");

			var newDDTView = db.DDTView.Create();
			newDDTView.Name = newName;
			newDDTView.DDTHeaderID = ddtView.DDTHeaderID;

			foreach (var item in ddtView.DDTItem)
			{
				// New DDtItem
				var ddtItem = db.DDTItem.Create();
				// Linked by reference because the new view has no id until saved.
				ddtItem.DDTView = newDDTView;
				ddtItem.CalculationGroupID = item.CalculationGroupID;
				ddtItem.CalculationItemID = item.CalculationItemID;
				ddtItem.CurrentYearValue = item.CurrentYearValue;
				ddtItem.PreviousYearValue = item.PreviousYearValue;
				ddtItem.FCCurrentYearValue = item.FCCurrentYearValue;
				ddtItem.FCPreviousYearValue = item.FCPreviousYearValue;
				ddtItem.CreatedByUserID = lockInfo.UserID;
				ddtItem.DateCreated = DateTime.Now;
				ddtItem.ModifiedByUserID = lockInfo.UserID;
				ddtItem.DateModified = ddtItem.DateCreated;
				db.DDTItem.Add(ddtItem);

				// DDT Mapping
				var ddtMappings = ddtView.DDTMapping.Where(x => x.DDTItem == item);
				// Links are picked by the row they belong to.
				foreach(var ddtMapping in ddtMappings)
				{
					// DTC item ids are copied as is, so both views map to the same DTC items.
					var newDDTMapping = db.DDTMapping.Create();
					newDDTMapping.DDTItem = ddtItem;
					newDDTMapping.DTCItemID = ddtMapping.DTCItemID;
					newDDTMapping.PreviousDTCItemID = ddtMapping.PreviousDTCItemID;
					newDDTMapping.DDTView = newDDTView;
					db.DDTMapping.Add(newDDTMapping);
				}
			}

			// One save inserts all copied rows and fills in the generated ids.
			await db.SaveChangesAsync();

			// Ricalcolo
			await CalculationLogic.CalculateDDT(db, ddtView.DDTHeader.TaxPeriodID, lockInfo);

			// Holds the id assigned by the save above.
			return newDDTView.DDTViewID;
		}
    }
}
