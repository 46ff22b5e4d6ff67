/*
 * Shared page settings for a path, keyed by PathId so that each path has at most one such row. The
 * settings bytes must be non-null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_PersonalizationAllUser
    {
        [Required]
        [Column( Order =1)]
        [Key]
        public Guid PathId { get; set; }
        
        [MaxLength(2147483647)]
        [Required]
        public byte[] PageSettings { get; set; }
        
        [Required]
        public DateTime LastUpdatedDate { get; set; }

        public aspnet_Path aspnet_Path { get; set; }
    }
}
