using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using MoreLinq;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Returns the DISBS_E template items, minus the "Section 6quat rebate" line, that are
        /// matched by a DISBS_E calculation item in the given view.
        /// </summary>
        public static List<TemplateItem> GetRegenerateMissingDISBSETemplateItemsInCalc(this IRenveFenDbContext db,
            int disbsViewId)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                var disbsEItems = db.SelectDISBSETemplateItems();
                // Throws if more than one item has this display text. Yields null if none has it,
                // and then Except removes nothing.
                var sect6QuatRebateItem =
                    disbsEItems.SingleOrDefault(x => x.DisplayText == "Section 6quat rebate");

                // Except is a set operation, so it also collapses duplicate items while keeping
                // first-seen order.
                disbsEItems = disbsEItems.Except(new[] { sect6QuatRebateItem }).ToList().AsReadOnly();

                // Works on a separate copy so that removing items does not change the sequence
                // being enumerated in the loop below. Remove drops only the first equal
                // occurrence.
                var regenerableDISBSItems = new List<TemplateItem>(disbsEItems.ToArray());

                // Read-only query: calculation items linked through DISBSItem to the DISBS_E
                // calculation group and to this view only.
                var disbsCalculationItemsInCalc = db.DISBSItem.AsNoTracking()
                    .Join(db.CalculationItem,
                        x => x.CalculationItemID,
                        x => x.CalculationItemID,
                        (d, c) => new {disbsItem = d, calculationItem = c})
                    .Join(db.CalculationGroup,
                        x => x.disbsItem.CalculationGroupID,
                        x => x.CalculationGroupID,
                        (res, c) => new {res.disbsItem, res.calculationItem, calculationGroup = c})
                    .Where(x => x.calculationGroup.GroupCode == "DISBS_E" && x.disbsItem.DISBSViewID == disbsViewId)
                    .Select(x => x.calculationItem)
                    .OrderByDescending(x => x.CalculationItemID)
                    .ToList();

                // Keeps only template items that already have a calculation item in this view: an
                // item is removed when no calculation item's ExtraValues equals its
                // InitExclusionCode. If the view has no DISBS_E calculation items, All() is true
                // for every item, so every item is removed and the result is empty.
                foreach (var missingItem in disbsEItems.Where(x =>
                             disbsCalculationItemsInCalc.All(y => y.ExtraValues != x.InitExclusionCode)).ToList())
                {
                    regenerableDISBSItems.Remove(missingItem);
                }

                return DatabaseSelectorTracer.traceLeave(maxTraceLevel:1)(regenerableDISBSItems);
            }
        }
        /// <summary>
        /// Returns all of the available DISBS_E template items.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static IReadOnlyList<TemplateItem> SelectDISBSETemplateItems(this IRenveFenDbContext db)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // Retrieve DISBS_E Template Group instance.
                var disbsEGroup = db.TemplateGroup.AsNoTracking().SingleOrDefault(x => x.GroupCode == "DISBS_E");

                // A missing DISBS_E group is a fatal setup error rather than an empty result.
                // SingleOrDefault also throws if the code is duplicated.
                if (disbsEGroup == null)
                {
                    throw new System.Exception($"DISBS_E template group missing!");
                }

                return DatabaseSelectorTracer.traceLeave(
                    maxTraceLevel: 1)(
                    (IReadOnlyList<TemplateItem>)db.TemplateItem.AsNoTracking()
                    .Where(x => x.TemplateGroupID == disbsEGroup.TemplateGroupID)
                    .OrderBy(x => x.Sequence)
                    .ToList()
                    .AsReadOnly()
                );
            }
        }

        /// <summary>
        /// Retrieves the single TemplateItem with the supplied ID.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="templateItemID"></param>
        /// <returns></returns>
        public static TemplateItem TrackTemplateItem(this IRenveFenDbContext db, int templateItemID)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // DbSet.SqlQuery returns entities that the context tracks. When no row matches,
                // this returns a new, empty TemplateItem instead of null, so callers cannot use a
                // null check to detect "not found".
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (TemplateItem)(
                            db.TemplateItem.SqlQuery(TEMPLATEITEM_SELECT, templateItemID).SingleOrDefault()
                            ?? new TemplateItem()
                        )
                    );
            }
        }

        public static List<TemplateItem> TrackTemplateItemsByGroup(this IRenveFenDbContext db, int templateGroupID)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // These entities are tracked by the context, unlike the AsNoTracking reads above.
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (List<TemplateItem>)db.TemplateItem
                            .SqlQuery(
                                TEMPLATEITEMS_SELECT_BY_TEMPLATEGROUP,
                                templateGroupID
                            )
                            .ToList()
                    );
            }
        }

        public static List<CompanyUserGroup> SelectAllCompanyUserGroups(this IRenveFenDbContext db)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // Database.SqlQuery<T> materialises plain objects that the context does not track.
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (List<CompanyUserGroup>)db.Database.SqlQuery<CompanyUserGroup>(
                            COMPANYUSERGROUPS_SELECT_ALL
                        ).ToList()
                    );
            }
        }

        /// <summary>
        /// Selects the list of CompanyUserGroup instances for the supplied UserGroup ID.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="userGroupID"></param>
        /// <returns></returns>
        public static List<CompanyUserGroup> SelectCompanyUserGroupsByUserGroup(this IRenveFenDbContext db, int userGroupID)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (List<CompanyUserGroup>)db.Database.SqlQuery<CompanyUserGroup>(
                            COMPANYUSERGROUPS_SELECT_BY_USERGROUP, userGroupID
                        ).ToList()
                    );
            }
        }

        /// <summary>
        /// Selects the single CompanyUserGroup instnace with the supplied CompanyUserGroup ID.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyUserGroupID"></param>
        /// <returns></returns>
        public static CompanyUserGroup TrackCompanyUserGroup(this IRenveFenDbContext db, int companyUserGroupID)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // Returns a tracked entity, or a new empty CompanyUserGroup when the ID is not
                // found, never null.
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (CompanyUserGroup)(
                            db.CompanyUserGroup.SqlQuery(COMPANYUSERGROUP_SELECT, companyUserGroupID).SingleOrDefault()
                            ?? new CompanyUserGroup()
                        )
                    );
            }
        }

#if OTHER_VERSION // other version of SelectLock (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncERHeaderAndLockSelects.cs
        /// <summary>
        /// Retrieves the Lock instance with the supplied SQL record ID.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="lockID"></param>
        /// <returns></returns>
        public static async Task<Lock> SelectLock(this IRenveFenDbContext db, Guid lockID)
        {
            using (DatabaseSelectorTracer.traceEnter())
            {
                // Unlike the Track methods, this returns null when no lock has the ID. It throws
                // if more than one does.
                return DatabaseSelectorTracer.traceLeave(
                        maxTraceLevel: 1)(
                        (Lock)await db.Locks.SingleOrDefaultAsync(x => x.LockID == lockID)
                    );
            }
        }
#endif
    }
}
