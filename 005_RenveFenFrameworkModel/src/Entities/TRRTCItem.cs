using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR RTC Item
  /// </summary>
  public class TRRTCItem : ModifiedFieldsWithActiveBaseObject, ICalcItemWithIncomeCategory, ICalculationValueItem, ICalcItem
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRRTCItem()
    {
      // Primitive Constructors
      DateCreated = DateTime.Now;
      // The timestamps use local time.
      DateModified = DateTime.Now;
      // CalculationValue is nullable but NewCalculationValue is required, so only the new value is
      // guaranteed to be present.
      Active = true;
    }

    /// <summary>
    ///     TR RTC Item ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trrtci tem ID")]
    public long TRRTCItemID { get; set; }

    /// <summary>
    ///     TR RTC Header ID
    /// </summary>
    [Required]
    [Display(Name = "Trrtch eader ID")]
    public int TRRTCHeaderID { get; set; }

    /// <summary>
    ///     Calculation Group ID
    /// </summary>
    [Required]
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }

    /// <summary>
    ///     Calculation Item ID
    /// </summary>
    [Display(Name = "Calculation item ID")]
    public long? CalculationItemID { get; set; }

    /// <summary>
    ///     Company Income Category ID
    /// </summary>
    [Display(Name = "Company income category ID")]
    public int? CompanyIncomeCategoryID { get; set; }

    /// <summary>
    ///     Calculation Value
    /// </summary>
    [Display(Name = "Calculation value")]
    public decimal? CalculationValue { get; set; }

    /// <summary>
    ///     New Calculation Value
    /// </summary>
    [Required]
    [Display(Name = "New calculation value")]
    public decimal NewCalculationValue { get; set; }

    /// <summary>
    ///     Refined status of the row's income: 0 refined, 1 unrefined (the RTC income types)
    /// </summary>
    [Required]
    [Display(Name = "Company refined status")]
    public int CompanyRefinedStatus { get; set; }

    /// <summary>
    ///     Calculation Group
    /// </summary>
    public CalculationGroup CalculationGroup { get; set; }

    /// <summary>
    ///     Calculation Item
    /// </summary>
    public CalculationItem CalculationItem { get; set; }

    /// <summary>
    ///     Company Income Category
    /// </summary>
    public CompanyIncomeCategory CompanyIncomeCategory { get; set; }

    /// <summary>
    ///     TRRTC Header
    /// </summary>
    public TRRTCHeader TRRTCHeader { get; set; }

    /// <summary>
    ///     <see cref="ICalcItemWithIncomeCategory" />
    /// </summary>
    public long CalcItemId => TRRTCItemID;

    /// <summary>
    ///     <see cref="ICalculationValueItem" />
    /// </summary>
    public int CalculationIdentifierId => TRRTCHeaderID;

    /// <summary>
    ///     <see cref="ICalculationValueItem" />
    /// </summary>
    decimal ICalculationValueItem.CalculationValue
    {
      // Through the ICalculationValueItem interface, CalculationValue reads and writes
      // NewCalculationValue, not the nullable CalculationValue property of this class.
      // Interface-based code therefore never touches the stored original value.
      get => NewCalculationValue;
      // Writing through the interface changes NewCalculationValue; the nullable CalculationValue
      // is left as it was.
      set => NewCalculationValue = value;
    }
  }
}
