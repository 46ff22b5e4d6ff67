/*
 * Holds one record that links a user id to an authentication provider and a key string, plus its
 * own integer Id. Every property read and write is wrapped in the same entry and leave tracing.
 * Each accessor asks the static logger whether to trace, logs entry with a Stopwatch timestamp,
 * does the plain field access, then logs leave with the result or the caught exception before
 * rethrowing it. AuthenticationKey differs from the rest: its getter and setter give the tracer
 * "***" in place of a non-null key and null for a null key, so the key text is not among the
 * values these calls pass to the logger.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Plain data holder whose setters do no validation, so Id and UserId may be zero or negative
    /// and AuthenticationKey may be null or empty.
    /// </summary>
    public class UserExternalAuthentication 
    {
         /// <summary>
         /// Static, so every instance writes through the one logger obtained for this type.
         /// </summary>
         private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(UserExternalAuthentication));

        /// <summary>
        /// Backing field for Id; it is 0 until set.
        /// </summary>
        private int id;

        /// <summary>
        /// Backing field for UserId; nothing in this type checks it against any other record.
        /// </summary>
        private int userId;

        /// <summary>
        /// Backing field for AuthenticationProvider; it starts at the enum's zero value, whether or
        /// not that value is a named member.
        /// </summary>
        private AuthenticationProviders authenticationProvider;

        /// <summary>
        /// Backing field for AuthenticationKey, null until set; the raw string is kept here
        /// unmasked, and only trace output is masked.
        /// </summary>
        private string authenticationKey;

        /// <summary>
        /// Read and write of the integer Id, traced under the names get_Id() and set_Id(Int32) with
        /// tag "4".
        /// </summary>
        public int Id
        {
            get 
            {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                // When this returns false, no entry record is written and startTimestamp stays 0.
                if(logger.ShouldTrace(@"get_Id()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_Id()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                int result;
                try
                {
                    result = id;
                }
                catch (Exception ex)
                {
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_Id()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_Id()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                string[] resultNames = new string[] { null };
                // Putting the int into an object array boxes it, so an Id of 42 reaches the tracer
                // as a boxed 42; the arrays are allocated before ShouldTrace is asked, so this
                // happens on every read.
                object[] resultValues = new object[] { result };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_Id()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_Id()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            // Entry traces the new value, for example 42, under the name "value"; a normal leave
            // passes null names and values because nothing is returned.
            set
            {
                string[] parameterNames = new string[] { "value" };
                object[] parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_Id(Int32)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_Id(Int32)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    id = value;
                }
                catch (Exception ex)
                {
                    // On failure the parameter arrays are replaced by the exception, so the leave
                    // record carries "$exception" instead of the value that was being set.
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_Id(Int32)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_Id(Int32)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_Id(Int32)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_Id(Int32)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Same traced wrapper as Id, keyed by get_UserId() and set_UserId(Int32).
        /// </summary>
        public int UserId
        {
            get 
            {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"get_UserId()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_UserId()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                int result;
                try
                {
                    result = userId;
                }
                catch (Exception ex)
                {
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_UserId()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_UserId()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                string[] resultNames = new string[] { null };
                // The current UserId is boxed and passed to the tracer as the unnamed result.
                object[] resultValues = new object[] { result };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_UserId()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_UserId()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set
            {
                string[] parameterNames = new string[] { "value" };
                object[] parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_UserId(Int32)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_UserId(Int32)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Plain assignment; the previous value is overwritten without being traced.
                    userId = value;
                }
                catch (Exception ex)
                {
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_UserId(Int32)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_UserId(Int32)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_UserId(Int32)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_UserId(Int32)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Traced wrapper around the provider enum, keyed by get_AuthenticationProvider() and
        /// set_AuthenticationProvider(AuthenticationProviders).
        /// </summary>
        public AuthenticationProviders AuthenticationProvider
        {
            get 
            {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"get_AuthenticationProvider()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_AuthenticationProvider()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                AuthenticationProviders result;
                try
                {
                    result = authenticationProvider;
                }
                catch (Exception ex)
                {
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_AuthenticationProvider()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_AuthenticationProvider()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                string[] resultNames = new string[] { null };
                // The enum value is boxed as it is, so the tracer receives the actual provider,
                // unlike the masked key below.
                object[] resultValues = new object[] { result };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_AuthenticationProvider()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_AuthenticationProvider()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return result;
            }
            set
            {
                string[] parameterNames = new string[] { "value" };
                object[] parameterValues = new object[] { value };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Any value of the enum's underlying type is accepted, including one with no
                    // named member, because C# does not range-check enum assignment.
                    authenticationProvider = value;
                }
                catch (Exception ex)
                {
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_AuthenticationProvider(AuthenticationProviders)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Same wrapper shape as the other properties, but both accessors replace the key with a
        /// mask before passing it to the tracer.
        /// </summary>
        public string AuthenticationKey
        {
            get 
            {
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"get_AuthenticationKey()", traceTags, null, null))
                {
                    logger.TraceEnter(@"get_AuthenticationKey()", traceTags, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                string result;
                try
                {
                    // The real key is read here and returned unchanged below; only the copy sent
                    // to the tracer is masked.
                    result = authenticationKey;
                }
                catch (Exception ex)
                {
                    string[] exceptionNames = new string[] { "$exception" };
                    object[] exceptionValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"get_AuthenticationKey()", traceTags, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave(@"get_AuthenticationKey()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                string[] resultNames = new string[] { null };
                // A non-null key, even an empty string, becomes "***", while a null key stays
                // null, so a trace shows whether a key was present but not its text or length.
                object[] resultValues = new object[] { result == null ? null : "***" };
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"get_AuthenticationKey()", traceTags, resultNames, resultValues))
                {
                    logger.TraceLeave(@"get_AuthenticationKey()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                // Returns the unmasked value, since masking affects only what goes to the tracer.
                return result;
            }
            set
            {
                string[] parameterNames = new string[] { "value" };
                // The same mask applies on entry, so setting "abc" is traced as "***" and setting
                // null is traced as null.
                object[] parameterValues = new object[] { value == null ? null : "***" };
                System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                long startTimestamp = default(long);
                if(logger.ShouldTrace(@"set_AuthenticationKey(String)", traceTags, parameterNames, parameterValues))
                {
                    logger.TraceEnter(@"set_AuthenticationKey(String)", traceTags, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    // Stores the caller's string unmasked; the masked array built above is used
                    // only for tracing.
                    authenticationKey = value;
                }
                catch (Exception ex)
                {
                    // The failure path reports the exception object instead of the key, whether
                    // masked or not.
                    parameterNames = new string[] { "$exception" };
                    parameterValues = new object[] { ex };
                    traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                    if(logger.ShouldTrace(@"set_AuthenticationKey(String)", traceTags, parameterNames, parameterValues))
                    {
                        logger.TraceLeave(@"set_AuthenticationKey(String)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }
                    throw;
                }
                // A normal leave for a setter reports no names or values, so the key is not passed
                // to the tracer again here.
                traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "4") };
                if(logger.ShouldTrace(@"set_AuthenticationKey(String)", traceTags, null, null))
                {
                    logger.TraceLeave(@"set_AuthenticationKey(String)", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Leaves every field at its default, with Id and UserId at 0, the provider at its zero
        /// value and the key null; the body only runs tracing.
        /// </summary>
        public UserExternalAuthentication()
        {
            // The constructor uses tag "5", which differs from the "4" used by every property
            // accessor.
            System.Tuple<string, string>[] traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "5") };
            long startTimestamp = default(long);
            if(logger.ShouldTrace(@".ctor()", traceTags, null, null))
            {
                logger.TraceEnter(@".ctor()", traceTags, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // The tags are rebuilt for the leave check, matching the per-call arrays used
            // throughout the type.
            traceTags = new System.Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "5") };
            if(logger.ShouldTrace(@".ctor()", traceTags, null, null))
            {
                logger.TraceLeave(@".ctor()", traceTags, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
