/*
 * EF6 entity for one code under a ReferenceType. It carries a description, a free-form value,
 * hidden and active flags, and a ToString label for lists. Unlike the other entities here it has
 * no base class, so it declares its own Active and has no audit dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ReferenceCode
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Reference code ID")]
    public int ReferenceCodeID { get; set; }
    
		[Required] 
    [Display(Name = "Reference type ID")]
    public int ReferenceTypeID { get; set; }
    
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(50)] 
    [StringLength(50)] 
    [Display(Name = "Code")]
    public String Code { get; set; }
    
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(300)] 
    [StringLength(300)] 
    [Display(Name = "Description")]
    public String Description { get; set; }
    
		/// <summary>
		/// No length attribute, so EF's default string mapping decides the column size. The value
		/// may be empty but not null.
		/// </summary>
		[Required(AllowEmptyStrings=true)] 
    [Display(Name = "Value")]
    public String Value { get; set; }
    
		[Required] 
    [Display(Name = "Is hidden")]
    public Boolean IsHidden { get; set; }
    
		[Required] 
    [Display(Name = "Active")]
    public Boolean Active { get; set; }
    
    
    
    
    /// <summary>
    /// Sets both flags on new instances. IsHidden false is the same as bool's default.
    /// </summary>
    public ReferenceCode()
    {
      IsHidden = false;
      Active = true;
        
    }
    
    /// <summary>
    /// Create a description for using in lists
    /// </summary>
    /// <returns>String to identify reference code</returns>
    public override string ToString()
    {
      // Example: Code "A1", Description "Main" and Value "7" give A1: "Main", Value: 7. Null
      // fields print as empty. The description is quoted but the value is not.
      var description = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: \"{1}\", Value: {2}", this.Code, this.Description, this.Value);
      return description;
    }
    
    public ReferenceType ReferenceType { get; set; }
  }
}
