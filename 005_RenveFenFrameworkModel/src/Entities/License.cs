/*
 * Holds one license record as a keyed row with a string payload that may be empty but, under the
 * Required check, not null.
 */
namespace RenveFen.Framework.Model.Entities;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

public class License
{
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "License ID")]
    public int LicenseID { get; set; }

    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Data")]
    public string Data { get; set; }
}
