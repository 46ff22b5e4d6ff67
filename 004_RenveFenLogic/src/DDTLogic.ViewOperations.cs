using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using System.Threading.Tasks;
using RenveFen.Data;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        /// <summary>
        /// Returns whether the DDT calculation for the tax period may be edited by a user holding
        /// any of the given roles. Single throws unless exactly one DDT header exists for the
        /// period.
        /// </summary>
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            var calcStates = db.SelectAllCalculationStates();

            var calcHeader = db.CalcHeader
                .Include(x => x.Company)
                .Single(ch => ch.TaxPeriodId == taxPeriodID && ch.CalculationTypeId == (int)RenveFen.Data.CalculationType.DDT);

            // Preparers may edit only while the calculation is New or Needs Adjustments.
            if ((roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)")) && (calcHeader.CalculationStateId == calcStates.FilterByName("New").CalculationStateID || calcHeader.CalculationStateId == calcStates.FilterByName("Needs Adjustments").CalculationStateID))
                return true;

            // Reviewers and approvers may edit only when their company allows it and the state is
            // the matching request state.
            if (roles.Contains("Reviewer") && calcHeader.Company.ReviewerCalculationEditable && calcHeader.CalculationStateId == calcStates.FilterByName("Review Requested").CalculationStateID)
                return true;

            if (roles.Contains("Approver") && calcHeader.Company.ApproverCalculationEditable && calcHeader.CalculationStateId == calcStates.FilterByName("Approval Requested").CalculationStateID)
                return true;

            // Any other role or state combination, including an empty role list, is read-only.
            return false;
            
        }

        #region Core

#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        /// <summary>
        /// Creates a duplicate DDT View from the provided ViewId.
        /// </summary>
        /// <param name="db">RenveFen Database</param>
        /// <param name="viewId">DDT View to clone.</param>
        /// <param name="newName">The name to give the new DDT View.</param>
        /// <returns>Id of new DDT View</returns>
        public static async Task<int> CloneDDTView(IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
        {
            // Loads the source view with its items, their calculation items and groups, and the
            // tax period. Single throws if the id does not exist.
            DDTView sourceView = db.DDTView.Include(x => x.CalculationGroup)
                                           .Include(x => x.DDTHeader.TaxPeriod)
                                           .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                                           .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                                           .Single(x => x.DDTViewID == viewId);
            DDTView destintationView = db.DDTView.Add(db.DDTView.Create());
            // Creator and modifier come from the tax period's user, not from the lock holder.
            destintationView.CreatedByUserID = destintationView.ModifiedByUserID = sourceView.DDTHeader.TaxPeriod.User.UserID;
            destintationView.DateCreated = destintationView.DateModified = DateTime.Now;
            destintationView.DDTHeaderID = sourceView.DDTHeaderID;
            // A clone is never the journal view, which keeps at most one journal view per region.
            destintationView.IsJournalView = false;
            destintationView.Name = newName;
            destintationView.IsEditable = sourceView.IsEditable;

            // Groups are gathered once so each group's shared items are split before its items are
            // copied.
            List<int> allUniqueGroupIds = sourceView.DDTItem.Where(x => x.DDTViewID == viewId).Select(x => x.CalculationItem.CalculationGroupID.Value).Distinct().ToList();
            foreach (var currentGroupId in allUniqueGroupIds)
            {
                DetachCalculationItemsInGroup(db, sourceView.DDTViewID, currentGroupId, lockInfo);
                foreach (var currentSourceItem in sourceView.DDTItem.Where(x => x.CalculationItem.CalculationGroupID == currentGroupId).ToList())
                {
                    DDTItem destinationItem = db.DDTItem.Add(db.DDTItem.Create());
                    destinationItem.CalculationItem = db.CalculationItem.Add(db.CalculationItem.Create());
                    destinationItem.DDTView = destintationView;
                    destinationItem.CalculationItem.CalculationGroupID = currentSourceItem.CalculationItem.CalculationGroupID.Value;
                    destinationItem.CalculationItem.DisplayText = currentSourceItem.CalculationItem.DisplayText;
                    destinationItem.CalculationItem.LinkedCalculationItemID = currentSourceItem.CalculationItem.LinkedCalculationItemID;
                    destinationItem.CalculationItem.Sequence = currentSourceItem.CalculationItem.Sequence;
                    destinationItem.CalculationItem.ForTemplate = true;

                    destinationItem.DDTHeaderID = sourceView.DDTHeaderID;
                    // Amounts start at zero, one entry per calculation column. For example, 4
                    // columns give [0, 0, 0, 0].
                    destinationItem.Amount = Enumerable.Repeat(new double(), db.CalculationColumn.Count()).ToList();
                    destinationItem.IsEditable = currentSourceItem.IsEditable;
                }
            }
            db.SaveChanges();
            return destintationView.DDTViewID;
        }
#endif

#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        public static async Task RenameDDTView(IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
        {
            // Renaming an unknown id matches nothing and saves without error.
            await db.DDTView.Where(x => x.DDTViewID == viewId).ForEachAsync(ddtView =>
            {
                ddtView.Name = newName;
                ddtView.DateModified = DateTime.Now;
            });
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.DeleteViewAndItem.cs; this one is written for another DDTView/CalculationItem (DDTView.CalculationGroup/IsEditable/IsJournalView, CalculationItem.CustomMappingItemId)
        public static async Task DeleteDDTView(IRenveFenDbContext db, int viewId, LockInfo lockInfo)
        {
            DDTView destintationView = db.DDTView.Include(x => x.CalculationGroup)
                                           .Include(x => x.DDTItem)
                                           .Single(x => x.DDTViewID == viewId);

            // Items are removed before the view so no item row is left referring to a deleted
            // view.
            db.DDTItem.RemoveRange(destintationView.DDTItem);

            db.DDTView.Remove(destintationView);
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        /// <summary>
        /// Makes the given view the only journal view within the lock holder's region.
        /// </summary>
        public static async Task ChangeDDTViewUsedForJournals(IRenveFenDbContext db, int newJournalViewId, LockInfo lockInfo)
        {
            // Other journal views in the region are cleared first. The new view is excluded so it
            // is not toggled off and back on.
            await db.DDTView.Where(x => x.DDTHeader.TaxPeriod.User.Region.UserRegionID == lockInfo.RegionID && x.IsJournalView == true && x.DDTViewID != newJournalViewId).ForEachAsync(x =>
            {
                x.IsJournalView = false;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // Single throws if the id is missing, and nothing is saved in that case, so the
            // cleared flags are not kept.
            DDTView userView = db.DDTView
                                    .Include(x => x.DDTHeader.TaxPeriod.User.Region)
                                    .Single(x => x.DDTViewID == newJournalViewId);
            userView.IsJournalView = true;
            userView.ModifiedByUserID = lockInfo.UserID;
            userView.DateModified = DateTime.Now;
            await db.SaveChangesAsync();
        }
#endif



        #endregion



        #region Client-Specific
#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        /// <summary>
        /// Assigns the group to a view. A missing group id changes nothing and still saves.
        /// </summary>
        public static async Task SetGroupViewMapping(IRenveFenDbContext db, int groupId, int viewId, LockInfo lockInfo)
        {
            await db.CalculationGroup.Where(x => x.CalculationGroupID == groupId).ForEachAsync(x =>
                {
                    x.ViewID = viewId;
                    x.DateModified = DateTime.Now;
                });
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        /// <summary>
        /// Returns the first item in the period that belongs to a group with no view, or null when
        /// every item is mapped.
        /// </summary>
        public static async Task<CalculationApprovalDto> AllMapped(IRenveFenDbContext db, int taxPeriodID)
        {
            var unmappedItem = await (from calculationItem in db.CalculationItem
                                      join calculationGroup in db.CalculationGroup
                                          on calculationItem.CalculationGroupID equals calculationGroup.CalculationGroupID
                                      join ddtItem in db.DDTItem on calculationItem.CalculationItemID equals ddtItem.CalculationItemID
                                      where calculationGroup.ViewID == null && ddtItem.DDTHeader.TaxPeriodId == taxPeriodID
                                      select new CalculationApprovalDto
                                      {
                                          CalculationGroupId = calculationGroup.CalculationGroupID,
                                          CalculationItemId = calculationItem.CalculationItemID,
                                      }).FirstOrDefaultAsync();
            return unmappedItem;
        }
#endif

#if OTHER_VERSION // built from DDTLogic.AddItemAndJournalView/DDTLogic.CloneDDTView/DDTLogic.MoveItemAndViewMapping/DDTLogic.UpdateCellValue.cs (the DDTLogic pieces)
        /// <summary>
        /// Writes the value into slot 0 of either the foreign currency or the local amount list for
        /// every DDT item that uses the calculation item.
        /// </summary>
        public static async Task UpdateCellValue(IRenveFenDbContext db, int currentItemID, decimal value, bool fc, LockInfo lockInfo)
        {
            await db.DDTItem.Where(x => x.CalculationItemID == currentItemID).ForEachAsync(x =>
            
            {
                List<double> tempAmount;
                if (fc == true)
                {
                    // The list is reassigned after the edit so the property setter runs and the
                    // change is tracked.
                    tempAmount = x.AmountFC;
                    // Throws if the stored list is empty. The decimal becomes a double, so
                    // precision beyond double range is lost.
                    tempAmount[0] = (double)value;
                    x.AmountFC = tempAmount;
                }

                else
                {
                    tempAmount = x.Amount;
                    tempAmount[0] = (double)value;
                    x.Amount = tempAmount;
                }
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is DDTLogic.UnmapAndPriorYearMapping.cs; this one is written for another DDTView/CalculationItem (DDTView.CalculationGroup/IsEditable/IsJournalView, CalculationItem.CustomMappingItemId)
        /// <summary>
        /// Carries custom mappings forward from every editable, non-journal view whose tax year is
        /// one less than the target view's year. Views from any header in that year are scanned.
        /// </summary>
        public static async Task TryMapPriorYearItems(IRenveFenDbContext db, int viewId, bool overwrite)
        {
            var priorTaxYear = db.DDTView.Include(y => y.DDTHeader.TaxPeriod)
                            .Single(y => y.DDTViewID == viewId).DDTHeader.TaxPeriod.TaxYear - 1;
            foreach (var priorView in
                db.DDTView.Where(
                    x => x.DDTHeader.TaxPeriod.TaxYear
                        == priorTaxYear
                      && x.IsEditable == true
                      && x.IsJournalView == false
                ).Include(x => x.DDTItem.Select(y => y.CalculationItem)).ToList())
            {
                foreach (var priorItem in priorView.DDTItem)
                {
                    CalculationItem tmpMappedItem = null;
                    // With overwrite, an item that already has a custom mapping can be replaced.
                    // Without it, only target items whose mapping is still null are considered.
                    switch (overwrite)
                    {
                        case true:
                            // SingleOrDefault throws if two target items share the same display
                            // text, so display text must be unique within the view.
                            tmpMappedItem = db.DDTView.Include(x => x.DDTItem.Select(y => y.CalculationItem)).Single(x => x.DDTViewID == viewId).DDTItem
                                .Where(x => x.CalculationItem.DisplayText == priorItem.CalculationItem.DisplayText)
                                .Select(x => x.CalculationItem).SingleOrDefault();
                            break;
                        default:
                            tmpMappedItem = db.DDTView.Include(x => x.DDTItem.Select(y => y.CalculationItem)).Single(x => x.DDTViewID == viewId).DDTItem
                                .Where(x => x.CalculationItem.DisplayText == priorItem.CalculationItem.DisplayText
                                    && x.CalculationItem.CustomMappingItemId == null)
                                .Select(x => x.CalculationItem).SingleOrDefault();
                            break;
                    }
                    // A mapping is copied only when the prior item had one and its mapped item
                    // sits in a group assigned to this view, so mappings pointing at other views
                    // are not carried.
                    if (tmpMappedItem != null && priorItem.CalculationItem.CustomMappingItemId != null
                        && db.CalculationItem.Single(x => x.CalculationItemID == priorItem.CalculationItem.CustomMappingItemId.Value).CalculationGroup.ViewID == viewId)
                    {
                        tmpMappedItem.CustomMappingItemId = priorItem.CalculationItem.CustomMappingItemId;
                        tmpMappedItem.ModifiedByUserID = db.DDTView.Include(x => x.CalculationGroup).Single(x => x.DDTViewID == viewId).CalculationGroup.User.UserID;
                        tmpMappedItem.DateModified = DateTime.Now;
                        // Saving per item means earlier mappings persist even if a later item
                        // throws.
                        db.SaveChanges();
                    }
                }
            }
            
        }
#endif
        #endregion
        #region Exception-Checking
        /// <summary>
        /// For each distinct calculation item in the group on this view, if more than one DDT item
        /// points at it, a new template item with the same text, link and sequence is added. The
        /// new item is stamped with the lock holder's user and the same time for created and
        /// modified.
        /// </summary>
        private static void DetachCalculationItemsInGroup(IRenveFenDbContext db, int viewId, long calculationGroupId, LockInfo lockInfo)
        {
            //select DDTItems where CalculationItem Group matches
            foreach (var currentCalculationItem in db.DDTView
                                                     .Include(x => x.DDTHeader.TaxPeriod)
                                                     .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                                                     .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                                                     .Single(x => x.DDTViewID == viewId).DDTItem
                                                     .Where(x => x.CalculationItem.CalculationGroupID == calculationGroupId).Select(x => x.CalculationItem).Distinct())
            //select all DDTItems that match the CalculationItem Id
            //Where there are more than 1, detach by creating new CalculationItem with same text (excludes self by CalculationItemId)
            {
                // The count spans every DDT item in the database, so an item shared across views
                // or headers counts each reference.
                if (db.DDTItem.Where(x => x.CalculationItemID == currentCalculationItem.CalculationItemID).Count() > 1)
                {
                    CalculationItem destintationCalculationItem = db.CalculationItem.Create();
                    destintationCalculationItem.CalculationGroupID =  currentCalculationItem.CalculationGroupID;
                    destintationCalculationItem.DisplayText = currentCalculationItem.DisplayText;
                    destintationCalculationItem.LinkedCalculationItemID = currentCalculationItem.LinkedCalculationItemID;
                    destintationCalculationItem.Sequence = currentCalculationItem.Sequence;
                    destintationCalculationItem.ForTemplate = true;
                    destintationCalculationItem.CreatedByUserID = lockInfo.UserID;
                    destintationCalculationItem.DateCreated = DateTime.Now;
                    destintationCalculationItem.ModifiedByUserID = lockInfo.UserID;
                    destintationCalculationItem.DateModified = destintationCalculationItem.DateCreated;
                    db.CalculationItem.Add(destintationCalculationItem);
                    foreach (var sharedDDTItem in db.DDTItem.Where(x => x.DDTViewID == viewId && x.CalculationItemID == currentCalculationItem.CalculationItemID).ToList())
                    {
                        sharedDDTItem.CalculationItem = destintationCalculationItem;
                    }
                }
            }
            // One save commits every item added for the group, so the caller sees them before it
            // copies the group's items.
            db.SaveChanges();
        }
        #endregion
    }
}
