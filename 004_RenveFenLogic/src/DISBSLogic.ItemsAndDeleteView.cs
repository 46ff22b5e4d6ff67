using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
	public static partial class DISBSLogic
	{
		#region Helper Methods

		/// <summary>
		/// Works on the items of one calculation group inside one view. Items referenced more than
		/// once get a new CalculationItem copy.
		/// </summary>
		private static void DetachCalculationItemsInGroup(IRenveFenDbContext db, Int32 viewId, Int64 calculationGroupId, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			// This stays 0 unless tracing is on. The exit trace below then gets 0 as its start
			// value.
			Int64 startTimestamp = 0;
			// The name and value arrays are parallel. Each parameter name lines up with the value
			// at the same index.
			if (DISBSLogicTracer.ShouldTrace("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, lockInfo }))
			{
				DISBSLogicTracer.TraceEnter("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, lockInfo });
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			try
			{
				// Single throws when the view ID does not exist. The group ID is only used to
				// filter the view's items, so a group with no items in this view adds nothing.
				var view = db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod)

					// Include the DISBSItem objects for this view, as well as their CalculationItem object.
					.Include(x => x.DISBSItem.Select(y => y.CalculationItem))

					// Include the DISBSItem objects for this view, as well as their CalculationGroup object.
					.Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
					.Where(x => x.DISBSViewID == viewId)
					.Single();
				// Get the current version of all of the CalculationItem objects in this view.
				var calculationItems = view.DISBSItem
					.Where(x => x.CalculationGroupID == calculationGroupId)
					.Select(x => x.CalculationItem)
					.Distinct()
					.ToList();

				// Go through each calcItem. If this calcItem is referenced by multiple views, then we need to create a new calcItem to assign to this view.
				// If this calcItem is referenced by ONLY this view, then we don't need to do anything.
				foreach (CalculationItem calculationItem in calculationItems)
				{
					// We need to compare count to '=1' because we are re-using DISBSItems for total rows and for data items when we create initial data for a new period,
					// so it is possible that a total CalculationItem actually has 2 or more references in the DB, but should still be attached as an existing item (2 references for conditional total).
					if (db.DISBSItem.Count(x => x.CalculationItemID == calculationItem.CalculationItemID) > 1)
					{
						// Each shared item in the group gets a new CalculationItem with the same
						// fields. The copy is flagged ForTemplate and stamped with the locking
						// user.
						var tempCalculationItem = db.CalculationItem.Create();
						tempCalculationItem.CalculationGroupID = calculationItem.CalculationGroupID;
						tempCalculationItem.DisplayText = calculationItem.DisplayText;
						tempCalculationItem.LinkedCalculationItemID = calculationItem.LinkedCalculationItemID;
						tempCalculationItem.Sequence = calculationItem.Sequence;
						tempCalculationItem.ForTemplate = true;
						tempCalculationItem.CreatedByUserID = lockInfo.UserID;
						// DateModified is copied from DateCreated on the next lines, so both
						// timestamps match exactly.
						tempCalculationItem.DateCreated = DateTime.Now;
						tempCalculationItem.ModifiedByUserID = lockInfo.UserID;
						tempCalculationItem.DateModified = tempCalculationItem.DateCreated;
						db.CalculationItem.Add(tempCalculationItem);

						// re-assign this view's items in the group to the new copy of the item
						foreach (var disbsItem in view.DISBSItem.Where(x => x.CalculationGroupID == calculationGroupId && x.CalculationItemID == calculationItem.CalculationItemID))
						{
							disbsItem.CalculationItem = tempCalculationItem;
						}
					}
				}

				// Make sure all inserts and updates are added to the DB.
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
					DISBSLogicTracer.TraceLeave("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				// A bare throw rethrows the same exception with its original stack trace, after
				// the exit has been traced.
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("DetachCalculationItemsInGroup(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}

		/// <summary>
		///  Creates a new CalculationItem DB row that has a copy of the source CalculationItem with the given ID, and sets that new CalculationItem object on a DISBSItem object
		///  for the view with the given ID. The DISBSItem will have its same CalculationGroup childs that it had for the original CalculationItem.
		///  This method is used for DISBS Views instead of DISBSReport Views, because DISBS Views only use the CalculationItem history and
		///  don't record past doc item values, so we don't need to pass in the calculation item's requirement list here.
		/// </summary>
		private static Int64 DetachCalculationItem(IRenveFenDbContext db, Int32 viewId, Int64 calculationItemId, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			Int64 startTimestamp = 0;
			if (DISBSLogicTracer.ShouldTrace("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationItemId), nameof(lockInfo) }, new object[] { db, viewId, calculationItemId, lockInfo }))
			{
				DISBSLogicTracer.TraceEnter("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationItemId), nameof(lockInfo) }, new object[] { db, viewId, calculationItemId, lockInfo });
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}

			Int64 newCalculationItemId;

			try
			{
				var view = db.DISBSView.Include(x => x.DISBSHeader).Include(z => z.DISBSItem.Select(y => y.CalculationItem)).Include(z => z.DISBSItem.Select(y => y.CalculationGroup)).Single(x => x.DISBSViewID == viewId);

				var itemReferenceCount = db.DISBSItem
					.Where(x => x.CalculationItemID == calculationItemId)
					.Count();
				// This branch also covers zero references. In both cases the caller gets back the
				// ID it passed in, and the caller then edits that row in place.
				if (itemReferenceCount <= 1)
				{
					// This method should only be called when the item IS shared by more than 1 view. If that's not the case, just return the item as it is.
					newCalculationItemId = calculationItemId;
				}
				else
				{
					// get the original item
					var originalCalcItem = db.CalculationItem.Single(x => x.CalculationItemID == calculationItemId);
					// mark original item as "not for template"
					originalCalcItem.ForTemplate = false;

					// get the item to detach
					var disbsItem = db.DISBSItem.Single(x => x.CalculationItemID == calculationItemId && x.DISBSViewID == viewId);

					// make a copy of the calc item for this view
					var tempCalculationItemCopyA = db.CalculationItem.Create();
					// Display text, group, link and sequence are carried over, so the copy looks
					// exactly like the original until the caller changes it.
					tempCalculationItemCopyA.CalculationGroupID = originalCalcItem.CalculationGroupID;
					tempCalculationItemCopyA.DisplayText = originalCalcItem.DisplayText;
					tempCalculationItemCopyA.LinkedCalculationItemID = originalCalcItem.LinkedCalculationItemID;
					tempCalculationItemCopyA.Sequence = originalCalcItem.Sequence;
					tempCalculationItemCopyA.ForTemplate = true;
					tempCalculationItemCopyA.CreatedByUserID = lockInfo.UserID;
					// DateModified is taken from DateCreated below, not from a second DateTime.Now
					// call, so the two values are always identical on a new row.
					tempCalculationItemCopyA.DateCreated = DateTime.Now;
					tempCalculationItemCopyA.ModifiedByUserID = lockInfo.UserID;
					tempCalculationItemCopyA.DateModified = tempCalculationItemCopyA.DateCreated;
					db.CalculationItem.Add(tempCalculationItemCopyA);

					// re-assign this instance of the item on this view to the new copy of the item
					disbsItem.CalculationItem = tempCalculationItemCopyA;

					// re-assign any review comments to the new copy of the item
					var tempList = (db.CalcReviewComment.Where(x => x.CalculationItemID == calculationItemId && x.TaxPeriodId == view.DISBSHeader.TaxPeriodID)).ToList();
					foreach (CalcReviewComment tempComment in tempList)
					{
						tempComment.CalculationItem = tempCalculationItemCopyA;
						// The navigation property above carries the link to the new copy, so the
						// key is cleared rather than copied. The copy has no key of its own until
						// SaveChanges inserts it, and the old value would still point at the
						// shared original.
						tempComment.CalculationItemID = 0;
					} // end foreach

					// save all changes
					db.SaveChanges();

					// Return the new CalculationItemID
					newCalculationItemId = tempCalculationItemCopyA.CalculationItemID;
				} // end if-else
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
					DISBSLogicTracer.TraceLeave("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			// The single null name marks the traced value as the method's return value rather than
			// a parameter.
			if (DISBSLogicTracer.ShouldTrace("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tag2s, new String[] { null }, new object[] { newCalculationItemId }))
				DISBSLogicTracer.TraceLeave("DetachCalculationItem(IRenveFenDbContext, Int32, Int64, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new String[] { null }, new object[] { newCalculationItemId });
			return newCalculationItemId;
		}

		#endregion

		#region Action Methods

		/// <summary>
		///  Update a CalculationItem object when the user changes the TypeSelection of a DISBSItem. This method checks to see how many DISBSItems reference this
		///  CalculationItem object. If there is only one reference, then it just updates the DisplayText. If there is more than one reference, then instead of updating
		///  the DISBSItem, this method will create a new CalculationItem object for this DISBSItem and save the update with that.
		/// </summary>
		/// <param name="viewId">the view to update the item in.</param>
		/// <param name="calculationItemId">the calc item to update.</param>
		/// <param name="displayText">the new display text for the calc item.</param>
		public static async Task UpdateCalculationItem(IRenveFenDbContext db, Int32 viewId, Int64 calculationGroupId, Int64 calculationItemId, String displayText, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(calculationItemId), nameof(displayText), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, calculationItemId, displayText, lockInfo }))
				DISBSLogicTracer.TraceEnter("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(calculationItemId), nameof(displayText), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, calculationItemId, displayText, lockInfo });
			// In the public methods the start time is always taken, unlike the helpers, where it
			// is taken only when tracing is on.
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// The whole group is processed first and then the edited item. Each helper calls
				// SaveChanges on its own, so if a later step fails, the earlier steps are already
				// stored. The group step may already move this view's row to a copy, so the row's
				// item ID is read again after it.
				var disbsItem = db.DISBSItem.FirstOrDefault(x => x.CalculationItemID == calculationItemId && x.DISBSViewID == viewId);
				DISBSLogic.DetachCalculationItemsInGroup(db, viewId, calculationGroupId, lockInfo);

				// When the item is used only once, this returns the same ID, and the new text is
				// written to the existing row.
				var newCalculationItemId = DISBSLogic.DetachCalculationItem(db, viewId, disbsItem?.CalculationItemID ?? calculationItemId, lockInfo);

				// Single throws if the returned ID matches no row. The new text goes only to the
				// row this view now owns.
				db.CalculationItem.Where(x => x.CalculationItemID == newCalculationItemId).Single().DisplayText = displayText;

				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
					DISBSLogicTracer.TraceLeave("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("UpdateCalculationItem(IRenveFenDbContext, Int32, Int64, Int64, String, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}

#if NOT_YET_COMPILING // calls the entity method DISBSView.CloneView(newName, lockInfo, db, out newViewId), which exists nowhere; the other copy (DISBSLogic.ChangeViewUsedForJournals.cs) copies DISBSItem/DISBSSplitMapping members another model has (CategoryCode, AccountID, ...)
		/// <summary>
		///  Clone an existing view. Returns the image of a view that is to be inserted and linked to a DISBSHeader.
		/// </summary>
		/// <param name="viewId">the view to clone.</param>
		/// <returns>The new DISBSView with a new ID that is associated with cloned items.</returns>
		public static async Task<Int32> CloneView(IRenveFenDbContext db, Int32 viewId, String newName, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(newName), nameof(lockInfo) }, new object[] { db, viewId, newName, lockInfo }))
				DISBSLogicTracer.TraceEnter("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(newName), nameof(lockInfo) }, new object[] { db, viewId, newName, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			Int32 newViewId;

			// The method has no await, so the whole clone runs synchronously before the returned
			// task completes.
			try
			{
				// Get the view we are going to copy
				var viewToCopy = (db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod).Include(z => z.DISBSItem.Select(y => y.CalculationItem)).Include(z => z.DISBSItem.Select(y => y.CalculationGroup)).Single(x => x.DISBSViewID == viewId));

				// Clone the view but save the new view ID in the newViewId variable.
				var newView = viewToCopy.CloneView(newName, lockInfo, db, out newViewId);
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tag2s, new String[] { null }, new object[] { newViewId }))
				DISBSLogicTracer.TraceLeave("CloneView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new String[] { null }, new object[] { newViewId });
			return newViewId;
		}
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.MoveItemAndViewMapping.cs (fits the 005 model: DISBSViewGroupMapping.GroupId/DISBSViewId)
		/// <summary>
		///  Renames the specified view
		/// </summary>
		/// <param name="viewId">the view to rename.</param>
		/// <param name="newName">the new name of the DISBS view.</param>
		public static async Task RenameView(IRenveFenDbContext db, Int32 viewId, String newName, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(newName), nameof(lockInfo) }, new object[] { db, viewId, newName, lockInfo }))
				DISBSLogicTracer.TraceEnter("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(newName), nameof(lockInfo) }, new object[] { db, viewId, newName, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// Get the view, and change its name.
				var view = db.DISBSView.Where(x => x.DISBSViewID == viewId).SingleOrDefault();
				if (view != null)
				{
					view.Name = newName;
					// The modification time uses local server time, the same as the other
					// timestamps in this file.
					view.DateModified = DateTime.Now;

					db.SaveChanges();
				} // end if
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};
				if (DISBSLogicTracer.ShouldTrace("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("RenameView(IRenveFenDbContext, Int32, String, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.MoveItemAndViewMapping.cs (fits the 005 model: DISBSViewGroupMapping.GroupId/DISBSViewId)
		/// <summary>
		///  Sets the group to use the specified view
		/// </summary>
		/// <param name="groupId">the group to set the view for.</param>
		/// <param name="viewId">the view to use for the group.</param>
		public static async Task SetGroupViewMapping(IRenveFenDbContext db, Int32 groupId, Int32 viewId, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(groupId), nameof(viewId), nameof(lockInfo) }, new object[] { db, groupId, viewId, lockInfo }))
				DISBSLogicTracer.TraceEnter("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(groupId), nameof(viewId), nameof(lockInfo) }, new object[] { db, groupId, viewId, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// Check to see if this mapping exists.
				var mapping = db.DISBSGroupViewMapping.Where(x => x.DISBSReportGroupID == groupId).SingleOrDefault();

				// If a mapping does not exist, create a new one.
				if (mapping == null)
				{
					// A group with no mapping gets one here. Otherwise the existing row is reused,
					// so no duplicate rows are created.
					mapping = db.DISBSGroupViewMapping.Create();
					mapping.DISBSReportGroupID = groupId;
					mapping.DISBSViewID = viewId;

					db.DISBSGroupViewMapping.Add(mapping);
				}
				// If a mapping already exists, then just change the view ID.
				else
				{
					mapping.DISBSViewID = viewId;
				} // end if-else

				// Save the changes.
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
#endif

		/// <summary>
		///  Deletes an existing view. If if the view is used for DISBSGroupViewMappings, then you also need to set those mappings to some other view.
		/// </summary>
		/// <param name="viewId">the view to delete.</param>
		public static async Task DeleteView(IRenveFenDbContext db, Int32 viewId, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("DeleteView(IRenveFenDbContext, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(lockInfo) }, new object[] { db, viewId, lockInfo }))
				DISBSLogicTracer.TraceEnter("DeleteView(IRenveFenDbContext, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(lockInfo) }, new object[] { db, viewId, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// Get the view we are going to delete
				var viewToDelete = db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod).Include(z => z.DISBSItem.Select(y => y.CalculationItem)).Include(z => z.DISBSItem.Select(y => y.CalculationGroup)).Single(x => x.DISBSViewID == viewId);

				// The items are removed before the view. Removing the view while its items still
				// reference it could be refused by the database.
				var currentDISBSItems = db.DISBSItem.Where(x => x.DISBSViewID == viewId).ToList();

				foreach (var disbsItem in currentDISBSItems)
				{
					// Delete the DISBSItem
					db.DISBSItem.Remove(disbsItem);
				} // end foreach

				// Now delete the actual view
				db.DISBSView.Remove(viewToDelete);

				// Make sure all the removes are let through to the DB.
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("DeleteView(IRenveFenDbContext, Int32, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("DeleteView(IRenveFenDbContext, Int32, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("DeleteView(IRenveFenDbContext, Int32, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("DeleteView(IRenveFenDbContext, Int32, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}

#if OTHER_VERSION // the copy built is DISBSLogic.ChangeViewUsedForJournals.cs (marks the journal view with DISBSView.UseForJournals, as the model does); this one maps the view to a DISBSReportGroup named "Journals" (db.DISBSGroupViewMapping/DISBSReportGroup exist nowhere)
		/// <summary>
		///  Changes the View that is used for the Journal Report. This means any mappings for the DISBS report group for journals will be removed, and any current journal group
		///  mappings will be changed with the given view.
		/// </summary>
		/// <param name="newJournalViewId">the view that will now be used for the journal group.</param>
		public static async Task ChangeViewUsedForJournals(IRenveFenDbContext db, Int32 newJournalViewId, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(newJournalViewId), nameof(lockInfo) }, new object[] { db, newJournalViewId, lockInfo }))
				DISBSLogicTracer.TraceEnter("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", tracing_tags, new[] { nameof(db), nameof(newJournalViewId), nameof(lockInfo) }, new object[] { db, newJournalViewId, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// Get the view we are going to use instead of the old journal view
				var journalView = db.DISBSView.Where(x => x.DISBSViewID == newJournalViewId).SingleOrDefault();

				// Get the mapping for the journal group
				var journalMap = db.DISBSGroupViewMapping.Include(x => x.DISBSReportGroup).Include(x => x.DISBSView).Where(x => x.DISBSReportGroup.Name == "Journals").SingleOrDefault();

				// If no association exists for a group and view, then we need to create one.
				if (journalMap == null)
				{
					journalMap = db.DISBSGroupViewMapping.Create();
					journalMap.DISBSView = journalView;
					// Single throws if no report group is named "Journals". It also throws if more
					// than one has that name.
					journalMap.DISBSReportGroup = db.DISBSReportGroup.Where(x => x.Name == "Journals").Single();

					db.DISBSGroupViewMapping.Add(journalMap);
				}
				// If an association exists for this report group and view, then just update the mapping so it uses the newly passed view ID.
				else
				{
					// Only the view is changed. The mapping keeps its report group.
					journalMap.DISBSView = journalView;
				} // end if-else

				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("ChangeViewUsedForJournals(IRenveFenDbContext, Int32, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}
#endif

		/// <summary>
		///  Adds a new item to the given DISBS View. A DISBSItem object is created and associated with a new CalculationItem object that is created with the given information.
		///  This method does not perform any requirement checks before saving since a new item has no requirements. 
		///  The next time a user selects this item in the calculation grid, requirement checks will be done.
		/// </summary>
		/// <param name="viewId">the ID of the report to add an item to.</param>
		/// <param name="calculationGroupId">the CalculationGroup that this item should be associated with.</param>
		/// <param name="itemTitle">the title to be displayed for the calculation item.</param>
		public static async Task AddItem(IRenveFenDbContext db, Int32 viewId, Int32 calculationGroupId, String itemTitle, LockInfo lockInfo)
		{
			System.Tuple<String, String>[] tracing_tags = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(itemTitle), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, itemTitle, lockInfo }))
				DISBSLogicTracer.TraceEnter("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", tracing_tags, new[] { nameof(db), nameof(viewId), nameof(calculationGroupId), nameof(itemTitle), nameof(lockInfo) }, new object[] { db, viewId, calculationGroupId, itemTitle, lockInfo });
			var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();

			try
			{
				// Get the view that we're adding the item to.
				var view = (db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod).Include(z => z.DISBSItem.Select(y => y.CalculationItem)).Include(z => z.DISBSItem.Select(y => y.CalculationGroup)).Single(x => x.DISBSViewID == viewId));

				// Create the calculation item (and CalculationItemHistory)
				var calculationItem = db.CalculationItem.Create();
				calculationItem.CalculationGroupID = calculationGroupId;
				calculationItem.DisplayText = itemTitle;
				calculationItem.ForTemplate = true;
				calculationItem.CreatedByUserID = lockInfo.UserID;
				// The same single Now value is reused for DateModified below.
				calculationItem.DateCreated = DateTime.Now;
				calculationItem.ModifiedByUserID = lockInfo.UserID;
				calculationItem.DateModified = calculationItem.DateCreated;
				db.CalculationItem.Add(calculationItem);

				// Create the DISBSItem for the view.
				var entity = db.DISBSItem.Create();
				entity.DISBSViewID = viewId;
				entity.CalculationItem = calculationItem;
				// If the group ID matches no CalculationGroup, this is null, and the item is saved
				// without a group.
				entity.CalculationGroup = db.CalculationGroup.Where(x => x.CalculationGroupID == calculationGroupId).SingleOrDefault();
				entity.CreatedByUserID = lockInfo.UserID;
				entity.DateCreated = DateTime.Now;
				entity.ModifiedByUserID = lockInfo.UserID;
				entity.DateModified = entity.DateCreated;
				db.DISBSItem.Add(entity);

				// Add the DISBSItem to the view object's collection
				view.DISBSItem.Add(entity);

				// Save all changes to the DB.
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				System.Tuple<String, String>[] exceptionTags = new System.Tuple<String, String>[]
				{
					Tuple.Create("traceLevel", "2")
				};

				if (DISBSLogicTracer.ShouldTrace("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", exceptionTags, new[] { "$exception" }, new object[] { ex }))
				{
					DISBSLogicTracer.TraceLeave("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", exceptionTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			} // end try-catch

			System.Tuple<String, String>[] tracing_tag2s = new System.Tuple<String, String>[]
			{
				Tuple.Create("traceLevel", "2")
			};

			if (DISBSLogicTracer.ShouldTrace("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", tracing_tag2s, null, null))
				DISBSLogicTracer.TraceLeave("AddItem(IRenveFenDbContext, Int32, Int32, String, LockInfo)", tracing_tag2s, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
		}

		#endregion
	}
}
