namespace RenveFen.Data.DTO.CarbonX
{

	/// <summary>
	/// Carries a request to move one period's calculation state forward or backward. The setters
	/// are public, so any field can be replaced after construction.
	/// </summary>
	public class MoveCalculationStateDto
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MoveCalculationStateDto"/> class.
		/// </summary>
		/// <param name="periodId">The period ID.</param>
		/// <param name="forwardDirection">if set to <c>true</c> [forward direction].</param>
		/// <param name="taskMessagingInfomation">The task messaging infomation.</param>
		/// <param name="lockInfo">The lock information.</param>
		public MoveCalculationStateDto(
			int periodId,
			bool forwardDirection,
			TaskMessagingInfomationDto taskMessagingInfomation,
			LockInfo lockInfo)
		{
			// The constructor stores each argument as given, with no null or range checks, so a
			// null messaging or lock object passes straight through.
			PeriodId = periodId;
			ForwardDirection = forwardDirection;
			TaskMessagingInfomation = taskMessagingInfomation;
			LockInfo = lockInfo;
		}

		/// <summary>
		/// Gets or sets the period ID.
		/// </summary>
		public int PeriodId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [forward direction].
		/// </summary>
		public bool ForwardDirection { get; set; }

		/// <summary>
		/// Gets or sets the task messaging infomation.
		/// </summary>
		public TaskMessagingInfomationDto TaskMessagingInfomation { get; set; }

		/// <summary>
		/// Gets or sets the lock information.
		/// </summary>
		public LockInfo LockInfo { get; set; }
	}
}
