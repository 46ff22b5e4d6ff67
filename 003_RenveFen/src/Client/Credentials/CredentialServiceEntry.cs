/*
 * Holds an ICredentialKey paired with a NetworkCredential, both fixed at construction and exposed
 * only through read-only properties. Each getter wraps a plain field read in the same tracing
 * pattern. It asks the shared static tracer whether to trace and records an enter event with a
 * Stopwatch timestamp. It then reports the returned value, or a caught exception, through a leave
 * event before returning or rethrowing.
 */
using System;
using System.Net;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Credentials
{
    public class CredentialServiceEntry
    {
        /// <summary>
        /// One tracer per type, shared by all instances; each getter passes it its own name string
        /// and a traceLevel tuple of "3".
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter tracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CredentialServiceEntry));
        private readonly ICredentialKey key;
        private readonly NetworkCredential credential;

        /// <summary>
        /// Both arguments are stored as given with no null check, so a null key or credential is
        /// simply returned later by its getter.
        /// </summary>
        public CredentialServiceEntry(ICredentialKey key, NetworkCredential credential)
        {
            this.key = key;
            this.credential = credential;
        }

        public ICredentialKey Key
        {
            get {
                var traceTuples = new[] {
                    Tuple.Create("traceLevel", "3") };
                string[] noNames = null;
                object[] noValues = null;
                long start = 0;
                // When this check is false, start stays 0, and any later TraceLeave call still
                // receives 0 as its start timestamp.
                if (tracer.ShouldTrace("get_Key()", traceTuples, noNames, noValues))
                {
                    tracer.TraceEnter("get_Key()", traceTuples, noNames, noValues);
                    start = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                ICredentialKey r;
                // The catch keeps the same enter/leave shape as the other traced methods; the bare
                // throw rethrows without resetting the stack trace.
                try
                {
                    r = key;
                }
                catch (Exception e)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { e };
                    if (tracer.ShouldTrace("get_Key()", traceTuples, exceptionNames, exceptionValues))
                    {
                        tracer.TraceLeave("get_Key()", traceTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }

                // The result goes to the tracer as one entry with a null name, paired with the
                // value being returned.
                var resultNames = new string[] { null };
                var resultValues = new object[] { r };
                if (tracer.ShouldTrace("get_Key()", traceTuples, resultNames, resultValues))
                {
                    tracer.TraceLeave("get_Key()", traceTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return r;
            }
        }

        /// <summary>
        /// Traced exactly like Key, under the name get_Credential(); the credential object itself
        /// is the value handed to the leave trace.
        /// </summary>
        public NetworkCredential Credential
        {
            get {
                var traceTuples = new[] {
                    Tuple.Create("traceLevel", "3") };
                string[] noNames = null;
                object[] noValues = null;
                long start = 0;
                if (tracer.ShouldTrace("get_Credential()", traceTuples, noNames, noValues))
                {
                    tracer.TraceEnter("get_Credential()", traceTuples, noNames, noValues);
                    start = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                NetworkCredential r;
                try
                {
                    r = credential;
                }
                catch (Exception e)
                {
                    var exceptionNames = new[] { "$exception" };
                    var exceptionValues = new object[] { e };
                    if (tracer.ShouldTrace("get_Credential()", traceTuples, exceptionNames, exceptionValues))
                    {
                        tracer.TraceLeave("get_Credential()", traceTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { r };
                if (tracer.ShouldTrace("get_Credential()", traceTuples, resultNames, resultValues))
                {
                    tracer.TraceLeave("get_Credential()", traceTuples, start, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return r;
            }
        }

    }
}
