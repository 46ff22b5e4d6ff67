using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        #region SelectCalculationGroupsProvCTCByHeader / TrackCalculationGroupsProvCTCByHeader
        /// <summary>
        /// Gets list of <see cref="CalculationGroup"/> retrieved from the database,
        /// untracked by Entity Framework change tracking, for those which have a parent
        /// ProvCTCItem.ProvHeaderID equal to the given value.
        /// <para/>Excludes any other CalculationGroups.
        /// </summary>
        /// <param name="db">The <see cref="IRenveFenDbContext"/> to execute the query in.</param>
        /// <param name="provHeaderID">The <see cref="ProvHeader.ProvHeaderID"/> whose
        /// provision CTC items CalculationGroups we are looking for.</param>
        public static List<CalculationGroup> SelectCalculationGroupsProvCTCByHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Several ProvCTCItem rows can share a calculation group, so the join yields one row
            // per item; Distinct folds these back to one row per group. Ordering is applied after
            // Distinct so the returned list follows Sequence. Returns an empty list when the
            // header has no CTC items.
            return
                (from cg in db.CalculationGroup
                    join pcti in db.ProvCTCItem on cg.CalculationGroupID equals pcti.CalculationGroupID
                    where pcti.ProvHeaderID == provHeaderID
                    select cg
                ).AsNoTracking()
                .Distinct()
                .OrderBy(x => x.Sequence)
                .ToList();
        }

        /// <summary>
        /// Gets list of <see cref="CalculationGroup"/> retrieved from the database,
        /// tracked by Entity Framework change tracking, and with an ordering based on the
        /// <see cref="CalculationGroup.Sequence"/> for those children retrieved by its
        /// CalculationGroup.CalculationGroupID equal to one of the retrieved ProvCTCItem.CalculationGroupID values,
        /// for those which have a parent ProvCTCItem.ProvHeaderID equal to the given value.
        /// <para/>Excludes any other CalculationGroups.
        /// </summary>
        /// <param name="db">The <see cref="IRenveFenDbContext"/> to execute the query in.</param>
        /// <param name="provHeaderID">The <see cref="ProvHeader.ProvHeaderID"/> whose
        /// provision CTC items CalculationGroups we are looking for.</param>
        public static List<CalculationGroup> TrackCalculationGroupsProvCTCByHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // These entities are attached to the context, so edits become part of the next
            // SaveChanges on this db. Distinct removes the repeats produced when several CTC items
            // point at the same group; a header with no CTC items gives an empty list.
            return
                (from cg in db.CalculationGroup
                    join pcti in db.ProvCTCItem on cg.CalculationGroupID equals pcti.CalculationGroupID
                    where pcti.ProvHeaderID == provHeaderID
                    select cg
                ).Distinct()
                .OrderBy(x => x.Sequence)
                .ToList();
        }
        #endregion SelectCalculationGroupsProvCTCByHeader / TrackCalculationGroupsProvCTCByHeader

        #region SelectCalculationGroupsProvRTCByProvHeader / TrackCalculationGroupsProvRTCByProvHeader
        /// <summary>
        /// Gets list of <see cref="CalculationGroup"/> retrieved from the database,
        /// untracked by Entity Framework change tracking, for those which have a parent
        /// ProvRTCItem.ProvHeaderID equal to the given value.
        /// <para/>Excludes any other CalculationGroups.
        /// </summary>
        /// <param name="db">The <see cref="IRenveFenDbContext"/> to execute the query in.</param>
        /// <param name="provHeaderID">The <see cref="ProvHeader.ProvHeaderID"/> whose
        /// provision RTC items CalculationGroups we are looking for.</param>
        public static List<CalculationGroup> SelectCalculationGroupsProvRTCByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Same shape as the CTC query, but joined through ProvRTCItem. With AsNoTracking,
            // changes made to the returned groups are not picked up by this context. Distinct
            // precedes OrderBy so the final list stays in Sequence order, one entry per group.
            return
                (from cg in db.CalculationGroup
                    join prtci in db.ProvRTCItem on cg.CalculationGroupID equals prtci.CalculationGroupID
                    where prtci.ProvHeaderID == provHeaderID
                    select cg
                ).AsNoTracking()
                .Distinct()
                .OrderBy(x => x.Sequence)
                .ToList();
        }

        /// <summary>
        /// Gets list of <see cref="CalculationGroup"/> retrieved from the database,
        /// tracked by Entity Framework change tracking, and with an ordering based on the
        /// <see cref="CalculationGroup.Sequence"/> for those children retrieved by its
        /// CalculationGroup.CalculationGroupID equal to one of the retrieved ProvRTCItem.CalculationGroupID values,
        /// for those which have a parent ProvRTCItem.ProvHeaderID equal to the given value.
        /// <para/>Excludes any other CalculationGroups.
        /// </summary>
        /// <param name="db">The <see cref="IRenveFenDbContext"/> to execute the query in.</param>
        /// <param name="provHeaderID">The <see cref="ProvHeader.ProvHeaderID"/> whose
        /// provision RTC items CalculationGroups we are looking for.</param>
        public static List<CalculationGroup> TrackCalculationGroupsProvRTCByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Tracked counterpart of the RTC read, for callers that edit and then save through the
            // same context. The join repeats a group once per RTC item that uses it, and Distinct
            // keeps it once.
            return
                (from cg in db.CalculationGroup
                    join prtci in db.ProvRTCItem on cg.CalculationGroupID equals prtci.CalculationGroupID
                    where prtci.ProvHeaderID == provHeaderID
                    select cg
                ).Distinct()
                .OrderBy(x => x.Sequence)
                .ToList();
        }
        #endregion SelectCalculationGroupsProvRTCByProvHeader / TrackCalculationGroupsProvRTCByProvHeader
    }
}
