/*
 * Holds a tax rate for one company income category in a tax period. It also carries a separate
 * gold-mining rate and the usual audit fields, and CICRateConfiguration maps it to its table.
 */
using System;

namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CICRate
    {
        /// <summary>
        /// The key is a long, matched by a bigint column in the mapping, unlike the int keys of CBC
        /// and CBCNote.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Cicr ate ID")]
        public long CICRateID { get; set; }
    
        [Required]
        [Display(Name="Tax period ID")]
        public int TaxPeriodID { get; set; }
    
        [Required]
        [Display(Name="Company income category ID")]
        public int CompanyIncomeCategoryID { get; set; }
    
        [Required]
        [Display(Name="Tax rate")]
        public decimal TaxRate { get; set; }
    
        [Required]
        [Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; }
    
        [Required]
        [Display(Name="Date created")]
        public System.DateTime DateCreated { get; set; }
    
        [Required]
        [Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; }
    
        [Required]
        [Display(Name="Date modified")]
        public System.DateTime DateModified { get; set; }
    
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }
    
        [Required]
        [Display(Name="Gold mining tax rate")]
        public decimal GoldMiningTaxRate { get; set; }
    
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Stamps both dates, marks the row active, and sets GoldMiningTaxRate to 34, so new
        /// instances carry that value unless a caller overwrites it. TaxRate stays 0.
        /// </summary>
        public CICRate()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            GoldMiningTaxRate = (decimal)34;
        }
    }
}
