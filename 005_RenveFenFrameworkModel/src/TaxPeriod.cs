/*
 * Describes a tax period within a tax year. It holds a description, start and end dates, a tax
 * rate, a gold mining tax rate and audit fields, is tied to a year through TaxYearID and the
 * TaxYear reference, and has thirteen collections of related records. The constructor sets audit
 * defaults, a fixed GoldMiningTaxRate and empty collections; TaxRate, the dates and TaxYearID stay
 * at their type defaults for the caller to fill. ToString produces a summary of the description,
 * date range and rate. It is traced on entry and exit through a per-type static logger, which also
 * reports exceptions before rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class TaxPeriod
    {

        #region Constructors

        public TaxPeriod()
        {
            // Two separate local-time reads, so the two stamps can differ by a few ticks.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            // GoldMiningTaxRate gets a fixed default of 34, while TaxRate stays 0 until it is set.
            // TaxYear's constructor uses the same default.
            GoldMiningTaxRate = 34m;
            // All thirteen collections start as empty lists, so related items can be added to a
            // new period without a null check.
            this.CalcComment = new List<CalcComment>();
            this.CalcHeader = new List<CalcHeader>();
            this.CalcReviewComment = new List<CalcReviewComment>();
            this.CBC = new List<CBC>();
            this.CICRate = new List<CICRate>();
            this.DDTHeader = new List<DDTHeader>();
            this.DISBSHeader = new List<DISBSHeader>();
            this.GLRHeader = new List<GLRHeader>();
            this.ITLHeader = new List<ITLHeader>();
            this.JournalPushingDefinition = new List<JournalPushingDefinition>();
            this.RTLHeader = new List<RTLHeader>();
            this.TaxJournalItem = new List<TaxJournalItem>();
            this.TaxPeriodER = new List<TaxPeriodER>();
        }

        #endregion


        #region Public Methods

        public override string ToString()
        {
            long startTimestamp = 0;
            // startTimestamp stays 0 when this check declines, and the leave calls still pass it.
            if (logger.ShouldTrace("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                logger.TraceEnter("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // The invariant provider governs the composite format and TaxRate. The date
                // ToString calls take no provider, so their month abbreviations follow the current
                // culture.
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                // Dates print as a day with no leading zero, an abbreviated month and a four-digit
                // year. Example: Description "P1" with TaxRate 28.00 gives "P1, <start> - <end>,
                // Rate: 28.00%". The decimal keeps its stored scale, so 28.00 shows both zeros and
                // 28 shows none.
                result = string.Format(provider, "{0}, {1} - {2}, Rate: {3}%", this.Description, this.StartDate.ToString("d-MMM-yyyy"), this.EndDate.ToString("d-MMM-yyyy"), this.TaxRate);
            }
            catch (Exception exception)
            {
                // On failure the exception is traced under "$exception" and rethrown unchanged.
                string[] failureNames = { "$exception" };
                object[] failureValues = { exception };
                Tuple<string, string>[] failureConfig = { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", failureConfig, failureNames, failureValues))
                {
                    logger.TraceLeave("ToString()", failureConfig, startTimestamp, Stopwatch.GetTimestamp(), failureNames, failureValues);
                }
                throw;
            }

            // A null name tags the result so the leave trace records the returned text.
            string[] returnNames = { null };
            object[] returnValues = { result };
            Tuple<string, string>[] returnConfig = { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("ToString()", returnConfig, returnNames, returnValues))
            {
                logger.TraceLeave("ToString()", returnConfig, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }
        #endregion


        #region Properties

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        /// <summary>
        /// May be empty but not null under validation, and it has a 300-character cap. A null value
        /// still formats as an empty string in ToString.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        [Required]
        [Display(Name = "Start date")]
        public System.DateTime StartDate { get; set; }

        [Required]
        [Display(Name = "End date")]
        public System.DateTime EndDate { get; set; }

        /// <summary>
        /// ToString appends a percent sign to this value as stored, so 28 displays as "Rate: 28%".
        /// </summary>
        [Required]
        [Display(Name = "Tax rate")]
        public decimal TaxRate { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active{ get; set; }

        [Required]
        [Display(Name = "Gold mining tax rate")]
        public decimal GoldMiningTaxRate { get; set; }

        #endregion


        #region Navigation Properties

        public ICollection<CalcComment> CalcComment { get; set; }
        public ICollection<CalcHeader> CalcHeader { get; set; }
        public ICollection<CalcReviewComment> CalcReviewComment { get; set; }
        public ICollection<CBC> CBC { get; set; }
        public ICollection<CICRate> CICRate { get; set; }
        public ICollection<DDTHeader> DDTHeader { get; set; }
        public ICollection<DISBSHeader> DISBSHeader { get; set; }
        public ICollection<GLRHeader> GLRHeader { get; set; }
        public ICollection<ITLHeader> ITLHeader { get; set; }
        public ICollection<JournalPushingDefinition> JournalPushingDefinition { get; set; }
        public ICollection<RTLHeader> RTLHeader { get; set; }
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; }
        public ICollection<TaxPeriodER> TaxPeriodER { get; set; }
        /// <summary>
        /// Sits alongside TaxYearID. On its side, TaxYear holds a TaxPeriod collection of this
        /// type; neither class sets the other's link.
        /// </summary>
        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion
        /// <summary>
        /// Static, so one logger is shared by every TaxPeriod and created before the class is first
        /// used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaxPeriod));
    }
}
