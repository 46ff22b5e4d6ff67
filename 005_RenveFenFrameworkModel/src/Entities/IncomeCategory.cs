/*
 * Holds a coded income category with a description and a Sequence number, and formats itself as
 * "code: description". The constructor starts Sequence at zero, stamps local creation and
 * modification times and marks the category active. ToString traces its entry, its result or its
 * failure through a static logger shared by all instances.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Tracer;
    
    public class IncomeCategory : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(IncomeCategory));
        
        public IncomeCategory()
        {
            this.Sequence = 0;
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Income category ID")]
        public int IncomeCategoryID { get; set; }
        
        /// <summary>
        /// CategoryCode is capped at 50 characters and may be empty but not null under validation;
        /// it forms the first part of ToString.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Category code")]
        public string CategoryCode { get; set; }
        
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Category description")]
        public string CategoryDescription { get; set; }
        
        [Required]
        [Display(Name="Sequence")]
        public int Sequence { get; set; }
        
        /// <summary>
        /// Uses invariant formatting of "{0}: {1}", so code "A1" with description "Rental" gives
        /// "A1: Rental". Null parts become empty text, so a new category with neither part set
        /// gives ": ".
        /// </summary>
        public override string ToString()
        {
            var enterTags = new[] { Tuple.Create("traceLevel", "1") };
            long enterTimestamp = 0;
            // When entry is not traced, enterTimestamp stays 0 and is handed to the leave trace
            // unchanged.
            if (_log.ShouldTrace("ToString()", enterTags, null, null))
            {
                _log.TraceEnter("ToString()", enterTags, null, null);
                enterTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string returnString;
            try
            {
                returnString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", this.CategoryCode, this.CategoryDescription);
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };
                var errorTags = new[] { Tuple.Create("traceLevel", "1") };
                if (_log.ShouldTrace("ToString()", errorTags, errorNames, errorValues))
                {
                    // The failure is traced as a leave that carries the exception, then the bare
                    // throw keeps the original stack trace.
                    _log.TraceLeave("ToString()", errorTags, enterTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            // The result goes under a null name, unlike the "$exception" name on the failure path.
            var resultNames = new string[] { null };
            var resultValues = new object[] { returnString };
            var leaveTags = new[] { Tuple.Create("traceLevel", "1") };
            if (_log.ShouldTrace("ToString()", leaveTags, resultNames, resultValues))
            {
                _log.TraceLeave("ToString()", leaveTags, enterTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return returnString;
        }
    }
}
