/*
 * Three async operations on views, their items and group mappings, each wrapped in the same
 * tracing: an enter record, a start timestamp, and a leave record with the elapsed timestamps,
 * plus the exception before it is rethrown. MoveItem takes a lock through AccessLogic, reorders
 * one calculation item within its group in a view, and renumbers the group's sequences. It removes
 * a once-off lock in a finally block. RenameView rejects a name already used by another view of
 * the same header, and SetGroupViewMapping replaces any mapping for a group with one to the given
 * view.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        /// <summary>
        /// Static logger used by the enter and leave tracing calls in the methods below.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(DISBSLogic));

        public static async Task MoveItem(IRenveFenDbContext db, int currentItemId, int movementCount, LockInfo lockInfo)
        {
            const string signature = @"MoveItem(IRenveFenDbContext, Int32, Int32, LockInfo)";
            var traceLevel = new[] {Tuple.Create("traceLevel", "1")};
            Log.TraceEnter(signature, traceLevel, new[] {nameof(currentItemId)}, new object[] {currentItemId});
            var timestamp = Stopwatch.GetTimestamp();
            try
            {
                // The lock is taken outside the inner try, so if this call throws, the finally
                // that removes a once-off lock is not reached.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    var disbsItem = db.DISBSItem.Include(x => x.DISBSView.DISBSHeader).Single(x => x.DISBSItemID == currentItemId);
                    // When the item's group has exactly one entry in this view, there is nothing
                    // to reorder, and nothing is changed or saved.
                    if (db.DISBSItem.Where(x => x.DISBSViewID == disbsItem.DISBSViewID)
                            .Select(x => x.CalculationItem)
                            .Count(x => x.CalculationGroupID == disbsItem.CalculationGroupID) != 1)
                    {
                        DetachCalculationItemsInGroup(db, disbsItem.DISBSViewID, disbsItem.CalculationGroupID, lockInfo);
                        var items = db.DISBSItem.Where(x => x.DISBSViewID == disbsItem.DISBSViewID).Select(x => x.CalculationItem)
                            .Where(x => x.CalculationGroupID == disbsItem.CalculationGroupID)
                            .OrderBy(x => x.Sequence).ToList();
                        // Single throws if the item is missing from the reloaded group list.
                        var item = items.Single(x => x.CalculationItemID == disbsItem.CalculationItemID);
                        var list = items.ToList();
                        var index = list.IndexOf(item);
                        list.RemoveAt(index);
                        // Out-of-range targets are clamped rather than rejected. For items
                        // A,B,C,D, moving C (index 2) by -5 leaves A,B,D with target -3, so C goes
                        // to the front: C,A,B,D. Moving C by +1 gives target 3, which equals
                        // Count, so C is appended: A,B,D,C.
                        index += movementCount;
                        if (index < 0) list.Insert(0, item);
                        else if (index >= list.Count) list.Add(item);
                        else list.Insert(index, item);
                        // Sequences are rewritten as 1..n in list order, so gaps or repeats in the
                        // earlier values disappear.
                        for (var i = 0; i < list.Count; i++)
                        {
                            list[i].Sequence = i + 1;
                        }

                        await db.SaveChangesAsync();
                    }
                }
                finally
                {
                    // Runs whether the move succeeded or threw, so a once-off lock does not
                    // outlive this call.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure with timing, and the bare throw rethrows with the original
                // stack trace.
                Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), new[] {"$exception"}, new object[] {ex});
                throw;
            }

            Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task RenameView(IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
        {
            const string signature = @"RenameView(IRenveFenDbContext, Int32, String, LockInfo)";
            var traceLevel = new[] {Tuple.Create("traceLevel", "1")};
            Log.TraceEnter(signature, traceLevel, new[] {nameof(viewId), nameof(newName)}, new object[] {viewId, newName});
            var timestamp = Stopwatch.GetTimestamp();
            try
            {
                var dbView = await db.DISBSView.Include(x => x.DISBSHeader.TaxPeriod).SingleAsync(x => x.DISBSViewID == viewId);
                // SingleOrDefault throws if several views under the header already carry newName.
                var existing = db.DISBSView.SingleOrDefault(x => x.DISBSHeaderID == dbView.DISBSHeaderID && x.Name == newName);
                // A match is tolerated when its name equals the view's current name ignoring case,
                // so renaming a view to its own name succeeds.
                if (existing != null && existing.Name.ToLowerInvariant() != dbView.Name.ToLowerInvariant())
                    throw new ArgumentException("A view with that name already exists.");
                dbView.Name = newName;
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), new[] {"$exception"}, new object[] {ex});
                throw;
            }

            Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task SetGroupViewMapping(IRenveFenDbContext db, int groupId, int viewId, LockInfo lockInfo)
        {
            const string signature = @"SetGroupViewMapping(IRenveFenDbContext, Int32, Int32, LockInfo)";
            var traceLevel = new[] {Tuple.Create("traceLevel", "1")};
            Log.TraceEnter(signature, traceLevel, new[] {nameof(groupId), nameof(viewId)}, new object[] {groupId, viewId});
            var timestamp = Stopwatch.GetTimestamp();
            try
            {
                // SingleOrDefaultAsync throws if the group already has more than one mapping.
                var groupMapping = await db.DISBSViewGroupMapping.SingleOrDefaultAsync(x => x.GroupId == groupId);
                if (groupMapping != null)
                    db.DISBSViewGroupMapping.Remove(groupMapping);
	        	// The removal and the add are saved by one SaveChangesAsync, leaving the group
	        	// with a single mapping even when viewId is unchanged.
	        	db.DISBSViewGroupMapping.Add(new DISBSViewGroupMapping {GroupId = groupId, DISBSViewId = viewId});
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), new[] {"$exception"}, new object[] {ex});
                throw;
            }

            Log.TraceLeave(signature, traceLevel, timestamp, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
