/*
 * Defines an entry that links a merged report, a company and a classifier through a key value,
 * with inherited audit and active fields. The constructor generates a GUID key, stamps the audit
 * dates and marks the entry active.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class MergedReportClassifier : ModifiedFieldsWithActiveBaseObject
{
    public MergedReportClassifier()
    {
        // The key is created client-side, so every new instance has a distinct ID before saving.
        MergedReportClassifierID = Guid.NewGuid();
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Merged report classifier ID")]
    public Guid MergedReportClassifierID { get; set; }

    [Required]
    [Display(Name = "Company ID")]
    public int CompanyID { get; set; }

    /// <summary>
    /// This is an int, matching MergedReport's int key.
    /// </summary>
    [Required] 
    [Display(Name = "Merged report ID")]
    public int MergedReportID { get; set; }

    /// <summary>
    /// Key value of up to 300 characters; it may be empty but not null.
    /// </summary>
    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Key value")]
    public string KeyValue { get; set; }

    [Required] 
    [Display(Name = "Classifier ID")]
    public int ClassifierID { get; set; }

    public Classifier Classifier { get; set; }
    public Company Company { get; set; }
    public MergedReport MergedReport { get; set; }
}
