using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Tracer.Serilog;
using LazyCache;
using MoreLinq;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region MCK/Clean ACTUALIZE Attachments

        /// <summary>
        /// Reads one workbook attachment by Id without tracking, so changes to the result are not
        /// saved by this context. When no row matches, a new blank entity is returned instead of
        /// null, so callers never need a null check. When more than one row matches,
        /// SingleOrDefault throws and the exception is traced and rethrown.
        /// </summary>
        public static
        Entities.WorkbookAttachments_New GetAttachment_New(
            this IRenveFenDbContext db,
            long ID
        )
        {
            // Every helper in this class passes the same single "traceLevel" attribute of "1", so
            // all of them are traced or skipped together at that level.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            // The timestamp is only set when entry tracing is on. If ShouldTrace returns false
            // here but true on leave, TraceLeave receives a start of 0 and the elapsed time it
            // gets is not meaningful.
            long startTimestamp = default;
            // The names and values arrays are matched by position, so a new parameter must be
            // added at the same index in both, here and in the TraceEnter call below.
            if (DatabaseSelectorTracer.ShouldTrace(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "ID" }, varValues: new object[] { db, ID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "ID" }, varValues: new object[] { db, ID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Entities.WorkbookAttachments_New _value;
            try
            {
                // The null-coalescing fallback is what turns "not found" into a blank entity.
                // SingleOrDefault, unlike FirstOrDefault, also guards against duplicate Ids by
                // throwing.
                _value = db.WorkbookAttachments_New.AsNoTracking().SingleOrDefault(x => x.Id == ID) ?? new Entities.WorkbookAttachments_New();
            }
            catch (Exception e)
            {
                // On failure the leave trace carries the exception under the name "$exception" in
                // place of a return value, which sets the failure record apart from a normal exit.
                if (DatabaseSelectorTracer.ShouldTrace(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the database error and not this helper.
                throw;
            }
            // A null variable name marks the traced value as the method's return value, not a
            // named parameter.
            if (DatabaseSelectorTracer.ShouldTrace(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "GetAttachment_New(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        #endregion MCK/Clean ACTUALIZE Attachments

        #region Worksheet Attachment
        /// <summary>
		/// Track the instance of WorksheetAttachment that matches with the specification defined here
		/// </summary>
		/// <param name="db">An instance of IRenveFenDbContext</param>
		/// <param name="worksheetAttachmentID">The first parameter is worksheetAttachmentID, which is an instance of long.</param>
		/// <returns>WorksheetAttachment</returns>
		public
        static
        Entities.WorksheetAttachment
        TrackWorksheetAttachment(
            this IRenveFenDbContext db,
            long worksheetAttachmentID
        )
        {
            // This method, unlike the Select methods, leaves out AsNoTracking. The returned entity
            // is tracked by the context, and changes made to it are written on the next
            // SaveChanges.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetAttachmentID" }, varValues: new object[] { db, worksheetAttachmentID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetAttachmentID" }, varValues: new object[] { db, worksheetAttachmentID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Entities.WorksheetAttachment _value;
            try
            {
                // The blank fallback instance is created with new and is not attached to the
                // context. Changes made to it are not saved unless the caller adds it to the
                // context first.
                _value = db.WorksheetAttachment.SingleOrDefault(x => x.WorksheetAttachmentID == worksheetAttachmentID) ?? new Entities.WorksheetAttachment();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetAttachment(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        /// <summary>
        /// Track the list of WorksheetAttachment instance that match with the specification defined here
        /// </summary>
        /// <param name="db">An instance of IRenveFenDbContext</param>
        /// <param name="calculationType">The first parameter is calculationType, which is an instance of string.</param>
        /// <param name="calculationID">The second parameter is calculationID, which is an instance of int.</param>
        /// <returns>List of WorksheetAttachment</returns>
        public
        static
        List<Entities.WorksheetAttachment>
        TrackWorksheetAttachmentsByCalculationTypeAndID(
            this IRenveFenDbContext db,
            string calculationType,
            int calculationID
        )
        {
            // All rows for the calculation are returned as tracked entities, so the context keeps
            // every one of them until it is disposed.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            List<Entities.WorksheetAttachment> _value;
            try
            {
                // The rows are ordered by Sequence so callers get the attachments in their stored
                // order. An empty list, never null, is returned when nothing matches.
                _value = db.WorksheetAttachment
                                                                   .Where(x => x.CalculationType == calculationType &&
                                                                               x.CalculationID == calculationID).OrderBy(x => x.Sequence).ToList();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetAttachmentsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }
        #endregion WorksheetAttachment

        #region Worksheet Mapping
        /// <summary>
		/// Select the instance of WorksheetMapping that matches with the specification defined here
		/// </summary>
		/// <param name="db">An instance of IRenveFenDbContext</param>
		/// <param name="worksheetMappingID">The first parameter is worksheetMappingID, which is an instance of long.</param>
		/// <returns>WorksheetMapping</returns>
		public
        static
        Entities.WorksheetMapping
        SelectWorksheetMapping(
            this IRenveFenDbContext db,
            long worksheetMappingID
        )
        {
            // This is the read-only counterpart of TrackWorksheetMapping, and its result is
            // detached from the context.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetMappingID" }, varValues: new object[] { db, worksheetMappingID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetMappingID" }, varValues: new object[] { db, worksheetMappingID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Entities.WorksheetMapping _value;
            try
            {
                _value = db.WorksheetMapping.AsNoTracking().SingleOrDefault(x => x.WorksheetMappingID == worksheetMappingID) ?? new Entities.WorksheetMapping();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        /// <summary>
        /// Select the instance of WorksheetMapping that matches with the specification defined here
        /// </summary>
        /// <param name="db">An instance of IRenveFenDbContext</param>
        /// <param name="calculationType">The first parameter is calculationType, which is an instance of string.</param>
        /// <param name="calculationID">The second parameter is calculationID, which is an instance of int.</param>
        /// <param name="row">The third parameter is row, which is an instance of int.</param>
        /// <returns>WorksheetMapping</returns>
        public
        static
        Entities.WorksheetMapping
        SelectWorksheetMappingByCalculationTypeIDAndRow(
            this IRenveFenDbContext db,
            string calculationType,
            int calculationID,
            int row
        )
        {
            // This looks up a mapping by the pair of calculation type and ID together with the
            // worksheet row. The three values together are expected to identify one row.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID", "row" }, varValues: new object[] { db, calculationType, calculationID, row }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID", "row" }, varValues: new object[] { db, calculationType, calculationID, row });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Entities.WorksheetMapping _value;
            try
            {
                // If two mappings share the same type, ID and row, SingleOrDefault throws rather
                // than picking one. If none match, a blank detached mapping is returned.
                _value = db.WorksheetMapping.AsNoTracking().SingleOrDefault(x => x.CalculationType == calculationType &&
                               x.CalculationID == calculationID &&
                               x.WorksheetRow == row) ?? new Entities.WorksheetMapping();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMappingByCalculationTypeIDAndRow(IRenveFenDbContext, String, Int32, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        /// <summary>
        /// Select the list of WorksheetMapping that matches with the specification defined here
        /// </summary>
        /// <param name="db">An instance of IRenveFenDbContext</param>
        /// <param name="calculationType">The first parameter is calculationType, which is an instance of string.</param>
        /// <param name="calculationID">The second parameter is calculationID, which is an instance of int.</param>
        /// <returns>List of WorksheetMapping</returns>
        public
        static
        List<Entities.WorksheetMapping>
        SelectWorksheetMappingsByCalculationTypeAndID(
            this IRenveFenDbContext db,
            string calculationType,
            int calculationID
        )
        {
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            List<Entities.WorksheetMapping> _value;
            try
            {
                // The rows are sorted by ItemType and then ItemID, so rows of the same item type
                // stay together and come out in a repeatable order. This helper and its tracked
                // twin below use the same order, so results from either can be compared by
                // position.
                _value = db.WorksheetMapping.AsNoTracking().Where(x => x.CalculationType == calculationType &&
                                                                                                             x.CalculationID == calculationID)
                                                                                                  .OrderBy(x => x.ItemType)
                                                                                                  .ThenBy(x => x.ItemID).ToList();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "SelectWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        /// <summary>
		/// Track the instance of WorksheetMapping that matches with the specification defined here
		/// </summary>
		/// <param name="db">An instance of IRenveFenDbContext</param>
		/// <param name="worksheetMappingID">The first parameter is worksheetMappingID, which is an instance of long.</param>
		/// <returns>WorksheetMapping</returns>
		public
        static
        Entities.WorksheetMapping
        TrackWorksheetMapping(
            this IRenveFenDbContext db,
            long worksheetMappingID
        )
        {
            // This is the tracked counterpart of SelectWorksheetMapping. Use it only when the
            // mapping will be changed and saved through this context.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetMappingID" }, varValues: new object[] { db, worksheetMappingID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "db", "worksheetMappingID" }, varValues: new object[] { db, worksheetMappingID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            Entities.WorksheetMapping _value;
            try
            {
                _value = db.WorksheetMapping.SingleOrDefault(x => x.WorksheetMappingID == worksheetMappingID) ?? new Entities.WorksheetMapping();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetMapping(IRenveFenDbContext, Int64)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }

        /// <summary>
        /// Track the list of WorksheetMapping instance that match with the specification defined here
        /// </summary>
        /// <param name="db">An instance of IRenveFenDbContext</param>
        /// <param name="calculationType">The first parameter is calculationType, which is an instance of string.</param>
        /// <param name="calculationID">The second parameter is calculationID, which is an instance of int.</param>
        /// <returns>List of WorksheetMapping</returns>
        public
        static
        List<Entities.WorksheetMapping>
        TrackWorksheetMappingsByCalculationTypeAndID(
            this IRenveFenDbContext db,
            string calculationType,
            int calculationID
        )
        {
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "db", "calculationType", "calculationID" }, varValues: new object[] { db, calculationType, calculationID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            List<Entities.WorksheetMapping> _value;
            try
            {
                // The query matches the read-only variant except that tracking is left on. Keep
                // the two in step if the filter or sort changes.
                _value = db.WorksheetMapping.Where(x => x.CalculationType == calculationType &&
                                                                                                            x.CalculationID == calculationID)
                                                                                                 .OrderBy(x => x.ItemType)
                                                                                                 .ThenBy(x => x.ItemID)
                                                                                                 .ToList();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "TrackWorksheetMappingsByCalculationTypeAndID(IRenveFenDbContext, String, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }
        #endregion Worksheet Mapping
        #region Integration Definition
        /// <summary>
        /// Select the list of IntegrationDefinition instance that match with the specification defined here
        /// </summary>
        /// <param name="db">An instance of IRenveFenDbContext</param>
        /// <param name="WorkbookID">The first parameter is WorkbookID, which is an instance of int.</param>
        /// <returns>List of IntegrationDefinition</returns>
        public
        static
        List<Entities.IntegrationDefinition>
        GetIntegrationDefinitionsForWorkbook(
            this IRenveFenDbContext db,
            int WorkbookID
        )
        {
            // The WorkbookID parameter is compared with the entity's WorkBookID property. The
            // results are read-only and come in no set order, and the list is empty when the
            // workbook has no definitions.
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            long startTimestamp = default;
            if (DatabaseSelectorTracer.ShouldTrace(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, varNames: new[] { "db", "WorkbookID" }, varValues: new object[] { db, WorkbookID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, varNames: new[] { "db", "WorkbookID" }, varValues: new object[] { db, WorkbookID });
                startTimestamp = Stopwatch.GetTimestamp();
            }
            List<Entities.IntegrationDefinition> _value;
            try
            {
                // No OrderBy is applied, so the row order is up to the database and may differ
                // between calls.
                _value = db.IntegrationDefinition.AsNoTracking().Where(x => x.WorkBookID == WorkbookID).ToList();
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
            if (DatabaseSelectorTracer.ShouldTrace(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, varNames: new string[] { null }, varValues: new object[] { _value }))
            {
                DatabaseSelectorTracer.TraceLeave(caller: "GetIntegrationDefinitionsForWorkbook(IRenveFenDbContext, Int32)", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new string[] { null }, varValues: new object[] { _value });
            }
            return _value;
        }
        #endregion Integration Definition


        #region Companies
        /// <summary>
        /// Unlike the synchronous helpers above, the start time here is taken before the
        /// ShouldTrace check. The traced duration is therefore valid even when only the leave trace
        /// is enabled.
        /// </summary>
        public static async Task<List<Entities.Company>> SelectAllCompanies(this IRenveFenDbContext db)
        {
            long startTimestamp = Stopwatch.GetTimestamp();
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            // The caller name here is the bare method name, without the parameter signature used
            // by the synchronous helpers.
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectAllCompanies", traceAttributes, varNames: new[] { "db" }, varValues: new object[] { db }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectAllCompanies", traceAttributes, varNames: new[] { "db" }, varValues: new object[] { db });
            }
            try
            {
                // ConfigureAwait(false) lets the rest of the method run without returning to the
                // caller's synchronization context, so the leave trace may run on a different
                // thread from the enter trace. The full Company table is loaded and tracked by the
                // context.
                List<Entities.Company> _value = await db.Company.ToListAsync().ConfigureAwait(continueOnCapturedContext: false);
                // Here the return value is traced under an empty-string name, where the
                // synchronous helpers use null.
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectAllCompanies", traceAttributes, varNames: new[] { "" }, varValues: new object[] { _value }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectAllCompanies", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "" }, varValues: new object[] { _value });
                }

                // The return sits inside the try block, so only failures of the query or of the
                // success trace reach the catch below.
                return _value;
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectAllCompanies", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectAllCompanies", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
        }

        /// <summary>
        /// The company is looked up by ID. If none is found, a blank untracked Company is returned.
        /// A company that is found stays tracked.
        /// </summary>
        public static async Task<Entities.Company> SelectCompany(this IRenveFenDbContext db, int companyID)
        {
            long startTimestamp = Stopwatch.GetTimestamp();
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompany", traceAttributes, varNames: new[] { "db", "companyID" }, varValues: new object[] { db, companyID }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectCompany", traceAttributes, varNames: new[] { "db", "companyID" }, varValues: new object[] { db, companyID });
            }
            try
            {
                // FirstOrDefaultAsync does not throw on duplicates. With no OrderBy, which
                // matching row comes back is not fixed.
                Entities.Company _value = await db.Company.FirstOrDefaultAsync(x => x.CompanyID == companyID).ConfigureAwait(continueOnCapturedContext: false) ?? new Entities.Company();
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompany", traceAttributes, varNames: new[] { "" }, varValues: new object[] { _value }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectCompany", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "" }, varValues: new object[] { _value });
                }

                return _value;
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompany", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectCompany", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
        }

#if OTHER_VERSION // the copy built is DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs (returns null for an unknown name, which its only caller CompanyLogic.CompanyExists tests)
        /// <summary>
        /// The company is looked up by its exact name, as compared by the database, so case and
        /// whitespace rules come from the column's collation.
        /// </summary>
        public static async Task<Entities.Company> SelectCompanyByCompanyName(this IRenveFenDbContext db, string companyName)
        {
            long startTimestamp = Stopwatch.GetTimestamp();
            var traceAttributes = new[] { new Tuple<string, string>(item1: "traceLevel", item2: "1") };
            if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompanyByCompanyName", traceAttributes, varNames: new[] { "db", "companyName" }, varValues: new object[] { db, companyName }))
            {
                DatabaseSelectorTracer.TraceEnter(caller: "SelectCompanyByCompanyName", traceAttributes, varNames: new[] { "db", "companyName" }, varValues: new object[] { db, companyName });
            }
            try
            {
                // If several companies share a name, one of them is returned without a set order.
                // When no company has the name, the result is a blank Company, not null.
                Entities.Company _value = await db.Company.FirstOrDefaultAsync(x => x.CompanyName == companyName).ConfigureAwait(continueOnCapturedContext: false) ?? new Entities.Company();
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompanyByCompanyName", traceAttributes, varNames: new[] { "" }, varValues: new object[] { _value }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectCompanyByCompanyName", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "" }, varValues: new object[] { _value });
                }

                return _value;
            }
            catch (Exception e)
            {
                if (DatabaseSelectorTracer.ShouldTrace(caller: "SelectCompanyByCompanyName", traceAttributes, varNames: new[] { "$exception" }, varValues: new object[] { e }))
                {
                    DatabaseSelectorTracer.TraceLeave(caller: "SelectCompanyByCompanyName", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), varNames: new[] { "$exception" }, varValues: new object[] { e });
                }
                throw;
            }
        }
#endif

        #endregion Companies
    }
}
