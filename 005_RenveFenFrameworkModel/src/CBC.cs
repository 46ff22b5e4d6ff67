/*
 * Holds one row of figures for a tax period. The figures are unrelated-party and related-party
 * amounts, profit, tax paid and accrued, capital, earnings, employees and tangible assets. Audit
 * fields record who created and last modified the row, and when. The annotations drive validation
 * and display labels, and CBCConfiguration supplies the Entity Framework table mapping.
 */
using System;

namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CBC
    {
        /// <summary>
        /// [Required] on a value type such as this int never fails validation, because it cannot be
        /// null. Column Order only matters for composite keys, and this key has one part.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Cbcid")]
        public int CBCID { get; set; }
    
        [Required]
        [Display(Name="Tax period ID")]
        public int TaxPeriodID { get; set; }
    
        [Required]
        [Display(Name="Allow edit")]
        public bool AllowEdit { get; set; }
    
        [Required]
        [Display(Name="Unrelated party")]
        public decimal UnrelatedParty { get; set; }
    
        [Required]
        [Display(Name="Related party")]
        public decimal RelatedParty { get; set; }
    
        [Required]
        [Display(Name="Profit before tax")]
        public decimal ProfitBeforeTax { get; set; }
    
        [Required]
        [Display(Name="Income tax paid")]
        public decimal IncomeTaxPaid { get; set; }
    
        [Required]
        [Display(Name="Income tax accrued")]
        public decimal IncomeTaxAccrued { get; set; }
    
        [Required]
        [Display(Name="Stated capital")]
        public decimal StatedCapital { get; set; }
    
        [Required]
        [Display(Name="Accumulated earnings")]
        public decimal AccumulatedEarnings { get; set; }
    
        [Required]
        [Display(Name="Number of employees")]
        public int NumberOfEmployees { get; set; }
    
        [Required]
        [Display(Name="Tangible assets")]
        public decimal TangibleAssets { get; set; }
    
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

        /// <summary>
        /// Entity Framework fills these from TaxPeriodID, CreatedByUserID and ModifiedByUserID
        /// through the relationships in CBCConfiguration.
        /// </summary>
        public TaxPeriod TaxPeriod { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// New rows start with editing off, marked active, and stamped with the local clock.
        /// TaxPeriodID and both user IDs stay 0 until a caller sets them.
        /// </summary>
        public CBC()
        {
            AllowEdit = false;
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }
    }
}
