/*
 * EF6 entity with eight decimal figures per ProvHeader and ProvEstimationTypeID, each given in a
 * refined and an unrefined form. The figures are two royalty percentages, a transitional credit
 * and a royalty amount. No figure is computed in this class. The constructor stamps both audit
 * dates with local time and marks the row active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvRTCGlobalValue : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov rtcg lobal value ID")]
    public int ProvRTCGlobalValueID { get; set; }
    
		[Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }
    
		/// <summary>
		/// All eight figures are non-nullable decimals, so any figure left unset saves as zero. No
		/// precision or range is declared on them here.
		/// </summary>
		[Required] 
    [Display(Name = "Royalty pct excl min refined")]
    public Decimal RoyaltyPctExclMinRefined { get; set; }
    
		[Required] 
    [Display(Name = "Royalty pct excl min unrefined")]
    public Decimal RoyaltyPctExclMinUnrefined { get; set; }
    
		[Required] 
    [Display(Name = "Royalty pct refined")]
    public Decimal RoyaltyPctRefined { get; set; }
    
		[Required] 
    [Display(Name = "Royalty pct unrefined")]
    public Decimal RoyaltyPctUnrefined { get; set; }
    
		[Required] 
    [Display(Name = "Transitional credit refined")]
    public Decimal TransitionalCreditRefined { get; set; }
    
		[Required] 
    [Display(Name = "Transitional credit unrefined")]
    public Decimal TransitionalCreditUnrefined { get; set; }
    
		[Required] 
    [Display(Name = "Royalty refined")]
    public Decimal RoyaltyRefined { get; set; }
    
		[Required] 
    [Display(Name = "Royalty unrefined")]
    public Decimal RoyaltyUnrefined { get; set; }
    
    
    
    
    /// <summary>
    /// EF6 runs this constructor on materialization as well, so the dates set here last only for
    /// rows that are new.
    /// </summary>
    public ProvRTCGlobalValue()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        
    }
    
    
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }
  }
}
