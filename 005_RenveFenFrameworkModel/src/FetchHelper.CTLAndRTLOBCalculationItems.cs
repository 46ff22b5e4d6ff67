/*
 * Fetches the CalculationItem rows that a CTL header or an RTLOB header references through its
 * CTLItem or RTLOBItem link rows, either across all groups or narrowed to one calculation group.
 * Each method joins the items to the link table, removes duplicates, sorts the result and
 * materialises it into a list inside a try block. It checks ShouldTrace before each TraceEnter or
 * TraceLeave call. The methods share only the static tracer and hold no other state, so they can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Extension methods on IRenveFenDbContext. Each one traces entry and exit at trace level 1
    /// through the shared adapter, and rethrows any failure after tracing it.
    /// </summary>
    public static partial class FetchHelper
    {
        #region Class Level
        /// <summary>
        /// Built once, when the class is first initialised, from the value Serilog.Log.Logger has
        /// at that moment. Every method in every part of this partial class uses this one instance.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter FetchHelperTracer = new RenveFen.Tracer.Serilog.Adapters.LoggerAdapter(Serilog.Log.Logger);
        #endregion Class Level

        #region Methods
        /// <summary>
        /// Returns every distinct CalculationItem that any CTLItem row of the header points to. The
        /// list is ordered by CalculationGroupID and then by Sequence. A header with no matching
        /// link rows gives an empty list, not null. The parameter is compared against CTLHeaderID.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsCTLByCTLHeader(this IRenveFenDbContext db, int itlHeaderID)
        {
            // The entry trace records the method name and both arguments. It is written only when
            // the tracer reports that level 1 is active.
            if (FetchHelperTracer.ShouldTrace(nameof(SelectCalculationItemsCTLByCTLHeader), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(itlHeaderID), itlHeaderID))
            {
                var logNotebook = FetchHelperTracer.TraceEnter(nameof(SelectCalculationItemsCTLByCTLHeader), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(itlHeaderID), itlHeaderID);
            }

            try
            {
                // The join yields an item once per link row that references it, so Distinct
                // collapses repeats. For example, link rows X→5, Y→5 and Z→7 under one header
                // produce items 5, 5 and 7, which become 5 and 7. Ordering is applied after
                // Distinct so the sort holds in the final query. The query runs at ToList, so
                // database errors are raised inside the try.
                var ctlItemList = (from q in db.CalculationItem
                                   join itli in db.CTLItem on q.CalculationItemID equals itli.CalculationItemID
                                   where
                                       itli.CTLHeaderID == itlHeaderID
                                       && itli.CalculationItemID != null
                                   select q).Distinct().OrderBy(q => q.CalculationGroupID).ThenBy(q => q.Sequence).ToList();

                // On success the exit trace carries the materialised list as its payload.
                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsCTLByCTLHeader), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), null, ctlItemList);
                }

                return ctlItemList;

            }
            catch (Exception exx)
            {
                // The failure is traced with the exception as payload. The bare throw then
                // rethrows it with its original stack trace, so callers still see the fault.
                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsCTLByCTLHeader), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), nameof(exx), exx);
                }
                throw;
            }
        }

        /// <summary>
        /// Works like SelectCalculationItemsCTLByCTLHeader, but also requires the link row's
        /// CalculationGroupID to equal calculationGroupID. The filter is on the CTLItem row, not on
        /// the item's own group, so the result depends on how the link rows are grouped.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsCTLByCTLHeaderAndGroup(this IRenveFenDbContext db, int itlHeaderID, int calculationGroupID)
        {
            if (FetchHelperTracer.ShouldTrace(nameof(SelectCalculationItemsCTLByCTLHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(itlHeaderID), itlHeaderID, nameof(calculationGroupID), calculationGroupID))
            {
                var logNotebook = FetchHelperTracer.TraceEnter(nameof(SelectCalculationItemsCTLByCTLHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(itlHeaderID), itlHeaderID, nameof(calculationGroupID), calculationGroupID);
            }

            try
            {
                // Because one group is selected, the result is ordered by Sequence alone. Distinct
                // again comes before the sort, so an item linked twice within the group appears
                // once.
                var ctlItemList = (from q in db.CalculationItem
                                   join itli in db.CTLItem on q.CalculationItemID equals itli.CalculationItemID
                                   where
                                       itli.CTLHeaderID == itlHeaderID
                                       && itli.CalculationGroupID == calculationGroupID
                                       && itli.CalculationItemID != null
                                   select q).Distinct().OrderBy(q => q.Sequence).ToList();

                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsCTLByCTLHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), null, ctlItemList);
                }

                return ctlItemList;

            }
            catch (Exception exx)
            {
                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsCTLByCTLHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), nameof(exx), exx);
                }
                throw;
            }
        }

        /// <summary>
        /// Works like the CTL lookup, but joins through RTLOBItem and filters on RTLOBHeaderID.
        /// Distinct items are ordered by CalculationGroupID and then by Sequence. A header with no
        /// RTLOBItem rows yields an empty list.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsRTLOBByRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
        {
            if (FetchHelperTracer.ShouldTrace(nameof(SelectCalculationItemsRTLOBByRTLOBHeader), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(rtlobHeaderID), rtlobHeaderID))
            {
                var logNotebook = FetchHelperTracer.TraceEnter(nameof(SelectCalculationItemsRTLOBByRTLOBHeader), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(rtlobHeaderID), rtlobHeaderID);
            }

            try
            {
                // For example, RTLOBItem rows for header 3 that point to items 9, 9 and 4 return
                // items 4 and 9 once each. They are sorted by their own group and then by
                // Sequence.
                var rtlobItemList = (from q in db.CalculationItem
                                   join rtli in db.RTLOBItem on q.CalculationItemID equals rtli.CalculationItemID
                                   where
                                       rtli.RTLOBHeaderID == rtlobHeaderID
                                       && rtli.CalculationItemID != null
                                   select q).Distinct().OrderBy(q => q.CalculationGroupID).ThenBy(q => q.Sequence).ToList();

                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsRTLOBByRTLOBHeader), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), null, rtlobItemList);
                }

                return rtlobItemList;
            }
            catch (Exception exx)
            {
                // The exception is traced before it leaves the method, and the bare throw keeps
                // its original stack trace.
                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsRTLOBByRTLOBHeader), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), nameof(exx), exx);
                }
                throw;
            }
        }

        /// <summary>
        /// Works like the RTLOB header lookup, but keeps only link rows whose CalculationGroupID
        /// matches. Because the group is fixed, the result is ordered by Sequence only.
        /// </summary>
        public static List<CalculationItem> SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup(this IRenveFenDbContext db, int rtlobHeaderID, int calculationGroupID)
        {
            if (FetchHelperTracer.ShouldTrace(nameof(SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(rtlobHeaderID), rtlobHeaderID, nameof(calculationGroupID), calculationGroupID))
            {
                var logNotebook = FetchHelperTracer.TraceEnter(nameof(SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), nameof(db), db, nameof(rtlobHeaderID), rtlobHeaderID, nameof(calculationGroupID), calculationGroupID);
            }

            try
            {
                // The group test reads the RTLOBItem row's CalculationGroupID, not the
                // CalculationItem's. Duplicate links within the group are removed before sorting.
                var rtlobItemList = (from q in db.CalculationItem
                                     join rtli in db.RTLOBItem on q.CalculationItemID equals rtli.CalculationItemID
                                     where
                                         rtli.RTLOBHeaderID == rtlobHeaderID
                                         && rtli.CalculationGroupID == calculationGroupID
                                         && rtli.CalculationItemID != null
                                     select q).Distinct().OrderBy(q => q.Sequence).ToList();

                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), null, rtlobItemList);
                }

                return rtlobItemList;

            }
            catch (Exception exx)
            {
                // Tracing the failure comes before the rethrow, so the exit trace is written even
                // when the query fails.
                if (FetchHelperTracer.ShouldTrace(new Tuple<string, string>("traceLevel", "1")))
                {
                    var logNotebook = FetchHelperTracer.TraceLeave(nameof(SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup), new Tuple<string, string>("traceLevel", "1"), default(long), default(long), nameof(exx), exx);
                }
                throw;
            }
        }
        #endregion Methods
    }
}
