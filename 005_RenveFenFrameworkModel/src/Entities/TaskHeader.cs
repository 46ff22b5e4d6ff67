/*
 * Represents a task sent to a recipient user, optionally from a sender, with its type, title, due
 * date, completion state and review stage; it owns its archive entries and messages. The
 * constructor gives each instance a new Guid key, sets it to not done and active, stamps local
 * times and starts both child lists empty. ToString renders the sender, recipient, done state and
 * associated calculation on one line, traced on entry and exit through the type's logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class TaskHeader : ModifiedFieldsWithActiveBaseObject
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaskHeader));

        #region Constructor
        public TaskHeader()
        {
            // The Guid key is created here rather than by the database, so a new task already has
            // its id as soon as it is constructed.
            TaskHeaderID = Guid.NewGuid();
            IsDone = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            TaskArchive = new List<TaskArchive>();
            TaskMessage = new List<TaskMessage>();
        }

        #endregion

        #region Assigned from DB

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Task header ID")]
        public Guid TaskHeaderID { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Because AllowEmptyStrings is set, an empty string passes validation but null does not;
        /// both length attributes cap the value at 10 characters.
        /// </summary>
        [MaxLength(10)]
        [StringLength(10)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Task type")]
        public string TaskType { get; set; }

        /// <summary>
        /// Null when the task has no sending user; ToString then shows "RenveFen" as the sender.
        /// </summary>
        [Display(Name = "Sender ID")]
        public int? SenderID { get; set; }

        /// <summary>
        /// A required int, while SenderID is nullable: every task has a recipient, but a sender is
        /// optional.
        /// </summary>
        [Required]
        [Display(Name = "Recipient ID")]
        public int RecipientID { get; set; }

        /// <summary>
        /// Nullable, so a task need not point at a header.
        /// </summary>
        [Display(Name = "Associated header ID")]
        public int? AssociatedHeaderID { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Associated calculation")]
        public string AssociatedCalculation { get; set; }

        [Display(Name = "Title")]
        public string Title { get; set; }

        [Display(Name = "Due date")]
        public DateTime? DueDate { get; set; }

        [Required]
        [Display(Name = "Is done")]
        public bool IsDone { get; set; }

        /// <summary>
        /// The state of the request (e.g. 6 or 7 for a tax return review request).
        /// </summary>
        [Display(Name = "State type ID")]
        public int StateTypeID { get; set; }

        /// <summary>
        /// The review stage the request was sent to (external review or approver).
        /// </summary>
        [Display(Name = "Reviewing stage")]
        public ReviewingStage ReviewingStage { get; set; }

        /// <summary>
        /// Nullable like DueDate; this class does not set it when IsDone changes.
        /// </summary>
        [Display(Name = "Date completed")]
        public DateTime? DateCompleted { get; set; }

        #endregion

        #region Navigation Properties

        public ICollection<TaskArchive> TaskArchive { get; set; }
        public ICollection<TaskMessage> TaskMessage { get; set; }
        /// <summary>
        /// Navigation property for RecipientID; Sender is the navigation property for the nullable
        /// SenderID.
        /// </summary>
        public User Recipient { get; set; }
        public User Sender { get; set; }

        #endregion

        #region ToString

        public override string ToString()
        {
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            if (logger.ShouldTrace("ToString()", traceLevel, null, null))
            {
                logger.TraceEnter("ToString()", traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                // With SenderID null, RecipientID 42, IsDone false and AssociatedCalculation
                // "RTC", the result is "RenveFen -> 42 | NOT Done | RTC"; a null
                // AssociatedCalculation leaves the last field empty.
                result = String.Format(System.Globalization.CultureInfo.InvariantCulture
                                        , "{0} -> {1} | {2} | {3}", (SenderID is null ? "RenveFen" : SenderID.ToString()), RecipientID, IsDone ? "Done" : "NOT Done", AssociatedCalculation);
            }
            catch (Exception ex)
            {
                // The exception is traced under "$exception", then rethrown with a bare throw so
                // its stack trace is kept.
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };

                if (logger.ShouldTrace("ToString()", traceLevel, errorNames, errorValues))
                {
                    logger.TraceLeave("ToString()", traceLevel, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }

                throw;
            }

            // The formatted line is traced as the result under a null name before it is returned.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };

            if (logger.ShouldTrace("ToString()", traceLevel, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }

        #endregion
    }
}
