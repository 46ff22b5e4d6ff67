/*
 * Application row that groups users, roles, memberships and paths under one ApplicationId. Each
 * child collection starts empty, and the key is generated for each new instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Application
    {
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string ApplicationName { get; set; }
        
        /// <summary>
        /// Nothing here derives this from ApplicationName, so callers must keep the two in step.
        /// </summary>
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string LoweredApplicationName { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        public string Description { get; set; }
        
        /// <summary>
        /// A new Guid is made for each instance, so a fresh application has a unique key before it
        /// is saved.
        /// </summary>
        [Required]
        [Column( Order =3)]
        [Key]
        public Guid ApplicationId { get; set; } = Guid.NewGuid();

        public ICollection<aspnet_Membership> aspnet_Memberships { get; set; } = new List<aspnet_Membership>();

        public ICollection<aspnet_Path> aspnet_Paths { get; set; } = new List<aspnet_Path>();

        public ICollection<aspnet_Roles> aspnet_Roles { get; set; } = new List<aspnet_Roles>();

        public ICollection<aspnet_Users> aspnet_Users { get; set; } = new List<aspnet_Users>();

    }
}
