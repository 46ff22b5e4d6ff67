using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web.Security;

// ReSharper disable InconsistentNaming
namespace RenveFen.Framework.Model
{
    /// <summary>A calc review comment item.</summary>
    public class CalcReviewCommentItem 
    {
        /// <summary>Gets or sets the identifier of the calc review comment item.</summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc review comment item ID")]
        public long CalcReviewCommentItemID { get; set; }

        /// <summary>Gets or sets the identifier of the calc review comment.</summary>
        [Required]
        [Display(Name = "Calc review comment ID")]
        public int CalcReviewCommentID { get; set; }

        /// <summary>Gets or sets the sequence.</summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }

        /// <summary>Gets or sets the identifier of the created by user.</summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        /// <summary>Gets or sets created date.</summary>
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        /// <summary>Gets or sets the identifier of the modified by user.</summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        /// <summary>Gets or sets modified date.</summary>
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        /// <summary>Gets or sets the active.</summary>
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>Gets or sets the calc review comment.</summary>
        /// <value>The calc review comment.</value>
        public CalcReviewComment CalcReviewComment { get; set; }

        /// <summary>Gets or sets in created by user.</summary>
        /// <value>The in created by user.</value>
        public User CreatedByUser { get; set; }

        /// <summary>Gets or sets in modified by user.</summary>
        /// <value>The in modified by user.</value>
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Defaults for a new, unsaved item: sequence 0, both dates set to local server time,
        /// active.
        /// </summary>
        public CalcReviewCommentItem()
        {
            Sequence = 0;
            // DateTime.Now is local time, stored in a datetime column with no time zone, so
            // readers must assume the server's zone.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        /// <summary>
        /// Returns the sequence and quoted comment, for example 3:"Check rate". Entry, duration and
        /// result or exception are traced only when the logger allows it.
        /// </summary>
        public override string ToString()
        {
            var traceParameters = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (logger.ShouldTrace("ToString()", traceParameters, null, null))
            {
                logger.TraceEnter("ToString()", traceParameters, null, null);
                // The timestamp is taken only when tracing, so it stays 0 otherwise; TraceLeave is
                // guarded by ShouldTrace again, so the 0 is not meant to be reported.
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string t;
            try
            {
                // Invariant culture keeps the sequence number free of locale formatting; a null
                // Comment prints as empty quotes.
                t = string.Format(CultureInfo.InvariantCulture, "{0}:\"{1}\"", Sequence, Comment);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (logger.ShouldTrace("ToString()", traceParameters, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrown with throw; so the original stack trace is kept after tracing.
                throw;
            }

            // A null name marks the entry as the return value rather than a named argument.
            var returnNames = new string[] { null };
            var returnValues = new object[] { t };
            if (logger.ShouldTrace("ToString()", traceParameters, returnNames, returnValues))
            {
                logger.TraceLeave("ToString()", traceParameters, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return t;
        }

        /// <summary>
        /// One static logger shared by all instances, created when the type is first used.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(
               typeof(CalcReviewCommentItem));
    }
}
