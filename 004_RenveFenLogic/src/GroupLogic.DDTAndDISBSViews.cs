using System;
using TraceAttribute = RenveFen.Tracer.Serilog.Attributes.TraceAttribute;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    /// <summary>
    /// Contains methods related to group entities
    /// </summary>
    public static partial class GroupLogic
    {
        #region Public Methods

        /// <summary>
        /// Gets the DDT view for the specific group
        /// </summary>
        /// <param name="db">The database instance to use</param>
        /// <param name="ddtHeaderId">The header id to use</param>
        /// <param name="groupId">The group id to use</param>
        /// <returns>Returns the report</returns>
        [Trace]
        public static DDTView GetDDTViewForGroup(IRenveFenDbContext db,
            int ddtHeaderId, int groupId, int taxPeriodId)
        {
            // A zero header id returns an empty view; the tax period is not checked here.
            if (ddtHeaderId == 0)
                return new DDTView();

            // SingleOrDefault throws if more than one mapping matches this group and tax period,
            // so at most one group-specific view may exist per group and period.
            var ddtViewGroupMapping = db.DDTViewGroupMapping.SingleOrDefault(x => x.GroupId == groupId && x.DDTView.DDTHeader.TaxPeriodID == taxPeriodId);
            // With no group mapping, the first view of the header is used as the default; First
            // throws when the header has no view. With a mapping, the mapped view is loaded by id
            // and the header id is not consulted.
            var ddtViewReport = ddtViewGroupMapping == null
                ? db.DDTView.Include(x => x.DDTItem)
                    .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                    .Include(x => x.DDTMapping)
                    .Where(x => x.DDTHeaderID == ddtHeaderId).First()
                : db.DDTView.Include(x => x.DDTItem)
                    .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                    .Include(x => x.DDTMapping)
                    .Single(x => x.DDTViewID == ddtViewGroupMapping.DDTViewId);

            return ddtViewReport;
        }

        /// <summary>
        /// Gets the DISBS view for the specific group
        /// </summary>
        /// <param name="db">The database instance to use</param>
        /// <param name="disbsHeaderId">The header id to use</param>
        /// <param name="groupId">The group id to use</param>
        /// <returns>Returns the report</returns>
        [Trace]
        public static DISBSView GetDISBSViewForGroup(IRenveFenDbContext db,
            int disbsHeaderId, int groupId, int taxPeriodId)
        {
            // Zero for either id returns an empty, unsaved view without touching the database.
            // Unlike the DDT method, a zero tax period also short-circuits here.
            if (disbsHeaderId == 0 || taxPeriodId == 0)
                return new DISBSView();

            // At most one mapping per group and tax period is allowed; a second match makes
            // SingleOrDefault throw.
            var disbsViewGroupMapping = db.DISBSViewGroupMapping.SingleOrDefault(x => x.GroupId == groupId && x.DISBSView.DISBSHeader.TaxPeriodID == taxPeriodId);

            // Items, their calculation groups and items, mappings and split mapping items are
            // eagerly loaded so callers get the full layout in one query.
            var disbsViewReport = disbsViewGroupMapping == null
                ? db.DISBSView.Include(x => x.DISBSItem)
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                    .Include(x => x.DISBSMapping)
                    .Include(x => x.DISBSSplitMappingItem)
                    .Where(x => x.DISBSHeaderID == disbsHeaderId).First()
                : db.DISBSView.Include(x => x.DISBSItem)
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                    .Include(x => x.DISBSMapping)
                    .Include(x => x.DISBSSplitMappingItem)
                    .Single(x => x.DISBSViewID == disbsViewGroupMapping.DISBSViewId);

            return disbsViewReport;
        }

        #endregion
    }
}
