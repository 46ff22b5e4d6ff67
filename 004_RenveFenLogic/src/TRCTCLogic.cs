using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Validation;
using System.Diagnostics;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data;
using AutoMapper;
using MoreLinq;
using RenveFen.Tracer.Serilog.Adapters;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessageAttachment = RenveFen.Framework.Model.Entities.TaskMessageAttachment;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;

namespace RenveFen.Logic {
	/// <summary>
	/// A collection of functions for working with tax return calculations.
	/// </summary>
	public static partial class TRCTCLogic
	{
		/// <summary>
		/// Check whether the tax return is editable
		/// </summary>
		internal static bool IsTaxReturnEditable(IRenveFenDbContext db, int trYearID, string[] roles)
		{
			// The timestamp stays 0 when entry tracing is skipped, so the leave trace then reports
			// an elapsed time measured from 0.
			long timestamp = 0;
			// Tracing is checked once on entry and once on leave, so a level change between the
			// two checks can log a leave without a matching enter.
			if (TRCTCLogicTracer.ShouldTrace("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, new string[3]
				{
					"db",
					"trYearID",
					"roles"
				}, new object[3] { db, trYearID, roles }))
			{
				TRCTCLogicTracer.TraceEnter("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, new string[3]
				{
					"db",
					"trYearID",
					"roles"
				}, new object[3] { db, trYearID, roles });
				// The timestamp is taken after the enter trace is written, so the time spent
				// writing that trace is not counted.
				timestamp = Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				// Get all calculation states
				var calculationStates = DatabaseSelector.SelectAllCalculationStates(
					db);

				// Get tax return year
				DatabaseSelector.SelectTRYear(
					db,
					trYearID);
				// Company is loaded eagerly because the reviewer and approver branches read its
				// editability flags. Single throws when no tax return year has this identifier.
				var trYear = db.TRYear.Include(x => x.Company).Single(tryear => tryear.TRYearID == trYearID);

				// The effective entity group to which the tax return entity belongs cannot be editted
				if (db.Group.Any(x => x.DesignatedEntityCompanyID == trYear.CompanyID))
					result = false;
				// Return whether the calculation state up to the current state is in active state
				else if ((roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)")) &&
						(trYear.CalculationStateID == calculationStates.FilterByName("New").CalculationStateID ||
							trYear.CalculationStateID == calculationStates.FilterByName("Needs Adjustments").CalculationStateID))
					result = true;
				else if (roles.Contains("Reviewer") && trYear.Company.ReviewerCalculationEditable &&
							trYear.CalculationStateID == calculationStates.FilterByName("Review Requested").CalculationStateID)
					result = true;
				else if (roles.Contains("Approver") && trYear.Company.ApproverCalculationEditable && trYear.CalculationStateID ==
							calculationStates.FilterByName("Approval Requested").CalculationStateID)
					result = true;
				else
					result = false;
			}
			catch (Exception ex)
			{
				if (TRCTCLogicTracer.ShouldTrace("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, new string[1] { "$exception" }, new object[1] { ex }))
				{
					TRCTCLogicTracer.TraceLeave("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1] { "$exception" }, new object[1] { ex });
				}
				// The original exception is rethrown unchanged once the failure has been traced.
				throw;
			}
			// The leave trace passes an unnamed slot for the return value.
			if (TRCTCLogicTracer.ShouldTrace("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, new string[1], new object[1] { result }))
			{
				TRCTCLogicTracer.TraceLeave("IsTaxReturnEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1], new object[1] { result });
			}
			return result;
		}


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Check if the mapping item has a mismatch.
		/// </summary>
		/// <param name="db">RenveFen database context.</param>
		/// <param name="trYearId">Tax return year identifier.</param>
		public static async Task<bool> HasMismatch
		(
			IRenveFenDbContext db, 
			int trYearId
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[2] { "db", "trYearId" }, new object[2] { db, trYearId });
			
			// Both sets stay queryable here, and filtering happens further down.
			var taxReturnItems = db.TRCT;
			
			var mappedItems = db.TRDTCMapping;

			// The items for the year are brought into memory first, then each one runs its own
			// query for its newest mapping, ordered by AuditDate. An item counts as a mismatch
			// when that mapping's MappingPercentage differs from its MappedValue, with a null
			// MappedValue read as 0. For example, a newest percentage of 0.5 against a null
			// MappedValue gives 0.5 versus 0, which is a mismatch.
			return taxReturnItems.Where(x => x.TRYearID == trYearId).Where(x => x.IsCalculationItemMapped == true)
					.ToList().Where(x => !mappedItems
					.Where(y => y.TRCTCItemID == x.TRCTCItemID).OrderByDescending(y => y.AuditDate).Take(1).SingleOrDefault().MappingPercentage.Equals(x.MappedValue ?? 0))
					.Any();
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Verifies that the current user can approve the specified task at the specified time.
		/// </summary>
		public static async Task<CalculationApproval> CanApprove(
			IRenveFenDbContext db,
			int trYearID,
			string TargetCalculationStateName,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[4] { "db", "trYearID", "TargetCalculationStateName", "lockInfo" }, new object[4]
			{
				db,
				trYearID,
				TargetCalculationStateName,
				lockInfo
			});
			// The target state's own task approval is checked first. If it already blocks, it is
			// returned as is and no approval steps are examined.
			CalculationApproval approval = await GenericLogic.CheckTaskApproval(db, TargetCalculationStateName, trYearID, lockInfo);

			if (!approval.AllowFlowForward)
			{
				return approval;
			}

			// Check if there is any approval steps
			var approvalSteps = DatabaseSelector.SelectCalculationApprovalSteps(db);

			// Only the approval steps attached to this target state are walked below.
			var targetCalculationState = DatabaseSelector.SelectCalculationState(db, TargetCalculationStateName);


			// Go through the states
			foreach (CalculationApprovalStep step in approvalSteps.Where(s => s.CalculationStateID == targetCalculationState.CalculationStateID))
			{
				// Skip the current user
				if (step.StepUserID == lockInfo.UserID)
				{
					// A step assigned to the calling user is never a precondition for that same
					// user.
					continue;
				}

				// Check if the tax return has been approved
				CalculationApproval stepApproval = await GenericLogic.CheckTaskApproval(db, step.CalculationState.Name, trYearID, lockInfo);

				// When an earlier step blocks, its rejection message is not copied over. Only
				// AllowFlowForward is cleared on the outer approval.
				if (!stepApproval.AllowFlowForward)
				{
					approval.AllowFlowForward = false;

					return approval;
				}

				// Check if the user can override the approval
				if (stepApproval.InUseByUser.UserID != lockInfo.UserID && stepApproval.InUseByUser.EffectiveUserID != lockInfo.EffectiveUserID)
				{
					// The first other step user who neither holds the task nor shares the caller's
					// effective user stops the flow. Any later steps are not checked.
					string message = step.StepUser.Name + " Must First Approve the Tax Return";

					// The delegate clause is added only when the step user has an effective user
					// that differs from themselves.
					message += (step.StepUser.EffectiveUser != null && !step.StepUser.EffectiveUserID.Equals(step.StepUserID) ? ", Or " + step.StepUser.EffectiveUser.Name + " as Delegate," : string.Empty);

					approval.RejectionMessage = message;

					approval.AllowFlowForward = false;

					return approval;
				}
			}

			// When no step blocks, the result of the first check is returned unchanged.
			return approval;
		}
#endif

		/// <summary>
		/// Calculates the mapped total for a given calculation total row.
		/// </summary>
		internal static decimal GetCTMappedTotal
		(
			IEnumerable<TRDTCMapping> mappedItems,
			IEnumerable<TRCTCItem> trCTItems,
			int icCount,
			long trDTCItemID
		)
		{
			long timestamp = 0;
			if (TRCTCLogicTracer.ShouldTrace("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"mappedItems",
					"trCTItems",
					"icCount",
					"trDTCItemID"
				}, new object[4] { mappedItems, trCTItems, icCount, trDTCItemID }))
			{
				TRCTCLogicTracer.TraceEnter("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"mappedItems",
					"trCTItems",
					"icCount",
					"trDTCItemID"
				}, new object[4] { mappedItems, trCTItems, icCount, trDTCItemID });
				timestamp = Stopwatch.GetTimestamp();
			}
			decimal mappedTotal;
			try
			{
				// The total sums every mapping that points at the given DTC item, and each mapping
				// adds exactly one value.
				mappedTotal = 0;

				foreach (var map in mappedItems.FilterByTRDTCItem(trDTCItemID))
				{
					var item = trCTItems.FilterItem(map.TRCTCItemID);

					// Check if this item has a calc group, if so, it is not a calc item, it is simply just an item
					if (!item.CalculationItemID.HasValue)
					{
						// Rows with no calculation item always add their own NewCalculationValue,
						// whatever icCount is.
						mappedTotal += item.NewCalculationValue;
					}
					// If the calc item count is more than 0, then the process of mapping is moved to calc items, hence cannot use the new cal value
					else if (icCount > 0)
					{
						// When calculation items exist (icCount > 0), the row's value is replaced
						// by the level total of its group and item.
						mappedTotal += trCTItems.FilterItemLevelTotal(item.CalculationGroupID, item.CalculationItemID);
					}
					// Simply add the value of the CT row since it does not have child calculation items
					else
					{
						mappedTotal += item.NewCalculationValue;
					}
				}
			}
			catch (Exception ex)
			{
				if (TRCTCLogicTracer.ShouldTrace("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, new string[1] { "$exception" }, new object[1] { ex }))
				{
					TRCTCLogicTracer.TraceLeave("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1] { "$exception" }, new object[1] { ex });
				}
				throw;
			}
			if (TRCTCLogicTracer.ShouldTrace("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, new string[1], new object[1] { mappedTotal }))
			{
				TRCTCLogicTracer.TraceLeave("GetCTMappedTotal(IEnumerable`1, IEnumerable`1, Int32, Int64)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1], new object[1] { mappedTotal });
			}

			return mappedTotal;
		}

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Changes the applicable tax rate for the specified tax year and recalculates tax return items
		/// and income adjustment values.
		/// </summary>
		public static async Task ChangeTaxRate
		(
			IRenveFenDbContext db,
			int trYearID,
			decimal rate,
			LockInfo lockInfo
		)
		{
			// The rate arrives as a percentage, but the stored rate is a fraction. For example, an
			// input of 28 is compared with 0.28, and the update call is made only when they
			// differ.
			using var logger = TRCTCLogicTracer.TracerLogger(new string[4] { "db", "trYearID", "rate", "lockInfo" }, new object[4]
			{
				db,
				trYearID,
				rate,
				lockInfo
			});
			// Select effective tax rate
			var trTaxRate = DatabaseSelector.SelectTRYear(db, trYearID).TaxRate;

			// Only change if there is any difference between the two rates
			if (trTaxRate != rate / 100)
			{
				// Update effective tax rate
				UpdateLogic.UpdateTaxReturnYearTaxRate(lockInfo, db, trYearID, rate);
			}
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Adds a calculation item mapping to the specified account or amount on the specified row of the
		/// tax return description block.
		/// </summary>
		public static async Task AddMapping
		(
			IRenveFenDbContext db,
			int trYearID,
			string itemType,
			long itemID,
			int row,
			LockInfo lockInfo
		)
		{
			// itemType selects the key the mapping is matched on: "AC" for an account, "AM" for an
			// amount type, and any other value for a DTC item.
			using var logger = TRCTCLogicTracer.TracerLogger(new string[6] { "db", "trYearID", "itemType", "itemID", "row", "lockInfo" }, new object[6]
			{
				db,
				trYearID,
				itemType,
				itemID,
				row,
				lockInfo
			});
			// Check if there are any existing mappings to the item
			DatabaseSelector.SelectTRDTCMapping(db, trYearID);
			var trdtcirHeaderID = db.TRDTCIRHeader.Where(t => t.TRYearID == trYearID).Select(t => t.TRDTCIRHeaderID).FirstOrDefault();

			// SingleOrDefault throws if more than one mapping matches, so at most one mapping per
			// account, amount type or DTC item is expected.
			var existingMapping = db.TRDTCMapping.SingleOrDefault(x => x.TRDTCIRHeaderID == trdtcirHeaderID &&
				(itemType == "AC" ? x.TBAccountID == itemID : (itemType == "AM" ? x.TBAmountTypeID == itemID : x.TRDTCItemID == itemID)));

			// Update existing mapping
			if (existingMapping != null)
			{
				// An existing mapping only has its row moved. Its percentage and other keys are
				// left as they are.
				UpdateLogic.UpdateControllerFromTable(
					lockInfo,
					db,
					existingMapping,
					x => x.TRDTCIRHeaderID == trdtcirHeaderID && (itemType == "AC" ? x.TBAccountID == itemID : (itemType == "AM" ? x.TBAmountTypeID == itemID : x.TRDTCItemID == itemID)),
					m =>
					{
						m.TRDTCIRRowID = row;
					});
			}
			// Create new mapping
			else
			{
				// A new mapping always starts at a 100% share (MappingPercentage 1). Exactly one
				// DTC IR header must exist for the year, because the header lookup uses Single.
				InsertLogic.InsertControllerToTable(
					lockInfo,
					db,
					() => new TRDTCMapping()
					{
						TRDTCIRHeaderID = db.TRDTCIRHeader.Where(t => t.TRYearID == trYearID).Single().TRDTCIRHeaderID,
						TBAccountID = itemType == "AC" ? itemID : (long?)null,
						TBAmountTypeID = itemType == "AM" ? itemID : (long?)null,
						TRDTCItemID = itemType == "CU" ? itemID : (long?)null,
						TRDTCIRRowID = row,
						MappingPercentage = 1
					});
			}
		}
#endif

		/// <summary>
		/// Updates a TRCTCItem mapped to a TRDTCItem
		/// </summary>
		internal static bool UpdateMappedItemValuePassthrough(
			IRenveFenDbContext db,
			TRCTCItem item,
			decimal value,
			LockInfo lockInfo
		)
		{
			long timestamp = 0;
			if (TRCTCLogicTracer.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"db",
					"item",
					"value",
					"lockInfo"
				}, new object[4] { db, item, value, lockInfo }))
			{
				TRCTCLogicTracer.TraceEnter("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"db",
					"item",
					"value",
					"lockInfo"
				}, new object[4] { db, item, value, lockInfo });
				timestamp = Stopwatch.GetTimestamp();
			}
			// Automatically generated items (CreatedByUserID 0) are left unchanged, and false is
			// returned to the caller.
			bool result;
			try
			{
				// Do not continue if the item was generated automatically because the value cannot be updated
				if (item.CreatedByUserID == 0)
				{
					// Indication that the operation was not successful
					result = false;
				}
				else
				{
					// Update the value
					UpdateCellValuePassthrough(db, item, value, lockInfo);
					// Indication that the operation was successful
					result = true;
				}
			}
			catch (Exception ex)
			{
				if (TRCTCLogicTracer.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[1] { "$exception" }, new object[1] { ex }))
				{
					TRCTCLogicTracer.TraceLeave("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1] { "$exception" }, new object[1] { ex });
				}
				throw;
			}
			if (TRCTCLogicTracer.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[1], new object[1] { result }))
			{
				TRCTCLogicTracer.TraceLeave("UpdateMappedItemValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1], new object[1] { result });
			}
			return result;
		}


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Edits a Tax Return value and updates all applicable year-to-date and opening values. This method recalculates the calculation
		/// items and income adjustments where applicable.
		/// </summary>
		public static async Task<bool> UpdateCellValue
		(
			IRenveFenDbContext db,
			List<XmlDataGridMultiplePaste> cellValues,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[3] { "db", "cellValues", "lockInfo" }, new object[3] { db, cellValues, lockInfo });
			// Check if any of the cells is trying to edit a locked period detail
			if (db.TBPeriodDetail.FilterLocked(lockInfo.TransactionID).Any(x => cellValues.Any(c => x.PeriodDetailID == c.itemID.ToLongOrDefault())))
			{
				// If any cell's identifier matches a locked period detail, nothing at all is
				// written, not even the unlocked cells.
				return false;
			}


			List<TBAmount> amounts;

			// Select the required financial statement amounts from the database, they are required for updating calculation items where applicable.
			int balanceCount = cellValues.Where(a => a.closeValue != null || a.adjValue != null || a.changeValue != null).Count();

			// Close, adjustment and change edits count as balance sheet edits, and year-to-date
			// edits count as income statement edits.
			int incomeCount = cellValues.Where(a => a.ytdValue != null).Count();

			// When both kinds are present, amounts of every type are loaded. When only one kind is
			// present, the amount types are narrowed to that kind. The adjusting filter is
			// switched on when any cell in the batch has type "AdjValue", so it applies to every
			// edit in the batch.
			if (balanceCount > 0 && incomeCount > 0)
			{
				amounts = db.TBAmount
					.Include(o => o.TBAmountType)
					.FilterByTransaction(lockInfo.TransactionID)
					.FilterByTaxYear(lockInfo.TaxYearID)
					.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjValue"))
					.ToList();
			}
			else if (balanceCount > 0)
			{
				amounts = db.TBAmount
				.Include(o => o.TBAmountType)
				.FilterByTransaction(lockInfo.TransactionID)
				.FilterByTaxYear(lockInfo.TaxYearID)
				.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjValue"))
				.FilterAmountType(AmountType.BalanceSheetAmountTypes)
				.ToList();
			}
			else if (incomeCount > 0)
			{
				amounts = db.TBAmount
				.Include(o => o.TBAmountType)
				.FilterByTransaction(lockInfo.TransactionID)
				.FilterByTaxYear(lockInfo.TaxYearID)
				.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjValue"))
				.FilterAmountType(AmountType.IncomeStatementAmountTypes)
				.ToList();
			}
			else
			{
				// With no balance or income edits, the amount list is empty, and the Single lookup
				// below then throws for any "DB" edit.
				amounts = new List<TBAmount>();
			}

			// Convert to in-memory collection
			var trDtcItem = db.TRDTCItem.Where(t =>  cellValues.Any(c => c.itemID.ToLongOrDefault() == t.TRDTCItemID));

			// Go through the cell values. Org cell values may contain multiple cells with the same id, in which case we need to only update once
			foreach (var edit in cellValues.DistinctBy(d => d.itemID).Where(x => x.field == "DB"))
			{
				// Only "DB" cells are applied here, once per identifier. Single requires exactly
				// one amount row whose type matches the item's amount type. Rows whose group
				// equals that type are joined in first, but the final Single still keeps only the
				// exact type. The other cells in the batch are passed on so the update can take
				// the rest of the paste into account.
				UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trDtcItem.Single(tr => tr.TRDTCItemID == edit.itemID.ToLongOrDefault()),
					edit.type, decimal.Parse(edit.newValue.Replace("&nbsp;", "")),
					amounts.Where(a => a.TBAmountTypeID == trDtcItem.Single(tr => tr.TRDTCItemID == edit.itemID.ToLongOrDefault()).TBAmountTypeID)
					.Union(amounts.Where(a => a.TBAmountType.AmountTypeGroupID == trDtcItem.Single(tr => tr.TRDTCItemID == edit.itemID.ToLongOrDefault()).TBAmountTypeID))
					.Single(a => a.TBAmountTypeID == trDtcItem.Single(tr => tr.TRDTCItemID == edit.itemID.ToLongOrDefault()).TBAmountTypeID),
					cellValues.Where(t => t.itemID != edit.itemID).ToList());
			}

			// Indication that the operation was successful
			return true;
		}
#endif


		/// <summary>
		/// Updates the value of a tax return calculation item with the specified new value.
		/// </summary>
		/// <param name="db">RenveFen database context.</param>
		/// <param name="item">Calculation item object.</param>
		/// <param name="newValue">New calculation item value.</param>
		private static void UpdateCellValuePassthrough
		(
			IRenveFenDbContext db,
			TRCTCItem item,
			decimal newValue,
			LockInfo lockInfo
		)
		{
			long timestamp = 0;
			if (TRCTCLogicTracer.ShouldTrace("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"db",
					"item",
					"newValue",
					"lockInfo"
				}, new object[4] { db, item, newValue, lockInfo }))
			{
				TRCTCLogicTracer.TraceEnter("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[4]
				{
					"db",
					"item",
					"newValue",
					"lockInfo"
				}, new object[4] { db, item, newValue, lockInfo });
				timestamp = Stopwatch.GetTimestamp();
			}
			// An unchanged value writes neither an audit log entry nor an update.
			try
			{
				// No need to continue if the new value is the same as the current value
				if (newValue != item.NewCalculationValue)
				{
					// Write the change to the audit log table
					LogLogic.LogChange<TRCTCItem>(db.TransactionID, item.TRCTCItemID, lockInfo.UserID, item,
						(x) =>
						{
							// Update the value
							x.NewCalculationValue = newValue;
						});
				}
			}
			catch (Exception ex)
			{
				if (TRCTCLogicTracer.ShouldTrace("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, new string[1] { "$exception" }, new object[1] { ex }))
				{
					TRCTCLogicTracer.TraceLeave("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), new string[1] { "$exception" }, new object[1] { ex });
				}
				throw;
			}
			// This method returns nothing, so the leave trace carries no values.
			if (TRCTCLogicTracer.ShouldTrace("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, null, null))
			{
				TRCTCLogicTracer.TraceLeave("UpdateCellValuePassthrough(IRenveFenDbContext, TRCTCItem, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, timestamp, Stopwatch.GetTimestamp(), null, null);
			}
		}


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Updates tax return calculation group values.
		/// </summary>
		public static async Task UpdateCalculationGroup
		(
			IRenveFenDbContext db,
			List<XmlDataGridMultiplePaste> cellValues,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[3] { "db", "cellValues", "lockInfo" }, new object[3] { db, cellValues, lockInfo });
			// Check if any of the cells is trying to edit a locked period detail
			if (db.TBPeriodDetail.FilterLocked(lockInfo.TransactionID).Any(x => cellValues.Any(c => x.PeriodDetailID == c.itemID.ToLongOrDefault())))
			{
				// A locked period detail cancels the whole batch silently, without any signal to
				// the caller.
				return;
			}

			// The editable items are selected from the first cell's identifier, so cellValues must
			// not be empty.
			var trCTItems = DatabaseSelector.SelectTRCTItems(db, cellValues.First().itemID.ToLongOrDefault()).GetEditableItems();

			TRCTCItem calculationGroupItem;

			// Get TRCTCItem identifiers
			var identifiers = cellValues
				.Distinct(new ItemIDComparer())
				.Select(a => a.itemID.ToInt64());

			// Only one item was changed
			if (cellValues.Count == 1 && cellValues.First().type == "OpeningValue")
			{
				// Get the changed item
				calculationGroupItem = db.TRCTCItem.Single(i => i.TRCTCItemID == cellValues.First().itemID.ToInt64());

				// Update the opening value
				UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, calculationGroupItem, "OpeningValue",
					cellValues.First().newValue.ToDecimal());

				// Update dependents of the calculation item
				UpdateLogic.UpdateTaxReturnCalculationItem(lockInfo, db, calculationGroupItem.CalculationItem);
			}
			// Reset an entire calculation block
			else
			{
				// Check if any of the cell values has "0" as the new value, which indicates reseting
				if (cellValues.Any(x => x.type == "OpeningValue" && x.newValue.ToDecimal() == 0))
				{
					// Only one calculation should be updated
					if (cellValues.Select(x => x.itemID).Distinct().Count() == 1)
					{
						// Get unchanged items to be updated
						var unmodifiedItems = trCTItems.Where(c => c.CalculationGroupID == cellValues.First().itemID.ToLongOrDefault()
							&& !identifiers.Contains(c.TRCTCItemID));

						// Update all of them
						foreach (var item in unmodifiedItems)
						{
							// Resetting clears the opening value of every other item in the group,
							// but only when the batch has a zero opening value and touches a
							// single identifier.
							UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, item, "OpeningValue", 0);

							//Update dependents of the changed item
							if (item.CalculationItem != null)
							{
								// Items without a calculation item have no dependents to refresh.
								UpdateLogic.UpdateTaxReturnCalculationItem(lockInfo, db, item.CalculationItem);
							}
						}
					}
				}
				
				// Get effective opening values
				var openingValues = GenericLogic.CalculateOpeningValues(lockInfo, db);

				// Update actual cell values
				foreach (var ctItem in trCTItems)
				{
					// Opening value field changed
					var openingValueParam = cellValues.SingleOrDefault(x => x.itemID == ctItem.TRCTCItemID.ToString() && x.type == "OpeningValue");

					if (openingValueParam != null)
					{
						// SingleOrDefault throws if the batch has two opening value cells for the
						// same item.
						decimal openingValue = openingValueParam.newValue.ToDecimal();
						UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, ctItem, "OpeningValue", openingValue);
					}

					// Check if the row is a tax total row
					var genericDtcRow = db.DTCItem
						.Include(o => o.DTCRange)
						.FilterByID(ctItem.DTCItemID)
						.Single();

					// Only rows whose DTC range has a total row push values down to child rows.
					if (genericDtcRow.DTCRange.TotalDTCItemID != null)
					{
						// Get affected amounts
						var amounts = db.TBAmount.FilterByTransaction(lockInfo.TransactionID)
							.FilterByTaxYear(lockInfo.TaxYearID)
							.FilterAmountType(AmountType.BalanceSheetAmountTypes)
							.Where(a => openingValues.Any(o => o.DTCItemID == genericDtcRow.DTCItemID && o.TBAmountTypeID == a.TBAmountTypeID))
							.ToList();

						// Get the child DTC rows of the target genericDtcRow
						var dtcRowIDs = db.DTCItem.Where(x => x.TotalDTCItemID == ctItem.DTCItemID).Select(x => x.DTCItemID).ToArray();

						// Update dependents of the total item
						UpdateLogic.UpdateTaxReturnDependents(lockInfo, db,
							from i in trCTItems
							where dtcRowIDs.Contains((long) i.DTCItemID)
							select i,
							ctItem.Total, amounts);
					}
				}
			}

		}
#endif


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Updates the value of a tax return calculation item with the specified new value.
		/// </summary>
		public static async Task<List<string>> UpdateCalculationItem
		(
			IRenveFenDbContext db,
			List<XmlDataGridMultiplePaste> cellValues,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[3] { "db", "cellValues", "lockInfo" }, new object[3] { db, cellValues, lockInfo });
			// Check if any of the cells is trying to edit a locked period detail
			if (db.TBPeriodDetail.FilterLocked(lockInfo.TransactionID).Any(x => cellValues.Any(c => x.PeriodDetailID == c.itemID.ToLongOrDefault())))
			{
				// A lock returns null, while a normal run returns a possibly empty list, so
				// callers need to tell the two apart.
				return null;
			}

			// Get tax return item identifiers
			var identifiers = cellValues
				.Distinct(new ItemIDComparer())
				.Select(a => a.itemID.ToInt64());

			// Get tax return items
			var trCTItems = db.TRCTCItem.Where(i => identifiers.Contains(i.TRCTCItemID));

			// Select the required financial statement amounts.
			List<TBAmount> amounts = new List<TBAmount>();

			// Just opening impact, don't select amounts to avoid unnecessary processing
			if (!cellValues.Any(a => a.type == "AccountValue_T" || a.type == "AdjustingValue" || a.type == "AccountValue_D"))
			{
				// This first branch runs when the batch has none of the three account edit types,
				// so it loads amounts of every type. The later branches narrow the load to balance
				// sheet or income statement types.
				amounts = db.TBAmount.Include(o => o.TBAmountType)
					.FilterByTransaction(lockInfo.TransactionID)
					.FilterByTaxYear(lockInfo.TaxYearID)
					.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjustingValue"))
					.Where(a => trCTItems.Any(i => i.TBAmountTypeID == a.TBAmountTypeID || i.TBAmountType.AmountTypeGroupID == a.TBAmountTypeID))
					.ToList();
			}
			else if (cellValues.Any(a => a.type == "AccountValue_T" || a.type == "AdjustingValue"))
			{
				amounts = db.TBAmount.Include(o => o.TBAmountType)
					.FilterByTransaction(lockInfo.TransactionID)
					.FilterByTaxYear(lockInfo.TaxYearID)
					.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjustingValue"))
					.FilterAmountType(AmountType.BalanceSheetAmountTypes)
					.Where(a => trCTItems.Any(i => i.TBAmountTypeID == a.TBAmountTypeID || i.TBAmountType.AmountTypeGroupID == a.TBAmountTypeID))
					.ToList();
			}
			else if (cellValues.Any(a => a.type == "AccountValue_D"))
			{
				amounts = db.TBAmount.Include(o => o.TBAmountType)
					.FilterByTransaction(lockInfo.TransactionID)
					.FilterByTaxYear(lockInfo.TaxYearID)
					.FilterByIsAdjusting(cellValues.Select(x => x.type).Contains("AdjustingValue"))
					.FilterAmountType(AmountType.IncomeStatementAmountTypes)
					.Where(a => trCTItems.Any(i => i.TBAmountTypeID == a.TBAmountTypeID || i.TBAmountType.AmountTypeGroupID == a.TBAmountTypeID))
					.ToList();
			}

			// Get the budget amounts
			List<RenveFen.Framework.Model.SqlResults.GetBudgetAmountsResult> budgetAmounts = null;
			// Each budget edit changes both the stored adjusting amount and the item's adjusting
			// value.
			foreach (var cellValue in cellValues.Where(a => a.type == "BudgetValue"))
			{
				// Get the changed row
				var trCTItem = trCTItems.Single(i => i.TRCTCItemID == cellValue.itemID.ToLongOrDefault());
				// The budget amounts are loaded once, on the first budget edit, and reused for the
				// rest of the loop. A numeric identifier is treated as a mapping identifier and
				// resolved to its DTC item; any other identifier is compared as it stands.
				if (budgetAmounts == null)
				{
					// Get all the budget values for the groups with editable types
					budgetAmounts = db.GetBudgetAmounts(lockInfo.TaxYearID, lockInfo.TransactionID)
						.Where(b => cellValues.Select(c => c.itemID.IsNumeric() ?
							db.TRDTCMapping.Single(m => m.TRDTCMappingID == c.itemID.ToLongOrDefault()).TRDTCItemID.ToString() : c.itemID)
						.Contains(b.TRDTCItemID.ToString()))
						.ToList();
				}

				// Get the budget amount
				var budgetAmount = budgetAmounts.Single(b => b.TRDTCItemID == trCTItem.CalculationItem.TRDTCItemID);

				// Gives the percentage when divided by the group's total
				decimal percentValue = budgetAmount.PercentValue.ToDecimal();

				// The total of the group
				decimal groupTotal = cellValue.newValue.ToDecimal();

				// Caluclate amount to arrive at budget value
				decimal amount = groupTotal / percentValue;

				// Calculate corresponding opposing value 
				decimal corresponding = amount - groupTotal;

				// Lookup the amount type
				var amountType = db.TBAmountType.Single(a => a.TBAmountTypeID == trCTItem.TBAmountTypeID);

				// Lookup amount
				var amountRecord = db.TBAmount.FilterByTransaction(lockInfo.TransactionID).FilterByTaxYear(lockInfo.TaxYearID).SingleOrDefault(c => c.TBAmountTypeID == trCTItem.TBAmountTypeID);

				// No record exists yet in the database
				if (amountRecord == null)
				{
					// A missing amount is created as an adjusting amount in the item's posting
					// period. An existing one has only Amount1 overwritten.
					InsertLogic.InsertControllerToTable(
						lockInfo,
						db,
						() => new TBAmount
						{
							ImportRunID = null,
							TransactionID = lockInfo.TransactionID,
							TBAmountTypeID = trCTItem.TBAmountTypeID,
							Year = lockInfo.TaxYearID,
							PostingPeriod = trCTItem.AmountWorksheetHeader.PostingPeriod,
							IsAdjusting = true,
							Amount1 = amount
						});
				}
				// Record found, Update the record
				else
				{
					UpdateLogic.UpdateControllerFromTable(lockInfo, db, amountRecord, ams => ams.TBAmountID == amountRecord.TBAmountID, a => a.Amount1 = amount);
				}

				// Update budget value
				UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trCTItem, "BudgetValue", groupTotal);

				// Update the calc item
				UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trCTItem, "AdjustingValue", corresponding, amounts
					.Where(a => a.TBAmountTypeID == trCTItem.TBAmountTypeID)
					.Union(amounts.Where(a => a.TBAmountType.AmountTypeGroupID == trCTItem.TBAmountTypeID))
					.Single(a => a.TBAmountTypeID == trCTItem.TBAmountTypeID),
					cellValues.Where(t => t.itemID != cellValue.itemID).ToList());
			}

			// Go through the cell values. Some cell value types are calculated, they can be ignored here
			// Org cell values may contain multiple cells with the same id, in which case we need to only update once
			foreach (var edit in cellValues.DistinctBy(d => d.itemID).Where(x =>
				x.type == "OpeningValue" ||
				x.type == "AccountValue_T" ||
				x.type == "AdjustingValue" ||
				x.type == "TargetValue" ||
				x.type == "AccountValue_D" ||
				x.type == "MarginValue"))
			{
				// Get the changed row
				var trCTItem = trCTItems.Single(i => i.TRCTCItemID == edit.itemID.ToLongOrDefault());

				// Account amount
				// BS account
				if (edit.type == "AccountValue_T" || edit.type == "AdjustingValue")
				{
					// Get amount type identifier
					long accountAmountTypeID = db.TBAccount.Where(a => a.AccountCode == edit.code).Select(a => a.TBAmountTypeID).SingleOrDefault();

					// Get the amount type
					TBAmountType accountAmountType = db.TBAmountType.Single(a => a.TBAmountTypeID == accountAmountTypeID);

					// Update tax return database
					UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trCTItem, edit.type, decimal.Parse(edit.newValue.Replace("&nbsp;", "")),
						amounts
							.Where(a => a.TBAmountTypeID == accountAmountTypeID)
							.Union(amounts.Where(a => a.TBAmountType.AmountTypeGroupID == accountAmountTypeID))
							.Single(a => a.TBAmountTypeID == accountAmountTypeID),
						cellValues.Where(t => t.itemID != edit.itemID).ToList());
				}
				// IS account
				else if (edit.type == "AccountValue_D")
				{
					// Get amount type identifier
					long accountAmountTypeID = db.TBAccount.Where(a => a.AccountCode == edit.code).Select(a => a.TBAmountTypeID).SingleOrDefault();

					// Get the amount type
					TBAmountType accountAmountType = db.TBAmountType.Single(a => a.TBAmountTypeID == accountAmountTypeID);

					// In "final" reversal mode, types reversed for the current year are stored
					// with the opposite sign. For example, 150 is stored as -150.
					decimal newValue;

					// Reversal of account for final amount
					if (lockInfo.ReversalMode == "final" && accountAmountType.IsReversedForCurrentYear == true)
					{
						newValue = decimal.Parse(edit.newValue.Replace("&nbsp;", "")) * -1;
					}
					else
					{
						newValue = decimal.Parse(edit.newValue.Replace("&nbsp;", ""));
					}

					// Update tax return database
					UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trCTItem, edit.type, newValue,
							amounts
								.Where(a => a.TBAmountTypeID == accountAmountTypeID)
								.Union(amounts.Where(a => a.TBAmountType.AmountTypeGroupID == accountAmountTypeID))
								.Single(a => a.TBAmountTypeID == accountAmountTypeID),
							cellValues.Where(t => t.itemID != edit.itemID).ToList());
				}
				// Amount type
				else
				{
					// Update tax return database
					UpdateLogic.UpdateTaxReturnCellValue(lockInfo, db, trCTItem, edit.type, decimal.Parse(edit.newValue.Replace("&nbsp;", "")),
						amounts.Where(a => a.TBAmountTypeID == trCTItem.TBAmountTypeID)
							.Union(amounts.Where(a => a.TBAmountType.AmountTypeGroupID == trCTItem.TBAmountTypeID))
							.Single(a => a.TBAmountTypeID == trCTItem.TBAmountTypeID),
						cellValues.Where(t => t.itemID != edit.itemID).ToList());
				}
			}

			// Any unlinked mappings?
			List<string> unMappedItems = db.TRDTCMapping.Where(q => cellValues.Any(c => (c.type == "AccountValue_T" || c.type == "AdjustingValue" ||
				c.type == "AccountValue_D" || c.type == "BudgetValue") && q.TRCTCItemID.ToString() == c.itemID)).Select(q => q.TRCTCItemID.ToString()).ToList();

            // The mapped item identifiers are replaced in place by their titles, and Single
            // requires exactly one mapping per identifier.
            for (int i = 0; i < unMappedItems.Count; i++)
            {
                unMappedItems[i] = db.TRDTCMapping.Where(q => q.TRCTCItemID.ToString() == unMappedItems[i]).Single().RenveFenTitle;
            }

			// Titles shared by several mappings are collapsed to one entry.
			unMappedItems = unMappedItems.Distinct().ToList();

			// (Most of the updating in this method has to be done before checking for mappings.
			// This is because some of the changes may lead to new mappings in which case
			// there is no need to even check the mappings)

			// Check if tax rate needs updating
			if (cellValues.Any(a => a.type == "TaxRate"))
			{
				// Update tax rate
				UpdateLogic.UpdateTaxReturnYearTaxRate
				(
					lockInfo,
					db,
					lockInfo.TaxYearID,
					decimal.Parse(cellValues.First(a => a.type == "TaxRate").newValue)
				);
			}

			// Reload data
			IEnumerable<TRCTCItem> newTrCTItems = DatabaseSelector.SelectTRCTItems(db, cellValues.First().itemID.ToLongOrDefault()).GetEditableItems();

			// The reloaded items are grouped by identifier so that each group holds every row
			// sharing one identifier, which is the shape the rounding step takes.
			List<IGrouping<long, TRCTCItem>> trCTItemLists = newTrCTItems.ToLookup(x => x.TRCTCItemID).ToList();

			// Each group is copied into its own list so the rounding step can change it without
			// affecting the lookup.
			List<List<TRCTCItem>> calcItems = trCTItemLists.Select(i => new List<TRCTCItem>(i.ToList())).ToList();

			// Round values to applicable number of decimal places
			
			var dtcRanges = db.DTCRange.OrderByLevelDescending().ToList();

			// Perform rounding
			RoundLogic.RoundValues(db, calcItems, lockInfo, dtcRanges);

			// Go through the cell values. Org cell values may contain multiple cells with the same id, in which case we need to only update once
			// Update temporarily
			foreach (var edit in cellValues.DistinctBy(d => d.itemID).Where(x =>
				x.type == "OpeningValue" ||
				x.type == "AccountValue_T" ||
				x.type == "AdjustingValue" ||
				x.type == "TargetValue" ||
				x.type == "DiffValue" ||
				x.type == "AccountValue_D" ||
				x.type == "MarginValue"))
			{
				// Store new value
				var item = trCTItems.Single(i => i.TRCTCItemID == edit.itemID.ToLongOrDefault());

				// Retrieve new value
				decimal newValue = newTrCTItems.Single(i => i.TRCTCItemID == item.TRCTCItemID).NewCalculationValue;

				// Store new value
				unMappedItems.AddRange(UpdateLogic.UpdateMappedCTItemValues(lockInfo, db, item, newValue));
			}

			// Sort and remove duplicates
			unMappedItems = unMappedItems.Distinct().OrderBy(m => m).ToList();

			// The names are returned sorted and without duplicates. This covers both mappings
			// flagged above and items reported by the mapped value updates after rounding.
			return unMappedItems;
		}
#endif



#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Adds all calculation items to an existing calculation group.
		/// </summary>
		/// <param name="trYearID">Tax return year identifier</param>
		/// <param name="calculationGroupID">Calculation group identifier</param>
		/// <param name="itemTitle">Calculation item title</param>
		/// <param name="itemCount">How many calculation items? (Rows (not groups))</param>
		public static async Task AddItems
		(
			IRenveFenDbContext db,
			int trYearID,
			int calculationGroupID,
			string itemTitle,
			int itemCount,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[6] { "db", "trYearID", "calculationGroupID", "itemTitle", "itemCount", "lockInfo" }, new object[6]
			{
				db,
				trYearID,
				calculationGroupID,
				itemTitle,
				itemCount,
				lockInfo
			});
			// Single throws when the tax return year does not exist. The tax rate year is loaded
			// for the procedure call below.
			var taxYear = db.TRYear.Include(x => x.TaxRateYear).Where(x => x.TRYearID == trYearID).Single();

			// A calculationGroupID with no matching item throws before anything is inserted.
			var ctCalculationGroup = db.TRCTCItem.Include(x => x.CalculationGroup).SingleOrDefault(x => x.TRCTCItemID == calculationGroupID) ??
				throw new RenveFenException("Invalid calculation group ID.");

			// The DTC items come back ordered by range level, then by identifier, so lookups by
			// identifier see the shallowest level first.
			var trdtcItems = db.Database.SqlQuery<GetDTCItemResult>(
				"EXECUTE GetDTCItem @DTCVersionID, @TaxPeriodType, @FinYearEnd, @TaxYear",
				new object[] 
				{
					new SqlParameter("DTCVersionID", lockInfo.TransactionID),
					new SqlParameter("TaxPeriodType", lockInfo.IsCorporateGroup ? "CG" : "T"),
					new SqlParameter("FinYearEnd", lockInfo.PostingPeriodEnd.Day + "/" + lockInfo.PostingPeriodEnd.FormattedMonthNameAlpha),
					new SqlParameter("TaxYear", taxYear.TaxRateYear.YearNumber)
				})
				.ToList().OrderBy(t => t.DTCRangeLevel).ThenBy(t => t.DTCItemID).ToList();

			int indexBase = db.TRCTCItem.Where(i => i.TRYearID == trYearID).Select(i => i.RowPosition).FirstOrDefault() + 1;

			DTCItem generalItem;

			// A group identifier of 0 means the items are added at the top level, placed after the
			// last row of the year.
			if (calculationGroupID == 0)
			{
				var ctCalculationItem = db.TRCTCItem.Where(i => i.TRYearID == trYearID).OrderByDescending(i => i.RowPosition).FirstOrDefault();

				generalItem = ctCalculationItem == null ? null : trdtcItems.Where(g => g.DTCItemID == ctCalculationItem.DTCItemID).FirstOrDefault() as DTCItem;
			}
			else
			{
				generalItem = trdtcItems.Where(g => g.DTCItemID == ctCalculationGroup.DTCItemID).FirstOrDefault() as DTCItem;
			}

			// With no reference DTC item, the defaults are order 0, range level 1 and display
			// index 0.
			int generalOrder = generalItem == null ? 0 : generalItem.DisplayOrder;
			int generalRange = generalItem == null ? 1 : generalItem.DTCRangeLevel;
			// The index continues from the highest display index among the year's group rows, and
			// DefaultIfEmpty gives 0 when there are none.
			int index = generalItem == null ? 0 : db.TRCTCItem.Where(i => i.TRYearID == trYearID && i.CalculationGroup != null).Select(i => i.CalculationGroup.DisplayIndex).DefaultIfEmpty().Max();

			// Get new calculation group position
			int calculationGroupPosition = db.TRCTCItem.FilterByCalculationGroup(calculationGroupID, trYearID).OrderByDescending(i => i.RowPosition).FirstOrDefault().RowPosition + 1;

			// Used to match DTC items to CT calc items
			string titleDiff = "";

			// The labels stay null for top-level additions, so items added that way are never
			// given labels.
			string positiveLabel = null;
			string negativeLabel = null;

			// A title shared by TitleDiffValue and MustEqualValue is reused for untitled items.
			// The labels are taken from the group's parent total row.
			if (calculationGroupID > 0)
			{
				// Item data
				var genericDtcItem = DatabaseSelector.SelectGenericTRDTCItem(db, itemCount, ctCalculationGroup);

				var itemDtcRange = DatabaseSelector.SelectDTCRange(db, genericDtcItem.DTCRangeID);

				var itemDtcTotalItem = DatabaseSelector.SelectGenericTRDTCItemFromRange(db, itemDtcRange.TotalDTCItemID);

				// Check if the values are identical
				if (genericDtcItem.TitleDiffValue == genericDtcItem.MustEqualValue)
				{
					titleDiff = genericDtcItem.MustEqualValue;
				}

				// Group data
				var groupDtcRange = DatabaseSelector.SelectDTCRange(db, ctCalculationGroup.DTCRange.DTCRangeID);

				var groupDtcTotalItem = DatabaseSelector.SelectGenericTRDTCItemFromRange(db, groupDtcRange.TotalDTCItemID);

				var parentCalculationItem = DatabaseSelector.SelectTRCTItems(db, trYearID).FilterDTCItem(groupDtcTotalItem.DTCItemID);

				positiveLabel = parentCalculationItem.PositiveLabel;
				negativeLabel = parentCalculationItem.NegativeLabel;
			}


			// Add calculation items to the relevant group
			for (int i = 0; i < itemCount; i++)
			{
				// Create next item
				DatabaseCommitMethods.InsertTRCalculationItem(db, trYearID, trYearID, index + i + 1, calculationGroupID, calculationGroupPosition + i, lockInfo);


				// New contructable item
				TRCTCItem itemToConstruct = DatabaseSelector.SelectTRCT(db, trYearID).OrderByDescending(x => x.TRCTCItemID).First();

				// The new item is fetched again through the context so that title and label
				// changes are made on a tracked entity.
				var ctCalculationItem = db.TRCTCItem.Single(x => x.TRCTCItemID == itemToConstruct.TRCTCItemID);

				// Construct item title
				string tempItemTitle = itemTitle.Replace("#", (i + 1).ToString());


				// "#" in the title is replaced by the item's 1-based position within this batch.
				// For example, "Item #" becomes "Item 1", then "Item 2".
				if (calculationGroupID == 0)
				{
					// If there is a predefined item title, use it
					if (!string.IsNullOrEmpty(itemTitle))
					{
						ctCalculationItem.CalculationItemTitle = tempItemTitle;
					}
					else
					{
						ctCalculationItem.CalculationItemTitle = "Description";
					}
				}
				else
				{
					// If there is a predefined item title, use it
					if (!string.IsNullOrEmpty(itemTitle))
					{
						ctCalculationItem.CalculationItemTitle = tempItemTitle;
					}
					// If not, check if there were matching items with the same title, use that title
					else if (!string.IsNullOrEmpty(titleDiff))
					{
						ctCalculationItem.CalculationItemTitle = titleDiff;
					}
				}

				// In a calculation of difference, only fields that are still null are filled from
				// the group or the parent labels.
				if (ctCalculationGroup.CalculationGroup.IsCalculationOfDifference == true)
				{
					if (ctCalculationItem.CradlePositive == null)
					{
						ctCalculationItem.CradlePositive = ctCalculationGroup.CalculationGroup.CradlePositive;
					}

					if (ctCalculationItem.CradleNegative == null)
					{
						ctCalculationItem.CradleNegative = ctCalculationGroup.CalculationGroup.CradleNegative;
					}

					if (ctCalculationItem.PositiveLabel == null)
					{
						ctCalculationItem.PositiveLabel = positiveLabel;
					}

					if (ctCalculationItem.NegativeLabel == null)
					{
						ctCalculationItem.NegativeLabel = negativeLabel;
					}
				}

				generalOrder++;
			}

			// Check if there are child elements
			if (db.TRCTCItem.Where(i => i.TRYearID == taxYear.TRYearID && i.CalculationGroup != null && i.CalculationGroup.CalculationItemID == ctCalculationGroup.CalculationGroupID).Any())
			{
				// Get the taxyear
				var taxYear1 = db.TRYear.Where(t => t.TRYearID == trYearID).Single();
				// The rows, mappings and items are loaded once here and reused by the loops below.
				var trdtcIRrows = db.TRDTCIRRow.ToList();
				var trdtcirHeadder = db.TRDTCIRHeader.Where(i => i.TaxRateYearID == taxYear1.TaxRateYearID).Single();
				var ctCalculationItem = DatabaseSelector.SelectTRCTItems(db, trYearID);
				var trdtcMappings = db.TRDTCMapping.ToList();

				// Find calc groups with total tax calc items to update

				// Check if the value being added does not match the value in the calculation of income after adjustments
				if (db.TRCTCItem.Where(t => t.DTCItemID == ctCalculationGroup.DTCItemID && t.TRYearID == trYearID).Single().DTCItem.DTCRange.DTCRangeLevel == 2 &&
					db.TRCTCItem.Where(t => t.DTCItemID == ctCalculationGroup.DTCItemID && t.TRYearID == trYearID).Single().DTCItem.DTCRange.DTCRangeNum == 3)
				{
					// Get the calc groups associated with the item
					List<TRCTCItem> trCTItems = GenericLogic.CalculateOpeningValues(lockInfo, db).Where(a => // Must be children of the added item's parent
							DatabaseSelector.SelectDTCItems(db, ctCalculationGroup.DTCItemID)
								.Where(i => i.DTCItemID == a.DTCItemID && i.DTCRange.TotalDTCItemID == ctCalculationGroup.DTCItemID)
								.Any()).ToList();

					// These are groups under the same parent whose DTC item is not among the
					// children that already have opening values.
					IEnumerable<long> rejectableCalcGroups = db.TRCTCItem.Where(c => c.CalculationItem != null && c.CalculationGroup != null && c.CalculationGroup.CalculationItemID == ctCalculationGroup.CalculationGroupID &&
						// Must not be in the TRCT list, it is necessary to have the updated items list
						!trCTItems.Select(i => i.DTCItemID).Contains((long) c.DTCItemID))
						.Select(c => c.CalculationGroupID).Distinct().ToList();

					// Each closing value starts from 0. When mappings exist, it is the sum of the
					// closing balances of account mappings on the lowest-grouped row order of that
					// group.
					foreach (long id in rejectableCalcGroups)
					{
						// Closing value
						decimal aoiAccountValue = 0;

						// Check if there are any mappings to use for updating the AOI closing value
						if (trdtcMappings.Any(m => m.TBAccount != null && m.TRDTCIRHeaderID == trdtcirHeadder.TRDTCIRHeaderID))
						{
							IGrouping<int, TRDTCMapping> calcGroupMappings = null;

							calcGroupMappings = trdtcMappings.Where(m => ctCalculationItem.FilterItem(m.TRCTCItemID).CalculationGroup.TRCTCItemID == id &&
								// Only use values where they are mapped to a microsoft dynamixs account (ignore calculation item mappings)
								m.TBAccount != null && m.TRDTCIRHeaderID == trdtcirHeadder.TRDTCIRHeaderID)
								.GroupBy(m => trdtcIRrows.Single(t => t.TRDTCIRRowID == m.TRDTCIRRowID).RowOrder).FirstOrDefault();

							// If there is any mapping set, sum all of them
							if (calcGroupMappings != null)
							{
								foreach (TRDTCMapping map in calcGroupMappings.Where(c => c.TBAccountID != null))
								{
									aoiAccountValue += map.TBAccount.ClosingBalance.ToDecimal();
								}
							}
						}

						// Update the closing value
						UpdateLogic.UpdateTaxReturnCalculationItem(lockInfo, db, DatabaseSelector.SelectTRCT(db, trYearID).FilterItem(id), aoiAccountValue);
					}

					// This second pass selects the same groups again but matches mappings by the
					// group's own item identifier instead of by group membership.
					foreach (long id in db.TRCTCItem.Where(c => c.CalculationItem != null && c.CalculationGroup != null && c.CalculationGroup.CalculationItemID == ctCalculationGroup.CalculationGroupID &&
						!trCTItems.Select(i => i.DTCItemID).Contains((long) c.DTCItemID))
						.Select(c => c.CalculationGroupID).Distinct().ToList())
					{
						decimal aoiAccountValue = 0;

						if (trdtcMappings.Any(m => m.TBAccount != null && m.TRDTCIRHeaderID == trdtcirHeadder.TRDTCIRHeaderID))
						{
							IGrouping<int, TRDTCMapping> calcGroupMappings = null;

							calcGroupMappings = trdtcMappings.Where(m => m.TRCTCItemID == id &&
								// Only use values where they are mapped to a microsoft dynamixs account (ignore calculation item mappings)
								m.TBAccount != null && m.TRDTCIRHeaderID == trdtcirHeadder.TRDTCIRHeaderID)
								.GroupBy(m => trdtcIRrows.Single(t => t.TRDTCIRRowID == m.TRDTCIRRowID).RowOrder).FirstOrDefault();

							// If there is any mapping set, sum all of them
							if (calcGroupMappings != null)
							{
								foreach (TRDTCMapping map in calcGroupMappings.Where(c => c.TBAccountID != null))
								{
									aoiAccountValue += map.TBAccount.ClosingBalance.ToDecimal();
								}
							}
						}

						// Update the closing value
						UpdateLogic.UpdateTaxReturnCalculationItem(lockInfo, db, DatabaseSelector.SelectTRCT(db, trYearID).FilterItem(id), aoiAccountValue);
					}
				}

				// The tax-related dependents are then recalculated from the group's total over
				// every item of the year.
				List<TRCTCItem> trcct = DatabaseSelector.SelectTRCT(db, trYearID).Where(c => c.CalculationGroup != null && c.CalculationGroup.CalculationItemID == ctCalculationGroup.CalculationGroupID)
					.Distinct(new CalculationItemComparer()).Where(c => c.NatureType == "T").ToList();

				// This updates all the tax related lines
				UpdateLogic.UpdateTaxReturnDependents(lockInfo, db, DatabaseSelector.SelectTRCT(db, trYearID), ctCalculationGroup.Total);
			}
		}
#endif


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Deletes all items from a calculation group
		/// </summary>
		public static async Task DeleteItems
		(
			IRenveFenDbContext db,
			int trYearID,
			List<long> currentItemIDs,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[4] { "db", "trYearID", "currentItemIDs", "lockInfo" }, new object[4]
			{
				db,
				trYearID,
				currentItemIDs,
				lockInfo
			});

			// A missing header leaves trdtcirHeader null, and the orphan cleanup below then
			// dereferences it.
			var trdtcirHeader = db.TRDTCIRHeader.SingleOrDefault(x => x.TRYearID == trYearID);

			for (int i = 0; i < currentItemIDs.Count; i++)
			{
				// Each identifier names a calculation group and is narrowed to int for the
				// comparisons below.
				int currentItemID = (int)currentItemIDs[i];

				// The first row of the year that belongs to the group is taken as its reference
				// row.
				var currentItem = DatabaseSelector.SelectTRCTItems(db, trYearID).FirstOrDefault(o => o.CalculationGroupID == currentItemID);

				if (currentItem != null)
				{
					// Get the TRDTCItem head
					var mapping = DatabaseSelector.SelectTRDTCMapping(db, trYearID).SingleOrDefault(o => o.TRCTCItemID == currentItem.TRCTCItemID);

					// Go through all items in the current items group and delete
					foreach (var item in db.TRCTCItem.Where(o => o.TRYearID == currentItem.TRYearID).OrderBy(a => a.RowPosition)
										.Where(o => o.CalculationGroupID == currentItemID).ToList())
					{
						// Make sure the required permissions are available
						lockInfo.HasPermission(Column.DenyDelete, item);

						// Delete associated mappings
						while (db.TRDTCMapping.FirstOrDefault(o => o.TRCTCItemID == item.TRCTCItemID) is TRDTCMapping mapping1)
						{
							// The loop repeats until no mapping for the item remains, because
							// FirstOrDefault returns only one at a time.
							DatabaseCommitMethods.DeleteTRDTCMapping(db, mapping1.TRDTCMappingID);
						}

						// Permanently delete the mapping item with all its references because it a TR-DTC item with no DTC linked
						if (db.TRDTCMapping.FilterNoDTC(trdtcirHeader.TRDTCIRHeaderID) is IQueryable<TRDTCMapping> mappings)
						{
							// Any orphans?
							if (mappings.Select(m => m.TRDTCItemID).ToArray() is long?[] tmptrdtcItems)
							{
								// Clear references
								for (int j = 0; j < tmptrdtcItems.Length; j++)
								{
									// For all its mappings
									foreach (var mapped in db.TRDTCMapping.Where(m => m.TRDTCItemID == tmptrdtcItems[j]).ToList())
									{
										DatabaseCommitMethods.DeleteTRDTCMapping(db, mapped.TRDTCMappingID);
									}
								}
							}
						}

						// Delete all corresponding TRCTItemTransfers records
						while (db.TRCTItemTransfer.Where(o => o.TRCTCItemID == item.TRCTCItemID).FirstOrDefault() is TRCTItemTransfer itemTransfer)
						{
							// Transfers are deleted one at a time until none are left.
							DatabaseCommitMethods.DeleteTRCTItemTransfer(db, itemTransfer.TRCTItemTransferID);
						}

						// Delete old posting items
						while (db.TRCTCItem.SingleOrDefault(o => o.TRCTCItemID == item.TRCTCItemID) is TRCTCItem updateItem)
						{
							// The item's references are removed before the item itself, so no
							// deleted row is still referenced.
							DatabaseCommitMethods.DeleteTRCTCItem(db, updateItem.TRCTCItemID);
						}

						// Delete earlier mappings to the deleted calculation item
						UpdateLogic.DeleteMappingReferencesToCalculationItem(db, item.TRCTCItemID);
					}

					// Delete the calculation group item
					while (db.TRCTCItem.SingleOrDefault(o => o.TRCTCItemID == currentItemID) is TRCTCItem updateItem)
					{
						// The group row goes last, after every child. Row positions are
						// resynchronised once all groups in the list are done.
						DatabaseCommitMethods.DeleteTRCTCItem(db, updateItem.TRCTCItemID);
					}
				}
			}

			// Sync rows after deleting calculation groups
			db.SyncTRCTRowPosition(trYearID);
		}
#endif


#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Moves the specified calculation item up by one row.
		/// </summary>
		public static async Task MoveItemUp
		(
			IRenveFenDbContext db,
			int trYearID,
			long currentItemID,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[4] { "db", "trYearID", "currentItemID", "lockInfo" }, new object[4]
			{
				db,
				trYearID,
				currentItemID,
				lockInfo
			});
			var trCT = DatabaseSelector.SelectTRCT(db, trYearID);

			// Only the move is performed here. The selected items are not used.
			DatabaseCommitMethods.MoveTRCTItemUp(db, trYearID, currentItemID, lockInfo);
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Moves the specified calculation item down by one row.
		/// </summary>
		public static async Task MoveItemDown
		(
			IRenveFenDbContext db,
			int trYearID,
			long currentItemID,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[4] { "db", "trYearID", "currentItemID", "lockInfo" }, new object[4]
			{
				db,
				trYearID,
				currentItemID,
				lockInfo
			});
			var trCT = DatabaseSelector.SelectTRCT(db, trYearID);

			// Moving down mirrors moving up, with the bounds handled by the commit method.
			DatabaseCommitMethods.MoveTRCTItemDown(db, trYearID, currentItemID, lockInfo);
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Submits the tax return for review, or directly to approval if there is no reviewer on the tax branch.
		/// </summary>
		public static async Task<string> SubmitForReview
		(
			IRenveFenDbContext db,
			int trYearID,
			TaskHeader task,
			TaskMessage msg,
			List<TaskMessageAttachment> attachments,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[6] { "db", "trYearID", "task", "msg", "attachments", "lockInfo" }, new object[6]
			{
				db,
				trYearID,
				task,
				msg,
				attachments,
				lockInfo
			});
			var currentState = DatabaseSelector.SelectTRYear(db, trYearID).CalculationState;
			var currentUserID = lockInfo.UserID;
			var locationProfile = lockInfo.LocationProfile;
			var isWindowsAuthenticated = lockInfo.IsWindowsAuthenticated;
			bool isTaxReturnBlocked = lockInfo.IsTaxReturnBlocked;
			bool isAvatarInitials = lockInfo.IsAvatarInitials;
			int? effectiveUserID = lockInfo.EffectiveUserID;
			string encodedPassword = lockInfo.EncodedPassword;
			int boardSegmentationIdentifier = lockInfo.BoardSegmentationIdentifier;
			// The copy of the lock is tied to the current transaction and this tax return year,
			// for the calculation server steps below.
			LockInfo lockInfo2 = new LockInfo(currentUserID, locationProfile, isWindowsAuthenticated, isTaxReturnBlocked, isAvatarInitials, effectiveUserID, encodedPassword, boardSegmentationIdentifier, db.TransactionID, trYearID);

			// Check if the user has a delegate
			var fetchUsers = TaskLogic.FetchUserID(db, lockInfo.UserID, RenveFenTypes.TreeCategoryBP);

			// Check if the user has been delegated the object
			int delegateID = fetchUsers.Where(a => a.IsCurrentDelegate).FirstOrDefault()?.UserID ?? 0;

			// Get the results
			var usersToNotify = fetchUsers.Where(a => a.ResponsibilityUser?.UserID == (delegateID == 0 ? fetchUsers.FirstOrDefault()?.ResponsibilityUser?.UserID ?? 0 : delegateID))
				.Where(a => a.UserID == lockInfo.UserID || a.ResponsibilityUser == null || a.ResponsibilityUser.IsGeneric).ToList();

			// Get results
			string rejectionListMessage = "";
			bool approved = false;
			var rejectionListMessageParameter = new ObjectParameter("RejectionListMessage", typeof(string));
			var approvedParameter = new ObjectParameter("Approved", typeof(bool));
			// The stored procedure reports its outcome only through the output parameters, which
			// are read after the procedure has run.
			db.PreparerReviewerTaskCreation(
				trYearID, task.TaskHeaderID, msg.Message, msg.DueDate, msg.IsSystemGenerated,
				msg.SentByUserID, msg.SentToUserID, (SqlString)msg.SentToDisplayName, (SqlBoolean)msg.NotifyBySMS, (SqlBoolean)msg.EmailNotification, task.TaskStatus, msg.TaskMessageStatus,
				currentUserID, lockInfo.EffectiveUserID, db.TransactionID, attachments.Select(a => a.FileName).JoinAlt(","), attachments.Select(a => a.FileData).JoinAlt(","),
				rejectionListMessageParameter, new ObjectParameter("ReviewRequiresApproval", typeof(bool)), approvedParameter
			);

			// Get results
			foreach (var item in ArrangementLogic.ArrangeNameActive(new NamePartStructure(lockInfo, db, at: new DateTime?())))
			{
				if (item.Result != null)
				{
					// Bypassing ?.Invoke() to skip AOP tracing
					eventHandlerNameActiveChange((object)null, new EventHandlerClassArgs(item.Result.ToString()));
					// Only the first non-null result raises the change event.
					break;
				}
			}
			// Step initialisation runs before advert generation, so the adverts are built on the
			// new steps.
			calculationLogic.CalculationServerMethod("INITIALIZE-STEPS", trYearID, lockInfo2, db);
			calculationLogic.CalculationServerMethod("GENERATE-ADVERTS", trYearID, lockInfo2, db);
			// A null output is read as no rejection.
			rejectionListMessage = rejectionListMessageParameter.Value?.ToString() ?? "";
			// A missing or non-boolean approval output counts as not approved.
			approved = approvedParameter.Value is bool approvedValue && approvedValue;

			// Check the results
			if (rejectionListMessage != "") return rejectionListMessage.Replace("(pid)", "");

			// The year and its calculation state are moved on only when the procedure approved
			// directly and nothing was rejected.
			if (approved)
			{
				DatabaseCommitMethods.UpdateTaxReturnYear(db, trYearID);
				DatabaseCommitMethods.UpdateTaxReturnYearForCalculationStateID(db, trYearID);
			}

			return "";
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Submits the tax return for approval.
		/// </summary>
		public static async Task<string> SubmitForApproval
		(
			IRenveFenDbContext db,
			int trYearID,
			TaskHeader task,
			TaskMessage msg,
			List<TaskMessageAttachment> attachments,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[6] { "db", "trYearID", "task", "msg", "attachments", "lockInfo" }, new object[6]
			{
				db,
				trYearID,
				task,
				msg,
				attachments,
				lockInfo
			});
			var currentState = DatabaseSelector.SelectTRYear(db, trYearID).CalculationState;
			var currentUserID = lockInfo.UserID;
			var locationProfile = lockInfo.LocationProfile;
			var isWindowsAuthenticated = lockInfo.IsWindowsAuthenticated;
			bool isTaxReturnBlocked = lockInfo.IsTaxReturnBlocked;
			bool isAvatarInitials = lockInfo.IsAvatarInitials;
			int? effectiveUserID = lockInfo.EffectiveUserID;
			string encodedPassword = lockInfo.EncodedPassword;
			int boardSegmentationIdentifier = lockInfo.BoardSegmentationIdentifier;
			LockInfo lockInfo2 = new LockInfo(currentUserID, locationProfile, isWindowsAuthenticated, isTaxReturnBlocked, isAvatarInitials, effectiveUserID, encodedPassword, boardSegmentationIdentifier, db.TransactionID, trYearID);

			// Check if the user has a delegate
			var fetchUsers = TaskLogic.FetchUserID(db, lockInfo.UserID, RenveFenTypes.TreeCategoryBP);

			// Check if the user has been delegated the object
			int delegateID = fetchUsers.Where(a => a.IsCurrentDelegate).FirstOrDefault()?.UserID ?? 0;

			// Get the results
			var usersToNotify = fetchUsers.Where(a => a.ResponsibilityUser?.UserID == (delegateID == 0 ? fetchUsers.FirstOrDefault()?.ResponsibilityUser?.UserID ?? 0 : delegateID))
				.Where(a => a.UserID == lockInfo.UserID || a.ResponsibilityUser == null || a.ResponsibilityUser.IsGeneric).ToList();

			// Get results
			string rejectionListMessage = "";
			// Only business process entries for this return's company are kept. Any consolidation
			// disclaimer among them marks the task as indirectly tainted.
			var btc = btcLogic.FetchBTCs(db, lockInfo.UserID, AdvertTreeCategory.BusinessProcess)
								.Where(b => DatabaseSelector.SelectTRYear(db, trYearID).CompanyID == b.CompanyID);

			// Taintness
			Taint taint = (btc.Any(b => b.ConsolidationDisclaimer == true)) ? Taint.Indirect : Taint.None;

			// Notify preparer?
			var rejectionListMessageParameter = new ObjectParameter("RejectionListMessage", typeof(string));
			// The current state's sequence is passed so the procedure can place the new task in
			// the approval order.
			db.PreparerApproverTaskCreation(
				trYearID, task.TaskHeaderID, msg.Message, msg.DueDate, msg.IsSystemGenerated, msg.SentByUserID, msg.SentToUserID,
				(SqlString)msg.SentToDisplayName, (SqlBoolean)msg.NotifyBySMS, (SqlBoolean)msg.EmailNotification, task.TaskDescription, task.TaskStatus, msg.TaskMessageStatus,
				currentUserID, lockInfo.EffectiveUserID, db.TransactionID, attachments.Select(a => a.FileName).JoinAlt(","), attachments.Select(a => a.FileData).JoinAlt(","),
				(ArrayList)null, false, false, taint, currentState.SequenceID,
				rejectionListMessageParameter
			);

			// Get results
			calculationLogic.CalculationServerMethod("GENERATE-FORM-ADVERTS", trYearID, lockInfo2, db);
			// Form adverts are generated before the rejection check, so they are produced even
			// when the submission is rejected.
			rejectionListMessage = rejectionListMessageParameter.Value?.ToString() ?? "";

			// Check the results
			if (rejectionListMessage != "") return rejectionListMessage;

			// The year and its calculation state are always moved on after a submission with no
			// rejection.
			DatabaseCommitMethods.UpdateTaxReturnYear(db, trYearID);

			DatabaseCommitMethods.UpdateTaxReturnYearForCalculationStateID(db, trYearID);

			return "";
		}
#endif

#if OTHER_VERSION // built from the TRCTCLogic pieces
		/// <summary>
		/// Clears prior reviewer or approver task message for the specified tax year and updates or adds
		/// the new reviewer's message.
		/// </summary>
		public static async Task Reviewed
		(
			IRenveFenDbContext db,
			int trYearID,
			Guid taskHeaderID,
			TaskMessage msg,
			List<TaskMessageAttachment> attachments,
			LockInfo lockInfo
		)
		{
			using var logger = TRCTCLogicTracer.TracerLogger(new string[6] { "db", "trYearID", "taskHeaderID", "msg", "attachments", "lockInfo" }, new object[6]
			{
				db,
				trYearID,
				taskHeaderID,
				msg,
				attachments,
				lockInfo
			});
			// Check if the user has a delegate
			var fetchUsers = TaskLogic.FetchUserID(db, lockInfo.UserID, RenveFenTypes.TreeCategoryBP);

			// Check if the user has been delegated the object
			int delegateID = fetchUsers.Where(a => a.IsCurrentDelegate).FirstOrDefault()?.UserID ?? 0;

			// Get the results
			var usersToNotify = fetchUsers.Where(a => a.ResponsibilityUser?.UserID == (delegateID == 0 ? fetchUsers.FirstOrDefault()?.ResponsibilityUser?.UserID ?? 0 : delegateID))
				.Where(a => a.UserID == lockInfo.UserID || a.ResponsibilityUser == null || a.ResponsibilityUser.IsGeneric).ToList();

			// Get results
			db.ReviewerApproverTaskCompletion(trYearID, taskHeaderID, lockInfo.UserID, (SqlGuid)taskHeaderID, (SqlString)msg.Message, (SqlDateTime)msg.DueDate,
				(SqlBoolean)msg.IsSystemGenerated, (SqlInt32)msg.SentByUserID, (SqlInt32)msg.SentToUserID, (SqlString)msg.SentToDisplayName, (SqlBoolean)msg.NotifyBySMS,
				(SqlBoolean)msg.EmailNotification, (SqlString)("R" + trYearID.ToString()), (SqlString)TaskMessageStatusCode.Completed, lockInfo.UserID, lockInfo.EffectiveUserID,
				db.TransactionID, attachments.Select(a => a.FileName).JoinAlt(","), attachments.Select(a => a.FileData).JoinAlt(",")
			);
		}
#endif
	}
}
