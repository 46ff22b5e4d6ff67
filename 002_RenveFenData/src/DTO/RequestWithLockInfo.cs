/*
 * Holds a value of any type T together with a LockInfo, and exposes each one through a property
 * whose get and set are wrapped in tracing. Each accessor and the constructor build tags and ask
 * the shared static logger whether to trace. They then record entry with a Stopwatch timestamp, do
 * the plain field read or write, and report leave with either the result or the caught exception,
 * which is rethrown. Instances share only the logger, and no call order is needed; a fresh
 * instance has Data equal to default(T) and the lockInfo field at its default value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Generic pairing with no constraint on T, so T may be a value type, a reference type or a
    /// nullable type, and nothing checks Data and LockInfo against each other.
    /// </summary>
    public class RequestWithLockInfo<T> 
    {
         /// <summary>
         /// Because the field is static inside a generic class, each closed type such as
         /// RequestWithLockInfo&lt;int&gt; and RequestWithLockInfo&lt;string&gt; gets its own
         /// logger, obtained for that closed type.
         /// </summary>
         private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RequestWithLockInfo<T>));

        /// <summary>
        /// Backing field for Data; it starts as default(T), for example 0 for int or null for a
        /// reference type, until the setter runs.
        /// </summary>
        private T data;

        /// <summary>
        /// Backing field for LockInfo, left at its default value until the setter runs.
        /// </summary>
        private LockInfo lockInfo;

        /// <summary>
        /// Reads and writes go straight to the field and the only extra work is tracing, so the
        /// value returned is exactly the one last stored.
        /// </summary>
        public T Data
        {
            get 
            {
                // This tag array is passed to the ShouldTrace and TraceEnter calls for this
                // accessor, and a new one is built before each later ShouldTrace call instead of
                // reusing it.
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                // Stays 0 unless entry tracing ran, so a leave record written without a matching
                // enter carries a start of 0.
                long startTimestamp = default(long);
                // Entry and leave are checked separately, so either one can be logged without the
                // other, depending on what ShouldTrace decides for the given names and values.
                if(logger.ShouldTrace(@"get_Data()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_Data()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                T result;
                try
                {
                    result = data;
                }
                catch (Exception ex)
                {
                    // The exception is reported under the name "$exception", so this leave record
                    // can be told apart from one that carries a normal result.
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_Data()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_Data()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    // A bare throw rethrows the same exception with its original stack trace, so
                    // callers see the failure as if no tracing wrapped the access.
                    throw;
                }
                // The result slot has a null name because it holds the returned value, not a named
                // parameter.
                string[] resultNames = new string[] { null };
                object[] resultValues = new object[] { result };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_Data()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_Data()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            // Traces the incoming value under the name "value" on entry, and reports no names or
            // values on a normal leave because a setter returns nothing.
            set
            {
                string[] parameterNames = new string[] { "value" };
                object[] parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_Data(T)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_Data(T)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // No check is made on value, so null or default(T) is stored as given.
                    data = value;
                }
                catch (Exception ex)
                {
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_Data(T)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_Data(T)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_Data(T)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_Data(T)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Same wrapper as Data with tag "4", using get_LockInfo() and set_LockInfo(LockInfo) as
        /// the trace names.
        /// </summary>
        public LockInfo LockInfo
        {
            get 
            {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"get_LockInfo()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_LockInfo()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                LockInfo result;
                try
                {
                    result = lockInfo;
                }
                catch (Exception ex)
                {
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_LockInfo()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_LockInfo()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                string[] resultNames = new string[] { null };
                object[] resultValues = new object[] { result };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_LockInfo()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_LockInfo()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set
            {
                string[] parameterNames = new string[] { "value" };
                // The LockInfo object itself is passed to the tracer on entry, without masking.
                object[] parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_LockInfo(LockInfo)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_LockInfo(LockInfo)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    lockInfo = value;
                }
                catch (Exception ex)
                {
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_LockInfo(LockInfo)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_LockInfo(LockInfo)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_LockInfo(LockInfo)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_LockInfo(LockInfo)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Sets nothing; the body only traces entry and leave, with tag level "5" instead of the
        /// "4" used by the property accessors, so ShouldTrace can treat construction apart from
        /// property access.
        /// </summary>
        public RequestWithLockInfo()
        {
            System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "5") };
            long startTimestamp = default(long);
            if(logger.ShouldTrace(@".ctor()", traceTags, null, null))
            {
                logger.TraceEnter(@".ctor()", traceTags, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "5") };
            if(logger.ShouldTrace(@".ctor()", traceTags, null, null))
            {
                logger.TraceLeave(@".ctor()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
