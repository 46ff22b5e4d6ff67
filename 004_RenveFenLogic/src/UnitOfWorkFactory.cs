/*
 * Runs caller-supplied work against one database context inside a transaction, committing on
 * success and rolling back on failure. The no-result variant wraps its action in the
 * result-returning method, which owns the transaction, error handling and retry loop. A failure
 * inside the work is logged, rolled back and rethrown as a RollbackException carrying the deepest
 * inner exception and the context's transaction ID. Only exceptions whose message starts with the
 * provider's open-failure text are retried, after a pause, for a fixed number of attempts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using System.Data.Entity.Migrations;
using RenveFen.Framework.Model;


namespace RenveFen.Logic
{
    /// is used to externalize how the actual work of work is performed from this layer
    public class UnitOfWorkFactory
    {
        public IRenveFenDbContext DbContext => _db;
        /// <summary>
        /// Every call on this factory reuses this same context instance.
        /// </summary>
        private readonly IRenveFenDbContext _db;
        public UnitOfWorkFactory(IRenveFenDbContext db)
        {
            this._db = db;
        }


        public async Task DoWorkInTransactionAsync(Func<IRenveFenDbContext, Task> action,
            System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted)
        {
            // Returning null as the object result keeps transaction and retry handling in one
            // place.
            await DoWorkWithResultInTransactionAsync<object>(func: async context =>
            {
                await action(context);
                return null;
            },
                isolationLevel: isolationLevel);
        }



        /// <summary>
        /// Attempts run from 0 to 4, so there are up to five tries, with a blocking 2000 ms sleep
        /// after each failed open except the last.
        /// </summary>
        const int FAIL_AFTER_OPEN_RETRY_COUNT = 4;
        const int TIMEOUT_BEFORE_RETRY_OPEN = 2000;
        public async Task<T> DoWorkWithResultInTransactionAsync<T>
            (Func<IRenveFenDbContext, Task<T>> func,
            System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted)
        {
            T result = default(T);

            for (int attempt = 0; attempt <= FAIL_AFTER_OPEN_RETRY_COUNT; attempt++)
            {
                try
                {
                    using (var dbContextTransaction = this._db.Database.BeginTransaction(isolationLevel))
                    {
                        try
                        {
                            result = await func(this._db);

                            dbContextTransaction.Commit();
                            return result;
                        }
                        catch (Exception ex)
                        {
                            Serilog.Log.Error(ex, func.Method.Name);
                            var ex1 = ex;

                            // Walks to the deepest inner exception, so the rethrown error holds
                            // the root cause rather than its wrappers.
                            while (ex1.InnerException != null)
                            {
                                ex1 = ex1.InnerException;
                            }
                            try
                            {
                                dbContextTransaction.Rollback();
                            }
                            catch (Exception _e)
                            {
                                Serilog.Log.Error(_e, "Issue on rollback");
                                // If rollback also fails, the aggregate keeps both the rollback
                                // error and the original root cause.
                                ex1 = new AggregateException("Issue on rollback.", _e, ex1);
                            }
                            throw new RollbackException(ex1, this._db.TransactionID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The prefix is matched case-insensitively, and any other exception is
                    // rethrown unchanged.
                    if (ex.Message.StartsWith("the underlying provider failed on open", StringComparison.OrdinalIgnoreCase))
                    {

                        Serilog.Log.Error(ex, "Could not open database, try #" + attempt.ToString());

                        //If we have run out of retries, throw exception if possible
                        if (attempt == FAIL_AFTER_OPEN_RETRY_COUNT)
                        {
                            Serilog.Log.Error(ex, "Issue on Open Database");
                            // On attempt 4, the fifth open failure, the loop stops and throws
                            // instead of sleeping.
                            throw new Exception("The Database Could Not Be Contacted.", ex);
                        }
                        System.Threading.Thread.Sleep(TIMEOUT_BEFORE_RETRY_OPEN);
                    }
                    else
                    { throw; }
                }
            }
            // Reached only if the loop ends without returning or throwing, and then yields
            // default(T).
            return result;
        }
    }
}
