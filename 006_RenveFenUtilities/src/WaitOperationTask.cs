/*
 * Models a unit of work shown while waiting, with a fixed title, a changeable description, and
 * progress that is either measured against a maximum or indeterminate. Static factories create
 * root tasks, while instance factories create sub-tasks linked to the calling task through
 * ParentTask. AsParentTask registers the task as the ambient parent on WaitOperationUpdateChannel
 * while a callback runs, then steps that ambient parent back up.
 */
using System;
using System.Windows.Forms;

namespace RenveFen.Utilities
{
    public class WaitOperationTask
    {
        private readonly Guid _taskId;
        private readonly string _title;
        private string _description;
        private int _progressCurrentValue;
        /// <summary>
        /// Null when no maximum is known, which is the case for the indeterminate tasks built by
        /// the factories below.
        /// </summary>
        private readonly int? _progressMaxValue;
        private readonly WaitFormProgressBarType _progressBarType;
        /// <summary>
        /// Root tasks from the static factories leave this null, and the sub-task factories set it
        /// to the task they were called on.
        /// </summary>
        private WaitOperationTask _parentTask;


        public static MeasuredWaitOperationTask CreateMeasuredTask(string title
          , int progressMaxValue)
        {
            // Progress starts at 0, so a task created with progressMaxValue 50 reports 0 of 50
            // until ProgressCurrentValue is raised through its protected setter.
            var ret = new MeasuredWaitOperationTask(title, null, progressMaxValue, 0);
            return ret;
        }

        public static IndeterminateWaitOperationTask CreateIndeterminateTask(string title)
        {
            var ret = new IndeterminateWaitOperationTask(title, null);
            return ret;
        }

        public MeasuredWaitOperationTask CreateMeasuredSubTask(string title, int progressMaxValue)
        {
            var ret = new MeasuredWaitOperationTask(title, null, progressMaxValue, 0)
            {
                ParentTask = this
            };
            return ret;
        }

        public IndeterminateWaitOperationTask CreateIndeterminateSubTask(string title)
        {
            var ret = new IndeterminateWaitOperationTask(title, null)
            {
                ParentTask = this
            };
            return ret;
        }

        public void AsParentTask(Action action)
        {
            // Wraps the action in a function returning null, so both overloads share one
            // set-and-step-up sequence.
            AsParentTask<object>(() =>
            { 
                action();
                return null;
            });
        }

        public T AsParentTask<T>(Func<T> action)
        {
            // The ambient parent is set before the callback, so code run inside it sees this task
            // as the parent. The step-up runs after the callback returns and before its result is
            // handed back.
            WaitOperationUpdateChannel.SetAmbientParentTask(this);
            var ret = action();
            WaitOperationUpdateChannel.StepUpAmbientParentTask();
            return ret;
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, matching JSON properties to
        /// parameters by name. Description and current progress are assigned through their
        /// protected setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private WaitOperationTask(Guid taskId, string title, string description
            , WaitFormProgressBarType progressBarType, int? progressMaxValue = null
            , int progressCurrentValue = 0
            , WaitOperationTask parentTask = null)
        {
            _taskId = taskId;
            _title = title;
            Description = description;
            _progressBarType = progressBarType;
            _progressMaxValue = progressMaxValue;
            ProgressCurrentValue = progressCurrentValue;
            ParentTask = parentTask;
        }

        public Guid TaskId
        { 
            get
            {
                return _taskId;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
        }

        public string Description
        { 
            get
            {
                return _description;
            }
            protected set
            {
                _description = value;
            }
        }

        public int ProgressCurrentValue
        {
            get
            {
                return _progressCurrentValue;
            }
            protected set
            {
                _progressCurrentValue = value;
            }
        }

        public int? ProgressMaxValue
        {
            get
            {
                return _progressMaxValue;
            }
        }

        public WaitFormProgressBarType ProgressBarType
        { 
            get
            {
                return _progressBarType;
            }
        }

        public WaitOperationTask ParentTask
        { 
            get
            {
                return _parentTask;
            }
            private set
            {
                _parentTask = value;
            }
        }
    }
}
