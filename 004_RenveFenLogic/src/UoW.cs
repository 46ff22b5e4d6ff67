/*
 * Runs caller-supplied work against one shared database context inside a transaction, committing
 * on success and rolling back on failure. The two-argument DoAction and DoFunc overloads fix the
 * isolation level at ReadCommitted and forward to the three-argument versions, which hold the
 * transaction and retry logic. Every attempt begins a fresh transaction on the same _db held since
 * construction. An exception whose message starts with the provider's open-failure text triggers a
 * wait and another attempt; anything else is rethrown. Each member wraps its body in the same
 * trace pattern: enter, then leave with either the result or the exception.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using System.Threading;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Logic
{
    /// <summary>
    /// The IDisposable constraint is required, but nothing here disposes _db, so the context's
    /// lifetime stays with whoever constructed this object.
    /// </summary>
    public class UoW<TDbContext> where TDbContext : IRenveFenDbContext, IDisposable
    {
        /// <summary>
        /// The single context that every transaction and every delegate runs against, across all
        /// calls on this instance.
        /// </summary>
        readonly TDbContext _db;
        /// <summary>
        /// Highest tryCount value: the loop runs tryCount 0 through 4, which gives five attempts
        /// with four 2000 ms waits (8 seconds in all) before giving up.
        /// </summary>
        const int FAIL_AFTER_OPEN_RETRY_COUNT = 4; // fail on the 5th try
        /// <summary>
        /// Passed to Thread.Sleep, which blocks the calling thread between open attempts.
        /// </summary>
        const int TimeoutBeforeRetryOpen = 2000; // milliseconds

        /// <summary>
        /// Static, so it is shared by every instance of the same closed generic type.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(UoW<TDbContext>));

        public UoW(TDbContext db)
        {
            const string traceMethod = ".ctor(TDbContext)";
            // The constructor asks for trace level "3", where every other member here uses "1".
            var traceConfig = new[] { Tuple.Create("traceLevel", "3") };
            var traceNames = new[] { "db" };
            var traceValues = new object[] { db };
            // Stays 0 when entry is not traced, so a traced leave then has no measured start.
            long traceStart = 0;
            if (Log.ShouldTrace(traceMethod, traceConfig, traceNames, traceValues))
            {
                Log.TraceEnter(traceMethod, traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            try
            {
                _db = db;
            }
            catch (Exception __ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { __ex };
                if (Log.ShouldTrace(traceMethod, traceConfig, exNames, exValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), exNames, exValues); }
                // A bare throw keeps the original stack trace after the exception has been traced.
                throw;
            }
            if (Log.ShouldTrace(traceMethod, traceConfig, null, null))
            { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null); }
        }

        public void DoAction(Action<TDbContext> action, int userID)
        {
            const string traceMethod = "DoAction(Action`1, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "action", "userID" };
            var traceValues = new object[] { action, userID };
            long traceStart = 0;
            if (Log.ShouldTrace(traceMethod, traceConfig, traceNames, traceValues))
            {
                Log.TraceEnter(traceMethod, traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            // Forwards with ReadCommitted, so retries and rollback behave exactly as in the
            // three-argument overload.
            try
            { DoAction(action, System.Data.IsolationLevel.ReadCommitted, userID); }
            catch (Exception __ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { __ex };
                if (Log.ShouldTrace(traceMethod, traceConfig, exNames, exValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            if (Log.ShouldTrace(traceMethod, traceConfig, null, null))
            { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null); }
        }

        public T DoFunc<T>(Func<TDbContext, T> function, int userID)
        {
            const string traceMethod = "DoFunc(Func`2, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "function", "userID" };
            var traceValues = new object[] { function, userID };
            long traceStart = 0;
            if (Log.ShouldTrace(traceMethod, traceConfig, traceNames, traceValues))
            {
                Log.TraceEnter(traceMethod, traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            T __lqqResult;
            try
            { __lqqResult = DoFunc(function, IsolationLevel.ReadCommitted, userID); }
            catch (Exception __ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { __ex };
                if (Log.ShouldTrace(traceMethod, traceConfig, exNames, exValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            // A null name marks this trace entry as the return value rather than a parameter.
            var resultNames = new string[] { null };
            var resultValues = new object[] { __lqqResult };
            if (Log.ShouldTrace(traceMethod, traceConfig, resultNames, resultValues))
            { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), resultNames, resultValues); }
            return __lqqResult;
        }

        public void DoAction(Action<TDbContext> action, System.Data.IsolationLevel isolationLevel, int userID)
        {
            const string traceMethod = "DoAction(Action`1, IsolationLevel, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "action", "isolationLevel", "userID" };
            var traceValues = new object[] { action, isolationLevel, userID };
            long traceStart = 0;
            if (Log.ShouldTrace(traceMethod, traceConfig, traceNames, traceValues))
            {
                Log.TraceEnter(traceMethod, traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            try
            {
                // Every pass either breaks after a commit, throws, or continues after an open
                // failure on tryCount 0 to 3.
                for (var tryCount = 0; tryCount <= FAIL_AFTER_OPEN_RETRY_COUNT; tryCount++)
                {
                    try
                    {
                        // In Entity Framework, beginning a transaction opens the connection when
                        // it is closed, so an open failure surfaces from this call, outside the
                        // inner try, and goes straight to the outer catch.
                        var dbTransaction = _db.Database.BeginTransaction(isolationLevel);
                        using (dbTransaction)
                        {
                            Exception innerException = null;
                            try
                            {
                                // The commit runs only after the action returns. The break then
                                // leaves the retry loop once the using block has disposed the
                                // transaction.
                                action(_db);
                                dbTransaction.Commit();
                                break;
                            }
                            catch (Exception ex)
                            {
                                // Logged under the delegate's method name so the failing unit of
                                // work can be identified.
                                Log.LogError(traceMethod, action.Method.Name, new object[] { ex });
                                innerException = ex;
                                // Walks to the deepest InnerException. For example, a chain of A
                                // wrapping B wrapping C leaves C.
                                while (innerException.InnerException != null)
                                { innerException = innerException.InnerException; }
                                // A rollback is attempted for any action or commit failure. If the
                                // rollback itself throws, both errors are kept in an
                                // AggregateException, rollback error first.
                                try { dbTransaction.Rollback(); }
                                catch (Exception ex2)
                                {
                                    Log.LogError(traceMethod, "Issue on rollback", new object[] { ex2 });
                                    innerException = new AggregateException("Issue on rollback.", ex2, innerException);
                                }
                                // Thrown inside the outer try, so it also passes the open-failure
                                // message check below before reaching the caller, carrying the
                                // context's TransactionID and the caller's userID.
                                throw new RollbackException(innerException, _db.TransactionID, userID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Whether to retry is decided only by this case-insensitive message
                        // prefix. An exception whose message does not match is rethrown unchanged.
                        if (ex.Message.StartsWith("the underlying provider failed on open", StringComparison.OrdinalIgnoreCase))
                        {
                            Log.LogError(traceMethod, "Could not open database, try #" + tryCount, new object[] { ex });
                            // On tryCount 4, the fifth failure ends the loop with a new exception
                            // that wraps the last open failure.
                            if (tryCount == FAIL_AFTER_OPEN_RETRY_COUNT)
                            {
                                Log.LogError(traceMethod, "Issue on Open Database", new object[] { ex });
                                throw new Exception("The Database Could Not Be Contacted.", ex);
                            }
                            // The wait happens before the next pass begins a new transaction;
                            // continue skips nothing else in this iteration.
                            Thread.Sleep(TimeoutBeforeRetryOpen);
                            continue;
                        }
                        throw;
                    }
                }
            }
            catch (Exception __ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { __ex };
                if (Log.ShouldTrace(traceMethod, traceConfig, exNames, exValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
            if (Log.ShouldTrace(traceMethod, traceConfig, null, null))
            { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null); }
        }

        /// <summary>
        /// Same transaction, rollback and open-retry flow as the DoAction overload above, but keeps
        /// the delegate's return value.
        /// </summary>
        public T DoFunc<T>(Func<TDbContext, T> action, System.Data.IsolationLevel isolationLevel, int userID)
        {
            const string traceMethod = "DoFunc(Func`2, IsolationLevel, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "action", "isolationLevel", "userID" };
            var traceValues = new object[] { action, isolationLevel, userID };
            long traceStart = 0;
            if (Log.ShouldTrace(traceMethod, traceConfig, traceNames, traceValues))
            {
                Log.TraceEnter(traceMethod, traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            try
            {
                // Never returned as the default: the loop exits only by break after a commit or by
                // throwing, so result holds the committed call's value whenever the return is
                // reached.
                var result = default(T);
                for (var tryCount = 0; tryCount <= FAIL_AFTER_OPEN_RETRY_COUNT; tryCount++)
                {
                    try
                    {
                        var dbTransaction = _db.Database.BeginTransaction(isolationLevel);
                        using (dbTransaction)
                        {
                            Exception innerException = null;
                            try
                            {
                                // Assigned before the commit. If Commit throws, the catch path
                                // rolls back and throws, and this value is discarded.
                                result = action(_db);
                                dbTransaction.Commit();
                                break;
                            }
                            catch (Exception ex)
                            {
                                Log.LogError(traceMethod, action.Method.Name, new object[] { ex });
                                innerException = ex;
                                while (innerException.InnerException != null)
                                { innerException = innerException.InnerException; }
                                try { dbTransaction.Rollback(); }
                                catch (Exception ex2)
                                {
                                    Log.LogError(traceMethod, "Issue on rollback", new object[] { ex2 });
                                    innerException = new AggregateException("Issue on rollback.", ex2, innerException);
                                }
                                // Wraps the innermost error, or the rollback aggregate, together
                                // with the context's TransactionID and the caller's userID.
                                throw new RollbackException(innerException, _db.TransactionID, userID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A matching prefix leads to a retry on tryCount 0 to 3 and to a wrapped
                        // failure on the last pass. Any other exception is rethrown as is.
                        if (ex.Message.StartsWith("the underlying provider failed on open", StringComparison.OrdinalIgnoreCase))
                        {
                            Log.LogError(traceMethod, "Could not open database, try #" + tryCount, new object[] { ex });
                            if (tryCount == FAIL_AFTER_OPEN_RETRY_COUNT)
                            {
                                Log.LogError(traceMethod, "Issue on Open Database", new object[] { ex });
                                // Reached only on the fifth consecutive open failure. The last
                                // provider exception is kept as the inner exception.
                                throw new Exception("The Database Could Not Be Contacted.", ex);
                            }
                            Thread.Sleep(TimeoutBeforeRetryOpen);
                            continue;
                        }
                        throw;
                    }
                }
                // The result is traced inside the try, so a successful call records its leave here
                // and never reaches the exception trace below.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (Log.ShouldTrace(traceMethod, traceConfig, resultNames, resultValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), resultNames, resultValues); }
                return result;
            }
            catch (Exception __ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { __ex };
                if (Log.ShouldTrace(traceMethod, traceConfig, exNames, exValues))
                { Log.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), exNames, exValues); }
                throw;
            }
        }
    }
}
