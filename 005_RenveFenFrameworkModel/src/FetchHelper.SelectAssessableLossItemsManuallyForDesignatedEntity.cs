using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// This method can be usefull when all Asessable items need to be included. This is not possible with the Calculation, because it starts with a Calc Header. Also not with the 18C calculation.        
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcHeaderId"></param>
        /// <returns></returns>
        public static List<CTCItem> SelectAssessableLossItemsManuallyForDesignatedEntity(this IRenveFenDbContext db, int calcHeaderId)
        {
            const string methodName = "SelectAssessableLossItemsManuallyForDesignatedEntity(IRenveFenDbContext, Int32)";

            var enterNames = new string[] { "db", "calcHeaderId" };
            var enterValues = new object[] { db, calcHeaderId };
            var enterSettings = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            // Stays zero when entry tracing is off, so a later leave trace may get a zero start
            // timestamp.
            long startTimestamp = 0;
            // Entry, leave and failure each ask FetchHelperTracer.ShouldTrace on their own, so one can be traced
            // without the others.
            if (FetchHelperTracer.ShouldTrace(methodName, enterSettings, enterNames, enterValues))
            {
                FetchHelperTracer.TraceEnter(methodName, enterSettings, enterNames, enterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<CTCItem> result;
            try
            {
                // Inner join on CalculationGroupID: an item whose group ID matches no
                // CalculationGroup row is dropped, not returned with an empty group.
                result = db.CTCItem
                        .Join(db.CalculationGroup,
                              cti => cti.CalculationGroupID,
                              cg => cg.CalculationGroupID,
                              (cti, cg) => new { cti, cg })      // 2. output the anonymous object
                        .Where(h => h.cti.CalcHeaderID == calcHeaderId && h.cg.AllowDTCMap && h.cti.CompanyIncomeCategoryID != null && h.cti.CalculationItemID == null && (h.cg.GroupCode == "CTC_L" || h.cg.GroupCode == "CTC_GroupCapexAdjustment"))      // 3. filter on the Anonymous object  (only getting the cti items, but OK for this calc)
                        .Select(h => h.cti)                    // 4. get the cti items
                        .Distinct()
                        .ToList();
            }
            catch (Exception ex)
            {
                var failNames = new string[] { "$exception" };
                var failValues = new object[] { ex };
                var failSettings = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
                if (FetchHelperTracer.ShouldTrace(methodName, failSettings, failNames, failValues))
                {
                    FetchHelperTracer.TraceLeave(methodName, failSettings, startTimestamp, Stopwatch.GetTimestamp(), failNames, failValues);
                }
                // Rethrow with "throw;" keeps the original stack trace, and no result is returned
                // after a failure.
                throw;
            }

            // The null name marks the return value in the leave trace.
            var leaveNames = new string[] { null };
            var leaveValues = new object[] { result };
            var leaveSettings = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            if (FetchHelperTracer.ShouldTrace(methodName, leaveSettings, leaveNames, leaveValues))
            {
                FetchHelperTracer.TraceLeave(methodName, leaveSettings, startTimestamp, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
            }
            return result;
        }
    }
}
