/*
 * Holds one task record for a recipient user, with an optional sender, a due date, a completion
 * state and audit fields, mapped through data annotations. The constructor gives each new instance
 * a fresh Guid key, local creation and modification times, an active flag and empty archive and
 * message lists. ToString builds a one-line summary and reports entry, result or exception through
 * TraceEnter and TraceLeave, which share the static Log adapter. TraceEnter must run first because
 * its timestamp is passed on to TraceLeave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenveFen.Data;
using RenveFen.Data.DataAnnotations;
using RenveFen.Data.Filters;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Security;
using ListItem = System.Web.UI.WebControls.ListItem;
using static RenveFen.Framework.Common;

namespace RenveFen.Framework.Model
{
    public class TaskHeader
    {
        /// <summary>
        /// One logger for the class, shared by every instance and by both trace helpers.
        /// </summary>
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TaskHeader));

        /// <summary>
        /// The key is a Guid assigned in the constructor, so a new task has its identity before it
        /// is ever stored.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Task header ID")]
        public System.Guid TaskHeaderID { get; set; }

        /// <summary>
        /// Both length limits are 10; change them together so the column size and the validation
        /// check agree. AllowEmptyStrings lets an empty type pass validation, but null still fails.
        /// </summary>
        [MaxLength(10)]
        [StringLength(10)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Task type")]
        public string TaskType { get; set; }

        /// <summary>
        /// A null sender is shown as "RenveFen" by ToString.
        /// </summary>
        [Display(Name = "Sender ID")]
        public int? SenderID { get; set; }

        [Required]
        [Display(Name = "Recipient ID")]
        public int RecipientID { get; set; }

        [Display(Name = "Associated header ID")]
        public int? AssociatedHeaderID { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Associated calculation")]
        public string AssociatedCalculation { get; set; }

        [Display(Name = "Due date")]
        public DateTime? DueDate { get; set; }

        [Required]
        [Display(Name = "Is done")]
        public bool IsDone { get; set; }

        [Display(Name = "Date completed")]
        public DateTime? DateCompleted { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }


        /// <summary>
        /// Both collections start empty in the constructor, so callers can add archives or messages
        /// without a null check.
        /// </summary>
        public ICollection<TaskArchive> TaskArchive { get; set; }
        public ICollection<TaskMessage> TaskMessage { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }
        public User Recipient { get; set; }
        public User Sender { get; set; }

        public TaskHeader()
        {
            TaskHeaderID = System.Guid.NewGuid();
            IsDone = default(bool);
            // DateTime.Now gives local time; the created and modified stamps come from separate
            // calls and can differ by a few ticks.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            TaskArchive = new List<TaskArchive>();
            TaskMessage = new List<TaskMessage>();
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // Example: SenderID null, RecipientID 42, IsDone false and AssociatedCalculation
                // "X" give "RenveFen -> 42 | NOT Done | X"; a null calculation leaves the last
                // field empty.
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0} -> {1} | {2} | {3}",
                    SenderID.HasValue ? SenderID.ToString() : "RenveFen",
                    RecipientID,
                    IsDone ? "Done" : "NOT Done",
                    AssociatedCalculation
                );
            }
            catch (Exception ex)
            {
                // The exception is recorded under the name $exception and then rethrown with its
                // original stack.
                TraceLeave("ToString()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("ToString()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // Returns 0 when tracing is off for this method, so no clock reading is taken and
            // nothing is logged on entry.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            if (!Log.ShouldTrace(methodName, traceConfig, null, null))
            {
                return 0;
            }

            Log.TraceEnter(methodName, traceConfig, null, null);
            return Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string methodName, long startTimestamp, string name, object value)
        {
            // Tracing is checked again with the result name and value attached, so the leave
            // record is decided separately from TraceEnter; a start value of 0 is passed through
            // unchanged when entry tracing was off.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] names = { name };
            object[] values = { value };
            if (Log.ShouldTrace(methodName, traceConfig, names, values))
            {
                Log.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
        }
    }
}
