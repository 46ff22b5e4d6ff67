/*
 * EF6 entity holding three decimal figures (accrual, provisional and rebate) for each ProvHeader
 * and ProvEstimationTypeID. It also carries a flag for whether the row feeds the estimate. New
 * instances start with UseInEstimate false, both audit dates at local time and Active true.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvHeaderValue : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov header value ID")]
    public int ProvHeaderValueID { get; set; }
    
		/// <summary>
		/// ProvHeaderID and ProvEstimationTypeID match the ProvHeader and ProvEstimationType
		/// navigations by name, which is how EF6 links them as foreign keys.
		/// </summary>
		[Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }
    
		[Required] 
    [Display(Name = "Accrual value")]
    public Decimal AccrualValue { get; set; }
    
		[Required] 
    [Display(Name = "Provisional value")]
    public Decimal ProvisionalValue { get; set; }
    
		[Required] 
    [Display(Name = "Rebate value")]
    public Decimal RebateValue { get; set; }
    
		[Required] 
    [Display(Name = "Use in estimate")]
    public Boolean UseInEstimate { get; set; }
    
    
    
    
    public ProvHeaderValue()
    {
      // This matches bool's default value, so removing the line would not change new instances.
      UseInEstimate = false;
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        
    }
    
    
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }
  }
}
