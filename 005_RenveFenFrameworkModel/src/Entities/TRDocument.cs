namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics; using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Supporting document stored as bytes for a tax return year. Its items link it to calculation
    /// groups or items.
    /// </summary>
    public class TRDocument : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Static per-type logger used only by ToString tracing.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRDocument));

        /// <summary>
        /// Default constructor
        /// </summary>
        public TRDocument()
        {
            // New documents default to calculation type 1.
            CalculationTypeID = 1;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Empty link list so items can be attached before saving.
            this.TRDocumentItem = new List<TRDocumentItem>();
        }

        /// <summary>
        /// Gets or sets the trd ocument ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Trd ocument ID")]
        public long TRDocumentID { get; set; }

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
        /// Gets or sets the file name
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "File name")]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the supporting document
        /// </summary>
        [Required]
        [Display(Name = "Supporting document")]
        public byte[] SupportingDocument { get; set; }

        /// <summary>
        /// Gets or sets the trd ocument item
        /// </summary>
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; }
        /// <summary>
        /// Gets or sets the calculation type
        /// </summary>
        public CalculationType CalculationType { get; set; }
        /// <summary>
        /// Gets or sets the tr year
        /// </summary>
        public TRYear TRYear { get; set; }

        /// <summary>
        /// Traced text form that prints only FileName, so the document bytes are never formatted
        /// into trace output.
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
                // A null FileName formats as an empty string.
                result= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}",
 FileName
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
