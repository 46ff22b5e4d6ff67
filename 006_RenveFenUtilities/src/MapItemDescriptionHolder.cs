/*
 * Holds a text description together with a 64-bit record identifier as a plain mutable data
 * object. Both properties are field accessors wrapped in the shared tracing pattern. Each getter
 * reads its field into a local and passes it to the leave trace as one unnamed return value. Each
 * setter passes the incoming value to the enter trace as the parameter "value". No validation
 * happens, so any string, including null, and any Int64 is stored as given.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public class MapItemDescriptionHolder
    {
        /// <summary>
        /// One static tracer is shared by every instance. The member names passed to it, such as
        /// "get_Description()", are plain strings and must be edited by hand if a member is renamed
        /// or its signature changes.
        /// </summary>
        private static LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(MapItemDescriptionHolder));

        private String _description;

        public String Description
        {
            get
            {
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("get_Description()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_Description()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                // Reading the field once into a local keeps the traced return value and the
                // returned value identical.
                String description = _description;
                // A null name marks the entry as the return value rather than a named parameter.
                string[] returnNames = { null };
                object[] returnValues = { description };
                if (_tracer.ShouldTrace("get_Description()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_Description()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return description;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("set_Description(String)", traceOptions, parameterNames, parameterValues))
                {
                    _tracer.TraceEnter("set_Description(String)", traceOptions, parameterNames, parameterValues);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                // The value is stored without checks, and the leave trace after it carries no
                // values.
                _description = value;
                if (_tracer.ShouldTrace("set_Description(String)", traceOptions, null, null))
                {
                    _tracer.TraceLeave("set_Description(String)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// The field is 0 until it is set, because the constructor does not assign it.
        /// </summary>
        private Int64 _mapRecordID;

        public Int64 MapRecordID
        {
            get
            {
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("get_MapRecordID()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_MapRecordID()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                // Same single-read pattern as the Description getter: the traced value and the
                // returned value come from one read.
                Int64 mapRecordID = _mapRecordID;
                string[] returnNames = { null };
                object[] returnValues = { mapRecordID };
                if (_tracer.ShouldTrace("get_MapRecordID()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_MapRecordID()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return mapRecordID;
            }
            set
            {
                string[] parameterNames = { "value" };
                object[] parameterValues = { value };
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("set_MapRecordID(Int64)", traceOptions, parameterNames, parameterValues))
                {
                    _tracer.TraceEnter("set_MapRecordID(Int64)", traceOptions, parameterNames, parameterValues);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                // Any Int64 is accepted, including 0 and negative numbers.
                _mapRecordID = value;
                if (_tracer.ShouldTrace("set_MapRecordID(Int64)", traceOptions, null, null))
                {
                    _tracer.TraceLeave("set_MapRecordID(Int64)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// The constructor assigns nothing, so a new instance has a null Description and a
        /// MapRecordID of 0. Callers must set both properties themselves.
        /// </summary>
        public MapItemDescriptionHolder()
        {
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (_tracer.ShouldTrace(".ctor()", traceOptions, null, null))
            {
                _tracer.TraceEnter(".ctor()", traceOptions, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            // ShouldTrace is asked again on exit with no values, so tracing the leave is decided
            // apart from tracing the enter.
            if (_tracer.ShouldTrace(".ctor()", traceOptions, null, null))
            {
                _tracer.TraceLeave(".ctor()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
