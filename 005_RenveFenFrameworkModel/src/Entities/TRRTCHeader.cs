using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR RTC Header
  /// </summary>
  public class TRRTCHeader : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRRTCHeader()
    {
      // Primitive Constructors
      DateCreated = DateTime.Now;
      // The timestamps use local time.
      DateModified = DateTime.Now;
      // The header holds two parallel sets of values, the current ones and the "New" ones, each
      // split into refined and unrefined. TRRTCItem.NewCalculationValue pairs with the New set in
      // the same way.
      Active = true;
      // Navigation Property Constructors
      TRRTCItem = new List<TRRTCItem>();
    }

    /// <summary>
    ///     TR RTC Header ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trrtch eader ID")]
    public int TRRTCHeaderID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     Royalty calculation percentage (excluding minimum and refined
    /// </summary>
    [Required]
    [Display(Name = "Royalty pct excl min refined")]
    public decimal RoyaltyPctExclMinRefined { get; set; }

    /// <summary>
    ///     Royalty calculation percentage (excluding minimum and unrefined
    /// </summary>
    [Required]
    [Display(Name = "Royalty pct excl min unrefined")]
    public decimal RoyaltyPctExclMinUnrefined { get; set; }

    /// <summary>
    ///     Royalty calculation percentage for refined
    /// </summary>
    [Required]
    [Display(Name = "Royalty pct refined")]
    public decimal RoyaltyPctRefined { get; set; }

    /// <summary>
    ///     Royalty calculation percentage for unrefined
    /// </summary>
    [Required]
    [Display(Name = "Royalty pct unrefined")]
    public decimal RoyaltyPctUnrefined { get; set; }

    /// <summary>
    ///     Transitional credit for refined
    /// </summary>
    [Required]
    [Display(Name = "Transitional credit refined")]
    public decimal TransitionalCreditRefined { get; set; }

    /// <summary>
    ///     Transitional credit for unrefined
    /// </summary>
    [Required]
    [Display(Name = "Transitional credit unrefined")]
    public decimal TransitionalCreditUnrefined { get; set; }

    /// <summary>
    ///     Royalty refined
    /// </summary>
    [Required]
    [Display(Name = "Royalty refined")]
    public decimal RoyaltyRefined { get; set; }

    /// <summary>
    ///     Royalty unrefined
    /// </summary>
    [Required]
    [Display(Name = "Royalty unrefined")]
    public decimal RoyaltyUnrefined { get; set; }

    /// <summary>
    ///     New royalty calculation percentage (excluding minimum and refined
    /// </summary>
    [Required]
    [Display(Name = "New royalty pct excl min refined")]
    public decimal NewRoyaltyPctExclMinRefined { get; set; }

    /// <summary>
    ///     New royalty calculation percentage (excluding minimum and unrefined
    /// </summary>
    [Required]
    [Display(Name = "New royalty pct excl min unrefined")]
    public decimal NewRoyaltyPctExclMinUnrefined { get; set; }

    /// <summary>
    ///     New royalty calculation percentage for refined
    /// </summary>
    [Required]
    [Display(Name = "New royalty pct refined")]
    public decimal NewRoyaltyPctRefined { get; set; }

    /// <summary>
    ///     New royalty calculation percentage for unrefined
    /// </summary>
    [Required]
    [Display(Name = "New royalty pct unrefined")]
    public decimal NewRoyaltyPctUnrefined { get; set; }

    /// <summary>
    ///     New transitional credit for refined
    /// </summary>
    [Required]
    [Display(Name = "New transitional credit refined")]
    public decimal NewTransitionalCreditRefined { get; set; }

    /// <summary>
    ///     New transitional credit for unrefined
    /// </summary>
    [Required]
    [Display(Name = "New transitional credit unrefined")]
    public decimal NewTransitionalCreditUnrefined { get; set; }

    /// <summary>
    ///     New royalty refined
    /// </summary>
    [Required]
    [Display(Name = "New royalty refined")]
    public decimal NewRoyaltyRefined { get; set; }

    /// <summary>
    ///     New royalty unrefined
    /// </summary>
    [Required]
    [Display(Name = "New royalty unrefined")]
    public decimal NewRoyaltyUnrefined { get; set; }

    // Navigation Properties

    /// <summary>
    ///     TR RTC Items
    /// </summary>
    public ICollection<TRRTCItem> TRRTCItem { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }
  }
}
