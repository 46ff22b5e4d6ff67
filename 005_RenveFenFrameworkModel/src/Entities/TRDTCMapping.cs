using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Input DTC Mapping
  /// </summary>
  public class TRDTCMapping : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRDTCMapping()
    {
      // Primitive Constructors
      DateCreated = DateTime.Now;
      // The timestamps use local time, as in TRDTCItem.
      DateModified = DateTime.Now;
      // A mapping links one TRDTCItem to one TRCTCItem within a year. Both IDs are required, so
      // neither side can be left empty.
      Active = true;
    }

    /// <summary>
    ///     TR Input DTC Mapping ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trdtcm apping ID")]
    public long TRDTCMappingID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     TRDTC Item ID
    /// </summary>
    [Required]
    [Display(Name = "Trdtci tem ID")]
    public long TRDTCItemID { get; set; }

    /// <summary>
    ///     TRCTC Item ID
    /// </summary>
    [Required]
    [Display(Name = "Trctci tem ID")]
    public long TRCTCItemID { get; set; }

    /// <summary>
    ///     First mapping percentage (100 on a new mapping)
    /// </summary>
    [Display(Name = "Percentages 1")]
    public decimal Percentages1 { get; set; }

    /// <summary>
    ///     Second mapping percentage (100 on a new mapping); the year is mismatched where it differs from the first
    /// </summary>
    [Display(Name = "Percentages 2")]
    public decimal Percentages2 { get; set; }

    /// <summary>
    ///     TR Input CTC Item
    /// </summary>
    public TRCTCItem TRCTCItem { get; set; }

    /// <summary>
    ///     TR Input DTC Item
    /// </summary>
    public TRDTCItem TRDTCItem { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }
  }
}
