/*
 * Defines a stored PDF report row with a GUID string, a name, report data, the PDF bytes and an
 * optional icon number. It has no base class and so carries no audit or active fields.
 */
namespace RenveFen.Framework.Model.Entities;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

public class PDFReportData
{
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Id")]
    public int ID { get; set; }

    /// <summary>
    /// A length of 36 fits a GUID in its standard hyphenated text form.
    /// </summary>
    [MaxLength(36)]
    [StringLength(36)]
    [Display(Name = "Report guid")]
    public string ReportGUID { get; set; }

    [MaxLength(300)]
    [StringLength(300)]
    [Display(Name = "Report name")]
    public string ReportName { get; set; }

    /// <summary>
    /// ReportData and PDFFileData have no length limit and no Required check.
    /// </summary>
    [Display(Name = "Report data")]
    public string ReportData { get; set; }

    [Display(Name = "Pdff ile data")]
    public byte[] PDFFileData { get; set; }

    [Display(Name = "Icon")]
    public int? Icon { get; set; }
}
