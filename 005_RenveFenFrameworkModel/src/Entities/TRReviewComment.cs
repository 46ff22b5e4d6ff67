using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Review Comment, Stores summarized comments within a context of TR, Section and Calculation Item.
  /// </summary>
  public class TRReviewComment : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    ///     Constructor
    /// </summary>
    public TRReviewComment()
    {
      // Primitive Constructors
      IsClosed = false;
      // New review comments start open (IsClosed = false).
      DateCreated = DateTime.Now;
      // The timestamps use local time.
      DateModified = DateTime.Now;
      // A comment is keyed by year, calculation type and group, plus an optional calculation item.
      // A null item means the comment applies to the whole group.
      Active = true;
      // Navigation Property Constructors
      TRReviewCommentItem = new List<TRReviewCommentItem>();
    }

    /// <summary>
    ///     TR Review Comment ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trr eview comment ID")]
    public int TRReviewCommentID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     Calculation Type ID
    /// </summary>
    [Required]
    [Display(Name = "Calculation type ID")]
    public int CalculationTypeID { get; set; }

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
    ///     Is Closed
    /// </summary>
    [Required]
    [Display(Name = "Is closed")]
    public bool IsClosed { get; set; }

    /// <summary>
    ///     TR Review Comment Items
    /// </summary>
    public ICollection<TRReviewCommentItem> TRReviewCommentItem { get; set; }

    /// <summary>
    ///     Calculation Group
    /// </summary>
    public CalculationGroup CalculationGroup { get; set; }

    /// <summary>
    ///     Calculation Item
    /// </summary>
    public CalculationItem CalculationItem { get; set; }

    /// <summary>
    ///     Calculation Type
    /// </summary>
    public CalculationType CalculationType { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }
  }
}
