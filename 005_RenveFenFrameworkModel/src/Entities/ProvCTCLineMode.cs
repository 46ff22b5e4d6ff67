/*
 * Defines a one-character line mode for a header, estimation type and calculation group, with an
 * optional calculation item and inherited audit and active fields. The constructor stamps the
 * audit dates and marks the record active.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class ProvCTCLineMode : ModifiedFieldsWithActiveBaseObject, ITemplateInfoProvider
{
    public ProvCTCLineMode()
    {
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Prov ctcl ine mode ID")]
    public long ProvCTCLineModeID { get; set; }

    [Required]
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }

    [Required]
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }

    /// <summary>
    /// Exactly one character at most; it may be empty but not null.
    /// </summary>
    [MaxLength(1)]
    [StringLength(1)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Line mode")]
    public string LineMode { get; set; }

    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }

    [Required]
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }

    /// <summary>
    /// CalculationItemID is nullable, so a line mode can apply to a group without naming one item.
    /// </summary>
    [Display(Name = "Calculation item ID")]
    public long? CalculationItemID { get; set; }

    public CalculationGroup CalculationGroup { get; set; }
    /// <summary>
    /// Navigation references for the group and item IDs above.
    /// </summary>
    public CalculationItem CalculationItem { get; set; }
}
