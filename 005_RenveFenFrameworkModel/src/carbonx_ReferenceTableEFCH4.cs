/*
 * Describes a reference row giving a CH4 factor for a fuel, with unit, effective date, calculation
 * label, stationary/mobile kind and tier. It is a standalone reference item like
 * carbonx_ReferenceTableB1 and has no navigation properties. The constructor presets the kind to
 * Stationary.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Data.DTO.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableEFCH4 : IReferenceTableItem, IIdItem
    {
    	[Key]
    	[Column(Order = 1)]
    	[Required]
    	[Display(Name = "Id")]
    	public System.Int32 Id { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Fuel")]
    	public string Fuel { get; set; }
        
        /// <summary>
        /// The CH4 factor itself. It is a decimal, which the configuration stores with 15 decimal
        /// places.
        /// </summary>
        [Required]
        [Display(Name = "Ch 4")]
    	public System.Decimal CH4 { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Unit")]
    	public string Unit { get; set; }
        
        [Required]
        [Display(Name = "Effective date")]
    	public System.DateTime EffectiveDate { get; set; }
        
        [Required]
        [Display(Name = "Calculation label")]
    	public CalculationLabel CalculationLabel { get; set; }
        
        [Required]
        [Display(Name = "Stationary or mobile")]
    	public StationaryOrMobile StationaryOrMobile { get; set; }
        
        /// <summary>
        /// Enum type, persisted as int.
        /// </summary>
        [Required]
        [Display(Name = "Tier")]
    	public EmissionFactorTier Tier { get; set; }

    	public carbonx_ReferenceTableEFCH4()
    	{
    		// New rows are stationary unless set otherwise. Loaded rows take the stored value
    		// instead.
    		StationaryOrMobile = StationaryOrMobile.Stationary;
    	}
    }
}
