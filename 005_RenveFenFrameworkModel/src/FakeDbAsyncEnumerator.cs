/*
 * Adapts a synchronous enumerator to Entity Framework's async enumerator interface so async query
 * consumption works over in-memory data. It owns the wrapped enumerator: MoveNextAsync advances it
 * and returns an already completed task, Current reads through to it, and Dispose releases it.
 * Callers follow the usual enumerator order, calling MoveNextAsync and getting true before reading
 * Current. MoveNextAsync and Dispose are each bracketed by optional enter and leave traces from
 * the shared static logger.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-gb/data/dn314429
    /// </summary>
    public class FakeDbAsyncEnumerator<T> : IDbAsyncEnumerator<T>
    {
        #region RenveFen-specific

        /// <summary>
        /// Static logger-initialisation.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(FakeDbAsyncEnumerator<T>));

        #endregion

        /// <summary>
        /// Set once by the constructor and disposed by Dispose; this class never replaces it.
        /// </summary>
        private readonly IEnumerator<T> _inner;

        /// <summary>
        /// inner is not checked for null; a null only fails at the first MoveNextAsync, Current or
        /// Dispose call.
        /// </summary>
        public FakeDbAsyncEnumerator(IEnumerator<T> inner)
        {
            _inner = inner;
        }

        public void Dispose()
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

// Dispose has no arguments, so this ShouldTrace call and its TraceEnter pass only the method name
// and trace level.
if (logger.ShouldTrace("Dispose()",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    }))
{
    /// Tracing
    logger.TraceEnter("Dispose()", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    });

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            try
            {
                // An exception thrown while disposing the inner enumerator is traced under
                // "$exception" and rethrown.
                _inner.Dispose();
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

string[] parmNames = new string[1];
parmNames[0] = "$exception";

object[] parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("Dispose()",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    },

                    /* ParmNames */
                    parmNames,

                    /* Parameters */
                    parms))
{
    /// Tracing
    logger.TraceLeave("Dispose()", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
                throw;
            }
// RenveFen-specific:
#region Logging-postamble

if (logger.ShouldTrace("Dispose()",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    }))
{
    /// Tracing
    logger.TraceLeave("Dispose()", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
}

#endregion
        }

        /// <summary>
        /// The move happens synchronously; the cancellation token is recorded only in the trace
        /// arguments and is not consulted before moving.
        /// </summary>
        public Task<bool> MoveNextAsync(CancellationToken cancellationToken)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

string[] parmNames = new string[1];
parmNames[0] = "cancellationToken";

object[] parms = new object[1];
parms[0] = cancellationToken;

if (logger.ShouldTrace("MoveNextAsync(CancellationToken)",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    },

                    /* ParmNames */
                    parmNames,

                    /* Parameters */
                    parms))
{
    /// Tracing
    logger.TraceEnter("MoveNextAsync(CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            Task<bool> retval;
            try
            {
                // MoveNext runs before the task exists, so an exception from it is thrown directly
                // out of this call rather than returned as a faulted task; on success the task is
                // already complete, holding true while items remain and false after the last one.
                retval = Task.FromResult(_inner.MoveNext());
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("MoveNextAsync(CancellationToken)",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    },

                    /* ParmNames */
                    parmNames,

                    /* Parameters */
                    parms))
{
    /// Tracing
    logger.TraceLeave("MoveNextAsync(CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
                throw;
            }
// RenveFen-specific:
#region Logging-postamble

parmNames = new string[] { null };
// The traced return value is the completed Task itself, not the bool it carries.
parms = new object[] { retval };
if (logger.ShouldTrace("MoveNextAsync(CancellationToken)",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    },

                    /* ParmNames */
                    parmNames,

                    /* Parameters */
                    parms))
{
    /// Tracing
    logger.TraceLeave("MoveNextAsync(CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        public T Current
        {
            // Reads the inner enumerator's current item with no tracing; the value is only
            // meaningful after a MoveNextAsync that returned true.
            get { return _inner.Current; }
        }

        object IDbAsyncEnumerator.Current
        {
            // The non-generic view returns the same item as object, boxing it when T is a value
            // type.
            get { return Current; }
        }
    }
}
