/*
 * Reorders calculation items within a view's group, reassigns a group to a view, and renames
 * views, saving each change through the same db context. MoveItem first obtains a lock. Once it
 * holds it, a finally block releases once-off locks even on an early return or a failure.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
namespace RenveFen.Logic;
public static partial class DDTLogic
{
  public static async Task MoveItem(this IRenveFenDbContext db, int currentItemId, int movementCount, LockInfo lockInfo)
  {
    await AccessLogic.GetLockOrFail(db, lockInfo);
    try
    {
      var ddtItem = db.DDTItem.Include(x => x.DDTView.DDTHeader).Single(x => x.DDTItemID == currentItemId);
      // Counts the calculation items in this view that share the item's group; with only one there
      // is nothing to reorder.
      var groupItems = db.DDTItem.Where(x => x.DDTViewID == ddtItem.DDTViewID).Select(x => x.CalculationItem).Where(x => x.CalculationGroupID == ddtItem.CalculationGroupID).Count();
      if (groupItems == 1)
      {
        return;
      }

      DetachCalculationItemsInGroup(db, ddtItem.DDTViewID, ddtItem.CalculationGroupID, lockInfo);
      var calculationItems = db.DDTItem.Where(x => x.DDTViewID == ddtItem.DDTViewID).Select(x => x.CalculationItem).Where(x => x.CalculationGroupID == ddtItem.CalculationGroupID).OrderBy(x => x.Sequence).ToList();
      var currentItem = calculationItems.Single(x => x.CalculationItemID == ddtItem.CalculationItemID);
      var orderedItems = calculationItems.ToList();
      var index = orderedItems.IndexOf(currentItem);
      orderedItems.RemoveAt(index);
      // Out-of-range targets are clamped to the ends. For A,B,C,D, moving C by -5 gives index -3,
      // so C goes first. Moving B by +1 removes it from index 1, leaving A,C,D, then reinserts it
      // at 2, giving A,C,B,D.
      index += movementCount;
      if (index < 0)
      {
        orderedItems.Insert(0, currentItem);
      }
      else
      {
        if (index >= orderedItems.Count)
        {
          orderedItems.Add(currentItem);
        }
        else
        {
          orderedItems.Insert(index, currentItem);
        }
      }

      // Sequences in this group are rewritten as 1..n, so earlier gaps or duplicates disappear.
      for (var i = 0; i < orderedItems.Count; i += 1)
      {
        orderedItems[i].Sequence = i + 1;
      }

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

  public static async Task SetGroupViewMapping(this IRenveFenDbContext db, int viewId, int groupId, LockInfo lockInfo)
  {
    // Removing any existing mapping before adding keeps at most one view per group.
    DDTViewGroupMapping existingMapping = await db.DDTViewGroupMapping.SingleOrDefaultAsync(x => x.GroupId == groupId);
    if (existingMapping != null)
    {
      db.DDTViewGroupMapping.Remove(existingMapping);
    }

    db.DDTViewGroupMapping.Add(new DDTViewGroupMapping
    {        GroupId = groupId,        DDTViewId = viewId,      });
    await db.SaveChangesAsync();
  }

  public static async Task RenameDDTView(this IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
  {
    var ddtView = await db.DDTView.SingleAsync(x => x.DDTViewID == viewId);
    var existingView = await db.DDTView.SingleOrDefaultAsync(x => (x.DDTHeaderID == ddtView.DDTHeaderID) && (x.Name == newName));
    // A match whose name equals the current name ignoring case, such as renaming a view to its own
    // name, does not raise.
    if ((existingView != null) && (existingView.Name.ToLowerInvariant() != ddtView.Name.ToLowerInvariant()))
    {
      throw new ArgumentException("A view with that name already exists.");
    }

    ddtView.Name = newName;
    await db.SaveChangesAsync();
  }
}
