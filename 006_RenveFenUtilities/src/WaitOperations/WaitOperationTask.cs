/*
 * Describes the progress of a wait operation: the static factories build a measured or an
 * indeterminate task with a null description, and each task carries an id, a fixed title, bar type
 * and maximum, plus a description and current value that only derived classes can set.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;
using Newtonsoft.Json;

namespace RenveFen.Utilities.WaitOperations
{

	public class WaitOperationTask
	{
		/// <summary>
		/// The task starts at a current value of zero against the given maximum.
		/// </summary>
		public static MeasuredWaitOperationTask CreateMeasuredTask(string title, int progressMaxValue)
		{
			return new MeasuredWaitOperationTask(title, null, progressMaxValue, 0);
		}

		public static IndeterminateWaitOperationTask CreateIndeterminateTask(string title)
		{
			return new IndeterminateWaitOperationTask(title, null);
		}

		/// <summary>
		/// A new task gets its own id.
		/// </summary>
		protected WaitOperationTask(string title, string description, WaitFormProgressBarType progressBarType, int? progressMaxValue = null, int progressCurrentValue = 0)
			: this(Guid.NewGuid(), title, description, progressBarType, progressMaxValue, progressCurrentValue)
		{
		}

		/// <summary>
		/// JSON deserialization uses this constructor, so a task keeps its stored id instead of
		/// getting a new one from the other constructor.
		/// </summary>
		[JsonConstructor]
		protected WaitOperationTask(Guid taskId, string title, string description, WaitFormProgressBarType progressBarType, int? progressMaxValue = null, int progressCurrentValue = 0)
		{
			TaskId = taskId;
			_title = title;
			Description = description;
			_progressBarType = progressBarType;
			_progressMaxValue = progressMaxValue;
			ProgressCurrentValue = progressCurrentValue;
		}

		/// <summary>
		/// Code in the same assembly can reassign the id through the internal setter after
		/// construction.
		/// </summary>
		public Guid TaskId { get; internal set; }

		public string Title { get { return _title; } }

		public string Description { get; protected set; }

		public int ProgressCurrentValue { get; protected set; }

        public int? ProgressMaxValue { get { return _progressMaxValue; } }

        public WaitFormProgressBarType ProgressBarType { get { return _progressBarType; } }

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(WaitOperationTask));

		private readonly string _title;
		private readonly int? _progressMaxValue;
		private readonly WaitFormProgressBarType _progressBarType;

	}

}
