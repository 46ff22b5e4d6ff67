/*
 * EF6 entity for one period within a ProvTaxYear, found by ProvTaxYearID. It carries the period's
 * start, payment and display dates, a percentage, penalty settings and a recalculation flag. It
 * owns the ProvHeader rows for that period.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvTaxPeriod : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov tax period ID")]
    public int ProvTaxPeriodID { get; set; }
    
		[Required] 
    [Display(Name = "Prov tax year ID")]
    public int ProvTaxYearID { get; set; }
    
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(300)] 
    [StringLength(300)] 
    [Display(Name = "Description")]
    public String Description { get; set; }
    
		[Required] 
    [Display(Name = "Start date")]
    public DateTime StartDate { get; set; }
    
		[Required] 
    [Display(Name = "Payment date")]
    public DateTime PaymentDate { get; set; }
    
		[Required] 
    [Display(Name = "Display date")]
    public DateTime DisplayDate { get; set; }
    
		[Required] 
    [Display(Name = "Percentage")]
    public Decimal Percentage { get; set; }
    
		[Required] 
    [Display(Name = "Has underestimate penalty")]
    public Boolean HasUnderestimatePenalty { get; set; }
    
		/// <summary>
		/// Nullable, and independent of HasUnderestimatePenalty in this class, so either one may be
		/// set without the other.
		/// </summary>
		[Display(Name = "Penalty range")] 
    public Decimal? PenaltyRange { get; set; }
    
    /// <summary>
    /// The only property here without annotations. As a public bool with a getter and setter, it is
    /// mapped by EF6 convention.
    /// </summary>
    public bool ForceRecalculate { get; set; }
    
    
    
    /// <summary>
    /// Sets nothing. Unlike the sibling entities, Active and the audit dates keep whatever the base
    /// class gives them. The ProvHeader list comes from its property initializer.
    /// </summary>
    public ProvTaxPeriod()
    {
    }
    
    
    public ProvTaxYear ProvTaxYear { get; set; }
    public ICollection<ProvHeader> ProvHeader { get; set; } = new List<ProvHeader>();
  }
}
