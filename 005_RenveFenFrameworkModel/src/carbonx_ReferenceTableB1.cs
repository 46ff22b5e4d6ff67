/*
 * Describes one row of a reference table of values keyed by IPCC code, source category activity
 * and gas type. Each row has units, an effective date and a calculation label. It implements
 * IReferenceTableItem and IIdItem so shared code can treat it like other reference tables.
 * EmptyValues produces a placeholder instance with a zero value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Data.DTO.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableB1 : IReferenceTableItem, IIdItem
    {
    	[Key]
    	[Column(Order = 1)]
    	[Required]
    	[Display(Name = "Id")]
    	public System.Int32 Id { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Ipccc ode")]
    	public string IPCCCode { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Source category activity")]
    	public string SourceCategoryActivity { get; set; }
        
        [Required]
        [Display(Name = "Gas type")]
    	public System.Int32 GasType { get; set; }
        
        [Required]
        [Display(Name = "Value")]
    	public System.Decimal Value { get; set; }
        
        /// <summary>
        /// Nullable flags: null means the flag was not recorded, which is different from false.
        /// </summary>
        [Display(Name = "No data")]
    	public System.Boolean? NoData { get; set; }
        
        [Display(Name = "Not applicable")]
    	public System.Boolean? NotApplicable { get; set; }
        
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name = "Units")]
    	public string Units { get; set; }
        
        /// <summary>
        /// An enum, stored in the database as its int value.
        /// </summary>
        [Required]
        [Display(Name = "Calculation label")]
    	public CalculationLabel CalculationLabel { get; set; }
        
        [Required]
        [Display(Name = "Effective date")]
    	public System.DateTime EffectiveDate { get; set; }

    	public carbonx_ReferenceTableB1()
    	{
    	}

        /// <summary>
        /// Returns a new instance with Value set to zero, which is also decimal's default. Its
        /// strings stay null, its dates stay DateTime.MinValue and its Id is 0, so nothing here
        /// identifies a stored row.
        /// </summary>
        public static carbonx_ReferenceTableB1 EmptyValues()
        {
            carbonx_ReferenceTableB1 v_Result = new carbonx_ReferenceTableB1() { Value = decimal.Zero };
            return v_Result;
        }
    }
}
