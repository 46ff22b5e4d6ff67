using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns all the CalculationGroups belonging to a specific CTLHeaderID
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsCTLByHeader(this IRenveFenDbContext db ,int itlHeaderID)
        {
            // The join returns one row per item, so a group used by several items of the header
            // repeats; Distinct collapses these before ordering. With no tracking, the returned
            // entities are detached and edits to them are not saved through this context.
            return (from cg in db.CalculationGroup.AsNoTracking()
                    join itli in db.CTLItem.AsNoTracking() on cg.CalculationGroupID equals itli.CalculationGroupID
                    where (itli.CTLHeaderID == itlHeaderID)
                    select cg).Distinct()
                        .OrderBy(t => t.Sequence).ToList();
        }

        /// <summary>
        /// Returns the CalculationGroup for Group Code = CTL_C and CTLHeaderID = @itlHeaderID
        /// If no record is found, a new instance of CalculationGroup is returned
        /// </summary>
        public static CalculationGroup SelectCalculationGroupCTLCByCTLHeader(this IRenveFenDbContext db, int itlHeaderID)
        {
            // Several items under one header can share the CTL_C group, so the join can yield
            // duplicate rows; ordering by Sequence and taking the first picks one
            // deterministically. A fresh CalculationGroup replaces null so callers can read it
            // without a null check, but its fields hold only default values.
            return (from cg in db.CalculationGroup.AsNoTracking()
                    join itli in db.CTLItem.AsNoTracking() on cg.CalculationGroupID equals itli.CalculationGroupID
                    where (itli.CTLHeaderID == itlHeaderID) &&
                          (cg.GroupCode == "CTL_C")
                    select cg).OrderBy(t => t.Sequence).FirstOrDefault() ?? new CalculationGroup();
        }

        /// <summary>
        /// Returns all the CalculationGroups belonging to a specific RTLOBHeaderID
        /// </summary>
        public static List<CalculationGroup> SelectCalculationGroupsRTLOBByRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // Distinct removes the repeats produced by one row per RTLOB item.
            return (from cg in db.CalculationGroup.AsNoTracking()
                    join rtli in db.RTLOBItem.AsNoTracking() on cg.CalculationGroupID equals rtli.CalculationGroupID
                    where (rtli.RTLOBHeaderID == rtlobHeaderID)
                    select cg).Distinct()
                .OrderBy(t => t.Sequence).ToList();
        }

        /// <summary>
        /// Returns the CalculationGroup for Group Code = RTLOB_C and RTLOBHeaderID = @rtlobHeaderID
        /// If no record is found, a new instance of CalculationGroup is returned
        /// </summary>
        public static CalculationGroup SelectCalculationGroupRTLCByRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            // Same rule as the CTL_C lookup: the lowest Sequence wins among duplicate join rows,
            // and an empty default group replaces null.
            return (from cg in db.CalculationGroup.AsNoTracking()
                    join rtli in db.RTLOBItem.AsNoTracking() on cg.CalculationGroupID equals rtli.CalculationGroupID
                    where (rtli.RTLOBHeaderID == rtlobHeaderID) 
                     && (cg.GroupCode == "RTLOB_C")
                    select cg).OrderBy(t => t.Sequence).FirstOrDefault() ?? new CalculationGroup();
        }
    }
}
