/*
 * Models a group of lines in a calculation template: its order, page and item placement, parent
 * links, display text, code and a set of behaviour flags. It also holds collections for every kind
 * of item, comment and journal row that can belong to it. Each collection starts as an empty list,
 * and ForTemplate starts true. Id is an alias for the CalculationGroupID key so the class can be
 * handled through IWritableIdItem. ToString formats the code, text and hidden flag under the same
 * tracing as the other entities.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Infrastructure;
    using RenveFen.Tracer.Serilog.Adapters;
    
    public class CalculationGroup : ModifiedFieldsWithActiveBaseObject, IWritableIdItem
    {
        /// <summary>
        /// One logger is shared by every group and is created when the type is first used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalculationGroup));
    
        /// <summary>
        /// This is the primary key; Id below reads and writes the same value.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
    
        [Required]
        [Display(Name = "Calculation template ID")]
        public int CalculationTemplateID { get; set; }
    
        /// <summary>
        /// Required, but as an int it always has a value, so validation cannot catch a missing
        /// sequence; new instances get 0.
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// The group's index in its template as first created; kept when the groups are re-sequenced.
        /// </summary>
        [Display(Name = "Original index")]
        public int OriginalIndex { get; set; }

        [Display(Name = "Calculation group remarks")]
        public string CalculationGroupRemarks { get; set; }

        [Display(Name = "Calculation group status")]
        public int? CalculationGroupStatus { get; set; }

        [Display(Name = "Creation locked")]
        public bool CreationLocked { get; set; }

        [Display(Name = "Deletion locked")]
        public bool DeletionLocked { get; set; }

        /// <summary>
        /// The numbering fields from here to ParentPageNumber are nullable ints, so any of them may
        /// be left unset.
        /// </summary>
        [Display(Name = "Item number")]
        public int? ItemNumber { get; set; }

        [Display(Name = "Page number")]
        public int? PageNumber { get; set; }

        [Display(Name = "Page sub number")]
        public int? PageSubNumber { get; set; }

        /// <summary>
        /// Null leaves the group without a parent group.
        /// </summary>
        [Display(Name = "Parent calculation group ID")]
        public int? ParentCalculationGroupID { get; set; }

        [Display(Name = "Parent item number")]
        public int? ParentItemNumber { get; set; }

        [Display(Name = "Parent page number")]
        public int? ParentPageNumber { get; set; }

        [Display(Name = "RTL header ID")]
        public int? RTLHeaderID { get; set; }

        [Display(Name = "Tree Node Path")]
        public string TreeNodePath { get; set; }

        [Display(Name = "Account Schema DT")]
        public string AccountSchemaDT { get; set; }

        [Display(Name = "Account Schema CT")]
        public string AccountSchemaCT { get; set; }
    
        /// <summary>
        /// Optional, unlike DisplayText: null is allowed, but more than 300 characters fails
        /// validation.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Group code")]
        public string GroupCode { get; set; }
    
        /// <summary>
        /// Required on a bool never fails, since a bool always has a value; a new group starts not
        /// hidden.
        /// </summary>
        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }
    
        /// <summary>
        /// The initializer makes new groups default to true; every other bool flag in the class
        /// starts false.
        /// </summary>
        [Required]
        [Display(Name = "For template")]
        public bool ForTemplate { get; set; } = true;
    
        /// <summary>
        /// Null fails validation, an empty string passes, and more than 300 characters fails.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }
    
        [Required]
        [Display(Name = "Allow children")]
        public bool AllowChildren { get; set; }
    
        [Required]
        [Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }
    
        [Required]
        [Display(Name = "Allow special income")]
        public bool AllowSpecialIncome { get; set; }
    
        [Required]
        [Display(Name = "Allow dtcm ap")]
        public bool AllowDTCMap { get; set; }
    
        [Required]
        [Display(Name = "Linked items")]
        public bool LinkedItems { get; set; }
    
        [Required]
        [Display(Name = "Negative numbers")]
        public bool NegativeNumbers { get; set; }
    
        [Required]
        [Display(Name = "Enforce sign")]
        public bool EnforceSign { get; set; }

        /// <summary>
        /// The colour the group is shown in on the tax return grids (set from a pasted cell).
        /// </summary>
        [Display(Name = "Color")]
        public string Color { get; set; }
        public CalculationTemplate CalculationTemplate { get; set; }
        /// <summary>
        /// Each collection is created with the instance, so adding to any of them on a new group
        /// needs no null check.
        /// </summary>
        public ICollection<CalcComment> CalcComment { get; set; } = new List<CalcComment>();
        public ICollection<CalcReviewComment> CalcReviewComment { get; set; } = new List<CalcReviewComment>();
        public ICollection<CalculationItem> CalculationItem { get; set; } = new List<CalculationItem>();
        public ICollection<CTCItem> CTCItem { get; set; } = new List<CTCItem>();
        public ICollection<DDTItem> DDTItem { get; set; } = new List<DDTItem>();
        public ICollection<DISBSItem> DISBSItem { get; set; } = new List<DISBSItem>();
        public ICollection<DTCItem> DTCItem { get; set; } = new List<DTCItem>();
        public ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; } = new List<DTCOpeningBalance>();
        public ICollection<DTFCA> DTFCA { get; set; } = new List<DTFCA>();
        public ICollection<CTLItem> CTLItem { get; set; } = new List<CTLItem>();
        public ICollection<CTLOBItem> CTLOBItem { get; set; } = new List<CTLOBItem>();
        public ICollection<ProvCTCItem> ProvCTCItem { get; set; } = new List<ProvCTCItem>();
        public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; } = new List<ProvCTCLineMode>();
        public ICollection<ProvRTCItem> ProvRTCItem { get; set; } = new List<ProvRTCItem>();
        public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; } = new List<ProvRTCLineMode>();
        public ICollection<RTCItem> RTCItem { get; set; } = new List<RTCItem>();
        public ICollection<RTLItem> RTLItem { get; set; } = new List<RTLItem>();
        public ICollection<RTLOBItem> RTLOBItem { get; set; } = new List<RTLOBItem>();
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; } = new List<TaxJournalItem>();
        public ICollection<TRComment> TRComment { get; set; } = new List<TRComment>();
        public ICollection<TRCTCItem> TRCTCItem { get; set; } = new List<TRCTCItem>();
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; } = new List<TRDocumentItem>();
        public ICollection<TRDTCItem> TRDTCItem { get; set; } = new List<TRDTCItem>();
        public ICollection<TRReviewComment> TRReviewComment { get; set; } = new List<TRReviewComment>();
        public ICollection<TRRTCItem> TRRTCItem { get; set; } = new List<TRRTCItem>();

        /// <summary>
        /// Alias over CalculationGroupID: reading or writing either one touches the same stored
        /// value, so setting Id to 7 makes CalculationGroupID 7.
        /// </summary>
        public int Id
        {
            get
            {
                return this.CalculationGroupID;
            }
            set
            {
                this.CalculationGroupID = value;
            }
        }

        public override string ToString()
        {
            // Every trace call in this method passes the same single argument, traceLevel set to
            // "1".
            var traceArgs = new Tuple<string, string>[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = default;
            // Entry is traced and timed only when the logger allows it; otherwise startTimestamp
            // stays 0.
            if (logger.ShouldTrace("ToString()", traceArgs))
            {
                logger.TraceEnter("ToString()", traceArgs);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string retval;
            try
            {
                // For example, GroupCode "A1", DisplayText "Income" and Hidden true give A1:
                // "Income", Hidden: True; a null code or text formats as empty.
                retval = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: \"{1}\", Hidden: {2}", this.GroupCode, this.DisplayText, this.Hidden);
            }
            catch (Exception ex)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (logger.ShouldTrace("ToString()", traceArgs, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceArgs, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // Rethrows the original exception with its stack trace after the failure is
                // traced.
                throw;
            }
            // The result is passed under a null name, where a failure is passed under
            // "$exception".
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
