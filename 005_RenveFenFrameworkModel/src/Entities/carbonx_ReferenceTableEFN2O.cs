/*
 * Holds one N2O emission factor row: the factor and its unit for a named fuel, with the effective
 * date, calculation label, stationary-or-mobile kind and tier that describe the row. It implements
 * IReferenceTableItem typed with EmissionFactorTier, the same type as Tier.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_ReferenceTableEFN2O : IReferenceTableItem<EmissionFactorTier>
    {
        public carbonx_ReferenceTableEFN2O()
        {
            // Defaults the kind to Stationary; any value assigned after construction, by an
            // initializer or loader, wins.
            this.StationaryOrMobile = StationaryOrMobile.Stationary;
        }

        /// <summary>
        /// Kept as decimal for exact base-ten values; Required cannot fail here, so a missing
        /// factor shows up as 0.
        /// </summary>
        [Required]
        [Display(Name = "N 2 o")]
        public decimal N2O { get; set; }
    
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Unit")]
        public string Unit { get; set; }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Fuel")]
        public string Fuel { get; set; }
    
        [Required]
        [Display(Name = "Effective date")]
        public System.DateTime EffectiveDate { get; set; }
    
        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }
    
        [Required]
        [Display(Name = "Stationary or mobile")]
        public StationaryOrMobile StationaryOrMobile { get; set; }
    
        [Required]
        [Display(Name = "Tier")]
        public EmissionFactorTier Tier { get; set; }
    }
}
