using System;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// Wait-operation channel based on logical call-context data.
    /// </summary>
    public class WaitOperationUpdateChannel
    {
        private const string WAIT_OPERATION_UPDATE_CHANNEL_CALL_CONTEXT_KEY = "WaitOperationUpdateChannel";
        private const string WAIT_OPERATION_ID_CALL_CONTEXT_KEY = "WaitOperationId";
        private readonly Func<Guid, WaitOperationTask, Task> _updateAction;
        private readonly Func<Guid, WaitOperationTask, Task> _clearTaskAction;
        private readonly Guid? _key;
        public const string WAIT_OPERATION_ID_HTTP_HEADER_NAME = "X-RenveFen-WaitOperationId";
        private const string WAIT_OPERATION_AMBIENT_PARENT_TASK_CALL_CONTEXT_KEY = "WaitOperationAmbientParentTask";
        private static readonly WaitOperationUpdateChannel NullUpdateChannel;
        private static LoggerAdapter log;

        private WaitOperationUpdateChannel(Guid key, Func<Guid, WaitOperationTask, Task> updateAction, Func<Guid, WaitOperationTask, Task> clearTaskAction)
        {
            _key = key;
            _updateAction = updateAction;
            _clearTaskAction = clearTaskAction;
        }

        /// <summary>
        /// Sends an update asynchronously.
        /// </summary>
        /// <param name="task">The task.</param>
        public async Task SendUpdateAsync(WaitOperationTask task)
        {
            if (_key.HasValue)
            {
                await _updateAction(_key.Value, task);
            }
        }

        /// <summary>
        /// Set ambient parent task.
        /// </summary>
        /// <param name="task">a new ambient parent task</param>
        public static void SetAmbientParentTask(WaitOperationTask task)
        {
            CallContext.LogicalSetData(WAIT_OPERATION_AMBIENT_PARENT_TASK_CALL_CONTEXT_KEY, task);
        }

        /// <summary>
        /// Get ambient parent task.
        /// </summary>
        /// <returns>the current ambient parent task</returns>
        public static WaitOperationTaskWithChildren GetAmbientParentTask()
        {
            // SetAmbientParentTask accepts any WaitOperationTask, but this cast yields null unless
            // the stored task is a WaitOperationTaskWithChildren. The create methods then make a
            // top-level task.
            return CallContext.LogicalGetData(WAIT_OPERATION_AMBIENT_PARENT_TASK_CALL_CONTEXT_KEY) as WaitOperationTaskWithChildren;
        }

        /// <summary>
        /// Create a new measured wait operation task. Either as a top-level task (if this is called from within a ClientApi-method) or 
        /// as a sub-task of the ambient parent task (if this is called from within the execution of another wait operation task)
        /// </summary>
        /// <param name="title">Title of the wait operation.</param>
        /// <param name="progressMaxValue">Maximum progress value that can be reported</param>
        /// <returns>A new MeasuredWaitOperationTask</returns>
        public static MeasuredWaitOperationTask CreateMeasuredTask(string title, int progressMaxValue)
        {
            var currentAmbientTask = GetAmbientParentTask();

            // With no ambient parent the new task has a null parent, so StepUpAmbientParentTask
            // can never step above it.
            return currentAmbientTask == null
                ? new MeasuredWaitOperationTask(title, null, progressMaxValue)
                : currentAmbientTask.CreateMeasuredSubTask(title, progressMaxValue);
        }

        /// <summary>
        /// Create a new indeterminate wait operation task. Either as a top-level task (if this is called from within a ClientApi-method) or 
        /// as a sub-task of the ambient parent task (if this is called from within the execution of another wait operation task)
        /// </summary>
        /// <param name="title">Title of the wait operation</param>
        /// <returns>A new IndeterminateWaitOperationTask</returns>
        public static IndeterminateWaitOperationTask CreateIndeterminateTask(string title)
        {
            var currentAmbientTask = GetAmbientParentTask();

            return currentAmbientTask == null
                ? new IndeterminateWaitOperationTask(title, null)
                : currentAmbientTask.CreateIndeterminateSubTask(title);
        }

        /// <summary>
        /// Step up the hierarchy of tasks by setting the ambient parent task to the parent task of the ambient parent task.
        /// This method should always be called at the end of execution of a task to return to the previous task context.
        /// </summary>
        public static void StepUpAmbientParentTask()
        {
            var ambientTask = GetAmbientParentTask();
            // At the top of the hierarchy, or with no ambient task, the ambient task is left
            // unchanged rather than cleared. Only ClearAmbientParentTask or ClearTaskAsync removes
            // it.
            if (ambientTask?.ParentTask != null)
            {
                // Example: with A > B > C and C ambient, one call makes B ambient and a second
                // makes A ambient; further calls leave A in place.
                SetAmbientParentTask(ambientTask.ParentTask);
            }
        }

        /// <summary>
        /// Clear the ambient parent task.
        /// This method should always be called in the HTTP Controller to remove any ambient parent task from previous executions.
        /// </summary>
        public static void ClearAmbientParentTask()
        {
            CallContext.FreeNamedDataSlot(WAIT_OPERATION_AMBIENT_PARENT_TASK_CALL_CONTEXT_KEY);
        }

        /// <summary>
        /// Get the wait operation update channel.
        /// </summary>
        /// <returns>WaitOperationUpdateChannel instance, or a NullUpdateChannel if no wait operation update channel is available</returns>
        public static WaitOperationUpdateChannel GetWaitOperationUpdateChannel()
        {
            return CallContext.LogicalGetData(WAIT_OPERATION_UPDATE_CHANNEL_CALL_CONTEXT_KEY) as WaitOperationUpdateChannel ?? NullUpdateChannel;
        }

        /// <summary>
        /// If a wait-operation key was passed from the client, enable sending of 
        /// progress updates from this thread back to the client.
        /// </summary>
        public static void CreateWaitOperationUpdateChannelIfAvailable(Func<Guid, WaitOperationTask, Task> updateAction, Func<Guid, WaitOperationTask, Task> clearTaskAction)
        {
            // The id is read from the logical call context, so it must have been stored under
            // WaitOperationId earlier in the same logical flow. With no id nothing is stored, and
            // GetWaitOperationUpdateChannel keeps returning the null channel.
            var waitOperationId = CallContext.LogicalGetData(WAIT_OPERATION_ID_CALL_CONTEXT_KEY);
            if (waitOperationId != null)
            {
                // Guid.Parse throws FormatException if the stored value's text is not a GUID, so a
                // malformed client id fails here rather than disabling updates.
                var waitOperationGuid = Guid.Parse(waitOperationId.ToString());
                // LogicalSetData makes the channel flow into async continuations and child calls
                // started after this point.
                CallContext.LogicalSetData(WAIT_OPERATION_UPDATE_CHANNEL_CALL_CONTEXT_KEY,
                    new WaitOperationUpdateChannel(waitOperationGuid, updateAction, clearTaskAction));
            }
        }

        /// <summary>
        /// Clears all wait operation related data associated with the WaitOperationUpdateChannel with the current logical call context.
        /// </summary>
        public static void ClearAllWaitOperationContext()
        {
            // Both the channel and the id slots are freed, so a later
            // CreateWaitOperationUpdateChannelIfAvailable finds no id until one is stored again.
            // The ambient parent task slot is not touched here.
            CallContext.FreeNamedDataSlot(WAIT_OPERATION_UPDATE_CHANNEL_CALL_CONTEXT_KEY);
            CallContext.FreeNamedDataSlot(WAIT_OPERATION_ID_CALL_CONTEXT_KEY);
        }

        public async Task ClearTaskAsync(WaitOperationTask task)
        {
            if (_key.HasValue)
            {
                if (task == null)
                {
                    throw new ArgumentNullException(nameof(task));
                }
                // The clear action is awaited first, so if it throws, the ambient parent task
                // stays set.
                await _clearTaskAction(_key.Value, task);
                var ambientTask = GetAmbientParentTask();
                // The ambient task is cleared only when the cleared task is itself the ambient
                // one, matched by TaskId. Clearing a sub-task leaves its parent ambient.
                if (ambientTask != null && ambientTask.TaskId == task.TaskId)
                {
                    ClearAmbientParentTask();
                }
            }
        }


        /// <summary>
        /// Gets the wait operation id for the current thread (has been set before by CreateWaitOperationUpdateChannelIfAvailable in a previous method call in that thread).
        /// </summary>
        public static Guid? GetWaitOperationId()
        {
            var waitOperationId = CallContext.LogicalGetData(WAIT_OPERATION_ID_CALL_CONTEXT_KEY);
            // This parses the stored value on every call and, like channel creation, throws
            // FormatException on a value that is not a GUID.
            return waitOperationId != null ? (Guid?)Guid.Parse(waitOperationId.ToString()) : null;
        }

        static WaitOperationUpdateChannel()
        {
            log = LogManagerAdapter.GetLogger(typeof(WaitOperationUpdateChannel));
            // The null channel is given Guid.Empty, so _key.HasValue is true for it too and its
            // calls run the no-op actions below instead of skipping them. ClearTaskAsync therefore
            // still throws on a null task even when no client channel exists.
            NullUpdateChannel = new WaitOperationUpdateChannel(Guid.Empty, (guid, task) => Task.CompletedTask, (guid, task) => Task.CompletedTask);
        }
    }
}
