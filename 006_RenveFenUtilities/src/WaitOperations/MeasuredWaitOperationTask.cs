namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>Class <see cref="MeasuredWaitOperationTask"/> represents a measured wait operation task with children.</summary>
    public class MeasuredWaitOperationTask : WaitOperationTaskWithChildren
    {
        public MeasuredWaitOperationTask(string title, string description, int progressMaxValue, int progressCurrentValue = 0)
            : base(title, description, WaitFormProgressBarType.Measured, progressMaxValue, progressCurrentValue)
        {
        }

        /// <summary>Method <see cref="UpdateTask"/> updates the task.</summary>
        /// <param name="description">The description to be set.</param>
        /// <param name="progressCurrentValue">The current value of progress (State).</param>
        /// <returns>The task with the properties updated accordingly.</returns>
        public WaitOperationTask UpdateTask(string description, int progressCurrentValue)
        {
            this.Description = description;
            // The progress value is stored as given, with no range check against any maximum.
            this.ProgressCurrentValue = progressCurrentValue;

            // The return type is the base WaitOperationTask, so chaining loses the measured type
            // unless the caller casts.
            return this;
        }
    }
}
