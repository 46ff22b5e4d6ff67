/*
 * Models one entry inside a review comment: its sequence, text and source, keyed to the parent
 * comment. New entries start at sequence 0, active and stamped with local time. ToString renders
 * sequence and quoted text inside the same enter and leave tracing used by the other entities.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Tracer.Serilog.Adapters;

    public class CalcReviewCommentItem : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Static, so all entries share one logger, created when the type is first used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalcReviewCommentItem));

        public CalcReviewCommentItem()
        {
            // Stays zero until the caller places the entry; nothing here gives sibling entries
            // distinct values.
            this.Sequence = 0;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc review comment item ID")]
        public long Id { get; set; }

        /// <summary>
        /// Typed int to match CalcReviewComment.Id.
        /// </summary>
        [Required]
        [Display(Name = "Calc review comment ID")]
        public int CalcReviewCommentId { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Null fails validation, but an empty comment is accepted.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Where the comment item was written from (e.g. "Client").
        /// </summary>
        [Display(Name = "Source")]
        public string Source { get; set; }

        public CalcReviewComment CalcReviewComment { get; set; }

        public override string ToString()
        {
            var traceArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = default;
            // Entry is traced and timed only when the logger allows it; otherwise the timestamp
            // stays 0.
            if (logger.ShouldTrace("ToString()", traceArgs))
            {
                logger.TraceEnter("ToString()", traceArgs);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string retval;
            try
            {
                // For example, Sequence 2 with Comment "Check totals" gives 2:"Check totals", and
                // a null comment gives 2:"". The invariant culture keeps the output the same
                // whatever the current culture.
                retval = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:\"{1}\"", this.Sequence, this.Comment);
            }
            catch (Exception ex)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (logger.ShouldTrace("ToString()", traceArgs, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceArgs, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrows the original exception, keeping its stack trace, once the failure is
                // traced.
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retval };
            if (logger.ShouldTrace("ToString()", traceArgs, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceArgs, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retval;
        }
    }
}
