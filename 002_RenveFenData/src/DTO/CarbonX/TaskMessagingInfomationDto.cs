using System;
using System.Collections.Generic;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Provides access to task header, message, and attachment data for task-related operations.
    /// </summary>
    /// <remarks>This class aggregates information about a task, its message, and any associated attachments.
    /// Use the constructor to initialize an instance with a task header, and optionally provide task message and
    /// attachment details.</remarks>
    public class TaskMessagingInfomationDto
    {
        #region //// Fields ////

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(TaskMessagingInfomationDto));
        private readonly TaskHeader _taskHeader;
        private readonly TaskMessage _taskMessage;
        private readonly IEnumerable<TaskMessageAttachment> _taskMessageAttachments;

        #endregion

        #region //// Constructor ////

        /// <summary>
        /// Initializes a new instance of the TaskMessagingInfomationDto class with the specified task header.
        /// </summary>
        /// <param name="taskHeader">The task header containing information about the task. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if taskHeader is null.</exception>
        public TaskMessagingInfomationDto(TaskHeader taskHeader)
        {
            // Every instance has a header, because the three-argument constructor runs this one
            // first.
            _taskHeader = taskHeader ?? throw new ArgumentNullException(nameof(taskHeader));
        }

        /// <summary>
        /// Initializes a new instance of the TaskMessagingInfomationDto class with the specified task header, task
        /// message and message attachments.
        /// </summary>
        /// <param name="taskHeader">The task header containing metadata about the task. Cannot be null.</param>
        /// <param name="taskMessage">The message content associated with the task. Cannot be null.</param>
        /// <param name="taskMessageAttachments">A collection of attachments related to the task message. May be null if there are no attachments.</param>
        /// <exception cref="ArgumentNullException">Thrown if taskHeader or taskMessage is null.</exception>
        public TaskMessagingInfomationDto(TaskHeader taskHeader, TaskMessage taskMessage, IEnumerable<TaskMessageAttachment> taskMessageAttachments) : this(taskHeader)
        {
            // Runs after the header check, so a null header is reported before a null message.
            _taskMessage = taskMessage ?? throw new ArgumentNullException(nameof(taskMessage));
            // Only the message is required here; a null attachment collection is stored as is and
            // is not replaced by an empty one.
            _taskMessageAttachments = taskMessageAttachments;
        }

        #endregion

        #region //// Properties ////

        #region //// Public ////

        /// <summary>
        /// Gets the task header associated with the current task.
        /// </summary>
        public TaskHeader TaskHeader
        {
            get
            {
                return _taskHeader;
            }
        }

        /// <summary>
        /// Gets the message associated with a task.
        /// </summary>
        public TaskMessage TaskMessage
        {
            get
            {
                // Null when the single-argument constructor was used.
                return _taskMessage;
            }
        }

        /// <summary>
        /// Gets the collection of attachments associated with the current task's messages.
        /// </summary>
        public IEnumerable<TaskMessageAttachment> TaskMessageAttachments
        {
            get
            {
                // Null both when the header-only constructor was used and when null was passed for
                // attachments, so callers must check before enumerating.
                return _taskMessageAttachments;
            }
        }
        #endregion

        #endregion
    }
}
