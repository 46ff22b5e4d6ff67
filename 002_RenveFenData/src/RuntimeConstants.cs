/*
 * Reports a fixed expected database version and whether the build is a testing build. The flag
 * method is wrapped in tracing that logs entry, then exit with the result or exception and start
 * and end timestamps, only when the logger enables tracing.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

internal static class RuntimeConstants
{
    static LoggerAdapter _log = LogManagerAdapter.GetLogger (typeof (RuntimeConstants));
    public const int EXPECTED_DATABASE_VERSION = 161;

    public static bool IsTestingBuild ()
    {
        const string methodName = "IsTestingBuild()";
        Tuple<string, string>[] noParameters = null;
        string[] noNames = null;
        object[] noValues = null;

        long startTimestamp = 0;
        if (_log.ShouldTrace (methodName, noParameters, noNames, noValues))
        {
            _log.TraceEnter (methodName, noParameters, noNames, noValues);
            // The start stays 0 when entry tracing is off, so a later TraceLeave gets 0 as its
            // start.
            startTimestamp = Stopwatch.GetTimestamp ();
        }

        bool result;
        string[] names;
        object[] values;
        try
        {
            // Always yields false here.
            result = false;
        }
        catch (Exception ex)
        {
            names = new string[] { "$exception" };
            values = new object[] { ex };
            if (_log.ShouldTrace (methodName, noParameters, names, values))
            {
                _log.TraceLeave (methodName, noParameters, startTimestamp, Stopwatch.GetTimestamp (), names, values);
            }
            // A bare throw keeps the original stack trace after logging.
            throw;
        }

        // A null name labels the return value.
        names = new string[] { null };
        values = new object[] { result };
        if (_log.ShouldTrace (methodName, noParameters, names, values))
        {
            _log.TraceLeave (methodName, noParameters, startTimestamp, Stopwatch.GetTimestamp (), names, values);
        }
        return result;
    }
}
