/*
 * Deletes a company's rows from the DISBS and DTC tables, and renumbers the split-mapping items of
 * one view, as extension methods on IRenveFenDbContext. Each method has the same tracing shell:
 * ModifyHelperTracer.ShouldTrace decides whether entry is traced and timed, the body runs inside
 * try, a failure is traced with the exception and rethrown, and a normal exit is traced with null
 * names and values. The delete bodies build a filtered query and hand it, with the matching set,
 * to RemoveRange. DISBS filters reach the company through the DISBSView and DISBSHeader
 * navigations, and DTC filters reach it by joining CalcHeader on CalcHeaderID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using System.Diagnostics;

namespace RenveFen.Framework.Model
{

    public static partial class ModifyHelper
    {

        /// <summary>
        /// Removes every DISBSItem whose view's header has the given CompanyID, going two
        /// navigation steps from the item to the company.
        /// </summary>
        public static void DeleteDISBSItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // The signature text names the method in every tracer call for this invocation, so it
            // should track the real signature.
            const string methodName = "DeleteDISBSItemsByCompany(IRenveFenDbContext, Int32)";
            // The same one-entry config is passed to each tracer call, so entry, failure and exit
            // are judged under one level.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            // Stays 0 when entry tracing is skipped. ShouldTrace is asked again at exit with other
            // arguments, so a traced leave can receive 0 as its start.
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                // Taken after TraceEnter, so the time spent writing the entry trace is not counted
                // in the span given to TraceLeave.
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The Where is only a query until RemoveRange uses it. The set is passed
                // separately so RemoveRange knows which table the matched entities belong to.
                RemoveRange(db, db.DISBSItem.Where(x => x.DISBSView.DISBSHeader.CompanyID == companyId), db.DISBSItem);
            }
            catch (Exception exception)
            {
                // The "$exception" name sets the failure trace apart from a trace of the method's
                // arguments.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace, and because control leaves here,
                // the normal-exit trace below is not written for a failed call.
                throw;
            }
            // Null names and values tell the tracer that this is a normal exit with nothing to
            // report.
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes the DISBSView rows whose header has the given CompanyID. Unlike the item,
        /// mapping and split-mapping filters, this one needs only one navigation step.
        /// </summary>
        public static void DeleteDISBSViewsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDISBSViewsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The filter goes from view to header directly, so any view without a matching
                // header is left in place.
                RemoveRange(db, db.DISBSView.Where(x => x.DISBSHeader.CompanyID == companyId), db.DISBSView);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes DISBSMapping rows tied to the company through their view's header, with the same
        /// tracing shell as the other deletes.
        /// </summary>
        public static void DeleteDISBSMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDISBSMappingsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The filter follows the same view-to-header path as the item delete, so the same
                // company picks out the mappings of the same views.
                RemoveRange(db, db.DISBSMapping.Where(x => x.DISBSView.DISBSHeader.CompanyID == companyId), db.DISBSMapping);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes DISBSSplitMapping rows of the company, found through each row's DISBSView and
        /// that view's header.
        /// </summary>
        public static void DeleteDISBSSplitMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDISBSSplitMappingsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The query and the set passed to RemoveRange must be of the same entity type,
                // here DISBSSplitMapping.
                RemoveRange(db, db.DISBSSplitMapping.Where(x => x.DISBSView.DISBSHeader.CompanyID == companyId), db.DISBSSplitMapping);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Renumbers the split-mapping items of one view into a dense run that starts at 1, keeps
        /// their current order and skips items marked with -1. Unlike the deletes, it writes the
        /// change itself through SaveChanges.
        /// </summary>
        public static void SequenceDISBSSplitMappingItems(this IRenveFenDbContext db, int disbsViewId)
        {
            const string methodName = "SequenceDISBSSplitMappingItems(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "disbsViewId" };
            object[] parameterValues = { db, disbsViewId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Items are ordered by their previous Sequence values, so the new numbers keep
                // that order. If a view has items at 3, 7 and 9,
                // they become 1, 2 and 3.
                List<DISBSSplitMappingItem> disbsSplitMappingItemList = db.DISBSSplitMappingItem.Where(x => x.DISBSViewID == disbsViewId).OrderBy(x => x.Sequence).ToList();
                // Items with Sequence -1 are dropped only from this list, not from the database,
                // so they keep -1 and take no number. For example, Sequences -1, 2 and 5 sort as
                // -1, 2, 5, then -1 is removed and 2 and 5 become 1 and 2.
                disbsSplitMappingItemList.RemoveAll(q => q.Sequence == -1);
                for (int index = 0; index < disbsSplitMappingItemList.Count; index++)
                {
                    // The list index is zero-based, so index + 1 gives numbering from 1. An empty
                    // list changes nothing.
                    disbsSplitMappingItemList[index].Sequence = index + 1;
                }
                // Writes the changed Sequence values of the loaded items back through the context
                // in one call. A failure here goes to the catch below and is rethrown.
                db.SaveChanges();
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes DISBSSplitMappingItem rows of the company through the item's DISBSView and
        /// header. Its filter does not use the DISBSViewID column, which the sequencing method
        /// above uses.
        /// </summary>
        public static void DeleteDISBSSplitMappingItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDISBSSplitMappingItemsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Matches on the company only, so the items of every view under that company's
                // headers are removed together.
                RemoveRange(db, db.DISBSSplitMappingItem.Where(x => x.DISBSView.DISBSHeader.CompanyID == companyId), db.DISBSSplitMappingItem);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes DTCItem rows whose CalcHeader belongs to the given company. The link is made by
        /// an explicit join on CalcHeaderID, not by a navigation property.
        /// </summary>
        public static void DeleteDTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDTCItemsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The join pairs each item with its CalcHeader by Id, the Where keeps pairs whose
                // header CompanyId matches, and the Select projects back to the items alone, so
                // RemoveRange receives DTCItem entities rather than the anonymous pairs. An item
                // with no matching header drops out of the inner join and is kept.
                RemoveRange(db, db.DTCItem.Join(db.CalcHeader, c => c.CalcHeaderID, h => h.Id, (c, h) => new { c = c, h = h }).Where(h => h.h.CompanyId == companyId).Select(h => h.c), db.DTCItem);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes DTCMapping rows whose CalcHeader has the given CompanyId, using the same join
        /// shape as the DTC item delete.
        /// </summary>
        public static void DeleteDTCMappingsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodName = "DeleteDTCMappingsByCompany(IRenveFenDbContext, Int32)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] parameterNames = { "db", "companyId" };
            object[] parameterValues = { db, companyId };
            long startTimestamp = 0;
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, parameterNames, parameterValues))
            {
                ModifyHelperTracer.TraceEnter(methodName, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Pairs each mapping with its header, filters on the header's CompanyId and
                // selects only the mapping side, so the query type matches the DTCMapping set
                // passed with it. Mappings whose CalcHeaderID finds no header are left in place.
                RemoveRange(db, db.DTCMapping.Join(db.CalcHeader, m => m.CalcHeaderID, h => h.Id, (m, h) => new { m = m, h = h }).Where(h => h.h.CompanyId == companyId).Select(h => h.m), db.DTCMapping);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (ModifyHelperTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                ModifyHelperTracer.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

    }

}
