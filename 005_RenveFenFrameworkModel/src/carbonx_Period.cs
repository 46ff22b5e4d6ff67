/*
 * Describes a dated period inside a company year that carries a calculation state. Its inputs hang
 * off it as carbonx_PeriodInput rows. The two required int foreign keys pair with the
 * CalculationState and carbonx_CompanyYear navigation properties. The constructor prepares an
 * empty input list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    
    public class carbonx_Period : IIdItem
    {
    	[Key]
    	[Column(Order = 1)]
    	[Required]
    	[Display(Name = "Id")]
    	public System.Int32 Id { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Description")]
    	public string Description { get; set; }
        
        [Required]
        [Display(Name = "Start date")]
    	public System.DateTime StartDate { get; set; }
        
        [Required]
        [Display(Name = "End date")]
    	public System.DateTime EndDate { get; set; }
        
        [Required]
        [Display(Name = "Calculation state ID")]
    	public System.Int32 CalculationStateId { get; set; }
        
        [Required]
        [Display(Name = "Company year ID")]
    	public System.Int32 CompanyYearId { get; set; }

    	public ICollection<carbonx_PeriodInput> carbonx_PeriodInput { get; set; }
    	public CalculationState CalculationState { get; set; }
    	public carbonx_CompanyYear carbonx_CompanyYear { get; set; }
    	
    	public carbonx_Period()
    	{
    		// Initialised here so inputs can be attached before the period is saved or loaded.
    		carbonx_PeriodInput = new List<carbonx_PeriodInput>();
    	}
    }
}
