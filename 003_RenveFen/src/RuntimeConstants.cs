/*
 * Returns a fixed testing-build flag of false and wraps the check in enter and leave tracing that
 * records timing, the result or any exception.
 */
using System;
using System.Diagnostics;

internal static class RuntimeConstants
{
    public const int EXPECTED_DATABASE_VERSION = 161;

    public static bool IsTestingBuild()
    {
        // Stays 0 when entry tracing is off, so a later traced leave then receives 0 as its start
        // timestamp.
        long startTimestamp = 0L;
        if (logger.ShouldTrace("IsTestingBuild()", (Tuple<string, string>[])null, (string[])null, (object[])null))
        {
            logger.TraceEnter("IsTestingBuild()", (Tuple<string, string>[])null, (string[])null, (object[])null);
            startTimestamp = Stopwatch.GetTimestamp();
        }

        bool result;
        string[] traceNames;
        object[] traceValues;
        try
        {
            // The body only assigns false, so every call returns false.
            result = false;
        }
        catch (Exception exception)
        {
            traceNames = new string[] { "$exception" };
            traceValues = new object[] { exception };
            if (logger.ShouldTrace("IsTestingBuild()", (Tuple<string, string>[])null, traceNames, traceValues))
            {
                logger.TraceLeave("IsTestingBuild()", (Tuple<string, string>[])null, startTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
            }
            // A bare rethrow keeps the original stack trace after the exception is logged under
            // the name "$exception".
            throw;
        }

        // The null name pairs with the return value in the leave trace.
        traceNames = new string[] { null };
        traceValues = new object[] { result };
        if (logger.ShouldTrace("IsTestingBuild()", (Tuple<string, string>[])null, traceNames, traceValues))
        {
            logger.TraceLeave("IsTestingBuild()", (Tuple<string, string>[])null, startTimestamp, Stopwatch.GetTimestamp(), traceNames, traceValues);
        }
        return result;
    }

    private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RuntimeConstants));
}
