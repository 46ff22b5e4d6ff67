/*
 * Defines a persisted row that belongs to a GLRHeader. Most of its amounts come in pairs, each
 * plain amount having an FC twin, with optional journal, difference and RenveFen amounts beside
 * them. GLRJournal rows link to it on both their CR and DR sides, and GLRMapping rows link to it
 * as well. The constructor gives the captured amounts and Sequence their starting values, stamps
 * the audit fields and gives each navigation collection an empty list. ToString builds a one-line
 * summary and wraps it in enter and leave tracing through a static logger shared by all instances.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Tracer;
    
    public class GLRItem : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// One logger for the whole type, shared by every instance; only ToString uses it.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GLRItem));
        
        public GLRItem()
        {
            // Only the captured amounts and Sequence get explicit starting values. OriginalAmount,
            // CurrentAmount and their FC twins keep the decimal default of zero, and the nullable
            // amounts stay null.
            this.CapturedAmount = decimal.Zero;
            this.FCCapturedAmount = decimal.Zero;
            this.Sequence = 0;
            // DateCreated, DateModified and Active are inherited from the base class. The two
            // timestamps use local time and each reads the clock separately.
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
            // Empty lists let callers add journals and mappings to a new item without a null
            // check.
            this.GLRJournal_CRItemID = new List<GLRJournal>();
            this.GLRJournal_DRItemID = new List<GLRJournal>();
            this.GLRMapping = new List<GLRMapping>();
        }
    
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Glri tem ID")]
        public long GLRItemID { get; set; }
        
        [Required]
        [Display(Name="Glrh eader ID")]
        public int GLRHeaderID { get; set; }
        
        /// <summary>
        /// AccountNumber has no Required attribute, so null passes validation; MaxLength and
        /// StringLength both cap it at 100 characters.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name="Account number")]
        public string AccountNumber { get; set; }
        
        /// <summary>
        /// Under DataAnnotations validation, AllowEmptyStrings lets an empty Description pass, but
        /// null fails.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Description")]
        public string Description { get; set; }
        
        /// <summary>
        /// Required on a non-nullable decimal can never find the value missing, so validation does
        /// not reject it on that ground.
        /// </summary>
        [Required]
        [Display(Name="Original amount")]
        public decimal OriginalAmount { get; set; }
        
        [Required]
        [Display(Name="Current amount")]
        public decimal CurrentAmount { get; set; }
        
        [Required]
        [Display(Name="Fco riginal amount")]
        public decimal FCOriginalAmount { get; set; }
        
        [Required]
        [Display(Name="Fcc urrent amount")]
        public decimal FCCurrentAmount { get; set; }
        
        [Required]
        [Display(Name="Captured amount")]
        public decimal CapturedAmount { get; set; }
        
        [Required]
        [Display(Name="Fcc aptured amount")]
        public decimal FCCapturedAmount { get; set; }
        
        [Required]
        [Display(Name="Sequence")]
        public int Sequence { get; set; }
        
        [Display(Name="Additional data")]
        public string AdditionalData { get; set; }
        
        [Display(Name="Use passthrough")]
        public bool UsePassthrough { get; set; }
        
        /// <summary>
        /// The nullable amounts from here down are optional, and for them null is distinct from
        /// zero.
        /// </summary>
        [Display(Name="Journal amount")]
        public Nullable<decimal> JournalAmount { get; set; }
        
        [Display(Name="Fcj ournal amount")]
        public Nullable<decimal> FCJournalAmount { get; set; }
        
        [Display(Name="Renvefen amount")]
        public Nullable<decimal> RenveFenAmount { get; set; }
        
        [Display(Name="Fct ax bravelin amount")]
        public Nullable<decimal> FCRenveFenAmount { get; set; }
        
        [Display(Name="Difference amount")]
        public Nullable<decimal> DifferenceAmount { get; set; }
        
        [Display(Name="Fcd ifference amount")]
        public Nullable<decimal> FCDifferenceAmount { get; set; }
    
        /// <summary>
        /// Two collections are needed because a GLRJournal refers to an item twice, once through
        /// CRItemID and once through DRItemID.
        /// </summary>
        public ICollection<GLRJournal> GLRJournal_CRItemID { get; set; }
        public ICollection<GLRJournal> GLRJournal_DRItemID { get; set; }
        public ICollection<GLRMapping> GLRMapping { get; set; }
        public GLRHeader GLRHeader { get; set; }
        
        /// <summary>
        /// Formats "Sequence:AccountNumber: Description (Original -&gt; Current) (Captured)" with
        /// invariant culture. For example, Sequence 3, account "4000", description "Sales" and
        /// amounts 100.50, 90 and 0 give "3:4000: Sales (100.50 -&gt; 90) (0)". A null account or
        /// description formats as empty text.
        /// </summary>
        public override string ToString()
        {
            var enterTags = new[] { Tuple.Create("traceLevel", "1") };
            long enterTimestamp = 0;
            // If entry is not traced, enterTimestamp stays 0, and that 0 is what the leave trace
            // receives.
            if (_log.ShouldTrace("ToString()", enterTags, null, null))
            {
                _log.TraceEnter("ToString()", enterTags, null, null);
                enterTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string returnString;
            try
            {
                returnString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}: {2} ({3} -> {4}) ({5})", Sequence, this.AccountNumber, this.Description, this.OriginalAmount, this.CurrentAmount, this.CapturedAmount);
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };
                var errorTags = new[] { Tuple.Create("traceLevel", "1") };
                if (_log.ShouldTrace("ToString()", errorTags, errorNames, errorValues))
                {
                    // The failure is traced as a leave that carries the exception. The bare throw
                    // then rethrows it, so the caller still sees the original stack trace.
                    _log.TraceLeave("ToString()", errorTags, enterTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }

            // The result is passed under a null name, unlike the "$exception" name used on the
            // failure path.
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
