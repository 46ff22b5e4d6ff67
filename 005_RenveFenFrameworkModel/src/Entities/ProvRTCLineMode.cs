/*
 * EF6 entity recording a one-character line mode for each ProvHeader, estimation type and
 * calculation group, optionally narrowed to one calculation item. The constructor stamps both
 * audit dates with local time and marks the row active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvRTCLineMode : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov rtcl ine mode ID")]
    public long ProvRTCLineModeID { get; set; }
    
		[Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }
    
		[Required] 
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }
    
		/// <summary>
		/// Nullable, so a row may name a calculation group without any item.
		/// </summary>
		[Display(Name = "Calculation item ID")] 
    public long? CalculationItemID { get; set; }
    
		/// <summary>
		/// The value must not be null but may be empty. With MaxLength and StringLength both at 1,
		/// it is either empty or a single character.
		/// </summary>
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(1)] 
    [StringLength(1)] 
    [Display(Name = "Line mode")]
    public String LineMode { get; set; }
    
    
    
    
    public ProvRTCLineMode()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        
    }
    
    
    public CalculationGroup CalculationGroup { get; set; }
    public CalculationItem CalculationItem { get; set; }
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }
  }
}
