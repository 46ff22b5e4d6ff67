/*
 * Holds a client record with an integer key and an optional user name and secret, each capped at
 * 255 characters, with no defaults set by the constructor.
 */
using RenveFen.Utilities.TypeForwarded;
using RenveFen.Tracer.Serilog.Adapters;
using System.Web;
using System.Data.Entity.Core.Objects.DataClasses;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class Client 
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Client ID")]
        public int ClientID { get; set; } // ClientID (Primary key)

        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "User name")]
        public string UserName { get; set; } // UserName (length: 255)

        /// <summary>
        /// There is no Required attribute here, so null passes validation.
        /// </summary>
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Secret")]
        public string Secret { get; set; } // Secret (length: 255)

        public Client()
        {
        }
    }
}
