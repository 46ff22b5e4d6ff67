/*
 * Defines an organisation as a keyed name of up to 200 characters, with inherited audit and active
 * fields. The constructor stamps both dates and marks it active.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class Organisation : ModifiedFieldsWithActiveBaseObject
{
    public Organisation()
    {
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Organisation ID")]
    public int OrganisationID { get; set; }

    /// <summary>
    /// The name may be empty, but under the Required check it may not be null.
    /// </summary>
    [MaxLength(200)]
    [StringLength(200)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Organisation name")]
    public string OrganisationName { get; set; }
}
