/*
 * Entity Framework entity for a company's year period. It holds a description, start and end
 * dates, a tax rate, a calculation state, audit columns, and navigation collections to many child
 * entity types. The constructor sets the audit defaults and creates every child collection as an
 * empty list. Code can therefore add children to a new instance without null checks, and EF can
 * fill the same lists when loading related rows. ToString gives a one-line label of the
 * description and the date range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using RenveFen.Framework;
using RenveFen.Framework.Audit;
using RenveFen.Framework.Collections;
using RenveFen.Framework.Data;
using RenveFen.Framework.Calculation;
using RenveFen.Framework.Configuration;
using RenveFen.Framework.Extensions;
using RenveFen.Framework.Logging;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Utilities.EnsureThat;
using RenveFen.Utilities.Exceptions;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class TRYear
    {
        [TraceLevel(RenveFen.Tracer.Serilog.TracerLevel.VERBOSE)]
        public override string ToString()
        {
            // The invariant culture only affects the outer composite format. Each date is
            // formatted with the current culture, as the day without a leading zero, an
            // abbreviated month name and a four-digit year. For example, Description "Y1" gives
            // "Y1, " followed by the start date, " - " and the end date.
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1} - {2}", Description, StartDate.ToString("d-MMM-yyyy"), EndDate.ToString("d-MMM-yyyy"));
        }

        public TRYear()
        {           
            // Local time is used, and it is read twice, so the two audit dates may differ
            // slightly.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Creating the lists here keeps Add calls on a fresh instance from throwing a
            // NullReferenceException before any children are loaded or attached.
            this.ControlledForeignCompanyCalculation = new List<ControlledForeignCompanyCalculation>();
            this.CalculationStateHistory = new List<CalculationStateHistory>();
            this.TRComment = new List<TRComment>();
            this.TRCTCItem = new List<TRCTCItem>();
            this.TRDocument = new List<TRDocument>();
            this.TRDocumentItem = new List<TRDocumentItem>();
            this.TRDTCItem = new List<TRDTCItem>();
            this.TRDTCMapping = new List<TRDTCMapping>();
            this.TRFixedRebate = new List<TRFixedRebate>();
            this.TRJournalItem = new List<TRJournalItem>();
            this.TRReviewComment = new List<TRReviewComment>();
            this.TRRTCHeader = new List<TRRTCHeader>();
        }

        [Key]
        [Column(Order = 1)]
        [Required()]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
     
        [Required()]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
     
        /// <summary>
        /// An empty string passes validation but null fails it, and text longer than 300 characters
        /// fails both the length checks.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Description")]
        public string Description { get; set; }
     
        [Required()]
        [Display(Name = "Start date")]
        public DateTime StartDate { get; set; }
     
        [Required()]
        [Display(Name = "End date")]
        public DateTime EndDate { get; set; }
     
        [Required()]
        [Display(Name = "Tax rate")]
        public decimal TaxRate { get; set; }
     
        /// <summary>
        /// The foreign key for the CalculationState navigation property; changing the ID alone does
        /// not add a row to CalculationStateHistory.
        /// </summary>
        [Required()]
        [Display(Name = "Calculation state ID")]
        public int CalculationStateID { get; set; }
     
        [Required()]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
     
        [Required()]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required()]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
     
        [Required()]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
     
        [Required()]
        [Display(Name = "Active")]
        public bool Active { get; set; }
        /// <summary>
        /// These navigation properties are not virtual, so EF6 cannot lazy-load them. Unless they
        /// are loaded with Include or explicit loading, they stay as the empty lists from the
        /// constructor.
        /// </summary>
        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; }
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }
        public ICollection<TRComment> TRComment { get; set; }
        public ICollection<TRCTCItem> TRCTCItem { get; set; }
        public ICollection<TRDocument> TRDocument { get; set; }
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; }
        public ICollection<TRDTCItem> TRDTCItem { get; set; }
        public ICollection<TRDTCMapping> TRDTCMapping { get; set; }
        public ICollection<TRFixedRebate> TRFixedRebate { get; set; }
        public ICollection<TRJournalItem> TRJournalItem { get; set; }
        public ICollection<TRReviewComment> TRReviewComment { get; set; }
        public CalculationState CalculationState { get; set; }
        public Company Company { get; set; }
        /// <summary>
        /// CreatedByUser and ModifiedByUser both point to User; EF pairs each one with its foreign
        /// key by the matching names CreatedByUserID and ModifiedByUserID.
        /// </summary>
        public User CreatedByUser { get; set; }
        public ICollection<TRRTCHeader> TRRTCHeader { get; set; }
        public User ModifiedByUser { get; set; }
    }
}
