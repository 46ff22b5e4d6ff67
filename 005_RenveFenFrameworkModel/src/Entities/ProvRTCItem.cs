/*
 * EF6 entity for one calculated line under a ProvHeader and estimation type. It belongs to a
 * calculation group and may also point to a calculation item, company, company income category,
 * and RTL and RTC references. Through ICalcItemWithIncomeCategory, CalcItemId reports the row's
 * own key and the explicit ICalcItem.CalculationIdentifierId reports its ProvHeaderID. The
 * constructor stamps both audit dates with local time and marks the row active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvRTCItem : ModifiedFieldsWithActiveBaseObject, ICalcItemWithIncomeCategory
  {
    /// <summary>
    /// The key is a long here, while ProvHeaderID stays an int.
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov rtci tem ID")]
    public long ProvRTCItemID { get; set; }
    
		[Required] 
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }
    
		[Required] 
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }
    
		/// <summary>
		/// Nullable foreign keys map to nullable columns, so the company, calculation item and
		/// income category are each optional per row.
		/// </summary>
		[Display(Name = "Company ID")] 
    public int? CompanyID { get; set; }
    
		[Required] 
    [Display(Name = "Prov calculation value")]
    public Decimal ProvCalculationValue { get; set; }
    
		[Required] 
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }
    
		[Display(Name = "Calculation item ID")] 
    public long? CalculationItemID { get; set; }
    
		[Display(Name = "Company income category ID")] 
    public int? CompanyIncomeCategoryID { get; set; }
    
		[Required] 
    [Display(Name = "Calculation value")]
    public Decimal CalculationValue { get; set; }

    [Required]
    [Display(Name = "Has details")]
    public bool HasDetails { get; set; }

    [Required]
    [Display(Name = "Is group level income category")]
    public bool IsGroupLevelIncomeCategory { get; set; }

    /// <summary>
    /// None of the RTL and RTC IDs has a navigation property in this class, so by convention EF
    /// treats them as plain columns.
    /// </summary>
    [Display(Name = "Rtl income category ID")]
    public int? RTLIncomeCategoryID { get; set; }

    [Display(Name = "Rtl group ID")]
    public int? RTLGroupID { get; set; }

    [Display(Name = "Rtl item ID")]
    public long? RTLItemID { get; set; }

    [Display(Name = "Rtc group ID")]
    public int? RTCGroupID { get; set; }

    [Display(Name = "Rtc item ID")]
    public long? RTCItemID { get; set; }

    /// <summary>
    /// Required but non-nullable, so a new instance carries a ratio of zero until it is set.
    /// </summary>
    [Required]
    [Display(Name = "Ratio")]
    public decimal Ratio { get; set; }
    
    
    /// <summary>
    /// This property has no setter, so EF6 conventions leave it unmapped. It always mirrors
    /// ProvRTCItemID: a row with key 42 reports 42.
    /// </summary>
    public long CalcItemId
    {
      get { 
return ProvRTCItemID; }
    }
    /// <summary>
    /// This is an explicit implementation, visible only through an ICalcItem reference, which means
    /// ICalcItemWithIncomeCategory must extend ICalcItem. It returns the header ID, so every item
    /// under one header reports the same value.
    /// </summary>
    int ICalcItem.CalculationIdentifierId
    {
      get { 
return ProvHeaderID; }
    }
    
    public ProvRTCItem()
    {
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        
    }
    
    
    public CalculationGroup CalculationGroup { get; set; }
    public CalculationItem CalculationItem { get; set; }
    public Company Company { get; set; }
    public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }
  }
}
