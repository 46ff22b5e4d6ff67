namespace RenveFen.Utilities
{
    /// <summary>
    /// Provides a UI progress value update, where a control (progress bar) is used
    /// To show what units of a total have been completed, as well as a dynamic
    /// message to show the current processing step
    /// </summary>
    public class GenericMeasuredProgressUpdateWithMessage : GenericMeasuredProgressUpdate
    {
        #region "Fields"

        /// <summary>
        /// IProgress&lt;T&gt; is contravariant, so the inherited NullLogger can be passed where an
        /// IProgress of this subtype is expected.
        /// </summary>
        readonly string messageText;

        #endregion

        #region "Construction"

        /// <summary>
        /// Creates a new instance of a GenericProgressUpdate. This will contain information about what
        /// has just happened in the task with which it is associated and can be reused in many tasks
        /// </summary>
        /// <param name="taskName">The name of the progress reporting task</param>
        /// <param name="value">The number of work units currently completed for the current task</param>
        /// <param name="total">The total number of work units to be completed for the current task</param>
        /// <param name="message">The message to display for the current progress indicator</param>
        public GenericMeasuredProgressUpdateWithMessage(string taskName, int value, int total, string message)
            : base(taskName, value, total)
        {
			// The base constructor has already stored the task name, value and total. A null
			// message is kept unchanged.
			this.messageText = message;
		}

		#endregion

		#region "Props"
		/// <summary>
        /// Gets the message text associated with the current step
        /// </summary>
        public string Message
        {
			get
			{
				return messageText;
			}
        }

        #endregion
    }
}
