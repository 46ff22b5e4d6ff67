/*
 * Serves as the query provider for FakeDbAsyncEnumerable, letting LINQ operators and Entity
 * Framework's async query extensions run against in-memory data. Composing methods wrap each new
 * expression in a fresh FakeDbAsyncEnumerable, so the chain keeps offering async enumeration,
 * while executing methods hand the expression to the wrapped synchronous provider, which evaluates
 * it. The async variants call the synchronous Execute overloads and wrap the result in an already
 * completed task, so no work runs in the background. Each public method traces entry, failure or
 * exit through the shared static logger, and a failure is always rethrown after it is traced.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-gb/data/dn314429
    /// </summary>
    public class FakeDbAsyncQueryProvider<TEntity> : IDbAsyncQueryProvider
    {
        #region RenveFen-specific

        /// <summary>
        /// Static logger-initialisation.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(FakeDbAsyncQueryProvider<TEntity>));

        #endregion

        /// <summary>
        /// The provider that actually evaluates expressions; FakeDbAsyncEnumerable passes itself
        /// here, so Execute calls run through EnumerableQuery in memory.
        /// </summary>
        private readonly IQueryProvider _inner;

        /// <summary>
        /// No null check is made; a null inner provider surfaces only when an Execute overload
        /// runs, since the CreateQuery overloads never touch it.
        /// </summary>
        public FakeDbAsyncQueryProvider(IQueryProvider inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Non-generic composition, used when the caller does not know the element type statically;
        /// the element type is read from the expression instead.
        /// </summary>
        public IQueryable CreateQuery(Expression expression)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

// Arguments are packed into parallel name and value arrays, index 0 of each pairing "expression"
// with the expression object, for ShouldTrace and TraceEnter.
string[] parmNames = new string[1];
parmNames[0] = "expression";

object[] parms = new object[1];
parms[0] = expression;

// When tracing is declined startTimestamp remains 0, and the later leave traces still receive that
// 0.
if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceEnter("CreateQuery(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            IQueryable retval;
            try
            {
                // Only method-call expressions carry a return type from which an element type can
                // be taken; any other node falls back to TEntity.
                MethodCallExpression methodCallExpr = expression as MethodCallExpression;
                if (methodCallExpr != null)
                {
                    // For example, Select(x => x.Length) over strings has return type
                    // IQueryable<int>, whose first generic argument int becomes the new element
                    // type. A method whose return type has no generic arguments makes this index
                    // throw, and the catch traces and rethrows that exception.
                    Type resultType = methodCallExpr.Method.ReturnType.GetGenericArguments()[0];
                    // MakeGenericType closes FakeDbAsyncEnumerable over that type at run time, and
                    // Activator picks its Expression constructor because the argument is an
                    // Expression.
                    retval = (IQueryable)Activator.CreateInstance(typeof(FakeDbAsyncEnumerable<>).MakeGenericType(resultType), expression);
                }
                else
                {
                    // Here the element type is taken to be the provider's own TEntity, as when a
                    // constant expression standing for the source itself is passed in.
                    retval = new FakeDbAsyncEnumerable<TEntity>(expression);
                }
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
// On failure the arrays are replaced with a single "$exception" entry, so the leave trace reports
// the exception instead of the arguments.
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceLeave("CreateQuery(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
// RenveFen-specific:
#region Logging-postamble

parmNames = new string[] { null };
// The created queryable is traced as the return value under a null name.
parms = new object[] { retval };
if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceLeave("CreateQuery(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Typed composition, called by Queryable operators; TElement comes from the caller, so no
        /// type has to be read from the expression.
        /// </summary>
        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

string[] parmNames = new string[1];
parmNames[0] = "expression";

object[] parms = new object[1];
parms[0] = expression;

// This overload traces under the same method name as the non-generic CreateQuery, so entries from
// the two look alike in the trace.
if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceEnter("CreateQuery(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            IQueryable<TElement> retval;
            try
            {
                // Constructs FakeDbAsyncEnumerable<TElement> for the given expression; e.g. Where
                // on a query of strings gives TElement string and a new
                // FakeDbAsyncEnumerable<string> over the Where expression.
                retval = (IQueryable<TElement>)Activator.CreateInstance(typeof(FakeDbAsyncEnumerable<>).MakeGenericType(typeof(TElement)), expression);
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceLeave("CreateQuery(Expression)", new Tuple<string, string>[]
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
if (logger.ShouldTrace("CreateQuery(Expression)",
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
    logger.TraceLeave("CreateQuery(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Runs a query that yields a single value rather than a composed sequence.
        /// </summary>
        public object Execute(Expression expression)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

string[] parmNames = new string[1];
parmNames[0] = "expression";

object[] parms = new object[1];
parms[0] = expression;

if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceEnter("Execute(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            object retval;
            try
            {
                // Evaluation is delegated to the inner provider; with an EnumerableQuery inner,
                // the expression runs against the in-memory data, so a Count over three items
                // returns a boxed 3.
                retval = _inner.Execute(expression);
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceLeave("Execute(Expression)", new Tuple<string, string>[]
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
if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceLeave("Execute(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Typed execution used by operators such as Count, First or Sum; the result comes back
        /// from the inner provider already typed as TResult.
        /// </summary>
        public TResult Execute<TResult>(Expression expression)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

string[] parmNames = new string[1];
parmNames[0] = "expression";

object[] parms = new object[1];
parms[0] = expression;

// Traced under the same name as the non-generic Execute.
if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceEnter("Execute(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            TResult retval;
            try
            {
                // For Count over an empty source TResult is int and the result is 0; First over an
                // empty source makes the inner provider throw InvalidOperationException, which is
                // traced and rethrown.
                retval = _inner.Execute<TResult>(expression);
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceLeave("Execute(Expression)", new Tuple<string, string>[]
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
// A value-type result is boxed into parms for the trace; the returned value itself is unaffected.
parms = new object[] { retval };
if (logger.ShouldTrace("Execute(Expression)",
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
    logger.TraceLeave("Execute(Expression)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Asynchronous counterpart of Execute(Expression); the work happens synchronously on the
        /// calling thread and the token is recorded only in the traces.
        /// </summary>
        public Task<object> ExecuteAsync(Expression expression, CancellationToken cancellationToken)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

// Two arguments give two-element name and value arrays, kept at matching indexes.
string[] parmNames = new string[]
{
    "expression",
    "cancellationToken"
};

object[] parms = new object[2];
parms[0] = expression;
parms[1] = cancellationToken;

if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceEnter("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            Task<object> retval;
            try
            {
                // Calls the traced Execute overload, so a trace shows its enter and leave entries
                // nested inside this method's. An exception from Execute escapes this call
                // directly instead of being placed in a faulted task.
                retval = System.Threading.Tasks.Task.FromResult(Execute(expression));
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceLeave("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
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
// The traced return value is the completed Task, not the object it holds.
parms = new object[] { retval };
if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceLeave("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }

        /// <summary>
        /// Entity Framework's async extensions such as CountAsync or FirstAsync reach this overload
        /// when the source's provider implements IDbAsyncQueryProvider.
        /// </summary>
        public Task<TResult> ExecuteAsync<TResult>(Expression expression, CancellationToken cancellationToken)
        {

// RenveFen-specific:
#region Logging-preamble

/// <summary>
/// Do we want to trace / track?
/// </summary>
long startTimestamp = 0;

string[] parmNames = new string[]
{
    "expression",
    "cancellationToken"
};

object[] parms = new object[2];
parms[0] = expression;
parms[1] = cancellationToken;

if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceEnter("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, parmNames, parms);

    /// Tracking
    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
}

#endregion

            Task<TResult> retval;
            try
            {
                // Execute<TResult> runs first and Task.FromResult wraps its result, so the
                // returned task has already completed; e.g. CountAsync over three items gets a
                // completed task holding 3.
                retval = System.Threading.Tasks.Task.FromResult(Execute<TResult>(expression));
            }
            catch (Exception ex)
            {
// RenveFen-specific:
#region Logging-bypass

parmNames = new string[1];
parmNames[0] = "$exception";

parms = new object[1];
parms[0] = ex;

if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceLeave("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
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
if (logger.ShouldTrace("ExecuteAsync(Expression, CancellationToken)",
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
    logger.TraceLeave("ExecuteAsync(Expression, CancellationToken)", new Tuple<string, string>[]
    {
        Tuple.Create<string, string>("traceLevel", "1")
    }, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parmNames, parms);
}

#endregion
            return retval;
        }
    }
}
