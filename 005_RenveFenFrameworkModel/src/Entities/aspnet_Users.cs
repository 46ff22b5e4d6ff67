/*
 * User row inside one application, keyed by a Guid generated for each instance. It links to a
 * membership and a profile, which both use UserId as their key. It also holds collections of
 * per-user personalization rows and roles, and both start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Users
    {
        [Required]
        public Guid ApplicationId { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string UserName { get; set; }
        
        /// <summary>
        /// Not derived from UserName in this class, so the two must be set together.
        /// </summary>
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string LoweredUserName { get; set; }
        
        [MaxLength(16)]
        [StringLength(16)]
        public string MobileAlias { get; set; }
        
        /// <summary>
        /// Required on bool and DateTime never fails, because neither can be null.
        /// </summary>
        [Required]
        public bool IsAnonymous { get; set; }
        
        [Required]
        public DateTime LastActivityDate { get; set; }
        
        [Required]
        [Column( Order =2)]
        [Key]
        public Guid UserId { get; set; } = Guid.NewGuid();

        public aspnet_Membership aspnet_Membership { get; set; }

        public aspnet_Profile aspnet_Profile { get; set; }

        public aspnet_Application aspnet_Application { get; set; }

        public ICollection<aspnet_PersonalizationPerUser> aspnet_PersonalizationPerUsers { get; set; } = new List<aspnet_PersonalizationPerUser>();

        public ICollection<aspnet_Roles> aspnet_Roles { get; set; } = new List<aspnet_Roles>();
    }
}
