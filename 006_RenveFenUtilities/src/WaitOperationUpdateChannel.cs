using System;
using System.Runtime.Remoting.Messaging;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Used to communicate wait operation updates from one application component or process to another.
    /// </summary>
    public class WaitOperationUpdateChannel
    {
        /// <summary>
        /// Call context key used to set and retrieve the current WaitOperationUpdateChannel object.
        /// </summary>
        public const string WaitOperationUpdateChannelCallContextKey = "WaitOperationUpdateChannel";

        /// <summary>
        /// Call context key used to set and retrieve the current wait operation id.
        /// </summary>
        public const string WaitOperationIdCallContextKey = "WaitOperationId";

        /// <summary>
        /// Http header name that contains the wait operation id.
        /// </summary>
        public const string WaitOperatiobIdHttpHeaderName = "X-RenveFen-WaitOperationId";

        /// <summary>
        /// Call context key used to store the ambient parent task.
        /// </summary>
        public const string WaitOperationAmbientParentTaskCallContextKey = "WaitOperationAmbientParentTask";

        /// <summary>
        /// A null object implementation of WaitOperationUpdateChannel.
        /// </summary>
        private static readonly WaitOperationUpdateChannel NullUpdateChannel = new WaitOperationUpdateChannel(Guid.Empty, (guid, task) => { }, (guid, task) => { });

        /// <summary>
        /// An action delegate that when executed, sends an update to the associated UI that displays wait operation status updates.
        /// </summary>
        readonly Action<Guid, WaitOperationTask> _updateAction;

        /// <summary>
        /// An action delegate that when executed, removes task object because the wait operation has been completed.
        /// </summary>
        readonly Action<Guid, WaitOperationTask> _clearTaskAction;

        /// <summary>
        /// The key to use to identify the current instance of this object.
        /// </summary>
        readonly Guid? _key;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="key">The key to use to identify the current instance of this object.</param>
        /// <param name="updateAction">An action delegate that when executed, sends an update to the associated UI that displays wait operation status updates.</param>
        /// <param name="clearTaskAction">An action delegate that when executed, removes task object because the wait operation has been completed.</param>
        private WaitOperationUpdateChannel(Guid key, Action<Guid, WaitOperationTask> updateAction, Action<Guid, WaitOperationTask> clearTaskAction)
        {
            _key = key;
            _updateAction = updateAction;
            _clearTaskAction = clearTaskAction;
        }

        /// <summary>
        /// Send an update to the client update method.
        /// </summary>
        /// <param name="task">The task object that contains the latest values of the wait operation's title, progress, message, etc.</param>
        public void SendUpdate(WaitOperationTask task)
        {
            if (_key != null)
                _updateAction((Guid)_key, task);
        }

        /// <summary>
        /// Notify clients to remove the task because the wait operation has been completed.
        /// </summary>
        /// <param name="task">The task object to remove because the wait operation has been completed.</param>
        public void ClearTask(WaitOperationTask task)
        {
            if (_key != null)
            {
                // The null check sits inside the key check, so a null task is rejected only when a
                // key is present.
                if (task == null)
                    throw new ArgumentNullException(nameof(task));

                // The clear delegate runs before the ambient parent is touched. If it throws, the
                // ambient parent stays set to the finished task.
                _clearTaskAction((Guid)_key, task);

                var parentTask = GetAmbientParentTask();
                // Matched by TaskId rather than by reference. The ambient parent is dropped only
                // when the finished task is that parent; clearing one of its subtasks leaves the
                // parent in place for later siblings.
                if (parentTask != null && parentTask.TaskId == task.TaskId)
                    ClearAmbientParentTask();
            }
        }

        /// <summary>
        /// Sets (or overwrites) the ambient (current) parent wait operation task. This is a way that calls from one method to another can identify
        /// the current parent WaitOperationTask ancestor.
        /// </summary>
        /// <param name="task">The current ancestor wait operation task.</param>
        public static void SetAmbientParentTask(WaitOperationTask task)
        {
            // Logical call context data flows to async continuations and threads started from
            // here. A value set inside an awaited callee does not flow back to the caller, so
            // callers must set their own parent.
            CallContext.LogicalSetData(WaitOperationAmbientParentTaskCallContextKey, task);
        }

        /// <summary>
        /// Gets the ambient (current) parent wait operation task. This is a way that calls from one method to another can identify
        /// the current parent WaitOperationTask ancestor.
        /// </summary>
        /// <returns>The ambient (current) parent wait operation task.</returns>
        public static WaitOperationTask GetAmbientParentTask()
        {
            return CallContext.LogicalGetData(WaitOperationAmbientParentTaskCallContextKey) as WaitOperationTask;
        }

        /// <summary>
        /// Creates a new MeasuredWaitOperationTask and adds it as a subtask of the ambient parent WaitOperationTask. This method to create new tasks
        /// should always be used in preference to using the WaitOperationTask constuctor directly.
        /// </summary>
        /// <param name="title">The title of the new task.</param>
        /// <param name="progressMaxValue">The maximum number for the progress of the task.</param>
        /// <returns>The newly created wait operation task.</returns>
        public static MeasuredWaitOperationTask CreateMeasuredTask(string title, int progressMaxValue)
        {
            MeasuredWaitOperationTask measuredTask;
            var parentTask = GetAmbientParentTask();
            // With no ambient parent, the new task becomes a root task with no parent and a
            // starting progress of 0.
            if (parentTask == null)
                measuredTask = new MeasuredWaitOperationTask(title, null, progressMaxValue, 0);
            else
                measuredTask = parentTask.CreateMeasuredSubTask(title, progressMaxValue);

            return measuredTask;
        }

        /// <summary>
        /// Creates a new IndeterminateWaitOperationTask and adds it as a subtask of the ambient parent WaitOperationTask. This method to create new tasks
        /// should always be used in preference to using the WaitOperationTask constuctor directly.
        /// </summary>
        /// <param name="title">The title of the new task.</param>
        /// <returns>The newly created wait operation task.</returns>
        public static IndeterminateWaitOperationTask CreateIndeterminateTask(string title)
        {
            IndeterminateWaitOperationTask indeterminateTask;
            // Same rule as CreateMeasuredTask: with no ambient parent the task is a root task,
            // otherwise a subtask of that parent.
            var parentTask = GetAmbientParentTask();
            if (parentTask == null)
                indeterminateTask = new IndeterminateWaitOperationTask(title, null);
            else
                indeterminateTask = parentTask.CreateIndeterminateSubTask(title);

            return indeterminateTask;
        }

        /// <summary>
        /// Sets the ambient parent task to the current ambient parent task's parent task. This method should be used when returning from a method that
        /// calls SetAmbientParentTask so that the ambient parent task does not go out of sync.
        /// </summary>
        public static void StepUpAmbientParentTask()
        {
            var parentTask = GetAmbientParentTask();
            // At a root task, or when nothing is set, nothing changes. Stepping up never clears
            // the ambient parent, so ClearAmbientParentTask is needed to drop the root.
            if (parentTask?.ParentTask != null)
                SetAmbientParentTask(parentTask.ParentTask);
        }

        /// <summary>
        /// Clear the ambient (current) parent wait operation task.
        /// </summary>
        public static void ClearAmbientParentTask()
        {
            // FreeNamedDataSlot removes the key from both the logical and the non-logical call
            // context.
            CallContext.FreeNamedDataSlot(WaitOperationAmbientParentTaskCallContextKey);
        }

        /// <summary>
        /// Gets the wait operation update channel.
        /// </summary>
        /// <returns>The WaitOperationUpdateChannel object from the call context.</returns>
        public static WaitOperationUpdateChannel GetWaitOperationUpdateChannel()
        {
            // Never returns null. Without a channel in the call context, callers get the shared
            // null channel, whose delegates discard every update and clear, so they can call
            // SendUpdate and ClearTask without checking.
            return CallContext.LogicalGetData(WaitOperationUpdateChannelCallContextKey) as WaitOperationUpdateChannel ?? NullUpdateChannel;
        }

        /// <summary>
        /// Creates a WaitOperationUpdateChannel and adds it to the call context.
        /// </summary>
        /// <param name="updateAction">An action delegate that when executed, sends an update to the associated UI that displays wait operation status updates.</param>
        /// <param name="clearTaskAction">An action delegate that when executed, removes task object because the wait operation has been completed.</param>
        public static void CreateWaitOperationUpdateChannelIfAvailable(Action<Guid, WaitOperationTask> updateAction, Action<Guid, WaitOperationTask> clearTaskAction)
        {
            var waitOperationIdValue = CallContext.LogicalGetData(WaitOperationIdCallContextKey);
            // The channel is created only when a wait operation id is already in the call context.
            // Otherwise nothing is set, and any channel placed there earlier stays.
            if (waitOperationIdValue != null)
            {
                // The id is read through ToString, so it may be stored either as a Guid or as its
                // string form. Text that is not a Guid makes Guid.Parse throw FormatException.
                var waitOperationId = Guid.Parse(waitOperationIdValue.ToString());

                CallContext.LogicalSetData(WaitOperationUpdateChannelCallContextKey, new WaitOperationUpdateChannel(waitOperationId, updateAction, clearTaskAction));
            }
        }

        /// <summary>
        /// Clears the current wait operation update channel and wait operation id from the call context, and thus ensures that no
        /// operation status update messages are sent and no operation status UI is displayed.
        /// </summary>
        public static void ClearAllWaitOperationContext()
        {
            // Only the channel and the id are removed. The ambient parent task key is left as it
            // is and needs ClearAmbientParentTask separately.
            CallContext.FreeNamedDataSlot(WaitOperationUpdateChannelCallContextKey);
            CallContext.FreeNamedDataSlot(WaitOperationIdCallContextKey);
        }

        /// <summary>
        /// Gets the wait operation id from the call context.
        /// </summary>
        /// <returns>The value of the wait operation id from the call context.</returns>
        public static Guid? GetWaitOperationId()
        {
            var waitOperationAmbientParentContextId = CallContext.LogicalGetData(WaitOperationIdCallContextKey);
            // Returns null when no id is set. As with channel creation, a stored value that is not
            // a Guid makes Guid.Parse throw FormatException.
            return waitOperationAmbientParentContextId != null ? Guid.Parse(waitOperationAmbientParentContextId.ToString()) : (Guid?)null;
        }
    }
}
