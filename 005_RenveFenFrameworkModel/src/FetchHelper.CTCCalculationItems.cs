/*
 * Three queries that each return the calculation items linked to one header through a join table,
 * with duplicates removed and the results sorted by calculation group and then by sequence. The
 * first links through CTC items by calculation header. The other two link through provisional CTC
 * items by provisional header: one reads without change tracking, and the other leaves the
 * returned entities tracked by the context. Each query runs against the database as soon as it is
 * called, because ToList materializes it.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Transactions;

using RenveFen.Utilities;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

#endregion

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Provides extension methods for efficient data fetching using LINQ queries.
    /// </summary>
    public static partial class FetchHelper
    {
        #region Public Methods ****************************************************************

        /// <summary>
        /// Selects calculation items with CTC values for a specific calculation header.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsCTCByHeader(this IRenveFenDbContext db
                                                                              , int calcHeaderID)
        {
            // The join produces one row for each matching CTC item, so an item with three CTC rows
            // under this header would appear three times without Distinct. Sorting is applied
            // after deduplication, so the order holds in the final list.
            var calcItemList = (from ci in db.CalculationItem
                                join cti in db.CTCItem
                                  on ci.CalculationItemID equals cti.CalculationItemID
                                where cti.CalcHeaderID == calcHeaderID
                                select ci).Distinct()
                                          .OrderBy(item => item.CalculationGroupID)
                                          .ThenBy(item => item.Sequence)
                                          .ToList();

            // If no CTC item matches the header, the result is an empty list, not null.
            return calcItemList;
        }

        /// <summary>
        /// Selects calculation items with provisional CTC values for a specific provisional header.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsProvCTCByHeader(this IRenveFenDbContext db
                                                                                  , int provHeaderID)
        {
            // AsNoTracking on both sources means the context does not track the returned items, so
            // changes made to them are not saved.
            var calcItemList = (from ci in db.CalculationItem.AsNoTracking()
                                join pcti in db.ProvCTCItem.AsNoTracking()
                                  on ci.CalculationItemID equals pcti.CalculationItemID
                                where pcti.ProvHeaderID == provHeaderID
                                select ci).Distinct()
                                          .OrderBy(item => item.CalculationGroupID)
                                          .ThenBy(item => item.Sequence)
                                          .ToList();

            // Apart from the join source and the lack of tracking, the result has the same
            // deduplication and group-then-sequence order as the CTC query above.
            return calcItemList;
        }
        
        /// <summary>
        /// Selects calculation items with provisional CTC values for tracking purposes.
        /// </summary>
        public static List<CalculationItem> TrackCalculationItemsProvCTCByHeader(this IRenveFenDbContext db
                                                                                  , int provHeaderID)
        {
            // This query is the same as the untracked provisional query, but the items stay
            // tracked by this context, so edits to them can be saved through the same context.
            var calcItemList = (from ci in db.CalculationItem
                                join pcti in db.ProvCTCItem
                                  on ci.CalculationItemID equals pcti.CalculationItemID
                                where pcti.ProvHeaderID == provHeaderID
                                select ci).Distinct()
                                          .OrderBy(item => item.CalculationGroupID)
                                          .ThenBy(item => item.Sequence)
                                          .ToList();

            // An empty list is returned when no provisional CTC item references the header.
            return calcItemList;
        }

        #endregion
    }
}
