/*
 * EF6 entity that groups ReferenceCode rows under a code and description, with a ToString label
 * for lists. The constructor stamps both audit dates with local time, marks the row active and
 * starts an empty code list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ReferenceType : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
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
    
    
    
    
    public ReferenceType()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        // ReferenceCode rows find their type by ReferenceTypeID. Because the property is not
        // virtual, EF fills this list only when it is loaded explicitly or with Include.
        this.ReferenceCode = new List<ReferenceCode>();
    }
    
    /// <summary>
    /// Create a description for using in lists
    /// </summary>
    /// <returns>String to identify reference type</returns>
    public override string ToString()
    {
      // Example: Code "T1" and Description "Units" give T1: Units. Null parts print as empty.
      var description = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", this.Code, this.Description);
      return description;
    }
    
    public ICollection<ReferenceCode> ReferenceCode { get; set; }
  }
}
