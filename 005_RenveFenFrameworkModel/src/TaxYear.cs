/*
 * Describes a tax year for a company. It holds CompanyID with its Company reference, a
 * description, start and end dates, a tax rate, a gold mining tax rate, a DisplayOnly flag and
 * audit fields, plus ten collections that include the year's TaxPeriod entries. The constructor
 * sets DisplayOnly to false, marks the year active, stamps the audit times in local time, sets a
 * fixed GoldMiningTaxRate and creates empty collections. ToString uses the same format as
 * TaxPeriod's, giving the description, date range and rate. It is wrapped in enter and leave trace
 * calls on a static per-type logger, which reports any exception and rethrows it.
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
    public class TaxYear
    {

        #region Constructors

        public TaxYear()
        {
            DisplayOnly = false;
            // Two separate DateTime.Now reads, so DateCreated and DateModified may be a few ticks
            // apart. The user IDs and CompanyID stay at 0 until they are set.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            // Same default of 34 as TaxPeriod. Neither constructor copies one value into the
            // other, so a period's rate is held independently of its year's.
            GoldMiningTaxRate = 34m;
            this.CalculationItem = new List<CalculationItem>();
            this.CBCNote = new List<CBCNote>();
            this.DTCOpeningBalance = new List<DTCOpeningBalance>();
            this.ITLItem = new List<ITLItem>();
            this.ITLOBHeader = new List<ITLOBHeader>();
            this.ITLOBItem = new List<ITLOBItem>();
            this.RTLItem = new List<RTLItem>();
            this.RTLOBHeader = new List<RTLOBHeader>();
            this.RTLOBItem = new List<RTLOBItem>();
            // Starts empty. This class does not set TaxYearID on periods added to it.
            this.TaxPeriod = new List<TaxPeriod>();
        }

        #endregion


        #region Public Methods

        public override string ToString()
        {
            long startTimestamp = 0;
            // When this check declines, startTimestamp stays 0 and the leave calls below still
            // receive it.
            if (logger.ShouldTrace("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                logger.TraceEnter("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // The invariant provider covers the composite format and TaxRate. The date
                // ToString calls below take no provider and use the current culture's month names.
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                // Example: Description "FY" and TaxRate 27 give "FY, <start> - <end>, Rate: 27%".
                // Each date prints as a day with no leading zero, an abbreviated month and a
                // four-digit year.
                result = string.Format(provider, "{0}, {1} - {2}, Rate: {3}%", this.Description, this.StartDate.ToString("d-MMM-yyyy"), this.EndDate.ToString("d-MMM-yyyy"), this.TaxRate);
            }
            catch (Exception exception)
            {
                // The exception is traced under "$exception", and the bare throw then rethrows it
                // with its stack trace kept.
                string[] failureNames = { "$exception" };
                object[] failureValues = { exception };
                Tuple<string, string>[] failureConfig = { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", failureConfig, failureNames, failureValues))
                {
                    logger.TraceLeave("ToString()", failureConfig, startTimestamp, Stopwatch.GetTimestamp(), failureNames, failureValues);
                }
                throw;
            }

            // A null name marks this traced value as the result rather than a parameter.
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
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }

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

        [Required]
        [Display(Name = "Tax rate")]
        public decimal TaxRate { get; set; }

        /// <summary>
        /// Defaults to false in the constructor. Nothing in this class reads it.
        /// </summary>
        [Required]
        [Display(Name = "Display only")]
        public bool DisplayOnly { get; set; }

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

        public ICollection<CalculationItem> CalculationItem { get; set; }
        public ICollection<CBCNote> CBCNote { get; set; }
        public ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; }
        public ICollection<ITLItem> ITLItem { get; set; }
        public ICollection<ITLOBHeader> ITLOBHeader { get; set; }
        public ICollection<ITLOBItem> ITLOBItem { get; set; }
        public ICollection<RTLItem> RTLItem { get; set; }
        public ICollection<RTLOBHeader> RTLOBHeader { get; set; }
        public ICollection<RTLOBItem> RTLOBItem { get; set; }
        public ICollection<TaxPeriod> TaxPeriod { get; set; }
        public Company Company { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion
        /// <summary>
        /// Static, so one logger serves every TaxYear instance.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaxYear));
    }
}
