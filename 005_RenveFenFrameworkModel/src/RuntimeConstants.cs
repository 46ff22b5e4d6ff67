/*
 * Holds build-wide constants: an expected database version number and a testing-build check.
 * `IsTestingBuild` reports false whenever it is called, wrapped in the same enter and leave
 * tracing pattern used elsewhere.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
internal static class RuntimeConstants
{
	/// <summary>
	/// As a `const`, this value is copied into each use at compile time, so changing it takes a
	/// rebuild of the code that reads it.
	/// </summary>
	public const int EXPECTED_DATABASE_VERSION = 161;
	
	static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RuntimeConstants));
	public static bool IsTestingBuild()
	{
	    // Unlike the other traced methods, no trace level option is passed here. A null options
	    // array goes to `ShouldTrace`, `TraceEnter` and `TraceLeave`.
	    Tuple<string, string>[] traceOptions = null;
	    string[] noNames = null;
	    object[] noValues = null;
	    long startTime = 0;
	    if (logger.ShouldTrace("IsTestingBuild()", traceOptions, noNames, noValues))
	    {
		    logger.TraceEnter("IsTestingBuild()", traceOptions, noNames, noValues);
		    startTime = Stopwatch.GetTimestamp();
	    }
	    bool result;
	    try
	    {
			// The result is fixed at false in this build, so every caller takes its non-testing
			// path.
			result = false;
	    }
	    catch (Exception exception)
	    {
		    var exceptionNames = new string[] { "$exception" };
		    var exceptionValues = new object[] { exception };
		    if (logger.ShouldTrace("IsTestingBuild()", traceOptions, exceptionNames, exceptionValues))
		    {
			    logger.TraceLeave("IsTestingBuild()", traceOptions, startTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
		    }
		    throw;
	    }
	    var resultNames = new string[] { null };
	    var resultValues = new object[] { result };
	    if (logger.ShouldTrace("IsTestingBuild()", traceOptions, resultNames, resultValues))
	    {
		    logger.TraceLeave("IsTestingBuild()", traceOptions, startTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
	    }
	    return result;
	}
	
}
