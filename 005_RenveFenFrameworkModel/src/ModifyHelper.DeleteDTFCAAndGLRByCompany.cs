/*
 * Deletes every row that belongs to one company from several tables, and renumbers the items under
 * one GLR header. Tables that have no company column are filtered by joining to a parent that has
 * one: CalcHeader for DTFCA and FixedRebate, TaxYear for DTCOpeningBalance, and GLRHeader for
 * GLRItem. GLRHeader is filtered directly on its own CompanyID. Each delete builds its query and
 * passes it, with the set it came from, to RemoveRange. Every method wraps its work in the same
 * pattern: an entry trace, the work, and a leave trace that records the exception before it is
 * rethrown.
 */
using System;
using System.Data.Entity.Validation;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using DbFunctions = System.Data.Entity.DbFunctions;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        #region DTFCA

        /// <summary>
        /// Selects the DTFCA rows whose CalcHeader has the given company and hands them to
        /// RemoveRange. A DTFCA row with no matching CalcHeader drops out of the inner join and is
        /// left in place.
        /// </summary>
        public static void DeleteDTFCAByCompany(this IRenveFenDbContext db, int companyId)
        {
            #region Trace.
            // The signature text is the key that ModifyHelperTracer uses to decide whether to
            // trace this method. It is passed unchanged to every trace call below.
            const string strMethodName = "DeleteDTFCAByCompany(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            // startTicks stays 0 when ShouldTrace turns down the entry trace, so any later
            // TraceLeave call receives 0 as its start time.
            long startTicks = 0;
            // The timestamp is taken only after TraceEnter, so the measured time does not include
            // the cost of writing the entry trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // The Join, Where and Select build a single IQueryable against the context, so the
                // filter on CompanyId runs in the database and no rows are loaded here. A company
                // id that matches no CalcHeader produces an empty query.
                RemoveRange(db,
                    db.DTFCA
                        .Join(
                            db.CalcHeader,
                            dtfca => dtfca.CalcHeaderID,
                            tch => tch.Id,
                            (dtfca, tch) => new { dtfca, tch })
                        .Where(x => x.tch.CompanyId == companyId)
                        .Select(x => x.dtfca),
                    db.DTFCA);
            }
            catch (Exception ex)
            {
                #region Trace.
                // "$exception" is the name under which the exception object is passed to the
                // tracer, alongside the parameter names used for the entry trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the same failure after it has been traced.
                throw;
            }

            #region Trace.
            // The success trace runs only when the try block finished without an exception. It
            // passes null names and values because there is no return value to record.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        #endregion

        #region DTCOpeningBalance

        /// <summary>
        /// Opening balances have no company column, so they are matched through their TaxYear. The
        /// join compares TaxYearID on both sides and then filters on the year's CompanyID.
        /// </summary>
        public static void DeleteDTCOpeningBalancesByCompany(this IRenveFenDbContext db, int companyId)
        {
            #region Trace.
            const string strMethodName = "DeleteDTCOpeningBalancesByCompany(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // The projection keeps only the DTCOpeningBalance side of each joined pair, so
                // only opening-balance rows reach RemoveRange and the TaxYear rows are untouched.
                RemoveRange(db,
                    db.DTCOpeningBalance
                        .Join(
                            db.TaxYear,
                            c => c.TaxYearID,
                            y => y.TaxYearID,
                            (c, y) => new { c, y })
                        .Where(x => x.y.CompanyID == companyId)
                        .Select(x => x.c),
                    db.DTCOpeningBalance);
            }
            catch (Exception ex)
            {
                #region Trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                throw;
            }

            #region Trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        #endregion

        #region FixedRebate

        /// <summary>
        /// Uses the same CalcHeader-to-company path as DeleteDTFCAByCompany, but applies it to
        /// FixedRebate through its CalcHeaderID.
        /// </summary>
        public static void DeleteFixedRebatesByCompany(this IRenveFenDbContext db, int companyId)
        {
            #region Trace.
            const string strMethodName = "DeleteFixedRebatesByCompany(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // CalcHeader is keyed by Id in this join, while other tables in this file join on
                // names such as TaxYearID or GLRHeaderID.
                RemoveRange(db,
                    db.FixedRebate
                        .Join(
                            db.CalcHeader,
                            fr => fr.CalcHeaderID,
                            h => h.Id,
                            (fr, h) => new { fr, h })
                        .Where(x => x.h.CompanyId == companyId)
                        .Select(x => x.fr),
                    db.FixedRebate);
            }
            catch (Exception ex)
            {
                #region Trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                throw;
            }

            #region Trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        #endregion

        #region GLRHeader

        /// <summary>
        /// GLRHeader carries CompanyID itself, so no join is needed. DeleteGLRItemsByCompany finds
        /// items through these headers, so the items can only be matched while their header rows
        /// are still there when that query runs.
        /// </summary>
        public static void DeleteGLRHeadersByCompany(this IRenveFenDbContext db, int companyId)
        {
            #region Trace.
            const string strMethodName = "DeleteGLRHeadersByCompany(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // Here the plain Where query goes to RemoveRange; in the other methods a projected
                // join query does.
                RemoveRange(db,
                    db.GLRHeader
                        .Where(c => c.CompanyID == companyId),
                    db.GLRHeader);
            }
            catch (Exception ex)
            {
                #region Trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                throw;
            }

            #region Trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        #endregion

        #region GLRItem

        /// <summary>
        /// Renumbers the items of one GLR header to 1..n in the order returned by TrackGLRItems,
        /// then saves once. For example, three items with sequences 4, 9 and 12 become 1, 2 and 3.
        /// </summary>
        public static void SequenceGLRItems(this IRenveFenDbContext db, int glrHeaderId)
        {
            #region Trace.
            const string strMethodName = "SequenceGLRItems(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "glrHeaderId" };
            var paramValues = new object[] { db, glrHeaderId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // The numbering follows this list's order, and the loop uses only its Count and
                // indexer.
                var glrItems = db.TrackGLRItems(glrHeaderId);

                // With an empty list the loop does nothing, but SaveChanges below is still called.
                for (var j = 0; j < glrItems.Count; j++)
                {
                    var glrItem = glrItems[j];
                    // The value is j + 1 because the index starts at 0 while the sequence starts
                    // at 1, so there are no gaps and no duplicates within this header.
                    glrItem.Sequence = j + 1;
                }

                // A single SaveChanges writes all the new sequence values together after the loop,
                // rather than one save per item.
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                #region Trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                throw;
            }

            #region Trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        /// <summary>
        /// Matches GLRItem to GLRHeader on GLRHeaderID and keeps the items whose header has the
        /// given company. An item whose header row is missing is not matched.
        /// </summary>
        public static void DeleteGLRItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            #region Trace.
            const string strMethodName = "DeleteGLRItemsByCompany(IRenveFenDbContext, Int32)";
            const int traceLevel = 1;
            var paramNames = new[] { "db", "companyId" };
            var paramValues = new object[] { db, companyId };
            long startTicks = 0;
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues))
            {
                ModifyHelperTracer.TraceEnter(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            #endregion

            try
            {
                // The filter is on the header's CompanyID and not on any column of the item
                // itself. The Select then reduces each pair to the item before RemoveRange is
                // given the GLRItem set.
                RemoveRange(db,
                    db.GLRItem
                        .Join(
                            db.GLRHeader,
                            i => i.GLRHeaderID,
                            h => h.GLRHeaderID,
                            (i, h) => new { i, h })
                        .Where(x => x.h.CompanyID == companyId)
                        .Select(x => x.i),
                    db.GLRItem);
            }
            catch (Exception ex)
            {
                #region Trace.
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, exNames, exValues))
                {
                    ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                }
                #endregion
                throw;
            }

            #region Trace.
            if (ModifyHelperTracer.ShouldTrace(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, null, null))
            {
                ModifyHelperTracer.TraceLeave(strMethodName, new[] { Tuple.Create("traceLevel", $"{traceLevel}") }, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
            #endregion
        }

        #endregion
    }
}
