namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics; using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Comment attached to a tax return year and calculation group. CalculationItemID is optional,
    /// so a comment can apply to the whole group.
    /// </summary>
    public class TRComment : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Static per-type logger used only by ToString tracing.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRComment));

        /// <summary>
        /// Default constructor
        /// </summary>
        public TRComment()
        {
            // New comments default to calculation type 1 unless the caller sets another type.
            CalculationTypeID = 1;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            // Active starts true, so a new comment is live until it is deactivated.
            Active = true;
        }

        /// <summary>
        /// Gets or sets the trc omment ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trc omment ID")]
        public long TRCommentID { get; set; }

        /// <summary>
        /// Gets or sets the try ear ID
        /// </summary>
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }

        /// <summary>
        /// Gets or sets the calculation type ID
        /// </summary>
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        /// <summary>
        /// Gets or sets the calculation group ID
        /// </summary>
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Gets or sets the calculation item ID
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }

        /// <summary>
        /// Gets or sets the comment
        /// </summary>
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the calculation group
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        /// <summary>
        /// Gets or sets the calculation item
        /// </summary>
        public CalculationItem CalculationItem { get; set; }
        /// <summary>
        /// Gets or sets the calculation type
        /// </summary>
        public CalculationType CalculationType { get; set; }
        /// <summary>
        /// Gets or sets the tr year
        /// </summary>
        public TRYear TRYear { get; set; }

        /// <summary>
        /// Traced text form that returns the comment text itself.
        /// </summary>
        public override string ToString()
        {
            var traceProperties = new[] { Tuple.Create("traceLevel", "1") };
            long stopwatch = 0;
            if (logger.ShouldTrace("ToString()", traceProperties, null, null))
            {
                logger.TraceEnter("ToString()", traceProperties, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                // Formats with "{0}", so a null Comment gives an empty string rather than null.
                result= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}",
 Comment
);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (logger.ShouldTrace("ToString()", traceProperties, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrow after the leave trace so the exception reaches the caller unchanged.
                throw;
            }
            // A null result name marks this as the return value in the trace.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace("ToString()", traceProperties, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
