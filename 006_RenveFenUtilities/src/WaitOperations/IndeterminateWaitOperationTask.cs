namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>Class <see cref="IndeterminateWaitOperationTask"/> represents an indeterminate wait operation task with children.</summary>
    public class IndeterminateWaitOperationTask : WaitOperationTaskWithChildren
    {
        public IndeterminateWaitOperationTask(string title, string description)
            : base(title, description, WaitFormProgressBarType.Indeterminate)
        {
        }

        /// <summary>Method <see cref="UpdateTask"/> updates the task.</summary>
        /// <param name="description">The description to be set.</param>
        /// <returns>The task with the properties updated accordingly.</returns>
        public IndeterminateWaitOperationTask UpdateTask(string description)
        {
            // Only the description is set, since an indeterminate task has no progress value to
            // report.
            this.Description = description;

            // Returning this instance lets a caller chain further calls on the same task.
            return this;
        }
    }
}
