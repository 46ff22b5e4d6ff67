/*
 * Holds one attachment's identity, file name, file contents as a string array, status flags and
 * target location, and resolves that location against a DevExpress workbook. GetTargetCell reads
 * LegacyData to choose between a defined-name lookup on TargetCell and a sheet-plus-cell lookup on
 * TargetWorksheet and TargetCell, so those properties must be set before it is called. Clone
 * builds a new instance through the public setters, copying every property except the target sheet
 * and cell, which come from its arguments. Every accessor and method shares one static logger and
 * wraps its body in the same trace sequence: enter, then leave with the result or the exception,
 * timed with Stopwatch timestamps.
 */
using System;
using System.Diagnostics;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    public partial class AttachmentData
    {
        /// <summary>
        /// Shared by every instance and every accessor. Each trace call names its member as
        /// get_X(), set_X(Type) or Method(ArgTypes), so entries from different members can be told
        /// apart in one log.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(AttachmentData));
        /// <summary>
        /// Backing field, read and written only through Id so each access passes through the trace
        /// wrapper. Clone copies it unchanged, so a clone carries the same Id as its source.
        /// </summary>
        private string _id;
        public string Id
        {

            // Returns the field as is. The result is null when Id was never set, since nothing
            // here assigns a default.
            get
            {
                // Accessors pass traceLevel 3, while GetTargetCell, GetTargetWorksheet and Clone
                // pass 1. The pair goes to every ShouldTrace, TraceEnter and TraceLeave call and
                // is the only per-member setting handed to the logger.
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                // Stays 0 unless the entry check allows tracing. The leave calls pass it together
                // with a fresh timestamp, so elapsed time is the difference of two
                // Stopwatch.GetTimestamp values. For example, 5000 ticks at a frequency of
                // 10,000,000 per second is 0.5 ms.
                long ______start = 0;
                // ShouldTrace gets null names and values because a getter has no arguments. The
                // timestamp is taken after TraceEnter, so the enter call's own cost is not part of
                // the measured time.
                if (log.ShouldTrace("get_Id()", traceConfig, null, null)) { log.TraceEnter("get_Id()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

                // A plain field read. The try exists so the catch below can record any exception
                // against this member before it propagates.
                string ret; try { ret = _id; }
                catch (Exception ______ex)
                {
                    // An exception is reported under the fixed name $exception, in the same
                    // parallel names/values array shape used for arguments and return values.
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("get_Id()", traceConfig, exNames, exValues)) { log.TraceLeave("get_Id()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    // A bare throw rethrows the same exception object with its stack trace intact.
                    // The trace wrapper never swallows or replaces a failure.
                    throw;
                }
                // The return value is logged under a null name, unlike arguments, which carry
                // their parameter names, and exceptions, which carry $exception.
                var retNames = new string[] { null }; var retValues = new object[] { ret };
                // Leave is traced only if ShouldTrace agrees again at exit. This check is separate
                // from the entry check and now includes the return value.
                if (log.ShouldTrace("get_Id()", traceConfig, retNames, retValues)) { log.TraceLeave("get_Id()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
                return ret;
            }
            set
            {
                // Setters log the incoming value under the name value before storing it, so a
                // trace shows what was assigned.
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                // The same enter sequence as the getter, except that the assigned value is passed
                // both to the check and to TraceEnter.
                if (log.ShouldTrace("set_Id(String)", traceConfig, argNames, argValues)) { log.TraceEnter("set_Id(String)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                // A plain field store. No validation is done, so null or any other string is
                // accepted.
                try { _id = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_Id(String)", traceConfig, exNames, exValues)) { log.TraceLeave("set_Id(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                // A successful set leaves with null names and values, since a setter has no result
                // to report.
                if (log.ShouldTrace("set_Id(String)", traceConfig, null, null)) { log.TraceLeave("set_Id(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
            }
        }
        /// <summary>
        /// Stored exactly as given. No path, extension or emptiness checks are made anywhere here.
        /// </summary>
        private string _filename;
    public string Filename
    {

        // Same trace pattern as Id, under the member name get_Filename().
        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_Filename()", traceConfig, null, null)) { log.TraceEnter("get_Filename()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            string ret; try { ret = _filename; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_Filename()", traceConfig, exNames, exValues)) { log.TraceLeave("get_Filename()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_Filename()", traceConfig, retNames, retValues)) { log.TraceLeave("get_Filename()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        // Traced under set_Filename(String), with the new name as its argument.
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                if (log.ShouldTrace("set_Filename(String)", traceConfig, argNames, argValues)) { log.TraceEnter("set_Filename(String)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _filename = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_Filename(String)", traceConfig, exNames, exValues)) { log.TraceLeave("set_Filename(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_Filename(String)", traceConfig, null, null)) { log.TraceLeave("set_Filename(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }
        /// <summary>
        /// Clone assigns this same array reference to the copy. An element changed through one
        /// instance's FileData is therefore seen through the other, and only assigning a new array
        /// separates them.
        /// </summary>
        private string[] _fileData;
    public string[] FileData
    {

        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_FileData()", traceConfig, null, null)) { log.TraceEnter("get_FileData()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            // Hands out the stored array reference itself. Callers can change its elements without
            // going through the setter or its trace.
            string[] ret; try { ret = _fileData; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_FileData()", traceConfig, exNames, exValues)) { log.TraceLeave("get_FileData()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_FileData()", traceConfig, retNames, retValues)) { log.TraceLeave("get_FileData()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                // The whole array object is passed as the traced argument value, not its
                // individual elements.
                if (log.ShouldTrace("set_FileData(String[])", traceConfig, argNames, argValues)) { log.TraceEnter("set_FileData(String[])", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _fileData = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_FileData(String[])", traceConfig, exNames, exValues)) { log.TraceLeave("set_FileData(String[])", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_FileData(String[])", traceConfig, null, null)) { log.TraceLeave("set_FileData(String[])", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// False until set. In this file it is only stored, returned, and copied by Clone.
        /// </summary>
        private bool _dataLoaded;
    public bool DataLoaded
    {
        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_DataLoaded()", traceConfig, null, null)) { log.TraceEnter("get_DataLoaded()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            bool ret; try { ret = _dataLoaded; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_DataLoaded()", traceConfig, exNames, exValues)) { log.TraceLeave("get_DataLoaded()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_DataLoaded()", traceConfig, retNames, retValues)) { log.TraceLeave("get_DataLoaded()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                // The boolean is boxed into the argument array like any other traced value.
                if (log.ShouldTrace("set_DataLoaded(Boolean)", traceConfig, argNames, argValues)) { log.TraceEnter("set_DataLoaded(Boolean)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _dataLoaded = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_DataLoaded(Boolean)", traceConfig, exNames, exValues)) { log.TraceLeave("set_DataLoaded(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_DataLoaded(Boolean)", traceConfig, null, null)) { log.TraceLeave("set_DataLoaded(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// Chooses the lookup in GetTargetCell. When true, TargetCell is treated as a workbook
        /// defined name and TargetWorksheet is ignored. When false, TargetCell is read as a cell
        /// reference on the sheet named by TargetWorksheet.
        /// </summary>
        private bool _legacyData;
    public bool LegacyData
    {

        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_LegacyData()", traceConfig, null, null)) { log.TraceEnter("get_LegacyData()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            bool ret; try { ret = _legacyData; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_LegacyData()", traceConfig, exNames, exValues)) { log.TraceLeave("get_LegacyData()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_LegacyData()", traceConfig, retNames, retValues)) { log.TraceLeave("get_LegacyData()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                // Changing this flag switches the lookup rule that GetTargetCell uses the next
                // time it is called.
                if (log.ShouldTrace("set_LegacyData(Boolean)", traceConfig, argNames, argValues)) { log.TraceEnter("set_LegacyData(Boolean)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _legacyData = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_LegacyData(Boolean)", traceConfig, exNames, exValues)) { log.TraceLeave("set_LegacyData(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_LegacyData(Boolean)", traceConfig, null, null)) { log.TraceLeave("set_LegacyData(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// Sheet name used as the key into workbook.Sheets, both by GetTargetWorksheet and by the
        /// non-legacy branch of GetTargetCell. Clone replaces it with its first argument.
        /// </summary>
        private string _targetWorksheet;
    public string TargetWorksheet
    {
        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_TargetWorksheet()", traceConfig, null, null)) { log.TraceEnter("get_TargetWorksheet()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            string ret; try { ret = _targetWorksheet; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_TargetWorksheet()", traceConfig, exNames, exValues)) { log.TraceLeave("get_TargetWorksheet()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_TargetWorksheet()", traceConfig, retNames, retValues)) { log.TraceLeave("get_TargetWorksheet()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                if (log.ShouldTrace("set_TargetWorksheet(String)", traceConfig, argNames, argValues)) { log.TraceEnter("set_TargetWorksheet(String)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _targetWorksheet = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_TargetWorksheet(String)", traceConfig, exNames, exValues)) { log.TraceLeave("set_TargetWorksheet(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_TargetWorksheet(String)", traceConfig, null, null)) { log.TraceLeave("set_TargetWorksheet(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// Holds either a defined name or a cell reference, depending on LegacyData; for example B3
        /// in the non-legacy case. Clone replaces it with its second argument.
        /// </summary>
        private string _targetCell;
    public string TargetCell
    {

        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_TargetCell()", traceConfig, null, null)) { log.TraceEnter("get_TargetCell()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            string ret; try { ret = _targetCell; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_TargetCell()", traceConfig, exNames, exValues)) { log.TraceLeave("get_TargetCell()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_TargetCell()", traceConfig, retNames, retValues)) { log.TraceLeave("get_TargetCell()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                if (log.ShouldTrace("set_TargetCell(String)", traceConfig, argNames, argValues)) { log.TraceEnter("set_TargetCell(String)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _targetCell = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_TargetCell(String)", traceConfig, exNames, exValues)) { log.TraceLeave("set_TargetCell(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_TargetCell(String)", traceConfig, null, null)) { log.TraceLeave("set_TargetCell(String)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// Copied by Clone. No method here reads it, so it has no effect on the target lookups.
        /// </summary>
        private bool _deleted;
    public bool Deleted
    {

        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_Deleted()", traceConfig, null, null)) { log.TraceEnter("get_Deleted()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            bool ret; try { ret = _deleted; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_Deleted()", traceConfig, exNames, exValues)) { log.TraceLeave("get_Deleted()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_Deleted()", traceConfig, retNames, retValues)) { log.TraceLeave("get_Deleted()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                if (log.ShouldTrace("set_Deleted(Boolean)", traceConfig, argNames, argValues)) { log.TraceEnter("set_Deleted(Boolean)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _deleted = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_Deleted(Boolean)", traceConfig, exNames, exValues)) { log.TraceLeave("set_Deleted(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_Deleted(Boolean)", traceConfig, null, null)) { log.TraceLeave("set_Deleted(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }

        /// <summary>
        /// Like Deleted, this is only stored, returned, and copied by Clone.
        /// </summary>
        private bool _saved;
    public bool Saved
    {

        get
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            long ______start = 0;
            if (log.ShouldTrace("get_Saved()", traceConfig, null, null)) { log.TraceEnter("get_Saved()", traceConfig, null, null); ______start = Stopwatch.GetTimestamp(); }

            bool ret; try { ret = _saved; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("get_Saved()", traceConfig, exNames, exValues)) { log.TraceLeave("get_Saved()", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("get_Saved()", traceConfig, retNames, retValues)) { log.TraceLeave("get_Saved()", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        set
        {
                var argNames = new[] { "value" }; var argValues = new object[] { value };
                var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
                long ______start = 0;
                if (log.ShouldTrace("set_Saved(Boolean)", traceConfig, argNames, argValues)) { log.TraceEnter("set_Saved(Boolean)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                try { _saved = value; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("set_Saved(Boolean)", traceConfig, exNames, exValues)) { log.TraceLeave("set_Saved(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                if (log.ShouldTrace("set_Saved(Boolean)", traceConfig, null, null)) { log.TraceLeave("set_Saved(Boolean)", traceConfig, ______start, Stopwatch.GetTimestamp(), null, null); }
        }
    }


        /// <summary>
        /// Gets the attachment's target cell, escpaping for legacy/target cell as a defined name or as a cell reference
        /// </summary>
        /// <returns>The target cell.</returns>
        /// <param name="workbook">A workbook to reference.</param>
        public CellRange GetTargetCell(IWorkbook workbook)
        {
            // The workbook is traced as the sole argument before the legacy check runs.
            var argNames = new[] { "workbook" }; var argValues = new object[] { workbook };
            // Level 1, shared with GetTargetWorksheet and Clone and distinct from the accessors'
            // level 3.
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long ______start = 0;
            if (log.ShouldTrace("GetTargetCell(IWorkbook)", traceConfig, argNames, argValues)) { log.TraceEnter("GetTargetCell(IWorkbook)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

            CellRange ret;
            try
            {
                // Each read of LegacyData, TargetCell and TargetWorksheet below goes through its
                // traced getter. One call to this method can therefore add several level 3 entries
                // nested inside its own level 1 entry.
                if (LegacyData)
                {
                    // Uses ==, which is an ordinal, case-sensitive string match, and takes the
                    // first matching defined name. For example, TargetCell AttachTarget matches a
                    // name AttachTarget but not attachtarget. A null workbook throws here, and the
                    // catch traces and rethrows it.
                    var definedName = workbook.DefinedNames.FirstOrDefault(x => x.Name == TargetCell);
                    if (definedName != null)
                    {
                        // The defined name's Range is returned as is. A name that covers several
                        // cells yields the whole range, not its first cell.
                        ret = definedName.Range;
                    }
                    else
                    {
                        // A missing name gives null rather than an exception, so callers must
                        // check the result in the legacy case.
                        ret = null;
                    }
                }
                else
                {
                    // The as cast yields null when the named sheet is not a Worksheet, such as a
                    // chart sheet. The next line then throws NullReferenceException, which the
                    // catch traces and rethrows.
                    var worksheet = workbook.Sheets[TargetWorksheet] as Worksheet;
                    // TargetCell is used as a cell reference string. For example, TargetWorksheet
                    // Sheet1 and TargetCell B3 give cell B3 on Sheet1.
                    ret = worksheet.Cells[TargetCell];
                }
            }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("GetTargetCell(IWorkbook)", traceConfig, exNames, exValues)) { log.TraceLeave("GetTargetCell(IWorkbook)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            // The result, which can be null from the legacy branch, is logged like any return
            // value.
            var retNames = new string[] { null }; var retValues = new object[] { ret };
            if (log.ShouldTrace("GetTargetCell(IWorkbook)", traceConfig, retNames, retValues)) { log.TraceLeave("GetTargetCell(IWorkbook)", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return ret;
        }
        /// <summary>
        /// Returns the sheet named by TargetWorksheet. Because it uses an as cast, a sheet of
        /// another kind gives null instead of an exception. Unlike GetTargetCell, it ignores
        /// LegacyData.
        /// </summary>
        public Worksheet GetTargetWorksheet(IWorkbook workbook)
        {
                var argNames = new[] { "workbook" }; var argValues = new object[] { workbook };
                var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
                long ______start = 0;
                if (log.ShouldTrace("GetTargetWorksheet(IWorkbook)", traceConfig, argNames, argValues)) { log.TraceEnter("GetTargetWorksheet(IWorkbook)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

                Worksheet ret;
                // The only lookup this method makes. Its result matches the worksheet that the
                // non-legacy branch of GetTargetCell reads cells from.
                try { ret = workbook.Sheets[TargetWorksheet] as Worksheet; }
                catch (Exception ______ex)
                {
                    var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                    if (log.ShouldTrace("GetTargetWorksheet(IWorkbook)", traceConfig, exNames, exValues)) { log.TraceLeave("GetTargetWorksheet(IWorkbook)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                    throw;
                }
                var retNames = new string[] { null }; var retValues = new object[] { ret };
                if (log.ShouldTrace("GetTargetWorksheet(IWorkbook)", traceConfig, retNames, retValues)) { log.TraceLeave("GetTargetWorksheet(IWorkbook)", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
                return ret;
        }

        /// <summary>
        /// Clones the current attachment data, providing the option to override the target worksheet and target cell properties. Legacy data is unchanged.
        /// </summary>
        /// <returns>The attachment data clone</returns>
        /// <param name="newTargetWorksheet">New target worksheet.</param>
        /// <param name="newTargetCell">New target cell.</param>
        public AttachmentData Clone(string newTargetWorksheet, string newTargetCell)
        {
            // Both override arguments are traced before the copy is built, so a log shows the new
            // target sheet and cell next to the enter entry.
            var argNames = new[] { "newTargetWorksheet", "newTargetCell" }; var argValues = new object[] { newTargetWorksheet, newTargetCell };
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long ______start = 0;
            if (log.ShouldTrace("Clone(String, String)", traceConfig, argNames, argValues)) { log.TraceEnter("Clone(String, String)", traceConfig, argNames, argValues); ______start = Stopwatch.GetTimestamp(); }

            // The object initializer runs the nine public setters in the listed order, and the
            // values come from seven traced getter reads on the source. Building one clone
            // therefore writes sixteen level 3 trace pairs inside this method's level 1 entry.
            // Null arguments are stored as null, and nothing falls back to the source's target
            // values.
            AttachmentData lclRet; try { lclRet =
            new AttachmentData
            {
                Id = Id,
                FileData = FileData,
                Filename = Filename,
                DataLoaded = DataLoaded,
                LegacyData = LegacyData,
                TargetWorksheet = newTargetWorksheet,
                TargetCell = newTargetCell,
                Deleted = Deleted,
                Saved = Saved
            }; }
            catch (Exception ______ex)
            {
                var exNames = new[] { "$exception" }; var exValues = new object[] { ______ex };
                if (log.ShouldTrace("Clone(String, String)", traceConfig, exNames, exValues)) { log.TraceLeave("Clone(String, String)", traceConfig, ______start, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            // The new instance is logged as the return value under a null name, the same as in the
            // other methods.
            var retNames = new string[] { null }; var retValues = new object[] { lclRet };
            if (log.ShouldTrace("Clone(String, String)", traceConfig, retNames, retValues)) { log.TraceLeave("Clone(String, String)", traceConfig, ______start, Stopwatch.GetTimestamp(), retNames, retValues); }
            return lclRet;

        }
    }
}
