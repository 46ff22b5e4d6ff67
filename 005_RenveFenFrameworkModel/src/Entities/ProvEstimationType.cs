/*
 * Defines an estimation type with a short code, a description and three use flags, plus
 * collections of the records that refer to it. The constructor clears the flags, stamps the audit
 * dates, marks it active and fills all seven collections with empty lists.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class ProvEstimationType : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// The three flags would be false anyway. The lists are created so that adding related rows to
    /// a new instance needs no null checks.
    /// </summary>
    public ProvEstimationType()
    {
        UseAccrual = false;
        UseEstimate = false;
        UseProjection = false;
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
        ProvCTCItem = new List<ProvCTCItem>();
        ProvCTCLineMode = new List<ProvCTCLineMode>();
        ProvHeaderColValue = new List<ProvHeaderColValue>();
        ProvHeaderValue = new List<ProvHeaderValue>();
        ProvRTCGlobalValue = new List<ProvRTCGlobalValue>();
        ProvRTCItem = new List<ProvRTCItem>();
        ProvRTCLineMode = new List<ProvRTCLineMode>();
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }

    /// <summary>
    /// Code is limited to 5 characters.
    /// </summary>
    [MaxLength(5)]
    [StringLength(5)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Code")]
    public string Code { get; set; }

    [MaxLength(100)]
    [StringLength(100)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Description")]
    public string Description { get; set; }

    /// <summary>
    /// Required on these non-nullable bools cannot fail, because false still counts as a value.
    /// </summary>
    [Required]
    [Display(Name = "Use accrual")]
    public bool UseAccrual { get; set; }

    [Required]
    [Display(Name = "Use estimate")]
    public bool UseEstimate { get; set; }

    [Required]
    [Display(Name = "Use projection")]
    public bool UseProjection { get; set; }

    /// <summary>
    /// These seven collections hold the related rows that point back to this estimation type
    /// through ProvEstimationTypeID.
    /// </summary>
    public ICollection<ProvCTCItem> ProvCTCItem { get; set; }
    public ICollection<ProvCTCLineMode> ProvCTCLineMode { get; set; }
    public ICollection<ProvHeaderColValue> ProvHeaderColValue { get; set; }
    public ICollection<ProvHeaderValue> ProvHeaderValue { get; set; }
    public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue { get; set; }
    public ICollection<ProvRTCItem> ProvRTCItem { get; set; }
    public ICollection<ProvRTCLineMode> ProvRTCLineMode { get; set; }
}
