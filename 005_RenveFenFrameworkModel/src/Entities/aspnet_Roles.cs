/*
 * Role within an application, linked many-to-many with users: each side holds a collection of the
 * other. The constructor gives every new role a fresh key and an empty user collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Roles
    {
        public aspnet_Roles()
        {
            RoleId = Guid.NewGuid() ;
            // The list is created here rather than by an initializer. Without it, aspnet_Users
            // would be null on a new role and adding a user would throw.
            aspnet_Users = new List<aspnet_Users>();
        }

        [Required]
        [Display(Name="Application ID")]
        public Guid ApplicationId { get; set; }

        [Required]
        [Display(Name = "Role ID")]
        [Key]
        [Column(Order = 2)]
        public Guid RoleId { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Role name")]
        public string RoleName { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Lowered role name")]
        public string LoweredRoleName { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Description")]
        public string Description { get; set; }

        public ICollection<aspnet_Users> aspnet_Users { get; set; }
    }
}
