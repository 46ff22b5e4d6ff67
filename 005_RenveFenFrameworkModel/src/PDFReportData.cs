/*
 * Holds one stored report: an integer key, optional GUID text, name, report text, file bytes and a
 * nullable icon number. Unlike the other entities here, it has no audit fields, user links or
 * constructor defaults.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class PDFReportData
    {
        [Key, Column(Order = 1)]
        [Display(Name = "Id")]
        [Required]
        public int ID { get; set; }	
        [Display(Name = "Report guid")]
        [StringLength(36)]
        [MaxLength(36)]
        public string ReportGUID { get; set; }	
        [Display(Name = "Report name")]
        [StringLength(300)]
        [MaxLength(300)]
        public string ReportName { get; set; }	
        [Display(Name = "Report data")]
        public string ReportData { get; set; }	
        [Display(Name = "Pdff ile data")]
        public byte[] PDFFileData { get; set; }	
        [Display(Name = "Icon")]
        public int? Icon { get; set; }	
			

        public PDFReportData()
        {
        }
    }
}
