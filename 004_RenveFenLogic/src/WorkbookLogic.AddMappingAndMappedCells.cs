/*
 * Persists new worksheet mapping rows and reads back every mapping that belongs to one
 * calculation, both through the same IRenveFenDbContext. Each public method wraps its work in the
 * same tracing frame: it asks WorkbookLogicTracer whether to trace, logs entry and starts a
 * timestamp, then logs leave with either the result or the thrown exception. Failures are traced
 * and rethrown, never swallowed. Adding a mapping goes through LogLogic.LogChange with the
 * transaction ID and the user from the lock info before the context is saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region Methods

        /// <summary>
        /// Builds a mapping for one item on one worksheet row of a calculation, saves it and
        /// returns its ID; lockInfo must not be null, since its UserID is read for the change log.
        /// </summary>
        public static Int64 AddMappingPassthrough(IRenveFenDbContext db, String calculationType, Int32 calculationID, String itemType, Int64 itemID, Int32 worksheetRow, LockInfo lockInfo)
        {
            const String methodName = "AddMappingPassthrough(IRenveFenDbContext, String, Int32, String, Int64, Int32, LockInfo)";
            String[] names = { "db", "calculationType", "calculationID", "itemType", "itemID", "worksheetRow", "lockInfo" };
            Object[] values = { db, calculationType, calculationID, itemType, itemID, worksheetRow, lockInfo };
            Tuple<String, String>[] traceParams = { Tuple.Create("traceLevel", "1") };
            // Stays 0 when entry tracing is skipped, so a later TraceLeave then gets 0 as its
            // start timestamp.
            Int64 start = 0;
            if (WorkbookLogicTracer.ShouldTrace(methodName, traceParams, names, values))
            {
                WorkbookLogicTracer.TraceEnter(methodName, traceParams, names, values);
                start = Stopwatch.GetTimestamp();
            }

            Int64 result;
            try
            {
                WorksheetMapping newMapping = db.WorksheetMapping.Create();

                // The field assignments and the Add to the set run inside the delegate handed to
                // LogChange, not here, so whether the entity reaches the context depends on
                // LogChange.
                LogLogic.LogChange<WorksheetMapping>(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, delegate (WorksheetMapping entity)
                {
                    entity.CalculationType = calculationType;
                    entity.CalculationID = calculationID;
                    entity.ItemType = itemType;
                    entity.ItemID = itemID;
                    entity.WorksheetRow = worksheetRow;
                    db.WorksheetMapping.Add(entity);
                });
                // Writes the pending insert and any other changes tracked by this context in one
                // call.
                db.SaveChanges();

                // Read after the save, so it is the ID the database assigned.
                result = newMapping.WorksheetMappingID;
            }
            catch (Exception ex)
            {
                // The exception is passed under the name "$exception" so the leave trace can
                // report it instead of a result.
                String[] exceptionNames = { "$exception" };
                Object[] exceptionValues = { ex };
                Tuple<String, String>[] exceptionTraceParams = { Tuple.Create("traceLevel", "1") };
                if (WorkbookLogicTracer.ShouldTrace(methodName, exceptionTraceParams, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave(methodName, exceptionTraceParams, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }

            // The return value is traced with a null name, unlike the named parameters on entry.
            String[] resultNames = { null };
            Object[] resultValues = { result };
            Tuple<String, String>[] resultTraceParams = { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace(methodName, resultTraceParams, resultNames, resultValues))
            {
                WorkbookLogicTracer.TraceLeave(methodName, resultTraceParams, start, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Returns every mapping row whose CalculationID equals CalcID, whatever its calculation
        /// type; an empty list when none match.
        /// </summary>
        public static List<WorksheetMapping> GetMappedCellsForRoot(IRenveFenDbContext db, Int32 CalcID)
        {
            const String methodName = "GetMappedCellsForRoot(IRenveFenDbContext, Int32)";
            String[] names = { "db", "CalcID" };
            Object[] values = { db, CalcID };
            Tuple<String, String>[] traceParams = { Tuple.Create("traceLevel", "1") };
            Int64 start = 0;
            if (WorkbookLogicTracer.ShouldTrace(methodName, traceParams, names, values))
            {
                WorkbookLogicTracer.TraceEnter(methodName, traceParams, names, values);
                start = Stopwatch.GetTimestamp();
            }

            List<WorksheetMapping> result;
            try
            {
                String sql;
                // The value is bound as the positional parameter @p0 rather than concatenated into
                // the text.
                sql = "SELECT * FROM dbo.[tbl_WorksheetMapping] WHERE [CalculationID] = (@p0)";
                // Raw SQL bypasses the set, so the rows come back as plain WorksheetMapping
                // objects materialized by column name; ToList runs the query here, inside the try.
                result = db.Database.SqlQuery<WorksheetMapping>(sql, CalcID).ToList();
            }
            catch (Exception ex)
            {
                String[] exceptionNames = { "$exception" };
                Object[] exceptionValues = { ex };
                Tuple<String, String>[] exceptionTraceParams = { Tuple.Create("traceLevel", "1") };
                if (WorkbookLogicTracer.ShouldTrace(methodName, exceptionTraceParams, exceptionNames, exceptionValues))
                {
                    WorkbookLogicTracer.TraceLeave(methodName, exceptionTraceParams, start, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            String[] resultNames = { null };
            Object[] resultValues = { result };
            Tuple<String, String>[] resultTraceParams = { Tuple.Create("traceLevel", "1") };
            if (WorkbookLogicTracer.ShouldTrace(methodName, resultTraceParams, resultNames, resultValues))
            {
                WorkbookLogicTracer.TraceLeave(methodName, resultTraceParams, start, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            // Returns the list built from the query.
            return result;
        }

        #endregion
    }
}
