/*
 * Reads calculation groups and items as Entity Framework extension methods on IRenveFenDbContext,
 * each running its query at once and returning materialized results. The two group queries link
 * groups to one RTL header through the RTLItem rows that reference them and use AsNoTracking, so
 * the returned entities are not tracked by the context. The three item queries filter by company
 * or template, order by group ID then Sequence, and leave tracking on.
 */
using System.Data.Entity;
using System.Linq;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        #region [ Extension Methods ]

        /// <summary>
        /// The join yields one row per matching RTLItem, so a group used by several items of the
        /// header repeats until Distinct collapses it. Sorting by Sequence happens after Distinct.
        /// A header with no items gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<RenveFen.Framework.Model.Entities.CalculationGroup> SelectCalculationGroupsRTLByHeader(
                    this IRenveFenDbContext db
                    , System.Int32 rtlHeaderID)
        {
            return
                db.CalculationGroup
                    .AsNoTracking()
                    .Join(
                        db.RTLItem.AsNoTracking(),
                        cg => cg.CalculationGroupID,
                        rtli => rtli.CalculationGroupID,
                        (cg, rtli) => new { cg, rtli }
                    )
                    .Where(h => h.rtli.RTLHeaderID == rtlHeaderID)
                    .Select(h => h.cg)
                    .Distinct()
                    .OrderBy(cg => cg.Sequence)
                    .ToList();
        }

        /// <summary>
        /// Takes the lowest-Sequence group coded "RTL_C" among those linked to the header. When
        /// none matches, it returns a new, unsaved CalculationGroup rather than null.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.CalculationGroup SelectCalculationGroupRTLCByHeader(
                    this IRenveFenDbContext db
                    , System.Int32 rtlHeaderID)
        {
            return
                db.CalculationGroup
                    .AsNoTracking()
                    .Join(
                        db.RTLItem.AsNoTracking(),
                        cg => cg.CalculationGroupID,
                        rtli => rtli.CalculationGroupID,
                        (cg, rtli) => new { cg, rtli }
                    )
                    .Where(h =>
                        h.rtli.RTLHeaderID == rtlHeaderID && h.cg.GroupCode == "RTL_C"
                    )
                    .OrderBy(h => h.cg.Sequence)
                    .Select(h => h.cg)
                    .FirstOrDefault()
                ?? new RenveFen.Framework.Model.Entities.CalculationGroup();
        }

        /// <summary>
        /// Matches the company by navigating from item to group to template.
        /// </summary>
        public static System.Collections.Generic.List<RenveFen.Framework.Model.Entities.CalculationItem> SelectCalculationItemsByCompany(this IRenveFenDbContext db, int companyID)
        {
            return
                db.CalculationItem
                    .Where(ci => ci.CalculationGroup.CalculationTemplate.CompanyID == companyID)
                    .OrderBy(ci => ci.CalculationGroupID)
                    .ThenBy(ci => ci.Sequence)
                    .ToList();
        }

        /// <summary>
        /// The item and its group must both be flagged ForTemplate, so an item in an unflagged
        /// group is left out.
        /// </summary>
        public static System.Collections.Generic.List<RenveFen.Framework.Model.Entities.CalculationItem> SelectCalculationItemsForTemplateByCompany(this IRenveFenDbContext db, int companyID)
        {
            return
                db.CalculationItem
                    .Where(ci =>
                        ci.ForTemplate
                        && ci.CalculationGroup.ForTemplate
                        && ci.CalculationGroup.CalculationTemplate.CompanyID == companyID)
                    .OrderBy(ci => ci.CalculationGroupID)
                    .ThenBy(ci => ci.Sequence)
                    .ToList();
        }

        /// <summary>
        /// Applies the same ForTemplate filters, but selects by the group's template ID instead of
        /// by company.
        /// </summary>
        public static System.Collections.Generic.List<RenveFen.Framework.Model.Entities.CalculationItem> SelectCalculationItemsByTemplate(this IRenveFenDbContext db, int calculationTemplateID)
        {
            return
                db.CalculationItem
                    .Where(ci =>
                        ci.ForTemplate
                        && ci.CalculationGroup.ForTemplate
                        && ci.CalculationGroup.CalculationTemplateID == calculationTemplateID)
                    .OrderBy(ci => ci.CalculationGroupID)
                    .ThenBy(ci => ci.Sequence)
                    .ToList();
        }
        
        #endregion
    }
}
