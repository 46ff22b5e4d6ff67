/*
 * Defines a persisted calculation line item that belongs to a calculation group, may point at
 * another item of the same type, and holds an empty child collection for every kind of detail row
 * attached to it. The constructor fills in defaults and non-null collections, and the data
 * annotations describe keys, lengths and validation. ToString formats the item as its sequence and
 * display text and reports entry, exit and any exception to a tracing logger. The Id property
 * exposes the long key through the int-based IIdItem contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// DateCreated, DateModified and Active are inherited from ModifiedFieldsWithActiveBaseObject;
    /// this class only sets them in its constructor.
    /// </summary>
    public class CalculationItem : ModifiedFieldsWithActiveBaseObject, IWritableIdItem, IIdItem, ISequencedObject
    {
        /// <summary>
        /// One logger shared by all instances; only ToString uses it, to decide whether to trace
        /// and to write the enter and leave records.
        /// </summary>
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationItem));

        /// <summary>
        /// Gives a new item sequence 0, marks it as a template item that is active and editable,
        /// and stamps both dates with local time. It also creates an empty list for every child
        /// collection, so callers can add rows without null checks.
        /// </summary>
        public CalculationItem()
        {

            //Initialize empty object variables
            Sequence = 0;
            ForTemplate = true;
            DateCreated = DateTime.Now; DateModified = DateTime.Now;
            Active = true; AllowEdit = true;
            this.CalcComment = new List<CalcComment>();
            this.CalcReviewComment = new List<CalcReviewComment>();
            this.CalculationItems = new List<CalculationItem>();
            this.CTCItem = new List<CTCItem>();
            this.DDTItem = new List<DDTItem>();
            this.DISBSItem = new List<DISBSItem>();
            this.DTCItem = new List<DTCItem>();
            this.DTCOpeningBalance = new List<DTCOpeningBalance>();
            this.FixedRebate = new List<FixedRebate>();
            this.CTLItem = new List<CTLItem>();
            this.CTLOBItem = new List<CTLOBItem>();
            this.ProvCTCItem = new List<ProvCTCItem>();
            this.ProvCTCLineMode = new List<ProvCTCLineMode>();
            this.ProvRTCItem = new List<ProvRTCItem>();
            this.ProvRTCLineMode = new List<ProvRTCLineMode>();
            this.RTCItem = new List<RTCItem>();
            this.RTLItem = new List<RTLItem>();
            this.RTLOBItem = new List<RTLOBItem>();
            this.TaxJournalItem = new List<TaxJournalItem>();
            this.TRComment = new List<TRComment>();
            this.TRCTCItem = new List<TRCTCItem>();
            this.TRDocumentItem = new List<TRDocumentItem>();
            this.TRDTCItem = new List<TRDTCItem>();
            this.TRFixedRebate = new List<TRFixedRebate>();
            this.TRJournalItem = new List<TRJournalItem>();
            this.TRReviewComment = new List<TRReviewComment>();
            this.TRRTCItem = new List<TRRTCItem>();
        }

        /// <summary>
        /// Primary key; it is a long, so the Id property below has to narrow it to int.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation item ID")]
        public long CalculationItemID { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable key for LinkedCalculationItem; null means the item points at no other item.
        /// </summary>
        [Display(Name = "Linked calculation item ID")]
        public long? LinkedCalculationItemID { get; set; }

        /// <summary>
        /// Required with AllowEmptyStrings true rejects null but accepts an empty string, and the
        /// two length attributes cap the text at 300 characters for validation and for the column.
        /// </summary>
        [Display(Name = "Display text")]
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        public string DisplayText { get; set; }

        [Display(Name = "Template item code")]
        public string TemplateItemCode { get; set; }

        [Display(Name = "Extra values")]
        public string ExtraValues { get; set; }

        [Display(Name = "FS code")]
        public string FSCode { get; set; }

        [Display(Name = "Tag")]
        public string Tag { get; set; }

        [Display(Name = "Formula")]
        public string Formula { get; set; }

        /// <summary>
        /// Set on footnote items; items without a footnote (null) are the ones matched by template code to the prior period.
        /// </summary>
        [Display(Name = "Foot note")]
        public string FootNote { get; set; }

        /// <summary>
        /// The value a new item starts with (zero for the items the RTC screen adds).
        /// </summary>
        [Required]
        [Display(Name = "Default value")]
        public decimal DefaultValue { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Is total")]
        public bool IsTotal { get; set; }

        /// <summary>
        /// The entity the item stands for (for the TAX and REC item types, the company income category it sums).
        /// </summary>
        [Display(Name = "Entity ID")]
        public long? EntityID { get; set; }

        [Display(Name = "Calculation item type ID")]
        public int? CalculationItemTypeID { get; set; }

        /// <summary>
        /// Set to true by the constructor, so an item built in code counts as a template item until
        /// this is changed.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "For template")]
        public bool ForTemplate { get; set; }

        [Display(Name = "Tax year ID")]
        public int? TaxYearID { get; set; }

        /// <summary>
        /// Also defaults to true in the constructor.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }


        public ICollection<CalcComment> CalcComment { get; set; }

        public ICollection<CalcReviewComment> CalcReviewComment { get; set; }

        /// <summary>
        /// Collection of items of this same type, separate from the single LinkedCalculationItem
        /// reference.
        /// </summary>
        public ICollection<CalculationItem> CalculationItems { get; set; }

        public ICollection<CTCItem> CTCItem { get; set; }

        public ICollection<DDTItem> DDTItem { get; set; }

        public ICollection<DISBSItem> DISBSItem { get; set; }

        public ICollection<DTCItem> DTCItem { get; set; }

        public ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; }

        public ICollection<FixedRebate> FixedRebate { get; set; }

        public ICollection<CTLItem> CTLItem { get; set; }

        public ICollection<CTLOBItem> CTLOBItem { get; set; }

        public ICollection<ProvCTCItem> ProvCTCItem { get; set; }

        public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; }

        public ICollection<ProvRTCItem> ProvRTCItem { get; set; }

        public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; }

        public ICollection<RTCItem> RTCItem { get; set; }

        public ICollection<RTLItem> RTLItem { get; set; }

        public ICollection<RTLOBItem> RTLOBItem { get; set; }

        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }

        public ICollection<TRComment> TRComment { get; set; }

        public ICollection<TRCTCItem> TRCTCItem { get; set; }

        public ICollection<TRDocumentItem> TRDocumentItem { get; set; }

        public ICollection<TRDTCItem> TRDTCItem { get; set; }

        public ICollection<TRFixedRebate> TRFixedRebate { get; set; }

        public ICollection<TRJournalItem> TRJournalItem { get; set; }

        public ICollection<TRReviewComment> TRReviewComment { get; set; }

        public ICollection<TRRTCItem> TRRTCItem { get; set; }


        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem LinkedCalculationItem { get; set; }

        public TaxYear TaxYear { get; set; }

        public CalculationItemType CalculationItemType { get; set; }

        /// <summary>
        /// Starts at 0 from the constructor and forms the first part of the ToString text.
        /// </summary>
        [Required(AllowEmptyStrings = false)][Display(Name = "Sequence")]
        public int Sequence { get; set; }
        /// <summary>
        /// Builds "Sequence: DisplayText" in invariant culture, so Sequence 3 with DisplayText "Net
        /// profit" yields "3: Net profit". A null DisplayText formats as an empty string, giving
        /// "3: ".
        /// </summary>
        public override string ToString()
        {
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            // Holds the start timestamp passed to TraceLeave. It stays 0 when ShouldTrace declined
            // the entry record, and a leave record can still be written with 0 if the later
            // ShouldTrace call allows it.
            long id = 0;

            if (log.ShouldTrace("ToString()", traceConfig, null, null))
            {
                log.TraceEnter("ToString()", traceConfig, null, null);
                id = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                result = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", Sequence, DisplayText);
            }
            catch (Exception exception)
            {
                // The exception is traced under the name "$exception" before the bare throw
                // rethrows it with its original stack trace.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };

                if (log.ShouldTrace("ToString()", traceConfig, exceptionNames, exceptionValues))
                    log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);

                throw;
            }

            // The return value is reported with a null name, matched by position with
            // resultValues.
            string[] resultNames = { null };
            object[] resultValues = { result };

            if (log.ShouldTrace("ToString()", traceConfig, resultNames, resultValues))
                log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return result;
        }
        #region IIdItem Members

        /// <summary>
        /// Maps the int Id of IIdItem onto CalculationItemID.
        /// </summary>
        public int Id
        {
            get
            {

                // The explicit cast leaves the value unchanged only while CalculationItemID lies
                // within the int range.
                return (int)CalculationItemID;
            }
            // Assigning widens the int to long with no loss.
            set { CalculationItemID = value; }
        }


        #endregion
        
    }
}
