/*
 * EF6 entity for one numbered column of a ProvHeader, found by ProvHeaderID. It holds its
 * per-column figures as ProvHeaderColValue children. The constructor stamps both audit dates with
 * local time, marks the row active and starts an empty value list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvHeaderCol : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov header col ID")]
    public int ProvHeaderColID { get; set; }
    
		[Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Sequence")]
    public int Sequence { get; set; }
    
		/// <summary>
		/// AllowEmptyStrings lets validation accept an empty description but still rejects null.
		/// MaxLength sizes the column and StringLength bounds validation, both at 300.
		/// </summary>
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(300)] 
    [StringLength(300)] 
    [Display(Name = "Description")]
    public String Description { get; set; }
    
    
    
    
    /// <summary>
    /// EF6 also runs this constructor when it loads a row, then overwrites these defaults with the
    /// stored values.
    /// </summary>
    public ProvHeaderCol()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        this.ProvHeaderColValue = new List<ProvHeaderColValue>();
    }
    
    
    public ICollection<ProvHeaderColValue> ProvHeaderColValue { get; set; }
    public ProvHeader ProvHeader { get; set; }
  }
}
