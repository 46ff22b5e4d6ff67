/*
 * Defines the persisted record for one tax year of a company: its date range, tax rate,
 * calculation state, approval and provisional flags, and collections of the items that belong to
 * it. Validation and schema attributes set the key, required fields and text limits. Every
 * collection starts as an empty list, so a new instance can be added to before anything is loaded.
 * ToString gives a short label of the description and date range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class TRYear : ModifiedFieldsWithActiveBaseObject
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Try ear ID")]
        public int TRYearID { get; set; }
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        /// <summary>
        /// Because AllowEmptyStrings is true, an empty description passes Required validation and
        /// only null fails, while texts longer than 300 characters fail both MaxLength and
        /// StringLength.
        /// </summary>
        [MaxLength(300), StringLength(300), Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public string Description { get; set; }
        [Required]
        [Display(Name = "Start date")]
        public DateTime StartDate { get; set; }
        [Required]
        [Display(Name = "End date")]
        public DateTime EndDate { get; set; }
        [Required]
        [Display(Name = "Tax rate")]
        public decimal TaxRate { get; set; }
        [Required]
        [Display(Name = "Calculation state ID")]
        public int CalculationStateID { get; set; }
        /// <summary>
        /// Unlike its neighbours, this flag has no Display or Required attribute, so it takes the
        /// default Display name and keeps the non-nullable false default.
        /// </summary>
        public bool ForceRecalculate { get; set; }
        [Display(Name = "Date approved")]
        public DateTime? DateApproved { get; set; }
        [Display(Name = "Is provisional")]
        public bool IsProvisional { get; set; }

        public CalculationState CalculationState { get; set; }
        public Company Company { get; set; }

        public override string ToString()
        {
            // Each date is turned into text before the composite format runs, so InvariantCulture
            // does not reach it, and the month abbreviation follows the current culture; the
            // pattern gives the day without a leading zero, a short month name and a four-digit
            // year.
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1} - {2}", Description, StartDate.ToString("d-MMM-yyyy"), EndDate.ToString("d-MMM-yyyy"));
        }
        /// <summary>
        /// These initializers run for every new instance, so code can add children or enumerate
        /// them without checking for null, unless a setter later assigns null.
        /// </summary>
        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; } = new List<CalculationStateHistory>();
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; } = new List<ControlledForeignCompanyCalculation>();
        public ICollection<TRComment> TRComment { get; set; } = new List<TRComment>();
        public ICollection<TRCTCItem> TRCTCItem { get; set; } = new List<TRCTCItem>();
        public ICollection<TRDocument> TRDocument { get; set; } = new List<TRDocument>();
        public ICollection<TRDocumentItem> TRDocumentItem { get; set; } = new List<TRDocumentItem>();
        public ICollection<TRDTCItem> TRDTCItem { get; set; } = new List<TRDTCItem>();
        public ICollection<TRDTCMapping> TRDTCMapping { get; set; } = new List<TRDTCMapping>();
        public ICollection<TRFixedRebate> TRFixedRebate { get; set; } = new List<TRFixedRebate>();
        public ICollection<TRJournalItem> TRJournalItem { get; set; } = new List<TRJournalItem>();
        public ICollection<TRReviewComment> TRReviewComment { get; set; } = new List<TRReviewComment>();
        public ICollection<TRRTCHeader> TRRTCHeader { get; set; } = new List<TRRTCHeader>();
    }

}
