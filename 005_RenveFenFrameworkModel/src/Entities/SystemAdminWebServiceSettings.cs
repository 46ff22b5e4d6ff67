/*
 * A plain settings record with an id, a URL capped at 500 characters and an unbounded JSON
 * settings string; it has no base class and no constructor.
 */
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Framework.Model.Entities
{
    public class SystemAdminWebServiceSettings
    {
        [Required]
        [Display(Name = "Id")]
        public int ID { get; set; }

        [MaxLength(500)]
        [StringLength(500)]
        [Display(Name = "Url")]
        public string URL { get; set; }

        [Display(Name = "Settings json")]
        public string SettingsJson { get; set; }
    }
}
