/*
 * EF6 entity for one decimal value within a ProvHeaderCol, split by ProvEstimationTypeID and
 * optionally labelled with a Section. The constructor stamps both audit dates with local time and
 * marks the row active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvHeaderColValue : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov header col value ID")]
    public int ProvHeaderColValueID { get; set; }
    
		[Required] 
    [Display(Name = "Prov header col ID")]
    public int ProvHeaderColID { get; set; }
    
		/// <summary>
		/// By EF naming convention, this pairs with the ProvEstimationType navigation as its
		/// foreign key.
		/// </summary>
		[Required] 
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }
    
		[Required] 
    [Display(Name = "Value")]
    public Decimal Value { get; set; }
    
		/// <summary>
		/// Section is the only field here not marked Required, so null is allowed. When set, it may
		/// hold up to 255 characters.
		/// </summary>
		[MaxLength(255)] 
    [StringLength(255)] 
    [Display(Name = "Section")]
    public String Section { get; set; }
    
    
    
    
    public ProvHeaderColValue()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        
    }
    
    
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeaderCol ProvHeaderCol { get; set; }
  }
}
