using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Extensions
{
    public static class TaskExtensions
    {
        static private LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TaskExtensions));
        public static T GetResultViaTask<T>(this Task<T> task) {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null,(nameof(task),task)))
            try
            {
                // The task is already running; routing it through Task.Run only moves the wait
                // onto a proxy, so blocking here still waits for the original task.
                return GetResultViaTask(() => task);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void RunViaTask(this Task task)
        {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(task), task)))
                try
            {
                 // Task.Run with a Func<Task> returns a proxy for the given task, so Wait blocks
                 // until that task completes and throws its errors wrapped in an
                 // AggregateException.
                 Task.Run(() => task).Wait();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        ///  <summary>
        ///  Runs a task via Task.Run().
        /// 
        /// This is an alternative to GetResultViaSyncContext(), which in
        /// some circumstances changes the current synchronization context.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public static T GetResultViaTask<T>(Func<Task<T>> func) {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(func), func)))
                try
                {
                    // Task.Run starts func on a pool thread with no context, so its awaits never
                    // need the calling thread; Result still wraps any failure in an
                    // AggregateException.
                    return Task.Run(func).Result;
                }
                catch (Exception ex)
                {
                    throw;
                }
        }

        /// <summary>
        /// We met deadlock problems when debugging the app in some occasions. We attributed 
        /// them to the synchronization context of the main thread, and added the solution below.
        /// It seems to work so far, but it changes the synchronization context momentarily, i.e.
        /// it's a side effect (if it doesn't go back right, we will see problems).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public static T GetResultViaSyncContext<T>(Func<Task<T>> func) {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(func), func)))
                try
                {
                    var syncContext = SynchronizationContext.Current; // save current context
                    // With no context current, awaits inside func capture nothing and resume on
                    // pool threads, so blocking on Result below cannot wait on a continuation
                    // queued to this blocked thread.
                    SynchronizationContext.SetSynchronizationContext(null); // no context
                    var task = func(); // start task
                    // Restored right after func returns its task, before blocking, so the caller's
                    // context is cleared only while func runs synchronously up to its first await.
                    SynchronizationContext.SetSynchronizationContext(syncContext); // restore context
                    return task.Result;
                }
                catch (Exception ex)
                {
                    throw;
                }
        }

        /// <summary>
        /// Vide GetResultViaSyncContext()
        /// </summary>
        public static void RunViaSyncContext(Func<Task> func)
        {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(func), func)))
                try
                {
                    var syncContext = SynchronizationContext.Current; // save current context
                    // Same clearing as GetResultViaSyncContext; GetResult rethrows the first inner
                    // error itself rather than an AggregateException.
                    SynchronizationContext.SetSynchronizationContext(null); // no context
                    var task = func(); // start task
                    SynchronizationContext.SetSynchronizationContext(syncContext); // restore context
                    task.GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    throw;
                }
        }

        public static async Task<T> InvokeAsync<T>(this Form form, Func<Task<T>> func)
        {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(form), form), (nameof(func), func)))
                try
                {
                    // Invoke runs func on the form's thread and hands back the task it returns;
                    // the await then continues wherever the caller's context directs.
                    if (form.InvokeRequired)
                        return await (Task<T>)form.Invoke(func);

                    return await func();
                }
                catch (Exception ex)
                {
                    throw;
                }
        }

        public static async Task InvokeAsync(this Form form, Func<Task> func)
        {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(form), form), (nameof(func), func)))
                try
            {
                if (form.InvokeRequired)
                {
                    await (Task)form.Invoke(func);
                    return;
                }

                await func();
            }
                catch (Exception ex)
                {
                    throw;
                }
        }

        /// <summary>
        /// Unwraps nested AggregationExceptions, if a task fails. Returns an aggregated exception
        /// thrown wholly via Task.Exception property. This prevents out-of-process caller from seeing
        /// AggregateException wrapping a client's thrown AggregateException, because
        /// task.Exception -> AggregateException (SON) -> AggregateException (client) -> Exception 
        /// (client) becomes
        /// task.Exception -> AggregateException (SON) -> Exception (client).
        /// Without this treatment, catching individual exceptions cannot be done without the third, extra
        /// AggregateException wrapper.
        /// </summary>
        /// <param name="this">The task whose exceptions are to be "collapsed".</param>
        /// <returns>A task without aggregated exceptions.</returns>
        public static Task WithAggregatedExceptions(this Task @this)
        {
            using (log.TraceScope(string.Empty, VerbosityState.Verbose, null, (nameof(@this), @this)))
                try
                {
                    // ExecuteSynchronously on the default scheduler keeps the continuation off the
                    // window's context; Unwrap turns the returned Task<Task> back into a single
                    // task that mirrors the chosen one.
                    return @this.ContinueWith(
                        antecedent =>
                        {
                            var aggregateException = antecedent.Exception;
                            // Passes the task through unchanged when it did not fault, or when it
                            // holds a single error that is not itself a group, so only nested or
                            // multi-error groups are rebuilt.
                            if (!antecedent.IsFaulted || aggregateException == null ||
                                aggregateException.InnerExceptions.Count <= 1 &&
                                !(aggregateException.InnerException is AggregateException))
                                return antecedent;
                            // Flatten lifts errors from every nested AggregateException into one
                            // level; faulting a new task with those errors means awaiting it
                            // surfaces the first client error directly.
                            var completion = new TaskCompletionSource<object>();
                            completion.SetException(aggregateException.Flatten().InnerExceptions);
                            return completion.Task;
                        },
                        CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously,
                        TaskScheduler.Default).Unwrap();
                }
                catch (Exception ex)
                {
                    throw;
                }
        }
    }
}
