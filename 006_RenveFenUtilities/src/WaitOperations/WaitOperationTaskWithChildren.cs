/*
 * Adds a parent link to WaitOperationTask so that wait operations can form a tree of tasks and
 * sub-tasks. The parent is fixed when a task is built: either through a constructor argument, or
 * by the sub-task factories, which set it to the creating task. The AsParentTask methods mark this
 * task as the ambient parent on WaitOperationUpdateChannel while a delegate runs, then call
 * StepUpAmbientParentTask once the delegate has returned. Every member runs inside a trace scope
 * from the shared logger.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XtraWaitForm;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.WaitOperations
{
    public class WaitOperationTaskWithChildren : WaitOperationTask
    {
        /// <summary>
        /// Backing field for ParentTask; it stays null for a top-level task.
        /// </summary>
        private WaitOperationTaskWithChildren _parentTask;
        /// <summary>
        /// Static, so all instances share one logger; each member opens a Trace scope that its
        /// using block disposes on exit.
        /// </summary>
        static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(WaitOperationTaskWithChildren));

        /// <summary>
        /// Protected, so only this class and derived types construct it; leaving parentTask as null
        /// makes a top-level task.
        /// </summary>
        protected WaitOperationTaskWithChildren(string title, string description, WaitFormProgressBarType progressBarType, int? progressMaxValue = null, int progressCurrentValue = 0, WaitOperationTaskWithChildren parentTask = null) : base(title, description, progressBarType, progressMaxValue, progressCurrentValue)
        {
            using (_logger.Trace(new
            {
                title,
                description,
                progressBarType,
                progressMaxValue,
                progressCurrentValue,
                parentTask,
            }, Tuple.Create("traceLevel", "5")))
            {
                ParentTask = parentTask;
            }
        }

        /// <summary>
        /// Newtonsoft uses this private constructor when deserializing, so the restored task keeps
        /// its taskId through the base constructor.
        /// </summary>
        [JsonConstructor]
        private WaitOperationTaskWithChildren(Guid taskId, string title, string description, WaitFormProgressBarType progressBarType, int? progressMaxValue = null, int progressCurrentValue = 0, WaitOperationTaskWithChildren parentTask = null) : base(taskId, title, description, progressBarType, progressMaxValue, progressCurrentValue)
        {
            using (_logger.Trace(new
            {
                taskId,
                title,
                description,
                progressBarType,
                progressMaxValue,
                progressCurrentValue,
                parentTask,
            }, Tuple.Create("traceLevel", "5")))
            {
                ParentTask = parentTask;
            }
        }

        /// <summary>
        /// Kept out of JSON, so serializing a child task does not also serialize its chain of
        /// parents.
        /// </summary>
        [JsonIgnore]
        public WaitOperationTaskWithChildren ParentTask
        {
            get
            {
                using (_logger.Trace(new
                {
                }, Tuple.Create("traceLevel", "5")))
                {
                    return _parentTask;
                }
            }
            // The private setter means the parent is set only by the constructors or by the
            // sub-task factories below.
            private set
            {
                using (_logger.Trace(new
                {
                    value
                }, Tuple.Create("traceLevel", "5")))
                {
                    _parentTask = value;
                }
            }
        }

        public void AsParentTask(Action action)
        {
            using (_logger.Trace(new
            {
                action
            }, Tuple.Create("traceLevel", "5")))
            {
                // Wraps the action to return null, so the ambient-parent logic lives only in the
                // generic overload.
                AsParentTask<object>(() =>
                {
                    action();
                    return null;
                });
            }
        }

        public async Task AsParentTaskAsync(Func<Task> action)
        {
            using (_logger.Trace(new
            {
                action
            }, Tuple.Create("traceLevel", "5")))
            {
                // Same wrapping as the synchronous overload, awaiting the action before returning
                // null.
                await AsParentTaskAsync<object>(async () =>
                {
                    await action();
                    return null;
                });
            }
        }

        public T AsParentTask<T>(Func<T> action)
        {
            using (_logger.Trace(new
            {
                action
            }, Tuple.Create("traceLevel", "5")))
            {
                // Set and StepUp are paired around the action: this task is the ambient parent
                // while the action runs.
                WaitOperationUpdateChannel.SetAmbientParentTask(this);
                var result = action();
                // Reached only when the action returns normally.
                WaitOperationUpdateChannel.StepUpAmbientParentTask();
                return result;
            }
        }

        public async Task<T> AsParentTaskAsync<T>(Func<Task<T>> action)
        {
            using (_logger.Trace(new
            {
                action
            }, Tuple.Create("traceLevel", "5")))
            {
                WaitOperationUpdateChannel.SetAmbientParentTask(this);
                // The action is awaited, so StepUp runs after the asynchronous work finishes, not
                // when the action first returns its Task.
                var result = await action();
                WaitOperationUpdateChannel.StepUpAmbientParentTask();
                return result;
            }
        }

        public MeasuredWaitOperationTask CreateMeasuredSubTask(string title, int progressMaxValue)
        {
            using (_logger.Trace(new
            {
                title, progressMaxValue
            }, Tuple.Create("traceLevel", "5")))
            {
                // The sub-task has no description, and it starts with its progress maximum set to
                // progressMaxValue.
                var measuredWaitOperationTask = new MeasuredWaitOperationTask(title, null, progressMaxValue: progressMaxValue) { ParentTask = this };
                return measuredWaitOperationTask;
            }
        }

        public IndeterminateWaitOperationTask CreateIndeterminateSubTask(string title)
        {
            using (_logger.Trace(new
            {
                title
            }, Tuple.Create("traceLevel", "5")))
            {
                // Same pattern as the measured sub-task, with no description and no progress
                // maximum.
                var indeterminateWaitOperationTask = new IndeterminateWaitOperationTask(title, null) { ParentTask = this };
                return indeterminateWaitOperationTask;
            }
        }
    }
}
