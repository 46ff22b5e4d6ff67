/*
 * Profile data for one user, keyed by UserId so that each user has at most one row. Property names
 * and values are kept as unbounded text plus a binary block, with a last-updated time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Profile
    {
        [Required]
        [Display(Name="User ID")]
        [Column( Order =1)]
        [Key]
        public Guid UserId { get; set; }
        
        [MaxLength]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Property names")]
        public string PropertyNames { get; set; }
        
        [MaxLength]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Property values string")]
        public string PropertyValuesString { get; set; }
        
        /// <summary>
        /// The length limit is int.MaxValue. Required rejects null but passes an empty array.
        /// </summary>
        [MaxLength(2147483647)]
        [Required]
        [Display(Name="Property values binary")]
        public byte[] PropertyValuesBinary { get; set; }
        
        [Required]
        [Display(Name="Last updated date")]
        public DateTime LastUpdatedDate { get; set; }

        public aspnet_Users aspnet_Users { get; set; }

    }
}
