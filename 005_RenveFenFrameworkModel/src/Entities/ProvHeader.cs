/*
 * Entity Framework 6 entity keyed by ProvHeaderID, with one row per estimate. ProvTaxPeriodID
 * links it to ProvTaxPeriod and CalculationStateID links it to CalculationState. The child
 * entities in the neighbouring classes point back here through their own ProvHeaderID and
 * ProvHeader members.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  /// Estimate header for one tax period; owns the values, columns, items and line modes below. Its
  /// constructor sets it active; the audit dates come from the base class.
  /// </summary>
  public class ProvHeader : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Prov tax period ID")]
    public int ProvTaxPeriodID { get; set; }
    
		[Display(Name = "Tax period end date")] 
    public DateTime? TaxPeriodEndDate { get; set; }
    
		[Required] 
    [Display(Name = "Sequence")]
    public int Sequence { get; set; }
    
		/// <summary>
		/// Nullable, so the column accepts a header with no group. No navigation property pairs
		/// with it in this class.
		/// </summary>
		[Display(Name = "Group ID")] 
    public int? GroupID { get; set; }
    
		/// <summary>
		/// Non-nullable decimal, so an unset value saves as zero. No precision is declared on it
		/// here.
		/// </summary>
		[Required] 
    [Display(Name = "Estimated tax payable")]
    public Decimal EstimatedTaxPayable { get; set; }
    
		[Required] 
    [Display(Name = "Calculation state ID")]
    public int CalculationStateID { get; set; }
    
    
    
    
    public ProvHeader()
    {
      Active = true;
    }
    
    
    /// <summary>
    /// Navigation properties are not virtual, so EF6 creates no lazy-loading proxies for them.
    /// Related rows show up only when loaded with Include or loaded explicitly.
    /// </summary>
    public CalculationState CalculationState { get; set; }
    /// <summary>
    /// Collections start as empty lists, so code can add children to a new header without a null
    /// check.
    /// </summary>
    public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; } = new List<CalculationStateHistory>();
    public ICollection<ProvCTCItem> ProvCTCItem { get; set; } = new List<ProvCTCItem>();
    public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; } = new List<ProvCTCLineMode>();
    public ProvTaxPeriod ProvTaxPeriod { get; set; }
    public ICollection<ProvHeaderCol> ProvHeaderCol { get; set; } = new List<ProvHeaderCol>();
    public ICollection<ProvHeaderValue> ProvHeaderValue { get; set; } = new List<ProvHeaderValue>();
    public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; } = new List<ProvRTCGlobalValue>();
    public ICollection<ProvRTCItem> ProvRTCItem { get; set; } = new List<ProvRTCItem>();
    public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; } = new List<ProvRTCLineMode>();
  }
}
