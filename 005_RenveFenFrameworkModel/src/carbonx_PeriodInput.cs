/*
 * Describes one measured activity amount, with its unit, for a device within a period, plus an
 * optional gas type. Both DeviceId and PeriodId are required keys, matched by the two navigation
 * properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class carbonx_PeriodInput
    {
    	[Key]
    	[Column(Order = 1)]
    	[Required]
    	[Display(Name = "Id")]
    	public System.Int32 Id { get; set; }
        
        /// <summary>
        /// Stored with fixed precision by the configuration, not as a floating-point number.
        /// </summary>
        [Required]
        [Display(Name = "Activity amount")]
    	public System.Decimal ActivityAmount { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Activity unit")]
    	public string ActivityUnit { get; set; }
        
        [Required]
        [Display(Name = "Device ID")]
    	public System.Int32 DeviceId { get; set; }
        
        [Required]
        [Display(Name = "Period ID")]
    	public System.Int32 PeriodId { get; set; }
        
        /// <summary>
        /// Nullable, so an input may have no gas type at all.
        /// </summary>
        [Display(Name = "Gas type")]
    	public System.Int32? GasType { get; set; }

    	public carbonx_Device carbonx_Device { get; set; }
    	public carbonx_Period carbonx_Period { get; set; }
    	
    	/// <summary>
    	/// Nothing to set up: the class holds no collections.
    	/// </summary>
    	public carbonx_PeriodInput()
    	{
    	}
    }
}
