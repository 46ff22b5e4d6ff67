using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Journal Item
  /// </summary>
  public class TRJournalItem : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRJournalItem()
    {
      // Primitive Constructors
      IsForeignCurrency = false;
      // IsForeignCurrency starts false. The entity carries both local and FC debit and credit
      // columns whatever this flag says, and all of them are required.
      DateCreated = DateTime.Now;
      // The timestamps use local time.
      DateModified = DateTime.Now;
      // CalculationItemID is nullable, so a journal item can exist with no calculation item. Code
      // that reads CalculationItem must handle null.
      Active = true;
    }

    /// <summary>
    ///     TR Journal Item ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trj ournal item ID")]
    public long TRJournalItemID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     Is Foreign Currency
    /// </summary>
    [Required]
    [Display(Name = "Is foreign currency")]
    public bool IsForeignCurrency { get; set; }

    /// <summary>
    ///     Company Journal ID
    /// </summary>
    [Required]
    [Display(Name = "Company journal ID")]
    public long CompanyJournalID { get; set; }

    /// <summary>
    ///     Calculation Item ID
    /// </summary>
    [Display(Name = "Calculation item ID")]
    public long? CalculationItemID { get; set; }

    /// <summary>
    ///     Year to date DR Value
    /// </summary>
    [Required]
    [Display(Name = "Year to date drv alue")]
    public decimal YearToDateDRValue { get; set; }

    /// <summary>
    ///     Year to date CR Value
    /// </summary>
    [Required]
    [Display(Name = "Year to date crv alue")]
    public decimal YearToDateCRValue { get; set; }

    /// <summary>
    ///     DR Value
    /// </summary>
    [Required]
    [Display(Name = "Drv alue")]
    public decimal DRValue { get; set; }

    /// <summary>
    ///     CR Value
    /// </summary>
    [Required]
    [Display(Name = "Crv alue")]
    public decimal CRValue { get; set; }

    /// <summary>
    ///     Foreign Currency Year to date DR Value
    /// </summary>
    [Required]
    [Display(Name = "Fcy ear to date drv alue")]
    public decimal FCYearToDateDRValue { get; set; }

    /// <summary>
    ///     Foreign Currency Year to date CR Value
    /// </summary>
    [Required]
    [Display(Name = "Fcy ear to date crv alue")]
    public decimal FCYearToDateCRValue { get; set; }

    /// <summary>
    ///     Foreign Currency DR Value
    /// </summary>
    [Required]
    [Display(Name = "Fcdrv alue")]
    public decimal FCDRValue { get; set; }

    /// <summary>
    ///     Foreign Currency CR Value
    /// </summary>
    [Required]
    [Display(Name = "Fccrv alue")]
    public decimal FCCRValue { get; set; }

    [Display(Name = "Group Code")]
    public string GroupCode { get; set; }

    [Display(Name = "TR Tree Node Path")]
    public string TRTreeNodePath { get; set; }

    [Required]
    [Display(Name = "Opening Amount")]
    public decimal OpeningAmount { get; set; }

    [Required]
    [Display(Name = "Current Amount")]
    public decimal CurrentAmount { get; set; }

    [Required]
    [Display(Name = "Closing Amount")]
    public decimal ClosingAmount { get; set; }

    [Required]
    [Display(Name = "Opening Rate")]
    public decimal OpeningRate { get; set; }

    [Required]
    [Display(Name = "Current Rate")]
    public decimal CurrentRate { get; set; }

    [Required]
    [Display(Name = "Closing Rate")]
    public decimal ClosingRate { get; set; }

    [Required]
    [Display(Name = "YTDDR Base Value")]
    public decimal YTDDRBaseValue { get; set; }

    [Required]
    [Display(Name = "YTDCR Base Value")]
    public decimal YTDCRBaseValue { get; set; }

    [Required]
    [Display(Name = "DR Base Value")]
    public decimal DRBaseValue { get; set; }

    [Required]
    [Display(Name = "CR Base Value")]
    public decimal CRBaseValue { get; set; }

    [Required]
    [Display(Name = "DR Adjustment Value")]
    public decimal DRAdjustmentValue { get; set; }

    [Required]
    [Display(Name = "YTDDR Adjustment Value")]
    public decimal YTDDRAdjustmentValue { get; set; }

    [Required]
    [Display(Name = "CR Adjustment Value")]
    public decimal CRAdjustmentValue { get; set; }

    [Required]
    [Display(Name = "YTDCR Adjustment Value")]
    public decimal YTDCRAdjustmentValue { get; set; }

    /// <summary>
    ///     Calculation Item
    /// </summary>
    public CalculationItem CalculationItem { get; set; }

    /// <summary>
    ///     Company Journal
    /// </summary>
    public CompanyJournal CompanyJournal { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }
  }
}
