/*
 * Defines a mine type as a keyed name of up to 20 characters, with inherited audit and active
 * fields. The constructor stamps the audit dates and marks the type active.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class MineType : ModifiedFieldsWithActiveBaseObject
{
    public MineType()
    {
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    /// <summary>
    /// Int primary key; the constructor leaves it 0.
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Mine type ID")]
    public int MineTypeID { get; set; }

    [MaxLength(20)]
    [StringLength(20)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Type name")]
    public string TypeName { get; set; }
}
