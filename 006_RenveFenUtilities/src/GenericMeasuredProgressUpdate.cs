using System;

using JetBrains.Annotations;

namespace RenveFen.Utilities
{
	/// <summary>
	///     Provides a UI progress value update, where a control (progress bar) is used
	///     To show what units of a total have been completed
	/// </summary>
	public class GenericMeasuredProgressUpdate : GenericProgressUpdate
    {
        #region "Fields"

        readonly string taskNameText;
        readonly int valueValue;
        readonly int totalValue;

        #endregion

        #region "Construction"

        /// <summary>
        /// Creates a new instance of a GenericProgressUpdate. This will contain information about what
        /// has just happened in the task with which it is associated and can be reused in many tasks
        /// </summary>
        /// <param name="taskName">The name of the progress reporting task</param>
        /// <param name="value">The number of work units currently completed for the current task</param>
        /// <param name="total">The total number of work units to be completed for the current task</param>
        public GenericMeasuredProgressUpdate(string taskName, int value, int total)
        {
			// Nothing is validated: value may be negative, may exceed total, and total may be
			// zero.
			this.taskNameText = taskName;
			this.valueValue = value;
			this.totalValue = total;
		}

		#endregion

		#region "Props"

		/// <summary>
		/// Gets the name of the progress reporting task
		/// </summary>
		public string TaskName
		{
			get
			{
				return taskNameText;
			}
		}

		/// <summary>
		/// Gets the number of work units currently completed for the current task
		/// </summary>
		public int Value
		{
			get
			{
				return valueValue;
			}
		}

		/// <summary>
		/// Gets the total number of work units to be completed for the current task
		/// </summary>
		public int Total
		{
			get
			{
				return totalValue;
			}
		}

		/// <summary>
		/// Gets the value of the control expressed as a percentage of the total value
		/// </summary>
		public double ValueAsPercentage
		{
			get
			{
				// The cast applies to Value before dividing, so this is floating-point division: 3
				// of 4 gives 75.0. A total of zero gives Infinity, or NaN when value is also zero,
				// instead of throwing. Results are not clamped, so 5 of 4 gives 125.0.
				return (double) Value/Total*100.0;
			}
		}

        #endregion

        #region "Logging Methods"

        /// <summary>
        /// Gets an IProgress implementation which does nothing with the supplied progress updates
        /// This will consume the generated progress updates without doing anything with them
        /// </summary>
        [NotNull]
        public static IProgress<GenericMeasuredProgressUpdate> NullLogger
        {
			get
			{
				// Each access returns a new instance whose handler discards every update.
				return new Progress<GenericMeasuredProgressUpdate>(update => { });
			}
        }

        #endregion
	}
}
