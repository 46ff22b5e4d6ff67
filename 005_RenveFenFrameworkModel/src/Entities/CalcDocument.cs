/*
 * Describes a stored calculation document: keys for its tax period and calculation type, a file
 * name, the file's raw bytes, an optional header link and its item rows. The constructor starts
 * the item collection empty. ToString returns the file name, wrapped in enter and leave tracing
 * through a logger held per type.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Tracer.Serilog.Adapters;
    
    public class CalcDocument : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// One logger is shared by every instance and is created when the type is first used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalcDocument));
    
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc document ID")]
        public long Id { get; set; }
    
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodId { get; set; }
    
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeId { get; set; }
    
        /// <summary>
        /// Validation rejects null and names over 300 characters, but accepts an empty string
        /// because AllowEmptyStrings is set.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "File name")]
        public string FileName { get; set; }
    
        /// <summary>
        /// Required only rules out null; a zero-length array still passes validation.
        /// </summary>
        [Required]
        [Display(Name = "Supporting document")]
        public byte[] SupportingDocument { get; set; }
    
        [Display(Name = "Calc header ID")]
        public Nullable<int> CalcHeaderId { get; set; }
        public CalcHeader CalcHeader { get; set; }
        public CalculationType CalculationType { get; set; }
    
        public override string ToString()
        {
            var traceArgs = new Tuple<string, string>[]{Tuple.Create("traceLevel", "1")};
            long startTimestamp = default;
            // The start timestamp is taken only when entry tracing is on; otherwise it stays 0.
            if (logger.ShouldTrace("ToString()", traceArgs))
            {
                logger.TraceEnter("ToString()", traceArgs);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string retval;
            try
            {
                // A null FileName formats as an empty string, so the result is never null; for
                // example, FileName "calc.xlsx" returns "calc.xlsx".
                retval = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", this.FileName);
            }
            catch(Exception ex)
            {
                var exceptionNames = new string[]{"$exception"};
                var exceptionValues = new object[]{ex};
                if (logger.ShouldTrace("ToString()", traceArgs, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceArgs, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw rethrows the original exception with its stack trace once the
                // failure has been traced.
                throw;
            }
            var resultNames = new string[]{null};
            var resultValues = new object[]{retval};
            if (logger.ShouldTrace("ToString()", traceArgs, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceArgs, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retval;
        }
        public CalcDocument()
        {
            // Starting with an empty list lets items be added to a new document without a null
            // check.
            this.CalcDocumentItem = new List<CalcDocumentItem>();
        }
    
        public ICollection<CalcDocumentItem> CalcDocumentItem { get; set; }
    }
}
