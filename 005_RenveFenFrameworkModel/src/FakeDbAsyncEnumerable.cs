/*
 * Presents an in-memory sequence or a LINQ expression as a queryable that also supports Entity
 * Framework's async enumeration. Operators composed on it go through Provider, whose
 * FakeDbAsyncQueryProvider wraps each derived expression in a new instance of this class, so every
 * step of a query keeps the async interface. GetAsyncEnumerator hands back a FakeDbAsyncEnumerator
 * over the evaluated query and traces entry, failure and exit through the shared static logger.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-gb/data/dn314429
    /// </summary>
    public class FakeDbAsyncEnumerable<T> : EnumerableQuery<T>, IDbAsyncEnumerable<T>, IQueryable<T>
    {
        #region RenveFen-specific

        /// <summary>
        /// Static logger-initialisation.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(FakeDbAsyncEnumerable<T>));

        #endregion

        /// <summary>
        /// Roots a query on a collection that EnumerableQuery evaluates in memory.
        /// </summary>
        public FakeDbAsyncEnumerable(IEnumerable<T> enumerable) : base(enumerable)
        { }

        /// <summary>
        /// Used by the provider for composed queries; the expression runs only when it is
        /// enumerated or executed.
        /// </summary>
        public FakeDbAsyncEnumerable(Expression expression) : base(expression)
        { }

        public IDbAsyncEnumerator<T> GetAsyncEnumerator()
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

// startTimestamp stays 0 when tracing is declined here, and the leave traces below ask ShouldTrace
// again on their own.
if (logger.ShouldTrace("GetAsyncEnumerator()",
                    /* Technical configs */
                    new Tuple<string, string>[]
                    {
                        Tuple.Create<string, string>("traceLevel", "1")
                    }))
{
    /// Tracing
    logger.TraceEnter("GetAsyncEnumerator()", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    });

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            IDbAsyncEnumerator<T> retval;
            string[] parmNames;
            object[] parms;
            try
            {
                // AsEnumerable binds GetEnumerator to EnumerableQuery's in-memory evaluation of
                // the expression; a failure there is traced under "$exception" and rethrown
                // unchanged.
                retval = new FakeDbAsyncEnumerator<T>(this.AsEnumerable().GetEnumerator());
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("GetAsyncEnumerator()",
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
    logger.TraceLeave("GetAsyncEnumerator()", new Tuple<string, string>[]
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
parms = new object[] { retval };
if (logger.ShouldTrace("GetAsyncEnumerator()",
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
    logger.TraceLeave("GetAsyncEnumerator()", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Forwards to the typed method so the non-generic path is traced the same way.
        /// </summary>
        IDbAsyncEnumerator IDbAsyncEnumerable.GetAsyncEnumerator()
        {
            return GetAsyncEnumerator();
        }

        IQueryProvider IQueryable.Provider
        {
            // Each read creates a new provider around this instance, which then executes
            // expressions as an EnumerableQuery provider.
            get { return new FakeDbAsyncQueryProvider<T>(this); }
        }
    }
}
