/*
 * Defines a company's tax year, linked to Company through CompanyID, with its date range, tax
 * rate, gold mining tax rate and a display-only flag. It is the parent of the TaxPeriod rows that
 * carry its TaxYearID, and of calculation items, CBC notes, opening balances and the other
 * collections listed. The constructor fills in defaults and empty collections, so a new year can
 * be built up with its children and saved in one pass.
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

    public class TaxYear : ModifiedFieldsWithActiveBaseObject
    {
        public TaxYear()
        {
            DisplayOnly = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Uses 34, the same default TaxPeriod gives its own GoldMiningTaxRate. The two are
            // separate fields, and nothing here copies one into the other.
            GoldMiningTaxRate = 34;
            // Empty lists let a new year take periods and items before it is saved, without a null
            // check.
            this.CalculationItem = new List<CalculationItem>();
            this.CBCNote = new List<CBCNote>();
            this.DTCOpeningBalance = new List<DTCOpeningBalance>();
            this.CTLItem = new List<CTLItem>();
            this.CTLOBHeader = new List<CTLOBHeader>();
            this.CTLOBItem = new List<CTLOBItem>();
            this.RTLItem = new List<RTLItem>();
            this.RTLOBHeader = new List<RTLOBHeader>();
            this.RTLOBItem = new List<RTLOBItem>();
            this.TaxPeriod = new List<TaxPeriod>();
        }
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
        [Required]
        [Display(Name = "Display only")]
        public bool DisplayOnly { get; set; }
        [Required]
        [Display(Name = "Gold mining tax rate")]
        public decimal GoldMiningTaxRate { get; set; }

        public ICollection<CalculationItem> CalculationItem { get; set; }
        public ICollection<CBCNote> CBCNote { get; set; }
        public ICollection<DTCOpeningBalance> DTCOpeningBalance { get; set; }
        public ICollection<CTLItem> CTLItem { get; set; }
        public ICollection<CTLOBHeader> CTLOBHeader { get; set; }
        public ICollection<CTLOBItem> CTLOBItem { get; set; }
        public ICollection<RTLItem> RTLItem { get; set; }
        public ICollection<RTLOBHeader> RTLOBHeader { get; set; }
        public ICollection<RTLOBItem> RTLOBItem { get; set; }
        public ICollection<TaxPeriod> TaxPeriod { get; set; }
        public Company Company { get; set; }
        public override string ToString()
        {
            // Uses the same label format as TaxPeriod.ToString: a TaxRate of 28 gives "Rate: 28%",
            // and month names follow the current culture.
            string s = string.Format(CultureInfo.InvariantCulture, "{0}, {1} - {2}, Rate: {3}%", this.Description,
                       this.StartDate.ToString("d-MMM-yyyy"), this.EndDate.ToString("d-MMM-yyyy"), this.TaxRate);
            return s;
        }
    }
}
