/*
 * Describes one tax period within a TaxYear, with its date range, tax rate and gold mining tax
 * rate. It is also the parent of many per-period records, such as calculation headers, tax journal
 * lines and the exchange rates in TaxPeriodER. Every collection starts as an empty list through
 * its initializer, so a new instance can take children without a null check. ToString renders a
 * short label for the period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;

    public class TaxPeriod : ModifiedFieldsWithActiveBaseObject
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }
        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }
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
        [Required]
        [Display(Name = "Gold mining tax rate")]
        public decimal GoldMiningTaxRate { get; set; } = 34;
        /// <summary>
        /// Carries no validation attributes; as a bool it is false unless set.
        /// </summary>
        public bool ForceRecalculate { get; set; }
        /// <summary>
        /// The period in which the company's local currency changes.
        /// </summary>
        [Display(Name = "Change LC")]
        public bool ChangeLC { get; set; }

        public ICollection<CalcComment> CalcComment { get; set; } = new List<CalcComment>();
        public ICollection<CalcHeader> CalcHeader { get; set; } = new List<CalcHeader>();
        public ICollection<CalcReviewComment> CalcReviewComment { get; set; } = new List<CalcReviewComment>();
        public ICollection<CBC> CBC { get; set; } = new List<CBC>();
        public ICollection<CICRate> CICRate { get; set; } = new List<CICRate>();
        public ICollection<DDTHeader> DDTHeader { get; set; } = new List<DDTHeader>();
        public ICollection<DISBSHeader> DISBSHeader { get; set; } = new List<DISBSHeader>();
        public ICollection<GLRHeader> GLRHeader { get; set; } = new List<GLRHeader>();
        public ICollection<CTLHeader> CTLHeader { get; set; } = new List<CTLHeader>();
        public ICollection<JournalPushingDefinition> JournalPushingDefinition { get; set; } = new List<JournalPushingDefinition>();
        public ICollection<RTLHeader> RTLHeader { get; set; } = new List<RTLHeader>();
        public ICollection<TaxJournalItem> TaxJournalItem { get; set; } = new List<TaxJournalItem>();
        public ICollection<TaxPeriodER> TaxPeriodER { get; set; } = new List<TaxPeriodER>();
        public TaxYear TaxYear { get; set; }

        public override string ToString()
        {
            // The dates are formatted by their own ToString, which uses the current culture for
            // the month abbreviation, while the invariant culture passed to string.Format governs
            // only the rate. A TaxRate of 28.00 prints as "Rate: 28.00%" because decimals keep
            // their scale.
            string s = string.Format(CultureInfo.InvariantCulture, "{0}, {1} - {2}, Rate: {3}%", this.Description,
                      this.StartDate.ToString("d-MMM-yyyy"), this.EndDate.ToString("d-MMM-yyyy"), this.TaxRate);
            return s;
        }
    }
}
