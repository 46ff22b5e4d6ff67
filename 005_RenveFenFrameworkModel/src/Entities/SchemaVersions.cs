using System;
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// One applied upgrade script, as logged in dbo._SchemaVersions: the script name and when it
    /// was applied.
    /// </summary>
    public class SchemaVersions
    {
        [Key]
        [Required]
        [Display(Name = "ID")]
        public int Id { get; set; }

        [Required]
        [MaxLength(255)]
        [Display(Name = "Script name")]
        public string ScriptName { get; set; }

        [Required]
        [Display(Name = "Applied")]
        public DateTime Applied { get; set; }
    }
}
