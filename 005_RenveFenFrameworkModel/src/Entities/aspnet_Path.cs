/*
 * Path within one application, with at most one shared personalization row and any number of
 * per-user personalization rows. The key is a new Guid for each instance, and the per-user
 * collection starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_Path
    {
        [Required]
        public Guid ApplicationId { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string Path { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string LoweredPath { get; set; }
        

        /// <summary>
        /// A single reference, matching the shared row being keyed by PathId.
        /// </summary>
        public aspnet_PersonalizationAllUser aspnet_PersonalizationAllUser { get; set; }

        public aspnet_Application aspnet_Application { get; set; }
		
        [Required]
        [Column( Order =2)]
        [Key]
        public Guid PathId { get; set; } = Guid.NewGuid();

        public ICollection<aspnet_PersonalizationPerUser> aspnet_PersonalizationPerUsers { get; set; } = new List<aspnet_PersonalizationPerUser>();

    }
}
