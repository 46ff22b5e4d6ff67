using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web.Security;

// ReSharper disable InconsistentNaming
namespace RenveFen.Framework.Model
{
    /// <summary>A calculation group.</summary>
    public class CalculationGroup 
    {
        /// <summary>Gets or sets the identifier of the calculation group.</summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>Gets or sets the identifier of the calculation template.</summary>
        [Required]
        [Display(Name = "Calculation template ID")]
        public int CalculationTemplateID { get; set; }

        /// <summary>Gets or sets the sequence.</summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>Gets or sets the group code.</summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Group code")]
        public string GroupCode { get; set; }

        /// <summary>Gets or sets a value indicating whether this object is hidden.</summary>
        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }

        /// <summary>Gets or sets the display text.</summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        /// <summary>Gets or sets a value indicating whether the allow children.</summary>
        [Required]
        [Display(Name = "Allow children")]
        public bool AllowChildren { get; set; }

        /// <summary>Gets or sets a value indicating whether the allow edit.</summary>
        [Required]
        [Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }

        /// <summary>Gets or sets a value indicating whether the allow special income.</summary>
        [Required]
        [Display(Name = "Allow special income")]
        public bool AllowSpecialIncome { get; set; }

        /// <summary>Gets or sets a value indicating whether the allow dtcm ap.</summary>
        [Required]
        [Display(Name = "Allow dtcm ap")]
        public bool AllowDTCMap { get; set; }

        /// <summary>Gets or sets a value indicating whether the linked items.</summary>
        [Required]
        [Display(Name = "Linked items")]
        public bool LinkedItems { get; set; }

        /// <summary>Gets or sets a value indicating whether the negative numbers.</summary>
        [Required]
        [Display(Name = "Negative numbers")]
        public bool NegativeNumbers { get; set; }

        /// <summary>Gets or sets a value indicating whether the enforce sign.</summary>
        [Required]
        [Display(Name = "Enforce sign")]
        public bool EnforceSign { get; set; }

        /// <summary>Gets or sets a value indicating whether the for template.</summary>
        [Required]
        [Display(Name = "For template")]
        public bool ForTemplate { get; set; }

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

        /// <summary>Gets or sets in calc comments.</summary>
        /// <value>A collection of in calc comments.</value>
        public ICollection<CalcComment> CalcComment { get; set; }

        /// <summary>Gets or sets in calc review comments.</summary>
        /// <value>A collection of in calc review comments.</value>
        public ICollection<CalcReviewComment> CalcReviewComment { get; set; }

        /// <summary>Gets or sets the calculation item.</summary>
        /// <value>The calculation item.</value>
        public ICollection<CalculationItem> CalculationItem { get; set; }

        /// <summary>Gets or sets the ctc item.</summary>
        /// <value>The ctc item.</value>
        public ICollection<CTCItem> CTCItem { get; set; }

        /// <summary>Gets or sets the ddt item.</summary>
        /// <value>The ddt item.</value>
        public ICollection<DDTItem> DDTItem { get; set; }

        /// <summary>Gets or sets the disbs item.</summary>
        /// <value>The disbs item.</value>
        public ICollection<DISBSItem> DISBSItem { get; set; }

        /// <summary>Gets or sets the dtc item.</summary>
        /// <value>The dtc item.</value>
        public ICollection<DTCItem> DTCItem { get; set; }

        /// <summary>Gets or sets the dtc opening balance.</summary>
        /// <value>The dtc opening balance.</value>
        public ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; }

        /// <summary>Gets or sets the dtfca.</summary>
        /// <value>The dtfca.</value>
        public ICollection<DTFCA> DTFCA { get; set; }

        /// <summary>Gets or sets the itl item.</summary>
        /// <value>The itl item.</value>
        public ICollection<ITLItem> ITLItem { get; set; }

        /// <summary>Gets or sets the itlob item.</summary>
        /// <value>The itlob item.</value>
        public ICollection<ITLOBItem> ITLOBItem { get; set; }

        /// <summary>Gets or sets the prov ctc item.</summary>
        /// <value>The prov ctc item.</value>
        public ICollection<ProvCTCItem> ProvCTCItem { get; set; }

        /// <summary>Gets or sets the prov ctc line mode.</summary>
        /// <value>The prov ctc line mode.</value>
        public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; }

        /// <summary>Gets or sets the prov rtc item.</summary>
        /// <value>The prov rtc item.</value>
        public ICollection<ProvRTCItem> ProvRTCItem { get; set; }

        /// <summary>Gets or sets the prov rtc line mode.</summary>
        /// <value>The prov rtc line mode.</value>
        public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; }

        /// <summary>Gets or sets the rtc item.</summary>
        /// <value>The rtc item.</value>
        public ICollection<RTCItem> RTCItem { get; set; }

        /// <summary>Gets or sets the rtl item.</summary>
        /// <value>The rtl item.</value>
        public ICollection<RTLItem> RTLItem { get; set; }

        /// <summary>Gets or sets the rtlob item.</summary>
        /// <value>The rtlob item.</value>
        public ICollection<RTLOBItem> RTLOBItem { get; set; }

        /// <summary>Gets or sets the tax journal item.</summary>
        /// <value>The tax journal item.</value>
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }

        /// <summary>Gets or sets in tr comments.</summary>
        /// <value>A collection of in tr comments.</value>
        public ICollection<TRComment> TRComment { get; set; }

        /// <summary>Gets or sets the trctc item.</summary>
        /// <value>The trctc item.</value>
        public ICollection<TRCTCItem> TRCTCItem { get; set; }

        /// <summary>Gets or sets the tr document item.</summary>
        /// <value>The tr document item.</value>
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; }

        /// <summary>Gets or sets the trdtc item.</summary>
        /// <value>The trdtc item.</value>
        public ICollection<TRDTCItem> TRDTCItem { get; set; }

        /// <summary>Gets or sets in tr review comments.</summary>
        /// <value>A collection of in tr review comments.</value>
        public ICollection<TRReviewComment> TRReviewComment { get; set; }

        /// <summary>Gets or sets the trrtc item.</summary>
        /// <value>The trrtc item.</value>
        public ICollection<TRRTCItem> TRRTCItem { get; set; }

        /// <summary>Gets or sets the calculation template.</summary>
        /// <value>The calculation template.</value>
        public CalculationTemplate CalculationTemplate { get; set; }

        /// <summary>Gets or sets in created by user.</summary>
        /// <value>The in created by user.</value>
        public User CreatedByUser { get; set; }

        /// <summary>Gets or sets in modified by user.</summary>
        /// <value>The in modified by user.</value>
        public User ModifiedByUser { get; set; }
        /// <summary>
        /// Defaults for a new group. ForTemplate starts true while the other flags start false.
        /// AllowChildren, AllowEdit, AllowSpecialIncome and NegativeNumbers are left at the bool
        /// default of false.
        /// </summary>
        public CalculationGroup()
        {
            Sequence = 0;
            Hidden = false;
            AllowDTCMap = false;
            LinkedItems = false;
            EnforceSign = false;
            // The only flag whose default is true, so a group made in code counts as a template
            // group unless this is changed.
            ForTemplate = true;
            // Local server time, set at construction rather than on save, so it records when the
            // object was built.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Every navigation collection starts empty rather than null, so callers can add to or
            // count it on a new group without a null check. When a group is loaded from the
            // database, Entity Framework fills these lists.
            CalcComment = new List<CalcComment>();
            CalcReviewComment = new List<CalcReviewComment>();
            CalculationItem = new List<CalculationItem>();
            CTCItem = new List<CTCItem>();
            DDTItem = new List<DDTItem>();
            DISBSItem = new List<DISBSItem>();
            DTCItem = new List<DTCItem>();
            DTCOpeningBalance = new List<DTCOpeningBalance>();
            DTFCA = new List<DTFCA>();
            ITLItem = new List<ITLItem>();
            ITLOBItem = new List<ITLOBItem>();
            ProvCTCItem = new List<ProvCTCItem>();
            ProvCTCLineMode = new List<ProvCTCLineMode>();
            ProvRTCItem = new List<ProvRTCItem>();
            ProvRTCLineMode = new List<ProvRTCLineMode>();
            RTCItem = new List<RTCItem>();
            RTLItem = new List<RTLItem>();
            RTLOBItem = new List<RTLOBItem>();
            TaxJournalItem = new List<TaxJournalItem>();
            TRComment = new List<TRComment>();
            TRCTCItem = new List<TRCTCItem>();
            TRDocumentItem = new List<TRDocumentItem>();
            TRDTCItem = new List<TRDTCItem>();
            TRReviewComment = new List<TRReviewComment>();
            TRRTCItem = new List<TRRTCItem>();
        }

        /// <summary>
        /// Returns code, display text and hidden flag, for example A1: "Revenue", Hidden: False. A
        /// null GroupCode prints as nothing before the colon. Tracing follows the same pattern as
        /// in the other entities.
        /// </summary>
        public override string ToString()
        {
            var traceParameters = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            if (logger.ShouldTrace("ToString()", traceParameters, null, null))
            {
                logger.TraceEnter("ToString()", traceParameters, null, null);
                // Taken only when tracing is on; otherwise startTimestamp stays 0 and the guarded
                // TraceLeave calls do not use it.
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string t;
            try
            {
                // Invariant culture makes the output the same on every server; a bool prints as
                // True or False.
                t = string.Format(CultureInfo.InvariantCulture, "{0}: \"{1}\", Hidden: {2}", GroupCode,
                    DisplayText, Hidden);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                // Any formatting failure is traced with the exception under the name "$exception"
                // before it is rethrown unchanged.
                if (logger.ShouldTrace("ToString()", traceParameters, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceParameters, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // throw; rather than throw ex keeps the original stack trace.
                throw;
            }

            // A null name marks the traced value as the return value rather than a named argument.
            var returnNames = new string[] { null };
            var returnValues = new object[] { t };
            if (logger.ShouldTrace("ToString()", traceParameters, returnNames, returnValues))
            {
                // Elapsed time comes from the two Stopwatch timestamps, which are in Stopwatch
                // ticks.
                logger.TraceLeave("ToString()", traceParameters, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return t;
        }

        /// <summary>
        /// A static logger is created once for the type and shared by all group instances.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(
                typeof(CalculationGroup));
    }
}
