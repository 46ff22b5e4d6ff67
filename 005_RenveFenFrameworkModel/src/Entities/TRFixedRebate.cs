using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Fixed Rebate
  /// </summary>
  public class TRFixedRebate : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRFixedRebate()
    {
      // Primitive Constructors
      Percentage = 100m;
      // Percentage defaults to 100, a full rebate, on the same whole-number scale used for rates
      // elsewhere in this model: 50 means half.
      DateCreated = DateTime.Now;
      // The timestamps use local time and are set once here; nothing in this class updates
      // DateModified.
      DateModified = DateTime.Now;
      // Each rebate ties exactly one calculation item to one year, since CalculationItemID is
      // required here, unlike on the other entities.
      Active = true;
    }

    /// <summary>
    ///     TR Fixed Rebate ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trf ixed rebate ID")]
    public int TRFixedRebateID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     Calculation Item ID
    /// </summary>
    [Required]
    [Display(Name = "Calculation item ID")]
    public long CalculationItemID { get; set; }

    /// <summary>
    ///     Percentage
    /// </summary>
    [Required]
    [Display(Name = "Percentage")]
    public decimal Percentage { get; set; }

    /// <summary>
    ///     Calculation Item
    /// </summary>
    public CalculationItem CalculationItem { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }
  }
}
