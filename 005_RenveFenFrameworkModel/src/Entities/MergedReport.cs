/*
 * Defines a merged report for a company and calculation, holding the original file bytes, column
 * and row selections, designators and a key column. The constructor sets CalculationType to "TP",
 * sets Designators to empty, stamps the audit dates, marks the record active and starts with an
 * empty classifier collection.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class MergedReport : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// The classifier list is created here, so callers can add to it without a null check.
    /// </summary>
    public MergedReport()
    {
        CalculationType = "TP";
        Designators = "";
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
        MergedReportClassifier = new List<MergedReportClassifier>();
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Merged report ID")]
    public int MergedReportID { get; set; }

    [Required] 
    [Display(Name = "Company ID")]
    public int CompanyID { get; set; }

    [MaxLength(10)]
    [StringLength(10)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Calculation type")]
    public string CalculationType { get; set; }

    [Required] 
    [Display(Name = "Calculation ID")]
    public int CalculationID { get; set; }

    /// <summary>
    /// WorksheetRow and Version are nullable, so a report can leave them unset.
    /// </summary>
    [Display(Name = "Worksheet row")]
    public int? WorksheetRow { get; set; }

    [Display(Name = "Version")]
    public int? Version { get; set; }

    /// <summary>
    /// Required on a byte array rejects only null; an empty array passes.
    /// </summary>
    [Required]
    [Display(Name = "Original file")]
    public byte[] OriginalFile { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Selected columns")]
    public string SelectedColumns { get; set; }

    [MaxLength(1000)]
    [StringLength(1000)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Column types")]
    public string ColumnTypes { get; set; }

    [MaxLength(2000)]
    [StringLength(2000)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Designators")]
    public string Designators { get; set; }

    /// <summary>
    /// SelectedRows has no length attribute, unlike the other string columns.
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Selected rows")]
    public string SelectedRows { get; set; }

    [Required] 
    [Display(Name = "Key column")]
    public int KeyColumn { get; set; }

    /// <summary>
    /// Holds the MergedReportClassifier rows linked to this report.
    /// </summary>
    public ICollection<MergedReportClassifier> MergedReportClassifier { get; set; }
    public Company Company { get; set; }
}
