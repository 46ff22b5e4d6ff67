/*
 * Holds four values (two integer IDs and two strings) as a plain data object, and wraps every
 * property read, property write and the constructor in the same trace pattern. Each accessor
 * builds a one-entry parameter array carrying a trace level, asks the shared logger whether to
 * trace, and if so records entry and a start timestamp. It then does its single field read or
 * write, records the leave with the returned value or the caught exception, and rethrows any
 * exception. No accessor depends on another, so properties can be set in any order.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.PDFReports;

public class PDFFieldCoupling
{
    /// <summary>
    /// One logger is shared by every instance and by all accessors. It is created once per type, so
    /// each trace call below goes through the same adapter.
    /// </summary>
    private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(PDFFieldCoupling));

    /// <summary>
    /// Backing field for CalculationID; an int, so it reads as 0 until the setter runs.
    /// </summary>
    private int _CalculationID;
    public int CalculationID
    {
        get
        {
            // A new parameter array is built on every get, even when tracing is off. It holds the
            // single pair ("traceLevel", "5") that is passed to each ShouldTrace, TraceEnter and
            // TraceLeave call in this accessor.
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            // The start timestamp stays 0L unless the entry check succeeds. The leave calls ask
            // ShouldTrace again with other names and values, so a leave can still be logged with 0
            // as its start.
            long tracer_t = 0L;
            // On entry a getter has no arguments, so null is passed for both the name and the
            // value arrays. The timestamp is taken after TraceEnter, so the logging time of the
            // entry is not counted in the measured span.
            if (_logger.ShouldTrace("get_CalculationID()", tracer_p, null, null))
            {
                _logger.TraceEnter("get_CalculationID()", tracer_p, null, null);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // The field is copied once into tracer_r, so the value that is logged on leave is the
            // same value that is returned.
            int tracer_r;
            try
            {
                tracer_r = _CalculationID;
            }
            catch (System.Exception tracer_e)
            {
                // On failure the leave is logged under the reserved name "$exception" with the
                // exception as its value. The bare throw then rethrows it with its original stack
                // trace, so callers see the same exception as without tracing.
                if (_logger.ShouldTrace("get_CalculationID()", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("get_CalculationID()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            // The return value is logged with a null name, which marks it as the result rather
            // than a named argument. For an int it is boxed here on every call, whether or not the
            // trace is written.
            if (_logger.ShouldTrace("get_CalculationID()", tracer_p, new string[] { null }, new object[] { (object)tracer_r }))
                _logger.TraceLeave("get_CalculationID()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { (object)tracer_r });
            return tracer_r;
        }
        set
        {
            // The setter passes its argument to the logger as parallel name and value arrays, one
            // entry each. The int is boxed into the value array before anyone checks whether
            // tracing is on.
            string[] tracer_n = new string[] { "value" };
            object[] tracer_v = new object[] { (object)value };
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            // The setter's entry check includes the incoming value, so that value can take part in
            // the decision to trace.
            if (_logger.ShouldTrace("set_CalculationID(Int32)", tracer_p, tracer_n, tracer_v))
            {
                _logger.TraceEnter("set_CalculationID(Int32)", tracer_p, tracer_n, tracer_v);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // This plain assignment is the only effect of the setter. It does no range check,
                // so any int, including 0 or a negative number, is stored as given.
                _CalculationID = value;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("set_CalculationID(Int32)", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("set_CalculationID(Int32)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            // A setter has no result, so its leave passes null for both arrays. The entry case
            // instead carries the argument.
            if (_logger.ShouldTrace("set_CalculationID(Int32)", tracer_p, null, null))
                _logger.TraceLeave("set_CalculationID(Int32)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }
    }

    /// <summary>
    /// Backing field for ItemID, which follows the same pattern as CalculationID and defaults to 0.
    /// </summary>
    private int _ItemID;
    public int ItemID
    {
        get
        {
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("get_ItemID()", tracer_p, null, null))
            {
                _logger.TraceEnter("get_ItemID()", tracer_p, null, null);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            int tracer_r;
            try
            {
                // Single read of the backing field. The get_ItemID() name in the trace calls is
                // the label under which this read is logged.
                tracer_r = _ItemID;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("get_ItemID()", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("get_ItemID()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("get_ItemID()", tracer_p, new string[] { null }, new object[] { (object)tracer_r }))
                _logger.TraceLeave("get_ItemID()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { (object)tracer_r });
            return tracer_r;
        }
        set
        {
            string[] tracer_n = new string[] { "value" };
            object[] tracer_v = new object[] { (object)value };
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("set_ItemID(Int32)", tracer_p, tracer_n, tracer_v))
            {
                _logger.TraceEnter("set_ItemID(Int32)", tracer_p, tracer_n, tracer_v);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Stores ItemID as given; the trace calls around it do not change the value.
                _ItemID = value;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("set_ItemID(Int32)", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("set_ItemID(Int32)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("set_ItemID(Int32)", tracer_p, null, null))
                _logger.TraceLeave("set_ItemID(Int32)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }
    }

    /// <summary>
    /// Backing field for ItemType; as a string it is null until set, and the getter then logs and
    /// returns null.
    /// </summary>
    private string _ItemType;
    public string ItemType
    {
        get
        {
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("get_ItemType()", tracer_p, null, null))
            {
                _logger.TraceEnter("get_ItemType()", tracer_p, null, null);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string tracer_r;
            try
            {
                tracer_r = _ItemType;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("get_ItemType()", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("get_ItemType()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("get_ItemType()", tracer_p, new string[] { null }, new object[] { (object)tracer_r }))
                _logger.TraceLeave("get_ItemType()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { (object)tracer_r });
            return tracer_r;
        }
        set
        {
            string[] tracer_n = new string[] { "value" };
            // Putting a string into the object array stores a reference, not a copy, and the same
            // holds for null.
            object[] tracer_v = new object[] { (object)value };
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("set_ItemType(String)", tracer_p, tracer_n, tracer_v))
            {
                _logger.TraceEnter("set_ItemType(String)", tracer_p, tracer_n, tracer_v);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Stores ItemType unchanged. Empty strings and null are both accepted.
                _ItemType = value;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("set_ItemType(String)", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("set_ItemType(String)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("set_ItemType(String)", tracer_p, null, null))
                _logger.TraceLeave("set_ItemType(String)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }
    }

    /// <summary>
    /// Backing field for CoupleToField; it is null until set, just like ItemType.
    /// </summary>
    private string _CoupleToField;
    public string CoupleToField
    {
        get
        {
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("get_CoupleToField()", tracer_p, null, null))
            {
                _logger.TraceEnter("get_CoupleToField()", tracer_p, null, null);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string tracer_r;
            try
            {
                // Reads CoupleToField for the log and the return. It is the string counterpart of
                // the ItemType getter.
                tracer_r = _CoupleToField;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("get_CoupleToField()", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("get_CoupleToField()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("get_CoupleToField()", tracer_p, new string[] { null }, new object[] { (object)tracer_r }))
                _logger.TraceLeave("get_CoupleToField()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { (object)tracer_r });
            return tracer_r;
        }
        set
        {
            string[] tracer_n = new string[] { "value" };
            object[] tracer_v = new object[] { (object)value };
            var tracer_p = new System.Tuple<string, string>[1];
            tracer_p[0] = System.Tuple.Create("traceLevel", "5");
            long tracer_t = 0L;
            if (_logger.ShouldTrace("set_CoupleToField(String)", tracer_p, tracer_n, tracer_v))
            {
                _logger.TraceEnter("set_CoupleToField(String)", tracer_p, tracer_n, tracer_v);
                tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Stores CoupleToField as given. No check links it to ItemType or the IDs.
                _CoupleToField = value;
            }
            catch (System.Exception tracer_e)
            {
                if (_logger.ShouldTrace("set_CoupleToField(String)", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                    _logger.TraceLeave("set_CoupleToField(String)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
                throw;
            }

            if (_logger.ShouldTrace("set_CoupleToField(String)", tracer_p, null, null))
                _logger.TraceLeave("set_CoupleToField(String)", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }
    }

    /// <summary>
    /// The constructor does no work of its own: its try block is empty, so only the entry and leave
    /// traces run. All four fields keep their defaults, 0 for the IDs and null for the strings.
    /// </summary>
    public PDFFieldCoupling()
    {
        var tracer_p = new System.Tuple<string, string>[1];
        tracer_p[0] = System.Tuple.Create("traceLevel", "5");
        long tracer_t = 0L;
        if (_logger.ShouldTrace(".ctor()", tracer_p, null, null))
        {
            _logger.TraceEnter(".ctor()", tracer_p, null, null);
            tracer_t = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        try
        {
        }
        catch (System.Exception tracer_e)
        {
            if (_logger.ShouldTrace(".ctor()", tracer_p, new string[] { "$exception" }, new object[] { (object)tracer_e }))
                _logger.TraceLeave(".ctor()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { (object)tracer_e });
            throw;
        }

        // The constructor's leave is logged with null arrays, like a setter, because a constructor
        // returns nothing.
        if (_logger.ShouldTrace(".ctor()", tracer_p, null, null))
            _logger.TraceLeave(".ctor()", tracer_p, tracer_t, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
    }
}
